/*
 * Builds line, polyline, multi-line, angle and multipoint measurements in a 3D view from mouse
 * clicks, which snap to model vertices, edges, arcs, faces, grid lines or an entity's centre of
 * gravity. It also selects saved measurements and passes entity or face picks to an automatic
 * measuring helper. Each click flips Y and runs a custom pick: its draw callback writes nested
 * pick names and its result callback decodes them into mPickPosition. The click then advances
 * measurementstate (0 idle, 1 placing points, 2 dragging the display range). Hover picks choose a
 * snap icon and track mMousePosition. Finished measurements stay in activemeasurements until
 * SaveGroup stores them.
 */
#region Using Directives

using System;
using System.Drawing;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls.Measurements;

using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.Plane;
using TALLENEX.Shared.Utility;

using TALLENEX.Shared.Controls.Forms;
using TALLENEX.Shared.StruCad;

#endregion


namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Works as a UserTool on the StruWalkerControl's View3DControl. The host forwards mouse, paint
	/// and activation calls, and the tool reports back through MeasureChanged, COGSelectedEvent,
	/// MeasureGroupsChanged and AutoMeasure_Complete.
	/// </summary>
	public class MeasureTool : UserTool
	{
        #region Private Fields
		/// <summary>
		/// Distance tolerance for line-line intersections and the minimum centre distance in the
		/// tangent snap. The grid crossing check compares squared distances against 1e-12, which is
		/// the square of this value.
		/// </summary>
		private const double Tolerance = 1e-6;

		/// <summary>
		/// One bit per snap, so several snaps can be on at once. Code tests a snap by masking
		/// mSnaps and casting to byte, and the overloads that return a snap return the single flag
		/// that was applied.
		/// </summary>
		[Flags]
		public enum SnapsFlag : byte
		{
			None = 0,
			Near = 1,
			End = 2,
			Midpoint = 4,
			Perpendicular = 8,
			Centre = 16,
			Tangent = 32,
			Vertex = 64,
			GridIntersection = 128
		}

        /// <summary>
        /// Chooses what a pick does. PointToPoint snaps points for a new measurement,
        /// CentreOfGravity takes an entity's COG, Existing selects saved measurements, and the two
        /// AutoMeasure modes toggle entities or faces in the auto-measure helper.
        /// </summary>
        private enum MeasureToolSelectionType
        {
            PointToPoint,
            CentreOfGravity,
            Existing,
            AutoMeasure_Object,
            AutoMeasure_Face
        }

		/// <summary>
		/// Values equal the pick names pushed for each primitive layer in
		/// DrawPickBuffer_PointToPoint (0 faces, 1 edges, 2 vertices, 3 whole-entity triangles), so
		/// a pick-result key can be cast straight to this type.
		/// </summary>
		private enum PrimitiveType
		{
			Face,
			Edge,
			Vertex,
			Element
		}

		/// <summary>
		/// Values equal the second-level pick names: 0 wraps a model's entities and 1 wraps its
		/// grid lines, so the group index of a hit is cast to this type.
		/// </summary>
		private enum SnapGroupType
		{
			Model,
            Grid,
		}

		/// <summary>
		/// Side in pixels of the square around the cursor used by every custom pick.
		/// </summary>
		private const double PickSquareWidth = 16.0;

        // To magnetically pull on to object.
		private Nullable<Vector3> mPickPosition;
		/// <summary>
		/// First and second points of the current point-to-point or COG pick. PickingSecondPoint
		/// and the perpendicular and tangent snaps read these, and Reset or CancelAction clears
		/// them.
		/// </summary>
		private Nullable<Vector3> mStartPosition;
        private Nullable<Vector3> mEndPosition;
        private StruWalkerControl mStruWalkerControl;
		/// <summary>
		/// Snaps the user has switched on. With None, a PointToPoint click takes its position from
		/// a plain edge pick, and the pick buffer holds whole-entity triangles.
		/// </summary>
		private SnapsFlag mSnaps;
        /// <summary>
        /// Measurement being built. It is non-null whenever measurementstate is not 0, and when
        /// finished it is also added to activemeasurements.
        /// </summary>
        private Measurement_Base currentmeasurement;
        
        // This is the position of the mouse not moving the snap 3dball
        private Vector3 mMousePosition;

        /// <summary>
        /// Measurements finished in the current creation session. They are drawn every frame and
        /// turned into a group by SaveGroup, and auto-measure results are appended here on
        /// right-click.
        /// </summary>
        private List<Measurement_Base> activemeasurements;
        /// <summary>
        /// Kind of measurement the next first click creates; defaults to a straight line.
        /// </summary>
        private Measurement_Base.MeasurementType measuretoolactive = Measurement_Base.MeasurementType.MEASURE_LINE;
        private int selectedmodelindex;
        private int selectedentity;
        /// <summary>
        /// Selects which pick-buffer layout and which result handling every pick uses.
        /// </summary>
        private MeasureToolSelectionType tooltype;
        /// <summary>
        /// When true, COG picks read the attribute from the entity's parent assembly if it has one.
        /// </summary>
        private bool useassembly;
        private int mDebugMarkerId = -1;
        /// <summary>
        /// State machine for the measurement in progress: 0 idle, 1 placing points with a
        /// rubber-band preview, 2 dragging out the display range of a finished point set.
        /// </summary>
        private int measurementstate;
        /// <summary>
        /// Instance ID of the entity under the last click pick, attached to each point added to the
        /// measurement. It is reset to null before picks that may hit no entity.
        /// </summary>
        private string mEntityID;
        /// <summary>
        /// True while a new set of measurements is being created. Only then do left and right
        /// clicks add, finish or discard points, and it also changes how Existing picks are drawn
        /// and read.
        /// </summary>
        private bool creatingnew;

        /// <summary>
        /// Snap icon textures keyed by the names the hover handler stores in onmouseoverimage.
        /// </summary>
        private Dictionary<string, Texture> imageicons;
        /// <summary>
        /// Key of the icon to draw at the cursor; an empty string means no icon.
        /// </summary>
        private string onmouseoverimage;
        /// <summary>
        /// Client position of that icon, with Y counted from the bottom of the control, which
        /// DrawSnapOverlays converts back when drawing.
        /// </summary>
        private Vector2 onmouseoverimageposition;
        /// <summary>
        /// Last mouse-move arguments, read by CalculateMouseMoveEvent. OnMouseMove must store them
        /// before that method runs.
        /// </summary>
        private System.Windows.Forms.MouseEventArgs mousehovereventargs;

        /// <summary>
        /// Auto-measure helper. It is null until ResetAutoMeasureTool creates it, and set back to
        /// null after a right-click or SaveGroup hands its results on.
        /// </summary>
        private AutoMeasureTool automeasure;
        /// <summary>
        /// Entities toggled into the auto-measure helper, so a second pick of the same entity
        /// removes it. CancelAction and ResetAutoMeasureTool empty it.
        /// </summary>
        private List<Entity> selectedentities;
        #endregion


        #region Properties
		/// <summary>
		/// A new mask takes effect at the next pick, since the pick buffer and the snap handling
		/// read mSnaps each time.
		/// </summary>
		public SnapsFlag Snaps
		{
			get { return mSnaps; }
			set { mSnaps = value; }
		}

		/// <summary>
		/// True after a first point is stored and before a second. Ordinary clicks never set
		/// mEndPosition; only the COG path does. So after a click it stays true until Reset,
		/// CancelAction or SetAutoMeasureSolid/Face clears the start.
		/// </summary>
		public bool PickingSecondPoint
		{
			get { return mStartPosition.HasValue && ! mEndPosition.HasValue; }
		}

		/// <summary>
		/// Only the vertex snap needs the vertex layer in the pick buffer.
		/// </summary>
		private SnapsFlag VertexSnapsMask
		{
			get
			{
				return SnapsFlag.Vertex;
			}
		}

		/// <summary>
		/// Snaps that need the edge layer. Tangent and perpendicular are added only once a start
		/// point exists, because both are measured from it.
		/// </summary>
		private SnapsFlag EdgeSnapsMask
		{
			get
			{
				SnapsFlag result = SnapsFlag.Near | SnapsFlag.End | SnapsFlag.Midpoint | SnapsFlag.Centre;
				if ( PickingSecondPoint )
					result |= SnapsFlag.Tangent | SnapsFlag.Perpendicular;
				return result;
			}
		}

		/// <summary>
		/// The face layer is drawn only for the perpendicular snap while a second point is picked,
		/// because that snap drops a perpendicular from the start point onto the face plane.
		/// </summary>
		private SnapsFlag FaceSnapsMask
		{
			get
			{
                if (PickingSecondPoint)
                    return SnapsFlag.Perpendicular;
                else
                    return SnapsFlag.None;
			}
		}

        public Nullable<Vector3> StartPosition
        {
            get { return this.mStartPosition; }
        }

        public Nullable<Vector3> EndPosition
        {
            get { return this.mEndPosition; }
        }

        public Measurement_Base.MeasurementType MeasureToolActive
        {
            get { return measuretoolactive; }
            // Switching type abandons any measurement in progress. MEASURE_NONE becomes the
            // Existing selection mode and every other type becomes PointToPoint. All saved
            // measurements are then deselected and entity colours restored.
            set
            {
                measuretoolactive = value;
                // An unfinished measurement of the old type is dropped; finished ones in
                // activemeasurements are kept.
                if (measurementstate != 0)
                {
                    measurementstate = 0;
                    currentmeasurement = null;
                }
 
                if (value == Measurement_Base.MeasurementType.MEASURE_NONE)
                    tooltype = MeasureToolSelectionType.Existing;
                else
                    tooltype = MeasureToolSelectionType.PointToPoint;

                // Clears selection in every saved group of every model.
                foreach (StruWalkerModel m in mStruWalkerControl.StruWalkerDocument.Models)
                    foreach (Measurement_Group g in m.MeasurementGroups)
                        g.SetMeasurementSelectedState(false);
                ResetDocumentTransparency();
                UpdateStatusText();
            }
        }
        #endregion

        #region Constructors
		/// <summary>
		/// Registers with the 3D view through the base class, loads the pick cursor and snap icons,
		/// and starts with empty lists. automeasure stays null until ResetAutoMeasureTool.
		/// </summary>
		public MeasureTool(StruWalkerControl control)
			: base(control.View3DControl)
		{
            mStruWalkerControl = control;
			base.LoadCursor("Cursors.PickPoint.cur");
            this.activemeasurements = new List<Measurement_Base>();
            this.creatingnew = false;
            this.InitialiseSnapImages();
            selectedentities = new List<Entity>();
		}
        #endregion

        #region Events
        public event MeasureChangedEventHandler MeasureChanged;

        public event COGSelectedEventHandler COGSelectedEvent;

        public event MeasureGroupsChangedHandler MeasureGroupsChanged;

        public event System.EventHandler AutoMeasure_Complete;
        #endregion

        #region Events Functions
        /// <summary>
        /// Refreshes the status bar so it shows the prompt for the current mode and state.
        /// </summary>
        public override void OnToolActivate()
        {
            base.OnToolActivate();
            this.UpdateStatusText();
        }

        /// <summary>
        /// Loads the snap icon textures.
        /// </summary>
        private void InitialiseSnapImages()
        {
            // Keys are the names assigned in Custom_OnMouseOverPickResultEvent; a key not found
            // here means no icon is drawn.
            this.imageicons = new Dictionary<string, Texture>();
            this.imageicons.Add("vertex", Render.Factory.CreateTexture(StruCadImages.SnapVertex, true, false));
            this.imageicons.Add("end", Render.Factory.CreateTexture(StruCadImages.SnapEnd, true, false));
            this.imageicons.Add("center", Render.Factory.CreateTexture(StruCadImages.SnapCentre, true, false));
            this.imageicons.Add("gridintersection", Render.Factory.CreateTexture(StruCadImages.Grid_Intersection, true, false));
            this.imageicons.Add("midpoint", Render.Factory.CreateTexture(StruCadImages.SnapMidpoint, true, false));
            this.imageicons.Add("near", Render.Factory.CreateTexture(StruCadImages.SnapNear, true, false));
            this.imageicons.Add("perpendicular", Render.Factory.CreateTexture(StruCadImages.SnapPerpendicular, true, false));
            this.imageicons.Add("tangent", Render.Factory.CreateTexture(StruCadImages.SnapTangent, true, false));
            this.imageicons.Add("cog", Render.Factory.CreateTexture(StruCadImages.COG24, true, false));

            onmouseoverimage = string.Empty;
            onmouseoverimageposition = Vector2.Zero;
        }

        /// <summary>
        /// Handles clicks in both auto-measure modes. The pick does the work: its result handler
        /// toggles the hit entity or face in the helper and recomputes. A right click ends the
        /// session: it moves the helper's measurements into activemeasurements, drops the helper
        /// and raises AutoMeasure_Complete, so automeasure must be non-null. Returns false without
        /// calling the base handler.
        /// </summary>
        private bool AutoMeasure_OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            System.Drawing.Point pickPoint = e.Location;
            // WinForms counts Y from the top, while the pick counts it from the bottom. For
            // example, height 600 and Y 100 give 500.
            pickPoint.Y = this.mControl.ClientRectangle.Height - pickPoint.Y;
            PickPosition(pickPoint);
            switch (e.Button)
            {
                case System.Windows.Forms.MouseButtons.Left:
                    break;
                case System.Windows.Forms.MouseButtons.Right:
                    foreach (Measurement_Base mb in automeasure.Measurements.Measurements)
                        activemeasurements.Add(mb);
                    automeasure = null;
                    if (AutoMeasure_Complete != null)
                        AutoMeasure_Complete(this, new EventArgs());
                    break;
            }
            UpdateStatusText();
            return false;
        }
        /// <summary>
        /// Handles clicks for measuring, snapping, COG and selection. The pick runs first in every
        /// mode, so in Existing or COG mode the result handler selects a measurement or stores a
        /// COG even when creatingnew is false. Only the point-adding state machine below needs
        /// creatingnew.
        /// </summary>
        public override bool OnMouseDown(System.Windows.Forms.MouseEventArgs e)
        {
            if (tooltype == MeasureToolSelectionType.AutoMeasure_Face || tooltype == MeasureToolSelectionType.AutoMeasure_Object)
            {
                return AutoMeasure_OnMouseDown(e);
            }
            System.Drawing.Point pickPoint = e.Location;
            pickPoint.Y = this.mControl.ClientRectangle.Height - pickPoint.Y;

            // Null when nothing snappable was hit; then left clicks in states 0 and 1 add nothing.
            Nullable<Vector3> nullablePos = PickPosition(pickPoint);

            if (creatingnew == true)
            {
                switch (e.Button)
                {
                    case System.Windows.Forms.MouseButtons.Left:
                        switch (measurementstate)
                        {
                            // Not picked anything yet.
                            case 0:
                                // First click starts a measurement with the current camera, stores
                                // the point and its entity, and moves to state 1.
                                if (nullablePos.HasValue)
                                {
                                    currentmeasurement = new Measurement_Base(measuretoolactive, Render.Impl.Camera.CameraSetup);
                                    measurementstate = 1;
                                    currentmeasurement.AddPoint(nullablePos.Value);
                                    currentmeasurement.AddEntityIDToList(mEntityID);
                                    currentmeasurement.CameraSettings = Render.Impl.Camera.CameraSetup;

                                    // Each first click becomes a fresh mStartPosition, with
                                    // mEndPosition cleared.
                                    // PickingSecondPoint, and with it the perpendicular and
                                    // tangent snaps, reads these two fields.
                                    if (!mStartPosition.HasValue)
                                    {
                                        mStartPosition = nullablePos;
                                        mMousePosition = nullablePos.Value;
                                    }
                                    else if (!mEndPosition.HasValue)
                                    {
                                        mStartPosition = nullablePos;
                                        mMousePosition = nullablePos.Value;
                                    }
                                    else
                                    {
                                        mStartPosition = nullablePos;
                                        mMousePosition = nullablePos.Value;
                                        mEndPosition = null;
                                    }
                                    OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                }
                                break;
                            // Later clicks; how each one is used depends on the measurement type.
                            case 1:
                                if (nullablePos.HasValue)
                                {
                                    switch (measuretoolactive)
                                    {
                                        // A line takes exactly two points. The second moves to
                                        // state 2, where mouse movement sets the display range
                                        // until the next click.
                                        case Measurement_Base.MeasurementType.MEASURE_LINE:
                                            if (currentmeasurement.Points.Count < 2)
                                            {
                                                currentmeasurement.AddPoint(nullablePos.Value);
                                                currentmeasurement.AddEntityIDToList(mEntityID);
                                                measurementstate = 2;
                                            }
                                            OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                            break;
                                        // Polylines and multi-lines keep taking points until a
                                        // right click. The camera is stored again each time, so it
                                        // matches the latest point.
                                        case Measurement_Base.MeasurementType.MEASURE_POLYLINE:
                                            currentmeasurement.AddPoint(nullablePos.Value);
                                            currentmeasurement.AddEntityIDToList(mEntityID);
                                            currentmeasurement.CameraSettings = Render.Impl.Camera.CameraSetup;
                                            OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                            break;
                                        case Measurement_Base.MeasurementType.MEASURE_MULTILINE:
                                            currentmeasurement.AddPoint(nullablePos.Value);
                                            currentmeasurement.AddEntityIDToList(mEntityID);
                                            currentmeasurement.CameraSettings = Render.Impl.Camera.CameraSetup;
                                            OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                            break;
                                        // An angle finishes at its third point (first arm end,
                                        // vertex, second arm end) with no drag stage, and its
                                        // display range is fixed at 2500.
                                        case Measurement_Base.MeasurementType.MEASURE_ANGLE:
                                            currentmeasurement.AddPoint(nullablePos.Value);
                                            currentmeasurement.AddEntityIDToList(mEntityID);
                                            if(currentmeasurement.Points.Count == 3)
                                            {
                                                currentmeasurement.DisplayRange = 2500;
                                                measurementstate = 0;
                                                currentmeasurement.Colour = Color.Red;
                                                activemeasurements.Add(currentmeasurement);
                                            }
                                            OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                            break;
                                        // Multipoint keeps the first point and replaces the point
                                        // at index 1 with each new click. For example, points [A,
                                        // B] and a click at C give [A, C]. It is recalculated at
                                        // once and shown with range 500.
                                        case Measurement_Base.MeasurementType.MEASURE_MULTIPOINT:
                                            // Remove placeholder point, add new point recalc and temp placeholder
                                            currentmeasurement.DeletePoint(1);
                                            currentmeasurement.AddPoint(nullablePos.Value);
                                            currentmeasurement.Calculate();
                                            currentmeasurement.DisplayRange = 500;
                                            currentmeasurement.AddEntityIDToList(mEntityID);
                                            currentmeasurement.CameraSettings = Render.Impl.Camera.CameraSetup;
                                            OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                                            break;
                                        default:
                                            break;
                                    }
                                }
                                break;
                            // A click while dragging fixes the display range at the mouse
                            // position, marks the measurement as finished in red and adds it to
                            // activemeasurements. The next click starts a new measurement.
                            case 2:
                                currentmeasurement.SetDisplayRange(mMousePosition, mStruWalkerControl.View3DControl);
                                measurementstate = 0;
                                currentmeasurement.Colour = Color.Red;
                                currentmeasurement.Calculate();
                                activemeasurements.Add(currentmeasurement);
                                mControl.Invalidate();
                                break;
                            default:
                                break;
                        }

                        break;
                    // Right clicks finish, step back or abandon the measurement, depending on its
                    // type and state.
                    case System.Windows.Forms.MouseButtons.Right:
                        switch (measuretoolactive)
                        {
                             case Measurement_Base.MeasurementType.MEASURE_LINE:
                                // Only one full point.
                                switch (this.measurementstate)
                                {
                                    // In state 1 a line never has two points, so the measurement
                                    // is emptied and the tool returns to idle.
                                    case 1:
                                        if (currentmeasurement.Points.Count < 2)
                                        {
                                            this.measurementstate = 0;
                                            currentmeasurement.Points.Clear();
                                        }
                                        else
                                        {
                                            this.measurementstate = 2;
                                        }
                                        break;
                                    // While dragging, a right click removes the second point and
                                    // goes back to state 1 to pick it again.
                                    case 2:
                                        if (currentmeasurement.Points.Count > 1)
                                            currentmeasurement.Points.RemoveAt(1);
                                        this.measurementstate = 1;
                                        break;
                                }
                                break;
                            case Measurement_Base.MeasurementType.MEASURE_POLYLINE:
                                // Can accept a last point.
                                switch (this.measurementstate)
                                {
                                    case 1:
                                        // More than one point, continue adding points to the measurement.
                                        if (currentmeasurement.Points.Count > 1)
                                            this.measurementstate = 2;
                                        break;
                                    // A right click while dragging returns to point placement, so
                                    // more points can be added.
                                    case 2:
                                        this.measurementstate = 1;
                                        break;
                                }
                                break;
                            case Measurement_Base.MeasurementType.MEASURE_MULTILINE:
                                // Can accept a last point.
                                switch (this.measurementstate)
                                {
                                    // For example, with five points the unpaired fifth is dropped,
                                    // four remain, and the tool moves to the drag stage.
                                    case 1:
                                        // Check if first point is complete.
                                        if (currentmeasurement.Points.Count % 2 != 0)
                                            currentmeasurement.Points.RemoveAt(currentmeasurement.Points.Count-1);
                                        // More than one point, continue adding points to the measurement.
                                        if (currentmeasurement.Points.Count > 1)
                                            this.measurementstate = 2;
                                        break;
                                    case 2:
                                        this.measurementstate = 1;
                                        break;
                                }
                                break;
                            case Measurement_Base.MeasurementType.MEASURE_ANGLE:
                                // Only one full point.
                                switch (this.measurementstate)
                                {
                                    // A right click during an angle discards all points so far and
                                    // returns to idle; nothing is added to activemeasurements.
                                    case 1:
                                        if (currentmeasurement.Points.Count > 0)
                                        {
                                            this.measurementstate = 0;
                                            currentmeasurement.Points.Clear();
                                        }
                                        break;
                                    case 2:
                                        this.measurementstate = 1;
                                        break;
                                }
                                break;
                            // A multipoint finishes on a right click once it has at least two
                            // points. It becomes a plain line measurement, is recalculated and is
                            // added to activemeasurements.
                            case Measurement_Base.MeasurementType.MEASURE_MULTIPOINT:
                                if (this.measurementstate == 1 && this.currentmeasurement.Points.Count > 1)
                                {
                                    currentmeasurement.MeasureType = Measurement_Base.MeasurementType.MEASURE_LINE;
                                    this.measurementstate = 0;
                                    currentmeasurement.Colour = Color.Red;
                                    currentmeasurement.Calculate();
                                    activemeasurements.Add(this.currentmeasurement);
                                }
                                break;
                        }
                        break;
                }
            }
            // Refreshes the prompt for whatever state the click left.
            UpdateStatusText();
            return base.OnMouseDown(e);
        }

        /// <summary>
        /// Matches the System.Timers elapsed-handler signature, so a timer can drive it too. When
        /// called off the UI thread, it re-invokes itself on the control's thread and returns.
        /// </summary>
        public void CalculateMouseMoveEvent(Object o, System.Timers.ElapsedEventArgs e)
        {
            if (this.mControl.InvokeRequired)
            {
                this.mControl.Invoke(new System.Timers.ElapsedEventHandler(CalculateMouseMoveEvent), o, e);
                return;
            }
            // While a measurement is in progress, the preview end follows the cursor as the point
            // on the cursor's camera ray nearest the first measurement point.
            if (measurementstate != 0)
            {
                Point pickPoint = mousehovereventargs.Location;
                Rectangle clientRect = this.mControl.ClientRectangle;
                pickPoint.Y = clientRect.Height - pickPoint.Y;
                mMousePosition = GetMousePosition(pickPoint);
            }

            if (creatingnew == true)
            {
                // Hover snapping runs only while creating, and then only when placing points, when
                // any snap is on, or in COG mode. Outside creation the icon is cleared.
                if (measurementstate == 1 || (byte)mSnaps != 0 || tooltype == MeasureToolSelectionType.CentreOfGravity)
                {
                    Point pickPoint = mousehovereventargs.Location;
                    pickPoint.Y = this.mControl.ClientRectangle.Height - pickPoint.Y;
                    PickPosition_OnMouseOver(pickPoint);
                }
            }
            else
            {
                this.onmouseoverimage = string.Empty;
                this.onmouseoverimageposition = Vector2.Zero;
            }
        }

        /// <summary>
        /// Stores the arguments first because CalculateMouseMoveEvent reads them. It then updates
        /// the hover state and redraws the overlay at once instead of waiting for a repaint.
        /// </summary>
        public override void OnMouseMove(System.Windows.Forms.MouseEventArgs e)
        {
            mousehovereventargs = e;
            CalculateMouseMoveEvent(null, null);
            DrawOverlayWidgets(null, null);
        }

        /// <summary>
        /// Mouse-up does nothing; every action happens on mouse-down.
        /// </summary>
        public override void OnMouseUp(System.Windows.Forms.MouseEventArgs e)
        {
        }

        #endregion

        #region Paint Functions
        /// <summary>
        /// After the parent repaints, the in-progress measurement and the snap icon are drawn again
        /// on top.
        /// </summary>
        public override void OnParentPaint()
        {
            base.OnParentPaint();
            DrawOverlayWidgets(null, null);
        }

        /// <summary>
        /// Draws the in-progress measurement and snap icon into a scene overlay, skipping it when
        /// nothing needs drawing. EndSceneOverlay is called only when StartSceneOverlay succeeded.
        /// Marshals to the UI thread like CalculateMouseMoveEvent.
        /// </summary>
        public void DrawOverlayWidgets(Object o, System.Timers.ElapsedEventArgs e)
        {
            if (this.mControl.InvokeRequired)
            {
                this.mControl.Invoke(new System.Timers.ElapsedEventHandler(DrawOverlayWidgets), o, e);
                return;
            }
            if (WidgetsNeedDrawCall(false, true) && this.mControl.StartSceneOverlay())
            {
                DrawWidgets(false, true);
                this.mControl.EndSceneOverlay();
            }
        }

        /// <summary>
        /// Returns the point on the camera ray through screenPos that is closest to the first point
        /// of currentmeasurement. The preview end therefore sits under the cursor at roughly that
        /// point's depth. currentmeasurement must hold at least one point.
        /// </summary>
        private Vector3 GetMousePosition(System.Drawing.Point screenPos)
        {
            Ray pickRay = mControl.Camera.GetCameraRay(screenPos);
            return pickRay.GetClosestPointOnRay(currentmeasurement.Points[0]);
        }

        /// <summary>
        /// Raises MeasureChanged when anyone listens, and always invalidates the control so the
        /// view repaints.
        /// </summary>
        public void OnMeasureChanged(MeasureChangedEventArgs args)
        {
            if (MeasureChanged != null)
            {
                MeasureChanged.Invoke(this, args);
            }
            this.mControl.Invalidate();
        }

        /// <summary>
        /// Forgets the start and end points, so PickingSecondPoint becomes false and the
        /// perpendicular and tangent snaps stop applying.
        /// </summary>
        public void Reset()
        {
            mStartPosition = null;
            mEndPosition = null;
        }

        /// <summary>
        /// Clears the hover icon, whose position is in client pixels and would not follow a view
        /// change, then allows the change.
        /// </summary>
        public override bool AllowViewChange()
        {
            this.onmouseoverimage = string.Empty;
            this.onmouseoverimageposition = Vector2.Zero;
            return true;
        }

        /// <summary>
        /// Runs in the 3D pass after the scene and draws finished measurements, or auto-measure
        /// results, when there are any.
        /// </summary>
        public override void DrawAfter(View3DControl view3DControl)
        {

            if (WidgetsNeedDrawCall(true, false))
                DrawWidgets(true, false);
        }

        /// <summary>
        /// Decides whether a draw pass has anything to do. The completed pass needs any active or
        /// visible saved measurement. The current pass needs a measurement in progress or a snap
        /// icon. An auto-measure helper with results forces drawing in either pass.
        /// </summary>
        private bool WidgetsNeedDrawCall(bool drawCompletedWidgets, bool drawCurrentWidgets)
        {
            bool measuringtools = false;
            //check if automeasure is doing anything
            if (this.tooltype == MeasureToolSelectionType.AutoMeasure_Object || this.tooltype == MeasureToolSelectionType.AutoMeasure_Face)
            {
                if (this.automeasure != null)
                    if (this.automeasure.Measurements != null)
                        measuringtools = true;
            }
            // i counts session measurements and j visible saved ones; only whether each is zero
            // matters.
            int i = this.activemeasurements.Count;

            int j = 0;
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                foreach (Measurement_Group g in m.MeasurementGroups)
                {
                    foreach (Measurement_Base mb in g.Measurements)
                    {
                        if (mb.Visible == true)
                            j++;
                    }
                }
            }

            // && binds tighter than ||, so this is four alternatives, and the last one ignores the
            // pass flags.
            return (drawCompletedWidgets && (j != 0 || i != 0) ||
                (drawCurrentWidgets && this.measurementstate != 0) || 
                (drawCurrentWidgets && this.onmouseoverimage != string.Empty)
                || measuringtools);
        }
        /// <summary>
        /// Draws one pass. In auto-measure modes with results, only the helper's measurements are
        /// drawn and the rest is skipped.
        /// </summary>
        private void DrawWidgets(bool drawCompletedWidgets, bool drawCurrentWidgets)
        {
            if (!WidgetsNeedDrawCall(drawCompletedWidgets, drawCurrentWidgets))
                return;

            if (this.tooltype == MeasureToolSelectionType.AutoMeasure_Object || this.tooltype == MeasureToolSelectionType.AutoMeasure_Face)
            {
                if (this.automeasure != null)
                    if (this.automeasure.Measurements != null)
                    {
                        this.automeasure.Measurements.Draw(this.mStruWalkerControl);
                        return;
                    }
                
            }
            // Draw completed measures.
            if (drawCompletedWidgets)
                DrawCompletedMeasureWidgets();
            
            if (drawCurrentWidgets)
            {
                DrawCurrentMeasureWidget();
                DrawSnapOverlays();
            }
        }

        /// <summary>
        /// To be called in a draw method. Draws the measurement style that is currently being created (still active).
        /// </summary>
        private void DrawCurrentMeasureWidget()
        {
            Color c;
            bool removeLastPoint = true;
            switch (this.measurementstate)
            {
                case 1:
                    c = Color.Green;
                    break;
                case 2:
                    c = Color.Green;
                    break;
                default:
                    c = Color.Black;
                    break;
            }
            // In state 1, the mouse position is appended as a temporary last point. The
            // measurement is calculated and drawn at width 4, then that point is removed again, so
            // outside this method Points holds only clicked points. In state 2, the mouse position
            // sets the display range instead.
            if (this.measurementstate != 0)
            {
                this.currentmeasurement.Colour = c;
                switch (this.measurementstate)
                {
                    case 1:
                        switch (this.currentmeasurement.MeasureType)
                        {
                            // A multipoint with two or more points already has its replaceable
                            // second point, so no preview point is added and none is removed.
                            case Measurement_Base.MeasurementType.MEASURE_MULTIPOINT:
                                if (this.currentmeasurement.Points.Count < 2)
                                    currentmeasurement.AddPoint(this.mMousePosition);
                                else
                                    removeLastPoint = false;
                                        
                                break;
                            default:
                                currentmeasurement.AddPoint(this.mMousePosition);
                                break;
                        }
                        
                        break;
                    case 2:
                        this.currentmeasurement.SetDisplayRange(this.mMousePosition, mStruWalkerControl.View3DControl);
                        break;
                }
                // Calculate runs with the preview point included, so the drawn values follow the
                // cursor.
                this.currentmeasurement.Calculate();
                this.currentmeasurement.Draw(4, mStruWalkerControl);

                // This removal must match the append above; removing without an append would
                // delete a clicked point.
                if (this.measurementstate == 1)
                {
                    if (removeLastPoint == true)
                    {
                        this.currentmeasurement.Points.RemoveAt(this.currentmeasurement.Points.Count - 1);
                    }
                }
            }
        }

        /// <summary>
        /// To be called in a draw method. Draws the measurement styles that have been created and set.
        /// </summary>
        private void DrawCompletedMeasureWidgets()
        {
            // Session measurements are drawn whether or not they are Visible: selected ones green
            // at width 2, others red at width 1.
            for (int i = 0; i < this.activemeasurements.Count; i++)
            {
                if (this.activemeasurements[i].Selected)
                    this.activemeasurements[i].Draw(2, Color.Green, mStruWalkerControl);
                else
                    this.activemeasurements[i].Draw(1, Color.Red, mStruWalkerControl);
            }

            // Saved measurements are drawn only when Visible, with the same colours and widths.
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                foreach (Measurement_Group g in m.MeasurementGroups)
                {
                    foreach (Measurement_Base mb in g.Measurements)
                    {
                        if (mb.Visible == true)
                        {
                            if (mb.Selected)
                                mb.Draw(2, Color.Green, mStruWalkerControl);
                            else
                                mb.Draw(1, Color.Red, mStruWalkerControl);
                        }
                    }
                    
                }
            }
        }

        #region Draw Overlays
        /// <summary>
        /// Draws the active snapping icons.
        /// </summary>
        private void DrawSnapOverlays()
        {
            // The icon is a 20-pixel square centred on the stored position, whose Y counts from
            // the bottom. For example, Bottom 600 and Y 100 give a top edge of 490, so the square
            // spans 490 to 510 around 500.
            if (this.onmouseoverimage != string.Empty)
            {
                Texture img;
                if (this.imageicons.TryGetValue(this.onmouseoverimage, out img))
                {
                    
                    Render.Impl.DrawImage(img, new System.Drawing.Rectangle((int)onmouseoverimageposition.X - 10, this.mControl.ClientRectangle.Bottom - ((int)onmouseoverimageposition.Y + 10), 20, 20));
                }
                img = null;
            }
        }
        #endregion
        #endregion

        #region Picking
        /// <summary>
        /// Picks entities on the mouse over events.
        /// </summary>
        /// <param name="pickPoint"></param>
        private void PickPosition_OnMouseOver(System.Drawing.Point pickPoint)
        {
            // Runs the hover pick with the hover callbacks, which only set the icon key and
            // position and leave points and measurements unchanged. COG and AutoMeasure_Object
            // first forget a completed start and end pair.
            Vector2 pickSize;
            switch (this.tooltype)
            {
                case MeasureToolSelectionType.PointToPoint:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    mEntityID = null;
                    this.mControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_OnMouseOverPickDrawEvent), new PickResultEventHandler(this.Custom_OnMouseOverPickResultEvent));
                    break;
                case MeasureToolSelectionType.CentreOfGravity:
                    if (this.StartPosition != null && this.EndPosition != null)
                    {
                        this.mEndPosition = null;
                        this.mStartPosition = null;
                    }
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_OnMouseOverPickDrawEvent), new PickResultEventHandler(this.Custom_OnMouseOverPickResultEvent));
                    break;
                case MeasureToolSelectionType.Existing:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_OnMouseOverPickDrawEvent), new PickResultEventHandler(this.Custom_OnMouseOverPickResultEvent));
                    break;
                case MeasureToolSelectionType.AutoMeasure_Object:
                    if (this.StartPosition != null && this.EndPosition != null)
                    {
                        this.mEndPosition = null;
                        this.mStartPosition = null;
                    }
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_OnMouseOverPickDrawEvent), new PickResultEventHandler(this.Custom_OnMouseOverPickResultEvent));
                    break;
                case MeasureToolSelectionType.AutoMeasure_Face:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mEntityID = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_OnMouseOverPickDrawEvent), new PickResultEventHandler(this.Custom_OnMouseOverPickResultEvent));
                    break;
            }
        }

        /// <summary>
        /// Sets a prompt only when the parent form is a BaseRibbonForm. Existing mode has one fixed
        /// prompt. Every other mode, auto-measure included, picks the prompt from measurementstate,
        /// the measurement type and the number of stored points.
        /// </summary>
        private void UpdateStatusText()
        {
            BaseRibbonForm bax = this.mStruWalkerControl.ParentForm as BaseRibbonForm;
            if (bax != null)
            {
                switch (this.tooltype)
                {
                    default:
                        switch (this.measurementstate)
                        {
                            case 0:
                                switch (measuretoolactive)
                                {
                                    case Measurement_Base.MeasurementType.MEASURE_ANGLE:
                                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_LINE:
                                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_MULTILINE:
                                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPointOrRightClick);
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_POLYLINE:
                                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_MULTIPOINT:
                                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                        break;
                                }
                                break;
                            case 1:
                                switch (measuretoolactive)
                                {
                                    case Measurement_Base.MeasurementType.MEASURE_ANGLE:
                                        // For an angle, the point count shows which of the three
                                        // points comes next: 0 the first, 1 the vertex, 2 the
                                        // last.
                                        switch (currentmeasurement.Points.Count)
                                        {
                                            case 0:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                                break;
                                            case 1:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectAngleCentrePoint);
                                                break;
                                            case 2:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectLastPoint);
                                                break;
                                        }
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_LINE:
                                        switch (currentmeasurement.Points.Count)
                                        {
                                            case 0:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                                break;
                                            case 1:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectLastPoint);
                                                break;
                                        }
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_MULTILINE:
                                        // Multi-lines pair their points, so an even count means a
                                        // new segment starts. For example, after 3 points the
                                        // fourth closes the second segment, so the prompt asks for
                                        // the last point.
                                        if (currentmeasurement.Points.Count % 2 == 0)
                                            bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPointOrRightClick);
                                        else
                                            bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectLastPoint);
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_POLYLINE:
                                        switch (currentmeasurement.Points.Count)
                                        {
                                            case 0:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                                break;
                                            case 1:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_PickAdditionalPoint);
                                                break;
                                            default:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_PickAdditionalPointOrRightClick);
                                                break;
                                        }
                                        break;
                                    case Measurement_Base.MeasurementType.MEASURE_MULTIPOINT:
                                        switch (currentmeasurement.Points.Count)
                                        {
                                            case 0:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectFirstPoint);
                                                break;
                                            case 1:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_PickAdditionalPoint);
                                                break;
                                            default:
                                                bax.SetStatusBarText(StruCadSystemStrings.Measure_PickAdditionalPointOrRightClick);
                                                break;
                                        }
                                        break;
                                }
                                break;
                            case 2:
                                bax.SetStatusBarText(StruCadSystemStrings.Measure_DragOutMeasurement);
                                break;
                        }
                        break;
                    case MeasureToolSelectionType.Existing:
                        bax.SetStatusBarText(StruCadSystemStrings.Measure_SelectExisting);
                        break;
                }
            }
        }

        /// <summary>
        /// Returns the world position for a click, or null. Apart from the no-snap branch, the
        /// value is mPickPosition. It is cleared here and filled by Custom_PickResultEvent during
        /// CustomPick, so it relies on the result callback running before CustomPick returns.
        /// </summary>
        private Nullable<Vector3> PickPosition(System.Drawing.Point pickPoint)
        {
            Vector2 pickSize;
            switch (this.tooltype)
            {
                case MeasureToolSelectionType.PointToPoint:
                    // With no snaps, or with only perpendicular while there is no start point to
                    // measure from, the position comes from a plain edges-only pick. The custom
                    // pick still runs for the result handler's side effects, such as recording the
                    // entity under the cursor.
                    if ((byte)this.mSnaps == 0 || (this.mSnaps == SnapsFlag.Perpendicular && !this.PickingSecondPoint))
                    {
                        System.Nullable<Vector3> nullable = this.mControl.Pick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), View3DControl.PickType.EdgesOnly); 
                        pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                        this.mPickPosition = null;
                        mEntityID = null;
                        this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                        return nullable;
                    }
                    else
                    {
                        pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                        this.mPickPosition = null;
                        this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                        return this.mPickPosition;
                    }
                // For COG clicks, a completed start/end pair is forgotten first, so SetStartToCOG
                // treats this pick as a new start.
                case MeasureToolSelectionType.CentreOfGravity:
                    // Clear
                    if(this.StartPosition != null && this.EndPosition != null)
                    {
                        this.mEndPosition = null;
                        this.mStartPosition = null;
                    }
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                    return this.mPickPosition;
                case MeasureToolSelectionType.Existing:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                    return this.mPickPosition;
                case MeasureToolSelectionType.AutoMeasure_Object:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                    return this.mPickPosition;
                case MeasureToolSelectionType.AutoMeasure_Face:
                    pickSize = new Vector2(PickSquareWidth, PickSquareWidth);
                    this.mPickPosition = null;
                    this.mStruWalkerControl.View3DControl.CustomPick(new Vector2((double)pickPoint.X, (double)pickPoint.Y), pickSize, new PickDrawEventHandler(this.Custom_PickDrawEvent), new PickResultEventHandler(this.Custom_PickResultEvent));
                    return this.mPickPosition;
                // Any other mode value yields the origin, never null.
                default:
                    return new System.Nullable<Vector3>(new Vector3(0.0, 0.0, 0.0));
            }
        }

        /// <summary>
        /// Snaps a click near a straight edge from startPos to endPos. It writes mPickPosition, or
        /// leaves it unchanged when no edge snap applies. Snaps are tried in priority order:
        /// perpendicular from the start point, near, the raw point in COG mode, then end and
        /// midpoint by where along the edge the click falls.
        /// </summary>
        private void PickEdge(Ray pickRay, Vector3 startPos, Vector3 endPos)
        {
            Vector3 lineV = endPos - startPos;
            Ray edgeRay = new Ray(startPos, lineV.GetNormalizedCopy());

            Vector3 pickedP;
            // pickedP is the point on the edge's line closest to the pick ray; when the call
            // returns false, no snap is made.
            if (edgeRay.GetClosestPointOnRay(pickRay, out pickedP))
            {
                if ((byte) (SnapsFlag.Perpendicular & mSnaps) != 0 && PickingSecondPoint)
                {
                    // Foot of the perpendicular from the start point to the edge line, which may
                    // lie beyond either end.
                    Vector3 fromPoint = mStartPosition.Value;
                    Vector3 perpPos = edgeRay.GetClosestPointOnRay(fromPoint);
                    mPickPosition = perpPos;
                    return;
                }
                else if ((byte) (SnapsFlag.Near & mSnaps) != 0)
                {
                    mPickPosition = pickedP;
                    return;
                }
                else if (this.tooltype == MeasureToolSelectionType.CentreOfGravity)
                {
                    mPickPosition = pickedP;
                    return;
                }

                // % is used as the dot product here, so fraction is the projection of pickedP onto
                // the edge: 0 at startPos and 1 at endPos. It is not clamped, so values outside
                // 0..1 fall into the end cases below.
                double fraction = (pickedP - startPos) % (endPos - startPos) / lineV.LengthSquared();

                // Both end and midpoint
                if ((byte) (SnapsFlag.End & mSnaps) != 0 && (byte) (SnapsFlag.Midpoint & mSnaps) != 0)
                {
                    // The first quarter snaps to the start, the middle half to the midpoint and
                    // the last quarter to the end. For example, fraction 0.6 gives the midpoint
                    // and 0.8 the end.
                    if (fraction < 0.25)
                        mPickPosition = startPos;
                    else if (fraction < 0.75)
                        mPickPosition = (startPos + endPos) / 2;
                    else
                        mPickPosition = endPos;
                    return;
                }
                // Just ends
                if ((byte) (SnapsFlag.End & mSnaps) != 0)
                {
                    // Split at the middle: below 0.5 the start, otherwise the end.
                    if (fraction < 0.5)
                        mPickPosition = startPos;
                    else
                        mPickPosition = endPos;
                    return;
                }
                // Just midpoint
                if ((byte) (SnapsFlag.Midpoint & mSnaps) != 0)
                    mPickPosition = (startPos + endPos) / 2;
            }
        }
		/// <summary>
		/// Same snapping as the void overload, but returns the position through rtnposition
		/// together with the flag of the snap used, for the hover icon. It never touches
		/// mPickPosition. In COG mode the raw point is reported as Centre, and with no snap it
		/// returns None and the origin.
		/// </summary>
		private SnapsFlag PickEdge(Ray pickRay, Vector3 startPos, Vector3 endPos, out Vector3 rtnposition)
		{
			Vector3 lineV = endPos - startPos;
			Ray edgeRay = new Ray(startPos, lineV.GetNormalizedCopy());

			Vector3 pickedP;
			if (edgeRay.GetClosestPointOnRay(pickRay, out pickedP))
			{
				if ((byte) (SnapsFlag.Perpendicular & mSnaps) != 0 && PickingSecondPoint)
				{
					Vector3 fromPoint = mStartPosition.Value;
					Vector3 perpPos = edgeRay.GetClosestPointOnRay(fromPoint);
					rtnposition = perpPos;
                    return SnapsFlag.Perpendicular;
				}
				// These are separate ifs rather than else-ifs, but each one returns, so the
				// priority order matches the void overload.
				if ((byte) (SnapsFlag.Near & mSnaps) != 0)
				{
					rtnposition = pickedP;
					return SnapsFlag.Near;
				}
				if (this.tooltype == MeasureToolSelectionType.CentreOfGravity)
				{
					rtnposition = pickedP;
					return SnapsFlag.Centre;
				}

				double fraction = (pickedP - startPos) % (endPos - startPos) / lineV.LengthSquared();

				// Both end and midpoint
				if ((byte) (SnapsFlag.End & mSnaps) != 0 && (byte) (SnapsFlag.Midpoint & mSnaps) != 0)
				{
					if (fraction < 0.25)
					{
						rtnposition = startPos;
                        return SnapsFlag.End;
					}
					if (fraction < 0.75)
					{
						rtnposition = (startPos + endPos) / 2;
                        return SnapsFlag.Midpoint;
					}
					rtnposition = endPos;
                    return SnapsFlag.End;
				}
				// Just ends
				if ((byte) (SnapsFlag.End & mSnaps) != 0)
				{
					if (fraction < 0.5)
					{
						rtnposition = startPos;
                        return SnapsFlag.End;
					}
					rtnposition = endPos;
                    return SnapsFlag.End;
				}
				// Just midpoint
				if ((byte) (SnapsFlag.Midpoint & mSnaps) != 0)
				{
					rtnposition = (startPos + endPos) / 2;
                    return SnapsFlag.Midpoint;
				}
			}
            rtnposition = new Vector3(0, 0, 0);
            return SnapsFlag.None;
		}

        /// <summary>
        /// Snaps a click near a circular edge with the given centre, plane normal and radius. The
        /// pick ray is intersected with the arc's plane, and snap is the point on the full circle
        /// in the direction of that hit. With a start point, perpendicular and then tangent are
        /// tried. If neither sets a position, near gives snap and centre gives the centre.
        /// </summary>
        private void PickArc(Ray pickRay, Vector3 centre, Vector3 normal, double radius)
        {
            Plane p = new Plane(normal, centre);
            Vector3 intersect; double fraction;
            p.GetIntersection(pickRay, out intersect, out fraction);
            Vector3 centreToIntersection = intersect - centre;
            // For example, centre at the origin, radius 2 and a plane hit at (5,0,0) give snap
            // (2,0,0).
            Vector3 snap = centre + centreToIntersection.GetNormalizedCopy() * radius;
            if (PickingSecondPoint)
            {
                // tangentRadius becomes the unit vector in the arc plane pointing from the start
                // point's projection toward the centre.
                Vector3 pointToCentre = centre - mStartPosition.Value;
                Vector3 tangentRadius = pointToCentre - pointToCentre % normal * normal; // Remove normal component.
                tangentRadius.Normalize();

                Vector3 tangent = tangentRadius * normal; // Rotate by 90 degrees around normal.

                // Perpendicular gives the circle point on the line through the start point and the
                // centre, on the cursor's side of the centre, i.e. centre ± radius·tangentRadius.
                if ((byte) (mSnaps & SnapsFlag.Perpendicular) != 0)
                {
                    Vector3 perpPos = centre;
                    if (centreToIntersection % tangentRadius > 0.0)
                        perpPos += radius * tangentRadius;
                    else
                        perpPos -= radius * tangentRadius;
                    mPickPosition = perpPos;
                }
                else if ((byte) (mSnaps & SnapsFlag.Tangent) != 0)
                {
                    // Tangent point from a start point at distance d from the centre. a = r²/d is
                    // how far the chord of tangency lies from the centre toward the start point,
                    // and b = sqrt(r² − a²) is half that chord. For example, r = 3 and d = 5 give
                    // a = 1.8 and b = 2.4, and the point is 4 from the start, matching sqrt(25 −
                    // 9). The cursor's side chooses between the two tangents.
                    double pointToCentreLength = pointToCentre.Length();
                    // A d at or below Tolerance would divide by almost zero, so no tangent is
                    // tried.
                    if (pointToCentreLength > Tolerance)
                    {
                        double radiusSquared = radius * radius;
                        double a = radiusSquared / pointToCentreLength;
                        double c = radiusSquared - a * a;
                        // c is negative when the start point is inside the circle, so no tangent
                        // exists. For example, r = 3 and d = 2 give a = 4.5 and c = −11.25.
                        if (c >= 0.0)
                        {
                            double b = Math.Sqrt(c);
                            Vector3 tanPos = centre - a * tangentRadius;
                            if (centreToIntersection % tangent > 0.0)
                                tanPos += b * tangent;
                            else
                                tanPos -= b * tangent;
                            mPickPosition = tanPos;
                        }
                    }
                }
            }
            // The near or centre fallback applies only when no perpendicular or tangent position
            // was written; the caller cleared mPickPosition before the pick.
            if (!mPickPosition.HasValue)
            {
                if ((byte)(mSnaps & SnapsFlag.Near) != 0)
                    mPickPosition = snap;
                else if ((byte)(mSnaps & SnapsFlag.Centre) != 0)
                    mPickPosition = centre;
            }
        }
        /// <summary>
        /// Returns the same snaps as the void overload, plus the flag used. The near and centre
        /// fallback is still gated on the mPickPosition field, which the hover path clears before
        /// each pick.
        /// </summary>
        private SnapsFlag PickArc(Ray pickRay, Vector3 centre, Vector3 normal, double radius, out Vector3 rtnposition)
        {
            Plane p = new Plane(normal, centre);
            Vector3 intersect; double fraction;
            p.GetIntersection(pickRay, out intersect, out fraction);
            Vector3 centreToIntersection = intersect - centre;
            Vector3 snap = centre + centreToIntersection.GetNormalizedCopy() * radius;
            if (PickingSecondPoint)
            {
                Vector3 pointToCentre = centre - mStartPosition.Value;
                Vector3 tangentRadius = pointToCentre - pointToCentre % normal * normal; // Remove normal component.
                tangentRadius.Normalize();

                Vector3 tangent = tangentRadius * normal; // Rotate by 90 degrees around normal.

                if ((byte) (mSnaps & SnapsFlag.Perpendicular) != 0)
                {
                    Vector3 perpPos = centre;
                    if (centreToIntersection % tangentRadius > 0.0)
                        perpPos += radius * tangentRadius;
                    else
                        perpPos -= radius * tangentRadius;
                    rtnposition = perpPos;
                    return SnapsFlag.Perpendicular;
                }
                else if ((byte) (mSnaps & SnapsFlag.Tangent) != 0)
                {
                    double pointToCentreLength = pointToCentre.Length();
                    if (pointToCentreLength > Tolerance)
                    {
                        double radiusSquared = radius * radius;
                        double a = radiusSquared / pointToCentreLength;
                        double c = radiusSquared - a * a;
                        if (c >= 0.0)
                        {
                            double b = Math.Sqrt(c);
                            Vector3 tanPos = centre - a * tangentRadius;
                            if (centreToIntersection % tangent > 0.0)
                                tanPos += b * tangent;
                            else
                                tanPos -= b * tangent;
                            rtnposition = tanPos;
                            return SnapsFlag.Tangent;
                        }
                    }
                }
            }
            if (!mPickPosition.HasValue)
            {
                if ((byte)(mSnaps & SnapsFlag.Near) != 0)
                {
                    rtnposition = snap;
                    return SnapsFlag.Near;
                }
                if ((byte)(mSnaps & SnapsFlag.Centre) != 0)
                {
                    rtnposition = centre;
                    return SnapsFlag.Centre;
                }
            }
            rtnposition = new Vector3();
            return SnapsFlag.None;
        }


        /// <summary>
        /// Snaps to the crossing of grid line gridLineIndex with another grid line that lies
        /// nearest the cursor along that line. If the line crosses no other line or the ray
        /// intersection fails, it returns false and leaves mPickPosition unchanged.
        /// </summary>
        private bool PickGridIntersection(Ray pickRay, Grid grid, int gridLineIndex)
        {
            GridLine gl = grid.Lines[gridLineIndex];

            List<double> intersections = new List<double>();
            double la, lb;
            for (int i = 0; i < grid.Lines.Count; i++)
            {
                if (i != gridLineIndex)
                {
                    GridLine g2 = grid.Lines[i];
                    // The two fractions give a point on each line, and the crossing is kept only
                    // when those points coincide within 1e-6 (squared distance 1e-12).
                    if (TALLENEX.Shared.Geometry.Functions.LineLineIntersectionFractions(gl.Start, gl.End, g2.Start, g2.End, out la, out lb, Tolerance))
                    {
                        Vector3 i1 = gl.Start + (gl.End - gl.Start) * la;
                        Vector3 i2 = g2.Start + (g2.End - g2.Start) * lb;
                        if ((i2 - i1).LengthSquared() < 1e-12)
                            intersections.Add(la);
                    }
                }
            }
            if (intersections.Count == 0)
                return false;
            double fraction;
            // Every line is shifted by the same Z offset for the current level, so crossing
            // fractions found on the unshifted lines stay valid.
            Vector3 gridTranslation = Vector3.ZAxis * grid.CurrentLevel;
            if (TALLENEX.Shared.Geometry.Functions.LineLineIntersectionFractions(
                gl.Start + gridTranslation, gl.End + gridTranslation, pickRay.Position, pickRay.Position + pickRay.Direction, out la, out lb, Tolerance))
            {
                double closestFraction = la;
                // The crossing fraction nearest the ray's fraction wins. For example, crossings at
                // 0.2, 0.5 and 0.9 with the ray meeting the line at 0.62 give 0.5.
                fraction = intersections.OrderBy(x => Math.Abs(closestFraction - x)).First();
                mPickPosition = gl.Start + gridTranslation + (gl.End - gl.Start) * fraction;
                return true;
            }
            return false;

        }

        /// <summary>
        /// Same search as the overload above, but returns the point through rtnpos (the origin on
        /// failure) instead of writing mPickPosition; used for the hover icon.
        /// </summary>
        private bool PickGridIntersection(Ray pickRay, Grid grid, int gridLineIndex, out Vector3 rtnpos)
        {
            GridLine gl = grid.Lines[gridLineIndex];

            List<double> intersections = new List<double>();
            double la, lb;
            for (int i = 0; i < grid.Lines.Count; i++)
            {
                if (i != gridLineIndex)
                {
                    GridLine g2 = grid.Lines[i];
                    if (TALLENEX.Shared.Geometry.Functions.LineLineIntersectionFractions(gl.Start, gl.End, g2.Start, g2.End, out la, out lb, Tolerance))
                    {
                        Vector3 i1 = gl.Start + (gl.End - gl.Start) * la;
                        Vector3 i2 = g2.Start + (g2.End - g2.Start) * lb;
                        if ((i2 - i1).LengthSquared() < 1e-12)
                            intersections.Add(la);
                    }
                }
            }
            if (intersections.Count == 0)
            {
                rtnpos = Vector3.Zero;
                return false;
            }
            double fraction;
            Vector3 gridTranslation = Vector3.ZAxis * grid.CurrentLevel;
            if (TALLENEX.Shared.Geometry.Functions.LineLineIntersectionFractions(
                gl.Start + gridTranslation, gl.End + gridTranslation, pickRay.Position, pickRay.Position + pickRay.Direction, out la, out lb, Tolerance))
            {
                double closestFraction = la;
                fraction = intersections.OrderBy(x => Math.Abs(closestFraction - x)).First();
                rtnpos = gl.Start + gridTranslation + (gl.End - gl.Start) * fraction;
                return true;
            }
            rtnpos = Vector3.Zero;
            return false;

        }
        /// <summary>
        /// Turns one picked primitive of a solid into mPickPosition, with transform (model times
        /// entity) taking local geometry to world space. Vertices snap directly when the vertex
        /// snap is on. Edges go to PickArc when the edge index lies in an ArcEdge range, otherwise
        /// to PickEdge. Faces give the foot of the perpendicular from the start point. Whole-entity
        /// hits set nothing.
        /// </summary>
        private void ProcessSolidPickResult(PrimitiveType primitiveType, int primitiveId, Matrix4 transform, RenderableSolid solid, Ray pickRay)
        {
            switch (primitiveType)
            {
                case PrimitiveType.Vertex:
                    if ((byte) (mSnaps & SnapsFlag.Vertex) != 0)
                    {
                        // Reads the same list the pick buffer drew (solid vertices when present,
                        // otherwise edge vertices), so primitiveId indexes the right one.
                        if (solid.NumVertices > 0)
                            mPickPosition = transform * solid.GetVertexPos((uint) primitiveId);
                        else
                            mPickPosition = transform * solid.GetEdgeVertex(primitiveId);
                    }
                    break;
                case PrimitiveType.Edge:
                    {
                        // Edge i is stored as edge vertices 2i and 2i+1.
                        Vector3 v1 = solid.GetEdgeVertex(primitiveId * 2);
                        Vector3 v2 = solid.GetEdgeVertex(primitiveId * 2 + 1);
                        bool isArc = false;
                        TALLENEX.Shared.Graphics3D.ArcEdge arcEdge = new TALLENEX.Shared.Graphics3D.ArcEdge();
                        if (solid.ArcEdges != null)
                        {
                            foreach (TALLENEX.Shared.Graphics3D.ArcEdge s in solid.ArcEdges)
                            {
                                // An ArcEdge covers edges from StartEdge inclusive to EndEdge
                                // exclusive, and the first matching one is used.
                                if (s.StartEdge <= primitiveId && primitiveId < s.EndEdge)
                                {
                                    arcEdge = s;
                                    isArc = true;
                                    break;
                                }

                            }
                        }
                        if (!isArc)
                        {
                            Vector3 p1 = transform * v1;
                            Vector3 p2 = transform * v2;
                            PickEdge(pickRay, p1, p2);
                        }
                        else
                        {
                            Vector3 centre = transform * arcEdge.Centre;
                            // The normal uses only the 3×3 part of the transform, because a
                            // direction must not be translated.
                            Vector3 normal = transform.Matrix3 * arcEdge.Normal;
                            PickArc(pickRay, centre, normal, arcEdge.Radius);
                        }
                    }
                    break;
                case PrimitiveType.Face:
                    if ((byte) (mSnaps & SnapsFlag.Perpendicular) != 0 && PickingSecondPoint)
                    {
                        if (solid.TriangleNormals != null)
                        {
                            // The triangle's plane comes from its first vertex and its stored
                            // normal, moved to world space. Subtracting distance times the normal
                            // projects the start point onto it: a start point 2 units along the
                            // normal gives distance 2 and a foot 2 units back.
                            Vector3 onPlane = solid.GetVertexPos(solid.GetIndex(primitiveId * 3));
                            Vector3 planeNormal = solid.TriangleNormals[primitiveId];
                            Plane plane = transform * new Plane(planeNormal, onPlane);
                            Vector3 fromPoint = mStartPosition.Value;
                            double distance = plane.DistanceToPoint(fromPoint);
                            mPickPosition = fromPoint - distance * plane.Normal;
                        }
                    }
                    break;
            }
        }

        /// <summary>
        /// Hover counterpart of the overload above. It returns the snap used and gives the point
        /// through rtnposition instead of setting mPickPosition.
        /// </summary>
        private SnapsFlag ProcessSolidPickResult(PrimitiveType primitiveType, int primitiveId, Matrix4 transform, RenderableSolid solid, Ray pickRay, out Vector3 rtnposition)
        {
            switch (primitiveType)
            {
                case PrimitiveType.Vertex:
                    if ((byte)(mSnaps & SnapsFlag.Vertex) != 0)
                    {
                        if (solid.NumVertices > 0)
                            rtnposition = transform * solid.GetVertexPos((uint)primitiveId);
                        else
                            rtnposition = transform * solid.GetEdgeVertex(primitiveId);
                        return SnapsFlag.Vertex;
                    }
                    break;
                case PrimitiveType.Edge:
                    Vector3 v1 = solid.GetEdgeVertex(primitiveId * 2);
                    Vector3 v2 = solid.GetEdgeVertex(primitiveId * 2 + 1);
                    bool isArc = false;
                    ArcEdge arcEdge = new ArcEdge();
                    if (solid.ArcEdges != null)
                    {
                        foreach (ArcEdge s in solid.ArcEdges)
                        {
                            if (s.StartEdge <= primitiveId && primitiveId < s.EndEdge)
                            {
                                arcEdge = s;
                                isArc = true;
                                break;
                            }
                        }
                    }
                    if (!isArc)
                    {
                        Vector3 p1 = transform * v1;
                        Vector3 p2 = transform * v2;
                        return PickEdge(pickRay, p1, p2, out rtnposition);
                    }
                    Vector3 centre = transform * arcEdge.Centre;
                    Vector3 normal = transform.Matrix3 * arcEdge.Normal;
                    return PickArc(pickRay, centre, normal, arcEdge.Radius, out rtnposition);
                
                // A face hit can occur only while a second point is picked, because only then does
                // DrawPickBuffer_PointToPoint draw the face layer, so mStartPosition has a value
                // here.
                case PrimitiveType.Face:
                    if ((byte)(mSnaps & SnapsFlag.Perpendicular) != 0 && solid.TriangleNormals != null)
                    {
                        Vector3 onPlane = solid.GetVertexPos(solid.GetIndex(primitiveId * 3));
                        Vector3 planeNormal = solid.TriangleNormals[primitiveId];
                        Plane plane = transform * new Plane(planeNormal, onPlane);
                        Vector3 fromPoint = mStartPosition.Value;
                        double distance = plane.DistanceToPoint(fromPoint);
                        rtnposition = fromPoint - distance * plane.Normal;
                        return SnapsFlag.None;
                    }
                    break;
            }
            rtnposition = new Vector3();
            return SnapsFlag.None;
        }

		/// <summary>
		/// Handles a click on a model's entity layer. min is the entity index from the pick buffer,
		/// or -1 for a miss. PointToPoint descends to the primitive. The auto-measure modes toggle
		/// the entity, or the face under the ray, and re-run the helper. The remaining modes take
		/// the entity's COG.
		/// </summary>
		private void ProcessEntityPickResult(StruWalkerModel model, PickResult result, Ray pickRay)
		{
			int min = result.GetMinDepthChild();
			if (min != -1)
			{
				Entity entity = model.Entities[min];
				Matrix4 transform = model.ModelTransform * entity.EntityTransform;

                mEntityID = entity.InstanceID;

                switch (tooltype)
                {
                    case MeasureToolSelectionType.PointToPoint:

                        result = result.Children[min];
                        if (result.Children.Count > 0)
                        {
                            // Keys are PrimitiveType values, so the lowest kind hit wins: a face
                            // (0) over an edge (1) over a vertex (2) over a whole entity (3).
                            int primitiveType = result.Children.Keys.Min();
                            result = result.Children[primitiveType];
                            int primitiveId = result.GetMinDepthChild();
                            if (primitiveId != -1)
                            {
                                RenderableSolid solid = entity.Body.GetHighDetailSolid();
                                if (solid != null)
                                    ProcessSolidPickResult((PrimitiveType)primitiveType, primitiveId, transform, solid, pickRay);
                            }
                        }
                        break;
                    case MeasureToolSelectionType.AutoMeasure_Object:
                        // A second pick of the same entity removes it again, and either way the
                        // helper recomputes all measurements. Needs automeasure, which
                        // ResetAutoMeasureTool creates.
                        if (selectedentities.Contains(entity))
                        {
                            this.automeasure.RemoveEntity(entity);
                            selectedentities.Remove(entity);
                        }
                        else
                        {
                            this.automeasure.AddEntity(entity);
                            selectedentities.Add(entity);
                        }
                        this.automeasure.PerformMeasurements();
                        break;
                    case MeasureToolSelectionType.AutoMeasure_Face:
                        result = result.Children[result.GetMinDepthChild()];
                        // The solid is moved into world space so the world pick ray can find the
                        // face; a miss changes nothing.
                        BrepSolid solide = entity.Body.ExtractBrepSolid();
                        solide.Transform(entity.ParentModel.ModelTransform * entity.EntityTransform);
                        Face faceReturned = solide.FindFace(pickRay);
                        if (faceReturned == null)
                            break;
                        this.automeasure.ToggleFace(faceReturned, entity);
                        this.automeasure.PerformMeasurements();
                        break;
                    default:
                        SetStartToCOG(entity);
                        break;
                }
                
			}
		}
		/// <summary>
		/// Hover counterpart: only PointToPoint yields a snap, and it changes neither mEntityID nor
		/// any auto-measure selection.
		/// </summary>
		private SnapsFlag ProcessEntityPickResult(StruWalkerModel model, PickResult result, Ray pickRay, out Vector3 rtnposition)
		{
			int min = result.GetMinDepthChild();
			if (min != -1)
			{
				Entity entity = model.Entities[min];
				Matrix4 transform = model.ModelTransform * entity.EntityTransform;
                if (tooltype == MeasureToolSelectionType.PointToPoint)
                {
                    result = result.Children[min];
                    if (result.Children.Count > 0)
                    {
                        int primitiveType = result.Children.Keys.Min();
                        result = result.Children[primitiveType];
                        int primitiveId = result.GetMinDepthChild();
                        if (primitiveId != -1)
                        {
                            RenderableSolid solid = entity.Body.GetHighDetailSolid();
                            if (solid != null)
                                return ProcessSolidPickResult((PrimitiveType)primitiveType, primitiveId, transform, solid, pickRay, out rtnposition);
                        }
                    }
                }
                
			}
            rtnposition = new Vector3();
            return SnapsFlag.None;
		}

		/// <summary>
		/// Snaps a click on a grid line to the nearest crossing when the grid-intersection snap is
		/// on and one is found. Otherwise it applies the edge snaps along the line raised to the
		/// grid's current level.
		/// </summary>
		private void ProcessGridPickResult(StruWalkerModel model, PickResult result, Ray pickRay)
		{
			int min = result.GetMinDepthChild();
			if (min != -1)
			{
				GridLine line = model.Grid.Lines[min];
				Vector3 gridTranslation = Vector3.ZAxis * model.Grid.CurrentLevel;
				bool found = false;
				if ((byte) (mSnaps & SnapsFlag.GridIntersection) != 0)
				{
					found = PickGridIntersection(pickRay, model.Grid, min);
				}
				if (!found)
				{
					PickEdge(pickRay, line.Start + gridTranslation, line.End + gridTranslation);
				}
			}
		}
        #endregion

        #region Finished Picking
        /// <summary>
        /// When a start point exists, clears both points, notifies listeners and empties the
        /// auto-measure entity list. It then returns true, since mStartPosition was just cleared.
        /// Otherwise the base class handles the cancel.
        /// </summary>
        public override bool CancelAction()
        {
            if (mStartPosition.HasValue)
            {
                
                if (mEndPosition.HasValue)
                {
                    mEndPosition = null;
                }
                mStartPosition = null;
                OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
                selectedentities.Clear();
                return !mStartPosition.HasValue;
            }
            return base.CancelAction();
        }

        /// <summary>
        /// Switches to picking whole entities for auto-measure and forgets any start point. Call
        /// ResetAutoMeasureTool first so a helper exists before picking.
        /// </summary>
        public void SetAutoMeasureSolid()
        {
            this.tooltype = MeasureToolSelectionType.AutoMeasure_Object;
            this.mStartPosition = null;
            this.mEndPosition = null;

        }

        /// <summary>
        /// Switches to picking single faces for auto-measure and forgets any start point; it also
        /// needs a helper from ResetAutoMeasureTool.
        /// </summary>
        public void SetAutoMeasureFace()
        {
            this.tooltype = MeasureToolSelectionType.AutoMeasure_Face;
            this.mStartPosition = null;
            this.mEndPosition = null;
        }

        /// <summary>
        /// Starts a fresh helper that uses the current camera setup, and forgets the toggled
        /// entities.
        /// </summary>
        public void ResetAutoMeasureTool()
        {
            this.automeasure = new Measurements.AutoMeasureTool();
            automeasure.Camera = mStruWalkerControl.View3DControl.Camera.CameraSetup;

            selectedentities.Clear();
        }


        #region PickDraw and Result events
        /// <summary>
        /// Draw callback for click picks: it writes the pick-name layout that
        /// Custom_PickResultEvent expects for the current mode. The auto-measure modes reuse the
        /// COG layout, which names entities and triangles but has no primitive-kind layer.
        /// </summary>
        private void Custom_PickDrawEvent()
        {
            switch (this.tooltype)
            {
                case MeasureToolSelectionType.PointToPoint:
                    this.DrawPickBuffer_PointToPoint();
                    break;
                case MeasureToolSelectionType.CentreOfGravity:
                    this.DrawPickBuffer_COG();
                    break;
                case MeasureToolSelectionType.Existing:
                    DrawExistingMeasurementsPick();
                    break;
                case MeasureToolSelectionType.AutoMeasure_Object:
                    // for the purpose of selecting solids is the same Pick buffer function as COG
                    this.DrawPickBuffer_COG();
                    break;
                case MeasureToolSelectionType.AutoMeasure_Face:
                    // for the purpose of selecting solids is the same Pick buffer function as COG
                    this.DrawPickBuffer_COG();
                    break;
            }
        }

        private void DrawExistingMeasurementsPick()
        {
            // Outside creation, each model draws its saved measurements under its model index, and
            // PickDraw_Measurements writes the names below that.
            if (creatingnew == false)
            {
                uint depth = 0;

                foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
                {
                    Render.Impl.PushName(depth);

                    m.PickDraw_Measurements(mStruWalkerControl);

                    Render.Impl.PopName();
                    depth++;
                }
            }
            else
            {
                // During creation, session measurements are named 0 / 0 / i, so the result handler
                // reads model 0, group 0 and i as an index into activemeasurements.
                Render.Impl.PushName(0);
                for (uint i = 0; i < this.activemeasurements.Count; i++)
                {
                    Render.Impl.PushName(0);
                    Render.Impl.PushName(i);

                    this.activemeasurements[(int)i].Draw(1, mStruWalkerControl);
                    
                    Render.Impl.PopName();
                    Render.Impl.PopName();
                }
                Render.Impl.PopName();
            }
        }

        /// <summary>
        /// Picks the entities using the Custom_PickDrawEvent method.
        /// </summary>
        private void DrawPickBuffer_PointToPoint()
        {
            // Names nest as model index, then 0 for the entity group, then entity index, then
            // primitive kind (2 vertex, 1 edge, 0 face, 3 whole entity), then item index. Grid
            // lines follow as model index, 1, line index. Only the layers matching the active
            // snaps are drawn, and the whole-entity layer only when no snap is on.
            var flag = Render.Impl.EnablePickNameInDynamicPrimitiveVertexW();
            uint depth = 0;
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                Render.Impl.PushName(depth++);
                Render.Impl.PushName(0);
                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(m.ModelTransform);
                // Model section.
                foreach (Entity e in m.GetVisibleEntities())
                {
                    // IndexOf gives the entity's position in the full Entities list, not among
                    // visible ones, so the result handler can index model.Entities directly.
                    Render.Impl.PushName((uint)m.Entities.IndexOf(e));
                    Render.Impl.PushMatrix();
                    Render.Impl.MultMatrix(e.EntityTransform);
                    RenderableSolid solid = e.Body.GetHighDetailSolid();
                    if (solid != null)
                    {
                        // Both branches write the same names. This one places each item's name
                        // between vertices of one batched primitive, used only when the renderer
                        // enabled pick names in vertex data. The other branch draws the items one
                        // by one.
                        if (flag)
                        {
                            if ((VertexSnapsMask & mSnaps) != 0)
                            {
                                Render.Impl.PushName(2);
                                Render.Impl.BeginPrimitive(TALLENEX.Shared.Graphics3D.RenderConst.PrimitiveType.PointList);
                                // Vertex ids follow the same choice ProcessSolidPickResult makes
                                // when it reads them back.
                                if (solid.NumVertices > 0)
                                {
                                    for (int i = 0; i < solid.NumVertices; i++)
                                    {
                                        Render.Impl.PushName((uint)i);
                                        Render.Impl.Vertex3(solid.GetVertexPos((uint)i));
                                        Render.Impl.PopName();
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < solid.NumEdgeVertices; i++)
                                    {
                                        Render.Impl.PushName((uint)i);
                                        Render.Impl.Vertex3(solid.GetEdgeVertex(i));
                                        Render.Impl.PopName();
                                    }
                                }
                                Render.Impl.EndPrimitive();
                                Render.Impl.PopName();
                            }
                            if ((EdgeSnapsMask & mSnaps) != 0)
                            {
                                Render.Impl.PushName(1);
                                Render.Impl.BeginPrimitive(TALLENEX.Shared.Graphics3D.RenderConst.PrimitiveType.LineList);
                                // Each edge is a pair of edge vertices, so the NumEdgeVertices / 2
                                // edges are named 0, 1, 2 and so on.
                                for (int i = 0; i < solid.NumEdgeVertices / 2; i++)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.Vertex3(solid.GetEdgeVertex(i * 2));
                                    Render.Impl.Vertex3(solid.GetEdgeVertex(i * 2 + 1));
                                    Render.Impl.PopName();
                                }
                                Render.Impl.EndPrimitive();
                                Render.Impl.PopName();
                            }
                            if ((FaceSnapsMask & mSnaps) != 0)
                            {
                                Render.Impl.PushName(0);
                                Render.Impl.BeginPrimitive(TALLENEX.Shared.Graphics3D.RenderConst.PrimitiveType.TriangleList);
                                for (int i = 0; i < solid.NumIndices / 3; i++)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3 + 1)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3 + 2)));
                                    Render.Impl.PopName();
                                }
                                Render.Impl.EndPrimitive();
                                Render.Impl.PopName();
                            }
                            // Entity selection
                            if (mSnaps == SnapsFlag.None)
                            {
                                Render.Impl.PushName(3);
                                Render.Impl.BeginPrimitive(TALLENEX.Shared.Graphics3D.RenderConst.PrimitiveType.TriangleList);
                                for (int i = 0; i < solid.NumIndices / 3; i++)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3 + 1)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(i * 3 + 2)));
                                    Render.Impl.PopName();
                                }
                                Render.Impl.EndPrimitive();
                                Render.Impl.PopName();
                            }
                        }
                        else
                        {
                            if ((VertexSnapsMask & this.mSnaps) != 0)
                            {
                                Render.Impl.PushName(2U);
                                if (solid.NumVertices > 0)
                                {
                                    for (int i = 0; i < solid.NumVertices; ++i)
                                    {
                                        Render.Impl.PushName((uint)i);
                                        Render.Impl.DrawPoint(
                                                solid.GetVertexPos((uint)i));
                                        Render.Impl.PopName();
                                    }
                                }
                                else
                                {
                                    for (int i = 0; i < solid.NumEdgeVertices; ++i)
                                    {
                                        Render.Impl.PushName((uint)i);
                                        Render.Impl.DrawPoint(
                                            solid.GetEdgeVertex(i));
                                        Render.Impl.PopName();
                                    }
                                }
                                Render.Impl.PopName();
                            }
                            if ((EdgeSnapsMask & mSnaps) != 0)
                            {
                                Render.Impl.PushName(1U);
                                for (int i = 0; i < solid.NumEdgeVertices / 2; ++i)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.DrawLine3d(
                                            solid.GetEdgeVertex(i * 2),
                                        solid.GetEdgeVertex(i * 2 + 1));
                                    Render.Impl.PopName();
                                }
                                Render.Impl.PopName();
                            }
                            if ((FaceSnapsMask & this.mSnaps) != 0)
                            {
                                Render.Impl.PushName(0U);
                                for (int i = 0; i < solid.NumIndices / 3; ++i)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.BeginPrimitive(
                                        RenderConst.PrimitiveType.TriangleList);
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3)));
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3 + 1)));
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3 + 2)));
                                    Render.Impl.EndPrimitive();
                                    Render.Impl.PopName();
                                }
                                Render.Impl.PopName();
                            }
                            // Entity selection
                            if (mSnaps == SnapsFlag.None)
                            {
                                Render.Impl.PushName(3);
                                for (int i = 0; i < solid.NumIndices / 3; ++i)
                                {
                                    Render.Impl.PushName((uint)i);
                                    Render.Impl.BeginPrimitive(
                                        RenderConst.PrimitiveType.TriangleList);
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3)));
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3 + 1)));
                                    Render.Impl.Vertex3(
                                        solid.GetVertexPos(
                                            solid.GetIndex(i * 3 + 2)));
                                    Render.Impl.EndPrimitive();
                                    Render.Impl.PopName();
                                }
                                Render.Impl.PopName();
                            }
                        }
                    }
                    // These pops mirror the pushes, keeping the name and matrix stacks balanced
                    // for the next entity.
                    Render.Impl.PopMatrix();
                    Render.Impl.PopName();
                }
                Render.Impl.PopMatrix();
                Render.Impl.PopName();

                // Grid lines are drawn under group name 1 with the model transform and the grid's
                // current level. The two PopName calls close the grid group and the model index.
                Render.Impl.PushName(1);
                // Grid section.
                Grid grid = m.Grid;
                for (int i = 0; i < grid.Lines.Count; i++)
                {
                    Render.Impl.PushName((uint)i);
                    grid.Lines[i].Draw(m.ModelTransform, grid.CurrentLevel, false);
                    Render.Impl.PopName();
                }
                Render.Impl.PopName();
                Render.Impl.PopName();
            }
            // Pairs with the Enable call at the top of the method.
            Render.Impl.DisablePickNameInDynamicPrimitiveVertexW();
        }

        /// <summary>
        /// For COG and measuring tools.
        /// </summary>
        private void DrawPickBuffer_COG()
        {
            // Layout for COG and auto-measure: model index, 0, entity index, then each triangle's
            // first index (3i) as its name, with no primitive-kind layer. The result handlers read
            // only down to the entity.
            var flag = Render.Impl.EnablePickNameInDynamicPrimitiveVertexW();
            uint depth = 0;
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                Render.Impl.PushName(depth++);
                Render.Impl.PushName(0);
                Render.Impl.PushMatrix();
                Render.Impl.MultMatrix(m.ModelTransform);
                
                foreach (Entity entity in m.GetVisibleEntities())
                {
                    Render.Impl.PushName((uint)m.Entities.IndexOf(entity));
                    Render.Impl.PushMatrix();
                    Render.Impl.MultMatrix(entity.EntityTransform);
                    // Only support solids at the moment
                    RenderableSolid solid = entity.Body.GetHighDetailSolid();
                    if (solid != null)
                    {
                        if (flag)
                        {
                            {
                                int index = 0;
                                
                                Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleList);
                                for (var count = (solid.NumIndices / 3); index < count; ++index)
                                {
                                    Render.Impl.PushName((uint)(index * 3));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3 + 1)));
                                    Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3 + 2)));
                                    Render.Impl.PopName();
                                }
                                Render.Impl.EndPrimitive();
                            }
                        }
                        else
                        {
                            int index = 0;
                            for (var count = solid.NumIndices / 3; index < count; ++index)
                            {
                                Render.Impl.PushName((uint)(index * 3));
                                Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleList);
                                Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3)));
                                Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3 + 1)));
                                Render.Impl.Vertex3(solid.GetVertexPos(solid.GetIndex(index * 3 + 2)));
                                Render.Impl.EndPrimitive();
                                Render.Impl.PopName();
                            }
                        }
                    }
                    Render.Impl.PopMatrix();
                    Render.Impl.PopName();
                }
                Render.Impl.PopMatrix();
                Render.Impl.PopName();
                Render.Impl.PopName();
            }
            Render.Impl.DisablePickNameInDynamicPrimitiveVertexW();
        }
        #endregion

        #region Mouse Over
        /// <summary>
        /// Restores the entity colours cached by the control, except in embedded console mode,
        /// where nothing is restored.
        /// </summary>
        public void ResetDocumentTransparency()
        {
            if (this.mStruWalkerControl.Mode != StruWalkerControl.StruWalkerMode.EmbeddedConsole)
            {
                this.mStruWalkerControl.RestoreAllCachedEntityColors();
            }
            
        }

        /// <summary>
        /// Restores the cached entity colours when the tool is switched off.
        /// </summary>
        public override void OnToolDeactivate()
        {
            base.OnToolDeactivate();
            this.ResetDocumentTransparency();
        }

        /// <summary>
        /// Hover draw callback. Existing and AutoMeasure_Face have no case here, so hovering in
        /// those modes draws no pick geometry.
        /// </summary>
        private void Custom_OnMouseOverPickDrawEvent()
        {
            switch (this.tooltype)
            {
                case MeasureToolSelectionType.PointToPoint:
                    this.DrawPickBuffer_PointToPoint();
                    break;
                case MeasureToolSelectionType.CentreOfGravity:
                    this.DrawPickBuffer_COG();
                    break;
                case MeasureToolSelectionType.AutoMeasure_Object:
                    this.DrawPickBuffer_COG();
                    break;
            }
        }

        /// <summary>
        /// Hover result callback: clears the icon, then finds the snap under the cursor and stores
        /// its icon key and client position, leaving points and measurements alone. In COG mode any
        /// entity hit shows the COG icon at that entity's centre of gravity.
        /// </summary>
        private void Custom_OnMouseOverPickResultEvent(PickResultEventArgs eventArgs)
        {
            Vector3 overpoint;
            PickResult result = eventArgs.PickResult;
            // i is the model index; -1 means nothing was hit, and the icon stays cleared.
            int i = result.GetMinDepthChild();
            this.onmouseoverimage = string.Empty;
            this.onmouseoverimageposition = Vector2.Zero;
            if (i != -1)
            {
                StruWalkerModel m = this.mStruWalkerControl.StruWalkerDocument.Models[i];
                result = result.Children[i];
                Ray pickRay = Render.Impl.Camera.GetWorldPickRay();
                if (this.tooltype == MeasureToolSelectionType.CentreOfGravity)
                {
                    int childIndex = result.GetMinDepthChild();
                    if (childIndex != -1)
                    {
                        // Steps from the entity group down to the entity index written by
                        // DrawPickBuffer_COG.
                        result = result.Children[childIndex];
                        childIndex = result.GetMinDepthChild();
                        Entity entity = m.Entities[childIndex];
                        if (this.SetStartToCOG(entity, out overpoint))
                        {
                            this.onmouseoverimage = "cog";
                            this.onmouseoverimageposition = new Vector2(this.mStruWalkerControl.View3DControl.GetClientPosition(overpoint));
                        }
                    }
                }
                else
                {
                    int groupIndex = result.GetMinDepthChild();
                    if (groupIndex != -1)
                    {
                        result = result.Children[groupIndex];
                        // The second-level name tells whether a model entity or a grid line was
                        // hit.
                        MeasureTool.SnapGroupType sgt = (SnapGroupType)groupIndex;
                        if (sgt == SnapGroupType.Model)
                        {
                            switch (this.ProcessEntityPickResult(m, result, pickRay, out overpoint))
                            {
                                case SnapsFlag.None:
                                    this.onmouseoverimage = string.Empty;
                                    break;
                                case SnapsFlag.End:
                                    this.onmouseoverimage = "end";
                                    break;
                                case SnapsFlag.Centre:
                                    this.onmouseoverimage = "center";
                                    break;
                                case SnapsFlag.Perpendicular:
                                    this.onmouseoverimage = "perpendicular";
                                    break;
                                case SnapsFlag.Vertex:
                                    this.onmouseoverimage = "vertex";
                                    break;
                                case SnapsFlag.Tangent:
                                    this.onmouseoverimage = "tangent";
                                    break;
                                case SnapsFlag.Midpoint:
                                    this.onmouseoverimage = "midpoint";
                                    break;
                                case SnapsFlag.Near:
                                    this.onmouseoverimage = "near";
                                    break;
                            }
                            // When no snap applied, overpoint is the origin and the icon key is
                            // empty, so nothing is drawn.
                            this.onmouseoverimageposition = new Vector2(this.mStruWalkerControl.View3DControl.GetClientPosition(overpoint));
                        }
                        else if (sgt == SnapGroupType.Grid)
                        {
                            int lineIndex = result.GetMinDepthChild();
                            GridLine line = m.Grid.Lines[lineIndex];
                            Vector3 gridTranslation = Vector3.ZAxis * m.Grid.CurrentLevel;
                            bool found = false;
                            if ((byte)(mSnaps & SnapsFlag.GridIntersection) != 0)
                            {
                                found = PickGridIntersection(pickRay, m.Grid, lineIndex, out overpoint);
                                if (found)
                                {
                                    this.onmouseoverimage = "gridintersection";
                                    this.onmouseoverimageposition = new Vector2(this.mStruWalkerControl.View3DControl.GetClientPosition(overpoint));
                                }
                            }
                            // Grid hover falls back to the edge snaps along the line when the
                            // crossing snap is off or finds nothing.
                            if (!found)
                            {
                                switch (PickEdge(pickRay, line.Start + gridTranslation, line.End + gridTranslation, out overpoint))
                                {
                                    case SnapsFlag.None:
                                        this.onmouseoverimage = string.Empty;
                                        break;
                                    case SnapsFlag.GridIntersection:
                                        this.onmouseoverimage = "gridintersection";
                                        break;
                                    case SnapsFlag.End:
                                        this.onmouseoverimage = "end";
                                        break;
                                    case SnapsFlag.Centre:
                                        this.onmouseoverimage = "center";
                                        break;
                                    case SnapsFlag.Perpendicular:
                                        this.onmouseoverimage = "perpendicular";
                                        break;
                                    case SnapsFlag.Vertex:
                                        this.onmouseoverimage = "vertex";
                                        break;
                                    case SnapsFlag.Tangent:
                                        this.onmouseoverimage = "tangent";
                                        break;
                                    case SnapsFlag.Midpoint:
                                        this.onmouseoverimage = "midpoint";
                                        break;
                                    case SnapsFlag.Near:
                                        this.onmouseoverimage = "near";
                                        break;
                                }
                                this.onmouseoverimageposition = new Vector2(this.mStruWalkerControl.View3DControl.GetClientPosition(overpoint));
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Click result callback. The first name level selects the model, and the mode decides how
        /// the rest is read. Existing selects and isolates one measurement. Every other mode
        /// descends by group and hands the hit to the entity or grid handler, which sets
        /// mPickPosition or acts on the entity.
        /// </summary>
        private void Custom_PickResultEvent(PickResultEventArgs eventArgs)
        {
            Ray pickRay = Render.Impl.Camera.GetWorldPickRay();
            PickResult result = eventArgs.PickResult;
            int i = result.GetMinDepthChild();
            if (i != -1)
            {
                StruWalkerModel m = this.mStruWalkerControl.StruWalkerDocument.Models[i];
                result = result.Children[i];
                switch (this.tooltype)
                {
                    case MeasureToolSelectionType.Existing:
                        // Below the model, the names are group index i and measurement index j, as
                        // written by DrawExistingMeasurementsPick.
                        i = result.GetMinDepthChild();
                        int j = result.Children[i].GetMinDepthChild();
                        // Once a model is hit, everything is deselected before the hit measurement
                        // is selected, so a miss at the measurement level leaves nothing selected.
                        this.DeselectAllMeasurements();
                        if (j != -1)
                        {
                            if (this.creatingnew == false)
                            {
                                // A saved measurement is selected and isolated within its group,
                                // and listeners are told.
                                m.MeasurementGroups[i].SetMeasurementSelectedState(true, j);
                                m.MeasurementGroups[i].IsolateMeasurement(j, this.mStruWalkerControl.StruWalkerDocument);
                                
                                // Trigger OnMeasureChanged event
                                OnMeasureChanged(new MeasureChangedEventArgs(m.MeasurementGroups[i].Measurements[j]));
                                
                                return;
                            }
                            else
                            {
                                // For session measurements the group is always 0, so j indexes
                                // activemeasurements.
                                this.activemeasurements[j].IsolateMeasurement(this.mStruWalkerControl.StruWalkerDocument, true);
                                this.activemeasurements[j].Visible = true;
                                this.activemeasurements[j].Selected = true;
                                OnMeasureChanged(new MeasureChangedEventArgs(this.activemeasurements[j]));
                                return;
                            }
                        }
                        break;
                    case MeasureToolSelectionType.PointToPoint:
                        {
                            int groupIndex = result.GetMinDepthChild();
                            if (groupIndex != -1)
                            {
                                result = result.Children[groupIndex];
                                MeasureTool.SnapGroupType sgt = (SnapGroupType)groupIndex; 
                                if (sgt == SnapGroupType.Model)
                                    this.ProcessEntityPickResult(m, result, pickRay);
                                else if (sgt == SnapGroupType.Grid)
                                    this.ProcessGridPickResult(m, result, pickRay);
                            }
                            selectedmodelindex = i;
                            selectedentity = result.GetMinDepthChild();
                            break;
                        }
                    case MeasureToolSelectionType.AutoMeasure_Object:
                        {
                            int groupIndex = result.GetMinDepthChild();
                            if (groupIndex != -1)
                            {
                                result = result.Children[groupIndex];
                                MeasureTool.SnapGroupType sgt = (SnapGroupType)groupIndex;
                                if (sgt == SnapGroupType.Model)
                                    this.ProcessEntityPickResult(m, result, pickRay);
                                else if (sgt == SnapGroupType.Grid)
                                    this.ProcessGridPickResult(m, result, pickRay);
                            }
                            selectedmodelindex = i;
                            selectedentity = result.GetMinDepthChild();
                            break;
                        }
                    case MeasureToolSelectionType.AutoMeasure_Face:
                        {
                            int groupIndex = result.GetMinDepthChild();
                            if (groupIndex != -1)
                            {
                                result = result.Children[groupIndex];
                                MeasureTool.SnapGroupType sgt = (SnapGroupType)groupIndex;
                                if (sgt == SnapGroupType.Model)
                                    this.ProcessEntityPickResult(m, result, pickRay);
                                else if (sgt == SnapGroupType.Grid)
                                    this.ProcessGridPickResult(m, result, pickRay);
                            }
                            selectedmodelindex = i;
                            selectedentity = result.GetMinDepthChild();
                            break;
                        }
                            
                    default:
                        {
                            int groupIndex = result.GetMinDepthChild();
                            if (groupIndex != -1)
                            {
                                result = result.Children[groupIndex];
                                MeasureTool.SnapGroupType sgt = (SnapGroupType)groupIndex;
                                if (sgt == SnapGroupType.Model)
                                    this.ProcessEntityPickResult(m, result, pickRay);
                                else if (sgt == SnapGroupType.Grid)
                                    this.ProcessGridPickResult(m, result, pickRay);
                            }
                            selectedmodelindex = i;
                            selectedentity = result.GetMinDepthChild();
                            break;
                        }
                }
            }
        }

        /// <summary>
        /// Hides and deselects every measurement in every saved group of every model; session
        /// measurements are not touched.
        /// </summary>
        private void HideAllMeasurements()
        {
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                foreach (Measurement_Group g in m.MeasurementGroups)
                {
                    g.SetMeasurementVisibleState(false);
                    g.SetMeasurementSelectedState(false);
                }
            }
        }

        /// <summary>
        /// Deselects saved and session measurements alike without changing their visibility.
        /// </summary>
        private void DeselectAllMeasurements()
        {
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                foreach (Measurement_Group g in m.MeasurementGroups)
                    g.SetMeasurementSelectedState(false);
            }
            for (int i = 0; i < this.activemeasurements.Count; i++)
                this.activemeasurements[i].Selected = false;
        }
        #endregion
        #endregion

        #region Set markers and COG
        /// <summary>
        /// Arms a single COG pick. The next click on an entity takes its centre of gravity (its
        /// parent assembly's when assembly is true and one exists), and SetStartToCOG then switches
        /// back to PointToPoint.
        /// </summary>
        public void MeasureToCenterOfGravity(bool assembly)
        {
            this.useassembly = assembly;
            this.tooltype = MeasureToolSelectionType.CentreOfGravity;
            if (currentmeasurement != null)
            {
                OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
            }
        }
        
        /// <summary>
        /// Sets the start or end of the measurement to the COG of the entity.
        /// </summary>
        /// <param name="entity"></param>
        private void SetStartToCOG(Entity entity)
        {
            Vector3 rtnposition;
            // With useassembly set, the attribute is read from the parent assembly when the entity
            // has one, otherwise from the entity itself.
            if (this.useassembly)
            {
                if (entity.ParentAssembly != null)
                    entity.ParentAssembly.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);
                else
                    entity.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);

            }
            else
                entity.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);

            // A new start is taken when there is none, or when a full pair already exists;
            // otherwise the COG becomes the end. For example, two COG picks give a start and an
            // end, and a third starts over.
            if (!mStartPosition.HasValue | mEndPosition.HasValue)
            {
                mStartPosition = rtnposition;
                mEndPosition = null;
            }
            else
                mEndPosition = rtnposition;

            mPickPosition = rtnposition;
            // Leaves COG mode after each pick, so every further COG point needs another
            // MeasureToCenterOfGravity call.
            this.SetPointToPoint();

            if (this.COGSelectedEvent != null)
                this.COGSelectedEvent(this.COGSelectedEvent, new EventArgs());
            this.OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
        }

        /// <summary>
        /// Hover version: returns the COG for the icon without changing any stored point, and
        /// always reports success.
        /// </summary>
        private bool SetStartToCOG(Entity entity, out Vector3 rtnpos)
        {
            Vector3 rtnposition;
            if (this.useassembly)
            {
                if (entity.ParentAssembly != null)
                    entity.ParentAssembly.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);
                else
                    entity.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);

            }
            else
                entity.GetAttribute<Vector3>("Centre Of Gravity", out rtnposition);

            rtnpos = rtnposition;
            return true;
        }

        /// <summary>
        /// Acts only in COG mode; in any other mode it does nothing.
        /// </summary>
        public void SetPointToPoint()
        {
            if(this.tooltype == MeasureToolSelectionType.CentreOfGravity)
            {
                this.tooltype = MeasureToolSelectionType.PointToPoint;
                OnMeasureChanged(new MeasureChangedEventArgs(currentmeasurement));
            }
        }
        #endregion

        #region Save and Load
        /// <summary>
        /// Turns the current results into a named group: the helper's group in auto-measure modes
        /// (releasing the helper), otherwise a group built from activemeasurements. Nothing happens
        /// when there is nothing to save. The same group object is added to every model, then
        /// listeners are told and creation mode ends.
        /// </summary>
        public void SaveGroup(string name)
        {
            if (this.tooltype == MeasureToolSelectionType.AutoMeasure_Face || this.tooltype == MeasureToolSelectionType.AutoMeasure_Object)
            {
                if (automeasure.Measurements.MeasurementCount == 0)
                    return;
            }
            else if (activemeasurements.Count == 0)
                return;
            Measurement_Group meggroup;

            if (this.tooltype == MeasureToolSelectionType.AutoMeasure_Face || this.tooltype == MeasureToolSelectionType.AutoMeasure_Object)
            {
                meggroup = automeasure.Measurements;
                automeasure = null;
            }
            else
                meggroup = new Measurement_Group(activemeasurements);

            meggroup.GroupName = name;

            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
                m.MeasurementGroups.Add(meggroup);
            if (MeasureGroupsChanged != null)
                MeasureGroupsChanged(this);
            this.creatingnew = false;
        }

        

        /// <summary>
        /// Drops the measurement in progress and all session measurements; saved groups are
        /// untouched.
        /// </summary>
        public void ClearMeasurements()
        {
            this.measurementstate = 0;
            this.currentmeasurement = null;
            this.activemeasurements.Clear();
        }

        /// <summary>
        /// Leaves creation mode, hides all saved measurements, and finds the group whose IDAsString
        /// matches in each model. That group is selected and isolated, the camera is set from its
        /// first measurement, and its bounds are fitted. SingleOrDefault gives null for no match
        /// and throws if one model holds two groups with that ID. The group needs at least one
        /// measurement.
        /// </summary>
        public void MeasureSelectRequest(string groupindex)
        {
            this.creatingnew = false;
            this.HideAllMeasurements();
            this.ClearMeasurements();
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                List<Measurement_Group> list = m.MeasurementGroups;
                Measurement_Group meg = list.Where(group => group.IDAsString == groupindex).SingleOrDefault();

                if (meg != null)
                {
                    meg.SetMeasurementSelectedState(true);
                    meg.IsolateMeasurement(this.mStruWalkerControl.StruWalkerDocument);
                    this.mStruWalkerControl.Invalidate(true);
                    
                    
                    Render.Impl.Camera.CameraSetup = meg.Measurements[0].CameraSettings;
                    TALLENEX.Shared.Geometry.Box bound = meg.GetBoundingBox;
                    Render.Impl.Camera.FitBox(bound, true);
                }
            }
        }

        /// <summary>
        /// Same as the overload above, but reports and frames the single measurement at
        /// measureindex, which must be in range for the group.
        /// </summary>
        public void MeasureSelectRequest(string groupindex, int measureindex)
        {
            this.creatingnew = false;
            this.HideAllMeasurements();
            this.ClearMeasurements();
            foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
            {
                List<Measurement_Group> list = m.MeasurementGroups;
                Measurement_Group meg = list.Where(group => group.IDAsString == groupindex).SingleOrDefault();

                if (meg != null)
                {
                    meg.SetMeasurementSelectedState(true);
                    meg.IsolateMeasurement(this.mStruWalkerControl.StruWalkerDocument);
                    this.mStruWalkerControl.Invalidate(true);
                    
                    OnMeasureChanged(new MeasureChangedEventArgs(meg.Measurements[measureindex]));
                    Render.Impl.Camera.CameraSetup = meg.Measurements[measureindex].CameraSettings;
                    TALLENEX.Shared.Geometry.Box bounding = meg.Measurements[measureindex].GetBoundingBox;
                    Render.Impl.Camera.FitBox(bounding, true);
                }
            }
        }

        /// <summary>
        /// Starts a new creation session: clears session measurements, hides saved ones and
        /// restores entity colours.
        /// </summary>
        public void CreateNew()
        {
            this.creatingnew = true;
            this.ClearMeasurements();
            this.HideAllMeasurements();
            this.ResetDocumentTransparency();
        }

        /// <summary>
        /// Outside creation, deletes the selected saved measurements after confirmation and drops
        /// groups left empty. During creation, it first offers to cancel a measurement in progress.
        /// Only when none is in progress does it offer to delete selected session measurements.
        /// Entity colours are restored in every case.
        /// </summary>
        public void DeleteSelected()
        {
            if (this.creatingnew == false)
            {
                int count = 0;
                foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
                    foreach (Measurement_Group g in m.MeasurementGroups)
                        count += g.Measurements.Where(s => s.Selected == true).Count();
                if(count > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show("Are you sure you wish to delete the selected measurements?", "Delete?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Groups and measurements are walked backwards so each RemoveAt leaves the
                        // indices still to visit unchanged, and a group emptied this way is
                        // removed too.
                        foreach (StruWalkerModel m in this.mStruWalkerControl.StruWalkerDocument.Models)
                            for (int i = m.MeasurementGroups.Count - 1; i > -1; i--)
                            {
                                for (int j = m.MeasurementGroups[i].MeasurementCount - 1; j > -1; j--)
                                {
                                    if (m.MeasurementGroups[i].Measurements[j].Selected)
                                        m.MeasurementGroups[i].Measurements.RemoveAt(j);
                                }
                                if (m.MeasurementGroups[i].MeasurementCount == 0)
                                    m.MeasurementGroups.RemoveAt(i);
                            }
                        if (MeasureGroupsChanged != null)
                            MeasureGroupsChanged(this);
                    }
                }
            }
            else
            {
                if (this.measurementstate != 0)
                {
                    if (System.Windows.Forms.MessageBox.Show("Cancel the current measurement?", "Delete", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        this.measurementstate = 0;
                        this.currentmeasurement = null;
                    }
                }
                else if (this.activemeasurements.Where(m => m.Selected == true).Count() > 0)
                {
                    if (System.Windows.Forms.MessageBox.Show("Are you sure you want to delete the selected measurement(s)?", "Delete?", System.Windows.Forms.MessageBoxButtons.YesNo) == System.Windows.Forms.DialogResult.Yes)
                    {
                        // Walked backwards for the same reason, so removals do not shift indices
                        // still to be checked.
                        for (int i = this.activemeasurements.Count - 1; i > -1; i--)
                        {
                            if (this.activemeasurements[i].Selected)
                                this.activemeasurements.RemoveAt(i);
                        }
                    }
                }
            }
            this.ResetDocumentTransparency();
        }
        #endregion
    }
}
