using System;

namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Enumeration of long asychronous operation states.
    /// For more information see <see cref="IProgressInformation"/>
    /// </summary>
    public enum ProgressState
    {
        /// <summary>
        /// Only Running gives ProgressPercentage meaning; every other state requires ignoring the
        /// percentage.
        /// </summary>
        NotStarted, Running, Complete, CompleteWithWarning, Warning, Failed, Canceled
    }
}
