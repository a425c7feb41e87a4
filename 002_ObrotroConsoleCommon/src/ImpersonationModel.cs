/*
 * Wraps a WindowsImpersonationContext so that disposing the wrapper disposes the context, which
 * ends the impersonation it represents.
 */
namespace Obrotro.Console.Common
{
    using System;
    using System.Security.Principal;

    public class ImpersonationModel : IDisposable
    {
        /// <summary>
        /// Flag: Has Dispose already been called?
        /// </summary>
        private bool _disposed;

        public ImpersonationModel(WindowsImpersonationContext context)
        {
            Context = context;
        }

        public WindowsImpersonationContext Context { get; private set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            if (_disposed)
            {
                return;
            }

            // Only an explicit Dispose touches Context; the finalizer path just marks the object
            // disposed, and the flag makes repeated calls do nothing.
            if (disposing)
            {
                Context.Dispose();
            }

            _disposed = true;
        }

        ~ImpersonationModel ()
        {
            Dispose(false);
        }
    }
}
