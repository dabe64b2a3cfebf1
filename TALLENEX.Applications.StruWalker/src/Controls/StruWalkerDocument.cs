using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StrumxDocument.Interfaces;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// What the viewer shows and saves: the models, the review data kept with them (clash jobs and
	/// selection sets, viewpoints, markups, clip planes) and the display and unit settings. It
	/// draws itself into a 3D view, answers picks, and is written to and read from .bswx files.
	/// </summary>
	public partial class StruWalkerDocument : IDocument
	{
		/// <summary>
		/// How a document file is written: its parts as they are, or compressed with GZip.
		/// Default is the compressed form.
		/// </summary>
		public enum FileFormat
		{
			Default,
			Binary,
			GZipBinary
		}

		/// <summary>
		/// The newest layout of the document file. Entities carry edge colours from version 15,
		/// assemblies their instance id from version 16.
		/// </summary>
		public const byte LatestDocumentFileVersion = 16;

		/// <summary>
		/// First bytes of every document file: "BSWX".
		/// </summary>
		private const int FileSignature = 0x58575342;

		/// <summary>
		/// The file versions offered when saving, by their 1-based place in the save dialog's list
		/// (V4 up to V8.3).
		/// </summary>
		public static readonly Dictionary<int, byte> SaveIndexVersionMap = new Dictionary<int, byte>
		{
			{ 1, 5 },
			{ 2, 6 },
			{ 3, 8 },
			{ 4, 10 },
			{ 5, 12 },
			{ 6, 13 },
			{ 7, 14 },
			{ 8, 15 },
			{ 9, 16 }
		};

		/// <summary>
		/// How long one draw may spend making renderable solids before it asks to be called again.
		/// </summary>
		private static readonly TimeSpan RenderSolidBudget = TimeSpan.FromMilliseconds(200);

		/// <summary>
		/// How far outside the sectioning box its clip planes lie (mm), so that faces lying on the
		/// box's faces are not clipped away by rounding.
		/// </summary>
		private const double SectioningBoxTolerance = 0.2;

		private List<StruWalkerModel> mModels = new List<StruWalkerModel>();
		private List<ClipPlane> mClipPlanes = new List<ClipPlane>();
		private List<Light> mLights = new List<Light>();
		private Color mAmbientColor = Color.FromArgb(64, 64, 64);
		private GroundPlane mGroundPlane;
		private Box mSectioningBox = new Box();
		private Box mBoundingBox = new Box();
		private byte mDocumentFileVersion = LatestDocumentFileVersion;
		private Bitmap mLogoImage;
		private Bitmap mLogoImageWithSpace;
		private Texture mLogoTexture;

		public event EventHandler BoundingBoxChanged;

		/// <summary>
		/// A document with the user's display and unit settings.
		/// </summary>
		public StruWalkerDocument()
		{
			StruWalkerSettings settings = StruWalkerSettings.Default;
			AxesColor = settings.AxesColour;
			GridColor = settings.GridColour;
			EdgeColor = settings.EdgeColour;
			GroundPlaneColor = settings.GroundPlaneColour;
			HighlightColor = settings.HighlightColor;
			BackgroundColor = settings.BackgroundColour;
			BackgroundGradient = settings.BackgroundGradient;
			BackgroundTopColor = settings.TopColour;
			BackgroundBottomColor = settings.BottomColour;
			DisplayAxes = settings.DisplayAxes;
			DisplayGrid = settings.DisplayGrid;
			DisplayClashes = settings.DisplayClashes;
			DisplayPlanes = settings.DisplayPlanes;
			GroundPlaneEnabled = settings.DisplayGroundPlane;
			DisplayShadows = settings.DisplayShadows;
			DisplayReflections = settings.DisplayReflections;
			DisplayTerrain = settings.DisplayTerrain;
			DisplayClashResultLabels = settings.DisplayClashResultLabels;
			ClashResultsAlwaysOnTop = settings.ClashResultsAlwaysOnTop;
			Units = settings.Units;
			UnitsOfMass = settings.UnitsOfMass;
			ImperialPrecision = (int)settings.ImperialPrecision;
			UnitsOfArea = Units == UnitsOfMeasurement.Metric ? UnitsOfArea.MetersSquared : UnitsOfArea.FeetSquared;
			UnitsOfVolume = Units == UnitsOfMeasurement.Metric ? UnitsOfVolume.MetersCubed : UnitsOfVolume.FeetCubed;
			OriginalFileVersion = SaveIndexVersionMap.Count;
			SetupDefaultLights();
		}

		/// <summary>
		/// A document set up for a system of units: metric when the metric system is among them,
		/// otherwise imperial.
		/// </summary>
		public StruWalkerDocument(UnitSystemType unitSystem)
			: this()
		{
			bool metric = (unitSystem & UnitSystemType.Metric) != 0;
			Units = metric ? UnitsOfMeasurement.Metric : UnitsOfMeasurement.Imperial;
			UnitsOfMass = metric ? UnitsOfMass.Kilograms : UnitsOfMass.Pounds;
			UnitsOfArea = metric ? UnitsOfArea.MetersSquared : UnitsOfArea.FeetSquared;
			UnitsOfVolume = metric ? UnitsOfVolume.MetersCubed : UnitsOfVolume.FeetCubed;
		}

		#region Models

		public ReadOnlyCollection<StruWalkerModel> Models => mModels.AsReadOnly();

		public void AddModel(StruWalkerModel model)
		{
			model.ParentDocument = this;
			mModels.Add(model);
			model.UpdateBoundingBox();
			UpdateBoundingBox();
		}

		public void RemoveModel(StruWalkerModel model)
		{
			if (mModels.Remove(model))
			{
				OnModelRemoved(model);
				UpdateBoundingBox();
			}
		}

		/// <summary>
		/// Lets the review data drop what refers to a removed model.
		/// </summary>
		partial void OnModelRemoved(StruWalkerModel model);

		/// <summary>
		/// The box round every model's entities.
		/// </summary>
		public Box BoundingBox => mBoundingBox;

		internal void OnModelBoundingBoxChanged()
		{
			UpdateBoundingBox();
		}

		private void UpdateBoundingBox()
		{
			Box box = new Box();
			foreach (StruWalkerModel model in mModels)
			{
				box.Expand(model.BoundingBox.GetTransformedBox(model.ModelTransform));
			}
			mBoundingBox = box;
			if (BoundingBoxChanged != null)
			{
				BoundingBoxChanged(this, EventArgs.Empty);
			}
		}

		public IEnumerable<Annotation> Annotations => mModels.SelectMany(model => model.Annotations);

		/// <summary>
		/// The entities hidden now, in model order.
		/// </summary>
		public List<Entity> HiddenEntities => mModels.SelectMany(model => model.Entities).Where(entity => entity.Hidden).ToList();

		public void DeselectAllEntities()
		{
			foreach (Entity entity in mModels.SelectMany(model => model.Entities))
			{
				entity.Selected = false;
			}
		}

		/// <summary>
		/// The entities of the erection sequence task with this id, by their "TaskId" attribute;
		/// an empty id gives the entities of no task.
		/// </summary>
		public List<Entity> RetrieveEntities(Guid taskId)
		{
			List<Entity> entities = new List<Entity>();
			foreach (StruWalkerModel model in mModels)
			{
				foreach (Entity entity in model.Entities)
				{
					string entityTaskId;
					bool hasTask = entity.GetAttribute("TaskId", out entityTaskId) && !string.IsNullOrEmpty(entityTaskId);
					if (taskId == Guid.Empty ? !hasTask : hasTask && entityTaskId == taskId.ToString())
					{
						entities.Add(entity);
					}
				}
			}
			return entities;
		}

		#endregion

		#region Review data

		public List<ClipPlane> ClipPlanes => mClipPlanes;

		public List<ClipPlane> EnabledClipPlanes => mClipPlanes.Where(plane => plane.Enabled).ToList();

		/// <summary>
		/// The box the sectioning tool cuts to; undefined while there is none.
		/// </summary>
		public Box SectioningBox
		{
			get
			{
				return mSectioningBox;
			}
			set
			{
				mSectioningBox = value;
			}
		}

		#endregion

		#region Display settings

		public Color AxesColor { get; set; }

		public bool DisplayAxes { get; set; }

		public bool DisplayClashes { get; set; }

		public Color EdgeColor { get; set; }

		public Color GroundPlaneColor { get; set; }

		public bool GroundPlaneEnabled { get; set; }

		public double GroundPlaneElevation { get; set; }

		public GroundPlane GroundPlane
		{
			get
			{
				return mGroundPlane;
			}
			set
			{
				mGroundPlane = value;
			}
		}

		public Background Background { get; set; }

		public Color BackgroundColor { get; set; }

		public bool BackgroundGradient { get; set; }

		public Color BackgroundTopColor { get; set; }

		public Color BackgroundBottomColor { get; set; }

		public bool DisplayGrid { get; set; }

		public Color GridColor { get; set; }

		public Color HighlightColor { get; set; }

		public bool DisplayCentreOfGravity { get; set; }

		public bool DisplayShadows { get; set; }

		public bool DisplayTerrain { get; set; }

		public bool DisplayReflections { get; set; }

		public bool DisplayPlanes { get; set; }

		public bool DisplayClashResultLabels { get; set; }

		public bool ClashResultsAlwaysOnTop { get; set; }

		public List<Light> Lights => mLights;

		/// <summary>
		/// How bright the background is, from 0 (black) to 1 (white), so that text drawn over it can
		/// be given a colour that shows.
		/// </summary>
		public double BackgroundBrightness
		{
			get
			{
				Color clearColor = Render.HasImpl() ? Render.Impl.GetClearColor() : Color.Black;
				return clearColor.GetBrightness();
			}
		}

		public UnitsOfMeasurement Units { get; set; }

		public UnitsOfMass UnitsOfMass { get; set; }

		public UnitsOfArea UnitsOfArea { get; set; }

		public UnitsOfVolume UnitsOfVolume { get; set; }

		public int ImperialPrecision { get; set; }

		/// <summary>
		/// Makes the default lights: a key light from above in front, and a fill light from behind.
		/// Needs a renderer.
		/// </summary>
		public void SetupDefaultLights()
		{
			if (Render.Factory == null)
			{
				return;
			}
			mLights.Clear();
			DirectionalLight keyLight = Render.Factory.CreateDirectionalLight(new Vector3(1.0, 1.0, 2.0));
			keyLight.DiffuseColor = Color.FromArgb(230, 230, 230);
			keyLight.CastShadows = true;
			mLights.Add(keyLight);
			DirectionalLight fillLight = Render.Factory.CreateDirectionalLight(new Vector3(-1.0, -1.0, 0.5));
			fillLight.DiffuseColor = Color.FromArgb(110, 110, 110);
			mLights.Add(fillLight);
		}

		/// <summary>
		/// Takes the ambient colour, copies of the lights and the background of a scene.
		/// </summary>
		public void ApplySceneSettings(SceneSettings scene)
		{
			mAmbientColor = scene.AmbientColor;
			mLights.Clear();
			foreach (Light light in scene.Lights)
			{
				mLights.Add(light.Clone());
			}
			Background = scene.Background;
		}

		/// <summary>
		/// The images drawn in a corner of the view; the second leaves room for other overlays.
		/// </summary>
		public void SetLogoImages(Bitmap logoImage, Bitmap logoImageWithSpace)
		{
			mLogoImage = logoImage;
			mLogoImageWithSpace = logoImageWithSpace;
			mLogoTexture = null;
		}

		#endregion

		#region File version

		/// <summary>
		/// The layout the document is written in and was read from.
		/// </summary>
		public byte DocumentFileVersion
		{
			get
			{
				return mDocumentFileVersion;
			}
			set
			{
				mDocumentFileVersion = value;
			}
		}

		/// <summary>
		/// The place in SaveIndexVersionMap of the version the document was read in.
		/// </summary>
		public int OriginalFileVersion { get; set; }

		public void SetToLatestDocumentVersion()
		{
			if (mDocumentFileVersion != LatestDocumentFileVersion)
			{
				foreach (StruWalkerModel model in mModels)
				{
					model.UpdateCompressedSolids(mDocumentFileVersion, LatestDocumentFileVersion);
				}
				mDocumentFileVersion = LatestDocumentFileVersion;
			}
		}

		#endregion

		#region Drawing

		/// <summary>
		/// Draws the document into the view. While bodies still have renderable solids to make,
		/// some are made within a time budget and MoreRequired asks for another draw.
		/// </summary>
		public View3DControl.DrawResult NewDraw(View3DControl view3DControl)
		{
			DrawBackground();
			bool moreRequired = GenerateRenderSolids();

			Render.Impl.ApplyLightingRig(mLights.Count > 0 ? mLights : Render.Impl.DefaultLightingRig, mAmbientColor);
			ApplyClipPlanes();

			foreach (StruWalkerModel model in mModels)
			{
				model.UpdateVisibleEntities();
				model.DrawEntities(view3DControl, false);
			}
			Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
			foreach (StruWalkerModel model in mModels)
			{
				model.DrawEntities(view3DControl, true);
			}
			Render.Impl.SetBlendMode(RenderConst.BlendMode.None);

			DrawOverlays(view3DControl);
			Render.Impl.DisableAllClipPlanes();

			return moreRequired ? View3DControl.DrawResult.MoreRequired : View3DControl.DrawResult.Finished;
		}

		/// <summary>
		/// The lighter draw of lite mode: the entities alone, without the grid, axes, ground plane
		/// and markers.
		/// </summary>
		public View3DControl.DrawResult LiteDraw(View3DControl view3DControl)
		{
			DrawBackground();
			bool moreRequired = GenerateRenderSolids();
			Render.Impl.ApplyDefaultLightingRig(mAmbientColor);
			foreach (StruWalkerModel model in mModels)
			{
				model.UpdateVisibleEntities();
				model.DrawEntities(view3DControl, false);
				model.DrawEntities(view3DControl, true);
			}
			return moreRequired ? View3DControl.DrawResult.MoreRequired : View3DControl.DrawResult.Finished;
		}

		/// <summary>
		/// Makes renderable solids for the bodies that still need them, until the time budget is
		/// spent. True when some are left.
		/// </summary>
		private bool GenerateRenderSolids()
		{
			Stopwatch watch = Stopwatch.StartNew();
			foreach (Body body in mModels.SelectMany(model => model.GetBodies()))
			{
				if (body.RenderSolidsNeedGenerating)
				{
					if (watch.Elapsed > RenderSolidBudget)
					{
						return true;
					}
					body.GenerateRenderSolids();
				}
			}
			return false;
		}

		/// <summary>
		/// Clips to the enabled clip planes and then, while it is defined, to the six faces of the
		/// sectioning box, a tolerance outside it; planes past those the renderer holds are left out.
		/// </summary>
		private void ApplyClipPlanes()
		{
			List<Plane> planes = mClipPlanes.Where(plane => plane.Enabled).Select(plane => plane.Plane).ToList();
			if (mSectioningBox.IsDefined)
			{
				foreach (Vector3 axis in new[] { Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis })
				{
					planes.Add(new Plane(axis, mSectioningBox.MinPoint - axis * SectioningBoxTolerance));
					planes.Add(new Plane(-axis, mSectioningBox.MaxPoint + axis * SectioningBoxTolerance));
				}
			}
			int index = 0;
			foreach (Plane plane in planes)
			{
				if (Render.Impl.SetClipPlane(index, plane))
				{
					Render.Impl.EnableClipPlane(index);
				}
				index++;
			}
		}

		/// <summary>
		/// Draws what is shown with the entities: ground plane, shadows, grid, axes, clip planes, clashes,
		/// centres of gravity and annotations, each as the display settings ask.
		/// </summary>
		private void DrawOverlays(View3DControl view3DControl)
		{
			Render.Impl.SetLightingEnabled(false);

			if (GroundPlaneEnabled)
			{
				if (mGroundPlane == null)
				{
					mGroundPlane = new GroundPlane();
				}
				if (mBoundingBox.IsDefined)
				{
					// The plane reaches past the models by their size on every side.
					double margin = mBoundingBox.Size.Length();
					mGroundPlane.BottomLeft = new Vector3(mBoundingBox.MinPoint.X - margin, mBoundingBox.MinPoint.Y - margin, 0.0);
					mGroundPlane.TopLeft = new Vector3(mBoundingBox.MinPoint.X - margin, mBoundingBox.MaxPoint.Y + margin, 0.0);
					mGroundPlane.TopRight = new Vector3(mBoundingBox.MaxPoint.X + margin, mBoundingBox.MaxPoint.Y + margin, 0.0);
					mGroundPlane.BottomRight = new Vector3(mBoundingBox.MaxPoint.X + margin, mBoundingBox.MinPoint.Y - margin, 0.0);
				}
				mGroundPlane.Elevation = GroundPlaneElevation;
				mGroundPlane.Draw(view3DControl, GroundPlaneColor);
			}

			if (DisplayShadows)
			{
				DrawShadows(view3DControl);
			}

			foreach (StruWalkerModel model in mModels)
			{
				Matrix4 modelTransform = model.ModelTransform;
				if (DisplayGrid && model.Grid != null && model.Grid.Display)
				{
					model.Grid.Draw(modelTransform, GridColor);
				}
				if (DisplayClashes)
				{
					foreach (StruWalkerClash clash in model.Clashes)
					{
						Render.Impl.DrawPoint(modelTransform * clash.Location, HighlightColor);
					}
				}
				if (DisplayCentreOfGravity)
				{
					foreach (CentreOfGravity centre in model.CentresOfGravity)
					{
						Render.Impl.DrawPoint(modelTransform * centre.Position, HighlightColor);
					}
				}
			}

			if (DisplayPlanes)
			{
				foreach (ClipPlane clipPlane in mClipPlanes.Where(plane => plane.Enabled))
				{
					Vector3 normal = clipPlane.Normal;
					Render.Impl.DrawLine3d(clipPlane.Origin, clipPlane.Origin + normal * (mBoundingBox.IsDefined ? (mBoundingBox.MaxPoint - mBoundingBox.MinPoint).Length() * 0.1 : 100.0), AxesColor);
				}
			}

			if (DisplayAxes)
			{
				Render.Impl.SetColor(AxesColor);
				Render.Impl.DrawAxis(Render.AxisPosition.Origin, 1.0, false);
			}

			double brightness = BackgroundBrightness;
			foreach (Annotation annotation in Annotations)
			{
				annotation.Draw(view3DControl, brightness);
			}

			Render.Impl.SetLightingEnabled(true);
		}

		/// <summary>
		/// Clears the view to the background colour or, with BackgroundGradient, fills it from the
		/// top colour at the top to the bottom colour at the bottom.
		/// </summary>
		private void DrawBackground()
		{
			Render.Impl.SetClearColor(BackgroundColor);
			Render.Impl.ClearBuffer(RenderConst.DrawBufferBit.Color);
			if (BackgroundGradient)
			{
				Size size = Render.Impl.GetViewPortSize();
				Render.Impl.PushScreenSpace(true);
				Render.Impl.SetLightingEnabled(false);
				Render.Impl.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);
				Render.Impl.SetColor(BackgroundBottomColor);
				Render.Impl.Vertex2(0.0, 0.0);
				Render.Impl.Vertex2(size.Width, 0.0);
				Render.Impl.SetColor(BackgroundTopColor);
				Render.Impl.Vertex2(0.0, size.Height);
				Render.Impl.Vertex2(size.Width, size.Height);
				Render.Impl.EndPrimitive();
				Render.Impl.SetLightingEnabled(true);
				Render.Impl.PopScreenSpace();
			}
		}

		/// <summary>
		/// Darkens what lies in the entities' shadow from each light that casts shadows: their
		/// shadow volumes are counted in the stencil buffer by depth fail, and where the count is
		/// not zero the view is darkened.
		/// </summary>
		private void DrawShadows(View3DControl view3DControl)
		{
			// Long enough to reach the ground, short of the far clip plane ten model sizes behind.
			double length = mBoundingBox.Size.Length() * 5.0;
			foreach (DirectionalLight light in (mLights.Count > 0 ? mLights : Render.Impl.DefaultLightingRig).OfType<DirectionalLight>().Where(light => light.Enabled && light.CastShadows))
			{
				// The light's direction points towards it, so its shadows fall the other way.
				Vector3 extrusionVector = -light.Direction * length;
				Render.Impl.ClearBuffer(RenderConst.DrawBufferBit.Stencil);
				Render.Impl.SetColorWriteState(RenderConst.ColorWriteState.DisableAll);
				Render.Impl.DisableDepthStencilState(RenderConst.DepthStencilState.DepthWriteMask);
				Render.Impl.EnableDepthStencilState(RenderConst.DepthStencilState.StencilTest);
				Render.Impl.SetStencilFunction(RenderConst.Function.Always, 0, ~0u);

				// Back faces behind the scene count up first, then front faces behind it count down.
				Render.Impl.SetCullFace(RenderConst.CullFace.Front);
				Render.Impl.SetStencilOp(RenderConst.StencilOp.Keep, RenderConst.StencilOp.Increment, RenderConst.StencilOp.Keep);
				foreach (Entity entity in mModels.SelectMany(model => model.VisibleEntities))
				{
					entity.DrawShadowVolumes(view3DControl, StencilShadowMethod.DepthFail, extrusionVector);
				}
				Render.Impl.SetCullFace(RenderConst.CullFace.Back);
				Render.Impl.SetStencilOp(RenderConst.StencilOp.Keep, RenderConst.StencilOp.Decrement, RenderConst.StencilOp.Keep);
				foreach (Entity entity in mModels.SelectMany(model => model.VisibleEntities))
				{
					entity.DrawShadowVolumes(view3DControl, StencilShadowMethod.DepthFail, extrusionVector);
				}
				Render.Impl.SetZOffset(RenderConst.ZOffset.None, Vector3.Zero);

				Render.Impl.SetColorWriteState(RenderConst.ColorWriteState.EnableAll);
				Render.Impl.SetStencilFunction(RenderConst.Function.NotEqual, 0, ~0u);
				Render.Impl.SetStencilOp(RenderConst.StencilOp.Keep, RenderConst.StencilOp.Keep, RenderConst.StencilOp.Keep);
				Render.Impl.SetBlendMode(RenderConst.BlendMode.Translucent);
				Render.Impl.PushScreenSpace(true);
				Size size = Render.Impl.GetViewPortSize();
				Render.Impl.DrawShapeRectangle(Vector2.Zero, new Vector2(size.Width, size.Height), Color.FromArgb(128, Color.Black), 0.0);
				Render.Impl.PopScreenSpace();
				Render.Impl.SetBlendMode(RenderConst.BlendMode.None);
				Render.Impl.DisableDepthStencilState(RenderConst.DepthStencilState.StencilTest);
			}
		}

		/// <summary>
		/// Draws the logo, when one is set, in the bottom right corner of the view. Called with the
		/// view in screen space.
		/// </summary>
		public void DrawLogo(View3DControl view3DControl)
		{
			Bitmap image = mLogoImageWithSpace ?? mLogoImage;
			if (image == null || Render.Factory == null)
			{
				return;
			}
			if (mLogoTexture == null)
			{
				mLogoTexture = Render.Factory.CreateTexture(image, true, false);
			}
			double x = view3DControl.ClientSize.Width - image.Width;
			Render.Impl.DrawImage(mLogoTexture, new Vector3(Math.Max(0.0, x), 0.0, 0.0));
		}

		/// <summary>
		/// The view's idle work: while bodies still need renderable solids, asks for draws (which
		/// make them) and stays busy.
		/// </summary>
		public View3DControl.IdleResult DoBackgroundTasks(View3DControl view3DControl)
		{
			if (mModels.SelectMany(model => model.GetBodies()).Any(body => body.RenderSolidsNeedGenerating))
			{
				view3DControl.Invalidate();
				return View3DControl.IdleResult.Busy;
			}
			return View3DControl.IdleResult.Idle;
		}

		#endregion

		#region Picking

		/// <summary>
		/// Draws every model under its index, each entity under its own index below, for picking.
		/// Entities are drawn in full detail, so that what is picked is their true shape, and clipped as
		/// NewDraw clips them, so that what is cut away is not picked.
		/// </summary>
		public void PickDraw()
		{
			Render.DrawMode drawMode = Render.CurrentDrawMode;
			Render.CurrentDrawMode = Render.DrawMode.FullDetail;
			ApplyClipPlanes();
			try
			{
				for (int i = 0; i < mModels.Count; i++)
				{
					Render.Impl.PushName((uint)i);
					mModels[i].PickDraw();
					Render.Impl.PopName();
				}
			}
			finally
			{
				Render.Impl.DisableAllClipPlanes();
				Render.CurrentDrawMode = drawMode;
			}
		}

		/// <summary>
		/// The nearest entity in a pick result made by PickDraw, with the world point picked on it.
		/// </summary>
		public bool GetPickedEntity(PickResult pickResult, out Vector3 pickPosition, out Entity entity)
		{
			pickPosition = Vector3.Zero;
			entity = null;
			int modelIndex = pickResult != null ? pickResult.GetMinDepthChild() : -1;
			if (modelIndex < 0 || modelIndex >= mModels.Count)
			{
				return false;
			}
			int entityIndex;
			return mModels[modelIndex].GetPickedEntity(pickResult.Children[modelIndex], out pickPosition, out entity, out entityIndex);
		}

		/// <summary>
		/// Every entity hit in a pick result made by PickDraw.
		/// </summary>
		public IEnumerable<Entity> GetPickedEntities(PickResult pickResult)
		{
			List<Entity> entities = new List<Entity>();
			foreach (KeyValuePair<int, PickResult> modelResult in pickResult.Children)
			{
				if (modelResult.Key >= 0 && modelResult.Key < mModels.Count)
				{
					entities.AddRange(mModels[modelResult.Key].GetPickedEntities(modelResult.Value));
				}
			}
			return entities;
		}

		#endregion

		#region Serialisation

		/// <summary>
		/// The data read with the document, such as the camera; cleared once it has been applied.
		/// </summary>
		public AdditionalSerialisedData AdditionalSerialisedData { get; set; }

		/// <summary>
		/// The file the document was read from or last saved to.
		/// </summary>
		public string DocumentPath { get; set; }

		/// <summary>
		/// Writes the document to a file in its file version: the signature, the format and the
		/// version, then the document itself (GZip compressed unless the format is Binary).
		/// </summary>
		public void SerializeToFile(string fileName, FileFormat format, AdditionalSerialisedData additionalData)
		{
			WriteFile(fileName, format != FileFormat.Binary, mDocumentFileVersion, writer => WriteDocument(writer, additionalData, false));
			DocumentPath = fileName;
		}

		/// <summary>
		/// Reads a document file. Progress goes to the worker when there is one that reports it.
		/// </summary>
		public static StruWalkerDocument DeserializeFromFile(string fileName, BackgroundWorker backgroundWorker)
		{
			StruWalkerDocument document = ReadFile(fileName, (fileVersion, reader) =>
			{
				StruWalkerDocument read = NewDocument(fileVersion);
				read.ReadDocument(reader, backgroundWorker, false);
				return read;
			});
			document.DocumentPath = fileName;
			return document;
		}

		/// <summary>
		/// Writes the document as a shared project: the project file (master.asproj, the document
		/// with the models' headers) in the folder, each model in Models\&lt;identifier&gt;, and
		/// the files the shared project's item sets watch (see WriteBIMShareItemFiles).
		/// </summary>
		public void SerializeToFolder(string folder, FileFormat format, AdditionalSerialisedData additionalData)
		{
			WriteBIMShareProjectFile(Path.Combine(folder, "master.asproj"), format, additionalData);
			foreach (StruWalkerModel model in mModels)
			{
				model.SerializeToFolder(Path.Combine(folder, "Models", model.Identifier), format != FileFormat.Binary);
			}
			WriteBIMShareItemFiles(folder);
		}

		/// <summary>
		/// Writes the project file of a shared project: the document with the headers of its
		/// models (name, identifier, source, placement and attribute definitions).
		/// </summary>
		public void WriteBIMShareProjectFile(string fileName, FileFormat format, AdditionalSerialisedData additionalData)
		{
			Directory.CreateDirectory(Path.GetDirectoryName(Path.GetFullPath(fileName)));
			WriteFile(fileName, format != FileFormat.Binary, mDocumentFileVersion, writer => WriteDocument(writer, additionalData, true));
		}

		/// <summary>
		/// Reads the project file of a shared project: the models hold their headers only.
		/// </summary>
		public static StruWalkerDocument DeserialiseShareHeaderOnly(string fileName)
		{
			return ReadFile(fileName, (fileVersion, reader) =>
			{
				StruWalkerDocument read = NewDocument(fileVersion);
				read.ReadDocument(reader, null, true);
				return read;
			});
		}

		/// <summary>
		/// Reads a shared project from its project file, the models' folders beside it and the
		/// markups, viewpoints and clashes its item sets share.
		/// </summary>
		public static StruWalkerDocument DeserializeFromFolder(string fileName, BackgroundWorker backgroundWorker)
		{
			StruWalkerDocument document = DeserialiseShareHeaderOnly(fileName);
			string folder = Path.GetDirectoryName(Path.GetFullPath(fileName));
			for (int i = 0; i < document.mModels.Count; i++)
			{
				ReportProgress(backgroundWorker, i * 100 / document.mModels.Count);
				StruWalkerModel model = document.mModels[i];
				model.DeserializeFromFolder(Path.Combine(folder, "Models", model.Identifier));
			}
			document.ReadBIMShareItemFiles(folder);
			document.UpdateBoundingBox();
			document.DocumentPath = fileName;
			ReportProgress(backgroundWorker, 100);
			return document;
		}

		private static StruWalkerDocument NewDocument(byte fileVersion)
		{
			StruWalkerDocument document = new StruWalkerDocument();
			document.mDocumentFileVersion = fileVersion;
			document.OriginalFileVersion = SaveIndexVersionMap.Where(pair => pair.Value <= fileVersion).Select(pair => pair.Key).DefaultIfEmpty(1).Max();
			return document;
		}

		/// <summary>
		/// Writes a file of the document format: the signature, whether the rest is GZip
		/// compressed, the file version, then what write writes.
		/// </summary>
		internal static void WriteFile(string fileName, bool compress, byte fileVersion, Action<BinaryWriter> write)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Create, FileAccess.Write))
			{
				BinaryWriter header = new BinaryWriter(stream);
				header.Write(FileSignature);
				header.Write(compress);
				header.Write(fileVersion);
				header.Flush();
				if (compress)
				{
					using (GZipStream zip = new GZipStream(stream, CompressionLevel.Optimal, true))
					{
						BinaryWriter writer = new BinaryWriter(zip);
						write(writer);
						writer.Flush();
					}
				}
				else
				{
					BinaryWriter writer = new BinaryWriter(stream);
					write(writer);
					writer.Flush();
				}
			}
		}

		/// <summary>
		/// Reads a file of the document format, handing its file version and contents to read.
		/// </summary>
		internal static T ReadFile<T>(string fileName, Func<byte, BinaryReader, T> read)
		{
			using (FileStream stream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.Read))
			{
				BinaryReader header = new BinaryReader(stream);
				if (stream.Length < 6 || header.ReadInt32() != FileSignature)
				{
					throw new InvalidDataException(string.Format("{0} is not a document file", fileName));
				}
				bool compressed = header.ReadBoolean();
				byte fileVersion = header.ReadByte();
				if (fileVersion > LatestDocumentFileVersion)
				{
					throw new InvalidDataException(string.Format("{0} was written by a newer version (file version {1})", fileName, fileVersion));
				}
				if (compressed)
				{
					using (GZipStream zip = new GZipStream(stream, CompressionMode.Decompress))
					{
						return read(fileVersion, new BinaryReader(zip));
					}
				}
				return read(fileVersion, new BinaryReader(stream));
			}
		}

		/// <summary>
		/// Writes the settings, the models (or, for a project file, their headers), the review data,
		/// the clip planes, the background and the camera.
		/// </summary>
		private void WriteDocument(BinaryWriter writer, AdditionalSerialisedData additionalData, bool headersOnly)
		{
			writer.Write((int)Units);
			writer.Write((int)UnitsOfMass);
			writer.Write((int)UnitsOfArea);
			writer.Write((int)UnitsOfVolume);
			writer.Write(ImperialPrecision);

			writer.Write(AxesColor.ToArgb());
			writer.Write(GridColor.ToArgb());
			writer.Write(EdgeColor.ToArgb());
			writer.Write(GroundPlaneColor.ToArgb());
			writer.Write(HighlightColor.ToArgb());
			writer.Write(DisplayAxes);
			writer.Write(DisplayGrid);
			writer.Write(DisplayClashes);
			writer.Write(DisplayPlanes);
			writer.Write(GroundPlaneEnabled);
			writer.Write(GroundPlaneElevation);
			writer.Write(DisplayShadows);
			writer.Write(DisplayReflections);
			writer.Write(DisplayTerrain);
			writer.Write(DisplayCentreOfGravity);
			if (mDocumentFileVersion > 2)
			{
				writer.Write(DisplayClashResultLabels);
				writer.Write(ClashResultsAlwaysOnTop);
			}

			writer.Write(mModels.Count);
			foreach (StruWalkerModel model in mModels)
			{
				if (headersOnly)
				{
					model.SerializeHeader(writer);
				}
				else
				{
					model.Serialize(writer);
				}
			}

			if (!headersOnly)
			{
				WriteReviewData(writer);
			}

			writer.Write(mClipPlanes.Count);
			foreach (ClipPlane clipPlane in mClipPlanes)
			{
				clipPlane.Serialize(writer);
			}

			writer.Write(Background != null);
			if (Background != null)
			{
				writer.Flush();
				new BinaryFormatter().Serialize(writer.BaseStream, Background);
			}

			CameraSetup? camera = additionalData != null && additionalData.Camera != null ? additionalData.Camera.CameraSetup : (CameraSetup?)null;
			writer.Write(camera.HasValue);
			if (camera.HasValue)
			{
				camera.Value.Serialize(writer);
			}
		}

		private void ReadDocument(BinaryReader reader, BackgroundWorker backgroundWorker, bool headersOnly)
		{
			Units = (UnitsOfMeasurement)reader.ReadInt32();
			UnitsOfMass = (UnitsOfMass)reader.ReadInt32();
			UnitsOfArea = (UnitsOfArea)reader.ReadInt32();
			UnitsOfVolume = (UnitsOfVolume)reader.ReadInt32();
			ImperialPrecision = reader.ReadInt32();

			AxesColor = Color.FromArgb(reader.ReadInt32());
			GridColor = Color.FromArgb(reader.ReadInt32());
			EdgeColor = Color.FromArgb(reader.ReadInt32());
			GroundPlaneColor = Color.FromArgb(reader.ReadInt32());
			HighlightColor = Color.FromArgb(reader.ReadInt32());
			DisplayAxes = reader.ReadBoolean();
			DisplayGrid = reader.ReadBoolean();
			DisplayClashes = reader.ReadBoolean();
			DisplayPlanes = reader.ReadBoolean();
			GroundPlaneEnabled = reader.ReadBoolean();
			GroundPlaneElevation = reader.ReadDouble();
			DisplayShadows = reader.ReadBoolean();
			DisplayReflections = reader.ReadBoolean();
			DisplayTerrain = reader.ReadBoolean();
			DisplayCentreOfGravity = reader.ReadBoolean();
			if (mDocumentFileVersion > 2)
			{
				DisplayClashResultLabels = reader.ReadBoolean();
				ClashResultsAlwaysOnTop = reader.ReadBoolean();
			}

			int modelCount = reader.ReadInt32();
			for (int i = 0; i < modelCount; i++)
			{
				ReportProgress(backgroundWorker, i * 90 / Math.Max(1, modelCount));
				StruWalkerModel model = new StruWalkerModel();
				model.ParentDocument = this;
				if (headersOnly)
				{
					model.DeserializeHeader(reader);
				}
				else
				{
					model.Deserialize(reader);
				}
				mModels.Add(model);
			}
			ReportProgress(backgroundWorker, 90);

			if (!headersOnly)
			{
				ReadReviewData(reader);
			}

			int clipPlaneCount = reader.ReadInt32();
			for (int i = 0; i < clipPlaneCount; i++)
			{
				ClipPlane clipPlane = new ClipPlane();
				clipPlane.Deserialize(reader);
				mClipPlanes.Add(clipPlane);
			}

			if (reader.ReadBoolean())
			{
				Background = (Background)new BinaryFormatter().Deserialize(reader.BaseStream);
			}

			if (reader.ReadBoolean())
			{
				CameraSetup cameraSetup = new CameraSetup();
				cameraSetup.Deserialize(reader);
				if (Render.Factory != null)
				{
					Camera camera = Render.Factory.CreateCamera();
					camera.CameraSetup = cameraSetup;
					AdditionalSerialisedData = new AdditionalSerialisedData() { Camera = camera };
				}
			}

			UpdateBoundingBox();
			ReportProgress(backgroundWorker, 100);
		}

		/// <summary>
		/// Writes the clash jobs and selection sets, viewpoints and markups.
		/// </summary>
		partial void WriteReviewData(BinaryWriter writer);

		partial void ReadReviewData(BinaryReader reader);

		private static void ReportProgress(BackgroundWorker backgroundWorker, int percent)
		{
			if (backgroundWorker != null && backgroundWorker.WorkerReportsProgress)
			{
				backgroundWorker.ReportProgress(percent);
			}
		}

		#endregion
	}
}
