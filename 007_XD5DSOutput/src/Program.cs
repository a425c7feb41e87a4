/*
 * Collects diagnostic data from a SQL Server database and packs it into a zip archive named after
 * the machine. Main reads two switches from the app settings. It then either dispatches on the
 * first command-line argument, which ProcessCommandLine and ProcessDBInfo turn into a connection
 * string, or falls back to a connection string read from the registry. Every path that runs the
 * checks ends in AppConfig, which screens the settings, runs the schema checks and, unless
 * disabled, queries every table, every setting whose key starts with "sql" and a set of server
 * statistics, then calls ZipFiles. The static fields carry flags and the database name between
 * these calls, so CheckForSQLStats and the command parsing must finish before AppConfig reads
 * them.
 */
using System;
using System.Configuration;
using System.Diagnostics;
using System.Collections.Generic;


namespace XD5DSOutput
{

    class Program
    {

        // For TRACING
        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");

        /// <summary>
        /// Set by CheckForSQLStats when any argument is "sqlstats"; while it is true, AppConfig
        /// skips the extra server queries and ZipFiles skips their files.
        /// </summary>
        static bool m_SQLStats;
        /// <summary>
        /// When true, ZipFiles is not called, and Main does not add the log file to the archive.
        /// </summary>
        static bool m_DisableDataCompression;
        /// <summary>
        /// When true, AppConfig runs only the schema checks and the registry connection report,
        /// with no table or settings queries.
        /// </summary>
        static bool m_DisableDataExport;
        /// <summary>
        /// Filled from GetSchemaVersion in AppConfig; a value starting with "7" swaps two settings
        /// queries for alternate keys.
        /// </summary>
        static string m_SchemaVersion;
        /// <summary>
        /// Set directly by the "windows" command; when it is still empty, AppConfig parses it out
        /// of the connection string.
        /// </summary>
        static string dbname;

        static void Main(string[] args)
        {



            trace.TraceEvent(TraceEventType.Error, 0, "XDDBDiag ->Main started " + AppVersion());

            m_DisableDataExport = false;
            m_DisableDataCompression = false;
            m_SQLStats = false;
            dbname = string.Empty;
            m_SchemaVersion = string.Empty;

            // At start of the program check if output should be disabled
            string strSetting;

            try
            {
                // Only the exact lowercase string "true" turns a switch on; "True" or a missing
                // key leave it off.
                strSetting = ConfigurationManager.AppSettings["DisableDataExport"];

                if (strSetting == "true")
                {
                    Console.WriteLine("Data export disabled");
                    trace.TraceEvent(TraceEventType.Information, 0, "Data export disabled");
                    m_DisableDataExport = true;
                }

                strSetting = ConfigurationManager.AppSettings["DisableDataCompression"];

                if (strSetting == "true")
                {
                    Console.WriteLine("Data Compression disabled");
                    trace.TraceEvent(TraceEventType.Information, 0, "Date Compression disabled");
                    m_DisableDataCompression = true;
                }
            }
            catch (Exception ex)
            {
                Console.WriteLine("Error Reading Configuration File Exit Error =" + ex.Message);
                // Any failure reading the configuration ends the process here with exit code 0.
                Environment.Exit(0);
            }

            if (args.Length > 0)
            {
                trace.TraceEvent(TraceEventType.Information, 0, "ProcessCommandLine");

                int argIndex = 0;
                foreach (string arg in args)
                {

                    Console.Write(arg);
                    // For the "sql" command, argument 4 is the one ProcessDBInfo places after
                    // "Password=", so that value is masked in the trace while still echoed to the
                    // console above.
                    string traceArg = (argIndex == 4 && args[0].ToLower() == "sql") ? "********" : arg;
                    trace.TraceEvent(TraceEventType.Error, 0, "Arg =" + traceArg);
                    argIndex++;
                }
                // Runs before dispatch so that m_SQLStats is already set when AppConfig checks it.
                CheckForSQLStats(args);
                ProcessCommandLine(args);
            }
            else
            {
                // The constructor enumerates the service subkeys in the registry, and
                // XDDbGetValues reports on them later.
                XDRegDBValues xdreg = new XDRegDBValues();


                string strConnection = xdreg.XDGetDBConnection();

                // Null when the registry key or its ConnectionString value is missing, in which
                // case only help is shown.
                if (strConnection != null)
                {
                    // look in the config file or the registry and the get the dbstring and try to connect
                    AppConfig(strConnection);
                }
                else
                {
                    // Display some help on Settings 
                    DsiplayHelp();
                }



            }

            trace.TraceEvent(TraceEventType.Stop, 0, "XDDBDiag ->Main stopped");
            // Closing the trace source flushes its listeners before XDDBDiagLog.txt is read into
            // the archive below.
            trace.Close();

            // Only the four commands that run checks add the log; help and unknown commands leave
            // the archive alone.
            if (args.Length > 0) {               

                switch(args[0].ToLower()) {
                    case "execute":
                    case "sql":
                    case "windows":
                    case "local":
                     if(!(m_DisableDataExport || m_DisableDataCompression)) {
                        Zip zip = new Zip();     
                        // This is the same archive ZipFiles writes to, so the log ends up
                        // alongside the exported CSV files.
                        zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "XDDBDiagLog.txt");
                     }
                    break;
                }
            }

       
        }


