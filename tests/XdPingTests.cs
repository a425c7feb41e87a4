/*
 * Tests XdPing in two ways. Some tests run it as a process through MonoRun and check the help,
 * invalid-option and version-check output; version.xml in the working folder supplies the version
 * to compare against. The others call its static members in-process. These in-process tests share
 * the static sErrors summary list: Step replaces it with an empty list and captures the console
 * while a step runs, and Summary then reads what the step added. Static flags a test changes are
 * set back in finally blocks, because the fields persist across tests in the process.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.NetworkInformation;
using System.Net.Sockets;
using System.Reflection;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using XdPing;
using Xunit;

namespace Tests
{
    public class XdPingTests
    {
        [Fact]
        public void HelpSwitchPrintsTheHelp()
        {
            string output = MonoRun.Run("XdPing.exe", MonoRun.NewFolder(), null, "/help");
            Assert.Contains("XdPing /Host[<HostName>  <...>] </CheckAllDCTimes> </Help>", output);
            Assert.Contains("/CheckAllDCTimes: Checks the time on all domain controllers in the domain.", output);
            Assert.DoesNotContain("Invalid Options", output);
        }

        [Fact]
        public void UnknownOptionPrintsInvalidOptionsThenTheHelp()
        {
            string output = MonoRun.Run("XdPing.exe", MonoRun.NewFolder(), null, "/bogus");
            int invalid = output.IndexOf("Invalid Options");
            // "Invalid Options" must appear, and the help usage line must come after it. The full
            // output is the failure message so a mismatch can be diagnosed.
            Assert.True(invalid >= 0 && output.IndexOf("XdPing /Host[<HostName>", invalid) > invalid, output);
        }

        [Fact]
        public void VersionCheckReportsALaterVersionFromTheSetDocument()
        {
            string folder = MonoRun.NewFolder();
            File.WriteAllText(Path.Combine(folder, "version.xml"),
                "<Tools><XDPing.exe version=\"99.0.0.0\"/><ArticleUrl>http://127.0.0.1/xdping</ArticleUrl></Tools>");
            string output = MonoRun.Run("XdPing.exe", folder, null, "/help");
            Assert.Contains("There is a newer version (99.0.0.0) of this tool avaliable. See article for details - http://127.0.0.1/xdping", output);
        }

        [Fact]
        public void VersionCheckComparesEachPartInTurn()
        {
            string folder = MonoRun.NewFolder();
            File.WriteAllText(Path.Combine(folder, "version.xml"), "<Tools><XDPing.exe version=\"0.12.0.0\"/></Tools>");
            Assert.Contains("Checking version : You are using the latest version.", MonoRun.Run("XdPing.exe", folder, null, "/help"));
        }

        [Fact]
        public void AVdaWithoutAPortValueKeepsTheDefaultPort()
        {
            const BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            Type xdping = typeof(XdPing.XdPing);
            // Setting both flags sends SetWcfPort down its VDA path. They are cleared before the
            // assert so that a failure cannot leak them into other tests.
            xdping.GetField("bisVDA", flags).SetValue(null, true);
            xdping.GetField("bisX86", flags).SetValue(null, true);
            try
            {
                xdping.GetMethod("SetWcfPort", flags).Invoke(null, null);
            }
            finally
            {
                xdping.GetField("bisVDA", flags).SetValue(null, false);
                xdping.GetField("bisX86", flags).SetValue(null, false);
            }
            Assert.Equal(80, xdping.GetField("wcfPort", flags).GetValue(null));
        }

        /// <summary>
        /// Points at the non-public static summary list that XdPing's steps append their entries
        /// to.
        /// </summary>
        static readonly FieldInfo Errors = typeof(XdPing.XdPing).GetField("sErrors", BindingFlags.NonPublic | BindingFlags.Static);

        /// <summary>
        /// Calls one of XdPing's own steps with a fresh summary, as Main starts it, and gives back
        /// what it wrote to the console.
        /// </summary>
        static string Step(Action step)
        {
            // A fresh list means entries from earlier tests or steps never count toward this one.
            Errors.SetValue(null, new List<DisplayError>());
            TextWriter console = Console.Out, output = new StringWriter();
            // Console output is redirected into a StringWriter, and the original writer is
            // restored in finally even if the step throws.
            Console.SetOut(output);
            try
            {
                step();
            }
            finally
            {
                Console.SetOut(console);
            }
            return output.ToString();
        }

        static List<DisplayError> Summary()
        {
            return (List<DisplayError>)Errors.GetValue(null);
        }

        [Fact]
        public void HostSwitchPingsEachHostAndSummarisesTheClosedOne()
        {
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int open = ((IPEndPoint)listener.LocalEndpoint).Port;
            // A second listener is started only to obtain a free port and then stopped, so
            // connecting to that port is refused.
            var closedListener = new TcpListener(IPAddress.Loopback, 0);
            closedListener.Start();
            int closed = ((IPEndPoint)closedListener.LocalEndpoint).Port;
            closedListener.Stop();
            // The fake service reads request lines up to the blank line and answers 100 Continue.
            // ReadByte then holds the connection until XdPing sends a byte or closes it.
            Task service = Task.Run(() =>
            {
                using (TcpClient client = listener.AcceptTcpClient())
                {
                    NetworkStream stream = client.GetStream();
                    var request = new StreamReader(stream);
                    while (request.ReadLine() != "") { }
                    byte[] reply = System.Text.Encoding.ASCII.GetBytes("HTTP/1.1 100 Continue\r\n\r\n");
                    stream.Write(reply, 0, reply.Length);
                    stream.ReadByte();
                }
            });
            string output = Step(() =>
            {
                // In Main, ShowNICs has named the adapter of each local address by now; under Mono it
                // stops at an address property that Mono lacks, so the loopback entry is made here.
                ((Dictionary<IPAddress, NetworkInterface>)typeof(XdPing.XdPing).GetField("IPtoNIC", BindingFlags.NonPublic | BindingFlags.Static).GetValue(null))[IPAddress.Loopback] =
                    NetworkInterface.GetAllNetworkInterfaces().First(n => n.NetworkInterfaceType == NetworkInterfaceType.Loopback);
                // The list holds the open port, the refused port and a trailing null entry, which
                // the asserts expect to produce no summary entry.
                XdPing.XdPing.QuerySpecifiedHosts(new[] { "127.0.0.1:" + open, "127.0.0.1:" + closed, null });
            });
            // Waiting up to ten seconds confirms the fake service was actually contacted and
            // finished.
            Assert.True(service.Wait(10000));
            listener.Stop();
            Assert.Contains("Controller: 127.0.0.1:" + open + Environment.NewLine + "    DNS Lookup(127.0.0.1):", output);
            Assert.Contains("Service = Listening", output);
            // Only the refused port produces a summary entry; the listening host adds none.
            Assert.Equal(new[] { "Connect = Unable to open connection to 127.0.0.1:" + closed }, Summary().Select(d => d.GetMessage()));
        }

        [Fact]
        public void SummaryCsvHasAHeaderAndALinePerEntry()
        {
            string file = Path.Combine(MonoRun.NewFolder(), "xdping.csv");
            Step(() =>
            {
                // The second argument picks the type, going by the expected lines: 2 becomes
                // [Error] and 1 becomes [Warning]. Leading spaces in the text are kept.
                XdPing.XdPing.AddToSummary("  Unable to find farm", 2);
                XdPing.XdPing.AddToSummary("Late clock", 1);
                XdPing.XdPing.WriteOutSummaryCSV(file);
            });
            // The header comes first. Each entry follows as type, comma, then the message verbatim
            // with no space added.
            Assert.Equal(new[] { "Message Type, Message", "[Error],  Unable to find farm", "[Warning],Late clock" }, File.ReadAllLines(file));
        }

        [Fact]
        public void DnsFailuresAreSummarisedByThePrintedIndex()
        {
            // The empty type list selects the parameterless ShowDNS overload.
            string output = Step(() => typeof(XdPing.XdPing).GetMethod("ShowDNS", BindingFlags.NonPublic | BindingFlags.Static, null, Type.EmptyTypes, null).Invoke(null, null));
            // Maps each printed address to the index number shown before it.
            var printed = Regex.Matches(output, @"Address #(\d+) = (\S+) ").Cast<Match>().ToDictionary(m => m.Groups[2].Value, m => m.Groups[1].Value);
            var failures = Summary().Select(d => Regex.Match(d.GetMessage(), @"^DNS check failure on address #(\d+) = (\S+) ")).ToList();
            // The test needs at least one local address whose reverse lookup fails; otherwise it
            // fails and shows the output.
            Assert.True(failures.Count > 0, "no local address failed its reverse lookup here:" + output);
            // Each failure entry's index must equal the index printed for the same address.
            Assert.All(failures, m => Assert.Equal(printed[m.Groups[2].Value], m.Groups[1].Value));
        }
    }
}
