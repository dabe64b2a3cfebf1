using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.StruCad;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Applications.StruWalker.Controls.Clash
{
	/// <summary>
	/// The tests a clash job runs: which entities take part, whether two entities overlap, and
	/// whether an entity lies within the minimum distance of another; with the default filters and
	/// the texts shown for results.
	/// </summary>
	public static class ClashBusinessLogic
	{
		/// <summary>
		/// Objects a clash job leaves out.
		/// </summary>
		[Flags]
		public enum OmitFlags
		{
			None = 0,
			OmitDummyObjects = 1,
			OmitWelds = 2
		}

		private const string IsDummyAttributeKey = "IsDummy";
		private const string BodyTypeAttributeKey = "BodyType";

		/// <summary>
		/// Direction of the rays cast to tell inside from outside; skewed so that it runs along no
		/// axis or usual face of a steel part.
		/// </summary>
		private static readonly Vector3 RayDirection = Normalised(new Vector3(0.5773, 0.6172, 0.5345));

		#region Jobs and filters

		/// <summary>
		/// Adds a completed job holding the clashes that came with the model from the program it was
		/// made in, unless the document already has a job of that name.
		/// </summary>
		public static void AddStruCadClashJob(StruWalkerDocument document, StruWalkerModel model)
		{
			string name = string.Format("{0} - {1}", model.Name, StruCadSystemStrings.ClashCaption);
			if (document.ClashJobs.Any(job => job.Name == name))
			{
				return;
			}
			ClashJob clashJob = new ClashJob(document.Units);
			clashJob.Name = name;
			Matrix4 modelTransform = model.ModelTransform;
			int reference = 1;
			foreach (StruWalkerClash clash in model.Clashes)
			{
				ClashResult result = new ClashResult(clashJob);
				result.Reference = reference++;
				result.Location = modelTransform * clash.Location;
				result.Type = ClashResult.ResultType.Overlap;
				result.Notes = clash.Type.ToString();
				clashJob.Results.Add(result);
			}
			clashJob.Status = ClashJob.ClashStatus.Completed;
			clashJob.PreviousStatus = ClashJob.ClashStatus.Completed;
			document.ClashJobs.Add(clashJob);
		}

		/// <summary>
		/// Adds to the job, once for each kind of model, a locked filter leaving out dummy objects.
		/// </summary>
		public static void CreateDummyFilter(ReadOnlyCollection<StruWalkerModel> models, ClashJob clashJob)
		{
			AddFilters(models, clashJob, IsDummyAttributeKey, ClashFilter.SimpleType.Boolean, true);
		}

		/// <summary>
		/// Adds to the job, once for each kind of model, a locked filter leaving out welds.
		/// </summary>
		public static void CreateWeldFilter(ReadOnlyCollection<StruWalkerModel> models, ClashJob clashJob)
		{
			AddFilters(models, clashJob, BodyTypeAttributeKey, ClashFilter.SimpleType.Enumeration, Body.BodyType.Weld);
		}

		private static void AddFilters(ReadOnlyCollection<StruWalkerModel> models, ClashJob clashJob, string attributeKey, ClashFilter.SimpleType type, object value)
		{
			foreach (StruWalkerModel.ModelSource source in models.Select(model => model.Source).Distinct())
			{
				if (!clashJob.Filters.Any(filter => filter.Source == source && filter.AttributeKey == attributeKey && object.Equals(filter.FilterValue, value)))
				{
					ClashFilter filter = new ClashFilter(source, attributeKey, type, ClashFilter.FilterOperator.Equals, value);
					filter.Locked = true;
					clashJob.Filters.Add(filter);
				}
			}
		}

		/// <summary>
		/// The entity's name, else its mark, else its model's name with its place in the model.
		/// </summary>
		public static string FindEntityLabelText(Entity entity)
		{
			if (entity == null)
			{
				return string.Empty;
			}
			string label;
			if (GetText(entity, "Name", out label) || GetText(entity, "Mark", out label))
			{
				return label;
			}
			return string.Format("{0} [{1}]", entity.ParentModel.Name, entity.ParentModel.Entities.IndexOf(entity) + 1);
		}

		private static bool GetText(Entity entity, string key, out string text)
		{
			AttributeDefinition definition = entity.ParentModel.GetAttributeDefinition(key);
			object value = null;
			if (definition != null && entity.GetAttribute(definition, out value) && value != null && value.ToString().Length > 0)
			{
				text = value.ToString();
				return true;
			}
			text = null;
			return false;
		}

		public static string FindResultStatusText(ClashResult.ResultStatus status)
		{
			switch (status)
			{
				case ClashResult.ResultStatus.Reviewed:
					return StruCadSystemStrings.ReviewedCaption;
				case ClashResult.ResultStatus.NoAction:
					return StruCadSystemStrings.NoActionCaption;
				case ClashResult.ResultStatus.Logged:
					return StruCadSystemStrings.LoggedCaption;
				case ClashResult.ResultStatus.Resolved:
					return StruCadSystemStrings.ResolvedCaption;
				case ClashResult.ResultStatus.Critical:
					return StruCadSystemStrings.CriticalCaption;
				default:
					return StruCadSystemStrings.NotReviewedCaption;
			}
		}

		#endregion

		#region Taking part

		/// <summary>
		/// Puts the entities of every selection group into the tree, each tagged with its group's
		/// place in the list and held by its world box grown by the tolerance (shrunk when it is
		/// negative). Entities a filter leaves out go to removeList, when given, instead. Nothing is
		/// added when the check is off.
		/// </summary>
		public static void PopulateOcTree(bool check, ClashPackage clashPackage, Dictionary<StruWalkerModel, Dictionary<ClashFilter, AttributeDefinition>> attributeDefinitionMap, List<KeyValuePair<List<Entity>, bool>> entityGroups, double tolerance, BoxOcTree<Entity> ocTree, BackgroundWorker backgroundWorker, List<Entity> removeList)
		{
			if (!check)
			{
				return;
			}
			int total = Math.Max(1, entityGroups.Sum(group => group.Key.Count));
			int done = 0;
			int previousProgress = -1;
			for (int groupIndex = 0; groupIndex < entityGroups.Count; groupIndex++)
			{
				foreach (Entity entity in entityGroups[groupIndex].Key)
				{
					done++;
					if (IsFilteredOut(entity, attributeDefinitionMap))
					{
						if (removeList != null && !removeList.Contains(entity))
						{
							removeList.Add(entity);
						}
						continue;
					}
					Box box = entity.WorldBoundingBox;
					if (!box.IsDefined)
					{
						continue;
					}
					Vector3 grow = new Vector3(tolerance, tolerance, tolerance);
					Vector3 min = box.MinPoint - grow;
					Vector3 max = box.MaxPoint + grow;
					// A box shrunk past itself keeps its centre.
					Vector3 centre = box.Centre;
					min = new Vector3(Math.Min(min.X, centre.X), Math.Min(min.Y, centre.Y), Math.Min(min.Z, centre.Z));
					max = new Vector3(Math.Max(max.X, centre.X), Math.Max(max.Y, centre.Y), Math.Max(max.Z, centre.Z));
					entity.Tag = groupIndex;
					ocTree.Add(new KeyValuePair<Entity, Box>(entity, new Box(min, max)));
				}
				int progress = done * 100 / total;
				if (backgroundWorker != null && backgroundWorker.WorkerReportsProgress && progress != previousProgress)
				{
					backgroundWorker.ReportProgress(progress, (int)ClashJob.ProgressPhase.CalculatingObjects);
					previousProgress = progress;
				}
			}
		}

		/// <summary>
		/// True when a filter of the entity's model matches the entity's (or its body's) value.
		/// </summary>
		private static bool IsFilteredOut(Entity entity, Dictionary<StruWalkerModel, Dictionary<ClashFilter, AttributeDefinition>> attributeDefinitionMap)
		{
			Dictionary<ClashFilter, AttributeDefinition> filters;
			if (attributeDefinitionMap == null || !attributeDefinitionMap.TryGetValue(entity.ParentModel, out filters))
			{
				return false;
			}
			foreach (KeyValuePair<ClashFilter, AttributeDefinition> pair in filters)
			{
				object value;
				if (entity.GetAttribute(pair.Value, out value) && Matches(pair.Key, value))
				{
					return true;
				}
			}
			return false;
		}

		private static bool Matches(ClashFilter filter, object value)
		{
			if (value == null || filter.FilterValue == null)
			{
				return false;
			}
			switch (filter.Operator)
			{
				case ClashFilter.FilterOperator.Equals:
					if (value is Enum || filter.FilterValue is Enum)
					{
						return Convert.ToInt64(value) == Convert.ToInt64(filter.FilterValue);
					}
					return string.Equals(Convert.ToString(value), Convert.ToString(filter.FilterValue), StringComparison.OrdinalIgnoreCase);
				case ClashFilter.FilterOperator.LessThan:
				case ClashFilter.FilterOperator.GreaterThan:
					double number;
					double limit;
					if (!double.TryParse(Convert.ToString(value), out number) || !double.TryParse(Convert.ToString(filter.FilterValue), out limit))
					{
						return false;
					}
					return filter.Operator == ClashFilter.FilterOperator.LessThan ? number < limit : number > limit;
				case ClashFilter.FilterOperator.StartsWith:
					return Convert.ToString(value).StartsWith(Convert.ToString(filter.FilterValue), StringComparison.OrdinalIgnoreCase);
				case ClashFilter.FilterOperator.EndsWith:
					return Convert.ToString(value).EndsWith(Convert.ToString(filter.FilterValue), StringComparison.OrdinalIgnoreCase);
				case ClashFilter.FilterOperator.Contains:
					return Convert.ToString(value).IndexOf(Convert.ToString(filter.FilterValue), StringComparison.OrdinalIgnoreCase) >= 0;
			}
			return false;
		}

		#endregion

		#region Overlap

		/// <summary>
		/// Whether the solids of two entities overlap by more than the tolerance: a corner of one
		/// lies inside the other, or an edge of one passes through a face of the other. The point
		/// returned is the middle of what was found. OverlapWithErrors is given, with the error in
		/// the notes, when the solids could not be tested. The world solid of A is kept in
		/// rawSolidA for the next pair with the same A.
		/// </summary>
		public static ClashResult.ResultType ClashEntities(ClashPackage clashPackage, Dictionary<Entity, BrepSolid> clashEntityCache, KeyValuePair<Entity, Box> entityBoxA, KeyValuePair<Entity, Box> entityBoxB, ref BrepSolid rawSolidA, out string notes, out Vector3 intersectionCentre, double clashTolerance, double clashTTolerance)
		{
			notes = string.Empty;
			intersectionCentre = Vector3.Zero;
			if (!entityBoxA.Value.Intersects(entityBoxB.Value))
			{
				return ClashResult.ResultType.NoResult;
			}
			try
			{
				if (rawSolidA == null)
				{
					rawSolidA = GetWorldSolid(entityBoxA.Key, clashEntityCache);
				}
				BrepSolid solidB = GetWorldSolid(entityBoxB.Key, clashEntityCache);
				if (rawSolidA == null || solidB == null)
				{
					return ClashResult.ResultType.NoResult;
				}
				List<Vector3> evidence = new List<Vector3>();
				double tolerance = Math.Max(clashTolerance, clashTTolerance);
				FindPenetration(rawSolidA, solidB, tolerance, evidence);
				FindPenetration(solidB, rawSolidA, tolerance, evidence);
				if (evidence.Count == 0)
				{
					return ClashResult.ResultType.NoResult;
				}
				intersectionCentre = evidence.Aggregate(Vector3.Zero, (sum, point) => sum + point) / evidence.Count;
				return ClashResult.ResultType.Overlap;
			}
			catch (Exception exception)
			{
				notes = exception.Message;
				Box overlap = Overlap(entityBoxA.Value, entityBoxB.Value);
				intersectionCentre = overlap.IsDefined ? overlap.Centre : entityBoxA.Value.Centre;
				return ClashResult.ResultType.OverlapWithErrors;
			}
		}

		/// <summary>
		/// Adds the corners of B lying inside A, and the points where the edges of B pass through
		/// the plane faces of A.
		/// </summary>
		private static void FindPenetration(BrepSolid solidA, BrepSolid solidB, double tolerance, List<Vector3> evidence)
		{
			List<Face> facesA = solidA.FaceList.ToList();
			foreach (Vertex vertex in solidB.VertexList)
			{
				if (IsInside(vertex.Position, facesA, tolerance))
				{
					evidence.Add(vertex.Position);
				}
			}
			foreach (Edge edge in solidB.EdgeList)
			{
				Vector3 start = edge.StartVertex.Position;
				Vector3 end = edge.EndVertex.Position;
				Vector3 along = end - start;
				double length = along.Length();
				if (length <= tolerance)
				{
					continue;
				}
				foreach (Face face in facesA)
				{
					Plane plane = face.Surface as Plane;
					if (plane == null)
					{
						continue;
					}
					double startDistance = plane.Normal % start + plane.Distance;
					double endDistance = plane.Normal % end + plane.Distance;
					// The edge must cross the plane by more than the tolerance on both sides.
					if ((startDistance > tolerance && endDistance < -tolerance) || (startDistance < -tolerance && endDistance > tolerance))
					{
						Vector3 crossing = start + along * (startDistance / (startDistance - endDistance));
						if (face.PointInPlaneFaceCheckInnerLoops(crossing) == Face.PointOnFaceState.OnFace)
						{
							evidence.Add(crossing);
						}
					}
				}
			}
		}

		/// <summary>
		/// Whether a point lies inside the solid bounded by the faces, further than the tolerance
		/// from its plane faces: a ray from the point crosses the faces an odd number of times.
		/// </summary>
		private static bool IsInside(Vector3 point, List<Face> faces, double tolerance)
		{
			int crossings = 0;
			Line ray = new Line(point, RayDirection);
			foreach (Face face in faces)
			{
				Plane plane = face.Surface as Plane;
				if (plane != null)
				{
					double distance = plane.Normal % point + plane.Distance;
					if (Math.Abs(distance) <= tolerance && face.PointInPlaneFaceCheckInnerLoops(point - plane.Normal * distance) != Face.PointOnFaceState.NotOnFace)
					{
						// On the boundary: touching is no overlap.
						return false;
					}
					Vector3? hit = Intersect.LinePlane(ray, plane);
					if (hit.HasValue && (hit.Value - point) % RayDirection > 0.0 && face.PointInPlaneFaceCheckInnerLoops(hit.Value) != Face.PointOnFaceState.NotOnFace)
					{
						crossings++;
					}
				}
				else if (face.Surface is Cone)
				{
					foreach (Vector3 hit in Intersect.LineCone(ray, (Cone)face.Surface) ?? new Vector3[0])
					{
						if ((hit - point) % RayDirection > 0.0 && face.PointInConeFaceOuterLoops(hit, 0.001) != Face.PointOnFaceState.NotOnFace)
						{
							crossings++;
						}
					}
				}
			}
			return crossings % 2 == 1;
		}

		#endregion

		#region Minimum distance

		/// <summary>
		/// Whether two entities lie apart by more than the minimum distance: MinimumDistance when
		/// no corner or edge point of either comes within twice the half distance (plus the
		/// tolerance) of the other's solid, else NoResult. MinimumDistanceWithErrors when the solids
		/// could not be measured.
		/// </summary>
		public static ClashResult.ResultType MinimumDistanceEntities(double halfMinimumDistance, double tolerance, Dictionary<Entity, BrepSolid> rawSolidCache, KeyValuePair<Entity, Box> entityBoxA, KeyValuePair<Entity, Box> entityBoxB, BrepSolid rawSolidA, ClashPackage clashPackage, out string notes)
		{
			notes = string.Empty;
			try
			{
				BrepSolid solidA = rawSolidA ?? GetWorldSolid(entityBoxA.Key, rawSolidCache);
				BrepSolid solidB = GetWorldSolid(entityBoxB.Key, rawSolidCache);
				if (solidA == null || solidB == null)
				{
					return ClashResult.ResultType.MinimumDistance;
				}
				double limit = 2.0 * halfMinimumDistance + tolerance;
				double distance = Math.Min(Distance(solidA, solidB), Distance(solidB, solidA));
				return distance <= limit ? ClashResult.ResultType.NoResult : ClashResult.ResultType.MinimumDistance;
			}
			catch (Exception exception)
			{
				notes = exception.Message;
				return ClashResult.ResultType.MinimumDistanceWithErrors;
			}
		}

		/// <summary>
		/// The least distance from the corners and edge midpoints of B to the plane faces of A, or
		/// to A's corners where B's points lie off those faces.
		/// </summary>
		private static double Distance(BrepSolid solidA, BrepSolid solidB)
		{
			List<Vector3> points = solidB.VertexList.Select(vertex => vertex.Position).ToList();
			points.AddRange(solidB.EdgeList.Select(edge => (edge.StartVertex.Position + edge.EndVertex.Position) * 0.5));
			List<Face> faces = solidA.FaceList.ToList();
			List<Vector3> corners = solidA.VertexList.Select(vertex => vertex.Position).ToList();
			double best = double.MaxValue;
			foreach (Vector3 point in points)
			{
				if (IsInside(point, faces, 0.0))
				{
					return 0.0;
				}
				foreach (Face face in faces)
				{
					Plane plane = face.Surface as Plane;
					if (plane != null)
					{
						double distance = plane.Normal % point + plane.Distance;
						if (face.PointInPlaneFaceCheckInnerLoops(point - plane.Normal * distance) != Face.PointOnFaceState.NotOnFace)
						{
							best = Math.Min(best, Math.Abs(distance));
						}
					}
				}
				foreach (Vector3 corner in corners)
				{
					best = Math.Min(best, (corner - point).Length());
				}
			}
			return best;
		}

		#endregion

		#region Solids

		/// <summary>
		/// The entity's solid placed in the world, made once per entity while the cache lives.
		/// </summary>
		private static BrepSolid GetWorldSolid(Entity entity, Dictionary<Entity, BrepSolid> cache)
		{
			BrepSolid solid;
			if (cache != null && cache.TryGetValue(entity, out solid))
			{
				return solid;
			}
			BrepSolid source = entity.Body != null ? entity.Body.ExtractBrepSolid() : null;
			solid = source != null ? source.Clone() : null;
			if (solid != null)
			{
				solid.Transform(entity.ParentModel.ModelTransform * entity.EntityTransform);
			}
			if (cache != null)
			{
				cache[entity] = solid;
			}
			return solid;
		}

		private static Box Overlap(Box a, Box b)
		{
			Vector3 min = new Vector3(Math.Max(a.MinPoint.X, b.MinPoint.X), Math.Max(a.MinPoint.Y, b.MinPoint.Y), Math.Max(a.MinPoint.Z, b.MinPoint.Z));
			Vector3 max = new Vector3(Math.Min(a.MaxPoint.X, b.MaxPoint.X), Math.Min(a.MaxPoint.Y, b.MaxPoint.Y), Math.Min(a.MaxPoint.Z, b.MaxPoint.Z));
			return min.X <= max.X && min.Y <= max.Y && min.Z <= max.Z ? new Box(min, max) : new Box();
		}

		private static Vector3 Normalised(Vector3 vector)
		{
			vector.Normalize();
			return vector;
		}

		#endregion
	}
}
