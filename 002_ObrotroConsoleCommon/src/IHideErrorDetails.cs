namespace Obrotro.Console.Common
{
    /// <summary>
    ///     Represents an exception which the UI shouldn't show the details for.
    /// </summary>
    public interface IHideErrorDetails
    {
        /// <summary>
        /// False lets the UI show the exception's full details.
        /// </summary>
        bool HideErrorDetails { get; }
    }
}
