/*
 * End-to-end tests of Form1 through FormDriver. They cover startup state, parsing a folder of
 * logs, the downloads checkbox, search with next and previous wrapping, copy from the context
 * menu, and window placement kept in settings. Each test builds its own driver in a using block,
 * so the window and the temp folder are gone before the next test starts. Tests that depend on
 * size or placement reset the shared user settings first, because saved values carry over from
 * earlier runs.
 */
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using static SMSTSLogParser.Tests.FormDriver;

namespace SMSTSLogParser.Tests
{
    public class JobTests
    {
        [Fact]
        public void StartOpensAt800x600WithSearchOff()
        {
            // A size saved by an earlier test would otherwise replace 800x600.
            Settings.Reset();
            using (FormDriver ui = new FormDriver())
            {
                Assert.Equal(new Size(800, 600), ui.Form.Size);
                // Nothing has been searched yet, so all three search buttons must start disabled.
                Assert.False(ui.Get<Button>("btnSearch").Enabled);
                Assert.False(ui.Get<Button>("btnPrev").Enabled);
                Assert.False(ui.Get<Button>("btnNext").Enabled);
            }
        }

        [Fact]
        public void ParseFolderSummarisesLogsInTimeOrderAndWritesOutputFile()
        {
            using (FormDriver ui = new FormDriver())
            {
                // Matches smsts*.log but has no log entry, so it must be reported and skipped, and
                // it is not counted in "Parsed 2".
                ui.WriteLog("smstsbad.log", "not a log");
                // Both files are created empty first so the folder's listing order can be read
                // before their contents are chosen.
                ui.WriteLog("smsts.log");
                ui.WriteLog("smsts-1.log");
                // Give the log that Form1 lists first the later time, so that only its sort puts them in order.
                string[] logs = Directory.GetFiles(ui.Folder, "smsts*.log").Where(f => !f.EndsWith("bad.log")).ToArray();
                // logs[1] starts at 08:00:00 and this file's only entry is at 09:00:00, so the
                // total time that spans both files is 01:00:00.
                ui.WriteLog(Path.GetFileName(logs[0]), Entry("Task sequence execution failed with error code 80004005", "09:00:00"));
                // "Log header" has no log markers and is ignored. The install runs from 08:00:10
                // to code 14 at 08:01:10, giving 00:01:00, and the step runs from 08:00:00 to its
                // failure at 08:02:00, giving 00:02:00.
                ui.WriteLog(Path.GetFileName(logs[1]), "Log header",
                    Entry("Set a global environment variable _SMSTSCurrentActionName=Install Apps", "08:00:00"),
                    Entry("Installing application 'App'", "08:00:10"),
                    Entry("NotifyProgress received: 14 (Application installed)", "08:01:10"),
                    Entry("!--------------------------------------------------------------------------------------------!", "08:02:00"),
                    Entry("Failed to run the action: Install Apps.", "08:02:00"));

                string text = ui.Parse();

                Assert.Contains("smstsbad.log is not a valid Configuration Manager log file. Skipping...", text);
                Assert.True(text.IndexOf("Parsing " + logs[1]) < text.IndexOf("Parsing " + logs[0]));
                Assert.Contains(" - Evaluating: (Install Apps)", text);
                Assert.Contains("** Application Installation Time = 00:01:00", text);
                Assert.Contains(" - Failed to run the action: Install Apps.", text);
                Assert.Contains("** Time Taken on Step = 00:02:00", text);
                Assert.Contains(" - Task sequence execution failed with error code 80004005", text);
                Assert.Contains("*** Total Task Sequence Time = 01:00:00", text);
                Assert.Contains("Parsed 2 log(s) in ", text);
                // The output file named by the private logFile field must hold exactly the text
                // shown in the box.
                Assert.Equal(text, File.ReadAllText(ui.Get<string>("logFile")));
            }
        }

        [Fact]
        public void FileDownloadsShowOnlyWhenChecked()
        {
            using (FormDriver ui = new FormDriver())
            {
                ui.WriteLog("smsts.log",
                    Entry("Downloaded file from http://dp/pkg/a.cab to C:\\_SMSTaskSequence\\a.cab", "08:00:00"),
                    Entry("DownloadFile() failed for http://dp/pkg/b.cab", "08:00:01"),
                    Entry("Download() failed. 80070005.", "08:00:02"));

                // The first parse runs before the box is checked, and none of the three download
                // lines may appear.
                Assert.DoesNotContain("ownload", ui.Parse().Replace("smsts.log", ""));
                ui.Get<CheckBox>("cbFileDownloads").Checked = true;
                // The same driver parses again, so Parse arms a new dialog answer for this second
                // click.
                string text = ui.Parse();

                Assert.Contains(" - Downloaded file from http://dp/pkg/a.cab", text);
                Assert.Contains(" - DownloadFile() failed for http://dp/pkg/b.cab", text);
                Assert.Contains(" - Download() failed. 80070005.", text);
            }
        }

