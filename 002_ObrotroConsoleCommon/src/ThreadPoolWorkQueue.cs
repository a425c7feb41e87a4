using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// This class is used to queue up actions to be run on a background thread, 
    /// making sure that only one background thread is used at a time.
    /// </summary>
    [SuppressMessage("Microsoft.Naming", "CA1711:IdentifiersShouldNotHaveIncorrectSuffix")]
    public sealed class ThreadPoolWorkQueue : IDisposable
    {
        /// <summary>
        /// Everything in this class is guarded by _lock: the queue, _draining, and the decision to
        /// start a worker.
        /// </summary>
        private readonly Queue<Action> _queuedActions = new Queue<Action>();
        private readonly object _lock = new object();
        private volatile bool _workerRunning;
        /// <summary>
        /// Signaled whenever no worker is active; it is reset on enqueue and set when the worker
        /// exits.
        /// </summary>
        private ManualResetEvent _isEmpty = new ManualResetEvent(true);
        private bool _draining;
        
        /// <summary>
        /// Queues an a very specific action to run on the work queue's background thread.  Passing a lambda captures the appropriate context.
        /// </summary>
        /// <param name="action">the action to run</param>
        public void QueueAction(Action action)
        {
            if (null == action) throw new ArgumentNullException("action");
            lock (_lock)
            {
                if (IsDisposed) throw new ObjectDisposedException("Queue actions when disposed");
                if (_draining) throw new ObjectDisposedException("Actions cannot be queued on a ThreadPoolWorkQueue that is draining");
                _queuedActions.Enqueue(action);
                _isEmpty.Reset();
                // At most one worker thread exists at a time; the flag is set under the lock, so
                // two concurrent calls cannot both start a thread.
                if (!_workerRunning)
                {
                    _workerRunning = true;
                    new Thread(Worker).Start();//kick the background thread off.  
                }
            }
        }

        /// <summary>
        /// Function is the worker thread that processes all the work in the queue
        /// </summary>
        private void Worker()
        {
            bool lockHeld = false;
            try
            {
                // The lock is held while the queue is checked and released only while an action
                // runs, so actions can queue more work without deadlock.
                Monitor.Enter(_lock);
                lockHeld = true;
                while (_queuedActions.Count > 0)
                {
                    Action nextAction = _queuedActions.Dequeue();
                    Monitor.Exit(_lock);
                    lockHeld = false;
                    try
                    {
                        nextAction();
                    }
                    catch (Exception ex)
                    {
                        // An unhandled exception ends the worker, and the finally block still
                        // clears the running flag so the next enqueue starts a new thread.
                        if (null == ExceptionHandler || !ExceptionHandler(ex))
                            throw;
                    }
                    Monitor.Enter(_lock);
                    lockHeld = true;
                }
            }
            finally
            {
                // The flag is cleared and the event set while the lock is still held, so no
                // enqueue can slip in between the last empty-queue check and the exit.
                _workerRunning = false;

                // this worker might exit asynchronously due to thrown exception or 
                // if Drain() call came in while worker already exiting
                ManualResetEvent isEmpty = _isEmpty;
                if (null != isEmpty) isEmpty.Set();

                if (lockHeld)
                    Monitor.Exit(_lock);  
            }
        }

        /// <summary>
        /// Register a callback to handle exceptions.  Return true if you'd like the work queue to continue running.  Return false
        /// (or null) if you'd like the work queue to propogate the exception on the background thread.
        /// </summary>
        public Func<Exception, bool> ExceptionHandler { get; set; }

        /// <summary>
        /// Blocks the current thread until all the items in the queue have been processed 
        /// </summary>
        public void Drain()
        {
            lock (_lock)
            {
                // Only one drain can run at a time. QueueAction refuses new work while draining,
                // so the wait is bounded by the work already queued.
                if (_draining) throw new InvalidOperationException("Already draining");
                if (IsDisposed) throw new ObjectDisposedException("Cannot drain when disposed");
                _draining = true;
            }
            // If Dispose runs during this wait, the event is closed and WaitOne may throw.
            _isEmpty.WaitOne();
            lock (_lock)
            {
                _draining = false;
            }
        }

        /// <summary>
        /// Shutdown and prevents any further QueueActions, also releases the manual reset event
        /// </summary>
        public void Dispose()
        {
            lock (_lock)
            {
                // The event is set before it is closed, to release threads waiting in Drain. A
                // running worker still finishes the queued actions. A second call does nothing.
                if (IsDisposed) return;
                IsDisposed = true;
                _isEmpty.Set();
                _isEmpty.Close();
                _isEmpty = null;
            }
        }

        /// <summary>
        /// Gets whether this objet is disposed, and no longer in use
        /// 
        /// No more work can be added to the work queue once this has returned true
        /// </summary>
        public bool IsDisposed {get; private set;}
    }
}
