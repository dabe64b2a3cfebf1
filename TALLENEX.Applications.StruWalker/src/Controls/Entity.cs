/*
 * Represents one placed body in a model. It pairs a Body with its own transform, per-instance
 * attributes and display state, and draws itself through the Render layer. Construction or
 * Deserialize computes the local bounding box from the body and transform, then the world box from
 * the model transform; UpdateWorldBoundingBox must be run again when the model transform changes.
 * Colour and transparency are stored together in ARGB colours, with alpha as transparency, and
 * several snapshots (initial, loaded, default, cached) let the display be reset or restored.
 * Binary serialization writes fields in a fixed order, and later fields are gated by the document
 * file version.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using TALLENEX.Applications.StruWalker.Core.StrumxInterop;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using StrumxCommon.ObjectModel.Interfaces;
using StrumxDocument.Interfaces;
using IAttribute = StrumxDocument.Interfaces.IAttribute;

namespace TALLENEX.Applications.StruWalker.Controls
{
	public class Entity : IContractMarkItem, IContractMarkElement, IModelElement, IDocumentElement, IReadOnlyDocumentElement, IStrumxComponent, IDistinct<Guid>, IComparable, IComparable<IDistinct<Guid>>, IEquatable<IDistinct<Guid>>, IDecorated, IOctreeItem
	{
		public enum LevelOfDetail
		{
			Lowest,
			Low,
			Medium,
			High
		}

		[Flags]
		public enum DisplayFlag : byte
		{
			ShowEdges = 0x1,
			ShowFaces = 0x2,
			Selected = 0x4,
			Textured = 0x8,
			Highlighted = 0x10
		}

		public enum ElementType : short
		{
			Entity,
			Weld
		}

		[NonSerialized]
		private Box mBoundingBox;

		[NonSerialized]
		private Box mWorldBoundingBox;

		[NonSerialized]
		private Vector3 mWorldCentre;

		[NonSerialized]
		private LevelOfDetail mCurrentLevelOfDetail;

		[NonSerialized]
		private object mTag;

		/// <summary>
		/// New entities show both edges and faces until flags are changed or loaded.
		/// </summary>
		private DisplayFlag mDisplayFlags = DisplayFlag.ShowEdges | DisplayFlag.ShowFaces;

		private Color mDisplayColor = Color.White;

		private Color mInitialColor = Color.White;

		private Color mEdgeDisplayColor = Color.White;

		private Color mEdgeInitialColor = Color.White;

		[NonSerialized]
		private Assembly mParentAssembly;

		[NonSerialized]
		private bool mCachedIsDummyAttribute;

		private AttributeCollection mAttributes = new AttributeCollection();

		[NonSerialized]
		private byte mDefaultEdgeTransparency;

		[NonSerialized]
		private DisplayFlag mDefaultDisplayFlags;

		/// <summary>
		/// Color.Empty marks "nothing cached"; RestoreCachedColors throws while it holds this
		/// value.
		/// </summary>
		[NonSerialized]
		private Color mCachedColor = Color.Empty;

		[NonSerialized]
		private byte mCachedEdgeTransparency = 255;

		[NonSerialized]
		private Color mCachedEdgeColour = Color.Empty;

		/// <summary>
		/// Separate from the EdgeTransparency property, which reads the alpha of mEdgeDisplayColor.
		/// This byte is the value that Serialize writes and that the default and cache snapshots
		/// copy.
		/// </summary>
		private byte mEdgeTransparency = byte.MaxValue;

		[NonSerialized]
		private byte mLoadedEdgeTransparency;

		[NonSerialized]
		private Color mLoadedColor;

		/// <summary>
		/// Places the body within the model; Draw combines it as ParentModel.ModelTransform *
		/// EntityTransform to reach world space.
		/// </summary>
		protected Matrix4 mEntityTransform;

		protected StruWalkerModel mParentModel;

		private Entity mParentEntity;

		protected Body mBody;

		private Material mMaterial;

		private string instanceid;

		/// <summary>
		/// These three proxies are created once in each constructor and back the interface members
		/// near the end of the class.
		/// </summary>
		[NonSerialized]
		private readonly IAttributeSet mStrumxAttributes;

		[NonSerialized]
		private readonly IContractMarkItemGeometry mGeometry;

		[NonSerialized]
		private readonly IDistinct<Guid> mDistinctProxy;

		public AttributeCollection Attributes
		{
			get
			{
				return mAttributes;
			}
			set
			{
				mAttributes = value;
			}
		}

		public bool CachedIsDummyAttribute => mCachedIsDummyAttribute;

		public object Tag
		{
			get
			{
				return mTag;
			}
			set
			{
				mTag = value;
			}
		}

		public LevelOfDetail CurrentLevelOfDetail
		{
			get
			{
				return mCurrentLevelOfDetail;
			}
			set
			{
				mCurrentLevelOfDetail = value;
			}
		}

		public Color InitialColor => mInitialColor;

		public byte DefaultEdgeTransparency => mDefaultEdgeTransparency;

		public byte LoadedEdgeTransparency => mLoadedEdgeTransparency;

		public Color LoadedColor => mLoadedColor;

		public Color DisplayColor
		{
			get
			{
				// The getter always reports an opaque colour. The setter keeps the current alpha,
				// so changing colour never changes transparency. Example: with Transparency 128,
				// setting red stores (128, red), and the getter returns (255, red).
				return Color.FromArgb(255, mDisplayColor);
			}
			set
			{
				mDisplayColor = Color.FromArgb(mDisplayColor.A, value);
			}
		}

		public Color EdgeDisplayColor
		{
			get
			{
				return Color.FromArgb(255, mEdgeDisplayColor);
			}
			set
			{
				mEdgeDisplayColor = Color.FromArgb(mEdgeDisplayColor.A, value);
			}
		}

		/// <summary>
		/// Face transparency is the alpha of mDisplayColor; Draw treats 0 as "no faces".
		/// </summary>
		public byte Transparency
		{
			get
			{
				return mDisplayColor.A;
			}
			set
			{
				mDisplayColor = Color.FromArgb(value, mDisplayColor);
			}
		}

		public byte EdgeTransparency
		{
			get
			{
				return mEdgeDisplayColor.A;
			}
			set
			{
				mEdgeDisplayColor = Color.FromArgb(value, mEdgeDisplayColor);
			}
		}

		public Matrix4 EntityTransform => mEntityTransform;

		public Entity ParentEntity
		{
			get
			{
				return mParentEntity;
			}
			set
			{
				mParentEntity = value;
			}
		}

		public DisplayFlag DisplayFlags
		{
			get
			{
				return mDisplayFlags;
			}
			set
			{
				mDisplayFlags = value;
			}
		}

		public Material Material
		{
			get
			{
				return mMaterial;
			}
			set
			{
				mMaterial = value;
			}
		}

		public Body Body => mBody;

		public Box BoundingBox => mBoundingBox;

		public Box WorldBoundingBox => mWorldBoundingBox;

		public Vector3 WorldCentre => mWorldCentre;

		public bool Selected
		{
			get
			{
				return (DisplayFlags & DisplayFlag.Selected) > 0;
			}
			set
			{
				if (value)
				{
					mDisplayFlags |= DisplayFlag.Selected;
				}
				else
				{
					mDisplayFlags &= ~DisplayFlag.Selected;
				}
			}
		}

		public bool ShowEdges
		{
			get
			{
				return (DisplayFlags & DisplayFlag.ShowEdges) > 0;
			}
			set
			{
				if (value)
				{
					mDisplayFlags |= DisplayFlag.ShowEdges;
				}
				else
				{
					mDisplayFlags &= ~DisplayFlag.ShowEdges;
				}
			}
		}

		public bool ShowFaces
		{
			get
			{
				return (DisplayFlags & DisplayFlag.ShowFaces) > 0;
			}
			set
			{
				if (value)
				{
					mDisplayFlags |= DisplayFlag.ShowFaces;
				}
				else
				{
					mDisplayFlags &= ~DisplayFlag.ShowFaces;
				}
			}
		}

		public bool Hidden
		{
			get
			{
				// Hidden when neither edges nor faces are enabled, or when faces are at most 5
				// alpha and edges are below 5. For example, Transparency 3 with EdgeTransparency
				// 200 is still visible.
				if ((DisplayFlags & (DisplayFlag.ShowEdges | DisplayFlag.ShowFaces)) == 0)
				{
					return true;
				}
				if (Transparency <= 5)
				{
					return EdgeTransparency < 5;
				}
				return false;
			}
		}

		public bool Textured
		{
			get
			{
				return (DisplayFlags & DisplayFlag.Textured) > 0;
			}
			set
			{
				if (value)
				{
					mDisplayFlags |= DisplayFlag.Textured;
				}
				else
				{
					mDisplayFlags &= ~DisplayFlag.Textured;
				}
			}
		}

		public bool Highlighted
		{
			get
			{
				return (DisplayFlags & DisplayFlag.Highlighted) > 0;
			}
			set
			{
				if (value)
				{
					mDisplayFlags |= DisplayFlag.Highlighted;
				}
				else
				{
					mDisplayFlags &= ~DisplayFlag.Highlighted;
				}
			}
		}

		public StruWalkerModel ParentModel => mParentModel;

		public Assembly ParentAssembly
		{
			get
			{
				return mParentAssembly;
			}
			set
			{
				mParentAssembly = value;
			}
		}

		/// <summary>
		/// Walks up ParentAssembly links to the outermost assembly; returns null when the entity
		/// has no parent assembly.
		/// </summary>
		public Assembly TopLevelAssembly
		{
			get
			{
				Assembly assembly = mParentAssembly;
				if (assembly != null)
				{
					while (assembly.ParentAssembly != null)
					{
						assembly = assembly.ParentAssembly;
					}
				}
				return assembly;
			}
		}

		public virtual ElementType Type => ElementType.Entity;

		public string InstanceID => instanceid;

		int IOctreeItem.OctreeCounter { get; set; }

		public Entity(StruWalkerModel parent, Body body, Matrix4 worldTransform)
		{
			mBody = body;
			mEntityTransform = worldTransform;
			mParentModel = parent;
			CalculateBoundingBox();
			Vector3 value = default(Vector3);
			// If the body carries a CentreOfGravity, it is transformed by the entity transform and
			// written back onto the body.
			if (mBody.GetAttribute<Vector3>("CentreOfGravity", out value))
			{
				mBody.SetAttribute("CentreOfGravity", mEntityTransform * value);
			}
			SetAttribute("Model", parent.Name);
			mStrumxAttributes = AttributeSet.Proxy(Attributes);
			mGeometry = ContractMarkItemGeometry.Proxy(this);
			mDistinctProxy = Distinct.NewProxy(Guid.NewGuid());
			instanceid = mDistinctProxy.ID.ToString();
		}

		public Entity(StruWalkerModel parent, Body body, Matrix4 worldTransform, Color initialColour)
			: this(parent, body, worldTransform)
		{
			SetInitialColor(initialColour);
			SetAttribute("Model", parent.Name);
		}

		/// <summary>
		/// Leaves the body and transform unset; Deserialize must supply them and compute the bounds
		/// before the entity is drawn.
		/// </summary>
		internal Entity(StruWalkerModel parent)
		{
			mParentModel = parent;
			SetAttribute("Model", parent.Name);
			mStrumxAttributes = AttributeSet.Proxy(Attributes);
			mGeometry = ContractMarkItemGeometry.Proxy(this);
			mDistinctProxy = Distinct.NewProxy(Guid.NewGuid());
			instanceid = mDistinctProxy.ID.ToString();
		}

		/// <summary>
		/// Chooses the solid for the current draw mode. In Quick mode with solids already
		/// generated, the choice follows the level of detail, and Lowest returns null so the entity
		/// is skipped. In Quick mode while solids still need generating, the low-detail solid is
		/// used. FullDetail and Screenshot always use high detail. Any other mode returns null.
		/// </summary>
		private RenderableSolid GetDrawSolid()
		{
			if (!mBody.RenderSolidsNeedGenerating && Render.CurrentDrawMode == Render.DrawMode.Quick)
			{
				switch (mCurrentLevelOfDetail)
				{
				case LevelOfDetail.High:
					return mBody.GetHighDetailSolid();
				case LevelOfDetail.Medium:
					return mBody.GetMediumDetailSolid();
				case LevelOfDetail.Low:
					return mBody.GetLowDetailSolid();
				default:
					return null;
				}
			}
			if (mBody.RenderSolidsNeedGenerating && Render.CurrentDrawMode == Render.DrawMode.Quick)
			{
				return mBody.GetLowDetailSolid();
			}
			if (Render.CurrentDrawMode == Render.DrawMode.FullDetail || Render.CurrentDrawMode == Render.DrawMode.Screenshot)
			{
				return mBody.GetHighDetailSolid();
			}
			return null;
		}

		public void Draw()
		{
			RenderableSolid drawSolid = GetDrawSolid();
			if (drawSolid == null)
			{
				return;
			}
			Color empty;
			Material material = null;
			bool flag = false;
			// The face colour stays Color.Empty when faces are off or fully transparent; otherwise
			// a material is applied.
			if (ShowFaces)
			{
				if (Transparency == 0)
				{
					empty = Color.Empty;
				}
				else
				{
					material = (Material ?? Controls.Material.DefaultMaterial);
					// Without colour blending, and outside lite mode, faces are white whatever
					// their selection or display colour.
					if (!material.BlendTextureWithColor && !Render.LiteMode)
					{
						empty = Color.White;
					}
					else if (Selected)
					{
						empty = mParentModel.ParentDocument.HighlightColor;
					}
					else
					{
						empty = DisplayColor;
					}
					// The alpha is reapplied here because DisplayColor and HighlightColor carry no
					// entity transparency.
					empty = Color.FromArgb(Transparency, empty);
					if (Render.LiteMode)
					{
						material = Controls.Material.DefaultMaterial;
						// This sets Shininess on the DefaultMaterial object itself, not on a copy
						// made here.
						material.Shininess = 128;
					}
					Render.Impl.ApplyMaterial(material.Texture, material.TextureScale, null, material.SpecularColor, material.Shininess);
					// Records that ApplyMaterial ran, so UnApplyMaterial is called only in that
					// case.
					flag = true;
				}
			}
			else
			{
				empty = Color.Empty;
			}

			Color edgeColour;

            if (ShowEdges || Highlighted)
            {
                // A highlighted entity draws edges fully opaque even when EdgeTransparency is 0,
                // and draws them even when ShowEdges is off.
                byte b = Highlighted ? byte.MaxValue : EdgeTransparency;
                if (b == 0)
                {
                    edgeColour = Color.Empty;
                }
                else
                {
                    edgeColour = mEdgeDisplayColor;
                    if (Selected || Highlighted)
                    {
                        edgeColour = mParentModel.ParentDocument.HighlightColor;
                        // Selected or highlighted edges use the document highlight colour at width
                        // 2; other edges use width 1.
                        Render.Impl.SetLineWidth(2f);
                    }
                    else
                    {
                        Render.Impl.SetLineWidth(1f);
                    }
                    edgeColour = Color.FromArgb(b, edgeColour);
				}
			}
			else
			{
				edgeColour = Color.Empty;
			}
			Matrix4 transform = ParentModel.ModelTransform * EntityTransform;
			drawSolid.Draw(transform, empty, edgeColour);
			if (flag)
			{
				Render.Impl.UnApplyMaterial();
			}
		}

		public void DrawShadowVolumes(View3DControl view3DControl, StencilShadowMethod method, Vector3 extrusionVector)
		{
			// Shadow volumes always use the medium-detail solid, whatever the current level of
			// detail. DepthFail additionally sets a shadow Z offset at the world centre.
			if (ShowFaces)
			{
				if (method == StencilShadowMethod.DepthFail)
				{
					Render.Impl.SetZOffset(RenderConst.ZOffset.Shadow, WorldCentre);
				}
				mBody.GetMediumDetailSolid().DrawShadowVolumes(mParentModel.ModelTransform * EntityTransform, method, extrusionVector);
			}
		}

		public void CalculateLevelOfDetail(View3DControl view3DControl)
		{
			// The on-screen pixel estimate of the world box picks the detail level. Example: 25
			// pixels gives Low, and 80 gives High, because each bound is exclusive.
			double numVisiblePixels = Render.Impl.Camera.GetNumVisiblePixels(WorldBoundingBox);
			if (numVisiblePixels < 10.0)
			{
				mCurrentLevelOfDetail = LevelOfDetail.Lowest;
			}
			else if (numVisiblePixels < 40.0)
			{
				mCurrentLevelOfDetail = LevelOfDetail.Low;
			}
			else if (numVisiblePixels < 80.0)
			{
				mCurrentLevelOfDetail = LevelOfDetail.Medium;
			}
			else
			{
				mCurrentLevelOfDetail = LevelOfDetail.High;
			}
		}

		/// <summary>
		/// The local box comes from the body under the entity transform, and the world box is then
		/// derived from it. Both must be refreshed whenever mEntityTransform changes.
		/// </summary>
		protected void CalculateBoundingBox()
		{
			mBoundingBox = mBody.GetBoundingBox(mEntityTransform);
			UpdateWorldBoundingBox();
		}

		public void UpdateWorldBoundingBox()
		{
			mWorldBoundingBox = mBoundingBox.GetTransformedBox(ParentModel.ModelTransform);
			mWorldCentre = mWorldBoundingBox.Centre;
		}

		public void PreCacheConstAttributes()
		{
			// True only if the body has an IsDummy attribute and its value is true.
			mCachedIsDummyAttribute = Body.GetAttribute<bool>("IsDummy", out bool value) && value;
		}

		/// <summary>
		/// Looks on this entity first, then its body, then repeats the same search on each parent
		/// entity in turn. Returns false, with value left as the last failed lookup set it, when
		/// nothing in the chain has the attribute.
		/// </summary>
		public bool GetAttributeRecursive<T>(AttributeDefinition attribute, out T value)
		{
			if (mAttributes.TryGetValue(attribute, out value))
			{
				return true;
			}
			if (mBody.Attributes.TryGetValue(attribute, out value))
			{
				return true;
			}
			return ParentEntity != null && ParentEntity.GetAttributeRecursive(attribute, out value);
		}

		public virtual bool GetAttribute<T>(string attributeKey, out T value)
		{
			// Checks only the entity's own attributes, unlike the AttributeDefinition overload
			// below, which also falls back to the body.
			return mAttributes.TryGetValue(mParentModel.GetAttributeDefinition(attributeKey), out value);
		}

		public virtual bool GetAttribute(AttributeDefinition definition, out object value)
		{
			if (mAttributes.TryGetValue(definition, out value))
			{
				return true;
			}
			return mBody.Attributes.TryGetValue(definition, out value);
		}

		public void SetAttribute<T>(string attributeKey, T value)
		{
			mAttributes[mParentModel.GetAttributeDefinition(attributeKey)] = value;
		}

		public void RemoveAttribute(string attributeKey)
		{
			mAttributes.Remove(mParentModel.GetAttributeDefinition(attributeKey));
		}

		/// <summary>
		/// Each level scans every entity in the model for a matching ParentEntity, so the cost
		/// grows with model size times the depth of the tree.
		/// </summary>
		public IEnumerable<Entity> GetChildEntities(bool recursive)
		{
			foreach (Entity entity in mParentModel.Entities)
			{
				if (entity.ParentEntity == this)
				{
					yield return entity;
					if (recursive)
					{
						foreach (Entity childEntity in entity.GetChildEntities(recursive: true))
						{
							yield return childEntity;
						}
					}
				}
			}
		}

		/// <summary>
		/// Any parent entity delegates upward, so only the root entity's assembly is considered.
		/// Non-recursive calls return that assembly or null; recursive calls ask the assembly for
		/// its own parent assembly.
		/// </summary>
		public Assembly GetParentAssembly(bool recursive)
		{
			if (mParentEntity != null)
			{
				return mParentEntity.GetParentAssembly(recursive);
			}
			if (!recursive)
			{
				if (mParentAssembly != null)
				{
					return mParentAssembly;
				}
				return null;
			}
			if (mParentAssembly != null)
			{
				return mParentAssembly.GetParentAssembly(recursive: true);
			}
			return null;
		}

		internal void SetInitialColor(Color color)
		{
			mInitialColor = color;
			// This goes through the DisplayColor setter, so the face colour keeps its existing
			// alpha. The edge colour, by contrast, takes the colour's own alpha.
			DisplayColor = color;
			mEdgeInitialColor = color;
			mEdgeDisplayColor = color;
			mLoadedEdgeTransparency = byte.MaxValue;
			mLoadedColor = mInitialColor;
		}

		/// <summary>
		/// Reads fields in exactly the order Serialize writes them. Fields added in later file
		/// versions are read only when DocumentFileVersion is high enough.
		/// </summary>
		internal virtual void Deserialize(BinaryReader reader, List<Body> bodiesList)
		{
			mEntityTransform = Matrix4SerialisationHelper.ReadMatrix4Single(reader);
			mDisplayFlags = (DisplayFlag)reader.ReadByte();
			mDefaultDisplayFlags = mDisplayFlags;
			mDisplayColor = Color.FromArgb(reader.ReadInt32());
			mInitialColor = Color.FromArgb(reader.ReadInt32());
			// The material index is stored as a short, matching the cast in Serialize.
			int index = reader.ReadInt16();
			mMaterial = mParentModel.GetMaterialFromIndexSafe(index);
			int index2 = reader.ReadInt32();
			// The parent is resolved by index into mParentModel.Entities, so that list must
			// already contain the parent when this entity is read.
			if (index2 != -1)
			{
				mParentEntity = mParentModel.Entities[index2];
			}
			int index3 = reader.ReadInt32();
			mBody = bodiesList[index3];
			mAttributes.Clear();
			mAttributes.Deserialize(reader, mParentModel);
			SetAttribute("Model", mParentModel.Name);
			// Files older than version 15 carry no edge colours, so the document's EdgeColor is
			// used. Newer files overwrite it below.
			mEdgeDisplayColor = mParentModel.ParentDocument.EdgeColor;
			mEdgeInitialColor = mParentModel.ParentDocument.EdgeColor;
			if (mParentModel.ParentDocument.DocumentFileVersion > 2)
			{
				mEdgeTransparency = reader.ReadByte();
				if (mParentModel.ParentDocument.DocumentFileVersion > 7)
				{
					instanceid = reader.ReadString();
					if (mParentModel.ParentDocument.DocumentFileVersion > 14)
					{
						mEdgeDisplayColor = Color.FromArgb(reader.ReadInt32());
						mEdgeInitialColor = Color.FromArgb(reader.ReadInt32());
					}
				}
				else
				{
					// Files from version 3 to 7 carry no instance id, so a new GUID string is
					// assigned. For version 2 and older, the id set by the constructor is kept.
					instanceid = Guid.NewGuid().ToString();
				}
			}
			// The defaults and "loaded" snapshots are taken after all fields are read, so
			// ResetDisplayToDefault returns to the file's values.
			mDefaultEdgeTransparency = mEdgeTransparency;
			CalculateBoundingBox();
			mLoadedEdgeTransparency = mEdgeTransparency;
			mLoadedColor = mDisplayColor;
			PreCacheConstAttributes();
		}

		internal virtual void Serialize(BinaryWriter writer, Dictionary<Entity, int> entitiesMap, Dictionary<Body, int> bodiesMap)
		{
			Matrix4SerialisationHelper.WriteSingle(writer, mEntityTransform);
			writer.Write((byte)mDisplayFlags);
			writer.Write(mDisplayColor.ToArgb());
			writer.Write(mInitialColor.ToArgb());
			// Writes -1 when there is no material; the parent entity and body are written as
			// indices from the supplied maps, which must contain them.
			writer.Write((short)((mMaterial == null) ? (-1) : mParentModel.Materials.IndexOf(mMaterial)));
			writer.Write((mParentEntity == null) ? (-1) : entitiesMap[mParentEntity]);
			writer.Write(bodiesMap[mBody]);
			mAttributes.Serialize(writer, mParentModel);
			if (mParentModel.ParentDocument.DocumentFileVersion > 2)
			{
				writer.Write(mEdgeTransparency);
				if (mParentModel.ParentDocument.DocumentFileVersion > 7)
				{
					// An entity without an id gets one here, and the new id is stored on the
					// entity.
					if (instanceid == null)
					{
						instanceid = Guid.NewGuid().ToString();
					}
					writer.Write(InstanceID);
					if (mParentModel.ParentDocument.DocumentFileVersion > 14)
					{
						writer.Write(mEdgeDisplayColor.ToArgb());
						writer.Write(mEdgeInitialColor.ToArgb());
					}
				}
			}
		}

		/// <summary>
		/// Sets the selection on every ancestor entity up to the root. It must only be called when
		/// a parent entity exists.
		/// </summary>
		public void ParentEntitySelected(bool selected)
		{
			mParentEntity.Selected = selected;
			if (mParentEntity.ParentEntity != null)
			{
				mParentEntity.ParentEntitySelected(selected);
			}
		}

		/// <summary>
		/// Collects the entity, its ancestor entities and, finally, the root's assembly, then
		/// reverses the list once at the root. Example: C with parent B, parent A, with A in
		/// assembly X, gives [X, A, B, C]. Items already in the passed list are reversed as well.
		/// </summary>
		public static List<object> FindAncestors(Entity entity, List<object> ancestors)
		{
			if (ancestors != null && entity != null)
			{
				ancestors.Add(entity);
				if (entity.ParentEntity != null)
				{
					FindAncestors(entity.ParentEntity, ancestors);
				}
				else if (entity.ParentAssembly != null)
				{
					ancestors.Add(entity.ParentAssembly);
					ancestors.Reverse();
				}
				else
				{
					ancestors.Reverse();
				}
			}
			return ancestors;
		}

		/// <summary>
		/// For an Entity, returns it plus all descendants. For an Assembly, returns its entities
		/// plus their descendants. Any other object or null gives an empty list.
		/// </summary>
		public static List<Entity> FindDecendants(object entityAssembly)
		{
			List<Entity> list = new List<Entity>();
			if (list != null && entityAssembly != null)
			{
				Entity entity = entityAssembly as Entity;
				Assembly assembly = entityAssembly as Assembly;
				if (entity != null)
				{
					list.Add(entity);
					list.AddRange(entity.GetChildEntities(recursive: true));
				}
				else if (assembly != null)
				{
					list.AddRange(assembly.Entities);
					list.AddRange(assembly.Entities.SelectMany((Entity entitynode) => entitynode.GetChildEntities(recursive: true)));
				}
			}
			return list;
		}

		public void SetInstanceID(string newid)
		{
			instanceid = newid;
		}

		/// <summary>
		/// Flags are only switched back on, never off. Without resetcolor, the RGB values are kept
		/// and only the alpha comes from InitialColor. With resetcolor, faces and edges both take
		/// InitialColor.
		/// </summary>
		public void ResetDisplayToDefault(bool resetcolor = false)
		{
			if ((mDefaultDisplayFlags & DisplayFlag.ShowEdges) > 0)
			{
				ShowEdges = true;
			}
			if ((mDefaultDisplayFlags & DisplayFlag.ShowFaces) > 0)
			{
				ShowFaces = true;
			}
			mEdgeTransparency = mDefaultEdgeTransparency;
			if (!resetcolor)
			{
				mDisplayColor = Color.FromArgb(InitialColor.A, mDisplayColor.R, mDisplayColor.G, mDisplayColor.B);
				mEdgeDisplayColor = Color.FromArgb(InitialColor.A, mEdgeDisplayColor.R, mEdgeDisplayColor.G, mEdgeDisplayColor.B);
			}
			else
			{
				mDisplayColor = InitialColor;
				mEdgeDisplayColor = InitialColor;
			}
		}

		public void SetDisplayDefaults()
		{
			mDefaultEdgeTransparency = mEdgeTransparency;
			mDefaultDisplayFlags = mDisplayFlags;
		}

		public void CacheColors()
		{
			mCachedColor = mDisplayColor;
			mCachedEdgeColour = mEdgeDisplayColor;
			mCachedEdgeTransparency = mEdgeTransparency;
		}

		public void RestoreCachedColors()
		{
			// The guard relies on Color.Empty being the "not cached" marker set by
			// InvalidateCachedColors.
			if (mCachedColor == Color.Empty)
			{
				throw new Exception("Entity.RestoreCachedColors - Cached colors are not valid");
			}
			mDisplayColor = mCachedColor;
			mEdgeDisplayColor = mCachedEdgeColour;
			mEdgeTransparency = mCachedEdgeTransparency;
		}

		public void InvalidateCachedColors()
		{
			mCachedColor = Color.Empty;
		}

		public bool CachedColorsValid()
		{
			return mCachedColor != Color.Empty;
		}

		public Color CachedEdgeColour
		{
			get
			{
				return mCachedEdgeColour;
			}
			set
			{
				mCachedEdgeColour = value;
			}
		}

		public IContractMarkItemGeometry Geometry => mGeometry;

		public IContractMark ContractMark => ParentAssembly;

		public IModel Model => ParentModel;

		IAttributeSet IDecorated.Attributes => mStrumxAttributes;

		/// <summary>
		/// Falls back to the assembly's model when this entity has no parent model.
		/// </summary>
		public IDocument Document => ParentModel?.ParentDocument ?? ParentAssembly?.ParentModel?.ParentDocument;

		public string Name => Attributes.GetAttributeValue<string>("Name");

		public Guid ID => mDistinctProxy.ID;

		/// <summary>
		/// These relationships are fixed through constructors and properties; the interface setters
		/// always throw.
		/// </summary>
		public bool SetContractMark(IContractMark ContractMark)
		{
			throw new NotSupportedException();
		}

		public bool SetModel(IModel Model)
		{
			throw new NotSupportedException();
		}

		public bool SetDocument(IDocument Document)
		{
			throw new NotSupportedException();
		}

		public void SetAttributes(ISet<IAttribute> Attributes)
		{
			throw new NotSupportedException();
		}

		public int CompareTo(object obj)
		{
			// Ordering and equality go through the random GUID proxy, not through display or
			// attribute state.
			return mDistinctProxy.CompareTo(obj);
		}

		public int CompareTo(IDistinct<Guid> other)
		{
			return mDistinctProxy.CompareTo(other);
		}

		public bool Equals(IDistinct<Guid> other)
		{
			return mDistinctProxy.Equals(other);
		}
	}
}
