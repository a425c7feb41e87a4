/*
 * Wraps a LogInstance for trace, error, debug and entry/exit messages. Before forwarding, it
 * replaces a null message or a null format argument with the "[Null]" placeholder. Log scopes are
 * LogScope objects bound to this logger. EnterLogScope and NewLogScope differ only in the flag
 * they pass, and CloneLogScope rebuilds a scope from an existing Guid.
 */
using System;
using System.Configuration;
using System.Linq;
using Obrotro.Fma.Sdk.Utilities;

namespace Obrotro.Console.Common
{
    public class CommonLog : ICommonLog
    {
        private const string NullPlaceholder = "[Null]";
        private readonly LogInstance _logInstance;

        /// <summary>
        /// Builds its own LogInstance from the trace module type, the base module name and the
        /// configuration.
        /// </summary>
        public CommonLog(Type cdfTraceModule, string baseModuleName, Configuration appConfig)
            : this(new LogInstance(cdfTraceModule, baseModuleName, appConfig)) { }

        public CommonLog(LogInstance logInstance)
        {
            if (logInstance == null)
            {
                // Rejecting null here lets every later call use _logInstance without checks.
                throw new ArgumentNullException("logInstance");
            }

            _logInstance = logInstance;
        }

        public void TraceMsg(string traceMessage, params object[] args)
        {
            _logInstance.TraceMsg(FixNull(traceMessage), FixNulls(args));
        }

        public void TraceErr(string traceMessage, params object[] args)
        {
            _logInstance.TraceErr(FixNull(traceMessage), FixNulls(args));
        }

        public void DebugMsg(string traceMessage, params object[] args)
        {
            _logInstance.DebugMsg(FixNull(traceMessage), FixNulls(args));
        }

        public void TraceEntryExit(string traceMessage, params object[] args)
        {
            _logInstance.TraceEntryExit(FixNull(traceMessage), FixNulls(args));
        }

        public LogScope EnterLogScope(string logScopeName)
        {
            return new LogScope(this, FixNull(logScopeName), false);
        }

        public LogScope NewLogScope(string logScopeName)
        {
            return new LogScope(this, FixNull(logScopeName), true);
        }

        public LogScope CloneLogScope(Guid logScopeId)
        {
            // The Guid needs no null handling because it is a value type.
            return new LogScope(this, logScopeId);
        }

        internal static string FixNull(string message)
        {
            return message ?? NullPlaceholder;
        }

        internal static object[] FixNulls(object[] args)
        {
            // The same array is returned when nothing is null, which avoids a copy in the common
            // case; args itself must not be null, since All throws on a null source.
            if (args.All(x => x != null))
            {
                // no nulls
                return args;
            }

            // Copying into a new array leaves the caller's array untouched; e.g. {1, null} becomes
            // {1, "[Null]"}.
            var clean = new object[args.Length];
            for (int i = 0; i < args.Length; i++)
            {
                clean[i] = args[i] ?? NullPlaceholder;
            }
            return clean;
        }
    }
}
