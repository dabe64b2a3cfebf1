// IFC2X2 entities, defined types, selects and enumerations read by the IFC2X2 converter.
namespace StruMIS.BIMReview.Interop.IFC.IFC2X2
{
    /// <summary>
    /// The IfcRoot entity.
    /// </summary>
    public abstract class IfcRoot : StepEntity
    {
        [StepParameter(0)]
        public IfcGloballyUniqueId GlobalId { get; set; }
        [StepParameter(2)]
        public IfcLabel? Name { get; set; }
        [StepParameter(3)]
        public IfcText? Description { get; set; }
    }

    /// <summary>
    /// The IfcObjectDefinition entity.
    /// </summary>
    public abstract class IfcObjectDefinition : IfcRoot { }

    /// <summary>
    /// The IfcObject entity.
    /// </summary>
    public abstract class IfcObject : IfcObjectDefinition
    {
        [StepParameter(4)]
        public IfcLabel? ObjectType { get; set; }
    }

    /// <summary>
    /// The IfcProduct entity.
    /// </summary>
    public abstract class IfcProduct : IfcObject
    {
        [StepParameter(5)]
        public IfcObjectPlacement ObjectPlacement { get; set; }
        [StepParameter(6)]
        public IfcProductRepresentation Representation { get; set; }
    }

    /// <summary>
    /// The IfcElement entity.
    /// </summary>
    public abstract class IfcElement : IfcProduct
    {
        [StepParameter(7)]
        public IfcIdentifier? Tag { get; set; }
    }

    /// <summary>
    /// The IfcBuildingElement entity.
    /// </summary>
    public abstract class IfcBuildingElement : IfcElement { }

    /// <summary>
    /// The IfcBeam entity.
    /// </summary>
    public class IfcBeam : IfcBuildingElement { }

    /// <summary>
    /// The IfcColumn entity.
    /// </summary>
    public class IfcColumn : IfcBuildingElement { }

    /// <summary>
    /// The IfcMember entity.
    /// </summary>
    public class IfcMember : IfcBuildingElement { }

    /// <summary>
    /// The IfcPlate entity.
    /// </summary>
    public class IfcPlate : IfcBuildingElement { }

    /// <summary>
    /// The IfcSlab entity.
    /// </summary>
    public class IfcSlab : IfcBuildingElement { }

    /// <summary>
    /// The IfcWall entity.
    /// </summary>
    public class IfcWall : IfcBuildingElement { }

    /// <summary>
    /// The IfcWallStandardCase entity.
    /// </summary>
    public class IfcWallStandardCase : IfcWall { }

    /// <summary>
    /// The IfcFooting entity.
    /// </summary>
    public class IfcFooting : IfcBuildingElement { }

    /// <summary>
    /// The IfcPile entity.
    /// </summary>
    public class IfcPile : IfcBuildingElement { }

    /// <summary>
    /// The IfcRailing entity.
    /// </summary>
    public class IfcRailing : IfcBuildingElement { }

    /// <summary>
    /// The IfcRamp entity.
    /// </summary>
    public class IfcRamp : IfcBuildingElement { }

    /// <summary>
    /// The IfcRampFlight entity.
    /// </summary>
    public class IfcRampFlight : IfcBuildingElement { }

    /// <summary>
    /// The IfcRoof entity.
    /// </summary>
    public class IfcRoof : IfcBuildingElement { }

    /// <summary>
    /// The IfcStair entity.
    /// </summary>
    public class IfcStair : IfcBuildingElement { }

    /// <summary>
    /// The IfcStairFlight entity.
    /// </summary>
    public class IfcStairFlight : IfcBuildingElement { }

    /// <summary>
    /// The IfcDoor entity.
    /// </summary>
    public class IfcDoor : IfcBuildingElement { }

    /// <summary>
    /// The IfcWindow entity.
    /// </summary>
    public class IfcWindow : IfcBuildingElement { }

    /// <summary>
    /// The IfcCovering entity.
    /// </summary>
    public class IfcCovering : IfcBuildingElement { }

    /// <summary>
    /// The IfcCurtainWall entity.
    /// </summary>
    public class IfcCurtainWall : IfcBuildingElement { }

    /// <summary>
    /// The IfcBuildingElementProxy entity.
    /// </summary>
    public class IfcBuildingElementProxy : IfcBuildingElement { }

    /// <summary>
    /// The IfcBuildingElementComponent entity.
    /// </summary>
    public abstract class IfcBuildingElementComponent : IfcBuildingElement { }

    /// <summary>
    /// The IfcBuildingElementPart entity.
    /// </summary>
    public class IfcBuildingElementPart : IfcBuildingElementComponent { }

    /// <summary>
    /// The IfcReinforcingElement entity.
    /// </summary>
    public abstract class IfcReinforcingElement : IfcBuildingElementComponent { }

    /// <summary>
    /// The IfcReinforcingBar entity.
    /// </summary>
    public class IfcReinforcingBar : IfcReinforcingElement { }

    /// <summary>
    /// The IfcReinforcingMesh entity.
    /// </summary>
    public class IfcReinforcingMesh : IfcReinforcingElement { }

