/*
 * Reads an iModel file on a background worker and turns each element's attributes and geometry
 * into entities of a StruWalkerModel. LoadModel first maps the properties of every non-metadata
 * class to shared attribute definitions. It then walks the elements: it gathers each one's
 * attribute values, dispatches its geometry by type (recursing into groups) and closes any solids
 * still pending. Geometry handlers fill two shared in-progress solids, one boundary-representation
 * and one faceted, each with its own placement matrix; EndBuildBrepEntity and
 * EndBuildFacetedEntity validate them, wrap them in an entity carrying the current element's
 * attributes and colour, and reset them. Curves, arcs and B-splines are sampled into vertex lists
 * with a fixed subdivision count, and B-spline points are computed with a Cox–de Boor evaluator.
 */
using System;
using System.Linq;
using System.Collections.Generic;
using System.Drawing;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

using Bentley.IModel.Core;
using Bentley.IModel.Core.MetaData;
using Bentley.IModel.Core.BusinessData;
using Bentley.ECObjects.Instance;

using Bentley.GeometryNET;
using Bentley.GeometryNET.Common;
using ISolid = Bentley.GeometryNET.Common.ISolid;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// Description of IModelImport.
	/// </summary>
	class IModelImport : BaseImport
	{
		/// <summary>
		/// Set by AsynchronousReadIModel before the worker starts. LoadModel opens this path and
		/// names the model after the file name without its extension.
		/// </summary>
		private string mFileName;
		/// <summary>
		/// Model under construction. Each successful open replaces it, and it is LoadModel's
		/// result. If IModel.Open returns null, LoadModel returns whatever this field already
		/// holds.
		/// </summary>
		private StruWalkerModel mModel;
		
		/// <summary>
		/// Element whose geometry is being converted. GetDisplayColor reads its colour, so it must
		/// be set before any pending solid is ended. It is cleared once all elements are done.
		/// </summary>
		private IModelElement mCurrentElement;
		/// <summary>
		/// Faceted solid accumulated for the current element: each mesh, curve, cone or surface
		/// piece is appended to it until EndBuildFacetedEntity turns the whole lot into one entity.
		/// </summary>
		FacetedSolid mBuildFacetedSolid;
		/// <summary>
		/// Brep solid being built. Surface patches add faces to it one by one, while the primitive
		/// handlers replace it through the out parameter of a sweep or revolve.
		/// </summary>
		BrepSolid mBuildBrepSolid;
		/// <summary>
		/// Attribute values of the current element keyed by definition. GatherElementAttributes
		/// refills it per element and CreateEntityWithAttributes copies it onto every entity made
		/// from that element.
		/// </summary>
		AttributeCollection mElementAttributes = new AttributeCollection();
		/// <summary>
		/// Class name to property binders, built once per LoadModel and looked up by class name in
		/// GatherElementAttributes.
		/// </summary>
		Dictionary<string, List<PropertyMemberBinder>> mClassPropertyMap = new Dictionary<string, List<PropertyMemberBinder>>();
		
		/// <summary>
		/// Wall thickness of the hollow profile used for uncapped primitives. Every use clamps it
		/// with Math.Min to half the radius or shorter side, so a radius of 0.00001 gives a wall of
		/// 0.000005.
		/// </summary>
		double mUncappedSolidThickness = 0.00001;
		/// <summary>
		/// Segment count for skewed-cone rims (24 gives 15 degree steps), the sample count along
		/// arcs, B-spline curves and sweep rails, and the base grid size for B-spline surfaces.
		/// </summary>
		int mNumSubDivisionsInApproximatedShapes = 24;
		
		/// <summary>
		/// Denominator of the progress percentage reported per element.
		/// </summary>
		int mTotalElements;
		/// <summary>
		/// Counts group geometries that had no members. It is only reset and incremented here.
		/// </summary>
		int mNumEmptyGroups;
		
		/// <summary>
		/// Placement applied to the brep solid when it becomes an entity. It is reset to identity
		/// after every end, so a handler must set it after ending the previous solid.
		/// </summary>
		Matrix4 mBrepPlacement = Matrix4.Identity;
		Matrix4 mFacetedPlacement = Matrix4.Identity;
		
		/// <summary>
		/// Per-type count of leaf geometries reaching the dispatch in ProcessGeometry. Groups
		/// return before the counting step, so they are not included.
		/// </summary>
		Dictionary<Type, int> mModelElementStats = new Dictionary<Type, int>();
		
		#region Constructior
		
		/// <summary>
		/// Both constructors only pass their flags on to BaseImport.
		/// </summary>
		public IModelImport(bool importToExistingDocument) : base(importToExistingDocument)
		{
		}
		
		public IModelImport(bool importToExistingDocument, bool useAlternateImportHandling) : base(importToExistingDocument, useAlternateImportHandling)
		{
		}
		#endregion
		
		#region BaseImport
		
		/// <summary>
		/// Runs the whole import on the worker thread. It resets the counters, refuses to run when
		/// msEnabled is false, builds the class property map and then processes every element in
		/// order, closing both pending solids after each one.
		/// </summary>
		protected override StruWalkerModel LoadModel()
		{
			mModelElementStats.Clear();
			mNumEmptyGroups = 0;
			mTotalElements = 0;
			// Checked before the file is opened, so a disabled import throws without touching the
			// file.
			if(!msEnabled) {
				throw new Exception("iModel import is not currently supported");
			}
			
			IModel model = IModel.Open(mFileName);
			if(null != model) {
				mModel = new StruWalkerModel(StruWalkerModel.ModelSource.BentleyIModel);
				mModel.Name = System.IO.Path.GetFileNameWithoutExtension(mFileName);
				// Only an empty identifier gets a fresh GUID; one already present on the new model
				// is kept.
				if(string.IsNullOrEmpty(mModel.Identifier)) {
					mModel.Identifier = Guid.NewGuid().ToString();
				}
				
				// Build a property map for each relevant class.
				// Gather all available attributes. and collect StruWalkerModel attrib key
				mClassPropertyMap.Clear();
				
				// Classes that ClassIsIModelMetaData accepts get no binders. Dictionary.Add throws
				// if model.Classes yields the same class name twice.
				foreach(Class cl in model.Classes) {
					if(!ClassIsIModelMetaData(cl.Name)) {
						// This could be Element subtypes or properties of the type named in the class.
						mClassPropertyMap.Add(cl.Name, new List<PropertyMemberBinder>());
						foreach(Property prop in cl.Properties) {
							// Three property names get an "i" prefix here (for example Model
							// becomes iModel). GatherElementAttributes applies the reverse mapping
							// when it reads the instance.
							string propertyName = iModelPropertyNameToStruWalkerPropertyName(prop.Name);
							// Definitions are shared by name across classes. The first class that
							// declares a property fixes its CLR type, and later classes with a
							// property of that name reuse the same definition.
							AttributeDefinition def = mModel.GetAttributeDefinition(propertyName) ?? mModel.AddAttributeDefinition(propertyName, prop.CLRType);
							mClassPropertyMap[cl.Name].Add(new PropertyMemberBinder(propertyName, def));
						}
					}
				}
				
				// Count() enumerates the elements once before the processing loop enumerates them
				// again.
				mTotalElements = model.Elements.Count();
				double numProcessed = 0;
				// Both pending solids are ended after every element, so geometry from one element
				// never merges into the next element's entity or takes on its attributes and
				// colour.
				foreach(IModelElement element in model.Elements) {
					ProcessElement(element);
					EndBuildBrepEntity();
					EndBuildFacetedEntity();
					
					// The percentage is computed before numProcessed is incremented. With 4
					// elements the reports are 0, 25, 50 and 75, and with no elements the loop
					// never divides.
					mBackgroundWorker.ReportProgress((int)((numProcessed / mTotalElements) * 100.0), TALLENEX.Shared.StruCad.StruCadSystemStrings.ReadingIModelFileCaption);
					numProcessed += 1.0;
				}
				
				// Per-element state is dropped once all entities have been created, since every
				// entity has already copied its attributes.
				mElementAttributes.Clear();
				mCurrentElement = null;
				
				model.Close();
			}
			
			return mModel;
		}
		
		#endregion // BaseImport
		
		#region IModel

		/// <summary>
		/// The order matters: handlers end solids part way through the geometry, and those calls
		/// read mCurrentElement and mElementAttributes, which must already describe this element.
		/// </summary>
		private void ProcessElement(IModelElement element)
		{
			mCurrentElement = element;
			GatherElementAttributes(element);
			ProcessGeometry(element.Geometry);
		}
		
		/// <summary>
		/// If the pending brep solid passes ValidateSolid, it is wrapped in a Body, placed with
		/// mBrepPlacement, coloured and added to the model. The solid and placement are reset
		/// either way, so an invalid solid is discarded. The result is the new entity, or null when
		/// nothing was built.
		/// </summary>
		private Entity EndBuildBrepEntity()
		{
			Entity entity = null;
			if(null != mBuildBrepSolid) {
				if(ValidateSolid(mBuildBrepSolid)) {
					Body body = new Body(mModel, mBuildBrepSolid, true);
					entity = CreateEntityWithAttributes(body, mBrepPlacement);
					Color displayColor = GetDisplayColor();
					entity.SetInitialColor(displayColor);
					entity.DisplayColor = displayColor;
					// Transparency comes from the display colour's alpha, while edges always get
					// 255.
					entity.Transparency = displayColor.A;
					entity.EdgeTransparency = 255;
					mModel.AddEntity(entity);
				}
			}
			mBuildBrepSolid = null;
			mBrepPlacement = Matrix4.Identity;
			return entity;
		}
		
		/// <summary>
		/// Same steps as EndBuildBrepEntity for the faceted solid, except the Body is built without
		/// the extra flag. The solid is cleared inside the null check, and the placement is reset
		/// on every call.
		/// </summary>
		private Entity EndBuildFacetedEntity()
		{
			Entity entity = null;
			
			if(null != mBuildFacetedSolid) {
				if(ValidateSolid(mBuildFacetedSolid)) {
					Body body = new Body(mModel, mBuildFacetedSolid);
					entity = CreateEntityWithAttributes(body, mFacetedPlacement);
					Color displayColor = GetDisplayColor();
					entity.SetInitialColor(displayColor);
					entity.DisplayColor = displayColor;
					entity.Transparency = displayColor.A;
					entity.EdgeTransparency = 255;
					mModel.AddEntity(entity);
				}
				mBuildFacetedSolid = null;
			}
			mFacetedPlacement = Matrix4.Identity;
			return entity;
		}
		
		/// <summary>
		/// Creates the brep solid lazily, so all surface patches of one element become faces of one
		/// solid until it is ended.
		/// </summary>
		private void AddToBrepSolid(Face face)
		{
			if(null == mBuildBrepSolid) {
				mBuildBrepSolid = new BrepSolid();
			}
			
			mBuildBrepSolid.AddFace(face);
		}
		
		/// <summary>
		/// The first piece creates the solid and later pieces are appended. AddLineAsFacetedObject
		/// calls this with faces set to null.
		/// </summary>
		private void AddToFacetedSolid(List<Vector3> vertices, List<List<int>> faces, List<List<int>> edges)
		{
			if(null == mBuildFacetedSolid) {
				mBuildFacetedSolid = new FacetedSolid(vertices, faces, edges);
			}
			else {
				mBuildFacetedSolid.Add(vertices, faces, edges);
			}
		}
		
		/// <summary>
		/// Overload without edge sections, used by the skewed cone and the B-spline surface.
		/// </summary>
		private void AddToFacetedSolid(List<Vector3> vertices, List<List<int>> faces)
		{
			if(null == mBuildFacetedSolid) {
				mBuildFacetedSolid = new FacetedSolid(vertices, faces);
			}
			else {
				mBuildFacetedSolid.Add(vertices, faces);
			}
		}
		
		/// <summary>
		/// Linear scan over the element's class instances that stops at the first whose class name
		/// matches exactly.
		/// </summary>
		private bool ElementContainsClass(IModelElement element, string className)
		{
			bool found = false;
			foreach(Dynamics classData in element.Objects) {
				if(classData.Class.Name == className) {
					found = true;
					break;
				}
			}
			return found;
		}
		
		/// <summary>
		/// For each non-metadata instance of the element that has a binder list, reads every bound
		/// property. It skips a value that is null in the instance, one the member binder cannot
		/// read, and a definition already filled. This makes the first instance supplying a
		/// definition the one that wins.
		/// </summary>
		private void GatherElementAttributes(IModelElement element)
		{
			mElementAttributes.Clear();
			foreach(Dynamics obj in element.Objects) {
				if(!ClassIsIModelMetaData(obj.Class.Name)) {
					if(mClassPropertyMap.ContainsKey(obj.Class.Name)) {
						List<PropertyMemberBinder> mBinders = mClassPropertyMap[obj.Class.Name];
						foreach(PropertyMemberBinder spec in mBinders) { // Foreach if not a metadata class
							if(!ClassIsIModelMetaData(obj.Class.Name))
							{
								object value = null;
								// The instance is indexed by the original iModel property name,
								// which is the reverse of the rename applied when the binders were
								// built.
								if(!obj.ECInstance[(StruWalkerPropertyNameToiModelPropertyName(spec.Name))].IsNull
									&& obj.TryGetMember(spec, out value)
									&& !mElementAttributes.ContainsKey(spec.Definition)) {
									// A definition typed as string by its first declaring class
									// may meet a double in another class. In that case the number
									// is stored as text, so 2.5 becomes "2.5" under the current
									// culture.
									if(value.GetType() == typeof(System.Double) && spec.Definition.DataType == typeof(string)) {
										mElementAttributes.Add(spec.Definition, value.ToString());
									}
									else {
										mElementAttributes.Add(spec.Definition, value);
									}
								}
							}
						}
					}
				}
			}
		}
		
		/// <summary>
		/// Looks up a property of the current element by StruWalker name and returns it as a
		/// string. The as cast yields null for a non-string value while still returning true.
		/// </summary>
		private bool DebugTryGetPropertyStringAnyClass(string propertyName, out string property)
		{
			bool isSuccess = false;
			property = "";
			object oProp;
			if(DebugTryGetPropertyAnyClass(propertyName, "", out oProp)) {
				property = oProp as string;
				isSuccess = true;
			}
			
			return isSuccess;
		}
		
		/// <summary>
		/// Walks every class's binders. The first binder with a matching name whose definition has
		/// a value for the current element supplies the result; otherwise the default is returned
		/// along with false.
		/// </summary>
		private bool DebugTryGetPropertyAnyClass(string propertyName, object defaultValue, out object property)
		{
			foreach(KeyValuePair<string, List<PropertyMemberBinder>> mClassPropertyPair in mClassPropertyMap) {
				List<PropertyMemberBinder> memberBinderSpecs = mClassPropertyPair.Value;
				foreach(PropertyMemberBinder spec in memberBinderSpecs) {
					if(spec.Name == propertyName) {
						if(mElementAttributes.TryGetValue(spec.Definition, out property)) {
							return true;
						}
					}
				}
			}
			property = defaultValue;
			return false;
		}
		
		/// <summary>
		/// Maps three names to prefixed forms; every other name passes through unchanged. It is the
		/// exact inverse of StruWalkerPropertyNameToiModelPropertyName, so Model to iModel and back
		/// returns Model.
		/// </summary>
		private string iModelPropertyNameToStruWalkerPropertyName(string propertyName)
		{
			string sWpropertyName;
			if(propertyName == "Model") {
				sWpropertyName = "iModel";
			}
			else if(propertyName == "FileAttachments") {
				sWpropertyName = "iFileAttachments";
			}
			else if(propertyName == "LinkAttachments"){
				sWpropertyName = "iLinkAttachments";
			}
			else {
				sWpropertyName = propertyName;
			}
			return sWpropertyName;
		}
		
		/// <summary>
		/// Reverse of iModelPropertyNameToStruWalkerPropertyName, used to index the instance with
		/// the name it really carries.
		/// </summary>
		private string StruWalkerPropertyNameToiModelPropertyName(string propertyName)
		{
			string iModelpropertyName;
			if(propertyName == "iModel") {
				iModelpropertyName = "Model";
			}
			else if(propertyName == "iFileAttachments") {
				iModelpropertyName = "FileAttachments";
			}
			else if(propertyName == "iLinkAttachments"){
				iModelpropertyName = "LinkAttachments";
			}
			else {
				iModelpropertyName = propertyName;
			}
			return iModelpropertyName;
		}
		
		/// <summary>
		/// Case-sensitive test. Any class name containing "Element" anywhere (for example
		/// "PhysicalElement") counts as metadata, as do exactly "DesignModel" and "MstnACS".
		/// </summary>
		private bool ClassIsIModelMetaData(string className)
		{
			return className.Contains("Element") || className == "DesignModel" || className == "MstnACS";
		}
		
		/// <summary>
		/// Builds an entity for the body with the given placement and copies every gathered
		/// attribute of the current element onto it.
		/// </summary>
		private Entity CreateEntityWithAttributes(Body body, Matrix4 matrix)
		{
			Entity entity = new Entity(mModel, body, matrix);
			foreach(KeyValuePair<AttributeDefinition, object> kvp in mElementAttributes) {
				entity.Attributes.Add(kvp.Key, kvp.Value);
			}
			return entity;
		}
		
		#region ProcessGeometry
		
		/// <summary>
		/// Null geometry is ignored. Groups are expanded recursively by ProcessGeometryIsGroup and
		/// return true, so they skip the leaf handling. Leaf types are tested in order and the
		/// first match wins; ICurve comes last so that the more specific surface and solid types
		/// are handled first. Unmatched types go to NotImplemented and produce nothing.
		/// </summary>
		private void ProcessGeometry(IGeometry geometry)
		{
			if(null != geometry && !ProcessGeometryIsGroup(geometry)) {
				bool kMeshImplemented = false;
				if(kMeshImplemented) {
					if(geometry is ICurve) {
						ICurve curve = geometry as ICurve;
						ProcessCurve(curve);
					}
				}
				else {
					// Tallies each concrete geometry type seen, for the statistics in
					// mModelElementStats.
					if(mModelElementStats.ContainsKey(geometry.GetType())) {
						mModelElementStats[geometry.GetType()] = mModelElementStats[geometry.GetType()] + 1;
					}
					else {
						mModelElementStats[geometry.GetType()] = 1;
					}
					if(geometry is IndexedMesh) {
						IndexedMesh mesh = geometry as IndexedMesh;
						ProcessIndexedMesh(mesh);
					}
					else if(geometry is SurfacePatch) {
						SurfacePatch patch = geometry as SurfacePatch;
						ProcessSurfacePatch(patch);						
					}
					else if(geometry is Block) {
						Block block = geometry as Block;
						ProcessBlock(block);
					}
					else if(geometry is CircularCylinder) {
						CircularCylinder cylinder = geometry as CircularCylinder;
						ProcessCircularCylinder(cylinder);
					}
					else if(geometry is CircularCone) {
						CircularCone cone = geometry as CircularCone;
						ProcessCircularCone(cone);
					}
					else if(geometry is SkewedCone) {
						SkewedCone skCone = geometry as SkewedCone;
						ProcessSkewedCone(skCone);
					}
					else if(geometry is SurfaceBySweptCurve) {
						SurfaceBySweptCurve surface = geometry as SurfaceBySweptCurve;
						ProcessSurfaceBySweptCurve(surface);
					}
					else if(geometry is ShelledSolid) {
						ShelledSolid shell = geometry as ShelledSolid;
						ProcessShelledSolid(shell);
					}
					else if(geometry is SolidByRuledSweep) {
						SolidByRuledSweep ruledSolid = geometry as SolidByRuledSweep;
						ProcessSolidByRuledSweep(ruledSolid);
					}
					else if(geometry is SolidBySweptSurface) {
						SolidBySweptSurface sweptSolidSurface = geometry as SolidBySweptSurface;
						ProcessSolidBySweptSurface(sweptSolidSurface);
					}
					else if(geometry is Sphere) {
						Sphere sphere = geometry as Sphere;
						ProcessSphere(sphere);
					}
					else if(geometry is TorusPipe) {
						TorusPipe torus = geometry as TorusPipe;
						ProcessTorusPipe(torus);
					}
					else if(geometry is BsplineSurface) {
						BsplineSurface surface = geometry as BsplineSurface;
						ProcessBsplineSurface(surface);
					}
					else if(geometry is ICurve) {
						ICurve curve = geometry as ICurve;
						ProcessCurve(curve);
					}
					else {
						NotImplemented("ProcessGeometry: " + geometry.GetType() + " (and unknown)");
					}
				}
			}
		}
		
		/// <summary>
		/// Returns true only for the five recognised group kinds, after passing each member back
		/// through ProcessGeometry. Any other IAggregate, and any non-aggregate, returns false, so
		/// the caller then treats it as a leaf.
		/// </summary>
		private bool ProcessGeometryIsGroup(IGeometry geometry)
		{
			bool isGroup = false;
			int numMembers = 0;
			if(geometry is IAggregate) {
				if(geometry is IGroup) {
					isGroup = true;
					IGroup group = geometry as IGroup;
					foreach(IGeometry memberGeom in group.Members()) {
						++numMembers;
						ProcessGeometry(memberGeom);
					}
				}
				else if(geometry is ICurveGroup) {
					isGroup = true;
					ICurveGroup group = geometry as ICurveGroup;
					foreach(ICurve member in group.Curves()) {
						++numMembers;
						ProcessGeometry(member);
					}
				}
				else if(geometry is IPointGroup) {
					isGroup = true;
					IPointGroup group = geometry as IPointGroup;
					foreach(IPoint member in group.Members()) {
						++numMembers;
						ProcessGeometry(member);
					}
				}
				else if(geometry is ISolidGroup) {
					isGroup = true;
					ISolidGroup group = geometry as ISolidGroup;
					foreach(ISolid member in group.Solids()) {
						++numMembers;
						ProcessGeometry(member);
					}
				}
				else if(geometry is ISurfaceGroup) {
					isGroup = true;
					ISurfaceGroup group = geometry as ISurfaceGroup;
					foreach(ISurface member in group.Surfaces()) {
						++numMembers;
						ProcessGeometry(member);
					}
				}
				else {
					NotImplemented("HandleGeometryIsGroup: Aggregate of type " + geometry.GetType());
				}
			}
			// A recognised group that had no members is counted as empty.
			if(isGroup && numMembers == 0) {
				++mNumEmptyGroups;
			}
			return isGroup;
		}
		
		/// <summary>
		/// Receives a description of geometry the import does not convert. The body ignores it, so
		/// such geometry is dropped without notice.
		/// </summary>
		private void NotImplemented(string message)
		{
		}
		
		/// <summary>
		/// Receives the reason a solid failed validation. The body ignores it, and the caller only
		/// uses the boolean result.
		/// </summary>
		private void ValidationFailed(string message)
		{
		}
		
		/// <summary>
		/// A brep solid is rejected when it is null, when any face has no loops, or when it has
		/// neither faces nor edges. All faces are checked even after a failure, and the edges are
		/// only counted.
		/// </summary>
		private bool ValidateSolid(BrepSolid solid)
		{
			bool isValid = true;
			if(null == solid) {
				isValid = false;
				ValidationFailed("iModelImport - Null brep solid");
			}
			else {
				int faces = 0;
				int edges = 0;
				foreach(Face face in solid.FaceList) {
					++faces;
					if(face.LoopList.Count == 0) {
						isValid = false;
						ValidationFailed("iModelImport - Brep solid face contains no loops");
					}
				}
				foreach(Edge edge in solid.EdgeList) {
					++edges;
				}
				if(faces == 0 && edges == 0) {
					isValid = false;
					ValidationFailed("iModelImport - Brep solid has no faces or edges");
				}
			}
			return isValid;
		}
		
		/// <summary>
		/// A faceted solid is rejected when it has neither faces nor edge sections, or when it has
		/// no vertices. An edge-only polyline with vertices therefore passes.
		/// </summary>
		private bool ValidateSolid(FacetedSolid solid)
		{
			bool isValid = true;
			if(null == solid) {
				isValid = false;
				ValidationFailed("iModelImport - Null faceted solid");
			}
			else {
				if(solid.Faces.Count == 0 && solid.EdgeSections.Count == 0) {
					isValid = false;
					ValidationFailed("iModelImport - Facted solid contains no faces or edges");
				}
				if(solid.Vertices.Count == 0) {
					isValid = false;
					ValidationFailed("iModelImport - Facted solid contains no verts");
				}
			}
			return isValid;
		}
		
		/// <summary>
		/// Black is treated as "no colour" and replaced by white. Any other element colour is used
		/// as is, including its alpha, which becomes the entity's transparency.
		/// </summary>
		private Color GetDisplayColor()
		{
			Color displayColor = Color.White;
			 
			if(mCurrentElement.Color != Color.Black) {
				displayColor = mCurrentElement.Color;
			}

		return displayColor;
		}
		
		/// <summary>
		/// Converts an indexed mesh into faceted data and appends it to the element's faceted
		/// solid. Vertices keep their order, so the decoded indices refer directly into pointList.
		/// </summary>
		private void ProcessIndexedMesh(IndexedMesh iModelGeometry)
		{
			Color currentColor = GetDisplayColor();
			IEnumerable<DVector3d> colors = iModelGeometry.Colors();
			if(null != colors && colors.Count() != 0) {
				DVector3d first = colors.First();
				Color.FromArgb(255, (int)(first.X * 255.0), (int)(first.Y * 255.0), (int)(first.Z * 255.0));
			}
			// (2) GET VERTICES
			List<Vector3> pointList = new List<Vector3>();
			foreach(DPoint3d pt in iModelGeometry.Coords()) {
				pointList.Add(iModelPointToVector(pt));
			}
			
			// (3) GET FACES
			List<List<int>> facesList = new List<List<int>>();
			List<List<int>> edgeSecList = new List<List<int>>();
			
			List<int> edgeSection = new List<int>();
			List<int> polyFaceSec = new List<int>();
			
			// Coordinate indices are 1-based, and a zero ends the current face. A negative index
			// is taken as its absolute value, and it also closes the running edge section after
			// that vertex. For example, 1, 2, -3, 4, 0 gives face [0,1,2,3] and edge sections
			// [0,1,2] and [3,0].
			bool prevWasNeg = false;
			foreach(int index in iModelGeometry.CoordIndexs()) {
				bool isZero = index == 0;
				bool isNeg = index < 0;
				
				if(isZero) {
					facesList.Add(polyFaceSec);
					// Unless the previous index was negative, the face's first vertex is appended,
					// closing the edge section back to its start.
					if(!prevWasNeg) {
						edgeSection.Add(polyFaceSec[0]);
					}
					polyFaceSec = new List<int>();
				}
				else {
					// Converts a 1-based, possibly negative index to a zero-based vertex index: -3
					// becomes 2.
					int adjIndex = Math.Abs(index) - 1;
					polyFaceSec.Add(adjIndex);
					edgeSection.Add(adjIndex);
				}
				if(isNeg || isZero) {
					// An edge section holding only one vertex is dropped rather than stored.
					if(edgeSection.Count > 1) {
						edgeSecList.Add(edgeSection);
					}
					edgeSection = new List<int>();
				}
				prevWasNeg = isNeg;
			}
			AddToFacetedSolid(pointList, facesList, edgeSecList);
		}
		
		/// <summary>
		/// Builds one planar face from a surface patch and adds it to the element's brep solid. The
		/// exterior loop comes first with forward coedges, followed by each hole loop reversed, all
		/// in a single loop array. Loop vertices come from iModelCurveToVertexList with each
		/// curve's placement applied.
		/// </summary>
		private void ProcessSurfacePatch(SurfacePatch iModelGeometry)
		{
			ICurveChain exteriorLoop = iModelGeometry.GetExteriorLoop();
			IEnumerable<ICurveChain> innerLoops = iModelGeometry.HoleLoops();
			IEnumerable<IPrimitiveCurve> exteriorCurves = exteriorLoop.Curves();
			List<Loop> holes = new List<Loop>();
			
			List<Vector3> exteriorVertices = iModelCurveToVertexList(exteriorLoop);
			Loop extLoop;
			// A chain that yields no vertices adds no loop, and neither does a loop that Construct
			// cannot build.
			if(exteriorVertices.Count != 0) {
				Construct.MakeLineLoop(exteriorVertices, Coedge.Direction.Forward, out extLoop);
				if(null != extLoop) {
					holes.Add(extLoop);
				}
			}
			
			Loop loop;
			foreach(ICurveChain curveChain in innerLoops) {
				List<Vector3> verts = iModelCurveToVertexList(curveChain);
				if(verts.Count != 0) {
					Construct.MakeLineLoop(verts, Coedge.Direction.Reversed, out loop);
					if(null != loop) {
						holes.Add(loop);
					}
				}
			}
			Surface surface = null;
			// The face's surface is always the XY plane through the origin, and the loops carry
			// the actual vertex positions.
			surface = new Plane(Vector3.Zero, Vector3.ZAxis);
			Face face = new Face(surface, holes.ToArray());
			AddToBrepSolid(face);
		}
		
		/// <summary>
		/// The cylinder is built in its local frame: a circle of the given radius in the XY plane
		/// is swept along +Z by the height, and the placement matrix is applied when the entity is
		/// made. An uncapped cylinder uses a thin hollow ring as its profile.
		/// </summary>
		private void ProcessCircularCylinder(CircularCylinder iModelGeometry)
		{
			IPlacement placement;
			double height;
			double radius;
			bool capped;
			iModelGeometry.GetCircularCylinder(out placement,
			                                   out height,
			                                   out radius,
			                                   out capped);

			Vector3 location = new Vector3(0, 0, 0);
			Vector3 direction = new Vector3(0, 0, 1);

			Face face = null;
			if(capped) {
				Construct.MakeCircleFace(radius, location, direction, out face);
			}
			else {
				double thickness = Math.Min(mUncappedSolidThickness, radius * 0.5);
				Construct.MakeCircleHollowFace(radius, thickness, out face);					
			}
			if(null != face) {
				// Ends any pending brep solid first, since the sweep overwrites mBuildBrepSolid.
				// Only then is the placement set, because ending resets it to identity. The
				// cylinder is ended straight away so it becomes its own entity.
				EndBuildBrepEntity();
				mBrepPlacement = iModelPlacementToMatrix(placement);
				Sweep.SweepFace(face, direction * height, out mBuildBrepSolid);
				EndBuildBrepEntity();
			}
		}
		
		/// <summary>
		/// Like the cylinder, but the end of the sweep is scaled by radiusB / radiusA. With radiusA
		/// 2 and radiusB 1 the profile shrinks to half its size at the far end.
		/// </summary>
		private void ProcessCircularCone(CircularCone iModelGeometry)
		{
			IPlacement placement;
			double height;
			double radiusA;
			double radiusB;
			bool capped;
			iModelGeometry.GetCircularCone(out placement,
			                               out height,
			                               out radiusA,
			                               out radiusB,
			                               out capped);
			Vector3 location = new Vector3(0, 0, 0);
			Vector3 direction = new Vector3(0, 0, 1);

			Face face = null;
			if(capped) {
				Construct.MakeCircleFace(radiusA, out face);
			}
			else {
				// The wall is clamped by half of the smaller radius, so the hollow profile still
				// fits at the narrow end.
				double thickness = Math.Min(mUncappedSolidThickness, Math.Min(radiusA, radiusB) * 0.5);
				Construct.MakeCircleHollowFace(radiusA, thickness, out face);					
			}
			if(null != face) {
				EndBuildBrepEntity();
				mBrepPlacement = iModelPlacementToMatrix(placement);
				double vertScale = radiusB / radiusA;
				Sweep.SweepFaceScaledEnd(face, direction * height, vertScale, out mBuildBrepSolid);
				EndBuildBrepEntity();
			}
		}
		
		/// <summary>
		/// Builds the skewed cone directly as faceted data in world coordinates. Each end has a
		/// centre vertex followed by two rim points per segment, giving 49 vertices per end with 24
		/// segments: indices 0 to 48 for the start end and 49 to 97 for the far end. The result
		/// joins the element's faceted solid rather than ending it.
		/// </summary>
		private void ProcessSkewedCone(SkewedCone iModelGeometry)
		{
			IPlacement placement;
			double radiusA;
			double radiusB;
			bool capped;
			DPoint3d endPoint;
			iModelGeometry.GetSkewedCone(out placement,
			                             out endPoint,
			                             out radiusA,
			                             out radiusB,
			                             out capped);
			
			Matrix4 transformA = iModelPlacementToMatrix(placement);
			Vector3 endP =  iModelPointToVector(endPoint);
			Matrix4 transformB = transformA;
			// The far-end frame keeps the start frame's axes and moves its origin to the end
			// point, so both rims lie in parallel planes and the cone skews toward the end point.
			transformB.Translation = endP;
			
			List<List<int>> edges = new List<List<int>>();
			List<int> edge = new List<int>();
			List<Vector3> vertices = new List<Vector3>();
			List<int> face = new List<int>();
			List<List<int>> faces = new List<List<int>>();
			double angle = 0.0;
			// With 24 subdivisions each step is 2π/24, which is 15 degrees.
			double angStep = Math.PI * 2.0 / mNumSubDivisionsInApproximatedShapes;
			Vector3 myStartVert = Vector3.Zero;
			int vertexIndex = 0;
			
			// Start end
			vertices.Add(transformA * myStartVert);
			int centerVert1 = vertexIndex++;
			for(int idx = 0; idx < mNumSubDivisionsInApproximatedShapes; ++idx) {
				Vector3 va = new Vector3(Math.Cos(angle) * radiusA, Math.Sin(angle) * radiusA, 0);
				Vector3 vb = new Vector3(Math.Cos(angle + angStep) * radiusA, Math.Sin(angle + angStep) * radiusA, 0);
				// The start rim stores each segment's later-angle point first, while the far rim
				// stores the earlier one first, so the two cap fans wind in opposite angular
				// directions.
				vertices.Add(transformA * vb);
				vertices.Add(transformA * va);
				edge.Add(vertexIndex);
				edge.Add(vertexIndex + 1);
				// Capped ends get a triangle fan from the centre vertex. Uncapped ends only
				// advance the index, so the rim vertices are still stored and the edges still
				// refer to them.
				if(capped) {
					face = new List<int>();
					face.Add(centerVert1);
					face.Add(vertexIndex++);
					face.Add(vertexIndex++);
					faces.Add(face);
				}
				else {
					vertexIndex += 2;
				}
				angle += angStep;
			}
			edges.Add(edge);
			
			// Far end
			edge = new List<int>();
			angle = 0.0;
			vertices.Add(transformB * myStartVert);
			int centerVert2 = vertexIndex++;
			for(int idx = 0; idx < mNumSubDivisionsInApproximatedShapes; ++idx) {
				Vector3 vc = new Vector3(Math.Cos(angle) * radiusB, Math.Sin(angle) * radiusB, 0);
				Vector3 vd = new Vector3(Math.Cos(angle + angStep) * radiusB, Math.Sin(angle + angStep) * radiusB, 0);
				vertices.Add(transformB * vc);
				vertices.Add(transformB * vd);
				edge.Add(vertexIndex);
				edge.Add(vertexIndex + 1);
				if(capped) {
					face = new List<int>();
					face.Add(centerVert2);
					face.Add(vertexIndex++);
					face.Add(vertexIndex++);
					faces.Add(face);
				}
				else {
					vertexIndex += 2;
				}
				angle += angStep;
			}
			edges.Add(edge);
			
			// Side faces between the two ends
			int firstRimVertA = centerVert1 + 1;
			int firstRimVertB = centerVert2 + 1;
			// One face list per segment holds six indices, forming two triangles: (A, A+1, B) and
			// (B, B+1, A), where A and B are the matching rim positions on the two ends.
			for(int idx = 0; idx < mNumSubDivisionsInApproximatedShapes * 2; idx += 2) {
				face = new List<int>();
				face.Add(firstRimVertA + idx);
				face.Add(firstRimVertA + idx + 1);
				face.Add(firstRimVertB + idx);
				face.Add(firstRimVertB + idx);
				face.Add(firstRimVertB + idx + 1);
				face.Add(firstRimVertA + idx);
				faces.Add(face);
			}
			if(vertices.Count != 0 && faces.Count != 0) {
				AddToFacetedSolid(vertices, faces);
			}
		}
		
		/// <summary>
		/// Builds the block as a rectangle profile swept along +Z by the height in its local frame,
		/// with the placement applied at entity creation. For corners (0,0,0) and (4,2,3) the
		/// rectangle is centred at (2,1,0), measures 4 by 2 and is swept 3 units.
		/// </summary>
		private void ProcessBlock(Block iModelGeometry)
		{
			IPlacement placement;
			DPoint3d asideLow;
			DPoint3d asideHigh;
			bool capped;
			iModelGeometry.GetBlock(out placement,
			                        out asideLow,
			                        out asideHigh,
			                        out capped);

			Vector3 location = new Vector3(0, 0, 0);
			Vector3 normal = new Vector3(0, 0, 1);
			double aLen = asideHigh.X - asideLow.X;
			double bLen = asideHigh.Y - asideLow.Y;
			double hLen = asideHigh.Z - asideLow.Z;
			Face face;
			// The rectangle is centred at the XY midpoint between the corners, at the low
			// corner's Z. The height comes from the sweep.
			Vector3 rectLoc = (iModelPointToVector(asideHigh) + iModelPointToVector(asideLow)) * 0.5;
			rectLoc.Z = asideLow.Z;
			if(capped) {
				Construct.MakeRectangleFace(rectLoc, aLen, bLen, out face);
			}
			else {
				// For the 4 by 2 example the wall is min(0.00001, 1), which is 0.00001.
				double thickness = Math.Min(mUncappedSolidThickness, Math.Min(aLen, bLen) * 0.5);
				Construct.MakeRectangleHollowFace(rectLoc, aLen, bLen, thickness, out face);					
			}
			if(null != face) {
				// Same ordering as the cylinder: end any pending solid, set the placement, sweep,
				// then end so the block is its own entity.
				EndBuildBrepEntity();
				mBrepPlacement = iModelPlacementToMatrix(placement);
				Sweep.SweepFace(face, normal * hLen, out mBuildBrepSolid);
				EndBuildBrepEntity();
			}
		}
		
		/// <summary>
		/// Revolves a circular section about the arc centre and normal by the end angle in degrees.
		/// The section is first placed on a local frame at (0, mainRadius, 0) whose third axis is
		/// the negated tangent of the sweep arc at parameter 0. A -90 degree rotation about Z is
		/// then combined with the element placement.
		/// </summary>
		private void ProcessTorusPipe(TorusPipe iModelGeometry)
		{
			IPlacement placement;
			double mainRadius;
			double sectionRadius;
			Angle startAngle;
			Angle endAngle;
			bool capped;
			iModelGeometry.GetTorusPipe(out placement,
			                            out mainRadius,
			                            out sectionRadius,
			                            out startAngle,
			                            out endAngle,
			                            out capped);
			
			Vector3 location = new Vector3(0, 0, 0);
			Vector3 normal = new Vector3(0, 0, 1);
			Arc sweepCurve = new Arc(location, normal, mainRadius);
			Face face = null;
			if(capped) {
				Construct.MakeCircleFace(sectionRadius, out face);
			}
			else {
				double thickness = Math.Min(mUncappedSolidThickness, sectionRadius * 0.5);
				Construct.MakeCircleHollowFace(sectionRadius, thickness, out face);									
			}
			if(null != face) {
				EndBuildBrepEntity();
				// Orient XY plane on curve at start/end.
				Vector3 tangent = -sweepCurve.EvaluateTangent(0.0);
				Vector3 axis = Vector3.XAxis;
				// X serves as the helper axis unless the % product of the tangent and X exceeds
				// 0.9 in magnitude, in which case Y is used. The two * products then build the
				// remaining frame directions.
				if(Math.Abs(tangent % axis) > 0.9) {
					axis = Vector3.YAxis;
				}
				Vector3 normLate = (tangent * axis).GetNormalizedCopy();
				Vector3 normLine = normLate * tangent;
				CoordinateSystem coords = new CoordinateSystem(normLine,
				                                               normLate,
				                                               tangent,
				                                               new Vector3(0, sweepCurve.Radius, 0));
				
				// A clone is transformed so that the profile made by Construct is left unchanged.
				Face rotFace = face.Clone();
				rotFace.TransformLocalToGlobal(coords);
				Sweep.RevolveFace(rotFace, sweepCurve.Centre, sweepCurve.Normal, endAngle.Degrees, out mBuildBrepSolid);
				Matrix4 zTransform = Matrix4.RotationAboutAxis(location, Vector3.ZAxis, -(Math.PI / 2.0));
				mBrepPlacement = iModelPlacementToMatrix(placement);
				mBrepPlacement *= zTransform;
				EndBuildBrepEntity();
			}
		}
		
		/// <summary>
		/// Models the sphere as a thin hollow circle of the given radius, revolved 180 degrees
		/// about the Y axis through its centre. Rotating a circle half a turn about one of its
		/// diameters sweeps the whole spherical surface.
		/// </summary>
		private void ProcessSphere(Sphere iModelGeometry)
		{
			IPlacement placement;
			double radius;
			iModelGeometry.GetSphere(out placement,
			                         out radius);
			
			Vector3 location = new Vector3(0, 0, 0);
			Vector3 normal = new Vector3(0, 0, 1);
			Face face = null;
			double thickness = Math.Min(mUncappedSolidThickness, radius * 0.5);
			Construct.MakeCircleHollowFace(radius, thickness, out face);
			if(null != face) {
				EndBuildBrepEntity();
				mBrepPlacement = iModelPlacementToMatrix(placement);
				Sweep.RevolveFace(face, location, new Vector3(0, 1, 0), 180, out mBuildBrepSolid);
				EndBuildBrepEntity();
			}
		}
		
		/// <summary>
		/// A standalone curve becomes a polyline of two-vertex edges in the element's faceted
		/// solid, with its placement applied.
		/// </summary>
		private void ProcessCurve(ICurve iModelCurve)
		{				
			List<Vector3> verts = iModelCurveToVertexList(iModelCurve, false);
			AddLineAsFacetedObject(verts);
		}
		
		/// <summary>
		/// A surface swept along a rail is approximated by copying the sampled base curve along the
		/// sampled rail and joining the copies with quads.
		/// </summary>
		private void ProcessSurfaceBySweptCurve(SurfaceBySweptCurve iModelGeometry)
		{
			ICurve baseCurve = iModelGeometry.GetBaseGeometry();
			ICurve railCurve = iModelGeometry.GetRailCurve();
			
			AddCurveAlongCurveAsFacetedObject(baseCurve, railCurve);
		}
		
		/// <summary>
		/// Collects the surface's control points, weights (left null when there are none), knots,
		/// orders and closure flags. It then samples the surface on a grid in parameter space and
		/// adds quads between neighbouring samples. Only open, non-rational surfaces can be
		/// evaluated by EvaluateBSplineSurface; for any other surface the first sample fails and
		/// nothing is added.
		/// </summary>
		void ProcessBsplineSurface(BsplineSurface iModelGeometry)
		{
			List<Vector3> controlPoints = new List<Vector3>();		
			IEnumerable<DPoint3d> iModelControlPoints = iModelGeometry.ControlPoints();
			foreach(DPoint3d controlPoint in iModelControlPoints) {
				controlPoints.Add(iModelPointToVector(controlPoint));
			}
			
			List<double> weights = null;
			if(iModelGeometry.GetWeightCount() != 0) {
				IEnumerable<double> iModelWeights = iModelGeometry.Weights();
				weights = new List<double>();
				foreach(double w in iModelWeights) {
					weights.Add(w);
				}
			}
			
			int ctrlPointCountU = iModelGeometry.GetNumUControlPoint();
			
			List<double> knotsU = new List<double> ();
			bool isClosedU = iModelGeometry.GetClosedU();
			int orderU = iModelGeometry.GetOrderU();
			IEnumerable<double> iModelKnotsU = iModelGeometry.KnotUs();
			foreach(double k in iModelKnotsU) {
				knotsU.Add(k);
			}
			
			int ctrlPointCountV = iModelGeometry.GetNumVControlPoint();
			
			List<double> knotsV = new List<double>();
			bool isClosedV = iModelGeometry.GetClosedV();
			int orderV = iModelGeometry.GetOrderV();
			IEnumerable<double> iModelKnotsV = iModelGeometry.KnotVs();
			foreach(double val in iModelKnotsV) {
				knotsV.Add(val);
			}
			
			Vector3 corner;
			EvaluateBSplineSurface(0, 0, controlPoints, weights, ctrlPointCountU, knotsU, orderU, isClosedU, ctrlPointCountV, knotsV, orderV, isClosedV, out corner);
			
			Vector3 cornerUTest;
			EvaluateBSplineSurface(1, 0, controlPoints, weights, ctrlPointCountU, knotsU, orderU, isClosedU, ctrlPointCountV, knotsV, orderV, isClosedV, out cornerUTest);
			
			Vector3 cornerATest;
			EvaluateBSplineSurface(0, 0, controlPoints, weights, ctrlPointCountU, knotsU, orderU, isClosedU, ctrlPointCountV, knotsV, orderV, isClosedV, out cornerATest);
			
			Vector3 cornerBTest;
			EvaluateBSplineSurface(0, 1, controlPoints, weights, ctrlPointCountU, knotsU, orderU, isClosedU, ctrlPointCountV, knotsV, orderV, isClosedV, out cornerBTest);

			Vector3 diffU = cornerUTest - corner;
			double testPrecUATest = (cornerUTest - corner).Length();
			double testPrecBATest = (cornerBTest - cornerATest).Length();
			double uScale = 1;
			double vScale = 1;
			// The longer parameter edge gets proportionally more samples. Edge lengths 10 along U
			// and 5 along V give a U scale of 2 and a 48 by 24 grid. If either length is zero both
			// scales stay 1.
			if(testPrecUATest != 0.0 && testPrecBATest != 0.0) {
				if(testPrecUATest > testPrecBATest) {
					uScale = testPrecUATest / testPrecBATest;
				}
				else {
					vScale = testPrecBATest / testPrecUATest;
				}
			}
			int sampleCountU = (int)(uScale * mNumSubDivisionsInApproximatedShapes);
			int sampleCountV = (int)(vScale * mNumSubDivisionsInApproximatedShapes);
			
			List<Vector3> vertices = new List<Vector3>();
			List<int> face = new List<int>();
			List<List<int>> faces = new List<List<int>>();
			
			double ypos = 0.0;
			// With 24 samples the step is 1/23, so the last row lands on 1. The clamps below keep
			// rounding from pushing a parameter past 1.
			double stepv = 1.0 / (sampleCountV - 1);
			bool success = true;
			for(int row = 0 ; row < sampleCountV && success != false; row++)
			{
				double xpos = 0.0;
				double stepu = 1.0 / (sampleCountU - 1);
				
				for(int col = 0 ; col < sampleCountU && success != false; col++)
				{
					Vector3 result;
					success &= EvaluateBSplineSurface(xpos,
					                                  ypos,
					                                  controlPoints,
					                                  weights,
					                                  ctrlPointCountU,
					                                  knotsU,
					                                  orderU,
					                                  isClosedU,
					                                  ctrlPointCountV,
					                                  knotsV,
					                                  orderV,
					                                  isClosedV,
					                                  out result
					                                 );
					if(success) {
						vertices.Add(result);
					}
					
					//Add facets
					if( (col != sampleCountU - 1) && (row != sampleCountV - 1) )
					{
						int currStrip = row*sampleCountU;
						int nextStrip = (row+1)*sampleCountU;
						
						face.Add((col+currStrip  ));
						face.Add((col+nextStrip  ));
						face.Add((col+nextStrip+1));
						face.Add((col+currStrip+1));
						
						faces.Add(face);
						face = new List<int>();
					}
					
					xpos += stepu;
					if(xpos > 1.0f) {
						xpos = 1.0f;
					}
				}
				
				ypos += stepv;
				if(ypos > 1.0f) {
					ypos = 1.0f;
				}
			}
			// The facets are added only if every sample succeeded, so that each quad index has a
			// matching vertex.
			if(vertices.Count != 0 && faces.Count != 0) {
				if(success) {
					AddToFacetedSolid(vertices, faces);
				}
			}
		}
		
		/// <summary>
		/// These three solid types reach NotImplemented and produce no geometry.
		/// </summary>
		void ProcessShelledSolid(ShelledSolid iModelGeometry)
		{
			NotImplemented("ProcessShelledSolid");
		}
		
		void ProcessSolidByRuledSweep(SolidByRuledSweep iModelGeometry)
		{
			NotImplemented(" ProcessSolidByRuledSweep");
		}
		
		void ProcessSolidBySweptSurface(SolidBySweptSurface iModelGeometry)
		{
			NotImplemented("ProcessSolidBySweptSurface");
		}
		
		#endregion // ProcessGeometry
		
		#region Entity construction helpers

		/// <summary>
		/// The returned matrix has a, b and direction as its rows, where a and b come from *
		/// products of up and direction and are normalised.
		/// </summary>
		private Matrix3 MakeRotationMatrix(Vector3 direction, Vector3 up)
		{
			Vector3 a = (up * direction).GetNormalizedCopy();
			Vector3 b = (direction * a).GetNormalizedCopy();
			Matrix3 m = Matrix3.Identity;
			
			//First column is X of the transform
			m.Column1 = new Vector3(a.X, b.X, direction.X);
			
			//Second column is Y
			m.Column2 = new Vector3(a.Y, b.Y, direction.Y);
			
			//And third is Z
			m.Column3 = new Vector3(a.Z, b.Z, direction.Z);
			
			return m;
		}
		
		/// <summary>
		/// Translates the base profile so its first vertex is the origin. For each of
		/// mNumSubDivisionsInApproximatedShapes rail samples, it rotates the profile about the
		/// rail's local Z direction by an angle taken from the rail tangent, then moves it back and
		/// along the rail by the offset from the rail start. Consecutive profile copies are joined
		/// by quads.
		/// </summary>
		private void AddCurveAlongCurveAsFacetedObject(ICurve baseCurve, ICurve railCurve)
		{
			List<Vector3> vertices = iModelCurveToVertexList(baseCurve);
			List<Vector3> railVertices = iModelCurveToVertexList(railCurve);
			Matrix4 railPositionTransform = iModelCurvePlacememt(railCurve);
			Matrix4 basePositionTransform = iModelCurvePlacememt(baseCurve);
			// Z transformed by the rail placement minus its translation gives the placement's Z
			// direction. Rails other than arcs get the identity, which yields (0,0,1).
			Vector3 rotationAximuth = railPositionTransform * Vector3.ZAxis - railPositionTransform.Translation;

			// Profile vertices are rotated about the first vertex, which then follows the rail.
			Vector3 myVertexOrigin = vertices[0];
			List<Vector3> verticesCurveSpace = new List<Vector3>();
			for(int i = 0; i < vertices.Count; ++i) {
				verticesCurveSpace.Add(vertices[i] - myVertexOrigin);
			}
			
			List<Vector3> offsetVertices = new List<Vector3>();
			// Rail parameters run 0, 1/23, 2/23 and so on up to 1 with the default 24 samples.
			double step = 1.0 / (mNumSubDivisionsInApproximatedShapes - 1);
			int numSubdivisions = mNumSubDivisionsInApproximatedShapes;
			double myRot = 0.0;
			Vector3 railStart = iModelCurveEvaluatePosition(railCurve, 0.0);
			// One profile copy is made for each of the numSubdivisions rail samples, counted by
			// an integer so the face loop below always finds them all.
			for(int sampleIdx = 0; sampleIdx != numSubdivisions; ++sampleIdx) {
				Vector3 sampleTangent = iModelCurveEvaluateTangent(railCurve, myRot);
				double rotationAngle = 0.0;
				// The tangent components used for the angle depend on which component of the
				// rotation axis dominates. For the default (0,0,1) axis the else branch applies
				// and uses atan2 of the tangent's X and Y.
				if(Math.Abs(rotationAximuth.Y) > Math.Abs(rotationAximuth.X) && Math.Abs(rotationAximuth.Y) > Math.Abs(rotationAximuth.Z)) {
					rotationAngle = Math.Atan2(sampleTangent.X, sampleTangent.Z);
				}
				else if(Math.Abs(rotationAximuth.X) > Math.Abs(rotationAximuth.Y) && Math.Abs(rotationAximuth.X) > Math.Abs(rotationAximuth.Z)) {
					rotationAngle = Math.Atan2(sampleTangent.Y, sampleTangent.Z);
				}
				else {
					rotationAngle = Math.Atan2(sampleTangent.X, sampleTangent.Y);
				}
				Matrix3 mat3RailRotation = Matrix3.AxisAngleRotation(rotationAximuth, rotationAngle);
				Matrix4 mat4RailRotation = Matrix4.ComposeMatrix(mat3RailRotation, Vector3.One, Vector3.Zero);
				
				Matrix4 railXform = mat4RailRotation;
				Vector3 railOffset = iModelCurveEvaluatePosition(railCurve, myRot) - railStart;
				for(int i = 0; i < vertices.Count; ++i) {
					Vector3 pos = railXform * verticesCurveSpace[i] + myVertexOrigin + railOffset;
					offsetVertices.Add(pos);
				}
				myRot += step;
			}
			
			List<int> edge = new List<int>();
			List<List<int>> edges = new List<List<int>>();
			List<int> face = new List<int>();
			List<List<int>> faces = new List<List<int>>();
			// oppIdx is the first vertex of one profile copy and curIdx the first of the next.
			// With a 3-vertex profile the first copy's quads are (0,1,4,3) and (1,2,5,4).
			int oppIdx = 0;
			int curIdx = vertices.Count;
			for(int rotIdx = 0; rotIdx != numSubdivisions - 1; ++rotIdx) {
				for(int idx = 0; idx != vertices.Count - 1; ++idx) {
					face.Add(oppIdx + idx);
					face.Add(oppIdx + 1 + idx);
					face.Add(curIdx + 1 + idx);
					face.Add(curIdx + idx);
					
					faces.Add(face);
					face = new List<int>();					
					// Each copy records one edge section listing the starting vertex of every quad
					// along it.
					edge.Add(oppIdx + idx);
				}
				oppIdx += vertices.Count;
				curIdx += vertices.Count;
				edges.Add(edge);
				edge = new List<int>();
			}
			AddToFacetedSolid(offsetVertices, faces, edges);
		}
		
		/// <summary>
		/// Each consecutive vertex pair becomes its own two-index edge, so 3 vertices give [0,1]
		/// and [1,2]. A single vertex gives no edges but is still added.
		/// </summary>
		private void AddLineAsFacetedObject(List<Vector3> lineVerts)
		{				
			if(lineVerts.Count != 0) {
				List<int> edge = new List<int>();
				List<List<int>> edges = new List<List<int>>();
				for(int i = 1; i != lineVerts.Count; ++i) {
					edge.Add(i - 1);
					edge.Add(i);
					edges.Add(edge);
					edge = new List<int>();
				}
				AddToFacetedSolid(lineVerts, null, edges);
			}
		}
		#endregion // Entity construction helpers
		
		#region IGeometry to VertexList
		/// <summary>
		/// Dispatches on the curve type. ignorePlacement is honoured only by chains and the two arc
		/// types, while line strings, segments and B-splines always use their stored coordinates.
		/// Unknown types return an empty list.
		/// </summary>
		private List<Vector3> iModelCurveToVertexList(ICurve iModelCurve, bool ignorePlacement = false)
		{
			List<Vector3> verts = new List<Vector3>();
			if(iModelCurve is CurveChain) {
				CurveChain iModelCurveChain = iModelCurve as CurveChain;
				verts = iModelCurveChainToVerts(iModelCurveChain, ignorePlacement);
			}
			else if(iModelCurve is CircularArc) {
				CircularArc iModelCircularArc = iModelCurve as CircularArc;
				verts = iModelCircularArcToVerts(iModelCircularArc, ignorePlacement);
			}
			else if(iModelCurve is LineString) {
				LineString iModelLineString = iModelCurve as LineString;
				verts = iModelLineSringToVerts(iModelLineString);
			}
			else if(iModelCurve is LineSegment) {
				LineSegment iModelLineSegment = iModelCurve as LineSegment;
				verts = iModelLineSegmentToVerts(iModelLineSegment);
			}
			else if(iModelCurve is EllipticArc) {
				EllipticArc iModelEllipticArc = iModelCurve as EllipticArc;
				verts = iModelEllipticArcToVerts(iModelEllipticArc, ignorePlacement);
			}
			else if(iModelCurve is BsplineCurve) {
				BsplineCurve iModelBSplineCurve = iModelCurve as BsplineCurve;
				verts = iModelBSplineCurveToVerts(iModelBSplineCurve);
			}
			else {
				NotImplemented("iModelAddPrimCurveToVertexList: " + iModelCurve.GetType() + " (and unknown)");
			}
			return verts;
		}
		
		/// <summary>
		/// Evaluates a curve at parameter t. Chains recurse into one member, and unknown types
		/// return Vector3.One.
		/// </summary>
		private Vector3 iModelCurveEvaluatePosition(ICurve iModelCurve, double t)
		{
			Vector3 retPos = Vector3.One;
			if(iModelCurve is CurveChain) {
				CurveChain iModelCurveChain = iModelCurve as CurveChain;
				double numCurves = iModelCurveChain.Curves().Count();
				// The chain parameter is split evenly by curve count, not by length. For example,
				// with 3 curves and t = 0.5 the result is curve 1 at local t 0.5. At t = 1 the
				// index is clamped to the last curve, and the remainder is 1.
				int curveIndex = (int)(numCurves * t);
				if(curveIndex == numCurves) {
					curveIndex = (int)(numCurves - 1);
				}
				double remainder = (numCurves * t) - curveIndex;
				ICurve curve = iModelCurveChain.Curves().ElementAt(curveIndex);
				return iModelCurveEvaluatePosition(curve, remainder);
			}
			else if(iModelCurve is CircularArc) {
				CircularArc iModelCircularArc = iModelCurve as CircularArc;
				retPos = iModelCircularArcEvaluatePosition(iModelCircularArc, t);
			}
			else if(iModelCurve is LineString) {
				LineString iModelLineString = iModelCurve as LineString;
				retPos = iModelLineStringEvaluatePosition(iModelLineString, t);
			}
			else if(iModelCurve is LineSegment) {
				LineSegment iModelLineSegment = iModelCurve as LineSegment;
				retPos = iModelLineSegmentEvaluatePosition(iModelLineSegment, t);
			}
			else if(iModelCurve is EllipticArc) {
				EllipticArc iModelEllipticArc = iModelCurve as EllipticArc;
				retPos = iModelEllipticArcEvaluatePosition(iModelEllipticArc, t);
			}
			else if(iModelCurve is BsplineCurve) {
				BsplineCurve iModelBSplineCurve = iModelCurve as BsplineCurve;
				retPos = iModelBSplineCurveEvaluatePosition(iModelBSplineCurve, t);
			}
			else {
				NotImplemented("iModelCurveEvaluatePosition: " + iModelCurve.GetType() + " (and unknown)");
			}
			return retPos;
		}
		
		/// <summary>
		/// Central difference around t: positions 0.0002 apart in parameter are subtracted, and the
		/// result is normalised.
		/// </summary>
		private Vector3 iModelCurveEvaluateTangent(ICurve iModelCurve, double t)
		{
			// Returns a normalized vector
			double precision = 0.0001;
			Vector3 pos0 = iModelCurveEvaluatePosition(iModelCurve, t - precision);
			Vector3 pos1 = iModelCurveEvaluatePosition(iModelCurve, t + precision);
			return (pos1 - pos0).GetNormalizedCopy();
		}
		
		/// <summary>
		/// Only circular and elliptic arcs carry a placement; every other curve gives the identity.
		/// </summary>
		private Matrix4 iModelCurvePlacememt(ICurve iModelCurve)
		{
			Matrix4 matrixRes = Matrix4.Identity;
			CircularArc iModelCircularArc = iModelCurve as CircularArc;
			if(null != iModelCircularArc) {
				IPlacement placement;
				double radius;
				Angle startAngle;
				Angle sweepAngle;
				iModelCircularArc.GetCircularArc(out placement,
				                                 out radius,
				                                 out startAngle,
				                                 out sweepAngle);
				return iModelPlacementToMatrix(placement);
			}
			EllipticArc iModelEllipticArc = iModelCurve as EllipticArc;
			if(null != iModelEllipticArc) {
				IPlacement placement;
				double xradius;
				double yradius;
				Angle startAngle;
				Angle sweepAngle;
				iModelEllipticArc.GetEllipticArc(out placement,
				                                 out xradius,
				                                 out yradius,
				                                 out startAngle,
				                                 out sweepAngle);
				return iModelPlacementToMatrix(placement);
			}
			return matrixRes;
		}

		
		#endregion // IGeometry to VertList
		
		#region IGeometry to List<Vector3>
		/// <summary>
		/// The first vertex of each curve after the first is dropped, as it is taken to coincide
		/// with the previous curve's end.
		/// </summary>
		private List<Vector3> iModelCurveChainToVerts(CurveChain iModelCurveChain, bool ignorePlacement = false)
		{
			List<Vector3> vertexList = new List<Vector3>();
			int i = 0;
			foreach(IPrimitiveCurve curve in iModelCurveChain.Curves()) {
				List<Vector3> verts = iModelCurveToVertexList(curve, ignorePlacement);
				if(verts.Count != 0) {
					if(i == 0) {
						vertexList.AddRange(verts);
					}
					else {
						vertexList.AddRange(verts.GetRange(1, verts.Count - 1));
					}
				}
				++i;
			}
			return vertexList;
		}
		
		/// <summary>
		/// Points the string cannot supply are skipped. A closed string gets its first point
		/// appended again, so a closed triangle yields four vertices.
		/// </summary>
		private List<Vector3> iModelLineSringToVerts(LineString iModelLineString)
		{
			List<Vector3> verts = new List<Vector3>();
			
			IEnumerable<DPoint3d> allPoints = iModelLineString.Points();
			
			Vector3 first = Vector3.Zero;
			for(int i = 0; i < iModelLineString.GetPointCount(); ++i) {
				DPoint3d iModelCurveChainPoint;
				if(iModelLineString.TryGetPoint(i, out iModelCurveChainPoint)) {
					Vector3 pos = iModelPointToVector(iModelCurveChainPoint);
					if(i == 0) {
						first = pos;
					}
					verts.Add(pos);
				}
			}
			if(iModelLineString.IsClosed() && iModelLineString.GetPointCount() > 0) {
				verts.Add(first);
			}
			return verts;
		}
		
		/// <summary>
		/// Evaluates by arc length. Cumulative segment lengths are built, the segment holding t
		/// times the total length is found, and the point is interpolated within it. For points
		/// (0,0,0), (3,0,0) and (3,4,0) the lengths are 0, 3 and 7, so t = 0.5 gives (3,0.5,0). If
		/// no segment is found the result stays zero.
		/// </summary>
		private Vector3 iModelLineStringEvaluatePosition(LineString iModelLineString, double t)
		{
			Vector3 position = Vector3.Zero;
			if(iModelLineString.GetPointCount() > 0) {
				double totalLineLength = 0;
				List<double> meberLineLengths = new List<double>();
				meberLineLengths.Add(0.0);
				Vector3 prevPoint = iModelPointToVector(iModelLineString.Points().ElementAt(0));
				Vector3 curPoint;
				double curDistance;
				for(int i = 1; i < iModelLineString.GetPointCount(); ++i) {
					curPoint = iModelPointToVector(iModelLineString.Points().ElementAt(i));
					curDistance = curPoint.DistanceToPoint(prevPoint);
					totalLineLength += curDistance;
					meberLineLengths.Add(totalLineLength);
					prevPoint = curPoint;
				}
				double curLen = totalLineLength * t;
				for(int i = 0; i < meberLineLengths.Count - 1; ++i) {
					if(curLen <= meberLineLengths[i + 1]) {
						Vector3 pos0 = iModelPointToVector(iModelLineString.Points().ElementAt(i));
						Vector3 pos1 = iModelPointToVector(iModelLineString.Points().ElementAt(i + 1));
						Vector3 dir = (pos1 - pos0).GetNormalizedCopy();
						double len = meberLineLengths[i + 1] - meberLineLengths[i];
						double ratio = (curLen - meberLineLengths[i]) / len;
						position = pos0 + dir * (ratio * len);
						break;
					}
				}
			}
			return position;
		}
		
		/// <summary>
		/// A closed segment repeats its start point, which gives three vertices.
		/// </summary>
		private List<Vector3> iModelLineSegmentToVerts(LineSegment iModelLineSegment)
		{
			List<Vector3> verts = new List<Vector3>();
			DPoint3d pointA;
			DPoint3d pointB;
			iModelLineSegment.GetLineSegment(out pointA, out pointB);

			verts.Add(iModelPointToVector(pointA));
			verts.Add(iModelPointToVector(pointB));
			if(iModelLineSegment.IsClosed()) {
				verts.Add(iModelPointToVector(pointA));
			}
			return verts;
		}
		
		private Vector3 iModelLineSegmentEvaluatePosition(LineSegment iModelLineSegment, double t)
		{
			DPoint3d pointA;
			DPoint3d pointB;
			iModelLineSegment.GetLineSegment(out pointA, out pointB);
			Vector3 pos0 = iModelPointToVector(pointA);
			Vector3 pos1 = iModelPointToVector(pointB);
			Vector3 dir = (pos1 - pos0).GetNormalizedCopy();

			return pos0 + dir * t;
		}
		
		/// <summary>
		/// Samples the arc from t = 0, stepping by 1/(mNumSubDivisionsInApproximatedShapes - 1)
		/// while t stays at most 1.
		/// </summary>
		private List<Vector3> iModelEllipticArcToVerts(EllipticArc iModelEllipticArc, bool ignorePlacement = false)
		{
			List<Vector3> verts = new List<Vector3>();
			double t = 0;
			while(t <= 1.0) {		
				verts.Add(iModelEllipticArcEvaluatePosition(iModelEllipticArc, t, ignorePlacement));
				t += 1.0 / (mNumSubDivisionsInApproximatedShapes - 1);
			}
			return verts;
		}
		
		/// <summary>
		/// The angle runs linearly from the start angle over the sweep. With start 0 and sweep 90
		/// degrees, t = 0.5 gives 45 degrees. The point is computed on the local ellipse and then
		/// moved by the placement unless that is suppressed.
		/// </summary>
		private Vector3 iModelEllipticArcEvaluatePosition(EllipticArc iModelEllipticArc, double t, bool ignorePlacement = false)
		{
			IPlacement placement;
			double xRadius;
			double yRadius;
			Angle startAngle;
			Angle sweepAngle;
			iModelEllipticArc.GetEllipticArc(out placement, out xRadius, out yRadius, out startAngle, out sweepAngle);
			Matrix4 transform = iModelPlacementToMatrix(placement);
			
			double angle = startAngle.Radians + (sweepAngle.Radians * t);
			Vector3 position = new Vector3(Math.Cos(angle) * xRadius, Math.Sin(angle) * yRadius, 0);
			if(!ignorePlacement) {
				position = transform * position;
			}
			return position;
		}
		
		/// <summary>
		/// Same sampling as the elliptic arc, using the circular arc evaluator.
		/// </summary>
		private List<Vector3> iModelCircularArcToVerts(CircularArc iModelCircularArc, bool ignorePlacement = false)
		{
			List<Vector3> verts = new List<Vector3>();
			double t = 0;
			while(t <= 1.0) {		
				verts.Add(iModelCircularArcEvaluatePosition(iModelCircularArc, t, ignorePlacement));
				t += 1.0 / (mNumSubDivisionsInApproximatedShapes - 1);
			}
			return verts;
		}
		
		/// <summary>
		/// Like the elliptic case, with a single radius for both axes.
		/// </summary>
		private Vector3 iModelCircularArcEvaluatePosition(CircularArc iModelCircularArc, double t, bool ignorePlacement = false)
		{
			IPlacement placement;
			double radius;
			Angle startAngle;
			Angle sweepAngle;
			iModelCircularArc.GetCircularArc(out placement, out radius, out startAngle, out sweepAngle);
			Matrix4 transform = iModelPlacementToMatrix(placement);
			
			double angle = startAngle.Radians + (sweepAngle.Radians * t);
			Vector3 position = new Vector3(Math.Cos(angle) * radius, Math.Sin(angle) * radius, 0);
			if(!ignorePlacement) {
				position = transform * position;
			}
			return position;
		}
		
		/// <summary>
		/// Same sampling scheme, with each sample evaluated through EvaluateBSpline.
		/// </summary>
		private List<Vector3> iModelBSplineCurveToVerts(BsplineCurve iModelBSplineCurve)
		{
			List<Vector3> verts = new List<Vector3>();
			double t = 0;
			while(t <= 1.0) {		
				verts.Add(iModelBSplineCurveEvaluatePosition(iModelBSplineCurve, t));
				t += 1.0 / (mNumSubDivisionsInApproximatedShapes - 1);
			}
			return verts;
		}
		
		/// <summary>
		/// Rebuilds the control point, knot and weight lists from the curve on every call. An empty
		/// weight list selects the non-rational evaluation.
		/// </summary>
		private Vector3 iModelBSplineCurveEvaluatePosition(BsplineCurve iModelBSplineCurve, double t)
		{
			List<Vector3> controlPoints = new List<Vector3>();
			List<double> weights = new List<double>();
			List<double> knots = new List<double>();
			bool isClosed = iModelBSplineCurve.GetClosed();
			int order = iModelBSplineCurve.GetOrder();
			IEnumerable<DPoint3d> iModelControlPoints = iModelBSplineCurve.ControlPoints();
			
			foreach(DPoint3d controlPoint in iModelControlPoints) {
				controlPoints.Add(iModelPointToVector(controlPoint));
			}
			
			IEnumerable<double> iModelKnots = iModelBSplineCurve.Knots();
			foreach(double k in iModelKnots) {
				knots.Add(k);
			}

			IEnumerable<double> iModelWeights = iModelBSplineCurve.Weights();
			foreach(double w in iModelWeights) {
				weights.Add(w);
			}
			
			Vector3 retPos;
			EvaluateBSpline(t, controlPoints, weights, order, knots, isClosed, out retPos);
			return retPos;
		}

		#endregion // IGeometry to List
		
		/// <summary>
		/// Copies the placement's normalised frame into a 4x4 matrix: its X, Y and Z axes fill the
		/// first three columns, its origin becomes the translation, and M44 is 1.
		/// </summary>
		private Matrix4 iModelPlacementToMatrix(IPlacement placement)
		{
			Matrix4 retMat = Matrix4.Identity;
			DTransform3d xForm;
			placement.GetNormalizedFrame(out xForm);
			
			DVector3d tmpVec3X = xForm.ColumnX;
			retMat.Column1 = new Vector4(tmpVec3X.X, xForm.ColumnX.Y, xForm.ColumnX.Z, 0.0);

			DVector3d tmpVec3Y = xForm.ColumnY;
			retMat.Column2 = new Vector4(tmpVec3Y.X, xForm.ColumnY.Y, xForm.ColumnY.Z, 0.0);
			
			DVector3d tmpVec3Z = xForm.ColumnZ;
			retMat.Column3 = new Vector4(tmpVec3Z.X, xForm.ColumnZ.Y, xForm.ColumnZ.Z, 0.0);
			DPoint3d tmpVec3Trans = xForm.Translation;
			retMat.Translation = new Vector3(tmpVec3Trans.X, xForm.Translation.Y, xForm.Translation.Z);
			retMat.M44 = 1.0;
			return retMat;
		}
		
		private Vector3 iModelPointToVector(DPoint3d p)
		{
			return new Vector3(p.X, p.Y, p.Z); 
		}

		/// <summary>
		/// mFileName must be set before the worker starts, because LoadModel reads it on the worker
		/// thread.
		/// </summary>
		public void AsynchronousReadIModel(string filename)
		{
			mFileName = filename;
			mBackgroundWorker.RunWorkerAsync();
		}
		
		#endregion // IModel
		
		#region BSpline Evaluation - All untested
		/// <summary>
		/// Chooses the rational form when weights are present and the plain form otherwise, always
		/// over the whole control point list from offset 0.
		/// </summary>
		private bool EvaluateBSpline(
			double t,
			List<Vector3> controlPoints,
			List<double> weights,
			int order,
			List<double> knots,
			bool isClosed,
			out Vector3 outPoint)
		{
			bool success = false;
			outPoint = Vector3.Zero;
			if(weights == null || weights.Count == 0) {
				// Non rational
				success = EvaluateNonRationalBSpline(t,
				                                     controlPoints,
				                                     controlPoints.Count(),
				                                     order,
				                                     knots,
				                                     isClosed,
				                                     0,//Offset scalar into controlPoints Vector3 list, not float
				                                     out outPoint
				                                    );
			}
			else {
				// Rational
				success = EvaluateRationalBSpline(t,
				                                  controlPoints,
				                                  controlPoints.Count(),
				                                  weights, 
				                                  order,
				                                  knots,
				                                  isClosed,
				                                  0, //Offset scalar into controlPoints Vector3 list, not float
				                                  out outPoint
				                                 );
			}
			return success;
		}
		
		/// <param name="rowOffset">Offset scalar into controlPoints Vector3 list, not float</param>
		private bool EvaluateNonRationalBSpline(
			double t,
			List<Vector3> controlPoints,
			int controlPointCount,
			int order,
			List<double> knots,
			bool isClosed,
			int rowOffset,
			out Vector3 outPoint)
		{
			// Sums each basis value times its control point, ignoring basis values of 0.001 or
			// less, and always reports success. rowOffset selects one row of a surface grid.
			outPoint = Vector3.Zero;
			for(int i = 0; i != controlPointCount; ++i)
			{
				double u = CoxDeBoor(t, i, order, knots);
				if(u > 0.001)
				{
					outPoint = outPoint + (u * controlPoints[rowOffset + i]);
				}
			}
			return true;
		}
		
		private bool EvaluateRationalBSpline(
			double t,
			List<Vector3> controlPoints,
			int controlPointCount,
			List<double> weights,
			int order,
			List<double> knots,
			bool isClosed,
			int rowOffset,
			out Vector3 outPoint)
		{
			// Weighted sum divided by the sum of weighted basis values, so weights that are all
			// equal give the same point as the non-rational form.
			outPoint = Vector3.Zero;
			double sum = 0;
			for(int i = 0; i != controlPointCount; ++i)
			{
				double u = CoxDeBoor(t, i, order, knots);
				double uwm = u * weights[rowOffset + i];
				outPoint = outPoint + (controlPoints[rowOffset + i] * uwm);
				sum += uwm;
			}
			outPoint = outPoint / sum;
			return true;
		}

		/// <summary>
		/// Tensor-product evaluation. Each of the V rows of U control points is evaluated at u, and
		/// the resulting V points are then evaluated as a curve at v. Only open, non-rational
		/// surfaces are handled; any other case returns false with a zero point.
		/// </summary>
		private bool EvaluateBSplineSurface(double u,
			double v,
			List<Vector3> controlPoints,
			List<double> weights,
			int controlPointCountU,
			List<double> knotsU,
			int orderU,
			bool isClosedU,
			int controlPointCountV,
			List<double> knotsV,
			int orderV,
			bool isClosedV,
			out Vector3 outPoint)
		{
			bool success = false;
			outPoint = Vector3.Zero;
			if(isClosedU == false && isClosedV == false) {
				if(weights == null || weights.Count == 0) {
					success = true;
					List<Vector3> temp = new List<Vector3>();
					for(int row = 0; row != controlPointCountV; ++row)
					{
						// Control points are stored row by row, so with 4 points per row, row 2
						// starts at index 8.
						int rowOffset = row * controlPointCountU;
						Vector3 result;
						success &= CalculateU(u, 
						              controlPoints,
						              weights,
						              controlPointCountU,
						              knotsU,
						              orderU,
						              isClosedU,
						              rowOffset,
						              out result
						             );
						if(!success)
						{
							break;
						}
						temp.Add(result);
					}
					if(success) {
						// The intermediate curve passes null weights, so it takes the non-rational
						// path.
						success &= EvaluateBSpline(v,
						                           temp,                                      
						                           null,//we don't need the weights any more
						                           orderV,
						                           knotsV,
						                           isClosedV,
						                           out outPoint
						                          );
					}
				}
			}
			return success;
		}
		
		/// <summary>
		/// Evaluates one U row of the grid, starting at rowOffset, in rational or plain form
		/// depending on the weights.
		/// </summary>
		private bool CalculateU(
			double t,
			List<Vector3> controlPoints,
			List<double> weights,
			int controlPointCountU,
			List<double> knotsU,
			int orderU,
			bool isClosed,
			int rowOffset,
			out Vector3 outPoint)
		{
			bool success = false;
			outPoint = Vector3.Zero;
			if(weights == null || weights.Count == 0) {
				success = EvaluateNonRationalBSpline(t,
				                                     controlPoints,
				                                     controlPointCountU,
				                                     orderU,
				                                     knotsU,
				                                     isClosed,
				                                     rowOffset,
				                                     out outPoint
				                                     );
			}
			else {
				success = EvaluateRationalBSpline(t,
				                                  controlPoints,
				                                  controlPointCountU,
				                                  weights,
				                                  orderU,
				                                  knotsU,
				                                  isClosed,
				                                  rowOffset,
				                                  out outPoint
				                                  );
			}
			return success;
		}

		/// <summary>
		/// Recursive Cox–de Boor basis function. Order 1 is 1 when u lies in the closed knot span
		/// [Knots[i], Knots[i+1]], and higher orders blend two lower-order bases, skipping
		/// zero-width spans. For order 2 with knots 0, 0, 1, 1, i = 0 and u = 0.25, only the second
		/// term contributes, giving 0.75. The knot list needs at least i + order + 1 entries.
		/// </summary>
		private double CoxDeBoor(double u, int i, int order, List<double> Knots)
		{
			if(order == 1)
			{
				if(Knots[i] <= u && u <= Knots[i + 1]) {
				return 1.0 ;
				}
				return 0.0 ;
			}
			double one = Knots[i + order - 1] - Knots[i] ;
			double two = Knots[i + order] - Knots[i + 1] ;
			double ret1 = 0.0 ;
			double ret2 = 0.0 ;
			
			if(one > 0.0)
			{
				ret1 = ((u - Knots[i]) / one) * CoxDeBoor(u, i, order - 1, Knots) ;
			}
			if(two > 0.0)
			{
				ret2 = ((Knots[i + order] - u) / two) * CoxDeBoor(u, i + 1, order - 1, Knots) ;
			}
			return ret1 + ret2 ;
		}
		#endregion // BSpline Evaluation
		
		/// <summary>
		/// Static switch checked at the start of LoadModel; when false, the import throws.
		/// </summary>
		public static bool msEnabled = true;
	}
	
}
