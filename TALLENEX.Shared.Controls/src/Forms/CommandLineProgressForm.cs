using System;
using System.Windows.Forms;
using Infragistics.Win.UltraWinTabControl;
using Infragistics.Win.UltraWinTabbedMdi;
using Infragistics.Win;
using System.Drawing;
using TALLENEX.Shared.StruCad;
using System.Diagnostics;
using System.Threading;

namespace TALLENEX.Shared.Controls.Forms
{
	/// <summary>
	/// Shows the output of a command line process whilst it executes, and provides progress UI.
	/// </summary>
	public class CommandLineProgressForm : BaseForm
	{
		/// <summary>
		/// A Windows Forms timer ticks on the UI thread, so Timer_Tick can update controls without
		/// Invoke.
		/// </summary>
		private System.Windows.Forms.Timer mTimer = new System.Windows.Forms.Timer();
		private string mExecutable;
		private string mArguments;
		private string mWorkingDir;
		private Process mCommandLineProcess;
		private string mCommandLine = string.Empty;
		/// <summary>
		/// Filled by the process reader threads and drained by Timer_Tick; every access holds
		/// mOutputTextLock.
		/// </summary>
		private string mOutputTextQueue = string.Empty;
		private readonly object mOutputTextLock = new object();
		private ACSpinningProgress mProgress;
		private ACRichTextBox mTextBox;
		private ACUltraButton mOkButton;
		private ACUltraButton mEndProcessButton;
		private ACUltraButton mShowDetailsButton;
		private ACUltraLabel mMessageLabel;

		/// <summary>
		/// If the process has completed successfully, this flag will be true. It is false if the process has not exited,
		/// or if it crashed (returned a non zero exit code, see Process.ExitCode).
		/// </summary>
		private bool mCompletedSuccessfully = false;

		/// <summary>
		/// If true the details of the process (the captured console output) will be displayed.
		/// </summary>
		private bool mShowDetails = false;

		/// <summary>
		/// If true the form will close after the process has completed and if it's exit code is zero.
		/// </summary>
		private bool mCloseAfterCompletion = false;

		/// <summary> 
		/// Required designer variable.
		/// </summary>
		private System.ComponentModel.IContainer components = null;

		/// <summary>
		/// Create a command-line progress form.
		/// </summary>
		/// <param name="executable">Exectutable to execute.</param>
		/// <param name="arguments">Command-line arguments to pass to the executable.</param>
		/// <param name="message">Message to display in the UI whilst the process executes.</param>
		public CommandLineProgressForm(string executable, string arguments, string message)
		{
			InitializeComponent();
			// Sizes the form to the collapsed layout before it is first shown.
			UpdateShowDetails();

			mExecutable = executable;
			mArguments = arguments;			
			mMessageLabel.Text = message;
		}

		/// <summary>
		/// Create a command-line progress form.
		/// </summary>
		/// <param name="executable">Exectutable to execute.</param>
		/// <param name="arguments">Command-line arguments to pass to the executable.</param>
		/// <param name="message">Message to display in the UI whilst the process executes.</param>
		/// <param name="showScrollbar">Whether or not to show the scroll-bar on the 'details' text box</param>
		/// <see cref="ShowDetails"/>
		public CommandLineProgressForm(string executable, string arguments, string message, bool showScrollbar) : this(executable, arguments, message)
		{
			if (showScrollbar)
			{
				mTextBox.ScrollBars = RichTextBoxScrollBars.ForcedVertical;
			}
		}

		public CommandLineProgressForm(string executable, string arguments, string workingDirectory, string message) : this(executable, arguments, message)
		{
            mWorkingDir = workingDirectory;
		}
		public CommandLineProgressForm(string executable, string arguments, string workingDirectory, string message, bool showScrollbar) : this(executable, arguments, message, showScrollbar)
		{
			mWorkingDir = workingDirectory;
		}
		/// <summary>
		/// If the process has completed successfully, this flag will be true. It is false if the process has not exited,
		/// or if it crashed (returned a non zero exit code, see Process.ExitCode).
		/// </summary>
		public bool CompletedSuccessfully
		{
			get
			{
				return mCompletedSuccessfully;
			}
		}

		/// <summary>
		/// Get the output of the process (text from the console).
		/// </summary>
		public string OutputText
		{
			get
			{
				// Holds only what Timer_Tick has appended so far; text still waiting in
				// mOutputTextQueue is not included.
				return mTextBox.Text;
			}
		}

		/// <summary>
		/// If true the details of the process (the captured console output) will be displayed.
		/// </summary>
		public bool ShowDetails
		{
			get
			{
				return mShowDetails;
			}
			set
			{
				mShowDetails = value;
				UpdateShowDetails();
			}
		}

		/// <summary>
		/// If true the form will close after the process has completed and if it's exit code is zero.
		/// </summary>
		public bool CloseAfterCompletion
		{
			get
			{
				return mCloseAfterCompletion;
			}
			set
			{
				mCloseAfterCompletion = value;
			}
		}

