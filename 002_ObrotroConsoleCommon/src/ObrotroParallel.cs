using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Simple execution of a fixed number of items in par
    /// </summary>
    public static class ObrotroParallel
    {
        /// <summary>
        /// Intended as a remplacement for <c>Parallel.Invoke</c> and <c>System.Threading.Tasks.TaskFactory.ContinueWhenAll</c>
        /// since we are not ready to upgrade yet.
        /// Runs operations in par
        /// </summary>
        public static void Invoke(params Action[] actions)
        {
            if (actions == null) throw new ArgumentNullException("actions");
            ForEach(actions, x => x());
        }

        /// <summary>
        /// Intended as a remplacement for <c>Parallel.ForEach</c> since we are not ready to upgrade yet.
        /// Runs operations in par
        /// </summary>
        /// <typeparam name="TIn">The input type</typeparam>
        /// <param name="items">inputs</param>
        /// <param name="operation">The body representing the set of operations</param>
        public static void ForEach<TIn>(IEnumerable<TIn> items, Action<TIn> operation)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (operation == null) throw new ArgumentNullException("operation");

            InternalForEach(items, operation, 0);
        }

        /// <summary>
        /// Same as ForEach but with a maximum number of parallel actions given.
        /// Intended as a remplacement for <c>Parallel.ForEach</c> with a maximum of parallel operation.
        /// </summary>
        /// <typeparam name="TIn">The input type</typeparam>
        /// <param name="items">inputs</param>
        /// <param name="operation">The body representing the set of operations</param>
        /// <param name="maxSimultaneous">The maximum number of parallel operations to run</param>
        public static void ForEach<TIn>(IEnumerable<TIn> items, Action<TIn> operation, int maxSimultaneous)
        {
            if (items == null) throw new ArgumentNullException("items");
            if (operation == null) throw new ArgumentNullException("operation");
            if (maxSimultaneous < 1) throw new ArgumentException("maxSimultaneous must be 1 or greater");
            InternalForEach(items, operation, maxSimultaneous);
        }

        /// <summary>
        /// Intended as a remplacement for <c>Parallel.For</c> since we are not ready to upgrade yet.
        /// Runs operations in par
        /// </summary>
        /// <param name="fromInclusive">starting index</param>
        /// <param name="toExclusive">ending index</param>
        /// <param name="body">The body representing the set of operations</param>
        public static void For(int fromInclusive, int toExclusive, Action<int> body)
        {
            if (body == null) throw new ArgumentNullException("body");
            // An empty or reversed range returns without calling body.
            if (fromInclusive >= toExclusive) return;

            var numbers = Enumerable.Range(fromInclusive, toExclusive - fromInclusive);
            InternalForEach(numbers, body, 0);
        }

        private static void InternalForEach<TIn>(IEnumerable<TIn> items, Action<TIn> operation, int maxSimultaneous)
        {
            // Zero means no limit, taken as the thread pool's maximum worker count.
            if (maxSimultaneous < 1)
            {
                int completionPortThreads;
                ThreadPool.GetMaxThreads(out maxSimultaneous, out completionPortThreads);
            }

            var exceptions = new List<Exception>();
            object exceptionLock = new object();

            // The semaphore starts full with maxSimultaneous slots; each queued item holds one
            // until its worker releases it.
            using (var itemSemaphore = new Semaphore(maxSimultaneous, maxSimultaneous))
            {                
                Action<object> workerAction = arg =>
                {
                    try
                    {
                        // Failures are collected rather than rethrown, so one bad item does not
                        // stop the others.
                        operation(((KeyValuePair<TIn, Semaphore>)arg).Key); // performing the operation on the item
                    }
                    catch (Exception e)
                    {
                        lock (exceptionLock)
                        {
                            exceptions.Add(e);
                        }
                    }
                    finally
                    {
                        // Release sits in finally so a slot is returned even when the operation
                        // throws; otherwise the final drain would block forever.
                        try
                        {
                            ((KeyValuePair<TIn, Semaphore>)arg).Value.Release();
                        }
                        catch (Exception e)
                        {
                            lock (exceptionLock)
                            {
                                exceptions.Add(e);
                            }
                        }
                    }
                };

                try
                {
                    foreach (var item in items)
                    {
                        // Blocks the calling thread when the limit is reached, so items are
                        // enumerated only as slots free up.
                        itemSemaphore.WaitOne();
                        // as soon as we have obtained the semaphore, we will process the operation
                        ThreadPool.QueueUserWorkItem(new WaitCallback(workerAction), new KeyValuePair<TIn, Semaphore>(item, itemSemaphore));
                    }
                }
                catch (Exception e)
                {
                    // An exception from enumerating items ends queuing early but still waits for
                    // the items already queued.
                    lock (exceptionLock)
                    {
                        exceptions.Add(e);
                    }
                }
                finally
                {
                    // this loop is taking all semaphore at the very end, so the operations will all have been completed
                    // even if we finished queueing items earlier
                    for (int i = 0; i < maxSimultaneous; i++)
                    {
                        // Taking every slot back can succeed only after all queued workers have
                        // released theirs, so this waits for completion before the semaphore is
                        // disposed.
                        itemSemaphore.WaitOne();
                    }
                }                
            }

            if (exceptions.Count > 0)
            {
                // Thrown only after every started operation has finished; the list holds failures
                // in completion order.
                throw new ObrotroAggregateException("One or more parallel operations failed", exceptions);
            }
        }
    }
}
