/*
 * Drives a BaseImport's background worker to completion on the test thread, as the viewer control
 * waits for it, and fails the test on a timeout or a worker error. It hooks the worker's completed
 * event before start runs. It then loops, pumping messages and cancelling each new modal dialog
 * once (optionally recording its title), until the event fires or two minutes pass.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    /// <summary>
    /// Runs an importer's worker to the end, as StruWalkerControl waits for it, and closes any
    /// dialog the import shows, keeping the dialogs' titles.
    /// </summary>
    internal static class ImportRunner
    {
        public static ImportResult Run(BaseImport importer, Action start, List<string> dialogs = null)
        {
            ImportResult result = null;
            Exception error = null;
            bool completed = false;
            // Subscribed before start, so a worker that finishes quickly cannot be missed. The
            // result stays null when the worker threw.
            importer.BackgroundWorker.RunWorkerCompleted += (sender, e) =>
            {
                error = e.Error;
                result = e.Error == null ? e.Result as ImportResult : null;
                completed = true;
            };

            start();

            HashSet<Form> closed = new HashSet<Form>();
            DateTime limit = DateTime.Now.AddMinutes(2);
            while (!completed && DateTime.Now < limit)
            {
                // closed.Add returns false for forms already handled, so each dialog is cancelled
                // only once. ToList takes a snapshot of OpenForms before any dialog closes.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && closed.Add(f)).ToList())
                {
                    if (dialogs != null)
                    {
                        dialogs.Add(form.Text);
                    }
                    // BeginInvoke sets the result on the dialog's own thread, and setting
                    // DialogResult closes a modal form.
                    form.BeginInvoke((Action)(() => form.DialogResult = DialogResult.Cancel));
                }
                // Pumping lets the completion event and any queued dialog work run on this thread.
                Application.DoEvents();
                Thread.Sleep(10);
            }

            Assert.True(completed, "The import did not finish");
            Assert.Null(error);
            return result;
        }
    }
}
