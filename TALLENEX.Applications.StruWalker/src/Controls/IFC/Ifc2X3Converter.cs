using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using StruMIS.BIMReview.Interop.IFC;
using IFC2X3 = StruMIS.BIMReview.Interop.IFC.IFC2X3;
using System.Drawing;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using System.Reflection;
using TALLENEX.Applications.StruWalker.Controls.Profiles;

namespace TALLENEX.Applications.StruWalker.Controls.IFC
{
    /// <summary>
    /// Class to convert a list of IFC2X3 entities into a StruModel
    /// </summary>
    public partial class Ifc2X3Converter : IfcConverter
    {
        /// <summary>
        /// Initializes a new instance of the Ifc2X3Converter class
        /// </summary>
        /// <param name="model">StruModel to add converted entities to</param>
        public Ifc2X3Converter(StruWalkerModel model) : base(model) { }

        /// <summary>
        /// Raised as the conversion progresses
        /// </summary>
        public override event ProgressChangedEventHandler ProgressEvent;

        /// <summary>
        /// Convert list of STEP entites into StruModel entities
        /// </summary>
        /// <param name="entityList"></param>
        /// <param name="elementCount"></param>
        public override void ConvertIfcList(List<StepEntity> entityList, ref int elementCount)
        {
            // Registers the standard attribute definitions that ConvertElement and the assembly
            // code later set by name through SetAttribute, so each of these names already has a
            // definition before the first entity is converted.
            mModel.AddAttributeDefinition("EntityNumber", typeof(int));
            mModel.AddAttributeDefinition("RepresentationType", typeof(string));
            mModel.AddAttributeDefinition("GlobalId", typeof(string));
            mModel.AddAttributeDefinition("Name", typeof(string));
            mModel.AddAttributeDefinition("Description", typeof(string));
            mModel.AddAttributeDefinition("ProfileDefName", typeof(string));
            mModel.AddAttributeDefinition("ElementType", typeof(string));
            mModel.AddAttributeDefinition("ObjectType", typeof(string));
            mModel.AddAttributeDefinition("Tag", typeof(string));

            // One bucket per entity kind. The later passes run over these buckets in a fixed order
            // rather than in file order, because each pass needs the results of the one before it:
            // units and colours before geometry, converted elements before aggregations and
            // relationships.
            List<StepEntity> otherList = new List<StepEntity>();
            List<IFC2X3.IfcProject> projectEntities = new List<IFC2X3.IfcProject>();
            List<IFC2X3.IfcElementAssembly> assemblyEntities = new List<IFC2X3.IfcElementAssembly>();
            List<IFC2X3.IfcRelAggregates> ifcAggregates = new List<IFC2X3.IfcRelAggregates>();
            List<IFC2X3.IfcElement> elementEntities = new List<IFC2X3.IfcElement>();
            List<IFC2X3.IfcSpatialStructureElement> structureEntities = new List<IFC2X3.IfcSpatialStructureElement>();
            List<IFC2X3.IfcRelationship> ifcRelationships = new List<IFC2X3.IfcRelationship>();
            List<IFC2X3.IfcRelVoidsElement> ifcRelVoids = new List<IFC2X3.IfcRelVoidsElement>();
            List<IFC2X3.IfcRelFillsElement> ifcRelFills = new List<IFC2X3.IfcRelFillsElement>();
            List<IFC2X3.IfcStyledItem> styledItems = new List<IFC2X3.IfcStyledItem>();
            // Sorting pass. The type tests run top to bottom and the first match wins, so an
            // IfcElementAssembly lands in assemblyEntities and never in elementEntities, while
            // every other element type, openings included, lands in elementEntities.
            foreach (var entity in entityList)
            {
                if (entity is IFC2X3.IfcElement)
                {
                    // Assemblies are held apart because they become empty Assembly containers in a
                    // later pass instead of being converted into bodies here.
                    if (entity is IFC2X3.IfcElementAssembly)
                        assemblyEntities.Add(entity as IFC2X3.IfcElementAssembly);
                    else
                        elementEntities.Add(entity as IFC2X3.IfcElement);
                }
                else if (entity is IFC2X3.IfcRelAggregates)
                {
                    ifcAggregates.Add(entity as IFC2X3.IfcRelAggregates);
                }
                else if (entity is IFC2X3.IfcSpatialStructureElement)
                {
                    structureEntities.Add(entity as IFC2X3.IfcSpatialStructureElement);
                }
                else if (entity is IFC2X3.IfcRelDefinesByProperties ||
                    entity is IFC2X3.IfcRelAssociatesMaterial ||
                    entity is IFC2X3.IfcRelDefinesByType)
                {
                    // Property, material and type relationships are collected for the last pass.
                    // Relationship kinds that no branch of this chain matches fall through to
                    // otherList and are not used further.
                    ifcRelationships.Add(entity as IFC2X3.IfcRelationship);
                }
                else if (entity is IFC2X3.IfcProject)
                {
                    projectEntities.Add(entity as IFC2X3.IfcProject);
                }
                else if (entity is IFC2X3.IfcRelVoidsElement)
                {
                    ifcRelVoids.Add(entity as IFC2X3.IfcRelVoidsElement);
                }
                else if (entity is IFC2X3.IfcRelFillsElement)
                {
                    ifcRelFills.Add(entity as IFC2X3.IfcRelFillsElement);
                }
                else if (entity is IFC2X3.IfcPropertySet)
                {
                    // Property sets are not handled on their own; they are reached through the
                    // IfcRelDefinesByProperties relationships that point at them in the last pass.
                    continue;
                }
                else if (entity is IFC2X3.IfcStyledItem)
                    styledItems.Add(entity as IFC2X3.IfcStyledItem);
                else
                    otherList.Add(entity);
            }

            // Only the first IfcProject is used. Its GlobalId becomes the model identifier and its
            // unit assignment sets the length, area, volume, angle and mass factors. This has to
            // happen before any geometry or quantity is converted, since every length, area,
            // volume, angle and mass conversion below multiplies by those factors.
            if (projectEntities.Count >= 1)
            {
                mModel.Identifier = ToGuid(projectEntities[0].GlobalId.Value).ToString();
                SetProjectProperties(projectEntities[0]);
            }
            // Reports 0 % before the conversion loops begin.
            ReportProgress(0);

            // Fills mRepItemColorMap before any element is converted, so that
            // ConvertRepresentationItem and ConvertBooleanOperand can look up the colour of each
            // item they meet. Only IfcSurfaceStyleShading colours inside IfcSurfaceStyle entries
            // are read; other style kinds are passed over.
            foreach (var entity in styledItems)
            {
                if (entity.Item != null && entity.Styles != null)
                {
                    foreach (var style in entity.Styles)
                    {
                        foreach (var styleSelect in style.Styles)
                        {
                            if (styleSelect is IFC2X3.IfcSurfaceStyle)
                            {
                                var iss = styleSelect as IFC2X3.IfcSurfaceStyle;
                                foreach (var seSelect in iss.Styles)
                                {
                                    if (seSelect is IFC2X3.IfcSurfaceStyleShading)
                                    {
                                        var issh = seSelect as IFC2X3.IfcSurfaceStyleShading;
                                        var colour = issh.SurfaceColour;
                                        // Each colour component is a fraction from 0 to 1, scaled
                                        // to 0–255 and rounded by Convert.ToInt32, which rounds
                                        // halves to even. For example 0.5 gives 127.5, which
                                        // becomes 128, and 1.0 gives 255.
                                        int red = System.Convert.ToInt32(colour.Red.Value.Value * 255.0);
                                        int green = System.Convert.ToInt32(colour.Green.Value.Value * 255.0);
                                        int blue = System.Convert.ToInt32(colour.Blue.Value.Value * 255.0);
                                        // Pure black, with all three components 0, is never
                                        // recorded. When one item has several shading colours,
                                        // only the first one stored is kept, because the
                                        // ContainsKey check turns later ones away.
                                        if (red > 0 || green > 0 || blue > 0)
                                        {
                                            if (!mRepItemColorMap.ContainsKey(entity.Item))
                                                mRepItemColorMap.Add(entity.Item, Color.FromArgb(red, green, blue));
                                        }
                                    }
                                }
                            }
                        }
                    }                    
                }
            }
            
            // Progress is reported as an integer percentage. Each processed entity adds 100 /
            // elementEntities.Count to the running total, and an event is raised only when the
            // integer part changes. With 400 elements the step is 0.25, so an event fires on every
            // fourth entity.
            var progressValue = 0;
            var progressIncrement = 100.0f / (float)elementEntities.Count;
            float progressAccumulated = 0.0f;

            // Spatial structure elements such as sites, buildings and storeys are converted first,
            // with the same per-entity reset as ordinary elements. They are not put into
            // mElementMap, so the aggregation, void, fill and relationship passes never attach
            // anything to them.
            foreach (var e in structureEntities)
            {
                try
                {
                    // These three fields carry state out of the representation conversion for one
                    // entity only, so they are cleared before each one. Without the reset, a
                    // colour, profile name or representation type from the previous entity would
                    // be written onto this one.
                    mRepresentationType = string.Empty;
                    mProfileDefName = null;
                    mCurrentColor = null;

                    // The spatial overload of ConvertElement either returns a placed entity or
                    // throws; the throw is caught below and turned into a message.
                    var converted = ConvertElement(e);
                    if (converted != null)
                    {
                        mModel.AddEntity(converted);
                        // The structure's own IFC attributes are read by reflection. Each one is
                        // added only where the entity has no value yet for that definition, so the
                        // values set inside ConvertElement win over reflected ones.
                        var atts = ConvertElementProperties(e);
                        foreach (var att in atts)
                        {
                            if (!converted.Attributes.ContainsKey(att.Key))
                                converted.Attributes.Add(att.Key, att.Value);
                        }
                    }
                }
                catch (Exception ex)
                {
                    // A failure is recorded with the entity's type name, its GlobalId and the
                    // exception text, and the loop moves on to the next entity.
                    var str = string.Format("Cannot convert {0} GlobalId=\"{1}\" with: {2}", e.GetType().Name,
                        e.GlobalId.Value, ex.Message);
                    mMessages.Add(str);
                }

                // The progress step sits outside the try block, so entities that threw still
                // advance the progress count.
                progressAccumulated += progressIncrement;
                if ((int)progressAccumulated != progressValue)
                {
                    progressValue = (int)progressAccumulated;
                    ReportProgress(progressValue);
                }
            }


            // Ordinary elements are converted to placed bodies and stored in mElementMap. The
            // aggregation, void, fill and relationship passes below all use that map to find the
            // converted entity for an IFC element.
            foreach (var e in elementEntities)
            {
                try
                {
                    mRepresentationType = string.Empty;
                    mProfileDefName = null;
                    mCurrentColor = null;

                    var isAssembly = false;
                    // An element counts as an assembly when its GlobalId value equals that of the
                    // relating object of any IfcRelAggregates. ConvertElement uses this flag only
                    // when the element has no representation, and then builds an Assembly for it.
                    foreach (var ar in ifcAggregates)
                    {
                        if (ar.RelatingObject.GlobalId.Value == e.GlobalId.Value)
                        {
                            isAssembly = true;
                            break;
                        }
                    }

                    // For an aggregating element without a representation, ConvertElement
                    // registers an Assembly and returns null. Such an element is therefore added
                    // neither to mElementMap nor to the model's entities here.
                    var converted = ConvertElement(e, isAssembly);
                    if (converted != null)
                    {
                        // The map entry is added before AssignAttributeCollection runs, because
                        // that method finds the target entity again through mElementMap.
                        mElementMap.Add(e, converted);
                        mModel.AddEntity(converted);
                        var atts = ConvertElementProperties(e);
                        AssignAttributeCollection(atts, e);
                    }
                    
                }
                catch(Exception ex)
                {
                    var str = string.Format("Cannot convert {0} GlobalId=\"{1}\" with: {2}", e.GetType().Name,
                        e.GlobalId.Value, ex.Message);
                    mMessages.Add(str);
                }
                progressAccumulated += progressIncrement;
                if ((int)progressAccumulated != progressValue)
                {
                    progressValue = (int)progressAccumulated;
                    ReportProgress(progressValue);
                }
            }

            // add the assemblies
            foreach (var e in assemblyEntities)
            {
                // Each IfcElementAssembly becomes an empty Assembly registered in mAssemblyMap.
                // Its members are added by the aggregation pass that follows, which needs both
                // this map and mElementMap to be complete.
                var assembly = new Assembly(mModel);
                mModel.AddAssembly(assembly);
                mAssemblyMap.Add(e, assembly);
                // The assembly gets its GlobalId, an InstanceID that ToGuid derives from it, and
                // Name and Description when present. The other standard attributes that
                // ConvertElement sets on elements are not set here.
                assembly.SetAttribute("GlobalId", e.GlobalId.Value);
                assembly.InstanceID = ToGuid(e.GlobalId.Value).ToString();
                if (e.Name.HasValue)
                    assembly.SetAttribute("Name", e.Name.Value.Value);
                if (e.Description.HasValue)
                    assembly.SetAttribute("Description", e.Description.Value.Value);
            }

            // add the aggregations
            foreach (var rel in ifcAggregates)
            {
                // An aggregation is used only when its relating object is an element that already
                // has an Assembly. Parts are linked only if they were converted into mElementMap,
                // so parts that failed to convert are left out without a message. A related object
                // that is not an element adds a message.
                if (rel.RelatingObject is IFC2X3.IfcElement)
                {
                    var ifcElement = rel.RelatingObject as IFC2X3.IfcElement;
                    if (mAssemblyMap.ContainsKey(ifcElement))
                    {
                        var sc = mAssemblyMap[ifcElement];
                        foreach (var ro in rel.RelatedObjects)
                        {
                            if (ro is IFC2X3.IfcElement)
                            {
                                if (mElementMap.ContainsKey(ro as IFC2X3.IfcElement))
                                {
                                    var e = mElementMap[ro as IFC2X3.IfcElement];
                                    sc.AddEntity(e);
                                }
                            }
                            else
                                mMessages.Add("IfcRelAggregates expected to contain elements");
                        }
                    }
                }
            }

            // add IfcVoidsElement attributes
            var elementVoidsIfcElements = new Dictionary<IFC2X3.IfcElement, string>();
            // Builds, for each building element, a comma-separated list of the GlobalIds of the
            // openings that void it. A wall cut by two openings with GlobalIds A and B ends with
            // "A,B", in the order in which the relationships appear in the list.
            foreach (var rve in ifcRelVoids)
            {
                var valueString = string.Empty;
                if (elementVoidsIfcElements.TryGetValue(rve.RelatingBuildingElement, out valueString))
                {
                    valueString += ",";
                    valueString += rve.RelatedOpeningElement.GlobalId.Value as string;
                    elementVoidsIfcElements[rve.RelatingBuildingElement] = valueString;
                }
                else
                    elementVoidsIfcElements.Add(rve.RelatingBuildingElement, rve.RelatedOpeningElement.GlobalId.Value as string);
            }
            // The VoidElements definition is created only when at least one void relationship
            // exists. The list is written only onto building elements that were converted into
            // mElementMap; the others are skipped.
            if (elementVoidsIfcElements.Count > 0)
            {
                var baseVoid = mModel.AddAttributeDefinition("VoidElements", typeof(string));
                foreach (var eve in elementVoidsIfcElements.Keys)
                {
                    Entity ent = null;
                    if (mElementMap.TryGetValue(eve, out ent))
                    {
                        ent.Attributes.Add(baseVoid, elementVoidsIfcElements[eve]);
                    }
                }
            }

            // add IfcFillsElement attributes
            var elementFillsIfcElements = new Dictionary<IFC2X3.IfcOpeningElement, string>();
            // Same scheme as for voids, keyed the other way round: each opening element collects
            // the GlobalIds of the elements that fill it, comma-separated in list order.
            foreach (var rfe in ifcRelFills)
            {
                var valueString = string.Empty;
                if (elementFillsIfcElements.TryGetValue(rfe.RelatingOpeningElement, out valueString))
                {
                    valueString += ",";
                    valueString += rfe.RelatedBuildingElement.GlobalId.Value as string;
                    elementFillsIfcElements[rfe.RelatingOpeningElement] = valueString;
                }
                else
                    elementFillsIfcElements.Add(rfe.RelatingOpeningElement, rfe.RelatedBuildingElement.GlobalId.Value as string);
            }
            // The FillElements attribute reaches an opening only if that opening was itself
            // converted and stored in mElementMap, because openings are handled as ordinary
            // elements in the element pass.
            if (elementFillsIfcElements.Count > 0)
            {
                var baseFill = mModel.AddAttributeDefinition("FillElements", typeof(string));
                foreach (var efe in elementFillsIfcElements.Keys)
                {
                    Entity entityPart = null;
                    if (mElementMap.TryGetValue(efe, out entityPart))
                        entityPart.Attributes.Add(baseFill, elementFillsIfcElements[efe]);
                }
            }

            // convert the remaining entities
            foreach (var rel in ifcRelationships)
            {
                // Relationships are applied last, after all elements and assemblies exist, so that
                // AssignAttributeCollection can find their targets in mElementMap or mAssemblyMap.
                // A throw inside one relationship is logged with its type name and entity number
                // and does not stop the others.
                try
                {
                    AttributeCollection atts = null;
                    if (rel is IFC2X3.IfcRelDefinesByProperties)
                    {
                        var rdbp = rel as IFC2X3.IfcRelDefinesByProperties;
                        
                        // A relationship without related objects is reported as an error through
                        // the catch below rather than passed over silently.
                        if (rdbp.RelatedObjects == null)
                            throw new Exception(string.Format("IfcRelDefinesByProperties #{0} with no related objects", rdbp.Number));
                        
                        // The property set or element quantity is converted once, and the same
                        // collection is then offered to every related object.
                        atts = ConvertRelDefinesByProperties(rdbp);
                        AssignAttributeCollection(atts, rdbp.RelatedObjects);
                    }
                    else if (rel is IFC2X3.IfcRelAssociatesMaterial)
                    {
                        var ram = rel as IFC2X3.IfcRelAssociatesMaterial;
                        if(ram.RelatedObjects ==  null)
                            throw new Exception(string.Format("IfcRelAssociatesMaterial #{0} with no related objects", ram.Number));

                        // Material names, plus layer thicknesses for layer sets, become attributes
                        // of every related object that was converted.
                        atts = ConvertRelAssociatesMaterial(ram);
                        AssignAttributeCollection(atts, ram.RelatedObjects);
                    }
                    else if (rel is IFC2X3.IfcRelDefinesByType)
                    {
                        var rdbt = rel as IFC2X3.IfcRelDefinesByType;
                        if(rdbt.RelatedObjects == null)
                            throw new Exception(string.Format("IfcRelDefinesByType #{0} with no related objects", rdbt.Number));
                        // Type relationships are only checked for related objects; they add no
                        // attributes.
                        continue;
                    }
                }
                catch(Exception ex)
                {
                    var str = string.Format("Cannot convert {0}, entity number {1}, with: {2}", rel.GetType().Name,
                        rel.Number, ex.Message);
                    mMessages.Add(str);
                }
            }
            // Hands back through elementCount the number of ordinary elements found in the list,
            // whether or not each of them converted.
            elementCount = elementEntities.Count;
        }

