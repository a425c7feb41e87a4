/*
 * Unit tests for the shared console library. Each fact builds the objects it needs and checks one
 * behaviour by its visible output: CSV round trips, error report text, trace lines, event
 * broadcasting, progress combining, parallel loops, config reading, extension methods and small
 * models. Where a class needs a log and component info, they come from a Unity container. The only
 * shared global is Trace.Listeners, which the trace fact adds to and clears in a finally block.
 */
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;
using Obrotro.Console.Common;
using Obrotro.Console.Common.Attributes;
using Obrotro.Console.Common.Csv;
using Obrotro.Console.Common.ErrorReport;
using Unity;
using Xunit;

namespace Tests
{
    public class CommonTests
    {
        /// <summary>
        /// Registers the log and component info that library classes resolve from the container;
        /// the strings given here reappear in the expected report and trace text.
        /// </summary>
        static IUnityContainer Container()
        {
            var container = new UnityContainer();
            // The name given to the log is the prefix the trace fact expects on each traced line,
            // as in "CommonTests Trace:".
            container.RegisterInstance<ICommonLog>(new CommonLog(typeof(CommonTests), "CommonTests", null));
            // Its version and name are what the error report fact looks for in the header
            // attributes.
            container.RegisterInstance<IComponentInfo>(new ComponentInfo("2.1", "CommonTests", "CT"));
            return container;
        }

        /// <summary>
        /// Wraps literal text in a UTF-8 memory stream so the CSV reader can parse it without a
        /// file.
        /// </summary>
        static StreamReader Reader(string text)
        {
            return new StreamReader(new MemoryStream(Encoding.UTF8.GetBytes(text)));
        }

        [Fact]
        public void CsvIsReadAndWrittenBackAndItsHeadersChecked()
        {
            var table = new CsvTable("Name", "Note");
            // The input has a blank line, which yields no row, and a quoted field after a space
            // whose value is b,"c" once the doubled quotes are undone. It also has a one-field
            // row, which is kept with Note left empty.
            CsvReader.ReadData(Reader("Name,Note\n\na, \"b,\"\"c\"\"\"\nshort\n"), table);
            var output = new MemoryStream();
            CsvWriter.WriteToCsv(new StreamWriter(output), table);
            // The writer quotes the field again because it holds a comma and quotes, doubling each
            // quote, and writes the short row with a trailing comma. Splitting on
            // Environment.NewLine and dropping empties ignores any final line break.
            Assert.Equal(new[] { "Name,Note", "a,\"b,\"\"c\"\"\"", "short," }, Encoding.UTF8.GetString(output.ToArray()).Split(new[] { Environment.NewLine }, StringSplitOptions.RemoveEmptyEntries));

            // The right names in the wrong order are still rejected, so header order matters, and
            // the message given is the generic missing-headings one.
            var e = Assert.Throws<InvalidColumnHeadersException>(() => CsvReader.ReadData(Reader("Note,Name\nx,y\n"), new CsvTable("Name", "Note")));
            Assert.Equal("Column headings are missing in the file.", e.Message);
            // Both factories build their message from the column names passed in; these lines pin
            // the exact wording.
            Assert.Equal("The column header Port is missing from the CSV file header.", InvalidColumnHeadersException.ExceptionForMissingColumn("Port").Message);
            Assert.Equal("The column headers A and B are mutually exclusive and should not appear together in the CSV file header.", InvalidColumnHeadersException.ExceptionForMutuallyExclusiveColumns("A", "B").Message);
        }

        [Fact]
        public void ErrorReportTextNamesTheExceptionChainWithoutMessages()
        {
            var report = new ErrorReport(Container(), "CT-42");
            // The outer message looks like a user folder path, and the chain is three exceptions
            // deep, so the report has to walk past the first inner exception.
            report.AddException(new InvalidOperationException("C:\\Users\\jo", new IOException("x", new FormatException())));
            string text = report.GetReportText();
            Assert.Contains("errorId=\"CT-42\" version=\"2.1\" component=\"CommonTests\"", text);
            Assert.Contains("Inner Exception: System.IO.IOException", text);
            // The outer exception is reported as error, its inner one as cause and the innermost
            // as error2, each by type name only.
            Assert.Contains("<ErrorData name=\"error\">an exception occurred: System.InvalidOperationException</ErrorData>", text);
            Assert.Contains("<ErrorData name=\"cause\">This is caused by the following error: System.IO.IOException</ErrorData>", text);
            Assert.Contains("<ErrorData name=\"error2\">an exception occurred: System.FormatException</ErrorData>", text);
            // The path in the outer message must not appear, which shows messages are left out of
            // the report text.
            Assert.DoesNotContain("Users", text);
        }

