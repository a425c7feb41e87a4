using System;
using System.Net;
using System.Web;
using System.Text;
using System.Diagnostics.CodeAnalysis;
using System.Threading;

namespace TaasWebServiceClient
{
     public enum ObrotroProduct
     {
         NetScaler,
         XenDesktop,
         XenApp,
         XenServer,
         XenClient
     }

    public enum ProxyMode
    {
        Direct,
        System,
        User
    }

    /// <summary>
    /// Holds one signed-in session against the support site: the constructor logs in, and every
    /// later request sends the cookies captured then.
    /// </summary>
    public class TaasUserInfo
    {
        public TaasUserInfo(string site, string usr, string pwd, ProxyStrategy proxyStrategy)
        {
            this.TaasSiteAddress = site;
            // A null strategy falls back to direct connections, so the login request below always
            // has a strategy to use.
            this.proxyStrategy = proxyStrategy ?? new ProxyStrategy(ProxyMode.Direct, null, null);
            // Signing in happens during construction, so a bad site, user or password makes the
            // constructor throw UploadException.
            this.Authenticate(usr, pwd);
        }


        public void SetProxyStrategy(ProxyStrategy proxyStrategy)
        {
            // Only requests made after this call use the new strategy; the session cookies from
            // login are kept.
            this.proxyStrategy = proxyStrategy;
        }
        /// <summary>
        /// GetLegalAgreed
        /// Requests the agreed legal version of the terms of service.
        /// </summary>
        /// <param name="format">the format of the response, can be xml, json, html, text</param>
        /// <param name="msg">Response from taas</param>
        /// <returns>The HTTP status code of the request.</returns>
        public int GetLegalAgreed(string format,out string msg)
        {
         
            return SendWebRequest(TaasSiteAddress + @"legal/getagree/?format=" + format, out msg);
        }

        /// <summary>
        /// SetLegalAgreed
        /// The use of Taas means the user has agreed the terms of service
        /// </summary>
        /// <param name="isAgreed">TRUE= agreed, FALSE = disagree</param>
        /// <param name="version">The version of the Terms service contract agreed to.</param>
        /// <param name="format"> the format of the response, can be xml, json, html, text</param>
        /// <param name="msg">Response from taas</param>
        /// <returns>The HTTP status code of the request.</returns>
        public int SetLegalAgreed(bool isAgreed, int version, string format, out string msg)
        {     
            // The version goes into the query as an integer and the choice as "yes" or "no", for
            // example "&version=3&agree=yes".
            return SendWebRequest(TaasSiteAddress + @"legal/setagree/?format=" + format + "&version=" + version + "&agree=" + (isAgreed ? @"yes" : @"no"), out msg);
        }


        /// <summary>
        /// GetLegalTerm
        /// Return the the text version of the Terms.
        /// </summary>
        /// <param name="format">the format of the response, can be xml, json, html, text</param>
        /// <param name="msg">Response from taas</param>
        /// <returns>The HTTP status code of the request.</returns>
        public int GetLegalTerm(string format,out string msg)
        {
            string userCulture = Thread.CurrentThread.CurrentCulture.Name;
            // The en-US culture sends no loc parameter; any other culture name, such as "de-DE",
            // is passed as loc.
            if (string.Compare(userCulture, "en-US", StringComparison.OrdinalIgnoreCase) == 0)
            {
                return SendWebRequest(TaasSiteAddress + @"legal/?format=" + format , out msg);
            }
            else
            {
                return SendWebRequest(TaasSiteAddress + @"legal/?format=" + format + "&loc=" + userCulture, out msg);
            }
           
        }

        public CookieContainer GetAuthCookies()
        {
            // Callers get the same container the client uses, so cookies added to it also go out
            // with this client's requests.
            return authCookies;
        }
        private CookieContainer authCookies;
        private ProxyStrategy proxyStrategy;

