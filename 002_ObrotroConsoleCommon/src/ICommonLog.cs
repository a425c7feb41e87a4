/*
 * Declares a logging contract: trace, error, debug and entry/exit messages that take format
 * arguments, plus three ways to obtain a LogScope.
 */
using System;
using System.ComponentModel;

namespace Obrotro.Console.Common
{
    public interface ICommonLog
    {
        void TraceMsg([Localizable(false)] string traceMessage, params object[] args);
        void TraceErr([Localizable(false)] string traceMessage, params object[] args);
        void DebugMsg([Localizable(false)] string traceMessage, params object[] args);
        void TraceEntryExit(string traceMessage, params object[] args);
        LogScope EnterLogScope(string logScopeName);
        LogScope NewLogScope(string logScopeName);
        /// <summary>
        /// Unlike the other two scope methods, this one takes a Guid rather than a name.
        /// </summary>
        LogScope CloneLogScope(Guid logScopeId);

    }
}
