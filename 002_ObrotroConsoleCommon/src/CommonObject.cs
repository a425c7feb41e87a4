using System;
using System.Globalization;
using System.Diagnostics.CodeAnalysis;
using System.Threading;
using Unity;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Base class for a common lifetime object. Provides registration of an IUnityContainer.
    /// </summary>
    public abstract class CommonObject : IUsesUnityContainer, ICommonLog
    {
        private readonly ICommonLog _logTarget;
        /// <summary>
        /// Shared by every derived type, so ids are unique per process rather than per class; the
        /// first object gets 1.
        /// </summary>
        private static int _uniqueIdCount;
        private int _CommonObjectUniqueId;
        private IUnityContainer _Container;

        /// <summary>
        /// Initialises a new instance of the CommonObject, initilaises the unity container (resolving ICommonLog).
        /// </summary>
        /// <param name="container">Container to be used to initialise the object.</param>
        /// <param name="createChildContainer">The container will either create a child container or use the container directly.</param>
        protected CommonObject(IUnityContainer container, bool createChildContainer = false)
        {
            if (container == null)
            {
                throw new ArgumentNullException("container");
            }

            // With createChildContainer, registrations made through Container stay in the child
            // and do not reach the caller's container.
            Container = createChildContainer ? container.CreateChildContainer() : container;
            // Interlocked keeps ids distinct when objects are constructed on several threads at
            // once.
            CommonObjectUniqueId = Interlocked.Increment(ref _uniqueIdCount);

            // Resolved after Container is set, so with a child container the log comes from the
            // child, which falls back to its parent's registrations. Without an ICommonLog
            // registration, construction fails.
            _logTarget = Container.Resolve<ICommonLog>();
        }

        /// <summary>Log a message to the trace log with trace severity</summary>
        /// <param name="traceMessage">Message to trace (can be a composite formatting expression</param>
        /// <param name="args">Zero or more objects to format</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        public void TraceMsg([System.ComponentModel.Localizable(false)] string traceMessage, params object[] args)
        {
            // The caller's text is formatted first with the invariant culture and then prefixed
            // with the object name, e.g. "EventBus(3): started". Literal braces must be escaped as
            // {{ }} even when no args are passed.
            _logTarget.TraceMsg("{0}: {1}", GetCommonObjectName(), string.Format(CultureInfo.InvariantCulture, CommonLog.FixNull(traceMessage), CommonLog.FixNulls(args)));
        }

        /// <summary>
        /// Log an message (based on an exception) to the trace log with error severity.
        /// </summary>
        /// <param name="traceMessage">Message to trace (can be a composite formatting expression</param>
        /// <param name="args">Zero or more objects to format</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        public void TraceErr([System.ComponentModel.Localizable(false)] string traceMessage, params object[] args)
        {
            _logTarget.TraceErr("{0}: {1}", GetCommonObjectName(), String.Format(CultureInfo.InvariantCulture, CommonLog.FixNull(traceMessage), CommonLog.FixNulls(args)));
        }

        /// <summary>
        /// Log a message to the trace log with debug severity.
        /// </summary>
        /// <param name="traceMessage">Message to trace (can be a composite formatting expression</param>
        /// <param name="args">Zero or more objects to format</param>
        [SuppressMessage("Microsoft.Globalization", "CA1303:DoNotPassLiteralsAsLocalizedParameters")]
        public void DebugMsg([System.ComponentModel.Localizable(false)] string traceMessage, params object[] args)
        {
            _logTarget.DebugMsg("{0}: {1}", GetCommonObjectName(), String.Format(CultureInfo.InvariantCulture, CommonLog.FixNull(traceMessage), CommonLog.FixNulls(args)));
        }

        /// <summary>
        /// Log a message to the trace log with method entry/exit severity.
        /// </summary>
        /// <param name="traceMessage">Message to trace (can be a composite formatting expression</param>
        /// <param name="args">Zero or more objects to format</param>
        public void TraceEntryExit(string traceMessage, params object[] args)
        {
            // The separator here is " : " with spaces, unlike the other trace methods.
            _logTarget.TraceEntryExit("{0} : {1}", GetCommonObjectName(), String.Format(CultureInfo.InvariantCulture, CommonLog.FixNull(traceMessage), CommonLog.FixNulls(args)));
        }

        /// <summary>Increments the scope depth by one, adding logScopeName to the scope stack.</summary>
        /// <param name="logScopeName">The name that should be pushed onto the scope stack (used when logging).</param>
        /// <returns>A log scope object, that if injected with the using() statement will cause the scope depth to be decremented once it it disposed.</returns>
        public LogScope EnterLogScope(string logScopeName)
        {
            // The scope name gets the same object-name prefix as messages.
            return _logTarget.EnterLogScope(string.Format(CultureInfo.InvariantCulture, "{0} : {1}", GetCommonObjectName(), CommonLog.FixNull(logScopeName)));
        }

        /// <summary>
        /// Setups a new LogScope, that will generate a new LogScopeId, but inherit the current context from this CommonObject instance.
        /// </summary>
        public LogScope NewLogScope(string logScopeName)
        {
            return _logTarget.NewLogScope(string.Format(CultureInfo.InvariantCulture, "{0} : {1}", GetCommonObjectName(), CommonLog.FixNull(logScopeName)));
        }

        /// <summary>Clones an existing log scope contained within this instance. This is meant for capturing a log scope as part of async operations.</summary>
        /// <param name="logScopeId">The scope id of a previously entered scope.</param>
        /// <returns>A log scope object, that if injected with the using() statement will cause the scope depth to be decremented once it it disposed.</returns>
        public LogScope CloneLogScope(Guid logScopeId)
        {
            // The id is passed on unprefixed because it refers to a scope already entered.
            return _logTarget.CloneLogScope(logScopeId);
        }

        /// <summary>
        /// Gets a name for this common object, used when logging - virtual so that derived classes can change if required.
        /// </summary>
        /// <returns>Name that indentifies this common object.</returns>
        protected virtual string GetCommonObjectName()
        {
            // Uses the runtime type, so derived classes log under their own name, e.g.
            // "EventBus(3)".
            return this.GetType().Name + "(" + CommonObjectUniqueId + ")";
        }

        public int CommonObjectUniqueId { get { return _CommonObjectUniqueId; } private set { _CommonObjectUniqueId = value; } }
        public IUnityContainer Container { get { return _Container; } private set { _Container = value; } }
    }
}
