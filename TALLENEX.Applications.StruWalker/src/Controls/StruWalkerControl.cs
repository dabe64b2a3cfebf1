/*
 * Hosts a 3D structural-model viewer as a WinForms control and exposes the viewer's display, unit
 * and state settings. Nearly every display property reads and writes one StruWalkerDocument
 * instance held in mStruWalkerDocument. Display setters store the value and then call Invalidate
 * on mView3DControl, so the new setting appears on the next paint rather than at once. Unit
 * setters raise DocumentUnitsChanged only when the stored value actually changes. The
 * parameterless constructor builds the designer layout, the erection sequence animator and the
 * settings subscription. The other constructors skip those steps and only load a file if it exists
 * on disk.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.ComponentModel;
using System.ComponentModel.Design;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Management;
using System.Reflection;
using System.Security.Cryptography;
using System.Windows.Forms;

using TALLENEX;
using TALLENEX.Applications.Cam;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Applications.StruWalker.Controls.MarkUps;
using TALLENEX.Applications.StruWalker.Controls.Properties;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Shared.Clash;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Controls.BaseControls;
using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Imports;
using TALLENEX.Shared.ModelObjects;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

using GME = GraitecModelExchange;
using Infragistics.Win.Printing;
using Infragistics.Win.UltraWinToolTip;
using Ionic.Zip;
using Microsoft.Win32;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public partial class StruWalkerControl : BaseControl, IUnitsProvider
    {
        /// <summary>
        /// Fixed text tokens: a STEP (ISO 10303-21) header keyword and schema names, then two XML
        /// root element tags. They are kept here as named constants.
        /// </summary>
        private const string StepFileSchema = "FILE_SCHEMA";
        private const string StepStructuralFrameSchema = "STRUCTURAL_FRAME_SCHEMA";
        private const string StepDataSectionSchema = "DATA_SECTION_SCHEMA_3_99";
        private const string DesignDataTransferElement = "<SDS2_Data_Transfer>";
        private const string BocadTransferElement = "<BocadTransfer>";

        /// <summary>
        /// Per-control view state. The mActive* fields each hold at most one current object of
        /// their kind, and mSelectedClashResult and mActiveClashResult are kept as separate
        /// references.
        /// </summary>
        private Vector3 mToolTipLocation;
        private Annotation mActiveAnnotation;
        private MarkUp mActiveMarkUp;
        private RedLine mActiveRedLine;
        private BaseSequenceAnimator mErectionSequenceAnimator;
        private Form mFullScreenForm;
        private Control mPreviousParent;
        private Texture mCentreOfGravityTexture;
        private bool mSavedSingleTabMode;
        private StruWalkerMode mMode;
        /// <summary>
        /// A filename paired with three flags, held as one tuple value; the meaning of each flag is
        /// fixed by the code that fills it.
        /// </summary>
        private Tuple<string, bool, bool, bool> mTempDWGInput;
        /// <summary>
        /// Loading flags. mLoadingDatabase is exposed read-only through LoadingFromDatabase.
        /// </summary>
        private bool mLoadingBswx;
        private bool mLoadingDatabase;
        private Texture mClashImage;
        private Texture mSelectedClashImage;
        private bool mLiteMode;
        private Clash.ClashResult mSelectedClashResult;
        private Clash.ClashResult mActiveClashResult;
        private View3DControl mView3DControl;
        private DateDisplayControl mDateDisplayControl;
        private AnnotationEditControl mAnnotationEditControl;
        private MarkUpEditControl mMarkUpEditControl;
        private ClashNotesEditControl mClashEditControl;
        private UltraToolTipManager mToolTipManager;
        private ProgressForm mVideoRecordingProgressForm;
        private MarkUpTextControl mMarkUpTextControl;
        private SelectionMode mSelectionMode;
        private IContainer components;

        /// <summary>
        /// Readonly instance field rather than const, so each control carries its own copy of the
        /// value 10; nothing in this part of the class trims the recent list to it.
        /// </summary>
        private readonly int MaxRecentItems = 10;
        /// <summary>
        /// The document is created with the control, so every pass-through property below has a
        /// non-null target from construction onwards.
        /// </summary>
        private StruWalkerDocument mStruWalkerDocument = new StruWalkerDocument();
        private Dictionary<StruWalkerClash.ClashType, Texture> mClashIcons = new Dictionary<StruWalkerClash.ClashType, Texture>();
        /// <summary>
        /// A HashSet, so adding an entity that is already buffered leaves the count unchanged.
        /// </summary>
        private HashSet<Entity> mWindowSelectEntityBuffer = new HashSet<Entity>();
        private StringCollection mRecentList = new StringCollection();
        /// <summary>
        /// Starts as TrialExpired. Only the constructor that takes an ID key (through
        /// UnlockStruWalker) or the LicenseState setter changes it.
        /// </summary>
        private LicenseChecker.LicenseState mLicenseState = LicenseChecker.LicenseState.TrialExpired;
        private Dictionary<string, Color> mCategoryColors = new Dictionary<string, Color>();
        /// <summary>
        /// True by default. The filename constructors set it to false, or to the caller's choice.
        /// </summary>
        private bool mInitialise3DControl = true;
        private string mInitialSaveDirectory = string.Empty;

        /// <summary>
        /// Designer-style construction. InitializeComponent runs first so that the designer-built
        /// child controls exist before anything else is set up.
        /// </summary>
        public StruWalkerControl()
        {
            InitializeComponent();

            // The animator receives this control as its owner, and SequenceAnimator returns it
            // through its base type.
            mErectionSequenceAnimator = new ErectionSequenceAnimator(this);
            AutoSave = false;
            AutoSaveFileName = string.Empty;
            ShutdownStruWalker = false;

            // StruWalkerSettings.Default is a shared settings object. While this handler stays
            // attached, that object holds a reference to the control, and every setting change
            // calls Settings_PropertyChanged.
            StruWalkerSettings.Default.PropertyChanged += new PropertyChangedEventHandler(Settings_PropertyChanged);
        }

        /// <summary>
        /// Constructs the control around one file. It neither calls InitializeComponent nor creates
        /// the animator or the settings subscription, and it marks the 3D view as not to be
        /// initialised.
        /// </summary>
        public StruWalkerControl(string filename)
        {
            mInitialise3DControl = false;

            // A path that does not exist is skipped without error, which leaves the empty document
            // created by the field initialiser.
            if (File.Exists(filename))
            {
                LoadDocument(filename, false, true, false);
            }

            ShutdownStruWalker = false;
        }

        /// <summary>
        /// Same as the single-filename constructor, except that the caller decides whether the 3D
        /// control is marked for initialisation.
        /// </summary>
        public StruWalkerControl(string filename, bool initialiseControl)
        {
            mInitialise3DControl = initialiseControl;

            if (File.Exists(filename))
            {
                LoadDocument(filename, false, true, false);
            }

            ShutdownStruWalker = false;
        }

        /// <summary>
        /// The license state is computed from the key before the document is loaded, so it is
        /// already set by the time LoadDocument runs.
        /// </summary>
        public StruWalkerControl(string strumisIDKey, string filename)
        {
            mLicenseState = UnlockStruWalker(strumisIDKey);

            mInitialise3DControl = false;

            if (File.Exists(filename))
            {
                LoadDocument(filename, false, true, false);
            }

            ShutdownStruWalker = false;
        }

        /// <summary>
        /// Returns the field as it stands. The constructors that skip InitializeComponent do not
        /// assign it in this class.
        /// </summary>
        public View3DControl View3DControl
        {
            get
            {
                return mView3DControl;
            }
        }

        public StruWalkerDocument StruWalkerDocument
        {
            get
            {
                return mStruWalkerDocument;
            }
        }

        /// <summary>
        /// Pattern shared by the display properties below: the getter reads the document, and the
        /// setter writes the document and then invalidates the 3D view to queue a repaint. The
        /// value itself lives only in the document.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color AxesColor
        {
            get
            {
                return mStruWalkerDocument.AxesColor;
            }
            set
            {
                mStruWalkerDocument.AxesColor = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayAxes
        {
            get
            {
                return mStruWalkerDocument.DisplayAxes;
            }
            set
            {
                mStruWalkerDocument.DisplayAxes = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayClashes
        {
            get
            {
                return mStruWalkerDocument.DisplayClashes;
            }
            set
            {
                mStruWalkerDocument.DisplayClashes = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color EdgeColor
        {
            get
            {
                return mStruWalkerDocument.EdgeColor;
            }
            set
            {
                mStruWalkerDocument.EdgeColor = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color GroundPlaneColor
        {
            get
            {
                return mStruWalkerDocument.GroundPlaneColor;
            }
            set
            {
                mStruWalkerDocument.GroundPlaneColor = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public double GroundPlaneElevation
        {
            get
            {
                return mStruWalkerDocument.GroundPlaneElevation;
            }
            set
            {
                mStruWalkerDocument.GroundPlaneElevation = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayGroundPlane
        {
            get
            {
                return mStruWalkerDocument.GroundPlaneEnabled;
            }
            set
            {
                mStruWalkerDocument.GroundPlaneEnabled = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Background Background
        {
            get
            {
                return mStruWalkerDocument.Background;
            }
            set
            {
                mStruWalkerDocument.Background = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// An auto-property held on the control, not in the document. Changing it does not repaint.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UserTool DefaultUserTool { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayGrid
        {
            get
            {
                return mStruWalkerDocument.DisplayGrid;
            }
            set
            {
                mStruWalkerDocument.DisplayGrid = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color GridColor
        {
            get
            {
                return mStruWalkerDocument.GridColor;
            }
            set
            {
                mStruWalkerDocument.GridColor = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// Replaces the document's ground plane object as a whole, whereas DisplayGroundPlane and
        /// GroundPlaneElevation set single values on the document.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public GroundPlane GroundPlane
        {
            get
            {
                return mStruWalkerDocument.GroundPlane;
            }
            set
            {
                mStruWalkerDocument.GroundPlane = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Color HighlightColor
        {
            get
            {
                return mStruWalkerDocument.HighlightColor;
            }
            set
            {
                mStruWalkerDocument.HighlightColor = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayCentreOfGravity
        {
            get
            {
                return mStruWalkerDocument.DisplayCentreOfGravity;
            }
            set
            {
                mStruWalkerDocument.DisplayCentreOfGravity = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// This is the only display setter here that checks for a null view. Setting it before the
        /// view exists updates the document and skips the repaint.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayShadows
        {
            get
            {
                return mStruWalkerDocument.DisplayShadows;
            }
            set
            {
                mStruWalkerDocument.DisplayShadows = value;
                if (mView3DControl != null)
                    mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// Derived rather than stored. It is true exactly while mFullScreenForm refers to a form,
        /// so opening and closing full screen must set and clear that field.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool FullScreen
        {
            get
            {
                return mFullScreenForm != null;
            }
        }

        /// <summary>
        /// Read-only pass-through of the document's bounding box. No repaint is involved.
        /// </summary>
        public Box BoundingBox
        {
            get
            {
                return mStruWalkerDocument.BoundingBox;
            }
        }

        public Texture CentreOfGravityTexture
        {
            get
            {
                return mCentreOfGravityTexture;
            }
        }

        /// <summary>
        /// Returns the live dictionary, so callers that add or replace icons change what this
        /// control holds.
        /// </summary>
        public Dictionary<StruWalkerClash.ClashType, Texture> ClashIcons
        {
            get
            {
                return mClashIcons;
            }
        }

        /// <summary>
        /// Change-detected setter. For example, assigning the units the document already has raises
        /// nothing, while assigning different units stores them and raises DocumentUnitsChanged
        /// once. The null check skips raising the event when no handler is attached.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UnitsOfMeasurement Units
        {
            get
            {
                return mStruWalkerDocument.Units;
            }
            set
            {
                if (mStruWalkerDocument.Units != value)
                {
                    mStruWalkerDocument.Units = value;

                    if (DocumentUnitsChanged != null)
                    {
                        this.DocumentUnitsChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Same change-detected pattern as Units, and it raises the same DocumentUnitsChanged
        /// event, so handlers cannot tell which unit kind changed from the event alone.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UnitsOfMass UnitsOfMass
        {
            get
            {
                return mStruWalkerDocument.UnitsOfMass;
            }
            set
            {
                if (mStruWalkerDocument.UnitsOfMass != value)
                {
                    mStruWalkerDocument.UnitsOfMass = value;

                    if (DocumentUnitsChanged != null)
                    {
                        this.DocumentUnitsChanged(this, new EventArgs());
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UnitsOfArea UnitsOfArea
        {
            get
            {
                return mStruWalkerDocument.UnitsOfArea;
            }
            set
            {
                if (mStruWalkerDocument.UnitsOfArea != value)
                {
                    mStruWalkerDocument.UnitsOfArea = value;

                    if (DocumentUnitsChanged != null)
                    {
                        this.DocumentUnitsChanged(this, new EventArgs());
                    }
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public UnitsOfVolume UnitsOfVolume
        {
            get
            {
                return mStruWalkerDocument.UnitsOfVolume;
            }
            set
            {
                if (mStruWalkerDocument.UnitsOfVolume != value)
                {
                    mStruWalkerDocument.UnitsOfVolume = value;

                    if (DocumentUnitsChanged != null)
                    {
                        this.DocumentUnitsChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Any int is accepted here without a range check. The event fires only when the number
        /// differs from the stored one.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public int ImperialPrecision
        {
            get
            {
                return mStruWalkerDocument.ImperialPrecision;
            }
            set
            {
                if (mStruWalkerDocument.ImperialPrecision != value)
                {
                    mStruWalkerDocument.ImperialPrecision = value;

                    if (DocumentUnitsChanged != null)
                    {
                        this.DocumentUnitsChanged(this, new EventArgs());
                    }
                }
            }
        }

        /// <summary>
        /// Unlike the other unit settings, this is stored on the control rather than in the
        /// document and raises no DocumentUnitsChanged event.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public InchDisplayStyle InchesDisplayStyle { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayTerrain
        {
            get
            {
                return mStruWalkerDocument.DisplayTerrain;
            }
            set
            {
                mStruWalkerDocument.DisplayTerrain = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayReflections
        {
            get
            {
                return mStruWalkerDocument.DisplayReflections;
            }
            set
            {
                mStruWalkerDocument.DisplayReflections = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// The getter hands out the live collection. The setter swaps the reference without copying
        /// and without limiting the count to MaxRecentItems.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public StringCollection RecentFileList
        {
            get
            {
                return mRecentList;
            }
            set
            {
                mRecentList = value;
            }
        }

        /// <summary>
        /// The setter stores the state directly, without going through UnlockStruWalker.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public LicenseChecker.LicenseState LicenseState
        {
            get
            {
                return mLicenseState;
            }
            set
            {
                mLicenseState = value;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayPlanes
        {
            get
            {
                return mStruWalkerDocument.DisplayPlanes;
            }
            set
            {
                mStruWalkerDocument.DisplayPlanes = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// A plain flag; nothing in this part of the class sets or clears it.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool ChangesMade { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool AutoSave { get; set; }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public string AutoSaveFileName { get; set; }

        /// <summary>
        /// Exposes the live category-to-colour dictionary held by the control, not a copy.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Dictionary<string, Color> Categories
        {
            get
            {
                return mCategoryColors;
            }
        }

        /// <summary>
        /// Read-only view of the database-loading flag; it is changed only inside the class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool LoadingFromDatabase
        {
            get
            {
                return mLoadingDatabase;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool UseDatabaseColourOptions { get; set; }

        /// <summary>
        /// The setter calls CheckCurrentMode on every assignment, including reassignment of the
        /// same mode, so setting Embedded again reloads the logo images.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public StruWalkerMode Mode
        {
            get
            {
                return mMode;
            }
            set
            {
                mMode = value;

                CheckCurrentMode();
            }
        }

        /// <summary>
        /// Acts only in Embedded mode; any other mode leaves whatever logos the document already
        /// has.
        /// </summary>
        void CheckCurrentMode()
        {
            if (mMode == StruWalkerMode.Embedded)
            {
                // ProductData is looked for beside the executing assembly's file, not the current
                // working directory.
                string applicationPath = Path.GetDirectoryName(System.Reflection.Assembly.GetExecutingAssembly().Location);
                string productDataPath = Path.Combine(applicationPath, "ProductData");

                // Only the folder's existence is checked. If the folder exists but either PNG is
                // absent, Image.FromFile throws FileNotFoundException.
                if (Directory.Exists(productDataPath))
                {
                    // Image.FromFile returns a Bitmap for PNG data, which makes the cast valid.
                    // The image keeps its source file open until the image is disposed.
                    Bitmap poweredByImage = (Bitmap)System.Drawing.Image.FromFile(Path.Combine(productDataPath, "PoweredBy.png"));
                    Bitmap poweredByWithSpaceImage = (Bitmap)System.Drawing.Image.FromFile(Path.Combine(productDataPath, "PoweredByWithSpace.png"));

                    // Both images are passed together: one plain, and one for the "with space"
                    // variant.
                    mStruWalkerDocument.SetLogoImages(poweredByImage, poweredByWithSpaceImage);
                }
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool ShutdownStruWalker { get; set; }

        /// <summary>
        /// Backed by the date display child control, not the document. Refresh repaints that
        /// control synchronously, so the new date shows immediately during a sequence run.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        internal string SequenceDisplayDate
        {
            get
            {
                return mDateDisplayControl.DateString;
            }
            set
            {
                mDateDisplayControl.DateString = value;
                mDateDisplayControl.Refresh();
            }
        }

        /// <summary>
        /// Set only in the parameterless constructor. The filename constructors leave it null.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public BaseSequenceAnimator SequenceAnimator
        {
            get
            {
                return mErectionSequenceAnimator;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool EnquireEnabled { get; set; }

        /// <summary>
        /// Clash images are read-only here; they are assigned inside the class.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Texture ClashImage
        {
            get
            {
                return mClashImage;
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public Texture SelectedClashImage
        {
            get
            {
                return mSelectedClashImage;
            }
        }

        /// <summary>
        /// Same store-then-invalidate pattern as the other display setters. The labels flag and the
        /// always-on-top flag are kept separately in the document.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool DisplayClashResultLabels
        {
            get
            {
                return mStruWalkerDocument.DisplayClashResultLabels;
            }
            set
            {
                mStruWalkerDocument.DisplayClashResultLabels = value;
                mView3DControl.Invalidate();
            }
        }

        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        public bool ClashResultsAlwaysOnTop
        {
            get
            {
                return mStruWalkerDocument.ClashResultsAlwaysOnTop;
            }
            set
            {
                mStruWalkerDocument.ClashResultsAlwaysOnTop = value;
                mView3DControl.Invalidate();
            }
        }

        /// <summary>
        /// A plain field with no repaint or other side effect when it changes.
        /// </summary>
        public bool LiteMode
        {
            get
            {
                return mLiteMode;
            }
            set
            {
                mLiteMode = value;
            }
        }

        /// <summary>
        /// Gathers the Body of every entity across all models and reports whether any of them still
        /// needs its render solids generated. For example, with two models holding three and two
        /// entities, where only one body has RenderSolidsNeedGenerating set, the filtered count is
        /// 1, which is greater than 0, so the result is true. With no models or no entities the
        /// count is 0, so the result is false.
        /// </summary>
        [DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden), Browsable(false)]
        internal bool SolidsStillNeedGenerating
        {
            get
            {
                // SelectMany flattens each model's Entities into one sequence before each entity
                // is projected to its Body. The query is lazy and runs only when counted below.
                IEnumerable<Body> bodies = from Entity e in mStruWalkerDocument.Models.SelectMany<StruWalkerModel, Entity>(model => model.Entities) select e.Body;

                // Count() walks every body before the comparison is made, and it re-evaluates the
                // query on each read of the property.
                return bodies.Where(body => body.RenderSolidsNeedGenerating).Count() > 0;
            }
        }

        /// <summary>
        /// A plain field with no side effects. Changing it does not alter any current selection by
        /// itself.
        /// </summary>
        public SelectionMode CurrentSelectionMode
        {
            get
            {
                return mSelectionMode;
            }
            set
            {
                mSelectionMode = value;
            }
        }
    }
}
