/*
 * Signals cancellation in two ways: a Canceled flag kept in the inherited property bag, and a
 * manual-reset event that waiters can block on. Cancel takes effect only while CanCancel is true.
 * Reset clears both the flag and the event, and Dispose closes the event.
 */
using System;
using System.Diagnostics;
using System.Threading;

namespace Obrotro.Console.Common
{
    public sealed class Canceller : ObjectWithPropertyBag, IDisposable
    {
        private readonly ManualResetEvent _cancelledEvent = new ManualResetEvent(false);

        public WaitHandle WaitHandle
        {
            get { return _cancelledEvent; }
        }

        public void Cancel()
        {
            // When CanCancel is false the call is silently ignored and no waiter is released.
            if (CanCancel)
            {
                Canceled = true;
                _cancelledEvent.Set();
            }
        }

        public bool CanCancel
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>("CanCancel"); }
            set { PropertyBag.SetAuto(value, "CanCancel"); }
        }

        public bool Canceled
        {
            [DebuggerStepThrough]
            get { return PropertyBag.GetAuto<bool>("Canceled"); }
            private set { PropertyBag.SetAuto(value, "Canceled"); }
        }

        public void Reset()
        {
            // The event is set only together with Canceled, so checking the flag is enough to know
            // whether it needs resetting.
            if (Canceled)
            {
                Canceled = false;
                _cancelledEvent.Reset();
            }
        }

        public void Dispose()
        {
            _cancelledEvent.Close();
        }
    }
}
