using System;
using System.ComponentModel;

namespace Obrotro.Console.Common.ServiceOperation
{
    /// <summary>
    /// Progress information of a long asynchronous operation.
    /// </summary>
    public interface IProgressInformation : INotifyPropertyChanged
    {
        /// <summary>
        /// Indicates a progress status of a long asynchronous operation. 
        /// Possible values for State property are: NotStarted, Running, Complete, CompleteWithWarning, Warning, Failed, Canceled.
        /// </summary>
        ProgressState State { get; }

        /// <summary>
        /// An expression of progress as a percentage of the whole operation.
        /// When State is other than Running, this property must be ignored.
        /// </summary>
        double ProgressPercentage { get; }

        /// <summary>
        /// An optional message associated with the progress, which is typically a human-readable string.
        /// </summary>
        String ProgressMessage { get; }

        /// <summary>
        /// Flag is set to false if the operation is cancelled or has finished; true if it is running.
        /// </summary>
        bool IsRunning { get; }
    }
}
