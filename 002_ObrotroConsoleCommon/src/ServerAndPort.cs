/*
 * Parses "host" or "host:port" through Uri, falling back to the supplied default port.
 */
using System;
using System.Globalization;

namespace Obrotro.Console.Common
{
    public class ServerAndPort
    {
        public string Server { get; set; }
        public int Port { get; set; }

        public ServerAndPort(string serverAndPort, int defaultPort)
        {
            Uri uri = new Uri(string.Format(CultureInfo.InvariantCulture, "dummyuri://{0}", serverAndPort));
            Server = uri.Host;
            Port = uri.Port;

            // The made-up scheme has no default port, so Uri reports -1 when none is written.
            if (Port == -1)
                Port = defaultPort;
        }
    }
}