    /// <summary>
    /// The IfcElementComponent entity.
    /// </summary>
    public abstract class IfcElementComponent : IfcElement { }

    /// <summary>
    /// The IfcDiscreteAccessory entity.
    /// </summary>
    public class IfcDiscreteAccessory : IfcElementComponent { }

    /// <summary>
    /// The IfcFastener entity.
    /// </summary>
    public class IfcFastener : IfcElementComponent { }

    /// <summary>
    /// The IfcMechanicalFastener entity.
    /// </summary>
    public class IfcMechanicalFastener : IfcFastener { }

    /// <summary>
    /// The IfcFeatureElement entity.
    /// </summary>
    public abstract class IfcFeatureElement : IfcElement { }

    /// <summary>
    /// The IfcFeatureElementSubtraction entity.
    /// </summary>
    public abstract class IfcFeatureElementSubtraction : IfcFeatureElement { }

    /// <summary>
    /// The IfcOpeningElement entity.
    /// </summary>
    public class IfcOpeningElement : IfcFeatureElementSubtraction { }

    /// <summary>
    /// The IfcFeatureElementAddition entity.
    /// </summary>
    public abstract class IfcFeatureElementAddition : IfcFeatureElement { }

    /// <summary>
    /// The IfcProjectionElement entity.
    /// </summary>
    public class IfcProjectionElement : IfcFeatureElementAddition { }

    /// <summary>
    /// The IfcFurnishingElement entity.
    /// </summary>
    public class IfcFurnishingElement : IfcElement { }

    /// <summary>
    /// The IfcDistributionElement entity.
    /// </summary>
    public class IfcDistributionElement : IfcElement { }

    /// <summary>
    /// The IfcElementAssembly entity.
    /// </summary>
    public class IfcElementAssembly : IfcElement { }

    /// <summary>
    /// The IfcSpatialStructureElement entity.
    /// </summary>
    public abstract class IfcSpatialStructureElement : IfcProduct { }

    /// <summary>
    /// The IfcSite entity.
    /// </summary>
    public class IfcSite : IfcSpatialStructureElement { }

    /// <summary>
    /// The IfcBuilding entity.
    /// </summary>
    public class IfcBuilding : IfcSpatialStructureElement { }

    /// <summary>
    /// The IfcBuildingStorey entity.
    /// </summary>
    public class IfcBuildingStorey : IfcSpatialStructureElement { }

    /// <summary>
    /// The IfcSpace entity.
    /// </summary>
    public class IfcSpace : IfcSpatialStructureElement { }

    /// <summary>
    /// The IfcProject entity.
    /// </summary>
    public class IfcProject : IfcObject
    {
        [StepParameter(8)]
        public IfcUnitAssignment UnitsInContext { get; set; }
    }

    /// <summary>
    /// The IfcUnitAssignment entity.
    /// </summary>
    public class IfcUnitAssignment : StepEntity
    {
        [StepParameter(0)]
        public IfcUnit[] Units { get; set; }
    }

    /// <summary>
    /// The IfcDimensionalExponents entity.
    /// </summary>
    public class IfcDimensionalExponents : StepEntity { }

    /// <summary>
    /// The IfcNamedUnit entity.
    /// </summary>
    public abstract class IfcNamedUnit : StepEntity, IfcUnit
    {
        [StepParameter(0)]
        public IfcDimensionalExponents Dimensions { get; set; }
        [StepParameter(1)]
        public IfcUnitEnum UnitType { get; set; }
    }

    /// <summary>
    /// The IfcSIUnit entity.
    /// </summary>
    public class IfcSIUnit : IfcNamedUnit
    {
        [StepParameter(2)]
        public IfcSIPrefix? Prefix { get; set; }
        [StepParameter(3)]
        public IfcSIUnitName Name { get; set; }
    }

    /// <summary>
    /// The IfcConversionBasedUnit entity.
    /// </summary>
    public class IfcConversionBasedUnit : IfcNamedUnit
    {
        [StepParameter(3)]
        public IfcMeasureWithUnit ConversionFactor { get; set; }
    }

    /// <summary>
    /// The IfcDerivedUnit entity.
    /// </summary>
    public class IfcDerivedUnit : StepEntity, IfcUnit { }

    /// <summary>
    /// The IfcMonetaryUnit entity.
    /// </summary>
    public class IfcMonetaryUnit : StepEntity, IfcUnit { }

    /// <summary>
    /// The IfcMeasureWithUnit entity.
    /// </summary>
    public class IfcMeasureWithUnit : StepEntity
    {
        [StepParameter(0)]
        public IfcValue ValueComponent { get; set; }
        [StepParameter(1)]
        public IfcUnit UnitComponent { get; set; }
    }

    /// <summary>
    /// The IfcRelationship entity.
    /// </summary>
    public abstract class IfcRelationship : IfcRoot { }

    /// <summary>
    /// The IfcRelDecomposes entity.
    /// </summary>
    public abstract class IfcRelDecomposes : IfcRelationship
    {
        [StepParameter(4)]
        public IfcObjectDefinition RelatingObject { get; set; }
        [StepParameter(5)]
        public IfcObjectDefinition[] RelatedObjects { get; set; }
    }

