/*
 * Exports the result of a SQL Server query to a CSV file in the running assembly's folder, and
 * offers helpers to test a connection, list a database's tables and read its schema version. The
 * file is opened as Datalog only by the constructor that takes a file name, and QueryDB writes it
 * and then closes it, so each export needs its own instance. Every method opens and closes its own
 * connection. Failures are sent to the shared TraceSource and printed to the console instead of
 * being thrown.
 */
namespace XD5DSOutput
{
    using System;
    using System.Collections.Generic;
    using System.Configuration;
    using System.Data.SqlClient;
    using System.Diagnostics;
    using System.IO;
    using System.Reflection;
    using System.Data;


    internal class DBHandler
    {

        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        /// <summary>
        /// Static, so every instance and every method logs to the same source.
        /// </summary>
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");
        /// <summary>
        /// Null until CreateOutputFile succeeds; QueryDB closes it when it finishes, whether or not
        /// the query succeeded.
        /// </summary>
        public StreamWriter Datalog;


        /// <summary>
        /// The file name has ".csv" appended, so "orders" becomes orders.csv beside the assembly;
        /// File.CreateText replaces any file already there.
        /// </summary>
        public DBHandler(String fileinfo)
        {
            CreateOutputFile(fileinfo);
        }

        public DBHandler()
        {
        }
        
        /// <summary>
        /// Writes a header row of column names, then one comma-separated line per row, to Datalog,
        /// flushing after each line. A value with a comma, quote or line break is quoted.
        /// Errors are logged and written to the console, not rethrown. Mode is not read.
        /// </summary>
        public void QueryDB(string strSQL, string strConnection,int Mode)
        {
            SqlDataReader myReader = null;
            SqlConnection myConnection = null;
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Entering QueryDB");
                myConnection = new SqlConnection(strConnection);
                SqlCommand myCommand = new SqlCommand(strSQL, myConnection);
                string strColumns = "";
                string strRow = "";
                string dataType;
                string strHex = "";
                string DateFormat = null;
                // Only the exact string "true" turns on ISO dates; "True" or a missing key leaves
                // dates as the reader's ToString text.
                DateFormat = System.Configuration.ConfigurationManager.AppSettings["EnableISODateFormat"];
                myConnection.Open();
                myReader = myCommand.ExecuteReader();

                // The loop stops one column short so that no comma follows the last name, which is
                // added after the loop using i left at FieldCount - 1: columns A, B, C give "A,B,"
                // and then "A,B,C".
                int i = 0;
                for (i = 0; i < myReader.FieldCount - 1; i++)
                {
                    strColumns += myReader.GetName(i).ToString() + ",";
                }

                strColumns = strColumns + myReader.GetName(i).ToString();
                Datalog.WriteLine(strColumns);
                Datalog.Flush();
                while (myReader.Read())
                {

                    strRow = "";
                    // Every column but the last is written with a trailing comma; the last column
                    // is handled after the loop, again using i.
                    for (i = 0; i < myReader.FieldCount - 1; i++)
                    {
                        dataType = myReader.GetDataTypeName(i);
                        // The type-name test matches SQL Server's binary and varbinary.
                        if (dataType.Contains("binary") && !DBNull.Value.Equals(myReader[i]))
                        {
                            // Bytes 0x0A and 0xFF become "0A-FF," here; once the hyphens are
                            // removed and the prefix added, the field is "0x0AFF".
                            strHex = BitConverter.ToString((byte[])myReader[i]) + ",";
                            strRow = strRow + "0x" + strHex.Replace("-", "");
                        }
                        else if (dataType.Contains("datetime") && !DBNull.Value.Equals(myReader[i]) && DateFormat == "true")
                        {
                            // The value goes through its string form and back, and the format
                            // keeps whole seconds only, so fractional seconds are dropped; "Z" is
                            // appended as text and the time is not converted to UTC.
                            DateTime dateTime = DateTime.Parse(myReader[i].ToString());
                            String isoDate = dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss") + "Z";
                            strRow = strRow + isoDate + ",";
                        }
                        else if (!DBNull.Value.Equals(myReader[i]))
                            strRow = strRow + CsvValue(myReader[i].ToString()) + ",";
                        else strRow += ",";
                    } 

                    // After the loop i is FieldCount - 1; if the last column is null nothing is
                    // appended, so the line ends with the previous comma.
                    if (!DBNull.Value.Equals(myReader[i]))
                    {
                        dataType = myReader.GetDataTypeName(i);
                        if (dataType.Contains("binary"))
                        {
                            strHex = BitConverter.ToString((byte[])myReader[i]);
                            strRow = strRow + "0x" + strHex.Replace("-", "");
                        }
                        else if (dataType.Contains("datetime") && !DBNull.Value.Equals(myReader[i]) && DateFormat == "true")
                        {
                            DateTime dateTime = DateTime.Parse(myReader[i].ToString());
                             String isoDate = dateTime.ToString("yyyy'-'MM'-'dd'T'HH':'mm':'ss") + "Z";
                            strRow =strRow + isoDate;
                        }
                        else
                        {
                            strRow = strRow + CsvValue(myReader[i].ToString());
                        }

                     }

                    // Flushing after each row leaves every finished row in the file even if a
                    // later row fails.
                    Datalog.WriteLine(strRow);
                    Datalog.Flush();

                }
                // Reader, connection and file are closed here on success and in the catch on an
                // exception.
                if (myReader != null) myReader.Close();
                if (myConnection != null) myConnection.Close();
                Datalog.Close();

                trace.TraceEvent(TraceEventType.Information, 0, "Exiting QueryDB");
            }
            catch (Exception ex)
            {
                // The trace message includes the full SQL text as well as the error.
                trace.TraceEvent(TraceEventType.Error, 0, "Query " + strSQL + " - >" + ex.Message);
                Console.WriteLine("QueryDB - >" + ex.Message);
                if (myReader != null) myReader.Close();
                if (myConnection != null) myConnection.Close();
                if (Datalog != null) Datalog.Close();
            }
        }

