/*
 * Runs a T-SQL consistency script that only reads tables in a broker database, and reports what
 * the script prints. RunDBCheckerScript takes a connection string and a schema version string,
 * such as the one GetSchemaVersion returns. It picks one of the two embedded scripts by the
 * version's first character, runs it as a single batch, and relays each PRINT message to the
 * console and to the shared static trace source. GetSchemaVersion and GetDBCollation each run one
 * scalar query. Each of these three methods opens and closes its own connection, and returns null
 * when the work inside its try block fails.
 */
using System;
using System.Diagnostics;
using System.Data.SqlClient;

namespace XD5DSOutput { 
/// <summary>
/// Handles the sql server diagnostic class.
/// </summary>
class DBChecker
{
        ///<summary>
        /// Log records 
        ///</summary>
        internal static SourceSwitch traceSwitch = new SourceSwitch("Support.Obrotro.Instrumentation") { Level = SourceLevels.Verbose };
        /// <summary>
        /// Static, so every DBChecker instance and all three query methods write to this one
        /// source. Entry, exit and error lines use event id 0. Lines relayed from the script use id
        /// 1 and are traced as Start events, which lets a listener filter the report apart from the
        /// bookkeeping. A TraceSource takes its listeners and level from a system.diagnostics
        /// configuration entry with the same source name. The SourceSwitch above carries that same
        /// name and a Verbose level.
        /// </summary>
        internal static TraceSource trace = new TraceSource("Support.Obrotro.Instrumentation");

        /// <summary>
        /// Runs the consistency script against the database in strConnection. Returns that
        /// database's name, or null when creating the connection, opening it, choosing the script
        /// or running it fails. schemaversion must hold at least one character, because its first
        /// character decides which script runs. The name is parsed from the connection string
        /// before anything is sent to the server. Parsing sits outside the try block, so a null
        /// connection string throws NullReferenceException to the caller instead of producing null.
        /// </summary>
        public string RunDBCheckerScript(string strConnection, string schemaversion)
        {
            // 16 is the length of "Initial Catalog=", so nStart points at the first character
            // after the equals sign. Example: in "Server=s;Initial Catalog=Site;Integrated
            // Security=true" the key starts at index 9, so nStart is 25, the index of the S in
            // Site. The match is exact and case-sensitive. A string that names the database with
            // "Database=", or writes the key in other casing or with spaces around the equals
            // sign, does not match; IndexOf then returns -1 and nStart becomes 15.
            int nStart = strConnection.IndexOf("Initial Catalog=") + 16;
            // The value ends at the first semicolon found from nStart onward. Starting the search
            // at nStart matters, because the keys before Initial Catalog also end in semicolons.
            // Searching from 0 would find the one after "Server=s" at index 8, and the count below
            // would turn negative. In the example the semicolon after Site sits at index 29, so
            // the name covers indexes 25 to 28.
            int nEnd = strConnection.IndexOf(";", nStart);
            // No semicolon after the key means Initial Catalog is the last pair in the string. The
            // name then runs to the end. For "Server=s;Initial Catalog=Site" the search returns
            // -1, and nEnd is set to the length, 29.
            if (nEnd < 0)
            {
                // Length, not Length - 1, because Substring below takes a character count, not an
                // inclusive end index. The last character of the name is kept.
                nEnd = strConnection.Length;
            }

            // The count nEnd - nStart is the name's length. 29 - 25 = 4 gives "Site" in both
            // examples, with or without a trailing semicolon. Nothing trims the result, so
            // whitespace written around the value is returned as is.
            string dbname = strConnection.Substring(nStart, nEnd - nStart);

            // Declared outside the try so the catch can close it. It stays null when the
            // SqlConnection constructor throws, which is why the catch tests for null before
            // calling Close.
            SqlConnection conn = null;
            // Everything from here to the return is guarded. An exception from the connection
            // string, from an empty or null schemaversion, from Open, or from any statement in the
            // script is logged, and the method then returns null.
            try
            {
                // Entry and exit are both Information events with id 0. A trace that shows the
                // entry line but no exit line marks a run that ended in the catch.
                trace.TraceEvent(TraceEventType.Information, 0, "Enter RunDBCheckerScript");

                // The constructor parses the connection string and throws ArgumentException for an
                // unknown keyword or a malformed value. That exception is caught below while conn
                // is still null.
                conn = new SqlConnection(strConnection);

                // Holds the full text of one of the two embedded scripts. Both are instance fields
                // initialised from string literals, so the choice below only picks which field to
                // read.
                string runScript = null;
                // Only the first character is compared. A version beginning with '7' selects
                // mSQLDBCheckExcalibur; any other first character, for example '5' or the '1' of a
                // value such as "10", selects mSQLDBCheck. An empty string makes Substring throw
                // ArgumentOutOfRangeException, and a null makes the call throw
                // NullReferenceException. Both land in the catch, and the method returns null.
                // GetSchemaVersion gives an empty string for an empty SchemaInfo table, so that
                // case ends here too.
                if (schemaversion.Substring(0, 1) == "7")
                {
                    // Compared with the other script, this one reads Catalogs.ProvisioningType
                    // where the other reads CatalogKind, and sets its unmanaged-catalog constant
                    // to 0 instead of 3. Its worker/desktop check leaves the InMaintenanceMode
                    // comparison commented out. It has no service location check at the end. Its
                    // first printed line is a fixed revision label rather than one parsed at run
                    // time.
                    runScript = mSQLDBCheckExcalibur;
                }
                else
                {
                    // The second script also multiplies the row counts of five
                    // ConfigServiceLocation tables in different schemas. It reports one extra
                    // problem when the product is below 1, which happens when any of those tables
                    // is empty, and prints a list of PowerShell repair commands.
                    runScript = mSQLDBCheck;
                }
                // Creating the command before Open is allowed; the connection only has to be open
                // when the command executes. CommandTimeout keeps its default of 30 seconds. A
                // script that runs longer, for instance while its tablock hints wait on other
                // sessions' locks, raises a SqlException, and the catch turns that into a null
                // result.
                SqlCommand checkCommand = new SqlCommand(runScript, conn);
                // The first network call. Login failures or an unreachable server throw
                // SqlException here, and the catch logs it. Subscribing to InfoMessage after Open
                // loses nothing, because no PRINT output exists until the command runs.
                conn.Open();
                // Must be attached before ExecuteNonQuery. PRINT output and other low-severity
                // server messages reach the client only through this event, so without a handler
                // the whole report would be dropped silently. The anonymous delegate uses only the
                // static trace source and the console, so it holds no state of its own.
                conn.InfoMessage += delegate(System.Object sender, SqlInfoMessageEventArgs e)
                {
                    // Traced as a Start event with id 1, which keeps the report lines
                    // distinguishable from the id 0 entry, exit and error events on the same
                    // source.
                    trace.TraceEvent(TraceEventType.Start, 1, e.Message);
                    // The same text goes to standard output, so the report appears on the console
                    // even when no trace listener is configured for the source.
                    System.Console.WriteLine(e.Message);
                };
                // The script runs as a single batch with no GO separators. Its variables,
                // constants and cursors therefore stay alive from the first statement to the last,
                // and later checks can reuse @n, @n0 and @n1 declared earlier. The returned row
                // count is ignored, because the result of the script is its printed text. An error
                // severe enough to stop the batch throws SqlException here instead of arriving as
                // an info message.
                checkCommand.ExecuteNonQuery();
                // Reached only when the whole script ran without an exception.
                trace.TraceEvent(TraceEventType.Information, 0, "Exit RunDBCheckerScript");
                // Closes the connection and returns it to the pool on the success path; the catch
                // has its own Close for failures.
                conn.Close();
                // dbname is the value parsed before the try, not anything reported by the server.
                // A non-null result tells the caller only that the script completed, and names the
                // catalog it was told to use.
                return dbname;
            }
            catch (Exception ex)
            {
                // Only ex.Message is recorded, behind a "DBChecker -> " prefix. The stack trace
                // and any inner exception are not written to the trace.
                trace.TraceEvent(TraceEventType.Error, 0, "DBChecker -> " + ex.Message);
                // The same line goes to the console, so a run with no trace listener still shows
                // why it failed.
                System.Console.WriteLine("DBChecker -> " + ex.Message);
                // conn is null only when the constructor threw. Close does nothing on a connection
                // that never opened, so this line covers failures both before and after Open.
                if (conn != null) conn.Close();
            };
            // The only way here is through the catch, because the success path returns inside the
            // try. A null result therefore always means the guarded part failed.
            return null;
        }

