/*
 * Exercises the shared helper library one area per test: a game-time timer with its minute, day
 * and pause events, a timestamping log console, two binary stream helpers, XML-backed string
 * lookup, temporary files, version, text and flag helpers, small collections, a monthly
 * temperature curve, licence decoding and moving a file to the trash. Each test builds its objects
 * fresh, drives them through public calls and checks the observable results, so the asserted
 * values act as the specification of edge cases such as clamping, trimming and ordering. Only the
 * timer test needs a pumped UI thread through TestUtil. The trash test redirects an environment
 * variable and clears it again in a finally block.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using MemoryStream = System.IO.MemoryStream;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text.RegularExpressions;
using System.Xml;
using System.Xml.Serialization;
using Common.Collections;
using Common.Crypto;
using Common.Debug;
using Common.Extensions;
using Common.Helpers;
using Common.Meteorology;
using Xunit;

namespace Common.Tests
{
    public class HelperTests
    {
        /// <summary>
        /// Starts one second before a new year so that a two-second run crosses a minute, a day and
        /// a year boundary in the same step. TestUtil.OnUiThread hosts the body, and PumpUntil is
        /// asserted to report that its condition came true.
        /// </summary>
        [Fact]
        public void SimTimerTicksAndRaisesItsEventsAcrossMidnightAndNewYear()
        {
            TestUtil.OnUiThread(() =>
            {
                DateTime start = new DateTime(2020, 12, 31, 23, 59, 59); // a leap year ends on day 366
                SimTimer timer = new SimTimer(start, 100, 20); // 300 ms of game time every 15 ms
                int minutes = 0, days = 0, changes = 0;
                var log = new List<string>();
                // The counters and the log only record how often and in which order the events
                // fire. The onTimeChange handler also checks that its argument carries the same
                // time the timer reports.
                timer.onNewMinute += s => minutes++;
                timer.onNewDay += s => days++;
                timer.onTimeChange += (s, e) => { changes++; Assert.Equal(timer.Now, e.Now); };
                timer.onResume += s => log.Add("resume");
                timer.onPause += s => log.Add("pause");

                timer.Start();
                // Waits for at least two game seconds to pass, which from 23:59:59 takes game time
                // past midnight into 2021.
                Assert.True(TestUtil.PumpUntil(() => timer.Now >= start.AddSeconds(2)));
                timer.Pause();
                // Start raised onResume and Pause raised onPause, once each and in that order.
                Assert.Equal(new[] { "resume", "pause" }, log);
                Assert.True(timer.Paused);
                // The elapsed game time must be a whole number of 300 ms steps, so each tick adds
                // a fixed step.
                Assert.Equal(0, (timer.Now - start).Ticks % TimeSpan.FromMilliseconds(300).Ticks);
                // Crossing midnight counts as exactly one new minute and one new day.
                Assert.Equal(1, minutes);
                Assert.Equal(1, days);
                Assert.True(changes >= 2);

                // Each Sync raises one new-minute and one new-day event however far it jumps. The
                // first jump skips almost a whole year, yet after both calls the counters stand at
                // 3, one more each per call.
                timer.Sync(new DateTime(2021, 12, 31, 23, 59, 30));
                timer.Sync(new DateTime(2022, 1, 1));
                Assert.Equal(new DateTime(2022, 1, 1), timer.Now);
                Assert.Equal(3, minutes);
                Assert.Equal(3, days);
                // A multiplier of 0 is accepted without error, and a very large one is stored and
                // read back unchanged.
                timer.SpeedMultiplier = 0;
                timer.SpeedMultiplier = 1000000;
                Assert.Equal(1000000, timer.SpeedMultiplier);
                timer.Dispose();
                // A timer whose third constructor argument is 0 can still be created and disposed.
                new SimTimer(start, 100, 0).Dispose();
            });
        }

        /// <summary>
        /// Each Write reaches onLogUpdate as one finished line. The line holds a bracketed stamp of
        /// hours, minutes, seconds and three-digit milliseconds, then an optional severity tag, the
        /// text and a newline.
        /// </summary>
        [Fact]
        public void LoggersWriteTimeStampedLines()
        {
            using (DebugConsole console = new DebugConsole())
            {
                var reported = new List<string>();
                console.onLogUpdate += (s, text) => reported.Add(text);
                console.Write("boot");
                // Passing Severity.Critical puts a "[Critical] " tag between the stamp and the
                // text, while the plain overload adds none.
                console.Write("disk full", Severity.Critical);
                Assert.Matches(@"^\[\d\d:\d\d:\d\d:\d{3}\] boot\r?\n$", reported[0]);
                Assert.Matches(@"^\[\d\d:\d\d:\d\d:\d{3}\] \[Critical\] disk full\r?\n$", reported[1]);
                // ToString returns every reported line concatenated in write order.
                Assert.Equal(reported[0] + reported[1], console.ToString());
            }
        }

        /// <summary>
        /// Both StreamHelper classes must read back, in the same order, each value the writer
        /// produced. The bitmap is checked through one pixel, so a shifted or recoloured image
        /// would fail.
        /// </summary>
        [Fact]
        public void StreamHelpersReadBackWhatTheyWrote()
        {
            Bitmap bitmap = new Bitmap(3, 2);
            bitmap.SetPixel(1, 1, Color.Red);
            using (var writer = new Common.IO.StreamHelper())
            {
                writer.Write(42); writer.Write(1L << 40); writer.Write("héllo"); writer.Write(true);
                writer.Write(1.5f); writer.Write(new Point(3, -4)); writer.Write(new byte[] { 1, 2, 3 }); writer.Write(bitmap);
                // The reader is built over the writer's bytes, so the order of the Read calls must
                // match the order of the Write calls exactly.
                using (var reader = new Common.IO.StreamHelper(writer.ToArray()))
                {
                    Assert.Equal(42, reader.ReadInt());
                    Assert.Equal(1L << 40, reader.ReadLong());
                    Assert.Equal("héllo", reader.ReadString());
                    Assert.True(reader.ReadBool());
                    Assert.Equal(1.5f, reader.ReadFloat());
                    Assert.Equal(new Point(3, -4), reader.ReadPoint());
                    // The Common.IO variant reads raw bytes into a buffer the caller sizes, so the
                    // caller must already know the count of three.
                    byte[] bytes = new byte[3];
                    reader.Read(bytes);
                    Assert.Equal(new byte[] { 1, 2, 3 }, bytes);
                    Assert.Equal(Color.Red.ToArgb(), reader.ReadBitmap().GetPixel(1, 1).ToArgb());
                    reader.Close();
                }
            }
            using (var writer = new Common.Helpers.StreamHelper())
            {
                writer.Write(42); writer.Write(1L << 40); writer.Write("héllo"); writer.Write(true);
                writer.Write(1.5f); writer.Write(new Point(3, -4)); writer.Write(new byte[] { 1, 2, 3 }); writer.Write(bitmap);
                using (var reader = new Common.Helpers.StreamHelper(writer.ToArray()))
                {
                    Assert.Equal(42, reader.ReadInt());
                    Assert.Equal(1L << 40, reader.ReadLong());
                    Assert.Equal("héllo", reader.ReadString());
                    Assert.True(reader.ReadBool());
                    Assert.Equal(1.5f, reader.ReadFloat());
                    Assert.Equal(new Point(3, -4), reader.ReadPoint());
                    // ReadBytes takes no count, yet it returns exactly the three bytes written,
                    // unlike the buffer-filling Read above.
                    Assert.Equal(new byte[] { 1, 2, 3 }, reader.ReadBytes());
                    Assert.Equal(Color.Red.ToArgb(), reader.ReadBitmap().GetPixel(1, 1).ToArgb());
                    // Once everything is consumed, a further read throws IOException rather than
                    // returning a default.
                    Assert.Throws<IOException>(() => reader.ReadInt());
                }
            }
            using (var writer = new Common.Helpers.StreamHelper(new MemoryStream()))
            {
                // 0x01020304 is stored least significant byte first, giving 4, 3, 2, 1.
                writer.Write(0x01020304);
                Assert.Equal(new byte[] { 4, 3, 2, 1 }, writer.ToArray());
            }
        }

        [Fact]
        public void LocalizationAgentAndXmlTreeFindTheirStrings()
        {
            // The German item 1 sits inside a Menu element, so lookup by id must search nested
            // elements and not only the direct children of Language.
            string xml = "<Texts><Language code=\"en\"><Item id=\"1\">Hello</Item></Language>" +
                "<Language code=\"de\"><Menu><Item id=\"1\"> Hallo $NAME </Item></Menu><Item id=\"2\">Zeile\\r\\nzwei</Item></Language></Texts>";
            LocalizationAgent de = new LocalizationAgent(xml, "de");
            // The stored text " Hallo $NAME " is trimmed and its $NAME macro replaced, giving
            // "Hallo Welt".
            Assert.Equal("Hallo Welt", de.Get(1, StringHelper.Macro(@"\$NAME", "Welt")));
            // The XML holds a backslash followed by r, and one followed by n, as plain characters.
            // Get turns them into a real carriage return and line feed.
            Assert.Equal("Zeile\r\nzwei", de.Get(2));
            // An id missing from the language returns the fallback text framed by three question
            // marks on each side.
            Assert.Equal("???Save???", de.Get(3, "Save"));
            // Choosing "en" reads only that Language element, so the same id 1 yields the English
            // text.
            Assert.Equal("Hello", new LocalizationAgent(xml, "en").Get(1));

            XmlDocument document = new XmlDocument();
            document.LoadXml("<?xml version=\"1.0\"?><Root><Menu><File> Open </File></Menu>" +
                "<Messages><Msg type=\"1\">one</Msg><Msg type=\"2\">two</Msg></Messages></Root>");
            // GetString walks a path of element names below the root and returns the trimmed inner
            // text, so " Open " becomes "Open".
            XMLTree tree = new XMLTree(document, "texts");
            Assert.Equal("Open", tree.GetString("Menu", "File"));
            // An Int wrapper as the last step selects the Msg whose type attribute equals its
            // value, here the second one.
            Assert.Equal("two", tree.GetString("Messages", new Common.Wrappers.Int(2)));
            // A comment node and a Msg without a type attribute that come before the match must be
            // skipped without ending the search.
            document.LoadXml("<Root><Messages><!-- by type --><Msg>none</Msg><Msg type=\"2\">two</Msg></Messages></Root>");
            Assert.Equal("two", new XMLTree(document, "texts").GetString("Messages", new Common.Wrappers.Int(2)));
        }

        /// <summary>
        /// Produces managed files three ways: by copying a stream, by registering a path written by
        /// TempFile, and by copying a stream that returns few bytes per Read. All three must land
        /// intact in the temp directory and vanish on DeleteAll.
        /// </summary>
        [Fact]
        public void TempFileManagerDeletesTheFilesItWrote()
        {
            TempFileManager manager = new TempFileManager();
            string first = manager.WriteAndAddFile(new MemoryStream(new byte[] { 1, 2, 3 }));
            string second = manager.AddFile(TempFile.WriteFile(new byte[] { 4 }));
            // TwoBytesAtATime forces the copy to loop: five bytes arrive as 2, 2 and 1, so a copy
            // that trusted a single Read would keep only two.
            string third = manager.WriteAndAddFile(new TwoBytesAtATime(new byte[] { 5, 6, 7, 8, 9 }));
            Assert.Equal(new byte[] { 1, 2, 3 }, File.ReadAllBytes(first));
            Assert.Equal(new byte[] { 4 }, File.ReadAllBytes(second));
            Assert.Equal(new byte[] { 5, 6, 7, 8, 9 }, File.ReadAllBytes(third));
            foreach (string file in new[] { first, second, third })
            {
                // Path.GetTempPath ends with a separator while GetDirectoryName does not, hence
                // the TrimEnd.
                Assert.Equal(Path.GetTempPath().TrimEnd(Path.DirectorySeparatorChar), Path.GetDirectoryName(file));
                // Guid.Parse throws, failing the test, unless the file name without its extension
                // is a GUID.
                Guid.Parse(Path.GetFileNameWithoutExtension(file));
            }
            // DeleteAll must also remove the file that AddFile registered, not only the ones the
            // manager wrote itself.
            manager.DeleteAll();
            Assert.False(File.Exists(first) || File.Exists(second) || File.Exists(third));
        }

        /// <summary>
        /// Caps every Read at two bytes, imitating a stream that delivers its data in small pieces.
        /// </summary>
        private class TwoBytesAtATime : MemoryStream
        {
            public TwoBytesAtATime(byte[] data) : base(data) { }
            public override int Read(byte[] buffer, int offset, int count) { return base.Read(buffer, offset, Math.Min(count, 2)); }
        }

        [Theory]
        [InlineData("2.0", VersionHelper.CompareType.Major, true)]
        [InlineData("3.3.4.5", VersionHelper.CompareType.Major, false)]
        [InlineData("2.4", VersionHelper.CompareType.Minor, true)]
        [InlineData("2.2.9.9", VersionHelper.CompareType.Minor, false)]
        [InlineData("2.3.0.5", VersionHelper.CompareType.Revision, true)]
        [InlineData("2.4.0.0", VersionHelper.CompareType.Revision, true)]
        [InlineData("2.4.0.0", VersionHelper.CompareType.Build, true)]
        [InlineData("2.3.5.0", VersionHelper.CompareType.Build, true)]
        [InlineData("2.3.4.4", VersionHelper.CompareType.Revision, false)]
        [InlineData("2.3.4.5", VersionHelper.CompareType.Build, true)]
        [InlineData("2.3.3.9", VersionHelper.CompareType.Build, false)]
        public void VersionAllowedComparesAtEachLevel(string version, VersionHelper.CompareType compare, bool allowed)
        {
            Assert.Equal(allowed, VersionHelper.VersionAllowed(new Version(version), new Version("2.3.4.5"), compare));
        }

        [Fact]
        public void StringHelperChecksAndFormatsText()
        {
            // IsValidIP wants exactly four octets, none above 255, and rejects a first octet of 0.
            Assert.True(StringHelper.IsValidIP("192.168.0.1"));
            Assert.False(StringHelper.IsValidIP("0.1.2.3") || StringHelper.IsValidIP("256.1.1.1") || StringHelper.IsValidIP("1.2.3"));
            // An e-mail address needs a dotted domain. A display-name form or a trailing list
            // entry makes the whole string invalid.
            Assert.True(StringHelper.IsValidEmailAddress("dispatch.team@example.com"));
            Assert.False(StringHelper.IsValidEmailAddress("dispatch@example"));
            Assert.False(StringHelper.IsValidEmailAddress("Dispatch <dispatch@example.com>") || StringHelper.IsValidEmailAddress("dispatch@example.com; ops"));
            // IsGuid accepts both the default hyphenated form and the braced "B" form.
            Assert.True(StringHelper.IsGuid(Guid.NewGuid().ToString()) && StringHelper.IsGuid(Guid.NewGuid().ToString("B")));
            Assert.False(StringHelper.IsGuid("not-a-guid"));
            // Wrap breaks at spaces so that no line exceeds 9 characters, and "the quick" is
            // exactly 9. Every line, the last included, ends with Environment.NewLine.
            Assert.Equal("the quick" + Environment.NewLine + "brown fox" + Environment.NewLine, StringHelper.Wrap("the quick brown fox", 9));
            // Macro pairs each regex pattern with its replacement, and MacroReplace applies every
            // pair to the text.
            Assert.Equal("Train 12 at 3", StringHelper.MacroReplace("Train $T at $P", StringHelper.Macro(@"\$T", "12", @"\$P", "3")));
            // Metricize leaves values below 1000 as they are and shows millions with M. Thousands
            // get one decimal only when needed: 1500 gives 1.5K and 2000 gives 2K. The decimal
            // separator follows the current culture, which is why the expected text is built with
            // ToString.
            Assert.Equal("999", StringHelper.Metricize(999));
            Assert.Equal(1.5.ToString("0.0") + "K", StringHelper.Metricize(1500));
            Assert.Equal("2K", StringHelper.Metricize(2000));
            Assert.Equal("25M", StringHelper.Metricize(25000000));
            // StripHTML drops each tag, even one whose attributes follow a line break, and keeps
            // the text between the tags along with its space.
            Assert.Equal("bold text", StringHelper.StripHTML("<b>bold</b> <i\nclass=\"x\">text</i>"));
        }

        [Fact]
        public void CollectionsKeepTheirOrderAndRoundTrip()
        {
            DateTime now = new DateTime(2024, 5, 1, 10, 0, 0);
            // Items are added out of due order. RemoveOne must return the earliest ready item,
            // "oldest" at 09:00, not the first one added.
            TodoList<string> todo = new TodoList<string>();
            todo.Add("later", now.AddHours(1));
            todo.Add("due", now.AddMinutes(-30));
            todo.Add("oldest", now.AddHours(-1));
            Assert.True(todo.HasReadyItems(now));
            Assert.Equal("oldest", todo.RemoveOne(now));
            // Remove hands back the items already due, here only "due" at 09:30, while "later" at
            // 11:00 stays.
            Assert.Equal(new[] { "due" }, todo.Remove(now));
            // With nothing ready, RemoveOne returns null instead of throwing.
            Assert.Null(todo.RemoveOne(now));
            // A delay of -2 hours moves the remaining item "later" from 11:00 to 09:00, so it is
            // ready at 10:00.
            todo.AddDelay(TimeSpan.FromHours(-2));
            Assert.Equal("later", todo.RemoveOne(now));
            Assert.Equal(0, todo.Count);

            DropQueue<int> queue = new DropQueue<int>();
            queue.Enqueue(new[] { 1, 2, 3 });
            // Drop removes a value from anywhere in the queue, so 2 is skipped between 1 and 3.
            queue.Drop(2);
            Assert.Equal(1, queue.Dequeue());
            Assert.Equal(3, queue.Dequeue());
            // Dequeue on an empty queue returns default(int), which is 0, rather than throwing.
            Assert.Equal(0, queue.Dequeue());

            // Duplicates are ignored both in the constructor input and in Add, which leaves two
            // elements.
            SimpleSet<int> set = new SimpleSet<int>(new[] { 1, 2, 2 });
            set.Add(1);
            Assert.True(set.Contains(2) && !set.Contains(3));
            Assert.Equal(2, set.ToArray().Count());

            var pair = new Common.Collections.Tuple<string, int>("a", 1);
            // == and != compare the components by value, and equal pairs give equal hash codes.
            Assert.True(pair == new Common.Collections.Tuple<string, int>("a", 1));
            Assert.True(pair != new Common.Collections.Tuple<string, int>("a", 2));
            Assert.Equal(pair.GetHashCode(), new Common.Collections.Tuple<string, int>("a", 1).GetHashCode());

            var dictionary = new SerializableDictionary<string, int> { { "one", 1 }, { "two", 2 } };
            XmlSerializer serializer = new XmlSerializer(typeof(SerializableDictionary<string, int>));
            StringWriter xml = new StringWriter();
            serializer.Serialize(xml, dictionary);
            var fromXml = (SerializableDictionary<string, int>)serializer.Deserialize(new StringReader(xml.ToString()));
            // Both sides are ordered by key so the check does not depend on the dictionary's
            // enumeration order.
            Assert.Equal(dictionary.OrderBy(p => p.Key), fromXml.OrderBy(p => p.Key));
            // A second round trip through BinaryFormatter checks that the type also serializes
            // that way.
            MemoryStream binary = new MemoryStream();
            new BinaryFormatter().Serialize(binary, dictionary);
            binary.Position = 0;
            var fromBinary = (SerializableDictionary<string, int>)new BinaryFormatter().Deserialize(binary);
            Assert.Equal(2, fromBinary["two"]);
        }

        /// <summary>
        /// SetMonthlyTemp(7, 20, 11) gives July a high of 20 and a low of 11. The expected values
        /// fit a rise of 1 degree per hour from 11 at 04:30 to 20 at 13:30, which gives 15 at
        /// 08:30. They then fit a fall of 0.6 per hour over the 15 hours back to 04:30, giving 14.6
        /// at 22:30 and 12.2 at 02:30.
        /// </summary>
        [Fact]
        public void TemperatureFollowsTheMonthlyHighAndLow()
        {
            Temperature temperature = new Temperature();
            temperature.SetMonthlyTemp(7, 20, 11);
            Func<int, double> at = hour => temperature.GetCurrentTemp(new DateTime(2024, 7, 10, hour, 30, 0));
            Assert.Equal(11, at(4), 6);
            Assert.Equal(15, at(8), 6);
            Assert.Equal(20, at(13), 6);
            Assert.Equal(14.6, at(22), 6);
            Assert.Equal(12.2, at(2), 6);
            // A month with no values set gives 15 at 13:00.
            Assert.Equal(15, temperature.GetCurrentTemp(new DateTime(2024, 8, 1, 13, 0, 0)), 6);
        }

        /// <summary>
        /// A flags enum with one bit per member, used as test data for the enum extension methods.
        /// </summary>
        [Flags]
        private enum Access { None = 0, Read = 1, Write = 2, Execute = 4 }

        [Fact]
        public void SmallExtensionsAndHelpersDoTheirJobs()
        {
            Access access = Access.Read | Access.Execute;
            // Isset tests for a single flag, while Is demands the exact combination, so Read alone
            // fails against Read | Execute.
            Assert.True(access.Isset(Access.Read) && !access.Isset(Access.Write));
            Assert.True(access.Is(Access.Read | Access.Execute) && !access.Is(Access.Read));
            // Set adds the given flag and UnSet clears it, each returning the new value.
            Assert.Equal(Access.Read | Access.Write | Access.Execute, access.Set(Access.Write));
            Assert.Equal(Access.Execute, access.UnSet(Access.Read));

            // One minute before DateTime.MaxValue, adding 5 minutes or 60 seconds clamps to
            // MaxValue instead of throwing. An addition that fits, whether near the top or from
            // MinValue, is exact.
            DateTime nearEnd = DateTime.MaxValue.AddMinutes(-1);
            Assert.Equal(DateTime.MaxValue, nearEnd.AddMinutesSafe(5));
            Assert.Equal(DateTime.MaxValue, nearEnd.AddSecondsSafe(60));
            Assert.Equal(nearEnd.AddSeconds(30), nearEnd.AddSecondsSafe(30));
            Assert.Equal(DateTime.MinValue.AddMinutes(2), DateTime.MinValue.AddMinutesSafe(2));

            // CultureInfoDisplayItem shows the display name it was given rather than the culture
            // name. StaffName joins first and last name with one space.
            var culture = new System.Globalization.CultureInfoDisplayItem("Deutsch", new System.Globalization.CultureInfo("de-DE"));
            Assert.Equal("Deutsch", culture.ToString());
            Assert.Equal("Anna Berg", new StaffName("Anna", "Berg").ToString());

            // The upper bound of Range is exclusive, so Range(3, 6) yields only 3, 4 or 5 across
            // 100 draws.
            RandomProvider random = new RandomProvider(7);
            for (int i = 0; i < 100; i++)
            {
                int value = random.Range(3, 6);
                Assert.InRange(value, 3, 5);
            }
            // A probability of 1.0 succeeds and a negative one fails.
            Assert.True(random.Chance(1.0));
            Assert.False(random.Chance(-0.1));
        }

        /// <summary>
        /// The licence text is two base64 blocks joined together. GetLicenseFromString must refuse
        /// it, and any exception type is accepted.
        /// </summary>
        [Fact]
        public void RsaDecryptorRefusesALicenceString()
        {
            string licence = Convert.ToBase64String(new byte[64]) + Convert.ToBase64String(new byte[64]);
            Assert.ThrowsAny<Exception>(() => new RSADecryptor().GetLicenseFromString(licence));
        }

        /// <summary>
        /// XDG_DATA_HOME is pointed at a fresh directory so the trash resolves to Trash/files
        /// inside it. The finally block clears the variable and deletes the directory even when an
        /// assertion fails.
        /// </summary>
        [Fact]
        public void DeleteToTrashMovesTheFileIntoTheTrash()
        {
            string home = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString());
            string file = Path.Combine(home, "timetable.txt");
            Directory.CreateDirectory(home);
            File.WriteAllText(file, "old");
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", home);
            try
            {
                // A successful move returns true, removes the original and keeps the content under
                // the same file name in Trash/files.
                Assert.True(Common.IO.Shell.DeleteToTrash(file));
                Assert.False(File.Exists(file));
                Assert.Equal("old", File.ReadAllText(Path.Combine(home, "Trash", "files", "timetable.txt")));
                // A second call on the file that is now gone returns false rather than throwing.
                Assert.False(Common.IO.Shell.DeleteToTrash(file));
            }
            finally
            {
                Environment.SetEnvironmentVariable("XDG_DATA_HOME", null);
                Directory.Delete(home, true);
            }
        }
    }
}