        /// <summary>
        /// Raises ProgressEvent with the percentage only when a handler is attached; no user state
        /// object is passed.
        /// </summary>
        void ReportProgress(int progressValue)
        {
            if (ProgressEvent != null)
                ProgressEvent(this, new ProgressChangedEventArgs(progressValue, null));
        }

        /// <summary>
        /// Dictionary of representation items to user supplied colors
        /// </summary>
        Dictionary<IFC2X3.IfcRepresentationItem, Color> mRepItemColorMap = new Dictionary<IFC2X3.IfcRepresentationItem, Color>();

        /// <summary>
        /// Dictionary of IFC elements to converted entities
        /// </summary>
        Dictionary<IFC2X3.IfcElement, Entity> mElementMap = new Dictionary<IFC2X3.IfcElement, Entity>();
        
        /// <summary>
        /// Dictionary of IFC assemblies to converted assemblies
        /// </summary>
        Dictionary<IFC2X3.IfcElement, Assembly> mAssemblyMap = new Dictionary<IFC2X3.IfcElement, Assembly>();

        /// <summary>
        /// Colour of the representation item last looked up while converting the current element.
        /// ConvertRepresentationItem and ConvertBooleanOperand overwrite it, so with several
        /// coloured items the last lookup wins. Null makes ConvertElement fall back to a colour
        /// chosen from the element's type name.
        /// </summary>
        Nullable<Color> mCurrentColor = null;

        /// <summary>
        /// Retrieves the set of converted PropertySet and PropertySingleValue entities for an IfcElement
        /// </summary>
        /// <param name="element"></param>
        /// <returns>AttributeCollection</returns>
        AttributeCollection ConvertElementProperties(object element)
        {
            // Reads public properties by reflection, but only those declared on the element's
            // exact runtime type, so properties declared on base classes are not copied here.
            AttributeCollection atts = new AttributeCollection();
            var elementType = element.GetType();
            var pp = elementType.GetProperties();
            foreach (var p in pp)
            {
                if (p.DeclaringType == elementType)
                {
                    // Null values are skipped. Enums are stored as their names, IFC values are
                    // converted to primitives or unit types through ConvertValue, and any other
                    // object is stored as it is.
                    var value = p.GetValue(element, null);
                    if (value != null)
                    {
                        if (value.GetType().IsEnum)
                            value = value.ToString();
                        else if (value is IFC2X3.IfcValue)
                            value = ConvertValue(value as IFC2X3.IfcValue);

                        // The attribute is keyed by the property name together with the value's
                        // type, as built in AddAttributeToCollection.
                        AddAttributeToCollection(p.Name, value, atts);
                    }
                }
            }
            return atts;
        }

        /// <summary>
        /// Sets common variables from project properties (length, area, volume units etc.)
        /// </summary>
        /// <param name="project"></param>
        void SetProjectProperties(IFC2X3.IfcProject project)
        {
            // Walks the project's unit assignment. Only SI and conversion-based units are read,
            // and only the length, area, volume, plane angle and mass factors are stored; any
            // other unit type is ignored. A unit type that appears twice keeps the factor of the
            // later entry.
            var uc = project.UnitsInContext;
            foreach (var unit in uc.Units)
            {
                // These are the values a unit keeps when GetUnitConversion does not change them.
                // For an SI unit whose type and name pair has no branch, factor stays at 1.0.
                var unitEnum = IFC2X3.IfcUnitEnum.USERDEFINED;
                double factor = 1.0;
                if (unit is IFC2X3.IfcSIUnit || unit is IFC2X3.IfcConversionBasedUnit)
                {
                    GetUnitConversion(unit, ref unitEnum, ref factor);
                    switch(unitEnum)
                    {
                        case IFC2X3.IfcUnitEnum.ABSORBEDDOSEUNIT:
                            break;
                        case IFC2X3.IfcUnitEnum.AMOUNTOFSUBSTANCEUNIT:
                            break;
                        case IFC2X3.IfcUnitEnum.LENGTHUNIT:
                            mLengthFactor = factor;
                            break;
                        case IFC2X3.IfcUnitEnum.AREAUNIT:
                            mAreaFactor= factor;
                            break;
                        case IFC2X3.IfcUnitEnum.VOLUMEUNIT:
                            mVolumeFactor = factor;
                            break;
                        case IFC2X3.IfcUnitEnum.PLANEANGLEUNIT:
                            mPlaneAngleFactor = factor;
                            break;
                        case IFC2X3.IfcUnitEnum.MASSUNIT:
                            mMassFactor = factor;
                            break;
                    }
                }
            }
        }

