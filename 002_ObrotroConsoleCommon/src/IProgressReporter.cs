    /*
     * Declares settable progress state: localizable title and description text, an indeterminate
     * flag, and double maximum and current values.
     */
    using System.ComponentModel;

namespace Obrotro.Console.Common
{
    public interface IProgressReporter
    {
        [Localizable(true)]
        string Title { get; set; }

        [Localizable(true)]
        string DescriptionContents { get; set; }

        bool IsIndeterminate { get; set; }

        double ProgressMaximum { get; set; }
        double ProgressValue { get; set; }
    }
}
