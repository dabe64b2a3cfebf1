using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Runtime.Serialization;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using Plane = TALLENEX.Shared.Geometry.Plane;
using Point = System.Drawing.Point;
using Size = System.Drawing.Size;
using Rectangle = System.Drawing.Rectangle;
using TALLENEX.Shared.Imports;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Abstract Render class.  Derived classes include the OpenGL rendering implementation,
    /// a lighter rendering implementation for tests, via OpenGLSoftware.dll, and DirectX.
    /// To ensure only one Render gets created, this class acts as a SINGLETON.
    /// </summary>
    public abstract class Render : IDisposable
    {
        #region Global Defines

        // set to TRUE to force change from OpenGL to DirectX renderer
        static readonly bool msForceDirectXRender = false;
        static readonly bool msForceSoftwareRender = false;
        static readonly bool msUseSinglePassPicking = false;
        // if true, unsafe features of video cards will be disabled, due to them causing unrecoverable application crashes.  Set from AppInfo.stdu @ SafeRenderingMode
        public static bool SafeRenderingMode = false;
        #endregion

        #region Data Members

        /// <summary>
        /// Set once the renderer has been disposed
        /// </summary>
        protected bool disposed;

        /// <summary>
        /// Font, PointSize, Flags pair, for Text Renderering. Regular text, bigger text and outline text.
        /// </summary>
        protected FontManager[] mTextRenderers = new FontManager[(int)TextType.Count];
        protected string mCurrentFontFamily = "";

        /// <summary>
        /// Maximum Frame Buffer Object size, calculated as part of a calculation
        /// initiated by calling Impl.MaxFrameBufferObjectSize
        /// </summary>
        protected Size mMaxFBOSize = Size.Empty;

        /// <summary>
        /// Maximum Pixel Buffer Object size, calculated as part of a calculation
        /// initiated by calling Impl.MaximumPixelBufferObjectSize
        /// </summary>
        protected Size mMaxPBOSize = Size.Empty;

        /// <summary>
        /// Stores the current clear colour.
        /// </summary>
        protected bool mLightingEnabled = false;
        protected System.Drawing.Color mClearColor = Color.Empty;
        protected List<Light> mDefaultLightingRig = new List<Light>();	//!< Default set of lights
        protected List<Light> mWidgetLightingRig = new List<Light>();	//!< Widget set of lights
        protected List<Light> mPivotLightingRig = new List<Light>();	//!< Lighting when drawing a pivot
        protected List<Light> mCurrentLightingRig = new List<Light>();
        protected System.Drawing.Color mCurrentAmbientLight = System.Drawing.Color.Black;

        /// <summary>
        /// Stacks used to store lighting/shading states required for drawing a pivot, with push/pop functions
        /// </summary>
        protected Stack<List<Light>> mLightingRigStack = new Stack<List<Light>>();
        protected Stack<System.Drawing.Color> mAmbientLightStack = new Stack<System.Drawing.Color>();

        /// <summary>
        /// The current rendering context and any others that have been set.
        /// </summary>
        protected Context mCurrentContext = null;

        // public state tracking variables
        protected float mCurrentFontSize;

        // general rendering states
        protected RenderConst.LineDrawState mCurrentLineDrawState;
        protected int mMaxClipPlanes;
        protected int mMaxLights;

        // general rendering states
        protected RenderConst.DepthStencilState mCurrentDepthStencilState;
        protected RenderConst.Function mCurrentDepthFunction = RenderConst.Function._Invalid;
        protected RenderConst.BlendMode mCurrentBlendMode = RenderConst.BlendMode._Invalid;
        protected RenderConst.FrontFace mCurrentFrontFace = RenderConst.FrontFace._Invalid;
        protected RenderConst.CullFace mCurrentCullFace = RenderConst.CullFace._Invalid;
        protected bool mSceneOverlayRenderEnabled = false;

        /// <summary>
        /// For optimization purposes we should only MakeCurrent - when a context is different to the current
        /// one, or, it's the current one, but a previous context has been deleted before making this one current.
        /// Deleting the current context has the NVidia problem described here, leaving the GL in an indeterminate
        /// state... http://www.opengl.org/discussion_boards/ubb/Forum3/HTML/002371.html
        /// </summary>
        protected bool mPreviousContextWasDeleted = false;

        protected int mScreenSpaceStackCount = 0;

        /// <summary>
        /// A set of clip planes. Before rendering must be modified by CutAway2d, and rendered within the
        /// CutAway2d render function, after which the CutAway2d plane set is reverted.
        /// </summary>
        protected List<ClipPlane> mClipPlanes = new List<ClipPlane>();

        #region World debug draw markers
        /// <summary>
        /// struct to hold a debug world markers information for drawing
        /// </summary>
        struct DebugWorldMarker
        {
            public enum Type
            {
                Sphere,
                Line
            }
            public DebugWorldMarker(Type type, Vector3 posA, Vector3 posB, Color color, double size, int id)
            {
                mType = type;
                mPosA = posA;
                mPosB = posB;
                mColor = color;
                mSize = size;
                mID = id;
            }

            public Type mType;
            public Vector3 mPosA;
            public Vector3 mPosB;
            public Color mColor;
            public double mSize;
            public int mID;
        };

        /// <summary>
        /// ID of last debug world marker added
        /// </summary>
        private int mDebugWorldMarkerID = 0;
        private bool mDebugKeyDebounce = false;

        /// <summary>
        /// Dictionary of all debug world markers to draw
        /// </summary>
        private Dictionary<int, DebugWorldMarker> mDebugWorldMarkers = new Dictionary<int, DebugWorldMarker>();
        #endregion

        #region Primitive Rendering Data
        /// <summary>
        /// Render keeps a vector of matrix stacks, one for each possible stack type. 
        /// whereas before it was possible to ignore matrix mode calls and just use the
        /// current modelview and projection stacks, we must know now when the stacks are changed,
        /// so that we can update the CgFX shader uniform parameter matrices only when required, 
        /// to reduce overhead - mMatrixStackChangedSin...
        /// </summary>
        protected List<Stack<Matrix4>> mMatrixStacks = new List<Stack<Matrix4>>();
        protected bool mMatrixStackChangedSinceLastPrimitive;
        protected RenderConst.MatrixStack mCurrentMatrixStackType;
        protected Stack<Matrix4> mCurrentMatrixStack = null;
        
        /// <summary>
        /// Vertex format of an immediate primitive (before being optimized for vbo)
        /// </summary>
        protected System.Type mBuildPrimitiveVertexType = typeof(VertexV4fN3fC4fT2fT2f);

        /// <summary>
        /// BeginPrimitive saves the type in this member, as would be expected, but doesn't actually call through to the driver immediately.
        /// Instead it waits until EndPrimitive, in which case it can check theres no dynamic elements inside, compile an Intermediate Primitive
        /// for caching, and then BeginPrimitive for real, compiling the Intermediate Primitive directly, and calls through to the driver to compile
        /// into a vbo.
        /// </summary>
        protected RenderConst.PrimitiveType mBuildPrimitiveType;

        /// <summary>
        /// The last set state within a primitive are saved within the immediate, then flushed into the intermediate primitive before BeginPrimitive
        /// and/or on encountering a dynamic element (when compiling the intermediate and so making it selectively dynamic)
        /// </summary>
        protected Vector3 mBuildPrimitiveNormal;
        protected Vector2[] mBuildPrimitiveTexCoord = new Vector2[2];
        protected Color mBuildPrimitiveColor;

        /// <summary>
        /// Flag whether the last call to BeginPrimitive pushed a shader program, so that we can correctly pop it in EndPrimitive
        /// </summary>
        protected bool mBuildPrimitivePushedProgram = false;

        /// <summary>
        /// flag on whether the immediate/intermediate is a line or not
        /// </summary>
        protected bool mBuildPrimitiveIsLine = false;
        /// <summary>
        /// Number of vertexes of a Primitive
        /// </summary>
        int mBuildPrimitiveVertCount = 0;

        /// <summary>
        /// mBuildPrimitivePreviousPos is the last submitted point in EndVertex, used for calculating direct to quad/tri conversion
        /// in BuildPrimitiveConversionEndVertex
        /// </summary>
        Vector3 mBuildPrimitivePreviousPos;
        /// <summary>
        /// mBuildPrimitiveTypeConversionActive is set true when a primitive of pointlist/line list has been converted to
        /// triangle list, in order that we can convert the set of points i.e. 5 point primitive list will generate 5 vertices
        /// in BuildPrimitiveConversionEndVertex, as opposed to a 5 point triangle strip which will generate 15.
        /// </summary>
        bool mBuildPrimitiveTypeConversionActive = false;

        /// <summary>
        /// BuildPrimitiveConversionBeginPrimitive can convert primitives to triangle's which don't look the same when cull face
        /// is set, whereas in immediate mode these primitives still look the same with the cull face set, i.e points are always visible. 
        /// This member stores the current cull face flag before the conversion, and is checked for != _Invalid to show 
        /// that the cull face was changed.
        /// </summary>
        RenderConst.CullFace mBuildPrimitiveSaveCullFace;


        // for conversion of primitive types which have no vbo complement, i.e, pointlist and linelist
        RenderConst.PrimitiveType mBuildPrimitiveOriginalType = RenderConst.PrimitiveType._Invalid;
        #endregion

        #region Shader Picking State Tracking
        /// <summary>
        /// Used to track whether pick shader name stack overflow has occured
        /// </summary>
        protected List<int> mNameStack = new List<int>();

        private bool mShaderPicking = false;
        private bool mShaderChangeDuringPickDetected = false;
        private bool mCameraChangeDuringPickDetected = false;

        // two pass (depth pass, and then actual name pass)
        private PickPhase mPickPhase = PickPhase.Invalid;
        private bool mPickPushedProgram = false;
        private int mPickStackIndex = 0;
        private int mPickCacheIndex = 0;
        private int mPickCacheIndexTotal = 0;
        private int mPickCacheIndexTotalSave = 0;
        private List<List<int>> mPickCacheNameStacks = new List<List<int>>();
        private List<int> mIndexOfLastCachedStackByDepth = new List<int>();
        #endregion

        #endregion

        #region Constructors
        protected Render(ClassFactory factory)
        {
            // The constructor enforces a single instance: a second derived renderer throws here,
            // and only OnShutdown clears _impl so another can be built.
            if (_impl != null)
                throw new Exception("Only one Render API type should be implemented!");
            // _impl is set before the Init calls below, so anything they reach through Render.Impl
            // already sees this instance.
            _impl = this;
            _factory = factory;

            // if using a light mode version of the renderer - i.e. with no effects - then 
            // make sure lens flare and tesselator aren't initialised at all (won't attemt to do this until Factory.CreateLensFlareEffect or Factory.CreateTesselator is called)
            if (GetType() != typeof(GLRender))
                _liteMode = true;

            // The matrix stacks must exist before any Push/Pop/Load call; each starts holding one
            // identity matrix, which CheckMatrixStackEmpty relies on.
            this.InitPrimitiveRendering();
            // The lighting rigs are built through Render.Factory, so _factory must already be
            // assigned above or these calls fail.
            this.InitDefaultLightingRig();
            this.InitWidgetLightingRig();
            this.InitPivotLightingRig();

            // create dummy camera planes - these will be updated when we know what the views size is
            for (int i = 0; i < 6; i++)
            {
                // Six clip planes are created up front, all active but disabled, so that
                // SetClipPlane and EnableClipPlane can index 0 to 5 without growing the list.
                mClipPlanes.Add(new ClipPlane());
                mClipPlanes[i].Active = true;
                mClipPlanes[i].Enabled = false;
            }
        }
        #endregion

        #region Enums

        public enum ArrowHeadStyle
        {
            None,
            Arrow,
            ArrowWithLine
        }

        public enum DrawResult
        {
            Completed,
            Aborted
        }

        protected enum HoverState
        {
            OutsideWindow,
            Moving,
            Hovering
        }

        public enum IconOrigin
        {
            Centre,
            TopLeft,
            TopRight,
            BottomLeft,
            BottomRight
        }

        public enum IdleResult
        {
            Completed,
            Aborted
        }

        public enum LogoPosition
        {
            Main,
            Child
        }

        public enum PickPhase
        {
            Invalid,
            HitFirstPass,
            HitAdditionalPass,
            DepthInformation
        }

        public enum PickType
        {
            Window,
            Cross,
            Point,
            Circle,
            MouseHover,
            GetLocation,
            RightClick,
            Custom
        }

        public enum TextType
        {
            Regular,
            Big,
            Outline,
            Count
        }
        #endregion

        #region Static Members

        /// <summary>
        /// Render Region Draw options
        /// </summary>
        public enum DrawMode
        {
            Quick,          //!< Quick draw using ideal/default LOD's
            FullDetail,     //!< Full detail using all detail levels
            Screenshot,     //!< Screenshot. Full detail, and no rubberbanding
        }
        protected static DrawMode _drawMode = DrawMode.Quick;
        protected static DrawMode _lastDrawMode = DrawMode.Quick;

        // static variables
        protected static Render _impl = null;
        /// <summary>
        /// Factory for create platform specific derived objects, since no cross foundation code is allowed
        /// </summary>
        protected static ClassFactory _factory = null;

        // optional createable instances - created using factory methods on first call
        protected static SerializationBinder _serializationBinder = null;
        protected static Tesselator _tesselator = null;
        protected static LensFlareEffect _lensFlare = null;
        protected static Pick _pick = null;
        protected static EffectsManager _effectsManager = null;

        // to disable lens flare effect and tesselator creation, we set this to true in the render constructor
        protected static bool _liteMode = false;

        #region Render Text Parameters
        public static readonly float MinimumFontSize = 6.0f;
        public static readonly float MaximumFontSize = 30.0f;

        /// <summary>
        /// Padding around text for getting text rectangle via GetTextRectangle
        /// </summary>
        public static readonly int TextBoxPadding = 6;
        #endregion //Render Text Parameters

        #region Pick parameters
        /// <summary>
        /// Colour used for the rubberband.
        /// </summary>
        protected static readonly float[] RubberbandColor = { 1.0f, 1.0f, 1.0f };
        #endregion // Pick parameters

        #region Primitive Rendering Data

        /// <summary>
        /// Number of subdivisions for the PrimitiveObjects, tube, cylinder, cone, sphere ...
        /// </summary>
        protected static readonly int PrimitiveObjectDefaultSubDivisions = 16;

        #endregion // Primitive Rendering Data

        #region Public Properties

        /// <summary>
        /// The single Render instance
        /// </summary>
        public static Render Impl { get { return _impl; } }

        /// <summary>
        /// Factory used to create the platform specific objects
        /// </summary>
        public static ClassFactory Factory { get { return _factory; } }

        /// <summary>
        /// Lite mode - no effects. Must be set before the renderer is created.
        /// </summary>
        public static bool LiteMode
        {
            get { return _liteMode; }
            set
            {
                // Lite mode is read when effects are first created, so changing it after the
                // renderer exists would leave already-created effects in the other mode; hence the
                // throw.
                if (_impl != null)
                    throw new Exception("Render - Lite mode should only be set BEFORE instancing the renderer.");
                _liteMode = value;
            }
        }

        /// <summary>
        /// Developer switches for forcing the renderer type and picking mode
        /// </summary>
        public static bool ForceDirectXRender { get { return View3DControl.DeveloperMode && msForceDirectXRender; } }
        public static bool ForceSoftwareRender { get { return View3DControl.DeveloperMode && msForceSoftwareRender; } }
        public static bool UseSinglePassPicking { get { return View3DControl.DeveloperMode && msUseSinglePassPicking; } }

        /// <summary>
        /// The default lighting rig to use
        /// </summary>
        public List<Light> DefaultLightingRig { get { return mDefaultLightingRig; } }

        /// <summary>
        /// The lighting rig to use for rendering widgets.
        /// </summary>
        public List<Light> WidgetLightingRig { get { return mWidgetLightingRig; } }

        /// <summary>
        /// Return the current ambient lighting colour.
        /// </summary>
        public System.Drawing.Color AmbientLight { get { return mCurrentAmbientLight; } }

        /// <summary>
        /// Return the current lighting rig.
        /// </summary>
        public List<Light> LightingRig { get { return mCurrentLightingRig; } }

		/// <summary>
		/// Is serialization available.
		/// </summary>
		[Browsable(false)]
        public static SerializationBinder SerializationBinder
        {
            get
            {
                // Lazily created on first access; stays null while no factory is set, for example
                // after OnShutdown.
                if (_serializationBinder == null && _factory != null)
                    _serializationBinder = _factory.CreateSerializationBinder();
                return _serializationBinder;
            }
        }

		/// <summary>
		/// Is the Tesselator available
		/// </summary>
		[Browsable(false)]
        public static Tesselator Tesselator 
        {
            get 
            {
                if (_tesselator == null && _factory != null)
                    _tesselator = _factory.CreateTesselator();
                return _tesselator;
            }
        }

		/// <summary>
		/// Lens flare available? returns LensFlareEffect if so
		/// </summary>
		[Browsable(false)]
        public static LensFlareEffect LensFlare 
        {
            get
            {
                // Initialise is skipped in lite mode, so the returned effect exists but has not
                // been set up.
                if (_lensFlare == null && _factory != null)
                {
                    _lensFlare = _factory.CreateLensFlareEffect();
                    if (!LiteMode)
                        _lensFlare.Initialise();
                }
                return _lensFlare;
            }
        }

		/// <summary>
		/// Is pick available? returns Pick instance
		/// </summary>
		[Browsable(false)]
        public static Pick Pick
        {
            get
            {
                if (_pick == null && _factory != null)
                    _pick = _factory.CreatePick();
                return _pick;
            }
        }

		/// <summary>
		/// Is effect manager available, returns EffectsManager
		/// </summary>
		[Browsable(false)]
        public static EffectsManager EffectsManager
        {
            get
            {
                if (_effectsManager == null && _factory != null)
                {
                    // In lite mode the manager is created but not initialised; callers such as
                    // DrawWatermark check IsInitialised before asking it for shader details.
                    _effectsManager = _factory.CreateEffectsManager();
                    if (!LiteMode)
                        _effectsManager.Initialise();
                }
                return _effectsManager;
            }
        }

		/// <summary>
		/// Renderer to use 
		/// </summary>
        public static DrawMode CurrentDrawMode { get { return _drawMode; } set { _drawMode = value; } }

		/// <summary>
		/// What was the last mode?
		/// </summary>
        public static DrawMode LastDrawMode { get { return _lastDrawMode; } set { _lastDrawMode = value; } }

		/// <summary>
		/// Return the current clear color
		/// </summary>
        public System.Drawing.Color GetClearColor() { return mClearColor; }

        /// <summary>
        /// Return the native context for the current context, e.g. hGLRC for OpenGL on Windows32
        /// </summary>
        public Context CurrentContext { get { return mCurrentContext; } }

        /// <summary>
        /// If set, this is the last context that was deleted/destroyed before the MakeCurrent - 
        /// since a currently bound context which is deleted doesn't release the current context
        /// state on NVidia devices.
        /// </summary>
        public bool PreviousContextWasDeleted { get { return mPreviousContextWasDeleted; } }

		/// <summary>
		/// Returns the MaxLights if set
		/// </summary>
        public int MaxLights { get { return mMaxLights; } }

        /// <summary>
		/// Get the current font size for OpenGL rendering of text that is lit
		/// up by one global directional light (the sun-light).
		/// </summary>
		/// <returns>the size of the font</returns>
		public float CurrentFontSize { get { return mCurrentFontSize; } }

		/// <summary>
		/// Get the current font style for OpenGL rendering of text that is lit
		/// up by one global directional light (the sun-light).
		/// </summary>
		/// <returns>the style of the font</returns>
		public string CurrentFontFamily { get { return mCurrentFontFamily; } }

		/// <summary>
		/// Returns the camera being used for display of a Render context.
		/// </summary>
		/// <returns>the camera</returns>
        public Camera Camera { get { return (this.mCurrentContext != null) ? this.mCurrentContext.mCamera : null; } }

		/// <summary>
		/// Frame buffer - pixel size
		/// </summary>
		/// <returns></returns>
        public Size MaxFrameBufferObjectSize
        {
            get
            {
                // Computed once on first request and cached; an empty size means either not yet
                // computed or FBOs are unsupported, in which case it stays empty.
                if (mMaxFBOSize.IsEmpty && Render.Impl.IsFrameBufferObjectSupported())
                    CalculateMaxFrameBufferObjectSize(mCurrentContext);
                return mMaxFBOSize;
            }
        }

		/// <summary>
		/// Pbo size
		/// </summary>
		/// <returns></returns>
        public Size MaxPixelBufferObjectSize
        {
            get
            {
                // Same caching rule as the FBO size: empty until the first supported query.
                if (mMaxPBOSize.IsEmpty && Render.Impl.IsPixelBufferSupported())
                    CalculateMaxPixelBufferObjectSize(mCurrentContext);
                return mMaxPBOSize;
            }
        }

		/// <summary>
		/// Pick related shader events
		/// </summary>
		/// <returns></returns>
		public bool ShaderChangeDuringPickDetected 
        {
            get { return mShaderChangeDuringPickDetected; }
            set { mShaderChangeDuringPickDetected = value; }
        }
        public bool CameraChangeDuringPickDetected
        {
            get { return mCameraChangeDuringPickDetected; }
            set { mCameraChangeDuringPickDetected = value; }
        }
        public bool IsShaderPicking
        {
            get { return mShaderPicking; }
            set { mShaderPicking = value; }
        }
        public PickPhase PickPhaseCurrent { get { return mPickPhase; } }
        public int PickNumCachedNameStacks { get { return mPickCacheNameStacks.Count; } }
        public int PickMaxCachedNameStacks { get { return mPickCacheIndexTotalSave; } }
        #endregion

        #region Events
        /// <summary>
        /// Raised when the debug key is pressed
        /// </summary>
        public event EventHandler DebugKeyEvent;
        #endregion

        #region Public Member Functions

        /// <summary>
        /// Query if Impl is created yet
        /// </summary>
		/// <returns>T/F</returns>
		public static bool HasImpl() { return (_impl != null); }

        /// <summary>
        /// A general utility function for getting the pixel offsets for a rectangle, depend respectively on the origin
        /// e.g. centre will return center offsets ...
        /// </summary>
        public static Point GetRectangleOffsets(int iconSize, IconOrigin origin)
        {
            // Offsets are from the top-left corner; TopLeft and any unlisted origin give (0, 0).
            // For a 32 pixel icon, Centre gives (16, 16) and BottomRight gives (32, 32).
            int offsetX = 0;
            int offsetY = 0;
            switch (origin)
            {
                case IconOrigin.Centre:
                    // Integer division, so an odd size rounds down: 15 gives 7.
                    offsetX = iconSize / 2;
                    offsetY = iconSize / 2;
                    break;
                case IconOrigin.TopRight:
                    offsetX = iconSize;
                    break;
                case IconOrigin.BottomLeft:
                    offsetY = iconSize;
                    break;
                case IconOrigin.BottomRight:
                    offsetX = iconSize;
                    offsetY = iconSize;
                    break;
            }
            return new Point(offsetX, offsetY);
        }

        /// <summary>
        /// Perform a once per frame update for the renderer
        /// </summary>
        public void OnUpdate()
        {
            // called when a debug keyboard shortcut is triggered
            if (User32_DLL.GetKeyState(User32_DLL.VK_LCONTROL) < 0)
            {
                // The debounce flag makes the event fire once per press: it stays set while left
                // Control is held and is cleared only when the key is released.
                if (!mDebugKeyDebounce && DebugKeyEvent != null)
                {
                    DebugKeyEvent(this, EventArgs.Empty);
                    mDebugKeyDebounce = true;
                }
            }
            else
            {
                mDebugKeyDebounce = false;
            }
        }

        /// <summary>
        /// Dispose the renderer
        /// </summary>
        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool disposing)
        {
            // Repeated Dispose calls are ignored once the flag is set.
            if (disposed)
                return;
            disposed = true;
        }

        #region Render Virtual Interface
        public abstract RenderAPI GetAPI();
        public abstract bool Initialize(Context context);
        public abstract bool IsSoftwareRender();
        public abstract bool HasExistingContext();
        public abstract void CreateAdditionalContext(Context context);
        public abstract int GetNumContexts();

        /// <summary>
        /// Implemented by Render derived classes to deal with render context removal ... 
        /// </summary>
		/// <param name="context">the context to delete</param>
        public abstract bool DeleteContext(Context context);
        public abstract bool SetContext(Context context);
        public abstract void ReleaseContext();
        public abstract bool IsContextSet();
        public abstract void RegisterBufferObjectForDelete(uint objectID);
        public abstract void PerformDeferredBufferObjectDelete();
        public abstract void WaitFinishAll();
        public abstract void PresentBufferAndSwap();
        public abstract void SetClearColor(System.Drawing.Color color);
        public abstract void SetClearColor(float r, float g, float b, float a);
        public abstract void SetClearDepth(double value);
        public abstract void SetClearStencil(int value);
        public abstract void SetColorWriteState(RenderConst.ColorWriteState colorWriteState);
        public abstract void ClearBuffer(RenderConst.DrawBufferBit bufferBits);
        public abstract bool IsMultiTexturingSupported();
        public abstract bool IsMultiSamplingSupported();
        public abstract bool IsPixelBufferSupported();
        public abstract bool IsFrameBufferObjectSupported();
        public abstract bool IsShaderObjectSupported();
        public abstract bool IsUniformBufferObjectSupported();
        public abstract bool EnablePickNameInDynamicPrimitiveVertexW();
        public abstract bool DisablePickNameInDynamicPrimitiveVertexW();
        public abstract bool PickNameInDynamicPrimitiveVertexWEnabled();
        public abstract void SetMirroredPickNameInDynamicPrimitiveVertexW(int pickName);
        public abstract void OnViewSizeChanged(int width, int height);
        public abstract void SetViewPortSize(int width, int height);
        public abstract Size GetViewPortSize();
        public abstract List<Pair<string, string>> GetGraphicsCardDetails();
        public abstract Bitmap TransferFrameBufferToBitmap(RenderConst.FrameBuffer buffer);
        public abstract Bitmap GetScreenShot(Context context);
        public abstract float[] ReadFromDepthBuffer(out int width, out int height, int arraySlice);
        public abstract bool WriteToDepthBuffer(float[] array, int width, int height, int arraySlice);
        public abstract void SetZOffset(RenderConst.ZOffset offset, Vector3 worldCentre);
        public abstract void SetStencilFunction(RenderConst.Function func, int val, uint mask);
        public abstract void SetStencilOp(RenderConst.StencilOp stencilFail, RenderConst.StencilOp stencilPassDepthFail, RenderConst.StencilOp stencilPassDepthPass);
        public abstract void SetTextureWrapMode(RenderConst.TextureType textureType, RenderConst.TextureWrap mode);
        public abstract void SetTextureScale(double scale);
        public abstract void InitializeRenderStates();
        public abstract void ResetRenderStates();
        public abstract void TurnOffAllLights();
        public abstract void SetLineWidth(float width);
        public abstract void SetLineStipplePattern(byte factor, ushort pattern);
        public abstract Size CalculateMaxFrameBufferObjectSize(Context context);
        public abstract Size CalculateMaxPixelBufferObjectSize(Context context);
        #endregion

        #region View3DControl Delegation
        /// <summary>
        /// Dispose resources used by 3D render engine.  Also used to hook in Factory.DestroyAssetRecords
        /// to Render.Dispose event, so that Render's resource can safely close....
        /// </summary>
        public virtual void OnShutdown()
        {
            // Clearing _impl lets a new renderer be constructed later; the lazily created helpers
            // are dropped too so that they are rebuilt against the next factory.
            _impl = null;
            _factory = null;

            _serializationBinder = null;
            _tesselator = null;
            _lensFlare = null;
            _pick = null;
            _effectsManager = null;
        }
        #endregion

        // public Object virtual functions
        #region Public Object Handling

        /// <summary>
        /// Activate a line draw state mode, e.g. antialiasing, dot dash dot ...
        /// </summary>
		/// <param name="state">the state to enable</param>
		public virtual void EnableLineDrawState(RenderConst.LineDrawState state) { mCurrentLineDrawState |= state; }

        /// <summary>
        /// Disable a line draw state mode, e.g. antialiasing, dot dash dot ...
        /// </summary>
		/// <param name="state">the state to disable</param>
		public virtual void DisableLineDrawState(RenderConst.LineDrawState state) { mCurrentLineDrawState &= ~state; }

        /// <summary>
        /// Return the enabled state of a line draw state mode
        /// </summary>
        public bool IsLineDrawStateEnabled(RenderConst.LineDrawState mode) { return ((mCurrentLineDrawState & mode) == mode); }

        /// <summary>
		/// Enable (true) or disable (false) lighting.  This is done within the CgFX we are
        /// using, via a uniform parameter passed in.
        /// </summary>
        public virtual void SetLightingEnabled(bool enabled) 
        {
            // Only forwards to the effects manager on a real change, which avoids redundant
            // uniform updates.
            if (enabled != mLightingEnabled)
            {
                mLightingEnabled = enabled;
                EffectsManager.SetLightingEnabled(mLightingEnabled, false);
            }
        }
        public virtual bool IsLightingEnabled()
        {
            return mLightingEnabled;
        }

        /// <summary>
        /// Activate a DepthStencilState mode, combination of the values in the DepthState bitmask enum 
        /// </summary>
        /// <param name="state">the state to disable</param>
        public virtual void EnableDepthStencilState(RenderConst.DepthStencilState state) { mCurrentDepthStencilState |= state; }

        /// <summary>
        /// Disable a DepthStencilState mode, combination of the values in the DepthState bitmask enum 
        /// </summary>
        /// <param name="state">the state to disable</param>
        public virtual void DisableDepthStencilState(RenderConst.DepthStencilState state) { mCurrentDepthStencilState &= ~state; }

        /// <summary>
        /// Return the enabled state of a depth stencil mode
        /// </summary>
        /// <param name="state">depth state to enquire</param>
        /// <returns>true if the state is enabled</returns>
        public bool IsEnabled(RenderConst.DepthStencilState state) { return ((mCurrentDepthStencilState & state) == state); }

        /// <summary>
        /// Set the blending mode.
        /// </summary>
		/// <param name="mode">the blend mode</param>
		public virtual void SetBlendMode(RenderConst.BlendMode mode)
        {
            // must track actual OpenGL state, as these functions are stateful/not immediate
            mCurrentBlendMode = mode;
        }

        /// <summary>
        /// Get the current blending mode.
        /// </summary>
        public RenderConst.BlendMode GetBlendMode() { return mCurrentBlendMode; }

        /// <summary>
        /// Set the depth function - control how the depth test is performed
        /// </summary>
		/// <param name="function">how to perform the depth test</param>
		public virtual void SetDepthFunction(RenderConst.Function function) { mCurrentDepthFunction = function; }

        /// <summary>
        /// Get the current depth function.
        /// </summary>
        public RenderConst.Function GetDepthFunction() { return mCurrentDepthFunction; }

        /// <summary>
        /// Set the front facing polygon vertex order - CW or CCW
        /// </summary>
        /// <param name="fontFace">the front face</param>
        public virtual void SetFrontFace(RenderConst.FrontFace fontFace) { mCurrentFrontFace = fontFace; }

        /// <summary>
        /// Get the current front face.
        /// </summary>
        public RenderConst.FrontFace GetFrontFace() { return mCurrentFrontFace; }

        /// <summary>
        /// Cull either front, back or none.(default back) Set this to force a set of polygons
        /// to be one-sided.
        /// </summary>
        public virtual void SetCullFace(RenderConst.CullFace cullFace) { mCurrentCullFace = cullFace; }

        /// <summary>
        /// Get the current cull face setting.
        /// </summary>
        public RenderConst.CullFace GetCullFace() { return mCurrentCullFace; }

        /// <summary>
        /// Set a clip planes equation
        /// </summary>
        /// <param name="index">Clip plane index</param>
        /// <param name="plane">Plane</param>
        /// <returns>True if the index was in range and the plane set correctly for the clipping range</returns>
        public virtual bool SetClipPlane(int index, Plane plane) 
        {
			bool successful = false;

            // Negative indexes are not filtered here, and out-of-range indexes return false, but
            // the planes are refreshed in either case.
            if (index < mClipPlanes.Count)
            {
                mClipPlanes[index].Plane = plane;
                successful = true;
            }

            // refresh the clip planes equation array now
            RefreshClipPlanes();
            return successful;
        }

        /// <summary>
        /// Enable a clip plane
        /// </summary>
        /// <param name="index">Clip plane index</param>
        /// <returns></returns>
        public virtual bool EnableClipPlane(int index) 
        {
			bool successful = false;

            // As with SetClipPlane, false is returned for an index past the list, and the shader
            // state is still refreshed.
            if (index < mClipPlanes.Count)
            {
                mClipPlanes[index].Enabled = true;
                successful = true;
            }

            RefreshClipPlanes();
            return successful;
        }

        /// <summary>
        /// Disable all clip planes
        /// </summary>
        public virtual void DisableAllClipPlanes() 
        {
            int count = mClipPlanes.Count;
            for (int i = 0; i < count; i++)
                mClipPlanes[i].Enabled = false;
            RefreshClipPlanes();
        }

        /// <summary>
        /// Start a direct render to the framebuffer
        /// </summary>
        public virtual bool StartSceneOverlayX()
        {
            mSceneOverlayRenderEnabled = true;
            return true;
        }

        /// <summary>
        /// End directly rendering into the framebuffer
        /// </summary>
        public virtual bool EndSceneOverlayX(out bool redraw)
        {
            mSceneOverlayRenderEnabled = false;
            redraw = false;

            return true;
        }

        public bool IsSceneOverlayRenderEnabled()
        {
            return mSceneOverlayRenderEnabled;
        }

        /// <summary>
        /// Set the glClipPlane by passing the current clip plane array to the shader
        /// </summary>
        public void RefreshClipPlanes()
        {
            EffectsManager.SetClipPlanes(mClipPlanes, false);
        }

        /// <summary>
        /// Set the ambient light colour.
        /// Derived class should fill out this fn if pertinent
        /// </summary>
		/// <param name="color">the ambient light color</param>
		public virtual void SetAmbientLight(Color color) { mCurrentAmbientLight = color; }

		/// <summary>
		/// Given material attributes for bound textures, pass these through to a shader
		/// </summary>
        public virtual void ApplyMaterial(Texture texture, double textureScale, Texture texture2,
            Color specularColor, int shininess)
        {
            // A null or invalid texture turns texturing off in the shader rather than leaving the
            // previous texture bound.
            if (texture == null || !texture.Valid)
                EffectsManager.SetNumTextures(0, false);
            else
            {
                // bind multiple texture support (indirectly sets the number of textures in the shader)
                if (texture2 != null && IsMultiTexturingSupported())
                {
                    texture.Bind(0, RenderConst.TextureWrap.Repeat);
                    texture2.Bind(1, RenderConst.TextureWrap.Repeat);
                }
                    // standard material texture render support
                else
                {
                    texture.Bind(RenderConst.TextureWrap.Repeat);
                }
                SetTextureScale(textureScale);
            }

            // set specular colour and shininess, setting white and 32 by default to avoid
            // unwanted specularity, e.g. in underlay mesh
            SetSpecular(specularColor, shininess);
        }

		/// <summary>
		/// Given material attributes for bound textures, unapply it
		/// </summary>
        public virtual void UnApplyMaterial()
        {
            // turn off any material effects
            if (EffectsManager.IsActive)
                EffectsManager.SetNumTextures(0, false);

            // White with shininess 32 is the neutral specular that ApplyMaterial callers are
            // expected to restore between materials.
            SetSpecular(Color.White, 32);
        }

		/// <summary>
		/// Set the specular for the current render pass
		/// </summary>
        public virtual void SetSpecular(Color color, int shininess)
        {
            // used by ApplyMaterial
            EffectsManager.SetSpecular(color, shininess, false);
        }

        /// <summary>
        /// Set the ambient light to the default colours.
        /// The default lighting rig will be applied.
        /// </summary>
        public virtual void ApplyDefaultLightingRig(Color ambientLight) { ApplyLightingRig(DefaultLightingRig, ambientLight); }

        /// <summary>
        /// Set the ambient light to the widget lighting colours.
        /// The widget lighting rig will be applied.
        /// </summary>
        public virtual void ApplyWidgetLightingRig(Color ambientLight) { ApplyLightingRig(WidgetLightingRig, ambientLight); }

        #endregion

        #endregion

        #endregion

        #region Internal Functions

        #region Init Functions

        /// <summary>
        /// Init three matrix stacks, first Projection stack, second ModelView, then Texture
        /// </summary>
        private void InitPrimitiveRendering()
        {
            // stacks are kept in order Projection, ModelView, Texture
            for (int i = 0; i < 3; i++)
            {
                // The index order must match the RenderConst.MatrixStack values, because
                // SetMatrixStack indexes this list by casting the enum to int.
                this.mMatrixStacks.Add(new Stack<Matrix4>());
                this.mMatrixStacks[i].Push(Matrix4.Identity);
            }
        }

        /// <summary>
        /// Initialise the default lighting rig here, with one directional light,
        /// and three ambient lights, parallel to each axis, using the light 
        /// colour to define each lights direction...
        /// </summary>
        private void InitDefaultLightingRig()
        {
            this.mDefaultLightingRig.Clear();

            // The factory may return null, so each light is optional and the rig can hold fewer
            // than four lights.
            DirectionalLight light1 = Render.Factory.CreateDirectionalLight();
            if (light1 != null)
            {
                light1.Pitch = 25.0;
                light1.Yaw = -120.0;
                light1.DiffuseColor = Color.FromArgb(255, 255, 255);
                light1.SpecularColor = System.Drawing.Color.Black;
                // Only the first light casts shadows and shows lens flare; the other three are dim
                // fill lights with no specular.
                light1.CastShadows = true;	// does this light cast shadows? 
                light1.LensFlare = true;	// show lens flare for this light? 
                this.mDefaultLightingRig.Add(light1);
            }

            DirectionalLight light2 = Render.Factory.CreateDirectionalLight();
            if (light2 != null)
            {
                light2.Pitch = 0.0;
                light2.Yaw = -30.0;
                light2.DiffuseColor = Color.FromArgb(140, 140, 120);
                light2.SpecularColor = System.Drawing.Color.Black;
                this.mDefaultLightingRig.Add(light2);
            }

            DirectionalLight light3 = Render.Factory.CreateDirectionalLight();
            if (light3 != null)
            {
                light3.Pitch = -25.0;
                light3.Yaw = 60.0;
                light3.DiffuseColor = Color.FromArgb(60, 60, 80);
                light3.SpecularColor = System.Drawing.Color.Black;
                this.mDefaultLightingRig.Add(light3);
            }

            DirectionalLight light4 = Render.Factory.CreateDirectionalLight();
            if (light4 != null)
            {
                light4.Pitch = -25.0;
                light4.Yaw = 120.0;
                light4.DiffuseColor = Color.FromArgb(60, 60, 80);
                light4.SpecularColor = System.Drawing.Color.Black;
                this.mDefaultLightingRig.Add(light4);
            }
        }

        /// <summary>
        /// Init the widget lighting rig, which is rather more soft, and less directional than the default lighting rig
        /// </summary>
        private void InitWidgetLightingRig()
        {
            this.mWidgetLightingRig.Clear();

            DirectionalLight light1 = Render.Factory.CreateDirectionalLight();
            if (light1 != null)
            {
                light1.Pitch = 25.0;
                light1.Yaw = -120.0;
                light1.DiffuseColor = Color.FromArgb(255, 255, 255);
                // This differs from the default rig only in the key light having a white specular,
                // which gives widgets highlights.
                light1.SpecularColor = System.Drawing.Color.White;
                light1.CastShadows = true;	// does this light cast shadows? 
                light1.LensFlare = true;	// show lens flare for this light? 
                this.mWidgetLightingRig.Add(light1);
            }

            DirectionalLight light2 = Render.Factory.CreateDirectionalLight();
            if (light2 != null)
            {
                light2.Pitch = 0.0;
                light2.Yaw = -30.0;
                light2.DiffuseColor = Color.FromArgb(140, 140, 120);
                light2.SpecularColor = System.Drawing.Color.Black;
                this.mWidgetLightingRig.Add(light2);
            }

            DirectionalLight light3 = Render.Factory.CreateDirectionalLight();
            if (light3 != null)
            {
                light3.Pitch = -25.0;
                light3.Yaw = 60.0;
                light3.DiffuseColor = Color.FromArgb(60, 60, 80);
                light3.SpecularColor = System.Drawing.Color.Black;
                this.mWidgetLightingRig.Add(light3);
            }

            DirectionalLight light4 = Render.Factory.CreateDirectionalLight();
            if (light4 != null)
            {
                light4.Pitch = -25.0;
                light4.Yaw = 120.0;
                light4.DiffuseColor = Color.FromArgb(60, 60, 80);
                light4.SpecularColor = System.Drawing.Color.Black;
                this.mWidgetLightingRig.Add(light4);
            }
        }

        /// <summary>
        /// Init the pivot lighting rig - just use a white directional light from above.
        /// Just for intuitive orientation of the pivot, not used to make the pivot look rendered.
        /// If Slimdx becomes available, we'll switch to the functionality encompassed within our 
        /// effects wrapper class, which looks a lot better.
        /// </summary>
        private void InitPivotLightingRig()
        {
            this.mPivotLightingRig.Clear();

            DirectionalLight light1 = Render.Factory.CreateDirectionalLight();
            if (light1 != null)
            {
                // A single light along Z, with no shadows or flare, used only while a pivot or
                // corner widget is drawn.
                light1.Direction = Vector3.ZAxis;
                light1.DiffuseColor = Color.FromArgb(255, 255, 255);
                light1.SpecularColor = System.Drawing.Color.Black;
                light1.CastShadows = false;
                light1.LensFlare = false;
                this.mPivotLightingRig.Add(light1);
            }
        }

        /// <summary>
        /// Apply this rendering context's lighting rig to the scene
        /// </summary>
        public void ApplyLightingRig(List<Light> lightingRig, System.Drawing.Color ambientLight)
        {
            // always turn off all the lights to start with
            TurnOffAllLights();

            // enable each of the lights for use in the lighting rig.
            if (lightingRig != null)
            {
                // record the current lighting rig - useful for i.e. creating shadow volumes
                this.mCurrentLightingRig.Clear();
                // Lights beyond MaxLights are silently dropped; if MaxLights is still zero, no
                // lights are set up at all.
                for (int i = 0; i < this.MaxLights && i < lightingRig.Count; i++)
                {
                    // save a copy of the light for later culling calculations
                    this.mCurrentLightingRig.Add(lightingRig[i].Clone());

                    // setup the light there for use in this render pass
                    if (lightingRig[i].Enabled)
                        lightingRig[i].SetUpLight((uint)i);
                }
            }

            // apply the ambient light to the scene, prior to rendering it...
            SetAmbientLight(ambientLight);
        }

        /// <summary>
        /// Must be matched by a PopLightingRig call, or the lighting stack grows and the scene
        /// keeps the pivot lighting.
        /// </summary>
        public void PushPivotLightingRig() { PushLightingRig(mPivotLightingRig, Color.FromArgb(255, 255, 255, 255)); }

        public void PushLightingRig(List<Light> lightingRig, Color ambientLight)	//!< Push current lighting state for a pivot render pass
        {
            // save state before overwriting them
            List<Light> tempList = new List<Light>();
            // Clones of the current rig are pushed so that the pop restores the lights exactly as
            // they were, even if the originals change meanwhile.
            foreach (Light light in this.mCurrentLightingRig)
                tempList.Add(light.Clone());
            mLightingRigStack.Push(tempList);
            mAmbientLightStack.Push(this.AmbientLight);

            // set the lighting up as required for this pass
            this.ApplyLightingRig(lightingRig, ambientLight);
        }

        public void PopLightingRig()	//!< Pop back the last set of lighting states before last PushPivotLightingRig
        {
            // Both stacks are pushed together, so they are popped together; an unmatched pop
            // throws instead of leaving the lighting half restored.
            if ((this.mLightingRigStack.Count > 0) && (this.mAmbientLightStack.Count > 0))
            {
                // get back the state passed in on the last push
                List<Light> lightingRig = this.mLightingRigStack.Pop();
                Color ambientLight = this.mAmbientLightStack.Pop();

                // set the lighting as it was before the matching render pass
                this.ApplyLightingRig(lightingRig, ambientLight);
            }
            else throw new Exception("PopLightingRig- stack empty!");
        }
        #endregion // Init Functions

        #region Primitive Rendering functions

        /// <summary>
        /// Select between three matrix stacks, which get stored in an std::vector
        /// </summary>
		/// <param name="stack">the stack type</param>
		public virtual void SetMatrixStack(RenderConst.MatrixStack stack)
        {
            this.mCurrentMatrixStackType = stack;
            // Later Push/Pop/Load/Mult calls act on whichever stack was selected last, so callers
            // must select a stack before changing matrices.
            this.mCurrentMatrixStack = this.mMatrixStacks[(int)this.mCurrentMatrixStackType];
        }

        /// <summary>
        /// At the end of a render, check the matrix stacks are empty, as a final sanity check to the
        /// effectiveness of the code. While static checked in theory, a missing PopMatrix can cause
        /// an exception to occur on the second frame render, causing difficult to track down errors.
        /// Better to brute force by raising of an exception...
        /// </summary>
        public virtual void CheckMatrixStackEmpty()
        {
            int MSCount = this.mMatrixStacks[(int)RenderConst.MatrixStack.ModelView].Count;
            int PSCount = this.mMatrixStacks[(int)RenderConst.MatrixStack.Projection].Count;
            int TSCount = this.mMatrixStacks[(int)RenderConst.MatrixStack.Texture].Count;
            // Each stack keeps its base identity matrix, so a count of exactly 1 means every push
            // was matched; a lower count would mean one pop too many.
            if (MSCount != 1 || PSCount != 1 || TSCount != 1)
                throw new Exception("Matrix stack is not empty, this means you have a glPushMatrix somewhere without matching glPopMatrix");
        }

        /// <summary>
        /// Push a matrix onto the current matrix stack type.
        /// </summary>
        public virtual void PushMatrix()
        {
            // The top matrix is duplicated so that later Load or Mult calls change only the copy.
            this.mCurrentMatrixStack.Push(this.mCurrentMatrixStack.Peek());

            // when PushMatrix is called, further Load and Mult etc may overwrite this matrix
            // - so the Mult/Load Matrix functions should set this flag as well
            this.mMatrixStackChangedSinceLastPrimitive = true;
        }

        /// <summary>
        /// Pop a matrix from the current stack type.
        /// </summary>
        public virtual void PopMatrix()
        {
            // Popping the base identity leaves the stack empty, and the next Peek would throw;
            // CheckMatrixStackEmpty exists to catch an unbalanced push earlier.
            this.mCurrentMatrixStack.Pop();
            this.mMatrixStackChangedSinceLastPrimitive = true;
        }

        /// <summary>
        /// Load a 4x4 homogenous rotation and translation matrix.
        /// </summary>
		/// <param name="m">the new matrix</param>
		public virtual void LoadMatrix(Matrix4 m)
        {
            // This replaces the top matrix only; stack depth does not change.
            this.mCurrentMatrixStack.Pop();
            this.mCurrentMatrixStack.Push(m);
            this.mMatrixStackChangedSinceLastPrimitive = true;
        }

        /// <summary>
        /// Push this 4x4 homogenous rotation and translation matrix into the current matrix stack.
        /// </summary>
		/// <param name="m">the new matrix</param>
		public virtual void MultMatrix(Matrix4 m)
        {
            // The new matrix is applied on the right: top = top * m.
            this.mCurrentMatrixStack.Push(this.mCurrentMatrixStack.Pop() * m);
            this.mMatrixStackChangedSinceLastPrimitive = true;
        }

        /// <summary>
        /// Get a matrix from the Projection/ModelView stacks. The shaders need this information only
        /// and don't work in terms of the Texture matrix... why is this?
        /// </summary>
        /// <param name="stack">Projection or ModelView only</param>
        public virtual Matrix4 GetMatrixFromStack(RenderConst.MatrixStack stack) { return this.mMatrixStacks[(int)stack].Peek(); }

        /// <summary>
        /// Begin a primitive, either to be stored in a temporary primitive, or direct to the
        /// vbo. if the primitive contains any dynamic elements, it will be stored in temporary.
        /// Please use the RAII instancer, PrimitiveBegin (see: PrimitiveInstancers.h)
        /// </summary>
		/// <param name="type">the begin type</param>
		public virtual void BeginPrimitive(RenderConst.PrimitiveType type) 
        {
            // the original type of the Line or Vertex is saved so that we correctly initialise modulation values in EndPrimitive
            this.mBuildPrimitiveSaveCullFace = RenderConst.CullFace._Invalid;
            // These flags are reset on every begin so that state left by the previous primitive's
            // conversion or cull save does not carry over.
            this.mBuildPrimitiveTypeConversionActive = false;
            this.mBuildPrimitiveIsLine = type == RenderConst.PrimitiveType.LineList || type == RenderConst.PrimitiveType.LineStrip || type == RenderConst.PrimitiveType.LineLoop;

            // Shader Picking: assign program based on whether drawing lines or other less flexible/accurate primitives
            if (this.mShaderPicking)
            {
                // first picking pass encodes depths into render target 2
                if (this.mPickPhase == PickPhase.DepthInformation)
                {
                    if (this.mBuildPrimitiveIsLine)
                    {
                        // Lines and polygons use separate depth-pass programs; lines also turn off
                        // culling, and the cull value is saved so EndPrimitive can restore it.
                        this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.PICKDEPTHLINE) != null;
                        this.mBuildPrimitiveSaveCullFace = this.GetCullFace();
                        this.SetCullFace(RenderConst.CullFace.None);
                    }
                    else
                    {
                        this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.PICKDEPTHPOLY) != null;
                    }
                }

                    // second picking pass stores picking results, and in groups of _MaxUsageCount can be an iterative render pass if abort is detected.
                else
                {
                    // If the object is a point list, it has to be converted to triangle list, since shaders seem to have problems with reading gl_FragColor from gl_Vertex in point primitives?
                    this.PrimitiveConversionBeginPrimitive(ref type);

                    // New: checks whether this is single pass, to use faster CG hardware only shader
                    if (Render.UseSinglePassPicking)
                    {
                        this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.PICKSINGLEPASS) != null;
                    }
                    else
                    {
                        // Assign the pick shader program for this primitive
                        if (this.mBuildPrimitiveIsLine)
                        {
                            this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.PICKLINE) != null;

                            // When drawing with OpenGL lines, culling is usually turned off since the lines are like pencils. But the driver doesn't know
                            // this unless we've told it so, and that usually disables the more expensive noise removal/smoothing at the edges.  This has to 
                            // be enabled/disabled at this point since the next may be, triangles/polygons, and should be able to perform their culling
                            // when being snapped.
                            this.mBuildPrimitiveSaveCullFace = this.GetCullFace();
                            this.SetCullFace(RenderConst.CullFace.None);
                        }
                        else
                        {
                            this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.PICK) != null;
                        }
                    }
                }
            }
                // Normal: Assign the Texture/Lighting shader program for this primitive
            else if (this.mBuildPrimitiveIsLine)
            {
                // pushing temporarily means that we don't keep referring to any released (in terms of GL contexts) objects assigned to the effects manager internal storage members, and so invalid an erroneous state of them
                this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.LINE) != null;

                // if drawing lines, always turn off cull face
                this.mBuildPrimitiveSaveCullFace = this.GetCullFace();
                this.SetCullFace(RenderConst.CullFace.None);
            }
            else
            {
                // coping with the previous cg version issue no longer needed - we're now using the multiple effects approach - so now the ProgramId.
                this.mBuildPrimitivePushedProgram = EffectsManager.PushActiveProgram(EffectsManager.ProgramId.LITTEX) != null;
            }

            // assign the memory arrangement layout of the primitive which is the format stored in the PrimitiveDescriptorProgram instances for shader latch up
            // doesn't actually do anything unless the vertex format changes this pass, in which case it forces a mCompile recompilation i.e. 'compile again'
            EffectsManager.SetVertexFormat(this.mBuildPrimitiveVertexType, false);
            // The stored type is the converted one, so point lists reach the native layer as
            // triangle lists.
            this.mBuildPrimitiveType = type;
            this.NativeBeginPrimitive();
        }

        /// <summary>
        /// The previously started primitive, either an intermediate primitive or a vbo buildprimitive
        /// please use the RAII instancer, PrimitiveEnd (see: PrimitiveInstancers.h)
        /// </summary>
        public virtual void EndPrimitive()
        {
            // always reset the color in CgShader just to be sure it works for compares or TEST_GL (won't do this again until a new color/tex vert format is chosen or 16 new shaders qued)
            EffectsManager.SetColor(Color.Black, false);

            // whenever EndPrimitive is called, if the matrix stack changed, the shader might need to be updated.
            if (this.mMatrixStackChangedSinceLastPrimitive)
            {
                // Matrices are sent to the shader only when a stack changed since the last
                // primitive; every Push/Pop/Load/Mult sets the flag.
                EffectsManager.SetMatrices(Matrix4.Identity,
                    this.GetMatrixFromStack(RenderConst.MatrixStack.ModelView),
                    this.GetMatrixFromStack(RenderConst.MatrixStack.Projection), false);
                this.mMatrixStackChangedSinceLastPrimitive = false;
            }

            // update all the uniforms just before entering the shader now, while it's still active, and we've got all the correct phase flags set
            EffectsManager.UpdateUniforms();

            // drawing a primitive or piece of geometry
            this.NativeEndPrimitive();

            // if a program was pushed as active in BeginPrimitive, then pop it off the stack now...
            if (this.mBuildPrimitivePushedProgram)
            {
                EffectsManager.PopActiveProgram();
                this.mBuildPrimitivePushedProgram = false;
            }

            // restore cull face if cached before poly-line and disabling it
            if (this.mBuildPrimitiveSaveCullFace != RenderConst.CullFace._Invalid)
                this.SetCullFace(this.mBuildPrimitiveSaveCullFace);
        }

        /// <summary>
        /// Carries out the conversion to enable drawing of these primitive types
        /// </summary>
		/// <param name="type">the type of the primitive</param>
		void PrimitiveConversionBeginPrimitive(ref RenderConst.PrimitiveType type)
        {
            // if the type is a pointlist, it needs converting to either quads or triangles, in which case we need to specially handle EndVertex forms
            // also store the original type so that we can later determine whether we're drawing outlines i.e. primitivelist or polys which use fill mode
            if (type == RenderConst.PrimitiveType.PointList)
            {
                // Only point lists are converted; every other type passes through and Vertex3 goes
                // straight to NativeEndVertex.
                mBuildPrimitiveTypeConversionActive = true;
                mBuildPrimitiveOriginalType = type;
                mBuildPrimitiveVertCount = 0;
                type = RenderConst.PrimitiveType.TriangleList;

                // can convert this into either quad or triangle render, in the cull face can affect the rendering here, moreover, the functions called below
                // will assert and correctly work if we turn it off - and provided we ignore it, the result will be as expected in the case of triangles,
                // showing that the outline of the triangle is a constant solid line no matter what the orientation. in an effort to equalise line and point
                // lists, always disable culling - since glPointType and glLineType are immidiate when glVertex functions are called, it doesn't matter since
                // we're just converting to equivalent poly rendering.
                mBuildPrimitiveSaveCullFace = this.GetCullFace();
                this.SetCullFace(RenderConst.CullFace.None);
            }
        }

        /// <summary>
        /// Carries out the conversion to enable drawing of these primitive types
        /// </summary>
		/// <param name="v">the vertex position</param>
		void PrimitiveConversionEndVertex(Vector3 v)
        {
            RenderConst.PrimitiveType t = mBuildPrimitiveOriginalType;

            // if the type is a pointlist, it needs converting by sending the same value to a triangle list three times.
            if (t == RenderConst.PrimitiveType.PointList)
            {
                // Each point becomes a triangle with three identical vertices; five points give
                // fifteen vertices.
                NativeEndVertex(v);
                NativeEndVertex(v);
                NativeEndVertex(v);
            }

            // The count is incremented whatever the original type; it is reset only when a
            // point-list conversion starts.
            this.mBuildPrimitiveVertCount++;
        }
        protected virtual void NativeBeginPrimitive() { }

        protected virtual void NativeEndPrimitive() { }

        protected virtual void NativeEndVertex(Vector3 v) { }

        #region Primitive Attributes
        /// <summary>
        /// Normal3 keeps attributes until EndPrimitive is called, where by it has to recheck
        /// for mShaderUniformResetPending if we have more than a few unique shaders.
        /// </summary>
        public virtual void Normal3(Vector3 v) { mBuildPrimitiveNormal = v; }
        public virtual void Normal3(float x, float y, float z) { mBuildPrimitiveNormal = new Vector3(x, y, z); }
        public virtual void Normal3(double x, double y, double z) { mBuildPrimitiveNormal = new Vector3(x, y, z); }

        /// <summary>
        /// Color keeps attributes until EndPrimitive is called, where by it has to recheck
        /// for mShaderUniformResetPending if we have more than a few unique shaders.
        /// </summary>
        public virtual void SetColor(System.Drawing.Color c) { mBuildPrimitiveColor = c; }
        public virtual void SetColor3f(float r, float g, float b)
        {
            float alpha = 1.0f;
            // Components are expected in 0 to 1; values outside that range make Color.FromArgb
            // throw, and the cast truncates, so 0.5 gives 127.
            mBuildPrimitiveColor = Color.FromArgb((int)(alpha * 255f), (int)(r * 255f), (int)(g * 255f), (int)(b * 255f));
        }
        public virtual void SetColor4f(float r, float g, float b, float a)
        {
            mBuildPrimitiveColor = Color.FromArgb((int)(a * 255f), (int)(r * 255f), (int)(g * 255f), (int)(b * 255f));
        }
        public virtual void SetColor3d(double r, double g, double b)
        {
            double alpha = 1.0;
            mBuildPrimitiveColor = Color.FromArgb((int)(alpha * 255.0), (int)(r * 255.0), (int)(g * 255.0), (int)(b * 255.0));
        }
        public virtual void SetColor4d(double r, double g, double b, double a)
        {
            mBuildPrimitiveColor = Color.FromArgb((int)(a * 255.0), (int)(r * 255.0), (int)(g * 255.0), (int)(b * 255.0));
        }

        /// <summary>
        /// TexCoord keeps attributes until EndPrimitive is called, where by it has to recheck
        /// for mShaderUniformResetPending if we have more than a few unique shaders.
        /// </summary>
        public virtual void TexCoord2(Vector2 v) { mBuildPrimitiveTexCoord[0] = v; }
        public virtual void TexCoord2(float s, float t) { mBuildPrimitiveTexCoord[0] = new Vector2(s, t); }
        public virtual void TexCoord2(double s, double t) { mBuildPrimitiveTexCoord[0] = new Vector2(s, t); }
        /// <summary>
        /// Only stages 0 and 1 exist; a larger stage index throws IndexOutOfRangeException.
        /// </summary>
        public virtual void MultiTexCoord2(uint textureStage, Vector2 v) { mBuildPrimitiveTexCoord[textureStage] = v; }
        public virtual void MultiTexCoord2(uint textureStage, double s, double t) { mBuildPrimitiveTexCoord[textureStage] = new Vector2(s, t); }
        #endregion

        #region Primitive FixedPosition
        /// <summary>
        /// EndVertex is the member that will either finish down two calls complexity, add to the mIntermediatePrimitive, or link to the 
        /// vbo. From here the decision to use these other members will be made. The BuildPrimitive then attempts to optimise the vertices
        /// used, i.e. it knows whats coming next and will fill up the settings required before calling through to the vbo 
        /// </summary>
        /// <param name="v"></param>
        public virtual void Vertex3(Vector3 v) 
        {
            // While a point list is being converted, each vertex goes through the conversion,
            // which emits it three times.
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v);
            else
                NativeEndVertex(v);
        }
        public virtual void Vertex3(float x, float y, float z) 
        {
            Vector3 v = new Vector3(x, y, z);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v);
            else
                NativeEndVertex(v);
        }
        public virtual void Vertex3(double x, double y, double z) 
        {
            Vector3 v = new Vector3(x, y, z);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v);
            else
                NativeEndVertex(v);
        }
        public virtual void Vertex3v(float[] v) 
        {
            // Needs at least three elements; only the first three are read.
            Vector3 vec = new Vector3(v[0], v[1], v[2]);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(vec);
            else
                NativeEndVertex(vec);
        }
        public virtual void Vertex2(Vector2 v) 
        {
            Vector3 v2 = new Vector3(v.X, v.Y, 0.0);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v2);
            else
                NativeEndVertex(v2);
        }
        public virtual void Vertex2(float x, float y) 
        {
            Vector3 v = new Vector3(x, y, 0.0);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v);
            else
                NativeEndVertex(v);
        }
        public virtual void Vertex2(double x, double y) 
        {
            Vector3 v = new Vector3(x, y, 0.0);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(v);
            else
                NativeEndVertex(v);
        }
        public virtual void Vertex2v(float[] v) 
        {
            // Z is forced to zero, which places the point in the screen-space plane when drawn
            // under PushScreenSpace.
            Vector3 vec = new Vector3(v[0], v[1], 0.0);
            if (mBuildPrimitiveTypeConversionActive)
                PrimitiveConversionEndVertex(vec);
            else
                NativeEndVertex(vec);
        }
        #endregion
        #endregion

        #region Picking

        #region Pick details handled via PUSH/POP/BEGIN/END
        /// <summary>
        /// RenderGLVerifyPush push the name onto the render name stack.
        /// </summary>
		/// <param name="n">the name</param>
        public virtual void PushName(uint n)
        {
            // Names are ignored outside a pick pass, so ordinary draw code can push names
            // unconditionally.
            if (mPickPhase == PickPhase.Invalid)
                return;

            // for the final pass the users have to call BeginPickRenderPass(PickPhaseFinal) before rendering, and correctly match the number of PushName
            // with the number they made previously in the Depth pass - the partial pass is of course optional ...
            this.mPickCacheIndex = this.mPickCacheIndexTotal;

            // add it to the local mNameStack only for partial pass
            if (mPickPhase == PickPhase.HitFirstPass)
            {
                // The full name stack is copied and cached only in the first hit pass; later
                // passes just recompute the same indexes to look it up.
                this.mNameStack.Add((int)n);

                // cache the current namestack keyed on mPickCacheIndex - this is a count of the number of pushname's made so far during a picking render phase.
                mPickCacheNameStacks.Add(new List<int>(mNameStack));
            }

            // save the last cached namestack that this depth of PushName added for use when PopName is called
            if (this.mPickStackIndex >= mIndexOfLastCachedStackByDepth.Count)
                this.mIndexOfLastCachedStackByDepth.Add(this.mPickCacheIndex);

            // else overwrite the entry already stored for this depth
            else mIndexOfLastCachedStackByDepth[this.mPickStackIndex] = this.mPickCacheIndex;

            // set PickCacheIndex and PickName in the shader, without disturbing the active program instance
            bool proj = this.PickNameInDynamicPrimitiveVertexWEnabled();
            // The pick index, not the raw name, is what goes to the shader; the name stack is
            // recovered through PickCachedNameStack.
            EffectsManager.SetPickName(this.mPickCacheIndex, proj, false);
            if (proj)
                this.SetMirroredPickNameInDynamicPrimitiveVertexW(this.mPickCacheIndex);

            // increment for next name after we've set it - doing second pass - so can generate correct order
            this.mPickCacheIndexTotal++;
            this.mPickStackIndex++;
        }

        /// <summary>
        /// Pop the existing name.
        /// </summary>
        public virtual void PopName()
        {
            if (mPickPhase == PickPhase.Invalid)
                return;

            // note, we don't need to decrement mCacheIndexTotal since we can work out where in the depth the current name was stored
            mPickStackIndex--;
            // A pop with no matching push drives the depth index to -1 and throws here.
            this.mPickCacheIndex = mIndexOfLastCachedStackByDepth[this.mPickStackIndex];

            // remove it from the list
            if (mPickPhase == PickPhase.HitFirstPass)
            {
                int index = this.mNameStack.Count - 1;
                this.mNameStack.RemoveAt(index);
            }

            // as global shader state, re-set this also in dynamic element PopName (this optimization eliminated an enormous amount of shader uniform updates)
            bool depthDiff = this.PickNameInDynamicPrimitiveVertexWEnabled();
            EffectsManager.SetPickName(this.mPickCacheIndex, depthDiff, false);
            if (depthDiff)
                this.SetMirroredPickNameInDynamicPrimitiveVertexW(this.mPickCacheIndex);
        }

        /// <summary>
        /// Call before PushName and any actual rendering. Setup the render context for picking.
        /// </summary>
        public void BeginPickRenderPass(PickPhase phase)
        {
            // A name stack left over from the previous pass means a push was never popped, which
            // would make the cached stacks wrong.
            if (this.mNameStack.Count != 0)
                throw new Exception("Render.BeginPickRenderPass: Name stack is not empty");

            // tell the renderer the current phase, and that matching Push/PopName calls are to
            // be treated as normal realtime picking, or a priority ordered depth/name sequence...
            this.mPickPhase = phase;

            // save previously calculated stack count
            if (mPickPhase != PickPhase.HitFirstPass)
                this.mPickCacheIndexTotalSave = this.mPickCacheIndexTotal;

            // clear counter variables for the next pass
            this.mPickCacheIndex = 0;
            this.mPickCacheIndexTotal = 0;

            // remove any matrices and effects which will interfere
            ResetRenderStates();

            // for the depth information render, force a single ambient drawn polygon
            if (mPickPhase == PickPhase.DepthInformation)
                this.mPickPushedProgram = EffectsManager.PushActiveProgram(TALLENEX.Shared.Graphics3D.EffectsManager.ProgramId.PICKDEPTHPOLY) != null;

                // New: checks whether this is single pass, to use faster CG hardware only shader
            else if (Render.UseSinglePassPicking)
            {
                this.mPickPushedProgram = EffectsManager.PushActiveProgram(TALLENEX.Shared.Graphics3D.EffectsManager.ProgramId.PICKSINGLEPASS) != null;
            }
            else this.mPickPushedProgram = EffectsManager.PushActiveProgram(TALLENEX.Shared.Graphics3D.EffectsManager.ProgramId.PICK) != null;
        }

        /// <summary>
        /// Call after PushName and after all actual rendering. Cleanup the render context after picking.
        /// </summary>
        public void EndPickRenderPass()
        {
            // ensure that in the render code both graphical passes have been of equal content
            if (mPickPhase != PickPhase.HitFirstPass && (this.mPickCacheIndexTotal != this.mPickCacheIndexTotalSave))
                throw new Exception("Render.EndPickRenderPass: Second render pass was given different name stack to first");

            // clear current stack state for next pass
            this.mIndexOfLastCachedStackByDepth.Clear();

            // The pick program is popped only if BeginPickRenderPass actually pushed one.
            if (this.mPickPushedProgram)
            {
                EffectsManager.PopActiveProgram();
                this.mPickPushedProgram = false;
            }

            // no more picking mode states now
            this.mPickPhase = PickPhase.Invalid;
        }

        /// <summary>
        /// RenderGLGetPickCacheNameStack given cache index, return namestack stored during PushName/PopName
        /// validation of indexes must be carried out by calling mPickRenderStateAll.mCacheIndex
        /// </summary>
		/// <param name="index">index</param>
        public List<int> PickCachedNameStack(int index) { return this.mPickCacheNameStacks[index]; }
        #endregion

        #region Rendering enable flags and buffer index counters
        //Enable shader based picking rendering
        public void EnterShaderPickMode()
        {
            this.mShaderPicking = true;
            this.mShaderChangeDuringPickDetected = false;
            this.mCameraChangeDuringPickDetected = false;

            // must clear these when restarting a pick after no shader change has occured during a pick
            mPickCacheIndex = mPickCacheIndexTotal = 0;
            // Cached stacks from an earlier pick are discarded so that indexes from the new pick
            // do not collide with them.
            this.mPickCacheNameStacks.Clear();
        }

        /// <summary>
        /// Leaving the shader pick mode where disabled
        /// </summary>
        public void ExitShaderPickMode()
        {
            this.mShaderPicking = false;

            mPickCacheIndex = mPickCacheIndexTotal = 0;
            this.mPickCacheNameStacks.Clear();
        }
        #endregion
        #endregion

        #region Debug World Markers
        /// <summary>
        /// Add a world marker to the renderer which will be drawn at the end of rendering
        /// </summary>
        /// <param name="pos">world position of the marker</param>
        /// <param name="color">color of the sphere</param>
        /// <param name="size">size of the sphere</param>
        /// <returns>ID if the sphere, can be used in remove</returns>
        public int DebugAddWorldMarkerSphere(Vector3 pos, Color color, double size)
        {
            // IDs wrap to zero after reaching int.MaxValue; a wrapped ID still in use makes
            // Dictionary.Add throw.
            int id = this.mDebugWorldMarkerID++;
            if (this.mDebugWorldMarkerID == int.MaxValue)
                this.mDebugWorldMarkerID = 0;
            mDebugWorldMarkers.Add(id, new DebugWorldMarker(DebugWorldMarker.Type.Sphere, pos, Vector3.Zero, color, size, id));

            return id;
        }

        /// <summary>
        /// Add a world marker to the renderer which will be drawn at the end of rendering
        /// </summary>
        /// <param name="from">line start</param>
        /// <param name="to">line end</param>
        /// <param name="color">color of the line</param>
        /// <param name="width">width of the line</param>
        /// <returns>ID if the line, can be used in remove</returns>
        public int DebugAddWorldMarkerLine(Vector3 from, Vector3 to, Color color, double width = 1)
        {
            int id = this.mDebugWorldMarkerID++;
            if (this.mDebugWorldMarkerID == int.MaxValue)
                this.mDebugWorldMarkerID = 0;
            mDebugWorldMarkers.Add(id, new DebugWorldMarker(DebugWorldMarker.Type.Line, from, to, color, width, id));

            return id;
        }

        /// <summary>
        /// Remove a debug world marker, e.g. when the user has finished using it to debug
        /// </summary>
        /// <param name="id">id of the world marker</param>
        /// <returns>true if removed</returns>
        public bool DebugRemovedWorldMarker(int id)
        {
            return mDebugWorldMarkers.Remove(id);
        }

        /// <summary>
        /// Call to draw all world markers
        /// </summary>
        public void DebugDrawWorldMarkers()
        {
            foreach (KeyValuePair<int, DebugWorldMarker> kvp in mDebugWorldMarkers)
            {
                DebugWorldMarker marker = kvp.Value;
                // draw a sphere
                if (marker.mType == DebugWorldMarker.Type.Sphere)
                {
                    // Spheres are drawn at a fixed 8x8 subdivision, which is enough for markers.
                    DrawSphere(marker.mPosA, marker.mSize, 8, 8, marker.mColor);
                }
                // draw a line
                else if (marker.mType == DebugWorldMarker.Type.Line)
                {
                    SetColor(marker.mColor);
                    SetLineWidth((float)marker.mSize);
                    DrawLine3d(marker.mPosA, marker.mPosB);
                    // Line width is put back to 1 after each line so that one marker's width does
                    // not carry over to the next.
                    SetLineWidth(1);
                }
                else throw new Exception("DebugDrawWorldMarkers - Unhandled type: " + marker.mType);
            }

            ResetRenderStates();
        }
        #endregion

        #region Pivot Widget Functions
        /// <summary>
        /// Enum holding codes for placement of axis
        /// </summary>
        public enum AxisPosition
        {
            None,
            Origin,
            CornerBottomLeft,
            CornerBottomRight,
            CornerTopLeft,
            CornerTopRight
        }

        /// <summary>
        /// The rendering context.  Handle multiple rendering contexts for
        /// multiple views by using multiple swap chains on the D3D 9
        /// device.
        /// </summary>
        public class Context
        {
            /// <summary>
            /// Viewport dimensions.
            /// </summary>
            public Size mViewSize = Size.Empty;

            /// <summary>
            /// Untyped pointer to a device context - if you need typing, cast from here e.g. HDC on Windows. Repeated for dependancy reasons.
            /// </summary>
            public IntPtr mDeviceContext;

            /// <summary>
            /// Untyped pointer to the window handle - if you need typed, cast from here e.g. HWND on Windows. Repeated for dependancy reasons.
            /// </summary>
            public IntPtr mWindowHandle;

            /// <summary>
            /// The viewport string file save/load
            /// </summary>
            public Camera mCamera;
        };

        /// <summary>
        /// Draw a set of axes along the X, Y, Z directions - for a pivot, or an axis widget
        /// </summary>
        public void DrawAxis(AxisPosition position, double scaleAxisLength = 1.0)
        {
            DrawAxis(position, scaleAxisLength, false);
        }
        /// <summary>
        /// Draw a viewport axis widget, static or dynamic attached to an origin
        /// </summary>
        public void DrawAxis(AxisPosition position, double scaleAxisLength = 1.0, bool forCAM = false)
        {
            SetLightingEnabled(true);

            // determine the origin, scale factor for the axis length and the resulting rotation matrices
            Vector3 origin;
            double arrowScale;
            Matrix3 axes;
            switch (position)
            {
                case AxisPosition.None:
                {
                    // don't bother!
                    return;
                }
                case AxisPosition.Origin:
                {
                    // At the origin the axis length follows the camera scale, so it keeps a
                    // constant share of the view while zooming.
                    arrowScale = 0.15 * mCurrentContext.mCamera.Scale;
                    origin = Vector3.Zero;
                    axes = Matrix3.Identity;	// obsolete rotation?
                    break;
                }
                case AxisPosition.CornerBottomLeft:
                case AxisPosition.CornerBottomRight:
                case AxisPosition.CornerTopLeft:
                case AxisPosition.CornerTopRight:
                {
                    PushScreenSpace(true);
                    // For corner placements, a pixel-sized projection is pushed, so the 50 pixel
                    // arrow scale below is in screen pixels.
                    Camera.AdjustProjectionMatrixForScreenSpaceOverlay();

                    // Only bottom-left sits at 10% of the viewport; the other three corners all
                    // use the 90% point, so this gives a single position.
                    origin = new Vector3(position == AxisPosition.CornerBottomLeft ? mCurrentContext.mCamera.ViewportSize / 10.0 :
                        mCurrentContext.mCamera.ViewportSize - mCurrentContext.mCamera.ViewportSize / 10.0, 0.0);
                    // The inverse of the camera basis turns the world axes into view space, so the
                    // widget rotates with the camera.
                    Matrix3.AxesRotation(mCurrentContext.mCamera.Right, mCurrentContext.mCamera.Up, mCurrentContext.mCamera.Out)
                        .GetInverse(out axes);
                    arrowScale = 50.0;
                    PushLightingRig(mPivotLightingRig, Color.FromArgb(255, 255, 255, 255));
                    break;
                }
                default:
                    throw new NotImplementedException(string.Format("{0} axis position has not been implemented yet", position));
            }

            // Example: at a corner with scale 1, the shafts end at 35 pixels and the labels sit at
            // 57.5 pixels from the origin.
            arrowScale *= scaleAxisLength;

            // draw the axes
            Vector3[] vAxis = new Vector3[3];
            Vector3[] vArrow = new Vector3[3];
            Vector3[] vText = new Vector3[3];
            System.Drawing.Color[] vAxisColor = new System.Drawing.Color[3];
            vAxis[0] = axes.Column1;
            if (forCAM)
                vAxis[0] = -vAxis[0];
            vAxis[1] = axes.Column2;
            vAxis[2] = axes.Column3;
            vAxisColor[0] = System.Drawing.Color.Red;
            vAxisColor[1] = System.Drawing.Color.Green;
            vAxisColor[2] = System.Drawing.Color.Blue;
            for (int i = 0; i < 3; ++i)
            {
                vArrow[i] = origin + 0.7 * arrowScale * vAxis[i];
                vText[i] = origin + 1.15 * arrowScale * vAxis[i];
            }

            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
            SetLineWidth(2);

            for (int j = 0; j < 3; ++j)
            {
                BeginPrimitive(RenderConst.PrimitiveType.LineList);
                {
                    SetColor(vAxisColor[j]);
                    Vertex3(origin);
                    Vertex3(vArrow[j]);
                }
                EndPrimitive();
            }
            SetLineWidth(1);

            // cone size
            double baseRadius = 0.3 * arrowScale;
            double coneRadius = 0.08 * arrowScale;
            // draw a cone at the end of each axis line
            for (int j = 0; j < 3; ++j)
                DrawCone(vArrow[j], vAxis[j], baseRadius, coneRadius, vAxisColor[j]);

            string[] axisLabels = { "X", "Y" };
            if (forCAM)
                axisLabels = new string[] { "Y", "X" };

            // Labels are drawn unlit so that their colours stay pure.
            SetLightingEnabled(false);

            SetColor(System.Drawing.Color.Red);
            DrawText(vText[0], axisLabels[0], TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            SetColor(System.Drawing.Color.Green);
            DrawText(vText[1], axisLabels[1], TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            SetColor(System.Drawing.Color.Blue);
            DrawText(vText[2], "Z", TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            // The corner cases pushed both screen space and lighting, so both must be popped; the
            // origin case pushed neither.
            if (position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerBottomRight ||
                position == AxisPosition.CornerTopRight || position == AxisPosition.CornerTopLeft)
            {
                PopScreenSpace();
                PopLightingRig();
            }

            ResetRenderStates();
        }

        public void DrawCoordinateSystem(CoordinateSystem coords)
        {
            // determine the origin, scale factor for the axis length and the resulting rotation matrices
            Vector3 origin;
            double arrowScale;
            double arrowScaleFactor = 0.15;

            arrowScale = arrowScaleFactor * mCurrentContext.mCamera.Scale;
            origin = coords.Origin;

            // draw the axes
            Vector3[] axes = new Vector3[3];
            Vector3[] vArrow = new Vector3[3];
            Vector3[] vText = new Vector3[3];
            System.Drawing.Color[] vAxisColor = new System.Drawing.Color[3];

            axes[0] = coords.AxisX;
            axes[1] = coords.AxisY;
            axes[2] = coords.AxisZ;

            vAxisColor[0] = System.Drawing.Color.Red;
            vAxisColor[1] = System.Drawing.Color.Green;
            vAxisColor[2] = System.Drawing.Color.Blue;

            for (int i = 0; i < 3; ++i)
            {
                vArrow[i] = origin + 0.7 * arrowScale * axes[i];
                vText[i] = origin + 1.15 * arrowScale * axes[i];
            }

            ResetRenderStates();
            SetLineWidth(2);

            // All three axes go in one line list, with the colour set per pair of vertices.
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            for (int j = 0; j < 3; ++j)
            {
                SetColor(vAxisColor[j]);
                Vertex3(origin);
                Vertex3(vArrow[j]);
            }
            EndPrimitive();

            SetLineWidth(1);

            SetColor(System.Drawing.Color.Red);
            DrawText(vText[0], "X", TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            SetColor(System.Drawing.Color.Green);
            DrawText(vText[1], "Y", TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            SetColor(System.Drawing.Color.Blue);
            DrawText(vText[2], "Z", TextType.Big,
                FontManager.HorizontalAlignment.Centre, FontManager.VerticalAlignment.Centre);

            // cone size
            double baseRadius = 0.3 * arrowScale;
            double coneRadius = 0.08 * arrowScale;
            // draw a cone at the end of each axis line
            SetLightingEnabled(true);
            for (int j = 0; j < 3; ++j)
                DrawCone(vArrow[j], axes[j], baseRadius, coneRadius, vAxisColor[j]);

            ResetRenderStates();
        }
        #endregion

        #region Draw View-cube, watermsk, axis and lens flare
        public void DrawPickViewCube(View3DControl control, AxisPosition position, double overallScale = 1.0)
        {
            Vector3 origin;
            double arrowScale = 50.0;
            // The names are swapped against their use: minX is the right edge position and maxX
            // the left, used by the left test below.
            double minX = Impl.CurrentContext.mCamera.ViewportSize.X - (Impl.CurrentContext.mCamera.ViewportSize.X / 10.0);
            double maxX = Impl.CurrentContext.mCamera.ViewportSize.X / 10.0;
            double minY = Impl.CurrentContext.mCamera.ViewportSize.Y / 8.0;
            double maxY = Impl.CurrentContext.mCamera.ViewportSize.Y - (Impl.CurrentContext.mCamera.ViewportSize.Y / 8.0);

            // determine origin position from enum, adjust projection matrix for overlaying screenspace bit
            bool left = position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerTopLeft;
            bool bottom = position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerBottomRight;
            origin = new Vector3(left ? maxX : minX, bottom ? minY : maxY, 0.0);

            double vpsScale = 2.0 / Math.Min(control.Size.Width, control.Size.Height);
            double scale = vpsScale * Impl.CurrentContext.mCamera.Scale;

            Matrix3 axis;
            // A rotation by zero angle gives identity, so the face normals below stay in cube
            // space.
            Matrix3.AxisAngleRotation(Impl.Camera.Forward, 0).GetInverse(out axis);

            Vector3 worldPosition = Impl.CurrentContext.mCamera.EyePosition + Impl.CurrentContext.mCamera.Forward * Impl.CurrentContext.mCamera.Scale * 2.3;

            double cubeScreenRadiusFactor = 1.3 ;
            double cubeScreenSize = (arrowScale * cubeScreenRadiusFactor) * (overallScale);
            double cubeScreenRadius = cubeScreenSize * 0.5;

            Box cube = new Box(new Vector3(-cubeScreenRadius, -cubeScreenRadius, -cubeScreenRadius),
                new Vector3(cubeScreenRadius, cubeScreenRadius, cubeScreenRadius));

            TALLENEX.Shared.Geometry.SolidModel.Plane pp = new TALLENEX.Shared.Geometry.SolidModel.Plane(Impl.CurrentContext.mCamera.ViewFrustum.NearPlane.Equation, Impl.CurrentContext.mCamera.ViewFrustum.NearPlane.Equation[3]);
            foreach (Face face in new BrepSolid(Lump.CreateFromBox(cube)).FaceList)
            {
                TALLENEX.Shared.Geometry.SolidModel.Plane fp = (TALLENEX.Shared.Geometry.SolidModel.Plane)face.Surface;
                Vector3 worldNormal = axis * fp.Normal;
                // Only faces whose normal points toward the camera, with a negative dot product,
                // get an outline.
                double dot = Impl.CurrentContext.mCamera.Forward % fp.Normal;
                if (dot < 0.0)
                {
                    List<Vector2> vertexPositions = new List<Vector2>();
                    foreach (Vector3 point in face.LoopList.First().GetLoopFacets())
                    {
                        Vector3 pointPosition = axis * point;
                        pointPosition += worldPosition;
                        Vector3 proj = Impl.CurrentContext.mCamera.ViewProjectionMatrix * pointPosition;

                        System.Drawing.Point res = GetClientPosition(pointPosition);
                        // The client Y is flipped back to bottom-up, then the point is moved from
                        // the view centre to the widget origin.
                        res.Y = control.Size.Height - res.Y;
                        res.X += (-control.Size.Width / 2) + (int)origin.X;
                        res.Y += (-control.Size.Height / 2) + (int)origin.Y;

                        vertexPositions.Add(new Vector2(res.X, res.Y)); // rounding errors?
                    }
                    Vector2[] verts = vertexPositions.ToArray();
                    Impl.SetColor(System.Drawing.Color.Red);
                    {	// temp border redraw
                        Impl.PushScreenSpace(true);
                        Impl.EnableLineDrawState(RenderConst.LineDrawState.LineSmooth);
                        Impl.SetLineWidth(2.0f);
                        // The last vertex joins back to the first to close each face outline.
                        for(int i = 0; i < verts.Length; i++)
                            Impl.DrawLine2d(verts[i], i + 1 == verts.Length ? verts[0] : verts[i + 1]);
                        Impl.DisableLineDrawState(RenderConst.LineDrawState.LineSmooth);
                        Impl.SetLineWidth(1.0f);
                        Impl.PopScreenSpace();
                    }
                }
            }
        }

        /// <summary>
        /// Draw a viewport cube widget for asset navigation in 3D - FUTURE
        /// </summary>
        public void DrawViewCube(AxisPosition position, string PlusY, string MinusY, string PlusX, string MinusX, string PlusZ, string MinusZ,
            double overallScale = 1.0,
            bool pickDraw = false)
        {
            // ensure full colour (bright) rendering
            SetLightingEnabled(true);

            // determine the origin, scale factor for the axis length and the resulting rotation matrices
            Vector3 origin;
            double arrowScale;
            Matrix3 axes;
            switch (position)
            {
                case AxisPosition.None:
                {
                    // don't bother!
                    return;
                }
                
                case AxisPosition.Origin:
                {
                    arrowScale = 0.15 * mCurrentContext.mCamera.Scale * overallScale;
                    origin = Vector3.Zero;
                    axes = Matrix3.Identity;	// obsolete rotation?
                    break;
                }
                
                case AxisPosition.CornerBottomLeft:
                case AxisPosition.CornerBottomRight:
                case AxisPosition.CornerTopLeft:
                case AxisPosition.CornerTopRight:
                {
                    PushScreenSpace(true);
                    Camera.AdjustProjectionMatrixForScreenSpaceOverlay();

                    // As in DrawPickViewCube, minX is the right edge position and maxX the left,
                    // so left corners use maxX.
                    double minX = mCurrentContext.mCamera.ViewportSize.X - (mCurrentContext.mCamera.ViewportSize.X / 10.0);
                    double maxX = mCurrentContext.mCamera.ViewportSize.X / 10.0;
                    double minY = mCurrentContext.mCamera.ViewportSize.Y / 8.0;
                    double maxY = mCurrentContext.mCamera.ViewportSize.Y - (mCurrentContext.mCamera.ViewportSize.Y / 8.0);

                    // determine origin position from enum, adjust projection matrix for overlaying screenspace bit
                    bool left = position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerTopLeft;
                    bool bottom = position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerBottomRight;
                    origin = new Vector3(left ? maxX : minX, bottom ? minY : maxY, 0.0);

                    Matrix3.AxesRotation(mCurrentContext.mCamera.Right, mCurrentContext.mCamera.Up, mCurrentContext.mCamera.Out)
                        .GetInverse(out axes);
                    arrowScale = 50.0;
                    PushLightingRig(mPivotLightingRig, Color.FromArgb(255, 255, 255, 255));
                    break;
                }

                default:
                    throw new NotImplementedException(string.Format("{0} axis position has not been implemented yet", position));
            }

            // cube and faces size 
            double cubeScreenRadiusFactor = 1.3 ;
            // With arrowScale 50 and overall scale 1, the cube is 65 units wide, with half-size
            // 32.5 and labels placed at 33.15.
            double cubeScreenSize = (arrowScale * cubeScreenRadiusFactor) * (overallScale);
            double cubeScreenRadius = cubeScreenSize * 0.5;
            // 0.51 of the size places the labels just outside the faces, at 0.5, so they do not
            // z-fight with the solid box.
            double cubeScreenTextStart = cubeScreenSize * 0.51;

            Box cube = new Box(new Vector3(-cubeScreenRadius, -cubeScreenRadius, -cubeScreenRadius),
                new Vector3(cubeScreenRadius, cubeScreenRadius, cubeScreenRadius));

            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);

            // cube rotation
            PushMatrix();

            Matrix4 xform = Matrix4.RotationMatrix(axes);
            xform.Translation = origin;

            MultMatrix(xform);

            // Text is fitted into 90% of a face edge.
            Vector2 vectorViewportBounds = new Vector2(cubeScreenSize * 0.9, cubeScreenSize * 0.9);

            Color textColour = Color.FromArgb(240, Color.AntiqueWhite);

            if (pickDraw)
                Impl.PickDrawBoxSolid(cube);
            else
            {
                // draw instant cube
                SetLineWidth(1.0f);
                Impl.DrawBoxOutline(cube, Color.Black);

                Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
                // A translucent black fill darkens whatever lies behind the cube.
                Impl.DrawBoxSolid(cube, Color.FromArgb(128, Color.Black));

                // vector text
                Vector2[] textSizes = new Vector2[6];

                textSizes[0] = Impl.GetVectorTextScaleToFitBounds(PlusX, vectorViewportBounds);
                textSizes[1] = Impl.GetVectorTextScaleToFitBounds(MinusX, vectorViewportBounds);
                textSizes[2] = Impl.GetVectorTextScaleToFitBounds(PlusY, vectorViewportBounds);
                textSizes[3] = Impl.GetVectorTextScaleToFitBounds(MinusY, vectorViewportBounds);
                textSizes[4] = Impl.GetVectorTextScaleToFitBounds(PlusZ, vectorViewportBounds);
                textSizes[5] = Impl.GetVectorTextScaleToFitBounds(MinusZ, vectorViewportBounds);

                // using the smallest text size permits uniformly sized text around a cube
                Vector2 smallest = textSizes[0];
                for (int i = 1; i < 6; i++)
                {
                    smallest.X = Math.Min(textSizes[i].X, smallest.X);
                    smallest.Y = Math.Min(textSizes[i].Y, smallest.Y);
                }

                // draw the 6 faces now
                Impl.DrawVectorTextUsingScale(PlusX, textColour, smallest, 
                    new Vector3(cubeScreenTextStart, 0.0, 0.0),
                    new Vector3(0.0, 1.0, 0.0),
                    new Vector3(0.0, 0.0, 1.0));
                Impl.DrawVectorTextUsingScale(MinusX, textColour, smallest, 
                    new Vector3(-cubeScreenTextStart, 0.0, 0.0),
                    new Vector3(0.0, -1.0, 0.0),
                    new Vector3(0.0, 0.0, 1.0));
                Impl.DrawVectorTextUsingScale(PlusY, textColour, smallest, 
                    new Vector3(0.0, cubeScreenTextStart, 0.0),
                    new Vector3(-1.0, 0.0, 0.0),
                    new Vector3(0.0, 0.0, 1.0));
                Impl.DrawVectorTextUsingScale(MinusY, textColour, smallest, 
                    new Vector3(0.0, -cubeScreenTextStart, 0.0),
                    new Vector3(1.0, 0.0, 0.0),
                    new Vector3(0.0, 0.0, 1.0));
                Impl.DrawVectorTextUsingScale(PlusZ, textColour, smallest, 
                    new Vector3(0.0, 0.0, cubeScreenTextStart),
                    new Vector3(0.0, 1.0, 0.0),
                    new Vector3(-1.0, 0.0, 0.0));
                Impl.DrawVectorTextUsingScale(MinusZ, textColour, smallest, 
                    new Vector3(0.0, 0.0, -cubeScreenTextStart),
                    new Vector3(0.0, 1.0, 0.0),
                    new Vector3(1.0, 0.0, 0.0));
            }

            PopMatrix();

            // The corner cases pushed both screen space and lighting in the switch; both must be
            // popped here.
            if (position == AxisPosition.CornerBottomLeft || position == AxisPosition.CornerBottomRight ||
                position == AxisPosition.CornerTopRight || position == AxisPosition.CornerTopLeft)
            {
                PopScreenSpace();
                PopLightingRig();
            }

            ResetRenderStates();
        }

        /// <summary>
        /// Draw a viewport watermark - useful for marketing and version context
        /// </summary>
        public void DrawWatermark()
        {
            Impl.PushScreenSpace(true);

            Impl.SetColor(Color.FromArgb(80, Color.White));
            Impl.SetLightingEnabled(false);
            Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
            Impl.GetViewPortSize();
            // The position is fixed in pixels near the bottom-left under the screen-space
            // projection.
            Vector2 pos = new Vector2(5, 15);

            string renderAPI;
            if (Impl.GetAPI() == RenderAPI.OpenGL)
                renderAPI = "GL";
            else if (Impl.GetAPI() == RenderAPI.DirectX)
                renderAPI = "DX";
            else renderAPI = "U";

            if (SafeRenderingMode)
                renderAPI += "S";
            // Lite mode replaces the shader postfix, and the postfix is queried only when the
            // effects manager is initialised.
            if (LiteMode)
                renderAPI += "L";
            else if (EffectsManager.IsInitialised)
                renderAPI += EffectsManager.GetShaderFilenamePostfix();

            renderAPI += " [" +
                EffectsManager.NumValidShaderPrograms + "]";

            Impl.DrawText(pos, renderAPI, TextType.Regular,
                FontManager.HorizontalAlignment.Left, FontManager.VerticalAlignment.Top);

            Impl.PopScreenSpace();
            Impl.ResetRenderStates();
        }

        /// <summary>
        /// Draw a viewport lens flare on top of a light that casts lens flare
        /// </summary>
        /// <param name="light">the light</param>
        public void DrawLensFlare(Light light) { Render.LensFlare.DrawLensFlare(light); }

        /// <summary>
        /// draws a crosshairs at the centre of a viewport
        /// </summary>
        public void DrawCrosshairs()
        {
            // The crosshair is drawn only in fly mode; every other camera mode does nothing.
            if (mCurrentContext.mCamera.CameraMode == Camera.ControlMode.Fly)
            {
                PushScreenSpace(true);

                Vector2 v;
                Vector2 vOrigin = new Vector2(mCurrentContext.mViewSize.Width / 2, mCurrentContext.mViewSize.Height / 2);
                // A half-pixel offset centres the lines on pixel centres.
                vOrigin.X += 0.5;	// 1 extra pixel
                vOrigin.Y += 0.5;
                double radius = 50.0;
                const int NumVerts = 32; // circle with n verts for nice outline

                // draw a circle
                EnableLineDrawState(RenderConst.LineDrawState.LineSmooth);
                SetBlendMode(RenderConst.BlendMode.Translucent);
                SetColor(Color.FromArgb(200, 255, 255, 255));

                BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
                for (int n = 0; n < NumVerts; ++n)
                {
                    // 32 evenly spaced vertices; the line loop closes the circle without repeating
                    // the first point.
                    double theta = (2 * Math.PI * n) / NumVerts;
                    v.X = vOrigin.X + radius * Math.Cos(theta);
                    v.Y = vOrigin.Y + radius * Math.Sin(theta);
                    Vertex2(v);
                }
                EndPrimitive();

                // draw the gun sights
                BeginPrimitive(RenderConst.PrimitiveType.LineList);

                Vertex2(vOrigin);
                Vertex2(vOrigin + new Vector2(radius, 0));
                Vertex2(vOrigin);
                Vertex2(vOrigin + new Vector2(0, radius));
                Vertex2(vOrigin);
                Vertex2(vOrigin + new Vector2(-radius, 0));
                Vertex2(vOrigin);
                Vertex2(vOrigin + new Vector2(0, -radius));

                EndPrimitive();

                PopScreenSpace();
                ResetRenderStates();
            }
        }
        #endregion

        #region Text Output

        /// <summary>
        /// Set the font face and size
        /// </summary>
        /// <param name="fontFamilyName">the font family</param>
        /// <param name="fontSize">the font size</param>
        public bool SetFontAndSize(string fontFamilyName, float fontSize)
        {
            // always track the current font even if no Impl yet - on Impl created / SetFontAndSize will be called automatically on first render
            if (fontFamilyName == null)
            {
                this.mCurrentFontFamily = fontFamilyName;
            }

            // bounding
            if (fontSize < MinimumFontSize)
                fontSize = MinimumFontSize;
            if (fontSize > MaximumFontSize)
                fontSize = MaximumFontSize;


            FontManager text1, text2, text3;
            Font f;
            try
            {
                // The big font is two points larger and bold; the regular and outline managers
                // share the plain font.
                f = new Font(fontFamilyName, fontSize + 2, FontStyle.Bold);
                text1 = Render.Factory.CreateFontManager(f);

                f = new Font(fontFamilyName, fontSize);
                text2 = Render.Factory.CreateFontManager(f);
                text3 = Render.Factory.CreateFontManager(f, true);
            }
            catch (ArgumentException e)
            {
                EventLog.LogError(this, e.Message);
                return false;
            }
			
			// kill old FontManager (so we don't leak GL display list memory)
            if (mTextRenderers[(int)TextType.Big] != null)
                mTextRenderers[(int)TextType.Big].Dispose();
            if (mTextRenderers[(int)TextType.Regular] != null)
                mTextRenderers[(int)TextType.Regular].Dispose();
            if (mTextRenderers[(int)TextType.Outline] != null)
                mTextRenderers[(int)TextType.Outline].Dispose();

            mTextRenderers[(int)TextType.Big] = text1;
            mTextRenderers[(int)TextType.Regular] = text2;
            mTextRenderers[(int)TextType.Outline] = text3;

            mCurrentFontFamily = fontFamilyName;
            mCurrentFontSize = fontSize;

            return true;
        }

        /// <summary>
        /// Get text size for a particular font
        /// </summary>
        /// <param name="text">the string to measure</param>
        /// <returns>the text size</returns>
        public Vector2 MeasureString(string text, TextType textType) 
        { return this.mTextRenderers[(int)textType].MeasureString(text); }

        /// <summary>
        /// Draw string in the async text buffer that will be sent to the gpu 
        /// Args:
        ///		Text position: the left baseline point of the drawn string (where it is placed)
        ///		text: the text itself
        ///		colourNumber: a small integer referring to a global list of colours set by the 
        ///		application. (see SetColour @ render.h)
        /// see also: SetColourArray()
        /// </summary>
        /// <param name="textPosition">bottom left point of the text in world space</param>
        /// <param name="text">the string to draw</param>
        public void DrawText(Vector3 textPosition, string text, TextType textType) 
        { this.mTextRenderers[(int)textType].Draw(textPosition, text, FontManager.HorizontalAlignment.Left, FontManager.VerticalAlignment.Bottom); }
        public void DrawText(Vector3 textPosition, string text, TextType textType,
            FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment) 
        { this.mTextRenderers[(int)textType].Draw(textPosition, text, horizontalAlignment, verticalAlignment); }
        public void DrawText(Vector2 textPosition, string text, TextType textType,
            FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment) 
        { this.mTextRenderers[(int)textType].Draw(new Vector3(textPosition, 0.0), text, horizontalAlignment, verticalAlignment); }

        /// <summary>
        /// Draw text with a background box inflated by a Render.TextBoxPadding
        /// </summary>
        /// <param name="worldPosition">world position of the text and box</param>
        /// <param name="text">the text to show</param>
        /// <param name="horizontalAlignment"></param>
        /// <param name="verticalAlignment"></param>
        /// <param name="textColor"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="borderColor"></param>
        /// <param name="depthTest"></param>
        public void DrawTextWithBox(Vector3 worldPosition, string text,
            FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment,
            Color textColor, Color backgroundColor, Color borderColor, bool depthTest)
        {
            Rectangle box = GetTextRectangle(worldPosition, text, horizontalAlignment, verticalAlignment);

            // need to flip down into GUI space from OpenGL client space flow
            Vector2 topLeft = new Vector2(box.Left, (double)mCurrentContext.mViewSize.Height - box.Bottom);
            Vector2 bottomRight = new Vector2(box.Right, (double)mCurrentContext.mViewSize.Height - box.Top);

            // check that this isn't behind the camera - if so don't render it
            if ((worldPosition - mCurrentContext.mCamera.EyePosition) % mCurrentContext.mCamera.Forward < 0)
                return;

            // further - check that this isn't outside the clip space (manually)
            Vector3 projectedCoords = (mCurrentContext.mCamera.ViewProjectionMatrix * worldPosition);
            Vector3 csMin = Camera.GetClipSpaceMin(), csMax = Camera.GetClipSpaceMax();
            // Points outside the clip box on X or Y, or in front of the near limit on Z, are
            // skipped; there is no far-Z test.
            if (projectedCoords.X < csMin.X || projectedCoords.X > csMax.X || projectedCoords.Y < csMin.Y || projectedCoords.Y > csMax.Y || projectedCoords.Z < csMin.Z)
                return;

            // Flip the depth - no need to specifically use XNA vector projection here, since the manual 
			// example above is based on the OpenGL camera without module class wrappers!
            double depth = -projectedCoords.Z;

            // draw the rectangle before this text, to add a mini showcase box, and enable depth testing for it also
            PushScreenSpace(true);

            // PushScreenSpace has just turned depth testing off, so it must be turned back on here
            // when a depth-tested box is wanted.
            if (depthTest) EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
            DrawShapeRectangle(topLeft, bottomRight, backgroundColor, depth);
            DrawRectangleBorder(topLeft, bottomRight, borderColor, depth);
            // PopScreenSpace turns depth testing back on, so the next line is needed to keep text
            // untested when depthTest is false.
            PopScreenSpace();

            // and fixup the depth test again - since this is the text pass
            if (!depthTest) DisableDepthStencilState(RenderConst.DepthStencilState.DepthTest);

            // don't enable depth writemask for text pass
            DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

            // and the text will be placed above the box, using the depth test to place it at the correct depth   
            SetColor(textColor);
            DrawText(worldPosition, text, TextType.Regular, horizontalAlignment, verticalAlignment);

            // this is required to get the rest of the passes actually working...
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
        }

        /// <summary>
        /// Draw text with a background box inflated by a Render.TextBoxPadding
        /// </summary>
        /// <param name="screenPosition">GUI space position - note that UP is -Y, DOWN is +Y, i.e. opposite to the usual OpenGL default x/y plane</param>
        /// <param name="text">the text to show</param>
        /// <param name="horizontalAlignment"></param>
        /// <param name="verticalAlignment"></param>
        /// <param name="textColor"></param>
        /// <param name="backgroundColor"></param>
        /// <param name="borderColor"></param>
        /// <param name="depthTest"></param>
        public void DrawTextWithBox(Vector2 screenPosition, string text,
            FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment,
            Color textColor, Color backgroundColor, Color borderColor, bool depthTest)
        {
            Rectangle box = GetTextRectangle(screenPosition, text, horizontalAlignment, verticalAlignment);

            // need to flip down into OpenGL client space from GUI space flow
            Vector2 topLeft = new Vector2(box.Left, box.Top);
            Vector2 bottomRight = new Vector2(box.Right, box.Bottom);

            // the text rectangle in screen position GUI space flips upwards, and the depth test is disabled, so just blend over?
            PushScreenSpace(true);
            // The box and text are drawn at zero depth, with depth testing off inside screen
            // space, so the depthTest argument has no effect in this overload.
            DrawShapeRectangle(topLeft, bottomRight, backgroundColor, 0.0);
            DrawRectangleBorder(topLeft, bottomRight, borderColor, 0.0);

            // don't enable depth writemask for text pass
            DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);

            // and the text will be placed above the box, using the depth test to place it at the correct depth   
            SetColor(textColor);
            DrawText(screenPosition, text, TextType.Regular, horizontalAlignment, verticalAlignment);

            PopScreenSpace();

            // this is required to get the rest of the passes actually working...
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
        }
        
        /// <summary>
        /// Get the text rectangle for text in world coordinates, at the desired alignment.
        /// This could be saved i.e. cached so we don't recalculate it with every attempt to draw
        /// the text, the functions only need to be recalculated when the world position changes
        /// or the text changes, or alternatively when the view changes - e.g. a view object being
        /// popped onto the render thread is what will do this for GUI text, and scale based on
        /// bounding box (through which text boxes will be cached)...
        /// </summary>
        public Rectangle GetTextRectangle(Vector3 textPosition, string text, FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment)
        {
            Point screenSpacePosition = GetClientPosition(textPosition);
            Vector2 size = MeasureString(text, TextType.Regular);

            // Left and Top alignment need no shift; the position is already the top-left corner.
            if (horizontalAlignment == FontManager.HorizontalAlignment.Right) screenSpacePosition.X -= (int)size.X;
            else if (horizontalAlignment == FontManager.HorizontalAlignment.Centre) screenSpacePosition.X -= (int)size.X / 2;

            if (verticalAlignment == FontManager.VerticalAlignment.Bottom) screenSpacePosition.Y -= (int)size.Y;
            else if (verticalAlignment == FontManager.VerticalAlignment.Centre) screenSpacePosition.Y -= (int)size.Y / 2;

            Rectangle box = new Rectangle(screenSpacePosition.X, screenSpacePosition.Y, (int)size.X, (int)size.Y);
            // Example: 40 by 12 pixel text becomes a 52 by 24 box, with a 6 pixel padding on each
            // side.
            box.Inflate(TextBoxPadding, TextBoxPadding);

            return box;
        }

        /// <summary>
        /// Get the text rectangle for text in GUI coordinates, at the desired alignment.
        /// </summary>
        public Rectangle GetTextRectangle(Vector2 textPosition, string text, FontManager.HorizontalAlignment horizontalAlignment, FontManager.VerticalAlignment verticalAlignment)
        {
            Point screenSpacePosition = new Point((int)textPosition.X, (int)textPosition.Y);
            Vector2 size = MeasureString(text, TextType.Regular);

            if (horizontalAlignment == FontManager.HorizontalAlignment.Right) screenSpacePosition.X -= (int)size.X;
            else if (horizontalAlignment == FontManager.HorizontalAlignment.Centre) screenSpacePosition.X -= (int)size.X / 2;

            if (verticalAlignment == FontManager.VerticalAlignment.Bottom) screenSpacePosition.Y -= (int)size.Y;
            else if (verticalAlignment == FontManager.VerticalAlignment.Centre) screenSpacePosition.Y -= (int)size.Y / 2;

            Rectangle box = new Rectangle(screenSpacePosition.X, screenSpacePosition.Y, (int)size.X, (int)size.Y);
            box.Inflate(TextBoxPadding, TextBoxPadding);

            return box;
        }

        /// <summary>
        /// Draws a rectangle border around an arbitary 3D position, by calculating the plane offset and xy position, this will make the 
        /// border appear 
        /// </summary>
        public void DrawRectangleBorder(Vector2 topLeft, Vector2 bottomRight, Color color, double depth)
        {
            BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
            {
                SetColor(color);
                Vertex3(topLeft.X, topLeft.Y, depth);
                Vertex3(bottomRight.X, topLeft.Y, depth);
                Vertex3(bottomRight.X, bottomRight.Y, depth);
                Vertex3(topLeft.X, bottomRight.Y, depth);
            }
            EndPrimitive();
        }

        /// <summary>
        /// Get the vector text scale required to just fit a string into the square
        /// </summary>
        public Vector2 GetVectorTextScaleToFitBounds(string text, Vector2 bounds) { return FontManager.GetVectorTextScaleToFitBounds(text, bounds); }

        /// <summary>
        /// Draw a string of text using Vector lines - scaled to fit within a certain bounds,
        /// tightly wrapping them
        /// </summary>
        /// <param name="text">the text</param>
        /// <param name="color">the text colour</param>
        /// <param name="centrePos">the text position</param>
        /// <param name="bounds">the bounding sides of the text</param>
        public void DrawVectorTextWithinBounds(string text, Color color, Vector3 centrePos, Vector2 bounds, Vector3 forwardAxis, Vector3 upAxis)
        {
            FontManager.DrawVectorTextWithinBounds(text, color, centrePos, bounds, forwardAxis, upAxis);
        }

        public void DrawVectorTextUsingScale(string text, Color color, Vector2 scale, 
            Vector3 centrePos, Vector3 forwardAxis, Vector3 upAxis)
        {
            FontManager.DrawVectorTextUsingScale(text, color, scale, centrePos, forwardAxis, upAxis);
        }
        #endregion // Text Output

        #region Draw Basic Shapes
        /// <summary>
        /// Draw a line with an arrow prismoid at each appropriate end
        /// </summary>
        /// <param name="start">The world start position of the line</param>
        /// <param name="end">The world end position of the line</param>
        /// <param name="startArrow">Where to draw an arrow head</param>
        /// <param name="endArrow">Where to draw an arrow head</param>
        /// <param name="color">the line colour, filled in the same colour as well as the outline</param>
        public void DrawLineWithArrowHead(Vector3 start, Vector3 end, 
            ArrowHeadStyle startArrow, ArrowHeadStyle endArrow, Color color, float lineWidth)
        {
            DrawLineWithArrowHead(start, end, startArrow, endArrow, color, lineWidth, 20);
        }

        /// <summary>
        /// Draw a line with an arrow prismoid at each appropriate end
        /// </summary>
        /// <param name="start">The world start position of the line</param>
        /// <param name="end">The world end position of the line</param>
        /// <param name="startArrow">Where to draw an arrow head</param>
        /// <param name="endArrow">Where to draw an arrow head</param>
        /// <param name="color">the line colour, filled in the same colour as well as the outline</param>
        public void DrawLineWithArrowHead(Vector3 start, Vector3 end, 
            ArrowHeadStyle startArrow, ArrowHeadStyle endArrow, Color color, float lineWidth, double arrowSize)
        {
            double startScale = mCurrentContext.mCamera.GetScalePerPixel(start);
            double endScale = mCurrentContext.mCamera.GetScalePerPixel(end);

            // set start and arrows, trimmed to fit, not to overrun
            Vector3 diff = end - start;
            double inLength = diff.Length();
            // Coincident start and end points give zero length and NaN direction; nothing here
            // guards against that.
            diff /= inLength;

            // Each arrow is its pixel size in world units, capped at half the line so that two
            // heads never overlap.
            double startArrowLength = Math.Min(startScale * arrowSize, 0.5 * inLength);
            double endArrowLength = Math.Min(endScale * arrowSize, 0.5 * inLength);

            SetColor(color);
            SetLineWidth(lineWidth);
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            Vertex3(start);
            Vertex3(end);
            EndPrimitive();

            // draw the arrows
            if (startArrow != ArrowHeadStyle.None)
            {
                // The base width is half the arrow length, which gives a fixed proportion for the
                // head.
                DrawArrowHead(start + diff * startArrowLength, start, startArrowLength * 0.5);
                if (startArrow == ArrowHeadStyle.ArrowWithLine)
                    DrawArrowHeadLine(start, diff, startArrowLength);
            }

            if (endArrow != ArrowHeadStyle.None)
            {
                DrawArrowHead(end - diff * endArrowLength, end, endArrowLength * 0.5);
                if (endArrow == ArrowHeadStyle.ArrowWithLine)
                    DrawArrowHeadLine(end, diff, endArrowLength);
            }
        }

        /// <summary>
        /// Draw a line with an arrow prismoid at each appropriate end
        /// </summary>
        /// <param name="start">The world start position of the line</param>
        /// <param name="end">The world end position of the line</param>
        /// <param name="startArrow">Where to draw an arrow head</param>
        /// <param name="endArrow">Where to draw an arrow head</param>
        /// <param name="color">the line colour, filled in the same colour as well as the outline</param>
        public void DrawLineWithArrowHead(Vector3 start, Vector3 end, 
            ArrowHeadStyle startArrow, ArrowHeadStyle endArrow, Color color)
        {
            double startScale = mCurrentContext.mCamera.GetScalePerPixel(start);
            double endScale = mCurrentContext.mCamera.GetScalePerPixel(end);

            // set start and arrows, trimmed to fit, not to overrun
            Vector3 diff = end - start;
            double inLength = diff.Length();
            diff /= inLength;

            // This overload always uses 20 pixel heads and leaves the line width as it is.
            double startArrowLength = Math.Min(startScale * 20, 0.5 * inLength);
            double endArrowLength = Math.Min(endScale * 20, 0.5 * inLength);

            SetColor(color);
            DrawLine3d(start, end);

            // draw the arrows
            if (startArrow != ArrowHeadStyle.None)
            {
                DrawArrowHead(start + diff * startArrowLength, start, startArrowLength * 0.5);
                if (startArrow == ArrowHeadStyle.ArrowWithLine)
                    DrawArrowHeadLine(start, diff, startArrowLength);
            }

            if (endArrow != ArrowHeadStyle.None)
            {
                DrawArrowHead(end - diff * endArrowLength, end, endArrowLength * 0.5);
                if (endArrow == ArrowHeadStyle.ArrowWithLine)
                    DrawArrowHeadLine(end, diff, endArrowLength);
            }
        }

        /// <summary>
        /// Draw a prism style wireframe arrow head at a fixed world size.
        /// </summary>
		/// <param name="basePosition">the centre of the arrow base</param>
		/// <param name="tipPosition">the tip of the arrow</param>
		/// <param name="baseWidth">the size of the base width</param>
        public void DrawArrowHead(Vector3 basePosition, Vector3 tipPosition, double baseWidth)
        {
            // build the base perpendicular to the camera forward and direction
            Vector3 direction = (tipPosition - basePosition);
            // The cross product with the camera forward gives a base perpendicular to both the
            // line and the view direction, so the head faces the viewer.
            Vector3 perpToDirWToCamFwd = mCurrentContext.mCamera.Forward * direction;
            // If the line is parallel to the view direction the cross product is zero, Normalize
            // fails, and no head is drawn.
            if (perpToDirWToCamFwd.Normalize())
            {
                BeginPrimitive(RenderConst.PrimitiveType.TriangleList);
                Vertex3(tipPosition);
                Vertex3(basePosition - perpToDirWToCamFwd * 0.5 * baseWidth);
                Vertex3(basePosition + perpToDirWToCamFwd * 0.5 * baseWidth);
                EndPrimitive();
            }

        }

        /// <summary>
        /// Call to draw an arrow head from the DrawLineWithArrowHead
        /// </summary>
        private void DrawArrowHeadLine(Vector3 tipPosition, Vector3 lineDirection, double width)
        {
            // build the base perpendicular to the camera forward and direction
            Vector3 perpToDirWToCamFwd = mCurrentContext.mCamera.Forward * lineDirection;
            if (perpToDirWToCamFwd.Normalize())
            {
                BeginPrimitive(RenderConst.PrimitiveType.LineList);
                Vertex3(tipPosition - perpToDirWToCamFwd * 0.5 * width);
                Vertex3(tipPosition + perpToDirWToCamFwd * 0.5 * width);
                EndPrimitive();
            }
        }

        /// <summary>
        /// Draw a line between two 3D Points.
        /// </summary>
        public void DrawLine3d(Vector3 start, Vector3 end)
        {
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            Vertex3(start.X, start.Y, start.Z);
            Vertex3(end.X, end.Y, end.Z);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a line between two 3D Points with color given.
        /// </summary>
        public void DrawLine3d(Vector3 start, Vector3 end, Color color)
        {
            SetColor(color);
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            Vertex3(start.X, start.Y, start.Z);
            Vertex3(end.X, end.Y, end.Z);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a point with the given color at the given 3D position. 
        /// </summary>
        public void DrawPoint(Vector3 position, Color color)
        {
            BeginPrimitive(RenderConst.PrimitiveType.PointList);
            SetColor(color);
            Vertex3(position);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a point at the given 3D position. 
        /// </summary>
        public void DrawPoint(Vector3 position)
        {
            BeginPrimitive(RenderConst.PrimitiveType.PointList);
            Vertex3(position);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a cuboid with outlined edges and no face fill, using the provided color.
        /// </summary>
        public void DrawBoxOutline(Box box, Color color)
        {
            // The vertex indexes assume the boundary order Box.GetBoundaryVertices returns; the 12
            // edges are top quad, bottom quad and four verticals.
            List<Vector3> la = box.GetBoundaryVertices();
            BeginPrimitive(RenderConst.PrimitiveType.LineList);

            SetColor(color);
            Vertex3(la[0]);
            Vertex3(la[1]);
            Vertex3(la[1]);
            Vertex3(la[3]);
            Vertex3(la[3]);
            Vertex3(la[2]);
            Vertex3(la[2]);
            Vertex3(la[0]);

            Vertex3(la[4]);
            Vertex3(la[5]);
            Vertex3(la[5]);
            Vertex3(la[7]);
            Vertex3(la[7]);
            Vertex3(la[6]);
            Vertex3(la[6]);
            Vertex3(la[4]);

            Vertex3(la[0]);
            Vertex3(la[4]);
            Vertex3(la[1]);
            Vertex3(la[5]);
            Vertex3(la[2]);
            Vertex3(la[6]);
            Vertex3(la[3]);
            Vertex3(la[7]);

            EndPrimitive();
        }
        /// <summary>
        /// Draw a cuboid with solid faces using the provided color.
        /// </summary>
        public void DrawBoxSolid(Box box, Color color)
        {
            List<Vector3> la = box.GetBoundaryVertices();

            SetColor(color);
            // A single strip covers the faces, using repeated vertices (1,1 and 3,3) as degenerate
            // joins between face groups.
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[4]);
            Vertex3(la[5]);
            Vertex3(la[0]);
            Vertex3(la[1]);
            Vertex3(la[1]);
            Vertex3(la[3]);
            Vertex3(la[0]);
            Vertex3(la[2]);
            Vertex3(la[4]);
            Vertex3(la[6]);
            Vertex3(la[5]);
            Vertex3(la[7]);
            Vertex3(la[1]);
            Vertex3(la[3]);
            Vertex3(la[3]);
            Vertex3(la[7]);
            Vertex3(la[2]);
            Vertex3(la[6]);
            EndPrimitive();
        }

        public void PickDrawBoxSolid(Box box)
        {
            List<Vector3> la = box.GetBoundaryVertices();

            SetColor(Color.White);
            // An outer name 2 marks the whole box; each face pushes a nested name from 1 to 6, so
            // a hit gives both the box and the face.
            PushName(2); // box
            PushName(1); // left
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[1]);
            Vertex3(la[0]);
            Vertex3(la[5]);
            Vertex3(la[4]);
            EndPrimitive();
            PopName();
            PushName(2); // right
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[6]);
            Vertex3(la[4]);
            Vertex3(la[2]);
            Vertex3(la[0]);
            EndPrimitive();
            PopName();
            PushName(3); // back
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[2]);
            Vertex3(la[0]);
            Vertex3(la[3]);
            Vertex3(la[1]);
            EndPrimitive();
            PopName();
            PushName(4); // front
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[7]);
            Vertex3(la[5]);
            Vertex3(la[6]);
            Vertex3(la[4]);
            EndPrimitive();
            PopName();
            PushName(5); // up
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[3]);
            Vertex3(la[1]);
            Vertex3(la[7]);
            Vertex3(la[5]);
            EndPrimitive();
            PopName();
            PushName(6); // down
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(la[6]);
            Vertex3(la[2]);
            Vertex3(la[7]);
            Vertex3(la[3]);
            EndPrimitive();
            PopName();

            // This closes the outer box name; pushes and pops must stay balanced, or PopName
            // indexes a negative depth.
            PopName();
        }
        /// <summary>
        /// Draw a 3D arrow with a cylindrical arrow head
        /// </summary>
        /// <param name="basePos">the base position of the arrow</param>
        /// <param name="direction">the direction along the arrow</param>
        /// <param name="length">the arrow length</param>
        /// <param name="baseRadius">the arrow's cylinder radius</param>
        /// <param name="coneRadius">the arrow's cone radius</param>
        /// <param name="coneLength">the arrow's cone length</param>
        /// <param name="color">the drawing color</param>
        public void Draw3DArrow(Vector3 basePos, Vector3 direction, double length, double baseRadius, double coneRadius, double coneLength, Color color)
        {
            // build transformation matricies, one to position the cone, and one to position the cylinder
            Matrix4 basemat = Matrix4.Identity;
            basemat.Translation = basePos;
            Matrix4 conemat;
            // The rotation takes +Z onto the direction, because the cylinder and disk are built
            // along Z.
            basemat.Matrix3 = Vector3.ZAxis.GetRotationTo(direction).GetRotationMatrix();
            conemat = basemat;
            // The direction is not normalised here, so the cone moves by (length - coneLength)
            // times its magnitude; callers are expected to pass a unit vector.
            conemat.Translation += direction * (length - coneLength);

            SetColor(color);

            PushMatrix();
            MultMatrix(conemat);
            DrawCylinder(coneRadius, 0.0, coneLength, PrimitiveObjectDefaultSubDivisions, PrimitiveObjectDefaultSubDivisions, false);
            // This ring fills the step between the shaft and the wider cone base.
            DrawDisk(baseRadius, coneRadius, PrimitiveObjectDefaultSubDivisions, 1, true);
            PopMatrix();

            PushMatrix();
            MultMatrix(basemat);
            DrawCylinder(baseRadius, baseRadius, length - coneLength, PrimitiveObjectDefaultSubDivisions, 1, false);
            DrawDisk(0.0, baseRadius, PrimitiveObjectDefaultSubDivisions, 1, true);
            PopMatrix();
        }

        /// <summary>
        /// Draw a 3D spanning rotation arrow. the rotation is about Z, so rotateLength rotates the arrow about Z
        /// from an initial orientation that is pointing along X
        /// </summary>
        /// <param name="rotationCentre">centre of the rotation</param>
        /// <param name="orientation">initial arrow orientation</param>
        /// <param name="curveRadius">the radius of the curve the arrow traverses</param>
        /// <param name="rotateLength">how far about Z to extend the arrow</param>
        /// <param name="arrowRadius">the arrow's base radius</param>
        /// <param name="coneRadius">the arrow's cone radius</param>
        /// <param name="coneLength">the arrow's cone length</param>
        /// <param name="color">the drawing color</param>
        /// <returns></returns>
        public void Draw3DRotationArrow(Vector3 rotationCentre, Quaternion orientation, double curveRadius, double rotationLength, double arrowRadius, double coneRadius, double coneLength, Color color)
        {
            DrawCurvedCylinder(rotationCentre, orientation,
                curveRadius, rotationLength, arrowRadius, arrowRadius, color);

            Matrix4 basemat = Matrix4.Identity;
            // The arrow starts on the curve at the current orientation; the tail disk is turned
            // about X so that it faces along the curve tangent.
            basemat.Translation = rotationCentre + orientation * (Vector3.XAxis * curveRadius);
            Quaternion temp = orientation * Quaternion.AxisAngleRotation(Vector3.XAxis, -Math.PI / 2);
            basemat.Matrix3 = temp.GetRotationMatrix();

            PushMatrix();
            MultMatrix(basemat);
            DrawDisk(0.0, arrowRadius, PrimitiveObjectDefaultSubDivisions, 1, true);
            PopMatrix();

            // the final angle at the end of the curve
            orientation *= Quaternion.AxisAngleRotation(Vector3.ZAxis, rotationLength);

            Matrix4 conemat = Matrix4.Identity;
            conemat.Translation = rotationCentre + orientation * (Vector3.XAxis * curveRadius);
            temp = orientation * Quaternion.AxisAngleRotation(Vector3.XAxis, -Math.PI / 2);
            conemat.Matrix3 = temp.GetRotationMatrix();

            PushMatrix();
            MultMatrix(conemat);
            DrawCylinder(coneRadius, 0.0, coneLength, PrimitiveObjectDefaultSubDivisions, PrimitiveObjectDefaultSubDivisions, false);
            DrawDisk(arrowRadius, coneRadius, PrimitiveObjectDefaultSubDivisions, 1, true);
            PopMatrix();
        }

        /// <summary>
        /// Draw a 3D cone arrow
        /// </summary>
        /// <param name="basePos">the base position of the cone</param>
        /// <param name="direction">the direction along the base</param>
        /// <param name="length">the cone height</param>
        /// <param name="baseRadius">the cone base radius</param>
        /// <param name="color">the drawing color</param>
        public void DrawCone(Vector3 basePos, Vector3 direction, double length, double baseRadius, Color color)
        {
            SetColor(color);

            // build transformation matrix
            Matrix4 basemat = Matrix4.Identity;
            basemat.Translation = basePos;
            basemat.Matrix3 = Vector3.ZAxis.GetRotationTo(direction).GetRotationMatrix();

            // draw the cone
            PushMatrix();
            MultMatrix(basemat);
            // This is a cone, with the top radius zero; the base disk closes the open end.
            DrawCylinder(baseRadius, 0.0, length, PrimitiveObjectDefaultSubDivisions, PrimitiveObjectDefaultSubDivisions, false);
            DrawDisk(0.0, baseRadius, PrimitiveObjectDefaultSubDivisions, 1, true);
            PopMatrix();
        }

        /// <summary>
        /// Draw a disk.
        /// </summary>
		/// <param name="innerRadius">the inner circle radius</param>
		/// <param name="outerRadius">the outer circle radius</param>
		/// <param name="numSlices">number of slices (tris around the ring) should be a stick number for a cylinder e.g. 3 for triangles, but a larger number for a circular opening</param>
		/// <param name="numLoops">number of loops (number of rings that build up the surface)</param>
		/// <param name="insideOut">if true, generate the inside surface - normals facing inward</param>
        public void DrawDisk(double innerRadius, double outerRadius, int numSlices, int numLoops, bool insideOut = false)
        {
            // At least two loops are needed for one ring band; the index math below divides by
            // numLoops - 1.
            if (numLoops < 2) numLoops = 2;
            Vector3[,] vertices = new Vector3[numLoops, numSlices];
            Vector3[,] normals = new Vector3[numLoops, numSlices];

            // build the surface points, and (flat for now?) normals
            for (int i = 0; i < numLoops; i++)
            {
                // compute the point on the edge of the slice
                double fLoopPosition = ((double)i) / (double)(numLoops - 1);
                double sliceRadius = innerRadius + fLoopPosition * (outerRadius - innerRadius);
                for (int j = 0; j < numSlices; j++)
                {
                    // compute the point on the edge of the slice
                    double theta = (((double)j) / (double)(numSlices - 1)) * 2.0 * Math.PI;

                    // build the actual point position and the surface normal
                    Vector3 surface = Quaternion.AxisAngleRotation(Vector3.ZAxis, theta) * (Vector3.XAxis * sliceRadius);
                    vertices[i, j] = surface;
                    normals[i, j] = insideOut ? -Vector3.ZAxis : Vector3.ZAxis;	// normal is always towards the viewer
                }
            }

            // Swapping which loop comes first in each strip pair flips the winding, so the face
            // turns the other way for insideOut.
            int outIndex = insideOut ? 0 : 1;
            int inIndex = 1 - outIndex;

            // now construct the object
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);

            for (int i = 0; i < (numLoops - 1); i++)
            {
                for (int j = 0; j < numSlices; j++)
                {
                    Normal3(normals[i + inIndex, j]);
                    Vertex3(vertices[i + inIndex, j]);
                    Normal3(normals[i + outIndex, j]);
                    Vertex3(vertices[i + outIndex, j]);
                }
            }

            EndPrimitive();
        }

        /// <summary>
        /// Draw a sphere using a triangle strip.
        /// </summary>
		/// <param name="centre">the sphere centre position</param>
		/// <param name="radius">the sphere radius</param>
		/// <param name="numSlices">number of slices</param>
		/// <param name="numStacks">number of stacks - stacked spheres</param>
		/// <param name="insideOut">if true, normals face inward.</param>
		public void DrawSphere(Vector3 centre, double radius, int numSlices, int numStacks, Color color, bool insideOut = false)
        {
            SetColor(color);
            // need at least a slightly deformed octahedron, triangular sphere
            if (numStacks < 3) numStacks = 3;

            // setup triangle vertex arrays
            Vector3[,] vertices = new Vector3[numStacks * 2, numSlices];
            Vector3[,] normals = new Vector3[numStacks * 2, numSlices];

            // build the surface points, and normals
            for (int i = 0; i < numStacks; ++i)
            {
                // basic pythagoras - compute the point on the edge of the slice
                double fStackPosition = ((double)i) / (double)(numStacks - 1);
                // The stack parameter runs from south pole to north pole: sin gives the ring
                // radius and cos the height along Z.
                double fCentrePosition = Math.Sin((1 - fStackPosition) * Math.PI);
                double axialPosition = Math.Cos((1 - fStackPosition) * Math.PI);
                double stackRadius = fCentrePosition * radius;
                Vector3 tosTemp = new Vector3(centre.X, centre.Y, centre.Z + axialPosition * radius);

                for (int j = 0; j < numSlices; ++j)
                {
                    // compute the unit vertex
                    double fRingPosition = ((double)j) / (double)(numSlices - 1);
                    // The last slice equals the first (the angle spans 0 to 2π inclusive), which
                    // closes the seam of each ring.
                    double h = Math.Sin((1 - fRingPosition) * Math.PI * 2);
                    double v = Math.Cos((1 - fRingPosition) * Math.PI * 2);
                    Vector3 tv = tosTemp + new Vector3(h * stackRadius, v * stackRadius, 0.0);

                    // and compute the normal unit vector - is there a radial scale from centre required here?
                    Vector3 tvNormal = tv - centre;
                    tvNormal.Normalize();
                    vertices[i, j] = tv;
                    normals[i, j] = insideOut ? -tvNormal : tvNormal;
                }
            }

            int outIndex = insideOut ? 0 : 1;
            int inIndex = 1 - outIndex;

            // now construct the object
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            for (int i = 0; i < (numStacks - 1); ++i)
            {
                for (int j = 0; j < numSlices; ++j)
                {
                    Normal3(normals[i + outIndex, j]);
                    Vertex3(vertices[i + outIndex, j]);
                    Normal3(normals[i + inIndex, j]);
                    Vertex3(vertices[i + inIndex, j]);
                }
            }
            EndPrimitive();
        }

        /// <summary>
        /// Draw a cylinder with optional radial slices.
        /// </summary>
		/// <param name="baseRadius">The base circle radius</param>
		/// <param name="topRadius">the top circle radius</param>
		/// <param name="height">the cylinder height</param>
		/// <param name="numSlices">number of slices (see DrawDisk)</param>
		/// <param name="numStacks">number of vertical slices (see DrawDisk)</param>
		/// <param name="insideOut">if true, normals face inward.</param>
        public void DrawCylinder(double baseRadius, double topRadius, double height, int numSlices, int numStacks, bool insideOut = false)
        {
            // Two stacks, bottom and top, are the minimum for a side wall.
            if (numStacks < 2) numStacks = 2;

            // set up arrays for the cylinder vertices, using a 2-strip strategy, each vertex requiring an inner and outer angled normal as well.
            Vector3[,] vertices = new Vector3[numStacks, numSlices];
            Vector3[,] normals = new Vector3[numStacks, numSlices];

            // build the surface points, and (flat for now?) normals
            for (int i = 0; i < numStacks; ++i)
            {
                // compute the point vertical position up the stack
                double fStackPosition = ((double)i) / (double)(numStacks - 1);
                // The radius is interpolated from base to top, so a top radius of zero gives a
                // cone.
                double stackRadius = baseRadius + fStackPosition * (topRadius - baseRadius);
                Vector3 tosTemp = new Vector3(0.0, 0.0, fStackPosition * height);
                for (int j = 0; j < numSlices; ++j)
                {
                    // compute ring rotation angles
                    double ringPosition = ((double)j) / (double)(numSlices - 1);

                    double theta = ringPosition * 2 * Math.PI;
                    Quaternion thetaQuaternion = Quaternion.AxisAngleRotation(Vector3.ZAxis, theta);

                    // build the actual point position by rotating the position about the z axis by each ring, building up
                    // around the circle towards the central surface, and the normal vector (always outwards from this surface)
                    Vector3 tv = tosTemp + thetaQuaternion * (Vector3.XAxis * stackRadius);
                    // The normal is a unit radial vector, with no slope term for tapering; it is
                    // negated in the code, and insideOut negates it again.
                    Vector3 tvNormal = -thetaQuaternion * Vector3.XAxis;

                    vertices[i, j] = tv;
                    normals[i, j] = insideOut ? -tvNormal : tvNormal;
                }
            }

            // select between inside out or normal ordering for vertices and normals during buildup. note, normals can also be ordered for texture mapping as well.
            int outIndex = insideOut ? 0 : 1;
            int inIndex = 1 - outIndex;

            // now construct the object
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);

            for (int i = 0; i < (numStacks - 1); ++i)
            {
                for (int j = 0; j < numSlices; ++j)
                {
                    Normal3(normals[i + outIndex, j]);
                    Vertex3(vertices[i + outIndex, j]);
                    Normal3(normals[i + inIndex, j]);
                    Vertex3(vertices[i + inIndex, j]);
                }
            }

            EndPrimitive();
        }

        /// <summary>
        /// Draw a curved cylinder
        /// </summary>
        /// <param name="centre">the centre around which the cylinder will be curved</param>
        /// <param name="orientation">the initial direction of the cylinder</param>
        /// <param name="radius">the radius of the curve</param>
        /// <param name="curveLength">the length of the curve in radians</param>
        /// <param name="baseSliceRadius">the base circle radius</param>
        /// <param name="tipSliceRadius">the tip circle radius</param>
        /// <param name="color">the color to draw with</param>
        /// <returns></returns>
        public void DrawCurvedCylinder(Vector3 centre, Quaternion orientation, double curveRadius, double rotationLength, 
            double baseSliceRadius, double tipSliceRadius, Color color, bool insideOut = false)
        {
            int numStacks = PrimitiveObjectDefaultSubDivisions;
            int numSlices = PrimitiveObjectDefaultSubDivisions;

            // set up arrays for the cylinder vertices, using a 2-strip strategy, each vertex requiring an inner and outer angled normal as well.
            Vector3[,] vertices = new Vector3[numStacks, numSlices];
            Vector3[,] normals = new Vector3[numStacks, numSlices];

            // build the surface points, and (flat for now?) normals
            for (int i = 0; i < numStacks; ++i)
            {
                // get the position of the spine
                double radiansPosition = ((double)i) / (double)(numStacks - 1);
                // Stacks run along the arc from 0 to rotationLength radians around Z of the
                // orientation frame.
                double angle = radiansPosition * rotationLength;
                double sliceRadius = baseSliceRadius + (radiansPosition 
                    * (tipSliceRadius - baseSliceRadius));
                Quaternion xfm = orientation * Quaternion.AxisAngleRotation(Vector3.ZAxis, angle);
                Vector3 spinePosition = centre + xfm * (Vector3.XAxis * curveRadius);

                for (int j = 0; j < numSlices; ++j)
                {
                    // compute ring rotation angles
                    double ringPosition = ((double)j) / (double)(numSlices - 1);

                    double theta = ringPosition * 2 * Math.PI;
                    // Each ring is rotated about the local Y axis, which places it across the arc
                    // tangent at that point.
                    Quaternion thetaQuaternion = xfm * Quaternion.AxisAngleRotation(Vector3.YAxis, theta);

                    // build the actual point position by rotating the position about the z axis by each 
					// ring, building up around the circle towards the central surface, and the normal 
					// vector (always outwards from this surface)
                    Vector3 tv = spinePosition + thetaQuaternion * (Vector3.XAxis * sliceRadius);
                    Vector3 tvNormal = thetaQuaternion * Vector3.XAxis;

                    vertices[i, j] = tv;
                    normals[i, j] = insideOut ? -tvNormal : tvNormal;
                }
            }

            SetColor(color);


            // select between inside out or normal ordering for vertices and normals during buildup. note, normals can also be ordered for texture mapping as well.
            int outIndex = insideOut ? 0 : 1;
            int inIndex = 1 - outIndex;

            // now construct the object
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);

            for (int i = 0; i < (numStacks - 1); ++i)
            {
                for (int j = 0; j < numSlices; ++j)
                {
                    Normal3(normals[i + outIndex, j]);
                    Vertex3(vertices[i + outIndex, j]);
                    Normal3(normals[i + inIndex, j]);
                    Vertex3(vertices[i + inIndex, j]);
                }
            }

            EndPrimitive();
        }

        #region 2D
        /// <summary>
        /// Draw a 2D line, the GUI or text colour e.g. currently set will be used
        /// </summary>
        /// <param name="start">X/Y coordinate in 2D GUI space</param>
        /// <param name="end">X/Y coordinate in 2D GUI space</param>
        public void DrawLine2d(Vector2 start, Vector2 end)
        {
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            Vertex2(start.X, start.Y);
            Vertex2(end.X, end.Y);
            EndPrimitive();
        }
        
        /// <summary>
        /// Draw a 2D line, the GUI, text or specific colour
        /// </summary>
        /// <param name="start">X/Y coordinate in 2D GUI space</param>
        /// <param name="end">X/Y coordinate in 2D GUI space</param>
        public void DrawLine2d(Vector2 start, Vector2 end, Color color)
        {
            SetColor(color);
            BeginPrimitive(RenderConst.PrimitiveType.LineList);
            Vertex2(start.X, start.Y);
            Vertex2(end.X, end.Y);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a 2D triangle outline
        /// </summary>
        /// <param name="p1">X/Y coordinate in 2D GUI space</param>
        /// <param name="p2">X/Y coordinate in 2D GUI space</param>
        /// <param name="p3">X/Y coordinate in 2D GUI space</param>
        public void DrawTriangle2d(Vector2 p1, Vector2 p2, Vector2 p3, Color color)
        {
            SetColor(color);
            BeginPrimitive(RenderConst.PrimitiveType.TriangleList);
            Vertex2(p1);
            Vertex2(p2);
            Vertex2(p3);
            EndPrimitive();
        }

        public void DrawShapeTriangle(Point point1, Point point2, Color color)
        {
            SetColor(color);
            // GUI coordinates with Y pointing down are flipped to bottom-up using the viewport
            // height.
            System.Drawing.Size sizeTemp = GetViewPortSize();
            double point1X = point1.X;
            double point1Y = sizeTemp.Height - point1.Y;
            double point2X = point2.X;
            double point2Y = sizeTemp.Height - point2.Y;
            BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
            Vertex2(point1X, point1Y);
            // The apex sits midway in X at point2's height; the base runs along point1's height.
            Vertex2((point1X + point2X) / 2.0, point2Y);
            Vertex2(point2X, point1Y);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a Shape Retangle
        /// </summary>
        public void DrawShapeRectangle(Point point1, Point point2)
        {
            System.Drawing.Size sizeTemp = GetViewPortSize();
            double point1X = point1.X;
            double point1Y = sizeTemp.Height - point1.Y;
            double point2X = point2.X;
            double point2Y = sizeTemp.Height - point2.Y;
            BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
            Vertex2(point1X, point1Y);
            Vertex2(point1X, point2Y);
            Vertex2(point2X, point2Y);
            Vertex2(point2X, point1Y);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a rectangle with certain color. 
        /// </summary>
        public void DrawShapeRectangle(Point point1, Point point2, Color color)
        {
            this.SetColor(color);
            this.DrawShapeRectangle(point1, point2);
        }
		
		/// <summary>
		/// Draw a Shape Rectangle with depth - for use when testing depth stencil states
		/// </summary>
        public void DrawShapeRectangle(Vector2 topLeft, Vector2 bottomRight, Color color, double depth)
        {
            SetColor(color);
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            Vertex3(topLeft.X, topLeft.Y, depth);
            Vertex3(bottomRight.X, topLeft.Y, depth);
            Vertex3(topLeft.X, bottomRight.Y, depth);
            Vertex3(bottomRight.X, bottomRight.Y, depth);
            EndPrimitive();
        }

        /// <summary>
        /// Draw a A Shape Circle with fixed radius
        /// </summary>
        public void DrawShapeCircle(Point centre, double radius)
        {
            Size sizeTemp = GetViewPortSize();
            const double twoPi = 2 * Math.PI;
            // Roughly one vertex per π pixels of radius, with at least 24; for example, radius 150
            // gives 47 vertices.
            int numVerts = (int)(radius / Math.PI);
            if (numVerts < 24) numVerts = 24;
            double centreX = centre.X;
            double centreY = sizeTemp.Height - centre.Y;
            BeginPrimitive(RenderConst.PrimitiveType.LineLoop);
            for (int n = 0; n < numVerts; ++n)
            {
                double theta = (twoPi * n) / numVerts;
                double circleX = centreX + radius * Math.Cos(theta);
                double circleY = centreY + radius * Math.Sin(theta);
                Vertex2(circleX, circleY);
            }
            EndPrimitive();
        }

        /// <summary>
        /// Draw a A Shape Circle with fixed color and radius
        /// </summary>
        public void DrawShapeCircle(Point centre, double radius, Color color)
        {
            SetColor(color);
            DrawShapeCircle(centre, radius);
        }
        #endregion
        #endregion // Draw basic shapes

        #region Drawing basic shapes, Icons and logo/faces

        /// <summary>
        /// Retrieves the viewport location of some point (internal, for icons)
        /// </summary>
		/// <param name="location">world location</param>
		/// <returns>client co-ordinates</returns>
		public Point GetClientPosition(Vector3 location)
        {
            Vector2 pos = mCurrentContext.mCamera.MapPoint(location);
            // MapPoint returns Y from the bottom, and this flips it to top-down client
            // coordinates.
            return new Point((int)pos.X, mCurrentContext.mViewSize.Height - (int)pos.Y);
        }

        /// <summary>
        /// Draw an image Icon on the screen at rest using current position
        /// </summary>
        /// <param name="iconPosition">World or screen position of the icon, calls the appropriate matching function according to the vector dimension</param>
        /// <param name="texture">the icon</param>
        public void DrawIcon(Vector3 iconPosition, Texture texture)
        {
            // cull the icon if it's behind the camera (which can happen with widgets at times)
            if ((iconPosition - mCurrentContext.mCamera.EyePosition) % mCurrentContext.mCamera.Forward < 0)
                return;

            // essentially, we're drawing an icon to represent a point in 3D which needs quick identification, so use the icon drawing facility to get labels on the results of hittests
            DrawIcon(mCurrentContext.mCamera.MapPoint(iconPosition), texture, IconOrigin.Centre);
        }
        /// <summary>
        /// Draw an image with world coordinate location, origin offset, colour and option to depth test
        /// </summary>
        public void DrawIcon(Vector3 iconPosition, Texture texture,
            IconOrigin origin, Color colour, bool depthTest)
        {
            // blend state needed generally for glows, material icons, etc
            SetBlendMode(RenderConst.BlendMode.Translucent);

            // enable alpha testing which is off by default (acceptable speedup for most icons, complex icons should set at a similar value) 
            OpenGL.glAlphaFunc(OpenGL.GL_GEQUAL, 0.1f);
            OpenGL.glEnable(OpenGL.GL_ALPHA_TEST);

            // set up the texture ready for rendering
            texture.Bind(0u);
            // Icons are treated as square: only the texture width is used for both sides.
            int iconWidth = (int)texture.ImageWidth;
            Point iconOffsets = GetRectangleOffsets(iconWidth, origin);

            // get the position of the icon
            Point screenSpace = GetClientPosition(iconPosition);
            Rectangle iconRectangle = new Rectangle(screenSpace.X - iconOffsets.X, screenSpace.Y - iconOffsets.Y, iconWidth, iconWidth);
            Vector2 topLeft = new Vector2(iconRectangle.Left, mCurrentContext.mViewSize.Height - iconRectangle.Bottom);
            Vector2 bottomRight = new Vector2(iconRectangle.Right, mCurrentContext.mViewSize.Height - iconRectangle.Top);

            // needed to cull the rectangle below - comes via projection homo w
            if ((iconPosition - mCurrentContext.mCamera.EyePosition) % mCurrentContext.mCamera.Forward < 0)
                return;
            
            // get the depth for the icon, since it's a 3D point to 2D rectangle transformation at this point - the DX/XNA versions will
            // return the exact homo w (z) depth, which will allow correct culling with arbitary clip planes - we're not currently using these as oppose to XNA
            // where we'll delete this function all together most likely. it takes the third homography component - 2D - and converts back to eye at a later stage of raster, does
            // PostMultiply(proj) rather than PreMultiply in XNA where it's more convenient.
            double homogDepth = -(mCurrentContext.mCamera.ViewProjectionMatrix * iconPosition).Z;

            // the screenspace function will create both an orthogonal projection and an identity modelview, however it
            // won't neccessarily be correctly ordered overlaid over 3D - so our homogDepth overrides the circular clip
            // to place it alongside the 3D icon, at the correct depth. We're flipping the coords of the rects - hence topleft into the
            // bottom right vert...
            PushScreenSpace(true);

            // enable depthtest if required
            if (depthTest) EnableDepthStencilState((RenderConst.DepthStencilState.DepthTest));

            // draw the icon
            SetColor(colour);
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            {
                // first triangle
                TexCoord2(0.0, 0.0);
                Vertex3(new Vector3(topLeft.X, topLeft.Y, homogDepth));
                TexCoord2(1.0, 0.0);
                Vertex3(new Vector3(bottomRight.X, topLeft.Y, homogDepth));
                TexCoord2(0.0, 1.0);
                Vertex3(new Vector3(topLeft.X, bottomRight.Y, homogDepth));
                TexCoord2(1.0, 1.0);
                Vertex3(new Vector3(bottomRight.X, bottomRight.Y, homogDepth));
            }
            EndPrimitive();

            // and clean up
            PopScreenSpace();
            // PopScreenSpace turns depth testing back on; it is turned off again here when the
            // caller did not ask for it.
            if (!depthTest)
                DisableDepthStencilState(RenderConst.DepthStencilState.DepthTest);

            SetBlendMode(RenderConst.BlendMode.None);
            texture.UnBind();
        }

        /// <summary>
        /// Draw an image with a certain coordinate location and a certain colour to a GUI space 2D position
        /// </summary>
        public void DrawIcon(Vector2 pos, Texture texture, IconOrigin origin)
        {
            // blend state needed generally for glows, material icons, etc
            SetBlendMode(RenderConst.BlendMode.Translucent);

            // set up the texture ready for rendering
            texture.Bind(0u);
            Size size = texture.Image.Size;

            // adjust the centre origin depending on the icons origin value - (direct replacement of GetRectangleOffsets with floats instead of conversions ints)
            switch (origin)
            {
                case IconOrigin.Centre:
                    {
                        // Offsets here are in bottom-up screen space, so TopLeft moves down by the
                        // height; BottomLeft and unlisted origins are not moved.
                        pos.X -= (size.Width / 2);
                        pos.Y -= (size.Height / 2);
                        break;
                    }
                case IconOrigin.TopLeft:
                    {
                        pos.Y -= size.Height;
                        break;
                    }
                case IconOrigin.TopRight:
                    {
                        pos.X -= size.Width;
                        pos.Y -= size.Height;
                        break;
                    }
                case IconOrigin.BottomRight:
                    {
                        pos.X -= size.Width;
                        break;
                    }
            }
            // Rounding to whole pixels keeps texels aligned, which avoids blurring.
            pos.X = Math.Round(pos.X);
            pos.Y = Math.Round(pos.Y);
            // pretty obvious - for 2D position, no need for depth or to write to the depth buffer. don't need to disable or change anything else for that matter
            PushScreenSpace(true);

            // simpler than above, since the depth is being provided for us by simple passing of the Z component to the Vertex3 call, since its directly screen space XYZ
            // for this 2D only function. again, conversion from float to int.
            BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
            {
                // first triangle
                TexCoord2(1.0, 0.0);
                Vertex2((pos.X + size.Width), pos.Y);
                TexCoord2(1.0, 1.0);
                Vertex2((pos.X + size.Width), pos.Y + size.Height);
                TexCoord2(0.0, 0.0);
                Vertex2(pos.X, pos.Y);
                TexCoord2(0.0, 1.0);
                Vertex2(pos.X, pos.Y + size.Height);
            }
            EndPrimitive();

            // and clean up
            PopScreenSpace();
            SetBlendMode(RenderConst.BlendMode.None);
            texture.UnBind();
        }

        /// <summary>
        /// Draw an icon at a specific world 3D position, map to the screen space, draw the icon at n pixel offset (using the texture icon size)
        /// and then draw the given text with the given colour, size and alignment [difference:textsize is actually graphical text beside icon] and
        /// with a textual rectangle to the right and slightly offset - providing a label for the icon (multipurpose).
        /// </summary>
        public void DrawIconWithTextbox(
            Vector3 iconPosition, Texture texture, IconOrigin iconOrigin, 				// icon parameters                  
            Point iconOffset, string text, bool drawLabel, Color iconColor,        // textbox parameters
            Color backgroundColor, Color borderColor, bool depthTest)									// textcolour, box interior and border
        {
            // The non-short-circuit & evaluates both sides, which is harmless here because both
            // operands are plain booleans.
            if (!String.IsNullOrEmpty(text) & drawLabel)
            {
                int textOffsetX = iconOffset.X + TextBoxPadding * 2;
                double screenScale = this.mCurrentContext.mCamera.GetScalePerPixel(iconPosition);

                // The pixel offsets are turned into world units at the icon's depth, so the label
                // keeps a fixed pixel gap whatever the zoom.
                Vector3 textPosition = iconPosition + (textOffsetX * screenScale * this.mCurrentContext.mCamera.Right);
                textPosition += (iconOffset.Y / 2) * screenScale * this.mCurrentContext.mCamera.Up;

                Color textColour = Color.Black;
                // Text is black on bright backgrounds and white on dark ones, with 128 as the
                // cut-off.
                if (ColorHelper.PerceivedBrightness(backgroundColor) <= 128)
                    textColour = Color.White;

                // place the text box centrally alongside the icon in 3D - these might not be desireable for i.e. in front of the icon, but works nicely e.g. at the moment for sketch input?
                DrawTextWithBox(textPosition, text,
                    FontManager.HorizontalAlignment.Left, FontManager.VerticalAlignment.Centre,
                    textColour, backgroundColor, borderColor, depthTest);
            }
            DrawIcon(iconPosition, texture, iconOrigin, iconColor, depthTest);
        }

        /// <summary>
        /// Draw a logo image towards the top right of the viewport
        /// </summary>
        /// <param name="logo">the logo texture</param>
        /// <param name="position">main or child view placement</param>
        public void DrawLogoImage(Texture logo, LogoPosition position)
        {
            Size logoSize = new Size(200, 100);

            PushScreenSpace(true);
            Camera.AdjustProjectionMatrixForScreenSpaceOverlay();

            // The logo is placed relative to 10% of the viewport, measured from the right edge;
            // the child case shifts it and shrinks it to 80 by 80.
            Vector3 logoPosition = new Vector3(mCurrentContext.mCamera.ViewportSize / 10.0, 0.0);
            switch (position)
            {
                case LogoPosition.Main:
                    logoPosition.X = mCurrentContext.mCamera.ViewportSize.X - (logoPosition.X + logoSize.Width);
                    break;
                case LogoPosition.Child:
                    logoPosition.X = mCurrentContext.mCamera.ViewportSize.X - (logoPosition.X + logoSize.Width * 0.95);
                    logoPosition.Y = logoPosition.Y + logoSize.Height * 0.1;
                    // The size is changed after the X position is computed, so the child X still
                    // uses the 200 pixel width times 0.95.
                    logoSize = new Size(80, 80);
                    break;
            }

            SetLightingEnabled(false);

            if (logo != null)
            {
                logo.Bind(0, RenderConst.TextureWrap.ClampBorder);
                SetColor(Color.FromArgb(115, Color.White));
                SetBlendMode(RenderConst.BlendMode.Translucent);

                BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
                TexCoord2(1.0, 1.0);
                // Example: a 200 by 100 logo spans from 10 below the anchor Y to 90 above it.
                Vertex3(logoPosition.X + logoSize.Width, logoPosition.Y + 0.9 * logoSize.Height, 0.0);
                TexCoord2(0.0, 1.0);
                Vertex3(logoPosition.X, logoPosition.Y + 0.9 * logoSize.Height, 0.0);
                TexCoord2(1.0, 0.0);
                Vertex3(logoPosition.X + logoSize.Width, logoPosition.Y - 0.1 * logoSize.Height, 0.0);
                TexCoord2(0.0, 0.0);
                Vertex3(logoPosition.X, logoPosition.Y - 0.1 * logoSize.Height, 0.0);
                EndPrimitive();

                logo.UnBind();
            }

            PopScreenSpace();
            ResetRenderStates();
        }

        /// <summary>
        /// Draw an image at its own size at a screen position
        /// </summary>
        public void DrawImage(Texture texture, Vector3 position)
        {
            DrawImage(texture, position, texture.ImageWidth, texture.ImageHeight, new Vector2(0.0, 0.0), new Vector2(1.0, 1.0));
        }

        /// <summary>
        /// Draw an image at a screen position with the given size and texture coordinates
        /// </summary>
        public void DrawImage(Texture texture, Vector3 position, double width, double height, Vector2 texCoords0, Vector2 texCoords1)
        {
            if (texture != null)
            {
                Vector3 imagePosition = position;

                PushScreenSpace(true);
                Camera.AdjustProjectionMatrixForScreenSpaceOverlay();

                // images are drawn unlit, restore the lighting afterwards
                bool lightingEnabled = IsLightingEnabled();
                SetLightingEnabled(false);

                texture.Bind(RenderConst.TextureWrap.ClampBorder);
                SetColor(Color.White);

                BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
                TexCoord2(texCoords1.X, texCoords1.Y);
                Vertex3(imagePosition.X + width, imagePosition.Y + height, 0.0);
                TexCoord2(texCoords0.X, texCoords1.Y);
                Vertex3(imagePosition.X, imagePosition.Y + height, 0.0);
                TexCoord2(texCoords1.X, texCoords0.Y);
                // The texture coordinates are given as corners: texCoords0 maps to the image
                // origin and texCoords1 to the far corner.
                Vertex3(imagePosition.X + width, imagePosition.Y, 0.0);
                TexCoord2(texCoords0.X, texCoords0.Y);
                Vertex3(imagePosition.X, imagePosition.Y, 0.0);
                EndPrimitive();

                texture.UnBind();
                SetLightingEnabled(lightingEnabled);
                PopScreenSpace();
            }
        }

        /// <summary>
        /// Draw an image into a screen rectangle
        /// </summary>
        public void DrawImage(Texture texture, Rectangle position)
        {
            if (texture != null)
            {
                PushScreenSpace(true);
                Camera.AdjustProjectionMatrixForScreenSpaceOverlay();

                // images are drawn unlit, restore the lighting afterwards
                bool lightingEnabled = IsLightingEnabled();
                SetLightingEnabled(false);

                texture.Bind(RenderConst.TextureWrap.ClampBorder);
                SetColor(Color.White);
                SetBlendMode(RenderConst.BlendMode.Translucent);

                BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
                TexCoord2(1.0, 1.0);
                // Screen Y is bottom-up in this projection, so the rectangle's Bottom is the upper
                // edge on screen.
                Vertex3(position.Right, position.Bottom, 0.0);
                TexCoord2(0.0, 1.0);
                Vertex3(position.Left, position.Bottom, 0.0);
                TexCoord2(1.0, 0.0);
                Vertex3(position.Right, position.Top, 0.0);
                TexCoord2(0.0, 0.0);
                Vertex3(position.Left, position.Top, 0.0);
                EndPrimitive();

                texture.UnBind();
                SetBlendMode(RenderConst.BlendMode.None);
                SetLightingEnabled(lightingEnabled);
                PopScreenSpace();
            }
        }
        #endregion // Drawing icons and logo/faces

        #region Screen Space functions
        /// <summary>
        /// Return true if we are rendering in screen space
        /// </summary>
        public bool IsScreenSpacePushed() { return (mScreenSpaceStackCount > 0); }

        /// <summary>
        /// Change from simulated screen base rendering to global projection overlay.
        /// </summary>
        /// <param name="setWidthAndHeight">set width and height for ortho projection</param>
        public void PushScreenSpace(bool setWidthAndHeight)
        {
            // increment count
            this.mScreenSpaceStackCount++;

            // setup the orthographic projection saving the current state.
            SetMatrixStack(RenderConst.MatrixStack.Projection);
            PushMatrix();
            // The projection is reset to identity and then, if requested, to a pixel-sized
            // orthographic box, so that vertices are in pixels from the bottom-left.
            LoadMatrix(Matrix4.Identity);

            if (setWidthAndHeight)
            {
                Matrix4 proj = this.Camera.BuildProjectionMatrixOrtho2D(0, mCurrentContext.mCamera.ViewportSize.X, 0, mCurrentContext.mCamera.ViewportSize.Y);
                MultMatrix(proj);
            }

            // ensure that the modelview is identity
            SetMatrixStack(RenderConst.MatrixStack.ModelView);
            PushMatrix();
            LoadMatrix(Matrix4.Identity);

            // need to tell matrix management to update for orthogonal projection now
            // wrapped this way since implementation details vary between render API's, and obviously shaders only use modelview/projection matrix.
            this.Camera.SetProjectAndViewMatrices(GetMatrixFromStack(RenderConst.MatrixStack.Projection), GetMatrixFromStack(RenderConst.MatrixStack.ModelView));

            // turn off z-clipping and z writing to the depth buffer for screen space overlays state
            DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
            DisableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
        }

        /// <summary>
        /// Change back to global perspective projection. Turns on depthstencil flags again.
        /// </summary>
        public void PopScreenSpace()
        {
            // change back
            this.mScreenSpaceStackCount--;
            // The counter is decremented first, so an unmatched pop throws before any matrix is
            // popped.
            if (mScreenSpaceStackCount < 0)
                throw new Exception("PopScreenSpace - stack index less than zero");
            SetMatrixStack(RenderConst.MatrixStack.Projection);
            PopMatrix();
            SetMatrixStack(RenderConst.MatrixStack.ModelView);
            PopMatrix();
            this.Camera.SetProjectAndViewMatrices(GetMatrixFromStack(RenderConst.MatrixStack.Projection), GetMatrixFromStack(RenderConst.MatrixStack.ModelView));

            // The pop always turns depth test and depth write on, whatever their state was before
            // the push.
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);
            EnableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
        }

        /// <summary>
        /// Pops all the matrix off the stack
        /// </summary>
        public void ResetMatrixStack()
        {
            SetMatrixStack(RenderConst.MatrixStack.Projection);
            // The loop reads the driver's stack depth rather than the managed stacks' Count, so
            // the two are assumed to stay in step.
            while(OpenGL.glGetInteger(OpenGL.GL_PROJECTION_STACK_DEPTH) > 1)
                PopMatrix();
            SetMatrixStack(RenderConst.MatrixStack.ModelView);
            while (OpenGL.glGetInteger(OpenGL.GL_MODELVIEW_STACK_DEPTH) > 1)
                PopMatrix();
            SetMatrixStack(RenderConst.MatrixStack.Texture);
            while (OpenGL.glGetInteger(OpenGL.GL_TEXTURE_STACK_DEPTH) > 1)
                PopMatrix();
            // The ModelView stack is left selected, as matrix code elsewhere expects.
            SetMatrixStack(RenderConst.MatrixStack.ModelView);
        }
        #endregion

        #endregion
    }
}
