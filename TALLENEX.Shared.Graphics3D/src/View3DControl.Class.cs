using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Passes of a window pick, in the order they are reported: the pick of the window itself, then
    /// picks of the four strips of the view around it, whose hits are not wholly inside the window,
    /// then Last, which carries no hits and tells the handler to apply what is left.
    /// </summary>
    public enum SelectionPass
    {
        ContainedWindow,
        OutsideLeft,
        OutsideRight,
        OutsideBelow,
        OutsideAbove,
        Last
    }

    /// <summary>
    /// The 3D view: owns a render context and a camera, draws the scene through the draw events,
    /// hands mouse and key input to the active user tool and runs picks for the tools.
    /// </summary>
    public partial class View3DControl : UserControl
    {
        public enum DummyConstruction
        {
            Enabled
        }

        public enum DrawResult
        {
            Finished,
            MoreRequired
        }

        public enum IdleResult
        {
            Idle,
            Busy
        }

        /// <summary>
        /// What a pick is for. The names that stand for the same pick share its value: Click is a
        /// Point pick, MouseHover2 a MouseHover pick, MouseHover3 a GetLocation pick, and the
        /// BOX_3D and POINT_3D names the window, crossing and point picks. Window and crossing picks
        /// are reported as PassThrough1, one event per <see cref="SelectionPass"/>.
        /// </summary>
        public enum PickType
        {
            Window,
            Cross,
            Point,
            Circle,
            MouseHover,
            GetLocation,
            RightClick,
            Custom,
            DoubleClick,
            PassThrough1,
            EdgesOnly,
            VERTEX_2D,
            Click = Point,
            MouseHover2 = MouseHover,
            MouseHover3 = GetLocation,
            BOX_3D_ALL_INSIDE = Window,
            BOX_3D_BOTH_TOUCHING = Cross,
            POINT_3D = Point
        }

        /// <summary>
        /// Side of the square, in pixels, that a point pick looks in.
        /// </summary>
        private const double PointPickSize = 5.0;
        private const int FullDetailDelay = 500;

        public static bool DeveloperMode = false;
        public static bool AnimateViews = true;

        private readonly RenderAPI mRenderAPI;
        private readonly bool mLiteMode;
        private readonly bool mDummy;
        private Render.Context mContext;
        private Graphics mDeviceGraphics;
        private Camera mCamera;

        private UserTool mCurrentUserTool;
        private readonly Stack<UserTool> mPreviousTools = new Stack<UserTool>();

        private readonly Timer mUpdateTimer = new Timer();
        private readonly Stopwatch mUpdateWatch = new Stopwatch();
        private bool mDrawPending;
        private bool mMoreDrawRequired;
        private bool mIdleBusy = true;
        private DateTime mLastViewChange = DateTime.MinValue;
        private bool mFullDetailDrawn = true;

        private Point? mMarqueeStart;
        private Point mMarqueeEnd;
        private Point? mLastViewMouse;
        private Point mHoverPosition;
        private DateTime mHoverStart = DateTime.MaxValue;

        private VideoCaptureSettings mVideoCaptureSettings;
        private int mVideoFrame;

        public event DrawEventHandler DrawEvent;
        public event DrawEventHandler ScreenDrawEvent;
        public event IdleEventHandler IdleEvent;
        public event UpdateEventHandler UpdateEvent;
        public event PickDrawEventHandler PickDrawEvent;
        public event PickResultEventHandler PickResultEvent;
        public event EventHandler VideoCaptureStarted;
        public event EventHandler<CompressVideoEventArgs> VideoCaptureFinished;
        public event EventHandler<CompressVideoEventArgs> DoCompressVideoEvent;

        /// <summary>
        /// A bare window that only lends its device context, for example to choose a pixel format;
        /// it makes no render context and draws nothing.
        /// </summary>
        public View3DControl(DummyConstruction dummy, RenderAPI renderAPI)
        {
            mDummy = true;
            mRenderAPI = renderAPI;
            CreateControl();
        }

        public View3DControl(RenderAPI renderAPI, bool liteMode)
        {
            mRenderAPI = renderAPI;
            mLiteMode = liteMode;
            SetStyle(ControlStyles.AllPaintingInWmPaint | ControlStyles.UserPaint | ControlStyles.Opaque | ControlStyles.Selectable, true);
            SetStyle(ControlStyles.OptimizedDoubleBuffer | ControlStyles.DoubleBuffer, false);

            // The renderer is made once for the program; the first view decides lite mode.
            if (!Render.HasImpl())
            {
                Render.LiteMode = liteMode;
                new GLRender();
            }

            mCamera = Render.Factory.CreateCamera();
            mCurrentUserTool = new RotateTool(this);

            mUpdateTimer.Interval = 15;
            mUpdateTimer.Tick += new EventHandler(UpdateTimer_Tick);
        }

        #region Properties
        [Browsable(false)]
        public Camera Camera
        {
            get { return mCamera; }
            set
            {
                mCamera = value;
                if (mContext != null)
                {
                    mContext.mCamera = value;
                    mCamera.SizeChanged(ClientSize.Width, ClientSize.Height);
                }
                Invalidate();
            }
        }

        [Browsable(false)]
        public UserTool CurrentUserTool { get { return mCurrentUserTool; } }

        /// <summary>
        /// After the view has been still for a moment it is drawn once more in full detail.
        /// </summary>
        public bool DrawFullDetailAfterDelay { get; set; }

        /// <summary>
        /// Draws the screen overlay (ScreenDrawEvent) on the view as well as on screenshots.
        /// </summary>
        public bool DrawLogo { get; set; }

        public bool MouseHoverEnabled { get; set; }

        /// <summary>
        /// Milliseconds the mouse must rest before a hover pick is made.
        /// </summary>
        public int MouseHoverTime { get; set; } = 400;

        /// <summary>
        /// Keeps the Tab key inside the view instead of moving the focus on.
        /// </summary>
        public bool SingleTabMode { get; set; }

        public bool VideoRecording { get { return mVideoCaptureSettings != null; } }
        #endregion

        /// <summary>
        /// The Textures folder beside the program.
        /// </summary>
        public static string GetTexturesPath()
        {
            return Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), "Textures");
        }

        #region Context
        protected override void OnHandleCreated(EventArgs e)
        {
            base.OnHandleCreated(e);
            if (mDummy || DesignMode)
                return;

            mDeviceGraphics = CreateGraphics();
            mContext = Render.Factory.CreateEmptyRenderContext();
            mContext.mWindowHandle = Handle;
            mContext.mDeviceContext = mDeviceGraphics.GetHdc();
            mContext.mCamera = mCamera;
            mContext.mViewSize = ClientSize;

            if (!Render.Impl.HasExistingContext())
            {
                // The extension entry points are loaded on a context of a spare window, since a
                // window's pixel format can be set only once.
                using (View3DControl spare = new View3DControl(DummyConstruction.Enabled, mRenderAPI))
                using (Graphics spareGraphics = spare.CreateGraphics())
                {
                    Render.Context preContext = Render.Factory.CreateEmptyRenderContext();
                    preContext.mWindowHandle = spare.Handle;
                    preContext.mDeviceContext = spareGraphics.GetHdc();
                    GLRender.PreInitialize(preContext);
                    spareGraphics.ReleaseHdc(preContext.mDeviceContext);
                }

                if (!Render.Impl.Initialize(mContext))
                    throw new OpenGLException("The 3D view could not create an OpenGL context.");
                Render.Impl.SetFontAndSize(Font.FontFamily.Name, Font.SizeInPoints);
            }
            else
            {
                Render.Impl.CreateAdditionalContext(mContext);
            }

            mCamera.SizeChanged(ClientSize.Width, ClientSize.Height);
            mUpdateWatch.Start();
            mUpdateTimer.Start();
        }

        protected override void OnHandleDestroyed(EventArgs e)
        {
            mUpdateTimer.Stop();
            if (mContext != null && Render.HasImpl())
            {
                Render.Impl.DeleteContext(mContext);
            }
            if (mDeviceGraphics != null)
            {
                mDeviceGraphics.ReleaseHdc(mContext.mDeviceContext);
                mDeviceGraphics.Dispose();
                mDeviceGraphics = null;
            }
            mContext = null;
            base.OnHandleDestroyed(e);
        }

        /// <summary>
        /// Makes this view's context current, sized to the window; false when there is none.
        /// </summary>
        private bool MakeCurrent()
        {
            if (mContext == null || !Render.HasImpl() || !Render.Impl.SetContext(mContext))
                return false;

            Size size = ClientSize;
            if (size.Width > 0 && size.Height > 0 && size != mContext.mViewSize)
            {
                Render.Impl.OnViewSizeChanged(size.Width, size.Height);
            }
            return true;
        }
        #endregion

        #region Drawing
        protected override void OnPaintBackground(PaintEventArgs e)
        {
            // The whole window is drawn by OpenGL.
            if (mContext == null)
                base.OnPaintBackground(e);
        }

        protected override void OnPaint(PaintEventArgs e)
        {
            if (mContext == null || ClientSize.Width <= 0 || ClientSize.Height <= 0)
            {
                base.OnPaint(e);
                return;
            }

            mDrawPending = false;
            if (MakeCurrent())
            {
                DrawScene(DrawLogo);
                if (mMarqueeStart.HasValue)
                {
                    DrawMarquee();
                }
                Render.Impl.PresentBufferAndSwap();
                Render.Impl.ReleaseContext();

                if (mCurrentUserTool != null)
                    mCurrentUserTool.OnParentPaint();
            }
            base.OnPaint(e);
        }

        public new void Invalidate()
        {
            mDrawPending = true;
            mLastViewChange = DateTime.Now;
            mFullDetailDrawn = false;
            mIdleBusy = true;
            base.Invalidate();
        }

        /// <summary>
        /// Draws one frame into the back buffer of the current context: the scene, the tool's
        /// drawing around it and, when asked, the screen overlay.
        /// </summary>
        private void DrawScene(bool screenOverlay)
        {
            Render.Impl.PerformDeferredBufferObjectDelete();
            Render.Impl.SetClearColor(BackColor);
            Render.Impl.ClearBuffer(RenderConst.DrawBufferBit.Color | RenderConst.DrawBufferBit.Depth | RenderConst.DrawBufferBit.Stencil);
            Render.Impl.ResetRenderStates();
            mCamera.SetupCameraDrawMatrices();

            if (mCurrentUserTool != null)
                mCurrentUserTool.DrawBefore(this);

            mMoreDrawRequired = false;
            if (DrawEvent != null)
            {
                foreach (DrawEventHandler handler in DrawEvent.GetInvocationList())
                {
                    if (handler(this) == DrawResult.MoreRequired)
                        mMoreDrawRequired = true;
                }
            }

            if (mCurrentUserTool != null)
                mCurrentUserTool.DrawAfter(this);

            if (screenOverlay && ScreenDrawEvent != null)
            {
                Render.Impl.ResetRenderStates();
                Render.Impl.PushScreenSpace(true);
                ScreenDrawEvent(this);
                Render.Impl.PopScreenSpace();
            }

            Render.Impl.DebugDrawWorldMarkers();
            Render.Impl.ResetRenderStates();
        }

        private void DrawMarquee()
        {
            Render.Impl.PushScreenSpace(true);
            Render.Impl.SetLightingEnabled(false);
            Render.Impl.SetColor(Color.White);
            Render.Impl.DrawShapeRectangle(mMarqueeStart.Value, mMarqueeEnd);
            Render.Impl.PopScreenSpace();
        }

        public void EnableSelectionMarquee(Point start, Point end)
        {
            mMarqueeStart = start;
            mMarqueeEnd = end;
            Invalidate();
        }

        public void DisableSelectionMarquee()
        {
            mMarqueeStart = null;
            Invalidate();
        }

        /// <summary>
        /// Starts drawing straight onto the shown frame; false when no context can be made current.
        /// </summary>
        public bool StartSceneOverlay()
        {
            return MakeCurrent() && Render.Impl.StartSceneOverlayX();
        }

        public void EndSceneOverlay()
        {
            bool redraw;
            Render.Impl.EndSceneOverlayX(out redraw);
            if (redraw)
                Invalidate();
        }
        #endregion

        #region Update and idle
        private void UpdateTimer_Tick(object sender, EventArgs e)
        {
            TimeSpan elapsed = mUpdateWatch.Elapsed;
            mUpdateWatch.Restart();

            if (VideoRecording)
            {
                // Recording runs the path at the video's frame rate, whatever the real time.
                elapsed = TimeSpan.FromSeconds(1.0 / mVideoCaptureSettings.FrameRate);
            }

            if (Render.HasImpl())
                Render.Impl.OnUpdate();

            bool wasMoving = mCamera.IsAnimating || mCamera.CameraPath.Enabled;
            mCamera.Update(elapsed);
            if (wasMoving)
                Invalidate();

            if (UpdateEvent != null)
                UpdateEvent(this, elapsed);

            if (VideoRecording)
            {
                CaptureVideoFrame();
                if (!mCamera.CameraPath.Enabled || mVideoFrame >= mVideoCaptureSettings.TotalFrames && mVideoCaptureSettings.TotalFrames > 0)
                    EndVideoCapture();
            }

            if (mMoreDrawRequired && !mDrawPending)
            {
                base.Invalidate();
                mDrawPending = true;
            }
            else if (!mDrawPending && !mMoreDrawRequired)
            {
                RunIdle();
            }

            CheckMouseHover();
        }

        private void RunIdle()
        {
            if (DrawFullDetailAfterDelay && !mFullDetailDrawn && (DateTime.Now - mLastViewChange).TotalMilliseconds > FullDetailDelay)
            {
                mFullDetailDrawn = true;
                Render.DrawMode mode = Render.CurrentDrawMode;
                Render.CurrentDrawMode = Render.DrawMode.FullDetail;
                Refresh();
                Render.CurrentDrawMode = mode;
                mFullDetailDrawn = true;
                return;
            }

            if (IdleEvent != null && mIdleBusy)
            {
                mIdleBusy = false;
                foreach (IdleEventHandler handler in IdleEvent.GetInvocationList())
                {
                    if (handler(this) != IdleResult.Idle)
                        mIdleBusy = true;
                }
            }
        }
        #endregion

        #region Picking
        public Vector3? Pick(Vector2 centre, PickType pickType)
        {
            return Pick(centre, new Vector2(PointPickSize, PointPickSize), pickType);
        }

        /// <summary>
        /// Picks in the area around centre (pixels from the bottom left) and reports the hits
        /// through PickResultEvent. Returns the location a handler gave, or else the nearest point
        /// hit on the model, or null.
        /// </summary>
        public Vector3? Pick(Vector2 centre, Vector2 size, PickType pickType)
        {
            if (pickType == PickType.Window || pickType == PickType.Cross)
            {
                PickWindow(centre, size, pickType == PickType.Window);
                return null;
            }

            PickResultEventArgs args = new PickResultEventArgs(pickType);
            if (!RunQuery(centre, size, args, new PickDrawEventHandler(ModelPickDraw), new PickResultEventHandler(RaisePickResult), false))
                return null;

            if (args.PickLocation.HasValue)
                return args.PickLocation;

            PickResult model;
            if (args.PickResult != null && args.PickResult.Children.TryGetValue((int)PickGroup.Model, out model) && model.MinDepth < 1.0)
                return mCamera.GetWorldPickPosition(model.MinDepth);

            return null;
        }

        /// <summary>
        /// A window pick keeps what lies wholly inside the window: everything the window touches,
        /// less whatever also shows in the rest of the view. A crossing pick keeps all it touches.
        /// </summary>
        private void PickWindow(Vector2 centre, Vector2 size, bool whollyInside)
        {
            double width = ClientSize.Width, height = ClientSize.Height;
            double left = centre.X - size.X / 2, right = centre.X + size.X / 2;
            double bottom = centre.Y - size.Y / 2, top = centre.Y + size.Y / 2;

            List<KeyValuePair<SelectionPass, RectangleF>> passes = new List<KeyValuePair<SelectionPass, RectangleF>>();
            passes.Add(new KeyValuePair<SelectionPass, RectangleF>(SelectionPass.ContainedWindow, RectangleF.FromLTRB((float)left, (float)bottom, (float)right, (float)top)));
            if (whollyInside)
            {
                passes.Add(new KeyValuePair<SelectionPass, RectangleF>(SelectionPass.OutsideLeft, RectangleF.FromLTRB(0, 0, (float)left, (float)height)));
                passes.Add(new KeyValuePair<SelectionPass, RectangleF>(SelectionPass.OutsideRight, RectangleF.FromLTRB((float)right, 0, (float)width, (float)height)));
                passes.Add(new KeyValuePair<SelectionPass, RectangleF>(SelectionPass.OutsideBelow, RectangleF.FromLTRB((float)left, 0, (float)right, (float)bottom)));
                passes.Add(new KeyValuePair<SelectionPass, RectangleF>(SelectionPass.OutsideAbove, RectangleF.FromLTRB((float)left, (float)top, (float)right, (float)height)));
            }

            foreach (KeyValuePair<SelectionPass, RectangleF> pass in passes)
            {
                // An empty strip has nothing outside the window to take away.
                if (pass.Value.Width <= 0 || pass.Value.Height <= 0)
                    continue;
                PickResultEventArgs args = new PickResultEventArgs(PickType.PassThrough1);
                args.Pass = (int)pass.Key;
                Vector2 passCentre = new Vector2(pass.Value.X + pass.Value.Width / 2, pass.Value.Y + pass.Value.Height / 2);
                RunQuery(passCentre, new Vector2(pass.Value.Width, pass.Value.Height), args, new PickDrawEventHandler(ModelPickDraw), new PickResultEventHandler(RaisePickResult), false);
            }

            // The last pass holds the model group with no hits in it.
            PickResultEventArgs last = new PickResultEventArgs(PickType.PassThrough1);
            last.Pass = (int)SelectionPass.Last;
            last.PickResult = new PickResult(new int[] { 1, 0, 0, (int)PickGroup.Model }, 1);
            RaisePickResult(last);
            Invalidate();
        }

        /// <summary>
        /// A pick whose drawing and results are handled by the caller alone.
        /// </summary>
        public void CustomPick(Vector2 centre, Vector2 size, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler)
        {
            RunQuery(centre, size, new PickResultEventArgs(PickType.Custom), pickDrawHandler, pickResultHandler, false);
        }

        /// <summary>
        /// A pick of the model, drawn under the model group, whose results go to the caller alone.
        /// </summary>
        public void CustomPick(Vector2 centre, Vector2 size, PickResultEventHandler pickResultHandler)
        {
            CustomPick(centre, size, new PickDrawEventHandler(ModelPickDraw), pickResultHandler);
        }

        /// <summary>
        /// As CustomPick, with the caller drawing in window pixels rather than in the scene.
        /// </summary>
        public void CustomPick2D(Vector2 centre, Vector2 size, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler)
        {
            RunQuery(centre, size, new PickResultEventArgs(PickType.Custom), pickDrawHandler, pickResultHandler, true);
        }

        private bool RunQuery(Vector2 centre, Vector2 size, PickResultEventArgs args, PickDrawEventHandler pickDrawHandler, PickResultEventHandler pickResultHandler, bool ortho2D)
        {
            if (!MakeCurrent())
                return false;
            try
            {
                if (ortho2D)
                    return Render.Pick.Query2DOrtho(centre, size, args, pickDrawHandler, pickResultHandler);
                return Render.Pick.Query(centre, size, args, pickDrawHandler, pickResultHandler);
            }
            finally
            {
                Render.Impl.ReleaseContext();
            }
        }

        private void ModelPickDraw()
        {
            if (PickDrawEvent == null)
                return;
            Render.Impl.PushName((uint)PickGroup.Model);
            PickDrawEvent();
            Render.Impl.PopName();
        }

        private void RaisePickResult(PickResultEventArgs args)
        {
            if (PickResultEvent != null)
                PickResultEvent(args);
        }

        private void CheckMouseHover()
        {
            if (!MouseHoverEnabled || mHoverStart == DateTime.MaxValue)
                return;
            if ((DateTime.Now - mHoverStart).TotalMilliseconds >= MouseHoverTime)
            {
                mHoverStart = DateTime.MaxValue;
                Pick(new Vector2(mHoverPosition.X, ClientSize.Height - mHoverPosition.Y), PickType.MouseHover);
            }
        }
        #endregion

        #region Positions and screenshots
        public void InitializeCamera(Box boundingBox)
        {
            mCamera.Initialize(ClientSize.Width, ClientSize.Height, boundingBox);
            Invalidate();
        }

        /// <summary>
        /// Where a point of the scene shows in the window, in pixels from the top left.
        /// </summary>
        public Point GetClientPosition(Vector3 location)
        {
            Vector2 position = mCamera.MapPoint(location);
            return new Point((int)position.X, ClientSize.Height - (int)position.Y);
        }

        public Point GetScreenPosition(Vector3 location)
        {
            return PointToScreen(GetClientPosition(location));
        }

        /// <summary>
        /// The view as it is drawn, with the screen overlay, as an image stored bottom row first.
        /// </summary>
        public Image GetScreenshot()
        {
            if (!MakeCurrent())
                return null;
            try
            {
                Render.DrawMode mode = Render.CurrentDrawMode;
                Render.CurrentDrawMode = Render.DrawMode.Screenshot;
                DrawScene(true);
                Render.CurrentDrawMode = mode;
                return Render.Impl.TransferFrameBufferToBitmap(RenderConst.FrameBuffer.Back);
            }
            finally
            {
                Render.Impl.ReleaseContext();
                Invalidate();
            }
        }

        /// <summary>
        /// The view scaled into a width by height image, upright; with keepAspect the view keeps
        /// its proportions and the rest of the image is the background colour.
        /// </summary>
        public Image GetScreenshotThumbnail(int width, int height, bool keepAspect)
        {
            Image shot = GetScreenshot();
            if (shot == null)
                return null;
            using (shot)
            {
                shot.RotateFlip(RotateFlipType.RotateNoneFlipY);
                Bitmap thumbnail = new Bitmap(width, height, PixelFormat.Format24bppRgb);
                using (Graphics g = Graphics.FromImage(thumbnail))
                {
                    g.Clear(BackColor);
                    g.InterpolationMode = System.Drawing.Drawing2D.InterpolationMode.HighQualityBicubic;
                    Rectangle target = new Rectangle(0, 0, width, height);
                    if (keepAspect)
                    {
                        double scale = Math.Min((double)width / shot.Width, (double)height / shot.Height);
                        int w = (int)(shot.Width * scale), h = (int)(shot.Height * scale);
                        target = new Rectangle((width - w) / 2, (height - h) / 2, w, h);
                    }
                    g.DrawImage(shot, target);
                }
                return thumbnail;
            }
        }
        #endregion

        #region Video capture
        /// <summary>
        /// Records the camera path as it plays: each frame is saved as a numbered PNG in the
        /// TempPath folder, or the OutputPath folder when there is no TempPath.
        /// </summary>
        public void StartVideoCapture(VideoCaptureSettings settings)
        {
            mVideoCaptureSettings = settings;
            mVideoFrame = 0;
            Directory.CreateDirectory(FrameFolder(settings));
            if (VideoCaptureStarted != null)
                BeginInvoke(new MethodInvoker(delegate { VideoCaptureStarted(this, EventArgs.Empty); }));
        }

        public void EndVideoCapture()
        {
            VideoCaptureSettings settings = mVideoCaptureSettings;
            if (settings == null)
                return;
            mVideoCaptureSettings = null;
            mCamera.CameraPath.Enabled = false;

            CompressVideoEventArgs args = new CompressVideoEventArgs(settings);
            if (VideoCaptureFinished != null)
                VideoCaptureFinished(this, args);
            if (settings.TempPath != null && DoCompressVideoEvent != null)
                DoCompressVideoEvent(this, args);
        }

        private static string FrameFolder(VideoCaptureSettings settings)
        {
            if (settings.TempPath != null)
                return settings.TempPath;
            return Path.GetDirectoryName(Path.GetFullPath(settings.OutputPath));
        }

        private void CaptureVideoFrame()
        {
            Size resolution = mVideoCaptureSettings.VideoResolution.IsEmpty ? ClientSize : mVideoCaptureSettings.VideoResolution;
            using (Image frame = GetScreenshotThumbnail(resolution.Width, resolution.Height, true))
            {
                if (frame == null)
                    return;
                frame.Save(Path.Combine(FrameFolder(mVideoCaptureSettings), string.Format("frame{0:D6}.png", mVideoFrame)), ImageFormat.Png);
            }
            mVideoFrame++;
        }
        #endregion

        #region User tools
        public void SelectUserTool(UserTool tool)
        {
            if (tool == null || tool == mCurrentUserTool)
                return;
            if (mCurrentUserTool != null)
            {
                mCurrentUserTool.OnToolDeactivate();
                mPreviousTools.Push(mCurrentUserTool);
            }
            mCurrentUserTool = tool;
            mCurrentUserTool.OnToolActivate();
            Invalidate();
        }

        public void SelectMultiPurposeSelectTool()
        {
            SelectUserTool(new SelectionMultiPurpose(this));
        }

        /// <summary>
        /// Goes back to the tool that was active before this one; false when there was none.
        /// </summary>
        public bool RestorePreviousTool()
        {
            if (mPreviousTools.Count == 0)
                return false;
            if (mCurrentUserTool != null)
                mCurrentUserTool.OnToolDeactivate();
            mCurrentUserTool = mPreviousTools.Pop();
            mCurrentUserTool.OnToolActivate();
            Invalidate();
            return true;
        }

        public bool CancelToolAction()
        {
            return mCurrentUserTool != null && mCurrentUserTool.CancelAction();
        }
        #endregion

        #region Input
        protected override bool IsInputKey(Keys keyData)
        {
            if (SingleTabMode && (keyData & Keys.KeyCode) == Keys.Tab)
                return true;
            return base.IsInputKey(keyData);
        }

        protected override void OnMouseDown(MouseEventArgs e)
        {
            // Focused first, as Windows does, so a handler of MouseDown can move the focus on.
            Focus();
            base.OnMouseDown(e);
            mLastViewMouse = e.Location;
            if (mCurrentUserTool != null && mCurrentUserTool.OnMouseDown(e) && mCurrentUserTool.TemporaryTool)
            {
                // A temporary tool has finished.
                RestorePreviousTool();
            }
        }

        protected override void OnMouseUp(MouseEventArgs e)
        {
            base.OnMouseUp(e);
            mLastViewMouse = null;
            if (mCurrentUserTool != null)
                mCurrentUserTool.OnMouseUp(e);
        }

        protected override void OnMouseDoubleClick(MouseEventArgs e)
        {
            base.OnMouseDoubleClick(e);
            if (e.Button == MouseButtons.Left)
                Pick(new Vector2(e.X, ClientSize.Height - e.Y), PickType.DoubleClick);
        }

        /// <summary>
        /// The middle button pans, or rotates with Shift held, whatever the tool.
        /// </summary>
        protected override void OnMouseMove(MouseEventArgs e)
        {
            base.OnMouseMove(e);
            mHoverPosition = e.Location;
            mHoverStart = DateTime.Now;

            if (e.Button == MouseButtons.Middle && mLastViewMouse.HasValue)
            {
                Point move = new Point(e.X - mLastViewMouse.Value.X, e.Y - mLastViewMouse.Value.Y);
                bool changed = (ModifierKeys & Keys.Shift) != 0 ? mCamera.Rotate(move, ClientRectangle) : mCamera.Pan(move, ClientRectangle);
                if (changed)
                    OnViewChangedByMouse();
            }
            mLastViewMouse = e.Location;

            if (mCurrentUserTool != null)
                mCurrentUserTool.OnMouseMove(e);
        }

        protected override void OnMouseLeave(EventArgs e)
        {
            base.OnMouseLeave(e);
            mHoverStart = DateTime.MaxValue;
        }

        protected override void OnMouseWheel(MouseEventArgs e)
        {
            base.OnMouseWheel(e);
            mCamera.MouseWheel(e.Delta, e.Location);
            OnViewChangedByMouse();
        }

        /// <summary>
        /// A view change ends a tool that does not allow one.
        /// </summary>
        private void OnViewChangedByMouse()
        {
            if (mCurrentUserTool != null && !mCurrentUserTool.AllowViewChange())
                RestorePreviousTool();
            Invalidate();
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            base.OnKeyDown(e);
            if (mCurrentUserTool != null)
                mCurrentUserTool.OnKeyDown(e);
        }

        protected override void OnResize(EventArgs e)
        {
            base.OnResize(e);
            if (mCamera != null && ClientSize.Width > 0 && ClientSize.Height > 0)
                mCamera.SizeChanged(ClientSize.Width, ClientSize.Height);
            Invalidate();
        }
        #endregion

        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                mUpdateTimer.Dispose();
            }
            base.Dispose(disposing);
        }
    }
}
