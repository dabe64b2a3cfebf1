using System;
using System.Drawing;
using System.Windows.Forms;
using System.ComponentModel;
using System.Drawing.Imaging;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.ViewPoints;
using TALLENEX.Shared.Clash;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.Controls.BaseControls;
using System.Collections.Generic;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Imports;
using Infragistics.Win.UltraWinTree;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Infragistics.Win.UltraWinSchedule;
using Infragistics.Win.UltraWinDataSource;
using System.Collections;
using Infragistics.Win.UltraWinTabControl;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        #region Public Variables
        /// <summary>
        /// Specifies a global variable as to whether the CAD views should be animated or not
        /// </summary>
        public static bool AnimateViews = Core.Properties.StruWalkerSettings.Default.CadViewAnimation;

        /// <summary>
        /// Event raised when the model is changed 
        /// </summary>
        public event EventHandler CurrentModelChanged
        {
            // CurrentModelChanged has no backing event of its own; handlers are stored in mCurrentModelChangedHandlers,
            // which UpdateModel raises.
            add { mCurrentModelChangedHandlers += value; }
            remove { mCurrentModelChangedHandlers -= value; }
        }
        #endregion

        #region Helper Methods

        /// <summary>
        /// Set the drag effect when an item or set of items are dragged onto the control
        /// </summary>
        private void StruWalkerControl_DragEnter(object sender, DragEventArgs e)
        {
            // Only file drops are accepted here; for any other data Effect is left as it was.
            if (e.Data.GetDataPresent(DataFormats.FileDrop, false))
                e.Effect = DragDropEffects.All;
        }

        /// <summary>
        /// Processes the dropping of files containing one or more models from Windows explorer, or other external sources
        /// </summary>
        private void StruWalkerControl_DragDrop(object sender, DragEventArgs e)
        {
            //Retrieve the list of files to open
            string[] filesToOpen = e.Data.GetData(DataFormats.FileDrop) as string[];

            // GetData returns null when the drop holds no file list, so nothing is loaded.
            if (filesToOpen != null)
            {
                //Check if Ctrl key is pressed along with the drag-drop.
                bool importModel = (e.KeyState & 8) != 0;
                //Open the files
                LoadDocuments(filesToOpen, importModel, false, false);
            }
        }

        /// <summary>
        /// Handles display of relevant cursor when Crtl is pressed over the StruWalkerControl
        /// If combining models then copy, otherwise loading new model and move
        /// </summary>
        private void StruWalkerControl_DragOver(object sender, DragEventArgs e)
        {
            // Bit 8 of KeyState is the Ctrl key. With Ctrl held the files are imported into the
            // current model, so the copy cursor is shown; without it they replace it, so the move
            // cursor is shown.
            bool importModel = (e.KeyState & 8) != 0;
            if (importModel)
                e.Effect = DragDropEffects.Copy;
            else
                e.Effect = DragDropEffects.Move;
        }

        /// <summary>
        /// Compresses the captured video from TempPath into OutputPath by running the external
        /// compressor in a modal progress form.
        /// </summary>
        private void View3DControl_DoCompressVideoEvent(object sender, CompressVideoEventArgs e)
        {
            //Build the arguments for the compression command
            string argument = VideoCompressor.GetCompressVideoArguments(e.VideoCaptureSettings.TempPath, e.VideoCaptureSettings.OutputPath, e.VideoCaptureSettings.BitRate);

            //Run the compression in a command line progress form
            using (CommandLineProgressForm commandLineProgressForm =
                new CommandLineProgressForm(VideoCompressor.CompressVideoExecutablePath, argument, StruCadSystemStrings.CompressVideoConvertCaption) { Text = StruCadSystemStrings.CompressingVideoCaption })
            {
                //Show the details of the command
                commandLineProgressForm.ShowDetails = true;

                //Close the form as soon as the compression completes
                commandLineProgressForm.CloseAfterCompletion = true;

                // CloseAfterCompletion lets ShowDialog return as soon as the command ends. The
                // completion message below is only shown when the run succeeded.
                commandLineProgressForm.ShowDialog(this);

                //Tell the user where the video was written
                if (commandLineProgressForm.CompletedSuccessfully)
                {
                    MessageBox.Show(this, StruCadSystemStrings.VideoCaptureEndedText + e.VideoCaptureSettings.OutputPath, StruCadSystemStrings.VideoCaptureEndedCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
                }
            }
        }

        /// <summary>
        /// The field is assigned before ShowDialog, so a repeated start event while the dialog is
        /// open does not open a second form.
        /// </summary>
        private void View3DControl_VideoCaptureStarted(object sender, EventArgs e)
        {
            if (mVideoRecordingProgressForm == null)
            {
                mVideoRecordingProgressForm = new ProgressForm(StruCadSystemStrings.VideoRecordingCaption, StruCadSystemStrings.RecordingProgressCaption, 100, false);
                {
                    mVideoRecordingProgressForm.ProgressPicture = StruCadImages.VIDEOCAMERA48;
                    mVideoRecordingProgressForm.ProgressMinimum = 0;
                    // ShowDialog blocks this handler until VideoCaptureFinished closes and clears
                    // the form.
                    mVideoRecordingProgressForm.ShowDialog(this); 
                }
            }
        }
        /// <summary>
        /// Closes and disposes the recording dialog, then clears the field so the next capture can
        /// open a new one.
        /// </summary>
        private void View3DControl_VideoCaptureFinished(object sender, CompressVideoEventArgs e)
        {
            if (mVideoRecordingProgressForm != null)
            {
                mVideoRecordingProgressForm.Close();
                mVideoRecordingProgressForm.Dispose();
                mVideoRecordingProgressForm = null;
            }
            // The compression handler reads TempPath and shows this same message itself after a
            // successful run. Here it is shown only when TempPath is null.
            if (e.VideoCaptureSettings.TempPath == null)
            {
                MessageBox.Show(this, StruCadSystemStrings.VideoCaptureEndedText + e.VideoCaptureSettings.OutputPath, StruCadSystemStrings.VideoCaptureEndedCaption, MessageBoxButtons.OK, MessageBoxIcon.Asterisk);
            }
        }

        /// <summary>
        /// Detects if mouse is hovered over any of the clash result texts stored. This allows to highlight them when redrawn
        /// </summary>
        private void View3DControl_MouseMove(object sender, MouseEventArgs e)
        {
            bool isSettingCursorToIBeam = false;
            // Cleared on every move, so MouseDown only opens an editor while the pointer is over a
            // label.
            mSelectedClashResult = null;
            //Only look for clash result labels while the Shift key is not pressed
            if ((User32_DLL.GetKeyState(User32_DLL.VK_SHIFT) >= 0))
            {
                IEnumerable<ClashJob> activeJobs = mStruWalkerDocument.ClashJobs.Where(job => job.Active);
                //If Results are Visible, and 1 or more jobs are Active
                if (DisplayClashes && DisplayClashResultLabels && activeJobs.Count() > 0)
                {
                    // Results with an empty note draw no label, so they cannot be hit.
                    IEnumerable<ClashResult> visibleResults = from job in activeJobs
                                                              from result in job.Results
                                                              where result.Visible && (result.Notes != string.Empty)
                                                              select result;

                    // The first label containing the pointer wins; overlapping labels further on
                    // are never selected.
                    foreach (ClashResult result in visibleResults)
                    {
                        Rectangle clashLabelRectangle = result.GetClashResultTextRectangle(mView3DControl);
                        if (clashLabelRectangle.Contains(e.Location))
                        {
                            mSelectedClashResult = result;
                            isSettingCursorToIBeam = true;
                            break;
                        }
                    }
                }
            }
            if (isSettingCursorToIBeam)
            {
                mView3DControl.Cursor = Cursors.IBeam;
            }
            else
            {
                // Restores the active tool's cursor once the pointer leaves a label.
                mView3DControl.Cursor = mView3DControl.CurrentUserTool.ToolCursor;
            }
        }

        /// <summary>
        /// If the mouse is over any rectange, the user would be able to edit it
        /// </summary>
        private void View3DControl_MouseDown(object sender, MouseEventArgs e)
        {
            if (mSelectedClashResult != null)
            {
                EditClashResultText(mSelectedClashResult);
            }
            // Redraws even when no label was hit, so hover highlighting stays current.
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Save the note for the clash result and redraw the control
        /// </summary>
        private void ClashEditControl_FinishEditEvent(object sender, EventArgs e)
        {
            FinishEditClashResultText(true);
        }

        /// <summary>
        /// Close the control popUp form and redraw the control
        /// </summary>
        private void ClashEditControl_CancelEditEvent(object sender, EventArgs e)
        {
            FinishEditClashResultText(false);
        }

        /// <summary>
        /// Save the current 3D Document on a seperate thread
        /// </summary>
        private void SaveWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            // Argument order is fixed: document, byte, path, camera. A different order throws
            // InvalidCastException, and an argument that is not a List<object> saves nothing.
            List<object> arguments = e.Argument as List<object>;
            if (arguments != null)
            {
                SaveModelInBackground((StruWalkerDocument)arguments[0],
                                      (byte)arguments[1],
                                      (string)arguments[2],
                                      (Camera)arguments[3]);
            }
        }

        /// <summary>
        /// Handle Property Changed of StruWalker Settings.
        /// </summary>
        private void Settings_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            // The name must match the setting exactly; changes to other settings are ignored.
            if (e.PropertyName == "CadViewAnimation")
            {
                // Keeps the static flag on both controls in step with the stored setting.
                StruWalkerControl.AnimateViews = View3DControl.AnimateViews = Core.Properties.StruWalkerSettings.Default.CadViewAnimation;
            }
        }
        #endregion

        #region Public Methods
        /// <summary>
        /// Handle any key down that have not gone through the ViewportControl
        /// e.g. F5 for reporting an issue
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
            // F5 is consumed here and never reaches base.OnKeyDown. It is dropped when the parent
            // form does not implement IStruWalkerFormInterface.
            if (e.KeyCode == Keys.F5)
            {
                if (ParentForm is IStruWalkerFormInterface)
                    (ParentForm as IStruWalkerFormInterface).KeyDown(Keys.F5);
            }
            else
                base.OnKeyDown(e);
        }

        #endregion

        #region Shared Methods
        /// <summary>
        /// Redraws the view, raises CurrentModelChanged and flags that changes were made
        /// </summary>
        public void UpdateModel()
        {
            if (mView3DControl != null)
            {
                mView3DControl.Invalidate();
            }

            // mCurrentModelChangedHandlers is null when no handler is subscribed.
            if (mCurrentModelChangedHandlers != null)
                mCurrentModelChangedHandlers(this, new EventArgs());

            // Set even when there is no view to redraw.
            ChangesMade = true;
        }

        #endregion

        #region Component Designer generated code
        /// <summary> 
        /// Clean up any resources being used.
        /// </summary>
        /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
        protected override void Dispose(bool disposing)
        {
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        /// <summary> 
        /// Required method for Designer support - do not modify 
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(StruWalkerControl));
            this.SuspendLayout();
            // 
            // StruWalkerControl
            // 
            this.AllowDrop = true;
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.BackColor = System.Drawing.SystemColors.Control;
            this.Name = "StruWalkerControl";
            this.DragOver += new System.Windows.Forms.DragEventHandler(this.StruWalkerControl_DragOver);
            this.DragDrop += new System.Windows.Forms.DragEventHandler(this.StruWalkerControl_DragDrop);
            this.DragEnter += new System.Windows.Forms.DragEventHandler(this.StruWalkerControl_DragEnter);
            this.ResumeLayout(false);
        }
        #endregion

        #region CTOR
        /// <summary>
        /// Determines whether exceptions thrown in the developer mode will be handled or not.
        /// </summary>
        public static bool DeveloperMode = false;

        /// <summary>
        /// Mode in which StruWalker is being used
        /// </summary>
        public enum StruWalkerMode
        {
            /// <summary>
            /// Standard Mode - Any model or steel drawing loaded or created while not requesting for a file to open will be placed in a StruWalker document window
            /// </summary>
            Standalone,

            /// <summary>
            /// With StruCad - While sketchingm lazy loading of models, etc.
            /// </summary>
            StruCad,

            /// <summary>
            /// Specified to disable some features like sketching
            /// </summary>
            StruMIS,

            /// <summary>
            /// Embedded Mode - Where models shouldn't automatically load as full model upon startup
            /// </summary>
            Embedded,

            /// <summary>
            /// Embedded into a console application
            /// </summary>
            EmbeddedConsole,
        }

        /// <summary>
        /// Settings for the model display style
        /// </summary>
        public enum DisplayState
        {
            Hidden,
            Edges,
            Faces,
            EdgesAndFaces,
        };

        /// <summary>
        /// Which selection mode to use in StruWalker
        /// </summary>
        public enum SelectionMode
        {
            Part,
            Assembly,
            TopAssembly
        };

        public enum DrawingType
        {
            Shaft,
            Fabrication,
            Fitting,
            Assembly
        };

        private static readonly byte EntityXRayFaceTransparency = 12;
        private static readonly byte EntityXRayEdgeTransparency = 80;

        #endregion
    }

    /// <summary>
    /// Event raised as part of the setting of an Annotation as the current annotation
    /// </summary>
    public class AnnotationEventArgs : EventArgs
    {
        public AnnotationEventArgs(Annotation annotation)
        {
            mAnnotation = annotation;
        }

        private Annotation mAnnotation;
        public Annotation Annotation
        {
            get { return mAnnotation; }
        }
    }

    /// <summary>
    /// Event raised as part of the inserting of a MarkUp.
    /// Has a string value as a MarkUpText Entity is added.
    /// </summary>
    public class MarkUpEventArgs : EventArgs
    {
        #region CTOR
        public MarkUpEventArgs(MarkUp markUp)
        {
            mMarkUp = markUp;
        }
        #endregion

        private MarkUp mMarkUp;
        public MarkUp MarkUp
        {
            get { return mMarkUp; }
        }

        private string mMarkUpText;
        public string MarkUpText
        {
            get { return mMarkUpText; }
            set { mMarkUpText = value; }
        }

        public System.Drawing.Font mTextFont;
        public System.Drawing.Font MarkUpFont
        {
            get { return mTextFont; }
            set { mTextFont = value; }
        }
    }

    /// <summary>
    /// Event raised as part of the inserting of a Markup shape.
    /// Let's the StruCadCadControl know whether a SH(Shape Line), RC(Rectangle), or CR(Cloud + Revision) is been drawn.
    /// </summary>
    public class MarkUpShapeEventArgs : EventArgs
    {
        #region CTOR
        /// <summary>
        /// The parameter has the same name as the field, so the field is written through this.
        /// </summary>
        public MarkUpShapeEventArgs(int mShapeType, string shapeName) 
        {
            this.mShapeType = mShapeType;
            mShapeName = shapeName;
        }
        #endregion

        private int mShapeType;
        public int ShapeType
        {
            get { return mShapeType; }
        }

        private string mShapeName;
        public string ShapeName
        {
            get { return mShapeName; }
        }
    }
    
    /// <summary>
    /// Event raised when a Schedule Task has been created
    /// </summary>
    public class TaskEventArgs : EventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="task">The Task for which this event is being raised</param>
        public TaskEventArgs(Infragistics.Win.UltraWinSchedule.Task task)
        {
            mTask = task;
        }

        private Infragistics.Win.UltraWinSchedule.Task mTask;
        /// <summary>
        /// The Task for which this event is being raised
        /// </summary>
        public Infragistics.Win.UltraWinSchedule.Task Task
        {
            get { return mTask; }
        }
    }

    /// <summary>
    /// Event raised when a file is going to be opened or has just been opened in StruWalker
    /// </summary>
    public class LoadFileEventArgs : EventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="filePath">The path of the file being opened or having been opened</param>
        public LoadFileEventArgs(string filePath)
        {
            mFilePath = filePath;
        }

        private string mFilePath;
        /// <summary>
        /// The path of the file being opened or having been opened
        /// </summary>
        public string FilePath
        {
            get { return mFilePath; }
        }
    }

    /// <summary>
    /// Event raised when a clash result is being edited
    /// </summary>
    public class ClashResultEventArgs : EventArgs
    {
        /// <summary>
        /// CTOR
        /// </summary>
        /// <param name="result">The clash result being preapred or being edited</param>
        public ClashResultEventArgs(ClashResult result)
        {
            mResult = result;
        }

        private ClashResult mResult;
        /// <summary>
        /// The clash result being preapred or being edited
        /// </summary>
        public ClashResult ClashResult
        {
            get { return mResult; }
        }
    }

    public class ModelImportCompleteEventArgs : EventArgs
    {
        public ModelImportCompleteEventArgs(StruWalkerDocument importedDocument)
        {
            mImportedDocument = importedDocument;
        }

        private StruWalkerDocument mImportedDocument;
        /// <summary>
        ///  The StruWalker document that was imported
        /// </summary>
        public StruWalkerDocument ImportedDocument
        {
            get { return mImportedDocument; }
        }
    }
}