		protected override void OnLoad(EventArgs e)
		{
			base.OnLoad (e);
			// Enabled by Timer_Tick once the process has exited.
			mOkButton.Enabled = false;

			// Setup the command-line process
			
			mCommandLineProcess = new Process();

			mCommandLineProcess.StartInfo.FileName = mExecutable;
			mCommandLineProcess.StartInfo.Arguments = mArguments;
			mCommandLineProcess.StartInfo.WorkingDirectory = mWorkingDir;

			// Redirecting standard output and error requires UseShellExecute to be false.
			mCommandLineProcess.StartInfo.UseShellExecute = false;
			mCommandLineProcess.StartInfo.CreateNoWindow = true;
			mCommandLineProcess.StartInfo.RedirectStandardError = true;
			mCommandLineProcess.StartInfo.RedirectStandardOutput = true;

			mCommandLineProcess.OutputDataReceived += new DataReceivedEventHandler(CommandLineProcess_OutputDataReceived);
			mCommandLineProcess.ErrorDataReceived += new DataReceivedEventHandler(CommandLineProcess_ErrorDataReceived);

           
			try
			{
                mCommandLineProcess.Start();

				// Asynchronous reads can only begin after Start; the Data handlers then run on
				// thread-pool threads.
				mCommandLineProcess.BeginErrorReadLine();
				mCommandLineProcess.BeginOutputReadLine();

				mTimer.Tick += new EventHandler(Timer_Tick);
				// Output is shown in batches, and exit is noticed, at most every half second.
				mTimer.Interval = 500;
				mTimer.Start();
			}
			catch (System.ComponentModel.Win32Exception)
			{
				// Cleared before Close so OnClosing skips HasExited, which throws for a process
				// that never started.
				mCommandLineProcess = null;
				Close();
				MessageBox.Show(StruCadSystemStrings.ExecutableNotFoundCaption+ " " + mExecutable, StruCadSystemStrings.ErrorCaption, MessageBoxButtons.OK, MessageBoxIcon.Error);
			}
		}

		protected override void OnClosing(System.ComponentModel.CancelEventArgs e)
		{
			base.OnClosing (e);
			// While the process runs, closing is always cancelled, even if the user agrees to end
			// it. The form stays open so the final output and the OK button appear.
			if (!e.Cancel)
			{
				if (mCommandLineProcess != null && !mCommandLineProcess.HasExited)
				{
					AskToEndProcess();
					e.Cancel = true;
				}
			}
		}

		/// <summary>
		/// Prompts the user to see if they want to end the process. If yes, the process is terminated.
		/// </summary>
		/// <returns></returns>
		private bool AskToEndProcess()
		{
			// Returns true when the user confirms, even if the process had already exited.
			if (MessageBox.Show(StruCadSystemStrings.FeedbackFormCancelWarningCaption, StruCadSystemStrings.StruCadWarningCaption, MessageBoxButtons.YesNo, MessageBoxIcon.Warning) == DialogResult.Yes)
			{
				// Checked again because the process may exit while the message box is open.
				if (mCommandLineProcess != null && !mCommandLineProcess.HasExited)
				{
					mCommandLineProcess.Kill();
					mEndProcessButton.Enabled = false;
				}

				return true;
			}
			return false;
		}

		public void UpdateShowDetails()
		{
			if (mShowDetails)
			{
				mTextBox.Visible = true;
				mShowDetailsButton.Text = StruCadSystemStrings.HideDetailsCaption;
				// The expanded form extends 400 pixels below the details button, the collapsed one
				// 40; for a button bottom of 60 that gives heights of 460 and 100.
				this.Height = mShowDetailsButton.Bottom + 400;
			}
			else
			{
				mTextBox.Visible = false;
				mShowDetailsButton.Text = StruCadSystemStrings.ShowDetailsCaption;
				this.Height = mShowDetailsButton.Bottom + 40;
			}
		}

		private void Timer_Tick(object sender, EventArgs e)
		{
			// Exit is detected by polling here rather than through the Exited event.
			if (mCommandLineProcess != null && mCommandLineProcess.HasExited)
			{
				// Waits until the redirected output has been fully delivered to the queue.
				mCommandLineProcess.WaitForExit();
				mOkButton.Enabled = true;
				mEndProcessButton.Enabled = false;
				mProgress.Enabled = false;
				mProgress.Visible = false;
				mTimer.Stop();

				// A non-zero exit code, including one from a killed process, leaves
				// CompletedSuccessfully false.
				if (mCommandLineProcess.ExitCode == 0)
				{
					mCompletedSuccessfully = true;

					if (mCloseAfterCompletion)
					{
						// This close passes OnClosing because HasExited is now true.
						Close();
					}
				}
			}

			// Append any new text to the textbox in a thread-safe manner (using lock).

			lock(mOutputTextLock)
			{
				if (mOutputTextQueue != string.Empty)
				{
					mTextBox.AppendText(mOutputTextQueue);
					mOutputTextQueue = string.Empty;

					// Scroll to the last line, so you can see what process is doing.
					mTextBox.SelectionStart = mTextBox.Text.Length;
					// The caret always moves to the end, but scrolling is only done while the text
					// box is visible.
					if (mShowDetails)
					{
						mTextBox.ScrollToCaret();
					}
				}
			}
		}