        static void CheckForSQLStats(string[] args)
        {
            foreach (string strArg in args)
            {
                // Case-insensitive and matched at any position, so "sqlstats" can trail any
                // command.
                if (strArg.ToLower() == "sqlstats")
                {
                    m_SQLStats = true;
                }
            }

        }

        static void ProcessCommandLine(string[] args)
        {

            // Safe to index because Main calls this only when args is not empty.
            trace.TraceInformation("command ->" + args[0]);

            if (args.Length > 2)
            {
                trace.TraceInformation("SQL Server ->" + args[1]);
                trace.TraceInformation("SQL Database->" + args[2]);
            }



            switch (args[0].ToLower())
            {



                // Passing null makes AppConfig take the DBConnection string from the configuration
                // file instead of the command line.
                case "execute":
                    // This excutes a scecure config file so we do not trace settings

                    AppConfig(null);
                    break;

                case "sql":
                    // Needs server, database, user and password after "sql"; with fewer than five
                    // arguments nothing runs and nothing is reported.
                    if (args.Length > 4)
                    {
                        trace.TraceInformation("SQL User ->" + args[3]);
                        ProcessDBInfo(ref args);
                    }
                    break;
                case "windows":
                    ProcessDBInfo(ref args);
                    break;
                case "local":
                    ProcessDBInfo(ref args);
                    break;
                case "?":

                    DsiplayHelp();

                    break;
                case "/?":
                    DsiplayHelp();

                    break;
                case "help":
                    DsiplayHelp();

                    break;

                // Unknown commands fall through to the same help text as "?", "/?" and "help".
                default:

                    DsiplayHelp();
                    break;
            }

        }