        /// <summary>
        /// Extracts conversion information from the specified IfcUnit
        /// </summary>
        /// <param name="unit"></param>
        /// <param name="unitEnum"></param>
        /// <param name="factor"></param>
        private void GetUnitConversion(IFC2X3.IfcUnit unit, ref IFC2X3.IfcUnitEnum unitEnum, ref double factor)
        {
            // Computes the factor that turns one file unit into the model's working unit,
            // returning the unit type and the factor through the ref parameters. SI units are
            // matched on their type and name; conversion-based units recurse into their base unit
            // and multiply by the stated value.
            if (unit is IFC2X3.IfcSIUnit)
            {
                var siUnit = unit as IFC2X3.IfcSIUnit;
                var conversionString = siUnit.Dimensions;
                // The unit type is always taken from the SI unit, even when its name matches none
                // of the branches below, in which case factor stays as the caller set it.
                unitEnum = siUnit.UnitType;
                if(siUnit.UnitType == IFC2X3.IfcUnitEnum.LENGTHUNIT && siUnit.Name == IFC2X3.IfcSIUnitName.METRE)
                {
                    // A metre gives 1000, so lengths end in millimetres; millimetre gives 1 and
                    // centimetre gives 10. For example, 2.5 in a metre file becomes 2500. With no
                    // prefix the metre factor stands.
                    factor = 1000.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                            return;
                        }
                        else if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.CENTI)
                        {
                            factor = 10.0;
                            return;
                        }
                    }
                }
                else if (siUnit.UnitType == IFC2X3.IfcUnitEnum.AREAUNIT && siUnit.Name == IFC2X3.IfcSIUnitName.SQUARE_METRE)
                {
                    // Square metres give 1e6, so areas end in square millimetres; square
                    // millimetre gives 1 and square centimetre gives 100.
                    factor = 1000000.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                            return;
                        }
                        else if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.CENTI)
                        {
                            factor = 100.0;
                            return;
                        }
                    }
                }
                else if (siUnit.UnitType == IFC2X3.IfcUnitEnum.VOLUMEUNIT && siUnit.Name == IFC2X3.IfcSIUnitName.CUBIC_METRE)
                {
                    // Cubic metres give 1e9, so volumes end in cubic millimetres; cubic millimetre
                    // gives 1 and cubic centimetre gives 1000.
                    factor = 1000000000.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                            return;
                        }
                        else if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.CENTI)
                        {
                            factor = 1000.0;
                            return;
                        }
                    }
                }
                else if (siUnit.UnitType == IFC2X3.IfcUnitEnum.PLANEANGLEUNIT && siUnit.Name == IFC2X3.IfcSIUnitName.RADIAN)
                {
                    // Radians are converted to degrees with 180/π ≈ 57.2958, so π/2 in a radian
                    // file becomes 90.
                    factor = (180.0/Math.PI);
                }
                else if (siUnit.UnitType == IFC2X3.IfcUnitEnum.MASSUNIT && siUnit.Name == IFC2X3.IfcSIUnitName.GRAM)
                {
                    // Grams give 0.001 and kilograms give 1, so masses end in kilograms; 2500 in a
                    // gram file becomes 2.5.
                    factor = 0.001;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IFC2X3.IfcSIPrefix.KILO)
                        {
                            factor = 1.0;
                            return;
                        }
                    }
                }
            }
            else if (unit is IFC2X3.IfcConversionBasedUnit)
            {
                // A conversion-based unit is its base unit times a value, so the base factor is
                // found by recursion first. A foot defined as 0.3048 metre gives 1000 × 0.3048 =
                // 304.8, and a degree defined as about 0.0174533 radian gives 57.2958 × 0.0174533
                // ≈ 1.0.
                var cbUnit = unit as IFC2X3.IfcConversionBasedUnit;
                double baseFactor = 1.0;
                var baseUnitEnum = IFC2X3.IfcUnitEnum.USERDEFINED;
                GetUnitConversion(cbUnit.ConversionFactor.UnitComponent, ref baseUnitEnum, ref baseFactor);
                unitEnum = cbUnit.UnitType;
                // Only the listed measure types are read as the multiplier. For any other kind,
                // factor keeps the caller's value, while unitEnum already holds the unit type.
                if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcRatioMeasure)
                {
                    var value = (IFC2X3.IfcRatioMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcReal)
                {
                    var value = (IFC2X3.IfcReal)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcPlaneAngleMeasure)
                {
                    var value = (IFC2X3.IfcPlaneAngleMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcLengthMeasure)
                {
                    var value = (IFC2X3.IfcLengthMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcForceMeasure)
                {
                    var value = (IFC2X3.IfcForceMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcPressureMeasure)
                {
                    var value = (IFC2X3.IfcPressureMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IFC2X3.IfcTimeMeasure)
                {
                    var value = (IFC2X3.IfcTimeMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = baseFactor * value.Value;
                }
            }
        }

        /// <summary>
        /// Assigns attribute collection data to one or more model entity objects
        /// </summary>
        /// <param name="atts"></param>
        /// <param name="objects"></param>
        void AssignAttributeCollection(AttributeCollection atts, params IFC2X3.IfcRoot[] objects)
        {
            // Copies a converted attribute collection onto the model objects for the given IFC
            // roots, looking in mElementMap first and then in mAssemblyMap. A null collection does
            // nothing, and roots that are not elements or were not converted are skipped.
            if (atts != null)
            {
                foreach (var ifcRoot in objects)
                {
                    if (ifcRoot is IFC2X3.IfcElement && mElementMap.ContainsKey(ifcRoot as IFC2X3.IfcElement))
                    {
                        var entity = mElementMap[ifcRoot as IFC2X3.IfcElement];
                        foreach (var att in atts)
                        {
                            // A definition the target already holds keeps its existing value; only
                            // definitions it lacks are added. So, for a shared key, the first
                            // collection applied to an object wins, and values set during element
                            // conversion are never replaced.
                            if (entity.Attributes.ContainsKey(att.Key))
                            {
                                var value = entity.Attributes[att.Key];
                                
                            }
                            else
                                entity.Attributes.Add(att.Key, att.Value);
                        }
                    }
                    else if(ifcRoot is IFC2X3.IfcElement && mAssemblyMap.ContainsKey(ifcRoot as IFC2X3.IfcElement))
                    {
                        var assembly = mAssemblyMap[ifcRoot as IFC2X3.IfcElement];
                        foreach (var att in atts)
                        {
                            if (assembly.Attributes.ContainsKey(att.Key))
                            {
                                var value = assembly.Attributes[att.Key];
                            }
                            else
                                assembly.Attributes.Add(att.Key, att.Value);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Converts the attributes from IfcRelAssociatesMaterial
        /// </summary>
        /// <param name="ram"></param>
        /// <returns></returns>
        AttributeCollection ConvertRelAssociatesMaterial(IFC2X3.IfcRelAssociatesMaterial ram)
        {
            // Names attributes by position. A single material gives "Material", a material list
            // gives "Material0", "Material1" and so on, and layer sets give "MaterialLayerN" with
            // "MaterialLayerThicknessN". Any other material kind gives an empty collection.
            AttributeCollection atts = new AttributeCollection();
            if (ram.RelatingMaterial is IFC2X3.IfcMaterial)
            {
                var ifcMaterial = ram.RelatingMaterial as IFC2X3.IfcMaterial;
                AddAttributeToCollection("Material", ifcMaterial.Name.Value, atts);
            }
            else if (ram.RelatingMaterial is IFC2X3.IfcMaterialList)
            {
                var ifcMaterialList = ram.RelatingMaterial as IFC2X3.IfcMaterialList;
                for (int m = 0; m < ifcMaterialList.Materials.Length; m++ )
                {
                    var ifcMaterial = ifcMaterialList.Materials[m];
                    AddAttributeToCollection("Material" + m, ifcMaterial.Name.Value, atts);
                }
            }
            else if (ram.RelatingMaterial is IFC2X3.IfcMaterialLayerSetUsage)
            {
				// A layer set usage is read through its ForLayerSet. A layer without a material
				// still gets its thickness attribute, converted to a Length with the length
				// factor, so 0.2 in a metre file gives 200.
				var ifcMlsu = ram.RelatingMaterial as IFC2X3.IfcMaterialLayerSetUsage;
				for (int m = 0; m < ifcMlsu.ForLayerSet.MaterialLayers.Length; m++)
				{
					var ifcMaterialLayer = ifcMlsu.ForLayerSet.MaterialLayers[m];
					if (ifcMaterialLayer.Material != null)
						AddAttributeToCollection("MaterialLayer" + m, ifcMlsu.ForLayerSet.MaterialLayers[m].Material.Name.Value, atts);
					var thk = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ifcMaterialLayer.LayerThickness.Value);
					AddAttributeToCollection("MaterialLayerThickness" + m, thk, atts);
				}
            }
            else if (ram.RelatingMaterial is IFC2X3.IfcMaterialLayerSet)
            {
				var ifcMls = ram.RelatingMaterial as IFC2X3.IfcMaterialLayerSet;
				for (int m = 0; m < ifcMls.MaterialLayers.Length; m++)
				{
					var ifcMaterialLayer = ifcMls.MaterialLayers[m];
					if (ifcMaterialLayer.Material != null)
						AddAttributeToCollection("MaterialLayer" + m, ifcMaterialLayer.Material.Name.Value, atts);
					var thk = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ifcMaterialLayer.LayerThickness.Value);
					AddAttributeToCollection("MaterialLayerThickness" + m, thk, atts);
				}
            }
            return atts;
        }

        /// <summary>
        /// Converts the attributes from IfcRelDefinesByProperties
        /// </summary>
        /// <param name="rdbp"></param>
        /// <returns></returns>
        AttributeCollection ConvertRelDefinesByProperties(IFC2X3.IfcRelDefinesByProperties rdbp)
        {
            // Returns null for any property definition that is neither a property set nor an
            // element quantity; AssignAttributeCollection then does nothing with it.
            AttributeCollection atts = null;
            if (rdbp.RelatingPropertyDefinition is IFC2X3.IfcPropertySet)
            {
                atts = ConvertPropertySet(rdbp.RelatingPropertyDefinition as IFC2X3.IfcPropertySet);
            }
            else if (rdbp.RelatingPropertyDefinition is IFC2X3.IfcElementQuantity)
            {
                atts = ConvertElementQuantity(rdbp.RelatingPropertyDefinition as IFC2X3.IfcElementQuantity);
            }
            return atts;
        }

        /// <summary>
        /// Converts an IFC physical quantity to an TALLENEX entity representation
        /// </summary>
        /// <param name="physicalQuantity"></param>
        /// <returns></returns>
        object ConvertPhysicalQuantity(IFC2X3.IfcPhysicalQuantity physicalQuantity)
        {
            // Area, length, volume and weight are scaled by the project factors and wrapped in the
            // Area, Length, Volume and Mass types. Counts and times are returned as raw numbers,
            // and any other quantity gives null. For example, an area of 1.5 in a square-metre
            // file becomes 1,500,000.
            object value = null;
            if (physicalQuantity is IFC2X3.IfcQuantityArea)
            {
                var ifcQA = physicalQuantity as IFC2X3.IfcQuantityArea;
                var area = (TALLENEX.Shared.Utility.Area)(mAreaFactor * ifcQA.AreaValue.Value);
                value = area;
            }
            else if(physicalQuantity is IFC2X3.IfcQuantityCount)
            {
                var ifcQC = physicalQuantity as IFC2X3.IfcQuantityCount;
                value = ifcQC.CountValue.Value;
            }
            else if(physicalQuantity is IFC2X3.IfcQuantityLength)
            {
                var ifcQL = physicalQuantity as IFC2X3.IfcQuantityLength;
                var length = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ifcQL.LengthValue);
                value = length;
            }
            else if (physicalQuantity is IFC2X3.IfcQuantityTime)
            {
                var ifcQT = physicalQuantity as IFC2X3.IfcQuantityTime;
                value = ifcQT.TimeValue.Value;
            }
            else if (physicalQuantity is IFC2X3.IfcQuantityVolume)
            {
                var ifcQV = physicalQuantity as IFC2X3.IfcQuantityVolume;
                var volume = (TALLENEX.Shared.Utility.Volume)(mVolumeFactor * ifcQV.VolumeValue.Value);
                value = volume;
            }
            else if (physicalQuantity is IFC2X3.IfcQuantityWeight)
            {
                var ifcQW = physicalQuantity as IFC2X3.IfcQuantityWeight;
                var mass = (TALLENEX.Shared.Utility.Mass)(mMassFactor * ifcQW.WeightValue.Value);
                value = mass;
            }
            return value;
        }

        /// <summary>
        /// Converts the properties from a IfcElementQuantity and its related quantities
        /// </summary>
        /// <param name="elementQuantity"></param>
        /// <returns></returns>
        AttributeCollection ConvertElementQuantity(IFC2X3.IfcElementQuantity elementQuantity)
        {
            // Simple quantities are stored under their own names. Every sub-quantity of a complex
            // quantity is stored under the complex quantity's name, so with the first-wins rule of
            // AddAttributeToCollection only the first value of each value type is kept.
            AttributeCollection atts = new AttributeCollection();
            foreach (var pq in elementQuantity.Quantities)
            {
                if (pq is IFC2X3.IfcPhysicalSimpleQuantity)
                {
                    var valueObj = ConvertPhysicalQuantity(pq);
                    if (valueObj != null)
                        AddAttributeToCollection(pq.Name.Value, valueObj, atts);
                }
                else if (pq is IFC2X3.IfcPhysicalComplexQuantity)
                {
                    var pcq = pq as IFC2X3.IfcPhysicalComplexQuantity;
                    foreach (var subpq in pcq.HasQuantities)
                    {
                        var valueObj = ConvertPhysicalQuantity(subpq);
                        if (valueObj != null)
                            AddAttributeToCollection(pq.Name.Value, valueObj, atts);
                    }
                }
            }
            return atts;
        }

        /// <summary>
        /// Converts a value type with a guaranteed path to primitive or structure with double precision values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object ConvertMeasureValue(IFC2X3.IfcMeasureValue value)
        {
            // The type tests run in order and the first match wins. Volume, mass, length and area
            // are scaled and wrapped in unit types, plane angles are multiplied by
            // mPlaneAngleFactor into degrees, and the other measures return their raw value. A
            // measure type not in the list gives null.
            if (value is IFC2X3.IfcVolumeMeasure)
            {
                var volumeMeas = (TALLENEX.Shared.Utility.Volume)(mVolumeFactor * ((IFC2X3.IfcVolumeMeasure)value).Value);
                return volumeMeas;
            }
            else if (value is IFC2X3.IfcTimeMeasure)
            {
                return ((IFC2X3.IfcTimeMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcThermodynamicTemperatureMeasure)
            {
                return ((IFC2X3.IfcThermodynamicTemperatureMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcSolidAngleMeasure)
            {
                return ((IFC2X3.IfcSolidAngleMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcPositiveRatioMeasure)
            {
                // The positive measures hold an inner measure, which is why they are unwrapped one
                // level further than their plain counterparts before use.
                return ((IFC2X3.IfcPositiveRatioMeasure)value).Value.Value;
            }
            else if (value is IFC2X3.IfcRatioMeasure)
            {
                return ((IFC2X3.IfcRatioMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcPositivePlaneAngleMeasure)
            {
                // A positive plane angle of 0.5 in a radian file returns 0.5 × 57.2958 ≈ 28.65
                // degrees.
                return mPlaneAngleFactor * ((IFC2X3.IfcPositivePlaneAngleMeasure)value).Value.Value;
            }
            else if (value is IFC2X3.IfcPlaneAngleMeasure)
            {
                return mPlaneAngleFactor * ((IFC2X3.IfcPlaneAngleMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcParameterValue)
            {
                return ((IFC2X3.IfcParameterValue)value).Value;
            }
            else if (value is IFC2X3.IfcNumericMeasure)
            {
                return ((IFC2X3.IfcNumericMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcMassMeasure)
            {
                var massMeas = (TALLENEX.Shared.Utility.Mass)(mMassFactor * ((IFC2X3.IfcMassMeasure)value).Value);
                return massMeas;
            }
            else if (value is IFC2X3.IfcPositiveLengthMeasure)
            {
                var posLengthMeas = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(((IFC2X3.IfcPositiveLengthMeasure)value).Value);
                return posLengthMeas;
            }
            else if (value is IFC2X3.IfcLengthMeasure)
            {
                var lengthMeas = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure((IFC2X3.IfcLengthMeasure)value);
                return lengthMeas;
            }
            else if (value is IFC2X3.IfcElectricCurrentMeasure)
            {
                return ((IFC2X3.IfcElectricCurrentMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcDescriptiveMeasure)
            {
                return ((IFC2X3.IfcDescriptiveMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcCountMeasure)
            {
                return ((IFC2X3.IfcCountMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcContextDependentMeasure)
            {
                return ((IFC2X3.IfcContextDependentMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcAreaMeasure)
            {
                var areaMeas = (TALLENEX.Shared.Utility.Area)(mAreaFactor * ((IFC2X3.IfcAreaMeasure)value).Value);
                return areaMeas;
            }
            else if (value is IFC2X3.IfcAmountOfSubstanceMeasure)
            {
                return ((IFC2X3.IfcAmountOfSubstanceMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcLuminousIntensityMeasure)
            {
                return ((IFC2X3.IfcLuminousIntensityMeasure)value).Value;
            }
            else if (value is IFC2X3.IfcNormalisedRatioMeasure)
            {
                return ((IFC2X3.IfcNormalisedRatioMeasure)value).Value;
            }
            else if(value is IFC2X3.IfcComplexNumber)
            {
                return ((IFC2X3.IfcComplexNumber)value).Value;
            }
            return null;
        }

        /// <summary>
        /// Converts a value type with a guaranteed path to a primitive
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object ConvertSimpleValue(IFC2X3.IfcSimpleValue value)
        {
            // Integers, reals, booleans and the text types return their stored value. A logical
            // maps to true only for TRUE, so FALSE and UNKNOWN both give false. Any other simple
            // value gives null.
            if (value is IFC2X3.IfcInteger)
                return ((IFC2X3.IfcInteger)value).Value;
            else if (value is IFC2X3.IfcReal)
                return ((IFC2X3.IfcReal)value).Value;
            else if (value is IFC2X3.IfcBoolean)
                return ((IFC2X3.IfcBoolean)value).Value;
            else if (value is IFC2X3.IfcIdentifier)
                return ((IFC2X3.IfcIdentifier)value).Value;
            else if (value is IFC2X3.IfcText)
                return ((IFC2X3.IfcText)value).Value;
            else if (value is IFC2X3.IfcLabel)
                return ((IFC2X3.IfcLabel)value).Value;
            else if (value is IFC2X3.IfcLogical)
                return ((IFC2X3.IfcLogical)value).Value == IFC2X3.Logical.IfcLogical_TRUE;
            return null;
        }

        /// <summary>
        /// Converts a derived value to either a primitive or a model entity
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object ConvertDerivedMeasureValue(IFC2X3.IfcDerivedMeasureValue value)
        {
            // Derived measures are returned as their raw stored value without any unit scaling,
            // forces and pressures included, so they stay in whatever unit the file uses. A type
            // not in the list gives null.
            if (value is IFC2X3.IfcVolumetricFlowRateMeasure)
                return ((IFC2X3.IfcVolumetricFlowRateMeasure)value).Value;
            else if (value is IFC2X3.IfcTimeStamp)
                return ((IFC2X3.IfcTimeStamp)value).Value;
            else if (value is IFC2X3.IfcThermalTransmittanceMeasure)
                return ((IFC2X3.IfcThermalTransmittanceMeasure)value).Value;
            else if (value is IFC2X3.IfcThermalResistanceMeasure)
                return ((IFC2X3.IfcThermalResistanceMeasure)value).Value;
            else if (value is IFC2X3.IfcThermalAdmittanceMeasure)
                return ((IFC2X3.IfcThermalAdmittanceMeasure)value).Value;
            else if (value is IFC2X3.IfcPressureMeasure)
                return ((IFC2X3.IfcPressureMeasure)value).Value;
            else if (value is IFC2X3.IfcPowerMeasure)
                return ((IFC2X3.IfcPowerMeasure)value).Value;
            else if (value is IFC2X3.IfcMassFlowRateMeasure)
                return ((IFC2X3.IfcMassFlowRateMeasure)value).Value;
            else if (value is IFC2X3.IfcMassDensityMeasure)
                return ((IFC2X3.IfcMassDensityMeasure)value).Value;
            else if (value is IFC2X3.IfcLinearVelocityMeasure)
                return ((IFC2X3.IfcLinearVelocityMeasure)value).Value;
            else if (value is IFC2X3.IfcKinematicViscosityMeasure)
                return ((IFC2X3.IfcKinematicViscosityMeasure)value).Value;
            else if (value is IFC2X3.IfcIntegerCountRateMeasure)
                return ((IFC2X3.IfcIntegerCountRateMeasure)value).Value;
            else if (value is IFC2X3.IfcHeatFluxDensityMeasure)
                return ((IFC2X3.IfcHeatFluxDensityMeasure)value).Value;
            else if (value is IFC2X3.IfcFrequencyMeasure)
                return ((IFC2X3.IfcFrequencyMeasure)value).Value;
            else if (value is IFC2X3.IfcEnergyMeasure)
                return ((IFC2X3.IfcEnergyMeasure)value).Value;
            else if (value is IFC2X3.IfcElectricVoltageMeasure)
                return ((IFC2X3.IfcElectricVoltageMeasure)value).Value;
            else if (value is IFC2X3.IfcDynamicViscosityMeasure)
                return ((IFC2X3.IfcDynamicViscosityMeasure)value).Value;
            else if (value is IFC2X3.IfcCompoundPlaneAngleMeasure)
                return ((IFC2X3.IfcCompoundPlaneAngleMeasure)value).Value;
            else if (value is IFC2X3.IfcAngularVelocityMeasure)
                return ((IFC2X3.IfcAngularVelocityMeasure)value).Value;
            else if (value is IFC2X3.IfcThermalConductivityMeasure)
                return ((IFC2X3.IfcThermalConductivityMeasure)value).Value;
            else if (value is IFC2X3.IfcMolecularWeightMeasure)
                return ((IFC2X3.IfcMolecularWeightMeasure)value).Value;
            else if (value is IFC2X3.IfcVaporPermeabilityMeasure)
                return ((IFC2X3.IfcVaporPermeabilityMeasure)value).Value;
            else if (value is IFC2X3.IfcMoistureDiffusivityMeasure)
                return ((IFC2X3.IfcMoistureDiffusivityMeasure)value).Value;
            else if (value is IFC2X3.IfcIsothermalMoistureCapacityMeasure)
                return ((IFC2X3.IfcIsothermalMoistureCapacityMeasure)value).Value;
            else if (value is IFC2X3.IfcSpecificHeatCapacityMeasure)
                return ((IFC2X3.IfcSpecificHeatCapacityMeasure)value).Value;
            else if (value is IFC2X3.IfcMonetaryMeasure)
                return ((IFC2X3.IfcMonetaryMeasure)value).Value;
            else if (value is IFC2X3.IfcMagneticFluxDensityMeasure)
                return ((IFC2X3.IfcMagneticFluxDensityMeasure)value).Value;
            else if (value is IFC2X3.IfcMagneticFluxMeasure)
                return ((IFC2X3.IfcMagneticFluxMeasure)value).Value;
            else if (value is IFC2X3.IfcLuminousFluxMeasure)
                return ((IFC2X3.IfcLuminousFluxMeasure)value).Value;
            else if (value is IFC2X3.IfcForceMeasure)
                return ((IFC2X3.IfcForceMeasure)value).Value;
            else if (value is IFC2X3.IfcInductanceMeasure)
                return ((IFC2X3.IfcInductanceMeasure)value).Value;
            else if (value is IFC2X3.IfcIlluminanceMeasure)
                return ((IFC2X3.IfcIlluminanceMeasure)value).Value;
            else if (value is IFC2X3.IfcElectricResistanceMeasure)
                return ((IFC2X3.IfcElectricResistanceMeasure)value).Value;
            else if (value is IFC2X3.IfcElectricConductanceMeasure)
                return ((IFC2X3.IfcElectricConductanceMeasure)value).Value;
            else if (value is IFC2X3.IfcElectricChargeMeasure)
                return ((IFC2X3.IfcElectricChargeMeasure)value).Value;
            else if (value is IFC2X3.IfcDoseEquivalentMeasure)
                return ((IFC2X3.IfcDoseEquivalentMeasure)value).Value;
            else if (value is IFC2X3.IfcElectricCapacitanceMeasure)
                return ((IFC2X3.IfcElectricCapacitanceMeasure)value).Value;
            else if (value is IFC2X3.IfcAbsorbedDoseMeasure)
                return ((IFC2X3.IfcAbsorbedDoseMeasure)value).Value;
            else if (value is IFC2X3.IfcRadioActivityMeasure)
                return ((IFC2X3.IfcRadioActivityMeasure)value).Value;
            else if (value is IFC2X3.IfcRotationalFrequencyMeasure)
                return ((IFC2X3.IfcRotationalFrequencyMeasure)value).Value;
            else if (value is IFC2X3.IfcTorqueMeasure)
                return ((IFC2X3.IfcTorqueMeasure)value).Value;
            else if (value is IFC2X3.IfcAccelerationMeasure)
                return ((IFC2X3.IfcAccelerationMeasure)value).Value;
            else if (value is IFC2X3.IfcLinearForceMeasure)
                return ((IFC2X3.IfcLinearForceMeasure)value).Value;
            else if (value is IFC2X3.IfcLinearStiffnessMeasure)
                return ((IFC2X3.IfcLinearStiffnessMeasure)value).Value;
            else if (value is IFC2X3.IfcModulusOfSubgradeReactionMeasure)
                return ((IFC2X3.IfcModulusOfSubgradeReactionMeasure)value).Value;
            else if (value is IFC2X3.IfcModulusOfElasticityMeasure)
                return ((IFC2X3.IfcModulusOfElasticityMeasure)value).Value;
            else if (value is IFC2X3.IfcMomentOfInertiaMeasure)
                return ((IFC2X3.IfcMomentOfInertiaMeasure)value).Value;
            else if (value is IFC2X3.IfcPlanarForceMeasure)
                return ((IFC2X3.IfcPlanarForceMeasure)value).Value;
            else if (value is IFC2X3.IfcRotationalStiffnessMeasure)
                return ((IFC2X3.IfcRotationalStiffnessMeasure)value).Value;
            else if (value is IFC2X3.IfcShearModulusMeasure)
                return ((IFC2X3.IfcShearModulusMeasure)value).Value;
            else if (value is IFC2X3.IfcLinearMomentMeasure)
                return ((IFC2X3.IfcLinearMomentMeasure)value).Value;
            else if (value is IFC2X3.IfcLuminousIntensityDistributionMeasure)
                return ((IFC2X3.IfcLuminousIntensityDistributionMeasure)value).Value;
            else if (value is IFC2X3.IfcCurvatureMeasure)
                return ((IFC2X3.IfcCurvatureMeasure)value).Value;
            else if (value is IFC2X3.IfcMassPerLengthMeasure)
                return ((IFC2X3.IfcMassPerLengthMeasure)value).Value;
            else if (value is IFC2X3.IfcModulusOfLinearSubgradeReactionMeasure)
                return ((IFC2X3.IfcModulusOfLinearSubgradeReactionMeasure)value).Value;
            else if (value is IFC2X3.IfcModulusOfRotationalSubgradeReactionMeasure)
                return ((IFC2X3.IfcModulusOfRotationalSubgradeReactionMeasure)value).Value;
            else if (value is IFC2X3.IfcRotationalMassMeasure)
                return ((IFC2X3.IfcRotationalMassMeasure)value).Value;
            else if (value is IFC2X3.IfcSectionalAreaIntegralMeasure)
                return ((IFC2X3.IfcSectionalAreaIntegralMeasure)value).Value;
            else if (value is IFC2X3.IfcSectionModulusMeasure)
                return ((IFC2X3.IfcSectionModulusMeasure)value).Value;
            else if (value is IFC2X3.IfcTemperatureGradientMeasure)
                return ((IFC2X3.IfcTemperatureGradientMeasure)value).Value;
            else if (value is IFC2X3.IfcThermalExpansionCoefficientMeasure)
                return ((IFC2X3.IfcThermalExpansionCoefficientMeasure)value).Value;
            else if (value is IFC2X3.IfcWarpingConstantMeasure)
                return ((IFC2X3.IfcWarpingConstantMeasure)value).Value;
            else if (value is IFC2X3.IfcWarpingMomentMeasure)
                return ((IFC2X3.IfcWarpingMomentMeasure)value).Value;
            else if (value is IFC2X3.IfcSoundPowerMeasure)
                return ((IFC2X3.IfcSoundPowerMeasure)value).Value;
            else if (value is IFC2X3.IfcSoundPressureMeasure)
                return ((IFC2X3.IfcSoundPressureMeasure)value).Value;
            else if (value is IFC2X3.IfcHeatingValueMeasure)
                return ((IFC2X3.IfcHeatingValueMeasure)value).Value;
            else if (value is IFC2X3.IfcPHMeasure)
                return ((IFC2X3.IfcPHMeasure)value).Value;
            else if (value is IFC2X3.IfcIonConcentrationMeasure)
                return ((IFC2X3.IfcIonConcentrationMeasure)value).Value;
            return null;
        }

        /// <summary>
        /// Converts an IfcValue to a primitive or a structure with double values
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        object ConvertValue(IFC2X3.IfcValue value)
        {
            // Dispatches on the three IfcValue families. A value outside them gives null, which
            // AddAttributeToCollection then drops.
            if (value is IFC2X3.IfcMeasureValue)
                return ConvertMeasureValue(value as IFC2X3.IfcMeasureValue);
            else if (value is IFC2X3.IfcSimpleValue)
                return ConvertSimpleValue(value as IFC2X3.IfcSimpleValue);
            else if (value is IFC2X3.IfcDerivedMeasureValue)
                return ConvertDerivedMeasureValue(value as IFC2X3.IfcDerivedMeasureValue);
            return null;
        }

        /// <summary>
        /// Converts a IfcPropertySingleValue property to an converted value
        /// </summary>
        /// <param name="psv"></param>
        /// <returns></returns>
        object ConvertPropertySingleValue(IFC2X3.IfcPropertySingleValue psv)
        {
            // Only the nominal value of the property is read and converted.
            return ConvertValue(psv.NominalValue);
        }

        /// <summary>
        /// Converts a property from a IFC complex property, simple property or reference value into an AttributeCollection
        /// </summary>
        /// <param name="property"></param>
        /// <returns></returns>
        void ConvertProperty(IFC2X3.IfcProperty property, AttributeCollection atts)
        {
            // Adds converted properties into atts. Complex properties are walked recursively, so
            // their sub-properties land flat in the same collection under their own names.
            if (property is IFC2X3.IfcPropertySingleValue)
            {
                var value = ConvertPropertySingleValue(property as IFC2X3.IfcPropertySingleValue);
                AddAttributeToCollection(property.Name.Value, value, atts);
            }
            else if (property is IFC2X3.IfcPropertyEnumeratedValue)
            {
                var pev = property as IFC2X3.IfcPropertyEnumeratedValue;
                // Enumerated values are converted and joined with no separator, so "A" and "B"
                // give "AB". Null entries are skipped, and an empty result is not stored.
                var value = string.Empty;
                foreach (var ev in pev.EnumerationValues)
                {
                    if (ev != null)
                        value += ConvertValue(ev).ToString();
                }
                if (value != string.Empty)
                    AddAttributeToCollection(property.Name.Value, value, atts);
            }
            else if (property is IFC2X3.IfcComplexProperty)
            {
                var complexProperty = property as IFC2X3.IfcComplexProperty;
                foreach (var subProperty in complexProperty.HasProperties)
                {
                    ConvertProperty(subProperty, atts);
                }
                return;
            }
            else if (property is IFC2X3.IfcPropertyReferenceValue)
            {
                // A reference to a material stores the material's name. Any other reference stores
                // an empty string under the property's name.
                Object value = string.Empty;
                var propRef = property as IFC2X3.IfcPropertyReferenceValue;
                if (propRef.PropertyReference is IFC2X3.IfcMaterial)
                {
                    var material = propRef.PropertyReference as IFC2X3.IfcMaterial;
                    value = material.Name.Value;
                }
                else
                { 
                    string.Format("Not yet implemented {0} in ConvertProperty",
                        (propRef.PropertyReference as object).GetType().Name);
                }
                AddAttributeToCollection(propRef.Name.Value, value, atts);
            }
            else
            {
                string.Format("Not yet implemented {0} in ConvertProperty",
                    (property as object).GetType().Name);
            }
        }

        /// <summary>
        /// Converts a IfcPropertySet to a map of name-value pairs
        /// </summary>
        /// <param name="ps"></param>
        /// <returns></returns>
        AttributeCollection ConvertPropertySet(IFC2X3.IfcPropertySet ps)
        {
            // Produces one collection per property set. If two properties share both name and
            // value type, the first one is kept.
            AttributeCollection atts = new AttributeCollection();
            foreach (var property in ps.HasProperties)
            {
                ConvertProperty(property, atts);
            }
            return atts;
        }

        /// <summary>
        /// Adds a key-value pair to an existing attribute collection 
        /// </summary>
        /// <param name="name"></param>
        /// <param name="value"></param>
        /// <param name="attribCollection"></param>
        void AddAttributeToCollection(string name, object value, AttributeCollection attribCollection)
        {
            // Null values are dropped. The lookup key joins the name to the value's type name, so
            // "Width" with a double value gives "WidthSystem.Double", and the same name with a
            // string value uses a second definition. A missing definition is created as a user
            // attribute with that key. A definition already in the collection keeps its first
            // value.
            if (value != null)
            {
                var valueType = value.GetType();
                var key = name + valueType;
                AttributeDefinition ad = mModel.GetAttributeDefinition(key);
                if(ad == null)
                {
                    ad = mModel.AddUserAttributeDefinition(name, valueType);
                    ad.Key = key;
                }
                if (!attribCollection.ContainsKey(ad))
                    attribCollection.Add(ad, value);
            }
        }

        /// <summary>
        /// Converts a IfcAxis2Placement into a TALLENEX coordinate system
        /// </summary>
        /// <param name="a2p"></param>
        /// <returns></returns>
        CoordinateSystem ConvertAxis2Placement(IFC2X3.IfcAxis2Placement a2p)
        {
            // Builds a coordinate system from a 3D or 2D placement, scaling the location by the
            // length factor; any other placement kind gives null. Axes not set from the file stay
            // as the new CoordinateSystem holds them, which is also what happens when only one of
            // Axis and RefDirection is given.
            if (a2p is IFC2X3.IfcAxis2Placement3D)
            {
                var a2p3 = a2p as IFC2X3.IfcAxis2Placement3D;
                var cs = new CoordinateSystem();
                if (a2p3.Location != null)
                    cs.Origin = ConvertCartesianPoint3(a2p3.Location);
                if (a2p3.Axis != null && a2p3.RefDirection != null)
                {
                    // The cross products (* on vectors) build Y from Z and X and then rebuild X
                    // from Y and Z, so the three axes end mutually perpendicular even when
                    // RefDirection is not at right angles to Axis. With Axis (0,0,1) and
                    // RefDirection (1,0,0.5), Y becomes (0,1,0) and X becomes (1,0,0).
                    cs.AxisZ = ConvertDirection(a2p3.Axis);
                    cs.AxisX = ConvertDirection(a2p3.RefDirection);
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                    cs.AxisX = (cs.AxisY * cs.AxisZ).GetNormalizedCopy();
                }
                return cs;
            }
            else if (a2p is IFC2X3.IfcAxis2Placement2D)
            {
                var a2p2 = a2p as IFC2X3.IfcAxis2Placement2D;
                var cs = new CoordinateSystem();
                if (a2p2.Location != null)
                    cs.Origin = ConvertCartesianPoint3(a2p2.Location);
                if (a2p2.RefDirection != null)
                {
                    // A 2D placement lies in the XY plane: Z is fixed to +Z, X follows
                    // RefDirection, and Y is derived from the two. A two-coordinate location gets
                    // z = 0.
                    cs.AxisZ = Vector3.ZAxis;
                    cs.AxisX = ConvertDirection(a2p2.RefDirection);
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                }
                return cs;
            }
            return null;
        }

        /// <summary>
        /// Converts a IfcDirection to a *normalized* Vector3. Returns Vector3.Zero if the normalization fails
        /// </summary>
        /// <param name="dir"></param>
        /// <returns></returns>
        Vector3 ConvertDirection(IFC2X3.IfcDirection dir)
        {
            // Three ratios are normalised. Two ratios are used as given, with z = 0 and no
            // normalising. Any other count gives the zero vector. Direction ratios are not scaled
            // by the length factor.
            switch (dir.DirectionRatios.Length)
            {
                case 3:
                    Vector3 v3 = new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], dir.DirectionRatios[2]);
                    v3 = v3.GetNormalizedCopy();
                    return v3;
                case 2:
                    return new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], 0.0);
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Converts a IfcObjectPlacement into a coordinate system
        /// </summary>
        /// <param name="op"></param>
        /// <returns></returns>
        CoordinateSystem ConvertObjectPlacement(IFC2X3.IfcObjectPlacement op)
        {
            // Resolves a chain of local placements recursively: the parent's global system is
            // found first, and the child's origin and axes are then mapped through it. A missing
            // parent or a non-local placement gives null, which ends the chain. For example, a
            // parent at (1000,0,0) with unrotated axes and a child origin of (0,500,0) give a
            // child origin of (1000,500,0).
            if (op is IFC2X3.IfcLocalPlacement)
            {
                var lp = op as IFC2X3.IfcLocalPlacement;
                var parentCs = ConvertObjectPlacement(lp.PlacementRelTo);
                var cs = ConvertAxis2Placement(lp.RelativePlacement);
                if (parentCs == null)
                    return cs;
                else
                {
                    var childCs = new CoordinateSystem()
                    {
                        Origin = parentCs.PositionLocalToGlobal(cs.Origin),
                        AxisX = parentCs.VectorLocalToGlobal(cs.AxisX),
                        AxisY = parentCs.VectorLocalToGlobal(cs.AxisY),
                        AxisZ = parentCs.VectorLocalToGlobal(cs.AxisZ),
                    };
                    return childCs;
                }
            }
            return null;
        }

        /// <summary>
        /// Iterates IfcFaceBound collection to sort into Outer, then Inner, bounds
        /// </summary>
        /// <param name="fba"></param>
        /// <returns></returns>
        List<IFC2X3.IfcFaceBound> CollectFaceBounds(IFC2X3.IfcFaceBound[] fba, ref bool calculateOuter)
        {
            // Returns the outer bounds first and then all the others, each group in file order, so
            // ConvertFace builds an outer loop first and lays the face plane through it.
            // calculateOuter is set to true in every case.
            List<IFC2X3.IfcFaceBound> loopSet = new List<IFC2X3.IfcFaceBound>();
            foreach (var fb in fba)
                if (fb is IFC2X3.IfcFaceOuterBound)
                    loopSet.Add(fb);
            calculateOuter = true;
            foreach (var fb in fba)
                if (!(fb is IFC2X3.IfcFaceOuterBound))
                    loopSet.Add(fb);
            return loopSet;
        }

        /// <summary>
        /// Converts IfcCartesianPoint into appropriately dimensioned TALLENEX Vector2
        /// </summary>
        /// <param name="cp"></param>
        /// <returns></returns>
        Vector2 ConvertCartesianPoint2(IFC2X3.IfcCartesianPoint cp)
        {
            // Only the first two coordinates are read, and both are scaled by the length factor.
            return new Vector2(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]));
        }

        /// <summary>
        /// Converts IfcLengthMeasure into an equivalent TALLENEX length measure
        /// </summary>
        /// <param name="value"></param>
        /// <returns></returns>
        double ConvertLengthMeasure(IFC2X3.IfcLengthMeasure value)
        {
            // Every length in the converter passes through here, so mLengthFactor must already be
            // set from the project units; 0.25 in a metre file gives 250.
            return mLengthFactor * value.Value;
        }

        /// <summary>
        /// Converts IfcCartesianPoint into appropriately dimensioned TALLENEX Vector3
        /// </summary>
        /// <param name="cp"></param>
        /// <returns></returns>
        Vector3 ConvertCartesianPoint3(IFC2X3.IfcCartesianPoint cp)
        {
            // Two coordinates give z = 0, three are all scaled, and any other count gives the
            // origin.
            switch (cp.Coordinates.Length)
            {
                case 2:
                    return new Vector3(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]), 0.0);
                case 3:
                    return new Vector3(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]), ConvertLengthMeasure(cp.Coordinates[2]));
            }
            return Vector3.Zero;
        }

        /// <summary>
        /// Returns the Vertex already created for this IfcCartesianPoint within the current face
        /// set, so faces meeting at the same point share one Vertex; otherwise creates one and
        /// records it.
        /// </summary>
        Vertex ConvertVertex(IFC2X3.IfcCartesianPoint cp, Dictionary<IFC2X3.IfcCartesianPoint, Vertex> vertexMap)
        {
            if (vertexMap.ContainsKey(cp))
                return vertexMap[cp];
            var ov = new Vertex(ConvertCartesianPoint3(cp));
            vertexMap.Add(cp, ov);
            return ov;
        }

        void OrderLoops(ref List<Loop> loopList)
        {
        }

        /// <summary>
        /// COnverts IfcFace into set of TALLENEX loops
        /// </summary>
        /// <param name="f"></param>
        /// <param name="vertexMap"></param>
        /// <param name="edgeMap"></param>
        /// <returns></returns>
        Face ConvertFace(IFC2X3.IfcFace f, Dictionary<IFC2X3.IfcCartesianPoint, Vertex> vertexMap,
                        Dictionary<string, Edge> edgeMap)
        {
            // Builds one loop per bound, sharing vertices and edges with the other faces of the
            // same face set through vertexMap and edgeMap, and then lays a plane through the first
            // loop. Only IfcPolyLoop bounds produce coedges; any other bound gives an empty loop.
            bool doOrdering = false;
            var ifcBounds = CollectFaceBounds(f.Bounds, ref doOrdering);
            List<Loop> loopSet = new List<Loop>();
            foreach (var fbd in ifcBounds)
            {
                Loop l = null;
                var fb = fbd.Bound;
                List<Coedge> coedgeList = new List<Coedge>();
                if (fb is IFC2X3.IfcPolyLoop)
                {
                    var pl = fb as IFC2X3.IfcPolyLoop;
                    // A bound with false orientation is normalised in place: its polygon is
                    // reversed and the flag set to true. This changes the IFC objects themselves,
                    // so anything reading the same face later sees the reversed polygon with a
                    // true flag.
                    if (!fbd.Orientation)
                    {
                        fbd.Orientation = true;
                        pl.Polygon = Enumerable.Reverse(pl.Polygon).ToArray();
                    }
                    for (int i = 0; i < pl.Polygon.Length; i++)
                    {
                        var c1 = pl.Polygon[i];
                        var c2 = pl.Polygon[(i + 1) % pl.Polygon.Length];
                        // Edges are keyed by the entity numbers of their two points, smaller
                        // first, so a side shared by two faces maps to one Edge whichever way each
                        // face runs it; points #15 and #12 give the key "12-15", and the Edge runs
                        // from #12 to #15.
                        var cLow = c1.Number < c2.Number ? c1 : c2;
                        var cHigh = c1.Number > c2.Number ? c1 : c2;
                        var try1 = ConvertVertex(cLow, vertexMap);
                        var try2 = ConvertVertex(cHigh, vertexMap);
                        var key = string.Format("{0}-{1}", cLow.Number, cHigh.Number);
                        Edge edge = null;
                        if (edgeMap.ContainsKey(key))
                            edge = edgeMap[key];
                        else
                        {
                            edge = new Edge(try1, try2);
                            edgeMap.Add(key, edge);
                        }
                        Coedge ce = null;
                        // A coedge is Forward when the loop runs from the lower-numbered point to
                        // the higher one, and Reversed otherwise. In a consistently oriented shell
                        // two faces use a shared edge once in each direction. If the needed
                        // direction is already taken, the key is given a new Edge, so earlier
                        // faces keep theirs and this face starts a separate one.
                        if ((c1 == cLow) == fbd.Orientation)
                        {
                            if (edge.ForwardCoedge == null)
                                ce = new Coedge(l, edge, Coedge.Direction.Forward);
                            else
                            {
                                edgeMap.Remove(key);
                                edge = new Edge(try1, try2);
                                edgeMap.Add(key, edge);
                                ce = new Coedge(l, edge, Coedge.Direction.Forward);
                            }
                        }
                        else
                        {
                            if (edge.ReversedCoedge == null)
                                ce = new Coedge(l, edge, Coedge.Direction.Reversed);
                            else
                            {
                                edgeMap.Remove(key);
                                edge = new Edge(try1, try2);
                                edgeMap.Add(key, edge);
                                ce = new Coedge(l, edge, Coedge.Direction.Reversed);
                            }
                        }
                        coedgeList.Add(ce);
                    }
                }
                // The coedges are created with a null loop and handed to the Loop constructor as a
                // whole once the bound is done.
                l = new Loop(coedgeList.ToArray());
                loopSet.Add(l);
            }

            if (doOrdering)
                OrderLoops(ref loopSet);

            Surface s = null;
            // The face plane passes through the first start vertex of the first loop, which is an
            // outer loop when the face has one. Its normal is computed from all of that loop's
            // start vertices, so it follows the loop's winding. A face with no loops gets a null
            // surface.
            if (loopSet.Count > 0)
            {
                var points = new List<Vector3>();
                foreach (var ce in loopSet[0].CoedgeList)
                    points.Add(ce.StartVertex.Position);

                var planeNormal = TALLENEX.Shared.Geometry.Functions.CalculateNormal(points);
                s = new Plane(points[0], planeNormal);
            }

            var face = new Face(s, loopSet.ToArray());
            return face;
        }
        
        /// <summary>
        /// Makes face orientations agree within a shell by editing the Orientation flags of the
        /// bounds. It counts how often each undirected side, a pair of point numbers, is used.
        /// Faces are then grouped into connected patches, each seeded from the first remaining
        /// face, and every patch is passed to OrientShell.
        /// </summary>
        void FixShell(IFC2X3.IfcFace[] faceArray)
        {
            Dictionary<Tuple<int,int>, int> edgeUsage = new Dictionary<Tuple<int,int>, int>();
            foreach (var face in faceArray)
            {
                foreach (var fb in face.Bounds)
                {
                    var loop = fb.Bound;
                    if (loop is IFC2X3.IfcPolyLoop)
                    {
                        var pLoop = loop as IFC2X3.IfcPolyLoop;
                        for (int i = 0; i < pLoop.Polygon.Length; i++)
                        {
                            var id1 = (i + 1) % pLoop.Polygon.Length;
                            var n1 = pLoop.Polygon[i].Number; 
                            var n2 = pLoop.Polygon[id1].Number;
                            // The point numbers are ordered so that both directions of a side
                            // count toward one key. A side shared by two faces ends at 2; a side
                            // used by three or more faces ends above 2.
                            var key = new Tuple<int, int>(Math.Min(n1, n2), Math.Max(n1, n2));
                            if (edgeUsage.ContainsKey(key))
                                edgeUsage[key] = edgeUsage[key] + 1;
                            else
                                edgeUsage[key] = 1;
                        }
                    }
                }
            }

            // mk holds the sides used more than twice. Orientation is never carried across these
            // sides, because more than two faces meet there.
            List<Tuple<int, int>> mk = new List<Tuple<int, int>>();
            foreach (var edge in edgeUsage.Keys)
                if (edgeUsage[edge] > 2)
                    mk.Add(edge);

            List<IFC2X3.IfcFace> f = new List<IFC2X3.IfcFace>(faceArray);
            // c holds the directed open-boundary coedges of the patch being grown; a remaining
            // face joins the patch when one of its sides matches an entry in either direction.
            List<Tuple<int, int>> c = new List<Tuple<int, int>>();
            int nf;
            List<IFC2X3.IfcFace> nsf;
            IFC2X3.IfcFace fz;
            // Each round seeds a new patch from the first remaining face, taking its sides outside
            // mk as the starting boundary. The round ends by orienting the patch, and rounds
            // repeat until every face belongs to some patch.
            do
            {
                nf = 0;
                nsf = new List<IFC2X3.IfcFace>();
                fz = f[0];
                nsf.Add(fz);
                foreach (var coedge in GetCoedges(fz))
                {
                    var testEdge = new Tuple<int, int>(Math.Min(coedge.Item1, coedge.Item2),
                                                        Math.Max(coedge.Item1, coedge.Item2));
                    if (!mk.Contains(testEdge))
                        c.Add(coedge);
                }
                f.RemoveAt(0);
                // Each pass adds every remaining face that touches the current boundary. The loop
                // stops after a pass that removed no faces from f.
                do
                {
                    nf = f.Count;
                    nsf.AddRange(MakeShellConsistent(c, f, mk));
                } while (nf > f.Count);
                OrientShell(nsf);
            } while (f.Count > 0);

        }

        /// <summary>
        /// Finds the polygon point with the largest first coordinate, tracked in maxZ and maxZId.
        /// It then takes the normals of the loops through that point and keeps the X component with
        /// the largest magnitude. A point with the largest X lies at the patch's outer extent, so
        /// for an outward-facing patch a face there points toward +X. If the kept component is
        /// negative, every bound of the patch is flipped.
        /// </summary>
        void OrientShell(List<IFC2X3.IfcFace> faceList)
        {
            int maxZId = 0;
            double maxZ = double.MinValue;
            foreach (var f in faceList)
            {
                foreach (var fb in f.Bounds)
                {
                    if (fb.Bound is IFC2X3.IfcPolyLoop)
                    {
                        var pLoop = fb.Bound as IFC2X3.IfcPolyLoop;
                        foreach (var point in pLoop.Polygon)
                        {
                            var x = ConvertLengthMeasure(point.Coordinates[0]);
                            if (x > maxZ)
                            {
                                maxZId = point.Number;
                                maxZ = x;
                            }
                        }
                    }
                }
            }
            double normal = 0.0;
            foreach (var f in faceList)
            {
                foreach (var fb in f.Bounds)
                {
                    if (fb.Bound is IFC2X3.IfcPolyLoop)
                    {
                        var pLoop = fb.Bound as IFC2X3.IfcPolyLoop;
                        // The polygon is read in its effective order, reversed when the flag is
                        // false, so the normal reflects the orientation MakeShellConsistent has
                        // just assigned.
                        var polygon = (fb.Orientation) ? pLoop.Polygon : Enumerable.Reverse(pLoop.Polygon).ToArray();
                        bool clockwise = false;
                        foreach (var point in polygon)
                        {
                            if (point.Number == maxZId)
                            {
                                clockwise = true;
                                break;
                            }
                        }
                        if (clockwise)
                        {
                            var testPoints = new List<Vector3>();
                            foreach (var point in polygon)
                                testPoints.Add(ConvertCartesianPoint3(point));
                            var testNormal = TALLENEX.Shared.Geometry.Functions.CalculateNormal(testPoints);
                            // % gives the dot product of the loop normal with +X, that is, its X
                            // component.
                            var dot = testNormal % Vector3.XAxis;
                            if (Math.Abs(dot) > Math.Abs(normal))
                                normal = dot;
                        }
                    }
                }
            }
            if (normal < 0)
            {
                foreach (var f in faceList)
                {
                    foreach (var fb in f.Bounds)
                    {
                        fb.Orientation = !fb.Orientation;
                    }
                }
            }
        }

        /// <summary>
        /// Lists each side of a face's poly loops as a directed (from, to) pair of point numbers,
        /// in the loop's effective direction. A triangle 1, 2, 3 with a true flag gives (1,2),
        /// (2,3), (3,1); with a false flag it gives (3,2), (2,1), (1,3).
        /// </summary>
        List<Tuple<int, int>> GetCoedges(IFC2X3.IfcFace face)
        {
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();
            foreach(var fb in face.Bounds)
            {
                var l = fb.Bound;
                if (l is IFC2X3.IfcPolyLoop)
                {
                    var pLoop = l as IFC2X3.IfcPolyLoop;
                    var polygon = fb.Orientation ? pLoop.Polygon : Enumerable.Reverse(pLoop.Polygon).ToArray();
                    for (int i = 0; i < polygon.Length; i++)
                    {
                        var id1 = polygon[i].Number;
                        var id2 = polygon[(i + 1) % polygon.Length].Number;
                        coedgeList.Add(new Tuple<int, int>(id1, id2));

                    }
                }
            }
            return coedgeList;
        }

        /// <summary>
        /// For each remaining face, a side that matches a boundary coedge in the same direction
        /// means the face runs the same way as its neighbour, so its flag is set to false. A match
        /// in the opposite direction sets it to true. When several sides match, the last one
        /// checked decides.
        /// </summary>
        List<IFC2X3.IfcFace> MakeShellConsistent(List<Tuple<int,int>> coedgeList, 
                                                List<IFC2X3.IfcFace> unconnectedFaces,
                                                List<Tuple<int, int>> nonManifoldEdges)
        {
            var newConnectedFaces = new List<IFC2X3.IfcFace>();
            foreach (var face in unconnectedFaces)
            {
                bool faceConnected = false;
                foreach (var fb in face.Bounds)
                {
                    var loop = fb.Bound;
                    if (loop is IFC2X3.IfcPolyLoop)
                    {
                        var pLoop = loop as IFC2X3.IfcPolyLoop;
                        for (int i = 0; i < pLoop.Polygon.Length; i++)
                        {
                            var id1 = pLoop.Polygon[i].Number;
                            var id2 = pLoop.Polygon[(i + 1) % pLoop.Polygon.Length].Number;
                            var pair = new Tuple<int, int>(id1, id2);
                            if (coedgeList.Contains(pair))
                            {
                                fb.Orientation = false;
                                faceConnected = true;
                            }
                            else
                            {
                                pair = new Tuple<int, int>(id2, id1);
                                if (coedgeList.Contains(pair))
                                {
                                    fb.Orientation = true;
                                    faceConnected = true;
                                }
                            }
                        }
                    }
                }
                // A joined face's coedges then update the boundary: each one cancels its reverse
                // if present, and otherwise is added unless its side is non-manifold. With
                // boundary (1,2), (2,3), (3,1) and a face 2, 1, 4, the side (2,1) matches (1,2)
                // reversed, so the flag is true; (2,1) cancels (1,2), and (1,4) and (4,2) are
                // added.
                if (faceConnected)
                {
                    newConnectedFaces.Add(face);
                    var faceCoedges = GetCoedges(face);
                    foreach (var coedge in faceCoedges)
                    {
                        var invCoEdge = new Tuple<int, int>(coedge.Item2, coedge.Item1);
                        if (coedgeList.Contains(invCoEdge))
                            coedgeList.Remove(invCoEdge);
                        else
                        {
                            var testEdge = new Tuple<int, int>(Math.Min(coedge.Item1, coedge.Item2), 
                                                                Math.Max(coedge.Item1, coedge.Item2));
                            if (!nonManifoldEdges.Contains(testEdge))
                                coedgeList.Add(coedge);
                        }
                    }
                }
            }
            // Joined faces are removed only after the loop, because the list cannot change while
            // it is being enumerated.
            foreach (var face in newConnectedFaces)
                unconnectedFaces.Remove(face);
            return newConnectedFaces;
        }


        /// <summary>
        /// Converts an IfcConnectedFaceSet into an TALLENEX SolidModel Shell
        /// </summary>
        /// <param name="connectedFaceSet"></param>
        /// <returns></returns>
        Shell ConvertConnectedFaceSet(IFC2X3.IfcConnectedFaceSet connectedFaceSet)
        {
            // vertexMap and edgeMap live for one face set, so faces of the same set share vertices
            // and edges, while separate face sets never share them.
            List<Face> faceList = new List<Face>();
            var vertexMap = new Dictionary<IFC2X3.IfcCartesianPoint, Vertex>();
            var edgeMap = new Dictionary<string, Edge>();
            foreach (var ifcFace in connectedFaceSet.CfsFaces)
            {
                var f = ConvertFace(ifcFace, vertexMap, edgeMap);
                faceList.Add(f);
            }
            var shell = new Shell(faceList.ToArray());
            return shell;
        }

        /// <summary>
        /// Converts an IfcFacetedBrep into an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="facetedBrep"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertFacetedBrep(IFC2X3.IfcFacetedBrep facetedBrep)
        {
            // The single outer shell becomes a one-shell lump. The transform slot is null, so the
            // shell's coordinates are used as they are.
            var s = ConvertConnectedFaceSet(facetedBrep.Outer);
            if (s != null)
            {
                var b = new Lump(new Shell[] { s });
                var bs = new BrepSolid(b);
                return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, null);
            }
            return null;
        }

        /// <summary>
        /// Converts an IfcFaceBasedSurfaceModel into an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="fbsm"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertFaceBasedSurfaceModel(IFC2X3.IfcFaceBasedSurfaceModel fbsm)
        {
            // Each connected face set becomes one shell of a single lump. Faces keep their file
            // orientation, unlike the shell-based model, which runs FixShell first.
            List<Shell> shells = new List<Shell>();
            foreach (var cfs in fbsm.FbsmFaces)
            {
                var s = ConvertConnectedFaceSet(cfs);
                if (s != null)
                    shells.Add(s);
            }
            if (shells.Count > 0)
            {
                var b = new Lump(shells.ToArray());
                var bs = new BrepSolid(b);
                return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, null);
            }
            return null;
        }

        /// <summary>
        /// Converts an IfcShellBasedSurfaceModel into a BrepSolid: each open or closed shell is
        /// first given consistent face orientations, then becomes one shell of a single lump.
        /// </summary>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertShellBasedSurfaceModel(IFC2X3.IfcShellBasedSurfaceModel sbsm)
        {
            List<Shell> shells = new List<Shell>();
            foreach (var cfs in sbsm.SbsmBoundary)
            {
                // FixShell has to run before ConvertFace, which reads the adjusted Orientation
                // flags and reverses the polygons to match.
                FixShell(cfs.CfsFaces);
                var s = ConvertConnectedFaceSet(cfs);
                if (s != null)
                    shells.Add(s);
            }
            if (shells.Count > 0)
                return new Tuple<BrepSolid, Nullable<Matrix4>>(new BrepSolid(new Lump(shells.ToArray())), null);
            return null;
        }

        /// <summary>
        /// Converts an IfcTrimmedCurve into an TALLENEX SolidModel Edge
        /// </summary>
        /// <param name="tc"></param>
        /// <returns></returns>
        Edge ConvertTrimmedCurve(IFC2X3.IfcTrimmedCurve tc)
        {
            Curve c = null;
            // For a line, a false SenseAgreement reverses the direction, and trim parameters are
            // negated so they still give their points on the basis curve. Only lines and circles
            // produce a curve, and any other basis curve leaves c null.
            if (tc.BasisCurve is IFC2X3.IfcLine)
            {
                var line = tc.BasisCurve as IFC2X3.IfcLine;
                var pt = ConvertCartesianPoint3(line.Pnt);
                var dir = ConvertDirection(line.Dir.Orientation);
                if (!tc.SenseAgreement)
                    dir = -dir;
                c = new Line(pt, dir);
            }
            else if (tc.BasisCurve is IFC2X3.IfcCircle)
            {
                var ifcCircle = tc.BasisCurve as IFC2X3.IfcCircle;
                // For a circle, the placement's RefDirection gives the start axis, which defaults
                // to +X, and Axis gives the normal, which defaults to +Z. The tangent is normal ×
                // start axis, and it is reversed along with the normal when SenseAgreement is
                // false.
                var axis = Vector3.XAxis;
                if (ifcCircle.Position.RefDirection != null)
                    axis = ConvertDirection(ifcCircle.Position.RefDirection);
                var refDir = Vector3.ZAxis;
                if (ifcCircle.Position is IFC2X3.IfcAxis2Placement3D && (ifcCircle.Position as IFC2X3.IfcAxis2Placement3D).Axis != null)
                {
                    var cs = ifcCircle.Position as IFC2X3.IfcAxis2Placement3D;
                    refDir = ConvertDirection(cs.Axis);
                }
                if (!tc.SenseAgreement)
                    refDir = -refDir;
                var tangent = (refDir * axis).GetNormalizedCopy();
                c = new TALLENEX.Shared.Geometry.SolidModel.Arc(ConvertCartesianPoint3(ifcCircle.Position.Location),
                                            axis, tangent, ConvertLengthMeasure(ifcCircle.Radius.Value));
            }
            Vertex v1 = null;
            // GetTrimmingValue picks between the point and parameter forms of the trim according
            // to the curve's MasterRepresentation.
            var trv = GetTrimmingValue(tc.MasterRepresentation, tc.Trim1);
            if (trv is IFC2X3.IfcCartesianPoint)
                v1 = new Vertex(ConvertCartesianPoint3(trv as IFC2X3.IfcCartesianPoint));
            else
            {
                // A parameter trim on an arc is in file angle units. Multiplying by
                // mPlaneAngleFactor gives degrees and π/180 gives radians. For example, 90 in a
                // degree file gives 1.5708. Trims on lines are scaled by mLengthFactor.
                var angle = ((IFC2X3.IfcParameterValue)trv).Value;
                if (c is TALLENEX.Shared.Geometry.SolidModel.Arc)
                    angle *= ((Math.PI / 180.0) * mPlaneAngleFactor);
                else
                    angle *= mLengthFactor;
                v1 = new Vertex(c.EvaluatePosition(tc.SenseAgreement ? angle : -angle));
            }
            Vertex v2 = null;
            var tv2 = GetTrimmingValue(tc.MasterRepresentation, tc.Trim2);
            if (tv2 is IFC2X3.IfcCartesianPoint)
                v2 = new Vertex(ConvertCartesianPoint3(tv2 as IFC2X3.IfcCartesianPoint));
            else
            {
                // The second end is found in the same way as the first.
                var angle = ((IFC2X3.IfcParameterValue)tv2).Value;
                if (c is TALLENEX.Shared.Geometry.SolidModel.Arc)
                    angle *= ((Math.PI / 180.0) * mPlaneAngleFactor);
                else
                    angle *= mLengthFactor;
                v2 = new Vertex(c.EvaluatePosition(tc.SenseAgreement ? angle : -angle));
            }
            // The edge runs from the first trim to the second on curve c; a trim given as a
            // cartesian point does not use c at all.
            var e = new Edge(v1, v2, c);
            return e;
        }

        /// <summary>
        /// Converts an IfcCompositeCurve into a set of TALLENEX SolidModel Coedges
        /// </summary>
        /// <param name="cc"></param>
        /// <returns></returns>
        List<Coedge> ConvertCompositeCurve(IFC2X3.IfcCompositeCurve cc, bool connectEdges)
        {
            // Turns each polyline or trimmed segment into coedges, in segment order; segments with
            // other curve types are skipped. With connectEdges set, consecutive coedges are joined
            // into one closed chain.
            List<Coedge> coedgeList = new List<Coedge>();
            foreach (var segment in cc.Segments)
            {
                if (segment.ParentCurve is IFC2X3.IfcPolyline)
                {
                    var line = segment.ParentCurve as IFC2X3.IfcPolyline;
                    if (segment.SameSense)
                    {
                        for (int p = 0; p < line.Points.Length - 1; p++)
                        {
                            var v1 = new Vertex(ConvertCartesianPoint3(line.Points[p]));
                            var v2 = new Vertex(ConvertCartesianPoint3(line.Points[p + 1]));
                            var e = new Edge(v1, v2);
                            var ce = new Coedge(null, e, Coedge.Direction.Forward);
                            coedgeList.Add(ce);
                        }
                    }
                    else
                    {
                        // A reversed polyline keeps each edge pointing from the lower to the
                        // higher point index, but marks it Reversed and lists the edges from the
                        // last segment back. So points A, B, C are traversed C, B, A.
                        for (int p = line.Points.Length - 1; p > 0; p--)
                        {
                            var v1 = new Vertex(ConvertCartesianPoint3(line.Points[p - 1]));
                            var v2 = new Vertex(ConvertCartesianPoint3(line.Points[p]));
                            var e = new Edge(v1, v2);
                            var ce = new Coedge(null, e, Coedge.Direction.Reversed);
                            coedgeList.Add(ce);
                        }

                    }
                }
                else if (segment.ParentCurve is IFC2X3.IfcTrimmedCurve)
                {
                    var e = ConvertTrimmedCurve(segment.ParentCurve as IFC2X3.IfcTrimmedCurve);
                    var ce = (segment.SameSense)
                        ? new Coedge(null, e, Coedge.Direction.Forward) : new Coedge(null, e, Coedge.Direction.Reversed);
                    coedgeList.Add(ce);
                }
            }
            // Each coedge's end must lie within 0.5 model length units (squared distance below
            // 0.25) of the next one's start, the last one included against the first, so the chain
            // must close; otherwise the method throws and the element's conversion fails. The next
            // edge's start, or its end for a Reversed coedge, is then replaced by the shared
            // Vertex.
            if (connectEdges)
            {
                for (int i = 0; i < coedgeList.Count; i++)
                {
                    var first = coedgeList[i];
                    var next = coedgeList[(i + 1) % coedgeList.Count];
                    if ((first.EndVertex.Position - next.StartVertex.Position).LengthSquared() < 0.25)
                    {
                        if (next.Orientation == Coedge.Direction.Forward)
                            next.Edge.StartVertex = first.EndVertex;
                        else
                            next.Edge.EndVertex = first.EndVertex;
                    }
                    else
                        throw new Exception("sequential curves not connected in composite curve");
                }
            }

            return coedgeList;
        }

        /// <summary>
        /// Returns the first trim value of the preferred kind, point or parameter. When none
        /// matches, or the preference is neither, the first value is returned.
        /// </summary>
        IFC2X3.IfcTrimmingSelect GetTrimmingValue(IFC2X3.IfcTrimmingPreference pref, IFC2X3.IfcTrimmingSelect[] values)
        {
            if (pref == IFC2X3.IfcTrimmingPreference.CARTESIAN)
            {
                for (int v = 0; v < values.Length; v++)
                    if (values[v] is IFC2X3.IfcCartesianPoint)
                        return values[v];
            }
            else if (pref == IFC2X3.IfcTrimmingPreference.PARAMETER)
            {
                for (int v = 0; v < values.Length; v++)
                    if (values[v] is IFC2X3.IfcParameterValue)
                        return values[v];
            }
            return values[0];
        }

        /// <summary>
        /// Converts an IfcProfileDef into a faceset
        /// </summary>
        /// <param name="pd"></param>
        /// <returns></returns>
        Face ConvertProfileDef(IFC2X3.IfcProfileDef pd)
        {
            // Produces a planar Face in the profile's own XY plane. Parameterised profiles are
            // drawn by the Construct helpers, placed by their Position and, when named, registered
            // with the model as hollow, I, T, L or U profiles. Arbitrary, centre-line, derived and
            // composite profiles are built from their curves or parts. A profile type outside
            // these branches returns null.
            if (pd == null)
                throw new NullReferenceException("missing profile definition in swept area solid");

            Face f = null;
            if (pd is IFC2X3.IfcParameterizedProfileDef)
            {
                // The profile name is recorded for ConvertElement's ProfileDefName attribute; it
                // is cleared again below when the profile is placed away from its default
                // position.
                if (pd.ProfileName.HasValue)
                    mProfileDefName = pd.ProfileName.Value.Value;
                var ppd = pd as IFC2X3.IfcParameterizedProfileDef;
                if (ppd is IFC2X3.IfcRectangleHollowProfileDef)
                {
                    var rhpd = ppd as IFC2X3.IfcRectangleHollowProfileDef;
                    var xDim = ConvertLengthMeasure(rhpd.XDim.Value);
                    var yDim = ConvertLengthMeasure(rhpd.YDim.Value);
                    var thickness = ConvertLengthMeasure(rhpd.WallThickness.Value);
                    var innerFillet = 0.0;
                    if (rhpd.InnerFilletRadius.HasValue)
                        innerFillet = ConvertLengthMeasure(rhpd.InnerFilletRadius.Value.Value);
                    var outerFillet = 0.0;
                    if (rhpd.OuterFilletRadius.HasValue)
                        outerFillet = ConvertLengthMeasure(rhpd.OuterFilletRadius.Value.Value);
                    // Dimensions are converted to model lengths before the face is built, and the
                    // optional fillet radii default to 0.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleHollowFace(xDim, yDim, thickness, innerFillet, outerFillet, out f);
                    // A named hollow rectangle is also registered as a profile with the same
                    // converted dimensions, its height being the Y dimension and its width the X
                    // dimension; an empty name registers nothing.
                    if (rhpd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(rhpd.ProfileName.Value.Value))
                        {
                            var prof = new RHSProfile(rhpd.ProfileName.Value.Value);
                            prof.Height = yDim;
                            prof.Width = xDim;
                            prof.Thickness = thickness;
                            prof.InnerFilletRadius = innerFillet;
                            prof.OuterFilletRadius = outerFillet;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcRectangleProfileDef)
                {
                    var rpd = ppd as IFC2X3.IfcRectangleProfileDef;
                    var xDim = ConvertLengthMeasure(rpd.XDim.Value);
                    var yDim = ConvertLengthMeasure(rpd.YDim.Value);
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleFace(xDim, yDim, out f);
                }
                else if (ppd is IFC2X3.IfcCircleHollowProfileDef)
                {
                    var chpd = ppd as IFC2X3.IfcCircleHollowProfileDef;
                    var radius = ConvertLengthMeasure(chpd.Radius.Value);
                    var thickness = ConvertLengthMeasure(chpd.WallThickness.Value);
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleHollowFace(radius, thickness, out f);
                    if (pd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(pd.ProfileName.Value.Value))
                        {
                            var prof = new CHSProfile(pd.ProfileName.Value.Value);
                            prof.OuterRadius = radius;
                            prof.Thickness = thickness;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcCircleProfileDef)
                {
                    var cpd = ppd as IFC2X3.IfcCircleProfileDef;
                    var radius = ConvertLengthMeasure(cpd.Radius.Value);
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(radius, out f);
                }
                else if(ppd is IFC2X3.IfcIShapeProfileDef)
                {
                    var idpd = ppd as IFC2X3.IfcIShapeProfileDef;
                    var fr = 0.0;
                    if (idpd.FilletRadius.HasValue)
                        fr = ConvertLengthMeasure(idpd.FilletRadius.Value.Value);
                    var depth = ConvertLengthMeasure(idpd.OverallDepth.Value);
                    var singleWidth = ConvertLengthMeasure(idpd.OverallWidth.Value);
                    var flangeThickness = ConvertLengthMeasure(idpd.FlangeThickness.Value);
                    var webThickness = ConvertLengthMeasure(idpd.WebThickness.Value);
                    // The face is built from depth, width, flange and web thickness and fillet
                    // radius; a named section is then registered with the same values.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeIShapeFace(depth, singleWidth, flangeThickness, webThickness, fr,
                                                                        0, 0, out f);
                    if (idpd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(idpd.ProfileName.Value.Value))
                        {
                            var prof = new TALLENEX.Applications.StruWalker.Controls.Profiles.IProfile(idpd.ProfileName.Value.Value);
                            prof.Depth = depth;
                            prof.Width = singleWidth;
                            prof.FlangeThickness = flangeThickness;
                            prof.WebThickness = webThickness;
                            prof.FilletRadius = fr;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcEllipseProfileDef)
                {
                    string.Format("Not yet implemented {0} in ConvertProfileDef",
                        (ppd as object).GetType().Name);
                }
                else if(ppd is IFC2X3.IfcTShapeProfileDef)
                {
                    var tpd = ppd as IFC2X3.IfcTShapeProfileDef;
                    var height = ConvertLengthMeasure(tpd.Depth.Value);
                    var flangeWidth = ConvertLengthMeasure(tpd.FlangeWidth.Value);
                    var webWidth = ConvertLengthMeasure(tpd.WebThickness.Value);
                    var flangeThickness = ConvertLengthMeasure(tpd.FlangeThickness.Value);
                    var roundLeft = 0.0;
                    if (tpd.FilletRadius.HasValue)
                        roundLeft = ConvertLengthMeasure(tpd.FilletRadius.Value.Value);
                    var roundTop = 0.0;
                    if (tpd.FlangeEdgeRadius.HasValue)
                        roundTop = ConvertLengthMeasure(tpd.FlangeEdgeRadius.Value.Value);
                    var roundWebTop = 0.0;
                    if (tpd.WebEdgeRadius.HasValue)
                        roundWebTop = ConvertLengthMeasure(tpd.WebEdgeRadius.Value.Value);
                    var webSlope = 0.0;
                    if(tpd.WebSlope.HasValue)
                    {
                        // The slope angle is brought to degrees by mPlaneAngleFactor, then to
                        // radians, and stored as its tangent. 2 in a degree file gives tan(0.0349)
                        // ≈ 0.0349, and the same slope given as 0.0349 in a radian file ends at
                        // the same value.
                        var angle = tpd.WebSlope.Value.Value * (mPlaneAngleFactor) * Math.PI / 180.0;
                        webSlope = Math.Tan(angle);
                    }
                    var flangeSlope = 0.0;
                    if (tpd.FlangeSlope.HasValue)
                    {
                        var angle = tpd.FlangeSlope.Value.Value * (mPlaneAngleFactor)* Math.PI / 180.0;
                        flangeSlope = Math.Tan(angle);
                    }
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeTShapeFace(height, flangeWidth, webWidth, flangeThickness, roundLeft,
                                                roundTop, roundWebTop, webSlope, flangeSlope, out f);
                    if (pd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(pd.ProfileName.Value.Value))
                        {
                            var prof = new TProfile(pd.ProfileName.Value.Value);
                            prof.Depth = height;
                            prof.FlangeWidth = flangeWidth;
                            prof.WebThickness = webWidth;
                            prof.FlangeThickness = flangeThickness;
                            prof.FilletRadius = roundLeft;
                            prof.FlangeEdgeRadius = roundTop;
                            prof.FlangeSlope = flangeSlope;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcLShapeProfileDef)
                {
                    var lpd = ppd as IFC2X3.IfcLShapeProfileDef;
                    var height = ConvertLengthMeasure(lpd.Depth.Value);
                    // Without a Width value the angle section is taken as equal-legged, with its
                    // width equal to its depth.
                    var width = height;
                    if (lpd.Width.HasValue)
                         width = ConvertLengthMeasure(lpd.Width.Value.Value);
                    var thickness = ConvertLengthMeasure(lpd.Thickness.Value);
                    var fillet = 0.0;
                    if (lpd.FilletRadius.HasValue)
                        fillet = ConvertLengthMeasure(lpd.FilletRadius.Value.Value);
                    var edge = 0.0;
                    if (lpd.EdgeRadius.HasValue)
                        edge = ConvertLengthMeasure(lpd.EdgeRadius.Value.Value);
                    var slope = 0.0;
                    if (lpd.LegSlope.HasValue)
                    {
                        var angle = lpd.LegSlope.Value.Value * (mPlaneAngleFactor) * Math.PI / 180.0;
                        slope = Math.Tan(angle);
                    }
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeLShapeFace(height, width, thickness, fillet, edge, slope, out f);
                    if (pd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(pd.ProfileName.Value.Value))
                        {
                            var prof = new LProfile(pd.ProfileName.Value.Value);
                            prof.Depth = height;
                            prof.Width = width;
                            prof.Thickness = thickness;
                            prof.FilletRadius = fillet;
                            prof.EdgeRadius = edge;
                            prof.LegSlope = slope;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcUShapeProfileDef)
                {
                    var upd = ppd as IFC2X3.IfcUShapeProfileDef;
                    var singleDepth = ConvertLengthMeasure(upd.Depth.Value);
                    var singleWidth = ConvertLengthMeasure(upd.FlangeWidth.Value);
                    var webThickness = ConvertLengthMeasure(upd.WebThickness.Value);
                    var flangeThickness = ConvertLengthMeasure(upd.FlangeThickness.Value);
                    var fillet = 0.0;
                    if (upd.FilletRadius.HasValue)
                        fillet = ConvertLengthMeasure(upd.FilletRadius.Value.Value);
                    var edge = 0.0;
                    if (upd.EdgeRadius.HasValue)
                        edge = ConvertLengthMeasure(upd.EdgeRadius.Value.Value);
                    var slope = 0.0;
                    if (upd.FlangeSlope.HasValue)
                    {
                        var angle = upd.FlangeSlope.Value.Value * (mPlaneAngleFactor) * Math.PI / 180.0;
                        slope = Math.Tan(angle);
                    }
                    // The channel face is built from depth, flange width, web and flange
                    // thickness, fillet and edge radii and the flange slope as a tangent; a named
                    // section is registered with the same values.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeUShapeFace(singleDepth, singleWidth, webThickness, flangeThickness,
                                                                            fillet, edge, slope, out f);
                    if (pd.ProfileName.HasValue)
                    {
                        if (!string.IsNullOrEmpty(pd.ProfileName.Value.Value))
                        {
                            var prof = new UProfile(pd.ProfileName.Value.Value);
                            prof.FlangeWidth = singleWidth;
                            prof.Depth = singleDepth;
                            prof.WebThickness = webThickness;
                            prof.FlangeThickness = flangeThickness;
                            prof.FilletRadius = fillet;
                            prof.EdgeRadius = edge;
                            prof.FlangeSlope = slope;
                            mModel.AddProfile(prof);
                        }
                    }
                }
                else if(ppd is IFC2X3.IfcCShapeProfileDef)
                {
                    var cpd = ppd as IFC2X3.IfcCShapeProfileDef;
                    var singleDepth = ConvertLengthMeasure(cpd.Depth.Value);
                    var singleWidth = ConvertLengthMeasure(cpd.Width.Value);
                    var webThickness = ConvertLengthMeasure(cpd.WallThickness.Value);
                    var girth = ConvertLengthMeasure(cpd.Girth.Value);
                    var fillet = 0.0;
                    if (cpd.InternalFilletRadius.HasValue)
                        fillet = ConvertLengthMeasure(cpd.InternalFilletRadius.Value.Value);
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCShapeFace(singleDepth, singleWidth, webThickness, girth, fillet, out f);
                }
                else
                {
                    string.Format("Not yet implemented {0} in ConvertProfileDef",
                        (ppd as object).GetType().Name);
                }
                // The face is moved from the profile's Position into the profile plane. Any offset
                // or rotation clears mProfileDefName, so only profiles at their default placement
                // keep their name on the entity.
                var parameterCs = ConvertAxis2Placement(ppd.Position);
                TALLENEX.Shared.Geometry.SolidModel.Transform.LocalToGlobal(f, parameterCs);
                if (parameterCs.Origin != Vector3.Zero || parameterCs.AxisX != Vector3.XAxis || parameterCs.AxisY != Vector3.YAxis)
                    mProfileDefName = null;

            }
            else if(pd is IFC2X3.IfcArbitraryClosedProfileDef)
            {
                // The outer curve becomes the outer loop, and for a profile with voids each inner
                // curve becomes a hole loop; the face lies on the plane z = 0 with normal +Z.
                var acpd = pd as IFC2X3.IfcArbitraryClosedProfileDef;
                var outer = ConvertCurveToLoop(acpd.OuterCurve, true);
                if(acpd is IFC2X3.IfcArbitraryProfileDefWithVoids)
                {
                    var avoid = acpd as IFC2X3.IfcArbitraryProfileDefWithVoids;
                    var loops = new List<Loop>();
                    loops.Add(outer);
                    foreach (var curve in avoid.InnerCurves)
                    {
                        var l = ConvertCurveToLoop(curve, false);
                        loops.Add(l);
                    }
                    f = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), loops.ToArray());
                }
                else
                    f = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), new Loop[]{outer});
            }
            else if(pd is IFC2X3.IfcCenterLineProfileDef)
            {
                var cpd = pd as IFC2X3.IfcCenterLineProfileDef;
                if(cpd.Curve is IFC2X3.IfcPolyline)
                {
                    var points = ConvertPolyline(cpd.Curve as IFC2X3.IfcPolyline);
                    Loop l = null;
                    // A centre-line profile is a polyline widened by the thickness into one closed
                    // loop.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeThickPolylineLoop(points, ConvertLengthMeasure(cpd.Thickness.Value), out l);
                    f = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), new Loop[] { l });
                }
                else
                {
                    string.Format("Not yet implemented {0} curve for IfcCenterLineProfileDef in ConvertProfileDef",
                        (cpd.Curve as object).GetType().Name);
                }
            }
            else if (pd is IFC2X3.IfcDerivedProfileDef)
            {
                var dpd = pd as IFC2X3.IfcDerivedProfileDef;
                // A derived profile reuses its parent's face and applies the operator's matrix to
                // it.
                f = ConvertProfileDef(dpd.ParentProfile);
                var m = ConvertCartesianTransformationOperator(dpd.Operator);
                f.Transform(m);
            }
            else if(pd is IFC2X3.IfcCompositeProfileDef)
            {
                var cpd = pd as IFC2X3.IfcCompositeProfileDef;
                // A composite profile gathers the loops of all its parts into one face on the
                // plane z = 0.
                var loopList = new List<Loop>();
                foreach (var p in cpd.Profiles)
                {
                    var pf = ConvertProfileDef(p);
                    loopList.AddRange(pf.LoopList);
                }
                f = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
            }
            else
            {
                string.Format("Not yet implemented {0} in ConvertProfileDef",
                    (pd as object).GetType().Name);
            }
            return f;
        }

        /// <summary>
        /// Converts an IfcCurve into a loop
        /// </summary>
        /// <param name="curve"></param>
        /// <param name="isOuter"></param>
        /// <returns></returns>
        Loop ConvertCurveToLoop(IFC2X3.IfcCurve curve, bool isOuter)
        {
            // Polylines become 2D polygon loops with a set winding, composite curves become
            // connected coedge loops, and circles reuse a circle face placed at the circle's
            // position. Any other curve type gives null.
            Loop l = null;
            if (curve is IFC2X3.IfcPolyline)
            {
                var ifcPoly = curve as IFC2X3.IfcPolyline;
                var points = new Vector2[ifcPoly.Points.Length];
                for (int i = 0; i < ifcPoly.Points.Length; i++)
                    points[i] = ConvertCartesianPoint2(ifcPoly.Points[i]);
                // Outer loops are made counter-clockwise and inner loops clockwise, reversing the
                // points when IsClockwise reports the other winding.
                if (isOuter && TALLENEX.Shared.Geometry.Functions.IsClockwise(points))
                    points = Enumerable.Reverse(points).ToArray();
                else if (!isOuter && !TALLENEX.Shared.Geometry.Functions.IsClockwise(points))
                    points = Enumerable.Reverse(points).ToArray();
                TALLENEX.Shared.Geometry.SolidModel.Construct.MakePolygonLoop(points, out l);
            }
            else if (curve is IFC2X3.IfcCompositeCurve)
            {
                var coedges = ConvertCompositeCurve(curve as IFC2X3.IfcCompositeCurve, true);
                l = new Loop(coedges.ToArray());
            }
            else if (curve is IFC2X3.IfcCircle)
            {
                var ifcCircle = (IFC2X3.IfcCircle)curve;
                var paraCs = ConvertAxis2Placement(ifcCircle.Position);
                Face f = null;
                TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(ConvertLengthMeasure(ifcCircle.Radius.Value), out f);
                TALLENEX.Shared.Geometry.SolidModel.Transform.LocalToGlobal(f, paraCs);
                l = f.LoopList.First();
            }
            return l;
        }

        /// <summary>
        /// Converts an IfcExtrudedAreaSolid into an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="eas"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertExtrudedAreaSolid(IFC2X3.IfcExtrudedAreaSolid eas)
        {
            // The profile face is swept by Depth along the extrusion direction in the profile's
            // own frame. Position is not applied to the solid but returned as the transform in the
            // tuple. A depth of 3 in a metre file sweeps 3000 along the direction.
            BrepSolid bs = null;
            var f = ConvertProfileDef(eas.SweptArea);
            if (f != null)
            {
                var axis = ConvertAxis2Placement(eas.Position);
                var vec = ConvertDirection(eas.ExtrudedDirection);
                var disp = (ConvertLengthMeasure(eas.Depth.Value) * vec);
                TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(f, disp, out bs);
                return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, axis);
            }
            return null;
        }

        Matrix4 ConvertCartesianTransformationOperator(IFC2X3.IfcCartesianTransformationOperator cto)
        {
            // Builds a matrix from the operator's axes, a uniform scale and its local origin.
            // Without both axes the rotation is the identity, and without Scale the scale is 1.
            // The origin is scaled by the length factor; the scale factor is not.
            Matrix3 axis = Matrix3.Identity;
            if (cto.Axis1 != null && cto.Axis2 != null)
            {
                var axis1 = ConvertDirection(cto.Axis1);
                var axis2 = ConvertDirection(cto.Axis2);
                var axis3 = axis1 * axis2;
                axis = Matrix3.AxesRotation(axis1, axis2, axis3);
            }
            double scale = 1.0;
            if (cto.Scale != null)
                scale = cto.Scale.Value;
            var disp = ConvertCartesianPoint3(cto.LocalOrigin);
            return Matrix4.ComposeMatrix(axis, new Vector3(scale, scale, scale), disp);
        }

        Tuple<BrepSolid, Nullable<Matrix4>> ConvertMappedItem(IFC2X3.IfcMappedItem mappedItem)
        {
            // Places a shared representation: the result transform is MappingTarget ×
            // inverse(MappingOrigin) × the representation's own transform, so geometry defined
            // relative to the mapping origin ends at the target. If the origin cannot be inverted,
            // the solid is returned with its own transform unchanged. A mapping source without a
            // representation gives null.
            Tuple<BrepSolid, Nullable<Matrix4>> mappedSolid = null;
            if (mappedItem.MappingSource.MappedRepresentation != null)
            {
                var sourceTransform = ConvertAxis2Placement(mappedItem.MappingSource.MappingOrigin);
                var targetTransform = ConvertCartesianTransformationOperator(mappedItem.MappingTarget);
                mappedSolid = ConvertRepresentation(mappedItem.MappingSource.MappedRepresentation);
                Matrix4 s2t = sourceTransform;
                Matrix4 returnTransform;
                if (s2t.GetInverseAffine(out returnTransform))
                {
                    returnTransform = targetTransform * returnTransform;
                    if (mappedSolid.Item2 != null)
                        returnTransform *= mappedSolid.Item2.Value;
                    mappedSolid = new Tuple<BrepSolid, Nullable<Matrix4>>(mappedSolid.Item1, returnTransform);
                }
            }
            return mappedSolid;
        }

        Tuple<BrepSolid, Nullable<Matrix4>> ConvertRevolvedAreaSolid(IFC2X3.IfcRevolvedAreaSolid ras)
        {
            // The revolution angle is passed in degrees after mPlaneAngleFactor, so 1.5708 in a
            // radian file gives 90. The axis comes from the axis placement, and Position is
            // returned as the transform.
            var profile = ConvertProfileDef(ras.SweptArea);
            if (profile != null)
            {
                var axisLocation = ConvertCartesianPoint3(ras.Axis.Location);
                var axis = ConvertDirection(ras.Axis.Axis);
                BrepSolid bs = null;
                TALLENEX.Shared.Geometry.SolidModel.Sweep.RevolveFace(profile, axisLocation, axis, mPlaneAngleFactor*ras.Angle.Value, out bs);
                var axis1 = ConvertAxis2Placement(ras.Position);
                return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, axis1);
            }
            return null;
        }

        Tuple<BrepSolid, Nullable<Matrix4>> ConvertBooleanOperand(IFC2X3.IfcBooleanOperand bo)
        {

            // The operand's colour is looked up before it is converted, so a coloured operand sets
            // mCurrentColor. Half spaces give no solid.
            if (bo is IFC2X3.IfcRepresentationItem)
            {
                var ifcRi = bo as IFC2X3.IfcRepresentationItem;
                Color c;
                if (mRepItemColorMap.TryGetValue(ifcRi, out c))
                    mCurrentColor = c;
            }
   
            if (bo is IFC2X3.IfcFacetedBrep)
            {
                return ConvertFacetedBrep(bo as IFC2X3.IfcFacetedBrep);
            }
            else if (bo is IFC2X3.IfcExtrudedAreaSolid)
            {
                return ConvertExtrudedAreaSolid(bo as IFC2X3.IfcExtrudedAreaSolid);
            }
            else if (bo is IFC2X3.IfcBooleanResult)
            {
                return ConvertBooleanResult(bo as IFC2X3.IfcBooleanResult);
            }
            else if (bo is IFC2X3.IfcSurfaceCurveSweptAreaSolid)
            {
                return ConvertSurfaceCurveSweptAreaSolid(bo as IFC2X3.IfcSurfaceCurveSweptAreaSolid);
            }
            else if (bo is IFC2X3.IfcPolygonalBoundedHalfSpace)
            {
                return null;
            }
            else if (bo is IFC2X3.IfcHalfSpaceSolid)
            {
                return null;
            }
            string.Format("Not yet implemented {0} in ConvertBooleanOperand",
                (bo as object).GetType().Name);
            return null;
        }
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertBooleanResult(IFC2X3.IfcBooleanResult br)
        {
            // Both operands are converted, and the second can still change mCurrentColor, but only
            // the first operand's solid and transform are returned.
            var id1 = ConvertBooleanOperand(br.FirstOperand);
            var id2 = ConvertBooleanOperand(br.SecondOperand);
            return id1;
        }

        List<Coedge> ConvertCurveToCoedgeList(IFC2X3.IfcCurve c)
        {
            // Composite curves are converted without joining, a trimmed curve gives one coedge,
            // and a polyline gives one forward coedge per pair of consecutive points, each with
            // its own vertices. Any other curve type gives null.
            List<Coedge> coedgeList = null;
            if (c is IFC2X3.IfcCompositeCurve)
                coedgeList = ConvertCompositeCurve(c as IFC2X3.IfcCompositeCurve, false);
            else if (c is IFC2X3.IfcTrimmedCurve)
            {
                coedgeList = new List<Coedge>();
                var e = ConvertTrimmedCurve(c as IFC2X3.IfcTrimmedCurve);
                coedgeList.Add(new Coedge(null, e, Coedge.Direction.Forward));
            }
            else if (c is IFC2X3.IfcPolyline)
            {
                coedgeList = new List<Coedge>();
                var p = c as IFC2X3.IfcPolyline;
                for (int i = 0; i < p.Points.Length - 1; i++)
                {
                    var v1 = new Vertex(ConvertCartesianPoint3(p.Points[i]));
                    var v2 = new Vertex(ConvertCartesianPoint3(p.Points[i + 1]));
                    var e = new Edge(v1, v2);
                    coedgeList.Add(new Coedge(null, e, Coedge.Direction.Forward));
                }
            }
            else
            {
                string.Format("Not yet implemented {0} in ConvertCurveToCoedgeList",
                    (c as object).GetType().Name);
            }
            return coedgeList;
        }

        Vector2[] ConvertPolyline(IFC2X3.IfcPolyline p)
        {
            // Points are read as 2D and scaled by the length factor; any third coordinate is
            // ignored.
            var points = new Vector2[p.Points.Length];
            for (int i = 0; i < p.Points.Length; i++)
                points[i] = ConvertCartesianPoint2(p.Points[i]);
            return points;
        }

        /// <summary>
        /// Converts an IfcSweptDiskSolid into an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="sds"></param>
        /// <returns></returns>
		Tuple<BrepSolid, Nullable<Matrix4>> ConvertSweptDiskSolid(IFC2X3.IfcSweptDiskSolid sds)
        {
            // A circle of the given radius is swept along the directrix coedges; the result
            // carries no extra transform.
            BrepSolid bs = null;
            var coedgeList = ConvertCurveToCoedgeList(sds.Directrix);
            Face face = null;
            TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(ConvertLengthMeasure(sds.Radius.Value), out face);
            TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(face, coedgeList, out bs);
            return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, null);
        }

        CoordinateSystem ConvertPlaneToCoordinateSystem(IFC2X3.IfcPlane p)
        {
            // The plane's position placement serves as its coordinate system.
            return ConvertAxis2Placement(p.Position);
        }

        /// <summary>
        /// Converts an IfcSurfaceCurveSweptAreaSolid into an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="scsas"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertSurfaceCurveSweptAreaSolid(IFC2X3.IfcSurfaceCurveSweptAreaSolid scsas)
        {
            BrepSolid bs = null;
            var profile = ConvertProfileDef(scsas.SweptArea);
            List<Coedge> coedges = null;
            // directrix is on reference surface; at the moment only plane and planar directrix are supported
            if (scsas.ReferenceSurface is IFC2X3.IfcPlane)
            {
                var plane = ConvertPlaneToCoordinateSystem(scsas.ReferenceSurface as IFC2X3.IfcPlane);
                if (scsas.Directrix is IFC2X3.IfcPolyline)
                {
                    // Polyline points are lifted to z = 0 and chained through shared vertices,
                    // with one forward coedge per segment.
                    var points = ConvertPolyline(scsas.Directrix as IFC2X3.IfcPolyline);
                    coedges = new List<Coedge>();
                    Vertex prev = null;
                    foreach (var p in points)
                    {
                        var p3 = new Vector3(p, 0.0);
                        var v = new Vertex(p3);
                        if (prev != null)
                        {
                            var edge = new Edge(prev, v);
                            coedges.Add(new Coedge(null, edge, Coedge.Direction.Forward));
                        }
                        prev = v;
                    }
                    TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(profile, coedges, out bs);
                }
                else if (scsas.Directrix is IFC2X3.IfcTrimmedCurve)
                {
                    var e = ConvertTrimmedCurve(scsas.Directrix as IFC2X3.IfcTrimmedCurve);
                    var ce = new Coedge(null, e, Coedge.Direction.Forward);
                    coedges = new List<Coedge>();
                    coedges.Add(ce);
                    TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(profile, coedges, out bs);
                }
                else
                {
                    string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid",
                        (scsas.Directrix as object).GetType().Name);
                }
            }
            else
            {
                string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid",
                    (scsas.ReferenceSurface as object).GetType().Name);
            }

            // The tuple is returned even when no solid was built; ConvertElement then rejects the
            // null solid with an error.
            return new Tuple<BrepSolid, Nullable<Matrix4>>(bs, null);
        }

        /// <summary>
        /// Converts an IfcRepresentationItem into an float[4,4] transform and an TALLENEX SolidModel BrepSolid
        /// </summary>
        /// <param name="ri"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertRepresentationItem(IFC2X3.IfcRepresentationItem ri)
        {
            // Dispatches on the item type and appends its name and a dot to mRepresentationType,
            // so the attribute records every item kind met for the element. For a mapped item, the
            // nested items are appended first, giving for example
            // "IfcExtrudedAreaSolid.IfcMappedItem.".
            Tuple<BrepSolid, Nullable<Matrix4>> solidDef = null;
            if (ri is IFC2X3.IfcFacetedBrep)
            {
                solidDef = ConvertFacetedBrep(ri as IFC2X3.IfcFacetedBrep);
                mRepresentationType += "IfcFacetedBrep.";
            }
            else if (ri is IFC2X3.IfcFaceBasedSurfaceModel)
            {
                solidDef = ConvertFaceBasedSurfaceModel(ri as IFC2X3.IfcFaceBasedSurfaceModel);
                mRepresentationType += "IfcFaceBasedSurfaceModel.";
            }
            else if (ri is IFC2X3.IfcShellBasedSurfaceModel)
            {
                solidDef = ConvertShellBasedSurfaceModel(ri as IFC2X3.IfcShellBasedSurfaceModel); ;
                mRepresentationType += "IfcShellBasedSurfaceModel.";
            }
            else if (ri is IFC2X3.IfcExtrudedAreaSolid)
            {
                solidDef = ConvertExtrudedAreaSolid(ri as IFC2X3.IfcExtrudedAreaSolid);
                mRepresentationType += "IfcExtrudedAreaSolid.";
            }
            else if (ri is IFC2X3.IfcMappedItem)
            {
                solidDef = ConvertMappedItem(ri as IFC2X3.IfcMappedItem);
                mRepresentationType += "IfcMappedItem.";
            }
            else if (ri is IFC2X3.IfcRevolvedAreaSolid)
            {
                solidDef = ConvertRevolvedAreaSolid(ri as IFC2X3.IfcRevolvedAreaSolid);
                mRepresentationType += "IfcRevolvedAreaSolid.";
            }
            else if (ri is IFC2X3.IfcBooleanResult)
            {
                solidDef = ConvertBooleanResult(ri as IFC2X3.IfcBooleanResult);
                mRepresentationType += "IfcBooleanResult.";
            }
            else if (ri is IFC2X3.IfcSweptDiskSolid)
            {
                solidDef = ConvertSweptDiskSolid(ri as IFC2X3.IfcSweptDiskSolid);
                mRepresentationType += "IfcSweptDiskSolid.";
            }
            else if (ri is IFC2X3.IfcSurfaceCurveSweptAreaSolid)
            {
                solidDef = ConvertSurfaceCurveSweptAreaSolid(ri as IFC2X3.IfcSurfaceCurveSweptAreaSolid);
                mRepresentationType += "IfcSurfaceCurveSweptAreaSolid.";
            }
            else
            {
                string.Format("Not yet implemented {0} in ConvertRepresentationItem",
                    (ri as object).GetType().Name);
            }
            // The colour is looked up after conversion, so a colour on this item overrides one set
            // while its nested items were converted.
            Color c;
            if (mRepItemColorMap.TryGetValue(ri, out c))
                mCurrentColor = c;
            return solidDef;
        }

        /// <summary>
        /// Converts an IfcRepresentation into a set of TALLENEX SolidModel BrepSolids
        /// </summary>
        /// <param name="r"></param>
        /// <returns></returns>
        Tuple<BrepSolid, Nullable<Matrix4>> ConvertRepresentation(IFC2X3.IfcRepresentation r)
        {
            // Converts every item and merges the solids into the first one; items that give no
            // solid are dropped, and no solids gives null.
            List<Tuple<BrepSolid, Nullable<Matrix4>>> solidList = new List<Tuple<BrepSolid, Nullable<Matrix4>>>();
            foreach (var ri in r.Items)
            {
                var solid = ConvertRepresentationItem(ri);
                if (solid != null)
                    solidList.Add(solid);
            }
            switch (solidList.Count)
            {
                case 0:
                    return null;
                case 1:
                    return solidList[0];
                default:
                    var returnSolid = solidList[0];
                    var null1 = returnSolid.Item1;
                    var first = returnSolid.Item2;
                    for (int i = 1; i < solidList.Count; i++)
                    {
                        var null2 = solidList[i].Item1;
                        var second = solidList[i].Item2;
                        // The relative transform brings solid i into the first solid's frame:
                        // inverse(first) × second, or inverse(first) alone when the second has
                        // none, or second alone when the first has none. With the first at z 1000
                        // and the second at z 3000, the second moves by 2000 and sits at 3000
                        // again after the first's own transform.
                        Nullable<Matrix4> nm = null;
                        if (first.HasValue)
                        {
                            Matrix4 invFirst;
                            if(first.Value.GetInverseAffine(out invFirst))
                            {
                                if (second.HasValue)
                                    nm = invFirst * second.Value;
                                else
                                    nm = invFirst;
                            }
                        }
                        else
                           nm = second;
                        // If the first transform cannot be inverted, nm stays null and the solid
                        // is merged without moving.
                        if (nm.HasValue)
                            null2.Transform(nm.Value);
                        // The transformed solid's lumps are handed to the first solid through
                        // MoveLumps, and returnSolid, with the first item's transform, then stands
                        // for the whole representation.
                        null1.MoveLumps(null2);
                    }
                    return returnSolid;
            }
        }

        /// <summary>
        /// Chooses the geometry from a IfcProductRepresentation giving line geometry least preference
        /// </summary>
        /// <param name="pr">An IfcProductRepresentation</param>
        IFC2X3.IfcRepresentation ChooseRepresentation(IFC2X3.IfcProductRepresentation pr)
        {
            // Scores each representation and returns the highest. Each recognised item overwrites
            // the score, so the last recognised item in a representation sets it. Ties keep the
            // earlier representation, and a representation with no recognised items scores 0, so
            // the first one is still returned when nothing is recognised.
            IFC2X3.IfcRepresentation origin = null;
            int maxPref = -1;
            for (int i = 0; i < pr.Representations.Length; i++)
            {
                int pref = 0;
                for (int j = 0; j < pr.Representations[i].Items.Length; j++)
                {
                    var item = pr.Representations[i].Items[j];
                    if (item is IFC2X3.IfcExtrudedAreaSolid)
                        pref = 12;
                    else if (item is IFC2X3.IfcFacetedBrep)
                        pref = 10;
                    else if(item is IFC2X3.IfcShellBasedSurfaceModel)
                        pref = 9;
                    else if (item is IFC2X3.IfcFaceBasedSurfaceModel)
                        pref = 9;
                    else if (item is IFC2X3.IfcRevolvedAreaSolid)
                        pref = 7;
                    else if (item is IFC2X3.IfcSweptDiskSolid)
                        pref = 7;
                    else if (item is IFC2X3.IfcBooleanResult)
                        pref = 6;
                    else if (item is IFC2X3.IfcMappedItem)
                        pref = 5;
                    else if (item is IFC2X3.IfcSurfaceCurveSweptAreaSolid)
                        pref = 4;
                    else if(item is IFC2X3.IfcGeometricSet)
                        pref = 3;
                    else if (item is IFC2X3.IfcPolyline)
                        pref = 2;
                }
                if (pref > maxPref)
                {
                    maxPref = pref;
                    origin = pr.Representations[i];
                }
            }
            return origin;
        }

        /// <summary>
        /// Profile name from the last parameterised profile converted for the current element, or
        /// null. ConvertIfcList clears it before each element, and ConvertElement writes it out as
        /// ProfileDefName.
        /// </summary>
        string mProfileDefName = null;

        /// <summary>
        /// Converts an IfcElement to a linked set of model objects
        /// </summary>
        /// <param name="element">An IfcElement</param>
        /// <param name="elementIsAssembly"></param>
        /// <returns>Entity</returns>
        Entity ConvertElement(IFC2X3.IfcElement element, bool elementIsAssembly)
        {
            // An aggregating element with no representation becomes an Assembly carrying the
            // standard attributes, is registered in mAssemblyMap so the aggregation pass can fill
            // it, and returns null. Any other element without a representation throws.
            Entity returnValue = null;
            if (element.Representation == null)
            {
                if (elementIsAssembly)
                {
                    var newAssembly = new Assembly(mModel);
                    newAssembly.SetAttribute("EntityNumber", element.Number);
                    newAssembly.SetAttribute("RepresentationType", mRepresentationType);
                    newAssembly.SetAttribute("ElementType", element.GetType().Name);
                    newAssembly.SetAttribute("GlobalId", element.GlobalId.Value);
                    newAssembly.InstanceID = ToGuid(element.GlobalId.Value).ToString();
                    if (element.ObjectType.HasValue)
                        newAssembly.SetAttribute("ObjectType", element.ObjectType.Value.Value);
                    if (element.Name.HasValue)
                        newAssembly.SetAttribute("Name", element.Name.Value.Value);
                    if (element.Description.HasValue)
                        newAssembly.SetAttribute("Description", element.Description.Value.Value);
                    if (element.Tag.HasValue)
                        newAssembly.SetAttribute("Tag", element.Tag.Value.Value);
                    mModel.AddAssembly(newAssembly);
                    mAssemblyMap.Add(element, newAssembly);
                    return null;
                }
            }

            if (element.Representation == null)
                throw new Exception("element has no product representation");

            // The placement gives the element's frame, and the chosen representation gives a solid
            // plus an optional item transform.
            CoordinateSystem cs = ConvertObjectPlacement(element.ObjectPlacement);
            Tuple<BrepSolid, Nullable<Matrix4>> solidDef = null;
            var ifcRep = ChooseRepresentation(element.Representation);
            if (ifcRep != null)
                solidDef = ConvertRepresentation(ifcRep);

            if (solidDef == null || solidDef.Item1 == null)
                throw new Exception("failed to convert the product representation");

            // The final transform is the placement times the item transform; it is handed to the
            // Entity rather than applied to the body's geometry.
            var body = new Body(mModel, solidDef.Item1, true);
            Matrix4 t = Matrix4.ComposeMatrix(cs.Axes, Vector3.One, cs.Origin);
            if (solidDef.Item2 != null)
                t *= solidDef.Item2.Value;
            returnValue = new Entity(mModel, body, t);
            returnValue.SetAttribute("EntityNumber", element.Number);
            returnValue.SetAttribute("RepresentationType", mRepresentationType);
            returnValue.SetAttribute("ElementType", element.GetType().Name);
            returnValue.SetAttribute("GlobalId", element.GlobalId.Value);
            returnValue.SetInstanceID(ToGuid(element.GlobalId.Value).ToString());
            if (mProfileDefName != null)
                returnValue.SetAttribute("ProfileDefName", mProfileDefName);
            if (element.ObjectType.HasValue)
                returnValue.SetAttribute("ObjectType", element.ObjectType.Value.Value);
            if (element.Name.HasValue)
                returnValue.SetAttribute("Name", element.Name.Value.Value);
            if (element.Description.HasValue)
                returnValue.SetAttribute("Description", element.Description.Value.Value);
            if (element.Tag.HasValue)
                returnValue.SetAttribute("Tag", element.Tag.Value.Value);
            // A colour from a styled item wins; otherwise ColorByType picks one from the IFC type
            // name.
            if (mCurrentColor != null)
                returnValue.SetInitialColor(mCurrentColor.Value);
            else
             returnValue.SetInitialColor(ColorByType(element.GetType().Name));
            returnValue.SetDisplayDefaults();
            return returnValue;
        }

        /// <summary>
        /// Converts an IfcSpatialStructureElement to a linked set of model objects
        /// </summary>
        /// <param name="element">An IfcSpatialStructureElement</param>
        /// <returns>Entity</returns>
        Entity ConvertElement(IFC2X3.IfcSpatialStructureElement element)
        {
            // Same conversion as for ordinary elements, except that a spatial element without a
            // representation always throws, and no Tag or ProfileDefName attribute is set.
            Entity returnValue = null;

            if (element.Representation == null)
                throw new Exception("element has no product representation");

            CoordinateSystem cs = ConvertObjectPlacement(element.ObjectPlacement);
            Tuple<BrepSolid, Nullable<Matrix4>> solidDef = null;
            var ifcRep = ChooseRepresentation(element.Representation);
            if (ifcRep != null)
                solidDef = ConvertRepresentation(ifcRep);

            if (solidDef == null || solidDef.Item1 == null)
                throw new Exception("failed to convert the product representation");

            var body = new Body(mModel, solidDef.Item1, true);
            Matrix4 t = Matrix4.ComposeMatrix(cs.Axes, Vector3.One, cs.Origin);
            if (solidDef.Item2 != null)
                t *= solidDef.Item2.Value;
            returnValue = new Entity(mModel, body, t);
            returnValue.SetAttribute("EntityNumber", element.Number);
            returnValue.SetAttribute("RepresentationType", mRepresentationType);
            returnValue.SetAttribute("ElementType", element.GetType().Name);
            returnValue.SetAttribute("GlobalId", element.GlobalId.Value);
            returnValue.SetInstanceID(ToGuid(element.GlobalId.Value).ToString());
            if (element.ObjectType.HasValue)
                returnValue.SetAttribute("ObjectType", element.ObjectType.Value.Value);
            if (element.Name.HasValue)
                returnValue.SetAttribute("Name", element.Name.Value.Value);
            if (element.Description.HasValue)
                returnValue.SetAttribute("Description", element.Description.Value.Value);
            if (mCurrentColor != null)
                returnValue.SetInitialColor(mCurrentColor.Value);
            else
                returnValue.SetInitialColor(ColorByType(element.GetType().Name));
            returnValue.SetDisplayDefaults();
            return returnValue;
        }
    }
}
