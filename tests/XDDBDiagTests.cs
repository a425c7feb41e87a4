/*
 * Exercises the XDDBDiag executable in two ways. Most tests start it as a separate process through
 * MonoRun, with a fresh working folder, optional environment variables and arguments, then check
 * the captured console text. The others load its assembly and drive non-public members of Program,
 * DBHandler and VersionUpdate by reflection. The process tests cover help, argument-count
 * rejection, a SQL run ending at the refused connection, registry-driven defaults and the SQL
 * check on the config file. The reflection tests change the process's current directory and
 * culture, and put them back in finally blocks so later tests in the same process see the
 * originals.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Reflection;
using System.Text;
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

        /// <summary>
        /// The first value is the expected message and the rest form the argument list: the mode
        /// word followed by six extra values for sql or five for windows. Each case must be
        /// rejected before the checks start, so "Preparing to execute" must not appear.
        /// </summary>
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
            // The run gets as far as the schema version query, which fails on the refused
            // connection. The same failure line must also reach XDDBDiagLog.txt in the working
            // folder.
            string output = MonoRun.Run("XDDBDiag.exe", folder, null, "sql", "127.0.0.1", "SiteDB", "sa", "secret");
            Assert.Contains("DisableUpdateNotification = true", output);
            Assert.Contains("Preparing to execute database consistency checks...", output);
            // EndsWith makes the failure the last thing printed, so nothing else runs after it.
            Assert.EndsWith("GetSchemaVersion Failed!", output);
            Assert.Contains("GetSchemaVersion Failed!", File.ReadAllText(Path.Combine(folder, "XDDBDiagLog.txt")));
        }

        [Theory]
        [InlineData(true, "GetSchemaVersion Failed!")]
        [InlineData(false, "Command line Parameters [windows] [SQL server] [SQL Database]")]
        public void NoArgumentsRunTheChecksOnTheRegistryControllerOrShowTheHelp(bool controller, string expected)
        {
            // Mono keeps registry keys under the folder named by MONO_REGISTRY_PATH. Writing into
            // store and passing that variable in the environment gives the child process these
            // keys.
            string folder = MonoRun.NewFolder(), store = Path.Combine(folder, "registry");
            // Connect Timeout=1 stops the refused connection from holding the run for the
            // SqlClient default of fifteen seconds.
            const string connection = "Data Source=127.0.0.1;Initial Catalog=SiteDB;Integrated Security=True;Connect Timeout=1";
            // The broker connection is always written, so only the controller key decides the
            // outcome. With it the checks start and fail at the schema query; without it the help
            // text is shown. The last assert checks both directions.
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
            // The exe is copied next to its own XDDBDiag.exe.config, because .NET reads
            // appSettings from the config file beside the executable.
            File.Copy(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "XDDBDiag.exe"), Path.Combine(folder, "XDDBDiag.exe"));
            // sql goes into the attribute value unescaped, so each case must contain no quotes or
            // angle brackets; all three rows keep to this.
            File.WriteAllText(Path.Combine(folder, "XDDBDiag.exe.config"),
                "<configuration><appSettings><add key=\"sqlQuery\" value=\"" + sql + "\" /></appSettings></configuration>");
            string output = MonoRun.Run(Path.Combine(folder, "XDDBDiag.exe"), folder, null, "sql", "127.0.0.1", "SiteDB", "sa", "secret");
            Assert.Contains("Security Check Failed you can not remove data update/dropt/delete not allowed", output);
            // The check must reject the query before any database work is announced.
            Assert.DoesNotContain("Preparing to execute", output);
        }

        /// <summary>
        /// The seven statistics names. Each is handed to a DBHandler, and each is expected as name
        /// + ".csv" in the exe's folder.
        /// </summary>
        static readonly string[] Statistics = { "sqlSQLServerInfo", "sqlSQLServerDBBackup", "sqlSQLServerDBSize", "sqlSQLServerConnection", "sqlSQLPerfCounters", "sqlSQLTransactionLogInfo", "sqlSQLProdEditInfo" };

        /// <summary>
        /// Makes the statistics CSVs through DBHandler, as a connected run's QueryDB does, in the
        /// exe's folder (the current folder, as the README starts it), then zips them with the
        /// refused connection's empty table list. Gives back the zip's entries and the CSVs left
        /// behind.
        /// </summary>
        static Tuple<string[], string[]> ZipStatistics(params string[] args)
        {
            Assembly diag = Assembly.Load("XDDBDiag");
            Type program = diag.GetType("XD5DSOutput.Program"), handler = diag.GetType("XD5DSOutput.DBHandler");
            BindingFlags flags = BindingFlags.NonPublic | BindingFlags.Static;
            // The exe's folder is where the test host loaded it from, a shadow copy.
            string folder = Path.GetDirectoryName(diag.Location), zip = Path.Combine(folder, Environment.MachineName + "_XDDBDiag_Output.zip"), current = Environment.CurrentDirectory;
            File.Delete(zip);
            // The test's arguments go straight to CheckForSQLStats. The second test expects the
            // "sqlstats" argument to keep the CSVs out of the zip and on disk.
            program.GetMethod("CheckForSQLStats", flags).Invoke(null, new object[] { args });
            foreach (string name in Statistics)
            {
                // Constructing a DBHandler for a name opens its Datalog writer. Writing one row
                // and closing the writer flushes it, so the zip can hold "row of <name>".
                var csv = (StreamWriter)handler.GetField("Datalog").GetValue(Activator.CreateInstance(handler, name));
                csv.WriteLine("row of " + name);
                csv.Close();
            }
            // ZipFiles works from the current directory, so the directory is switched to the exe's
            // folder and restored in finally even if the call throws.
            Environment.CurrentDirectory = folder;
            try
            {
                program.GetMethod("ZipFiles", flags).Invoke(null, new object[] { "Data Source=127.0.0.1;Initial Catalog=SiteDB;Integrated Security=True;Connect Timeout=1" });
            }
            finally
            {
                Environment.CurrentDirectory = current;
            }
            using (ZipArchive archive = new ZipArchive(File.OpenRead(zip)))
            {
                // Item1 keeps only non-empty CSV entries, trimmed, so the empty table-list file is
                // ignored. Item2 lists the statistics files still in the folder after zipping.
                return Tuple.Create(archive.Entries.Where(e => e.Name.EndsWith(".csv") && e.Length > 0).Select(e => new StreamReader(e.Open()).ReadToEnd().Trim()).ToArray(),
                    Statistics.Where(name => File.Exists(Path.Combine(folder, name + ".csv"))).ToArray());
            }
        }

        [Fact]
        public void StatisticsCsvsAreZippedUnlessSqlStatsIsGiven()
        {
            // Without arguments, all seven rows must be in the zip (order ignored) and no CSV left
            // behind. With "sqlstats", no non-empty CSV is zipped and all seven stay, in declared
            // order.
            var zipped = ZipStatistics();
            Assert.Equal(Statistics.Select(name => "row of " + name).OrderBy(x => x), zipped.Item1.OrderBy(x => x));
            Assert.Empty(zipped.Item2);
            var kept = ZipStatistics("sqlstats");
            Assert.Empty(kept.Item1);
            Assert.Equal(Statistics, kept.Item2);
        }

        /// <summary>
        /// Hands the update check its version manifest from memory in place of the https address.
        /// </summary>
        class Manifest : WebRequest, IWebRequestCreate
        {
            /// <summary>
            /// Once registered for a prefix, this single instance is returned for every address
            /// under that prefix.
            /// </summary>
            WebRequest IWebRequestCreate.Create(Uri uri) { return this; }
            public override ICredentials Credentials { get; set; }
            /// <summary>
            /// Each call builds a new Response whose stream is a fresh MemoryStream, so the
            /// manifest can be read more than once.
            /// </summary>
            public override WebResponse GetResponse() { return new Response(); }

            class Response : WebResponse
            {
                public override Stream GetResponseStream()
                {
                    return new MemoryStream(Encoding.UTF8.GetBytes("<Tools><XDDBDiag.exe version=\"1.5\" /><ArticleUrl>https://updates.example/article</ArticleUrl></Tools>"));
                }
            }
        }

        [Fact]
        public void DottedLatestVersionIsReadAlikeUnderACommaCulture()
        {
            // RegisterPrefix is process-wide: later requests under this prefix in the same test
            // run also receive the manifest.
            WebRequest.RegisterPrefix("https://updates.example/", new Manifest());
            Type update = Assembly.Load("XDDBDiag").GetType("XD5DSOutput.VersionUpdate");
            object latest = Activator.CreateInstance(update);
            CultureInfo current = CultureInfo.CurrentCulture;
            // de-DE uses a comma as its decimal separator. A culture-sensitive parse of the dotted
            // "1.5" would therefore not give 1.5.
            CultureInfo.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                // 2.0 is above the manifest's 1.5, so the call must report current. The
                // latestversion field, read afterwards, must hold exactly 1.5.
                Assert.True((bool)update.GetMethod("IsCurrentVersion").Invoke(latest, new object[] { 2.0 }));
                Assert.Equal(1.5, update.GetField("latestversion").GetValue(latest));
            }
            finally
            {
                CultureInfo.CurrentCulture = current;
            }
        }
    }
}