        /// <summary>
        /// Runs the whole diagnostic for one connection string: a security screen of the settings,
        /// a version check, the schema checks, the registry report, then the data export and
        /// compression unless they are disabled. A null argument means the connection string comes
        /// from the configuration file.
        /// </summary>
        static void AppConfig(string dbconnect)
        {

            string connectionString = "";
            // This allows the passiing of the DB String via the command line

            if (dbconnect == null)
                connectionString = ConfigurationManager.ConnectionStrings["DBConnection"].ConnectionString;
            else
                connectionString = dbconnect;

            // Make sure we do not have any "delete " or "update " changes in the config file -SECURITY
            foreach (var key in ConfigurationManager.AppSettings)
            {
                // Every app setting is screened, not only the "sql" query keys, because the export
                // loop below runs those values as SQL.
                var strKey = (string)key;
                var strSQL = ConfigurationManager.AppSettings[strKey];


                // Lowercasing makes the match case-insensitive; for example "DELETE FROM t"
                // becomes "delete from t" and matches "delete ".
                strSQL = strSQL.ToLower();

                if (strSQL.Contains("delete ") || strSQL.Contains("update ") || strSQL.Contains("drop "))
                {
                    Console.Write("Security Check Failed you can not remove data update/dropt/delete not allowed");
                    trace.TraceEvent(TraceEventType.Critical, 0, "Security Check Failed you can not remove data update/drop/delete not alloweded!");
                    // Returning here stops the run before any query is executed or any file is
                    // written.
                    return;
                }

            }

            Console.WriteLine("XDDBDiag " + AppVersion()  +  " Obrotro Support");
            // Reads DisableUpdateNotification and may fetch the remote version file before any
            // database work.
            VerCheck();


            Console.WriteLine("Preparing to execute database consistency checks...");

            // Run the DB Schema Checker - This is the main Task and therefore code
            DBChecker dbchecker = new DBChecker();

            string strSchemaVersion = dbchecker.GetSchemaVersion(connectionString);
            // Without a schema version the checker script cannot be chosen, so the process exits
            // with code 0.
            if (strSchemaVersion == null)
            {
                Console.Write("GetSchemaVersion Failed!");
                trace.TraceEvent(TraceEventType.Error, 0, "GetSchemaVersion Failed!");
                Environment.Exit(0);
            }
            m_SchemaVersion = strSchemaVersion;
            Console.WriteLine("DBCollation ->{0} ", dbchecker.GetDBCollation(connectionString));
        
            Console.WriteLine("Schema Version Detected = {0}", strSchemaVersion);

            trace.TraceEvent(TraceEventType.Start, 0, "Schema Version =" + strSchemaVersion);

            // Runs the schema-specific consistency checks that the version string selects.
            dbchecker.RunDBCheckerScript(connectionString, strSchemaVersion);






            // Get the Local Regisrty Connection Data Store strings
            XDRegDBValues xdreg = new XDRegDBValues();

            // Writes ControllerDbConnection.csv and returns the same CSV text, which is traced at
            // Start level.
            string strLogData = xdreg.XDDbGetValues();

            trace.TraceEvent(TraceEventType.Start, 0, strLogData);


            if (m_DisableDataExport == false)
            {

                List<string> strDBTables = new List<string>();

                DBHandler db = new DBHandler();
                db.GetDBTables(connectionString, ref strDBTables);

                // The "?" is a placeholder replaced by each table name; the READPAST hint makes
                // the select skip rows that other sessions have locked instead of waiting for
                // them.
                string strSql = "select * from ? with (readpast)";
                string strRealSQL = null;
                string strFilename = null;

                foreach (string table in strDBTables)
                {
                    // Brackets are stripped for the handler name, so "[Users]" becomes "Users" and
                    // the handler is named "sqlUsers"; ZipFiles rebuilds the same name to find
                    // "sqlUsers.csv".
                    strFilename = table.Replace("[", "");
                    strFilename = strFilename.Replace("]", "");
                    DBHandler dbtable = new DBHandler("sql" + strFilename);

                    strRealSQL = strSql.Replace("?", table);

                    dbtable.QueryDB(strRealSQL, connectionString, 1);
                }



                Console.WriteLine("Exporting Data...");
                foreach (var key in ConfigurationManager.AppSettings)
                {
                    var strKey = (string)key;
                    var strValue = ConfigurationManager.AppSettings[strKey];

                    // Only keys that start with "sql" are queries; the other settings, such as the
                    // switches, are skipped.
                    if (strKey.Substring(0, 3) == "sql")
                    {

                        // For schema versions starting with "7", the alternate settings key
                        // supplies the query text, while the handler and its file keep the
                        // original key name.
                        if (strKey == "sqlCurrentConnectionsInfoTaaS" && m_SchemaVersion.StartsWith("7"))
                        {
                            strValue = ConfigurationManager.AppSettings["excaliburCurrentConnectionsInfoTaaS"];
                        }

                        if (strKey == "sqlCatalogsInfoTaaS" && m_SchemaVersion.StartsWith("7"))
                        {
                            strValue = ConfigurationManager.AppSettings["excaliburCatalogsInfoTaaS"];
                        }

                        // The handler is named after the key, and ZipFiles later collects a file
                        // called key + ".csv".
                        DBHandler dbquery = new DBHandler(strKey);
                        trace.TraceInformation(strKey);

                        dbquery.QueryDB(strValue, connectionString, 1);


                    }



                }

                // These extra server queries run only when no argument was "sqlstats".
                if (m_SQLStats == false)
                {
                    // ========== Add SQL Stats ==================================================

                    DBHandler dbsqlvers = new DBHandler("sqlSQLServerInfo");

                    string strsqlvers = "select @@Version as SQLVersion, @@SERVERNAME AS 'ServerName'";
                    dbsqlvers.QueryDB(strsqlvers, connectionString, 1);

                    // sqlSQLServerDBBackup
                    // sqlSQLServerDBSize



                    // Get the DB Name from Database String so we can use it in the middle for Backup and DB Stats

                    int siDBname = connectionString.IndexOf("Initial Catalog=");
                    // Worked example: for "Data Source=s;Initial Catalog=mydb;Integrated
                    // Security=True", the start index is past the 16 characters of "Initial
                    // Catalog=", the next ";" ends the name, and the result is "mydb". With
                    // "Initial Catalog = mydb;" the +17 lands on the space before "mydb", and
                    // ReplaceFirst removes that space.
                    if (siDBname == -1)
                    {
                        siDBname = connectionString.IndexOf("Initial Catalog =") + 17;
                    }
                    else
                        siDBname += 16;
                    int eiDBname = connectionString.IndexOf(";", siDBname);
                    // The "windows" command already set dbname, so the name is parsed from the
                    // string only for the other commands.
                    if (dbname == string.Empty)
                    {
                        dbname = connectionString.Substring(siDBname, eiDBname - siDBname);
                        dbname = ReplaceFirst(dbname, " ", "");
                    }

                    DBHandler dbbackup = new DBHandler("sqlSQLServerDBBackup");

                    // Single quotes in the name are doubled to keep it a valid T-SQL literal, so
                    // "my'db" becomes 'my''db'.
                    string strsqlbackup = @"SELECT  
                       CONVERT(VARCHAR(100), SERVERPROPERTY('Servername')) AS Server, 
                       msdb.dbo.backupset.database_name as DB_Name,  
                       MAX(msdb.dbo.backupset.backup_finish_date) AS Last_Backup 
                       FROM   msdb.dbo.backupmediafamily  
                       INNER JOIN msdb.dbo.backupset ON msdb.dbo.backupmediafamily.media_set_id = msdb.dbo.backupset.media_set_id 
                       WHERE  msdb..backupset.type = 'D' and msdb.dbo.backupset.database_name='" + dbname.Replace("'", "''") + "' GROUP BY msdb.dbo.backupset.database_name ORDER BY msdb.dbo.backupset.database_name";
                    dbbackup.QueryDB(strsqlbackup, connectionString, 1);

                    DBHandler dbsize = new DBHandler("sqlSQLServerDBSize");

                    // sp_helpdb reports the size and files of the named database, with the name
                    // escaped the same way.
                    string strsqldbsize = "exec sp_helpdb '" + dbname.Replace("'", "''") + "'";
                    dbsize.QueryDB(strsqldbsize, connectionString, 1);

                    DBHandler dbconn = new DBHandler("sqlSQLServerConnection");
                    string strsqldbconn = "select * from master.dbo.sysprocesses";
                    dbconn.QueryDB(strsqldbconn, connectionString, 1);

                    DBHandler dbperfcounters = new DBHandler("sqlSQLPerfCounters");

                    string strsqldperfcounters = "SELECT * FROM sys.dm_os_performance_counters";
                    dbperfcounters.QueryDB(strsqldperfcounters, connectionString, 1);

                    string strsqltranslog = @"SELECT  D.[name] AS [db_name], D.[recovery_model_desc],[last_log_backup_date] 
                                                    FROM 
                                                    sys.databases D LEFT JOIN  
                                                    ( 
                                                       SELECT BS.[database_name],  
                                                       MAX(BS.[backup_finish_date]) AS [last_log_backup_date]  
                                                       FROM msdb.dbo.backupset BS  
                                                       WHERE BS.type = 'L'  
                                                       GROUP BY BS.[database_name]  
                                                       ) BS1  
                                                    ON D.[name] = BS1.[database_name] where d.[name]='sqldatabase_name'";
                    // The placeholder text inside the WHERE clause is replaced with the escaped
                    // database name.
                    strsqltranslog = strsqltranslog.Replace("sqldatabase_name", dbname.Replace("'", "''"));
                    DBHandler dbtranslog = new DBHandler("sqlSQLTransactionLogInfo");
                    dbtranslog.QueryDB(strsqltranslog, connectionString, 1);

                    string strsqlprodedition = "SELECT SERVERPROPERTY('productversion') as productversion, SERVERPROPERTY ('productlevel') as productlevel, SERVERPROPERTY ('edition') as edition";

                    DBHandler dbprodeinfo = new DBHandler("sqlSQLProdEditInfo");
                    dbprodeinfo.QueryDB(strsqlprodedition, connectionString, 1);
                }
                // Runs after every export query so that all the CSV files exist before they are
                // packed and deleted.
                if (m_DisableDataCompression == false)
                {
                    ZipFiles(connectionString);
                }
                Console.WriteLine("Export Completed...");


            }
        }

