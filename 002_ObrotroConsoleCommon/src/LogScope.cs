using System;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// A scope of the log, left on Dispose (meant for using blocks). Entering and leaving are traced
    /// through the log with the scope's name, id and depth. Scopes entered on one thread nest; a
    /// scope that asks for no new id carries on the id of the scope it is entered in, and a scope
    /// made from an id resumes a scope entered before, e.g. on another thread.
    /// </summary>
    public sealed class LogScope : IDisposable
    {
        [ThreadStatic]
        private static LogScope _current;
        private readonly ICommonLog _log;
        private readonly LogScope _outer;
        private readonly string _name;
        private readonly Guid _id;
        private readonly int _depth;
        private bool _disposed;

        public LogScope(ICommonLog log, string name, bool newLogScopeId)
            : this(log, name, newLogScopeId || _current == null ? Guid.NewGuid() : _current._id)
        {
        }

        public LogScope(ICommonLog log, Guid logScopeId)
            : this(log, "(resumed)", logScopeId)
        {
        }

        private LogScope(ICommonLog log, string name, Guid id)
        {
            if (log == null)
            {
                throw new ArgumentNullException("log");
            }

            _log = log;
            _name = name;
            _id = id;
            _outer = _current;
            _depth = _outer == null ? 1 : _outer._depth + 1;
            _current = this;
            _log.TraceEntryExit("Enter {0} [{1}] depth {2}", _name, _id, _depth);
        }

        public void Dispose()
        {
            if (_disposed)
            {
                return;
            }

            _disposed = true;
            _log.TraceEntryExit("Leave {0} [{1}] depth {2}", _name, _id, _depth);
            // Only the innermost scope of this thread hands the depth back to the one it was
            // entered in; a scope left on another thread leaves that thread's scopes alone.
            if (_current == this)
            {
                _current = _outer;
            }
        }
    }
}
