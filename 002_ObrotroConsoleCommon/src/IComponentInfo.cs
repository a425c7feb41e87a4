/*
 * Exposes a component's version, name and error-id prefix strings.
 */
namespace Obrotro.Console.Common
{
    public interface IComponentInfo
    {
        string Version { get; }
        string ComponentName { get; }
        string ErrorIdPrefix { get; }     
    }
}
