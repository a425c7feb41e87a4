/*
 * ICommonLog implementation that discards every message. Its scope methods still return LogScope
 * objects tied to this log, so callers can wrap them in using blocks as with any other log.
 */
using System;

namespace Obrotro.Console.Common
{
    public class NullLog : ICommonLog
    {
        public void TraceMsg(string traceMessage, params object[] args)
        {
        }

        public void TraceErr(string traceMessage, params object[] args)
        {
        }

        public void DebugMsg(string traceMessage, params object[] args)
        {
        }

        public void TraceEntryExit(string traceMessage, params object[] args)
        {
        }

        public LogScope EnterLogScope(string logScopeName)
        {
            // Only the final boolean differs from NewLogScope, which passes true.
            return new LogScope(this, logScopeName, false);
        }

        public LogScope NewLogScope(string logScopeName)
        {
            return new LogScope(this, logScopeName, true);
        }

        public LogScope CloneLogScope(Guid logScopeId)
        {
            return new LogScope(this, logScopeId);
        }
    }
}
