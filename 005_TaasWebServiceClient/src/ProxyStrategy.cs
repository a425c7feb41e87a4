/*
 * Builds HttpWebRequests whose proxy follows the mode fixed at construction. System mode uses the
 * system's configured proxy. User mode builds a WebProxy from the stored address and credentials.
 * Any other mode connects directly. The address and credentials are read only in User mode.
 */
using System;
using System.Net;

namespace TaasWebServiceClient
{
    /// <summary>
    /// Chooses how requests reach the site: with no proxy, through the system's proxy, or
    /// through the user's proxy address and credentials.
    /// </summary>
    public class ProxyStrategy
    {
        private ProxyMode mode;
        private string proxyAddress;
        private ICredentials proxyCredentials;

        public ProxyStrategy(ProxyMode mode, string proxyAddress, ICredentials proxyCredentials)
        {
            this.mode = mode;
            this.proxyAddress = proxyAddress;
            this.proxyCredentials = proxyCredentials;
        }

        public HttpWebRequest CreateHttpWebRequestWithProperProxy(Uri uri)
        {
            HttpWebRequest request = (HttpWebRequest)WebRequest.Create(uri);
            switch (this.mode)
            {
                case ProxyMode.System:
                    request.Proxy = WebRequest.GetSystemWebProxy();
                    break;
                case ProxyMode.User:
                    request.Proxy = new WebProxy(this.proxyAddress) { Credentials = this.proxyCredentials };
                    break;
                default:
                    // A null Proxy makes HttpWebRequest skip every proxy, including any default
                    // one taken from configuration.
                    request.Proxy = null;
                    break;
            }
            return request;
        }
    }
}