        /// <summary>
        /// Builds a connection string from the arguments and hands it to AppConfig. "windows" takes
        /// server and database with integrated security, "local" uses a fixed local instance and
        /// database, and "sql" takes server, database, user and password. Argument counts outside
        /// the accepted ranges only print and trace an error.
        /// </summary>
        static void ProcessDBInfo(ref string[] args)
        {

            trace.TraceInformation("Enter ProcessDBInfo");

            string firstArg = args[0].ToLower();
            string strConnect = "Data Source=";

            trace.TraceEvent(TraceEventType.Error, 0, "Application Parameters=====================");

            if (firstArg == "windows")
            {

                // A fourth argument is accepted but ignored here, which leaves room for a trailing
                // "sqlstats".
                if (args.Length == 3 || args.Length == 4)
                {


                    strConnect = strConnect + args[1] + ";Initial Catalog=";
                    strConnect = strConnect + args[2] + ";Integrated Security=True";
                    dbname = args[2];
                    AppConfig(strConnect);

                }
                else
                {
                    // Five arguments mean a database name containing a space: "windows srv My DB"
                    // gives "Initial Catalog=My DB".
                    if (args.Length == 5)
                    {

                        strConnect = strConnect + args[1] + ";Initial Catalog=";
                        strConnect = strConnect + args[2] + " " + args[3] + ";Integrated Security=True";
                        dbname = args[2] + " " + args[3];
                        AppConfig(strConnect);

                    }
                    else
                    {

                        Console.WriteLine("Invalid Windows Security Options");
                        trace.TraceEvent(TraceEventType.Error, 0, "Invalid Windows Security Options");
                        foreach (string arg in args)
                        {

                            trace.TraceEvent(TraceEventType.Error, 0, "Arg =" + arg);
                        }
                    }
                }
            }
            else
            {

                if (firstArg == "local")
                {
                    // dbname is not set on this path, so AppConfig parses the database name out of
                    // this string.
                    strConnect = strConnect + @".\SQLEXPRESS;Initial Catalog=";
                    strConnect = strConnect + "ObrotroXenDesktopDB;Integrated Security=True";
                    AppConfig(strConnect);

                }
                else
                {

                    if (firstArg == "sql")
                    {
                        // Entered only with five or six arguments, since ProcessCommandLine
                        // requires more than four; a sixth argument is not used in the string.
                        if (args.Length <= 6)
                        {
                            strConnect = strConnect + args[1] + ";Initial Catalog=";
                            strConnect = strConnect + args[2] + ";User ID=";
                            strConnect = strConnect + args[3] + ";Password=";


                            strConnect = strConnect + args[4];
                            AppConfig(strConnect);

                        }
                        else
                        {

                            Console.WriteLine("Invalid SQL Security Options");
                            trace.TraceEvent(TraceEventType.Error, 0, "Invalid SQL Security Options");

                        }

                    }
                    else
                    {
                        Console.WriteLine("Invalid Security Option");
                        trace.TraceEvent(TraceEventType.Error, 0, "Invalid Security Option");
                    }



                }

            }


            trace.TraceInformation("Exit ProcessDBInfo");

        }

