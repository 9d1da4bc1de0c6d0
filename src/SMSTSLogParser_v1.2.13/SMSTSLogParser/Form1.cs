/*
 * Loads every smsts*.log found beside a chosen smsts.log, orders the files by the time of their
 * first entry, and writes a filtered timeline of task sequence steps, application installs,
 * downloads and failures to the read-only rich text box and, when the working directory is
 * writable, to an output text file. BtnGetLogs_Click finds the files and their first entry times
 * on the UI thread, then hands the sorted list to ParseLogsAsync on a thread-pool task. Every
 * piece of text reaches the screen and the file through Output, which marshals to the UI thread
 * when needed. Step and install durations come from DateTime fields that ParseLogsAsync sets as it
 * meets start and end entries. A search bar highlights all matches, then FindNext and FindPrevious
 * step through them, sharing findPos and lastButtonPressed so each can continue from where the
 * other stopped.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Text;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows.Forms;

namespace SMSTSLogParser
{
    public partial class Form1 : Form
    {
        /// <summary>
        /// Times only the parsing phase: started after the files are sorted, then stopped and reset
        /// once the summary is built, so each run reports its own elapsed time.
        /// </summary>
        readonly Stopwatch sw = new Stopwatch();
        /// <summary>
        /// Captures the message between "&lt;![LOG[" and "]LOG]!&gt;" as CommandText, then the
        /// quoted time and date attributes that follow; anything after the date is ignored. The
        /// match is anchored at the start of the string, so ParseLine needs the whole joined entry,
        /// not a continuation fragment.
        /// </summary>
        static readonly Regex logRegEx = new Regex("^<!\\[LOG\\[(?<CommandText>.*)]LOG]!><time=\"(?<Time>[^\"]*)\" date=\"(?<Date>[^\"]*)\".*", RegexOptions.Compiled);
        /// <summary>
        /// Working directory with a trailing backslash, so file names can be appended directly;
        /// both the write probe and the output file live here.
        /// </summary>
        static readonly string currentDirectory = Directory.GetCurrentDirectory() + "\\";
        static readonly string logFile = currentDirectory + "SMSTSLogParserOutput.txt";
        /// <summary>
        /// Becomes true only when Form1_Load could create and delete a probe file and remove any
        /// old output file; while false, Output skips the file and BtnGetLogs_Click writes to
        /// StreamWriter.Null.
        /// </summary>
        static bool readWrite = false;
        /// <summary>
        /// Start of the current task sequence step, set from each _SMSTSCurrentActionName entry;
        /// endTime minus this gives the step time printed after a separator entry.
        /// </summary>
        DateTime startTime;
        DateTime endTime;
        /// <summary>
        /// Set by install start entries and subtracted from the time of completion, failure or
        /// NotifyProgress entries to give an application installation time.
        /// </summary>
        DateTime appStartTime;
        DateTime appEndTime;
        /// <summary>
        /// tsStartTime is the earliest first-entry time across the sorted logs; tsEndTime is
        /// overwritten by each entry that passes through the branch chain in ParseLogsAsync, so
        /// after the await it holds the last such entry's time.
        /// </summary>
        DateTime tsStartTime;
        DateTime tsEndTime;
        /// <summary>
        /// Search cursor shared by SearchText, FindNext and FindPrevious. -1 means the last search
        /// found nothing and both finders return at once; after a forward move it is the end of the
        /// current match, after a backward move its start.
        /// </summary>
        static int findPos = 0;
        /// <summary>
        /// True once SearchText has found a match; cleared by a failed search and by any key other
        /// than F3 or Enter in the search box, and required by both F3 handlers.
        /// </summary>
        static bool textFound;
        /// <summary>
        /// Counts logs whose first entry parsed; BtnGetLogs_Click only starts the worker task when
        /// it is non-zero.
        /// </summary>
        static int fileCount;
        /// <summary>
        /// Direction of the previous search move. FindNext and FindPrevious use it to convert
        /// findPos between match start and match end, and the F3 handlers use it to repeat the
        /// move.
        /// </summary>
        Btn lastButtonPressed;

        /// <summary>
        /// Values stored in lastButtonPressed.
        /// </summary>
        enum Btn
        {
            Search,
            Next,
            Previous
        }

        public Form1()
        {
            InitializeComponent();
        }

        private void Form1_Load(object sender, EventArgs e)
        {
            // A zero width or height is taken as no saved placement, so a default 800 x 600 size
            // is used and the position is left to StartPosition.
            if (Properties.Settings.Default.F1Size.Width == 0 || Properties.Settings.Default.F1Size.Height == 0)
            {

                Size = new Size(800, 600);
            }
            else
            {
                // Set the settings to be the same as the settings of the last exit.
                WindowState = Properties.Settings.Default.F1State;
                // A window saved as minimized is reopened in the normal state so it does not start
                // hidden.
                if (WindowState == FormWindowState.Minimized)
                {
                    WindowState = FormWindowState.Normal;
                }
                Location = Properties.Settings.Default.F1Location;
                Size = Properties.Settings.Default.F1Size;
            }
            // Next, Previous and Search stay disabled until there is text to search and a
            // successful search.
            btnNext.Enabled = false;
            btnPrev.Enabled = false;
            btnSearch.Enabled = false;
            // Creating RWCheck.txt fails in a read-only directory, and that exception lands in the
            // generic branch of the catch below. readWrite becomes true only when the probe and
            // the removal of an old output file both succeed.
            try
            {
                using (StreamWriter checkRW = new StreamWriter(currentDirectory + "RWCheck.txt"))
                {
                    checkRW.Close();
                    File.Delete(currentDirectory + "RWCheck.txt");
                    if (File.Exists(logFile))
                    {
                        // A failed delete, for example while the old output file is open
                        // elsewhere, is rethrown as an Exception with the message "LogOpen", which
                        // the outer catch tells apart from the probe failure by comparing message
                        // text.
                        try
                        {
                            File.Delete(logFile);
                        }
                        catch
                        {
                            throw new Exception("LogOpen");
                        }
                    }
                    readWrite = true;
                }
            }
            catch (Exception E)
            {
                // On either branch readWrite stays false, so output only goes to the rich text
                // box.
                if (E.Message == "LogOpen")
                {
                    richTextBox1.Text += @"Error: Unable to delete the old output file." + Environment.NewLine;
                    richTextBox1.Text += @"Displaying to screen only" + Environment.NewLine;
                }
                else
                {
                    richTextBox1.Text += @"The directory where this program is running from is Read Only," + Environment.NewLine;
                    richTextBox1.Text += @"or you are running it from within a ZIP file." + Environment.NewLine;
                    richTextBox1.Text += @"Displaying to screen only." + Environment.NewLine;
                }
            }
        }

        /// <summary>
        /// When the window is maximized or minimized, Location and Size describe that state, so
        /// RestoreBounds is stored instead; Form1_Load then reopens with normal-state bounds while
        /// F1State restores the maximized state.
        /// </summary>
        private void Form1_Closing(object sender, FormClosingEventArgs e)
        {
            // Copy window location to app settings
            Properties.Settings.Default.F1State = WindowState;
            if (WindowState == FormWindowState.Normal)
            {
                Properties.Settings.Default.F1Location = Location;
                Properties.Settings.Default.F1Size = Size;
            }
            else
            {
                Properties.Settings.Default.F1Location = RestoreBounds.Location;
                Properties.Settings.Default.F1Size = RestoreBounds.Size;
            }
            // Save settings
            Properties.Settings.Default.Save();
        }

        /// <summary>
        /// Picks a directory through its smsts.log, gathers every smsts*.log there, reads each
        /// file's first entry time, then sorts and parses them in time order on a worker task. The
        /// controls are locked during the parse and re-enabled after the summary is written.
        /// </summary>
        private async void BtnGetLogs_Click(object sender, EventArgs e)
        {
            StreamWriter log;
            // Search state is reset because the rich text box is about to be refilled, so old
            // positions and matches no longer apply.
            findPos = 0;
            btnNext.Enabled = false;
            btnPrev.Enabled = false;
            btnSearch.Enabled = false;
            textFound = false;
            fileCount = 0;
            // File.AppendText appends, and Form1_Load removed any old output file at start-up, so
            // each run in one session adds to the same file. StreamWriter.Null discards writes,
            // letting the rest of the method write without checks.
            if (readWrite)
            {
                log = File.AppendText(logFile);
            }
            else
            {
                log = StreamWriter.Null;
            }

            OpenFileDialog openFileDialog1 = new OpenFileDialog
            {
                Title = "Select the smsts.log file in the directory you want to parse",
                Filter = "Log Files|smsts.log"
            };
            // When the dialog is cancelled nothing is parsed and only the writer is closed at the
            // end.
            if (openFileDialog1.ShowDialog() == DialogResult.OK)
            {
                btnGetLogs.Enabled = false;
                cbFileDownloads.Enabled = false;
                textBox1.Text = "Parsing Logs. Please wait...";
                textBox1.BackColor = Color.Yellow;
                textBox1.Enabled = false;
                // Setting the text above raised TextChanged, which enabled Search because the text
                // is not blank, so it is disabled again here.
                btnSearch.Enabled = false;
                // With HideSelection false, highlighted search matches stay visible while the
                // search box has focus.
                richTextBox1.HideSelection = false;

                richTextBox1.Text = "";
                // Scroll bars are hidden during the parse and set back to both after it.
                richTextBox1.ScrollBars = RichTextBoxScrollBars.None;

                StringBuilder sb = new StringBuilder();
                string line;
                string smstsLogDirectory = Path.GetDirectoryName(openFileDialog1.FileName);
                _ = sb.AppendLine("Getting all smsts logs in " + smstsLogDirectory);
                _ = sb.AppendLine();
                List<LogFileAttributes> allSmstsLogs = new List<LogFileAttributes>();
                // The dialog only selects smsts.log, but every file matching smsts*.log in its
                // directory is processed, so other logs with that prefix are included too.
                string[] smstsLogs = Directory.GetFiles(smstsLogDirectory, "smsts*.log");
                foreach (string smstsLog in smstsLogs)
                {
                    // Opening and at once disposing a reader tests whether the file can be read;
                    // any exception marks it as locked, and it is reported in red and skipped.
                    // Text gathered so far is flushed first so messages keep their order.
                    try
                    {
                        using (new StreamReader(smstsLog))
                        {
                        }
                    }
                    catch (Exception)
                    {
                        Output(sb.ToString(), log);
                        sb.Clear();
                        Output(Path.GetFileName(smstsLog) + " is locked and cannot be accessed. Skipping...", log, true);
                        Output(Environment.NewLine, log);
                        continue;
                    }
                    // Only the first complete entry of each file is needed here: lines before it
                    // are discarded and its time becomes the file's sort key.
                    bool firstEntryFound = false;
                    using (StreamReader reader = new StreamReader(smstsLog))
                    {
                        // Cut the heading
                        while (!firstEntryFound)
                        {
                            line = reader.ReadLine();
                            // Reaching the end without any "<![LOG[" line means the file has no
                            // entries; it is reported in red and the loop ends.
                            if (line == null)
                            {
                                Output(sb.ToString(), log);
                                sb.Clear();
                                Output(Path.GetFileName(smstsLog) + " is not a valid Configuration Manager log file. Skipping...", log, true);
                                Output(Environment.NewLine, log);
                                firstEntryFound = true;
                            }
                            else if (line.StartsWith("<![LOG["))
                            {
                                string entry = line;
                                // Joins continuation lines without a separator until the closing
                                // "]LOG]!>" marker. If the file ends first the partial entry is
                                // kept, and it then fails the pattern in ParseLine.
                                while (line != null && !line.Contains("]LOG]!>"))
                                {
                                    line = reader.ReadLine();
                                    entry += line;
                                }
                                LineText l = ParseLine(entry);
                                // A first entry that does not match the pattern or whose date and
                                // time cannot be parsed ends the scan for this file without adding
                                // it, so the file is left out without a message.
                                if (l != null)
                                {
                                    LogFileAttributes fileData = new LogFileAttributes
                                    {
                                        FileName = smstsLog,
                                        FirstLogEntryTime = l.LogEntryTime,
                                    };
                                    allSmstsLogs.Add(fileData);
                                    fileCount++;
                                    firstEntryFound = true;
                                }
                                else
                                {
                                    firstEntryFound = true;
                                }
                            }
                        }
                    }
                }
                Output(sb.ToString(), log);
                sb.Clear();

                // With no valid log the worker task is skipped and the summary reports zero logs;
                // the total time then uses whatever tsStartTime and tsEndTime already hold.
                if (fileCount != 0)
                {
                    // Sort the logs by first entry time
                    allSmstsLogs.Sort((x, y) => x.FirstLogEntryTime.CompareTo(y.FirstLogEntryTime));
                    // After sorting, index 0 holds the earliest first entry, which marks the start
                    // of the whole task sequence.
                    tsStartTime = allSmstsLogs[0].FirstLogEntryTime;
                    // Start the stopwatch
                    sw.Start();

                    // The parse runs on a thread-pool thread so the window stays responsive;
                    // Output marshals each write to the UI thread, and the await resumes here on
                    // the UI thread so the controls can be updated below.
                    await Task.Run(() => this.ParseLogsAsync(log, allSmstsLogs));
                }

                // Example: an earliest first entry at 09:00:00 and a last parsed entry at 10:15:30
                // give 01:15:30.
                TimeSpan tsTaskSequenceTime = tsEndTime - tsStartTime;
                // Stop the Stopwatch
                sw.Stop();
                TimeSpan ts = sw.Elapsed;
                _ = sb.AppendLine();
                _ = sb.AppendLine("************************************************************************************************************************************");
                _ = sb.AppendLine("*** Total Task Sequence Time = " + tsTaskSequenceTime);
                _ = sb.AppendLine();
                // Built from the Seconds and Milliseconds components of the elapsed time, so 2
                // seconds and 45 ms prints "2.045".
                _ = sb.AppendLine(@"Parsed " + allSmstsLogs.Count + @" log(s) in " + ts.Seconds + @"." + ts.Milliseconds.ToString("D3") + @" seconds");
                _ = sb.AppendLine("************************************************************************************************************************************");
                Output(sb.ToString(), log);
                sb.Clear();
                sw.Reset();
                richTextBox1.ScrollBars = RichTextBoxScrollBars.Both;
                btnGetLogs.Enabled = true;
                cbFileDownloads.Enabled = true;
                textBox1.Enabled = true;
                textBox1.Text = "";
                textBox1.BackColor = Color.White;
                // Resets the colours at the insertion point so text added later does not carry the
                // last highlight colour.
                richTextBox1.SelectionBackColor = Color.White;
                richTextBox1.SelectionColor = Color.Black;
            }
            // Reached on both the OK and cancel paths, so the writer opened at the top is always
            // closed.
            log.Close();
        }

        /// <summary>
        /// Runs on a worker thread and walks each sorted log, turning selected entries into
        /// timeline lines. Plain lines are gathered in sb; before any highlighted line, sb is
        /// flushed through Output so buffered text keeps its order and the highlight covers only
        /// that line.
        /// </summary>
        private void ParseLogsAsync(StreamWriter log, List<LogFileAttributes> allSmstsLogs)
        {
            string line;

            // Read each smsts.log file in the directory
            StringBuilder sb = new StringBuilder();
            foreach (LogFileAttributes file in allSmstsLogs)
            {
                string smstsLog = file.FileName;
                _ = sb.AppendLine();
                _ = sb.AppendLine("************************************************************************************************************************************");
                _ = sb.AppendLine("Parsing " + smstsLog);
                _ = sb.AppendLine("************************************************************************************************************************************");

                // Lines not starting with "<![LOG[" are either consumed inside an entry below or
                // ignored.
                using (StreamReader reader = new StreamReader(smstsLog))
                {
                    while ((line = reader.ReadLine()) != null)
                    {
                        if (line.StartsWith("<![LOG["))
                        {
                            string entry = line;
                            // Check for a multi-line log
                            int skipCount = 0;
                            bool skipToNext = false;
                            // An entry may take up to five continuation lines; at the sixth read
                            // skipToNext is set and the entry is dropped with the lines already
                            // read. Example: an entry whose marker is on its sixth physical line
                            // is kept (skipCount reaches 5), one whose marker is on its seventh is
                            // skipped.
                            while (line != null && !line.Contains("]LOG]!>") && !skipToNext)
                            {
                                line = reader.ReadLine();
                                entry += line;
                                skipCount++;
                                if (skipCount > 5)
                                {
                                    skipToNext = true;
                                }
                            }
                            if (!skipToNext)
                            {
                                // Clean it up
                                LineText l = ParseLine(entry);
                                // Only the first matching branch of this chain runs for an entry;
                                // the download checks further down are separate ifs and can add a
                                // line for the same entry.
                                if (l != null)
                                {
                                    // The comparison is exact and case-sensitive, so only this
                                    // command line, in this casing, is shown.
                                    if (l.LogEntry == @"Executing command line: C:\WINDOWS\system32\w32tm.exe /resync")
                                    {
                                        _ = sb.AppendLine();
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Set a global environment variable _SMSTSCurrentActionName"))
                                    {
                                        // Takes the text between the first '=' and any next '=' as
                                        // the step name, and records the entry time as the step
                                        // start.
                                        string[] entryStep = l.LogEntry.Split('=');
                                        startTime = l.LogEntryTime;
                                        _ = sb.AppendLine();
                                        _ = sb.AppendLine(startTime.ToString() + @" - Evaluating: (" + entryStep[1] + @")");
                                    }
                                    else if (l.LogEntry.StartsWith(@"!---------"))
                                    {
                                        // The entry after a separator is read directly here, so it
                                        // bypasses the branch chain and does not update tsEndTime.
                                        line = reader.ReadLine();
                                        if (line != null)
                                        {
                                            entry = line;
                                            while (line != null && !line.Contains("]LOG]!>"))
                                            {
                                                line = reader.ReadLine();
                                                entry += line;
                                            }
                                            // An "Expand a string" entry after the separator is
                                            // passed over and the next entry is read instead; it
                                            // is shown in yellow when it contains
                                            // "continueOnError:True", otherwise as a plain line.
                                            // No step time is printed on this path.
                                            if (entry.StartsWith(@"<![LOG[Expand a string"))
                                            {
                                                line = reader.ReadLine();
                                                if (line != null)
                                                {
                                                    entry = line;
                                                    while (line != null && !line.Contains("]LOG]!>"))
                                                    {
                                                        line = reader.ReadLine();
                                                        entry += line;
                                                    }
                                                    LineText el = ParseLine(entry);
                                                    if (el != null)
                                                    {
                                                        if (el.LogEntry.Contains("continueOnError:True"))
                                                        {
                                                            Output(sb.ToString(), log);
                                                            sb.Clear();
                                                            Output(el.LogEntryTime.ToString() + @" - " + el.LogEntry + Environment.NewLine, log, false, true);
                                                        }
                                                        else
                                                        {
                                                            _ = sb.AppendLine(el.LogEntryTime.ToString() + @" - " + el.LogEntry);
                                                        }
                                                    }
                                                }
                                            }
                                            else
                                            {
                                                // Any other entry after the separator closes the
                                                // current step. Example: a step started at 10:02:10
                                                // and this entry at 10:04:40 give "** Time Taken on
                                                // Step = 00:02:30"; an entry starting "Failed to run
                                                // the action" is shown in red before that line.
                                                LineText enl = ParseLine(entry);
                                                if (enl != null)
                                                {
                                                    endTime = enl.LogEntryTime;
                                                    TimeSpan tsStepTime = endTime - startTime;
                                                    if (enl.LogEntry.StartsWith(@"Failed to run the action"))
                                                    {
                                                        Output(sb.ToString(), log);
                                                        sb.Clear();
                                                        Output(enl.LogEntryTime.ToString() + @" - " + enl.LogEntry + Environment.NewLine, log, true);
                                                    }
                                                    else
                                                    {
                                                        _ = sb.AppendLine(enl.LogEntryTime.ToString() + @" - " + enl.LogEntry);
                                                    }
                                                    _ = sb.AppendLine(@"** Time Taken on Step = " + tsStepTime);
                                                }
                                            }
                                        }
                                    }
                                    else if (l.LogEntry.StartsWith(@"Running powershell script"))
                                    {
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Task sequence execution failed"))
                                    {
                                        // A failed task sequence is shown in red after a blank
                                        // line.
                                        _ = sb.AppendLine();
                                        Output(sb.ToString(), log);
                                        sb.Clear();
                                        Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Failed to download content") && !l.LogEntry.StartsWith(@"Installing application 'ScopeId"))
                                    {
                                        // Content download failures are shown in red whether or
                                        // not file downloads are included.
                                        Output(sb.ToString(), log);
                                        sb.Clear();
                                        Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Installing pkg") && !l.LogEntry.StartsWith(@"Installing application 'ScopeId"))
                                    {
                                        // Marks the start of a package install; the completion,
                                        // failure or NotifyProgress entries below subtract
                                        // appStartTime.
                                        appStartTime = l.LogEntryTime;
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Installing application") && !l.LogEntry.StartsWith(@"Installing application 'ScopeId"))
                                    {
                                        // Entries beginning "Installing application 'ScopeId" are
                                        // excluded here and fall through the chain without output.
                                        appStartTime = l.LogEntryTime;
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.StartsWith(@"Install Dynamic software action completed") && !l.LogEntry.StartsWith(@"Installing application 'ScopeId"))
                                    {
                                        // Example: "Installing application" at 11:20:05 followed
                                        // by this entry at 11:23:50 prints an installation time of
                                        // 00:03:45.
                                        appEndTime = l.LogEntryTime;
                                        TimeSpan tsAppInstallTime = appEndTime - appStartTime;
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                        _ = sb.AppendLine(@"                        ** Application Installation Time = " + tsAppInstallTime);
                                        _ = sb.AppendLine();
                                    }
                                    else if (l.LogEntry.StartsWith(@"Install Dynamic software action failed") && !l.LogEntry.StartsWith(@"Installing application 'ScopeId"))
                                    {
                                        // Same timing as the completed case, but the failure line
                                        // is shown in red and the time line goes into sb after it.
                                        appEndTime = l.LogEntryTime;
                                        TimeSpan tsAppInstallTime = appEndTime - appStartTime;
                                        Output(sb.ToString(), log);
                                        sb.Clear();
                                        Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry+Environment.NewLine, log, true);
                                        _ = sb.AppendLine(@"                        ** Application Installation Time = " + tsAppInstallTime);
                                        _ = sb.AppendLine();
                                    }
                                    else if (l.LogEntry.StartsWith(@"NotifyProgress received"))
                                    {
                                        // Progress entries are indented under their install. Code
                                        // 4 is shown in red and closes the install time, codes 1
                                        // and 14 close it without highlight, and other entries are
                                        // only listed. The "1 (" test includes the bracket so it
                                        // cannot match 14, which is why 14 is tested separately.
                                        if (l.LogEntry.StartsWith(@"NotifyProgress received: 4"))
                                        {
                                            appEndTime = l.LogEntryTime;
                                            TimeSpan tsAppInstallTime = appEndTime - appStartTime;
                                            Output(sb.ToString(), log);
                                            sb.Clear();
                                            Output(l.LogEntryTime.ToString() + @" -          " + l.LogEntry + Environment.NewLine, log, true);
                                            _ = sb.AppendLine(@"                        ** Application Installation Time = " + tsAppInstallTime);
                                            _ = sb.AppendLine();
                                        }
                                        else if (l.LogEntry.StartsWith(@"NotifyProgress received: 1 (") || l.LogEntry.StartsWith(@"NotifyProgress received: 14 ("))
                                        {
                                            appEndTime = l.LogEntryTime;
                                            TimeSpan tsAppInstallTime = appEndTime - appStartTime;
                                            _ = sb.AppendLine(l.LogEntryTime.ToString() + @" -          " + l.LogEntry);
                                            _ = sb.AppendLine(@"                        ** Application Installation Time = " + tsAppInstallTime);
                                            _ = sb.AppendLine();
                                        }
                                        else
                                        {
                                            _ = sb.AppendLine(l.LogEntryTime.ToString() + @" -          " + l.LogEntry);
                                        }
                                    }
                                    else if (l.LogEntry.StartsWith(@"The execution engine ignored the failure"))
                                    {
                                        // Ignored failures are shown in red after a blank line.
                                        _ = sb.AppendLine();
                                        Output(sb.ToString(), log);
                                        sb.Clear();
                                        Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                    }
                                    else if (l.LogEntry.StartsWith(@"The condition for the"))
                                    {
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.Contains(@"has been skipped because"))
                                    {
                                        _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                    }
                                    else if (l.LogEntry.Contains(@"ignored action failure and continue execution"))
                                    {
                                        _ = sb.AppendLine();
                                        Output(sb.ToString(), log);
                                        sb.Clear();
                                        Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                    }
                                    // The check box is disabled for the whole parse, so its value
                                    // is fixed for the run.
                                    if (cbFileDownloads.Checked == true)
                                    {
                                        if (l.LogEntry.StartsWith(@"Downloaded file from"))
                                        {
                                            _ = sb.AppendLine(l.LogEntryTime.ToString() + @" - " + l.LogEntry);
                                        }
                                        // Download failures from these calls are shown in red only
                                        // when file downloads are included.
                                        if (l.LogEntry.StartsWith(@"DownloadFile() failed"))
                                        {
                                            Output(sb.ToString(), log);
                                            sb.Clear();
                                            Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                        }
                                        if (l.LogEntry.StartsWith(@"Download() failed"))
                                        {
                                            Output(sb.ToString(), log);
                                            sb.Clear();
                                            Output(l.LogEntryTime.ToString() + @" - " + l.LogEntry + Environment.NewLine, log, true);
                                        }
                                    }
                                    // Set for each entry that reaches this chain, shown or not, so
                                    // after the last file it holds the last such entry's time.
                                    tsEndTime = l.LogEntryTime;
                                }
                            }
                        }
                    }
                }
            }
            // Flushes what remains after the last file and ends with a newline.
            Output(sb.ToString(), log);
            sb.Clear();
            Output(Environment.NewLine, log);
        }

        /// <summary>
        /// Converts one complete entry into its text and time, or returns null when the pattern
        /// does not match or the date and time cannot be parsed. Only the first eight characters of
        /// the time are used, so a time value like "09:15:42.123+000" becomes "09:15:42" before
        /// being joined to the date with a space; the time value must hold at least eight
        /// characters.
        /// </summary>
        private static LineText ParseLine(string line)
        {
            Match m = logRegEx.Match(line);
            if (m.Success)
            {
                if (DateTime.TryParse(m.Groups["Date"].Value + @" " + m.Groups["Time"].Value.Substring(0, 8), out DateTime lt))
                {
                    return new LineText
                    {
                        LogEntryTime = lt,
                        LogEntry = m.Groups["CommandText"].Value
                    };
                }
                else
                {
                    return null;
                }
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// F3 in the search box repeats the last move; right after a search it moves forward.
        /// </summary>
        private void TextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (textFound == true)
            {
                if (e.KeyCode == Keys.F3)
                {
                    if (lastButtonPressed == Btn.Next || lastButtonPressed == Btn.Search)
                    {
                        FindNext();
                    }
                    else if (lastButtonPressed == Btn.Previous)
                    {
                        FindPrevious();
                    }
                }
            }
        }

        /// <summary>
        /// Enter runs a full search unless the box is empty or whitespace, matching the Search
        /// button.
        /// </summary>
        private void TextBox1_KeyPress(object sender, KeyPressEventArgs e)
        {
            if (e.KeyChar == (char)Keys.Enter)
            {
                if (!string.IsNullOrWhiteSpace(textBox1.Text))
                {
                    lastButtonPressed = Btn.Search;
                    SearchText();
                }
            }
        }

        /// <summary>
        /// Any key other than F3 or Enter may have changed the keyword, so Next and Previous are
        /// disabled and textFound cleared until a new search; Search follows whether non-space text
        /// remains.
        /// </summary>
        private void TextBox1_KeyUp(object sender, KeyEventArgs e)
        {
            if (e.KeyCode != Keys.F3)
            {
                if (e.KeyCode != Keys.Enter)
                {
                    btnNext.Enabled = false;
                    btnPrev.Enabled = false;
                    textFound = false;
                    if (string.IsNullOrWhiteSpace(textBox1.Text))
                    {
                        btnSearch.Enabled = false;
                    }
                    else
                    {
                        btnSearch.Enabled = true;
                    }
                }
            }
        }
        /// <summary>
        /// Also fires when the program sets the text, such as the parsing message and the clear
        /// after parsing.
        /// </summary>
        private void TextBox1_TextChanged(object sender, EventArgs e)
        {
            if (string.IsNullOrWhiteSpace(textBox1.Text))
            {
                btnSearch.Enabled = false;
            }
            else
            {
                btnSearch.Enabled = true;
            }
        }

        private void BtnSearch_Click(object sender, EventArgs e)
        {
            lastButtonPressed = Btn.Search;
            SearchText();
        }

        /// <summary>
        /// Any key pressed while the Search button has focus moves to the next match.
        /// </summary>
        private void BtnSearch_KeyDown(object sender, KeyEventArgs e)
        {
            FindNext();
        }

        /// <summary>
        /// Highlights every case-insensitive occurrence in aqua, then selects the first and sets
        /// findPos to its end so Next continues after it. Example: "error" at 40 and 300 are both
        /// highlighted, the selection goes to 40 and findPos becomes 45. Scanning resumes after
        /// each match, so "aa" in "aaaa" is found at 0 and 2 only.
        /// </summary>
        private void SearchText()
        {
            btnNext.Enabled = false;
            btnPrev.Enabled = false;
            string keyword = textBox1.Text;
            // Highlight all the instances
            int index;
            int start = 0;
            int position = -1;
            while ((index = richTextBox1.Text.IndexOf(keyword, start, StringComparison.OrdinalIgnoreCase)) != -1)
            {
                richTextBox1.Select(index, keyword.Length);
                richTextBox1.SelectionBackColor = Color.Aqua;
                richTextBox1.SelectionColor = Color.Black;
                start = index + keyword.Length;
                if (position == -1)
                {
                    position = index;
                }
            }
            if (position != -1)
            {
                findPos = position + keyword.Length;
                richTextBox1.Select(position, keyword.Length);
                textFound = true;
                btnNext.Enabled = true;
                btnPrev.Enabled = true;
            }
            else
            {
                // findPos of -1 makes FindNext and FindPrevious return at once until a later
                // search succeeds.
                textFound = false;
                findPos = -1;
                _ = MessageBox.Show(keyword + @" was not found");
            }
        }

        private void BtnNext_Click(object sender, EventArgs e)
        {
            FindNext();
        }

        private void BtnNext_KeyDown(object sender, KeyEventArgs e)
        {
            FindNext();
        }

        /// <summary>
        /// Moves to the next match from findPos. When none remains, Find returns -1 and Select
        /// throws on the negative start, so the catch searches again from 0 and wraps to the first
        /// match.
        /// </summary>
        private void FindNext()
        {
            string keyword = textBox1.Text;
            try
            {
                if (keyword == "" || findPos == -1)
                {
                    return;
                }
                if (lastButtonPressed == Btn.Previous)
                {
                    // After a backward move findPos is the start of the current match; adding the
                    // keyword length steps past it. Example: "abc" selected at 100 makes the
                    // search start at 103.
                    findPos += keyword.Length;
                }
                int newFindPos = richTextBox1.Find(keyword, findPos, RichTextBoxFinds.None);
                richTextBox1.Select(newFindPos, keyword.Length);
                findPos = newFindPos + keyword.Length;
            }
            catch
            {
                findPos = 0;
                int newFindPos = richTextBox1.Find(keyword, findPos, RichTextBoxFinds.None);
                richTextBox1.Select(newFindPos, keyword.Length);
                findPos = newFindPos + keyword.Length;
            }
            lastButtonPressed = Btn.Next;
        }


        private void BtnPrev_Click(object sender, EventArgs e)
        {
            FindPrevious();
        }

        private void BtnPrev_KeyDown(object sender, KeyEventArgs e)
        {
            FindPrevious();
        }

        /// <summary>
        /// Moves to the previous match by searching backwards over the range 0 to findPos. If
        /// nothing is found, the -1 result makes Select throw and the catch searches backwards from
        /// TextLength, wrapping to the last match.
        /// </summary>
        private void FindPrevious()
        {
            string keyword = textBox1.Text;
            try
            {
                if (keyword == "" || findPos == -1)
                {
                    return;
                }
                if (lastButtonPressed == Btn.Next)
                {
                    // After a forward move findPos is the end of the current match; subtracting
                    // the length sets the range end to the match start so that match is not found
                    // again. Example: "abc" at 100 leaves findPos 103, which becomes 100.
                    findPos -= keyword.Length;
                }
                else if (lastButtonPressed == Btn.Search)
                {
                    // After a fresh search findPos is not tied to one match, so the end of the
                    // range is set to MaxLength instead.
                    findPos = richTextBox1.MaxLength;
                }
                int newFindPos = richTextBox1.Find(keyword, 0, findPos, RichTextBoxFinds.Reverse);
                richTextBox1.Select(newFindPos, keyword.Length);
                findPos = newFindPos;
            }
            catch
            {
                findPos = richTextBox1.TextLength;
                int newFindPos = richTextBox1.Find(keyword, 0, findPos, RichTextBoxFinds.Reverse);
                richTextBox1.Select(newFindPos, keyword.Length);
                findPos = newFindPos;
            }
            lastButtonPressed = Btn.Previous;
        }


        /// <summary>
        /// Unlike the search box handler, F3 here does nothing right after a search until Next or
        /// Previous has been used.
        /// </summary>
        private void RichTextBox1_KeyDown(object sender, KeyEventArgs e)
        {
            if (textFound == true)
            {
                if (e.KeyCode == Keys.F3)
                {
                    if (lastButtonPressed == Btn.Next)
                    {
                        FindNext();
                    }
                    else if (lastButtonPressed == Btn.Previous)
                    {
                        FindPrevious();
                    }
                }
            }
        }

        /// <summary>
        /// A fresh menu with a single Copy item is built and assigned on each right-click.
        /// </summary>
        private void RichTextBox1_MouseDown(object sender, MouseEventArgs e)
        {
            if (e.Button == MouseButtons.Right)
            {
                ContextMenu m = new ContextMenu();
                MenuItem item = new MenuItem("Copy");
                item.Click += new EventHandler(CopyAction);
                _ = m.MenuItems.Add(item);
                richTextBox1.ContextMenu = m;
            }
        }

        /// <summary>
        /// Clipboard.SetText rejects null or empty text, so with no selection nothing is copied.
        /// </summary>
        private void CopyAction(object sender, EventArgs e)
        {
            if (!string.IsNullOrEmpty(richTextBox1.SelectedText))
            {
                Clipboard.SetText(richTextBox1.SelectedText);
            }
        }

        /// <summary>
        /// Writes text to the output file when writable and appends it to the rich text box. From
        /// the worker thread, Invoke runs the append on the UI thread and waits for it, so appends
        /// keep their order. Red sets a red background with yellow text, yellow sets only the
        /// background; the colours are set at the insertion point just before appending so the new
        /// text takes them.
        /// </summary>
        private void Output(string text, StreamWriter log, bool highlightRed = false, bool highlightYellow = false)
        {
            if (readWrite == true)
            {
                log.Write(text);
            }
            if (richTextBox1.InvokeRequired == true)
            {
                richTextBox1.Invoke(new EventHandler(delegate
                {
                    if (highlightRed == true)
                    {
                        richTextBox1.SelectionBackColor = Color.Red;
                        richTextBox1.SelectionColor = Color.Yellow;
                    }
                    else if (highlightYellow == true)
                    {
                        richTextBox1.SelectionBackColor = Color.Yellow;
                    }
                    richTextBox1.AppendText(text);
                }));
            }
            else
            {
                if (highlightRed == true)
                {
                    richTextBox1.SelectionBackColor = Color.Red;
                    richTextBox1.SelectionColor = Color.Yellow;
                }
                else if (highlightYellow == true)
                {
                    richTextBox1.SelectionBackColor = Color.Yellow;
                }
                richTextBox1.AppendText(text);
            }
        }
    }
}
