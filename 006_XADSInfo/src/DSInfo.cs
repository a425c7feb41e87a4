/*
 * Runs a fixed set of diagnostic SQL queries against one database and writes each result to its
 * own CSV file beside the running assembly. The constructor drives the whole process. For each
 * name/query pair it fills in the database name, then calls CreateOutputFile, which stores a new
 * writer in Datalog. It then calls QueryDB, which writes a header row and one line per data row
 * into that writer and closes it. Datalog is the state the two methods share, so CreateOutputFile
 * must run before each QueryDB call. A failing query traces its message and ends the process.
 */
using System;
using System.Data.SqlClient;
using System.Configuration;
using System.Reflection;
using System.IO;
using System.Diagnostics;
using System.Linq;

namespace XADSInfo
{
    class DSInfo
    {
        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        /// <summary>
        /// Has the same source name as the trace source in Program, so events from both classes
        /// reach the listeners configured under that one name.
        /// </summary>
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");

        /// <summary>
        /// Writer for the current query's CSV file. CreateOutputFile replaces it before each query,
        /// and a successful QueryDB closes it.
        /// </summary>
        public StreamWriter Datalog;
        /// <summary>
        /// All queries run one after another during construction, so creating the object does the
        /// whole job. DBName fills the placeholders, and strConnection is passed unchanged to every
        /// query.
        /// </summary>
        public DSInfo(string DBName, string strConnection)
        {
            // Each row pairs an output file name in column 0 with its query text in column 1. A ?
            // in the text marks where the quoted database name goes, and queries without one run
            // as written. The keytable, indextable, deletetracker and index statistics queries run
            // against whatever database the connection opens.
            string[,] sqlcall ={
            {"LastBackup", @"SELECT  
                                    CONVERT(VARCHAR(100), SERVERPROPERTY('Servername')) AS Server, 
                                    msdb.dbo.backupset.database_name as DB_Name,  
                                    MAX(msdb.dbo.backupset.backup_finish_date) AS Last_Backup 
                                    FROM   msdb.dbo.backupmediafamily  
                                    INNER JOIN msdb.dbo.backupset ON msdb.dbo.backupmediafamily.media_set_id = msdb.dbo.backupset.media_set_id 
                                    WHERE  msdb..backupset.type = 'D' and msdb.dbo.backupset.database_name= ?
                                    GROUP BY msdb.dbo.backupset.database_name ORDER BY msdb.dbo.backupset.database_name"},
            {"SQLServerInfo", "select @@Version as SQLVersion, @@SERVERNAME AS 'ServerName'"},
            {"DatabaseSize", "exec sp_helpdb ?"},
            {"Sysprocesses", "select * from master.dbo.sysprocesses"},
            {"SQLPerfCounters", "SELECT * FROM sys.dm_os_performance_counters"},
            {"SQLWaitsStats", "select * from Sys.dm_os_wait_stats order by Wait_time_ms desc"},
            {"TransactionLog", @"SELECT  D.[name] AS [db_name], D.[recovery_model_desc],[last_log_backup_date] 
                                                    FROM 
                                                    sys.databases D LEFT JOIN  
                                                    ( 
                                                       SELECT BS.[database_name],  
                                                       MAX(BS.[backup_finish_date]) AS [last_log_backup_date]  
                                                       FROM msdb.dbo.backupset BS  
                                                       WHERE BS.type = 'L'  
                                                       GROUP BY BS.[database_name]  
                                                       ) BS1  
                                                    ON D.[name] = BS1.[database_name] where d.[name]=?"},
            {"IMA_Table_Counts", @"declare @Kcount as int
                                                       set @Kcount= (select count(*) from keytable)
                                                       declare @Icount as int
                                                       set @Icount= (select count(*) from indextable)
                                                       declare @Delcount as int
                                                       set @Delcount= (select count(*) from deletetracker)
                                                       select @Kcount as KeyTableCount,@Icount as IndexTableCount,@DelCount as DeleteTrackerCount"},
            {"DeleteTracker_Dates", "select min(changestamp)as min_changestamp,max(changestamp) as max_changestamp from deletetracker"},
            {"ContextID_Counts", @"WITH IMA_CTE(count,contextid)
                                                        as
                                                        (
                                                        select  count(*)as [count],contextid  from keytable group by contextid 
                                                        )

                                                        select cast(rdn as nvarchar) as rdn,i.contextid,i.[count] from keytable k 
                                                        join IMA_CTE i on i.contextid=k.nodeid   
                                                        order by [count] desc"},
            {"ServersIDs", @"select b.attrvalue, right(cast(rdn as nvarchar), 5) as mfid, a.uidhost
                                                    from keytable a, indextable b
                                                    where a.nodeid=b.nodeid and attrnameid=(select nodeid from keytable where cast(rdn as nvarchar)='MFServerName')"},
            {"IndexFragLevel", @"SELECT ps.database_id, ps.OBJECT_ID,
                                                    ps.index_id, b.name,
                                                    ps.avg_fragmentation_in_percent
                                                    FROM sys.dm_db_index_physical_stats (DB_ID(), NULL, NULL, NULL, NULL) AS ps
                                                    INNER JOIN sys.indexes AS b ON ps.OBJECT_ID = b.OBJECT_ID
                                                    AND ps.index_id = b.index_id
                                                    WHERE ps.database_id = DB_ID() 
                                                    ORDER BY ps.OBJECT_ID"},
             {"SQLProdEditInfo", @"SELECT SERVERPROPERTY('productversion') as productversion, SERVERPROPERTY ('productlevel') as productlevel, SERVERPROPERTY ('edition') as edition"}
        
        };
            // GetLength(0) counts the pairs, 13 here, so a row added to the table needs no other
            // change to be run.
            int rows = sqlcall.GetLength(0);
            for (int i = 0; i < rows; i++)
            {
                string strQuery = sqlcall[i, 1];
                // Every ? becomes the name as a SQL string literal with embedded single quotes
                // doubled, so a name a'b becomes 'a''b'. A null name becomes ''.
                strQuery = strQuery.Replace("?", "'" + (DBName ?? "").Replace("'", "''") + "'");
                sqlcall[i, 1] = strQuery;
                Console.WriteLine(sqlcall[i, 0]);
                trace.TraceEvent(TraceEventType.Information, 0, "Entering QueryDB" + sqlcall[i, 0]);
                // This must come before QueryDB because it sets the Datalog writer that QueryDB
                // writes to and closes. Each run replaces the previous file of the same name.
                CreateOutputFile(sqlcall[i, 0]);
                QueryDB(sqlcall[i, 1], strConnection);

            }
            
        }




        /// <summary>
        /// Executes one query and writes only its first result set to Datalog as CSV: a header of
        /// column names, then one line per row, with values joined by commas and no trailing comma.
        /// For sp_helpdb, which returns two result sets, only the first is written. On any
        /// exception it traces the message and calls Environment.Exit, so no later queries run.
        /// </summary>
        public void QueryDB(string strSQL, string strConnection)
        {
            string isoDateFormat = null;
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Entering QueryDB");
                SqlDataReader dr = null;
                SqlConnection conn = new SqlConnection(strConnection);

                SqlCommand cmd = new SqlCommand(strSQL, conn);
                string cmdtimeout = null;
                // Timeout in seconds comes from the SQLCommandTimeout app setting; when the
                // setting is absent it is 60. A non-numeric value makes Convert throw, and the
                // catch below then ends the process.
                cmdtimeout = ConfigurationManager.AppSettings["SQLCommandTimeout"];

                if (cmdtimeout != null)
                {
                    cmd.CommandTimeout = Convert.ToInt32(cmdtimeout);
                }
                else
                {
                    cmd.CommandTimeout = 60;
                }
                // Only the exact, case-sensitive string "true" turns ISO dates on; any other
                // value, or none, keeps the reader's default text.
                isoDateFormat = ConfigurationManager.AppSettings["EnableISODateFormat"];

                string lineHeader = "";
                string lineOutput = "";
                string bData = "";
                conn.Open();


                dr = cmd.ExecuteReader();


                int i;
                // The loop stops one short of the last column, so each name gets a trailing comma
                // and the last is appended without one. The variable i is left pointing at that
                // last column.
                for (i = 0; i < dr.FieldCount - 1; i++)
                {
                    lineHeader += dr.GetName(i) + ",";
                }
                lineHeader += dr.GetName(i);
                this.Datalog.WriteLine(lineHeader);
                this.Datalog.Flush();

                while (dr.Read())
                {
                    lineOutput = "";

                    // Same split as the header: every column but the last is written here with a
                    // trailing comma, and the last is written after the loop.
                    for (i = 0; i < dr.FieldCount - 1; i++)
                    {
                        string strDataType = dr.GetDataTypeName(i);
                        // Binary values become a 0x hex string. BitConverter gives 01-AB, and
                        // dropping the dashes gives 0x01AB.
                        if (strDataType.Contains("binary") && !System.DBNull.Value.Equals(dr[i]))
                        {
                            bData = BitConverter.ToString((byte[])dr[i]) + ",";
                            lineOutput += "0x" + bData.Replace("-", "");
                        }
                        else
                        {
                            if (strDataType.Contains("datetime") && !System.DBNull.Value.Equals(dr[i]) && isoDateFormat == "true")
                            {
                                // The value goes through ToString and is then parsed back, which
                                // depends on the current culture. The local time is converted to UTC
                                // before the "Z" suffix is appended.
                                DateTime dtDateTime = DateTime.Parse(dr[i].ToString()).ToUniversalTime();
                                // Quoting the separators in the format keeps the dashes, T and
                                // colons literal whatever the culture's own date and time
                                // separators are.
                                string strISOformat=dtDateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss")+"Z";
                                lineOutput += strISOformat+ ",";
                            }
                            else
                            {
                                // A value with a comma, quote or line break, as in @@Version text,
                                // is quoted so that it stays in its own column.
                                if (!System.DBNull.Value.Equals(dr[i]))
                                    lineOutput += CsvValue(dr[i].ToString()) + ",";
                                else
                                    lineOutput += ",";
                            }

                        }
                    }
                    // The last column is handled on its own so it gets no trailing comma. A null
                    // there appends nothing, so the line ends with the previous column's comma.
                    if (!System.DBNull.Value.Equals(dr[i]))
                    {
                        string strDataType = dr.GetDataTypeName(i);
                        if (strDataType.Contains("binary"))
                        {
                            // Same hex form as in the loop, without the comma.
                            lineOutput += "0x" + BitConverter.ToString((byte[])dr[i]).Replace("-", "");
                        }
                        else if (strDataType.Contains("datetime") && !System.DBNull.Value.Equals(dr[i]) && isoDateFormat == "true")
                        {
                            DateTime dtDateTime = DateTime.Parse(dr[i].ToString()).ToUniversalTime();
                            string strISOformat = dtDateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss") + "Z";
                            lineOutput += strISOformat;
                        }
                        else
                        {
                            // Quoted through CsvValue like the other columns, so a comma in the
                            // last value can't add a column.
                            lineOutput += CsvValue(dr[i].ToString());
                        }

                    }

                    // Flushing after each row keeps every row written so far in the file, even if
                    // a later row throws and the process exits.
                    this.Datalog.WriteLine(lineOutput);
                    this.Datalog.Flush();
                }
                if (dr != null) dr.Close();
                if (conn != null) conn.Close();

                // After this close the writer can't be used again, so the next query needs a new
                // one from CreateOutputFile.
                this.Datalog.Close();
                trace.TraceEvent(TraceEventType.Information, 0, "Exiting QueryDB");
            }
            catch (Exception Ex)
            {

                trace.TraceEvent(TraceEventType.Error, 0, "QueryDB - >" + Ex.Message);
                Console.WriteLine("QueryDB - >" +Ex.Message);
                // Exit code -1 stops the whole program, so the remaining queries and Main's LHC
                // size step never run.
                Environment.Exit(-1);

            }


        }
        /// <summary>
        /// Quotes a value that holds a comma, a quote or a line break, doubling its quotes.
        /// </summary>
        private static string CsvValue(string value)
        {
            // A value without any of these characters is returned unchanged. For example, a,b
            // becomes "a,b", and say "hi" becomes "say ""hi""" once the quotes are doubled and the
            // whole value is wrapped.
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        /// <summary>
        /// Opens fileinfo plus .csv in the running assembly's directory, replacing any existing
        /// file, and stores the writer in Datalog. On failure it only traces and prints the
        /// message, leaving Datalog unchanged.
        /// </summary>
        private void CreateOutputFile(string fileinfo)
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Entering CreateOutputFile -" + fileinfo);
            try
            {
                Assembly executingAssembly = System.Reflection.Assembly.GetExecutingAssembly();
                string mypath = executingAssembly.Location;
                // GetDirectoryName returns the directory without a trailing separator, so one is
                // added before the file name is joined on.
                string directory = Path.GetDirectoryName(mypath) + "\\";
                this.Datalog = System.IO.File.CreateText(directory + fileinfo + ".csv");
                trace.TraceEvent(TraceEventType.Information, 0, "Exiting CreateOutputFile");
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, ex.Message);
                Console.WriteLine(ex.Message);
            }
        }

    }
}
