/*
 * Declares one method that returns an identifier as a string.
 */
namespace Obrotro.Console.Common
{
    public interface IUniqueIdentifier
    {
        string GetUniqueIdentifier();
    }
}