        /// <summary>
        /// Quotes a value that holds a comma, a quote or a line break, doubling its quotes.
        /// </summary>
        private static string CsvValue(string value)
        {
            // "a,b" becomes "\"a,b\"" and say "hi" becomes "\"say \"\"hi\"\"\""; a value with none
            // of these characters is returned unchanged.
            if (value.IndexOfAny(new[] { ',', '"', '\r', '\n' }) < 0)
                return value;
            return "\"" + value.Replace("\"", "\"\"") + "\"";
        }

        private void CreateOutputFile(String fileinfo )
        {
            trace.TraceEvent(TraceEventType.Information, 0, "Entering CreateOutputFile -" + fileinfo);
            try
            {
                Assembly asm = Assembly.GetExecutingAssembly();
                String asmLoc = asm.Location;
                // The folder comes from Assembly.Location and a backslash is appended before the
                // file name.
                String thePath = Path.GetDirectoryName(asmLoc) + @"\";
                Datalog = File.CreateText(thePath + fileinfo + ".csv");

                trace.TraceEvent(TraceEventType.Information, 0, "Exiting CreateOutputFile");

            }
            catch (Exception e)
            {
                // On failure Datalog stays null, so the next QueryDB call writes nothing.
                trace.TraceEvent(TraceEventType.Error, 0, e.Message);
                Console.WriteLine(e.Message);
            }

        }

        /// <summary>
        /// Returns true only when the connection opens; any exception on the way is logged and
        /// gives false.
        /// </summary>
        public Boolean TestConnection(string strConnection, String strSQL = null)
        {
            try
            {
                trace.TraceEvent(TraceEventType.Information, 0, "Entering TestConnection " + strConnection);
                SqlConnection myConnection = new SqlConnection(strConnection);
                SqlCommand myCommand = new SqlCommand(strSQL, myConnection);

                myConnection.Open();

                if (myConnection != null) myConnection.Close();
                trace.TraceEvent(TraceEventType.Information, 0, "Exiting TestConnection");
                return true;
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "QueryDB - >" + ex.Message);
                Console.WriteLine("TestConnection - >" + ex.Message);
                return false;
            }

        }


        /// <summary>
        /// Appends names to the caller's list without clearing it; if an error occurs, names read
        /// before it stay in the list.
        /// </summary>
        public void GetDBTables(string strConnection, ref List<string> list)
        {
    

            // Each name comes back bracketed and qualified by schema, such as [dbo].[Orders],
            // sorted by that text.
            string strSQL = "SELECT '['+SCHEMA_NAME(schema_id)+'].['+name+']' AS Table_Name FROM sys.tables order by 1";

            SqlDataReader myreader = null;
            SqlConnection myConnection = new SqlConnection(strConnection);
            SqlCommand myCommand = new SqlCommand(strSQL, myConnection);
            trace.TraceEvent(TraceEventType.Information, 0, "GetDBTables");
            try
            {
                myConnection.Open();
                myreader = myCommand.ExecuteReader();

                while (myreader.Read())
                {
                    list.Add(myreader["Table_Name"].ToString());
                }

                if (myreader != null) myreader.Close();
                if (myConnection != null) myConnection.Close();
            }

            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "GetDBTables Error - >" + ex.Message);
                Console.WriteLine("GetDBTables Error - >{0} in {1}", ex.Message, ex.TargetSite);
                if (myreader != null) myreader.Close();
                myConnection.Close();
            }


        }

        /// <summary>
        /// Returns the largest version in chb_Config.SchemaInfo as a string, or an empty string on
        /// error.
        /// </summary>
        public string GetSchemaVersion(string strConnection)
        {

            string strSQL = "select max(version) as version from chb_Config.SchemaInfo";

            SqlConnection myConnection;
            SqlCommand myCommand;
            string retExecuteScalarVal = string.Empty;

            myConnection = new SqlConnection(strConnection);
            try
            {
                myConnection.Open();

                myCommand = new SqlCommand(strSQL, myConnection);

                // Convert.ToString turns a null or DBNull result into an empty string, so an empty
                // table gives the same result as an error.
                retExecuteScalarVal = Convert.ToString(myCommand.ExecuteScalar());

                myCommand.Dispose();
                myConnection.Close();
            }
            catch (Exception ex)
            {
                trace.TraceEvent(TraceEventType.Error, 0, "GetSchemaVersion - >" + ex.Message);
                Console.WriteLine("GetSchemaVersion - >{0} in {1}", ex.Message, ex.TargetSite);
                myConnection.Close();
                return string.Empty;
            }

            return retExecuteScalarVal;
        }
    }
}
