using System;
using System.Linq.Expressions;

namespace Obrotro.Console.Common
{
    /// <summary>
    ///     Methods that were originally declared inside the Delegate class, but as we cannot have static extensions defined
    ///     inside here, look better here.
    /// </summary>
    public static class DelegateExtensions
    {
        /// <summary>
        ///     Extract the display name of the delegate, useful when logging delegate used to execute tasks (main aim currently).
        ///     Returns "&lt;NULL&gt;" of the instance is null, so is safe to use for logging.
        /// </summary>
        public static string GetDisplayName(this Delegate thisDelegate)
        {
            if (thisDelegate == null)
            {
                return "<NULL>";
            }

            var methodInfo = thisDelegate.Method;

            // Gives the declaring type's full name plus the method, e.g. "Ns.Worker.Run". The
            // target instance is left out, so delegates on two instances read alike.
            return methodInfo.DeclaringType + "." + methodInfo.Name;
        }
    }
}
