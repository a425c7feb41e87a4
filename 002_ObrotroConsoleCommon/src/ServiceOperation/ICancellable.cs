using System;
namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Exposes an interface that can be cancelled.
    /// </summary>
    public interface ICancellable
    {
        /// <summary>
        /// Only requests cancellation; the operation finishes on its own and reports Canceled.
        /// </summary>
        void Cancel();
    }
}