        [Fact]
        public void ObjectMessagesReachTheTraceWithTheObjectNameNullsAndScope()
        {
            var bus = new EventBus(Container());
            var traced = new StringWriter();
            // The listener on the global Trace collection captures everything written in the
            // scope; removing it in finally keeps a failing call from leaving it attached for
            // later tests.
            var listener = new TextWriterTraceListener(traced);
            Trace.Listeners.Add(listener);
            try
            {
                // The scope writes an Enter line when created and a Leave line when disposed, so
                // the traced message must fall between them.
                using (bus.EnterLogScope("Send"))
                {
                    // The null is cast to object so it goes in as one argument; the expected trace
                    // renders it as [Null].
                    bus.TraceMsg("to {0}", (object)null);
                }
            }
            finally
            {
                Trace.Listeners.Remove(listener);
            }
            // The object name is the class name with its unique id, then the scope name; it is
            // escaped because its parentheses would otherwise act as regex groups.
            string name = Regex.Escape("EventBus(" + bus.CommonObjectUniqueId + ") : Send");
            // The 36-character group captures the scope's token on the Enter line, and the
            // backreference demands the same token on Leave. Depth 1 marks the outermost scope,
            // and [\s\S]* lets other lines sit between.
            Assert.Matches("CommonTests EntryExit: Enter " + name + @" \[(.{36})\] depth 1[\s\S]*CommonTests Trace: EventBus\(" + bus.CommonObjectUniqueId + @"\): to \[Null\][\s\S]*CommonTests EntryExit: Leave " + name + @" \[\1\] depth 1", traced.ToString());
        }

        class Ping : EventArgs { }

        [Fact]
        public void EventBusBroadcastsToTheSubscribersOfItsType()
        {
            var bus = new EventBus(Container());
            var heard = new List<string>();
            EventHandler<Ping> a = (s, e) => heard.Add("a"), b = (s, e) => heard.Add("b");
            bus.Subscribe(a);
            bus.Subscribe(b);
            // Broadcast returns true when a subscriber for the argument's type heard it.
            Assert.True(bus.Broadcast(this, new Ping()));
            // Ping handlers are not called for a plain EventArgs, and with no handler for that
            // type the result is false.
            Assert.False(bus.Broadcast(this, EventArgs.Empty));
            bus.Unsubscribe(a);
            bus.Unsubscribe(b);
            // Once both handlers are removed, nothing hears Ping and the call returns false.
            Assert.False(bus.Broadcast(this, new Ping()));
            // Only the first broadcast reached the handlers, and in subscription order.
            Assert.Equal(new[] { "a", "b" }, heard);
        }

        /// <summary>
        /// A plain property holder that records whatever the combiner writes to the outer reporter.
        /// </summary>
        class Reporter : IProgressReporter
        {
            public string Title { get; set; }
            public string DescriptionContents { get; set; }
            public bool IsIndeterminate { get; set; }
            public double ProgressMaximum { get; set; }
            public double ProgressValue { get; set; }
        }

        [Fact]
        public void ProgressCombinerWeighsAndCapsItsInputs()
        {
            var outer = new Reporter();
            var combiner = new ProgressCombiner(outer);
            // The weight function gives the first item 3 and the second 1; each returned pair
            // holds the item and its own reporter.
            var pairs = combiner.CreateMultipleProgressInputs(new[] { "big", "small" }, x => x == "big" ? 3.0 : 1.0);
            pairs[0].ProgressReporter.ProgressValue = 0.5;
            pairs[1].ProgressReporter.ProgressMaximum = 2;
            pairs[1].ProgressReporter.ProgressValue = 5;
            var child = combiner.CreateChildCombiner(1).CreateProgressInput(1);
            child.ProgressValue = 1;
            child.IsIndeterminate = true;
            // Pairs keep the input order and carry the item beside its reporter.
            Assert.Equal("small", pairs[1].Value);
            Assert.Equal(5, outer.ProgressMaximum);
            // With an unset maximum taken as 1, the first input gives 0.5 of weight 3, which is
            // 1.5. The second is capped at its maximum 2, so full weight 1, and the child at 1 of
            // 1 adds 1, making 3.5. The maximum 5 is the weights 3, 1 and 1 summed.
            Assert.Equal(3.5, outer.ProgressValue);
            // One indeterminate input, even inside a child combiner, makes the outer reporter
            // indeterminate.
            Assert.True(outer.IsIndeterminate);
        }

