/*
 * Turns the entity list parsed from an IFC 2X2 file into model entities, assemblies and
 * attributes. ConvertIfcList first sorts the entities by type. It then reads the project units
 * into the length, area, volume, angle and mass factors, which every later measure and coordinate
 * conversion multiplies by, and records surface colours per representation item. Each non-assembly
 * element becomes a placed Entity whose body comes from one chosen representation; the items of
 * that representation are dispatched to converters for extrusions, revolutions, sweeps, face sets,
 * mapped items and Boolean results. Later passes build assemblies, link aggregated children, and
 * attach void, fill, property, quantity and material attributes through the element-to-entity and
 * element-to-assembly maps. The representation-type text, profile name and current colour are
 * shared fields that the geometry converters append to or set, so they are reset before each
 * element.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using StruMIS.BIMReview.Interop.IFC;
using StruMIS.BIMReview.Interop.IFC.IFC2X2;
using System.ComponentModel;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.IFC
{
    /// <summary>
    /// This class is used to convert the data read from an IFC 2X2 file. 
    /// </summary>
    public partial class Ifc2X2Converter : IfcConverter
    {
        // to map an element to its entity, used when there is a relation between elements
        private Dictionary<IfcElement, Entity> mElementMap = new Dictionary<IfcElement, Entity>();

        // to map an element to its assembly, used when there is a relation between elements
        private Dictionary<IfcElement, Assembly> mAssemblyMap = new Dictionary<IfcElement, Assembly>();

        // a map of representation item and associated color
        private Dictionary<IfcRepresentationItem, Color> mRepItemColorMap = new Dictionary<IfcRepresentationItem, Color>();

        // store current repItem color
        private Color? mCurrentColor = null;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="model">The model that this converter will fill.</param>
        public Ifc2X2Converter(StruWalkerModel model)
            : base(model)
        {
        }

        /// <summary>
        /// A progress event that can be subscribed to so that progress can be monitored on a long conversion.
        /// </summary>
        public override event System.ComponentModel.ProgressChangedEventHandler ProgressEvent;

        /// <summary>
        /// The main conversion method. 
        /// </summary>
        /// <param name="entityList">The entity list of parsed IFC data obtained from the reader.</param>
        /// <param name="elementCount">The number of elements in the IFC file to be converted.</param>
        public override void ConvertIfcList(List<StepEntity> entityList, ref int elementCount)
        {
            // These fixed attribute names are defined before any entity or assembly exists.
            // ConvertElement and the assembly pass below set values under exactly these names, so
            // a name changed here must be changed there too.
            mModel.AddAttributeDefinition("EntityNumber", typeof(int));
            mModel.AddAttributeDefinition("RepresentationType", typeof(string));
            mModel.AddAttributeDefinition("GlobalId", typeof(string));
            mModel.AddAttributeDefinition("Name", typeof(string));
            mModel.AddAttributeDefinition("Description", typeof(string));
            mModel.AddAttributeDefinition("ProfileDefName", typeof(string));
            mModel.AddAttributeDefinition("ElementType", typeof(string));
            mModel.AddAttributeDefinition("ObjectType", typeof(string));
            mModel.AddAttributeDefinition("Tag", typeof(string));

            // a list of entities remaining after processing
            List<StepEntity> remainingEntities = new List<StepEntity>();

            // first of all collect all entities of interest
            List<IfcProject> projectList = new List<IfcProject>();
            List<IfcElementAssembly> elementAssemblyList = new List<IfcElementAssembly>();
            List<IfcRelAggregates> relAggregatesList = new List<IfcRelAggregates>();
            List<IfcElement> elementList = new List<IfcElement>();
            List<IfcSpatialStructureElement> spatialStructureList = new List<IfcSpatialStructureElement>();
            List<IfcRelationship> relationshipList = new List<IfcRelationship>();
            List<IfcRelVoidsElement> relVoidsElementList = new List<IfcRelVoidsElement>();
            List<IfcRelFillsElement> relFillsElementList = new List<IfcRelFillsElement>();
            List<IfcStyledItem> styledItemList = new List<IfcStyledItem>();

            // Each entity goes to at most one list, because the first matching test wins.
            // IfcRelAggregates is tested before the relationship group, and IfcElementAssembly
            // inside the IfcElement branch, so moving a test can send an entity to a different
            // pass. Property sets are dropped here because they are reached later through
            // IfcRelDefinesByProperties.
            foreach (StepEntity stepEntity in entityList)
            {
                if (stepEntity is IfcElement)
                {
                    // Assemblies are kept out of elementList so the element loop never builds
                    // geometry for them; they become geometry-less Assembly objects in the
                    // assembly pass instead.
                    if (stepEntity is IfcElementAssembly)
                    {
                        elementAssemblyList.Add(stepEntity as IfcElementAssembly);
                    }
                    else
                    {
                        elementList.Add(stepEntity as IfcElement);
                    }
                }
                else if (stepEntity is IfcRelAggregates)
                {
                    // Aggregation relations are used twice: in the element loop to mark parents,
                    // and after the assembly pass to place children into assemblies.
                    relAggregatesList.Add(stepEntity as IfcRelAggregates);
                }
                else if (stepEntity is IfcSpatialStructureElement)
                {
                    spatialStructureList.Add(stepEntity as IfcSpatialStructureElement);
                }
                else if (stepEntity is IfcRelDefinesByProperties ||
                         stepEntity is IfcRelAssociatesMaterial ||
                         stepEntity is IfcRelDefinesByType)
                {
                    // Only these three relationship kinds reach the relationship pass; any other
                    // IfcRelationship subtype ends in remainingEntities.
                    relationshipList.Add(stepEntity as IfcRelationship);
                }
                else if (stepEntity is IfcProject)
                {
                    projectList.Add(stepEntity as IfcProject);
                }
                else if (stepEntity is IfcRelVoidsElement)
                {
                    relVoidsElementList.Add(stepEntity as IfcRelVoidsElement);
                }
                else if (stepEntity is IfcRelFillsElement)
                {
                    relFillsElementList.Add(stepEntity as IfcRelFillsElement);
                }
                else if (stepEntity is IfcPropertySet)
                {
                    // do nothing
                }
                else if (stepEntity is IfcStyledItem)
                {
                    // Styled items are gathered now but read right after the projects, before any
                    // element is converted.
                    styledItemList.Add(stepEntity as IfcStyledItem);
                }
                else
                {
                    remainingEntities.Add(stepEntity);
                }
            }

            ///*** read the ifc project definition data
            foreach (IfcProject project in projectList)
            {
                // Units must be read before any element, because every length, area, volume, angle
                // and mass conversion below multiplies by the factors SetProjectProperties stores.
                // With several projects each one runs in turn, so a later project's unit of the
                // same kind replaces an earlier one. An unsupported unit throws out of this
                // method, since this loop is not inside a try.
                SetProjectProperties(project);
            }

            // the model takes its identifier from the first project
            if (projectList.Count >= 1)
            {
                // Only the first project's GlobalId feeds the model identifier; further projects
                // contribute their units and nothing else.
                mModel.Identifier = ToGuid(projectList[0].GlobalId.Value).ToString();
            }

            // get the colors associated to the surface styled items
            foreach (IfcStyledItem sitem in styledItemList)
            {
                // Colours are collected before any geometry because ConvertRepresentationItem and
                // ConvertBooleanOperand look items up in mRepItemColorMap while building solids.
                // Styled items without an Item or without Styles are skipped.
                if (sitem.Item != null && sitem.Styles != null)
                {
                    foreach (IfcPresentationStyleAssignment psa in sitem.Styles)
                    {
                        foreach (IfcPresentationStyleSelect pss in psa.Styles)
                        {
                            if (pss is IfcSurfaceStyle)
                            {
                                IfcSurfaceStyle ss = pss as IfcSurfaceStyle;
                                // Only IfcSurfaceStyleShading entries inside an IfcSurfaceStyle
                                // give a colour; other presentation styles and surface style
                                // elements are passed over.
                                foreach (IfcSurfaceStyleElementSelect sss in ss.Styles)
                                {
                                    if (sss is IfcSurfaceStyleShading)
                                    {
                                        IfcSurfaceStyleShading shading = sss as IfcSurfaceStyleShading;
                                        IfcColourRgb convCol = shading.SurfaceColour;
                                        // Colour components are scaled from the 0 to 1 range to 0
                                        // to 255. Convert.ToInt32 rounds halves to the even
                                        // integer, so 0.5 gives 127.5, which becomes 128, and 0.25
                                        // gives 63.75, which becomes 64.
                                        int r = Convert.ToInt32(convCol.Red.Value.Value * 255);
                                        int g = Convert.ToInt32(convCol.Green.Value.Value * 255);
                                        int b = Convert.ToInt32(convCol.Blue.Value.Value * 255);

                                        // Pure black is never stored, so an item shaded (0,0,0)
                                        // has no entry and its element falls back to the colour
                                        // chosen by element type in ConvertElement.
                                        if (r > 0 || g > 0 || b > 0)
                                        {
                                            // The first non-black shading found for an item is
                                            // kept; later shadings or styled items for the same
                                            // item are ignored rather than added twice.
                                            if (!mRepItemColorMap.ContainsKey(sitem.Item))
                                            {
                                                mRepItemColorMap.Add(sitem.Item, Color.FromArgb(r, g, b));
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            // for progress update
            int currentProgress = 0;
            // Progress is a percentage spread over the non-assembly elements. With 400 elements
            // step is 0.25, so the whole-number percentage changes, and an event is raised, every
            // fourth element.
            float step = 100f / elementList.Count;
            float progressIncrement = 0;

            ///*** actually read the ifc element data and create bim elements
            foreach (IfcElement ifcElement in elementList)
            {
                try
                {
                    // These fields are filled while the element's geometry is converted:
                    // representation type names and profile names are appended and the colour is
                    // overwritten. They must be cleared here, or one element's values would carry
                    // into the next.
                    mRepresentationType = string.Empty;
                    mProfileDefName = string.Empty;
                    mCurrentColor = null;

                    bool elementIsAssembly = false;

                    // check if the element is part of an assembly
                    foreach (IfcRelAggregates ra in relAggregatesList)
                    {
                        // An element counts as an aggregation parent when any IfcRelAggregates
                        // names it as RelatingObject, matched by GlobalId text. The scan is linear
                        // for each element, so the cost grows with elements times aggregation
                        // relations.
                        if (ra.RelatingObject.GlobalId.Value == ifcElement.GlobalId.Value)
                        {
                            elementIsAssembly = true;
                            break;
                        }
                    }

                    // A null result means the element has no representation and is a parent.
                    // ConvertElement has then already registered it as an Assembly in
                    // mAssemblyMap, so nothing more is done here.
                    Entity entity = ConvertElement(ifcElement, elementIsAssembly);

                    // the entity is just an assembly definition to be filled later so it will be null at this stage
                    // the assemblies are filled later in this method
                    if (entity != null)
                    {
                        // The map is keyed by the element object. Adding the same element twice
                        // would throw, and the catch below would report it like any other
                        // conversion failure.
                        mElementMap.Add(ifcElement, entity);

                        mModel.AddEntity(entity);
 
 
                        // Properties declared on the element's own runtime type become the first
                        // attributes on the entity. AssignAttributeCollection never replaces an
                        // existing key, so these win over property-set values that later arrive
                        // with the same name and value type.
                        AttributeCollection atts = ConvertElementProperties(ifcElement);    // get esa element properties

                        AssignAttributeCollection(atts, ifcElement);// attach the esa properties
                    }
                }
                catch (Exception e)
                {
                    // A failure stops only this element: the exception text, type name and
                    // GlobalId go to mMessages and the loop continues. An element that throws
                    // after being added to the map and model stays there.
                    string msg = string.Format("Cannot convert {0} GlobalId=\"{1}\" with: {2}",
                        ifcElement.GetType().Name, ifcElement.GlobalId.Value, e.Message);

                    mMessages.Add(msg);
                }

                // update progress
                progressIncrement += step;

                // Progress advances even for failed elements, since the update is outside the try.
                // An event fires only when the whole-number percentage changes, so there is at
                // most one event per percentage point.
                if ((int)progressIncrement != currentProgress)
                {
                    currentProgress = (int)progressIncrement;

                    ReportProgress(currentProgress);
                }
            }

            ///*** read the ifc element assembly data and create bim assembly definition
            foreach (IfcElementAssembly eAssembly in elementAssemblyList)
            {
                // create the assembly
                Assembly entityAssembly = new Assembly(mModel);// this assembly has no geometry

                // Every IfcElementAssembly gets an Assembly here, whether or not anything
                // aggregates into it. The aggregation pass that follows needs this map filled
                // first.
                mModel.AddAssembly(entityAssembly);

                // add it to the map
                mAssemblyMap.Add(eAssembly, entityAssembly);

                // lets deal with the element property only for the time being
                entityAssembly.SetAttribute<string>("GlobalId", eAssembly.GlobalId.Value);
                // The instance id is derived from the GlobalId through ToGuid, the same route used
                // for entities, so assemblies and entities share one id scheme.
                entityAssembly.InstanceID = ToGuid(eAssembly.GlobalId.Value).ToString();

                // Name and Description are optional in the file, and each wraps its text twice,
                // hence .Value.Value once HasValue is checked.
                if (eAssembly.Name.HasValue)
                {
                    entityAssembly.SetAttribute<string>("Name", eAssembly.Name.Value.Value);
                }

                if (eAssembly.Description.HasValue)
                {
                    entityAssembly.SetAttribute<string>("Description", eAssembly.Description.Value.Value);
                }
            }

            ///*** handle element aggregation
            foreach (IfcRelAggregates relAggregates in relAggregatesList)
            {
                // The only type of aggregates currently considered are those between a parent object and a number of child objects.

                if (relAggregates.RelatingObject is IfcElement) // parent is an element
                {
                    // get the assembly representing each parent element
                    IfcElement parentElement = relAggregates.RelatingObject as IfcElement;

                    // Parents reach mAssemblyMap in two ways: as IfcElementAssembly in the
                    // assembly pass, or as representation-less parents in ConvertElement. A parent
                    // that was converted into an Entity with geometry is not in the map, so its
                    // children are not grouped.
                    if (mAssemblyMap.ContainsKey(parentElement))
                    {
                        Assembly eAssembly = mAssemblyMap[parentElement];

                        // include each child object in the assembly
                        foreach (IfcObject childObject in relAggregates.RelatedObjects)
                        {
                            if (childObject is IfcElement)
                            {
                                IfcElement childElement = childObject as IfcElement;

                                // Children that failed conversion or are themselves assemblies are
                                // not in mElementMap and are skipped without a message, so nested
                                // assemblies are not placed inside their parent assembly.
                                if (mElementMap.ContainsKey(childElement))
                                {
                                    Entity entity = mElementMap[childElement];

                                    eAssembly.AddEntity(entity);
                                }
                            }
                            else
                            {
                                // One message is added per non-element child, not one per
                                // relation.
                                mMessages.Add("IfcRelAggregates expected to contain elements");
                            }
                        }
                    }
                }
            }

            ///*** handle element contained in void
            Dictionary<IfcElement, string> elementsContainedInVoidMap = new Dictionary<IfcElement, string>();

            // Builds, for each host element, a comma-separated list of the GlobalIds of the
            // openings that void it.
            foreach (IfcRelVoidsElement relVoidElement in relVoidsElementList)
            {
                string s = null;

                // The first opening for a host stores its GlobalId, and each later one appends a
                // comma and its GlobalId. A wall voided first by an opening with GlobalId A and
                // then by B ends with "A,B", in relation order.
                if (elementsContainedInVoidMap.TryGetValue(relVoidElement.RelatingBuildingElement, out s))
                {
                    s += ",";

                    s += relVoidElement.RelatedOpeningElement.GlobalId.Value;

                    elementsContainedInVoidMap[relVoidElement.RelatingBuildingElement] = s;
                }
                else
                {
                    elementsContainedInVoidMap.Add(relVoidElement.RelatingBuildingElement, relVoidElement.RelatedOpeningElement.GlobalId.Value);
                }
            }

            if (elementsContainedInVoidMap.Count > 0)
            {
                // The VoidElements definition is created only when at least one void relation
                // exists, so models without openings get no such attribute definition.
                AttributeDefinition voidElementsAttDef = mModel.AddAttributeDefinition("VoidElements", typeof(string));

                foreach (IfcElement element in elementsContainedInVoidMap.Keys)
                {
                    Entity entity = null;

                    // Hosts that were not converted into entities, such as assemblies or elements
                    // whose conversion failed, are skipped without a message.
                    if (mElementMap.TryGetValue(element, out entity))
                    {
                        entity.Attributes.Add(voidElementsAttDef, elementsContainedInVoidMap[element]);
                    }
                }
            }

            ///*** handle elements filling opening
            Dictionary<IfcOpeningElement, string> openingElementsFilledByMap = new Dictionary<IfcOpeningElement, string>();

            // Works the same way as the void pass, but is keyed by the opening and lists the
            // GlobalIds of the elements that fill it, such as a door in an opening.
            foreach (IfcRelFillsElement relFillElement in relFillsElementList)
            {
                string s = null;

                if (openingElementsFilledByMap.TryGetValue(relFillElement.RelatingOpeningElement, out s))
                {
                    s += ",";

                    s += relFillElement.RelatedBuildingElement.GlobalId.Value;

                    openingElementsFilledByMap[relFillElement.RelatingOpeningElement] = s;
                }
                else
                {
                    openingElementsFilledByMap.Add(relFillElement.RelatingOpeningElement, relFillElement.RelatedBuildingElement.GlobalId.Value);
                }
            }

            if (openingElementsFilledByMap.Count > 0)
            {
                // As with voids, the FillElements definition exists only if some fill relation was
                // read, and an opening receives it only when the opening itself was converted into
                // an entity.
                AttributeDefinition fillElementsAttDef = mModel.AddAttributeDefinition("FillElements", typeof(string));

                foreach (IfcOpeningElement openingElement in openingElementsFilledByMap.Keys)
                {
                    Entity entity = null;

                    // Openings that did not convert into an entity are skipped, as in the void pass.
                    if (mElementMap.TryGetValue(openingElement, out entity))
                    {
                        entity.Attributes.Add(fillElementsAttDef, openingElementsFilledByMap[openingElement]);
                    }
                }
            }


            ///*** assign other properties and  material to elements
            foreach (IfcRelationship relationship in relationshipList)
            {
                // This pass runs after all entities and assemblies are mapped, because
                // AssignAttributeCollection writes only to objects already in mElementMap or
                // mAssemblyMap. Each relationship has its own try, so a failing property set,
                // material or type relation is reported and the rest continue.
                try
                {
                    AttributeCollection atts = null;                

                    //*** deal with property
                    if (relationship is IfcRelDefinesByProperties)
                    {
                        IfcRelDefinesByProperties rdbp = relationship as IfcRelDefinesByProperties;

                        if (rdbp.RelatedObjects == null)
                        {
                            throw new Exception(string.Format("IfcRelDefinesByProperties #{0} with no related objects", rdbp.Number));
                        }

                        // Any unsupported property or quantity inside the definition throws before
                        // anything is assigned. The whole set is then lost for all its related
                        // objects rather than partly applied.
                        atts = ConvertRelDefinesByProperties(rdbp);                     // get those properties

                        // RelatedObjects is passed as the params array; objects that are neither
                        // mapped entities nor mapped assemblies are ignored there.
                        AssignAttributeCollection(atts, (rdbp.RelatedObjects));         // assign them to the right object
                    }
                    //*** deal with material
                    else if (relationship is IfcRelAssociatesMaterial)
                    {
                        IfcRelAssociatesMaterial ram = relationship as IfcRelAssociatesMaterial;

                        if (ram.RelatedObjects == null)
                        {
                            throw new Exception(string.Format("IfcRelAssociatesMaterial #{0} with no related objects", ram.Number));
                        }

                        // Material data becomes named attributes (Material, MaterialN,
                        // MaterialLayerN and MaterialLayerThicknessN) on every related object.
                        atts = ConvertRelAssociatesMaterial(ram);                       // get the material data

                        AssignAttributeCollection(atts, (ram.RelatedObjects));          // assign them to the right object
                    }
                    //*** deal with types
                    else if (relationship is IfcRelDefinesByType)
                    {
                        // Type relations are only checked for related objects here; no attribute
                        // from the type is assigned.
                        IfcRelDefinesByType rdbt = relationship as IfcRelDefinesByType;

                        if (rdbt.RelatedObjects == null)
                        {
                            throw new Exception(string.Format("IfcRelDefinesByType #{0} with no related objects", rdbt.Number));
                        }
                    }
                }
                catch (Exception e)
                {
                    string msg = string.Format("Cannot convert {0}, entity number {1}, with: {2}",
                        relationship.GetType().Name, relationship.Number, e.Message);

                    mMessages.Add(msg);
                }
            }

            ///*** assign elementCount values
            elementCount = elementList.Count;
        }

        private void ReportProgress(int progressValue)
        {
            // The event is raised only when there is a subscriber; the percentage goes in
            // ProgressPercentage and the user state is null.
            if (ProgressEvent != null)
            {
                ProgressEvent(this, new ProgressChangedEventArgs(progressValue, null));
            }
        }

        /// <summary>
        /// Convert IFC element properties to an AttributeCollection
        /// </summary>
        /// <param name="element"></param>
        /// <returns></returns>
        private AttributeCollection ConvertElementProperties(IfcElement element)
        {
            AttributeCollection result = new AttributeCollection();

            // Reads the element through reflection over the public properties of its runtime type.
            System.Type elementType = element.GetType();

            System.Reflection.PropertyInfo[] infos = elementType.GetProperties();

            object obj;

            foreach (System.Reflection.PropertyInfo info in infos)
            {
                // Only properties declared on the most derived type itself are kept, so properties
                // inherited from base classes are not read here; ConvertElement sets the
                // identifying ones separately.
                if (info.DeclaringType == elementType)
                {
                    obj = info.GetValue(element, null);
                    
                    if (obj != null)
                    {
                        // Enum values are stored as their member name string.
                        if (obj.GetType().IsEnum)
                        {
                            obj = obj.ToString();
                        }
                        else if (obj is IfcValue)
                        {
                            // IfcValue wrappers are unwrapped through ConvertValue. A value type
                            // it does not handle yields null, which AddAttributeToCollection then
                            // ignores. Any other non-null object is stored as it is.
                            obj = ConvertValue(obj as IfcValue);
                        }
                        
                        // The attribute name is the .NET property name, and the value's runtime
                        // type selects the definition.
                        AddAttributeToCollection(info.Name, obj, result);
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Setup the program based on the project definition data
        /// </summary>
        /// <param name="project"></param>
        private void SetProjectProperties(IfcProject project)
        {
            IfcUnitEnum unitType;
            double conversion;

            // Each unit starts as USERDEFINED with factor 1, so nothing carries over from the
            // previous unit.
            foreach (IfcUnit unit in project.UnitsInContext.Units)
            {
                unitType = IfcUnitEnum.USERDEFINED;
                conversion = 1;

                // SI and conversion-based units are resolved into a kind and a factor, derived and
                // monetary units are skipped, and any other unit kind throws.
                if (unit is IfcSIUnit || unit is IfcConversionBasedUnit)
                {
                    GetUnitConversion(unit, ref unitType, ref conversion);

                    // Only five unit kinds update a factor. The other listed kinds are recognised
                    // and ignored, and a kind not listed at all throws NotImplementedException.
                    switch (unitType)
                    {
                        case IfcUnitEnum.ELECTRICCURRENTUNIT:
                        case IfcUnitEnum.ELECTRICRESISTANCEUNIT:
                        case IfcUnitEnum.ELECTRICVOLTAGEUNIT:
                        case IfcUnitEnum.FORCEUNIT:
                        case IfcUnitEnum.FREQUENCYUNIT:
                        case IfcUnitEnum.ILLUMINANCEUNIT:
                        case IfcUnitEnum.LUMINOUSFLUXUNIT:
                        case IfcUnitEnum.LUMINOUSINTENSITYUNIT:
                        case IfcUnitEnum.POWERUNIT:
                        case IfcUnitEnum.PRESSUREUNIT:
                        case IfcUnitEnum.SOLIDANGLEUNIT:
                        case IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT:
                        case IfcUnitEnum.TIMEUNIT:
                            break;

                        case IfcUnitEnum.LENGTHUNIT:
                            // mLengthFactor converts file lengths to millimetres, since a metre
                            // gives 1000. ConvertLengthMeasure and every coordinate conversion use
                            // it.
                            mLengthFactor = conversion;
                            break;

                        case IfcUnitEnum.AREAUNIT:
                            mAreaFactor = conversion;
                            break;

                        case IfcUnitEnum.VOLUMEUNIT:
                            mVolumeFactor = conversion;
                            break;

                        case IfcUnitEnum.PLANEANGLEUNIT:
                            mPlaneAngleFactor = conversion;
                            break;

                        case IfcUnitEnum.MASSUNIT:
                            mMassFactor = conversion;
                            break;

                        default:
                            throw new NotImplementedException();
                    }
                }
                else if (!(unit is IfcDerivedUnit || unit is IfcMonetaryUnit))
                {
                    // Only derived and monetary units pass without a factor; a context-dependent
                    // unit, for example, ends here and stops the import.
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Fill a StruWalker unit used to store geometry from an IfcUnit
        /// </summary>
        /// <param name="unit">IfcUnit</param>
        /// <param name="unitEnum">IfcUnitEnum</param>
        /// <param name="factor">a factor to convert unit to StruWalker units</param>
        private void GetUnitConversion(IfcUnit unit, ref IfcUnitEnum unitEnum, ref double factor)
        {
            // Returns its result through the ref parameters: unitEnum gets the IFC unit kind, and
            // factor the multiplier to internal units (millimetres, square and cubic millimetres,
            // degrees, kilograms). Other supported SI units get 1.
            if (unit is IfcSIUnit)
            {
                IfcSIUnit ifcSIUnit = unit as IfcSIUnit;

                // A non-null Dimensions attribute throws, so only SI units without explicit
                // dimensions are read.
                if (ifcSIUnit.Dimensions != null)// dimensions are optional 
                {
                    throw new NotImplementedException();
                }

                unitEnum = ifcSIUnit.UnitType;

                // Each branch pairs a unit kind with its SI name. A mismatched pair, such as a
                // length unit named SQUARE_METRE, falls to the final else and throws.
                if (ifcSIUnit.UnitType == IfcUnitEnum.LENGTHUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.METRE)
                {
                    // A metre is 1000 millimetres, and a prefix then replaces that factor: MILLI
                    // gives 1 and CENTI 10. So 2.5 in metres becomes 2500, and 250 in centimetres
                    // also becomes 2500. Any other prefix, such as KILO, throws.
                    factor = 1000;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1;
                        }
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 10;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.AREAUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.SQUARE_METRE)
                {
                    // A square metre is 1e6 square millimetres. With CENTI the factor is 100, the
                    // square millimetres in one square centimetre, and with MILLI it is 1.
                    factor = 1e6;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1;
                        }
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 100;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.VOLUMEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.CUBIC_METRE)
                {
                    // A cubic metre is 1e9 cubic millimetres. CENTI gives 1000 and MILLI gives 1,
                    // so 0.5 cubic metres becomes 5e8.
                    factor = 1e9;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1;
                        }
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 1000;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.PLANEANGLEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.RADIAN)
                {
                    // Radians are turned into degrees, so angles are held in degrees internally: a
                    // file angle of 1.5708 becomes about 90. Prefixed radians throw.
                    factor = 57.29577951308232; // degrees per radian

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.TIMEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.SECOND)
                {
                    // Time and the physical units that follow keep factor 1 and accept no prefix;
                    // SetProjectProperties does not store their factors.
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICCURRENTUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.AMPERE)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICVOLTAGEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.VOLT)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICRESISTANCEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.OHM)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.POWERUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.WATT)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.MASSUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.GRAM)
                {
                    // Grams give 1e-3, so masses are held in kilograms. The KILO prefix gives 1,
                    // and any other prefix throws.
                    factor = 1e-3;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.KILO)
                        {
                            factor = 1;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.SOLIDANGLEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.STERADIAN)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.DEGREE_CELSIUS)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.PRESSUREUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.PASCAL)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.LUMINOUSFLUXUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.LUMEN)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ILLUMINANCEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.LUX)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.FREQUENCYUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.HERTZ)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.LUMINOUSINTENSITYUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.CANDELA)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (ifcSIUnit.UnitType == IfcUnitEnum.FORCEUNIT &&
                    ifcSIUnit.Name == IfcSIUnitName.NEWTON)
                {
                    factor = 1;

                    if (ifcSIUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else
                {
                    // An SI unit whose kind and name match none of the pairs above throws
                    // NotImplementedException.
                    throw new NotImplementedException();
                }
            }
            else if (unit is IfcConversionBasedUnit)
            {
                // A conversion-based unit, such as a foot or a degree, is a number times another
                // unit.
                IfcConversionBasedUnit cbu = unit as IfcConversionBasedUnit;

                double conversion = 1;
                IfcUnitEnum unitType = IfcUnitEnum.USERDEFINED;

                // The base unit is resolved recursively into conversion. Its own unit kind lands
                // in a local and is discarded, because the kind comes from the conversion-based
                // unit itself.
                GetUnitConversion(cbu.ConversionFactor.UnitComponent, ref unitType, ref conversion);

                unitEnum = cbu.UnitType;

                if (cbu.ConversionFactor.ValueComponent is IfcRatioMeasure)
                {
                    IfcRatioMeasure m = (IfcRatioMeasure)cbu.ConversionFactor.ValueComponent;
                    // The factor is the base factor times the stated number. A foot defined as
                    // 0.3048 metre gives 1000 × 0.3048 = 304.8 millimetres per foot. A degree
                    // defined as 0.0174533 radian gives 57.2958 × 0.0174533 ≈ 1, so degree values
                    // pass through unchanged.
                    factor = conversion * m.Value;
                }
                else if (cbu.ConversionFactor.ValueComponent is IfcReal)
                {
                    IfcReal m = (IfcReal)cbu.ConversionFactor.ValueComponent;
                    factor = conversion * m.Value;
                }
                else if (cbu.ConversionFactor.ValueComponent is IfcPlaneAngleMeasure)
                {
                    IfcPlaneAngleMeasure m = (IfcPlaneAngleMeasure)cbu.ConversionFactor.ValueComponent;
                    factor = conversion * m.Value;
                }
                else if (cbu.ConversionFactor.ValueComponent is IfcLengthMeasure)
                {
                    IfcLengthMeasure m = (IfcLengthMeasure)cbu.ConversionFactor.ValueComponent;
                    factor = conversion * m.Value;
                }
                else if (cbu.ConversionFactor.ValueComponent is IfcForceMeasure)
                {
                    IfcForceMeasure m = (IfcForceMeasure)cbu.ConversionFactor.ValueComponent;
                    factor = conversion * m.Value;
                }
                else if (cbu.ConversionFactor.ValueComponent is IfcPressureMeasure)
                {
                    IfcPressureMeasure m = (IfcPressureMeasure)cbu.ConversionFactor.ValueComponent;
                    factor = conversion * m.Value;
                }
                else
                {
                    // A value component of any other measure type throws.
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Assign an AttributeCollection to an IfcObject by reference, element, assembly or relationship. The IfcObject must already be mapped. 
        /// </summary>
        /// <param name="atts">AttributeCollection containing attribute definitions and associated values</param>
        /// <param name="objects">An array of IfcObject.</param>
        private void AssignAttributeCollection(AttributeCollection atts, params IfcRoot[] objects)
        {
            // A null collection makes this a no-op.
            if (atts != null)
            {
                Entity entity = null;

                Assembly assembly = null;

                foreach (IfcRoot ifcRoot in objects)
                {
                    //*** deal with the IfcElement
                    if (ifcRoot is IfcElement && mElementMap.ContainsKey(ifcRoot as IfcElement))
                    {
                        // An element found in both maps is treated only as an entity, because the
                        // entity test comes first; elements in neither map are skipped.
                        entity = mElementMap[ifcRoot as IfcElement];

                        //*** assign the esa attributes
                        #region add the attributes one by one
                        foreach (KeyValuePair<AttributeDefinition, object> kvp in atts)
                        {
                            // A key already present keeps its value; the incoming value is read
                            // but not written. So for each definition the first collection
                            // assigned to an object wins. The order of assignment decides: element
                            // properties first, then relationships in file order.
                            if (entity.Attributes.ContainsKey(kvp.Key))
                            {
                                // ignore existing attributes (units are already uniform!)
                                object oldObj = entity.Attributes[kvp.Key];
                            }
                            else
                            {
                                entity.Attributes.Add(kvp.Key, kvp.Value);
                            }
                        }
                        #endregion
                    }
                    //*** deal with the IfcElementAssembly
                    else if (ifcRoot is IfcElement && mAssemblyMap.ContainsKey(ifcRoot as IfcElement))
                    {
                        // Assemblies follow the same first-value-wins rule as entities.
                        assembly = mAssemblyMap[ifcRoot as IfcElement];

                        foreach (KeyValuePair<AttributeDefinition, object> kvp in atts)
                        {
                            if (assembly.Attributes.ContainsKey(kvp.Key))
                            {
                                // ignore existing attributes (units are already uniform!)
                                object oldObj = assembly.Attributes[kvp.Key];
                            }
                            else
                            {
                                assembly.Attributes.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Convert IfcRelAssociatesMaterial to AttributeCollection and corresponding value.
        /// </summary>
        /// <param name="ram">IfcRelAssociatesMaterial</param>
        /// <returns>The attribute collection.</returns>
        private AttributeCollection ConvertRelAssociatesMaterial(IfcRelAssociatesMaterial ram)
        {
            AttributeCollection result = new AttributeCollection();

            // A single material gives one attribute named Material holding its name.
            if (ram.RelatingMaterial is IfcMaterial)
            {
                IfcMaterial material = ram.RelatingMaterial as IfcMaterial;

                AddAttributeToCollection("Material", material.Name.Value, result);
            }
            else if (ram.RelatingMaterial is IfcMaterialList)
            {
                IfcMaterialList materialList = ram.RelatingMaterial as IfcMaterialList;

                // A material list gives Material0, Material1 and so on, by list index.
                for (int i = 0; i < materialList.Materials.Length; i++)
                {
                    IfcMaterial material = materialList.Materials[i];

                    AddAttributeToCollection("Material" + i, material.Name.Value, result);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSetUsage)
            {
                IfcMaterialLayerSetUsage materialSetUsage = ram.RelatingMaterial as IfcMaterialLayerSetUsage;

                // For a layer-set usage, each layer i gives MaterialLayer{i} with the material
                // name when the layer has a material, and always gives MaterialLayerThickness{i}.
                // Names and thicknesses therefore line up by index even when a name is missing.
                for (int i = 0; i < materialSetUsage.ForLayerSet.MaterialLayers.Length; i++)
                {
                    IfcMaterialLayer materialLayer = materialSetUsage.ForLayerSet.MaterialLayers[i];

                    if (materialLayer.Material != null)
                    {
                        AddAttributeToCollection("MaterialLayer" + i, materialLayer.Material.Name.Value, result);
                    }

                    // The thickness goes through the length factor, so a 0.2 metre layer is stored
                    // as a Length of 200.
                    TALLENEX.Shared.Utility.Length h = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(materialLayer.LayerThickness.Value);

                    AddAttributeToCollection("MaterialLayerThickness" + i, h, result);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSet)
            {
                // A bare layer set is read the same way as a usage, without going through
                // ForLayerSet.
                IfcMaterialLayerSet materialSetUsage = ram.RelatingMaterial as IfcMaterialLayerSet;

                for (int i = 0; i < materialSetUsage.MaterialLayers.Length; i++)
                {
                    IfcMaterialLayer materialLayer = materialSetUsage.MaterialLayers[i];

                    if (materialLayer.Material != null)
                    {
                        AddAttributeToCollection("MaterialLayer" + i, materialLayer.Material.Name.Value, result);
                    }

                    TALLENEX.Shared.Utility.Length h = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(materialLayer.LayerThickness.Value);

                    AddAttributeToCollection("MaterialLayerThickness" + i, h, result);
                }
            }

            // Any other material select yields an empty collection, so nothing is assigned.
            return result;
        }

        /// <summary>
        /// Convert IfcRelDefinesByProperties to AttributeCollection and corresponding value.
        /// </summary>
        /// <param name="rdbp">IfcRelDefinesByProperties</param>
        /// <returns>The attribute collection.</returns>
        private AttributeCollection ConvertRelDefinesByProperties(IfcRelDefinesByProperties rdbp)
        {
            AttributeCollection result = null;

            // Property sets and element quantities are the only supported definitions; anything
            // else throws, and the relationship pass reports it.
            if (rdbp.RelatingPropertyDefinition is IfcPropertySet)
            {
                result = ConvertPropertySet(rdbp.RelatingPropertyDefinition as IfcPropertySet);
            }
            else if (rdbp.RelatingPropertyDefinition is IfcElementQuantity)
            {
                result = ConvertElementQuantity(rdbp.RelatingPropertyDefinition as IfcElementQuantity);
            }
            else
            {
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Convert IfcPhysicalQuantity to corresponding IFC data type.
        /// </summary>
        /// <param name="physicalQuantity">IfcPhysicalQuantity</param>
        /// <returns>A .NET object</returns>
        private object ConvertPhysicalQuantity(IfcPhysicalQuantity physicalQuantity)
        {
            object result = null;

            // Quantities become typed values in internal units: area, volume and mass through
            // their factors, and length through ConvertLengthMeasure. Count and time are returned
            // unscaled.
            if (physicalQuantity is IfcQuantityArea)
            {
                IfcQuantityArea qa = physicalQuantity as IfcQuantityArea;

                // With metres in the file, an area of 12.5 becomes 12.5 × 1e6 = 1.25e7 square
                // millimetres, cast to Area.
                TALLENEX.Shared.Utility.Area area = (TALLENEX.Shared.Utility.Area)(mAreaFactor * qa.AreaValue.Value);

                result = area;
            }
            else if (physicalQuantity is IfcQuantityCount)
            {
                IfcQuantityCount qc = physicalQuantity as IfcQuantityCount;

                result = qc.CountValue.Value;
            }
            else if (physicalQuantity is IfcQuantityLength)
            {
                IfcQuantityLength ql = physicalQuantity as IfcQuantityLength;
                
                TALLENEX.Shared.Utility.Length h = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ql.LengthValue);

                result = h;
            }
            else if (physicalQuantity is IfcQuantityTime)
            {
                IfcQuantityTime qt = physicalQuantity as IfcQuantityTime;

                result = qt.TimeValue.Value;
            }
            else if (physicalQuantity is IfcQuantityVolume)
            {
                IfcQuantityVolume qv = physicalQuantity as IfcQuantityVolume;

                TALLENEX.Shared.Utility.Volume volume = (TALLENEX.Shared.Utility.Volume)(mVolumeFactor * qv.VolumeValue.Value);

                result = volume;
            }
            else if (physicalQuantity is IfcQuantityWeight)
            {
                IfcQuantityWeight qw = physicalQuantity as IfcQuantityWeight;

                TALLENEX.Shared.Utility.Mass mass = (TALLENEX.Shared.Utility.Mass)(mMassFactor * qw.WeightValue.Value);

                result = mass;
            }
            else
            {
                // Any other simple quantity type throws, which loses the whole quantity set for
                // that relationship.
                throw new NotImplementedException();
            }

            return result;
        }

        /// <summary>
        /// Convert IfcElementQuantity to an AttributeCollection.
        /// </summary>
        /// <param name="elementQuantity">IfcElementQuantity</param>
        /// <returns>AttributeCollection</returns>
        private AttributeCollection ConvertElementQuantity(IfcElementQuantity elementQuantity)
        {
            AttributeCollection result = new AttributeCollection();

            foreach (IfcPhysicalQuantity physicalQuantity in elementQuantity.Quantities)
            {
                // A simple quantity becomes one attribute under its own name.
                if (physicalQuantity is IfcPhysicalSimpleQuantity)
                {
                    object obj = ConvertPhysicalQuantity(physicalQuantity);

                    if (obj != null)
                    {
                        AddAttributeToCollection(physicalQuantity.Name.Value, obj, result);
                    }
                }
                else if (physicalQuantity is IfcPhysicalComplexQuantity)
                {
                    // A complex quantity is flattened: each sub-quantity is stored under the
                    // complex quantity's name, not its own. A collection keeps one value per name
                    // and value type, so two lengths under one complex name keep only the first,
                    // while a length and an area are both kept.
                    IfcPhysicalComplexQuantity complex = physicalQuantity as IfcPhysicalComplexQuantity;

                    // for complex quantities we miss the FormulaType
                    foreach (IfcPhysicalQuantity quantity in complex.HasQuantities)
                    {
                        object obj = ConvertPhysicalQuantity(quantity);

                        if (obj != null)
                        {
                            AddAttributeToCollection(physicalQuantity.Name.Value, obj, result);
                        }
                    }
                }
            }

            return result;
        }

        /// <summary>
        /// Convert IfcMeasureValue - {area, count, length, number, time and volume}.
        /// </summary>
        /// <remarks>
        /// Quantities which can be inherently provided already in the IFC file with types.Measure types, represent primitive value types that only carry a value, and are wrapped for
        /// the the purpose of type identification in Part 21 Physical File encoding, and within a select type.
        /// </remarks>
        /// <param name="value">IfcMeasureValue</param>
        /// <returns>A .NET value.</returns>
        private object ConvertMeasureValue(IfcMeasureValue value)
        {
            // Measures whose kind has a project factor are scaled to internal units: volume, mass,
            // length and area are cast to the matching utility types, and plane angles are
            // returned in degrees. The rest return their raw number. An unmatched type returns
            // null, which callers treat as no value.
            if (value is IfcVolumeMeasure)
            {
                IfcVolumeMeasure measure = (IfcVolumeMeasure)value;

                TALLENEX.Shared.Utility.Volume result = (TALLENEX.Shared.Utility.Volume)(mVolumeFactor * measure.Value);

                return result;
            }
            else if (value is IfcTimeMeasure)
            {
                IfcTimeMeasure measure = (IfcTimeMeasure)value;

                return measure.Value;
            }
            else if (value is IfcThermodynamicTemperatureMeasure)
            {
                IfcThermodynamicTemperatureMeasure measure = (IfcThermodynamicTemperatureMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSolidAngleMeasure)
            {
                IfcSolidAngleMeasure measure = (IfcSolidAngleMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPositiveRatioMeasure)
            {
                IfcPositiveRatioMeasure measure = (IfcPositiveRatioMeasure)value;

                // Positive variants carry their number one level deeper, hence .Value.Value, while
                // the plain variants expose it directly.
                return measure.Value.Value;
            }
            else if (value is IfcRatioMeasure)
            {
                IfcRatioMeasure measure = (IfcRatioMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPositivePlaneAngleMeasure)
            {
                IfcPositivePlaneAngleMeasure measure = (IfcPositivePlaneAngleMeasure)value;

                // Plane angles become degrees, so 0.7854 in radians times 57.2958 gives 45.
                return mPlaneAngleFactor * measure.Value.Value;
            }
            else if (value is IfcPlaneAngleMeasure)
            {
                IfcPlaneAngleMeasure measure = (IfcPlaneAngleMeasure)value;

                return mPlaneAngleFactor * measure.Value;
            }
            else if (value is IfcParameterValue)
            {
                IfcParameterValue measure = (IfcParameterValue)value;

                return measure.Value;
            }
            else if (value is IfcNumericMeasure)
            {
                IfcNumericMeasure measure = (IfcNumericMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMassMeasure)
            {
                IfcMassMeasure measure = (IfcMassMeasure)value;

                TALLENEX.Shared.Utility.Mass result = (TALLENEX.Shared.Utility.Mass)(mMassFactor * measure.Value);

                return result;
            }
            else if (value is IfcPositiveLengthMeasure)
            {
                IfcPositiveLengthMeasure measure = (IfcPositiveLengthMeasure)value;

                TALLENEX.Shared.Utility.Length result = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(measure.Value);

                return result;
            }
            else if (value is IfcLengthMeasure)
            {
                IfcLengthMeasure measure = (IfcLengthMeasure)value;

                TALLENEX.Shared.Utility.Length result = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(measure);

                return result;
            }
            else if (value is IfcElectricCurrentMeasure)
            {
                IfcElectricCurrentMeasure measure = (IfcElectricCurrentMeasure)value;

                return measure.Value;
            }
            else if (value is IfcDescriptiveMeasure)
            {
                IfcDescriptiveMeasure measure = (IfcDescriptiveMeasure)value;

                return measure.Value;
            }
            else if (value is IfcCountMeasure)
            {
                IfcCountMeasure measure = (IfcCountMeasure)value;

                return measure.Value;
            }
            else if (value is IfcContextDependentMeasure)
            {
                IfcContextDependentMeasure measure = (IfcContextDependentMeasure)value;

                return measure.Value;
            }
            else if (value is IfcAreaMeasure)
            {
                IfcAreaMeasure measure = (IfcAreaMeasure)value;

                TALLENEX.Shared.Utility.Area result = (TALLENEX.Shared.Utility.Area)(mAreaFactor * measure.Value);

                return result;
            }
            else if (value is IfcAmountOfSubstanceMeasure)
            {
                IfcAmountOfSubstanceMeasure measure = (IfcAmountOfSubstanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLuminousIntensityMeasure)
            {
                IfcLuminousIntensityMeasure measure = (IfcLuminousIntensityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcNormalisedRatioMeasure)
            {
                IfcNormalisedRatioMeasure measure = (IfcNormalisedRatioMeasure)value;

                return measure.Value;
            }
            else if (value is IfcComplexNumber)
            {
                IfcComplexNumber measure = (IfcComplexNumber)value;

                return measure.Value;
            }

            return null;
        }

        /// <summary>
        /// Convert IfcSimpleValue - {integer, real, boolean, identifier, text, label and logical}.
        /// </summary>
        /// <remarks>
        /// A simple value is any value represented by one of the IfcSimpleValue types.
        /// These types are used where a primitive data type is required, although there defined as defined types,
        /// in order to indicate their semantic meaning within the context of building or construction.
        /// </remarks>
        /// <param name="value">IfcSimpleValue</param>
        /// <returns>A .NET value.</returns>
        private object ConvertSimpleValue(IfcSimpleValue value)
        {
            // Simple values return their wrapped number, flag or text unchanged; they carry no
            // unit, so no factor applies.
            if (value is IfcInteger)
            {
                IfcInteger t = (IfcInteger)value;

                return t.Value;
            }
            else if (value is IfcReal)
            {
                IfcReal t = (IfcReal)value;

                return t.Value;
            }
            else if (value is IfcBoolean)
            {
                IfcBoolean t = (IfcBoolean)value;

                return t.Value;
            }
            else if (value is IfcIdentifier)
            {
                IfcIdentifier t = (IfcIdentifier)value;

                return t.Value;
            }
            else if (value is IfcText)
            {
                IfcText t = (IfcText)value;

                return t.Value;
            }
            else if (value is IfcLabel)
            {
                IfcLabel t = (IfcLabel)value;

                return t.Value;
            }
            else if (value is IfcLogical)
            {
                IfcLogical t = (IfcLogical)value;

                // A logical maps to true only for TRUE; both FALSE and UNKNOWN give false.
                return t.Value == Logical.TRUE;
            }

            // An unmatched simple value returns null and is left out by the callers.
            return null;
        }

        /// <summary>
        /// Convert IfcDerivedMeasureValue - {...}.
        /// </summary>
        /// <remarks>
        /// A simple value is any value represented by one of the IfcSimpleValue types.
        /// These types are used where a primitive data type is required, although there defined as defined types,
        /// in order to indicate their semantic meaning within the context of building or construction.
        /// </remarks>
        /// <param name="value">IfcDerivedMeasureValue</param>
        /// <returns>A .NET value.</returns>
        private object ConvertDerivedMeasureValue(IfcDerivedMeasureValue value)
        {
            // Derived measures are returned as their raw numbers. None is scaled by the project
            // unit factors, so pressures and forces keep the units of the file.
            if (value is IfcVolumetricFlowRateMeasure)
            {
                IfcVolumetricFlowRateMeasure measure = (IfcVolumetricFlowRateMeasure)value;

                return measure.Value;
            }
            else if (value is IfcTimeStamp)
            {
                IfcTimeStamp measure = (IfcTimeStamp)value;

                return measure.Value;
            }
            else if (value is IfcThermalTransmittanceMeasure)
            {
                IfcThermalTransmittanceMeasure measure = (IfcThermalTransmittanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcThermalResistanceMeasure)
            {
                IfcThermalResistanceMeasure measure = (IfcThermalResistanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcThermalAdmittanceMeasure)
            {
                IfcThermalAdmittanceMeasure measure = (IfcThermalAdmittanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPressureMeasure)
            {
                IfcPressureMeasure measure = (IfcPressureMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPowerMeasure)
            {
                IfcPowerMeasure measure = (IfcPowerMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMassFlowRateMeasure)
            {
                IfcMassFlowRateMeasure measure = (IfcMassFlowRateMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMassDensityMeasure)
            {
                IfcMassDensityMeasure measure = (IfcMassDensityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLinearVelocityMeasure)
            {
                IfcLinearVelocityMeasure measure = (IfcLinearVelocityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcKinematicViscosityMeasure)
            {
                IfcKinematicViscosityMeasure measure = (IfcKinematicViscosityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcIntegerCountRateMeasure)
            {
                IfcIntegerCountRateMeasure measure = (IfcIntegerCountRateMeasure)value;

                return measure.Value;
            }
            else if (value is IfcHeatFluxDensityMeasure)
            {
                IfcHeatFluxDensityMeasure measure = (IfcHeatFluxDensityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcFrequencyMeasure)
            {
                IfcFrequencyMeasure measure = (IfcFrequencyMeasure)value;

                return measure.Value;
            }
            else if (value is IfcEnergyMeasure)
            {
                IfcEnergyMeasure measure = (IfcEnergyMeasure)value;

                return measure.Value;
            }
            else if (value is IfcElectricVoltageMeasure)
            {
                IfcElectricVoltageMeasure measure = (IfcElectricVoltageMeasure)value;

                return measure.Value;
            }
            else if (value is IfcDynamicViscosityMeasure)
            {
                IfcDynamicViscosityMeasure measure = (IfcDynamicViscosityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcCompoundPlaneAngleMeasure)
            {
                IfcCompoundPlaneAngleMeasure measure = (IfcCompoundPlaneAngleMeasure)value;

                return measure.Value;
            }
            else if (value is IfcAngularVelocityMeasure)
            {
                IfcAngularVelocityMeasure measure = (IfcAngularVelocityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcThermalConductivityMeasure )
            {
                IfcThermalConductivityMeasure measure = (IfcThermalConductivityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMolecularWeightMeasure)
            {
                IfcMolecularWeightMeasure measure = (IfcMolecularWeightMeasure)value;

                return measure.Value;
            }
            else if (value is IfcVaporPermeabilityMeasure )
            {
                IfcVaporPermeabilityMeasure measure = (IfcVaporPermeabilityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMoistureDiffusivityMeasure )
            {
                IfcMoistureDiffusivityMeasure measure = (IfcMoistureDiffusivityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcIsothermalMoistureCapacityMeasure )
            {
                IfcIsothermalMoistureCapacityMeasure measure = (IfcIsothermalMoistureCapacityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSpecificHeatCapacityMeasure)
            {
                IfcSpecificHeatCapacityMeasure measure = (IfcSpecificHeatCapacityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMonetaryMeasure)
            {
                IfcMonetaryMeasure measure = (IfcMonetaryMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMagneticFluxDensityMeasure)
            {
                IfcMagneticFluxDensityMeasure measure = (IfcMagneticFluxDensityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMagneticFluxMeasure)
            {
                IfcMagneticFluxMeasure measure = (IfcMagneticFluxMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLuminousFluxMeasure)
            {
                IfcLuminousFluxMeasure measure = (IfcLuminousFluxMeasure)value;

                return measure.Value;
            }
            else if (value is IfcForceMeasure)
            {
                IfcForceMeasure measure = (IfcForceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcInductanceMeasure)
            {
                IfcInductanceMeasure measure = (IfcInductanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcIlluminanceMeasure)
            {
                IfcIlluminanceMeasure measure = (IfcIlluminanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcElectricResistanceMeasure)
            {
                IfcElectricResistanceMeasure measure = (IfcElectricResistanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcElectricConductanceMeasure)
            {
                IfcElectricConductanceMeasure measure = (IfcElectricConductanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcElectricChargeMeasure)
            {
                IfcElectricChargeMeasure measure = (IfcElectricChargeMeasure)value;

                return measure.Value;
            }
            else if (value is IfcDoseEquivalentMeasure)
            {
                IfcDoseEquivalentMeasure measure = (IfcDoseEquivalentMeasure)value;

                return measure.Value;
            }
            else if (value is IfcElectricCapacitanceMeasure)
            {
                IfcElectricCapacitanceMeasure measure = (IfcElectricCapacitanceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcAbsorbedDoseMeasure)
            {
                IfcAbsorbedDoseMeasure measure = (IfcAbsorbedDoseMeasure)value;

                return measure.Value;
            }
            else if (value is IfcRadioActivityMeasure)
            {
                IfcRadioActivityMeasure measure = (IfcRadioActivityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcRotationalFrequencyMeasure )
            {
                IfcRotationalFrequencyMeasure measure = (IfcRotationalFrequencyMeasure)value;

                return measure.Value;
            }
            else if (value is IfcTorqueMeasure)
            {
                IfcTorqueMeasure measure = (IfcTorqueMeasure)value;

                return measure.Value;
            }
            else if (value is IfcAccelerationMeasure)
            {
                IfcAccelerationMeasure measure = (IfcAccelerationMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLinearForceMeasure )
            {
                IfcLinearForceMeasure measure = (IfcLinearForceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLinearStiffnessMeasure )
            {
                IfcLinearStiffnessMeasure measure = (IfcLinearStiffnessMeasure)value;

                return measure.Value;
            }
            else if (value is IfcModulusOfSubgradeReactionMeasure )
            {
                IfcModulusOfSubgradeReactionMeasure measure = (IfcModulusOfSubgradeReactionMeasure)value;

                return measure.Value;
            }
            else if (value is IfcModulusOfElasticityMeasure )
            {
                IfcModulusOfElasticityMeasure measure = (IfcModulusOfElasticityMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMomentOfInertiaMeasure)
            {
                IfcMomentOfInertiaMeasure measure = (IfcMomentOfInertiaMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPlanarForceMeasure)
            {
                IfcPlanarForceMeasure measure = (IfcPlanarForceMeasure)value;

                return measure.Value;
            }
            else if (value is IfcRotationalStiffnessMeasure)
            {
                IfcRotationalStiffnessMeasure measure = (IfcRotationalStiffnessMeasure)value;

                return measure.Value;
            }
            else if (value is IfcShearModulusMeasure)
            {
                IfcShearModulusMeasure measure = (IfcShearModulusMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLinearMomentMeasure)
            {
                IfcLinearMomentMeasure measure = (IfcLinearMomentMeasure)value;

                return measure.Value;
            }
            else if (value is IfcLuminousIntensityDistributionMeasure)
            {
                IfcLuminousIntensityDistributionMeasure measure = (IfcLuminousIntensityDistributionMeasure)value;

                return measure.Value;
            }
            else if (value is IfcCurvatureMeasure)
            {
                IfcCurvatureMeasure measure = (IfcCurvatureMeasure)value;

                return measure.Value;
            }
            else if (value is IfcMassPerLengthMeasure)
            {
                IfcMassPerLengthMeasure measure = (IfcMassPerLengthMeasure)value;

                return measure.Value;
            }
            else if (value is IfcModulusOfLinearSubgradeReactionMeasure)
            {
                IfcModulusOfLinearSubgradeReactionMeasure measure = (IfcModulusOfLinearSubgradeReactionMeasure)value;

                return measure.Value;
            }
            else if (value is IfcModulusOfRotationalSubgradeReactionMeasure)
            {
                IfcModulusOfRotationalSubgradeReactionMeasure measure = (IfcModulusOfRotationalSubgradeReactionMeasure)value;

                return measure.Value;
            }
            else if (value is IfcRotationalMassMeasure)
            {
                IfcRotationalMassMeasure measure = (IfcRotationalMassMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSectionalAreaIntegralMeasure)
            {
                IfcSectionalAreaIntegralMeasure measure = (IfcSectionalAreaIntegralMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSectionModulusMeasure)
            {
                IfcSectionModulusMeasure measure = (IfcSectionModulusMeasure)value;

                return measure.Value;
            }
            else if (value is IfcTemperatureGradientMeasure)
            {
                IfcTemperatureGradientMeasure measure = (IfcTemperatureGradientMeasure)value;

                return measure.Value;
            }
            else if (value is IfcThermalExpansionCoefficientMeasure)
            {
                IfcThermalExpansionCoefficientMeasure measure = (IfcThermalExpansionCoefficientMeasure)value;

                return measure.Value;
            }
            else if (value is IfcWarpingConstantMeasure)
            {
                IfcWarpingConstantMeasure measure = (IfcWarpingConstantMeasure)value;

                return measure.Value;
            }
            else if (value is IfcWarpingMomentMeasure)
            {
                IfcWarpingMomentMeasure measure = (IfcWarpingMomentMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSoundPowerMeasure)
            {
                IfcSoundPowerMeasure measure = (IfcSoundPowerMeasure)value;

                return measure.Value;
            }
            else if (value is IfcSoundPressureMeasure)
            {
                IfcSoundPressureMeasure measure = (IfcSoundPressureMeasure)value;

                return measure.Value;
            }
            else if (value is IfcHeatingValueMeasure)
            {
                IfcHeatingValueMeasure measure = (IfcHeatingValueMeasure)value;

                return measure.Value;
            }
            else if (value is IfcPHMeasure)
            {
                IfcPHMeasure measure = (IfcPHMeasure)value;

                return measure.Value;
            }
            else if (value is IfcIonConcentrationMeasure )
            {
                IfcIonConcentrationMeasure measure = (IfcIonConcentrationMeasure)value;

                return measure.Value;
            }
            
            // Any other derived measure returns null.
            return null;
        }

        private object ConvertValue(IfcValue value)
        {
            // The three IfcValue groups are tested in turn, and a value outside them returns null.
            if (value is IfcMeasureValue)
            {
                return ConvertMeasureValue(value as IfcMeasureValue);
            }
            else if (value is IfcSimpleValue)
            {
                return ConvertSimpleValue(value as IfcSimpleValue);
            }
            else if (value is IfcDerivedMeasureValue)
            {
                return ConvertDerivedMeasureValue(value as IfcDerivedMeasureValue);
            }

            return null;
        }

        /// <summary>
        /// Convert IfcPropertySingleValue to a .NET value.
        /// </summary>
        /// <param name="psv">IfcPropertySingleValue</param>
        /// <returns>A .NET value</returns>
        private object ConvertPropertySingleValue(IfcPropertySingleValue psv)
        {
            // Only the nominal value is read; any unit given on the property is not consulted.
            return ConvertValue(psv.NominalValue);
        }

        /// <summary>
        /// Convert IfcProperty to an AttributeCollection.
        /// </summary>
        /// <param name="property">IfcProperty</param>
        /// <param name="atts">AttributeCollection</param>
        private void ConvertProperty(IfcProperty property, AttributeCollection atts)
        {
            if (property is IfcPropertySingleValue) // just one propery set
            {
                // A single value that converts to null adds nothing.
                object obj = ConvertPropertySingleValue(property as IfcPropertySingleValue);  // can this output be null?

                if (obj != null)
                {
                    AddAttributeToCollection(property.Name.Value, obj, atts);
                }
            }
            else if (property is IfcPropertyEnumeratedValue) // note: IfcValue[] EnumerationValues contains multiple values
            {
                IfcPropertyEnumeratedValue pev = property as IfcPropertyEnumeratedValue;

                string val = string.Empty;

                // Enumerated values are concatenated with no separator, so values "RED" and
                // "GREEN" give "REDGREEN". Null entries are skipped, and an empty result adds
                // nothing.
                foreach (IfcValue v in pev.EnumerationValues)
                {
                    if (v != null)
                    {
                        object obj = ConvertValue(v);

                        val += obj.ToString();
                    }
                }

                if (val != string.Empty)
                {
                    AddAttributeToCollection(property.Name.Value, val, atts);
                }
            }
            else if (property is IfcComplexProperty)
            {
                IfcComplexProperty complexProperty = property as IfcComplexProperty;

                // Sub-properties of a complex property are added flat to the same collection under
                // their own names, recursively for nested complex properties.
                foreach (IfcProperty subProp in complexProperty.HasProperties)
                {
                    ConvertProperty(subProp, atts);
                }
            }
            else if (property is IfcPropertyReferenceValue)
            {
                object obj = string.Empty;

                IfcPropertyReferenceValue propReference = (IfcPropertyReferenceValue)property;

                // Only material references are read, stored as the material name; any other
                // referenced type throws.
                if (propReference.PropertyReference is IfcMaterial)
                {
                    IfcMaterial material = (IfcMaterial)propReference.PropertyReference;

                    obj = material.Name.Value;
                }
                else
                {
                    string s = string.Format("Not yet implemented {0} in ConvertProperty", propReference.PropertyReference.GetType().Name);

                    throw new NotImplementedException(s);
                }

                AddAttributeToCollection(property.Name.Value, obj, atts);
            }
            else
            {
                // Other property kinds, such as bounded, list or table values, throw
                // NotImplementedException, which loses the enclosing property set in the
                // relationship pass.
                string s = string.Format("Not yet implemented {0} in ConvertProperty", property.GetType().Name);

                throw new NotImplementedException(s);
            }
        }

        
        /// <summary>
        /// Convert IfcPropertySet to AttributeCollection and corresponding value.
        /// </summary>
        /// <param name="ps">IfcPropertySet</param>
        /// <returns>The attribute collection.</returns>
        private AttributeCollection ConvertPropertySet(IfcPropertySet ps)
        {
            AttributeCollection result = new AttributeCollection();

            // Properties are converted in file order into one collection. AddAttributeToCollection
            // keeps the first value per definition, so a repeated name with the same value type
            // keeps its first value.
            foreach (IfcProperty p in ps.HasProperties)
            {
                ConvertProperty(p, result);
            }

            return result;
        }

        /// <summary>
        /// Add a specified name and value to an AttributeCollection here referenced by attribCollection.
        /// </summary>
        /// <param name="name">The attribute name</param>
        /// <param name="value">A .NET value</param>
        /// <param name="attribCollection">AttributeCollection</param>
        private void AddAttributeToCollection(string name, object value, AttributeCollection attribCollection)
        {
            // Null values are dropped here, so callers may pass unconverted results straight in.
            if (value != null)
            {
                Type valueType = value.GetType();

                // try to find the same attribute as attDef
                string s = name + valueType;// I use 'Name' to differentiate attributes

                // Definitions are looked up model-wide by name plus the value's full .NET type
                // name, so "Width" with a double looks for "WidthSystem.Double". The same name
                // with a string value uses a different definition.
                AttributeDefinition def = mModel.GetAttributeDefinition(s);

                // if not we have to create on, this could be a rubbish one
                if (def == null)
                {
                    // A new user definition is created with the plain name for display, and its
                    // Key is set to the combined text so the next lookup finds it.
                    def = mModel.AddUserAttributeDefinition(name, valueType);

                    def.Key = s;
                }

                // now only add if it is not already there
                if (!attribCollection.ContainsKey(def))
                {
                    // Within one collection the first value per definition is kept and later ones
                    // are dropped.
                    attribCollection.Add(def, value);
                }
            }
        }

        /// <summary>
        /// Convert IfcAxis2Placement to TALLENEX.Shared.Geometry.CoordinateSystem.
        /// </summary>
        /// <param name="a2p">IfcAxis2Placement {IfcAxis2Placement2D, IfcAxis2Placement3D}</param>
        /// <returns>TALLENEX.Shared.Geometry.CoordinateSystem</returns>
        private TALLENEX.Shared.Geometry.CoordinateSystem ConvertAxis2Placement(IfcAxis2Placement a2p)
        {
            // A 3D placement yields a full frame, and the 2D one below yields a frame in the XY
            // plane.
            if (a2p is IfcAxis2Placement3D)
            {
                IfcAxis2Placement3D a2p3D = a2p as IfcAxis2Placement3D;

                TALLENEX.Shared.Geometry.CoordinateSystem cs = new TALLENEX.Shared.Geometry.CoordinateSystem();

                if (a2p3D.Location != null)
                {
                    // Without a Location, the origin keeps the default of a new CoordinateSystem.
                    cs.Origin = ConvertCartesianPoint3(a2p3D.Location);
                }

                if (a2p3D.Axis != null && a2p3D.RefDirection != null)
                {
                    // this is needed in cases where the IfcDirection are not normalized
                    cs.AxisZ = ConvertDirection(a2p3D.Axis);
                    cs.AxisX = ConvertDirection(a2p3D.RefDirection);
                    // The axes are rebuilt orthonormal from Axis and RefDirection: Y is the vector
                    // product Z × X, then X is recomputed as Y × Z, so a RefDirection not
                    // perpendicular to Axis is projected into the plane normal to it. For Axis
                    // (0,0,1) and RefDirection (1,0,1), Y comes out (0,1,0) and X (1,0,0). If only
                    // one of the two directions is given, the default axes are kept.
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                    cs.AxisX = (cs.AxisY * cs.AxisZ).GetNormalizedCopy();
                }

                return cs;
            }
            else if (a2p is IfcAxis2Placement2D)
            {
                // 2D placements fix Z to the world Z axis and take X from RefDirection; Y is Z × X
                // normalised. X itself comes from a 2D direction, which ConvertDirection does not
                // normalise.
                IfcAxis2Placement2D a2p2D = a2p as IfcAxis2Placement2D;

                TALLENEX.Shared.Geometry.CoordinateSystem cs = new TALLENEX.Shared.Geometry.CoordinateSystem();

                if (a2p2D.Location != null)
                {
                    cs.Origin = ConvertCartesianPoint3(a2p2D.Location);
                }

                if (a2p2D.RefDirection != null)
                {
                    cs.AxisZ = Vector3.ZAxis;
                    cs.AxisX = ConvertDirection(a2p2D.RefDirection);
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                }

                return cs;
            }

            // Any other placement type returns null.
            return null;
        }

        /// <summary>
        /// Convert IfcDirection to StruWalker 3 element vector.
        /// </summary>
        /// <param name="dir">IfcDirection</param>
        /// <returns></returns>
        private Vector3 ConvertDirection(IfcDirection dir)
        {
            // Three ratios are normalised, so (3,4,0) becomes (0.6,0.8,0). Two ratios become a
            // vector with z = 0 and are not normalised, so (3,4) stays (3,4,0). Any other count
            // throws.
            switch (dir.DirectionRatios.Length)
            {
                case 3:
                    Vector3 v = new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], dir.DirectionRatios[2]);

                    v = v.GetNormalizedCopy();

                    return v;

                case 2:
                    return new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], 0);

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Convert IfcObjectPlacement to TALLENEX.Shared.Geometry.CoordinateSystem.
        /// </summary>
        /// <param name="op">IfcObjectPlacement</param>
        /// <returns>TALLENEX.Shared.Geometry.CoordinateSystem</returns>
        private TALLENEX.Shared.Geometry.CoordinateSystem ConvertObjectPlacement(IfcObjectPlacement op)
        {
            // Local placements form a chain through PlacementRelTo; the parent chain is resolved
            // first, recursively, up to the placement with no parent.
            if (op is IfcLocalPlacement)
            {
                IfcLocalPlacement localPlacement = op as IfcLocalPlacement;

                // A missing PlacementRelTo, or a parent that is not a local placement, yields
                // null, and the relative placement is then taken as global.
                TALLENEX.Shared.Geometry.CoordinateSystem parent = ConvertObjectPlacement(localPlacement.PlacementRelTo);
                
                TALLENEX.Shared.Geometry.CoordinateSystem result = ConvertAxis2Placement(localPlacement.RelativePlacement);

                // parent is non-global, so adjust child position and orientation
                if (parent == null)
                {
                    return result;
                }
                else
                {
                    TALLENEX.Shared.Geometry.CoordinateSystem cs = new TALLENEX.Shared.Geometry.CoordinateSystem();

                    // The child origin is mapped through the parent's position, and its axes
                    // through the parent's rotation. A parent at (1000,0,0) with world axes and a
                    // child origin of (0,500,0) give a global origin of (1000,500,0).
                    cs.Origin = parent.PositionLocalToGlobal(result.Origin);
                    cs.AxisX = parent.VectorLocalToGlobal(result.AxisX);
                    cs.AxisY = parent.VectorLocalToGlobal(result.AxisY);
                    cs.AxisZ = parent.VectorLocalToGlobal(result.AxisZ);

                    return cs;
                }
            }

            // Placements other than IfcLocalPlacement return null.
            return null;
        }

        /// <summary>
        /// Determine which FaceBound in which order should be used in the conversion.
        /// </summary>
        /// <param name="fba">Array of IfcFaceBound</param>
        /// <param name="calcOuter">If we need to calculate which is the outer loop</param>
        /// <returns>An ordered list of FaceBounds</returns>
        private List<IfcFaceBound> CollectFaceBounds(IfcFaceBound[] fba, out bool calcOuter)
        {
            // Outer bounds come first, then all others, each group keeping its file order.
            // ConvertFace therefore builds the outer loop as loop 0 and takes the face plane from
            // it.
            List<IfcFaceBound> faceBoundList = new List<IfcFaceBound>();
            
            // the outer bound should come first
            foreach (IfcFaceBound bne in fba)
            {
                if (bne is IfcFaceOuterBound)
                {
                    faceBoundList.Add(bne);
                }
            }
            
            // calcOuter is set to true on every call.
            calcOuter = true;
                
            // loop through again and add remaining
            foreach (IfcFaceBound bne in fba)
            {
                if (!(bne is IfcFaceOuterBound))
                {
                    faceBoundList.Add(bne);
                }
            }
              
            return faceBoundList;
        }

        /// <summary>
        /// Convert IfcCartesianPoint to a 2d vector
        /// </summary>
        /// <param name="cp">IfcCartesianPoint</param>
        /// <returns>A 2d vector</returns>
        private TALLENEX.Shared.Geometry.Vector2 ConvertCartesianPoint2(IfcCartesianPoint cp)
        {
            // Only the first two coordinates are read, each scaled by the length factor.
            return new TALLENEX.Shared.Geometry.Vector2(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]));
        }

        /// <summary>
        /// Converts an IfcLengthMeasure to StruWalker internal length
        /// </summary>
        /// <param name="value">IfcLengthMeasure</param>
        /// <returns>The internal length</returns>
        private double ConvertLengthMeasure(IfcLengthMeasure value)
        {
            // With a length factor of 1000, a file length of 2.5 becomes 2500.
            return mLengthFactor * value.Value;
        }

        /// <summary>
        /// Convert IfcCartesianPoint to a 3d vector
        /// </summary>
        /// <param name="cp">IfcCartesianPoint</param>
        /// <returns>A 3d vector</returns>
        private TALLENEX.Shared.Geometry.Vector3 ConvertCartesianPoint3(IfcCartesianPoint cp)
        {
            // 2D points are lifted to z = 0; a point with any other coordinate count throws.
            switch (cp.Coordinates.Length)
            {
                case 3:
                    return new TALLENEX.Shared.Geometry.Vector3(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]), ConvertLengthMeasure(cp.Coordinates[2]));

                case 2:
                    return new TALLENEX.Shared.Geometry.Vector3(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]), 0);

                default:
                    throw new NotImplementedException();
            }
        }

        private TALLENEX.Shared.Geometry.SolidModel.Vertex ConvertVertex(IfcCartesianPoint cp, Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap)
        {
            // Vertices are cached per IfcCartesianPoint object, so faces of one face set that
            // reference the same point entity share one Vertex. Two point entities at equal
            // coordinates still give two vertices.
            if (vertexMap.ContainsKey(cp))
            {
                return vertexMap[cp];
            }
            else
            {
                TALLENEX.Shared.Geometry.SolidModel.Vertex v = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(cp));

                vertexMap.Add(cp, v);

                return v;
            }
        }

        private void OrderLoops(ref List<Loop> loopList)
        {
        }

        /// <summary>
        /// Convert IfcFace to TALLENEX.Shared.Geometry.SolidModel.Face
        /// </summary>
        /// <param name="f">IfcFace</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.Face</returns>
        private TALLENEX.Shared.Geometry.SolidModel.Face ConvertFace(IfcFace f, Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap, Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge> edgeMap)
        {
            // Builds one Loop per bound, outer bounds first, from poly loops only. Vertices and
            // edges are shared across the faces of one face set through the two maps passed in.
            bool calcOuter = false;
            
            // reorder the face bounds
            List<IfcFaceBound> faceBoundList = CollectFaceBounds(f.Bounds, out calcOuter);

            // head of file says we often have IfcCartesianPoint with Dim=2 but they always use 3 values
            List<Loop> loopList = new List<Loop>();              
            
            foreach (IfcFaceBound fb in faceBoundList)
            {
                Loop loop = null;

                IfcLoop ifcLoop = fb.Bound;

                List<Coedge> coedgeList = new List<Coedge>();

                if (ifcLoop is IfcPolyLoop)// have left out:   IfcPoly | IfcOrientedEdge | IfcNonConnectedEdge
                {
                    IfcPolyLoop ifcPolyLoop = ifcLoop as IfcPolyLoop;

                    // A bound with Orientation false is normalised by reversing its point array in
                    // place and setting the flag to true, which rewrites the IFC objects
                    // themselves. After this, every poly loop is read with Orientation true.
                    if (fb.Orientation==false) // reverse the order of the points
                    {
                        fb.Orientation = true;

                        ifcPolyLoop.Polygon = Enumerable.Reverse(ifcPolyLoop.Polygon).ToArray(); 
                    }

                    for (int p = 0; p < ifcPolyLoop.Polygon.Length; p++)
                    {
                        IfcCartesianPoint start = ifcPolyLoop.Polygon[p];

                        // The modulo closes the loop: the last point connects back to the first,
                        // so a polygon of n points gives n coedges.
                        IfcCartesianPoint end = ifcPolyLoop.Polygon[(p + 1) % ifcPolyLoop.Polygon.Length];

                        //the orientation of the edge refers to the direction in which the start and end points are ordered as required to achieve a manifold solid, that is, the same order as that listed in the definitions of the Edge subtypes.


                        //We create all edges starting with the lowest to the highest number independent of the orientation.
                        // This way we have to worry only once about changing the orientation in order to preserve the normal.

                        IfcCartesianPoint p0 = start.Number < end.Number ? start : end;
                        // Edges are keyed by step numbers with the lower number first, whatever
                        // the traversal direction. Points #12 then #7 give p0 = #7, p1 = #12 and
                        // key "7-12", the same key as #7 then #12.
                        IfcCartesianPoint p1 = start.Number > end.Number ? start : end;

                        Vertex v0 = ConvertVertex(p0, vertexMap);
                        Vertex v1 = ConvertVertex(p1, vertexMap);

                        // build the key string using the ifc step #Numbers
                        string key = string.Format("{0}-{1}", p0.Number, p1.Number);

                        Edge edge = null; // one underlying edge per coedge

                        // share edges between solids is different story which is quite complex and time
                        // consuming and costly in terms of computations, one way is to map edges as well
                        // by comparing the vertices (vertex<ifc#number, vertex>), if the two ifc#numbers
                        // are the same their corresponding vertex object are also the same.
                        if (edgeMap.ContainsKey(key))
                        {
                            // An existing edge for the same point pair is reused, so the two faces
                            // meeting at it share one Edge.
                            edge = edgeMap[key];
                        }
                        else
                        {
                            edge = new Edge(v0, v1);

                            edgeMap.Add(key, edge);
                        }

                        Coedge ce = null;

                        // start and end point of the iterator in in the original order as defined in the
                        // IfcPolyLoop.Polygon, we have to determine if the order of the two IfcCartesianPoint
                        // should change or not
                        if ((start == p0) == fb.Orientation) // yes! this is right
                        {
                            // Since Orientation is true here, the test reduces to whether the loop
                            // runs from the lower to the higher point number: if so the coedge is
                            // forward, otherwise reversed. An edge takes at most one coedge per
                            // direction.
                            if (edge.ForwardCoedge == null)
                            {
                                ce = new Coedge(loop, edge, Coedge.Direction.Forward);
                            }
                            else // The reverse of the call edge has been defined before, therefore we re-create an edge with the right order of IfcCartesianPoint
                            {
                                // we need to out the old edge rather it well be used in another solid.
                                edgeMap.Remove(key);

                                // When the forward slot is taken, a fresh Edge replaces the map
                                // entry. An edge met a second time in the same direction, or a
                                // third time overall, therefore gets its own Edge, and later
                                // lookups find the new one.
                                edge = new Edge(v0, v1);

                                edgeMap.Add(key, edge);

                                ce = new Coedge(loop, edge, Coedge.Direction.Forward);
                            }
                        }
                        else
                        {
                            // Mirrors the forward case, for traversal from the higher to the lower
                            // point number.
                            if (edge.ReversedCoedge == null)
                            {
                                ce = new Coedge(loop, edge, Coedge.Direction.Reversed);
                            }
                            else // The forward of the call edge has been defined before, therefore we re-create an edge with the right order of IfcCartesianPoint
                            {
                                // we need to out the old edge rather it well be used in another solid
                                edgeMap.Remove(key);

                                edge = new Edge(v0, v1);

                                edgeMap.Add(key, edge);

                                ce = new Coedge(loop, edge, Coedge.Direction.Reversed);
                            }
                        }

                        coedgeList.Add(ce);
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }

                // The loop is built from the coedges once they all exist.
                loop = new Loop(coedgeList.ToArray());

                loopList.Add(loop);
            }

            if (calcOuter)
            {
                OrderLoops(ref loopList);
            }

            // create the plane
            TALLENEX.Shared.Geometry.SolidModel.Plane plane = null;

            // The plane is fitted through the start vertices of the first loop, the outer one, and
            // anchored at its first point. A face with no bounds gets a null plane.
            if (loopList.Count > 0)
            {
                List<Vector3> pnts = new List<Vector3>();

                foreach (Coedge ce in loopList[0].CoedgeList)
                {
                    pnts.Add(ce.StartVertex.Position);
                }

                // The normal therefore follows the outer loop's traversal direction, which the
                // orientation handling above and FixShell determine.
                Vector3 normal = Functions.CalculateNormal(pnts);

                plane = new TALLENEX.Shared.Geometry.SolidModel.Plane(pnts[0], normal);
            }

            TALLENEX.Shared.Geometry.SolidModel.Face fce = new TALLENEX.Shared.Geometry.SolidModel.Face(plane, loopList.ToArray());
            
            return fce;
        }

        /// <summary>
        /// Some data we recieve has inconsistent orientation, here we try to fix things
        /// </summary>
        /// <param name="faceArray">The data from a IfcFaceBasedSurfaceModel</param>
        private void FixShell(IfcFace[] faceArray)
        {
            // check for duplicates, if there are any its is a non-manifold model and we don't want to fix it
            // it might have multiple shells in it too, and we dont' want to connect them
            // start by mapping each coedge, keep a record of non-manifold edges
            // first build up a list of all the coedges to check, and record the non manifold edges in a dictionary
            Dictionary<Tuple<int, int>, int> initialCoList = new Dictionary<Tuple<int,int>,int>();

            // First counts how many bound edges use each undirected point pair. The pairs are
            // keyed by step numbers with the smaller first, whatever the loop orientation.
            foreach (IfcFace face in faceArray)
            {
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop ifcLoop = fb.Bound;

                    if (ifcLoop is IfcPolyLoop)// have left out:   IfcPoly | IfcOrientedEdge | IfcNonConnectedEdge
                    {
                        IfcPolyLoop ifcPolyLoop = ifcLoop as IfcPolyLoop;

                        for (int p = 0; p < ifcPolyLoop.Polygon.Length; p++)
                        {
                            int n = (p + 1) % ifcPolyLoop.Polygon.Length;

                            // get the two polygon points at each end of the edge
                            int first = ifcPolyLoop.Polygon[p].Number;

                            int second = ifcPolyLoop.Polygon[n].Number;

                            // create the tuple key with min value as the first element
                            Tuple<int, int> tup = new Tuple<int, int>(Math.Min(first, second), Math.Max(first, second));

                            // In a closed cube each edge is counted twice, an edge on an open
                            // border once, and an edge where three faces meet three times.
                            if (initialCoList.ContainsKey(tup))
                            {
                                initialCoList[tup] = initialCoList[tup] + 1;
                            }
                            else
                            {
                                initialCoList[tup] = 1;
                            }
                        }
                    }
                }
            }

            // build a list of non manifold edges
            List<Tuple<int, int>> manifoldEdges = new List<Tuple<int, int>>();

            foreach (Tuple<int, int> x in initialCoList.Keys)
            {
                // Pairs used more than twice are non-manifold. manifoldEdges holds these, and they
                // are never used to decide orientation.
                if (initialCoList[x] > 2)
                {
                    // this is a problem edge, add it to the non manifold list and continue
                    manifoldEdges.Add(x);
                }
            }

            // if there are no non manifold edges, then we can assume
            // that we are dealing with single shell and that the elements all need fixing.

            List<IfcFace> faceList = new List<IfcFace>(faceArray);

            //traverse all faces add up all points  for each coedge
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();

            // Each pass of this loop takes the first unprocessed face as a seed and grows a group
            // of faces reachable through shared edges; separate groups are oriented separately.
            while (faceList.Count > 0)
            {
                int totalCount;
                List<IfcFace> processedFaces = new List<IfcFace>();

                // The seed face keeps its current orientation, and every face in its group is made
                // to agree with it.
                IfcFace face = faceList[0];

                processedFaces.Add(face);

                //the PolyLoop implies the Coedges, it is always a cycle
                //each bound has orientation

                foreach (Tuple<int, int> tup in GetCoedges(face))
                {
                    // if it is a manifold edge add it to the list
                    Tuple<int, int> usetup = new Tuple<int, int>(Math.Min(tup.Item1, tup.Item2), Math.Max(tup.Item1, tup.Item2));

                    // The seed's directed coedges, in its current orientation, start the list of
                    // open coedges; non-manifold edges are left out.
                    if (!manifoldEdges.Contains(usetup))
                    {
                        coedgeList.Add(tup);
                    }
                }

                //remember the point connections of this face we start consistency checking with the next neighbouring face
                faceList.RemoveAt(0);

                // Repeats until a pass adds no face, so faces that are joined only through faces
                // added during this pass are still reached.
                do
                {
                    totalCount = faceList.Count;

                    processedFaces.AddRange(MakeShellConsistent(coedgeList, faceList, manifoldEdges));
                }
                while (totalCount > faceList.Count);

                // The group is consistent at this point; OrientShell then flips the whole group if
                // it faces inward.
                OrientShell(processedFaces);
            }
        }

        // the shell is assumed to be consistent and now we should rot it so that the normal points out of the shell,
        // this relies on the shell being convex, the normal should point towards the next shell, but we should never find a
        // shell inside another one
        private void OrientShell(List<IfcFace> faceList)
        {
            // find the point furthest along the X axis
            int ix = 0;

            // Finds the point with the largest converted X coordinate over all bounds in the
            // group; ix holds its step number.
            double furthestX = double.MinValue;

            foreach (IfcFace face in faceList)
            {
                foreach (IfcFaceBound bne in face.Bounds)
                {
                    if (bne.Bound is IfcPolyLoop)
                    {
                        IfcPolyLoop ifcPolyLoop = bne.Bound as IfcPolyLoop;

                        foreach (IfcCartesianPoint cp in ifcPolyLoop.Polygon)
                        {
                            double x = ConvertLengthMeasure(cp.Coordinates[0]);

                            if (x > furthestX)
                            {
                                ix = cp.Number;

                                furthestX = x;
                            }
                        }
                    }
                }
            }

            // for these coedges, find the normals
            double normx = 0;

            foreach (IfcFace face in faceList)
            {
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    if (fb.Bound is IfcPolyLoop)
                    {
                        IfcPolyLoop ifcPolyLoop = fb.Bound as IfcPolyLoop;

                        // Points are read in the direction given by Orientation, which
                        // MakeShellConsistent has just set.
                        IfcCartesianPoint[] orderedPts = fb.Orientation ? ifcPolyLoop.Polygon : Enumerable.Reverse(ifcPolyLoop.Polygon).ToArray();

                        bool hasExtremeX = false;

                        foreach (IfcCartesianPoint pnt in orderedPts)
                        {
                            if (pnt.Number == ix)
                            {
                                hasExtremeX = true;

                                break;
                            }
                        }

                        // Only bounds that pass through the extreme point take part; for an
                        // outward-facing shell, the face normal there should point towards +X.
                        if (hasExtremeX)
                        {
                            List<Vector3> pnts = new List<Vector3>();

                            foreach (IfcCartesianPoint pnt in orderedPts)
                            {
                                pnts.Add(ConvertCartesianPoint3(pnt));
                            }

                            Vector3 normal = Functions.CalculateNormal(pnts);

                            double nx = normal % Vector3.XAxis; // we use the X axis for comparison

                            // nx is the normal's component along the X axis, and among these
                            // bounds the largest in magnitude decides. With components -0.2 and
                            // -0.9, normx ends at -0.9.
                            if (Math.Abs(nx) > Math.Abs(normx))
                            {
                                normx = nx;
                            }
                        }
                    }
                }
            }

            // A negative result means the group faces inward, so every bound's Orientation is
            // flipped. All bounds change together, so the group stays consistent.
            if (normx < 0)// then reverse the loop order
            {
                foreach (IfcFace face in faceList)
                {
                    foreach (IfcFaceBound fb in face.Bounds)
                    {
                        fb.Orientation = !fb.Orientation;
                    }
                }
            }
        }

        private List<Tuple<int, int>> GetCoedges(IfcFace face)
        {
            // Lists directed point-number pairs for each poly loop bound of a face, following its
            // Orientation. A polygon #1,#2,#3 with Orientation false is read as #3,#2,#1 and gives
            // (3,2), (2,1) and (1,3).
            List<Tuple<int, int>> coedges = new List<Tuple<int, int>>();

            foreach (IfcFaceBound fb in face.Bounds)
            {
                IfcLoop ifcLoop = fb.Bound;

                if (ifcLoop is IfcPolyLoop)// have left out:   IfcPoly | IfcOrientedEdge | IfcNonConnectedEdge
                {
                    IfcPolyLoop ifcPolyLoop = ifcLoop as IfcPolyLoop;

                    IfcCartesianPoint[] orderedPts = fb.Orientation ? ifcPolyLoop.Polygon : Enumerable.Reverse(ifcPolyLoop.Polygon).ToArray();

                    for (int p = 0; p < orderedPts.Length; p++)
                    {
                        int startPntNum = orderedPts[p].Number;

                        int endPointNum = orderedPts[(p + 1) % orderedPts.Length].Number;

                        coedges.Add(new Tuple<int, int>(startPntNum, endPointNum));
                    }
                }
            }

            return coedges;
        }

        private List<IfcFace> MakeShellConsistent(List<Tuple<int, int>> coedgeList, List<IfcFace> unconnectedFaces, List<Tuple<int, int>> nonManifoldEdges)
        {
            // find a face that has a coedge in the list, reverse it and add it to the next list
            List<IfcFace> newfaces = new List<IfcFace>();

            // Scans the unconnected faces for ones that share an edge with the open coedges. Two
            // neighbouring faces of a consistent shell run along their shared edge in opposite
            // directions.
            foreach (IfcFace face in unconnectedFaces)
            {
                bool faceAdded = false;

                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop ifcLoop = fb.Bound;

                    if (ifcLoop is IfcPolyLoop)// have left out:   IfcPoly | IfcOrientedEdge | IfcNonConnectedEdge
                    {
                        IfcPolyLoop ifcPolyLoop = ifcLoop as IfcPolyLoop;

                        // The raw polygon order is compared here, whatever the current
                        // Orientation, because the flag is then set absolutely.
                        for (int p = 0; p < ifcPolyLoop.Polygon.Length; p++)
                        {
                            int startPntNum = ifcPolyLoop.Polygon[p].Number;

                            int endPointNum = ifcPolyLoop.Polygon[(p + 1) % ifcPolyLoop.Polygon.Length].Number;

                            Tuple<int, int> ctup = new Tuple<int, int>(startPntNum, endPointNum);

                            // Running in the same direction as an open coedge means the neighbour
                            // must be read backwards, so Orientation becomes false. If several
                            // edges of a bound match, the last match sets the flag.
                            if (coedgeList.Contains(ctup))// if it contains the key
                            {
                                // it is the same orientation so we need to reverse it
                                fb.Orientation = false;

                                faceAdded = true;
                            }
                            else
                            {
                                // Running in the opposite direction already agrees, so Orientation
                                // becomes true.
                                ctup = new Tuple<int, int>(endPointNum, startPntNum);

                                if (coedgeList.Contains(ctup))// if it contains the key
                                {
                                    fb.Orientation = true;

                                    faceAdded = true;
                                }
                            }
                        }
                    }
                }

                // A matched face's oriented coedges update the open list. Each coedge whose
                // reverse is open closes that pair and removes it; the rest, unless non-manifold,
                // become new open coedges. With (1,2) open and a face 1,2,5 matched, Orientation
                // is false and its coedges are (5,2), (2,1) and (1,5): (1,2) is removed, and (5,2)
                // and (1,5) are added.
                if (faceAdded)
                {
                    newfaces.Add(face);

                    List<Tuple<int, int>> newCoedges = GetCoedges(face);

                    foreach (Tuple<int, int> tup in newCoedges)
                    {
                        Tuple<int, int> revTup = new Tuple<int, int>(tup.Item2, tup.Item1);

                        if (coedgeList.Contains(revTup))// if it contains the key
                        {
                            coedgeList.Remove(revTup);
                        }
                        else
                        {
                            Tuple<int, int> nonmani = new Tuple<int, int>(Math.Min(tup.Item1, tup.Item2), Math.Max(tup.Item1, tup.Item2));

                            if (!nonManifoldEdges.Contains(nonmani))
                            {
                                coedgeList.Add(tup);
                            }
                        }
                    }
                }
            }

            // Faces are removed only after the scan, since unconnectedFaces cannot change while it
            // is being enumerated. The caller compares its count to see whether the pass made
            // progress.
            foreach (IfcFace face in newfaces)
            {
                unconnectedFaces.Remove(face);
            }

            return newfaces;
        }

        /// <summary>
        /// Convert IfcConnectedFaceSet to TALLENEX.Shared.Geometry.SolidModel.Shell.
        /// </summary>
        /// <param name="connectedFaceSet">IfcConnectedFaceSet</param>
        /// <returns></returns>
        private TALLENEX.Shared.Geometry.SolidModel.Shell ConvertConnectedFaceSet(IfcConnectedFaceSet connectedFaceSet)
        {
            // One face set becomes one Shell. Its faces share vertices and edges through two maps
            // local to this call, so nothing is shared between face sets.
            List<TALLENEX.Shared.Geometry.SolidModel.Face> faces = new List<TALLENEX.Shared.Geometry.SolidModel.Face>();

            // vertexMap to map out points so as to not generate new vertex elements every time
            Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap = new Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex>();
            
            // edgeMap to map out edges to avoid generating new edge elements everytime
            Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge> edgeMap = new Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge>();

            foreach (IfcFace ifcFace in connectedFaceSet.CfsFaces)
            {
                TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertFace(ifcFace, vertexMap, edgeMap);
                
                faces.Add(face);
            }

            TALLENEX.Shared.Geometry.SolidModel.Shell shell = new TALLENEX.Shared.Geometry.SolidModel.Shell(faces.ToArray());

            return shell;
        }

        /// <summary>
        /// Convert IfcFacetedBrep to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="facetedBrep">IfcFacetedBrep</param>
        /// <returns></returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertFacetedBrep(IfcFacetedBrep facetedBrep)
        {
            // Only the outer shell is converted, into a solid of one lump.
            TALLENEX.Shared.Geometry.SolidModel.Shell shell = ConvertConnectedFaceSet(facetedBrep.Outer);

            if (shell != null)
            {
                TALLENEX.Shared.Geometry.SolidModel.Lump lump = new TALLENEX.Shared.Geometry.SolidModel.Lump(shell);

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid(lump);

                return solid;
            }

            return null;
        }

        /// <summary>
        /// Convert IfcFaceBasedSurfaceModel to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="fbsm">IfcFaceBasedSurfaceModel</param>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertFaceBasedSurfaceModel(IfcFaceBasedSurfaceModel fbsm)
        {
            // Each connected face set becomes one shell, and all shells go into a single lump. No
            // orientation repair is done here, unlike in the shell-based model.
            List<TALLENEX.Shared.Geometry.SolidModel.Shell> shellList = new List<TALLENEX.Shared.Geometry.SolidModel.Shell>();

            foreach (IfcConnectedFaceSet cfs in fbsm.FbsmFaces)
            {
                TALLENEX.Shared.Geometry.SolidModel.Shell shell = ConvertConnectedFaceSet(cfs);

                if (shell != null)
                {
                    shellList.Add(shell);
                }
            }

            if (shellList.Count > 0)
            {
                TALLENEX.Shared.Geometry.SolidModel.Lump lump = new TALLENEX.Shared.Geometry.SolidModel.Lump(shellList.ToArray());

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid(lump);

                return solid;
            }

            return null;
        }

        /// <summary>
        /// Converts an IfcShellBasedSurfaceModel into a BrepSolid: each open or closed shell is
        /// first given consistent face orientations, then becomes one shell of a single lump.
        /// </summary>
        private BrepSolid ConvertShellBasedSurfaceModel(IfcShellBasedSurfaceModel sbsm)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.Shell> shellList = new List<TALLENEX.Shared.Geometry.SolidModel.Shell>();
            foreach (IfcConnectedFaceSet connectedFaceSet in sbsm.SbsmBoundary)
            {
                // FixShell must run before ConvertConnectedFaceSet, because it rewrites the
                // Orientation flags on the bounds, which ConvertFace then reads to order the
                // polygons.
                FixShell(connectedFaceSet.CfsFaces);
                TALLENEX.Shared.Geometry.SolidModel.Shell shell = ConvertConnectedFaceSet(connectedFaceSet);
                if (shell != null)
                    shellList.Add(shell);
            }
            if (shellList.Count > 0)
                return new BrepSolid(new Lump(shellList.ToArray()));
            return null;
        }
       
        /// <summary>
        /// Convert IfcTrimmedCurve to TALLENEX.Shared.Geometry.SolidModel.Edge.
        /// </summary>
        /// <param name="tc">IfcTrimmedCurve</param>
        /// <returns></returns>
        private TALLENEX.Shared.Geometry.SolidModel.Edge ConvertTrimmedCurve(IfcTrimmedCurve tc)
        {
            // The trimmed curve becomes one Edge: a Line or an Arc built from the basis curve,
            // with start and end vertices taken from the trim values.
            TALLENEX.Shared.Geometry.SolidModel.Curve curve = null;

            if (tc.BasisCurve is IfcLine)
            {
                IfcLine line = tc.BasisCurve as IfcLine;

                Vector3 lineStart = ConvertCartesianPoint3(line.Pnt);

                // The line direction is normalised by ConvertDirection when given with three
                // ratios; the magnitude of the IfcVector is not read.
                Vector3 lineDirection = ConvertDirection(line.Dir.Orientation);

                // If SenseAgreement is false, the direction is flipped. For an arc, the normal is
                // flipped, which reverses the sweep direction. Trim parameters are then negated,
                // so they still give their points on the basis curve.
                if (!tc.SenseAgreement)
                {
                    lineDirection = -lineDirection;
                }

                curve = new TALLENEX.Shared.Geometry.SolidModel.Line(lineStart, lineDirection);
            }
            else if (tc.BasisCurve is IfcCircle)
            {
                IfcCircle circle = tc.BasisCurve as IfcCircle;

                // A circle without a 3D position or without an Axis keeps the Z axis as its
                // normal, and one without a RefDirection the X axis as its reference direction.
                Vector3 refWorld = Vector3.XAxis;

                if (circle.Position.RefDirection != null)
                {
                    // RefDirection is normalised when it is 3D, and a 2D RefDirection is used as
                    // given.
                    refWorld = ConvertDirection(circle.Position.RefDirection);// must be normalized
                }

                Vector3 normal = Vector3.ZAxis;

                if (circle.Position is IfcAxis2Placement3D && (circle.Position as IfcAxis2Placement3D).Axis != null)
                {
                    IfcAxis2Placement3D position3D = circle.Position as IfcAxis2Placement3D;

                    normal = ConvertDirection(position3D.Axis);
                }

                if (!tc.SenseAgreement)
                {
                    normal = -normal;
                }

                // up is the vector product of the normal and the reference direction, so it lies
                // in the circle's plane at right angles to refWorld. With normal Z and refWorld X
                // it is Y; with the normal flipped it is -Y.
                Vector3 up = (normal * refWorld).GetNormalizedCopy();// must be normalized

                // The centre comes from the placement's Location, and the radius goes through the
                // length factor.
                curve = new TALLENEX.Shared.Geometry.SolidModel.Arc(ConvertCartesianPoint3(circle.Position.Location), refWorld, up, ConvertLengthMeasure(circle.Radius.Value));
            }
            else
            {
                throw new NotImplementedException();
            }

            Vertex start = null;

            // GetTrimmingValue picks the trim value that matches MasterRepresentation, or else the
            // first one.
            IfcTrimmingSelect first = GetTrimmingValue(tc.MasterRepresentation, tc.Trim1);           

            if (first is IfcCartesianPoint)
            {
                // A point trim is used directly as the vertex position, without reference to the
                // curve or to SenseAgreement.
                start = new Vertex(ConvertCartesianPoint3(first as IfcCartesianPoint));
            }
            else // we assume that its ifc parameter value
            {
                // Anything that is not a point is cast to a parameter value, and another type
                // throws InvalidCastException.
                double temp = ((IfcParameterValue)first).Value;

                if (curve is TALLENEX.Shared.Geometry.SolidModel.Arc)
                {
                    // Arc parameters are in file angle units. Multiplying by π/180 × factor gives
                    // radians. For example, 90 in degrees (factor 1) gives π/2, and 1.5708 in
                    // radians (factor 57.2958) also gives π/2. Line parameters are scaled by
                    // mLengthFactor.
                    temp = temp * (Math.PI / 180) * mPlaneAngleFactor; // to radians
                }
                else
                {
                    // Line parameters are distances and are scaled by the length factor, so a
                    // parameter of 2.0 in metres becomes 2000.
                    temp *= mLengthFactor;
                }

                // With SenseAgreement false, the parameter is passed negated to the curve that was
                // built flipped above.
                start = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? temp : -temp));
            }

            Vertex end = null;

            IfcTrimmingSelect second = GetTrimmingValue(tc.MasterRepresentation, tc.Trim2);

            if (second is IfcCartesianPoint)
            {
                end = new Vertex(ConvertCartesianPoint3(second as IfcCartesianPoint));
            }
            else // we assume that its ifc parameter value
            {
                double temp = ((IfcParameterValue)second).Value;

                if (curve is TALLENEX.Shared.Geometry.SolidModel.Arc)
                {
                    temp = temp * (Math.PI / 180) * mPlaneAngleFactor; // to radians
                }
                else
                {
                    temp *= mLengthFactor;
                }

                end = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? temp : -temp));
            }

            // The edge holds both trim vertices and the curve between them.
            TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(start, end ,curve);

            return edge;
        }

        /// <summary>
        /// Convert IfcCompositeCurve to a list TALLENEX.Shared.Geometry.SolidModel.Coedge.
        /// </summary>
        /// <param name="cc">IfcCompositeCurve</param>
        /// <returns>A list of TALLENEX.Shared.Geometry.SolidModel.Coedge</returns>
        private List<TALLENEX.Shared.Geometry.SolidModel.Coedge> ConvertCompositeCurve(IfcCompositeCurve cc, bool connectEdges)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.Coedge> coedgeList = new List<TALLENEX.Shared.Geometry.SolidModel.Coedge>();

            // Each segment adds coedges in segment order. Vertices are new for every segment, so
            // neighbouring edges do not share vertices unless connectEdges joins them below.
            foreach (IfcCompositeCurveSegment seg in cc.Segments)
            {
                if (seg.ParentCurve is IfcPolyline)
                {
                    IfcPolyline pl = seg.ParentCurve as IfcPolyline;

                    if (seg.SameSense)
                    {
                        // A polyline of n points gives n-1 straight edges, each used as a forward
                        // coedge.
                        for (int i = 0; i < pl.Points.Length - 1; i++)
                        {
                            TALLENEX.Shared.Geometry.SolidModel.Vertex v0 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i]));
                            TALLENEX.Shared.Geometry.SolidModel.Vertex v1 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i + 1]));

                            TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(v0, v1);

                            TALLENEX.Shared.Geometry.SolidModel.Coedge ce = new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);

                            coedgeList.Add(ce);
                        }
                    }
                    else
                    {
                        // With SameSense false the points are walked from the end. Each edge still
                        // runs from the lower-index to the higher-index point but is marked
                        // reversed, so traversal follows the reversed direction. A polyline
                        // P0,P1,P2 gives edges P1-P2 then P0-P1, both reversed.
                        for (int i = pl.Points.Length - 1; i > 0; i--)
                        {
                            TALLENEX.Shared.Geometry.SolidModel.Vertex v0 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i - 1]));
                            TALLENEX.Shared.Geometry.SolidModel.Vertex v1 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i]));

                            TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(v0, v1);

                            TALLENEX.Shared.Geometry.SolidModel.Coedge ce = new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);

                            coedgeList.Add(ce);
                        }
                    }
                }
                else if (seg.ParentCurve is IfcTrimmedCurve)
                {
                    // A trimmed segment keeps its own edge direction, and SameSense picks forward
                    // or reversed use.
                    TALLENEX.Shared.Geometry.SolidModel.Edge edge = ConvertTrimmedCurve(seg.ParentCurve as IfcTrimmedCurve);

                    TALLENEX.Shared.Geometry.SolidModel.Coedge ce = seg.SameSense
                        ? new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward)
                        : new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);

                    coedgeList.Add(ce);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            // this is not compulsory as the coedge is independent of the edge, but it is cleaner
            if (connectEdges)
            {
                // Each coedge's end is joined to the next one's start, and the last wraps to the
                // first, so only a closed chain passes.
                for (int i = 0; i < coedgeList.Count; i++)
                {
                    TALLENEX.Shared.Geometry.SolidModel.Coedge firstCo = coedgeList[i];
                    TALLENEX.Shared.Geometry.SolidModel.Coedge secondCo = coedgeList[(i + 1) % coedgeList.Count];

                    // Gaps are compared squared against 0.25, that is, a distance under 0.5
                    // internal units, which is half a millimetre with the length factors above. A
                    // gap of 0.3 gives 0.09 and is joined.
                    if ((firstCo.EndVertex.Position - secondCo.StartVertex.Position).LengthSquared() < (0.5 * 0.5))
                    {
                        if (secondCo.Orientation == TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward)
                        {
                            // The next coedge's starting vertex is replaced by the shared one: for
                            // a forward coedge that is its edge's StartVertex, and for a reversed
                            // one its EndVertex.
                            secondCo.Edge.StartVertex = firstCo.EndVertex;
                        }
                        else
                        {
                            secondCo.Edge.EndVertex = firstCo.EndVertex;
                        }
                    }
                    else
                    {
                        // A gap of 0.5 or more throws, which fails the whole element.
                        throw new Exception("sequential curves not connected in composite curve");
                    }
                }
            }

            return coedgeList;
        }

        private IfcTrimmingSelect GetTrimmingValue(IfcTrimmingPreference pref, IfcTrimmingSelect[] values)
        {
            // CARTESIAN returns the first point among the trims, and PARAMETER the first parameter
            // value. For any other preference, or when the preferred kind is absent, the first
            // value is returned; an empty array throws.
            if (pref == IfcTrimmingPreference.CARTESIAN)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is IfcCartesianPoint)
                    {
                        return values[i];
                    }
                }
            }
            else if (pref == IfcTrimmingPreference.PARAMETER)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is IfcParameterValue)
                    {
                        return values[i];
                    }
                }
            }

            return values[0];// just return the first one
        }

        /// <summary>
        /// Convert IfcProfileDef to TALLENEX.Shared.Geometry.SolidModel.Face.
        /// </summary>
        /// <param name="pd">IfcProfileDef</param>
        /// <returns></returns>
        private TALLENEX.Shared.Geometry.SolidModel.Face ConvertProfileDef(IfcProfileDef pd)
        {
            // A missing profile throws, and the element loop records it as a failed element.
            if (pd == null)
            {
                throw new NullReferenceException("missing profile definition in swept area solid");
            }

            if (pd.ProfileName != null)
            {
                // Profile names are appended without a separator to the per-element text that
                // ConvertElement stores as ProfileDefName. Derived and composite profiles
                // therefore contribute their own name plus those of their parent or parts.
                mProfileDefName += pd.ProfileName.Value.Value;
            }

            TALLENEX.Shared.Geometry.SolidModel.Face f = null;

            if (pd is IfcParameterizedProfileDef)
            {
                IfcParameterizedProfileDef ppd = pd as IfcParameterizedProfileDef;

                // Each hollow profile is tested before the plain one it specialises in the IFC
                // schema; with the tests swapped, a hollow profile would be built as a solid
                // rectangle or circle.
                if (ppd is IfcRectangleHollowProfileDef)
                {
                    IfcRectangleHollowProfileDef rp = ppd as IfcRectangleHollowProfileDef;

                    double innerFilletRadius = 0;

                    if (rp.InnerFilletRadius != null)
                    {
                        innerFilletRadius = ConvertLengthMeasure(rp.InnerFilletRadius.Value.Value);
                    }

                    double outerFilletRadius = 0;

                    if (rp.OuterFilletRadius != null)
                    {
                        outerFilletRadius = ConvertLengthMeasure(rp.OuterFilletRadius.Value.Value);
                    }

                    // Optional fillet radii default to 0, and all dimensions go through the length
                    // factor.
                    Construct.MakeRectangleHollowFace(ConvertLengthMeasure(rp.XDim.Value), ConvertLengthMeasure(rp.YDim.Value), ConvertLengthMeasure(rp.WallThickness.Value), innerFilletRadius, outerFilletRadius, out f);
                }
                else if (ppd is IfcRectangleProfileDef)
                {
                    IfcRectangleProfileDef rp = ppd as IfcRectangleProfileDef;

                    Construct.MakeRectangleFace(ConvertLengthMeasure(rp.XDim.Value), ConvertLengthMeasure(rp.YDim.Value), out f);
                }
                else if (ppd is IfcCircleHollowProfileDef)
                {
                    IfcCircleHollowProfileDef cp = ppd as IfcCircleHollowProfileDef;

                    Construct.MakeCircleHollowFace(ConvertLengthMeasure(cp.Radius.Value), ConvertLengthMeasure(cp.WallThickness.Value), out f);
                }
                else if (ppd is IfcCircleProfileDef)
                {
                    IfcCircleProfileDef cp = ppd as IfcCircleProfileDef;

                    Construct.MakeCircleFace(ConvertLengthMeasure(cp.Radius.Value), out f);
                }
                else if (ppd is IfcIShapeProfileDef)
                {
                    IfcIShapeProfileDef sp = ppd as IfcIShapeProfileDef;

                    double filletRadius = 0;

                    if (sp.FilletRadius != null)
                    {
                        filletRadius = ConvertLengthMeasure(sp.FilletRadius.Value.Value);
                    }

                    // Only the fillet radius is optional here; the last two shape arguments are
                    // fixed at 0.
                    Construct.MakeIShapeFace(ConvertLengthMeasure(sp.OverallDepth.Value), ConvertLengthMeasure(sp.OverallWidth.Value), ConvertLengthMeasure(sp.FlangeThickness.Value), ConvertLengthMeasure(sp.WebThickness.Value), filletRadius, 0, 0, out f);
                }
                else if (ppd is IfcEllipseProfileDef)
                {
                    string s = string.Format("Not yet implemented {0} in ConvertProfileDef", ppd.GetType().Name);

                    throw new NotImplementedException(s);
                }
                else if (ppd is IfcTShapeProfileDef)
                {
                    IfcTShapeProfileDef tp = ppd as IfcTShapeProfileDef;

                    double filletRadius = 0;
                    double flangeEdgeRadius = 0;
                    double webEdgeRadius = 0;
                    double webSlope = 0;
                    double flangeSlope = 0;

                    if (tp.FilletRadius != null)
                    {
                        filletRadius = ConvertLengthMeasure(tp.FilletRadius.Value.Value);
                    }

                    if (tp.FlangeEdgeRadius != null)
                    {
                        flangeEdgeRadius = ConvertLengthMeasure(tp.FlangeEdgeRadius.Value.Value);
                    }

                    if (tp.WebEdgeRadius != null)
                    {
                        webEdgeRadius = ConvertLengthMeasure(tp.WebEdgeRadius.Value.Value);
                    }

                    if (tp.WebSlope != null)
                    {
                        // Slopes are passed as read, without the plane angle factor, unlike
                        // revolve angles.
                        webSlope = tp.WebSlope.Value.Value;
                    }

                    if (tp.FlangeSlope != null)
                    {
                        flangeSlope = tp.FlangeSlope.Value.Value;
                    }

                    Construct.MakeTShapeFace(ConvertLengthMeasure(tp.Depth.Value), ConvertLengthMeasure(tp.FlangeWidth.Value), ConvertLengthMeasure(tp.WebThickness.Value), ConvertLengthMeasure(tp.FlangeThickness.Value), filletRadius, flangeEdgeRadius, webEdgeRadius, webSlope, flangeSlope, out f);
                }
                else if (ppd is IfcLShapeProfileDef)
                {
                    IfcLShapeProfileDef lp = ppd as IfcLShapeProfileDef;

                    double filletRadius = 0;
                    double edgeRadius = 0;
                    double legSlope = 0;

                    if (lp.FilletRadius != null)
                    {
                        filletRadius = ConvertLengthMeasure(lp.FilletRadius.Value.Value);
                    }

                    if (lp.EdgeRadius != null)
                    {
                        edgeRadius = ConvertLengthMeasure(lp.EdgeRadius.Value.Value);
                    }

                    if (lp.LegSlope != null)
                    {
                        legSlope = lp.LegSlope.Value.Value;
                    }

                    // When Width is absent the Depth is used, giving an equal-leg angle: a depth
                    // of 100 with no width gives a 100 by 100 L.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeLShapeFace(ConvertLengthMeasure(lp.Depth.Value), ConvertLengthMeasure(lp.Width != null ? lp.Width.Value.Value : lp.Depth.Value), ConvertLengthMeasure(lp.Thickness.Value), filletRadius, edgeRadius, legSlope, out f);
                }
                else if (ppd is IfcUShapeProfileDef)
                {
                    IfcUShapeProfileDef up = ppd as IfcUShapeProfileDef;

                    double filletRadius = 0;
                    double edgeRadius = 0;
                    double flangeSlope = 0;

                    if (up.FilletRadius != null)
                    {
                        filletRadius = ConvertLengthMeasure(up.FilletRadius.Value.Value);
                    }

                    if (up.EdgeRadius != null)
                    {
                        edgeRadius = ConvertLengthMeasure(up.EdgeRadius.Value.Value);
                    }

                    if (up.FlangeSlope != null)
                    {
                        flangeSlope = up.FlangeSlope.Value.Value;
                    }

                    Construct.MakeUShapeFace(ConvertLengthMeasure(up.Depth.Value), ConvertLengthMeasure(up.FlangeWidth.Value), ConvertLengthMeasure(up.WebThickness.Value), ConvertLengthMeasure(up.FlangeThickness.Value), filletRadius, edgeRadius, flangeSlope, out f);
                }

                // Parameterised shapes are built about their own origin and then moved by the
                // profile's Position.
                TALLENEX.Shared.Geometry.CoordinateSystem cs = ConvertAxis2Placement(ppd.Position);

                // transform it back
                Transform.LocalToGlobal(f, cs);
            }
            else if (pd is IfcArbitraryClosedProfileDef)
            {
                IfcArbitraryClosedProfileDef acp = pd as IfcArbitraryClosedProfileDef;

                // ConvertCurveToLoop makes the outer curve counter-clockwise and, below, the inner
                // curves clockwise.
                TALLENEX.Shared.Geometry.SolidModel.Loop outer = ConvertCurveToLoop(acp.OuterCurve, true);

                if (acp is IfcArbitraryProfileDefWithVoids)
                {
                    IfcArbitraryProfileDefWithVoids apdwv = acp as IfcArbitraryProfileDefWithVoids;

                    List<TALLENEX.Shared.Geometry.SolidModel.Loop> loopList = new List<TALLENEX.Shared.Geometry.SolidModel.Loop>();

                    loopList.Add(outer);

                    foreach (IfcCurve curve in apdwv.InnerCurves)
                    {
                        TALLENEX.Shared.Geometry.SolidModel.Loop inner = ConvertCurveToLoop(curve, false);

                        loopList.Add(inner);
                    }

                    // Arbitrary profiles lie in the z = 0 plane with normal +Z, the plane their 2D
                    // coordinates define.
                    f = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
                }
                else
                {
                    f = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(Vector3.Zero, Vector3.ZAxis), outer);
                }
            }
            else if (pd is IfcDerivedProfileDef)
            {
                IfcDerivedProfileDef dp = pd as IfcDerivedProfileDef;

                // The parent profile is converted first, recursively, then moved, rotated and
                // scaled by the operator.
                f = ConvertProfileDef(dp.ParentProfile);

                // now possibly translate and scale from the original profile
                Matrix4 m = ConvertCartesianTransformationOperator(dp.Operator);

                f.Transform(m);
            }
            else if (pd is IfcCompositeProfileDef)
            {
                IfcCompositeProfileDef cp = pd as IfcCompositeProfileDef;

                List<TALLENEX.Shared.Geometry.SolidModel.Loop> loopList = new List<TALLENEX.Shared.Geometry.SolidModel.Loop>();

                // Each sub-profile is converted on its own, and its loops are gathered into one
                // face on the z = 0 plane.
                foreach (IfcProfileDef profile in cp.Profiles)
                {
                    TALLENEX.Shared.Geometry.SolidModel.Face subFace = ConvertProfileDef(profile);

                    loopList.AddRange(subFace.LoopList);
                }

                f = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
            }
            else
            {
                // Other profile kinds throw with their type name.
                string s = string.Format("Not yet implemented {0} in ConvertProfileDef", pd.GetType().Name);

                throw new NotImplementedException(s);
            }

            return f;
        }

        /// <summary>
        /// Convert IfcCurve to TALLENEX.Shared.Geometry.SolidModel.Loop.
        /// </summary>
        /// <param name="curve">IfcCurve</param>
        /// <param name="isOuter">If this is the outer loop</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.Loop</returns>
        private TALLENEX.Shared.Geometry.SolidModel.Loop ConvertCurveToLoop(IfcCurve curve, bool isOuter)
        {
            TALLENEX.Shared.Geometry.SolidModel.Loop loop = null;

            // Polyline points are read as 2D, and any z is dropped.
            if (curve is IfcPolyline)// a purely 2D loop
            {
                IfcPolyline pl = curve as IfcPolyline;

                Vector2[] points = new Vector2[pl.Points.Length];

                for (int i = 0; i < pl.Points.Length; i++)
                {
                    points[i] = ConvertCartesianPoint2(pl.Points[i]);
                }

                // create the loop (which takes a sequential list of points)

                // the points are going to be passed from the profile definition which will assume the
                // direction of the loop will follow that required by StruWalker, this must be corrected here
                // assume counter-clockwise (down-right-up-left) is right,
                // if the curve is an outer curve
                // or clockwise is right if the curve is inner curve

                if (isOuter && Functions.IsClockwise(points))
                {
                    points = Enumerable.Reverse(points).ToArray();
                }
                else if (!isOuter && !Functions.IsClockwise(points))
                {
                    points = Enumerable.Reverse(points).ToArray();
                }

                TALLENEX.Shared.Geometry.SolidModel.Construct.MakePolygonLoop(points, out loop);
            }
            else if (curve is IfcCompositeCurve)// this is a 3D concept, so should be on a plane
            {
                // Composite curves are joined end to end and must close within the 0.5 tolerance,
                // or conversion throws.
                List<TALLENEX.Shared.Geometry.SolidModel.Coedge> coedgeList = ConvertCompositeCurve(curve as IfcCompositeCurve, true);

                loop = new TALLENEX.Shared.Geometry.SolidModel.Loop(coedgeList.ToArray());
            }
            else
            {
                throw new NotImplementedException();
            }

            return loop;
        }

        /// <summary>
        /// Convert IfcExtrudedAreaSolid to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="eas">IfcExtrudedAreaSolid</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertExtrudedAreaSolid(IfcExtrudedAreaSolid eas)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // get the 2d (or 3d) profile
            TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertProfileDef(eas.SweptArea);

            if (face != null)
            {
                // The extrusion direction is given in the solid's position frame; as a 3D
                // direction it is normalised, so the depth alone sets the length.
                Vector3 direction = ConvertDirection(eas.ExtrudedDirection);

                // A depth of 3 in metres with direction (0,0,1) gives a sweep vector of
                // (0,0,3000).
                Vector3 sweepVector = ConvertLengthMeasure(eas.Depth.Value) * direction;

                TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(face, sweepVector, out result);

                // 3D coordinate system for the solid, referenced by object placement
                TALLENEX.Shared.Geometry.CoordinateSystem solidCoordinateSystem = ConvertAxis2Placement(eas.Position);
                
                // The solid is built in its Position frame and then moved into the representation
                // frame. The element placement is applied later, by ConvertElement, through the
                // entity matrix.
                result.TransformLocalToGlobal(solidCoordinateSystem);
            }

            return result;
        }

        /// <summary>
        /// Convert IfcCartesianTransformationOperator to TALLENEX.Shared.Geometry.Matrix4.
        /// </summary>
        /// <param name="cto">IfcCartesianTransformationOperator</param>
        /// <returns>TALLENEX.Shared.Geometry.Matrix4</returns>
        private Matrix4 ConvertCartesianTransformationOperator(IfcCartesianTransformationOperator cto)
        {
            Matrix3 m = Matrix3.Identity;

            // Rotation is taken from Axis1 and Axis2 only when both are given; otherwise it stays
            // identity. The third axis is their vector product and is not normalised.
            if (cto.Axis1 != null && cto.Axis2 != null)// Axis1 & Axis2 are optional
            {
                Vector3 axis1 = ConvertDirection(cto.Axis1);
                Vector3 axis2 = ConvertDirection(cto.Axis2);

                Vector3 axis3 = axis1 * axis2;

                m = Matrix3.AxesRotation(axis1, axis2, axis3);
            }

            double s = 1;

            if (cto.Scale != null)// Scale is optional
            {
                // Scale is a plain ratio and is not touched by the length factor.
                s = cto.Scale.Value;
            }

            // LocalOrigin is scaled by the length factor and becomes the translation.
            Vector3 t = ConvertCartesianPoint3(cto.LocalOrigin);

            // compose this in a single transoformation matrix
            Matrix4 result = Matrix4.ComposeMatrix(m, new TALLENEX.Shared.Geometry.Vector3(s, s, s), t);

            return result;
        }

        /// <summary>
        /// Convert IfcMappedItem to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="mappedItem">IfcMappedItem</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertMappedItem(IfcMappedItem mappedItem)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // Mapped items with no source representation give null, and ConvertRepresentation
            // skips them.
            if (mappedItem.MappingSource.MappedRepresentation != null)
            {
                // move the source model to the origin
                TALLENEX.Shared.Geometry.CoordinateSystem source = ConvertAxis2Placement(mappedItem.MappingSource.MappingOrigin);

                // convert the mapped shape
                Matrix4 transformationOp = ConvertCartesianTransformationOperator(mappedItem.MappingTarget);

                // move it to the target (with translation (,,) and rotation, and in this case scaling (??))
                result = ConvertRepresentation(mappedItem.MappingSource.MappedRepresentation);

                // The source geometry is first expressed relative to the mapping origin, and then
                // the target operator applies rotation, scale and translation. Converting the
                // source representation also appends its item types to mRepresentationType and may
                // set the current colour.
                result.TransformGlobalToLocal(source);
                result.Transform(transformationOp);
            }

            return result;
        }

        /// <summary>
        /// Convert IfcRevolvedAreaSolid to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="ras">IfcRevolvedAreaSolid</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertRevolvedAreaSolid(IfcRevolvedAreaSolid ras)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // get the 2d (or 3d) profile
            TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertProfileDef(ras.SweptArea);

            Vector3 origin = ConvertCartesianPoint3(ras.Axis.Location);

            // The axis location and direction are in the profile's frame. The angle is scaled by
            // mPlaneAngleFactor into degrees, so π in radians becomes 180.
            Vector3 axis = ConvertDirection(ras.Axis.Axis);

            // the effectiveness of this method needs a rectilinear (orthogonal) coordinate system, i.e. unmirroed
            TALLENEX.Shared.Geometry.SolidModel.Sweep.RevolveFace(face, origin, axis, mPlaneAngleFactor * ras.Angle.Value, out result);
            
            // 3D coordinate system for the solid, referenced by object placement
            TALLENEX.Shared.Geometry.CoordinateSystem coordinateSystem = ConvertAxis2Placement(ras.Position);
                
            // As with extrusions, the solid moves from its Position frame to the representation
            // frame.
            result.TransformLocalToGlobal(coordinateSystem);
            

            return result;
        }

        /// <summary>
        /// Convert IfcBooleanOperand to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="bo">IfcBooleanOperand</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertBooleanOperand(IfcBooleanOperand bo)
        {
            //*** if repItem has a color get it for it and map it
            if (bo is IfcRepresentationItem)
            {
                IfcRepresentationItem repItem = bo as IfcRepresentationItem;
            
                Color color;

                // An operand with a surface colour sets the element colour, and later conversions
                // can overwrite it.
                if (mRepItemColorMap.TryGetValue(repItem, out color))
                {
                    mCurrentColor = color;
                }
            }

            //*** call coresponding method based on type
            if (bo is IfcFacetedBrep)
            {
                // The supported operands are faceted breps, extrusions, nested Boolean results and
                // surface-curve sweeps.
                return ConvertFacetedBrep(bo as IfcFacetedBrep);
            }
            else if (bo is IfcExtrudedAreaSolid)
            {
                return ConvertExtrudedAreaSolid(bo as IfcExtrudedAreaSolid);
            }
            else if (bo is IfcBooleanResult)
            {
                return ConvertBooleanResult(bo as IfcBooleanResult);
            }
            else if (bo is IfcSurfaceCurveSweptAreaSolid)
            {
                return ConvertSurfaceCurveSweptAreaSolid(bo as IfcSurfaceCurveSweptAreaSolid);
            }
            //concatinate junk
            else if (bo is IfcPolygonalBoundedHalfSpace)
            {
                // Half-space operands yield no solid.
                return null;
            }
            else if (bo is IfcHalfSpaceSolid)
            {
                return null;
            }

            // Other operand types throw with their type name.
            string s = string.Format("Not yet implemented {0} in ConvertBooleanOperand", bo.GetType().Name);

            throw new NotImplementedException(s);
        }

        /// <summary>
        /// Convert IfcBooleanResult to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="br">IfcBooleanResult</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertBooleanResult(IfcBooleanResult br)
        {
            // Both operands are converted, so an unsupported second operand still fails the
            // element, and its colour, if mapped, can replace mCurrentColor.
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid firstSolid = ConvertBooleanOperand(br.FirstOperand);

            TALLENEX.Shared.Geometry.SolidModel.BrepSolid secondSolid = ConvertBooleanOperand(br.SecondOperand);

            // what is the correct method of multiboolean processing, currently we just ignore it
            if (firstSolid != null)
            {
                return firstSolid;
            }
            else
            {
                return null;
            }
        }

        // recurse down the composite curves to find the trimmed line segments and convert them to StruWalker edges
        private List<TALLENEX.Shared.Geometry.SolidModel.Coedge> ConvertCurveToCoedgeList(IfcCurve c)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.Coedge> result = null;

            // Returns an open path: composite curves are converted without joining or closing
            // checks.
            if (c is IfcCompositeCurve)
            {
                result = ConvertCompositeCurve(c as IfcCompositeCurve, false);
            }
            else if (c is IfcTrimmedCurve)
            {
                result = new List<TALLENEX.Shared.Geometry.SolidModel.Coedge>();

                TALLENEX.Shared.Geometry.SolidModel.Edge edge = ConvertTrimmedCurve(c as IfcTrimmedCurve);

                result.Add(new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward));
            }
            else if (c is IfcPolyline)
            {
                result = new List<TALLENEX.Shared.Geometry.SolidModel.Coedge>();

                IfcPolyline pl = c as IfcPolyline;

                // Each polyline segment gets its own two vertices, so consecutive edges touch by
                // position, not through shared Vertex objects.
                for (int i = 0; i < pl.Points.Length - 1; i++)
                {
                    TALLENEX.Shared.Geometry.SolidModel.Vertex v0 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i]));
                    TALLENEX.Shared.Geometry.SolidModel.Vertex v1 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(ConvertCartesianPoint3(pl.Points[i + 1]));

                    TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(v0, v1);

                    TALLENEX.Shared.Geometry.SolidModel.Coedge ce = new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);

                    result.Add(ce);
                }
            }
            else
            {
                string s = string.Format("Not yet implemented {0} in ConvertCurveToCoedgeList", c.GetType().Name);

                throw new NotImplementedException(s);
            }

            return result;
        }

        private Vector2[] ConvertPolyline(IfcPolyline p)
        {
            // Returns the points in file order as 2D vectors in internal length units.
            Vector2[] result = new Vector2[p.Points.Length];

            for (int i = 0; i < p.Points.Length; i++)
            {
                result[i] = ConvertCartesianPoint2(p.Points[i]);
            }

            return result;
        }

        /// <summary>
        /// Convert IfcSweptDiskSolid to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="sds">IfcSweptDiskSolid</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertSweptDiskSolid(IfcSweptDiskSolid sds)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // the sweeping path - can be 3D
            List<TALLENEX.Shared.Geometry.SolidModel.Coedge> cel = ConvertCurveToCoedgeList(sds.Directrix);

            // Swept profile=Circle
            TALLENEX.Shared.Geometry.SolidModel.Face profileFace = null;

            // The circle profile takes the disk radius through the length factor and is swept
            // along the coedge path.
            TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(ConvertLengthMeasure(sds.Radius.Value), out profileFace);

            TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(profileFace, cel, out result);

            return result;
        }

        /// <summary>
        /// Convert IfcPlane to TALLENEX.Shared.Geometry.CoordinateSystem.
        /// </summary>
        /// <param name="p">IfcPlane</param>
        /// <returns>TALLENEX.Shared.Geometry.CoordinateSystem</returns>
        private TALLENEX.Shared.Geometry.CoordinateSystem ConvertPlaneToCoordinateSystem(IfcPlane p)
        {
            // The plane's Position is converted as a 3D placement frame.
            return ConvertAxis2Placement(p.Position);
        }

        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertSurfaceCurveSweptAreaSolid(IfcSurfaceCurveSweptAreaSolid scsas)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // The profile is converted first, so its name enters ProfileDefName even if the
            // directrix type then throws.
            TALLENEX.Shared.Geometry.SolidModel.Face profileCurve = ConvertProfileDef(scsas.SweptArea);// profile converted

            List<TALLENEX.Shared.Geometry.SolidModel.Coedge> direction = null; // the Ifc Directrix list if coedges

            if (scsas.ReferenceSurface is IfcPlane)
            {
                TALLENEX.Shared.Geometry.CoordinateSystem cs = ConvertPlaneToCoordinateSystem(scsas.ReferenceSurface as IfcPlane);

                if (scsas.Directrix is IfcPolyline)
                {
                    // Polyline directrix points become 3D points at z = 0, so n points give n-1
                    // forward edges.
                    Vector2[] polyPoints = ConvertPolyline(scsas.Directrix as IfcPolyline);

                    // translate the points of the polyline to 3d points on the x-y Plane, with z=0
                    direction = new List<TALLENEX.Shared.Geometry.SolidModel.Coedge>();
                    TALLENEX.Shared.Geometry.SolidModel.Vertex beginVertex = null;

                    for (int i = 0; i < polyPoints.Length; i++)
                    {
                        Vector3 point3d = new Vector3(polyPoints[i], 0);

                        TALLENEX.Shared.Geometry.SolidModel.Vertex endVertex = new TALLENEX.Shared.Geometry.SolidModel.Vertex(point3d);

                        // Unlike in ConvertCurveToCoedgeList, consecutive edges here share one
                        // Vertex object, since each end vertex becomes the next start.
                        if (beginVertex != null)
                        {
                            TALLENEX.Shared.Geometry.SolidModel.Edge edge = new TALLENEX.Shared.Geometry.SolidModel.Edge(beginVertex, endVertex);
                            direction.Add(new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward));
                        }

                        beginVertex = endVertex;
                    }

                    TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(profileCurve, direction, out result);
                }
                else if (scsas.Directrix is IfcTrimmedCurve)
                {
                    // A trimmed directrix becomes a single forward coedge.
                    TALLENEX.Shared.Geometry.SolidModel.Edge edge = ConvertTrimmedCurve(scsas.Directrix as IfcTrimmedCurve);

                    TALLENEX.Shared.Geometry.SolidModel.Coedge coedge = new TALLENEX.Shared.Geometry.SolidModel.Coedge(null, edge, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);

                    direction = new List<TALLENEX.Shared.Geometry.SolidModel.Coedge>();

                    direction.Add(coedge);

                    TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(profileCurve, direction, out result);
                }
                else
                {
                    string s = string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid", scsas.Directrix.GetType().Name);

                    throw new NotImplementedException(s);
                }
            }
            else
            {
                // Reference surfaces other than a plane, and directrix curves other than polylines
                // and trimmed curves, throw with their type name.
                string s = string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid", scsas.ReferenceSurface.GetType().Name);

                throw new NotImplementedException(s);
            }

            return result;
        }

        /// <summary>
        /// Convert IfcRepresentationItem to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="ri">IfcRepresentationItem</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertRepresentationItem(IfcRepresentationItem ri)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            // Each supported item type goes to its converter, and its type name plus a dot is
            // appended to mRepresentationType for the element.
            if (ri is IfcFacetedBrep)
            {
                result = ConvertFacetedBrep(ri as IfcFacetedBrep);

                // Names accumulate across items and nested items. A mapped item holding one
                // extrusion gives "IfcExtrudedAreaSolid.IfcMappedItem.", because the inner item is
                // converted, and named, before the outer name is appended.
                mRepresentationType += "IfcFacetedBrep" + ".";
            }
            else if (ri is IfcFaceBasedSurfaceModel)
            {
                result = ConvertFaceBasedSurfaceModel(ri as IfcFaceBasedSurfaceModel);

                mRepresentationType += "IfcFaceBasedSurfaceModel" + ".";
            }
            else if (ri is IfcShellBasedSurfaceModel)
            {
                result = ConvertShellBasedSurfaceModel(ri as IfcShellBasedSurfaceModel);

                mRepresentationType += "IfcShellBasedSurfaceModel" + ".";
            }
            else if (ri is IfcExtrudedAreaSolid)
            {
                result = ConvertExtrudedAreaSolid(ri as IfcExtrudedAreaSolid);

                mRepresentationType += "IfcExtrudedAreaSolid" + ".";
            }
            else if (ri is IfcMappedItem)
            {
                result = ConvertMappedItem(ri as IfcMappedItem);

                mRepresentationType += "IfcMappedItem" + ".";
            }
            else if (ri is IfcRevolvedAreaSolid)
            {
                result = ConvertRevolvedAreaSolid(ri as IfcRevolvedAreaSolid);

                mRepresentationType += "IfcRevolvedAreaSolid" + ".";
            }
            else if (ri is IfcBooleanResult)
            {
                result = ConvertBooleanResult(ri as IfcBooleanResult);

                mRepresentationType += "IfcBooleanResult" + ".";
            }
            else if (ri is IfcSweptDiskSolid)
            {
                result = ConvertSweptDiskSolid(ri as IfcSweptDiskSolid);

                mRepresentationType += "IfcSweptDiskSolid" + ".";
            }
            else if (ri is IfcSurfaceCurveSweptAreaSolid)
            {
                result = ConvertSurfaceCurveSweptAreaSolid(ri as IfcSurfaceCurveSweptAreaSolid);

                mRepresentationType += "IfcSurfaceCurveSweptAreaSolid" + ".";
            }
            else
            {
                // Other item types, including IfcGeometricSet and IfcPolyline, throw with their
                // type name.
                string s = string.Format("Not yet implemented {0} in ConvertRepresentationItem", ri.GetType().Name);

                throw new NotImplementedException(s);
            }

            Color color;

            // The colour lookup comes after conversion, so an item's own colour overrides any
            // colour set by its nested operands or mapped items, and the last coloured item of the
            // element wins.
            if (mRepItemColorMap.TryGetValue(ri, out color))
            {
                mCurrentColor = color;
            }

            return result;
        }

        /// <summary>
        /// Convert IfcRepresentation to TALLENEX.Shared.Geometry.SolidModel.BrepSolid.
        /// </summary>
        /// <param name="r">IfcRepresentation</param>
        /// <returns>TALLENEX.Shared.Geometry.SolidModel.BrepSolid</returns>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertRepresentation(IfcRepresentation r)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.BrepSolid> solidList = new List<TALLENEX.Shared.Geometry.SolidModel.BrepSolid>();

            // Items that give no solid are skipped.
            foreach (IfcRepresentationItem ri in r.Items)
            {
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid = ConvertRepresentationItem(ri);

                if (solid != null)
                {
                    solidList.Add(solid);
                }
            }

            TALLENEX.Shared.Geometry.SolidModel.BrepSolid result = null;

            if (solidList.Count == 1)
            {
                result = solidList[0];
            }
            else if (solidList.Count > 1)
            {
                // take the first solid
                result = solidList[0];

                //moving the cells in each of the solid into the first one
                for (int i = 1; i < solidList.Count; i++)
                {
                    // Several solids are merged by moving the lumps of each further solid into the
                    // first one, which is returned.
                    result.MoveLumps(solidList[i]);
                }
            }

            // With no solid the result is null, and ConvertElement turns that into a failure.
            return result;
        }

        /// <summary>
        /// Convert IfcProductRepresentation to a representation type.
        /// </summary>
        /// <remarks>Our philosophy is to choose the representation that allows the coarsest model on the same basis as the rest of the model.</remarks>
        /// <param name="pr">IfcProductRepresentation</param>
        /// <returns>IfcRepresentation</returns>
        private IfcRepresentation ChooseRepresentation(IfcProductRepresentation pr)
        {
            IfcRepresentation preferredRepresentation = null;
                        
            // Each representation gets a score, and the highest one is chosen. Starting at -1
            // means the first representation is chosen even when none of its items is recognised,
            // since it then scores 0.
            int maxPriority = -1;

            for (int i = 0; i < pr.Representations.Length; i++)
            {
                int repPriority = 0;

                // The score is overwritten by every recognised item, so the last recognised item
                // of a representation sets it: items [IfcExtrudedAreaSolid, IfcBooleanResult]
                // score 6, not 12.
                for (int j = 0; j < pr.Representations[i].Items.Length; j++)
                {
                    IfcRepresentationItem ri = pr.Representations[i].Items[j];// the representation item

                    //*** Presence of certain representation implies ...
                    if (ri is IfcExtrudedAreaSolid)// sun-path sweeps                                   
                    {
                        // Extrusions score highest, then faceted breps, then shell-based and
                        // face-based models, revolutions and disk sweeps, Boolean results, mapped
                        // items and surface-curve sweeps.
                        repPriority = 12;
                    }
                    else if (ri is IfcFacetedBrep)// series of planar faces                          
                    {
                        repPriority = 10;
                    }
                    else if (ri is IfcShellBasedSurfaceModel)// closed shells                           
                    {
                        repPriority = 9;
                    }
                    else if (ri is IfcFaceBasedSurfaceModel)// open shells                             
                    {
                        repPriority = 9;
                    }
                    else if (ri is IfcRevolvedAreaSolid)// rotational sweeps                        
                    {
                        repPriority = 7;
                    }
                    else if (ri is IfcSweptDiskSolid)// path sweeps with circle cross-sections         
                    {
                        repPriority = 7;
                    }
                    else if (ri is IfcBooleanResult)// Boolean operations on basic profile shapes 
                    {
                        repPriority = 6;
                    }
                    else if (ri is IfcMappedItem)                                    
                    {
                        repPriority = 5;
                    }
                    else if (ri is IfcSurfaceCurveSweptAreaSolid)                    
                    {
                        repPriority = 4;
                    }
                    else if (ri is IfcGeometricSet)                          
                    {
                        // IfcGeometricSet and IfcPolyline can be chosen when nothing scores
                        // higher, but ConvertRepresentationItem has no branch for them, so such an
                        // element fails with NotImplementedException.
                        repPriority = 3;
                    }
                    else if (ri is IfcPolyline)                              
                    {
                        repPriority = 2;
                    }
                }

                // Only a strictly higher score replaces the choice, so ties keep the earlier
                // representation. A body with one extrusion, scoring 12, beats one with a mapped
                // item, scoring 5.
                if (repPriority > maxPriority)
                {
                    maxPriority = repPriority;
                    preferredRepresentation = pr.Representations[i];
                }
            }

            // Null only when the product has no representations.
            return preferredRepresentation;
        }

        /// <summary>
        /// Convert an IfcElement to an Entity containing all relevant spatial representation, display properties and associated metadata.
        /// </summary>
        /// <remarks>IfcElements that contain no IfcProductRepresentation are treat as IfcElementAssemblies and are mapped to StruWalker assemblies instead of entities.</remarks>
        /// <param name="element">The IfcElement</param>
        /// <param name="elementIsAssembly">Used to identify elements that are part of IfcElementAssemblies</param>
        /// <returns>The converted entity.</returns>
        private Entity ConvertElement(IfcElement element, bool elementIsAssembly)
        {
            Entity entity = null;
            
            // some elements are  there just for grouping (storeys?) so they have no geometry
            if (element.Representation == null)
            {
                // A parent without geometry becomes an Assembly with the same identifying
                // attributes as an entity, registered in mAssemblyMap so the aggregation pass can
                // add its children.
                if (elementIsAssembly)
                {
                    Assembly assembly = new Assembly(mModel);

                    assembly.SetAttribute<int>("EntityNumber", element.Number);
                    // mRepresentationType is still empty here, since it was reset before this call
                    // and no geometry was converted.
                    assembly.SetAttribute<string>("RepresentationType", mRepresentationType);
                    assembly.SetAttribute<string>("ElementType", element.GetType().Name);
                    assembly.SetAttribute<string>("GlobalId", element.GlobalId.Value);
                    assembly.InstanceID = ToGuid(element.GlobalId.Value).ToString();

                    if (element.ObjectType != null)
                    {
                        assembly.SetAttribute<string>("ObjectType", element.ObjectType.Value.Value);
                    }

                    if (element.Name != null)
                    {
                        assembly.SetAttribute<string>("Name", element.Name.Value.Value);
                    }

                    if (element.Description != null)
                    {
                        assembly.SetAttribute<string>("Description", element.Description.Value.Value);
                    }

                    if (element.Tag != null)
                    {
                        assembly.SetAttribute<string>("Tag", element.Tag.Value.Value);
                    }

                    mModel.AddAssembly(assembly);
                    mAssemblyMap.Add(element, assembly);
                    // Null tells ConvertIfcList that no entity is to be added.
                    return null;
                }
            }

            if (element.Representation == null)
            {          
                // An element without a representation that is not an aggregation parent cannot be
                // converted, and the caller reports it.
                throw new Exception("element has no product representation");
            }

            // An IfcLocalPlacement can reference an IfcAxis2Placement3D or an IfcAxis2Placement2D.
            // A 2D placement is a 3D placement with Z=0
            CoordinateSystem lp = ConvertObjectPlacement(element.ObjectPlacement);

            // build 3d model from Representation
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid = null;

            // pick up from list of representation
            IfcRepresentation chosenRepresentation = ChooseRepresentation(element.Representation);

            // Convert it
            if (chosenRepresentation != null)
            {
                // Converting the chosen representation fills mRepresentationType, mProfileDefName
                // and possibly mCurrentColor for this element.
                solid = ConvertRepresentation(chosenRepresentation);                
            }

            // this hits us if there is no representation function matched for the product
            // in which case we must hit the recieving method)
            if (solid == null)
            {    
                // Also reached when every item of the chosen representation yielded no solid, such
                // as a Boolean result whose first operand is a half-space.
                throw new Exception("failed to convert the product representation"); 
            }

            Body result = new Body(mModel, solid, true);// to adjust the body to use the SolidModel instance  

            // absolute or relative location
            Matrix4 m = Matrix4.ComposeMatrix(lp.Axes, Vector3.One, lp.Origin);

            // The solid stays in the element's local frame; the placement enters only through m,
            // built from the placement axes and origin with unit scale.
            entity = new Entity(mModel, result, m);

            // the repesentation type
            entity.SetAttribute<int>("EntityNumber", element.Number);
            entity.SetAttribute<string>("RepresentationType", mRepresentationType);
            entity.SetAttribute<string>("ElementType", element.GetType().Name);
            entity.SetAttribute<string>("GlobalId", element.GlobalId.Value);
            entity.SetInstanceID(ToGuid(element.GlobalId.Value).ToString());
            // Holds every profile name met while converting this element, concatenated, and is
            // empty when no profile carried a name.
            entity.SetAttribute<string>("ProfileDefName", mProfileDefName);

            if (element.ObjectType != null)
            {
                entity.SetAttribute<string>("ObjectType", element.ObjectType.Value.Value);
            }

            if (element.Name != null)
            {
                entity.SetAttribute<string>("Name", element.Name.Value.Value);
            }

            if (element.Description != null)
            {
                entity.SetAttribute<string>("Description", element.Description.Value.Value);
            }

            if (element.Tag != null)
            {
                entity.SetAttribute<string>("Tag", element.Tag.Value.Value);
            }

            // A colour from the file takes precedence; otherwise ColorByType picks one from the
            // IFC class name.
            if (mCurrentColor != null)
            {
                entity.SetInitialColor((Color)mCurrentColor);
            }
            else
            {
                entity.SetInitialColor(ColorByType(element.GetType().Name));
            }
            
           
            entity.SetDisplayDefaults();
          
            return entity;
        }
    }
}
