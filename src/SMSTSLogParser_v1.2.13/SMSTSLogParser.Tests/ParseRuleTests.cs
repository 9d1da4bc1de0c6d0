/*
 * Checks Form1's parsing rules two ways. ParseLine is called directly through reflection. One
 * crafted log with a sample of each kind of entry is parsed through the window, and the summary is
 * checked for which lines are kept, dropped or reshaped and for the durations derived from their
 * times. The expected times come from subtracting the entry times written in the test.
 */
using System;
using Xunit;
using static SMSTSLogParser.Tests.FormDriver;

namespace SMSTSLogParser.Tests
{
    public class ParseRuleTests
    {
        const string Bang = "!--------------------------------------------------------------------------------------------!";

        [Fact]
        public void ParseLineTakesOnlyDatedLogEntries()
        {
            // A line without the log markers gives null, and so does a well-formed entry whose
            // month is 13.
            Assert.Null(Call("ParseLine", "Log header"));
            Assert.Null(Call("ParseLine", Entry("Bad date", "08:00:00", "13-45-2026")));

            object line = Call("ParseLine", Entry("Gather", "08:09:10"));
            // The date 01-15-2026 is read as month-day-year, and the time drops its ".000+000"
            // suffix.
            Assert.Equal(new DateTime(2026, 1, 15, 8, 9, 10), line.GetType().GetProperty("LogEntryTime").GetValue(line));
            Assert.Equal("Gather", line.GetType().GetProperty("LogEntry").GetValue(line));
        }

        [Fact]
        public void SummaryKeepsEachKindOfEntry()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Any entry with a bad date is expected to vanish, whatever its kind. "Expand a
                // string" lines are hidden while the command after them is kept. The last line has
                // no closing markers and must not appear.
                ui.WriteLog("smsts.log",
                    Entry("Set a global environment variable _SMSTSCurrentActionName=First", "08:00:00"),
                    Entry("Set a global environment variable _SMSTSCurrentActionName=BadDate", "08:00:30", "13-45-2026"),
                    Entry("Set a global environment variable _SMSTSCurrentActionName=Multi\nLine", "08:01:00"),
                    Entry("Running powershell script Long\n1\n2\n3\n4\n5\n6", "08:01:00"),
                    Entry(Bang, "08:01:10"),
                    Entry("Expand a string: %Yellow%", "08:01:10"),
                    Entry("Run command line: Yellow (continueOnError:True)", "08:01:10"),
                    Entry(Bang, "08:01:20"),
                    Entry("Expand a string: %Plain%", "08:01:20"),
                    Entry("Run command line: Plain", "08:01:20"),
                    Entry(Bang, "08:03:00"),
                    Entry("Failed to run the action: Multi. Error 1", "08:03:00"),
                    Entry("Installing application 'Four'", "08:04:00"),
                    Entry("NotifyProgress received: 4 (Install failed)", "08:04:04"),
                    Entry("Installing application 'One'", "08:05:00"),
                    Entry("NotifyProgress received: 1 (Installed)", "08:05:01"),
                    Entry("Installing application 'Fourteen'", "08:06:00"),
                    Entry("NotifyProgress received: 14 (Installed)", "08:06:14"),
                    Entry("NotifyProgress received: 2 (Downloading)", "08:07:00"),
                    Entry("The condition for the action (Cond) is evaluated to be false", "08:08:00"),
                    Entry("The action (Skip) has been skipped because the condition is evaluated to be false", "08:08:00"),
                    Entry("Step ignored action failure and continue execution", "08:08:00"),
                    Entry("The execution engine ignored the failure of the action (Fail)", "08:09:00"),
                    Entry(Bang, "08:10:00"),
                    Entry("Run command line: BadDate after a step", "08:10:00", "13-45-2026"),
                    Entry(Bang, "08:11:00"),
                    Entry("Expand a string: %BadDate%", "08:11:00"),
                    Entry("Run command line: BadDate after Expand", "08:11:00", "13-45-2026"),
                    Entry(Bang, "08:12:00"),
                    Entry("Expand a string: %Cut%", "08:12:00"),
                    "<![LOG[Run command line: Cut off at the end of the file");

                string text = ui.Parse();

                Assert.DoesNotContain("BadDate", text);
                // The step name written across two lines is shown joined as MultiLine.
                Assert.Contains(" - Evaluating: (MultiLine)", text);
                // A script entry followed by six more lines is left out entirely.
                Assert.DoesNotContain("Long", text);
                Assert.DoesNotContain("Expand a string", text);
                Assert.Contains(" - Run command line: Yellow (continueOnError:True)", text);
                Assert.Contains(" - Run command line: Plain", text);
                // The step named Multi is set at 08:01:00 and fails at 08:03:00, giving 00:02:00.
                Assert.Contains(" - Failed to run the action: Multi. Error 1\n** Time Taken on Step = 00:02:00", text);
                // Each install is timed to its NotifyProgress result: 08:04:00 to 08:04:04 gives 4
                // seconds, and the same holds for codes 1 and 14 below.
                Assert.Contains(" -          NotifyProgress received: 4 (Install failed)\n                        ** Application Installation Time = 00:00:04", text);
                Assert.Contains(" -          NotifyProgress received: 1 (Installed)\n                        ** Application Installation Time = 00:00:01", text);
                Assert.Contains(" -          NotifyProgress received: 14 (Installed)\n                        ** Application Installation Time = 00:00:14", text);
                // Code 2 at 08:07:00 is shown with no time after it.
                Assert.Contains(" -          NotifyProgress received: 2 (Downloading)\n", text);
                // No duration is measured from the install at 08:06:00 to the code 2 entry at
                // 08:07:00.
                Assert.DoesNotContain("Installation Time = 00:01:00", text);
                Assert.Contains(" - The condition for the action (Cond) is evaluated to be false", text);
                Assert.Contains(" - The action (Skip) has been skipped because the condition is evaluated to be false", text);
                Assert.Contains(" - Step ignored action failure and continue execution", text);
                Assert.Contains(" - The execution engine ignored the failure of the action (Fail)", text);
                Assert.DoesNotContain("Cut off", text);
                Assert.Contains("Parsed 1 log(s) in ", text);
            }
        }
    }
}