        [Fact]
        public void ParallelWorkRunsEveryItemAndGathersItsFailures()
        {
            var seen = new ConcurrentBag<int>();
            // The end is exclusive, so indexes 0 to 19 each run once; they are sorted before the
            // check because threads finish in any order.
            ObrotroParallel.For(0, 20, seen.Add);
            Assert.Equal(Enumerable.Range(0, 20), seen.OrderBy(x => x));
            // The failing items 2 and 4 do not stop the others, and both exceptions come back
            // together in one aggregate.
            var e = Assert.Throws<ObrotroAggregateException>(() => ObrotroParallel.ForEach(new[] { 1, 2, 3, 4 }, i => { if (i % 2 == 0) throw new InvalidOperationException(i.ToString()); }, 2));
            // Messages are sorted because failures arrive in no fixed order.
            Assert.Equal(new[] { "2", "4" }, e.InnerExceptions.Select(x => x.Message).OrderBy(x => x));
        }

        [Fact]
        public void AppSettingsAreReadWithTheirDefaults()
        {
            // A throwaway config file is opened through a file map, so the test's own app config
            // is not involved.
            string path = Path.Combine(MonoRun.NewFolder(), "app.config");
            File.WriteAllText(path, "<configuration><appSettings><add key=\"Host\" value=\"db\"/><add key=\"On\" value=\"TRUE\"/><add key=\"Off\" value=\"0\"/><add key=\"Count\" value=\"12\"/><add key=\"Word\" value=\"yes\"/></appSettings></configuration>");
            var config = ConfigurationManager.OpenMappedExeConfiguration(new ExeConfigurationFileMap { ExeConfigFilename = path }, ConfigurationUserLevel.None);
            Assert.Equal("db", config.GetAppSetting("Host", "x"));
            // Key lookup is case-sensitive here: "host" finds nothing and the default comes back.
            Assert.Equal("x", config.GetAppSetting("host", "x"));
            // TRUE parses regardless of case, 0 reads as false, and a word that is not a boolean
            // leaves the default.
            Assert.True(config.GetBooleanAppSetting("On", false));
            Assert.False(config.GetBooleanAppSetting("Off", true));
            Assert.True(config.GetBooleanAppSetting("Word", true));
            Assert.Equal(12, config.GetIntegerAppSetting("Count", 0));
            // A value that is not a number gives the integer default.
            Assert.Equal(7, config.GetIntegerAppSetting("Word", 7));
        }

        /// <summary>
        /// The middle member carries the attribute that marks it as the unknown value.
        /// </summary>
        enum Shade { Red, [UnknownValue] Unknown, Blue }

        [Fact]
        public void StringDateAndEnumExtensionsUseTheirResources()
        {
            // An empty sequence prints as a placeholder rather than an empty string.
            Assert.Equal("(empty)", new string[0].ValuesAsString());
            // With the flag, the values come out sorted and a duplicate differing only in case is
            // dropped.
            Assert.Equal("A, b", new[] { "b", "A", "a" }.ValuesAsString(true));
            var pool = new StringPool();
            string first = new string('x', 3);
            // The first lookup stores this instance, so a later equal string gets the stored
            // object back.
            first.PoolLookup(pool);
            Assert.Same(first, new string('x', 3).PoolLookup(pool));

            // 150 minutes, two and a half hours, reads as 2 hours.
            Assert.Equal("2 hours ago", DateTime.Now.AddMinutes(-150).HowLongAgoAsString());
            // A day and five minutes reads as 1 day, without "ago".
            Assert.Equal("1 day", DateTime.Now.AddDays(-1).AddMinutes(-5).ElapsedTimeSinceAsString());
            // A time in the future does not go negative but reads as 0 minutes ago.
            Assert.Equal("0 minutes ago", DateTime.Now.AddHours(1).HowLongAgoAsString());
            DateTime old = DateTime.Now.AddDays(-10);
            // Ten days back is past the relative range, so the short date is shown.
            Assert.Equal(old.ToShortDateString(), old.HowLongAgoAsString());

            // Passing true leaves out the member marked unknown.
            Assert.Equal("Red Blue", string.Join(" ", EnumExtensions.GetTypedValues<Shade>(true)));
            Assert.True(Shade.Unknown.IsUnknownValue());
            Assert.False(Shade.Red.IsUnknownValue());
        }

        [Fact]
        public void ServerAndPortFallsBackToTheDefaultPort()
        {
            // The text after the colon is parsed as the port; with no colon the default passed in
            // is used.
            var given = new ServerAndPort("db.local:1433", 80);
            Assert.Equal("db.local", given.Server);
            Assert.Equal(1433, given.Port);
            Assert.Equal(80, new ServerAndPort("db.local", 80).Port);
        }

