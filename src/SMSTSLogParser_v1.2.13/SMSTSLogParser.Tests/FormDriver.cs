/*
 * Test harness that opens a real Form1 and a fresh temp folder for each instance, then drives the
 * form through reflection on its private fields, static methods and protected On* event methods.
 * Parse ties the pieces together. It arms AnswerNextDialog before clicking btnGetLogs, because
 * that click opens a modal file dialog that only the timer can fill in and close. It then pumps
 * messages until the button is enabled again. Dispose closes the form and deletes the folder, so
 * tests wrap each driver in using.
 */
using System;
using System.Configuration;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace SMSTSLogParser.Tests
{
    // Shows a Form1 and drives it as a user does, reaching its private members by reflection.
    class FormDriver : IDisposable
    {
        /// <summary>
        /// Static is included so Call can reach Form1's static methods with the same flags.
        /// </summary>
        const BindingFlags Private = BindingFlags.NonPublic | BindingFlags.Instance | BindingFlags.Static;
        public readonly Form1 Form = new Form1();
        /// <summary>
        /// A random name under the temp path gives each driver its own empty folder.
        /// </summary>
        public readonly string Folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());

        public FormDriver()
        {
            Directory.CreateDirectory(Folder);
            Form.Show();
        }

        public static ApplicationSettingsBase Settings
        {
            get
            {
                // Finds the settings type by name in Form1's assembly and reads its static
                // Default, so Reset and Reload in tests act on the instance the form uses.
                return (ApplicationSettingsBase)typeof(Form1).Assembly.GetType("SMSTSLogParser.Properties.Settings").GetProperty("Default").GetValue(null);
            }
        }

        public T Get<T>(string field)
        {
            // GetField returns null for an unknown name, so a mistyped field fails here with
            // NullReferenceException.
            return (T)typeof(Form1).GetField(field, Private).GetValue(Form);
        }

        public static object Call(string method, params object[] args)
        {
            // The target is null, so only static methods can be called this way.
            return typeof(Form1).GetMethod(method, Private).Invoke(null, args);
        }

        // Raises a control's event the way Windows Forms does, e.g. Raise(box, "OnMouseDown", args).
        public static void Raise(Control control, string onEvent, EventArgs e)
        {
            typeof(Control).GetMethod(onEvent, Private).Invoke(control, new object[] { e });
        }

        public static string Entry(string text, string time, string date = "01-15-2026")
        {
            // Builds one line in the log format the parser reads; the date is month-day-year, so
            // the default 01-15-2026 is 15 January 2026.
            return "<![LOG[" + text + "]LOG]!><time=\"" + time + ".000+000\" date=\"" + date + "\" component=\"TSManager\" context=\"\" type=\"1\" thread=\"1\" file=\"tsmanager.cpp:1\">";
        }

        public void WriteLog(string name, params string[] lines)
        {
            File.WriteAllLines(Path.Combine(Folder, name), lines);
        }

        // Answers the next dialog that opens over Form1 while it runs modal.
        public void AnswerNextDialog(Action<Form> answer)
        {
            // A Windows Forms timer ticks on the UI thread and keeps ticking while a modal dialog
            // pumps messages.
            System.Windows.Forms.Timer timer = new System.Windows.Forms.Timer { Interval = 100 };
            timer.Tick += (s, e) =>
            {
                Form dialog = Application.OpenForms.Cast<Form>().FirstOrDefault(f => f != Form);
                if (dialog != null)
                {
                    // Disposed before answering so the handler runs only once.
                    timer.Dispose();
                    answer(dialog);
                }
            };
            timer.Start();
        }

        // Clicks "Select smsts.log file", picks the folder's smsts.log and waits for the summary.
        public string Parse()
        {
            AnswerNextDialog(dialog =>
            {
                Control[] controls = dialog.Controls.Cast<Control>().ToArray();
                // The editable combo box is the file-name field.
                controls.OfType<ComboBox>().First(c => c.DropDownStyle == ComboBoxStyle.DropDown).Text = Path.Combine(Folder, "smsts.log");
                controls.OfType<Button>().First(b => b.Text == "Open").PerformClick();
            });
            Button getLogs = Get<Button>("btnGetLogs");
            // This call returns only after the dialog has been answered.
            getLogs.PerformClick();
            DateTime deadline = DateTime.Now.AddSeconds(30);
            // btnGetLogs stays disabled while the parse runs, so waiting for it to be enabled
            // again means the summary is complete; DoEvents lets queued UI work run.
            while (!getLogs.Enabled)
            {
                Assert.True(DateTime.Now < deadline, "The parse did not finish.");
                Application.DoEvents();
                Thread.Sleep(10);
            }
            return Get<RichTextBox>("richTextBox1").Text;
        }

        public void Dispose()
        {
            Form.Close();
            Form.Dispose();
            Directory.Delete(Folder, true);
        }
    }
}
