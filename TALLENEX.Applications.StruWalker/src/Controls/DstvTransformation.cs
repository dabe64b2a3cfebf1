/*
 * Reworks DSTV (steel fabrication NC) data so that secondary parts can be laid out on a main
 * member. The object is built around one main member and is called in this order: failure
 * filtering, then the main member translation adjustment, then the per-part transformations. Those
 * three steps share the caller's failure and to-do dictionaries, which they fill in place. The
 * static infill routines then read the to-do dictionary to move infill plate holes onto the main
 * part. They also take out the main part's cellular beam openings that an infill replaces, and add
 * the remaining half-opening contours.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.DSTV;
using TALLENEX.StruCam;
using TALLENEX.Shared.Geometry;
using TALLENEX.Applications.Cam.Geometry;
using TALLENEX.Applications.StruWalker.Controls.AWS;
using TALLENEX.Applications.StruWalker.Controls.LayoutMarking;
using TALLENEX.Applications.StruWalker.Controls.WeldMarking.DSTVExport;
using TALLENEX.Applications.StruWalker.Core.LayoutMarking;
namespace TALLENEX.Applications.StruWalker.Controls
{
	public class DstvTransformation
	{
		/// <summary>
		/// Main member whose body and entity transform every instance method measures against; set
		/// once by the constructor.
		/// </summary>
		private readonly Entity mMainMember;

		/// <summary>
		/// Records a failure per GUID for secondary parts that have bend lines or an unsupported
		/// shape. The list itself is left unchanged. A part with no CAM file name, no Mark
		/// attribute or no readable DSTV data is skipped and gets no entry.
		/// </summary>
		public void FilterOutSecondaryPartsWithUnSupportedDstv(List<Entity> secondaryPartsList, Dictionary<Guid, WeldLayoutPlacementResult> mFailureResults)
		{
			// go through in reverse order
			for (int i = secondaryPartsList.Count - 1; i >= 0; i--)
			{
				Entity secondaryPart = secondaryPartsList[i];
				secondaryPart.GetAttribute<string>("GUID", out string entityGuidString);
				// A missing GUID maps to Guid.Empty, so all such parts share one key and only the
				// first failure among them is kept.
				Guid entityGuid = !string.IsNullOrEmpty(entityGuidString) ? new Guid(entityGuidString) : Guid.Empty;

				string camFileName = secondaryPart.GetCamFileName();
				if (string.IsNullOrEmpty(camFileName) || secondaryPart.GetAttribute<string>("Mark", out string entityMark) == false)
				{
					continue;
				}

				DstvData dstvData = DstvDataExtensions.GetDstvData(camFileName);
				if (dstvData == null)
				{
					continue;
				}

				// is this a secondary member and if so what is the profile
				if (dstvData.HasBendLines)
				{
					// An existing entry for the GUID is never overwritten, so the first recorded
					// failure wins.
					if (mFailureResults.ContainsKey(entityGuid) == false)
					{
						mFailureResults.Add(entityGuid, WeldLayoutPlacementResult.FAIL_BendsInDSTV);
					}
					// Bend lines take precedence: a bent part is not also tested for shape
					// support.
					continue;
				}

				if (SupportedShapes.SecondaryShapeSupported(dstvData) == false)
				{
					if (mFailureResults.ContainsKey(entityGuid) == false)
					{
						mFailureResults.Add(entityGuid, WeldLayoutPlacementResult.FAIL_UnSupportedSecondaryPart);
					}
				}
			}
		}

		/// <summary>
		/// Stores the main member; call GetMainMemberTranslationAdjustment before
		/// CreateDstvTransformationsForSecondaryParts, which needs its result.
		/// </summary>
		public DstvTransformation(Entity mainMember)
		{
			mMainMember = mainMember;
		}

		/// <summary>
		/// Returns the offset that puts the member's smallest body X at zero and shifts by half the
		/// profile height and half the flange width. Example: minX 150, height 400, flange 200
		/// gives (-150, 200, 100).
		/// </summary>
		public Vector3 GetMainMemberTranslationAdjustment(DstvData dstvMainPartData)
		{
			// translation to bottom left corner of cross section
			double minX = mMainMember.Body.ExtractBrepSolid().VertexList.Min(x => x.Position.X);
			double flangeWidth = dstvMainPartData.Header.FlangeWidth;
			double sectionHeight = dstvMainPartData.Header.ProfileHeight;
			Vector3 mainMemberTranslationAdjustment = new Vector3(-minX, 0.5 * sectionHeight, 0.5 * flangeWidth);
			return mainMemberTranslationAdjustment;
		}

		/// <summary>
		/// Fills the to-do dictionary with two transforms for each usable secondary part: part to
		/// main part, and DSTV part to DSTV main. Plates go through DstvPlateOrientation; a plate
		/// that cannot be oriented gets FAIL_NoValidTransformFound. Parts are skipped on the same
		/// conditions as in the filter above.
		/// </summary>
		public void CreateDstvTransformationsForSecondaryParts(Dictionary<Guid, WeldLayoutPlacementResult> mFailureResults, Vector3 mainMemberTranslationAdjustment, Dictionary<Entity, SeconardaryPartTransformations> mSecondaryPartsToDo, List<Entity> secondaryPartsList)
		{
			foreach (Entity secondaryPart in secondaryPartsList)
			{
				secondaryPart.GetAttribute<string>("GUID", out string entityGuidString);
				Guid entityGuid = !string.IsNullOrEmpty(entityGuidString) ? new Guid(entityGuidString) : Guid.Empty;

				string camFileName = secondaryPart.GetCamFileName();
				if (string.IsNullOrEmpty(camFileName) || secondaryPart.GetAttribute<string>("Mark", out string entityMark) == false)
				{
					continue;
				}

				DstvData dstvData = DstvDataExtensions.GetDstvData(camFileName);
				if (dstvData == null)
				{
					continue;
				}
				if (dstvData.Header.Shape == DstvUtility.Shape.Plate)
				{
					AWS.DstvPlateOrientation dstvPlateOrientation =
						new AWS.DstvPlateOrientation(dstvData, secondaryPart, mMainMember.EntityTransform, mainMemberTranslationAdjustment);
					// Plates get the raw transform first; OrientatePlate then produces the
					// oriented transform stored as DstvSecondaryPartToDstvMain.
					dstvPlateOrientation.CalculateSecondaryToMainPartTransformation(out Matrix4 secondaryPartToMainPart);
					if (dstvPlateOrientation.OrientatePlate(out Matrix4 secondaryPartToMainPartOriented))
					{
						// A part already in the dictionary keeps its first transforms.
						if (mSecondaryPartsToDo.ContainsKey(secondaryPart) == false)
						{
							SeconardaryPartTransformations transformations = new SeconardaryPartTransformations
							{
								SecondaryToMainPart = secondaryPartToMainPart,
								DstvSecondaryPartToDstvMain = secondaryPartToMainPartOriented
							};
							mSecondaryPartsToDo.Add(secondaryPart, transformations);
						}
					}
					else if (mFailureResults.ContainsKey(entityGuid) == false)
					{
						mFailureResults.Add(entityGuid, WeldLayoutPlacementResult.FAIL_NoValidTransformFound);
					}
				}
				else // beams / non-plate parts
				{
					WeldMarking.DSTVExport.Transforms.CalculateSecondaryToMainPartTransformation(mMainMember, secondaryPart, out Matrix4 secondaryPartTransformationDCS);
					// The main member adjustment is added so the beam sits in the main member's
					// DSTV frame rather than its model frame.
					secondaryPartTransformationDCS.Translation = secondaryPartTransformationDCS.Translation + mainMemberTranslationAdjustment;

					double minX = secondaryPart.Body.ExtractBrepSolid().VertexList.Min(x => x.Position.X);
					double flangeWidth = dstvData.Header.FlangeWidth;
					double sectionHeight = dstvData.Header.ProfileHeight;

					// translation to bottom left corner of cross section
					Vector3 secondaryMemberTranslationAdjustment = new Vector3(-minX, 0.5 * sectionHeight, 0.5 * flangeWidth);
					if (mSecondaryPartsToDo.ContainsKey(secondaryPart) == false)
					{
						// Copied from the same rotation and translation, so both stored transforms
						// are equal for beams.
						Matrix4 dstvSecondaryPartToDstvMain = new Matrix4
						{
							Matrix3 = secondaryPartTransformationDCS.Matrix3,
							Translation = secondaryPartTransformationDCS.Translation
						};
						SeconardaryPartTransformations transformations = new SeconardaryPartTransformations
						{
							SecondaryToMainPart = secondaryPartTransformationDCS,
							DstvSecondaryPartToDstvMain = dstvSecondaryPartToDstvMain
						};
						mSecondaryPartsToDo.Add(secondaryPart, transformations);
					}
				}
			}
		}


		/// <summary>
		/// Folds infill plates into the main part's DSTV data, in this order: find the largest
		/// internal radius, index the cellular openings, move infill holes and classify infills,
		/// remove replaced openings, then append the new contours. Appending last keeps the
		/// collected indexes valid during removal.
		/// </summary>
		public static void ModifyDstvMainPartWithHolesFromInfills(DstvData dstvMainPartData, Dictionary<Entity, SeconardaryPartTransformations> mSecondaryPartsToDo, double pitch, double distanceToFirstCell, double radius)
		{
			// Get the cell beams
			// Get the infill holes
			// Go through the infill holes and correlate to nearest cell beam
			// Remove all that have a corresponding infill

			List<DstvContour> additionalInternalContours = new List<DstvContour>();
			double maxRadius = GetMaxRadiusOfInternalContours(dstvMainPartData);
			// Tolerance in DSTV length units used for radius and coordinate matches.
			double TOLD3 = 0.001;
			Dictionary<int, Vector2> cellBeams = GetCellularBeamCentres(dstvMainPartData, maxRadius, TOLD3);
			List<int> indexesOfCellBeamsThatAreToBeReplacedByInfills = GetIndexesToRemove(dstvMainPartData, mSecondaryPartsToDo, maxRadius, TOLD3, cellBeams, additionalInternalContours, out Dictionary<double, InfillType> _);

			RemoveCellularBeamHolesThatAreToBeReplacedByInfills(dstvMainPartData, indexesOfCellBeamsThatAreToBeReplacedByInfills);

			foreach (var additionalInternalContour in additionalInternalContours)
			{
				dstvMainPartData.InternalContours.Add(additionalInternalContour);
			}
		}

		/// <summary>
		/// For each infill plate in the to-do dictionary, copies its Face3 holes onto the main part
		/// and classifies its web outline. The outline must reduce to exactly one arc edge; other
		/// outlines add holes only. The method records the infill by X, adds a complementary
		/// contour for half infills and returns the opening indexes to remove.
		/// </summary>
		private static List<int> GetIndexesToRemove(DstvData dstvMainPartData, Dictionary<Entity, SeconardaryPartTransformations> mSecondaryPartsToDo, double maxRadius, double TOLD3, Dictionary<int, Vector2> cellularBeamCentres, List<DstvContour> additionalInternalContours, out Dictionary<double, InfillType> infills)
		{
			List<int> indexesOfCellBeamsThatAreToBeReplacedByInfills = new List<int>();
			infills = new Dictionary<double, InfillType>();
			foreach (KeyValuePair<Entity, SeconardaryPartTransformations> keyValuePair in mSecondaryPartsToDo)
			{
				if (IsAnInfill(keyValuePair.Key) == false || keyValuePair.Key.GetAttribute<string>("Mark", out string dsmMark) == false)
				{
					continue;
				}

				DstvData dstvDataSecondaryPart = keyValuePair.Key.GetDstvDataForEntity();
				if (dstvDataSecondaryPart.Header.Shape != DstvUtility.Shape.Plate)
				{
					continue;
				}

				Matrix3 rotation = keyValuePair.Value.DstvSecondaryPartToDstvMain.Matrix3;
				Vector3 translation = keyValuePair.Value.DstvSecondaryPartToDstvMain.Translation;
				// Holes are moved before the web check, so a plate with no Face3 outline still
				// contributes its holes.
				MoveSecondaryHolesToMainPart(dstvMainPartData, dstvDataSecondaryPart, rotation, translation);

				DstvContour secondaryWeb = dstvDataSecondaryPart.ExternalContours.FirstOrDefault(x => x.Face == Face.Face3);
				if (secondaryWeb == null)
				{
					continue;
				}

				Loop2D contoursOnFaceThree = secondaryWeb.CreateDstvLoop();
				// Polyline approximations become true arcs so that a round opening counts as a
				// single arc edge.
				contoursOnFaceThree.ConvertPieceWiseLinearCurvesIntoArcs();
				DstvPlateOrientation.RemoveRedundantArcs(contoursOnFaceThree);

				List<ArcEdge2D> arcs = contoursOnFaceThree.Edges.Where(edge => edge.GetType() == typeof(ArcEdge2D)).Cast<ArcEdge2D>().ToList();
				List<Edge2D> lines = contoursOnFaceThree.Edges.Where(edge => edge.GetType() == typeof(Edge2D)).ToList();
				InfillType infillType = InfillType.NotSet;
				if (arcs.Count == 1)
				{
					ArcEdge2D arc = arcs[0];
					// A closed circle is a full infill and also marks the matching cellular
					// opening for removal.
					if (arc.IsCircle)
					{
						infillType = InfillType.Full;
						Vector2 centre = PointInDstvSpace(arc.Centre, rotation, translation);
						// Keyed by X in main DSTV space; a second infill at exactly the same X
						// makes Dictionary.Add throw.
						infills.Add(centre.X, infillType);
						AddIndexToRemoveForFullInfil(arc, rotation, translation, maxRadius, TOLD3, cellularBeamCentres, indexesOfCellBeamsThatAreToBeReplacedByInfills);
					}
					else
					{
						// An open arc sweeping more than about 180 degrees is also treated as
						// full, but no opening index or contour is added for it.
						if (Math.Abs(arc.AngleDegrees) > 180.025)
						{
							infillType = InfillType.Full;
							Vector2 centre = PointInDstvSpace(arc.Centre, rotation, translation);
							infills.Add(centre.X, infillType);
						}
						else
						{
							// Half infills are classified by where the arc midpoint lies relative
							// to the centre; NotSet means neither axis matched and nothing is
							// recorded.
							infillType = ArcCentreInDstvSpace(out Vector3 arcCentreInDstvSpace, lines, arc, rotation, translation, TOLD3, infillType);
							if (infillType != InfillType.NotSet)
							{
								infills.Add(arcCentreInDstvSpace.X, infillType);
								AddComplementaryHalfInfillContourUsingInfillType(secondaryWeb, infillType, arcCentreInDstvSpace, arc.Radius, additionalInternalContours);
								AddIndexToRemoveHalfInfill(maxRadius, arc, TOLD3, cellularBeamCentres, arcCentreInDstvSpace, indexesOfCellBeamsThatAreToBeReplacedByInfills);
							}
						}
					}
				}
			}
			return indexesOfCellBeamsThatAreToBeReplacedByInfills;
		}

		/// <summary>
		/// Runs the same classification as GetIndexesToRemove but only returns the X-to-type map.
		/// It still appends the infill holes to the main part, so calling it as well as the modify
		/// routine adds those holes twice.
		/// </summary>
		internal static Dictionary<double, InfillType> GetInfillTypes(DstvData dstvMainPartData, Dictionary<Entity, SeconardaryPartTransformations> mSecondaryPartsToDo, double maxRadius)
		{
			double TOLD3 = 0.001;
			Dictionary<double, InfillType> infills = new Dictionary<double, InfillType>();
			foreach (KeyValuePair<Entity, SeconardaryPartTransformations> keyValuePair in mSecondaryPartsToDo)
			{
				if (IsAnInfill(keyValuePair.Key) == false || keyValuePair.Key.GetAttribute<string>("Mark", out string dsmMark) == false)
				{
					continue;
				}

				DstvData dstvDataSecondaryPart = keyValuePair.Key.GetDstvDataForEntity();
				if (dstvDataSecondaryPart.Header.Shape != DstvUtility.Shape.Plate)
				{
					continue;
				}

				Matrix3 rotation = keyValuePair.Value.DstvSecondaryPartToDstvMain.Matrix3;
				Vector3 translation = keyValuePair.Value.DstvSecondaryPartToDstvMain.Translation;
				MoveSecondaryHolesToMainPart(dstvMainPartData, dstvDataSecondaryPart, rotation, translation);

				DstvContour secondaryWeb = dstvDataSecondaryPart.ExternalContours.FirstOrDefault(x => x.Face == Face.Face3);
				if (secondaryWeb == null)
				{
					continue;
				}

				Loop2D contoursOnFaceThree = secondaryWeb.CreateDstvLoop();
				contoursOnFaceThree.ConvertPieceWiseLinearCurvesIntoArcs();
				DstvPlateOrientation.RemoveRedundantArcs(contoursOnFaceThree);

				List<ArcEdge2D> arcs = contoursOnFaceThree.Edges.Where(edge => edge.GetType() == typeof(ArcEdge2D)).Cast<ArcEdge2D>().ToList();
				List<Edge2D> lines = contoursOnFaceThree.Edges.Where(edge => edge.GetType() == typeof(Edge2D)).ToList();
				InfillType infillType = InfillType.NotSet;
				if (arcs.Count == 1)
				{
					ArcEdge2D arc = arcs[0];
					if (arc.IsCircle)
					{
						infillType = InfillType.Full;
						Vector2 centre = PointInDstvSpace(arc.Centre, rotation, translation);
						infills.Add(centre.X, infillType);
					}
					else
					{
						if (Math.Abs(arc.AngleDegrees) > 180.025)
						{
							infillType = InfillType.Full;
							Vector2 centre = PointInDstvSpace(arc.Centre, rotation, translation);
							infills.Add(centre.X, infillType);
						}
						else
						{
							infillType = ArcCentreInDstvSpace(out Vector3 arcCentreInDstvSpace, lines, arc, rotation, translation, TOLD3, infillType);
							if (infillType != InfillType.NotSet)
							{
								infills.Add(arcCentreInDstvSpace.X, infillType);
							}
						}
					}
				}
			}
			return infills;
		}

		/// <summary>
		/// Maps each internal contour index to its centre when the loop is a single arc edge whose
		/// radius is within TOLD3 of maxRadius. Only the largest circles count as cellular
		/// openings.
		/// </summary>
		private static Dictionary<int, Vector2> GetCellularBeamCentres(DstvData dstvMainPartData, double maxRadius, double TOLD3)
		{
			// collect the centres of the cell beam holes
			Dictionary<int, Vector2> cellBeams = new Dictionary<int, Vector2>();
			for (int i = 0; i < dstvMainPartData.InternalContours.Count; i++)
			{
				Loop2D mainPartInternalContourLoop = dstvMainPartData.InternalContours[i].CreateDstvLoop();

				// Pieceswise to arc
				mainPartInternalContourLoop.ConvertPieceWiseLinearCurvesIntoArcs();
				DstvPlateOrientation.RemoveRedundantArcs(mainPartInternalContourLoop);
				List<ArcEdge2D> arcs = mainPartInternalContourLoop.Edges.Where(edge => edge.GetType() == typeof(ArcEdge2D)).Cast<ArcEdge2D>().ToList();

				// select only cell beam loops
				if (arcs.Count == 1 && mainPartInternalContourLoop.Edges.Count == 1 && Math.Abs(arcs[0].Radius - maxRadius) < TOLD3)
				{
					Vector2 arcCentre = new Vector2(arcs[0].Centre);
					cellBeams.Add(i, arcCentre);
				}
			}
			return cellBeams;
		}

		/// <summary>
		/// Turns infill X positions into cell numbers. Example: X 1300, first cell 100, pitch 600
		/// gives 2.0, so cell 2. Positions whose fractional part is not below TOLD3 are dropped.
		/// </summary>
		private static Dictionary<int, InfillType> InfillsBasedOnCell(double pitch, double distanceToFirstCell, Dictionary<double, InfillType> infills, double TOLD3)
		{
			Dictionary<int, InfillType> infillCells = new Dictionary<int, InfillType>();
			foreach (KeyValuePair<double, InfillType> keyValuePair in infills)
			{
				double cellNumber = (keyValuePair.Key - distanceToFirstCell) / pitch;
				if (cellNumber % 1 < TOLD3)
				{
					infillCells.Add((int)cellNumber, keyValuePair.Value);
				}
			}
			return infillCells;
		}

		/// <summary>
		/// Marks every opening whose centre X is within 0.025 of the half infill's centre, provided
		/// the arc radius is within 0.025 of maxRadius.
		/// </summary>
		private static void AddIndexToRemoveHalfInfill(double maxRadius, ArcEdge2D arc, double TOLD3, Dictionary<int, Vector2> cellBeams, Vector3 arcCentreInDstvSpace, List<int> indexesOfCellBeamsThatAreToBeReplacedByInfills)
		{
			// itterate through cell Beam versus x coord and add
			if (Math.Abs(maxRadius - arc.Radius) < 0.025)
			{
				foreach (KeyValuePair<int, Vector2> kvp in cellBeams)
				{
					Vector2 cellCenter = kvp.Value;
					if (Math.Abs(arcCentreInDstvSpace.X - cellCenter.X) < 0.025)
					{
						indexesOfCellBeamsThatAreToBeReplacedByInfills.Add(kvp.Key);
					}
				}
			}
		}

		/// <summary>
		/// Clones the web as an inner contour and maps each point through the rotation and
		/// translation with Z taken as zero.
		/// </summary>
		private static void AddComplementaryHalfInfillContour(DstvContour secondaryWeb, Matrix3 rotation, Vector3 translation, List<DstvContour> additionalInternalContours)
		{
			DstvContour newWeb = (DstvContour)secondaryWeb.Clone();
			newWeb.TypeOfContour = DstvContour.ContourType.Inner;
			foreach (DstvContourPoint contourPoint in newWeb.ContourPoints)
			{
				Vector3 pointIn3D = new Vector3(contourPoint.X, contourPoint.Y, 0);
				Vector3 pointIn3DTransformed = rotation * pointIn3D + translation;
				contourPoint.X = pointIn3DTransformed[0];
				contourPoint.Y = pointIn3DTransformed[1];
			}
			additionalInternalContours.Add(newWeb);
		}

		/// <summary>
		/// Builds a three-point inner contour for the half opening the infill leaves open. Points
		/// with a non-zero Radius carry the arc, the others are straight. The third point repeats
		/// the first to close the loop.
		/// </summary>
		private static void AddComplementaryHalfInfillContourUsingInfillType(DstvContour secondaryWeb, InfillType infillType, Vector3 arcCentreIn3D, double radius, List<DstvContour> additionalInternalContours)
		{
			DstvContour newWeb = new DstvContour();
			newWeb.Face = secondaryWeb.Face;
			newWeb.TypeOfContour = DstvContour.ContourType.Inner;

			DstvContourPoint point1 = new DstvContourPoint();
			DstvContourPoint point2 = new DstvContourPoint();
			DstvContourPoint point3 = new DstvContourPoint();
			bool setPoints = false;

			switch (infillType)
			{
				// Full gives two arc points at the left and right ends of the diameter, so the
				// contour is a whole circle.
				case InfillType.Full:
					{
						point1.X = arcCentreIn3D.X - radius;
						point1.Y = arcCentreIn3D.Y;
						point1.Radius = -radius;
						point1.Face = newWeb.Face;
						point2.X = arcCentreIn3D.X + radius;
						point2.Y = arcCentreIn3D.Y;
						point2.Radius = -radius;
						point2.Face = newWeb.Face;
						point3.X = arcCentreIn3D.X - radius;
						point3.Y = arcCentreIn3D.Y;
						point3.Radius = 0;
						point3.Face = newWeb.Face;
						setPoints = true;
						break;
					}
				// Left and Right both join the top and bottom points through the centre. They
				// differ only in which point carries the arc radius.
				case InfillType.Left:
					{
						point1.X = arcCentreIn3D.X;
						point1.Y = arcCentreIn3D.Y - radius;
						point1.Radius = 0;
						point1.Face = newWeb.Face;
						point2.X = arcCentreIn3D.X;
						point2.Y = arcCentreIn3D.Y + radius;
						point2.Radius = -radius;
						point2.Face = newWeb.Face;
						point3.X = point1.X;
						point3.Y = point1.Y;
						point3.Radius = 0;
						point3.Face = newWeb.Face;
						setPoints = true;
						break;
					}
				case InfillType.Right:
					{
						// point 1
						point1.X = arcCentreIn3D.X;
						point1.Y = arcCentreIn3D.Y - radius;
						point1.Radius = -radius;
						point1.Face = newWeb.Face;
						point2.X = arcCentreIn3D.X;
						point2.Y = arcCentreIn3D.Y + radius;
						point2.Radius = 0;
						point2.Face = newWeb.Face;
						point3.X = point1.X;
						point3.Y = point1.Y;
						point3.Radius = 0;
						point3.Face = newWeb.Face;
						setPoints = true;
						break;
					}
				// Top and Bottom join the left and right points through the centre, with the arc
				// radius on the second point. Bottom uses a positive radius and Top a negative
				// one.
				case InfillType.Top:
					{
						point1.X = arcCentreIn3D.X - radius;
						point1.Y = arcCentreIn3D.Y;
						point1.Radius = 0;
						point1.Face = newWeb.Face;
						point2.X = arcCentreIn3D.X + radius;
						point2.Y = arcCentreIn3D.Y;
						point2.Radius = -radius;
						point2.Face = newWeb.Face;
						point3.X = point1.X;
						point3.Y = point1.Y;
						point3.Radius = 0;
						point3.Face = newWeb.Face;
						setPoints = true;
						break;
					}
				case InfillType.Bottom:
					{
						point1.X = arcCentreIn3D.X - radius;
						point1.Y = arcCentreIn3D.Y;
						point1.Radius = 0;
						point1.Face = newWeb.Face;
						point2.X = arcCentreIn3D.X + radius;
						point2.Y = arcCentreIn3D.Y;
						point2.Radius = radius;
						point2.Face = newWeb.Face;
						point3.X = point1.X;
						point3.Y = point1.Y;
						point3.Radius = 0;
						point3.Face = newWeb.Face;
						setPoints = true;
						break;
					}
				case InfillType.NotSet:
				default:
					// Callers pass only a classified type; NotSet or an unknown value throws.
					throw new ArgumentOutOfRangeException(nameof(infillType), infillType, null);
			}

			if (setPoints == true)
			{
				newWeb.ContourPoints.Add(point1);
				newWeb.ContourPoints.Add(point2);
				newWeb.ContourPoints.Add(point3);
				additionalInternalContours.Add(newWeb);
			}
		}

		/// <summary>
		/// Maps the arc centre and arc midpoint into main DSTV space and compares them. Equal Y
		/// means a left or right half; equal X means a top or bottom half. Example: centre
		/// (1000,200) and midpoint (900,200) give xDistance 100, so Left; midpoint (1000,100) gives
		/// yDistance 100, so Bottom. Needs at least one line edge, since lines[0] is read.
		/// </summary>
		private static InfillType ArcCentreInDstvSpace(out Vector3 arcCentreInDstvSpace, List<Edge2D> lines, ArcEdge2D arc, Matrix3 rotation, Vector3 translation, double TOLD3, InfillType infillType)
		{
			double longestLineLength = lines[0].DirectionVector.Length();
			foreach (Edge2D line in lines)
			{
				double length = line.DirectionVector.Length();
				if (length > longestLineLength)
				{
					longestLineLength = length;
				}
			}

			Vector2 midPoint = arc.GetPositionAlongEdge(0.5);
			Vector3 midPointIn3D = new Vector3(midPoint, 0);
			Vector3 midpointInDstvSpace = rotation * midPointIn3D + translation;
			Vector2 arcCentre = arc.Centre;
			Vector3 arcCentreIn3D = new Vector3(arcCentre, 0);
			arcCentreInDstvSpace = rotation * arcCentreIn3D + translation;
			double yDistance = arcCentreInDstvSpace.Y - midpointInDstvSpace.Y;
			double xDistance = arcCentreInDstvSpace.X - midpointInDstvSpace.X;

			if (Math.Abs(yDistance) < TOLD3)
			{
				if (xDistance > 10)
				{
					infillType = InfillType.Left;
				}
				else if (xDistance < 10)
				{
					infillType = InfillType.Right;
				}
			}
			else if (Math.Abs(xDistance) < TOLD3)
			{
				if (yDistance > 10)
				{
					infillType = InfillType.Bottom;
				}
				else if (yDistance < 10)
				{
					infillType = InfillType.Top;
				}
			}

			// Returns the incoming infillType unchanged when neither coordinate matches within
			// TOLD3.
			return infillType;
		}

		/// <summary>
		/// Applies rotation and translation to a plane point with Z as zero and drops the resulting
		/// Z.
		/// </summary>
		private static Vector2 PointInDstvSpace(Vector2 centre, Matrix3 rotation, Vector3 translation)
		{
			Vector3 arcCentreIn3D = new Vector3(centre, 0);
			Vector3 arcCentreInDstvSpace = rotation * arcCentreIn3D + translation;
			return new Vector2(arcCentreInDstvSpace.X, arcCentreInDstvSpace.Y);
		}

		/// <summary>
		/// For a full infill whose radius is within 0.01 of maxRadius, marks every opening whose
		/// centre X lies within TOLD3 of the infill centre in DSTV space.
		/// </summary>
		private static void AddIndexToRemoveForFullInfil(ArcEdge2D arc, Matrix3 rotation, Vector3 translation, double maxRadius, double TOLD3, Dictionary<int, Vector2> cellBeams, List<int> indexesOfCellBeamsThatAreToBeReplacedByInfills)
		{
			Vector2 centre = arc.Centre;
			double radius = arc.Radius;
			Vector3 centreIn3D = new Vector3(centre, 0);
			Vector3 centreInDstvSpace = rotation * centreIn3D + translation;
			Vector2 centreInDstvSpace2 = new Vector2(centreInDstvSpace.X, centreInDstvSpace.Y);
			if (Math.Abs(maxRadius - radius) < 0.01)
			{
				foreach (KeyValuePair<int, Vector2> kvp in cellBeams)
				{
					Vector2 cellCenter = kvp.Value;
					if (Math.Abs(centreInDstvSpace2.X - cellCenter.X) < TOLD3)
					{
						indexesOfCellBeamsThatAreToBeReplacedByInfills.Add(kvp.Key);
					}
				}
			}
		}

		/// <summary>
		/// True only when the entity has a "User Field 1" attribute equal to "Infill", ignoring
		/// case.
		/// </summary>
		public static bool IsAnInfill(Entity entity)
		{
			if (!entity.GetAttribute<string>("User Field 1", out string userField1))
			{
				return false;
			}

			if (string.Equals(userField1, "Infill", StringComparison.InvariantCultureIgnoreCase) == false)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Largest absolute point radius over all internal contours, or 0 when there are none.
		/// GetCellularBeamCentres uses it to tell cellular openings from other holes.
		/// </summary>
		private static double GetMaxRadiusOfInternalContours(DstvData dstvMainPartData)
		{
			double maxRadius = 0;
			foreach (DstvContour internalContour in dstvMainPartData.InternalContours)
			{
				foreach (DstvContourPoint contourPoint in internalContour.ContourPoints)
				{
					if (Math.Abs(contourPoint.Radius) > maxRadius)
					{
						maxRadius = Math.Abs(contourPoint.Radius);
					}
				}
			}
			return maxRadius;
		}

		/// <summary>
		/// Removes by descending index so each RemoveAt leaves the lower indexes still pointing at
		/// the right contours.
		/// </summary>
		private static void RemoveCellularBeamHolesThatAreToBeReplacedByInfills(DstvData dstvMainPartData, List<int> indexesOfCellBeamsThatAreToBeReplacedByInfills)
		{
			// remove cell beams that are to be replaced
			foreach (int i in indexesOfCellBeamsThatAreToBeReplacedByInfills.OrderByDescending(i => i))
			{
				dstvMainPartData.InternalContours.RemoveAt(i);
			}
		}

		/// <summary>
		/// Adds a transformed copy of each Face3 hole to the main part, keeping face, diameter and
		/// hole type. Holes on other faces are not moved.
		/// </summary>
		private static void MoveSecondaryHolesToMainPart(DstvData dstvMainPartData, DstvData dstvDataSecondaryPart, Matrix3 rotation, Vector3 translation)
		{
			// Get Holes, move them to the main part
			// assumption is that they are all on face 3
			foreach (DstvHole hole in dstvDataSecondaryPart.Holes.Where(x => x.Face == Face.Face3))
			{
				Vector3 holePosition = new Vector3(hole.X, hole.Y, 0);
				Vector3 holePositionTransformed = rotation * holePosition + translation;
				DstvHole dstvHole = new DstvHole {Face = hole.Face, Diameter = hole.Diameter, TypeOfHole = hole.TypeOfHole, X = holePositionTransformed.X, Y = holePositionTransformed.Y};
				dstvMainPartData.Holes.Add(dstvHole);
			}
		}
	}
}
