/*
 * Converts a list of parsed IFC2X STEP entities into entities of a StruWalkerModel, giving each
 * building element a boundary-representation body, a placement matrix and a set of typed
 * attributes. ConvertIfcList drives the whole process. It sorts the input by entity type, reads
 * the first project's units into scale factors, and converts each element through placement,
 * representation choice and a tree of geometry converters for profiles, sweeps, face sets and
 * curves. It then attaches opening, fill, property, quantity and material data through the
 * element-to-entity map. Every measure and geometry conversion reads the unit factors
 * (mLengthFactor, mAreaFactor and the others), so they must be set before elements convert.
 * mRepresentationType and mProfileDefName collect text while one element converts, and a failure
 * for one element or relationship goes to mMessages while the loop carries on.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using System.Reflection;
using StruMIS.BIMReview.Interop.IFC;
using StruMIS.BIMReview.Interop.IFC.IFC2X;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using TALLENEX.Shared.Utility;
using BIMConnect;
using TALLENEX.Shared.StruCad;
using System.ComponentModel;

namespace TALLENEX.Applications.StruWalker.Controls.IFC
{
    public partial class Ifc2XConverter : IfcConverter
    {
        /// <summary>
        /// Backing delegate for ProgressEvent. An event declared with explicit add and remove
        /// accessors cannot be raised through its own name, so ReportProgress invokes this field
        /// instead.
        /// </summary>
        private ProgressChangedEventHandler _ProgressEvent;
        /// <summary>
        /// Links each IFC element that converted successfully to the Entity created for it. It is
        /// filled in the element loop of ConvertIfcList and read afterwards when void, fill and
        /// relationship attributes are attached, so those steps only reach elements that converted.
        /// Keys are element instances, and ConvertIfcList does not clear the map, so adding the
        /// same element instance a second time throws inside the per-element try block.
        /// </summary>
        private Dictionary<IfcElement, Entity> mElementMap = new Dictionary<IfcElement, Entity>();

        public Ifc2XConverter(StruWalkerModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Subscriptions are stored on _ProgressEvent. Handlers receive this converter as sender
        /// and a ProgressChangedEventArgs whose percentage rises towards 100 as elements are
        /// processed.
        /// </summary>
        public override event ProgressChangedEventHandler ProgressEvent
        {
            add { _ProgressEvent += value; }
            remove { _ProgressEvent -= value; }
        }
        
        /// <summary>
        /// Entry point of the conversion, and the order of its phases matters. Attribute
        /// definitions are registered first because ConvertElement sets them by name. Units come
        /// next because every length, area, volume, angle and mass conversion multiplies by the
        /// factors they set. Elements are converted before any relationship so that mElementMap
        /// holds every entity the relationships refer to. elementCount receives the number of
        /// IfcElement entities found, whether or not they converted.
        /// </summary>
        public override void ConvertIfcList(List<StepEntity> entityList, ref int elementCount)
        {
            // Add user attribute definitions
            mModel.AddAttributeDefinition("EntityNumber", typeof(int));
            mModel.AddAttributeDefinition("RepresentationType", typeof(string));
            mModel.AddAttributeDefinition("GlobalId", typeof(string));
            mModel.AddAttributeDefinition("Name", typeof(string));
            mModel.AddAttributeDefinition("Description", typeof(string));
            mModel.AddAttributeDefinition("ProfileDefName", typeof(string));
            mModel.AddAttributeDefinition("ElementType", typeof(string));
            mModel.AddAttributeDefinition("ObjectType", typeof(string));
            mModel.AddAttributeDefinition("Tag", typeof(string));

            // Sort entities by type
            List<StepEntity> otherEntities = new List<StepEntity>();
            List<IfcProject> projectList = new List<IfcProject>();
            List<IfcRelAggregates> relationshipList = new List<IfcRelAggregates>();
            List<IfcElement> elementList = new List<IfcElement>();
            List<IfcSpatialStructureElement> structureList = new List<IfcSpatialStructureElement>();
            List<IfcRelationship> attributeAssignements = new List<IfcRelationship>();
            List<IfcRelVoidsElement> voidsList = new List<IfcRelVoidsElement>();
            List<IfcRelFillsElement> fillsList = new List<IfcRelFillsElement>();
            // Sorts the input by runtime type into one list per phase. The checks run in order and
            // stop at the first match, so each entity lands in at most one list. Property sets are
            // dropped here because they are reached through IfcRelDefinesByProperties, and
            // anything unmatched goes to otherEntities.
            foreach (StepEntity entity in entityList)
            {
                if (entity is IfcElement)
                    elementList.Add(entity as IfcElement);
                else if (entity is IfcRelAggregates)
                    relationshipList.Add(entity as IfcRelAggregates);
                else if (entity is IfcSpatialStructureElement)
                    structureList.Add(entity as IfcSpatialStructureElement);
                else if (entity is IfcRelDefinesByProperties ||
                         entity is IfcRelAssociatesMaterial ||
                         entity is IfcRelDefinesByType)
                    attributeAssignements.Add(entity as IfcRelationship);
                else if (entity is IfcProject)
                    projectList.Add(entity as IfcProject);
                else if (entity is IfcRelVoidsElement)
                    voidsList.Add(entity as IfcRelVoidsElement);
                else if (entity is IfcRelFillsElement)
                    fillsList.Add(entity as IfcRelFillsElement);
                else if (!(entity is IfcPropertySet))
                    otherEntities.Add(entity);
            }

            // Set model unit conversions 
            if (projectList.Count > 0)
            {
                // Only the first IfcProject is read. ToGuid turns its GlobalId into a Guid that
                // becomes the model identifier, and its units set the scale factors. Without a
                // project the factors keep whatever values they already hold. SetProjectProperties
                // sits outside any try block, so an unsupported unit ends the whole call with
                // NotImplementedException.
                mModel.Identifier = ToGuid(projectList[0].GlobalId.Value).ToString();
                SetProjectProperties(projectList[0]);
            }

            // Create model elements
            int elementNumber = 0;
            int percentComplete = 0;
            // Each element adds an equal share of 100 percent. With 200 elements the step is 0.5,
            // so the integer percentage changes, and progress is reported, on every second
            // element. With no elements the float division gives infinity, but the loop below
            // never runs.
            float progressStep = 100.0f / elementList.Count;
            float progressValue = 0.0f;
            foreach (IfcElement element in elementList)
            {
                try
                {
                    // ConvertRepresentationItem and ConvertProfileDef append to these two fields
                    // while the element converts, and ConvertElement copies them into attributes.
                    // They are emptied before each element so that one element's text does not
                    // carry into the next.
                    mRepresentationType = string.Empty;
                    mProfileDefName = string.Empty;

                    // Convert element
                    Entity entity = ConvertElement(element);

                    // Add element and its properties if successful
                    if (entity != null)
                    {
                        // The map entry is made before AddEntity. If the same element instance
                        // appears again, Add throws, and the catch below turns that into a message
                        // before the entity reaches the model.
                        mElementMap.Add(element, entity);

                        mModel.AddEntity(entity);

                        // Convert element properties
                        AttributeCollection elementProperties = ConvertElementProperties(element);
                        // The element's own properties are assigned before any property set,
                        // quantity or material. AssignAttributeCollection never overwrites an
                        // existing value, so when a definition appears in both places, the
                        // element's own value is kept.
                        AssignAttributeCollection(elementProperties, element);
                    }
                }
                catch (Exception ex)
                {
                    // Any exception from conversion, attribute assignment or the map lands here.
                    // The element is skipped, and mMessages records its IFC type, its GlobalId and
                    // the exception text before the loop moves on to the next element.
                    string msg = string.Format("Cannot convert {0} GlobalId=\"{1}\" with: {2}",
                                               element.GetType().Name, element.GlobalId.Value, ex.Message);
                    mMessages.Add(msg);
                }

                // Report progress
                progressValue += progressStep;
                // Progress is raised only when the integer part changes. With 8 elements the step
                // is 12.5, so the reported values are 12, 25, 37, 50, 62, 75, 87 and 100. Failed
                // elements still advance the progress.
                if ((int)progressValue != percentComplete)
                {
                    percentComplete = (int)progressValue;
                    ReportProgress(percentComplete);
                }
            }

            // Convert entities
            Dictionary<IfcElement, string> voidElementMap = new Dictionary<IfcElement, string>();
            // Groups opening GlobalIds by the building element they cut, joined with commas in the
            // order the relationships appear. For example, a wall voided by openings A and then B
            // maps to A,B.
            foreach (IfcRelVoidsElement relVoidsElement in voidsList)
            {
                string voidElements = null;
                if (voidElementMap.TryGetValue(relVoidsElement.RelatingBuildingElement, out voidElements))
                {
                    voidElements += ",";
                    voidElements += relVoidsElement.RelatedOpeningElement.GlobalId.Value;
                    voidElementMap[relVoidsElement.RelatingBuildingElement] = voidElements;
                }
                else
                {
                    voidElementMap.Add(relVoidsElement.RelatingBuildingElement, relVoidsElement.RelatedOpeningElement.GlobalId.Value);
                }
            }

            if (voidElementMap.Count > 0)
            {
                // The VoidElements definition is added to the model only when at least one void
                // relationship exists.
                AttributeDefinition voidElements = mModel.AddAttributeDefinition("VoidElements", typeof(string));
                foreach (IfcElement voidElement in voidElementMap.Keys)
                {
                    Entity modelElement = null;
                    // A host that was not converted has no map entry, so its void list is dropped
                    // without a message.
                    if (mElementMap.TryGetValue(voidElement, out modelElement))
                        modelElement.Attributes.Add(voidElements, voidElementMap[voidElement]);
                }
            }

            // The same grouping for fills, keyed by the opening: each opening collects the
            // GlobalIds of the building elements that fill it, comma-joined in relationship order.
            Dictionary<IfcOpeningElement, string> fillElementMap = new Dictionary<IfcOpeningElement, string>();
            foreach (IfcRelFillsElement fillsVoidElement in fillsList)
            {
                string fillElements = null;
                if (fillElementMap.TryGetValue(fillsVoidElement.RelatingOpeningElement, out fillElements))
                {
                    fillElements += ",";
                    fillElements += fillsVoidElement.RelatedBuildingElement.GlobalId.Value;
                    fillElementMap[fillsVoidElement.RelatingOpeningElement] = fillElements;
                }
                else
                {
                    fillElementMap.Add(fillsVoidElement.RelatingOpeningElement, fillsVoidElement.RelatedBuildingElement.GlobalId.Value);
                }
            }

            if (fillElementMap.Count > 0)
            {
                AttributeDefinition fillElements = mModel.AddAttributeDefinition("FillElements", typeof(string));
                foreach (IfcOpeningElement fillElement in fillElementMap.Keys)
                {
                    Entity hostElement = null;
                    // The FillElements attribute goes on the opening's own entity, so it appears
                    // only when the opening itself was converted as an element.
                    if (mElementMap.TryGetValue(fillElement, out hostElement))
                        hostElement.Attributes.Add(fillElements, fillElementMap[fillElement]);
                }
            }

            // Runs after the element loop so that mElementMap already holds every converted
            // element. Each relationship has its own try block, so a failure loses only that
            // relationship's attributes.
            foreach (IfcRelationship relationship in attributeAssignements)
            {
                try
                {
                    AttributeCollection atts = null;
                    if (relationship is IfcRelDefinesByProperties)
                    {
                        IfcRelDefinesByProperties rdbp = relationship as IfcRelDefinesByProperties;
                        // A relationship with no related objects has nowhere to put its
                        // attributes. Throwing here sends it to the catch below, which records its
                        // entity number.
                        if (rdbp.RelatedObjects == null)
                            throw new Exception(string.Format("IfcRelDefinesByProperties #{0} with no related objects",
                                                 rdbp.Number));

                        atts = ConvertRelDefinesByProperties(rdbp);
                        // RelatedObjects is passed as the params array, so the same collection is
                        // offered to every related object. Objects that are not converted
                        // IfcElements are skipped inside AssignAttributeCollection.
                        AssignAttributeCollection(atts, rdbp.RelatedObjects);
                    }
                    else if (relationship is IfcRelAssociatesMaterial)
                    {
                        IfcRelAssociatesMaterial ram = relationship as IfcRelAssociatesMaterial;
                        if (ram.RelatedObjects == null)
                            throw new Exception(string.Format("IfcRelAssociatesMaterial #{0} with no related objects",
                                                 ram.Number));

                        atts = ConvertRelAssociatesMaterial(ram);
                        AssignAttributeCollection(atts, ram.RelatedObjects);
                    }
                    else if (relationship is IfcRelDefinesByType)
                    {
                        IfcRelDefinesByType rdbt = relationship as IfcRelDefinesByType;
                        // Type relationships are only checked for related objects; no attributes
                        // are produced from them.
                        if (rdbt.RelatedObjects == null)
                            throw new Exception(string.Format("IfcRelDefinesByType #{0} with no related objects",
                                                 rdbt.Number));

                        // Relationship not yet used
                    }
                }
                catch (Exception ex)
                {
                    // The relationship is identified by its IFC type and its STEP entity number.
                    string msg = string.Format("Cannot convert {0}, entity number {1}, with: {2}",
                                               relationship.GetType().Name, relationship.Number, ex.Message);
                    mMessages.Add(msg);
                }
            }

            // Counts every element found in the input, including the ones that failed and appear
            // only in mMessages.
            elementCount = elementList.Count;
        }

        /// <summary>
        /// Raises the progress event with the given percentage and no user state, and does nothing
        /// when no handler is subscribed.
        /// </summary>
        private void ReportProgress(int progressValue)
        {
            if (_ProgressEvent != null)
                _ProgressEvent(this, new ProgressChangedEventArgs(progressValue, null));
        }

        /// <summary>
        /// Builds attributes from the element's public properties by reflection. Enum values become
        /// their names, IfcValue wrappers go through ConvertValue, and null results are dropped.
        /// Any other object is stored unchanged, so its runtime type becomes part of the attribute
        /// key in AddAttributeToCollection.
        /// </summary>
        private AttributeCollection ConvertElementProperties(IfcElement element)
        {
            AttributeCollection elementProperties = new AttributeCollection();

            Type elementType = element.GetType();
            PropertyInfo[] props = elementType.GetProperties();
            foreach (PropertyInfo prop in props)
            {
                // Only properties declared on the element's exact runtime class are taken, and
                // those inherited from base classes are skipped. Values read through the
                // IfcElement base, such as GlobalId, Name, Description, ObjectType and Tag, are
                // set explicitly in ConvertElement instead.
                if (prop.DeclaringType == elementType)
                {
                    object value = prop.GetValue(element, null);
                    if (value != null)
                    {
                        // Enum values are stored as their names rather than as enum objects.
                        if (value.GetType().IsEnum)
                        {
                            value = value.ToString();
                        }
                        else if (value is IfcValue)
                        {
                            // ConvertValue returns null for an unhandled IfcValue subtype, and
                            // AddAttributeToCollection then ignores that value.
                            value = ConvertValue(value as IfcValue);
                        }
                        AddAttributeToCollection(prop.Name, value, elementProperties);
                    }
                }
            }

            return elementProperties;
        }

        /// <summary>
        /// Reads the project's units in context and stores a factor for each length, area, volume,
        /// plane angle and mass unit, the only kinds that change later conversions. A later unit of
        /// the same kind overwrites an earlier factor. Derived and monetary units are skipped. Any
        /// other unit class, or an SI or conversion-based unit of a type missing from the switch,
        /// throws NotImplementedException.
        /// </summary>
        private void SetProjectProperties(IfcProject project)
        {
            // Get length factor
            foreach (IfcUnit unit in project.UnitsInContext.Units)
            {
                IfcUnitEnum unitEnum = IfcUnitEnum.USERDEFINED;
                double factor = 1.0;

                if (unit is IfcSIUnit || unit is IfcConversionBasedUnit)
                {
                    // For example, a length unit in millimetres gives LENGTHUNIT with factor 1,
                    // and metres give factor 1000, so coordinates given in metres are later stored
                    // as millimetres.
                    GetUnitConversion(unit, out unitEnum, out factor);

                    // Conversion factor
                    switch (unitEnum)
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
                            // These kinds are recognised but not stored, and the value converters
                            // pass values of these kinds on unscaled.
                            break;
                        case IfcUnitEnum.LENGTHUNIT:
                            mLengthFactor = factor;
                            break;
                        case IfcUnitEnum.AREAUNIT:
                            mAreaFactor = factor;
                            break;
                        case IfcUnitEnum.VOLUMEUNIT:
                            mVolumeFactor = factor;
                            break;
                        case IfcUnitEnum.PLANEANGLEUNIT:
                            mPlaneAngleFactor = factor;
                            break;
                        case IfcUnitEnum.MASSUNIT:
                            mMassFactor = factor;
                            break;
                        // Any other unit type reaching this switch ends the conversion with
                        // NotImplementedException.
                        default:
                            throw new NotImplementedException();
                    }
                }
                else if (unit is IfcDerivedUnit || unit is IfcMonetaryUnit)
                {
                    // Derived and monetary units are ignored
                }
                else
                {
                    // A unit class other than SI, conversion-based, derived or monetary is not
                    // handled and throws.
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Returns the unit kind and the factor that turns a value in this unit into application
        /// units. These are millimetres for length, mm² for area, mm³ for volume, degrees for plane
        /// angle, kilograms for mass, and the plain SI unit for the other kinds. Only the base unit
        /// of each kind and a few prefixes are accepted, and every other combination throws
        /// NotImplementedException. Conversion-based units recurse into their component unit and
        /// multiply by the stated value.
        /// </summary>
        private void GetUnitConversion(IfcUnit unit, out IfcUnitEnum unitEnum, out double factor)
        {
            unitEnum = IfcUnitEnum.USERDEFINED;
            factor = 1.0;

            if (unit is IfcSIUnit)
            {
                IfcSIUnit ifcSIUnit = unit as IfcSIUnit;

                // Units given by explicit dimensional exponents are not handled.
                if (ifcSIUnit.Dimensions != null)
                    throw new NotImplementedException();

                // Get unit type
                unitEnum = ifcSIUnit.UnitType;

                // Unit type = LENGTHUNIT
                if (ifcSIUnit.UnitType == IfcUnitEnum.LENGTHUNIT && ifcSIUnit.Name == IfcSIUnitName.METRE)
                {
                    // Base factor is 1000 application units (mm) for 1 meter
                    factor = 1000.0;

                    // Use the optional prefix
                    if (ifcSIUnit.Prefix != null)
                    {
                        // Equivalent to standard application units
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                            factor = 1.0;
                        // Multiply by 10 to convert to mm
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                            factor = 10.0;
                        // Unit not implemented yet
                        else
                            throw new NotImplementedException();
                    }
                }
                // Unit type = AREAUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.AREAUNIT && ifcSIUnit.Name == IfcSIUnitName.SQUARE_METRE)
                {
                    // Base factor is 1000 * 1000 application units (mm^2) for 1 square meter
                    factor = 1.0e6;

                    // Use the optional prefix
                    if (ifcSIUnit.Prefix != null)
                    {
                        // Equivalent to standard application units
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                            factor = 1.0;
                        // Multiply by 10 * 10 to convert to mm^2 (cm^2)
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                            factor = 10.0 * 10.0;
                        // Unit not implemented yet
                        else
                            throw new NotImplementedException();
                    }
                }
                // Unit type = VOLUMEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.VOLUMEUNIT && ifcSIUnit.Name == IfcSIUnitName.CUBIC_METRE)
                {
                    // Base factor is 1000 * 1000 * 1000 application units (mm^3) for 1 cubic meter
                    factor = 1.0e9;

                    // Use the optional prefix
                    if (ifcSIUnit.Prefix != null)
                    {
                        // Equivalent to standard application units
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.MILLI)
                            factor = 1.0;
                        // Multiply by 10 * 10 * 10 to convert to mm^3 (cm^3)
                        else if (ifcSIUnit.Prefix.Value == IfcSIPrefix.CENTI)
                            factor = 10.0 * 10.0 * 10.0;
                        // Unit not implemented yet
                        else
                            throw new NotImplementedException();
                    }
                }
                // Unit type = PLANEANGLEUNIT
                else if ((ifcSIUnit.UnitType == IfcUnitEnum.PLANEANGLEUNIT && ifcSIUnit.Name == IfcSIUnitName.RADIAN))
                {
                    // Convert radians to application units (deg)
                    factor = MathExtensions.RADIANS_TO_DEGREES;

                    // A radian with any prefix is rejected; only plain radians are converted.
                    if (ifcSIUnit.Prefix != null)
                    {
                        // Unit not implemented yet
                        throw new NotImplementedException();
                    }
                }
                // Unit type = SOLIDANGLEUNIT
                else if ((ifcSIUnit.UnitType == IfcUnitEnum.SOLIDANGLEUNIT && ifcSIUnit.Name == IfcSIUnitName.STERADIAN))
                {
                    // Base factor is 1 application unit (sr)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = THERMODYNAMICTEMPERATUREUNIT
                else if ((ifcSIUnit.UnitType == IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT && ifcSIUnit.Name == IfcSIUnitName.DEGREE_CELSIUS))
                {
                    // Base factor is 1 application unit (degree Celsius)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = MASSUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.MASSUNIT && ifcSIUnit.Name == IfcSIUnitName.GRAM)
                {
                    // Base factor is 0.001 application units (kg) for 1 gram
                    factor = 0.001;

                    // Use the optional prefix
                    if (ifcSIUnit.Prefix != null)
                    {
                        // Equivalent to standard application units
                        if (ifcSIUnit.Prefix.Value == IfcSIPrefix.KILO)
                            factor = 1.0;
                        // Unit not implemented yet
                        else
                            throw new NotImplementedException();
                    }
                }
                // Unit type = TIMEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.TIMEUNIT && ifcSIUnit.Name == IfcSIUnitName.SECOND)
                {
                    // Base factor is 1 application unit (sec)
                    factor = 1.0;
                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = LUMINOUSFLUXUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.LUMINOUSFLUXUNIT && ifcSIUnit.Name == IfcSIUnitName.LUMEN)
                {
                    // Base factor is 1 application unit
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = FORCEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.FORCEUNIT && ifcSIUnit.Name == IfcSIUnitName.NEWTON)
                {
                    // Base factor is 1 application unit (N)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = ELECTRICCURRENTUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICCURRENTUNIT && ifcSIUnit.Name == IfcSIUnitName.AMPERE)
                {
                    // Base factor is 1 application unit (A)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = ELECTRICVOLTAGEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICVOLTAGEUNIT && ifcSIUnit.Name == IfcSIUnitName.VOLT)
                {
                    // Base factor is 1 application unit (V)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = ELECTRICRESISTANCEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ELECTRICRESISTANCEUNIT && ifcSIUnit.Name == IfcSIUnitName.OHM)
                {
                    // Base factor is 1 application unit (ohm)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = POWERUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.POWERUNIT && ifcSIUnit.Name == IfcSIUnitName.WATT)
                {
                    // Base factor is 1 application unit (W)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = PRESSUREUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.PRESSUREUNIT && ifcSIUnit.Name == IfcSIUnitName.PASCAL)
                {
                    // Base factor is 1 application unit (pa)
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = ILLUMINANCEUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.ILLUMINANCEUNIT && ifcSIUnit.Name == IfcSIUnitName.LUX)
                {
                    // Like the other kinds without a stored factor, illuminance, frequency and
                    // luminous intensity keep factor 1, and their values are never rescaled in
                    // this converter.
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = FREQUENCYUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.FREQUENCYUNIT && ifcSIUnit.Name == IfcSIUnitName.HERTZ)
                {
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                // Unit type = LUMINOUSINTENSITYUNIT
                else if (ifcSIUnit.UnitType == IfcUnitEnum.LUMINOUSINTENSITYUNIT && ifcSIUnit.Name == IfcSIUnitName.CANDELA)
                {
                    factor = 1.0;

                    // Prefixes not supported
                    if (ifcSIUnit.Prefix != null)
                        throw new NotImplementedException();
                }
                else
                {
                    // Reached when the unit type and SI name do not form one of the pairs above,
                    // for example an area unit named as plain METRE or a length unit named GRAM.
                    throw new NotImplementedException();
                }
            }
            else if (unit is IfcConversionBasedUnit)
            {
                // A conversion-based unit is defined as a value times another unit. For example,
                // an inch given as 0.0254 of a metre gets 1000 from the recursive call for the
                // metre, and 1000 × 0.0254 gives 25.4 millimetres per inch. A degree given as a
                // plane angle measure in radians yields RADIANS_TO_DEGREES times that measure.
                IfcConversionBasedUnit ifcConversionBasedUnit = unit as IfcConversionBasedUnit;

                double conversionFactor = 1.0;
                IfcUnitEnum conversionUnitEnum = IfcUnitEnum.USERDEFINED;

                // The component unit's own kind is discarded, and the kind reported is this unit's
                // UnitType. The recursion also accepts a conversion-based component, multiplying
                // the factors along the chain.
                GetUnitConversion(ifcConversionBasedUnit.ConversionFactor.UnitComponent, out conversionUnitEnum, out conversionFactor);

                unitEnum = ifcConversionBasedUnit.UnitType;

                // Only these six value types are accepted for the numeric part, and any other
                // throws.
                if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcRatioMeasure)
                {
                    IfcRatioMeasure ifcRatioMeasure = (IfcRatioMeasure)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcRatioMeasure.Value;
                }
                else if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcReal)
                {
                    IfcReal ifcReal = (IfcReal)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcReal.Value;
                }
                else if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcPlaneAngleMeasure)
                {
                    IfcPlaneAngleMeasure ifcRatioMeasure =
                        (IfcPlaneAngleMeasure)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcRatioMeasure.Value;
                }
                else if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcLengthMeasure)
                {
                    IfcLengthMeasure ifcLengthMeasure = (IfcLengthMeasure)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcLengthMeasure.Value;    
                }
                else if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcForceMeasure)
                {
                    IfcForceMeasure ifcForceMeasure = (IfcForceMeasure)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcForceMeasure.Value;
                }
                else if (ifcConversionBasedUnit.ConversionFactor.ValueComponent is IfcPressureMeasure)
                {
                    IfcPressureMeasure ifcPressureMeasure = (IfcPressureMeasure)ifcConversionBasedUnit.ConversionFactor.ValueComponent;
                    factor = conversionFactor * ifcPressureMeasure.Value;
                }
                else
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Copies every attribute in atts onto each object that is a converted IfcElement. A null
        /// collection, and objects with no entity, are ignored. When the entity already has a value
        /// for a definition, the existing value stays, so the first collection to set a definition
        /// wins and later ones cannot change it.
        /// </summary>
        private void AssignAttributeCollection(AttributeCollection atts, params IfcRoot[] objects)
        {
            if (atts != null)
            {
                foreach (IfcRoot root in objects)
                {
                    if ((root is IfcElement) && mElementMap.ContainsKey(root as IfcElement))
                    {
                        Entity entity = mElementMap[root as IfcElement];
                        foreach (KeyValuePair<AttributeDefinition, object> kvp in atts)
                        {
                            if (entity.Attributes.ContainsKey(kvp.Key))
                            {
                                // Duplicate attribute
                                object o = entity.Attributes[kvp.Key];
                            }
                            else
                            {
                                // New Attribute
                                entity.Attributes.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Turns a material association into name attributes. A single material gives Material, and
        /// a list gives Material0, Material1 and so on in list order. A layer set, used directly or
        /// through a layer set usage, gives MaterialLayer{i} and MaterialLayerThickness{i} for each
        /// layer. Any other material select yields an empty collection.
        /// </summary>
        private AttributeCollection ConvertRelAssociatesMaterial(IfcRelAssociatesMaterial ram)
        {
            AttributeCollection atts = new AttributeCollection();

            if (ram.RelatingMaterial is IfcMaterial)
            {
                IfcMaterial material = ram.RelatingMaterial as IfcMaterial;
                AddAttributeToCollection("Material", material.Name.Value, atts);
            }
            else if (ram.RelatingMaterial is IfcMaterialList)
            {
                IfcMaterialList materialList = ram.RelatingMaterial as IfcMaterialList;
                for (int i = 0; i < materialList.Materials.Length; i++)
                {
                    IfcMaterial material = materialList.Materials[i];
                    AddAttributeToCollection("Material" + i, material.Name.Value, atts);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSetUsage)
            {
                IfcMaterialLayerSetUsage materialLayerSetUsage = ram.RelatingMaterial as IfcMaterialLayerSetUsage;
                for (int i = 0; i < materialLayerSetUsage.ForLayerSet.MaterialLayers.Length; i++)
                {
                    IfcMaterialLayer materialLayer = materialLayerSetUsage.ForLayerSet.MaterialLayers[i];
                    if (materialLayer.Material != null)
                        AddAttributeToCollection("MaterialLayer" + i, materialLayer.Material.Name.Value, atts);

                   // Layer thickness is scaled to application length, so a 0.2 layer in a
                   // metre-based file becomes a Length of 200. A layer without a material still
                   // gets its thickness attribute, so the index i stays the same across both
                   // attribute series.
                   Length thickness = (Length)ConvertLengthMeasure(materialLayer.LayerThickness.Value);
                   AddAttributeToCollection("MaterialLayerThickness" + i, thickness, atts);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSet)
            {
                IfcMaterialLayerSet materialLayerSet = ram.RelatingMaterial as IfcMaterialLayerSet;
                for (int i = 0; i < materialLayerSet.MaterialLayers.Length; i++)
                {
                    IfcMaterialLayer materialLayer = materialLayerSet.MaterialLayers[i];
                    if (materialLayer.Material != null)
                        AddAttributeToCollection("MaterialLayer" + i, materialLayer.Material.Name.Value, atts);

                    Length thickness = (Length)ConvertLengthMeasure(materialLayer.LayerThickness.Value);
                    AddAttributeToCollection("MaterialLayerThickness" + i, thickness, atts);
                }
            }

            return atts;
        }

        /// <summary>
        /// Dispatches on the property definition. Property sets and element quantities are
        /// converted, and any other definition type throws, which the relationship loop records as
        /// a message.
        /// </summary>
        private AttributeCollection ConvertRelDefinesByProperties(IfcRelDefinesByProperties rdbp)
        {
            AttributeCollection atts = null;
            if (rdbp.RelatingPropertyDefinition is IfcPropertySet)
            {
                atts = ConvertPropertySet((rdbp.RelatingPropertyDefinition as IfcPropertySet));
            }
            else if (rdbp.RelatingPropertyDefinition is IfcElementQuantity)
            {
                atts = ConvertElementQuantity((rdbp.RelatingPropertyDefinition as IfcElementQuantity));
            }
            else
            {
                throw new NotImplementedException();
            }

            return atts;
        }

        /// <summary>
        /// Converts one quantity into a typed value scaled to application units. Area, length,
        /// volume and weight use the project factors, and counts are returned unchanged. For
        /// example, an area of 2.5 in a square-metre file becomes an Area of 2.5e6 (mm²).
        /// </summary>
        private object ConvertPhysicalQuantity(IfcPhysicalQuantity physicalQuantity)
        {
            object value = null;

            if  (physicalQuantity is IfcQuantityArea)
            {
                IfcQuantityArea qa = physicalQuantity as IfcQuantityArea;
                Area area = (Area)(mAreaFactor * qa.AreaValue.Value);
                value = area;
            }
            else if (physicalQuantity is IfcQuantityCount)
            {
                IfcQuantityCount qc = physicalQuantity as IfcQuantityCount;
                value = qc.CountValue.Value;
            }
            else if (physicalQuantity is IfcQuantityLength)
            {
                IfcQuantityLength ql = physicalQuantity as IfcQuantityLength;
                Length length = (Length)ConvertLengthMeasure(ql.LengthValue);
                value = length;
            }
            else if (physicalQuantity is IfcQuantityVolume)
            {
                IfcQuantityVolume qv = physicalQuantity as IfcQuantityVolume;
                Volume volume = (Volume)(mVolumeFactor * qv.VolumeValue.Value);
                value = volume;
            }
            else if (physicalQuantity is IfcQuantityWeight)
            {
                IfcQuantityWeight qw = physicalQuantity as IfcQuantityWeight;
                Mass mass = (Mass)(mMassFactor * qw.WeightValue.Value);
                value = mass;
            }
            else
            {
                throw new NotImplementedException();
            }
            return value;
        }

        /// <summary>
        /// Each quantity becomes an attribute under its own name. An unsupported quantity type
        /// throws from ConvertPhysicalQuantity, and the whole quantity set is lost for that
        /// relationship.
        /// </summary>
        private AttributeCollection ConvertElementQuantity(IfcElementQuantity elementQuantity)
        {
            AttributeCollection atts = new AttributeCollection();
            foreach (IfcPhysicalQuantity physicalQuantity in elementQuantity.Quantities)
            {
                object value = ConvertPhysicalQuantity(physicalQuantity);
                if (value != null)
                {
                    AddAttributeToCollection(physicalQuantity.Name.Value, value, atts);
                }
            }
            return atts;
        }

        /// <summary>
        /// Converts an IFC measure into a number or a typed quantity. Volume, mass, area and length
        /// are scaled by the project factors into Volume, Mass, Area and Length. Plane angles are
        /// scaled into degrees but stay plain numbers, and every other measure is returned as
        /// stored. Unhandled measure types give null, which callers drop.
        /// </summary>
        private object ConvertMeasureValue(IfcMeasureValue value)
        {
            if (value is IfcVolumeMeasure)
            {
                Volume vol = (Volume)(mVolumeFactor * ((IfcVolumeMeasure)value).Value);
                return vol;
            }
            else if (value is IfcTimeMeasure)
            {
                return ((IfcTimeMeasure)value).Value;
            }
            else if (value is IfcThermodynamicTemperatureMeasure)
            {
                return ((IfcThermodynamicTemperatureMeasure)value).Value;
            }
            else if (value is IfcSolidAngleMeasure)
            {
                return ((IfcSolidAngleMeasure)value).Value;
            }
            else if (value is IfcPositiveRatioMeasure)
            {
                // The positive wrappers hold an inner measure, so a second Value is needed to
                // reach the number.
                return ((IfcPositiveRatioMeasure)value).Value.Value;
            }
            else if (value is IfcRatioMeasure)
            {
                return ((IfcRatioMeasure)value).Value;
            }
            else if (value is IfcPositivePlaneAngleMeasure)
            {
                // With radian units the factor is RADIANS_TO_DEGREES, as GetUnitConversion sets
                // it, so angle attributes come out in degrees.
                return mPlaneAngleFactor * ((IfcPositivePlaneAngleMeasure)value).Value.Value;
            }
            else if (value is IfcPlaneAngleMeasure)
            {
                return mPlaneAngleFactor * ((IfcPlaneAngleMeasure)value).Value;
            }
            else if (value is IfcParameterValue)
            {
                return ((IfcParameterValue)value).Value;
            }
            else if (value is IfcNumericMeasure)
            {
                return ((IfcNumericMeasure)value).Value;
            }
            else if (value is IfcMassMeasure)
            {
                Mass mass = (Mass)(mMassFactor * ((IfcMassMeasure)value).Value);
                return mass;
            }
            else if (value is IfcPositiveLengthMeasure)
            {
                // IfcPositiveLengthMeasure holds an IfcLengthMeasure, which ConvertLengthMeasure
                // scales by mLengthFactor.
                Length length =
                    (Length)ConvertLengthMeasure(((IfcPositiveLengthMeasure)value).Value);
                return length;
            }
            else if (value is IfcLengthMeasure)
            {
                Length length =
                    (Length)ConvertLengthMeasure((IfcLengthMeasure)value);
                return length;
            }
            else if (value is IfcElectricCurrentMeasure)
            {
                return ((IfcElectricCurrentMeasure)value).Value;
            }
            else if (value is IfcDescriptiveMeasure)
            {
                return ((IfcDescriptiveMeasure)value).Value;
            }
            else if (value is IfcCountMeasure)
            {
                return ((IfcCountMeasure)value).Value;
            }
            else if (value is IfcContextDependentMeasure)
            {
                return ((IfcContextDependentMeasure)value).Value;
            }
            else if (value is IfcAreaMeasure)
            {
                Area area = (Area)(mAreaFactor * ((IfcAreaMeasure)value).Value);
                return area;
            }
            else if (value is IfcAmountOfSubstanceMeasure)
            {
                return ((IfcAmountOfSubstanceMeasure)value).Value;
            }
            else if (value is IfcLuminousIntensityMeasure)
            {
                return ((IfcLuminousIntensityMeasure)value).Value;
            }
            else if (value is IfcNormalisedRatioMeasure)
            {
                return ((IfcNormalisedRatioMeasure)value).Value;
            }

            // Reached for measure types not listed above, and the caller drops the null.
            return null;
        }

        /// <summary>
        /// Unwraps the simple IFC value types into their stored values; unlisted types return null.
        /// </summary>
        private object ConvertSimpleValue(IfcSimpleValue value)
        {
            if (value is IfcInteger)
            {
                return ((IfcInteger)value).Value;
            }
            else if (value is IfcReal)
            {
                return ((IfcReal)value).Value;
            }
            else if (value is IfcBoolean)
            {
                return ((IfcBoolean)value).Value;
            }
            else if (value is IfcIdentifier)
            {
                return ((IfcIdentifier)value).Value;
            }
            else if (value is IfcText)
            {
                return ((IfcText)value).Value;
            }
            else if (value is IfcLabel)
            {
                return ((IfcLabel)value).Value;
            }
            else if (value is IfcLogical)
            {
                // Only TRUE maps to true; FALSE and UNKNOWN both give false.
                return ((IfcLogical)value).Value == Logical.TRUE;
            }
            return null;
        }

        /// <summary>
        /// Unwraps derived measures without any unit scaling, so values stay in the file's units
        /// because SetProjectProperties keeps no factor for these kinds. Unlisted types return
        /// null.
        /// </summary>
        private object ConvertDerivedMeasureValue(IfcDerivedMeasureValue value)
        {
            if (value is IfcVolumetricFlowRateMeasure)
            {
                return ((IfcVolumetricFlowRateMeasure)value).Value;
            }
            else if (value is IfcTimeStamp)
            {
                return ((IfcTimeStamp)value).Value;
            }
            else if (value is IfcThermalTransmittanceMeasure)
            {
                return ((IfcThermalTransmittanceMeasure)value).Value;
            }
            else if (value is IfcThermalResistanceMeasure)
            {
                return ((IfcThermalResistanceMeasure)value).Value;
            }
            else if (value is IfcThermalAdmittanceMeasure)
            {
                return ((IfcThermalAdmittanceMeasure)value).Value;
            }
            else if (value is IfcPressureMeasure)
            {
                return ((IfcPressureMeasure)value).Value;
            }
            else if (value is IfcPowerMeasure)
            {
                return ((IfcPowerMeasure)value).Value;
            }
            else if (value is IfcMassFlowRateMeasure)
            {
                return ((IfcMassFlowRateMeasure)value).Value;
            }
            else if (value is IfcMassDensityMeasure)
            {
                return ((IfcMassDensityMeasure)value).Value;
            }
            else if (value is IfcLinearVelocityMeasure)
            {
                return ((IfcLinearVelocityMeasure)value).Value;
            }
            else if (value is IfcKinematicViscosityMeasure)
            {
                return ((IfcKinematicViscosityMeasure)value).Value;
            }
            else if (value is IfcIntegerCountRateMeasure)
            {
                return ((IfcIntegerCountRateMeasure)value).Value;
            }
            else if (value is IfcHeatFluxDensityMeasure)
            {
                return ((IfcHeatFluxDensityMeasure)value).Value;
            }
            else if (value is IfcFrequencyMeasure)
            {
                return ((IfcFrequencyMeasure)value).Value;
            }
            else if (value is IfcEnergyMeasure)
            {
                return ((IfcEnergyMeasure)value).Value;
            }
            else if (value is IfcElectricVoltageMeasure)
            {
                return ((IfcElectricVoltageMeasure)value).Value;
            }
            else if (value is IfcDynamicViscosityMeasure)
            {
                return ((IfcDynamicViscosityMeasure)value).Value;
            }
            else if (value is IfcCompoundPlaneAngleMeasure)
            {
                return ((IfcCompoundPlaneAngleMeasure)value).Value;
            }
            else if (value is IfcAngularVelocityMeasure)
            {
                return ((IfcAngularVelocityMeasure)value).Value;
            }
            else if (value is IfcThermalConductivityMeasure)
            {
                return ((IfcThermalConductivityMeasure)value).Value;
            }
            else if (value is IfcMolecularWeightMeasure)
            {
                return ((IfcMolecularWeightMeasure)value).Value;
            }
            else if (value is IfcVaporPermeabilityMeasure)
            {
                return ((IfcVaporPermeabilityMeasure)value).Value;
            }
            else if (value is IfcMoistureDiffusivityMeasure)
            {
                return ((IfcMoistureDiffusivityMeasure)value).Value;
            }
            else if (value is IfcIsothermalMoistureCapacityMeasure)
            {
                return ((IfcIsothermalMoistureCapacityMeasure)value).Value;
            }
            else if (value is IfcSpecificHeatCapacityMeasure)
            {
                return ((IfcSpecificHeatCapacityMeasure)value).Value;
            }
            else if (value is IfcMonetaryMeasure)
            {
                return ((IfcMonetaryMeasure)value).Value;
            }
            else if (value is IfcMagneticFluxDensityMeasure)
            {
                return ((IfcMagneticFluxDensityMeasure)value).Value;
            }
            else if (value is IfcMagneticFluxMeasure)
            {
                return ((IfcMagneticFluxMeasure)value).Value;
            }
            else if (value is IfcLuminousFluxMeasure)
            {
                return ((IfcLuminousFluxMeasure)value).Value;
            }
            else if (value is IfcForceMeasure)
            {
                return ((IfcForceMeasure)value).Value;
            }
            else if (value is IfcInductanceMeasure)
            {
                return ((IfcInductanceMeasure)value).Value;
            }
            else if (value is IfcIlluminanceMeasure)
            {
                return ((IfcIlluminanceMeasure)value).Value;
            }
            else if (value is IfcElectricResistanceMeasure)
            {
                return ((IfcElectricResistanceMeasure)value).Value;
            }
            else if (value is IfcElectricConductanceMeasure)
            {
                return ((IfcElectricConductanceMeasure)value).Value;
            }
            else if (value is IfcElectricChargeMeasure)
            {
                return ((IfcElectricChargeMeasure)value).Value;
            }
            else if (value is IfcDoseEquivalentMeasure)
            {
                return ((IfcDoseEquivalentMeasure)value).Value;
            }
            else if (value is IfcElectricCapacitanceMeasure)
            {
                return ((IfcElectricCapacitanceMeasure)value).Value;
            }
            else if (value is IfcAbsorbedDoseMeasure)
            {
                return ((IfcAbsorbedDoseMeasure)value).Value;
            }
            else if (value is IfcRadioActivityMeasure)
            {
                return ((IfcRadioActivityMeasure)value).Value;
            }
            else if (value is IfcRotationalFrequencyMeasure)
            {
                return ((IfcRotationalFrequencyMeasure)value).Value;
            }
            else if (value is IfcTorqueMeasure)
            {
                return ((IfcTorqueMeasure)value).Value;
            }
            else if (value is IfcAccelerationMeasure)
            {
                return ((IfcAccelerationMeasure)value).Value;
            }
            else if (value is IfcLinearForceMeasure)
            {
                return ((IfcLinearForceMeasure)value).Value;
            }
            else if (value is IfcLinearStiffnessMeasure)
            {
                return ((IfcLinearStiffnessMeasure)value).Value;
            }
            else if (value is IfcModulusOfSubgradeReactionMeasure)
            {
                return ((IfcModulusOfSubgradeReactionMeasure)value).Value;
            }
            else if (value is IfcModulusOfElasticityMeasure)
            {
                return ((IfcModulusOfElasticityMeasure)value).Value;
            }
            else if (value is IfcMomentOfInertiaMeasure)
            {
                return ((IfcMomentOfInertiaMeasure)value).Value;
            }
            else if (value is IfcPlanarForceMeasure)
            {
                return ((IfcPlanarForceMeasure)value).Value;
            }
            else if (value is IfcRotationalStiffnessMeasure)
            {
                return ((IfcRotationalStiffnessMeasure)value).Value;
            }
            else if (value is IfcShearModulusMeasure)
            {
                return ((IfcShearModulusMeasure)value).Value;
            }
            else if (value is IfcLinearMomentMeasure)
            {
                return ((IfcLinearMomentMeasure)value).Value;
            }
            return null;
        }

        /// <summary>
        /// Dispatches on the three IfcValue branches. A value outside all three, or an unhandled
        /// subtype within them, gives null, and the callers treat null as no attribute.
        /// </summary>
        private object ConvertValue(IfcValue value)
        {
            if (value is IfcMeasureValue)
            {
                return ConvertMeasureValue(value as IfcMeasureValue);
            }
            else if (value is IfcSimpleValue)
            {
                return ConvertSimpleValue(value as IfcSimpleValue);
            }
            else if(value is IfcDerivedMeasureValue)
            {
                return ConvertDerivedMeasureValue(value as IfcDerivedMeasureValue);
            }
            return null;
        }

        private object ConvertPropertySingleValue(IfcPropertySingleValue psv)
        {
            return ConvertValue(psv.NominalValue);
        }

        /// <summary>
        /// Adds the attributes for one property to atts. Single values use the property name,
        /// enumerated values are joined into one string, and complex properties are flattened
        /// recursively into the same collection under their sub-property names. Reference values
        /// support only materials. Unsupported property kinds throw, which aborts the whole
        /// property set.
        /// </summary>
        private void ConvertProperty(IfcProperty property, AttributeCollection atts)
        {
            if (property is IfcPropertySingleValue)
            {
                object value = ConvertPropertySingleValue(property as IfcPropertySingleValue);
                if (value != null)
                {
                    AddAttributeToCollection(property.Name.Value, value, atts);
                }
            }
            else if (property is IfcPropertyEnumeratedValue)
            {
                IfcPropertyEnumeratedValue penum = property as IfcPropertyEnumeratedValue;
                string value = string.Empty;
                foreach (IfcValue enumValue in penum.EnumerationValues)
                {
                    if (enumValue != null)
                    {
                        object convertedValue = ConvertValue(enumValue);
                        // Converted values are concatenated with no separator, so enumeration
                        // values A and B give the single string AB. An empty result adds nothing.
                        value += convertedValue.ToString();
                    }
                }
                if (value != string.Empty)
                {
                    AddAttributeToCollection(property.Name.Value, value, atts);
                }
            }
            else if (property is IfcComplexProperty)
            {
                // Nested properties share atts, so AddAttributeToCollection ignores a sub-property
                // whose name and value type match an earlier attribute.
                IfcComplexProperty cp = property as IfcComplexProperty;
                foreach (IfcProperty prop in cp.HasProperties)
                {
                    ConvertProperty(prop, atts);
                }
            }
            else if (property is IfcPropertyReferenceValue)
            {
                object value = string.Empty;
                IfcPropertyReferenceValue prv = property as IfcPropertyReferenceValue;
                // Only a material reference is turned into text, namely its name. Any other
                // referenced type throws, with the type name in the message.
                if (prv.PropertyReference is IfcMaterial)
                {
                    IfcMaterial material = prv.PropertyReference as IfcMaterial;
                    value = material.Name.Value;
                }
                else
                {
                    string msg = string.Format("Not yet implemented {0} in ConvertProperty",
                                                prv.PropertyReference.GetType().Name);
                    throw new NotImplementedException(msg);
                }
                AddAttributeToCollection(prv.Name.Value, value, atts);
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertProperty", property.GetType().Name);
                throw new NotImplementedException(msg);
            }
        }

        /// <summary>
        /// Returns one collection per property set, filled in the order of HasProperties, and the
        /// first property to use a given name and value type wins.
        /// </summary>
        private AttributeCollection ConvertPropertySet(IfcPropertySet ps)
        {
            AttributeCollection atts = new AttributeCollection();
            foreach (IfcProperty property in ps.HasProperties)
            {
                ConvertProperty(property, atts);
            }

            return atts;
        }

        /// <summary>
        /// Adds value to the collection under an attribute definition that is found in, or created
        /// in, the model. The lookup key joins the name to the value's full type name, so one
        /// property name with different value types gets separate definitions. For example, Height
        /// as System.Double looks up HeightSystem.Double, while Height as a Length uses its own
        /// key. Null values, and a definition already in the collection, are ignored.
        /// </summary>
        private void AddAttributeToCollection(string name, object value, AttributeCollection attribCollection)
        {
            if (value != null)
            {
                Type valueType = value.GetType();
                string name2 = name + valueType.ToString();
                AttributeDefinition ad = mModel.GetAttributeDefinition(name2);
                if (ad == null)
                {
                    // Some attribute values will have different types for the same name (e.g. Height)
                    ad = mModel.AddUserAttributeDefinition(name, valueType);
                    // The definition is created under the plain name, and its key is then replaced
                    // by the combined key so that the next lookup for this name and type finds it.
                    ad.Key = name2;
                }
                if (!attribCollection.ContainsKey(ad))
                {
                    attribCollection.Add(ad, value);
                }
            }
        }

        /// <summary>
        /// Builds a coordinate system from an IFC placement, with the origin from Location and the
        /// axes from the stated directions. A 3D placement needs both Axis and RefDirection to set
        /// axes; otherwise the axes of a new CoordinateSystem are kept. A 2D placement keeps Z
        /// along the global Z axis. Any other placement type returns null.
        /// </summary>
        private CoordinateSystem ConvertAxis2Placement(IfcAxis2Placement a2p)
        {
            // 2D or 3D axis placement
            if (a2p is IfcAxis2Placement3D)
            {
                IfcAxis2Placement3D a2p3d = a2p as IfcAxis2Placement3D;

                CoordinateSystem cs = new CoordinateSystem();
                if (a2p3d.Location != null)
                    cs.Origin = ConvertCartesianPoint3(a2p3d.Location);
                if (a2p3d.Axis != null && a2p3d.RefDirection != null)
                {
                    cs.AxisZ = ConvertDirection(a2p3d.Axis);
                    cs.AxisX = ConvertDirection(a2p3d.RefDirection);
                    // RefDirection need not be exactly perpendicular to Axis. Y is taken as Z ×
                    // RefDirection and X is rebuilt as Y × Z, both normalised, which leaves Z
                    // unchanged and keeps only the part of RefDirection perpendicular to it.
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                    cs.AxisX = (cs.AxisY * cs.AxisZ).GetNormalizedCopy();
                }

                return cs;
            }
            else if (a2p is IfcAxis2Placement2D)
            {
                IfcAxis2Placement2D a2p2d = a2p as IfcAxis2Placement2D;

                CoordinateSystem cs = new CoordinateSystem();
                if (a2p2d.Location != null)
                    cs.Origin = ConvertCartesianPoint3(a2p2d.Location);
                if (a2p2d.RefDirection != null)
                {
                    cs.AxisZ = Vector3.ZAxis;
                    cs.AxisX = ConvertDirection(a2p2d.RefDirection);
                    // In 2D only Y is rebuilt. X keeps the converted RefDirection, which
                    // ConvertDirection does not normalise when given two ratios.
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                }

                return cs;
            }

            return null;
        }

        /// <summary>
        /// Three ratios are normalised. Two ratios give a vector in the XY plane as given, without
        /// normalising, and any other count throws.
        /// </summary>
        private Vector3 ConvertDirection(IfcDirection dir)
        {
            switch (dir.DirectionRatios.Length)
            {
                case 3:
                    Vector3 v3 = new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], dir.DirectionRatios[2]);
                    v3 = v3.GetNormalizedCopy();
                    return v3;
                case 2:
                    return new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], 0.0);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Resolves a placement chain into one global coordinate system by converting
        /// PlacementRelTo first, recursively. The recursion ends when the parent is null or not an
        /// IfcLocalPlacement; that returns null and makes the relative placement the result. For
        /// example, a parent at origin (1000, 0, 0) with global axes and a child at (0, 500, 0)
        /// give an origin of (1000, 500, 0).
        /// </summary>
        private CoordinateSystem ConvertObjectPlacement(IfcObjectPlacement op)
        {
            if (op is IfcLocalPlacement)
            {
                IfcLocalPlacement lp = op as IfcLocalPlacement;

                // Convert parent placement
                CoordinateSystem csParent = ConvertObjectPlacement(lp.PlacementRelTo);

                // Convert relative placement
                CoordinateSystem cs = ConvertAxis2Placement(lp.RelativePlacement);

                // Multiply coordinate systems
                if (csParent == null)
                    return cs;

                CoordinateSystem result = new CoordinateSystem();
                // The child's origin and axes are mapped through the parent frame, so the
                // rotations and offsets of every ancestor are applied.
                result.Origin = csParent.PositionLocalToGlobal(cs.Origin);
                result.AxisX = csParent.VectorLocalToGlobal(cs.AxisX);
                result.AxisY = csParent.VectorLocalToGlobal(cs.AxisY);
                result.AxisZ = csParent.VectorLocalToGlobal(cs.AxisZ);
                return result;
            }
            return null;
        }

        /// <summary>
        /// Returns the bounds with every IfcFaceOuterBound first and the rest in their stored
        /// order, so the first loop ConvertFace builds is an outer bound whenever one exists.
        /// calculateOuter is set to true on every call.
        /// </summary>
        private List<IfcFaceBound> CollectFaceBounds(IfcFaceBound[] fba, ref bool calculateOuter)
        {
            List<IfcFaceBound> boundList = new List<IfcFaceBound>();
            foreach (IfcFaceBound fb in fba)
            {
                if (fb is IfcFaceOuterBound)
                    boundList.Add(fb);
            }
            calculateOuter = true;
            foreach (IfcFaceBound fb in fba)
            {
                if (!(fb is IfcFaceOuterBound))
                    boundList.Add(fb);
            }
            return boundList;
        }

        /// <summary>
        /// Takes the first two coordinates, each scaled by mLengthFactor.
        /// </summary>
        private Vector2 ConvertCartesianPoint2(IfcCartesianPoint cp)
        {
            return new Vector2(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]));
        }

        /// <summary>
        /// Every length value passes through here to be scaled, so 2.5 in a metre-based file gives
        /// 2500.
        /// </summary>
        private double ConvertLengthMeasure(IfcLengthMeasure value)
        {
            return mLengthFactor * value.Value;
        }

        /// <summary>
        /// Each coordinate is scaled by mLengthFactor, and 2D points get z = 0, so with metre units
        /// (1.5, 2) becomes (1500, 2000, 0). Other coordinate counts throw.
        /// </summary>
        private Vector3 ConvertCartesianPoint3(IfcCartesianPoint cp)
        {
            switch (cp.Coordinates.Length)
            {
                case 3:
                    return new Vector3(ConvertLengthMeasure(cp.Coordinates[0]),
                                       ConvertLengthMeasure(cp.Coordinates[1]),
                                       ConvertLengthMeasure(cp.Coordinates[2]));
                case 2:
                    return new Vector3(ConvertLengthMeasure(cp.Coordinates[0]),
                                       ConvertLengthMeasure(cp.Coordinates[1]),
                                       0.0);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Vertices are shared by IFC point instance, not by position. Faces that reference the
        /// same IfcCartesianPoint get the same Vertex, while two distinct points at equal
        /// coordinates stay separate.
        /// </summary>
        private Vertex ConvertVertex(IfcCartesianPoint cp, Dictionary<IfcCartesianPoint, Vertex> vertexMap)
        {
            if (vertexMap.ContainsKey(cp))
                return vertexMap[cp];

            Vertex v = new Vertex(ConvertCartesianPoint3(cp));
            vertexMap.Add(cp, v);
            return v;
        }

        private void OrderLoops(ref List<Loop> loopList)
        {
        }

        /// <summary>
        /// Builds one face in which each bound becomes a loop of coedges over shared vertices and
        /// edges, and the plane is then fitted to the first loop. vertexMap and edgeMap come from
        /// ConvertConnectedFaceSet, so neighbouring faces of one face set connect through common
        /// edges.
        /// </summary>
        private Face ConvertFace(IfcFace f, Dictionary<IfcCartesianPoint, Vertex> vertexMap, Dictionary<string, Edge> edgeMap)
        {
            // Get loops
            bool calculateOuter = false;
            List<IfcFaceBound> boundList = CollectFaceBounds(f.Bounds, ref calculateOuter);
            List<Loop> loopList = new List<Loop>();

            foreach (IfcFaceBound fb in boundList)
            {
                Loop loop = null;

                // Get edges
                IfcLoop ifcLoop = fb.Bound;
                List<Coedge> coedgeList = new List<Coedge>();
                if (ifcLoop is IfcPolyLoop)
                {
                    IfcPolyLoop poly = ifcLoop as IfcPolyLoop;

                    // Reverse polygon points if correcting faces for a shell
                    if (!fb.Orientation)
                    {
                        // A bound marked false is reversed in place and marked true, which changes
                        // the IFC objects themselves, so the bound reads as forward afterwards.
                        // From here on Orientation is true, and the coedge test below relies on
                        // that.
                        fb.Orientation = true;
                        poly.Polygon = Enumerable.Reverse(poly.Polygon).ToArray();
                    }
                    for (int i = 0; i < poly.Polygon.Length; i++)
                    {
                        IfcCartesianPoint cp0 = poly.Polygon[i];
                        IfcCartesianPoint cp1 = poly.Polygon[(i + 1) % poly.Polygon.Length];
                        // Edges are keyed by the STEP numbers of their end points, smallest first,
                        // so both walking directions of a segment find the same key. For example,
                        // a segment from point #12 to #7 uses key 7-12, with v0 at #7 and v1 at
                        // #12.
                        IfcCartesianPoint minCp = cp0.Number < cp1.Number ? cp0 : cp1;
                        IfcCartesianPoint maxCp = cp0.Number > cp1.Number ? cp0 : cp1;

                        Vertex v0 = ConvertVertex(minCp, vertexMap);
                        Vertex v1 = ConvertVertex(maxCp, vertexMap);

                        string edgeKey = string.Format("{0}-{1}", minCp.Number, maxCp.Number);
                        Edge edge = null;
                        if (edgeMap.ContainsKey(edgeKey))
                        {
                            edge = edgeMap[edgeKey];
                        }
                        else
                        {
                            edge = new Edge(v0, v1);
                            edgeMap.Add(edgeKey, edge);
                        }

                        Coedge coedge = null;
                        // Orientation is true here, so the coedge is Forward when the loop walks
                        // from the lower-numbered point to the higher one, and Reversed otherwise.
                        // For example, the walk #12 to #7 gives a Reversed coedge on edge 7-12.
                        if ((cp0 == minCp) == fb.Orientation)
                        {
                            if (edge.ForwardCoedge == null)
                            {
                                coedge = new Coedge(loop, edge, Coedge.Direction.Forward);
                            }
                            else
                            {
                                // When the side needed is already taken, a fresh edge between the
                                // same vertices replaces the map entry. Later lookups of this key
                                // reach the new edge, while the earlier edge keeps its coedges.
                                // This happens when two loops walk a segment in the same
                                // direction, or when more than two loops share it.
                                edgeMap.Remove(edgeKey);
                                edge = new Edge(v0, v1);
                                edgeMap.Add(edgeKey, edge);
                                coedge = new Coedge(loop, edge, Coedge.Direction.Forward);
                            }
                        }
                        else
                        {
                            if (edge.ReversedCoedge == null)
                            {
                                coedge = new Coedge(loop, edge, Coedge.Direction.Reversed);
                            }
                            else
                            {
                                edgeMap.Remove(edgeKey);
                                edge = new Edge(v0, v1);
                                edgeMap.Add(edgeKey, edge);
                                coedge = new Coedge(loop, edge, Coedge.Direction.Reversed);
                            }
                                
                        }
                        coedgeList.Add(coedge);
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
                
                // Add loop to face
                loop = new Loop(coedgeList.ToArray());
                loopList.Add(loop);
            }

            // Reorder loop list if necessary
            if (calculateOuter)
                OrderLoops(ref loopList);

            // Create loop orientation
            Vector3 normal;
            // The plane passes through the first vertex of the first loop, with a normal computed
            // from that loop's vertex positions. A face with no bounds keeps a null plane.
            Plane plane = null;
            {
                // Calculate plane
                if (loopList.Count > 0)
                {
                    List<Vector3> vertexList = new List<Vector3>();
                    foreach (Coedge coedge in loopList[0].CoedgeList)
                    {
                        vertexList.Add(coedge.StartVertex.Position);
                    }
                    normal = Functions.CalculateNormal(vertexList);
                    plane = new Plane(vertexList[0], normal);
                }

                // Create face
                Face face = new Face(plane, loopList.ToArray());
                return face;
            }
        }

        /// <summary>
        /// Gives every face of a face set consistent orientation flags before conversion. It counts
        /// how often each segment is used and marks segments used by more than two loops as
        /// non-manifold. It then grows connected groups of faces from a seed face across the other
        /// segments, and OrientShell orients each group outwards. The flags are written into the
        /// bounds, where ConvertFace later reads them. The array needs at least one face, since the
        /// seed is taken from index 0.
        /// </summary>
        private void FixShell(IfcFace[] faceArray)
        {
            // Calculate coedge counts
            Dictionary<Tuple<int, int>, int> coedgeCounts = new Dictionary<Tuple<int, int>, int>();
            foreach (IfcFace face in faceArray)
            {
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop loop = fb.Bound;
                    if (loop is IfcPolyLoop)
                    {
                        IfcPolyLoop polyLoop = loop as IfcPolyLoop;
                        for (int i = 0; i < polyLoop.Polygon.Length; i++)
                        {
                            // Polygon points are in order
                            int j = (i + 1) % polyLoop.Polygon.Length;
                            int edgeNumber0 = polyLoop.Polygon[i].Number;
                            int edgeNumber1 = polyLoop.Polygon[j].Number;
                            // The key ignores direction, smallest STEP number first, so a segment
                            // walked either way adds to the same total.
                            Tuple<int, int> coedge = new Tuple<int, int>(Math.Min(edgeNumber0, edgeNumber1), Math.Max(edgeNumber0, edgeNumber1));
                            if (coedgeCounts.ContainsKey(coedge))
                                coedgeCounts[coedge]++;
                            else
                                coedgeCounts[coedge] = 1;
                        }
                    }
                }
            }

            // Create path of connected faces, and a list of faces that are not
            // connected to the path because the connecting edge is non-manifold
            List<Tuple<int, int>> nonManifoldEdges = new List<Tuple<int, int>>();
            foreach (Tuple<int, int> edgeKey in coedgeCounts.Keys)
            {
                // A segment used by more than two loops cannot show which neighbour a face pairs
                // with, so such segments never join faces into a group.
                if (coedgeCounts[edgeKey] > 2)
                    nonManifoldEdges.Add(edgeKey);
            }

            // Create path
            List<IfcFace> unconnectedFaces = new List<IfcFace>(faceArray);
            // Holds the open directed segments of the faces grouped so far. A segment is removed
            // once another face uses it in the opposite direction, and the list carries over from
            // one group to the next.
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();
            do
            {
                int count = 0;
                List<IfcFace> faceList = new List<IfcFace>();
                // The seed face keeps its current orientation flags, and every other face in its
                // group is oriented to agree with it.
                IfcFace face = unconnectedFaces[0];
                faceList.Add(face);
                foreach (Tuple<int, int> edge in GetCoedges(face))
                {
                    Tuple<int, int> manifoldEdge = new Tuple<int, int>(Math.Min(edge.Item1, edge.Item2), Math.Max(edge.Item1, edge.Item2));
                    if (!nonManifoldEdges.Contains(manifoldEdge))
                        coedgeList.Add(edge);
                }
                unconnectedFaces.RemoveAt(0);

                do
                {
                    count = unconnectedFaces.Count;
                    // One pass may attach faces that let further faces attach, so passes repeat
                    // until one removes nothing from unconnectedFaces.
                    faceList.AddRange(MakeShellConsistent(coedgeList, unconnectedFaces, nonManifoldEdges));
                }
                while (count > unconnectedFaces.Count);

                // Each group is oriented on its own, so disconnected parts of one face set can be
                // flipped independently.
                OrientShell(faceList);
            } while (unconnectedFaces.Count > 0);
        }

        /// <summary>
        /// Decides whether a group of faces points outwards, and flips every bound flag of the
        /// group when it does not. It finds the point with the greatest X coordinate, which lies on
        /// the outside of the shape, and then tests the normals of the loops through that point
        /// against the X axis.
        /// </summary>
        private void OrientShell(List<IfcFace> faceList)
        {
            int exteriorIndex = 0;
            double exteriorX = Double.MinValue;
            foreach (IfcFace face in faceList)
            {
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop loop = fb.Bound;
                    if (loop is IfcPolyLoop)
                    {
                        IfcPolyLoop polyLoop = loop as IfcPolyLoop;
                        foreach (IfcCartesianPoint cp in polyLoop.Polygon)
                        {
                            // Only the first coordinate is needed. The point is remembered by its
                            // STEP number so the loops through it can be found, and on ties the
                            // first point found is kept.
                            double coordinateX = ConvertLengthMeasure(cp.Coordinates[0]);
                            if (coordinateX > exteriorX)
                            {
                                exteriorIndex = cp.Number;
                                exteriorX = coordinateX;
                            }
                        }
                    }
                }
            }

            // Find the normal of the loops that contain the exterior point
            double dotSum = 0.0;
            foreach (IfcFace face in faceList)
            {
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop loop = fb.Bound;
                    if (loop is IfcPolyLoop)
                    {
                        IfcPolyLoop polyLoop = loop as IfcPolyLoop;
                        // Points are taken in their effective order, reversed when the bound's
                        // flag is false, so the normal reflects the orientation
                        // MakeShellConsistent chose.
                        IfcCartesianPoint[] points = fb.Orientation ? polyLoop.Polygon : Enumerable.Reverse(polyLoop.Polygon).ToArray();
                        bool found = false;
                        foreach (IfcCartesianPoint cp in points)
                        {
                            if (cp.Number == exteriorIndex)
                            {
                                found = true;
                                break;
                            }
                        }
                        if (found)
                        {
                            // Find normal
                            List<Vector3> vertexList = new List<Vector3>();
                            foreach (IfcCartesianPoint cp in points)
                            {
                                vertexList.Add(ConvertCartesianPoint3(cp));
                            }
                            Vector3 normal = Functions.CalculateNormal(vertexList);
                            // Of the loops through that point, the normal % XAxis result with the
                            // largest magnitude is kept in dotSum, sign included. Because dotSum
                            // starts at 0, only a nonzero result can count.
                            double dot = normal % Vector3.XAxis;
                            if (Math.Abs(dot) > Math.Abs(dotSum))
                                dotSum = dot;
                        }
                    }
                }
            }

            // If normal not pointing out then flip orientation of all face bounds
            if (dotSum < 0)
            {
                // Flipping every flag in the group reverses all its loops together, which keeps
                // the agreement between neighbours that MakeShellConsistent set up.
                foreach (IfcFace face in faceList)
                {
                    foreach (IfcFaceBound fb in face.Bounds)
                    {
                        fb.Orientation = !fb.Orientation;
                    }
                }
            }
        }

        /// <summary>
        /// Lists the face's directed segments as pairs of STEP numbers in effective order, which is
        /// the stored order when the bound's Orientation is true and reversed otherwise. The list
        /// includes the closing segment from the last point back to the first.
        /// </summary>
        private List<Tuple<int, int>> GetCoedges(IfcFace face)
        {
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();
            foreach (IfcFaceBound fb in face.Bounds)
            {
                IfcLoop loop = fb.Bound;
                if (loop is IfcPolyLoop)
                {
                    IfcPolyLoop polyLoop = loop as IfcPolyLoop;
                    IfcCartesianPoint[] points = fb.Orientation ? polyLoop.Polygon : Enumerable.Reverse(polyLoop.Polygon).ToArray();
                    for (int i = 0; i < points.Length; i++)
                    {
                        int edgeNumber0 = points[i].Number;
                        int edgeNumber1 = points[(i + 1) % points.Length].Number;
                        coedgeList.Add(new Tuple<int, int>(edgeNumber0, edgeNumber1));
                    }
                }
            }

            return coedgeList;
        }

        /// <summary>
        /// Attaches to the current group every face in unconnectedFaces that shares a segment with
        /// the open segments in coedgeList. The face is flipped so that the shared segment runs
        /// opposite to its neighbour: repeating an open segment sets the flag false, and running
        /// the other way sets it true. When several segments match, the last one decides. The
        /// face's own segments are then added, cancelling those that close against an open one, and
        /// attached faces are removed and returned.
        /// </summary>
        private List<IfcFace> MakeShellConsistent(List<Tuple<int, int>> coedgeList, List<IfcFace> unconnectedFaces, List<Tuple<int, int>> nonManifoldCoedges)
        {
            List<IfcFace> faceList = new List<IfcFace>();
            foreach (IfcFace face in unconnectedFaces)
            {
                bool matchFound = false;
                foreach (IfcFaceBound fb in face.Bounds)
                {
                    IfcLoop loop = fb.Bound;
                    if (loop is IfcPolyLoop)
                    {
                        IfcPolyLoop polyLoop = loop as IfcPolyLoop;
                        for (int i = 0; i < polyLoop.Polygon.Length; i++)
                        {
                            // Polygon points are in order
                            int j = (i + 1) % polyLoop.Polygon.Length;
                            int edgeNumber0 = polyLoop.Polygon[i].Number;
                            int edgeNumber1 = polyLoop.Polygon[j].Number;
                            Tuple<int, int> coedge = new Tuple<int, int>(edgeNumber0, edgeNumber1);
                            // For example, a seed face with points #1, #2, #3 leaves (1,2), (2,3)
                            // and (3,1) open. A face stored as #1, #2, #4 repeats (1,2), so its
                            // flag becomes false and it is read as #4, #2, #1, and its segment
                            // (2,1) then cancels (1,2).
                            if (coedgeList.Contains(coedge))
                            {
                                fb.Orientation = false;
                                matchFound = true;
                            }
                            else
                            {
                                coedge = new Tuple<int, int>(edgeNumber1, edgeNumber0);
                                if (coedgeList.Contains(coedge))
                                {
                                    fb.Orientation = true;
                                    matchFound = true;
                                }
                            }
                        }
                    }
                }

                if (matchFound)
                {
                    faceList.Add(face);

                    // Add edges of this face to the edge list
                    List<Tuple<int, int>> coedges = GetCoedges(face);
                    foreach (Tuple<int, int> edge in coedges)
                    {
                        Tuple<int, int> reverseEdge = new Tuple<int, int>(edge.Item2, edge.Item1);
                        // A segment whose reverse is open closes that pair and removes it.
                        // Otherwise the segment stays open for later faces, unless it is
                        // non-manifold.
                        if (coedgeList.Contains(reverseEdge))
                        {
                            coedgeList.Remove(reverseEdge);
                        }
                        else
                        {
                            Tuple<int, int> manifoldEdge = new Tuple<int, int>(Math.Min(edge.Item1, edge.Item2), Math.Max(edge.Item1, edge.Item2));
                            if (!nonManifoldCoedges.Contains(manifoldEdge))
                                coedgeList.Add(edge);
                        }
                    }
                }
            }

            // Remove faces from unconnectedFaces
            foreach (IfcFace face in faceList)
            {
                // Removal happens after the loop because unconnectedFaces is enumerated above.
                // Faces attached in this pass have already extended coedgeList for faces later in
                // the same pass.
                unconnectedFaces.Remove(face);
            }

            return faceList;
        }

        /// <summary>
        /// Converts one face set into a shell. The vertex and edge maps exist only for this set, so
        /// vertices and edges are shared between its faces but never with other face sets.
        /// </summary>
        private Shell ConvertConnectedFaceSet(IfcConnectedFaceSet connectedFaceSet)
        {
            // Convert faces
            List<Face> faceList = new List<Face>();
            Dictionary<IfcCartesianPoint, Vertex> vertexMap = new Dictionary<IfcCartesianPoint, Vertex>();
            Dictionary<string, Edge> edgeMap = new Dictionary<string, Edge>();

            foreach (IfcFace f in connectedFaceSet.CfsFaces)
            {
                Face face = ConvertFace(f, vertexMap, edgeMap);
                faceList.Add(face);
            }

            // Combine faces into a shell by matching loop edges
            Shell shell = new Shell(faceList.ToArray());

            return shell;
        }

        /// <summary>
        /// Only the outer shell is converted, and the result is a solid with one lump holding that
        /// shell.
        /// </summary>
        private BrepSolid ConvertFacetedBrep(IfcFacetedBrep facetedBrep)
        {
            Shell outer = ConvertConnectedFaceSet(facetedBrep.Outer);
            if (outer != null)
            {
                Lump lump = new Lump(new Shell[] { outer });
                BrepSolid solid = new BrepSolid(lump);
                return solid;
            }
            return null;
        }

        /// <summary>
        /// Each face set becomes a shell, and all of them go into a single lump. Unlike
        /// ConvertShellBasedSurfaceModel, face orientations are used as stored, apart from the
        /// per-bound reversal in ConvertFace.
        /// </summary>
        private BrepSolid ConvertFaceBasedSurfaceModel(IfcFaceBasedSurfaceModel fbsm)
        {
            // Convert shells
            List<Shell> shellList = new List<Shell>();
            foreach (IfcConnectedFaceSet connectedFaceSet in fbsm.FbsmFaces)
            {
                Shell shell = ConvertConnectedFaceSet(connectedFaceSet);
                if (shell != null)
                    shellList.Add(shell);
            }

            // Assign a solid if there are shells
            if (shellList.Count > 0)
            {
                Lump lump = new Lump(shellList.ToArray());
                BrepSolid solid = new BrepSolid(lump);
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
            List<Shell> shellList = new List<Shell>();
            foreach (IfcConnectedFaceSet connectedFaceSet in sbsm.SbsmBoundary)
            {
                // FixShell must run first because it rewrites the Orientation flags that
                // ConvertFace reads when deciding whether to reverse a polygon.
                FixShell(connectedFaceSet.CfsFaces);
                Shell shell = ConvertConnectedFaceSet(connectedFaceSet);
                if (shell != null)
                    shellList.Add(shell);
            }
            if (shellList.Count > 0)
                return new BrepSolid(new Lump(shellList.ToArray()));
            return null;
        }

        private Edge ConvertTrimmedCurve(IfcTrimmedCurve tc)
        {
            // Define curve
            Curve curve = null;
            if (tc.BasisCurve is IfcLine)
            {
                IfcLine ifcLine = tc.BasisCurve as IfcLine;
                Vector3 location = ConvertCartesianPoint3(ifcLine.Pnt);
                Vector3 direction = ConvertDirection(ifcLine.Dir.Orientation);
                // When SenseAgreement is false the line direction is negated, and trim parameters
                // are negated with it so they still give their points on the basis curve.
                if (!tc.SenseAgreement) // Reverse direction
                    direction = -direction;

                curve = new Line(location, direction);
            }
            else if (tc.BasisCurve is IfcCircle)
            {
                IfcCircle ifcCircle = tc.BasisCurve as IfcCircle;
                // The circle's RefDirection, or X without one, becomes the arc's first axis and
                // axisZ × axisY the second. Flipping Z for SenseAgreement false makes the arc run
                // the other way.
                Vector3 axisY = Vector3.XAxis;
                if (ifcCircle.Position.RefDirection != null)
                    axisY = ConvertDirection(ifcCircle.Position.RefDirection);
                Vector3 axisZ = Vector3.ZAxis;
                if (ifcCircle.Position is IfcAxis2Placement3D && (ifcCircle.Position as IfcAxis2Placement3D).Axis != null)
                {
                    IfcAxis2Placement3D ifcA2P3D = ifcCircle.Position as IfcAxis2Placement3D;
                    axisZ = ConvertDirection(ifcA2P3D.Axis);
                }
                if (!tc.SenseAgreement) // Reverse direction
                    axisZ = -axisZ;

                Vector3 axisX = (axisZ * axisY).GetNormalizedCopy();
                curve = new Arc(ConvertCartesianPoint3(ifcCircle.Position.Location), axisY, axisX, ConvertLengthMeasure(ifcCircle.Radius.Value));
            }
            else
            {
                throw new NotImplementedException();
            }

            // Get trim values
            Vertex v0 = null;
            // When both trim forms are given, GetTrimmingValue picks the one matching
            // MasterRepresentation. A trim value that is neither a point nor an IfcParameterValue
            // fails the cast below with InvalidCastException.
            IfcTrimmingSelect trim0 = GetTrimmingValue(tc.MasterRepresentation, tc.Trim1);
            if (trim0 is IfcCartesianPoint)
            {
                v0 = new Vertex(ConvertCartesianPoint3(trim0 as IfcCartesianPoint));
            }
            else
            {
                // Parameters for lines are stored in the file's length unit and scaled by
                // mLengthFactor. Parameters for circles are stored in the file's plane angle unit.
                // mPlaneAngleFactor turns them into degrees and the constant turns degrees into
                // radians. Example: with radian units the factor is RADIANS_TO_DEGREES, so the
                // product returns the original value.
                double parameter = ((IfcParameterValue)trim0).Value;
                if (curve is Arc)
                    parameter *= MathExtensions.DEGREES_TO_RADIANS * mPlaneAngleFactor;
                else
                    parameter *= mLengthFactor;
                v0 = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? parameter : -parameter));
            }

            Vertex v1 = null;
            IfcTrimmingSelect trim1 = GetTrimmingValue(tc.MasterRepresentation, tc.Trim2);
            if (trim1 is IfcCartesianPoint)
            {
                v1 = new Vertex(ConvertCartesianPoint3(trim1 as IfcCartesianPoint));
            }
            else
            {
                double parameter = ((IfcParameterValue)trim1).Value;
                if (curve is Arc)
                    parameter *= MathExtensions.DEGREES_TO_RADIANS * mPlaneAngleFactor;
                else
                    parameter *= mLengthFactor;
                v1 = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? parameter : -parameter));
            }

            // Create edge
            Edge edge = new Edge(v0, v1, curve);
            return edge;
        }

        /// <summary>
        /// Turns the segments of a composite curve into coedges in segment order. Polylines give
        /// one straight edge per point pair, and trimmed curves give one curved edge. Every edge
        /// gets its own new vertices, so consecutive edges stay unconnected until connectEdges
        /// joins them.
        /// </summary>
        private List<Coedge> ConvertCompositeCurve(IfcCompositeCurve cc, bool connectEdges)
        {
            // Create list of coedges
            List<Coedge> coedgeList = new List<Coedge>();
            foreach (IfcCompositeCurveSegment cs in cc.Segments)
            {
                if (cs.ParentCurve is IfcPolyline)
                {
                    IfcPolyline ifcPolyline = cs.ParentCurve as IfcPolyline;
                    if (cs.SameSense)
                    {
                        // With the same sense, edges run from Points[i] to Points[i+1] as Forward
                        // coedges, so n points give n − 1 edges.
                        for (int i = 0; i < ifcPolyline.Points.Length - 1; i++)
                        {
                            Vertex v0 = new Vertex(ConvertCartesianPoint3(ifcPolyline.Points[i]));
                            Vertex v1 = new Vertex(ConvertCartesianPoint3(ifcPolyline.Points[i + 1]));
                            Edge edge = new Edge(v0, v1);
                            Coedge coedge = new Coedge(null, edge, Coedge.Direction.Forward);
                            coedgeList.Add(coedge);
                        }
                    }
                    else
                    {
                        // With the opposite sense, pairs are visited from the last point back to
                        // the first. Each edge is still stored from Points[i−1] to Points[i] but
                        // used Reversed, so the coedges walk the polyline backwards.
                        for (int i = ifcPolyline.Points.Length - 1; i > 0; i--)
                        {
                            Vertex v0 = new Vertex(ConvertCartesianPoint3(ifcPolyline.Points[i - 1]));
                            Vertex v1 = new Vertex(ConvertCartesianPoint3(ifcPolyline.Points[i]));
                            Edge edge = new Edge(v0, v1);
                            Coedge coedge = new Coedge(null, edge, Coedge.Direction.Reversed);
                            coedgeList.Add(coedge);
                        }
                    }
                }
                else if (cs.ParentCurve is IfcTrimmedCurve)
                {
                    Edge edge = ConvertTrimmedCurve(cs.ParentCurve as IfcTrimmedCurve);
                    Coedge coedge = cs.SameSense
                                        ? new Coedge(null, edge, Coedge.Direction.Forward)
                                        : new Coedge(null, edge, Coedge.Direction.Reversed);
                    coedgeList.Add(coedge);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }

            // Force connectivity if possible
            if (connectEdges)
            {
                // Every coedge is joined to the one after it, and the last wraps to the first, so
                // the curve must be closed. For example, an end at (100, 0, 0) and a next start at
                // (100.3, 0, 0) have a squared distance of 0.09, below 0.25, and are joined, while
                // a gap of 0.6 gives 0.36 and throws.
                for (int i = 0; i < coedgeList.Count; i++)
                {
                    Coedge ce0 = coedgeList[i];
                    Coedge ce1 = coedgeList[(i + 1) % coedgeList.Count];
                    if ((ce0.EndVertex.Position - ce1.StartVertex.Position).LengthSquared() < 0.5 * 0.5)
                    {
                        // The next coedge's start vertex is replaced by this coedge's end vertex,
                        // so the two share one Vertex. A Reversed coedge starts at its edge's
                        // EndVertex, which is why that vertex is replaced in that case.
                        if (ce1.Orientation == Coedge.Direction.Forward)
                            ce1.Edge.StartVertex = ce0.EndVertex;
                        else
                            ce1.Edge.EndVertex = ce0.EndVertex;
                    }
                    else
                    {
                        throw new Exception("sequential curves not connected in composite curve");
                    }
                }
            }
            return coedgeList;
        }

        /// <summary>
        /// Returns the first trim value of the preferred kind. For any other preference, or when
        /// the preferred kind is absent, it falls back to the first value, so an empty array
        /// throws.
        /// </summary>
        private IfcTrimmingSelect GetTrimmingValue(IfcTrimmingPreference pref, IfcTrimmingSelect[] values)
        {
            if (pref == IfcTrimmingPreference.CARTESIAN)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is IfcCartesianPoint)
                        return values[i];
                }
            }
            else if (pref == IfcTrimmingPreference.PARAMETER)
            {
                for (int i = 0; i < values.Length; i++)
                {
                    if (values[i] is IfcParameterValue)
                        return values[i];
                }
            }
            return values[0];
        }

        /// <summary>
        /// Builds a planar profile face, in application length units and in the profile's own
        /// coordinates, for the sweep converters. Rectangles and circles are placed by their
        /// Position. Arbitrary closed profiles sit on the plane through the origin with normal Z.
        /// Derived profiles recurse and apply their operator, and composite profiles gather the
        /// loops of all sub-profiles into one face. Ellipses and other types throw.
        /// </summary>
        private Face ConvertProfileDef(IfcProfileDef pd)
        {
            if (pd == null)
                throw new NullReferenceException("missing profile definition in swept area solid");

            // Names accumulate for the current element, so derived and composite profiles can add
            // several names one after another with no separator.
            if (pd.ProfileName != null)
                mProfileDefName += pd.ProfileName.Value.Value;

            Face face = null;
            if (pd is IfcRectangleProfileDef)
            {
                // Create rectangle
                IfcRectangleProfileDef rectangleProfileDef = pd as IfcRectangleProfileDef;
                // The rectangle is built from its dimensions scaled by mLengthFactor and then
                // moved by its Position placement.
                Construct.MakeRectangleFace(ConvertLengthMeasure(rectangleProfileDef.XDim.Value),
                                            ConvertLengthMeasure(rectangleProfileDef.YDim.Value), out face);

                // Transform
                CoordinateSystem cs = ConvertAxis2Placement(rectangleProfileDef.Position);
                Transform.LocalToGlobal(face, cs);
            }
            else if (pd is IfcCircleProfileDef)
            {
                IfcCircleProfileDef circleProfileDef = pd as IfcCircleProfileDef;
                Construct.MakeCircleFace(ConvertLengthMeasure(circleProfileDef.Radius.Value), out face);

                // Transform
                CoordinateSystem cs = ConvertAxis2Placement(circleProfileDef.Position);
                Transform.LocalToGlobal(face, cs);
            }
            else if (pd is IfcEllipseProfileDef)
            {
                string msg = string.Format("Not yet implemented {0} in ConvertProfileDef", pd.GetType().Name);
                throw new NotImplementedException(msg);
            }
            else if (pd is IfcArbitraryClosedProfileDef)
            {
                IfcArbitraryClosedProfileDef acPd = pd as IfcArbitraryClosedProfileDef;
                // When the curves are polylines, the outer curve is made counter-clockwise and
                // each inner curve clockwise. Composite curves keep their segment order.
                Loop outerLoop = ConvertCurveToLoop(acPd.OuterCurve, true);

                if (acPd is IfcArbitraryProfileDefWithVoids)
                {
                    IfcArbitraryProfileDefWithVoids pdvoids = acPd as IfcArbitraryProfileDefWithVoids;
                    List<Loop> loopList = new List<Loop>();
                    loopList.Add(outerLoop);
                    foreach (IfcCurve curve in pdvoids.InnerCurves)
                    {
                        Loop innerLoop = ConvertCurveToLoop(curve, false);
                        loopList.Add(innerLoop);
                    }

                    // Profile voids become extra loops of the same face, after the outer loop.
                    face = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
                }
                else
                {
                    face = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), outerLoop);
                }
            }
            else if (pd is IfcDerivedProfileDef)
            {
                // Convert profile
                IfcDerivedProfileDef dpd = pd as IfcDerivedProfileDef;
                face = ConvertProfileDef(dpd.ParentProfile);

                // Transform
                Matrix4 matrix = ConvertCartesianTransformationOperator(dpd.Operator);
                // The operator matrix carries rotation, uniform scale and offset, as built in
                // ConvertCartesianTransformationOperator.
                face.Transform(matrix);
            }
            else if (pd is IfcCompositeProfileDef)
            {
                IfcCompositeProfileDef cpd = pd as IfcCompositeProfileDef;
                List<Loop> loopList = new List<Loop>();
                foreach (IfcProfileDef subprofDef in cpd.Profiles)
                {
                    // Only the loops of each sub-profile are kept, and their planes are replaced
                    // by the plane through the origin with normal Z.
                    Face subprofFace = ConvertProfileDef(subprofDef);
                    loopList.AddRange(subprofFace.LoopList);
                }
                face = new Face(new Plane(Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertProfileDef", pd.GetType().Name);
                throw new NotImplementedException(msg);
            }
            return face;
        }

        /// <summary>
        /// Makes a profile loop from a curve. Polylines are read as 2D points in application units
        /// and reordered to follow the winding rule below. Composite curves become coedges joined
        /// end to start, and they throw when two segments are more than 0.5 apart. Other curve
        /// types throw.
        /// </summary>
        private Loop ConvertCurveToLoop(IfcCurve curve, bool isOuter)
        {
            Loop loop = null;
            if (curve is IfcPolyline)
            {
                IfcPolyline polycurve = curve as IfcPolyline;
                Vector2[] points = new Vector2[polycurve.Points.Length];
                for (int i = 0; i < polycurve.Points.Length; i++)
                {
                    points[i] = ConvertCartesianPoint2(polycurve.Points[i]);
                }

                // Ensure loop ordered counter-clockwise for outer loops and clockwise for inner loops
                if (isOuter && Functions.IsClockwise(points))
                    points = Enumerable.Reverse(points).ToArray();
                else if (!isOuter && !Functions.IsClockwise(points))
                    points = Enumerable.Reverse(points).ToArray();

                Construct.MakePolygonLoop(points, out loop);
            }
            else if (curve is IfcCompositeCurve)
            {
                // connectEdges is true here so that the loop closes on shared vertices.
                List<Coedge> coedgeList = ConvertCompositeCurve(curve as IfcCompositeCurve, true);
                loop = new Loop(coedgeList.ToArray());
            }
            else
            {
                throw new NotImplementedException();
            }
            return loop;
        }

        /// <summary>
        /// Sweeps the profile along ExtrudedDirection by Depth in the profile's local space, then
        /// moves the solid by Position. For example, depth 3 in a metre-based file with direction
        /// (0, 0, 1) sweeps the face 3000 along Z.
        /// </summary>
        private BrepSolid ConvertExtrudedAreaSolid(IfcExtrudedAreaSolid eas)
        {
            BrepSolid solid = null;

            // Convert profile
            Face face = ConvertProfileDef(eas.SweptArea);

            if (face != null)
            {
                // Transform profile
                CoordinateSystem cs = ConvertAxis2Placement(eas.Position);
                Vector3 direction = ConvertDirection(eas.ExtrudedDirection);
                // ConvertDirection normalises a direction with three ratios, so the sweep length
                // equals the scaled depth.
                Vector3 distance = ConvertLengthMeasure(eas.Depth.Value) * direction;
                Sweep.SweepFace(face, distance, out solid);

                // Transform solid
                solid.TransformLocalToGlobal(cs);
            }

            return solid;
        }

        /// <summary>
        /// Builds a matrix from an IFC transformation operator. The rotation comes from Axis1 and
        /// Axis2 when both are given and is the identity otherwise. A uniform scale comes from
        /// Scale, defaulting to 1, and the offset comes from LocalOrigin in application length
        /// units.
        /// </summary>
        private Matrix4 ConvertCartesianTransformationOperator(IfcCartesianTransformationOperator cto)
        {
            Matrix3 rotation = Matrix3.Identity;
            if (cto.Axis1 != null && cto.Axis2 != null)
            {
                Vector3 vx = ConvertDirection(cto.Axis1);
                Vector3 vy = ConvertDirection(cto.Axis2);
                // The third axis is taken as Axis1 × Axis2. Axis2 is used as given, without being
                // made perpendicular to Axis1.
                Vector3 vz = vx * vy;
                rotation = Matrix3.AxesRotation(vx, vy, vz);
            }

            // Scale
            double scale = 1.0;
            if (cto.Scale != null)
            {
                scale = cto.Scale.Value;
            }

            // Origin offset
            Vector3 offset = ConvertCartesianPoint3(cto.LocalOrigin);

            // Compose matrix
            Matrix4 result = Matrix4.ComposeMatrix(rotation, new Vector3(scale, scale, scale), offset);
            return result;
        }

        /// <summary>
        /// Converts the shared representation of a mapped item, then brings it into the element's
        /// space in two steps: first it is expressed relative to MappingOrigin, then it is
        /// transformed by the MappingTarget operator. A mapped item without a mapped representation
        /// returns null.
        /// </summary>
        private BrepSolid ConvertMappedItem(IfcMappedItem mappedItem)
        {
            BrepSolid solid = null;

            if (mappedItem.MappingSource.MappedRepresentation != null)
            {
                // Calculate the 2 matrix transformations to the object's local space
                CoordinateSystem cs0 = ConvertAxis2Placement(mappedItem.MappingSource.MappingOrigin);
                Matrix4 matrix = ConvertCartesianTransformationOperator(mappedItem.MappingTarget);

                // Convert and transform the mapped representation
                solid = ConvertRepresentation(mappedItem.MappingSource.MappedRepresentation);
                // ConvertRepresentation returns null when none of the items converts to a solid,
                // and this call then throws, which ConvertIfcList records as a failed element.
                solid.TransformGlobalToLocal(cs0);
                solid.Transform(matrix);
            }

            return solid;
        }

        /// <summary>
        /// Revolves the profile about the axis given in the profile's frame, then moves the solid
        /// by Position. The angle is scaled by mPlaneAngleFactor, so it reaches RevolveFace in
        /// degrees.
        /// </summary>
        private BrepSolid ConvertRevolvedAreaSolid(IfcRevolvedAreaSolid ras)
        {
            BrepSolid solid = null;
            Face face = ConvertProfileDef(ras.SweptArea);
            Vector3 point = ConvertCartesianPoint3(ras.Axis.Location);
            Vector3 axis = ConvertDirection(ras.Axis.Axis);
            Sweep.RevolveFace(face, point, axis, mPlaneAngleFactor * ras.Angle.Value, out solid);

            // Transform solid
            CoordinateSystem cs = ConvertAxis2Placement(ras.Position);
            solid.TransformLocalToGlobal(cs);

            return solid;
        }

        /// <summary>
        /// Converts one operand of a boolean result. Faceted breps, extrusions and nested boolean
        /// results give solids, half-space operands give null, and anything else throws.
        /// </summary>
        private BrepSolid ConvertBooleanOperand(IfcBooleanOperand bo)
        {
            if (bo is IfcFacetedBrep)
            {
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
            else if (bo is IfcPolygonalBoundedHalfSpace)
            {
                return null;
            }
            else if (bo is IfcHalfSpaceSolid)
            {
                return null;
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertBooleanOperand", bo.GetType().Name);
                throw new NotImplementedException(msg);
            }
        }

        /// <summary>
        /// Returns the solid of the first operand. The second operand also goes through
        /// ConvertBooleanOperand, so an unsupported type there throws just as it would in the
        /// first.
        /// </summary>
        private BrepSolid ConvertBooleanResult(IfcBooleanResult br)
        {
            BrepSolid solid = ConvertBooleanOperand(br.FirstOperand);
            ConvertBooleanOperand(br.SecondOperand);

            return solid;
        }

        /// <summary>
        /// Turns a curve into an open list of coedges whose vertices are not shared. Composite
        /// curves are converted without joining, a trimmed curve becomes one Forward coedge, and a
        /// polyline gives one Forward coedge per point pair. Other curve types throw.
        /// </summary>
        private List<Coedge> ConvertCurveToCoedgeList(IfcCurve c)
        {
            List<Coedge> coedgeList = null;
            if (c is IfcCompositeCurve)
            {
                coedgeList = ConvertCompositeCurve(c as IfcCompositeCurve, false);
            }
            else if (c is IfcTrimmedCurve)
            {
                coedgeList = new List<Coedge>();
                Edge edge = ConvertTrimmedCurve(c as IfcTrimmedCurve);
                coedgeList.Add(new Coedge(null, edge, Coedge.Direction.Forward));
            }
            else if (c is IfcPolyline)
            {
                coedgeList = new List<Coedge>();
                IfcPolyline poly = c as IfcPolyline;
                for (int i = 0; i < poly.Points.Length-1; i++)
                {
                    Vertex v0 = new Vertex(ConvertCartesianPoint3(poly.Points[i]));
                    Vertex v1 = new Vertex(ConvertCartesianPoint3(poly.Points[i + 1]));
                    Edge edge = new Edge(v0, v1);
                    coedgeList.Add(new Coedge(null, edge, Coedge.Direction.Forward));
                }
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertCurveToCoedgeList", c.GetType().Name);
                throw new NotImplementedException(msg);
            }

            return coedgeList;
        }

        /// <summary>
        /// Returns the polyline's points as 2D vectors scaled by mLengthFactor, in stored order.
        /// </summary>
        private Vector2[] ConvertPolyline(IfcPolyline p)
        {
            Vector2[] vertices = new Vector2[p.Points.Length];
            for (int i = 0; i < p.Points.Length; i++)
            {
                vertices[i] = ConvertCartesianPoint2(p.Points[i]);
            }
            return vertices;
        }

        /// <summary>
        /// Converts one representation item to a solid and appends its IFC type name, followed by a
        /// dot, to mRepresentationType.
        /// </summary>
        private BrepSolid ConvertRepresentationItem(IfcRepresentationItem ri)
        {
            BrepSolid solid = null;
            if (ri is IfcFacetedBrep)
            {
                solid = ConvertFacetedBrep(ri as IfcFacetedBrep);
                mRepresentationType += "IfcFacetedBrep.";
            }
            else if (ri is IfcFaceBasedSurfaceModel)
            {
                solid = ConvertFaceBasedSurfaceModel(ri as IfcFaceBasedSurfaceModel);
                mRepresentationType += "IfcFaceBasedSurfaceModel.";
            }
            else if (ri is IfcShellBasedSurfaceModel)
            {
                solid = ConvertShellBasedSurfaceModel(ri as IfcShellBasedSurfaceModel);
                mRepresentationType += "IfcShellBasedSurfaceModel.";
            }
            else if (ri is IfcExtrudedAreaSolid)
            {
                solid = ConvertExtrudedAreaSolid(ri as IfcExtrudedAreaSolid);
                mRepresentationType += "IfcExtrudedAreaSolid.";
            }
            else if (ri is IfcMappedItem)
            {
                // The type name is appended after the nested conversion returns, so inner items
                // are listed first. For example, a mapped item holding one extrusion records
                // IfcExtrudedAreaSolid.IfcMappedItem.
                solid = ConvertMappedItem(ri as IfcMappedItem);
                mRepresentationType += "IfcMappedItem.";
            }
            else if (ri is IfcRevolvedAreaSolid)
            {
                solid = ConvertRevolvedAreaSolid(ri as IfcRevolvedAreaSolid);
                mRepresentationType += "IfcRevolvedAreaSolid.";
            }
            else if (ri is IfcBooleanResult)
            {
                solid = ConvertBooleanResult(ri as IfcBooleanResult);
                mRepresentationType += "IfcBooleanResult.";
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertRepresentationItem", ri.GetType().Name);
                throw new NotImplementedException(msg);
            }

            return solid;
        }

        /// <summary>
        /// Converts every item and merges the solids. When there are several, the lumps of the
        /// second and later solids are moved into the first, which is returned. Items that give
        /// null are skipped, and with no solid at all the result is null.
        /// </summary>
        private BrepSolid ConvertRepresentation(IfcRepresentation r)
        {
            List<BrepSolid> solidList = new List<BrepSolid>();
            foreach (IfcRepresentationItem ri in r.Items)
            {
                BrepSolid solid = ConvertRepresentationItem(ri);
                if (solid != null)
                    solidList.Add(solid);
            }

            BrepSolid result = null;
            if (solidList.Count == 1)
            {
                result = solidList[0];
            }
            else if (solidList.Count > 1)
            {
                result = solidList[0];
                for (int i = 1; i < solidList.Count; i++)
                {
                    result.MoveLumps(solidList[i]);
                }
            }
            return result;
        }

        /// <summary>
        /// Picks the representation with the highest rank, keeping the first on ties. A
        /// representation's rank is set by its last item of a listed type, not by its best item,
        /// and unlisted items leave the rank unchanged. So items IfcExtrudedAreaSolid then
        /// IfcMappedItem rank 5, not 12. A representation with no listed item ranks 0, which still
        /// beats the start value of −1, so any non-empty list returns a representation.
        /// </summary>
        private IfcRepresentation ChooseRepresentation(IfcProductRepresentation pr)
        {
            IfcRepresentation result = null;

            int maxRank = -1;
            for (int i = 0; i < pr.Representations.Length; i++)
            {
                int rank = 0;
                for (int j = 0; j < pr.Representations[i].Items.Length; j++)
                {
                    IfcRepresentationItem item = pr.Representations[i].Items[j];
                    if (item is IfcExtrudedAreaSolid)
                        rank = 12;
                    else if (item is IfcFacetedBrep)
                        rank = 10;
                    else if (item is IfcShellBasedSurfaceModel)
                        rank = 9;
                    else if (item is IfcFaceBasedSurfaceModel)
                        rank = 9;
                    else if (item is IfcRevolvedAreaSolid)
                        rank = 7;
                    else if (item is IfcBooleanResult)
                        rank = 6;
                    else if (item is IfcMappedItem)
                        rank = 5;
                    else if (item is IfcGeometricSet)
                        rank = 3;
                    else if (item is IfcPolyline)
                        rank = 2;
                }

                if (rank > maxRank)
                {
                    maxRank = rank;
                    result = pr.Representations[i];
                }
            }
            return result;
        }

        /// <summary>
        /// Converts one element into a model entity. The element must have a product representation
        /// and a local placement. The chosen representation becomes the body in element-local
        /// coordinates, and the placement becomes the entity matrix. Any failure throws, and
        /// ConvertIfcList turns it into a message.
        /// </summary>
        private Entity ConvertElement(IfcElement element)
        {
            Entity entity = null;

            // If no geometry then ignore element
            if (element.Representation == null)
                throw new Exception("element has no product representation");

            // A placement that is not an IfcLocalPlacement gives null here, and reading cs0.Axes
            // below then throws.
            CoordinateSystem cs0 = ConvertObjectPlacement(element.ObjectPlacement);

            BrepSolid solid = null;
            IfcRepresentation representation = ChooseRepresentation(element.Representation);
            if (representation != null)
            {
                solid = ConvertRepresentation(representation);
            }

            if (solid == null)
                throw new Exception("failed to convert the product representation");

            // Create new entity, body, and assign to model
            Body body = new Body(mModel, solid, true);
            // The solid stays in local coordinates. The entity's matrix, made from the placement
            // axes and origin with unit scale, places it in the model.
            Matrix4 matrix = Matrix4.ComposeMatrix(cs0.Axes, Vector3.One, cs0.Origin);
            entity = new Entity(mModel, body, matrix);

            // Set attributes
            entity.SetAttribute("EntityNumber", element.Number);
            // mRepresentationType and mProfileDefName were filled while the representation
            // converted, which is why they are set after ConvertRepresentation. For example, an
            // extrusion of a rectangle profile named R1 records IfcExtrudedAreaSolid. and R1.
            entity.SetAttribute("RepresentationType", mRepresentationType);
            entity.SetAttribute("ElementType", element.GetType().Name);

            entity.SetAttribute("GlobalId", element.GlobalId.Value);
            // The instance ID is the GlobalId turned into a Guid by ToGuid, the same conversion
            // used for the model identifier.
            entity.SetInstanceID(ToGuid(element.GlobalId.Value).ToString());

            entity.SetAttribute("ProfileDefName", mProfileDefName);

            if (element.ObjectType != null)
                entity.SetAttribute("ObjectType", element.ObjectType.Value.Value);

            if (element.Name != null)
                entity.SetAttribute("Name", element.Name.Value.Value);

            if (element.Description != null)
                entity.SetAttribute("Description", element.Description.Value.Value);

            if (element.Tag != null)
                entity.SetAttribute("Tag", element.Tag.Value.Value);

            // Set appearance
            entity.SetInitialColor(ColorByType(element.GetType().Name));
            entity.SetDisplayDefaults();

            return entity;
        }
    }
}
