/*
 * Runs shell scripts under CommandLineProgressForm and checks the captured output and exit status.
 * Run shows the form and pumps Windows Forms messages until the output holds "end", the form hides
 * or 20 seconds pass. It then pumps 2 more seconds so the form sees the exit, which is why every
 * script echoes end last.
 */
using System;
using System.Diagnostics;
using System.Windows.Forms;
using TALLENEX.Shared.Controls.Forms;
using Xunit;

namespace TALLENEX.Tests.Controls
{
    public class CommandLineProgressFormTests
    {
        private static CommandLineProgressForm Run(string script)
        {
            // The script goes inside double quotes after -c, so it must not contain double quotes
            // itself.
            CommandLineProgressForm form = new CommandLineProgressForm("/bin/sh", "-c \"" + script + "\"", "Working");
            form.Show();
            Stopwatch watch = Stopwatch.StartNew();
            while (form.Visible && watch.Elapsed < TimeSpan.FromSeconds(20) && !form.OutputText.Contains("end"))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            // The exit is seen on the next tick of the form's timer.
            watch.Restart();
            while (watch.Elapsed < TimeSpan.FromSeconds(2))
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            return form;
        }

        [Fact]
        public void ShowsTheOutputOfTheCommandAndItsResult()
        {
            using (CommandLineProgressForm form = Run("echo hello; echo oops 1>&2; echo end"))
            {
                Assert.Contains("hello", form.OutputText);
                // Text written to standard error is captured along with standard output.
                Assert.Contains("oops", form.OutputText);
                // An exit status of 0 counts as success; the second script's exit 3 does not.
                Assert.True(form.CompletedSuccessfully);
                Layout.AssertLaidOut(form);
                form.ShowDetails = true;
                Layout.AssertLaidOut(form);
                form.Close();
            }

            using (CommandLineProgressForm form = Run("echo end; exit 3"))
            {
                Assert.False(form.CompletedSuccessfully);
                form.Close();
            }
        }
    }
}