        /// <summary>
        /// Compares this build's version with the published one unless DisableUpdateNotification is
        /// exactly "true", then prints one of three outcomes: out of date with a link, unable to
        /// check, or up to date.
        /// </summary>
        static void VerCheck()
        {
            string strSetting = ConfigurationManager.AppSettings["DisableUpdateNotification"];

            if (strSetting == "true")
            {
                Console.WriteLine("DisableUpdateNotification = true");
                trace.TraceEvent(TraceEventType.Information, 1, "DisableUpdateNotification = true");
            }
            else
            {


                VersionUpdate updatelatest = new VersionUpdate();
                int intMajor = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
                int intMinor = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;

                // Same number AppVersion prints: version 1.5 gives 1 + 0.1 × 5 = 1.5.
                double applicationID = intMajor + (0.1 * intMinor);

                bool returnValue = updatelatest.IsCurrentVersion(applicationID);

                // updateurl stays "NA" when the remote file could not be read or had no URL
                // element, which separates "out of date" from "unable to check".
                if (returnValue == false && updatelatest.updateurl != "NA")
                {
                    Console.WriteLine("This version is now out of date. For the latest version please see {0}", updatelatest.updateurl);
                    trace.TraceEvent(TraceEventType.Error, 1, "XDDBDiag out of date");
                }
                else
                {
                    if (returnValue == false && updatelatest.updateurl == "NA")
                    {
                        Console.WriteLine("Unable to detect latest version - Can not find https://updates.example/tools/XDDbDiag/version.xml");
                        trace.TraceEvent(TraceEventType.Error, 1, "Unable to detect latest version - Can not find https://updates.example/tools/XDDbDiag/version.xml");
                    }
                    else
                    {

                        Console.WriteLine("Program version is up to date");
                        trace.TraceEvent(TraceEventType.Information, 1, "Program version is update to date");

                    }
                }

            }

        }

