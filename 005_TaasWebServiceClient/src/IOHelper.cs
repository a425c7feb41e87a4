using System;
using System.Diagnostics;
using System.IO;
using System.Net;

namespace TaasWebServiceClient
{
    /// <summary>
    /// Sends one request and reads its reply, and writes the client's log lines to the trace.
    /// </summary>
    public static class IOHelper
    {
        /// <summary>
        /// Posts the first length bytes of body when body is given, otherwise sends the request as
        /// it is. Returns the HTTP status code, whatever it is, with the reply text in response.
        /// A network failure with no reply throws UploadException.
        /// </summary>
        public static int SendWebRequest(HttpWebRequest request, byte[] body, int length, out string response)
        {
            HttpWebResponse reply;
            try
            {
                if (body != null)
                {
                    request.Method = "POST";
                    request.ContentLength = length;
                    using (Stream stream = request.GetRequestStream())
                    {
                        stream.Write(body, 0, length);
                    }
                }
                reply = (HttpWebResponse)request.GetResponse();
            }
            catch (WebException e)
            {
                reply = e.Response as HttpWebResponse;
                if (reply == null)
                {
                    throw new UploadException(e.Message, e);
                }
            }

            using (reply)
            using (StreamReader reader = new StreamReader(reply.GetResponseStream()))
            {
                response = reader.ReadToEnd();
                return (int)reply.StatusCode;
            }
        }

        public static void Log(string message)
        {
            Trace.WriteLine(DateTime.Now.ToString("s") + " TaasWebServiceClient: " + message);
        }

        public static void Log(Exception e)
        {
            Log(e.ToString());
        }
    }
}
