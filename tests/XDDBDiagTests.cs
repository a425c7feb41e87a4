using Xunit;

namespace Tests
{
    public class XDDBDiagTests
    {
        [Fact]
        public void HelpSwitchPrintsTheHelp()
        {
            string output = MonoRun.Run("XDDBDiag.exe", MonoRun.NewFolder(), null, "/?");
            Assert.Contains("Command line Parameters [windows] [SQL server] [SQL Database]", output);
            Assert.Contains("XDDBDiag windows sqlserver.mydomain.net mydatabase", output);
        }
    }
}
