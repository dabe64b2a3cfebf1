// IFC2X4 entities, defined types, selects and enumerations read by the IFC2X4 converter.
namespace StruMIS.BIMReview.Interop.IFC.IFC2X4
{
    /// <summary>
    /// The IfcAxis2Placement select.
    /// </summary>
    public interface IfcAxis2Placement
    {
        IfcCartesianPoint Location { get; }
        IfcDirection RefDirection { get; }
    }

    /// <summary>
    /// The IfcBooleanOperand select.
    /// </summary>
    public interface IfcBooleanOperand { }

    /// <summary>
    /// The IfcTrimmingSelect select.
    /// </summary>
    public interface IfcTrimmingSelect { }

    /// <summary>
    /// The IfcUnit select.
    /// </summary>
    public interface IfcUnit { }

    /// <summary>
    /// The IfcValue select.
    /// </summary>
    public interface IfcValue { }

    /// <summary>
    /// The IfcMeasureValue select.
    /// </summary>
    public interface IfcMeasureValue : IfcValue { }

    /// <summary>
    /// The IfcSimpleValue select.
    /// </summary>
    public interface IfcSimpleValue : IfcValue { }

    /// <summary>
    /// The IfcDerivedMeasureValue select.
    /// </summary>
    public interface IfcDerivedMeasureValue : IfcValue { }

    /// <summary>
    /// The IfcMaterialSelect select.
    /// </summary>
    public interface IfcMaterialSelect { }

    /// <summary>
    /// The IfcObjectReferenceSelect select.
    /// </summary>
    public interface IfcObjectReferenceSelect { }

    /// <summary>
    /// The IfcPresentationStyleSelect select.
    /// </summary>
    public interface IfcPresentationStyleSelect { }

    /// <summary>
    /// The IfcSurfaceStyleElementSelect select.
    /// </summary>
    public interface IfcSurfaceStyleElementSelect { }

    /// <summary>
    /// The IfcDefinitionSelect select.
    /// </summary>
    public interface IfcDefinitionSelect { }

    /// <summary>
    /// The IfcStyleAssignmentSelect select.
    /// </summary>
    public interface IfcStyleAssignmentSelect { }
}