        /// <summary>
        /// Reads the highest value of chb_Config.SchemaInfo.version and returns it as text. On
        /// success the result is never null: an empty table yields a SQL NULL, and Convert.ToString
        /// turns that into an empty string. null comes back only when the try failed. The
        /// SqlConnection constructor sits outside the try, so a malformed connection string throws
        /// ArgumentException to the caller instead.
        /// </summary>
        public string GetSchemaVersion(string strConnection)
        {
            // An aggregate without GROUP BY always returns exactly one row, holding NULL when the
            // table is empty, so ExecuteScalar always has a first row to read. The schema and
            // table names are fixed. Against a database without chb_Config.SchemaInfo the query
            // fails with an invalid object name error, which the catch logs before returning null.
            string sqlGetSchema = "select max(version) as version from chb_Config.SchemaInfo";

            // Built outside the try: an invalid connection string raises ArgumentException to the
            // caller rather than producing null.
            SqlConnection conn = new SqlConnection(strConnection);
            // Stays null unless ExecuteScalar completes, which is what the caller receives after
            // any failure inside the try.
            String schemaVersion = null;
            try
            {
                // Login and network errors throw here into the catch, before any command exists.
                conn.Open();
                // Plain text command with the default 30 second timeout.
                SqlCommand getSchemaVersion = new SqlCommand(sqlGetSchema, conn);
                // ExecuteScalar returns the first column of the first row. Convert.ToString maps
                // both a null reference and DBNull to an empty string. An empty SchemaInfo table
                // therefore yields "", and RunDBCheckerScript cannot take a first character from
                // that, so it answers with null.
                schemaVersion = Convert.ToString(getSchemaVersion.ExecuteScalar());
                // Runs only on the success path; the catch closes the connection but does not
                // touch the command.
                getSchemaVersion.Dispose();
                // Returns the connection to the pool before the result is handed back.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Error event with id 0 on the shared trace source; only the message text is kept.
                trace.TraceEvent(TraceEventType.Error, 0, "GetSchemaVersion - >" + ex.Message);
                // The console line also names TargetSite, the method in which the exception was
                // thrown, next to the message.
                System.Console.WriteLine("GetSchemaVersion - >{0} in {1}", ex.Message, ex.TargetSite);
                // Close does nothing on a connection that never opened, so this covers an
                // exception thrown by Open as well as one thrown after it.
                conn.Close();
            };
            // null after a failure; otherwise the text of max(version), which is empty when the
            // table had no rows.
            return schemaVersion;
        }

        /// <summary>
        /// Returns the collation name of the database the connection opens in, which db_name()
        /// resolves from the connection's catalog. Null means the try failed.
        /// </summary>
        public string GetDBCollation(string strConnection)
        {
            // DATABASEPROPERTYEX returns a sql_variant holding the collation name, or NULL when
            // the property cannot be read. The SQLCollation alias only labels the column;
            // ExecuteScalar below reads by position.
            string sqlGetCollation = "SELECT DATABASEPROPERTYEX(db_name(), 'Collation') SQLCollation";

            // As in GetSchemaVersion, the constructor is outside the try, so an invalid connection
            // string throws ArgumentException to the caller.
            SqlConnection conn = new SqlConnection(strConnection);
            // Stays null unless the query completes.
            String collation = null;
            try
            {
                // Login and network failures throw here into the catch.
                conn.Open();
                // Plain text command with the default 30 second timeout, created after Open.
                SqlCommand getCollation = new SqlCommand(sqlGetCollation, conn);
                // ExecuteScalar takes the first column of the single row. Convert.ToString turns
                // the sql_variant's string into a .NET string, and a NULL into an empty string, so
                // on success the result is never null.
                collation = Convert.ToString(getCollation.ExecuteScalar());
                // Disposed only when the query succeeded; the catch closes just the connection.
                getCollation.Dispose();
                // Returns the connection to the pool.
                conn.Close();
            }
            catch (Exception ex)
            {
                // Error event with id 0 on the shared trace source, message text only.
                trace.TraceEvent(TraceEventType.Error, 0, "GetSchemaVersion - >" + ex.Message);
                // Adds TargetSite, the method in which the exception was thrown, to the console
                // line.
                System.Console.WriteLine("GetSchemaVersion - >{0} in {1}", ex.Message, ex.TargetSite);
                // Covers an Open that failed as well, because Close does nothing on a connection
                // that is not open.
                conn.Close();
            };
            // null after a failure; otherwise the collation name, or an empty string when the
            // server returned NULL.
            return collation;
        }
        /// <summary>
        /// Has the SqlInfoMessageEventHandler signature, so it can be attached to
        /// SqlConnection.InfoMessage. It writes each message only to the console. The anonymous
        /// handler in RunDBCheckerScript also sends every message to the trace source.
        /// </summary>
        private void WriteInfoMessage(object sender, SqlInfoMessageEventArgs e)
        {
            // e.Message is the text the server sent with the info message, for example the string
            // of a PRINT statement.
            System.Console.WriteLine(e.Message);
        }

