using System.IO;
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
    }
}
