/*
 * Declares task reporting by named steps and by error, warning, success or info messages, all with
 * localizable text.
 */
using System.ComponentModel;

namespace Obrotro.Console.Common
{
    public interface ITaskLogger
    {
        void StartStep([Localizable(true)] string stepName);

        /// <summary>
        /// Details are optional and default to null; the flag tells whether they are
        /// XHTML-formatted and defaults to false.
        /// </summary>
        void ReportError([Localizable(true)] string message, string details = null, bool detailsAreXhtmlFormatted = false);

        void ReportWarning([Localizable(true)] string message, string details = null, bool detailsAreXhtmlFormatted = false);

        void ReportSuccess([Localizable(true)] string message, string details = null, bool detailsAreXhtmlFormatted = false);

        void ReportInfo([Localizable(true)] string message, string details = null, bool detailsAreXhtmlFormatted = false);
    }
}
