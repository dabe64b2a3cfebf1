/*
 * Builds a StruWalkerDocument on a BackgroundWorker thread and hands it back as an ImportResult.
 * Subclasses supply the model through LoadModel. LoadDocument wraps that model and may apply the
 * display choices from the import selection. OverrideDocumentDisplay then applies overrides read
 * from the options settings file. The SelectionResult should be assigned before the worker is
 * started, because DoWork reads it and assigning it also replaces the static default part colours
 * shared by every instance.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TALLENEX.Applications.Cam;
using TALLENEX.Applications.StruWalker.Core;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using Microsoft.Win32;


namespace TALLENEX.Applications.StruWalker.Controls
{
    public abstract class BaseImport
    {
        #region Member variables
        /// <summary>
        /// DoWork is wired in the constructor, so callers only need to subscribe to completion or
        /// progress and call RunWorkerAsync.
        /// </summary>
        protected BackgroundWorker mBackgroundWorker = new BackgroundWorker();
        protected bool mImportToExistingDocument;
        protected bool mUseAlternateImportHandling;
        protected CultureInfo mCurrentCulture;
        protected CultureInfo mCurrentUICulture;
        /// <summary>
        /// Null until SelectionResult is assigned; with no value, LoadDocument keeps the document
        /// defaults and the static colours stay as they are.
        /// </summary>
        protected ImportSelectionResult? mSelectionResult;
        // Default Colours
        public static Color BoltColor = Color.FromArgb(255, 0, 255);
        public static Color PlateColor = Color.FromArgb(0, 255, 0);
        public static Color CleatColor = Color.FromArgb(255, 255, 0);
        public static Color WeldColor = Color.FromArgb(255, 255, 255);
        public static Color MemberColor = Color.FromArgb(0, 255, 255);
        protected SettingsFile mSettings;
        protected bool mExcludeBolts;
        protected bool mExcludeWelds;
        #endregion

        #region Constructors
        public BaseImport(bool importToExistingDocument)
        {
            // Configure Background Worker Object
            mBackgroundWorker.DoWork += new DoWorkEventHandler(BackgroundWorker_DoWork);
            mBackgroundWorker.WorkerReportsProgress = true;
            mBackgroundWorker.WorkerSupportsCancellation = false;

            mImportToExistingDocument = importToExistingDocument;
            mCurrentUICulture = Thread.CurrentThread.CurrentUICulture;

            // The options file sits under the common application data folder. If it is absent or
            // Read returns false, both exclude flags keep their default of false.
            String sXmlFilePath = Path.Combine(Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), "BrivoRix Ltd" + "\\" + "BIMReview" + "\\"), "BIMReviewOptions.xml");
            mSettings = new SettingsFile(sXmlFilePath);
            if (File.Exists(sXmlFilePath) && mSettings.Read())
            {
                object lValue = null;


                // A setting that is not found leaves lValue null, which the nullable cast turns
                // into false.
                mSettings.TryGetSetting("ExcludeBolts", out lValue);
                mExcludeBolts = ((bool?)lValue) ?? false;
                lValue = null;

                mSettings.TryGetSetting("ExcludeWelds", out lValue);
                mExcludeWelds = ((bool?)lValue) ?? false;
            }
        }

        /// <summary>
        /// Chains to the single-argument constructor first, so worker wiring, culture capture and
        /// settings loading happen before the alternate-handling flag is stored.
        /// </summary>
        public BaseImport(bool importToExistingDocument, bool useAlternateImportHandling)
            : this(importToExistingDocument)
        {
            mUseAlternateImportHandling = useAlternateImportHandling;
        }
        #endregion

        #region Properties
        public BackgroundWorker BackgroundWorker
        {
            get { return mBackgroundWorker; }
        }

        public bool ImportToExistingDocument
        {
            get { return mImportToExistingDocument; }
        }

        public bool UseAlternateImportHandling
        {
            get { return mUseAlternateImportHandling; }
        }

        public ImportSelectionResult SelectionResult
        {
            // Write-only. Assigning it also copies the selection's part colours into the shared
            // static fields.
            set
            {
                mSelectionResult = value;

                SetDefaultSolidColours();
            }
        }
        #endregion

        #region Methods
        /// <summary>
        /// Only a selection whose UseOptions is false overrides the document's colours and display
        /// switches. Without a selection, or when UseOptions is true, the new document's own
        /// defaults are kept.
        /// </summary>
        protected virtual StruWalkerDocument LoadDocument()
        {
        	StruWalkerDocument document = new StruWalkerDocument();
        	document.AddModel(LoadModel());
            if (mSelectionResult.HasValue && !mSelectionResult.Value.UseOptions)
            {
                document.GridColor = mSelectionResult.Value.GridColor;
                document.AxesColor = mSelectionResult.Value.AxesColor;
                document.EdgeColor = mSelectionResult.Value.EdgeColor;

                document.DisplayAxes = mSelectionResult.Value.DisplayAxes;
                document.DisplayGrid = mSelectionResult.Value.DisplayModelGrid;
                document.DisplayClashes = mSelectionResult.Value.DisplayClashes;
                document.DisplayPlanes = mSelectionResult.Value.DisplayClipPlanes;
                document.GroundPlaneEnabled = mSelectionResult.Value.DisplayGroundPlane;
                document.DisplayShadows = mSelectionResult.Value.DisplayShadows;
                document.DisplayReflections = mSelectionResult.Value.DisplayReflections;
                document.DisplayTerrain = mSelectionResult.Value.DisplayTerrain;

                // Only lights that already have lens flare enabled are touched, so this can turn
                // flare off but never turns it on for a light that had none.
                foreach (DirectionalLight lLight in document.Lights.OfType<DirectionalLight>().Where(x => x.LensFlare))
                {
                    lLight.LensFlare = mSelectionResult.Value.DisplayLensFlare;
                }
            }
            return document;
        }

        protected abstract StruWalkerModel LoadModel();

        /// <summary>
        /// Produces a grid of numberInX by numberInY copies of every lump in the solid. For
        /// example, counts 2 and 3 with pitches 100 and 50 give six copies with origins at x 0 or
        /// 100 and y 0, 50 or 100, all at z 0. A count of zero or less yields an empty solid.
        /// </summary>
        protected void ReplicateSolid(BrepSolid solid, int numberInX, int numberInY, double pitchInX, double pitchInY, out BrepSolid replicatedSolid)
        {
            // Initialise return Solid
            replicatedSolid = new BrepSolid();

            for (int i = 0; i < numberInX; i++)
            {
                for (int j = 0; j < numberInY; j++)
                {
                    CoordinateSystem coordinateSystem = new CoordinateSystem();

                    // Set coordinate system origin
                    coordinateSystem.Origin = new Vector3(i * pitchInX, j * pitchInY, 0.0);

                    foreach (Lump l in solid.LumpList)
                    {
                        // The clone is transformed rather than the lump held by the source solid.
                        Lump newLump = l.Clone();
                        newLump.TransformLocalToGlobal(coordinateSystem);
                        replicatedSolid.AddLump(newLump);
                    }
                }
            }
        }

        /// <summary>
        /// Looks for a CAM file named after the body's Mark attribute in a "cam" folder beside
        /// camPath. For example, a camPath of C:\jobs\A\model and a mark B12 give
        /// C:\jobs\A\cam\B12.cam. The body gets the attribute only if that file exists, and it
        /// stores the relative path "cam\B12.cam", not the absolute one.
        /// </summary>
        protected void AddCamFilesToBody(Body body, string camPath, CamFileContainer camFilesContainer)
        {
            String sMark = String.Empty;
            if (body.GetAttribute<String>("Mark", out sMark) && !String.IsNullOrEmpty(camPath))
            {
                // Combining with ".." and normalising with GetFullPath resolves the parent folder
                // of camPath.
                String sCamDirectoryPath = Path.GetFullPath(Path.Combine(camPath, ".."));

                String sRelativeCamFilePath = Path.Combine("cam", sMark + ".cam");
                String sAbsoluteFilePath = Path.Combine(sCamDirectoryPath, sRelativeCamFilePath);

                if (File.Exists(sAbsoluteFilePath))
                {
                    camFilesContainer.AddCamFile(sCamDirectoryPath, sRelativeCamFilePath);
                    body.SetAttribute<String>("CamFile", sRelativeCamFilePath);
                }
            }
        }

        protected void LocaliseAttributeStrings(StruWalkerModel model)
        {
        }

        /// <summary>
        /// Does nothing when no selection has been assigned, so the built-in defaults or colours
        /// from an earlier selection remain.
        /// </summary>
        protected void SetDefaultSolidColours()
        {
            if (mSelectionResult.HasValue)
            {
                BoltColor = mSelectionResult.Value.BoltColor;
                PlateColor = mSelectionResult.Value.PlateColor;
                CleatColor = mSelectionResult.Value.CleatColor;
                WeldColor = mSelectionResult.Value.WeldColor;
                MemberColor = mSelectionResult.Value.MemberColor;
            }
        }
        #endregion

        /// <summary>
        /// Reads four options from the settings file and applies them to every entity of every
        /// model in the document. Missing settings default to false, or to 0 for the display style,
        /// which leaves each entity unchanged.
        /// </summary>
        private void OverrideDocumentDisplay(ref StruWalkerDocument document)
        {
            object lValue = null;

            mSettings.TryGetSetting("ExcludeHoles", out lValue);
            bool sExcludeHoles = ((bool?)lValue) ?? false;
            
            lValue = null;
            mSettings.TryGetSetting("DisplayStyle", out lValue);
            int lDisplayStyle = ((int?)lValue) ?? 0;

            lValue = null;
            mSettings.TryGetSetting("ResetTransparency", out lValue);
            bool sResetTransparency = ((bool?)lValue) ?? false;

            lValue = null;
            mSettings.TryGetSetting("RemoveMaterials", out lValue);
            bool sRemoveMaterials = ((bool?)lValue) ?? false;

            foreach (Entity entity in document.Models.SelectMany(model => model.Entities))
            {

                // Remove Holes in Solid
                if (sExcludeHoles)
                {
                    ISolid solid = entity.Body.SourceSolid;

                    // A compressed solid is expanded, stripped of holes and recompressed with the
                    // document's file version. A plain BrepSolid is changed in place and then also
                    // stored in compressed form. Any other ISolid type is left as it is.
                    if (solid is CompressedBrepSolid)
                    {
                        BrepSolid brepSolid = ((CompressedBrepSolid)solid).ExtractBrepSolid(document.DocumentFileVersion);

                        brepSolid.RemoveHoles(true);

                        entity.Body.SourceSolid = new CompressedBrepSolid(brepSolid, document.DocumentFileVersion);
                    }
                    else if (solid is BrepSolid)
                    {
                        BrepSolid brepSolid = (BrepSolid)solid;

                        brepSolid.RemoveHoles(true);

                        entity.Body.SourceSolid = new CompressedBrepSolid(brepSolid, document.DocumentFileVersion);
                    }
                }

                // Display Style
                if (lDisplayStyle > 0)
                {
                    if (lDisplayStyle > 2)
                    {
                        entity.DisplayFlags = Entity.DisplayFlag.ShowEdges;
                    }
                    else if (lDisplayStyle > 1)
                    {
                        entity.DisplayFlags = Entity.DisplayFlag.ShowFaces;
                    }
                    else
                    {
                        entity.DisplayFlags = Entity.DisplayFlag.ShowEdges | Entity.DisplayFlag.ShowFaces;
                    }
                }

                // Reset Transparency
                if (sResetTransparency)
                {
                    entity.Transparency = 255;
                    entity.EdgeTransparency = 255;
                }

                // Remove materials
                if (sRemoveMaterials)
                {
                    entity.Material = Material.DefaultMaterial;
                }
            }
        }


        /// <summary>
        /// Runs on the worker thread. The result object is always what the worker returns: on
        /// success it carries the document and flags, on failure a null document and an error
        /// message.
        /// </summary>
        private void BackgroundWorker_DoWork(object sender, DoWorkEventArgs e)
        {
            ImportResult result = new ImportResult();
            try
            {
                // The worker thread is given the UI culture captured in the constructor, so
                // culture-dependent text produced while loading matches the thread that created
                // the importer.
                Thread.CurrentThread.CurrentUICulture = mCurrentUICulture;

                // Assigned before loading so that, if an exception is caught, the same object
                // still reaches the completion handler carrying the error fields.
                e.Result = result;

                // Load Document
                StruWalkerDocument document = LoadDocument();

                // Overrides run after LoadDocument, so settings-file choices such as display style
                // win over anything set during loading.
                OverrideDocumentDisplay(ref document);

                // Document Data
                result.Document = document;
                result.ImportToExistingDocument = mImportToExistingDocument;
                result.UseAlternateImportHandling = mUseAlternateImportHandling;
            }
            catch (Exception exception)
            {
                result.Document = null;
                result.ImportToExistingDocument = false;
                result.UseAlternateImportHandling = false;
                result.ErrorMessage = exception.Message;

                if (exception.InnerException != null)
                {
                    // Only one level of inner exception is added. For example, "Load failed" with
                    // an inner "File not found" becomes "Load failed - File not found".
                    result.ErrorMessage += " - " + exception.InnerException.Message;
                }

                // Opened in append mode, so each failure adds lines with a sortable timestamp to
                // ModelLoad.log in the temporary folder. If writing the log throws, that exception
                // leaves DoWork and BackgroundWorker reports it as the completion Error instead.
                using (StreamWriter lStreamWriter = new StreamWriter(Path.Combine(ApplicationFolders.GetTemporaryFolder(), "ModelLoad.log"), true))
                {
                    String sContent = "[{0}] : {1}";
                    String sValue = String.Format(sContent, DateTime.Now.ToString("s"), exception.ToString());
                    lStreamWriter.WriteLine(sValue);

                    if (exception.InnerException != null)
                    {
                        sValue = String.Format(sContent, DateTime.Now.ToString("s"), exception.InnerException.ToString());
                        lStreamWriter.WriteLine(sValue);
                    }

                    lStreamWriter.Close();
                }
            }
        }
    }
}
