/*
 * Represents a weld between a main part and a secondary part as an entity with two optional paths,
 * settings that belong to the whole weld, and a status made of flags. Its solid is swept again
 * from the legs of both paths after creation, copying and each property change. The arrow-side and
 * other-side properties map onto the above and below fields by the model's weld standard. Creation
 * hands the chosen side parameters to a WeldCalculator, which fills the paths and the status.
 * Property changes go through reflection and hand back the old values for undo. Serialize and
 * Deserialize must keep the same field order.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// A weld joining a secondary part to a main part. It has up to two paths, one on each side
    /// of its symbol's reference line; its solid is swept from them. The arrow side is the above
    /// path under ISO and the below path under the other standards.
    /// </summary>
    public class Weld : Entity
    {
        #region Enumerations

        public enum WeldTypeEnum
        {
            Undefined,
            Fillet,
            Edge,
            SquareGroove,
            VGroove,
            VGrooveWithBroadRootFace,
            SteepFlankedVGroove,
            UGroove,
            FlareVGroove,
            BevelGroove,
            BevelGrooveWithBroadRootFace,
            SteepFlankedBevelGroove,
            JGroove,
            FlareBevelGroove,
            FlangeEdge,
            FlangeCorner,
            Backing,
            MeltThrough,
            Plug,
            Slot,
            Spot,
            Seam,
            Surfacing,
            Fold,
            Inclined,
            PartialPenetrationBevelGroovePlusFillet,
            PartialPenetrationSquareGroovePlusFillet
        }

        public enum WeldSizeDefinitionEnum
        {
            Throat,
            Leg
        }

        public enum WeldStandard
        {
            ISO,
            AWS,
            AISC
        }

        /// <summary>
        /// What the checks found wrong with a weld; StatusOk when nothing.
        /// </summary>
        [Flags]
        public enum WeldStatusEnum
        {
            /// <summary>
            /// Each state is one bit, so several can be held at once; StatusOk is the absence of
            /// every bit. The value is stored as an int, so changing a member's value changes what
            /// saved files mean.
            /// </summary>
            StatusOk = 0,
            NoPartContact = 0x1,
            UndefinedType = 0x2,
            IncompleteWeld = 0x4,
            HasOverlappingWeld = 0x8,
            ClashesWithPart = 0x10,
            MissingWeldBetweenSecondaries = 0x20,
            WebWeldLargerThanFlangeWeld = 0x40,
            FilletWeldPathContainsEdgeWelds = 0x80,
            MalformedWeldParameters = 0x100
        }

        /// <summary>
        /// Stored as an int; SetHistory keeps Inserted from being replaced by a later change.
        /// </summary>
        public enum WeldHistoryEnum
        {
            None,
            Inserted,
            Modified
        }

        public enum WeldLinePositionEnum
        {
            Above,
            Below,
            Both
        }

        public enum WeldPositionEnum
        {
            ArrowSideLine,
            OtherSideLine
        }

        public enum WeldContourEnum
        {
            None,
            Flush,
            Convex,
            Concave
        }

        public enum WeldFinishEnum
        {
            None,
            Chip,
            Grind,
            Hammer,
            Machine,
            Roll,
            Unspecified,
            SmoothTransition
        }

        /// <summary>
        /// Undefined is another name for None, so both share the value 0 and compare equal.
        /// </summary>
        public enum WeldElectrodeClassificationEnum
        {
            None,
            Undefined = None,
            E60,
            E70,
            E80,
            E90,
            E100,
            E110
        }

        public enum WeldNDTInspectionEnum
        {
            None,
            /// <summary>
            /// As with the electrode classification, Undefined and None are the same value.
            /// </summary>
            Undefined = None,
            VisualTesting,
            MagneticParticleTesting,
            PenetrantTesting,
            UltrasonicTesting,
            RadiographicTesting
        }

        public enum WeldProcessEnum
        {
            Undefined,
            SMAW,
            GMAW,
            FCAW,
            SAW,
            GTAW
        }

        /// <summary>
        /// What may be written in the tail of a weld symbol.
        /// </summary>
        public enum WeldTailInformationEnum
        {
            WeldProcess,
            ElectrodeClassification,
            ElectrodeStrength,
            ElectrodeCoefficient,
            NDTInspection,
            ReferenceText
        }

        #endregion

        /// <summary>
        /// A throat size is widened to the leg it needs only where the parts meet at less than
        /// this angle.
        /// </summary>
        public static double ms_MaxAngleDegreesOfFilletWeldsWithThroatSize = 120.0;

        public static Color ms_WeldErrorColor = Color.Red;
        public static Color ms_WeldPredictAboveColor = Color.LimeGreen;
        public static Color ms_WeldPredictBelowColor = Color.DodgerBlue;

        /// <summary>
        /// The states that are only advice, which clearing warnings takes away.
        /// </summary>
        private const WeldStatusEnum Warnings = WeldStatusEnum.IncompleteWeld | WeldStatusEnum.MissingWeldBetweenSecondaries | WeldStatusEnum.WebWeldLargerThanFlangeWeld;

        /// <summary>
        /// Either field may be null. A weld with neither path gets an empty solid and fails
        /// IsCompatibleWithCheckAndFix.
        /// </summary>
        private WeldPath mAbovePath;
        private WeldPath mBelowPath;

        /// <summary>
        /// The strings start empty rather than null, and ShopWeld starts true; other settings keep
        /// their type defaults until CreateWeld or CopySettingsFrom sets them.
        /// </summary>
        internal Weld(StruWalkerModel model)
            : base(model)
        {
            ReferenceText = string.Empty;
            Standard = string.Empty;
            ShopWeld = true;
        }

        public override ElementType Type
        {
            get { return ElementType.Weld; }
        }

        #region Properties

        public Entity MainPart { get; internal set; }
        public Entity SecondaryPart { get; internal set; }

        public WeldPath AbovePath
        {
            get { return mAbovePath; }
            // Setting a path stamps its Position with this side, so a path moved to the other side
            // is restamped. AssignWeldPath and later code can then read the side from the path
            // alone.
            set
            {
                mAbovePath = value;
                if (value != null)
                {
                    value.Position = WeldLinePositionEnum.Above;
                }
            }
        }

        public WeldPath BelowPath
        {
            get { return mBelowPath; }
            set
            {
                mBelowPath = value;
                if (value != null)
                {
                    value.Position = WeldLinePositionEnum.Below;
                }
            }
        }

        /// <summary>
        /// Read from the model on each call, so changing the model's standard swaps what
        /// ArrowSidePath and OtherSidePath return without moving either path. AWS and AISC both put
        /// the arrow side below.
        /// </summary>
        private bool ArrowSideIsAbove
        {
            get { return ParentModel.WeldStandard == WeldStandard.ISO; }
        }

        public WeldPath ArrowSidePath
        {
            get { return ArrowSideIsAbove ? mAbovePath : mBelowPath; }
            // Goes through AbovePath or BelowPath, so the path is stamped Above or Below, never
            // with an arrow or other side.
            set
            {
                if (ArrowSideIsAbove)
                {
                    AbovePath = value;
                }
                else
                {
                    BelowPath = value;
                }
            }
        }

        public WeldPath OtherSidePath
        {
            get { return ArrowSideIsAbove ? mBelowPath : mAbovePath; }
            set
            {
                if (ArrowSideIsAbove)
                {
                    BelowPath = value;
                }
                else
                {
                    AbovePath = value;
                }
            }
        }

        /// <summary>
        /// Whether the weld goes all round the secondary part.
        /// </summary>
        public bool Around { get; set; }

        public WeldStatusEnum Status { get; set; }
        public WeldHistoryEnum History { get; private set; }

        public string ReferenceText { get; set; }
        public string Standard { get; set; }
        public WeldElectrodeClassificationEnum ElectrodeClassification { get; set; }
        public double ElectrodeCoefficient { get; set; }
        public double ElectrodeStrength { get; set; }
        public WeldNDTInspectionEnum NDTInspection { get; set; }
        public bool ShopWeld { get; set; }
        public WeldFinishEnum Finish { get; set; }
        public Length RootFace { get; set; }
        public Length RootOpening { get; set; }

        #endregion

        #region Status

        /// <summary>
        /// True when any bit of error is set, so a mask of several flags tests for any of them. For
        /// example, with Status = ClashesWithPart, HasError(NoPartContact | ClashesWithPart) is
        /// true.
        /// </summary>
        public bool HasError(WeldStatusEnum error)
        {
            return (Status & error) != 0;
        }

        /// <summary>
        /// Only the given bits are cleared and the others are kept; ClearError(StatusOk) changes
        /// nothing.
        /// </summary>
        public void ClearError(WeldStatusEnum errors)
        {
            Status &= ~errors;
        }

        public bool HasAnyWarnings()
        {
            return (Status & Warnings) != 0;
        }

        /// <summary>
        /// Errors are filtered out. For example, Status = NoPartContact | IncompleteWeld gives
        /// IncompleteWeld alone.
        /// </summary>
        public WeldStatusEnum GetWarnings()
        {
            return Status & Warnings;
        }

        /// <summary>
        /// Records what happened to the weld. An inserted weld stays inserted when it is changed
        /// afterwards, unless overwrite is set.
        /// </summary>
        public void SetHistory(WeldHistoryEnum history, bool overwrite)
        {
            // For example, after SetHistory(Inserted, false), SetHistory(Modified, false) leaves
            // Inserted. SetHistory(Modified, true) gives Modified.
            if (overwrite || History != WeldHistoryEnum.Inserted)
            {
                History = history;
            }
        }

        /// <summary>
        /// The status as text: each state's localised name, joined by commas.
        /// </summary>
        public static string FormatStatus(WeldStatusEnum status)
        {
            // StatusOk has no bits, so the loop would match nothing and return an empty string; it
            // is handled first to get its own localised name.
            if (status == WeldStatusEnum.StatusOk)
            {
                return TALLENEX.Shared.StruCad.SystemStringHandler.GetLocalisedEnumValue(status);
            }
            var names = new List<string>();
            // Enum.GetValues yields the members in value order, so names come out in bit order.
            // For example, 0x11 gives NoPartContact, then ClashesWithPart. Bits with no member are
            // ignored, so 0x200 alone yields an empty string.
            foreach (WeldStatusEnum flag in Enum.GetValues(typeof(WeldStatusEnum)))
            {
                if (flag != WeldStatusEnum.StatusOk && (status & flag) == flag)
                {
                    names.Add(TALLENEX.Shared.StruCad.SystemStringHandler.GetLocalisedEnumValue(flag));
                }
            }
            return string.Join(", ", names);
        }

        #endregion

        #region Comparison and copying

        /// <summary>
        /// True when the settings that belong to the whole weld are the same.
        /// </summary>
        public bool ParametersMatch(Weld other)
        {
            // Lengths match within 0.01 and electrode numbers within 0.001 to absorb rounding. A
            // null string counts as empty. Around, Status, History, parts and paths are not
            // compared, and other must not be null.
            return ShopWeld == other.ShopWeld &&
                   Finish == other.Finish &&
                   Math.Abs((double)RootFace - (double)other.RootFace) < 0.01 &&
                   Math.Abs((double)RootOpening - (double)other.RootOpening) < 0.01 &&
                   ElectrodeClassification == other.ElectrodeClassification &&
                   NDTInspection == other.NDTInspection &&
                   Math.Abs(ElectrodeCoefficient - other.ElectrodeCoefficient) < 0.001 &&
                   Math.Abs(ElectrodeStrength - other.ElectrodeStrength) < 0.001 &&
                   string.Equals(Standard ?? string.Empty, other.Standard ?? string.Empty) &&
                   string.Equals(ReferenceText ?? string.Empty, other.ReferenceText ?? string.Empty);
        }

        /// <summary>
        /// Whether the automatic checks and fixes can work on the weld: it needs a path and a
        /// known type.
        /// </summary>
        public bool IsCompatibleWithCheckAndFix()
        {
            // UndefinedType is the only status bit checked here; other errors do not block the
            // checks and fixes.
            return (mAbovePath != null || mBelowPath != null) && !HasError(WeldStatusEnum.UndefinedType) &&
                   MainPart != null && SecondaryPart != null;
        }

        /// <summary>
        /// Copies the fields ParametersMatch compares, plus Around and Status. Parts, paths,
        /// history, parent and transform are left for the caller.
        /// </summary>
        internal void CopySettingsFrom(Weld other)
        {
            Around = other.Around;
            Status = other.Status;
            ReferenceText = other.ReferenceText;
            Standard = other.Standard;
            ElectrodeClassification = other.ElectrodeClassification;
            ElectrodeCoefficient = other.ElectrodeCoefficient;
            ElectrodeStrength = other.ElectrodeStrength;
            NDTInspection = other.NDTInspection;
            ShopWeld = other.ShopWeld;
            Finish = other.Finish;
            RootFace = other.RootFace;
            RootOpening = other.RootOpening;
        }

        /// <summary>
        /// A weld with the same parts, settings and paths, placed by transform.
        /// </summary>
        public Weld Copy(Matrix4 transform)
        {
            // The object initializer runs the path setters, so each copied path is restamped with
            // its side.
            var copy = new Weld(ParentModel)
            {
                MainPart = MainPart,
                SecondaryPart = SecondaryPart,
                AbovePath = mAbovePath?.Copy(),
                BelowPath = mBelowPath?.Copy()
            };
            copy.CopySettingsFrom(this);
            copy.ParentEntity = ParentEntity;
            copy.History = History;
            // The transform is set before UpdateSolid, which ends by refreshing the bounding
            // boxes.
            copy.mEntityTransform = transform;
            copy.UpdateSolid();
            return copy;
        }

        /// <summary>
        /// Moves both paths by transform; the weld itself stays where it is.
        /// </summary>
        public void TransformPaths(Matrix4 transform)
        {
            // The solid is not swept again here, so the body keeps its old shape until UpdateSolid
            // is called.
            mAbovePath?.Transform(transform);
            mBelowPath?.Transform(transform);
        }

        /// <summary>
        /// Changes only the placement; the paths and the solid are left as they are.
        /// </summary>
        internal void SetTransform(Matrix4 transform)
        {
            mEntityTransform = transform;
        }

        /// <summary>
        /// The legs of both paths.
        /// </summary>
        public List<WeldLeg> GetWeldLegs()
        {
            // Reads each path's WeldLegs unfiltered, unlike UpdateSolid and DrawPath, which ask
            // GetWeldLegs for the model's standard. The above legs come first.
            var legs = new List<WeldLeg>();
            if (mAbovePath != null)
            {
                legs.AddRange(mAbovePath.WeldLegs);
            }
            if (mBelowPath != null)
            {
                legs.AddRange(mBelowPath.WeldLegs);
            }
            return legs;
        }

        /// <summary>
        /// Puts a path on the side it was made for.
        /// </summary>
        public void AssignWeldPath(WeldPath path)
        {
            // Any position other than Below, Both included, puts the path above.
            if (path.Position == WeldLinePositionEnum.Below)
            {
                BelowPath = path;
            }
            else
            {
                AbovePath = path;
            }
        }

        #endregion

        #region Solid and drawing

        /// <summary>
        /// Sweeps the weld's solid from its paths again.
        /// </summary>
        public void UpdateSolid()
        {
            // Starts from an empty solid on each call, so no lump from an earlier sweep survives.
            var solid = new BrepSolid();
            foreach (WeldPath path in new[] { mAbovePath, mBelowPath })
            {
                if (path == null)
                {
                    continue;
                }
                foreach (WeldLeg leg in path.GetWeldLegs(ParentModel.WeldStandard))
                {
                    // Legs no longer than the distance tolerance are skipped, so a zero-length leg
                    // adds nothing.
                    if (leg.Length <= WeldCalculatorBase.DistanceTolerance)
                    {
                        continue;
                    }
                    // A leg whose CreateSolid gives null adds nothing. The others have their lumps
                    // moved into the one weld solid.
                    BrepSolid legSolid = leg.CreateSolid(path, this);
                    if (legSolid != null)
                    {
                        solid.MoveLumps(legSolid);
                    }
                }
            }
            // The new body replaces the old one, then the local box is computed before the world
            // box.
            mBody = new Body(ParentModel, solid);
            CalculateBoundingBox();
            UpdateWorldBoundingBox();
        }

        /// <summary>
        /// Draws the paths as lines, the above path in one colour and the below path in the other.
        /// </summary>
        public void Draw(View3DControl view3DControl, Color aboveColor, Color belowColor)
        {
            // The model transform is applied first, then the weld's own transform, so the path
            // coordinates are read in the weld's local space.
            Render.Impl.PushMatrix();
            Render.Impl.MultMatrix(ParentModel.ModelTransform);
            Render.Impl.MultMatrix(EntityTransform);
            DrawPath(mAbovePath, aboveColor);
            DrawPath(mBelowPath, belowColor);
            Render.Impl.PopMatrix();
            Render.Impl.PopMatrix();
        }

        private void DrawPath(WeldPath path, Color color)
        {
            if (path == null)
            {
                return;
            }
            Render.Impl.SetColor(color);
            foreach (WeldLeg leg in path.GetWeldLegs(ParentModel.WeldStandard))
            {
                // A straight leg is one segment. An arc is a polyline through its facet points,
                // where N points give N - 1 segments.
                ArcWeldLeg arc = leg as ArcWeldLeg;
                if (arc == null)
                {
                    Render.Impl.DrawLine3d(leg.StartVertex.Position, leg.EndVertex.Position);
                    continue;
                }
                List<Vector3> points = arc.GetFacets(WeldCalculatorBase.NumberCircleFacets).ToList();
                for (int i = 0; i < points.Count - 1; i++)
                {
                    Render.Impl.DrawLine3d(points[i], points[i + 1]);
                }
            }
        }

        #endregion

        #region Changing properties

        /// <summary>
        /// Sets a property, of the weld when it has one of that name and otherwise of the paths at
        /// position. The old values are handed back in inverseCommand so that the change can be
        /// undone, and true is returned when anything changed.
        /// </summary>
        public bool ModifyWeldProperty(WeldLinePositionEnum position, string propertyName, object value, ref object inverseCommand)
        {
            // DeclaredOnly limits the search to Weld's own properties, so a name the weld lacks,
            // inherited ones included, falls through to WeldPath. A weld property takes priority
            // over a path property of the same name.
            var targets = new List<object>();
            PropertyInfo property = typeof(Weld).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance | BindingFlags.DeclaredOnly);
            if (property != null && property.CanWrite)
            {
                targets.Add(this);
            }
            else
            {
                property = typeof(WeldPath).GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance);
                if (property == null || !property.CanWrite)
                {
                    // A name that neither class has as a writable public property changes nothing
                    // and leaves inverseCommand untouched.
                    return false;
                }
                // Both selects each existing path. A missing path is skipped, so targets can end
                // up empty, and the call then returns false with an empty dictionary.
                if (mAbovePath != null && (position == WeldLinePositionEnum.Above || position == WeldLinePositionEnum.Both))
                {
                    targets.Add(mAbovePath);
                }
                if (mBelowPath != null && (position == WeldLinePositionEnum.Below || position == WeldLinePositionEnum.Both))
                {
                    targets.Add(mBelowPath);
                }
            }

            var oldValues = new Dictionary<object, object>();
            bool changed = false;
            foreach (object target in targets)
            {
                // The old value is kept per target, so undo restores each path separately even
                // when they held different values.
                object old = SetProperty(property, target, value);
                oldValues[target] = old;
                // Compares the old value with the one read back after setting, so a value equal to
                // the old one after conversion does not count as a change. Equals also handles
                // nulls.
                changed = changed || !Equals(old, property.GetValue(target, null));
            }
            // The dictionary is handed out even when nothing changed.
            inverseCommand = oldValues;
            if (changed)
            {
                UpdateSolid();
            }
            return changed;
        }

        /// <summary>
        /// Puts back the values a ModifyWeldProperty call handed out.
        /// </summary>
        internal void RestoreWeldProperty(string propertyName, object inverseCommand)
        {
            // Anything other than the dictionary ModifyWeldProperty hands out is ignored. Each
            // key's own runtime type is searched, so weld and path entries resolve on their own
            // classes.
            var oldValues = inverseCommand as Dictionary<object, object>;
            if (oldValues == null)
            {
                return;
            }
            foreach (KeyValuePair<object, object> pair in oldValues)
            {
                pair.Key.GetType().GetProperty(propertyName, BindingFlags.Public | BindingFlags.Instance).SetValue(pair.Key, pair.Value, null);
            }
            // The solid is always swept again, whether or not a value differed.
            UpdateSolid();
        }

        private static object SetProperty(PropertyInfo property, object target, object value)
        {
            object old = property.GetValue(target, null);
            object converted = value;
            if (value != null && !property.PropertyType.IsInstanceOfType(value))
            {
                converted = property.PropertyType == typeof(Length)
                    ? (object)(Length)Convert.ToDouble(value)
                    : Convert.ChangeType(value, property.PropertyType);
            }
            property.SetValue(target, converted, null);
            return old;
        }

        #endregion

        #region Creation

        /// <summary>
        /// Makes a weld between two parts along the line through the given points (in model
        /// space), placed at weldCoords, with the settings of data. A weld made to show the user
        /// where it would go is marked as a prediction and added nowhere.
        /// </summary>
        public static Weld CreateWeld(StruWalkerModel model, Entity mainPart, Entity secondaryPart, CoordinateSystem weldCoords, WeldInputData data, Vector3[] extremities, bool isPredictingWeldPath)
        {
            // Null strings from data become empty, matching the constructor.
            var weld = new Weld(model)
            {
                MainPart = mainPart,
                SecondaryPart = secondaryPart,
                Around = data.Around,
                ReferenceText = data.ReferenceText ?? string.Empty,
                Standard = data.Standard ?? string.Empty,
                ElectrodeClassification = data.ElectrodeClassification,
                ElectrodeCoefficient = data.ElectrodeCoefficient,
                ElectrodeStrength = data.ElectrodeStrength,
                NDTInspection = data.NDTInspection,
                ShopWeld = data.ShopWeld,
                Finish = data.Finish,
                RootFace = data.RootFace,
                RootOpening = data.RootOpening
            };
            // Placement and parent are set before the calculator receives the weld. The main part
            // is the parent.
            weld.mEntityTransform = weldCoords;
            weld.ParentEntity = mainPart;

            // data names its sides by line position. Under ISO the above side is the arrow side;
            // otherwise it is the below side.
            bool isoArrow = model.WeldStandard == WeldStandard.ISO;
            WeldParameters arrowParams = isoArrow ? data.Above : data.Below;
            WeldParameters otherParams = isoArrow ? data.Below : data.Above;
            // When neither side has parameters, the arrow side gets a default WeldParameters, so
            // there is at least one side to compute.
            if (arrowParams == null && otherParams == null)
            {
                arrowParams = new WeldParameters();
            }

            var calculator = new WeldCalculator(mainPart, secondaryPart);
            calculator.CalculatePathsForUserCreatedWeld(weld, extremities, data.Around, arrowParams, otherParams, weldCoords, isPredictingWeldPath);
            // The calculator's status replaces the status of the fresh weld.
            weld.Status = calculator.WeldStatus;
            weld.UpdateSolid();
            // Only a weld that is not a prediction gets the GUID attribute. Its definition is made
            // sure of in the model before the weld's InstanceID is stored.
            if (!isPredictingWeldPath)
            {
                AssemblyWelding.EnsureAttributeDefinition(model, "GUID");
                weld.SetAttribute("GUID", weld.InstanceID);
            }
            return weld;
        }

        #endregion

        #region Storage

        internal override void Serialize(BinaryWriter writer, Dictionary<Entity, int> entitiesMap, Dictionary<Body, int> bodiesMap)
        {
            base.Serialize(writer, entitiesMap, bodiesMap);
            // The document file version is handed to each path, so the path's format follows the
            // document.
            byte version = (byte)ParentModel.ParentDocument.DocumentFileVersion;
            // Parts are written as their indices in entitiesMap, or -1 when absent. A part missing
            // from the map throws KeyNotFoundException.
            writer.Write(MainPart == null ? -1 : entitiesMap[MainPart]);
            writer.Write(SecondaryPart == null ? -1 : entitiesMap[SecondaryPart]);
            writer.Write(Around);
            writer.Write((int)Status);
            writer.Write((int)History);
            writer.Write(ReferenceText ?? string.Empty);
            writer.Write(Standard ?? string.Empty);
            writer.Write((int)ElectrodeClassification);
            writer.Write(ElectrodeCoefficient);
            writer.Write(ElectrodeStrength);
            writer.Write((int)NDTInspection);
            writer.Write(ShopWeld);
            writer.Write((int)Finish);
            writer.Write((double)RootFace);
            writer.Write((double)RootOpening);
            // For each path, a presence flag comes first, then the path body only when the flag is
            // true. The above path comes before the below path, as Deserialize reads them.
            foreach (WeldPath path in new[] { mAbovePath, mBelowPath })
            {
                writer.Write(path != null);
                path?.Serialize(writer, version);
            }
        }

        internal override void Deserialize(BinaryReader reader, List<Body> bodiesList)
        {
            base.Deserialize(reader, bodiesList);
            byte version = (byte)ParentModel.ParentDocument.DocumentFileVersion;
            int mainIndex = reader.ReadInt32();
            int secondaryIndex = reader.ReadInt32();
            // A stored index is read as a position in ParentModel.Entities, so reading relies on
            // that list having the order the map gave when writing.
            MainPart = mainIndex < 0 ? null : ParentModel.Entities[mainIndex];
            SecondaryPart = secondaryIndex < 0 ? null : ParentModel.Entities[secondaryIndex];
            Around = reader.ReadBoolean();
            // The stored ints are cast back without checks, so a value with no enum member is kept
            // as it is.
            Status = (WeldStatusEnum)reader.ReadInt32();
            History = (WeldHistoryEnum)reader.ReadInt32();
            ReferenceText = reader.ReadString();
            Standard = reader.ReadString();
            ElectrodeClassification = (WeldElectrodeClassificationEnum)reader.ReadInt32();
            ElectrodeCoefficient = reader.ReadDouble();
            ElectrodeStrength = reader.ReadDouble();
            NDTInspection = (WeldNDTInspectionEnum)reader.ReadInt32();
            ShopWeld = reader.ReadBoolean();
            Finish = (WeldFinishEnum)reader.ReadInt32();
            RootFace = (Length)reader.ReadDouble();
            RootOpening = (Length)reader.ReadDouble();
            // Each path goes through its setter, so its Position is restamped. The solid is not
            // swept again here.
            AbovePath = reader.ReadBoolean() ? WeldPath.Deserialize(reader, version) : null;
            BelowPath = reader.ReadBoolean() ? WeldPath.Deserialize(reader, version) : null;
        }

        #endregion
    }
}