		private void CommandLineProcess_OutputDataReceived(object sender, DataReceivedEventArgs e)
		{
			lock(mOutputTextLock)
			{
				// At end of stream e.Data is null, which concatenates as an empty string, so an
				// extra blank line is queued.
				mOutputTextQueue += e.Data + Environment.NewLine;
			}
		}

		private void CommandLineProcess_ErrorDataReceived(object sender, DataReceivedEventArgs e)
		{
			lock(mOutputTextLock)
			{
				// Error lines share the same queue, so they are interleaved with standard output
				// in arrival order.
				mOutputTextQueue += e.Data + Environment.NewLine;
			}
		}

		private void EndProcessButton_Click(object sender, EventArgs e)
		{
			AskToEndProcess();
		}

		private void ShowDetailsButton_Click(object sender, EventArgs e)
		{
			// Toggle the displayed mode.
			ShowDetails = !ShowDetails;
		}

		/// <summary> 
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose( bool disposing )
		{
			if( disposing )
			{
				if(components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose( disposing );
		}

		#region Windows Form Designer generated code
		
		/// <summary>
		/// Required method for Designer support - do not modify 
		/// the contents of this method with the code editor.
		/// </summary>
		private void InitializeComponent()
		{
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(CommandLineProgressForm));
			Infragistics.Win.Appearance appearance1 = new Infragistics.Win.Appearance();
			this.mProgress = new TALLENEX.Shared.Controls.Forms.ACSpinningProgress();
			this.mTextBox = new TALLENEX.Shared.Controls.Forms.ACRichTextBox();
			this.mOkButton = new TALLENEX.Shared.Controls.ACUltraButton();
			this.mEndProcessButton = new TALLENEX.Shared.Controls.ACUltraButton();
			this.mShowDetailsButton = new TALLENEX.Shared.Controls.ACUltraButton();
			this.mMessageLabel = new TALLENEX.Shared.Controls.ACUltraLabel();
			this.SuspendLayout();
			// 
			// mProgress
			// 
			this.mProgress.ActiveSegmentColour = System.Drawing.Color.FromArgb(((int)(((byte)(51)))), ((int)(((byte)(153)))), ((int)(((byte)(255)))));
			this.mProgress.AutoIncrementFrequency = 100;
			this.mProgress.BackColor = System.Drawing.Color.Transparent;
			this.mProgress.BehindTransistionSegmentIsActive = false;
			resources.ApplyResources(this.mProgress, "mProgress");
			this.mProgress.Name = "mProgress";
			this.mProgress.TransistionSegment = 6;
			this.mProgress.TransistionSegmentColour = System.Drawing.Color.LightBlue;
			// 
			// mTextBox
			// 
			this.mTextBox.AcceptsTab = true;
			resources.ApplyResources(this.mTextBox, "mTextBox");
			this.mTextBox.BindingColumnName = "";
			this.mTextBox.Name = "mTextBox";
			this.mTextBox.ReadOnly = true;
			this.mTextBox.Transparent = false;
			// 
			// mOkButton
			// 
			resources.ApplyResources(this.mOkButton, "mOkButton");
			this.mOkButton.DialogResult = System.Windows.Forms.DialogResult.OK;
			this.mOkButton.Name = "mOkButton";
			this.mOkButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			// 
			// mEndProcessButton
			// 
			resources.ApplyResources(this.mEndProcessButton, "mEndProcessButton");
			this.mEndProcessButton.Name = "mEndProcessButton";
			this.mEndProcessButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mEndProcessButton.Click += new System.EventHandler(this.EndProcessButton_Click);
			// 
			// mShowDetailsButton
			// 
			resources.ApplyResources(this.mShowDetailsButton, "mShowDetailsButton");
			this.mShowDetailsButton.Name = "mShowDetailsButton";
			this.mShowDetailsButton.UseHotTracking = Infragistics.Win.DefaultableBoolean.True;
			this.mShowDetailsButton.Click += new System.EventHandler(this.ShowDetailsButton_Click);
			// 
			// mMessageLabel
			// 
			resources.ApplyResources(this.mMessageLabel, "mMessageLabel");
			appearance1.BackColor = System.Drawing.Color.Transparent;
			resources.ApplyResources(appearance1.FontData, "appearance1.FontData");
			resources.ApplyResources(appearance1, "appearance1");
			appearance1.ForceApplyResources = "FontData|";
			this.mMessageLabel.Appearance = appearance1;
			this.mMessageLabel.Name = "mMessageLabel";
			// 
			// CommandLineProgressForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
			this.Controls.Add(this.mMessageLabel);
			this.Controls.Add(this.mShowDetailsButton);
			this.Controls.Add(this.mEndProcessButton);
			this.Controls.Add(this.mOkButton);
			this.Controls.Add(this.mTextBox);
			this.Controls.Add(this.mProgress);
			this.Name = "CommandLineProgressForm";
			this.ResumeLayout(false);
		}
		#endregion
	}
}
