using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;

namespace TALLENEX.Tests
{
    /// <summary>
    /// Answers, in turn, the modal dialogs that a job shows, from a timer on the test's thread. A dialog is answered
    /// only once it is shown and ready: an answer returns false while the dialog is not ready, and is tried again on
    /// the next tick. Nothing thrown in a tick leaves it (that would end the test host): the exception is kept, the
    /// dialog is cancelled so the job goes on, and Dispose throws it on the test's own thread.
    /// </summary>
    internal sealed class DialogAnswers : IDisposable
    {
        private readonly Timer timer = new Timer { Interval = 50 };
        private readonly Queue<Func<Form, bool>> answers;
        private readonly List<Form> answered = new List<Form>();
        private Func<Form, bool> closing;
        private Exception error;

        public DialogAnswers(params Func<Form, bool>[] answers)
        {
            this.answers = new Queue<Func<Form, bool>>(answers);
            timer.Tick += Tick;
            timer.Start();
        }

        /// <summary>Closes, on every tick, each shown form that <paramref name="closing"/> picks; Closed lists them.</summary>
        public static DialogAnswers Closing(Func<Form, bool> closing)
        {
            return new DialogAnswers { closing = closing };
        }

        /// <summary>The forms closed, when the answers close every form picked.</summary>
        public List<Form> Closed { get; } = new List<Form>();

        /// <summary>How many dialogs were answered.</summary>
        public int Answered
        {
            get { return answered.Count; }
        }

        /// <summary>A file dialog: types the file name into it and presses its accept button.</summary>
        public static Func<Form, bool> FileName(string fileName)
        {
            return dialog =>
            {
                if (dialog.ActiveControl == null || dialog.AcceptButton == null)
                    return false;
                dialog.ActiveControl.Text = fileName;
                dialog.AcceptButton.PerformClick();
                return true;
            };
        }

        /// <summary>Closes the dialog with the given result (a message box's Yes or No, say).</summary>
        public static Func<Form, bool> Result(DialogResult result)
        {
            return dialog =>
            {
                dialog.DialogResult = result;
                return true;
            };
        }

        private void Tick(object sender, EventArgs e)
        {
            Form dialog = null;
            try
            {
                foreach (Form form in Ready(form => closing != null && closing(form)))
                {
                    Closed.Add(form);
                    form.Close();
                }
                if (answers.Count == 0)
                    return;
                dialog = Ready(form => form.Modal && !answered.Contains(form)).FirstOrDefault();
                if (dialog != null && answers.Peek()(dialog))
                {
                    answers.Dequeue();
                    answered.Add(dialog);
                }
            }
            catch (Exception exception)
            {
                error = exception;
                answers.Clear();
                try
                {
                    if (dialog != null)
                        dialog.DialogResult = DialogResult.Cancel;
                }
                catch (Exception)
                {
                    // The first exception is the one reported.
                }
            }
        }

        private static List<Form> Ready(Func<Form, bool> which)
        {
            return Application.OpenForms.Cast<Form>()
                .Where(form => which(form) && form.Visible && form.IsHandleCreated && !form.Disposing && !form.IsDisposed).ToList();
        }

        public void Dispose()
        {
            timer.Dispose();
            if (error != null)
                throw new InvalidOperationException("Answering a dialog failed.", error);
        }
    }
}
