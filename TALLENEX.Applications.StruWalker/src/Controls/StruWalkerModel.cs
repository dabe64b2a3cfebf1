using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Runtime.Serialization.Formatters.Binary;
using StrumxDocument.Interfaces;
using TALLENEX.Applications.StruWalker.Controls.Measurements;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// One model of a document: its entities and the bodies they place, the assemblies grouping
	/// them, the attribute definitions their attributes use, and what came with the model (grid,
	/// clashes, annotations, measurements, materials, drawings and CAM files). The model transform
	/// places the whole model in the document.
	/// </summary>
	public partial class StruWalkerModel : IModel
	{
		/// <summary>
		/// Where the model came from.
		/// </summary>
		public enum ModelSource
		{
			StruwalkerBswx,
			StruCadBswx,
			StruCadBsw,
			TeklaBswx,
			Camera,
			OpenCascadeIGES,
			OpenCascadeSTEP,
			BentleyIModel,
			Bocad,
			DWG,
			DXF,
			Graitec,
			IFC,
			MBS,
			SDSTwo
		}

		/// <summary>
		/// Key of the attribute that every entity and assembly carries with the model's name.
		/// </summary>
		private const string ModelAttributeKey = "Model";

		/// <summary>
		/// The file a model is kept in within a shared project.
		/// </summary>
		private const string ModelFileName = "Model.asf";

		private StruWalkerDocument mParentDocument;
		private string mName = string.Empty;
		private string mIdentifier = Guid.NewGuid().ToString();
		private ModelSource mSource;
		private Matrix3 mModelRotation = Matrix3.Identity;
		private Vector3 mModelScale = Vector3.One;
		private Vector3 mModelTranslation = Vector3.Zero;
		private List<AttributeDefinition> mAttributeDefinitions = new List<AttributeDefinition>();
		private List<Entity> mEntities = new List<Entity>();
		private List<Assembly> mAssemblies = new List<Assembly>();
		private List<Material> mMaterials = new List<Material>();
		private List<StruWalkerClash> mClashes = new List<StruWalkerClash>();
		private List<Annotation> mAnnotations = new List<Annotation>();
		private List<Measurement_Group> mMeasurementGroups = new List<Measurement_Group>();
		private List<CentreOfGravity> mCentresOfGravity = new List<CentreOfGravity>();
		private List<Entity> mVisibleEntities = new List<Entity>();
		private Grid mGrid = new Grid();
		private DrawingsContainer mDrawingsContainer = new DrawingsContainer();
		private CamFileContainer mCamFileContainer = new CamFileContainer();
		private Box mBoundingBox = new Box();
		private int mUpdateDepth;

		public StruWalkerModel()
		{
			AddAttributeDefinition(ModelAttributeKey, typeof(string));
			// The importers set file attachments on entities without defining them first.
			AddAttributeDefinition("FileAttachments", typeof(FileListAttribute));
		}

		public StruWalkerModel(ModelSource source)
			: this()
		{
			mSource = source;
		}

		#region Properties

		public StruWalkerDocument ParentDocument
		{
			get
			{
				return mParentDocument;
			}
			internal set
			{
				mParentDocument = value;
			}
		}

		public string Name
		{
			get
			{
				return mName;
			}
			set
			{
				mName = value ?? string.Empty;
			}
		}

		public string Identifier
		{
			get
			{
				return mIdentifier;
			}
			set
			{
				mIdentifier = value;
			}
		}

		public ModelSource Source
		{
			get
			{
				return mSource;
			}
			set
			{
				mSource = value;
			}
		}

		public ReadOnlyCollection<Entity> Entities => mEntities.AsReadOnly();

		public ReadOnlyCollection<Assembly> Assemblies => mAssemblies.AsReadOnly();

		public ReadOnlyCollection<AttributeDefinition> AttributeDefinitions => mAttributeDefinitions.AsReadOnly();

		public List<Material> Materials => mMaterials;

		public List<StruWalkerClash> Clashes => mClashes;

		public List<Annotation> Annotations => mAnnotations;

		public List<Measurement_Group> MeasurementGroups => mMeasurementGroups;

		public List<CentreOfGravity> CentresOfGravity => mCentresOfGravity;

		/// <summary>
		/// The entities drawn by the last draw: those not hidden.
		/// </summary>
		public List<Entity> VisibleEntities => mVisibleEntities;

		public Grid Grid
		{
			get
			{
				return mGrid;
			}
			set
			{
				mGrid = value;
			}
		}

		public DrawingsContainer DrawingsContainer
		{
			get
			{
				return mDrawingsContainer;
			}
			set
			{
				mDrawingsContainer = value;
			}
		}

		public CamFileContainer CamFileContainer
		{
			get
			{
				return mCamFileContainer;
			}
			set
			{
				mCamFileContainer = value;
			}
		}

		public Matrix3 ModelRotation
		{
			get
			{
				return mModelRotation;
			}
			set
			{
				mModelRotation = value;
				OnModelTransformChanged();
			}
		}

		public Vector3 ModelScale
		{
			get
			{
				return mModelScale;
			}
			set
			{
				mModelScale = value;
				OnModelTransformChanged();
			}
		}

		public Vector3 ModelTranslation
		{
			get
			{
				return mModelTranslation;
			}
			set
			{
				mModelTranslation = value;
				OnModelTransformChanged();
			}
		}

		/// <summary>
		/// Rotation, scale and translation as one matrix; setting it splits the matrix into the
		/// three.
		/// </summary>
		public Matrix4 ModelTransform
		{
			get
			{
				return Matrix4.ComposeMatrix(mModelRotation, mModelScale, mModelTranslation);
			}
			set
			{
				value.DecomposeMatrix(out mModelRotation, out mModelScale, out mModelTranslation);
				OnModelTransformChanged();
			}
		}

		/// <summary>
		/// The box round the entities, in the model's own coordinates.
		/// </summary>
		public Box BoundingBox => mBoundingBox;

		#endregion

		#region Attribute definitions

		public AttributeDefinition GetAttributeDefinition(string key)
		{
			return mAttributeDefinitions.FirstOrDefault(definition => definition.Key == key);
		}

		public AttributeDefinition GetAttributeDefinitionByName(string name)
		{
			return mAttributeDefinitions.FirstOrDefault(definition => definition.Name == name);
		}

		/// <summary>
		/// Adds a definition named by its key, or gives the one the key already names.
		/// </summary>
		public AttributeDefinition AddAttributeDefinition(string key, Type dataType)
		{
			return InsertAttributeDefinition(mAttributeDefinitions.Count, key, dataType, true);
		}

		/// <summary>
		/// As AddAttributeDefinition, placing a new definition at the index (or last, when the index
		/// is past the end).
		/// </summary>
		public AttributeDefinition InsertAttributeDefinition(int index, string key, Type dataType, bool visibleInToolTip)
		{
			AttributeDefinition definition = GetAttributeDefinition(key);
			if (definition == null)
			{
				definition = new AttributeDefinition();
				definition.Key = key;
				definition.Name = key;
				definition.DataType = dataType;
				definition.VisibleInToolTip = visibleInToolTip;
				mAttributeDefinitions.Insert(Math.Max(0, Math.Min(index, mAttributeDefinitions.Count)), definition);
			}
			return definition;
		}

		/// <summary>
		/// A user's own attribute: it has a name and no key.
		/// </summary>
		public AttributeDefinition AddUserAttributeDefinition(string name, Type dataType)
		{
			AttributeDefinition definition = new AttributeDefinition();
			definition.Name = name;
			definition.DataType = dataType;
			mAttributeDefinitions.Add(definition);
			return definition;
		}

		public void MoveAttributeDefinition(int fromIndex, int toIndex)
		{
			AttributeDefinition definition = mAttributeDefinitions[fromIndex];
			mAttributeDefinitions.RemoveAt(fromIndex);
			mAttributeDefinitions.Insert(toIndex, definition);
		}

		/// <summary>
		/// Removes the definition and every value given under it.
		/// </summary>
		public void DeleteAttributeDefinition(AttributeDefinition definition)
		{
			foreach (Entity entity in mEntities)
			{
				entity.Attributes.Remove(definition);
				if (entity.Body != null)
				{
					entity.Body.Attributes.Remove(definition);
				}
			}
			foreach (Assembly assembly in mAssemblies)
			{
				assembly.Attributes.Remove(definition);
			}
			mAttributeDefinitions.Remove(definition);
		}

		#endregion

		#region Entities and assemblies

		public void AddEntity(Entity entity)
		{
			mEntities.Add(entity);
			if (mUpdateDepth == 0)
			{
				entity.UpdateWorldBoundingBox();
				Box box = mBoundingBox;
				box.Expand(entity.BoundingBox);
				mBoundingBox = box;
				OnBoundingBoxChanged();
			}
		}

		/// <summary>
		/// Removes the entities from the model and their assemblies; their children lose them as
		/// parent.
		/// </summary>
		public void RemoveEntities(IEnumerable<Entity> entities)
		{
			HashSet<Entity> removed = new HashSet<Entity>(entities);
			if (removed.Count == 0)
			{
				return;
			}
			mEntities.RemoveAll(entity => removed.Contains(entity));
			mVisibleEntities.RemoveAll(entity => removed.Contains(entity));
			foreach (Assembly assembly in mAssemblies)
			{
				assembly.RemoveEntities(entity => removed.Contains(entity));
			}
			foreach (Entity entity in mEntities)
			{
				if (entity.ParentEntity != null && removed.Contains(entity.ParentEntity))
				{
					entity.ParentEntity = null;
				}
			}
			UpdateBoundingBox();
		}

		public void AddAssembly(Assembly assembly)
		{
			mAssemblies.Add(assembly);
		}

		public void RemoveEntity(Entity entity)
		{
			RemoveEntities(new[] { entity });
		}

		/// <summary>
		/// Removes the assembly; its entities and child assemblies stay in the model without it.
		/// </summary>
		public void RemoveAssembly(Assembly assembly)
		{
			if (mAssemblies.Remove(assembly))
			{
				assembly.RemoveEntities(entity => true);
				foreach (Assembly child in mAssemblies.Where(other => other.ParentAssembly == assembly))
				{
					child.ParentAssembly = null;
				}
			}
		}

		public IEnumerable<Entity> GetSelectedEntities()
		{
			return mEntities.Where(entity => entity.Selected);
		}

		public IEnumerable<Entity> GetVisibleEntities()
		{
			return mEntities.Where(entity => !entity.Hidden);
		}

		/// <summary>
		/// Assemblies holding entities that are all selected.
		/// </summary>
		public IEnumerable<Assembly> GetSelectedAssemblies()
		{
			return mAssemblies.Where(assembly => assembly.Entities.Count > 0 && assembly.Selected);
		}

		/// <summary>
		/// Each body once, in the order of its first entity.
		/// </summary>
		public IEnumerable<Body> GetBodies()
		{
			return mEntities.Select(entity => entity.Body).Where(body => body != null).Distinct();
		}

		public IEnumerable<Body> GetSelectedBodies()
		{
			return GetSelectedEntities().Select(entity => entity.Body).Where(body => body != null).Distinct();
		}

		public Material GetMaterialFromIndexSafe(int index)
		{
			return index >= 0 && index < mMaterials.Count ? mMaterials[index] : null;
		}

		public bool ModelContainsDrawings()
		{
			return !mDrawingsContainer.IsEmpty;
		}

		public bool ModelContainsCamFiles()
		{
			return !mCamFileContainer.IsEmpty;
		}

		/// <summary>
		/// Empties the drawings container and removes every reference to a drawing.
		/// </summary>
		public void RemoveDrawingsFromModel()
		{
			mDrawingsContainer.EmptyContainer();
			RemoveAttributeEverywhere("Drawing");
			RemoveAttributeEverywhere("ShaftDrawing");
		}

		/// <summary>
		/// Empties the CAM file container and removes every reference to a CAM file.
		/// </summary>
		public void RemoveCamFilesFromModel()
		{
			mCamFileContainer.EmptyContainer();
			RemoveAttributeEverywhere("CamFile");
		}

		private void RemoveAttributeEverywhere(string key)
		{
			AttributeDefinition definition = GetAttributeDefinition(key);
			if (definition == null)
			{
				return;
			}
			foreach (Entity entity in mEntities)
			{
				entity.Attributes.Remove(definition);
				if (entity.Body != null)
				{
					entity.Body.Attributes.Remove(definition);
				}
			}
			foreach (Assembly assembly in mAssemblies)
			{
				assembly.Attributes.Remove(definition);
			}
		}

		/// <summary>
		/// Packs the bodies' solids again when the model moves into a document of another file
		/// version.
		/// </summary>
		public void UpdateCompressedSolids(byte fromVersion, byte toVersion)
		{
			foreach (Body body in GetBodies())
			{
				body.UpdateCompressedSolid(fromVersion, toVersion);
			}
		}

		/// <summary>
		/// Holds back the bounding box updates of AddEntity until the matching EndModelUpdate.
		/// </summary>
		public void BeginModelUpdate()
		{
			mUpdateDepth++;
		}

		public void EndModelUpdate()
		{
			if (mUpdateDepth > 0 && --mUpdateDepth == 0)
			{
				UpdateBoundingBox();
			}
		}

		#endregion

		#region Bounding box

		private void OnModelTransformChanged()
		{
			UpdateBoundingBox();
		}

		/// <summary>
		/// Recalculates every entity's world box and the model's box round the entities.
		/// </summary>
		internal void UpdateBoundingBox()
		{
			Box box = new Box();
			foreach (Entity entity in mEntities)
			{
				if (entity.Body != null)
				{
					entity.UpdateWorldBoundingBox();
					box.Expand(entity.BoundingBox);
				}
			}
			mBoundingBox = box;
			OnBoundingBoxChanged();
		}

		private void OnBoundingBoxChanged()
		{
			if (mParentDocument != null)
			{
				mParentDocument.OnModelBoundingBoxChanged();
			}
		}

		#endregion

		#region Drawing and picking

		/// <summary>
		/// Draws the entities that are not hidden: the opaque ones, or the see-through ones.
		/// </summary>
		internal void DrawEntities(View3DControl view3DControl, bool transparent)
		{
			foreach (Entity entity in mVisibleEntities)
			{
				bool isTransparent = entity.Transparency < byte.MaxValue || entity.EdgeTransparency < byte.MaxValue;
				if (isTransparent == transparent)
				{
					entity.CalculateLevelOfDetail(view3DControl);
					entity.Draw();
				}
			}
		}

		internal void UpdateVisibleEntities()
		{
			mVisibleEntities.Clear();
			mVisibleEntities.AddRange(GetVisibleEntities());
		}

		/// <summary>
		/// Draws each entity that is not hidden under its index, for picking.
		/// </summary>
		internal void PickDraw()
		{
			for (int i = 0; i < mEntities.Count; i++)
			{
				if (!mEntities[i].Hidden)
				{
					Render.Impl.PushName((uint)i);
					mEntities[i].Draw();
					Render.Impl.PopName();
				}
			}
		}

		/// <summary>
		/// As PickDraw, for the measuring tool.
		/// </summary>
		public void PickDraw_Measurements(System.Windows.Forms.Control owner)
		{
			PickDraw();
		}

		/// <summary>
		/// Finds the nearest entity in a pick result made by PickDraw, with the world point picked
		/// on it.
		/// </summary>
		public bool GetPickedEntity(PickResult pickResult, out Vector3 pickPosition, out Entity entity, out int entityIndex)
		{
			pickPosition = Vector3.Zero;
			entity = null;
			entityIndex = pickResult != null ? pickResult.GetMinDepthChild() : -1;
			if (entityIndex < 0 || entityIndex >= mEntities.Count)
			{
				entityIndex = -1;
				return false;
			}
			entity = mEntities[entityIndex];
			if (Render.HasImpl() && Render.Impl.Camera != null)
			{
				pickPosition = Render.Impl.Camera.GetWorldPickPosition(pickResult.Children[entityIndex].MinDepth);
			}
			return true;
		}

		/// <summary>
		/// Every entity hit in a pick result made by PickDraw.
		/// </summary>
		internal IEnumerable<Entity> GetPickedEntities(PickResult pickResult)
		{
			foreach (int index in pickResult.Children.Keys)
			{
				if (index >= 0 && index < mEntities.Count)
				{
					yield return mEntities[index];
				}
			}
		}

		#endregion

		#region Serialisation

		/// <summary>
		/// Writes the model in the document file layout of the parent document's version.
		/// </summary>
		internal void Serialize(BinaryWriter writer)
		{
			SerializeHeader(writer);
			SerializeContent(writer);
		}

		/// <summary>
		/// Writes what a shared project's file holds of the model: its name, identifier, source,
		/// placement and attribute definitions.
		/// </summary>
		internal void SerializeHeader(BinaryWriter writer)
		{
			writer.Write(mName);
			writer.Write(mIdentifier ?? string.Empty);
			writer.Write((int)mSource);
			WriteMatrix3(writer, mModelRotation);
			Vector3SerialisationHelper.WriteDouble(writer, mModelScale);
			Vector3SerialisationHelper.WriteDouble(writer, mModelTranslation);

			writer.Write(mAttributeDefinitions.Count);
			foreach (AttributeDefinition definition in mAttributeDefinitions)
			{
				writer.Write(definition.Key != null);
				if (definition.Key != null)
				{
					writer.Write(definition.Key);
				}
				writer.Write(definition.Name ?? string.Empty);
				writer.Write(definition.DataType.AssemblyQualifiedName);
				writer.Write(definition.VisibleInToolTip);
				writer.Write(definition.PropagateToChildren);
			}
		}

		private void SerializeContent(BinaryWriter writer)
		{
			writer.Write(mMaterials.Count);
			foreach (Material material in mMaterials)
			{
				material.Serialize(writer);
			}

			List<Body> bodies = GetBodies().ToList();
			Dictionary<Body, int> bodiesMap = new Dictionary<Body, int>();
			writer.Write(bodies.Count);
			for (int i = 0; i < bodies.Count; i++)
			{
				bodiesMap.Add(bodies[i], i);
				bodies[i].Serialize(writer);
			}

			Dictionary<Entity, int> entitiesMap = new Dictionary<Entity, int>();
			for (int i = 0; i < mEntities.Count; i++)
			{
				entitiesMap.Add(mEntities[i], i);
			}
			// The kinds of the elements come first, so that all of them can be made before any is
			// read: they name their parents by index.
			writer.Write(mEntities.Count);
			foreach (Entity entity in mEntities)
			{
				writer.Write((short)entity.Type);
			}
			foreach (Entity entity in mEntities)
			{
				entity.Serialize(writer, entitiesMap, bodiesMap);
			}
			WriteWeldData(writer);

			Dictionary<Assembly, int> assembliesMap = new Dictionary<Assembly, int>();
			for (int i = 0; i < mAssemblies.Count; i++)
			{
				assembliesMap.Add(mAssemblies[i], i);
			}
			writer.Write(mAssemblies.Count);
			foreach (Assembly assembly in mAssemblies)
			{
				assembly.Serialize(writer, entitiesMap, assembliesMap);
			}

			BinaryFormatter formatter = new BinaryFormatter();
			formatter.Serialize(writer.BaseStream, mGrid);

			writer.Write(mClashes.Count);
			foreach (StruWalkerClash clash in mClashes)
			{
				clash.Serialize(writer);
			}

			writer.Write(mAnnotations.Count);
			foreach (Annotation annotation in mAnnotations)
			{
				annotation.Serialize(writer, entitiesMap, mParentDocument.DocumentFileVersion);
			}

			writer.Write(mMeasurementGroups.Count);
			foreach (Measurement_Group group in mMeasurementGroups)
			{
				group.Serialize(writer);
			}

			mDrawingsContainer.Serialize(writer);
			mCamFileContainer.Serialize(writer);
			WriteProfiles(writer);
		}

		/// <summary>
		/// Reads what Serialize wrote. The model must already belong to the document being read, so
		/// that its file version is known.
		/// </summary>
		internal void Deserialize(BinaryReader reader)
		{
			DeserializeHeader(reader);
			DeserializeContent(reader);
		}

		internal void DeserializeHeader(BinaryReader reader)
		{
			mName = reader.ReadString();
			mIdentifier = reader.ReadString();
			mSource = (ModelSource)reader.ReadInt32();
			mModelRotation = ReadMatrix3(reader);
			mModelScale = Vector3SerialisationHelper.ReadVector3Double(reader);
			mModelTranslation = Vector3SerialisationHelper.ReadVector3Double(reader);

			mAttributeDefinitions.Clear();
			int definitionCount = reader.ReadInt32();
			for (int i = 0; i < definitionCount; i++)
			{
				AttributeDefinition definition = new AttributeDefinition();
				definition.Key = reader.ReadBoolean() ? reader.ReadString() : null;
				definition.Name = reader.ReadString();
				definition.DataType = FindType(reader.ReadString());
				definition.VisibleInToolTip = reader.ReadBoolean();
				definition.PropagateToChildren = reader.ReadBoolean();
				mAttributeDefinitions.Add(definition);
			}
		}

		private void DeserializeContent(BinaryReader reader)
		{
			byte fileVersion = mParentDocument.DocumentFileVersion;
			mMaterials.Clear();
			int materialCount = reader.ReadInt32();
			for (int i = 0; i < materialCount; i++)
			{
				Material material = new Material();
				material.Deserialize(reader);
				mMaterials.Add(material);
			}

			List<Body> bodies = new List<Body>();
			int bodyCount = reader.ReadInt32();
			for (int i = 0; i < bodyCount; i++)
			{
				Body body = new Body(this);
				body.Deserialize(reader);
				bodies.Add(body);
			}

			// Entities name their parents by index, so all of them exist before any is read.
			mEntities.Clear();
			int entityCount = reader.ReadInt32();
			for (int i = 0; i < entityCount; i++)
			{
				Entity.ElementType type = (Entity.ElementType)reader.ReadInt16();
				Entity element = null;
				if (type == Entity.ElementType.Entity)
				{
					element = new Entity(this);
				}
				else
				{
					CreateElement(type, ref element);
				}
				if (element == null)
				{
					throw new InvalidDataException(string.Format("Elements of type {0} cannot be read", type));
				}
				mEntities.Add(element);
			}
			foreach (Entity entity in mEntities)
			{
				entity.Deserialize(reader, bodies);
			}
			ReadWeldData(reader);

			// Assemblies name their parents by index too.
			mAssemblies.Clear();
			int assemblyCount = reader.ReadInt32();
			for (int i = 0; i < assemblyCount; i++)
			{
				mAssemblies.Add(new Assembly(this));
			}
			foreach (Assembly assembly in mAssemblies)
			{
				assembly.Deserialize(reader);
			}

			BinaryFormatter formatter = new BinaryFormatter();
			mGrid = (Grid)formatter.Deserialize(reader.BaseStream);

			mClashes.Clear();
			int clashCount = reader.ReadInt32();
			for (int i = 0; i < clashCount; i++)
			{
				mClashes.Add(StruWalkerClash.Deserialize(reader));
			}

			mAnnotations.Clear();
			int annotationCount = reader.ReadInt32();
			for (int i = 0; i < annotationCount; i++)
			{
				Annotation annotation = new Annotation();
				annotation.Deserialize(reader, mEntities, fileVersion);
				mAnnotations.Add(annotation);
			}

			mMeasurementGroups.Clear();
			int groupCount = reader.ReadInt32();
			for (int i = 0; i < groupCount; i++)
			{
				Measurement_Group group = new Measurement_Group();
				group.Deserialize(reader);
				mMeasurementGroups.Add(group);
			}

			mDrawingsContainer.Deserialize(reader);
			mCamFileContainer.Deserialize(reader);
			ReadProfiles(reader);

			UpdateBoundingBox();
		}

		/// <summary>
		/// The attribute definitions; setting them replaces the model's own.
		/// </summary>
		public List<AttributeDefinition> SetAttributeDefinitions
		{
			get
			{
				return new List<AttributeDefinition>(mAttributeDefinitions);
			}
			set
			{
				mAttributeDefinitions = new List<AttributeDefinition>(value);
			}
		}

		/// <summary>
		/// Writes the model to Model.asf in its shared project folder, GZip compressed when asked.
		/// </summary>
		public void SerializeToFolder(string folder, bool compress)
		{
			Directory.CreateDirectory(folder);
			StruWalkerDocument.WriteFile(Path.Combine(folder, ModelFileName), compress, mParentDocument.DocumentFileVersion, writer => Serialize(writer));
		}

		/// <summary>
		/// Reads the model from Model.asf in its shared project folder. The model must belong to a
		/// document, whose file version the file is read in.
		/// </summary>
		public void DeserializeFromFolder(string folder)
		{
			StruWalkerDocument.ReadFile(Path.Combine(folder, ModelFileName), (fileVersion, reader) =>
			{
				Deserialize(reader);
				return this;
			});
		}

		/// <summary>
		/// Reads the model again from its shared project folder, in place of what it holds.
		/// </summary>
		public void DeserialiseUpdateModel(string folder)
		{
			DeserializeFromFolder(folder);
		}

		/// <summary>
		/// Makes an element of a kind other than a plain entity, for reading.
		/// </summary>
		partial void CreateElement(Entity.ElementType type, ref Entity element);

		/// <summary>
		/// Writes and reads the model's welding settings.
		/// </summary>
		partial void WriteWeldData(BinaryWriter writer);

		partial void ReadWeldData(BinaryReader reader);

		/// <summary>
		/// Writes and reads the cross-sections kept with the model.
		/// </summary>
		partial void WriteProfiles(BinaryWriter writer);

		partial void ReadProfiles(BinaryReader reader);

		private static void WriteMatrix3(BinaryWriter writer, Matrix3 matrix)
		{
			writer.Write(matrix.M11);
			writer.Write(matrix.M12);
			writer.Write(matrix.M13);
			writer.Write(matrix.M21);
			writer.Write(matrix.M22);
			writer.Write(matrix.M23);
			writer.Write(matrix.M31);
			writer.Write(matrix.M32);
			writer.Write(matrix.M33);
		}

		private static Matrix3 ReadMatrix3(BinaryReader reader)
		{
			Matrix3 matrix = Matrix3.Identity;
			matrix.M11 = reader.ReadDouble();
			matrix.M12 = reader.ReadDouble();
			matrix.M13 = reader.ReadDouble();
			matrix.M21 = reader.ReadDouble();
			matrix.M22 = reader.ReadDouble();
			matrix.M23 = reader.ReadDouble();
			matrix.M31 = reader.ReadDouble();
			matrix.M32 = reader.ReadDouble();
			matrix.M33 = reader.ReadDouble();
			return matrix;
		}

		/// <summary>
		/// Finds a type by its assembly qualified name, or by its full name among the loaded
		/// assemblies when its assembly's version has changed.
		/// </summary>
		private static Type FindType(string assemblyQualifiedName)
		{
			Type type = Type.GetType(assemblyQualifiedName);
			if (type == null)
			{
				string fullName = assemblyQualifiedName.Split(',')[0].Trim();
				type = AppDomain.CurrentDomain.GetAssemblies().Select(assembly => assembly.GetType(fullName)).FirstOrDefault(found => found != null);
			}
			if (type == null)
			{
				throw new InvalidDataException(string.Format("Attribute type {0} is not known", assemblyQualifiedName));
			}
			return type;
		}

		#endregion
	}
}