    /// <summary>
    /// The IfcRelAggregates entity.
    /// </summary>
    public class IfcRelAggregates : IfcRelDecomposes { }

    /// <summary>
    /// The IfcRelConnects entity.
    /// </summary>
    public abstract class IfcRelConnects : IfcRelationship { }

    /// <summary>
    /// The IfcRelVoidsElement entity.
    /// </summary>
    public class IfcRelVoidsElement : IfcRelConnects
    {
        [StepParameter(4)]
        public IfcElement RelatingBuildingElement { get; set; }
        [StepParameter(5)]
        public IfcFeatureElementSubtraction RelatedOpeningElement { get; set; }
    }

    /// <summary>
    /// The IfcRelFillsElement entity.
    /// </summary>
    public class IfcRelFillsElement : IfcRelConnects
    {
        [StepParameter(4)]
        public IfcOpeningElement RelatingOpeningElement { get; set; }
        [StepParameter(5)]
        public IfcElement RelatedBuildingElement { get; set; }
    }

    /// <summary>
    /// The IfcRelDefines entity.
    /// </summary>
    public abstract class IfcRelDefines : IfcRelationship
    {
        [StepParameter(4)]
        public IfcObject[] RelatedObjects { get; set; }
    }

    /// <summary>
    /// The IfcRelDefinesByProperties entity.
    /// </summary>
    public class IfcRelDefinesByProperties : IfcRelDefines
    {
        [StepParameter(5)]
        public IfcPropertySetDefinition RelatingPropertyDefinition { get; set; }
    }

    /// <summary>
    /// The IfcRelDefinesByType entity.
    /// </summary>
    public class IfcRelDefinesByType : IfcRelDefines { }

    /// <summary>
    /// The IfcRelAssociates entity.
    /// </summary>
    public abstract class IfcRelAssociates : IfcRelationship
    {
        [StepParameter(4)]
        public IfcRoot[] RelatedObjects { get; set; }
    }

    /// <summary>
    /// The IfcRelAssociatesMaterial entity.
    /// </summary>
    public class IfcRelAssociatesMaterial : IfcRelAssociates
    {
        [StepParameter(5)]
        public IfcMaterialSelect RelatingMaterial { get; set; }
    }

    /// <summary>
    /// The IfcPropertyDefinition entity.
    /// </summary>
    public abstract class IfcPropertyDefinition : IfcRoot { }

    /// <summary>
    /// The IfcPropertySetDefinition entity.
    /// </summary>
    public abstract class IfcPropertySetDefinition : IfcPropertyDefinition { }

    /// <summary>
    /// The IfcPropertySet entity.
    /// </summary>
    public class IfcPropertySet : IfcPropertySetDefinition
    {
        [StepParameter(4)]
        public IfcProperty[] HasProperties { get; set; }
    }

    /// <summary>
    /// The IfcElementQuantity entity.
    /// </summary>
    public class IfcElementQuantity : IfcPropertySetDefinition
    {
        [StepParameter(5)]
        public IfcPhysicalQuantity[] Quantities { get; set; }
    }

    /// <summary>
    /// The IfcProperty entity.
    /// </summary>
    public abstract class IfcProperty : StepEntity
    {
        [StepParameter(0)]
        public IfcIdentifier Name { get; set; }
    }

    /// <summary>
    /// The IfcSimpleProperty entity.
    /// </summary>
    public abstract class IfcSimpleProperty : IfcProperty { }

    /// <summary>
    /// The IfcPropertySingleValue entity.
    /// </summary>
    public class IfcPropertySingleValue : IfcSimpleProperty
    {
        [StepParameter(2)]
        public IfcValue NominalValue { get; set; }
    }

    /// <summary>
    /// The IfcPropertyEnumeratedValue entity.
    /// </summary>
    public class IfcPropertyEnumeratedValue : IfcSimpleProperty
    {
        [StepParameter(2)]
        public IfcValue[] EnumerationValues { get; set; }
    }

    /// <summary>
    /// The IfcPropertyReferenceValue entity.
    /// </summary>
    public class IfcPropertyReferenceValue : IfcSimpleProperty
    {
        [StepParameter(3)]
        public IfcObjectReferenceSelect PropertyReference { get; set; }
    }

    /// <summary>
    /// The IfcComplexProperty entity.
    /// </summary>
    public class IfcComplexProperty : IfcProperty
    {
        [StepParameter(3)]
        public IfcProperty[] HasProperties { get; set; }
    }

    /// <summary>
    /// The IfcPhysicalQuantity entity.
    /// </summary>
    public abstract class IfcPhysicalQuantity : StepEntity
    {
        [StepParameter(0)]
        public IfcLabel Name { get; set; }
    }

    /// <summary>
    /// The IfcPhysicalSimpleQuantity entity.
    /// </summary>
    public abstract class IfcPhysicalSimpleQuantity : IfcPhysicalQuantity { }