        private String mSQLDBCheckExcalibur = @"print 'XDDBCheck.sql: Revision Excalibur'

--------------------------------------------------------------------------------
-- SQL Server summary information.
declare @Now datetime;
set @Now = getutcdate();
print '';
print 'SQL Server summary (on ' + @@ServerName + '):';
print '  ' + @@Version;
print 'Database:';
print '  ' + db_name();
print '  ' + cast(@Now as varchar) + ' (UTC)';

--------------------------------------------------------------------------------
-- Display summary of site information.
declare @n int, @n0 int, @n1 int, @n2 int;
declare @s nvarchar(max);
declare @Uid chb_Config.Uid32,
        @Uid2 chb_Config.Uid32,
        @Sid chb_Config.Sid,
        @Name nvarchar(max),
        @Version chb_Config.Version,
        @Kind int,
        @Type int,
        @State int,
        @Enabled chb_Config.Bool;

print '';
print 'XenDesktop Site summary:';
set @s = (select top(1) Version from chb_Config.SchemaInfo);
print '  Schema version: ................ ' + isnull(@s, '<*NOT SET*>');

-- Controllers
set @n = (select count(*) from chb_State.Controllers);
print '  # Controllers .................. ' + cast(@n as varchar);
declare Controllers cursor for
 select SC.Uid, CC.Sid, SC.SAMName, SC.ControllerVersion, SC.State
   from chb_State.Controllers SC
     inner join chb_Config.Controllers CC
             on SC.Uid = CC.Uid;
open Controllers;
fetch next from Controllers into @Uid, @Sid, @Name, @Version, @State;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
            ': ' + @Sid +
           ', [' + @Name + ']' +
            ', ' + isnull(@Version, '<unknown>') +
            ', ' + case @State
                   when -1 then 'Failed'
                   when 0 then 'Off'
                   when 1 then 'On'
                   when 2 then 'Active'
                   else '<*UNKNOWN*>'
                   end;
    fetch next from Controllers into @Uid, @Sid, @Name, @Version, @State;
end
close Controllers;
deallocate Controllers;

-- Catalogs
set @n = (select count(*) from chb_Config.Catalogs);
print '  # Catalogs ..................... ' + cast(@n as varchar);
declare Catalogs cursor for
 select Uid, DisplayName, ProvisioningType, AllocationType
   from chb_Config.Catalogs;
open Catalogs;
fetch next from Catalogs into @Uid, @Name, @Kind, @Type;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
           ': [' + @Name + ']' +
            ', ' + case @Kind
                   when 0 then 'ThinCloned'
                   when 1 then 'SingleImage'
                   when 2 then 'PowerManaged'
                   when 3 then 'Unmanaged'
                   when 4 then 'Pvs'
                   else '<*UNKNOWN*>'
                   end +
            ', ' + case @Type
                   when 0 then 'Permanent (Private)'
                   when 1 then 'Random (Shared)'
                   else '<*UNKNOWN*>'
                   end;
    fetch next from Catalogs into @Uid, @Name, @Kind, @Type;
end
close Catalogs;
deallocate Catalogs;

-- Desktop Groups
set @n = (select count(*) from chb_Config.DesktopGroups);
print '  # Desktop Groups ............... ' + cast(@n as varchar);
declare Groups cursor for
 select Uid, Name, DesktopKind, Enabled
   from chb_Config.DesktopGroups;
open Groups;
fetch next from Groups into @Uid, @Name, @Kind, @Enabled;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
           ': [' + @Name + ']' +
            ', ' + case @Kind
                   when 0 then 'Private'
                   when 1 then 'Shared'
                   when 2 then 'PrivateApp'
                   when 3 then 'SharedApp'
                   else '<*UNKNOWN*>'
                   end +
            ', ' + case @Enabled
                   when 0 then 'DISABLED'
                   when 1 then 'Enabled'
                   end;
    fetch next from Groups into @Uid, @Name, @Kind, @Enabled;
end
close Groups;
deallocate Groups;

-- Access Policy rules
set @n = (select count(*) from chb_Config.AccessPolicyRules);
print '  # Access Policy rules .......... ' + cast(@n as varchar);
declare AccessPolicyRules cursor for
 select Uid, DisplayName, Enabled
   from chb_Config.AccessPolicyRules;
open AccessPolicyRules;
fetch next from AccessPolicyRules into @Uid, @Name, @Enabled;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
           ': [' + @Name + ']' +
            ', ' + case @Enabled
                   when 0 then 'DISABLED'
                   when 1 then 'Enabled'
                   end;
    fetch next from AccessPolicyRules into @Uid, @Name, @Enabled;
end
close AccessPolicyRules;
deallocate AccessPolicyRules;

-- Entitlement Policy rules
set @n = (select count(*) from chb_Config.EntitlementPolicyRules);
print '  # Entitlement Policy rules ..... ' + cast(@n as varchar);
declare EntitlementPolicyRules cursor for
 select Uid, DisplayName, DesktopGroupUid, Enabled
   from chb_Config.EntitlementPolicyRules;
open EntitlementPolicyRules;
fetch next from EntitlementPolicyRules into @Uid, @Name, @Uid2, @Enabled;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
           ': [' + @Name + ']' +
            ', DesktopGroup=' + cast(@Uid2 as varchar) +
            ', ' + case @Enabled
                   when 0 then 'DISABLED'
                   when 1 then 'Enabled'
                   end;
    fetch next from EntitlementPolicyRules into @Uid, @Name, @Uid2, @Enabled;
end
close EntitlementPolicyRules;
deallocate EntitlementPolicyRules;

-- Assignment Policy rules
set @n = (select count(*) from chb_Config.AssignmentPolicyRules);
print '  # Assignment Policy rules ...... ' + cast(@n as varchar);
declare AssignmentPolicyRules cursor for
 select Uid, DisplayName, DesktopGroupUid, Enabled
   from chb_Config.AssignmentPolicyRules;
open AssignmentPolicyRules;
fetch next from AssignmentPolicyRules into @Uid, @Name, @Uid2, @Enabled;
while @@fetch_status = 0 begin
    print '    ' + cast(@Uid as varchar) +
           ': [' + @Name + ']' +
            ', DesktopGroup=' + cast(@Uid2 as varchar) +
            ', ' + case @Enabled
                   when 0 then 'DISABLED'
                   when 1 then 'Enabled'
                   end;
    fetch next from AssignmentPolicyRules into @Uid, @Name, @Uid2, @Enabled;
end
close AssignmentPolicyRules;
deallocate AssignmentPolicyRules;


-- Hypervisor connections
set @n = (select count(*) from chb_Config.HypervisorConnections);
print '  # Hypervisor Connections ....... ' + cast(@n as varchar);

-- Configured machines
set @n = (select count(*) from chb_Config.Workers);
print '  # Configured machines .......... ' + cast(@n as varchar);

-- Registered machines
set ansi_warnings off;
select @n0 = count(WR.Uid),
       @n1 = count(SR.Uid)
  from chb_State.WorkerRegistrations WR
    left outer join chb_State.SoftRegistrations SR
                 on WR.Uid = SR.Uid;
set ansi_warnings on;

print '  # Registered machines .......... ' + cast(@n0 as varchar) +
      ' (' + cast(@n1 as varchar) + ' soft-registered)';

-- Sessions
set ansi_warnings off;
select @n0 = count(S.Uid),
       @n1 = count(S.BrokeredSessionUid),
       @n2 = count(BS.Uid)
  from chb_State.Sessions S
    full outer join chb_State.BrokeredSessions BS
                 on S.BrokeredSessionUid = BS.Uid;
set ansi_warnings on;
print '  # Established sessions ......... ' + cast(@n0 as varchar) +
      ' (' + cast((@n0 - @n1) as varchar) + ' non-brokered/disconnected)';
print '  # Establishing sessions ........ ' + cast((@n2 - @n1) as varchar);
print '';
 

--------------------------------------------------------------------------------
print 'Running consistency checks...';
 

--------------------------------------------------------------------------------
-- Declare variables.
--declare @n int, @n0 int, @n1 int, @n2 int;
declare @errors int;
set @errors = 0;

--------------------------------------------------------------------------------
-- Declare sundry constants.

-- Fixed UID of well-known SID 'nobody'
declare @NobodyUid int;
set @NobodyUid = 0;

-- Catalog allocation types.
declare @CTPermanent int,
        @CTRandom int;
set @CTPermanent = 0;
set @CTRandom = 1;

-- Catalog kinds.
declare @DCKUnmanaged int;
set @DCKUnmanaged = 0;

-- Desktop kinds.
declare @DKPrivate int,
        @DKShared int,
        @DKPrivateApp int,
        @DKSharedApp int;
set @DKPrivate = 0;
set @DKShared = 1;
set @DKPrivateApp = 2;
set @DKSharedApp = 3;

-- Desktop usage.
declare @DUAssignedDesktop int,
        @DUAssignedPrivateApp int;
set @DUAssignedDesktop = 11;
set @DUAssignedPrivateApp = 21;

-- Worker power states.
declare @PSUnmanaged int,
        @PSUnknown int;
set @PSUnmanaged = 0;
set @PSUnknown = 1;

-- Worker states.
declare @WSUnregistered int,
        @WSSoftRegistered int,
        @WSAvailable int;
set @WSUnregistered = -3;
set @WSSoftRegistered = -2;
set @WSAvailable = 0;

-- Session states.
declare @SSDisconnected int;
set @SSDisconnected = 3;

-- Hypervisor connection states.
declare @HCInMaintenanceMode int;
set @HCInMaintenanceMode = 0;

--------------------------------------------------------------------------------
-- Check controller state records.
set @n = (select count(*)
            from chb_Config.Controllers CC with (tablock)
              left outer join chb_State.Controllers SC
                           on CC.Uid = SC.Uid
           where SC.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing controller state records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check account name records.
set @n = (select count(*)
            from chb_Config.Accounts A with (tablock)
              left outer join chb_State.AccountNames AN
                           on A.Uid = AN.Uid
           where AN.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing account name records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check worker name records.
set @n = (select count(*)
            from chb_Config.WorkerIndex WI with (tablock)
              left outer join chb_State.WorkerNames WN
                           on WI.Uid = WN.Uid
           where WN.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing worker name records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check hypervisor connections.
set @n = (select count(*)
            from chb_Config.HypervisorConnections CHC with (tablock)
              left outer join chb_State.HypervisorConnections SHC
                           on CHC.Uid = SHC.Uid
           where SHC.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing hypervisor connection state records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check worker state records.
set @n = (select count(*)
            from chb_Config.Workers CW with (tablock)
              left outer join chb_State.Workers SW
                           on CW.Uid = SW.Uid
           where SW.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing worker state records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check worker diag records.
set @n = (select count(*)
            from chb_Config.Workers CW with (tablock)
              left outer join chb_State.WorkerDiags WD
                           on CW.Uid = WD.Uid
           where WD.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' missing worker diag records.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check catalog/worker consistency
set @n = (select count(*)
            from chb_Config.Workers CW with (tablock)
              inner join chb_Config.Catalogs C
                      on CW.CatalogUid = C.Uid
           where ((CW.HypervisorConnectionUid is null) and
                  (C.ProvisioningType <> @DCKUnmanaged))
              or ((CW.HypervisorConnectionUid is not null) and
                  (C.ProvisioningType = @DCKUnmanaged)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent catalog/hypervisor connection data.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check catalog/worker/group consistency
set @n = (select count(*)
            from chb_Config.Workers CW with (tablock)
              inner join chb_State.Workers SW
                      on CW.Uid = SW.Uid
              inner join chb_Config.Catalogs C
                      on CW.CatalogUid = C.Uid
              inner join chb_Config.DesktopGroups DG
                      on SW.DesktopGroupUid = DG.Uid
           where ((C.AllocationType = @CTPermanent) and
                  (DG.DesktopKind not in (@DKPrivate, @DKPrivateApp)))
              or ((C.AllocationType = @CTRandom) and
                  (DG.DesktopKind not in (@DKShared, @DKSharedApp))));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent catalog/desktop group data.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check entitlement rule/group consistency
set @n = (select count(*)
            from chb_Config.EntitlementPolicyRules EPR with (tablock)
              inner join chb_Config.DesktopGroups DG
                      on EPR.DesktopGroupUid = DG.Uid
           where DG.DesktopKind <> @DKShared);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' entitlement policy rules associated with wrong desktop groups.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check assignment rule/group consistency
set @n = (select count(*)
            from chb_Config.AssignmentPolicyRules APR with (tablock)
              inner join chb_Config.DesktopGroups DG
                      on APR.DesktopGroupUid = DG.Uid
           where DG.DesktopKind <> @DKPrivate);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' assignment policy rules associated with wrong desktop groups.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check worker soft registrations
set @n = (select count(*)
            from chb_State.Workers SW
              left outer join chb_State.SoftRegistrations SR with (tablock)
                           on SW.Uid = SR.Uid
           where ((SR.Uid is null) and
                  (SW.WorkerState = @WSSoftRegistered))
              or ((SR.Uid is not null) and
                  (SW.WorkerState <> @WSSoftRegistered)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent soft registration data.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check worker registrations
set @n = (select count(*)
            from chb_State.Workers SW
              left outer join chb_State.WorkerRegistrations WR with (tablock)
                           on SW.Uid = WR.Uid
           where ((WR.Uid is null) and
                  (SW.WorkerState <> @WSUnregistered))
              or ((WR.Uid is not null) and
                  (SW.WorkerState = @WSUnregistered)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent registration data.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check desktop/worker denormalized data consistency.
select @n = (select count(*)
               from chb_State.Workers W
                 left outer join chb_Config.Desktops D with (tablock)
                              on W.DesktopUid = D.Uid
              where ((W.DesktopUid is null) and
                     ((W.DesktopGroupUid is not null) or
                      (W.Usage is not null) or
                      (W.InMaintenanceMode is not null)))
                 or ((W.DesktopUid is not null) and
                     ((D.Uid is null) or
                      (W.DesktopGroupUid is null) or
                      (W.DesktopGroupUid <> D.DesktopGroupUid) or
                      (W.Usage is null) or
                      (W.Usage <> D.Usage) or
                      (W.InMaintenanceMode is null) 
                      --or(W.InMaintenanceMode <> D.InMaintenanceMode)
                      )))
                      ;
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with incorrect desktop information.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check hypervisor/worker denormalized data consistency.
select @n = (select count(*)
               from chb_Config.Workers CW with (tablock)
                 inner join chb_State.Workers SW
                         on CW.Uid = SW.Uid
                 left outer join chb_State.HypervisorConnections HC
                              on CW.HypervisorConnectionUid = HC.Uid
              where ((CW.HypervisorConnectionUid is null) and
                     (SW.HypervisorInMaintenanceMode = 'true'))
                 or ((CW.HypervisorConnectionUid is not null) and
                     ((SW.HypervisorInMaintenanceMode = 'false') and
                                (HC.State = @HCInMaintenanceMode)) or
                     ((SW.HypervisorInMaintenanceMode = 'true') and
                                (HC.State <> @HCInMaintenanceMode)) or
                     ((SW.HypervisorInMaintenanceMode = 'true') and
                                (SW.PowerState <> @PSUnknown))));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent hypervisor maintenance mode setting.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check for inconsistent user assignment data.
select @n = (select count(*)
               from chb_Config.Workers CW with (tablock)
              where ((CW.AssignedToUser = 0) and
                     exists(select 1
                              from chb_Config.WorkerAccountAssignments WAA
                             where WAA.WorkerUid = CW.Uid))
                 or ((CW.AssignedToUser = 1) and
                     not exists(select 1
                                  from chb_Config.WorkerAccountAssignments WAA
                                 where WAA.WorkerUid = CW.Uid)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent user assignment data.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check missing assignments for private desktops.
select @n = (select count(*)
               from chb_Config.Desktops D with (tablock)
                 inner join chb_Config.Workers W
                         on W.Uid = D.WorkerUid
              where D.Usage in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                and W.AssignedIPAddress is null
                and W.AssignedEndpointName is null
                and not exists(select 1
                                 from chb_Config.WorkerAccountAssignments WAA
                                where WAA.WorkerUid = W.Uid));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' assigned desktops with no account/address assignments.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check conflicting assignments for private desktops.
select @n = (select count(*)
               from chb_Config.Desktops D with (tablock)
                 inner join chb_Config.Workers W
                         on W.Uid = D.WorkerUid
              where D.Usage in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                and ((W.AssignedIPAddress is not null) or
                     (W.AssignedEndpointName is not null))
                and exists(select 1
                             from chb_Config.WorkerAccountAssignments WAA
                            where WAA.WorkerUid = W.Uid));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' assigned desktops with conflicting account/address assignments.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check invalid assignments to non private desktops.
select @n = (select count(*)
               from chb_Config.Desktops D with (tablock)
                 inner join chb_Config.Workers W
                         on W.Uid = D.WorkerUid
              where D.Usage not in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                and ((W.AssignedIPAddress is not null) or
                     (W.AssignedEndpointName is not null) or
                     exists(select 1
                              from chb_Config.WorkerAccountAssignments WAA
                             where WAA.WorkerUid = W.Uid)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' unassigned desktops with account/address assignments.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check invalid assignments to machines not in groups.
select @n = (select count(*)
               from chb_Config.Workers CW with (tablock)
                 inner join chb_Config.Catalogs C
                         on CW.CatalogUid = C.Uid
                 inner join chb_State.Workers SW
                         on CW.Uid = SW.Uid
              where C.AllocationType <> @CTPermanent
                and SW.Usage is null
                and ((CW.AssignedIPAddress is not null) or
                     (CW.AssignedEndpointName is not null) or
                     exists(select 1
                              from chb_Config.WorkerAccountAssignments WAA
                             where WAA.WorkerUid = CW.Uid)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' unallocated machines with invalid account/address assignments.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check invalid rule assignments for non-assigned desktops.
select @n = (select count(*)
               from chb_Config.Desktops D
              where ((D.Usage is null) or
                     (D.Usage <> @DUAssignedDesktop))
                and D.AssignedByRuleUid is not null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' unassigned desktops with invalid rule assignment.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check browser names for assigned desktops.
select @n = (select count(*)
               from chb_Config.Desktops D with (tablock)
                 left outer join chb_Config.BrowserNames BN
                              on D.Uid = BN.PrivateDesktopUid
              where ((D.Usage = @DUAssignedDesktop) and
                     (BN.BrowserName is null))
                 or ((D.Usage <> @DUAssignedDesktop) and
                     (BN.BrowserName is not null)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' desktops with inconsistent assignments/browser names.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check browser names for shared desktops.
select @n = (select count(*)
               from chb_Config.EntitlementPolicyRules EPR with (tablock)
                 left outer join chb_Config.BrowserNames BN
                              on EPR.Uid = BN.SharedDesktopEntitlementUid
              where BN.BrowserName is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' entitlement policy rules with no associated browser name.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check basic worker power state consistency.
select @n = (select count(*)
               from chb_Config.Workers CW with (tablock)
                 inner join chb_State.Workers SW
                         on CW.Uid = SW.Uid
              where ((CW.HypervisorConnectionUid is null) and
                     (SW.PowerState <> @PSUnmanaged))
                 or ((CW.HypervisorConnectionUid is not null) and
                     (SW.PowerState = @PSUnmanaged)));
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent hypervisor/unmanaged configuration.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check power management actions.
select @n = (select count(*)
               from chb_State.PowerManagementActions PMA
                 inner join chb_Config.Workers CW
                         on CW.Uid = PMA.WorkerUid
                 inner join chb_State.Workers SW
                         on SW.Uid = PMA.WorkerUid
              where PMA.HypervisorConnectionUid <> CW.HypervisorConnectionUid
                 or SW.PowerState = @PSUnmanaged);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' power management actions with inconsistent worker associations.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check all flavours of session records.
set @n = (select count(*)
            from chb_State.Workers SW with (tablock)
              inner join chb_State.Sessions S
                      on SW.Uid = S.WorkerUid
           where SW.DesktopGroupUid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' sessions for machines not in desktop groups.';
    set @errors = @errors + 1;
end
set @n = (select count(*)
            from chb_State.Workers SW with (tablock)
              inner join chb_State.BrokeredSessions BS
                      on SW.Uid = BS.WorkerUid
           where SW.DesktopGroupUid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' brokered sessions for machines not in desktop groups.';
    set @errors = @errors + 1;
end
set @n = (select count(*)
            from chb_State.WISessions WS with (tablock)
              left outer join chb_State.BrokeredSessions BS
                      on WS.Uid = BS.WISessionUid
              left outer join chb_State.Sessions S
                      on WS.Uid = S.WISessionUid
           where BS.Uid is null
             and S.Uid is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' orphaned WI sessions.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------
-- Check for invalid disconnected sessions.
set @n = (select count(*)
            from chb_State.Sessions S with (tablock)
              inner join chb_State.BrokeredSessions BS
                      on S.BrokeredSessionUid = BS.Uid
           where S.SessionState = @SSDisconnected
             and BS.EstablishmentDeadline is null);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' disconnected sessions with established brokered sessions.';
    set @errors = @errors + 1;
end;

--------------------------------------------------------------------------------
-- Check for mangled session associations.
set @n = (select count(*)
            from chb_State.Sessions S with (tablock)
              inner join chb_State.BrokeredSessions BS
                      on S.BrokeredSessionUid = BS.Uid
           where S.WorkerUid <> BS.WorkerUid);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' brokered established sessions have inconsistent machine data.';
    set @errors = @errors + 1;
end;

--------------------------------------------------------------------------------
-- Check for mismatched user information in session data.
set @n = (select count(*)
            from chb_State.Sessions S with (tablock)
              inner join chb_State.BrokeredSessions BS
                      on S.BrokeredSessionUid = BS.Uid
           where S.TrustedUserUid is not null
             and S.TrustedUserUid <> BS.BrokeringUserUid
             and BS.BrokeringUserUid <> @NobodyUid);
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' sessions with inconsistent user data.';
    set @errors = @errors + 1;
end;

--------------------------------------------------------------------------------
-- Check machine free session counts.
set ansi_warnings off;
with SessionCounts(MaxSessions, FreeSessions, Sessions) as (
    select max(SW.MaxSessions) as MaxSessions,
           max(SW.FreeSessions) as FreeSessions,
           count(isnull(S.Uid, BS.Uid)) as Sessions
      from chb_State.Workers SW with (tablock)
        left outer join chb_State.BrokeredSessions BS
                     on SW.Uid = BS.WorkerUid
        left outer join chb_State.Sessions S
                     on (SW.Uid = S.WorkerUid) and
                        (S.BrokeredSessionUid is null)
     where SW.WorkerState >= @WSAvailable
     group by SW.Uid
) select @n = count(*)
    from SessionCounts
   where MaxSessions <> (FreeSessions + Sessions);
set ansi_warnings on;
if @n > 0 begin
    print '';
    print '*** Warning: ' + cast(@n as varchar) +
          ' machines with inconsistent free session counts.';
    set @errors = @errors + 1;
end

--------------------------------------------------------------------------------

print '';
if @errors = 0
    print 'No problems found.';
else
    print '==>  ' + cast(@errors as varchar) + ' problems found.';

print '';
";

        /// <summary>
        /// Runs for every schema version not starting with '7', with the same summary, check and
        /// tally structure. It prints a revision line cut out of a fixed string between its first
        /// two spaces. It reads Catalogs.CatalogKind against the constant 3, and compares each
        /// worker's InMaintenanceMode with its desktop's. It ends by multiplying five
        /// ConfigServiceLocation row counts, so one empty table adds a problem. In the session
        /// summary, 10 sessions, 7 of them brokered, plus 9 brokered sessions print 10 established,
        /// 3 non-brokered and 2 establishing.
        /// </summary>
        private String mSQLDBCheck = @"--------------------------------------------------------------------------------
                                    print 'Running consistency checks...';
                                    -- ============================================================================
                                        --
                                        -- Performs basic validation of a XenDesktop database.
                                        --
                                        -- $Id: //vds/Rhone/Base/Broker/Tools/XDDBCheck.sql#2 $
                                        -- $DateTime: 2010/10/04 16:46:57 $
                                        -- Copyright (c) 1990-2011 Obrotro Systems, Inc. All rights reserved.
                                        -- ============================================================================

                                        --------------------------------------------------------------------------------
                                        -- Script version
                                        declare @P4Change nvarchar(max);
                                        set @P4Change = '$Change: 131981 $';

                                        declare @n0 int, @n1 int;
                                        set @n0 = charindex(' ', @P4Change);
                                        set @n1 = charindex(' ', @P4Change, @n0 + 1);

                                        print '';
                                        print 'XDDBCheck.sql: Revision 2010/' +
                                              substring(@P4Change, @n0 + 1, @n1 - @n0);
                                        

                                        --------------------------------------------------------------------------------
                                        -- SQL Server summary information.
                                        declare @Now datetime;
                                        set @Now = getutcdate();
                                        print '';
                                        print 'SQL Server summary (on ' + @@ServerName + '):';
                                        print '  ' + @@Version;
                                        print 'Database:';
                                        print '  ' + db_name();
                                        print '  ' + cast(@Now as varchar) + ' (UTC)';
                                        
                                        --------------------------------------------------------------------------------
                                        -- Display summary of site information.
                                        declare @n int; 
                                        --@n0 int, 
                                       -- @n1 int; 
                                        declare @n2 int;
                                        declare @s nvarchar(max);
                                        declare @Uid chb_Config.Uid32,
                                                @Uid2 chb_Config.Uid32,
                                                @Sid chb_Config.Sid,
                                                @Name nvarchar(max),
                                                @Version chb_Config.Version,
                                                @Kind int,
                                                @Type int,
                                                @State int,
                                                @Enabled chb_Config.Bool;

                                        print '';
                                        print 'XenDesktop Site summary:';
                                        set @s = (select top(1) Version from chb_Config.SchemaInfo);
                                        print '  Schema version: ................ ' + isnull(@s, '<*NOT SET*>');

                                        -- Controllers
                                        set @n = (select count(*) from chb_State.Controllers);
                                        print '  # Controllers .................. ' + cast(@n as varchar);
                                        declare Controllers cursor for
                                         select SC.Uid, CC.Sid, SC.SAMName, SC.ControllerVersion, SC.State
                                           from chb_State.Controllers SC
                                             inner join chb_Config.Controllers CC
                                                     on SC.Uid = CC.Uid;
                                        open Controllers;
                                        fetch next from Controllers into @Uid, @Sid, @Name, @Version, @State;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                    ': ' + @Sid +
                                                   ', [' + @Name + ']' +
                                                    ', ' + isnull(@Version, '<unknown>') +
                                                    ', ' + case @State
                                                           when -1 then 'Failed'
                                                           when 0 then 'Off'
                                                           when 1 then 'On'
                                                           when 2 then 'Active'
                                                           else '<*UNKNOWN*>'
                                                           end;
                                            fetch next from Controllers into @Uid, @Sid, @Name, @Version, @State;
                                        end
                                        close Controllers;
                                        deallocate Controllers;

                                        -- Catalogs
                                        set @n = (select count(*) from chb_Config.Catalogs);
                                        print '  # Catalogs ..................... ' + cast(@n as varchar);
                                        declare Catalogs cursor for
                                         select Uid, DisplayName, CatalogKind, AllocationType
                                           from chb_Config.Catalogs;
                                        open Catalogs;
                                        fetch next from Catalogs into @Uid, @Name, @Kind, @Type;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                   ': [' + @Name + ']' +
                                                    ', ' + case @Kind
                                                           when 0 then 'ThinCloned'
                                                           when 1 then 'SingleImage'
                                                           when 2 then 'PowerManaged'
                                                           when 3 then 'Unmanaged'
                                                           when 4 then 'Pvs'
                                                           else '<*UNKNOWN*>'
                                                           end +
                                                    ', ' + case @Type
                                                           when 0 then 'Permanent (Private)'
                                                           when 1 then 'Random (Shared)'
                                                           else '<*UNKNOWN*>'
                                                           end;
                                            fetch next from Catalogs into @Uid, @Name, @Kind, @Type;
                                        end
                                        close Catalogs;
                                        deallocate Catalogs;

                                        -- Desktop Groups
                                        set @n = (select count(*) from chb_Config.DesktopGroups);
                                        print '  # Desktop Groups ............... ' + cast(@n as varchar);
                                        declare Groups cursor for
                                         select Uid, Name, DesktopKind, Enabled
                                           from chb_Config.DesktopGroups;
                                        open Groups;
                                        fetch next from Groups into @Uid, @Name, @Kind, @Enabled;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                   ': [' + @Name + ']' +
                                                    ', ' + case @Kind
                                                           when 0 then 'Private'
                                                           when 1 then 'Shared'
                                                           when 2 then 'PrivateApp'
                                                           when 3 then 'SharedApp'
                                                           else '<*UNKNOWN*>'
                                                           end +
                                                    ', ' + case @Enabled
                                                           when 0 then 'DISABLED'
                                                           when 1 then 'Enabled'
                                                           end;
                                            fetch next from Groups into @Uid, @Name, @Kind, @Enabled;
                                        end
                                        close Groups;
                                        deallocate Groups;

                                        -- Access Policy rules
                                        set @n = (select count(*) from chb_Config.AccessPolicyRules);
                                        print '  # Access Policy rules .......... ' + cast(@n as varchar);
                                        declare AccessPolicyRules cursor for
                                         select Uid, DisplayName, Enabled
                                           from chb_Config.AccessPolicyRules;
                                        open AccessPolicyRules;
                                        fetch next from AccessPolicyRules into @Uid, @Name, @Enabled;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                   ': [' + @Name + ']' +
                                                    ', ' + case @Enabled
                                                           when 0 then 'DISABLED'
                                                           when 1 then 'Enabled'
                                                           end;
                                            fetch next from AccessPolicyRules into @Uid, @Name, @Enabled;
                                        end
                                        close AccessPolicyRules;
                                        deallocate AccessPolicyRules;

                                        -- Entitlement Policy rules
                                        set @n = (select count(*) from chb_Config.EntitlementPolicyRules);
                                        print '  # Entitlement Policy rules ..... ' + cast(@n as varchar);
                                        declare EntitlementPolicyRules cursor for
                                         select Uid, DisplayName, DesktopGroupUid, Enabled
                                           from chb_Config.EntitlementPolicyRules;
                                        open EntitlementPolicyRules;
                                        fetch next from EntitlementPolicyRules into @Uid, @Name, @Uid2, @Enabled;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                   ': [' + @Name + ']' +
                                                    ', DesktopGroup=' + cast(@Uid2 as varchar) +
                                                    ', ' + case @Enabled
                                                           when 0 then 'DISABLED'
                                                           when 1 then 'Enabled'
                                                           end;
                                            fetch next from EntitlementPolicyRules into @Uid, @Name, @Uid2, @Enabled;
                                        end
                                        close EntitlementPolicyRules;
                                        deallocate EntitlementPolicyRules;

                                        -- Assignment Policy rules
                                        set @n = (select count(*) from chb_Config.AssignmentPolicyRules);
                                        print '  # Assignment Policy rules ...... ' + cast(@n as varchar);
                                        declare AssignmentPolicyRules cursor for
                                         select Uid, DisplayName, DesktopGroupUid, Enabled
                                           from chb_Config.AssignmentPolicyRules;
                                        open AssignmentPolicyRules;
                                        fetch next from AssignmentPolicyRules into @Uid, @Name, @Uid2, @Enabled;
                                        while @@fetch_status = 0 begin
                                            print '    ' + cast(@Uid as varchar) +
                                                   ': [' + @Name + ']' +
                                                    ', DesktopGroup=' + cast(@Uid2 as varchar) +
                                                    ', ' + case @Enabled
                                                           when 0 then 'DISABLED'
                                                           when 1 then 'Enabled'
                                                           end;
                                            fetch next from AssignmentPolicyRules into @Uid, @Name, @Uid2, @Enabled;
                                        end
                                        close AssignmentPolicyRules;
                                        deallocate AssignmentPolicyRules;


                                        -- Hypervisor connections
                                        set @n = (select count(*) from chb_Config.HypervisorConnections);
                                        print '  # Hypervisor Connections ....... ' + cast(@n as varchar);

                                        -- Configured machines
                                        set @n = (select count(*) from chb_Config.Workers);
                                        print '  # Configured machines .......... ' + cast(@n as varchar);

                                        -- Registered machines
                                        set ansi_warnings off;
                                        select @n0 = count(WR.Uid),
                                               @n1 = count(SR.Uid)
                                          from chb_State.WorkerRegistrations WR
                                            left outer join chb_State.SoftRegistrations SR
                                                         on WR.Uid = SR.Uid;
                                        set ansi_warnings on;

                                        print '  # Registered machines .......... ' + cast(@n0 as varchar) +
                                              ' (' + cast(@n1 as varchar) + ' soft-registered)';

                                        -- Sessions
                                        set ansi_warnings off;
                                        select @n0 = count(S.Uid),
                                               @n1 = count(S.BrokeredSessionUid),
                                               @n2 = count(BS.Uid)
                                          from chb_State.Sessions S
                                            full outer join chb_State.BrokeredSessions BS
                                                         on S.BrokeredSessionUid = BS.Uid;
                                        set ansi_warnings on;
                                        print '  # Established sessions ......... ' + cast(@n0 as varchar) +
                                              ' (' + cast((@n0 - @n1) as varchar) + ' non-brokered/disconnected)';
                                        print '  # Establishing sessions ........ ' + cast((@n2 - @n1) as varchar);
                                        print '';
                                        

                                        --------------------------------------------------------------------------------
                                        --print 'Running consistency checks...';
                                        

                                        --------------------------------------------------------------------------------
                                        -- Declare variables.
                                        --declare --@n int, 
                                               --@n0 int, 
                                               --@n1 int, 
                                               --@n2 int;
                                        declare @errors int;
                                        set @errors = 0;

                                        --------------------------------------------------------------------------------
                                        -- Declare sundry constants.

                                        -- Fixed UID of well-known SID 'nobody'
                                        declare @NobodyUid int;
                                        set @NobodyUid = 0;

                                        -- Catalog allocation types.
                                        declare @CTPermanent int,
                                                @CTRandom int;
                                        set @CTPermanent = 0;
                                        set @CTRandom = 1;

                                        -- Catalog kinds.
                                        declare @DCKUnmanaged int;
                                        set @DCKUnmanaged = 3;

                                        -- Desktop kinds.
                                        declare @DKPrivate int,
                                                @DKShared int,
                                                @DKPrivateApp int,
                                                @DKSharedApp int;
                                        set @DKPrivate = 0;
                                        set @DKShared = 1;
                                        set @DKPrivateApp = 2;
                                        set @DKSharedApp = 3;

                                        -- Desktop usage.
                                        declare @DUAssignedDesktop int,
                                                @DUAssignedPrivateApp int;
                                        set @DUAssignedDesktop = 11;
                                        set @DUAssignedPrivateApp = 21;

                                        -- Worker power states.
                                        declare @PSUnmanaged int,
                                                @PSUnknown int;
                                        set @PSUnmanaged = 0;
                                        set @PSUnknown = 1;

                                        -- Worker states.
                                        declare @WSUnregistered int,
                                                @WSSoftRegistered int,
                                                @WSAvailable int;
                                        set @WSUnregistered = -3;
                                        set @WSSoftRegistered = -2;
                                        set @WSAvailable = 0;

                                        -- Session states.
                                        declare @SSDisconnected int;
                                        set @SSDisconnected = 3;

                                        -- Hypervisor connection states.
                                        declare @HCInMaintenanceMode int;
                                        set @HCInMaintenanceMode = 0;

                                        --------------------------------------------------------------------------------
                                        -- Check controller state records.
                                        set @n = (select count(*)
                                                    from chb_Config.Controllers CC with (tablock)
                                                      left outer join chb_State.Controllers SC
                                                                   on CC.Uid = SC.Uid
                                                   where SC.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing controller state records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check account name records.
                                        set @n = (select count(*)
                                                    from chb_Config.Accounts A with (tablock)
                                                      left outer join chb_State.AccountNames AN
                                                                   on A.Uid = AN.Uid
                                                   where AN.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing account name records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check worker name records.
                                        set @n = (select count(*)
                                                    from chb_Config.WorkerIndex WI with (tablock)
                                                      left outer join chb_State.WorkerNames WN
                                                                   on WI.Uid = WN.Uid
                                                   where WN.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing worker name records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check hypervisor connections.
                                        set @n = (select count(*)
                                                    from chb_Config.HypervisorConnections CHC with (tablock)
                                                      left outer join chb_State.HypervisorConnections SHC
                                                                   on CHC.Uid = SHC.Uid
                                                   where SHC.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing hypervisor connection state records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check worker state records.
                                        set @n = (select count(*)
                                                    from chb_Config.Workers CW with (tablock)
                                                      left outer join chb_State.Workers SW
                                                                   on CW.Uid = SW.Uid
                                                   where SW.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing worker state records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check worker diag records.
                                        set @n = (select count(*)
                                                    from chb_Config.Workers CW with (tablock)
                                                      left outer join chb_State.WorkerDiags WD
                                                                   on CW.Uid = WD.Uid
                                                   where WD.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' missing worker diag records.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check catalog/worker consistency
                                        set @n = (select count(*)
                                                    from chb_Config.Workers CW with (tablock)
                                                      inner join chb_Config.Catalogs C
                                                              on CW.CatalogUid = C.Uid
                                                   where ((CW.HypervisorConnectionUid is null) and
                                                          (C.CatalogKind <> @DCKUnmanaged))
                                                      or ((CW.HypervisorConnectionUid is not null) and
                                                          (C.CatalogKind = @DCKUnmanaged)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent catalog/hypervisor connection data.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check catalog/worker/group consistency
                                        set @n = (select count(*)
                                                    from chb_Config.Workers CW with (tablock)
                                                      inner join chb_State.Workers SW
                                                              on CW.Uid = SW.Uid
                                                      inner join chb_Config.Catalogs C
                                                              on CW.CatalogUid = C.Uid
                                                      inner join chb_Config.DesktopGroups DG
                                                              on SW.DesktopGroupUid = DG.Uid
                                                   where ((C.AllocationType = @CTPermanent) and
                                                          (DG.DesktopKind not in (@DKPrivate, @DKPrivateApp)))
                                                      or ((C.AllocationType = @CTRandom) and
                                                          (DG.DesktopKind not in (@DKShared, @DKSharedApp))));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent catalog/desktop group data.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check entitlement rule/group consistency
                                        set @n = (select count(*)
                                                    from chb_Config.EntitlementPolicyRules EPR with (tablock)
                                                      inner join chb_Config.DesktopGroups DG
                                                              on EPR.DesktopGroupUid = DG.Uid
                                                   where DG.DesktopKind <> @DKShared);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' entitlement policy rules associated with wrong desktop groups.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check assignment rule/group consistency
                                        set @n = (select count(*)
                                                    from chb_Config.AssignmentPolicyRules APR with (tablock)
                                                      inner join chb_Config.DesktopGroups DG
                                                              on APR.DesktopGroupUid = DG.Uid
                                                   where DG.DesktopKind <> @DKPrivate);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' assignment policy rules associated with wrong desktop groups.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check worker soft registrations
                                        set @n = (select count(*)
                                                    from chb_State.Workers SW
                                                      left outer join chb_State.SoftRegistrations SR with (tablock)
                                                                   on SW.Uid = SR.Uid
                                                   where ((SR.Uid is null) and
                                                          (SW.WorkerState = @WSSoftRegistered))
                                                      or ((SR.Uid is not null) and
                                                          (SW.WorkerState <> @WSSoftRegistered)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent soft registration data.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check worker registrations
                                        set @n = (select count(*)
                                                    from chb_State.Workers SW
                                                      left outer join chb_State.WorkerRegistrations WR with (tablock)
                                                                   on SW.Uid = WR.Uid
                                                   where ((WR.Uid is null) and
                                                          (SW.WorkerState <> @WSUnregistered))
                                                      or ((WR.Uid is not null) and
                                                          (SW.WorkerState = @WSUnregistered)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent registration data.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check desktop/worker denormalized data consistency.
                                        select @n = (select count(*)
                                                       from chb_State.Workers W
                                                         left outer join chb_Config.Desktops D with (tablock)
                                                                      on W.DesktopUid = D.Uid
                                                      where ((W.DesktopUid is null) and
                                                             ((W.DesktopGroupUid is not null) or
                                                              (W.Usage is not null) or
                                                              (W.InMaintenanceMode is not null)))
                                                         or ((W.DesktopUid is not null) and
                                                             ((D.Uid is null) or
                                                              (W.DesktopGroupUid is null) or
                                                              (W.DesktopGroupUid <> D.DesktopGroupUid) or
                                                              (W.Usage is null) or
                                                              (W.Usage <> D.Usage) or
                                                              (W.InMaintenanceMode is null) or
                                                              (W.InMaintenanceMode <> D.InMaintenanceMode))));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with incorrect desktop information.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check hypervisor/worker denormalized data consistency.
                                        select @n = (select count(*)
                                                       from chb_Config.Workers CW with (tablock)
                                                         inner join chb_State.Workers SW
                                                                 on CW.Uid = SW.Uid
                                                         left outer join chb_State.HypervisorConnections HC
                                                                      on CW.HypervisorConnectionUid = HC.Uid
                                                      where ((CW.HypervisorConnectionUid is null) and
                                                             (SW.HypervisorInMaintenanceMode = 'true'))
                                                         or ((CW.HypervisorConnectionUid is not null) and
                                                             ((SW.HypervisorInMaintenanceMode = 'false') and
                                                                        (HC.State = @HCInMaintenanceMode)) or
                                                             ((SW.HypervisorInMaintenanceMode = 'true') and
                                                                        (HC.State <> @HCInMaintenanceMode)) or
                                                             ((SW.HypervisorInMaintenanceMode = 'true') and
                                                                        (SW.PowerState <> @PSUnknown))));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent hypervisor maintenance mode setting.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check for inconsistent user assignment data.
                                        select @n = (select count(*)
                                                       from chb_Config.Workers CW with (tablock)
                                                      where ((CW.AssignedToUser = 0) and
                                                             exists(select 1
                                                                      from chb_Config.WorkerAccountAssignments WAA
                                                                     where WAA.WorkerUid = CW.Uid))
                                                         or ((CW.AssignedToUser = 1) and
                                                             not exists(select 1
                                                                          from chb_Config.WorkerAccountAssignments WAA
                                                                         where WAA.WorkerUid = CW.Uid)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent user assignment data.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check missing assignments for private desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.Desktops D with (tablock)
                                                         inner join chb_Config.Workers W
                                                                 on W.Uid = D.WorkerUid
                                                      where D.Usage in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                                                        and W.AssignedIPAddress is null
                                                        and W.AssignedEndpointName is null
                                                        and not exists(select 1
                                                                         from chb_Config.WorkerAccountAssignments WAA
                                                                        where WAA.WorkerUid = W.Uid));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' assigned desktops with no account/address assignments.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check conflicting assignments for private desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.Desktops D with (tablock)
                                                         inner join chb_Config.Workers W
                                                                 on W.Uid = D.WorkerUid
                                                      where D.Usage in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                                                        and ((W.AssignedIPAddress is not null) or
                                                             (W.AssignedEndpointName is not null))
                                                        and exists(select 1
                                                                     from chb_Config.WorkerAccountAssignments WAA
                                                                    where WAA.WorkerUid = W.Uid));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' assigned desktops with conflicting account/address assignments.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check invalid assignments to non private desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.Desktops D with (tablock)
                                                         inner join chb_Config.Workers W
                                                                 on W.Uid = D.WorkerUid
                                                      where D.Usage not in (@DUAssignedDesktop, @DUAssignedPrivateApp)
                                                        and ((W.AssignedIPAddress is not null) or
                                                             (W.AssignedEndpointName is not null) or
                                                             exists(select 1
                                                                      from chb_Config.WorkerAccountAssignments WAA
                                                                     where WAA.WorkerUid = W.Uid)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' unassigned desktops with account/address assignments.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check invalid assignments to machines not in groups.
                                        select @n = (select count(*)
                                                       from chb_Config.Workers CW with (tablock)
                                                         inner join chb_Config.Catalogs C
                                                                 on CW.CatalogUid = C.Uid
                                                         inner join chb_State.Workers SW
                                                                 on CW.Uid = SW.Uid
                                                      where C.AllocationType <> @CTPermanent
                                                        and SW.Usage is null
                                                        and ((CW.AssignedIPAddress is not null) or
                                                             (CW.AssignedEndpointName is not null) or
                                                             exists(select 1
                                                                      from chb_Config.WorkerAccountAssignments WAA
                                                                     where WAA.WorkerUid = CW.Uid)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' unallocated machines with invalid account/address assignments.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check invalid rule assignments for non-assigned desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.Desktops D
                                                      where ((D.Usage is null) or
                                                             (D.Usage <> @DUAssignedDesktop))
                                                        and D.AssignedByRuleUid is not null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' unassigned desktops with invalid rule assignment.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check browser names for assigned desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.Desktops D with (tablock)
                                                         left outer join chb_Config.BrowserNames BN
                                                                      on D.Uid = BN.PrivateDesktopUid
                                                      where ((D.Usage = @DUAssignedDesktop) and
                                                             (BN.BrowserName is null))
                                                         or ((D.Usage <> @DUAssignedDesktop) and
                                                             (BN.BrowserName is not null)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' desktops with inconsistent assignments/browser names.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check browser names for shared desktops.
                                        select @n = (select count(*)
                                                       from chb_Config.EntitlementPolicyRules EPR with (tablock)
                                                         left outer join chb_Config.BrowserNames BN
                                                                      on EPR.Uid = BN.SharedDesktopEntitlementUid
                                                      where BN.BrowserName is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' entitlement policy rules with no associated browser name.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check basic worker power state consistency.
                                        select @n = (select count(*)
                                                       from chb_Config.Workers CW with (tablock)
                                                         inner join chb_State.Workers SW
                                                                 on CW.Uid = SW.Uid
                                                      where ((CW.HypervisorConnectionUid is null) and
                                                             (SW.PowerState <> @PSUnmanaged))
                                                         or ((CW.HypervisorConnectionUid is not null) and
                                                             (SW.PowerState = @PSUnmanaged)));
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent hypervisor/unmanaged configuration.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check power management actions.
                                        select @n = (select count(*)
                                                       from chb_State.PowerManagementActions PMA
                                                         inner join chb_Config.Workers CW
                                                                 on CW.Uid = PMA.WorkerUid
                                                         inner join chb_State.Workers SW
                                                                 on SW.Uid = PMA.WorkerUid
                                                      where PMA.HypervisorConnectionUid <> CW.HypervisorConnectionUid
                                                         or SW.PowerState = @PSUnmanaged);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' power management actions with inconsistent worker associations.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check all flavours of session records.
                                        set @n = (select count(*)
                                                    from chb_State.Workers SW with (tablock)
                                                      inner join chb_State.Sessions S
                                                              on SW.Uid = S.WorkerUid
                                                   where SW.DesktopGroupUid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' sessions for machines not in desktop groups.';
                                            set @errors = @errors + 1;
                                        end
                                        set @n = (select count(*)
                                                    from chb_State.Workers SW with (tablock)
                                                      inner join chb_State.BrokeredSessions BS
                                                              on SW.Uid = BS.WorkerUid
                                                   where SW.DesktopGroupUid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' brokered sessions for machines not in desktop groups.';
                                            set @errors = @errors + 1;
                                        end
                                        set @n = (select count(*)
                                                    from chb_State.WISessions WS with (tablock)
                                                      left outer join chb_State.BrokeredSessions BS
                                                              on WS.Uid = BS.WISessionUid
                                                      left outer join chb_State.Sessions S
                                                              on WS.Uid = S.WISessionUid
                                                   where BS.Uid is null
                                                     and S.Uid is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' orphaned WI sessions.';
                                            set @errors = @errors + 1;
                                        end

                                        --------------------------------------------------------------------------------
                                        -- Check for invalid disconnected sessions.
                                        set @n = (select count(*)
                                                    from chb_State.Sessions S with (tablock)
                                                      inner join chb_State.BrokeredSessions BS
                                                              on S.BrokeredSessionUid = BS.Uid
                                                   where S.SessionState = @SSDisconnected
                                                     and BS.EstablishmentDeadline is null);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' disconnected sessions with established brokered sessions.';
                                            set @errors = @errors + 1;
                                        end;

                                        --------------------------------------------------------------------------------
                                        -- Check for mangled session associations.
                                        set @n = (select count(*)
                                                    from chb_State.Sessions S with (tablock)
                                                      inner join chb_State.BrokeredSessions BS
                                                              on S.BrokeredSessionUid = BS.Uid
                                                   where S.WorkerUid <> BS.WorkerUid);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' brokered established sessions have inconsistent machine data.';
                                            set @errors = @errors + 1;
                                        end;

                                        --------------------------------------------------------------------------------
                                        -- Check for mismatched user information in session data.
                                        set @n = (select count(*)
                                                    from chb_State.Sessions S with (tablock)
                                                      inner join chb_State.BrokeredSessions BS
                                                              on S.BrokeredSessionUid = BS.Uid
                                                   where S.TrustedUserUid is not null
                                                     and S.TrustedUserUid <> BS.BrokeringUserUid
                                                     and BS.BrokeringUserUid <> @NobodyUid);
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' sessions with inconsistent user data.';
                                            set @errors = @errors + 1;
                                        end;

                                        --------------------------------------------------------------------------------
                                        -- Check machine free session counts.
                                        set ansi_warnings off;
                                        with SessionCounts(MaxSessions, FreeSessions, Sessions) as (
                                            select max(SW.MaxSessions) as MaxSessions,
                                                   max(SW.FreeSessions) as FreeSessions,
                                                   count(isnull(S.Uid, BS.Uid)) as Sessions
                                              from chb_State.Workers SW with (tablock)
                                                left outer join chb_State.BrokeredSessions BS
                                                             on SW.Uid = BS.WorkerUid
                                                left outer join chb_State.Sessions S
                                                             on (SW.Uid = S.WorkerUid) and
                                                                (S.BrokeredSessionUid is null)
                                             where SW.WorkerState >= @WSAvailable
                                             group by SW.Uid
                                        ) select @n = count(*)
                                            from SessionCounts
                                           where MaxSessions <> (FreeSessions + Sessions);
                                        set ansi_warnings on;
                                        if @n > 0 begin
                                            print '';
                                            print '*** Warning: ' + cast(@n as varchar) +
                                                  ' machines with inconsistent free session counts.';
                                            set @errors = @errors + 1;
                                        end

                                       declare @count_inst int

                                        select @count_inst=COUNT(*) from ADIdentitySchema.ConfigServiceLocation 
                                        select @count_inst=@count_inst * COUNT(*) from ConfigurationSchema.ConfigServiceLocation
                                        select @count_inst=@count_inst * COUNT(*) from DesktopUpdateManagerSchema.ConfigServiceLocation 
                                        select @count_inst=@count_inst * COUNT(*) from HostingUnitServiceSchema.ConfigServiceLocation 
                                        select @count_inst=@count_inst * COUNT(*) from MachinePersonalitySchema.ConfigServiceLocation 
                                        --select @count_inst=@count_inst * COUNT(*) from ADIdentitySchema.[Identity] 

                                        if @count_inst < 1 begin
                                            print '';
                                            print '*** Warning:  Service list empty! - See CPR 255955 for more details. Please run the following PowerShell commands to repair';
                                            print '$configService = Get-ConfigRegisteredServiceInstance -ServiceType Config'
                                            print '$configService | Reset-configServiceGroupMembership'
                                            print '$configService | Reset-hypServiceGroupMembership'
                                            print '$configService | Reset-acctServiceGroupMembership'
                                            print '$configService | Reset-pvsvmServiceGroupMembership'
                                            print '$configService | Reset-provServiceGroupMembership'
                                            print 'Get-ConfigServiceInstance | Reset-BrokerServiceGroupMembership'

                                            set @errors = @errors + 1;
                                        end


                                        --------------------------------------------------------------------------------

                                        print '';
                                        if @errors = 0
                                            print 'No problems found.';
                                        else
                                            print '==>  ' + cast(@errors as varchar) + ' problems found.';

                                        print ''";
    }
}