        [Fact]
        public void SearchSelectsFirstMatchOrSaysNotFound()
        {
            using (FormDriver ui = new FormDriver())
            {
                RichTextBox box = ui.Get<RichTextBox>("richTextBox1");
                TextBox text = ui.Get<TextBox>("textBox1");
                Button search = ui.Get<Button>("btnSearch");
                // "Evaluating" starts at index 4 on the first line and is 10 characters long; the
                // lower-case query still matches it.
                box.Text = "1 - Evaluating: (Apply OS)\n2 - Evaluating: (Install Apps)\n";

                text.Text = "evaluating";
                search.PerformClick();
                Assert.Equal(4, box.SelectionStart);
                Assert.Equal(10, box.SelectionLength);
                Assert.True(ui.Get<Button>("btnNext").Enabled);

                // The selection is cleared first, so a return to index 4 proves that Enter in the
                // search box ran the search again.
                box.Select(0, 0);
                Raise(text, "OnKeyPress", new KeyPressEventArgs('\r'));
                Assert.Equal(4, box.SelectionStart);

                // Text made only of spaces must disable Search.
                text.Text = "  ";
                Assert.False(search.Enabled);

                string message = null;
                // Armed before the click, because the not-found message box is modal; its text is
                // read from the box form's private msgbox_text field.
                ui.AnswerNextDialog(dialog =>
                {
                    message = (string)dialog.GetType().GetField("msgbox_text", System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Instance).GetValue(dialog);
                    dialog.Close();
                });
                text.Text = "Capture";
                search.PerformClick();
                Assert.Equal("Capture was not found", message);
                Raise(search, "OnKeyDown", new KeyEventArgs(Keys.Enter));
                // After a search that fails, Next must stay disabled.
                Assert.False(ui.Get<Button>("btnNext").Enabled);
            }
        }

        [Fact]
        public void NextAndPrevStepThroughMatchesAndWrap()
        {
            using (FormDriver ui = new FormDriver())
            {
                RichTextBox box = ui.Get<RichTextBox>("richTextBox1");
                TextBox text = ui.Get<TextBox>("textBox1");
                Button next = ui.Get<Button>("btnNext");
                Button prev = ui.Get<Button>("btnPrev");
                // "ab" is found at 2, 7 and 12. Search selects 2, Next goes to 7 and 12 and wraps
                // to 2, Prev wraps from 2 to 12 and then goes to 7.
                box.Text = "- ab - ab - ab";
                text.Text = "ab";
                ui.Get<Button>("btnSearch").PerformClick();

                next.PerformClick();
                Assert.Equal(7, box.SelectionStart);
                next.PerformClick();
                Assert.Equal(12, box.SelectionStart);
                next.PerformClick();
                Assert.Equal(2, box.SelectionStart);
                prev.PerformClick();
                Assert.Equal(12, box.SelectionStart);
                prev.PerformClick();
                Assert.Equal(7, box.SelectionStart);
                Raise(text, "OnKeyDown", new KeyEventArgs(Keys.F3));
                // F3 in the search box goes back to the first match at 2 rather than on to 12.
                Assert.Equal(2, box.SelectionStart);
            }
        }

        [Fact]
        public void RightClickCopyPutsSelectionOnClipboard()
        {
            using (FormDriver ui = new FormDriver())
            {
                RichTextBox box = ui.Get<RichTextBox>("richTextBox1");
                box.Text = "Evaluating: (Apply OS)";
                // Characters 13 to 20 are "Apply OS", the text inside the parentheses.
                box.Select(13, 8);

                // The test expects the right click to leave a context menu on the box with Copy as
                // its first item.
                Raise(box, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 5, 5, 0));
                MenuItem copy = box.ContextMenu.MenuItems[0];
                Assert.Equal("Copy", copy.Text);
                copy.PerformClick();

                Assert.Equal("Apply OS", Clipboard.GetText());
            }
        }

        [Fact]
        public void WindowPlacementIsSavedOnCloseAndRestored()
        {
            Settings.Reset();
            using (FormDriver ui = new FormDriver())
            {
                ui.Form.Location = new Point(40, 30);
                // Leaving the using block closes the form, and the test expects that close to save
                // the new placement.
                ui.Form.Size = new Size(900, 700);
            }
            // Reload rereads the stored values, so the check proves the placement was written and
            // not just held in memory.
            Settings.Reload();
            Assert.Equal(new Point(40, 30), Settings["F1Location"]);
            using (FormDriver ui = new FormDriver())
            {
                // Mono centres a CenterScreen form after its Load event, so only the size that Form1_Load restores stays.
                Assert.Equal(new Size(900, 700), ui.Form.Size);
            }
        }
    }
}
