/*
 * In DEBUG builds, marks the current thread as unsafe to wait on and throws if a wait check later
 * runs there; other builds omit these calls.
 */
using System;
using System.Diagnostics;

namespace Obrotro.Console.Common
{
    public static class UnsafeThreadHelper
    {
        /// <summary>
        /// Each thread has its own flag, false until marked; nothing here clears it.
        /// </summary>
        [ThreadStatic]
        private static Boolean _threadIsUnsafeToWaitOn;

        [Conditional("DEBUG")]
        public static void MarkThreadAsUnsafeToWait()
        {
            _threadIsUnsafeToWaitOn = true;
        }

        [Conditional("DEBUG")]
        public static void VerifyOnSafeThread()
        {
            if (_threadIsUnsafeToWaitOn)
            {
                throw new InvalidOperationException("Attempt to wait on an unsafe thread");
            }
        }
    }
}
