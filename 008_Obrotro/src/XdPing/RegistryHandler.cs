/*
 * Declares RegistryHandler, whose LoadXMLDocument method takes an XML string and returns without
 * acting on it.
 */
namespace XdPing
{
    class RegistryHandler
    {
        public void LoadXMLDocument(string sXML)
        {
        }
    }
}