        [Fact]
        public void PropertyBagModelsNotifyChangesAndCloneApart()
        {
            var model = new FileNameAndContentModel("a.txt", "one");
            var changed = new List<string>();
            model.PropertyChanged += (s, e) => changed.Add(e.PropertyName);
            // Setting the same value twice raises only one change event, so unchanged assignments
            // send nothing.
            model.Content = "two";
            model.Content = "two";
            // The clone is independent: renaming it leaves the original's name alone, while
            // content set before cloning is carried over.
            var clone = (FileNameAndContentModel)model.Clone();
            clone.FileName = "b.txt";
            Assert.Equal(new[] { "Content" }, changed);
            Assert.Equal("a.txt", model.FileName);
            Assert.Equal("two", clone.Content);

            using (var canceller = new Canceller())
            {
                // Cancel has no effect until CanCancel is set.
                canceller.Cancel();
                Assert.False(canceller.Canceled);
                canceller.CanCancel = true;
                canceller.Cancel();
                // Cancelling also signals the wait handle, checked without blocking by a zero
                // timeout.
                Assert.True(canceller.Canceled && canceller.WaitHandle.WaitOne(0));
                // Reset clears both the flag and the handle.
                canceller.Reset();
                Assert.False(canceller.Canceled || canceller.WaitHandle.WaitOne(0));
            }
        }

        [Fact]
        public void AccountDisplayNamesFallBackInTurn()
        {
            // When the display name differs from the account name, both are shown, with the
            // account name in parentheses.
            var user = new ADAccountModel { SamName = "jsmith", DisplayName = "Jo Smith", Sid = "S-1-5-21-7" };
            Assert.Equal("Jo Smith (jsmith)", user.GetUserDisplayName());
            Assert.Equal("Jo Smith (jsmith)", user.GetDisplayName());
            // When the display name equals the account name, it is shown once.
            user.DisplayName = "jsmith";
            Assert.Equal("jsmith", user.GetUserDisplayName());
            // With no names at all, the SID is the last fallback.
            Assert.Equal("S-1-5-21-8", new ADAccountModel { Sid = "S-1-5-21-8" }.GetUserDisplayName());

            var machine = new ADAccountModel { Sid = "S-1-5-21-9", DnsName = "" };
            // The machine method returns an empty DNS name as it is, but the general method skips
            // it and falls back to the SID.
            Assert.Equal("", machine.GetMachineDisplayName());
            Assert.Equal("S-1-5-21-9", machine.GetDisplayName());
            machine.DnsName = "pc.corp.local";
            Assert.Equal("pc.corp.local", machine.GetMachineDisplayName());

            // Account names compare ignoring case.
            Assert.True(ADAccountModelSamEqualityComparer.Instance.Equals(new ADAccountModel { SamName = "ADMIN" }, new ADAccountModel { SamName = "admin" }));
            Assert.False(ADAccountModelSidEqualityComparer.Instance.Equals(user, machine));
        }

        [Fact]
        public void AccountsWithoutNamesGoIntoSetsByEitherComparer()
        {
            // Each account lacks the field one of the comparers keys on; both still land in each
            // set as separate entries, without throwing.
            var accounts = new[] { new ADAccountModel { Sid = "S-1-5-21-7" }, new ADAccountModel { SamName = "jsmith" } };
            Assert.Equal(2, new HashSet<ADAccountModel>(accounts, ADAccountModelSamEqualityComparer.Instance).Count);
            Assert.Equal(2, new HashSet<ADAccountModel>(accounts, ADAccountModelSidEqualityComparer.Instance).Count);
        }

        [Fact]
        public void WildcardsMatchTheWholeNameAndOtherCharactersStandForThemselves()
        {
            // Matching ignores case, and * stands for any run of characters.
            Assert.True("Report.txt".IsWildcardMatch("rep*.TXT"));
            // The pattern must cover the whole name, so extra text before or after it fails.
            Assert.False("old report.txt.bak".IsWildcardMatch("rep*.txt"));
            // Plus signs, parentheses and dots are literal characters; ? matches one character.
            Assert.True("c++ (1).log".IsWildcardMatch("c++ (?).log"));
        }

        [Fact]
        public void TwoWayDictionaryIndexersKeepBothMapsInverse()
        {
            var map = new TwoWayDictionary<string, int> { { "a", 1 }, { "b", 2 } };
            // Giving a the value 2 takes 2 away from b and drops a's old 1, leaving a=2 alone in
            // both directions.
            map["a"] = 2;
            Assert.Equal(new[] { "a=2" }, map.Select(p => p.Key + "=" + p.Value));
            Assert.Equal(new[] { "2=a" }, map.Reverse.Select(p => p.Key + "=" + p.Value));
            // The int indexer sets from the reverse side: b gets 3, so the map holds a=2 and b=3.
            map[3] = "b";
            // Value 2 now goes to b, so a loses its pair and b's earlier 3 is dropped, leaving b=2
            // alone.
            map[2] = "b";
            Assert.Equal(new[] { "b=2" }, map.Select(p => p.Key + "=" + p.Value));
            Assert.Equal(new[] { "2=b" }, map.Reverse.Select(p => p.Key + "=" + p.Value));
        }
    }
}
