/*
 * A base form that adds a status bar with text panels and an optional shared progress panel, and
 * implements IProgress so long tasks can report into it. Tasks call TaskStarted, then
 * UpdateTaskProgress, then TaskEnded: the start saves the current text and shows the progress
 * panel, and the end restores that text and hides the panel. Timed messages share one timer with
 * UpdateStatusBar: every explicit update stops the timer, and a tick clears the text only if it
 * still shows the timed message. The status bar can be moved to another parent and is returned to
 * this form when it closes.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;


namespace TALLENEX.Shared.Controls.Forms
{
    public class BaseApplicationForm : BaseForm, IProgress
    {
        public BaseApplicationForm()
            : this(TALLENEX.Shared.StruCad.Constants.UserInterface.DefaultContextHelpID)
        {
        }
        public BaseApplicationForm(int contextHelpID)
            : base(contextHelpID)
        {
            InitializeComponent();
        }

        /// <summary>
        /// Must match the key of an existing panel on mStatusBar, since every text update indexes
        /// the panels by this key.
        /// </summary>
        public string TextPanelKey
        {
            get { return mTextPanelKey; }
            set { mTextPanelKey = value; }
        }

        #region private

        /// <summary>
        /// Also cancels any pending timed message, so an ordinary update is never wiped later by an
        /// old timer tick.
        /// </summary>
        private void UpdateStatusBar(string statusText)
        {
            mStatusBar.Panels[mTextPanelKey].Text = statusText;

            //clear timed message whenever explicity setting the statusbar
            mTimedStatusMessage = string.Empty;

            //stop the timer if it was running
            mStatusTimer.Stop();

            mStatusTimer.Enabled = false;
        }

        #endregion

        #region event handlers

        private void StatusTimer_Tick(object sender, EventArgs e)
        {
            //only clear the status bar if the timed message has no changed
            //because a new message is set it means the status bar and timer are no longer in sync
            if (mStatusBar.Panels[mTextPanelKey].Text == mTimedStatusMessage)
            {
                UpdateStatusBar(string.Empty);
                mTimedStatusMessage = string.Empty;
                mStatusTimer.Stop();
                mStatusTimer.Enabled = false;
            }
        }

        /// <summary>
        /// Moves a reparented status bar back into this form's controls when the form closes.
        /// </summary>
        private void BaseApplicationForm_FormClosed(object sender, FormClosedEventArgs e)
        {
            mStatusBar.Parent = this;
        }
        #endregion

        #region IProgress Members

        /// <summary>
        /// The text is always saved. The progress panel is reset and shown only when
        /// progressMaximum is above 0 and the panel exists, so a value of 0 or less leaves it
        /// hidden.
        /// </summary>
        public void TaskStarted(int progressMaximum)
        {
            //save the statusbar text
            mPreviousStatusBarText = mStatusBar.Panels[mTextPanelKey].Text;

            //there may not be a shared progress bar on the status bar
            if (progressMaximum > 0 && mStatusBar.Panels.Exists(StruCad.Constants.StatusBar.SharedProgressbarPanel))
            {
                Infragistics.Win.UltraWinStatusBar.UltraStatusPanel panel = mStatusBar.Panels[StruCad.Constants.StatusBar.SharedProgressbarPanel];
                
                panel.ProgressBarInfo.Value = 0;
                panel.ProgressBarInfo.Maximum = progressMaximum;

                panel.Visible = true;
            }
        }

        /// <summary>
        /// A negative progressValue leaves the bar unchanged and a null statusText leaves the text.
        /// An empty string clears the text and cancels any timed message.
        /// </summary>
        public void UpdateTaskProgress(int progressValue, string statusText)
        {
            //there may not be a shared progress bar on the status bar
            if (mStatusBar.Panels.Exists(StruCad.Constants.StatusBar.SharedProgressbarPanel))
            {
                if (progressValue >= 0)
                {
                    mStatusBar.Panels[StruCad.Constants.StatusBar.SharedProgressbarPanel].ProgressBarInfo.Value = progressValue;
                }
            }

            if (statusText != null)
            {
                UpdateStatusBar(statusText);
            }
        }

        /// <summary>
        /// While a timed message is pending, the saved pre-task text is not restored, and the timed
        /// message is cleared later by the timer tick.
        /// </summary>
        public void TaskEnded()
        {
            if (!mStatusTimer.Enabled)
            {
                //the program is NOT waiting for a timed message to dispaly so restore 
                //the status bar to the reset pre-task value
                UpdateStatusBar(mPreviousStatusBarText);
            }

            //there may not be a shared progress bar on the status bar
            if (mStatusBar.Panels.Exists(StruCad.Constants.StatusBar.SharedProgressbarPanel))
            {
                mStatusBar.Panels[StruCad.Constants.StatusBar.SharedProgressbarPanel].Visible = false;
            }
        }

        /// <summary>
        /// UpdateStatusBar must run first, because it clears mTimedStatusMessage and stops the
        /// timer; the message and timer are set only after that.
        /// </summary>
        public void UpdateTaskTimedMessage(string statusText, int interval)
        {
            UpdateStatusBar(statusText);

            mTimedStatusMessage = statusText;

            mStatusTimer.Enabled = true;
            // The caller's interval in milliseconds replaces the designer default of 5000.
            mStatusTimer.Interval = interval;
            mStatusTimer.Start();
        }
        #endregion

        /// <summary>
        /// Lets a host window show this form's status bar inside another control. Layout is
        /// suspended during the move.
        /// </summary>
        public void ReparentStatusBar(Control parent)
        {
            mStatusBar.SuspendLayout();
            mStatusBar.Parent = parent;
            mStatusBar.ResumeLayout();
        }

        public void SetStatusBarVisible(bool visible)
        {
            mStatusBar.Visible = visible;
        }

        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        private void InitializeComponent()
        {
            this.components = new System.ComponentModel.Container();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel1 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            Infragistics.Win.UltraWinStatusBar.UltraStatusPanel ultraStatusPanel2 = new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel();
            this.mStatusTimer = new System.Windows.Forms.Timer(this.components);
            this.mStatusBar = new ACUltraStatusBar();
            this.SuspendLayout();

            this.mStatusTimer.Interval = 5000;
            this.mStatusTimer.Tick += new System.EventHandler(this.StatusTimer_Tick);

            this.mStatusBar.Font = new System.Drawing.Font("Segoe UI", 8.25F, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, ((byte)(0)));
            this.mStatusBar.Location = new System.Drawing.Point(1, 240);
            this.mStatusBar.Name = "mStatusBar";
            this.mStatusBar.Padding = new Infragistics.Win.UltraWinStatusBar.UIElementMargins(0, 0, 0, 0);
            ultraStatusPanel1.Key = "MainTextPanel";
            ultraStatusPanel1.MinWidth = 0;
            ultraStatusPanel1.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Fixed;
            ultraStatusPanel2.Key = "ChildTextPanel";
            ultraStatusPanel2.MinWidth = 0;
            ultraStatusPanel2.SizingMode = Infragistics.Win.UltraWinStatusBar.PanelSizingMode.Spring;
            this.mStatusBar.Panels.AddRange(new Infragistics.Win.UltraWinStatusBar.UltraStatusPanel[] {
            ultraStatusPanel1,
            ultraStatusPanel2});
            this.mStatusBar.Size = new System.Drawing.Size(282, 23);
            this.mStatusBar.TabIndex = 15;
            this.mStatusBar.ViewStyle = Infragistics.Win.UltraWinStatusBar.ViewStyle.Office2007;

            this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.ClientSize = new System.Drawing.Size(284, 264);
            this.Controls.Add(this.mStatusBar);
            this.Name = "BaseApplicationForm";
            this.Text = "BaseApplicationForm";
            this.FormClosed += new System.Windows.Forms.FormClosedEventHandler(this.BaseApplicationForm_FormClosed);
            this.ResumeLayout(false);
        }

        #region protected

        protected ACUltraStatusBar mStatusBar;
        protected System.Windows.Forms.Timer mStatusTimer;

        protected string mTimedStatusMessage = string.Empty;
        #endregion

        #region private

        private string mPreviousStatusBarText = string.Empty;
        private string mTextPanelKey = StruCad.Constants.StatusBar.ChildTextPanel;
        private System.ComponentModel.IContainer components = null;

        #endregion
    }
}
