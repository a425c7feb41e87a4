using System;
using System.Collections.Generic;
using System.IO;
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

        [Theory]
        [InlineData("Invalid SQL Security Options", "sql", "a", "b", "c", "d", "e", "f")]
        [InlineData("Invalid Windows Security Options", "windows", "a", "b", "c", "d", "e")]
        public void TooManyArgumentsAreRejected(string message, params string[] args)
        {
            string output = MonoRun.Run("XDDBDiag.exe", MonoRun.NewFolder(), null, args);
            Assert.Contains(message, output);
            Assert.DoesNotContain("Preparing to execute", output);
        }

        [Fact]
        public void SqlRunEndsAtTheRefusedConnection()
        {
            string folder = MonoRun.NewFolder();
            string output = MonoRun.Run("XDDBDiag.exe", folder, null, "sql", "127.0.0.1", "SiteDB", "sa", "secret");
            Assert.Contains("DisableUpdateNotification = true", output);
            Assert.Contains("Preparing to execute database consistency checks...", output);
            Assert.EndsWith("GetSchemaVersion Failed!", output);
            Assert.Contains("GetSchemaVersion Failed!", File.ReadAllText(Path.Combine(folder, "XDDBDiagLog.txt")));
        }

        [Theory]
        [InlineData(true, "GetSchemaVersion Failed!")]
        [InlineData(false, "Command line Parameters [windows] [SQL server] [SQL Database]")]
        public void NoArgumentsRunTheChecksOnTheRegistryControllerOrShowTheHelp(bool controller, string expected)
        {
            string folder = MonoRun.NewFolder(), store = Path.Combine(folder, "registry");
            const string connection = "Data Source=127.0.0.1;Initial Catalog=SiteDB;Integrated Security=True;Connect Timeout=1";
            MonoRegistry.Write(store, @"SOFTWARE\Obrotro\XDServices\Broker\DataStore\Connections", "ConnectionString", connection);
            if (controller)
                MonoRegistry.Write(store, @"SOFTWARE\Obrotro\DesktopServer\DataStore\Connections\Controller", "ConnectionString", connection);
            string output = MonoRun.Run("XDDBDiag.exe", folder, new Dictionary<string, string> { ["MONO_REGISTRY_PATH"] = store });
            Assert.Contains(expected, output);
            Assert.Equal(controller, output.Contains("Preparing to execute database consistency checks..."));
        }

        [Theory]
        [InlineData("delete from chb_Config.SchemaInfo")]
        [InlineData("select 1; UPDATE t set a = 1")]
        [InlineData("drop table t")]
        public void ChangingSqlInTheSettingsFailsTheSecurityCheck(string sql)
        {
            string folder = MonoRun.NewFolder();
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XDDBDiag.exe"), Path.Combine(folder, "XDDBDiag.exe"));
            File.WriteAllText(Path.Combine(folder, "XDDBDiag.exe.config"),
                "<configuration><appSettings><add key=\"sqlQuery\" value=\"" + sql + "\" /></appSettings></configuration>");
            string output = MonoRun.Run(Path.Combine(folder, "XDDBDiag.exe"), folder, null, "sql", "127.0.0.1", "SiteDB", "sa", "secret");
            Assert.Contains("Security Check Failed you can not remove data update/dropt/delete not allowed", output);
            Assert.DoesNotContain("Preparing to execute", output);
        }
    }
}