        /// <summary>
        /// Prints usage and then runs VerCheck, so showing help can also reach the network.
        /// </summary>
        static void DsiplayHelp()
        {

            Console.WriteLine("XDDBDiag " + AppVersion() + " Obrotro Support");
            Console.WriteLine("To connect to a local SQL Express database use [local] switch");
            Console.WriteLine("XDDBDiag [local]");
            Console.WriteLine("To pass database connection settings via command line");
            Console.WriteLine("Command line Parameters [windows] [SQL server] [SQL Database]");

            Console.WriteLine("");
            Console.WriteLine("Examples:");
            Console.WriteLine("XDDBDiag local");
            Console.WriteLine("XDDBDiag windows sqlserver.mydomain.net mydatabase");

            VerCheck();

        }

        /// <summary>
        /// Moves every CSV that AppConfig produced into the machine-named archive. It calls
        /// GetDBTables again to rebuild the per-table file names, then handles the "sql" setting
        /// keys, the registry report and, when m_SQLStats is false, the seven statistics files.
        /// </summary>
        static void ZipFiles(string strConnection)
        {
            Zip zip = new Zip();

            List<string> strDBTables = new List<string>();
            DBHandler db = new DBHandler();
            db.GetDBTables(strConnection, ref strDBTables);

            string strFilename = null;

            foreach (string table in strDBTables)
            {
                strFilename = table.Replace("[", "");
                // Rebuilds the name the export used: "[Users]" becomes "sqlUsers.csv".
                strFilename = "sql" + strFilename.Replace("]", "") + ".csv";
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", strFilename);
                // AddFileToZip reports its own errors and returns normally, so the file is deleted
                // whether or not it was added.
                System.IO.File.Delete(strFilename);
            }

            foreach (var key in ConfigurationManager.AppSettings)
            {
                if (((string)key).Substring(0, 3) == "sql")
                {
                    zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", (string)key + ".csv");
                    System.IO.File.Delete((string)key + ".csv");
                }
            }

            // Written by XDRegDBValues.XDDbGetValues during AppConfig.
            zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "ControllerDbConnection.csv");
            System.IO.File.Delete("ControllerDbConnection.csv");

            // Must mirror the condition in AppConfig, because these files exist only when the
            // statistics queries ran.
            if (m_SQLStats == false)
            {
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLServerInfo.csv");
                System.IO.File.Delete("sqlSQLServerInfo.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLServerDBBackup.csv");
                System.IO.File.Delete("sqlSQLServerDBBackup.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLServerDBSize.csv");
                System.IO.File.Delete("sqlSQLServerDBSize.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLServerConnection.csv");
                System.IO.File.Delete("sqlSQLServerConnection.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLPerfCounters.csv");
                System.IO.File.Delete("sqlSQLPerfCounters.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLTransactionLogInfo.csv");
                System.IO.File.Delete("sqlSQLTransactionLogInfo.csv");
                zip.AddFileToZip(System.Environment.MachineName + "_XDDBDiag_Output.zip", "sqlSQLProdEditInfo.csv");
                System.IO.File.Delete("sqlSQLProdEditInfo.csv");
            }

        }

        /// <summary>
        /// Formats major + 0.1 × minor, so assembly version 2.3 is shown as 2.3.
        /// </summary>
        static string AppVersion()
        {

            int intMajor = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Major;
            int intMinor = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.Minor;

            return (intMajor + (0.1 * intMinor)).ToString();

        }


        /// <summary>
        /// Replaces only the first occurrence and returns the text unchanged when the search string
        /// is absent: ReplaceFirst(" my db", " ", "") gives "my db".
        /// </summary>
        static private string ReplaceFirst(string text, string search, string replace)
        {
            int pos = text.IndexOf(search);
            if (pos < 0)
            {
                return text;
            }
            return text.Substring(0, pos) + replace + text.Substring(pos + search.Length);
        }

    }
}
