using Unity;

namespace Obrotro.Console.Common
{
    /// <summary>
    /// Indicates a class uses dependency injection using the microsoft unity framework.
    /// </summary>
    public interface IUsesUnityContainer
    {
        /// <summary>
        /// The Unity container from which the implementing class resolves its dependencies.
        /// </summary>
        IUnityContainer Container { get; }
    }
}