        /// <summary>
        /// Send a request to taas server, to get the keys for a user.
        /// </summary>
        /// <param name="res"></param>
        public void GetKey(out string res)
        {
            HttpWebRequest request = proxyStrategy.CreateHttpWebRequestWithProperProxy(new Uri(TaasSiteAddress + @"upload/key/get/"));
            request.CookieContainer = authCookies;
            request.ContentType = @"application/x-www-form-urlencoded";
            // The body is always the single form field "req=datalist".
            string requestString = "req=" + HttpUtility.UrlEncode("datalist");
            byte[] requestBuffer = Encoding.UTF8.GetBytes(requestString);
            // Any status other than 200 throws, and the response text in res is not returned to
            // the caller.
            if (200 != IOHelper.SendWebRequest(request, requestBuffer, requestBuffer.Length, out res))
            {
                throw new UploadException("GetWorkspaceUsage exception!");
            }
        }

        [SuppressMessage("Microsoft.Security", "CA3054:UriMustNotBeAString", Justification = "This code can only run under Full Trust")]
        public int CreateKey(string name, out string msg)
        {
            return SendWebRequest(TaasSiteAddress 
                + @"upload/key/new/?name=" + HttpUtility.UrlEncode(name), out msg);
        }

        public void GetWorkspaceUsage(out string res) 
        {
            // The workspace path is appended after the site address, which must end with "/" to
            // form a valid URL.
            HttpWebRequest request = proxyStrategy.CreateHttpWebRequestWithProperProxy(new Uri(TaasSiteAddress + @"AutoSupport/workspace/customer/"));
            request.CookieContainer = authCookies;
            request.ContentType = @"application/x-www-form-urlencoded";
            string requestString = "req=" + HttpUtility.UrlEncode("datalist");
            byte[] requestBuffer = Encoding.UTF8.GetBytes(requestString);
            
            if (200 != IOHelper.SendWebRequest(request, requestBuffer, requestBuffer.Length, out res))
            {
                throw new UploadException("GetWorkspaceUsage exception!");
            }
        }
        /// <summary>
        /// The authentication will generate the .ASPAUTH cookie in authCookies.
        /// And every authenticaion need by following requests will use this cookie.
        /// </summary>
        /// <param name="usr">The user name you get when you create a user in taas.</param>
        /// <param name="pwd">The password of the user.</param>
        [SuppressMessage("Microsoft.Security", "CA3054:UriMustNotBeAString", Justification = "This code can only run under Full Trust")]
        private void Authenticate(string usr, string pwd)
        {
            string authUrl = TaasSiteAddress + @"login/";

            HttpWebRequest request = proxyStrategy.CreateHttpWebRequestWithProperProxy(new Uri(authUrl));
            // A fresh container replaces any earlier cookies, so the login response alone fills
            // the session cookies.
            authCookies = new CookieContainer();
            request.CookieContainer = authCookies;
            
            request.ContentType = @"application/x-www-form-urlencoded";         
            // Both values are URL-encoded so that characters such as "&" or "=" in a password do
            // not split the form fields.
            string requestString = "usr=" + HttpUtility.UrlEncode(usr)
                + "&pwd=" + HttpUtility.UrlEncode(pwd);
            byte[] requestBuffer = Encoding.UTF8.GetBytes(requestString);
            string res; 
            //Only return 200, we consider the athenticate successful, 
            if (200 != IOHelper.SendWebRequest(request, requestBuffer, requestBuffer.Length, out res)
                || res != "{ \"result\": \"Ok\" }") //200 OK
            {
                // The server's reply becomes the exception message.
                throw new UploadException(res);
            }
        }

        private int SendWebRequest(string url, out string res)
        {
            try
            {
                HttpWebRequest request = proxyStrategy.CreateHttpWebRequestWithProperProxy(new Uri(url));

                request.CookieContainer = authCookies;

                // GET-style call with no body, so the buffer is null and the length is 0.
                return IOHelper.SendWebRequest(request, null, 0, out res);
            }
            catch (HttpException e)
            {
                res = e.Message;
                return 500;   //http status code InternalServerError
            }

        }
        /// <summary>
        /// Taas Site, using subpath instead of subdomain to target host,
        /// if you want to change, change it start with https:// and end with /.
        /// </summary>
        public string TaasSiteAddress
        {
            get { return taasSiteAddress; }
            set { taasSiteAddress = value; }
        }

        private string taasSiteAddress;
    }
}