    /// <summary>
    /// The IfcQuantityArea entity.
    /// </summary>
    public class IfcQuantityArea : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcAreaMeasure AreaValue { get; set; }
    }

    /// <summary>
    /// The IfcQuantityCount entity.
    /// </summary>
    public class IfcQuantityCount : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcCountMeasure CountValue { get; set; }
    }

    /// <summary>
    /// The IfcQuantityLength entity.
    /// </summary>
    public class IfcQuantityLength : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcLengthMeasure LengthValue { get; set; }
    }

    /// <summary>
    /// The IfcQuantityTime entity.
    /// </summary>
    public class IfcQuantityTime : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcTimeMeasure TimeValue { get; set; }
    }

    /// <summary>
    /// The IfcQuantityVolume entity.
    /// </summary>
    public class IfcQuantityVolume : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcVolumeMeasure VolumeValue { get; set; }
    }

    /// <summary>
    /// The IfcQuantityWeight entity.
    /// </summary>
    public class IfcQuantityWeight : IfcPhysicalSimpleQuantity
    {
        [StepParameter(3)]
        public IfcMassMeasure WeightValue { get; set; }
    }

    /// <summary>
    /// The IfcPhysicalComplexQuantity entity.
    /// </summary>
    public class IfcPhysicalComplexQuantity : IfcPhysicalQuantity
    {
        [StepParameter(2)]
        public IfcPhysicalQuantity[] HasQuantities { get; set; }
    }

    /// <summary>
    /// The IfcMaterial entity.
    /// </summary>
    public class IfcMaterial : StepEntity, IfcMaterialSelect, IfcObjectReferenceSelect
    {
        [StepParameter(0)]
        public IfcLabel Name { get; set; }
    }

    /// <summary>
    /// The IfcMaterialList entity.
    /// </summary>
    public class IfcMaterialList : StepEntity, IfcMaterialSelect
    {
        [StepParameter(0)]
        public IfcMaterial[] Materials { get; set; }
    }

    /// <summary>
    /// The IfcMaterialLayer entity.
    /// </summary>
    public class IfcMaterialLayer : StepEntity, IfcMaterialSelect
    {
        [StepParameter(0)]
        public IfcMaterial Material { get; set; }
        [StepParameter(1)]
        public IfcPositiveLengthMeasure LayerThickness { get; set; }
    }

    /// <summary>
    /// The IfcMaterialLayerSet entity.
    /// </summary>
    public class IfcMaterialLayerSet : StepEntity, IfcMaterialSelect
    {
        [StepParameter(0)]
        public IfcMaterialLayer[] MaterialLayers { get; set; }
    }

    /// <summary>
    /// The IfcMaterialLayerSetUsage entity.
    /// </summary>
    public class IfcMaterialLayerSetUsage : StepEntity, IfcMaterialSelect
    {
        [StepParameter(0)]
        public IfcMaterialLayerSet ForLayerSet { get; set; }
    }

    /// <summary>
    /// The IfcRepresentationItem entity.
    /// </summary>
    public abstract class IfcRepresentationItem : StepEntity { }

    /// <summary>
    /// The IfcGeometricRepresentationItem entity.
    /// </summary>
    public abstract class IfcGeometricRepresentationItem : IfcRepresentationItem { }

    /// <summary>
    /// The IfcStyledItem entity.
    /// </summary>
    public class IfcStyledItem : IfcRepresentationItem
    {
        [StepParameter(0)]
        public IfcRepresentationItem Item { get; set; }
        [StepParameter(1)]
        public IfcPresentationStyleAssignment[] Styles { get; set; }
    }

    /// <summary>
    /// The IfcPresentationStyleAssignment entity.
    /// </summary>
    public class IfcPresentationStyleAssignment : StepEntity
    {
        [StepParameter(0)]
        public IfcPresentationStyleSelect[] Styles { get; set; }
    }

    /// <summary>
    /// The IfcPresentationStyle entity.
    /// </summary>
    public abstract class IfcPresentationStyle : StepEntity { }

    /// <summary>
    /// The IfcSurfaceStyle entity.
    /// </summary>
    public class IfcSurfaceStyle : IfcPresentationStyle, IfcPresentationStyleSelect
    {
        [StepParameter(2)]
        public IfcSurfaceStyleElementSelect[] Styles { get; set; }
    }

    /// <summary>
    /// The IfcSurfaceStyleShading entity.
    /// </summary>
    public class IfcSurfaceStyleShading : StepEntity, IfcSurfaceStyleElementSelect
    {
        [StepParameter(0)]
        public IfcColourRgb SurfaceColour { get; set; }
    }

    /// <summary>
    /// The IfcSurfaceStyleRendering entity.
    /// </summary>
    public class IfcSurfaceStyleRendering : IfcSurfaceStyleShading { }

    /// <summary>
    /// The IfcColourSpecification entity.
    /// </summary>
    public abstract class IfcColourSpecification : StepEntity { }

    /// <summary>
    /// The IfcColourRgb entity.
    /// </summary>
    public class IfcColourRgb : IfcColourSpecification
    {
        [StepParameter(1)]
        public IfcNormalisedRatioMeasure Red { get; set; }
        [StepParameter(2)]
        public IfcNormalisedRatioMeasure Green { get; set; }
        [StepParameter(3)]
        public IfcNormalisedRatioMeasure Blue { get; set; }
    }

    /// <summary>
    /// The IfcPoint entity.
    /// </summary>
    public abstract class IfcPoint : IfcGeometricRepresentationItem { }

    /// <summary>
    /// The IfcCartesianPoint entity.
    /// </summary>
    public class IfcCartesianPoint : IfcPoint, IfcTrimmingSelect
    {
        [StepParameter(0)]
        public IfcLengthMeasure[] Coordinates { get; set; }
    }

    /// <summary>
    /// The IfcDirection entity.
    /// </summary>
    public class IfcDirection : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public double[] DirectionRatios { get; set; }
    }

    /// <summary>
    /// The IfcVector entity.
    /// </summary>
    public class IfcVector : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public IfcDirection Orientation { get; set; }
    }

    /// <summary>
    /// The IfcPlacement entity.
    /// </summary>
    public abstract class IfcPlacement : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public IfcCartesianPoint Location { get; set; }
    }

    /// <summary>
    /// The IfcAxis1Placement entity.
    /// </summary>
    public class IfcAxis1Placement : IfcPlacement
    {
        [StepParameter(1)]
        public IfcDirection Axis { get; set; }
    }

    /// <summary>
    /// The IfcAxis2Placement2D entity.
    /// </summary>
    public class IfcAxis2Placement2D : IfcPlacement, IfcAxis2Placement
    {
        [StepParameter(1)]
        public IfcDirection RefDirection { get; set; }
    }

    /// <summary>
    /// The IfcAxis2Placement3D entity.
    /// </summary>
    public class IfcAxis2Placement3D : IfcPlacement, IfcAxis2Placement
    {
        [StepParameter(1)]
        public IfcDirection Axis { get; set; }
        [StepParameter(2)]
        public IfcDirection RefDirection { get; set; }
    }

    /// <summary>
    /// The IfcCartesianTransformationOperator entity.
    /// </summary>
    public abstract class IfcCartesianTransformationOperator : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public IfcDirection Axis1 { get; set; }
        [StepParameter(1)]
        public IfcDirection Axis2 { get; set; }
        [StepParameter(2)]
        public IfcCartesianPoint LocalOrigin { get; set; }
        [StepParameter(3)]
        public double? Scale { get; set; }
    }

    /// <summary>
    /// The IfcCartesianTransformationOperator2D entity.
    /// </summary>
    public class IfcCartesianTransformationOperator2D : IfcCartesianTransformationOperator { }

    /// <summary>
    /// The IfcCartesianTransformationOperator2DnonUniform entity.
    /// </summary>
    public class IfcCartesianTransformationOperator2DnonUniform : IfcCartesianTransformationOperator2D { }

    /// <summary>
    /// The IfcCartesianTransformationOperator3D entity.
    /// </summary>
    public class IfcCartesianTransformationOperator3D : IfcCartesianTransformationOperator { }

    /// <summary>
    /// The IfcCartesianTransformationOperator3DnonUniform entity.
    /// </summary>
    public class IfcCartesianTransformationOperator3DnonUniform : IfcCartesianTransformationOperator3D { }

    /// <summary>
    /// The IfcCurve entity.
    /// </summary>
    public abstract class IfcCurve : IfcGeometricRepresentationItem { }

    /// <summary>
    /// The IfcLine entity.
    /// </summary>
    public class IfcLine : IfcCurve
    {
        [StepParameter(0)]
        public IfcCartesianPoint Pnt { get; set; }
        [StepParameter(1)]
        public IfcVector Dir { get; set; }
    }

    /// <summary>
    /// The IfcConic entity.
    /// </summary>
    public abstract class IfcConic : IfcCurve
    {
        [StepParameter(0)]
        public IfcAxis2Placement Position { get; set; }
    }

    /// <summary>
    /// The IfcCircle entity.
    /// </summary>
    public class IfcCircle : IfcConic
    {
        [StepParameter(1)]
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    /// <summary>
    /// The IfcBoundedCurve entity.
    /// </summary>
    public abstract class IfcBoundedCurve : IfcCurve { }

    /// <summary>
    /// The IfcPolyline entity.
    /// </summary>
    public class IfcPolyline : IfcBoundedCurve
    {
        [StepParameter(0)]
        public IfcCartesianPoint[] Points { get; set; }
    }

    /// <summary>
    /// The IfcTrimmedCurve entity.
    /// </summary>
    public class IfcTrimmedCurve : IfcBoundedCurve
    {
        [StepParameter(0)]
        public IfcCurve BasisCurve { get; set; }
        [StepParameter(1)]
        public IfcTrimmingSelect[] Trim1 { get; set; }
        [StepParameter(2)]
        public IfcTrimmingSelect[] Trim2 { get; set; }
        [StepParameter(3)]
        public bool SenseAgreement { get; set; }
        [StepParameter(4)]
        public IfcTrimmingPreference MasterRepresentation { get; set; }
    }

    /// <summary>
    /// The IfcCompositeCurve entity.
    /// </summary>
    public class IfcCompositeCurve : IfcBoundedCurve
    {
        [StepParameter(0)]
        public IfcCompositeCurveSegment[] Segments { get; set; }
    }

    /// <summary>
    /// The IfcCompositeCurveSegment entity.
    /// </summary>
    public class IfcCompositeCurveSegment : IfcGeometricRepresentationItem
    {
        [StepParameter(1)]
        public bool SameSense { get; set; }
        [StepParameter(2)]
        public IfcCurve ParentCurve { get; set; }
    }

    /// <summary>
    /// The IfcSurface entity.
    /// </summary>
    public abstract class IfcSurface : IfcGeometricRepresentationItem { }

    /// <summary>
    /// The IfcElementarySurface entity.
    /// </summary>
    public abstract class IfcElementarySurface : IfcSurface
    {
        [StepParameter(0)]
        public IfcAxis2Placement3D Position { get; set; }
    }

    /// <summary>
    /// The IfcPlane entity.
    /// </summary>
    public class IfcPlane : IfcElementarySurface { }

    /// <summary>
    /// The IfcProfileDef entity.
    /// </summary>
    public abstract class IfcProfileDef : StepEntity
    {
        [StepParameter(1)]
        public IfcLabel? ProfileName { get; set; }
    }

    /// <summary>
    /// The IfcParameterizedProfileDef entity.
    /// </summary>
    public abstract class IfcParameterizedProfileDef : IfcProfileDef
    {
        [StepParameter(2)]
        public IfcAxis2Placement2D Position { get; set; }
    }

    /// <summary>
    /// The IfcRectangleProfileDef entity.
    /// </summary>
    public class IfcRectangleProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure XDim { get; set; }
        [StepParameter(4)]
        public IfcPositiveLengthMeasure YDim { get; set; }
    }

    /// <summary>
    /// The IfcRectangleHollowProfileDef entity.
    /// </summary>
    public class IfcRectangleHollowProfileDef : IfcRectangleProfileDef
    {
        [StepParameter(5)]
        public IfcPositiveLengthMeasure WallThickness { get; set; }
        [StepParameter(6)]
        public IfcPositiveLengthMeasure? InnerFilletRadius { get; set; }
        [StepParameter(7)]
        public IfcPositiveLengthMeasure? OuterFilletRadius { get; set; }
    }

    /// <summary>
    /// The IfcRoundedRectangleProfileDef entity.
    /// </summary>
    public class IfcRoundedRectangleProfileDef : IfcRectangleProfileDef { }

    /// <summary>
    /// The IfcCircleProfileDef entity.
    /// </summary>
    public class IfcCircleProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    /// <summary>
    /// The IfcCircleHollowProfileDef entity.
    /// </summary>
    public class IfcCircleHollowProfileDef : IfcCircleProfileDef
    {
        [StepParameter(4)]
        public IfcPositiveLengthMeasure WallThickness { get; set; }
    }

    /// <summary>
    /// The IfcEllipseProfileDef entity.
    /// </summary>
    public class IfcEllipseProfileDef : IfcParameterizedProfileDef { }

    /// <summary>
    /// The IfcIShapeProfileDef entity.
    /// </summary>
    public class IfcIShapeProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure OverallWidth { get; set; }
        [StepParameter(4)]
        public IfcPositiveLengthMeasure OverallDepth { get; set; }
        [StepParameter(5)]
        public IfcPositiveLengthMeasure WebThickness { get; set; }
        [StepParameter(6)]
        public IfcPositiveLengthMeasure FlangeThickness { get; set; }
        [StepParameter(7)]
        public IfcPositiveLengthMeasure? FilletRadius { get; set; }
    }

    /// <summary>
    /// The IfcLShapeProfileDef entity.
    /// </summary>
    public class IfcLShapeProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure Depth { get; set; }
        [StepParameter(4)]
        public IfcPositiveLengthMeasure? Width { get; set; }
        [StepParameter(5)]
        public IfcPositiveLengthMeasure Thickness { get; set; }
        [StepParameter(6)]
        public IfcPositiveLengthMeasure? FilletRadius { get; set; }
        [StepParameter(7)]
        public IfcPositiveLengthMeasure? EdgeRadius { get; set; }
        [StepParameter(8)]
        public IfcPlaneAngleMeasure? LegSlope { get; set; }
    }

    /// <summary>
    /// The IfcTShapeProfileDef entity.
    /// </summary>
    public class IfcTShapeProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure Depth { get; set; }
        [StepParameter(4)]
        public IfcPositiveLengthMeasure FlangeWidth { get; set; }
        [StepParameter(5)]
        public IfcPositiveLengthMeasure WebThickness { get; set; }
        [StepParameter(6)]
        public IfcPositiveLengthMeasure FlangeThickness { get; set; }
        [StepParameter(7)]
        public IfcPositiveLengthMeasure? FilletRadius { get; set; }
        [StepParameter(8)]
        public IfcPositiveLengthMeasure? FlangeEdgeRadius { get; set; }
        [StepParameter(9)]
        public IfcPositiveLengthMeasure? WebEdgeRadius { get; set; }
        [StepParameter(10)]
        public IfcPlaneAngleMeasure? WebSlope { get; set; }
        [StepParameter(11)]
        public IfcPlaneAngleMeasure? FlangeSlope { get; set; }
    }

    /// <summary>
    /// The IfcUShapeProfileDef entity.
    /// </summary>
    public class IfcUShapeProfileDef : IfcParameterizedProfileDef
    {
        [StepParameter(3)]
        public IfcPositiveLengthMeasure Depth { get; set; }
        [StepParameter(4)]
        public IfcPositiveLengthMeasure FlangeWidth { get; set; }
        [StepParameter(5)]
        public IfcPositiveLengthMeasure WebThickness { get; set; }
        [StepParameter(6)]
        public IfcPositiveLengthMeasure FlangeThickness { get; set; }
        [StepParameter(7)]
        public IfcPositiveLengthMeasure? FilletRadius { get; set; }
        [StepParameter(8)]
        public IfcPositiveLengthMeasure? EdgeRadius { get; set; }
        [StepParameter(9)]
        public IfcPlaneAngleMeasure? FlangeSlope { get; set; }
    }

    /// <summary>
    /// The IfcArbitraryClosedProfileDef entity.
    /// </summary>
    public class IfcArbitraryClosedProfileDef : IfcProfileDef
    {
        [StepParameter(2)]
        public IfcCurve OuterCurve { get; set; }
    }

    /// <summary>
    /// The IfcArbitraryProfileDefWithVoids entity.
    /// </summary>
    public class IfcArbitraryProfileDefWithVoids : IfcArbitraryClosedProfileDef
    {
        [StepParameter(3)]
        public IfcCurve[] InnerCurves { get; set; }
    }

    /// <summary>
    /// The IfcDerivedProfileDef entity.
    /// </summary>
    public class IfcDerivedProfileDef : IfcProfileDef
    {
        [StepParameter(2)]
        public IfcProfileDef ParentProfile { get; set; }
        [StepParameter(3)]
        public IfcCartesianTransformationOperator2D Operator { get; set; }
    }

    /// <summary>
    /// The IfcCompositeProfileDef entity.
    /// </summary>
    public class IfcCompositeProfileDef : IfcProfileDef
    {
        [StepParameter(2)]
        public IfcProfileDef[] Profiles { get; set; }
    }

    /// <summary>
    /// The IfcSolidModel entity.
    /// </summary>
    public abstract class IfcSolidModel : IfcGeometricRepresentationItem, IfcBooleanOperand { }

    /// <summary>
    /// The IfcSweptAreaSolid entity.
    /// </summary>
    public abstract class IfcSweptAreaSolid : IfcSolidModel
    {
        [StepParameter(0)]
        public IfcProfileDef SweptArea { get; set; }
        [StepParameter(1)]
        public IfcAxis2Placement3D Position { get; set; }
    }

    /// <summary>
    /// The IfcExtrudedAreaSolid entity.
    /// </summary>
    public class IfcExtrudedAreaSolid : IfcSweptAreaSolid
    {
        [StepParameter(2)]
        public IfcDirection ExtrudedDirection { get; set; }
        [StepParameter(3)]
        public IfcPositiveLengthMeasure Depth { get; set; }
    }

    /// <summary>
    /// The IfcRevolvedAreaSolid entity.
    /// </summary>
    public class IfcRevolvedAreaSolid : IfcSweptAreaSolid
    {
        [StepParameter(2)]
        public IfcAxis1Placement Axis { get; set; }
        [StepParameter(3)]
        public IfcPlaneAngleMeasure Angle { get; set; }
    }

    /// <summary>
    /// The IfcSurfaceCurveSweptAreaSolid entity.
    /// </summary>
    public class IfcSurfaceCurveSweptAreaSolid : IfcSweptAreaSolid
    {
        [StepParameter(2)]
        public IfcCurve Directrix { get; set; }
        [StepParameter(5)]
        public IfcSurface ReferenceSurface { get; set; }
    }

    /// <summary>
    /// The IfcSweptDiskSolid entity.
    /// </summary>
    public class IfcSweptDiskSolid : IfcSolidModel
    {
        [StepParameter(0)]
        public IfcCurve Directrix { get; set; }
        [StepParameter(1)]
        public IfcPositiveLengthMeasure Radius { get; set; }
    }

    /// <summary>
    /// The IfcManifoldSolidBrep entity.
    /// </summary>
    public abstract class IfcManifoldSolidBrep : IfcSolidModel
    {
        [StepParameter(0)]
        public IfcClosedShell Outer { get; set; }
    }

    /// <summary>
    /// The IfcFacetedBrep entity.
    /// </summary>
    public class IfcFacetedBrep : IfcManifoldSolidBrep { }

    /// <summary>
    /// The IfcBooleanResult entity.
    /// </summary>
    public class IfcBooleanResult : IfcGeometricRepresentationItem, IfcBooleanOperand
    {
        [StepParameter(1)]
        public IfcBooleanOperand FirstOperand { get; set; }
        [StepParameter(2)]
        public IfcBooleanOperand SecondOperand { get; set; }
    }

    /// <summary>
    /// The IfcBooleanClippingResult entity.
    /// </summary>
    public class IfcBooleanClippingResult : IfcBooleanResult { }

    /// <summary>
    /// The IfcHalfSpaceSolid entity.
    /// </summary>
    public class IfcHalfSpaceSolid : IfcGeometricRepresentationItem, IfcBooleanOperand { }

    /// <summary>
    /// The IfcBoxedHalfSpace entity.
    /// </summary>
    public class IfcBoxedHalfSpace : IfcHalfSpaceSolid { }

    /// <summary>
    /// The IfcPolygonalBoundedHalfSpace entity.
    /// </summary>
    public class IfcPolygonalBoundedHalfSpace : IfcHalfSpaceSolid { }

    /// <summary>
    /// The IfcFaceBasedSurfaceModel entity.
    /// </summary>
    public class IfcFaceBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public IfcConnectedFaceSet[] FbsmFaces { get; set; }
    }

    /// <summary>
    /// The IfcShellBasedSurfaceModel entity.
    /// </summary>
    public class IfcShellBasedSurfaceModel : IfcGeometricRepresentationItem
    {
        [StepParameter(0)]
        public IfcConnectedFaceSet[] SbsmBoundary { get; set; }
    }

    /// <summary>
    /// The IfcGeometricSet entity.
    /// </summary>
    public class IfcGeometricSet : IfcGeometricRepresentationItem { }

    /// <summary>
    /// The IfcTopologicalRepresentationItem entity.
    /// </summary>
    public abstract class IfcTopologicalRepresentationItem : IfcRepresentationItem { }

    /// <summary>
    /// The IfcConnectedFaceSet entity.
    /// </summary>
    public class IfcConnectedFaceSet : IfcTopologicalRepresentationItem
    {
        [StepParameter(0)]
        public IfcFace[] CfsFaces { get; set; }
    }

    /// <summary>
    /// The IfcClosedShell entity.
    /// </summary>
    public class IfcClosedShell : IfcConnectedFaceSet { }

    /// <summary>
    /// The IfcOpenShell entity.
    /// </summary>
    public class IfcOpenShell : IfcConnectedFaceSet { }

    /// <summary>
    /// The IfcFace entity.
    /// </summary>
    public class IfcFace : IfcTopologicalRepresentationItem
    {
        [StepParameter(0)]
        public IfcFaceBound[] Bounds { get; set; }
    }

    /// <summary>
    /// The IfcFaceBound entity.
    /// </summary>
    public class IfcFaceBound : IfcTopologicalRepresentationItem
    {
        [StepParameter(0)]
        public IfcLoop Bound { get; set; }
        [StepParameter(1)]
        public bool Orientation { get; set; }
    }

    /// <summary>
    /// The IfcFaceOuterBound entity.
    /// </summary>
    public class IfcFaceOuterBound : IfcFaceBound { }

    /// <summary>
    /// The IfcLoop entity.
    /// </summary>
    public abstract class IfcLoop : IfcTopologicalRepresentationItem { }

    /// <summary>
    /// The IfcPolyLoop entity.
    /// </summary>
    public class IfcPolyLoop : IfcLoop
    {
        [StepParameter(0)]
        public IfcCartesianPoint[] Polygon { get; set; }
    }

    /// <summary>
    /// The IfcMappedItem entity.
    /// </summary>
    public class IfcMappedItem : IfcRepresentationItem
    {
        [StepParameter(0)]
        public IfcRepresentationMap MappingSource { get; set; }
        [StepParameter(1)]
        public IfcCartesianTransformationOperator MappingTarget { get; set; }
    }

    /// <summary>
    /// The IfcRepresentationMap entity.
    /// </summary>
    public class IfcRepresentationMap : StepEntity
    {
        [StepParameter(0)]
        public IfcAxis2Placement MappingOrigin { get; set; }
        [StepParameter(1)]
        public IfcRepresentation MappedRepresentation { get; set; }
    }

    /// <summary>
    /// The IfcRepresentation entity.
    /// </summary>
    public class IfcRepresentation : StepEntity
    {
        [StepParameter(3)]
        public IfcRepresentationItem[] Items { get; set; }
    }

    /// <summary>
    /// The IfcShapeRepresentation entity.
    /// </summary>
    public class IfcShapeRepresentation : IfcRepresentation { }

    /// <summary>
    /// The IfcProductRepresentation entity.
    /// </summary>
    public class IfcProductRepresentation : StepEntity
    {
        [StepParameter(2)]
        public IfcRepresentation[] Representations { get; set; }
    }

    /// <summary>
    /// The IfcProductDefinitionShape entity.
    /// </summary>
    public class IfcProductDefinitionShape : IfcProductRepresentation { }

    /// <summary>
    /// The IfcObjectPlacement entity.
    /// </summary>
    public abstract class IfcObjectPlacement : StepEntity { }

    /// <summary>
    /// The IfcLocalPlacement entity.
    /// </summary>
    public class IfcLocalPlacement : IfcObjectPlacement
    {
        [StepParameter(0)]
        public IfcObjectPlacement PlacementRelTo { get; set; }
        [StepParameter(1)]
        public IfcAxis2Placement RelativePlacement { get; set; }
    }
}
