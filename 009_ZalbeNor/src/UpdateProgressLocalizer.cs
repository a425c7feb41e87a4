/*
 * Maps each UpdateProgress stage to its display text from the resource strings. It also exposes
 * the same mapping as an extension method, so callers can write progress.ToLocalizedString().
 */
using ZalbeNor.Properties;
using System.Runtime.CompilerServices;

namespace ZalbeNor
{
    /// <summary>
    /// Define extension methods for the enum type UpdateProgress.
    /// </summary>
    public static class UpdateProgressLocalizer
    {
        public static string Convert(UpdateProgress progress)
        {
            switch (progress)
            {
                case UpdateProgress.Backup:
                    return Resources.UpdateProgress_Backup;
                case UpdateProgress.Download:
                    return Resources.UpdateProgress_Download;
                case UpdateProgress.Expand:
                    return Resources.UpdateProgress_Expand;
                case UpdateProgress.Copy:
                    return Resources.UpdateProgress_Copy;
                case UpdateProgress.Launching:
                    return Resources.UpdateProgress_Launching;
                // Any value outside the five handled stages, including an integer cast to the
                // enum, gets this fixed English text rather than a resource string.
                default:
                    return "Unknown operation";
            }
        }

        /// <summary>
        /// Delegates to Convert, so both call styles always return the same text.
        /// </summary>
        public static string ToLocalizedString(this UpdateProgress progress)
        {
            return UpdateProgressLocalizer.Convert(progress);
        }
    }
}
