/*
 * Exposes the control's events, switches it into and out of a borderless full-screen host form,
 * builds clash and centre-of-gravity textures, and starts background CAD model imports. Each
 * LoadDocumentFrom method first calls CreateView3DControl and then builds an importer for its
 * format. It calls PrepareAsynchronousModelLoad, which may unload the current model and hooks
 * progress and completion handlers. It then starts the importer's asynchronous read and, if asked,
 * pumps messages until the worker is done. The OpenDWG path is the exception when the document
 * already holds models: it stores its arguments, activates a pick-plane tool, and finishes the
 * import in PlaneTool_PlanePicked with the picked plane.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System. 
Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Threading;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.StruCad;
using Font = System.Drawing.Font;
using Rectangle = System.Drawing.Rectangle;
using BIMConnect;
using System.Xml.Serialization;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// The main control for the stru walker application
    /// </summary>
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        #region "Public Events"

        /// <summary>
        /// Each event here uses explicit add and remove accessors that combine subscribers into a
        /// matching private multicast delegate field, so code that raises an event invokes that
        /// field rather than the event itself.
        /// </summary>
        public event EventHandler SelectionChangedEvent { add { mSelectionChangedHandlers += value; } remove { mSelectionChangedHandlers -= value; } }

        public event EventHandler ModelChanged { add { mModelChangedHandlers += value; } remove { mModelChangedHandlers -= value; } }

        public event EventHandler ModelLoadFailed { add { mModelLoadFailedHandlers += value; } remove { mModelLoadFailedHandlers -= value; } }

        public event EventHandler<AnnotationEventArgs> AnnotationAdded { add { mAnnotationAddedHandlers += value; } remove { mAnnotationAddedHandlers -= value; } }
        public event EventHandler<AnnotationEventArgs> AnnotationRemoved { add { mAnnotationRemovedHandlers += value; } remove { mAnnotationRemovedHandlers -= value; } }
        public event EventHandler<AnnotationEventArgs> AnnotationChanged { add { mAnnotationChangedHandlers += value; } remove { mAnnotationChangedHandlers -= value; } }

        public event EventHandler AnnotationTranslationsChanged { add { mAnnotationTranslationsChangedHandlers += value; } remove { mAnnotationTranslationsChangedHandlers -= value; } }

        public event EventHandler<MarkUpEventArgs> MarkUpAdded { add { mMarkUpAddedHandlers += value; } remove { mMarkUpAddedHandlers -= value; } }
        public event EventHandler<MarkUpEventArgs> MarkUpRemoved { add { mMarkUpRemovedHandlers += value; } remove { mMarkUpRemovedHandlers -= value; } }
        public event EventHandler<MarkUpEventArgs> MarkUpChanged { add { mMarkUpChangedHandlers += value; } remove { mMarkUpChangedHandlers -= value; } }
        public event EventHandler<MarkUpEventArgs> OnMarkUpCompleted { add { mMarkUpCompletedHandlers += value; } remove { mMarkUpCompletedHandlers -= value; } }
        public event EventHandler<MarkUpEventArgs> OnRedLineDeleted { add { mRedLineDeletedHandlers += value; } remove { mRedLineDeletedHandlers -= value; } }

        public event EventHandler<MarkUpEventArgs> MarkUpTextChanged { add { mMarkUpTextChangedHandlers += value; } remove { mMarkUpTextChangedHandlers -= value; } }

        public event EventHandler UnitsChanged { add { mUnitsChangedHandlers += value; } remove { mUnitsChangedHandlers -= value; } }

        public event EventHandler DocumentImported { add { mDocumentImportedHandlers += value; } remove { mDocumentImportedHandlers -= value; } }

        public event EventHandler<TaskEventArgs> TaskUpdated { add { mTaskUpdatedHandlers += value; } remove { mTaskUpdatedHandlers -= value; } }

        public event EventHandler<LoadFileEventArgs> ShowDrawingFile { add { mShowDrawingFileHandlers += value; } remove { mShowDrawingFileHandlers -= value; } }

        public event EventHandler<LoadFileEventArgs> ShowCamFile { add { mShowCamFileHandlers += value; } remove { mShowCamFileHandlers -= value; } }

        public event EventHandler<ClashResultEventArgs> ClashResultEdited { add { mClashResultEditedHandlers += value; } remove { mClashResultEditedHandlers -= value; } }

        public event EventHandler DrawComplete { add { mDrawCompleteHandlers += value; } remove { mDrawCompleteHandlers -= value; } }

        public event EventHandler<ModelImportCompleteEventArgs> AlternateModelImportCompleted { add { mAlternateModelImportCompletedHandlers += value; } remove { mAlternateModelImportCompletedHandlers -= value; } }

        #endregion

        /// <summary>
        /// Set this control to be full screen
        /// </summary>
        /// <param name="fullScreen"></param>
        public void SetFullScreen(bool fullScreen)
        {
            // Asking for the state the control is already in returns at once, so entering twice
            // cannot create a second host form and leaving twice cannot close a null one.
            if (fullScreen == FullScreen)
            {
                return;
            }
            else if (fullScreen)
            {
                // The current single-tab mode is saved so leaving full screen can put it back;
                // while full screen the view is forced into single-tab mode.
                mSavedSingleTabMode = View3DControl.SingleTabMode;
                View3DControl.SingleTabMode = true;

                mFullScreenForm = new Form();

                // The top-level window's bounds are captured before reparenting, so the new form
                // is first placed over the same area and then maximized, which keeps it on that
                // window's monitor.
                Point location = TopLevelControl.Location;
                Size size = TopLevelControl.Size;

                mFullScreenForm.FormBorderStyle = FormBorderStyle.None;
                mFullScreenForm.ControlBox = false;
                mFullScreenForm.ShowInTaskbar = false;
                mFullScreenForm.TopMost = true;

                // The old parent is remembered because leaving full screen moves the control back
                // to it.
                mPreviousParent = Parent;
                // Layout is suspended while the control moves to the new form, so it is not laid
                // out against a half-configured parent.
                SuspendLayout();
                Parent = mFullScreenForm;
                mFullScreenForm.Show();
                mFullScreenForm.Location = location;
                mFullScreenForm.Size = size;
                mFullScreenForm.WindowState = FormWindowState.Maximized;
                ResumeLayout();
            }
            else
            {
                // Leaving reverses the steps: the control is moved back to its old parent before
                // the host form is closed and disposed, because disposing a form also disposes the
                // controls it still contains.
                View3DControl.SingleTabMode = mSavedSingleTabMode;
                Parent = mPreviousParent;
                mFullScreenForm.Close();
                mFullScreenForm.Dispose();
                mFullScreenForm = null;
                // Focus is returned to the control after it is back in its original window.
                Focus();
            }
        }

        /// <summary>
        /// Draws the given text in red, 20-point sans serif, centred on the bitmap, and changes the
        /// bitmap in place. The centre uses integer division, so a 32x32 image centres on (16,16)
        /// and a 33-pixel width also gives 16.
        /// </summary>
        private void WriteLetter(Bitmap image, string letter)
        {
            using (Font font = new Font(FontFamily.GenericSansSerif, 20f))
            {
                using (Graphics gr = Graphics.FromImage(image))
                {
                    StringFormat sf = new StringFormat();
                    sf.Alignment = StringAlignment.Center;
                    sf.LineAlignment = StringAlignment.Center;

                    var point = new PointF(image.Width/2, image.Height/2);
                    gr.DrawString(letter, font, Brushes.
Red, point, sf);
                }
            }
        }

        public void LoadTextures()
        {
            // The letters are drawn on clones, not on the shared resource images themselves.
            Bitmap hardClash = (Bitmap)StruCadImages.HardClash32.Clone();
            Bitmap softClash = (Bitmap)StruCadImages.SoftClash32.Clone();
            Bitmap memberClash = (Bitmap)StruCadImages.MemberClash32.Clone();
            Bitmap flyingFitting = (Bitmap)StruCadImages.FlyingFitting32.Clone();

            WriteLetter(hardClash, StruCadSystemStrings.HardClashSymbol);
            WriteLetter(softClash, StruCadSystemStrings.SoftClashSymbol);
            WriteLetter(memberClash, StruCadSystemStrings.MemberClashSymbol);
            WriteLetter(flyingFitting, StruCadSystemStrings.FlyingFittingSymbol);

            // Textures are built only when a render factory exists. Without one, the texture
            // fields keep whatever they held before and the lettered clones are not used.
            if (Render.Factory != null)
            {
                // The centre-of-gravity texture is made straight from its resource image, because
                // it gets no letter.
                mCentreOfGravityTexture = Render.Factory.CreateTexture(StruCadImages.COG24, true, false);
                mClashIcons[StruWalkerClash.ClashType.Hard] = Render.Factory.CreateTexture(hardClash, true, false);
                mClashIcons[StruWalkerClash.ClashType.Soft] = Render.Factory.CreateTexture(softClash, true, false);
                mClashIcons[StruWalkerClash.ClashType.Member] = Render.Factory.CreateTexture(memberClash, true, false);
                mClashIcons[StruWalkerClash.ClashType.FlyingFitting] = Render.Factory.CreateTexture(flyingFitting, true, false);

                mClashImage = Render.Factory.CreateTexture(StruCadImages.CLASHGREY22, true, false);
                mSelectedClashImage = Render.Factory.CreateTexture(StruCadImages.BOLDCLASHGREY22, true, false);
            }
        }

        /// <summary>
        /// The camera may animate toward the new field of view, so the view is invalidated to make
        /// it repaint.
        /// </summary>
        public void SetFieldOfView(double fov, bool animate)
        {
            mView3DControl.Camera.SetFieldOfView(fov, animate);
            mView3DControl.Invalidate();
        }

        /// <summary>
        /// Readies the control for a background import. The caller must call it before starting the
        /// importer's asynchronous read, so that the progress and completion handlers are attached
        /// in time.
        /// </summary>
        public void PrepareAsynchronousModelLoad(BaseImport importer)
        {

            // loadFailed starts false, so imports into an existing document, and imports that use
            // alternate handling, skip the unload and go straight to hooking up progress.
            bool loadFailed = false;
            if (!importer.ImportToExistingDocument && !importer.UseAlternateImportHandling)
            {
                // The current model is unloaded only when the import replaces the document. If the
                // unload reports failure, no progress task is started and no handlers are
                // attached.
                UnloadModel(out loadFailed);
            }

            if (!loadFailed)
            {
                // Progress is reported only when the parent form implements IProgress; otherwise
                // the worker handlers are still attached and nothing is shown.
                IProgress progress = ParentForm as IProgress;
                if (progress != null)
                {
                    // When called off the UI thread, TaskStarted is marshalled through Invoke.
                    // Both branches pass the same value of 100.
                    if (InvokeRequired)
                    {
                        CrossThreadTaskStartedCallback callback = new CrossThreadTaskStartedCallback(progress.TaskStarted);
                        Invoke(callback, 100);
                    }
                    else
                    {
                        progress.TaskStarted(100);
                    }
                }
                // These handlers receive the worker's progress reports and completion for this
                // import.
                importer.BackgroundWorker.ProgressChanged += ModelImport_ProgressChanged;
                importer.BackgroundWorker.RunWorkerCompleted += ModelImport_RunWorkerCompleted;
            }
        }

        /// <summary>
        /// Blocks the caller until the importer's worker is done, but keeps the message loop
        /// running. IsBusy clears only when the worker's completion callback runs on the UI thread,
        /// so a plain blocking wait here would never see it finish. Other queued UI input can also
        /// run while this loop spins, every 10 ms.
        /// </summary>
        public void WaitUntilThreadIsFinished(BaseImport importer)
        {
            //First of all we have to wait for the the complete to finish. Basically we are going to simulte a thread.join
            while (importer.BackgroundWorker.IsBusy)
            {
                Thread.
Sleep(10);
                Application.DoEvents();
            }
        }

        /// <summary>
        /// Nothing is loaded when CreateView3DControl returns false. Otherwise the import runs in
        /// the background and the method returns at once unless waitUntilFinished is set.
        /// </summary>
        public void LoadDocumentFromGtc(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                GraitecImport gtcImport = new GraitecImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(gtcImport);
                gtcImport.AsynchronousReadGtcFile(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(gtcImport);
                }
            }
        }

        /// <summary>
        /// Uses the same sequence as the Gtc load, with the ACIS scene importer, which is given
        /// only the importToExistingDocument flag.
        /// </summary>
        public void LoadDocumentFromSat(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                Importers.AcisSceneImporter acisImport = new Importers.AcisSceneImporter(importToExistingDocument);
                PrepareAsynchronousModelLoad(acisImport);
                acisImport.AsynchronousReadGtcFile(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(acisImport);
                }
            }
        }

        /// <summary>
        /// Load a model (Auto CAD Steel).
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadDocumentFromTsw(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                TswImport tswImport = new TswImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(tswImport);
                tswImport.AsynchronousReadTswFile(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(tswImport);
                }
            }
        }

        /// <summary>
        /// Load a model from iModel
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadDocumentFromIModel(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                IModelImport iModelImport 
= new IModelImport(importToExistingDocument, useAlternateImportHandling);
                PrepareAsynchronousModelLoad(iModelImport);
                iModelImport.AsynchronousReadIModel(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(iModelImport);
                }
            }
        }
        
        /// <summary>
        /// Load ISM file.
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadDocumentFromISM(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                // The ISM importer is built from importToExistingDocument alone, then prepared,
                // started and optionally waited on like the other formats.
                ISMImport ismImport = new ISMImport(importToExistingDocument);
                PrepareAsynchronousModelLoad(ismImport);
                ismImport.AsynchronousReadISMModel(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(ismImport);
                }
            }
        }

        /// <summary>
        /// Load 3d dwg.
        /// </summary>
        /// <param name="fileName"></param>
        public void LoadDocumentFromRealDWG(string fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                // The RealDWG importer, like the ISM one, takes only the importToExistingDocument
                // flag.
                RealDWGImport dwgImport = new RealDWGImport(importToExistingDocument);
                PrepareAsynchronousModelLoad(dwgImport);
                dwgImport.AsynchronousReadRealDWGFile(fileName);
                if (waitUntilFinished)
                {
                    WaitUntilThreadIsFinished(dwgImport);
                }
            }
        }

        /// <summary>
        /// Load 3d dwg. Will automatically add a pick plane if into an existing document
        /// </summary>
        /// <param name="fileName"></param>
        /// <param name="importToExistingDocument"></param>
        /// <param name="waitUntilFinished"></param>
        public void LoadDocumentFromOpenDWG(string     fileName, bool importToExistingDocument, bool waitUntilFinished, bool useAlternateImportHandling)
        {
            if (CreateView3DControl())
            {
                // The plane step applies only when the document already holds at least one model;
                // the first model has nothing to line up with and is imported directly.
                if (mView3DControl != null && mStruWalkerDocument.Models.Count > 0) //ie we aren't loading the first model into this document
                {
                    #region "Pick Plane Tool"

                    //This asks the user to pick a plane for the model they want to import before importing it
                    mTempDWGInput = Tuple.Create(fileName, importToExistingDocument, waitUntilFinished, useAlternateImportHandling);

                    // Selecting the tool returns at once, so this branch starts no import and does
                    // not wait even when waitUntilFinished is set. The import starts later in
                    // PlaneTool_PlanePicked, using the tuple stored above (Item1 file name, Item2
                    // import-to-existing flag, Item3 wait flag).
                    var pickPlaneTool = new UserTools.PickPlaneTool(this);
                    pickPlaneTool.PlanePicked += PlaneTool_PlanePicked;
                    mView3DControl.SelectUserTool(pickPlaneTool);
    
                    #endregion
                }
                else
                {
                    //If its the first model we have nothing to line up with and import as normal
                    OpenDWGImport openDwgImport = new OpenDWGImport(importToExistingDocument);
                    PrepareAsynchronousModelLoad(openDwgImport);
                    openDwgImport.AsynchronousReadRealDWGFile(fileName);
                    if (waitUntilFinished)
                    {
                        WaitUntilThreadIsFinished(openDwgImport);
                    }
                }
            }
        }

        /// <summary>
        /// Runs when the user has picked a plane. It restores the tool that was active before
        /// picking, then runs the deferred OpenDWG import with the stored arguments.
        /// </summary>
        private void PlaneTool_PlanePicked(object sender, UserTools.PickPlaneEventArgs e)
        {
            mView3DControl.RestorePreviousTool();

            // The importer is given the stored import-to-existing flag and the picked plane, so
            // the new model is placed against that plane.
            OpenDWGImport openDwgImport = new OpenDWGImport(mTempDWGInput.

Item2, e.PickedPlane);
                   // Preparing and starting the import follow the same order as a direct load:
                   // handlers are attached before the read begins.
                   PrepareAsynchronousModelLoad(openDwgImport);
                   openDwgImport.AsynchronousReadRealDWGFile(mTempDWGInput.Item1);
                   // The stored wait flag decides whether this handler blocks, pumping messages,
                   // until the import finishes.
                   if (mTempDWGInput.Item3)
                   {
                       WaitUntilThreadIsFinished(openDwgImport);
                   }
        }
    }
}
