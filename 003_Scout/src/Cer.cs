using System;
using System.Windows;

namespace Scout
{
    /// <summary>
    /// The crash report the global exception handler shows before the process ends.
    /// </summary>
    public static class Cer
    {
        /// <summary>
        /// Shows the exception's message and stack to the user in a message box titled "Scout error",
        /// so that it is not taken for Scout's main window, whose title ZalbeNor waits for.
        /// </summary>
        public static void ShowReport(Exception e)
        {
            MessageBox.Show(e.Message + Environment.NewLine + Environment.NewLine + e.StackTrace, "Scout error", MessageBoxButton.OK, MessageBoxImage.Error);
        }
    }
}
