/*
 * Turns a parsed IFC4 entity list into the viewer model. It sorts the entities by kind, reads unit
 * factors from the first project and shading colours from styled items, then builds one Entity
 * with a boundary-representation solid per element, and finally adds assemblies, void and fill
 * lists, property sets, quantities and materials as attributes. ConvertIfcList drives every phase,
 * and geometry flows from ConvertElement through ChooseRepresentation and ConvertRepresentation
 * down to the profile, sweep, brep and boolean converters, all scaled to model units by the
 * factors that SetProjectProperties sets first. The dictionaries mElementMap, mAssemblyMap and
 * mRepItemColorMap link the phases, while mCurrentColor, mRepresentationType and mProfileDefName
 * collect per-element state and are reset before each element. Errors in one element or
 * relationship are recorded in mMessages and the run goes on, but unit errors and duplicate
 * assemblies are not caught and end the run.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StruMIS.BIMReview.Interop.IFC.IFC2X4;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Utility;
using StruMIS.BIMReview.Interop.IFC;
using System.Drawing;
using TALLENEX.Applications.StruWalker.Controls;
using System.ComponentModel;

namespace TALLENEX.Applications.StruWalker.Controls.IFC
{
    public partial class Ifc2X4Converter : IfcConverter
    {
        /// <summary>
        /// The model given here is passed to the base class. The attribute definitions, entities
        /// and assemblies built by ConvertIfcList are all added to it through mModel.
        /// </summary>
        public Ifc2X4Converter(StruWalkerModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Backing delegate for ProgressEvent. It stays null until the first handler subscribes,
        /// and ReportProgress tests for that before raising it.
        /// </summary>
        private event ProgressChangedEventHandler mProgressChanged;
        /// <summary>
        /// Subscriptions are combined under a lock on this instance so concurrent add and remove
        /// calls do not lose handlers.
        /// </summary>
        public override event ProgressChangedEventHandler ProgressEvent
		{
			add
			{
                lock (this)
                {
                    // Delegate.Combine returns a new multicast delegate, and the field is replaced
                    // with it. Combining with a null field simply yields the new handler, and
                    // subscribing the same handler twice makes it run twice per report.
                    this.mProgressChanged = (ProgressChangedEventHandler)System.Delegate.Combine(this.mProgressChanged, value);
                }
			}
			remove
			{
                lock (this)
                {
                    // Delegate.Remove takes out the last matching occurrence and returns null once
                    // no handler remains. Removing a handler that was never added leaves the field
                    // as it was.
                    this.mProgressChanged = (ProgressChangedEventHandler)System.Delegate.Remove(this.mProgressChanged, value);
                }
			}
		}

        /// <summary>
        /// The steps must run in this order. Colours are collected before elements are converted,
        /// because geometry conversion reads mRepItemColorMap. Elements are converted before
        /// assemblies, openings, fillings and relationships, because all of those look up
        /// mElementMap and skip anything not found there.
        /// </summary>
        public override void ConvertIfcList(List<StepEntity> entityList, ref int elementCount)
        {
            // These nine definitions match the names and value types that ConvertElement and the
            // assembly loop later pass to SetAttribute, for example EntityNumber as int and
            // GlobalId as string, so they are registered before any element is converted.
            mModel.AddAttributeDefinition("EntityNumber", typeof(int));
            mModel.AddAttributeDefinition("RepresentationType", typeof(string));
            mModel.AddAttributeDefinition("GlobalId", typeof(string));
            mModel.AddAttributeDefinition("Name", typeof(string));
            mModel.AddAttributeDefinition("Description", typeof(string));
            mModel.AddAttributeDefinition("ProfileDefName", typeof(string));
            mModel.AddAttributeDefinition("ElementType", typeof(string));
            mModel.AddAttributeDefinition("ObjectType", typeof(string));
            mModel.AddAttributeDefinition("Tag", typeof(string));

            List<StepEntity> remainingList = new List<StepEntity>();
            // There is one list per entity kind. Sorting first lets the passes below run in the
            // required order whatever order the entities have in the file.
            List<IfcProject> projectList = new List<IfcProject>();
            List<IfcElementAssembly> assemblyList = new List<IfcElementAssembly>();
            List<IfcRelAggregates> aggregateList = new List<IfcRelAggregates>();
            List<IfcElement> elementList = new List<IfcElement>();
            List<IfcSpatialStructureElement> spatialStructureList = new List<IfcSpatialStructureElement>();
            List<IfcRelationship> relationshipList = new List<IfcRelationship>();
            List<IfcRelVoidsElement> voidElementList = new List<IfcRelVoidsElement>();
            List<IfcRelFillsElement> fillElementList = new List<IfcRelFillsElement>();
            List<IfcStyledItem> styleItemList = new List<IfcStyledItem>();

            // Each entity goes to at most one list. The order of the tests matters:
            // IfcElementAssembly is an IfcElement and must be split off inside the first branch.
            // Property sets are dropped here and reached only through IfcRelDefinesByProperties.
            foreach (StepEntity r in entityList)
            {
                if (r is IfcElement)
                {
                    if (r is IfcElementAssembly)
                    {
                        // Assemblies are kept out of elementList, so they never go through
                        // ConvertElement and get no geometry of their own. They become Assembly
                        // objects in the pass that follows the elements.
                        assemblyList.Add(r as IfcElementAssembly);
                    }
                    else
                    {
                        elementList.Add(r as IfcElement);
                    }
                }
                else if (r is IfcRelAggregates)
                {
                    // Aggregation relations are used twice. They mark representation-less parents
                    // as assemblies during element conversion, and afterwards they attach child
                    // entities to assemblies.
                    aggregateList.Add(r as IfcRelAggregates);
                }
                else if (r is IfcSpatialStructureElement)
                {
                    spatialStructureList.Add(r as IfcSpatialStructureElement);
                }
                else if (r is IfcRelDefinesByProperties || r is IfcRelAssociatesMaterial || r is IfcRelDefinesByType)
                {
                    // Only these three relationship kinds are collected here. Any other
                    // IfcRelationship subtype, such as a spatial containment relation, falls
                    // through to the final branch.
                    relationshipList.Add(r as IfcRelationship);
                }
                else if (r is IfcProject)
                {
                    projectList.Add(r as IfcProject);
                }
                else if (r is IfcRelVoidsElement)
                {
                    // A void relation links a host element to an opening. These relations become
                    // the VoidElements attribute once all elements exist.
                    voidElementList.Add(r as IfcRelVoidsElement);
                }
                else if (r is IfcRelFillsElement)
                {
                    // A fill relation links an opening to the element placed in it. These
                    // relations become the FillElements attribute on the opening's entity.
                    fillElementList.Add(r as IfcRelFillsElement);
                }
                else if (r is IfcPropertySet)
                {
                }
                else if (r is IfcStyledItem)
                {
                    // Styled items carry the colours that are read in the next pass.
                    styleItemList.Add(r as IfcStyledItem);
                }
                else
                {
                    // Everything else, such as points, placements, profiles and units, is
                    // processed only when it is reached through a reference from an element,
                    // project or relationship.
                    remainingList.Add(r);
                }
            }

            // Only the first project supplies the model identifier and the unit factors. Without a
            // project, the unit factors keep their initial values.
            if (projectList.Count >= 1)
            {
                // The identifier is set before SetProjectProperties, so it is already in place if
                // the unit list then throws. That exception is not caught in this method and ends
                // the conversion before any element is built.
                mModel.Identifier = ToGuid(projectList[0].GlobalId.Value).ToString();
                SetProjectProperties(projectList[0]);
            }

            // A styled item with no item or no styles contributes nothing. All other styled items
            // are walked down to their surface shading colours.
            foreach (IfcStyledItem styleItem in styleItemList)
            {
                if (styleItem.Item != null)
                {
                    if (styleItem.Styles != null)
                    {
                        foreach (StruMIS.BIMReview.Interop.IFC.IFC2X4.IfcStyleAssignmentSelect styleAssignment in styleItem.Styles)
                        {
                            // IFC4 lets the list hold a style itself as well as an assignment of styles.
                            IfcPresentationStyleAssignment psa = styleAssignment as IfcPresentationStyleAssignment;
                            // When the entry is a presentation style assignment, its Styles are
                            // walked. Otherwise the entry itself is wrapped in a one-element
                            // array. An entry of neither kind gives an array holding null, which
                            // fails the IfcSurfaceStyle test below and is skipped.
                            foreach (IfcPresentationStyleSelect presentationStyle in psa != null ? psa.Styles : new[] { styleAssignment as IfcPresentationStyleSelect })
                            {
                                // Curve, fill and text styles are ignored. Only surface styles can
                                // give an element its colour.
                                if (presentationStyle is IfcSurfaceStyle)
                                {
                                    IfcSurfaceStyle ss = presentationStyle as IfcSurfaceStyle;
                                    foreach (IfcSurfaceStyleElementSelect surfaceStyleElement in ss.Styles)
                                    {
                                        // In IFC a rendering style is a subtype of shading, so
                                        // rendering styles also pass this test and contribute
                                        // their surface colour. Other surface style elements, such
                                        // as lighting or textures, are ignored.
                                        if (surfaceStyleElement is IfcSurfaceStyleShading)
                                        {
                                            IfcSurfaceStyleShading surfaceStyleShading = surfaceStyleElement as IfcSurfaceStyleShading;
                                            IfcColourRgb rgb = surfaceStyleShading.SurfaceColour;
                                            // Each component is a fraction from 0 to 1, scaled to
                                            // 0..255. Convert.ToInt32 rounds to the nearest
                                            // integer with halves going to the even neighbour, so
                                            // 0.5 gives 127.5 and then 128, and 0.2 gives 51. A
                                            // fraction above 1 would exceed 255, and
                                            // Color.FromArgb would then throw an exception that
                                            // nothing here catches.
                                            int red = Convert.ToInt32(rgb.Red.Value.Value * 255.0);
                                            int green = Convert.ToInt32(rgb.Green.Value.Value * 255.0);
                                            int blue = Convert.ToInt32(rgb.Blue.Value.Value * 255.0);
                                            // Pure black is treated as no colour, so such items
                                            // fall back to the type-based colour.
                                            if (red > 0 || green > 0 || blue > 0)
                                            {
                                                // When an item has several styles, the first
                                                // non-black shading colour wins.
                                                if (!mRepItemColorMap.ContainsKey(styleItem.Item))
                                                {
                                                    // The key is the representation item instance
                                                    // itself. It is the same object that
                                                    // ConvertRepresentationItem and
                                                    // ConvertBooleanOperand later look up.
                                                    mRepItemColorMap.Add(styleItem.Item, Color.FromArgb(red, green, blue));
                                                }
                                            }
                                        }
                                    }
                                }
                            }
                        }
                    }
                }
            }

            int currentProgress = 0;
            // Progress advances by 100/n per element and is reported only when the whole percent
            // changes. For example, 400 elements give 0.25 per element, so a report is made every
            // fourth element.
            float progressIncrement = 100.0f / elementList.Count;
            // With no elements the division gives positive infinity as a float rather than an
            // exception, and the loop below never reads it.
            float progress = 0;

            // Each element gets its own try block, so a failure is logged with its GlobalId and
            // the loop moves on. Progress still advances for failed elements because it is updated
            // after the catch.
            foreach (IfcElement element in elementList)
            {
                try
                {
                    // These fields collect state during conversion of one element and must be
                    // cleared before each element.
                    mRepresentationType = string.Empty;
                    mProfileDefName = string.Empty;
                    mCurrentColor = null;
                    bool elementIsAssembly = false;
                    // An element counts as an assembly when any IfcRelAggregates names it as the
                    // relating object. Matching is by GlobalId string.
                    foreach (IfcRelAggregates rela in aggregateList)
                    {
                        // Every element scans every aggregation relation, so this step costs the
                        // element count times the relation count. The flag matters only when the
                        // element has no representation.
                        if (rela.RelatingObject.GlobalId.Value == element.GlobalId.Value)
                        {
                            // One matching relation is enough, so the scan stops at the first.
                            elementIsAssembly = true;
                            break;
                        }
                    }
                    // For a representation-less aggregate parent, ConvertElement registers an
                    // Assembly itself and returns null. Nothing is then added to mElementMap, and
                    // the entity branch below is skipped.
                    Entity entity = ConvertElement(element, elementIsAssembly);

                    if (entity != null)
                    {
                        // Adding an element twice throws, and the catch below logs it like any
                        // other conversion error.
                        mElementMap.Add(element, entity);
                        mModel.AddEntity(entity);

                        // ConvertElementProperties reads only properties declared on the element's
                        // concrete class. Base-class fields such as Name and GlobalId, which
                        // ConvertElement already stored, are not read again.
                        AttributeCollection atts = ConvertElementProperties(element);
                        // The element's own attributes are assigned before property sets.
                        // AssignAttributeCollection keeps the first value per definition, so these
                        // win over same-named properties assigned later.
                        AssignAttributeCollection(atts, new IfcDefinitionSelect[] { element });
                    }
                }
                catch (Exception ex)
                {
                    // For example, an IfcWall with no representation gives "Cannot convert IfcWall
                    // GlobalId=... with: element has no product representation". Messages are only
                    // collected here, and this method does not show them.
                    string msg = string.Format("Cannot convert {0} GlobalId=\"{1}\" with: {2}",
                        element.GetType().Name, element.GlobalId.Value, ex.Message);
                    mMessages.Add(msg);
                }
                progress += progressIncrement;
                if ((int)progress != currentProgress)
                {
                    currentProgress = (int)progress;
                    ReportProgress(currentProgress);
                }
            }

            foreach (IfcElementAssembly assembly in assemblyList)
            {
                // Every IfcElementAssembly becomes an Assembly even if it has no children. A
                // duplicate element in mAssemblyMap throws here, and nothing catches it.
                Assembly newAssembly = new Assembly(mModel);
                mModel.AddAssembly(newAssembly);
                mAssemblyMap.Add(assembly, newAssembly);
                // GlobalId is kept both as a string attribute and, through ToGuid, as the instance
                // identifier. ConvertElement sets the same pair on entities.
                newAssembly.SetAttribute<string>("GlobalId", assembly.GlobalId.Value);
                newAssembly.InstanceID = ToGuid(assembly.GlobalId.Value).ToString();
                // Name and Description are optional in IFC. Only values that are present are
                // written, so an assembly without a name simply lacks the Name attribute.
                if (assembly.Name.HasValue)
                {
                    newAssembly.SetAttribute<string>("Name", assembly.Name.Value.Value);
                }
                if (assembly.Description.HasValue)
                {
                    newAssembly.SetAttribute<string>("Description", assembly.Description.Value.Value);
                }
            }
            // Children are attached only when both the parent and the child were converted.
            // Children that failed conversion, or that produced no entity, are left out.
            foreach (IfcRelAggregates rela in aggregateList)
            {
                // Only relations whose parent is an element are used. Relations whose parent is a
                // project, site, building or storey are skipped silently.
                if (rela.RelatingObject is IfcElement)
                {
                    IfcElement e = rela.RelatingObject as IfcElement;
                    // The parent is found here whether it came from the assembly loop above, as an
                    // IfcElementAssembly, or from ConvertElement, as a representation-less element
                    // that aggregates others.
                    if (mAssemblyMap.ContainsKey(e))
                    {
                        Assembly newAssembly = mAssemblyMap[e];
                        // Children of one relation are attached in file order. A child listed
                        // under two relations is added to both assemblies.
                        foreach (IfcObjectDefinition relatedObject in rela.RelatedObjects)
                        {
                            if (relatedObject is IfcElement)
                            {
                                if (mElementMap.ContainsKey(relatedObject as IfcElement))
                                {
                                    Entity childEntity = mElementMap[relatedObject as IfcElement];
                                    newAssembly.AddEntity(childEntity);
                                }
                            }
                            else
                            {
                                // Each non-element child adds one message and is skipped. The
                                // other children of the same relation are still attached.
                                mMessages.Add("IfcRelAggregates expected to contain elements");
                            }
                        }
                    }
                }
            }

            // Openings are gathered per voided element into a comma-separated GlobalId list, for
            // example "A,B". Only elements that were converted get the VoidElements attribute.
            Dictionary<IfcElement, string> entityVoids = new Dictionary<IfcElement, string>();
            foreach (IfcRelVoidsElement relVoidElement in voidElementList)
            {
                string voidEntityIdString = null;
                // TryGetValue returns the list built so far, so the string grows in the order the
                // relations appear in the file.
                if (entityVoids.TryGetValue(relVoidElement.RelatingElement, out voidEntityIdString))
                {
                    voidEntityIdString += ",";
                    voidEntityIdString += relVoidElement.RelatedOpening.GlobalId.Value;
                    entityVoids[relVoidElement.RelatingElement] = voidEntityIdString;
                }
                else
                {
                    entityVoids.Add(relVoidElement.RelatingElement, relVoidElement.RelatedOpening.GlobalId.Value);
                }
            }
            if (entityVoids.Count > 0)
            {
                // The attribute definition is created only when at least one void relation exists.
                AttributeDefinition voidElementsAD = mModel.AddAttributeDefinition("VoidElements", typeof(string));
                foreach (IfcElement ifcEntity in entityVoids.Keys)
                {
                    Entity entity = null;
                    // Hosts that produced no entity, including assemblies kept only in
                    // mAssemblyMap, get nothing, and their collected list is discarded.
                    if (mElementMap.TryGetValue(ifcEntity, out entity))
                    {
                        entity.Attributes.Add(voidElementsAD, entityVoids[ifcEntity]);
                    }
                }
            }

            // Fillings are gathered per opening the same way. They attach only when the opening
            // was itself converted to an entity.
            Dictionary<IfcOpeningElement, string> elementFills = new Dictionary<IfcOpeningElement, string>();
            // IfcOpeningElement is an IfcElement, so openings went through ConvertElement and are
            // in mElementMap whenever their own geometry converted.
            foreach (IfcRelFillsElement relFillElement in fillElementList)
            {
                string fillElementIdString = null;
                if (elementFills.TryGetValue(relFillElement.RelatingOpeningElement, out fillElementIdString))
                {
                    fillElementIdString += ",";
                    fillElementIdString += relFillElement.RelatedBuildingElement.GlobalId.Value;
                    elementFills[relFillElement.RelatingOpeningElement] = fillElementIdString;
                }
                else
                {
                    elementFills.Add(relFillElement.RelatingOpeningElement, relFillElement.RelatedBuildingElement.GlobalId.Value);
                }
            }
            if (elementFills.Count > 0)
            {
                // Like VoidElements, this definition is registered only when at least one fill
                // relation exists.
                AttributeDefinition fillElementsAD = mModel.AddAttributeDefinition("FillElements", typeof(string));
                foreach (IfcOpeningElement ifcEntity in elementFills.Keys)
                {
                    Entity entity = null;
                    if (mElementMap.TryGetValue(ifcEntity, out entity))
                    {
                        entity.Attributes.Add(fillElementsAD, elementFills[ifcEntity]);
                    }
                }
            }

            // Relationships without related objects throw and are logged. IfcRelDefinesByType is
            // only checked and attaches nothing.
            foreach (IfcRelationship rela in relationshipList)
            {
                try
                {
                    AttributeCollection atts = null;
                    // Property sets and quantity sets go through AssignAttributeCollection, which
                    // never overwrites. When two sets carry the same name and value type, the set
                    // whose relation comes first in the file wins.
                    if (rela is IfcRelDefinesByProperties)
                    {
                        IfcRelDefinesByProperties rdbp = rela as IfcRelDefinesByProperties;
                        if (rdbp.RelatedObjects == null)
                        {
                            // This message is caught below and wrapped again. For example,
                            // relation #12 gives "Cannot convert IfcRelDefinesByProperties, entity
                            // number 12, with: IfcRelDefinesByProperties #12 with no related
                            // objects".
                            throw new Exception(string.Format("IfcRelDefinesByProperties #{0} with no related objects", rdbp.Number));
                        }
                        atts = ConvertRelDefinesByProperties(rdbp);
                        // The set's attributes are offered to every related object in turn, and
                        // each object keeps any values it already had.
                        AssignAttributeCollection(atts, rdbp.RelatedObjects);
                    }
                    else if (rela is IfcRelAssociatesMaterial)
                    {
                        IfcRelAssociatesMaterial ram = rela as IfcRelAssociatesMaterial;
                        if (ram.RelatedObjects == null)
                        {
                            throw new Exception(string.Format("IfcRelAssociatesMaterial #{0} with no related objects", ram.Number));
                        }
                        // A material relation yields at most a material name, a list of names, or
                        // layer names and thicknesses. These are also added only where no value
                        // exists yet.
                        atts = ConvertRelAssociatesMaterial(ram);
                        AssignAttributeCollection(atts, ram.RelatedObjects);
                    }
                    else if (rela is IfcRelDefinesByType)
                    {
                        IfcRelDefinesByType rdbt = rela as IfcRelDefinesByType;
                        if (rdbt.RelatedObjects == null)
                        {
                            throw new Exception(string.Format("IfcRelDefinesByType #{0} with no related objects", rdbt.Number));
                        }
                    }
                }
                catch (Exception ex)
                {
                    string msg = string.Format("Cannot convert {0}, entity number {1}, with: {2}",
                        rela.GetType().Name, rela.Number, ex.Message);
                    mMessages.Add(msg);
                }
            }
            // elementCount includes elements that failed conversion.
            elementCount = elementList.Count;
        }

        /// <summary>
        /// Handlers run synchronously on the converting thread. Each value is a whole percent of at
        /// least 1, because a report is made only once the truncated progress differs from the
        /// previous value, which starts at 0.
        /// </summary>
        private void ReportProgress(int progressValue)
        {
            if (mProgressChanged != null)
                mProgressChanged(this, new ProgressChangedEventArgs(progressValue, null));
        }

        /// <summary>
        /// Reads the public properties declared on the element's concrete class only, so inherited
        /// IFC attributes are not included. Enums become their names and IFC values are converted.
        /// Null values are skipped.
        /// </summary>
        private AttributeCollection ConvertElementProperties(IfcElement element)
        {
            AttributeCollection atts = new AttributeCollection();

            Type t = element.GetType();
            // Type.GetProperties with no flags returns the public properties. The declaring-type
            // test below then discards those inherited from base classes.
            System.Reflection.PropertyInfo[] pia = t.GetProperties();
            foreach (System.Reflection.PropertyInfo pi in pia)
            {
                // Properties declared on a base class fail this test. GlobalId, Name, Description,
                // ObjectType and Tag are written separately by ConvertElement.
                if (pi.DeclaringType == t)
                {
                    object o = pi.GetValue(element, null);
                    if (o != null)
                    {
                        // Enum values are stored as their names, so a property with an enum value
                        // gives a string attribute.
                        if (o.GetType().IsEnum)
                        {
                            o = o.ToString();
                        }
                        else if (o is IfcValue)
                        {
                            // An IfcValue that ConvertValue cannot map becomes null and is then
                            // dropped by AddAttributeToCollection. A value that is neither an enum
                            // nor an IfcValue, such as a reference to another IFC entity, is
                            // stored as the object itself, and its type becomes part of the
                            // attribute key.
                            o = ConvertValue(o as IfcValue);
                        }
                        AddAttributeToCollection(pi.Name, o, atts);
                    }
                }
            }

            return atts;
        }

        /// <summary>
        /// Only the units of the first IfcProject are read. Each LENGTH, AREA, VOLUME, PLANEANGLE
        /// or MASS entry overwrites the matching factor. Units of other listed kinds are accepted
        /// but ignored, and any other kind throws. A derived or monetary unit in the list is
        /// skipped without effect.
        /// </summary>
        private void SetProjectProperties(IfcProject project)
        {
            // Every unit in the project's unit assignment is visited in order, and a later entry
            // of the same kind replaces an earlier factor.
            foreach (IfcUnit u in project.UnitsInContext.Units)
            {
                // A unit that is neither SI nor conversion-based, such as a derived or monetary
                // unit, skips the block below and leaves every factor unchanged.
                IfcUnitEnum unitType = IfcUnitEnum.USERDEFINED;
                double unitFactor = 1.0;
                if (u is IfcSIUnit || u is IfcConversionBasedUnit)
                {
                    // GetUnitConversion throws NotImplementedException for a unit, prefix or value
                    // type it does not handle. Nothing in this method catches it, so it ends
                    // ConvertIfcList.
                    GetUnitConversion(u, ref unitType, ref unitFactor);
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
                            // These kinds still pass through GetUnitConversion, which rejects
                            // prefixes it does not accept. Their factors are not stored, so values
                            // in these units are never rescaled.
                            break;

                        case IfcUnitEnum.LENGTHUNIT:
                            // ConvertLengthMeasure multiplies every coordinate, depth and radius
                            // by this factor, so a metre file sets it to 1000 and a millimetre
                            // file sets it to 1.
                            mLengthFactor = unitFactor;
                            break;

                        case IfcUnitEnum.AREAUNIT:
                            mAreaFactor = unitFactor;
                            break;
                        case IfcUnitEnum.VOLUMEUNIT:
                            mVolumeFactor = unitFactor;
                            break;
                        case IfcUnitEnum.PLANEANGLEUNIT:
                            mPlaneAngleFactor = unitFactor;
                            break;
                        case IfcUnitEnum.MASSUNIT:
                            mMassFactor = unitFactor;
                            break;
                        default:
                            // Any unit kind not named above, such as a user-defined
                            // conversion-based unit, throws here.
                            throw new NotImplementedException();
                    }
                }
            }
        }

        /// <summary>
        /// Returns the factor that converts a value in this unit to the model's internal units.
        /// Lengths go to millimetres: metre gives 1000, centimetre 10, millimetre 1. Areas go to
        /// mm²: m² gives 1 000 000, cm² 100. Volumes go to mm³: m³ gives 1 000 000 000, cm³ 1000.
        /// Plane angles go to degrees: radian gives 180/π ≈ 57.2958. Mass goes to kilograms: gram
        /// gives 0.001, kg 1, Mg 1000. Any unit, prefix or dimension set not listed throws
        /// NotImplementedException.
        /// </summary>
        private void GetUnitConversion(IfcUnit unit, ref IfcUnitEnum unitEnum, ref double factor)
        {
            if (unit is IfcSIUnit)
            {
                IfcSIUnit siUnit = unit as IfcSIUnit;
                // A unit given with explicit dimensional exponents is not handled and throws.
                if (siUnit.Dimensions != null)
                {
                    throw new NotImplementedException();
                }
                // The kind is copied before the name is checked. A name that does not match the
                // kind still falls through to the final else and throws.
                unitEnum = siUnit.UnitType;
                // Each branch pairs one kind with its expected SI name. A length unit named
                // anything other than metre matches no branch and throws.
                if (siUnit.UnitType == IfcUnitEnum.LENGTHUNIT && siUnit.Name == IfcSIUnitName.METRE)
                {
                    factor = 1000.0;
                    // A kilometre has the prefix KILO, which is neither MILLI nor CENTI, so it
                    // throws.
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                        }
                        else if (siUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 10.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.AREAUNIT && siUnit.Name == IfcSIUnitName.SQUARE_METRE)
                {
                    // The area factor is the length factor squared, so square centimetre gives 10
                    // × 10 = 100. Square kilometre throws, like kilometre.
                    factor = 1000.0 * 1000.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                        }
                        else if (siUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 100.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.VOLUMEUNIT && siUnit.Name == IfcSIUnitName.CUBIC_METRE)
                {
                    // The volume factor is the length factor cubed, so cubic centimetre gives 10 ×
                    // 10 × 10 = 1000.
                    factor = 1000.0 * 1000.0 * 1000.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.MILLI)
                        {
                            factor = 1.0;
                        }
                        else if (siUnit.Prefix.Value == IfcSIPrefix.CENTI)
                        {
                            factor = 1000.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.PLANEANGLEUNIT && siUnit.Name == IfcSIUnitName.RADIAN)
                {
                    // Any prefixed radian, such as a milliradian, throws below.
                    factor = 180 / Math.PI;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.TIMEUNIT && siUnit.Name == IfcSIUnitName.SECOND)
                {
                    // The units from time through luminous intensity keep factor 1 and accept no
                    // prefix, so a millisecond or a kilowatt throws. SetProjectProperties discards
                    // these factors anyway.
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.ELECTRICCURRENTUNIT && siUnit.Name == IfcSIUnitName.AMPERE)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.ELECTRICVOLTAGEUNIT && siUnit.Name == IfcSIUnitName.VOLT)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.ELECTRICRESISTANCEUNIT && siUnit.Name == IfcSIUnitName.OHM)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.POWERUNIT && siUnit.Name == IfcSIUnitName.WATT)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.MASSUNIT && siUnit.Name == IfcSIUnitName.GRAM)
                {
                    // The SI base for mass is the gram, so with no prefix the factor is 0.001 to
                    // reach kilograms. A milligram prefix throws.
                    factor = 0.001;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.KILO)
                        {
                            factor = 1.0;
                        }
                        else if (siUnit.Prefix.Value == IfcSIPrefix.MEGA)
                        {
                            factor = 1000.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.SOLIDANGLEUNIT && siUnit.Name == IfcSIUnitName.STERADIAN)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.THERMODYNAMICTEMPERATUREUNIT && siUnit.Name == IfcSIUnitName.DEGREE_CELSIUS)
                {
                    // Only degree Celsius is accepted for temperature. A unit named kelvin matches
                    // no branch and throws at the final else.
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.PRESSUREUNIT && siUnit.Name == IfcSIUnitName.PASCAL)
                {
                    // Pressure and force accept only the kilo prefix, which gives 1000, so a
                    // megapascal throws. SetProjectProperties stores no pressure or force factor.
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.KILO)
                        {
                            factor = 1000.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.LUMINOUSFLUXUNIT && siUnit.Name == IfcSIUnitName.LUMEN)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.ILLUMINANCEUNIT && siUnit.Name == IfcSIUnitName.LUX)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.FREQUENCYUNIT && siUnit.Name == IfcSIUnitName.HERTZ)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.LUMINOUSINTENSITYUNIT && siUnit.Name == IfcSIUnitName.CANDELA)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        throw new NotImplementedException();
                    }
                }
                else if (siUnit.UnitType == IfcUnitEnum.FORCEUNIT && siUnit.Name == IfcSIUnitName.NEWTON)
                {
                    factor = 1.0;
                    if (siUnit.Prefix.HasValue)
                    {
                        if (siUnit.Prefix.Value == IfcSIPrefix.KILO)
                        {
                            factor = 1000.0;
                        }
                        else
                        {
                            throw new NotImplementedException();
                        }
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            else if (unit is IfcConversionBasedUnit)
            {
                IfcConversionBasedUnit cbUnit = unit as IfcConversionBasedUnit;

                // The base unit can itself be conversion-based. The recursive call then multiplies
                // the factors down the chain.
                double cbuFactor = 1.0;
                IfcUnitEnum cbuUnitEnum = IfcUnitEnum.USERDEFINED;
                // A conversion-based unit is its value times the base unit's factor. For example,
                // an inch defined as 0.0254 metre gives 1000 × 0.0254 = 25.4 mm. A degree defined
                // as 0.0174533 radian gives 57.2958 × 0.0174533 ≈ 1.0, so degrees pass through
                // unchanged.
                GetUnitConversion(cbUnit.ConversionFactor.UnitComponent, ref cbuUnitEnum, ref cbuFactor);

                // The unit type comes from the conversion-based unit itself, not from its base
                // unit.
                unitEnum = cbUnit.UnitType;
                // Every accepted value type is multiplied the same way and differs only in how its
                // number is read. A foot given as 0.3048 with a metre base gives 1000 × 0.3048 =
                // 304.8. A value type not listed here, such as a mass measure defining a pound,
                // reaches the final else and throws.
                if (cbUnit.ConversionFactor.ValueComponent is IfcRatioMeasure)
                {
                    IfcRatioMeasure rvc = (IfcRatioMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IfcReal)
                {
                    IfcReal rvc = (IfcReal)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IfcPlaneAngleMeasure)
                {
                    IfcPlaneAngleMeasure rvc = (IfcPlaneAngleMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;
                }
                else if (cbUnit.ConversionFactor.ValueComponent is IfcLengthMeasure)
                {
                    IfcLengthMeasure rvc = (IfcLengthMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;

                }
                else if (cbUnit.ConversionFactor.ValueComponent is IfcForceMeasure)
                {
                    IfcForceMeasure rvc = (IfcForceMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;

                }
                else if (cbUnit.ConversionFactor.ValueComponent is IfcPressureMeasure)
                {
                    IfcPressureMeasure rvc = (IfcPressureMeasure)cbUnit.ConversionFactor.ValueComponent;
                    factor = cbuFactor * rvc.Value;
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
        }

        /// <summary>
        /// Maps each IFC element that produced geometry to its Entity. It is filled in the element
        /// loop of ConvertIfcList and read by the assembly, void, fill and attribute steps, which
        /// skip elements missing from it.
        /// </summary>
        private Dictionary<IfcElement, Entity> mElementMap = new Dictionary<IfcElement, Entity>();

        /// <summary>
        /// Holds both IfcElementAssembly objects and representation-less elements that aggregate
        /// others. AssignAttributeCollection uses it to give these assemblies property-set
        /// attributes.
        /// </summary>
        private Dictionary<IfcElement, Assembly> mAssemblyMap = new Dictionary<IfcElement, Assembly>();

        /// <summary>
        /// Filled once from styled items, before any geometry is converted. Each representation
        /// item keeps the first non-black shading colour found for it.
        /// </summary>
        private Dictionary<IfcRepresentationItem, Color> mRepItemColorMap = new Dictionary<IfcRepresentationItem, Color>();

        /// <summary>
        /// Colour for the element being converted, or null to fall back to ColorByType. It is
        /// cleared for each element and overwritten by every coloured item or boolean operand met
        /// during conversion, so the last one converted decides.
        /// </summary>
        private Color? mCurrentColor = null;

        /// <summary>
        /// The first value for each attribute definition is kept, and later collections never
        /// overwrite it. Objects that are neither a converted element nor an assembly are ignored,
        /// as is a null collection.
        /// </summary>
        private void AssignAttributeCollection(AttributeCollection atts, params IfcDefinitionSelect[] objects)
        {
            if (atts != null)
            {
                foreach (IfcDefinitionSelect o in objects)
                {
                    // An element that has an entity receives the attributes there. mAssemblyMap is
                    // checked only when it has none. Objects that are not elements, such as type
                    // objects, are skipped.
                    if (o is IfcElement && mElementMap.ContainsKey(o as IfcElement))
                    {
                        Entity entity = mElementMap[o as IfcElement];
                        foreach (KeyValuePair<AttributeDefinition, object> kvp in atts)
                        {
                            // The check is per attribute definition, and definitions are keyed by
                            // name and value type. The same name with a different value type is
                            // therefore still added alongside.
                            if (!entity.Attributes.ContainsKey(kvp.Key))
                            {
                                entity.Attributes.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                    else if (o is IfcElement && mAssemblyMap.ContainsKey(o as IfcElement))
                    {
                        Assembly assembly = mAssemblyMap[o as IfcElement];
                        foreach (KeyValuePair<AttributeDefinition, object> kvp in atts)
                        {
                            if (!assembly.Attributes.ContainsKey(kvp.Key))
                            {
                                assembly.Attributes.Add(kvp.Key, kvp.Value);
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A material list is numbered Material0, Material1 and so on, and layers MaterialLayer0
        /// and so on. Each layer also records its thickness as a length in model units. Layers
        /// without a material still get a thickness.
        /// </summary>
        private AttributeCollection ConvertRelAssociatesMaterial(IfcRelAssociatesMaterial ram)
        {
            AttributeCollection atts = new AttributeCollection();
            // A single material becomes one Material attribute holding its name.
            if (ram.RelatingMaterial is IfcMaterial)
            {
                IfcMaterial mat = ram.RelatingMaterial as IfcMaterial;
                AddAttributeToCollection("Material", mat.Name.Value, atts);
            }
            else if (ram.RelatingMaterial is IfcMaterialList)
            {
                IfcMaterialList matList = ram.RelatingMaterial as IfcMaterialList;
                // A list of two materials gives Material0 and Material1, indexed in list order.
                for (int i = 0; i < matList.Materials.Length; ++i)
                {
                    IfcMaterial mat = matList.Materials[i];
                    AddAttributeToCollection("Material" + i, mat.Name.Value, atts);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSetUsage)
            {
                // The usage's layer set is read directly. The usage's own direction and offset are
                // not read.
                IfcMaterialLayerSetUsage mlsu = ram.RelatingMaterial as IfcMaterialLayerSetUsage;
                for (int i = 0; i < mlsu.ForLayerSet.MaterialLayers.Length; ++i)
                {
                    IfcMaterialLayer ml = mlsu.ForLayerSet.MaterialLayers[i];
                    // A layer with no material skips its name but keeps its index. MaterialLayer1
                    // can then be missing while MaterialLayerThickness1 exists, so indices stay
                    // aligned between names and thicknesses.
                    if (ml.Material != null)
                    {
                        AddAttributeToCollection("MaterialLayer" + i, ml.Material.Name.Value, atts);
                    }
                    // LayerThickness goes through ConvertLengthMeasure, so a 0.2 m layer in a
                    // metre file is stored as 200.
                    TALLENEX.Shared.Utility.Length thickness = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ml.LayerThickness.Value);
                    AddAttributeToCollection("MaterialLayerThickness" + i, thickness, atts);
                }
            }
            else if (ram.RelatingMaterial is IfcMaterialLayerSet)
            {
                IfcMaterialLayerSet mls = ram.RelatingMaterial as IfcMaterialLayerSet;
                for (int i = 0; i < mls.MaterialLayers.Length; ++i)
                {
                    IfcMaterialLayer ml = mls.MaterialLayers[i];
                    if (ml.Material != null)
                    {
                        AddAttributeToCollection("MaterialLayer" + i, ml.Material.Name.Value, atts);
                    }
                    TALLENEX.Shared.Utility.Length thickness = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(ml.LayerThickness.Value);
                    AddAttributeToCollection("MaterialLayerThickness" + i, thickness, atts);
                }
            }
            // Any other material kind, such as a profile set or a constituent set, matches no
            // branch and returns an empty collection, which adds nothing.
            return atts;
        }

        private AttributeCollection ConvertRelDefinesByProperties(IfcRelDefinesByProperties rdbp)
        {
            AttributeCollection atts = null;
            // The definition must be a property set or a quantity set. Any other kind throws
            // NotImplementedException, and ConvertIfcList logs the relationship as failed.
            if (rdbp.RelatingPropertyDefinition is IfcPropertySet)
            {
                atts = ConvertPropertySet(rdbp.RelatingPropertyDefinition as IfcPropertySet);
            }
            else if (rdbp.RelatingPropertyDefinition is IfcElementQuantity)
            {
                atts = ConvertElementQuantity(rdbp.RelatingPropertyDefinition as IfcElementQuantity);
            }
            else
            {
                throw new NotImplementedException();
            }
            return atts;
        }

        /// <summary>
        /// Area, volume, mass and length are scaled to model units. Count and time are passed
        /// through unchanged. Any other quantity throws.
        /// </summary>
        private object ConvertPhysicalQuantity(IfcPhysicalQuantity physicalQuantity)
        {
            object value = null;
            if (physicalQuantity is IfcQuantityArea)
            {
                IfcQuantityArea ifcQuantityArea = physicalQuantity as IfcQuantityArea;
                // With square metres as the area unit, 2.5 gives 2.5 × 1 000 000 = 2 500 000 mm².
                // The area factor comes from the project's AREAUNIT entry, independently of the
                // length factor.
                TALLENEX.Shared.Utility.Area area = (TALLENEX.Shared.Utility.Area)(mAreaFactor * ifcQuantityArea.AreaValue.Value);
                value = area;
            }
            else if (physicalQuantity is IfcQuantityCount)
            {
                IfcQuantityCount q = physicalQuantity as IfcQuantityCount;
                // Counts and times are not unit-scaled, and their numbers are stored as written.
                value = q.CountValue.Value;
            }
            else if (physicalQuantity is IfcQuantityLength)
            {
                IfcQuantityLength q = physicalQuantity as IfcQuantityLength;
                // Lengths use the same mLengthFactor as geometry, so 3.0 in a metre file gives
                // 3000.
                TALLENEX.Shared.Utility.Length length = (TALLENEX.Shared.Utility.Length)ConvertLengthMeasure(q.LengthValue);
                value = length;
            }
            else if (physicalQuantity is IfcQuantityTime)
            {
                IfcQuantityTime q = physicalQuantity as IfcQuantityTime;
                value = q.TimeValue.Value;
            }
            else if (physicalQuantity is IfcQuantityVolume)
            {
                IfcQuantityVolume q = physicalQuantity as IfcQuantityVolume;
                Volume volume = (TALLENEX.Shared.Utility.Volume)(mVolumeFactor * q.VolumeValue.Value);
                value = volume;
            }
            else if (physicalQuantity is IfcQuantityWeight)
            {
                IfcQuantityWeight q = physicalQuantity as IfcQuantityWeight;
                // With grams as the mass unit, 500 gives 500 × 0.001 = 0.5 kg.
                TALLENEX.Shared.Utility.Mass mass = (TALLENEX.Shared.Utility.Mass)(mMassFactor * q.WeightValue.Value);
                value = mass;
            }
            else
            {
                // ConvertElementQuantity does not catch this, so one unsupported quantity loses
                // the whole quantity set, and the relationship is logged.
                throw new NotImplementedException();
            }
            return value;
        }

        /// <summary>
        /// Every sub-quantity of a complex quantity is stored under the complex quantity's name, so
        /// only its first sub-quantity of each value type survives.
        /// </summary>
        private AttributeCollection ConvertElementQuantity(IfcElementQuantity elementQuantity)
        {
            AttributeCollection atts = new AttributeCollection();
            foreach (IfcPhysicalQuantity quantity in elementQuantity.Quantities)
            {
                if (quantity is IfcPhysicalSimpleQuantity)
                {
                    object value = ConvertPhysicalQuantity(quantity);
                    if (value != null)
                    {
                        // Each simple quantity is keyed by its own name. A length and an area with
                        // the same name get separate definitions because their value types differ.
                        AddAttributeToCollection(quantity.Name.Value, value, atts);
                    }
                }
                else if (quantity is IfcPhysicalComplexQuantity)
                {
                    IfcPhysicalComplexQuantity complexQuantity = quantity as IfcPhysicalComplexQuantity;
                    foreach (IfcPhysicalQuantity cQuantity in complexQuantity.HasQuantities)
                    {
                        object value = ConvertPhysicalQuantity(cQuantity);
                        if (value != null)
                        {
                            AddAttributeToCollection(quantity.Name.Value, value, atts);
                        }
                    }
                }
            }
            return atts;
        }

        /// <summary>
        /// Length, area, volume, mass and plane angle measures are scaled by the unit factors.
        /// Other measures are returned unscaled. An unrecognised measure yields null, and
        /// AddAttributeToCollection then drops it.
        /// </summary>
        private object ConvertMeasureValue(IfcMeasureValue value)
        {
            // The tests run in this order and stop at the first match. Scaled measures come back
            // as the model's Volume, Mass, Length or Area types, and the rest come back as the
            // wrapped values.
            if (value is IfcVolumeMeasure)
            {
                TALLENEX.Shared.Utility.Volume x = (TALLENEX.Shared.Utility.Volume)
                    (mVolumeFactor * ((IfcVolumeMeasure)value).Value);
                return x;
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
                // The positive ratio wraps a ratio measure, so its number is read one level
                // deeper.
                return ((IfcPositiveRatioMeasure)value).Value.Value;
            }
            else if (value is IfcRatioMeasure)
            {
                return ((IfcRatioMeasure)value).Value;
            }
            else if (value is IfcPositivePlaneAngleMeasure)
            {
                // Plane angles are returned as plain numbers in degrees, so 1.5708 in a radian
                // file gives about 90.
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
                TALLENEX.Shared.Utility.Mass x = (TALLENEX.Shared.Utility.Mass)
                    (mMassFactor * ((IfcMassMeasure)value).Value);
                return x;
            }
            else if (value is IfcPositiveLengthMeasure)
            {
                // The positive length wraps a length measure, which ConvertLengthMeasure scales
                // like any other length.
                TALLENEX.Shared.Utility.Length x = (TALLENEX.Shared.Utility.Length)
                    ConvertLengthMeasure(((IfcPositiveLengthMeasure)value).Value);
                return x;
            }
            else if (value is IfcLengthMeasure)
            {
                TALLENEX.Shared.Utility.Length x = (TALLENEX.Shared.Utility.Length)
                    ConvertLengthMeasure((IfcLengthMeasure)value);
                return x;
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
                TALLENEX.Shared.Utility.Area x = (TALLENEX.Shared.Utility.Area)
                    (mAreaFactor * ((IfcAreaMeasure)value).Value);
                return x;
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
            else if (value is IfcComplexNumber)
            {
                return ((IfcComplexNumber)value).Value;
            }
            // Measures not listed here give null and are dropped by AddAttributeToCollection.
            return null;
        }

        private object ConvertSimpleValue(IfcSimpleValue value)
        {
            // Each simple type returns its wrapped value. The .NET type of the result becomes part
            // of the attribute key, so a property written as an integer in one set and as a real
            // in another gives two definitions.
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
                // A logical that is not True, including unknown, becomes false.
                return ((IfcLogical)value).Value == Logical.True;
            }
            else if (value is IfcTimeStamp)
            {
                return ((IfcTimeStamp)value).Value;
            }
            // Other simple values, such as dates, durations or binary data, give null and are
            // dropped.
            return null;
        }

        private object ConvertDerivedMeasureValue(IfcDerivedMeasureValue value)
        {
            // Derived measures are returned unscaled. SetProjectProperties keeps no factor for
            // force, pressure or other derived quantities, so a value in kilonewtons stays as
            // written.
            if (value is IfcVolumetricFlowRateMeasure)
            {
                return ((IfcVolumetricFlowRateMeasure)value).Value;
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
            else if (value is IfcLuminousIntensityDistributionMeasure)
            {
                return ((IfcLuminousIntensityDistributionMeasure)value).Value;
            }
            else if (value is IfcCurvatureMeasure)
            {
                return ((IfcCurvatureMeasure)value).Value;
            }
            else if (value is IfcMassPerLengthMeasure)
            {
                return ((IfcMassPerLengthMeasure)value).Value;
            }
            else if (value is IfcModulusOfLinearSubgradeReactionMeasure)
            {
                return ((IfcModulusOfLinearSubgradeReactionMeasure)value).Value;
            }
            else if (value is IfcModulusOfRotationalSubgradeReactionMeasure)
            {
                return ((IfcModulusOfRotationalSubgradeReactionMeasure)value).Value;
            }
            else if (value is IfcRotationalMassMeasure)
            {
                return ((IfcRotationalMassMeasure)value).Value;
            }
            else if (value is IfcSectionalAreaIntegralMeasure)
            {
                return ((IfcSectionalAreaIntegralMeasure)value).Value;
            }
            else if (value is IfcSectionModulusMeasure)
            {
                return ((IfcSectionModulusMeasure)value).Value;
            }
            else if (value is IfcTemperatureGradientMeasure)
            {
                return ((IfcTemperatureGradientMeasure)value).Value;
            }
            else if (value is IfcThermalExpansionCoefficientMeasure)
            {
                return ((IfcThermalExpansionCoefficientMeasure)value).Value;
            }
            else if (value is IfcWarpingConstantMeasure)
            {
                return ((IfcWarpingConstantMeasure)value).Value;
            }
            else if (value is IfcWarpingMomentMeasure)
            {
                return ((IfcWarpingMomentMeasure)value).Value;
            }
            else if (value is IfcSoundPowerMeasure)
            {
                return ((IfcSoundPowerMeasure)value).Value;
            }
            else if (value is IfcSoundPressureMeasure)
            {
                return ((IfcSoundPressureMeasure)value).Value;
            }
            else if (value is IfcHeatingValueMeasure)
            {
                return ((IfcHeatingValueMeasure)value).Value;
            }
            else if (value is IfcPHMeasure)
            {
                return ((IfcPHMeasure)value).Value;
            }
            else if (value is IfcIonConcentrationMeasure)
            {
                return ((IfcIonConcentrationMeasure)value).Value;
            }
            // Any derived measure not listed gives null and is dropped.
            return null;
        }

        private object ConvertValue(IfcValue value)
        {
            // Each branch hands the value to the converter for its group. A null value, or an
            // IfcValue in none of the three groups, gives null.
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

        private object ConvertPropertySingleValue(IfcPropertySingleValue psv)
        {
            // A property with no nominal value passes null to ConvertValue. Every type test fails,
            // and the null result is dropped by AddAttributeToCollection.
            object value = ConvertValue(psv.NominalValue);
            return value;
        }

        /// <summary>
        /// Complex properties are flattened into the same collection, so a nested property's name
        /// can take precedence over a later top-level one.
        /// </summary>
        private void ConvertProperty(IfcProperty property, AttributeCollection atts)
        {
            if (property is IfcPropertySingleValue)
            {
                object value = ConvertPropertySingleValue(property as IfcPropertySingleValue);
                // The value type from ConvertValue becomes part of the key, so the same property
                // name with a label in one set and a real in another gives two definitions.
                AddAttributeToCollection(property.Name.Value, value, atts);
            }
            else if (property is IfcPropertyEnumeratedValue)
            {
                // Enumerated values are concatenated with no separator. A property with no values
                // adds nothing.
                IfcPropertyEnumeratedValue pev = property as IfcPropertyEnumeratedValue;
                string enumerationString = string.Empty;
                foreach (IfcValue v in pev.EnumerationValues)
                {
                    if (v != null)
                    {
                        object value = ConvertValue(v);
                        // Values are joined with no separator, so "A" and "B" give "AB". A value
                        // that ConvertValue cannot map yields null here, and ToString then throws,
                        // which fails the whole relationship.
                        enumerationString += value.ToString();
                    }

                }
                if (enumerationString != string.Empty)
                {
                    AddAttributeToCollection(property.Name.Value, enumerationString, atts);
                }
            }
            else if (property is IfcComplexProperty)
            {
                IfcComplexProperty cProp = property as IfcComplexProperty;
                foreach (IfcProperty p in cProp.HasProperties)
                {
                    // The recursion handles nested complex properties to any depth. Nested names
                    // are used as they stand, without the parent's name.
                    ConvertProperty(p, atts);
                }
            }
            else if (property is IfcPropertyReferenceValue)
            {
                object value = string.Empty;
                IfcPropertyReferenceValue pr = property as IfcPropertyReferenceValue;
                // Only material references are supported. Any other reference throws, and the
                // whole relationship is logged as failed.
                if (pr.PropertyReference is IfcMaterial)
                {
                    IfcMaterial m = pr.PropertyReference as IfcMaterial;
                    // A material reference stores the material's name as text.
                    value = m.Name.Value;
                }
                else
                {
                    string msg = string.Format("Not yet implemented {0} in ConvertProperty", pr.PropertyReference.GetType().Name);
                    throw new NotImplementedException(msg);
                }
                AddAttributeToCollection(property.Name.Value, value, atts);
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertProperty", property.GetType().Name);
                // Other property kinds, such as list, bounded or table values, throw. The message
                // names the type, so the log shows which kind was met.
                throw new NotImplementedException(msg);
            }
        }

        private AttributeCollection ConvertPropertySet(IfcPropertySet ps)
        {
            AttributeCollection atts = new AttributeCollection();
            // Properties are converted in set order, and the first value for a definition is kept.
            // One property that throws abandons the whole set.
            foreach (IfcProperty p in ps.HasProperties)
            {
                ConvertProperty(p, atts);
            }
            return atts;
        }

        /// <summary>
        /// The key joins the name with the value's .NET type name, for example
        /// "WidthSystem.Double". The same property name with different value types therefore gets
        /// separate definitions. Within one collection the first value for a definition wins, and
        /// null values are dropped.
        /// </summary>
        private void AddAttributeToCollection(string name, object value, AttributeCollection attribCollection)
        {
            if (value != null)
            {
                Type vt = value.GetType();
                string key = name + vt.ToString();
                // Definitions are model-wide, so across the whole run this lookup creates at most
                // one definition per name and type, and every later collection reuses it.
                AttributeDefinition ad = mModel.GetAttributeDefinition(key);
                if (ad == null)
                {
                    // The definition is created with the plain name. Only its Key is then set to
                    // the suffixed form, which is what the lookup above searches by.
                    ad = mModel.AddUserAttributeDefinition(name, vt);
                    ad.Key = key;
                }
                if (!attribCollection.ContainsKey(ad))
                {
                    attribCollection.Add(ad, value);
                }
            }
        }

        /// <summary>
        /// Returns null for a placement that is neither 3D nor 2D. Without Axis and RefDirection,
        /// the axes stay at the CoordinateSystem defaults.
        /// </summary>
        private CoordinateSystem ConvertAxis2Placement(IfcAxis2Placement a2p)
        {
            if (a2p is IfcAxis2Placement3D)
            {
                IfcAxis2Placement3D ifc = a2p as IfcAxis2Placement3D;
                CoordinateSystem cs = new CoordinateSystem();
                // The location goes through ConvertCartesianPoint3, so it is scaled to model
                // lengths. With no location, the origin stays at the CoordinateSystem default.
                if (ifc.Location != null)
                {
                    cs.Origin = ConvertCartesianPoint3(ifc.Location);
                }
                // If only one of Axis and RefDirection is given, both are ignored and the default
                // axes remain.
                if (ifc.Axis != null && ifc.RefDirection != null)
                {
                    cs.AxisZ = ConvertDirection(ifc.Axis);
                    cs.AxisX = ConvertDirection(ifc.RefDirection);
                    // RefDirection need not be perpendicular to Axis. Y is derived from Z and X,
                    // then X is recomputed from Y and Z, so the three axes end up mutually
                    // perpendicular with Z kept exactly.
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                    cs.AxisX = (cs.AxisY * cs.AxisZ).GetNormalizedCopy();
                }
                return cs;
            }
            else if (a2p is IfcAxis2Placement2D)
            {
                IfcAxis2Placement2D ifc = a2p as IfcAxis2Placement2D;
                CoordinateSystem cs = new CoordinateSystem();
                if (ifc.Location != null)
                {
                    // A 2D location gives z = 0.
                    cs.Origin = ConvertCartesianPoint3(ifc.Location);
                }
                if (ifc.RefDirection != null)
                {
                    // A 2D placement always lies in the XY plane, with Z fixed to the global Z
                    // axis.
                    cs.AxisZ = Vector3.ZAxis;
                    cs.AxisX = ConvertDirection(ifc.RefDirection);
                    cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
                }
                return cs;
            }
            return null;
        }

        private Vector3 ConvertDirection(IfcDirection dir)
        {
            // Three ratios are normalised, so (0, 0, 2) gives (0, 0, 1). Any count other than two
            // or three throws.
            switch (dir.DirectionRatios.Length)
            {
                case 3:
                    Vector3 v = new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], dir.DirectionRatios[2]);
                    v = v.GetNormalizedCopy();
                    return v;

                case 2:
                    // A 2D direction is returned as given, without the normalisation applied to 3D
                    // directions.
                    return new Vector3(dir.DirectionRatios[0], dir.DirectionRatios[1], 0.0);
                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Placements chain through PlacementRelTo to the root. The parent's absolute frame is
        /// resolved first, and this local frame is then mapped into it. Any placement other than
        /// IfcLocalPlacement, and a missing parent, count as the root.
        /// </summary>
        private CoordinateSystem ConvertObjectPlacement(IfcObjectPlacement op)
        {
            if (op is IfcLocalPlacement)
            {
                IfcLocalPlacement ifc = op as IfcLocalPlacement;
                // The parent is resolved recursively, so a chain of n local placements makes n
                // nested calls. A null PlacementRelTo fails the IfcLocalPlacement test and returns
                // null, which marks the root.
                CoordinateSystem parentPlacement = ConvertObjectPlacement(ifc.PlacementRelTo);
                CoordinateSystem localPlacement = ConvertAxis2Placement(ifc.RelativePlacement);
                // At the root, the local frame is already absolute.
                if (parentPlacement == null)
                {
                    return localPlacement;
                }
                else
                {
                    CoordinateSystem cs = new CoordinateSystem();
                    // The origin is mapped as a point and the axes as directions. With a parent at
                    // origin (1000, 0, 0) and default axes, a local origin of (0, 500, 0) ends up
                    // at (1000, 500, 0).
                    cs.Origin = parentPlacement.PositionLocalToGlobal(localPlacement.Origin);
                    cs.AxisX = parentPlacement.VectorLocalToGlobal(localPlacement.AxisX);
                    cs.AxisY = parentPlacement.VectorLocalToGlobal(localPlacement.AxisY);
                    cs.AxisZ = parentPlacement.VectorLocalToGlobal(localPlacement.AxisZ);
                    return cs;
                }
            }
            return null;
        }

        /// <summary>
        /// Outer bounds are put first, so the first loop of a face is its outer boundary.
        /// ConvertFace relies on this when it takes the plane from loop 0. calculateOuter is always
        /// set to true.
        /// </summary>
        private List<IfcFaceBound> CollectFaceBounds(IfcFaceBound[] fba, ref bool calculateOuter)
        {
            List<IfcFaceBound> faceBounds = new List<IfcFaceBound>();
            foreach (IfcFaceBound fb in fba)
            {
                if (fb is IfcFaceOuterBound)
                {
                    faceBounds.Add(fb);
                }
            }
            calculateOuter = true;
            foreach (IfcFaceBound fb in fba)
            {
                if (!(fb is IfcFaceOuterBound))
                {
                    faceBounds.Add(fb);
                }
            }
            return faceBounds;
        }

        private Vector2 ConvertCartesianPoint2(IfcCartesianPoint cp)
        {
            // Only the first two coordinates are used. A 3D point is projected onto XY.
            Vector2 v = new Vector2(ConvertLengthMeasure(cp.Coordinates[0]), ConvertLengthMeasure(cp.Coordinates[1]));
            return v;
        }

        private double ConvertLengthMeasure(IfcLengthMeasure value)
        {
            // For example, 2.5 in a metre file gives 1000 × 2.5 = 2500. The factor holds whatever
            // SetProjectProperties last set, or its initial value when the file has no project.
            double result = mLengthFactor * value.Value;
            return result;
        }

        private Vector3 ConvertCartesianPoint3(IfcCartesianPoint cp)
        {
            switch (cp.Coordinates.Length)
            {
                // Three coordinates are scaled as lengths, and a 2D point gets z = 0. Any other
                // count throws.
                case 3:
                    Vector3 v = new Vector3(ConvertLengthMeasure(cp.Coordinates[0]),
                        ConvertLengthMeasure(cp.Coordinates[1]), ConvertLengthMeasure(cp.Coordinates[2]));
                    return v;

                case 2:
                    v = new Vector3(ConvertLengthMeasure(cp.Coordinates[0]),
                        ConvertLengthMeasure(cp.Coordinates[1]), 0.0);
                    return v;

                default:
                    throw new NotImplementedException();
            }
        }

        /// <summary>
        /// Vertices are shared through the map by IfcCartesianPoint instance, so faces that
        /// reference the same point object meet at one Vertex. The map is scoped to one connected
        /// face set.
        /// </summary>
        Vertex ConvertVertex(IfcCartesianPoint cp, Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap)
        {
            // The first call for a point creates its vertex. Every later call within the same face
            // set returns that vertex.
            if (vertexMap.ContainsKey(cp))
                return vertexMap[cp];
            Vector3 p = ConvertCartesianPoint3(cp);
            TALLENEX.Shared.Geometry.SolidModel.Vertex v = new TALLENEX.Shared.Geometry.SolidModel.Vertex(p);
            vertexMap.Add(cp, v);
            return v;
        }

        void OrderLoops(ref List<Loop> loopList)
        {
        }

        private TALLENEX.Shared.Geometry.SolidModel.Face ConvertFace(IfcFace f, Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap,
            Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge> edgeMap)
        {
            bool calculateOuter = false;
            List<IfcFaceBound> faceBounds = CollectFaceBounds(f.Bounds, ref calculateOuter);
            List<Loop> loopList = new List<Loop>();
            foreach (IfcFaceBound fb in faceBounds)
            {
                // Coedges are created with this null loop reference because the Loop is built from
                // them only after its polygon has been walked.
                Loop loop = null;
                IfcLoop ifcLoop = fb.Bound;
                List<Coedge> coedgeList = new List<Coedge>();
                if (ifcLoop is IfcPolyLoop)
                {
                    IfcPolyLoop pl = ifcLoop as IfcPolyLoop;
                    // The polygon is reversed in place and the bound is marked as forward. This
                    // changes the IFC data itself, so any later pass over this face sees the
                    // reversed point order with Orientation true.
                    if (!fb.Orientation)
                    {
                        fb.Orientation = true;
                        pl.Polygon = Enumerable.Reverse(pl.Polygon).ToArray();
                    }
                    // For a triangle #1, #2, #3 the sides are 1–2, 2–3 and 3–1. The modulo pairs
                    // the last point with the first to close the loop.
                    for (int i = 0; i < pl.Polygon.Length; ++i)
                    {
                        IfcCartesianPoint cp = pl.Polygon[i];
                        IfcCartesianPoint cpNext = pl.Polygon[(i + 1) % pl.Polygon.Length];
                        // Each edge is keyed by its two point numbers with the lower first, so the
                        // two faces that share a side get the same Edge whichever way they walk
                        // it. For example, points #7 and #3 give the key "3-7".
                        IfcCartesianPoint low = (cp.Number < cpNext.Number) ? cp : cpNext;
                        IfcCartesianPoint high = (cp.Number > cpNext.Number) ? cp : cpNext;
                        // The edge is always stored from the lower to the higher point number,
                        // whichever way this loop walks it.
                        TALLENEX.Shared.Geometry.SolidModel.Vertex vS = ConvertVertex(low, vertexMap);
                        TALLENEX.Shared.Geometry.SolidModel.Vertex vE = ConvertVertex(high, vertexMap);
                        string edgeName = string.Format("{0}-{1}", low.Number, high.Number);
                        TALLENEX.Shared.Geometry.SolidModel.Edge e = null;
                        if (edgeMap.ContainsKey(edgeName))
                        {
                            e = edgeMap[edgeName];
                        }
                        else
                        {
                            // The first face to use a side creates its edge. A neighbouring face
                            // then finds that edge under the same key.
                            e = new TALLENEX.Shared.Geometry.SolidModel.Edge(vS, vE);
                            edgeMap.Add(edgeName, e);
                        }
                        // Orientation was forced to true above, so the test below reduces to
                        // whether the side runs from the lower to the higher point number. Walking
                        // 3 to 7 gives a forward coedge, and 7 to 3 gives a reversed one.
                        Coedge ce = null;
                        // The coedge runs the same way as the stored edge when the loop walks from
                        // the lower to the higher point number and the bound is not flipped.
                        // Otherwise the coedge runs against the edge.
                        if ((cp == low) == fb.Orientation)
                        {
                            if (e.ForwardCoedge == null)
                            {
                                ce = new Coedge(loop, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                            }
                            else
                            {
                                // This edge already has a coedge in this direction, so a third
                                // face is using it. A new Edge replaces the old one under the same
                                // key, so each Edge holds at most one forward and one reversed
                                // coedge. Faces converted later pair with the new Edge.
                                edgeMap.Remove(edgeName);
                                e = new TALLENEX.Shared.Geometry.SolidModel.Edge(vS, vE);
                                edgeMap.Add(edgeName, e);
                                ce = new Coedge(loop, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                            }
                        }
                        else
                        {
                            if (e.ReversedCoedge == null)
                            {
                                ce = new Coedge(loop, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);
                            }
                            else
                            {
                                // This mirrors the forward case. A second reversed use starts a
                                // new Edge under the same key.
                                edgeMap.Remove(edgeName);
                                e = new TALLENEX.Shared.Geometry.SolidModel.Edge(vS, vE);
                                edgeMap.Add(edgeName, e);
                                ce = new Coedge(loop, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);
                            }
                        }
                        coedgeList.Add(ce);
                    }
                }
                else
                {
                    throw new NotImplementedException();
                }
                loop = new Loop(coedgeList.ToArray());
                loopList.Add(loop);
            }
            if (calculateOuter)
            {
                OrderLoops(ref loopList);
            }
            TALLENEX.Shared.Geometry.SolidModel.Surface surface = null;
            if (loopList.Count > 0)
            {
                List<Vector3> loopVertexList = new List<Vector3>();
                // The plane uses the start vertex of every coedge in the first loop, which for a
                // polygon is each of its points once.
                foreach (Coedge coedge in loopList[0].CoedgeList)
                {
                    loopVertexList.Add(coedge.StartVertex.Position);
                }
                Vector3 start = loopList[0].CoedgeList[0].StartVertex.Position;
                // The face plane is fitted to the vertices of the first loop and passes through
                // that loop's first vertex. A face with no bounds gets a null surface.
                Vector3 normal = Functions.CalculateNormal(loopVertexList);
                surface = new TALLENEX.Shared.Geometry.SolidModel.Plane(loopVertexList[0], normal);
            }

            // The face gets its loops in CollectFaceBounds order, with the outer loop first.
            TALLENEX.Shared.Geometry.SolidModel.Face face = new TALLENEX.Shared.Geometry.SolidModel.Face(surface, loopList.ToArray());

            return face;
        }

        /// <summary>
        /// Makes the face orientation consistent across each connected component of the face set.
        /// It changes only IfcFaceBound.Orientation. Edges used by more than two faces take no part
        /// in the propagation.
        /// </summary>
        void FixShell(IfcFace[] faceArray)
        {
            // Keys are undirected point-number pairs, smaller first, so both walks of a side count
            // toward one entry.
            Dictionary<Tuple<int, int>, int> edgeMap = new Dictionary<Tuple<int, int>, int>();
            foreach (IfcFace f in faceArray)
            {
                foreach (IfcFaceBound fb in f.Bounds)
                {
                    IfcLoop l = fb.Bound;
                    if (l is IfcPolyLoop)
                    {
                        IfcPolyLoop pl = l as IfcPolyLoop;
                        for (int i = 0; i < pl.Polygon.Length; ++i)
                        {
                            int j = (i + 1) % pl.Polygon.Length;
                            int v0 = (pl.Polygon[i] as IfcCartesianPoint).Number;
                            int v1 = (pl.Polygon[j] as IfcCartesianPoint).Number;
                            Tuple<int, int> edge = new Tuple<int, int>(
                                Math.Min(v0, v1), Math.Max(v0, v1));
                            // Counts how many loop sides use each undirected edge. On a closed
                            // manifold shell every count is 2.
                            if (edgeMap.ContainsKey(edge))
                            {
                                edgeMap[edge] = edgeMap[edge] + 1;
                            }
                            else
                            {
                                edgeMap[edge] = 1;
                            }
                        }
                    }
                }
            }
            List<Tuple<int, int>> nonManifoldEdges = new List<Tuple<int, int>>();
            foreach (Tuple<int, int> edge in edgeMap.Keys)
            {
                // A side used more than twice has no unique neighbour, so it is kept out of
                // propagation. A side used once, on an open boundary, still takes part.
                if (edgeMap[edge] > 2)
                {
                    nonManifoldEdges.Add(edge);
                }
            }
            List<IfcFace> remainingFaces = new List<IfcFace>(faceArray);
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();
            // This is a flood fill. It seeds a component with the first remaining face, then keeps
            // adding faces that share an open coedge until a pass adds nothing. Every face is
            // removed from remainingFaces exactly once, so the outer loop ends.
            while (remainingFaces.Count > 0)
            {
                List<IfcFace> componentFaces = new List<IfcFace>();
                IfcFace f0 = remainingFaces[0];
                componentFaces.Add(f0);
                // The seed face keeps its current orientation flags. Every other face in the
                // component is flipped or kept to agree with it, and OrientShell may later flip
                // them all together.
                foreach (Tuple<int, int> coedge in GetCoedges(f0))
                {
                    Tuple<int, int> edge = new Tuple<int, int>(
                        Math.Min(coedge.Item1, coedge.Item2), Math.Max(coedge.Item1, coedge.Item2));
                    if (!nonManifoldEdges.Contains(edge))
                    {
                        coedgeList.Add(coedge);
                    }
                }
                // The seed is removed before growing starts, so MakeShellConsistent cannot pick it
                // again.
                remainingFaces.RemoveAt(0);
                while (true)
                {
                    int rfc = remainingFaces.Count;
                    // Faces accepted in one pass add their own open sides, so each pass can reach
                    // faces one step further from the seed.
                    componentFaces.AddRange(MakeShellConsistent(coedgeList, remainingFaces, nonManifoldEdges));
                    // The remaining count never grows, so this break fires on the first pass that
                    // connects no new face.
                    if (rfc <= remainingFaces.Count)
                    {
                        break;
                    }
                }
                // Each component is oriented on its own, after its faces agree with each other.
                OrientShell(componentFaces);
            }
        }

        /// <summary>
        /// The point with the largest X coordinate lies on the outer hull of the shell. An
        /// outward-facing face through that point must have a normal with a non-negative X
        /// component. The face through the pivot whose normal is most aligned with X decides the
        /// sign. If that sign is negative, every bound in the component is flipped.
        /// </summary>
        void OrientShell(List<IfcFace> faceList)
        {
            // The pivot is stored as a point entity number, so every bound that uses that point
            // entity counts as touching the pivot.
            int pivotPoint = 0;
            double maxU = double.MinValue;
            foreach (IfcFace fp in faceList)
            {
                foreach (IfcFaceBound fb in fp.Bounds)
                {
                    if (fb.Bound is IfcPolyLoop)
                    {
                        IfcPolyLoop pl = fb.Bound as IfcPolyLoop;
                        IfcCartesianPoint[] npa = pl.Polygon;
                        foreach (IfcCartesianPoint cp in npa)
                        {
                            double u = ConvertLengthMeasure(cp.Coordinates[0]);
                            // The comparison is strict, so when several points share the largest
                            // X, the first one met is kept.
                            if (u > maxU)
                            {
                                pivotPoint = cp.Number;
                                maxU = u;
                            }
                        }
                    }
                }
            }
            List<IfcCartesianPoint[]> normalCollection = new List<IfcCartesianPoint[]>();
            double orientation = 0.0;
            foreach (IfcFace fp in faceList)
            {
                foreach (IfcFaceBound fb in fp.Bounds)
                {
                    if (fb.Bound is IfcPolyLoop)
                    {
                        IfcPolyLoop pl = fb.Bound as IfcPolyLoop;
                        // The polygon is read in its current orientation, so the normal reflects
                        // any flags set by MakeShellConsistent.
                        IfcCartesianPoint[] npa = (fb.Orientation) ? pl.Polygon :
                            Enumerable.Reverse(pl.Polygon).ToArray();
                        bool containsPivotPoint = false;
                        foreach (IfcCartesianPoint cp in npa)
                        {
                            if (cp.Number == pivotPoint)
                            {
                                containsPivotPoint = true;
                                break;
                            }
                        }
                        if (containsPivotPoint)
                        {
                            List<Vector3> vpa = new List<Vector3>();
                            foreach (IfcCartesianPoint cp in npa)
                            {
                                vpa.Add(ConvertCartesianPoint3(cp));
                            }
                            Vector3 faceNormal = Functions.CalculateNormal(vpa);
                            // This is the X component of the face normal. The largest magnitude is
                            // kept so that nearly edge-on faces at the pivot do not decide the
                            // sign.
                            double dp = faceNormal % Vector3.XAxis;
                            if (Math.Abs(dp) > Math.Abs(orientation))
                            {
                                orientation = dp;
                            }
                        }
                    }
                }
            }
            // An orientation of exactly 0, for example when no face contains the pivot, leaves the
            // faces unchanged.
            if (orientation < 0.0)
            {
                // For example, in a box whose faces all point inward, the face at the largest X
                // has normal (−1, 0, 0). The orientation is then −1, and every bound in the
                // component is flipped.
                foreach (IfcFace fp in faceList)
                {
                    foreach (IfcFaceBound fb in fp.Bounds)
                    {
                        // Flipping is done only through the flags, and the point order is
                        // untouched here. ConvertFace later reverses each polygon whose flag is
                        // false.
                        fb.Orientation = !fb.Orientation;
                    }
                }
            }
        }

        /// <summary>
        /// Returns directed point-number pairs in traversal order, with the loop reversed when its
        /// bound is flagged as reversed.
        /// </summary>
        List<Tuple<int, int>> GetCoedges(IfcFace face)
        {
            // For a polygon #1, #2, #3 with a reversed flag, the pairs are (3, 2), (2, 1) and (1,
            // 3).
            List<Tuple<int, int>> coedgeList = new List<Tuple<int, int>>();
            foreach (IfcFaceBound fb in face.Bounds)
            {
                IfcLoop l = fb.Bound;
                if (l is IfcPolyLoop)
                {
                    IfcPolyLoop pl = l as IfcPolyLoop;
                    IfcCartesianPoint[] cpl = fb.Orientation ? pl.Polygon : Enumerable.Reverse(pl.Polygon).ToArray();
                    for (int i = 0; i < cpl.Length; ++i)
                    {
                        int v0 = (cpl[i]).Number;
                        int v1 = (cpl[(i + 1) % cpl.Length]).Number;
                        coedgeList.Add(new Tuple<int, int>(v0, v1));
                    }
                }
            }
            return coedgeList;
        }

        /// <summary>
        /// coedgeList holds the directed sides of the component that are still open. A neighbouring
        /// face must walk a shared side in the opposite direction. If the face's raw polygon walks
        /// a side the same way as an open coedge, the face is flagged reversed. If it walks the
        /// side the opposite way, it is kept forward. Faces that are added are removed from
        /// unconnectedFaces.
        /// </summary>
        List<IfcFace> MakeShellConsistent(List<Tuple<int, int>> coedgeList,
            List<IfcFace> unconnectedFaces, List<Tuple<int, int>> nonManifoldEdges)
        {
            List<IfcFace> compatibleFaces = new List<IfcFace>();
            // The list is only read during this scan, and accepted faces are removed after it,
            // because changing a List while foreach walks it throws.
            foreach (IfcFace f1 in unconnectedFaces)
            {
                bool compatible = false;
                foreach (IfcFaceBound fb in f1.Bounds)
                {
                    if (fb.Bound is IfcPolyLoop)
                    {
                        IfcPolyLoop pl = fb.Bound as IfcPolyLoop;
                        // The raw polygon is used regardless of the current flag, because the flag
                        // is about to be set from the match.
                        for (int i = 0; i < pl.Polygon.Length; ++i)
                        {
                            int j = (i + 1) % pl.Polygon.Length;
                            int v0 = (pl.Polygon[i] as IfcCartesianPoint).Number;
                            int v1 = (pl.Polygon[j] as IfcCartesianPoint).Number;
                            Tuple<int, int> coedge = new Tuple<int, int>(v0, v1);
                            // With (3, 7) open, a face walking 3 to 7 is flagged reversed so that
                            // it will run 7 to 3, while a face walking 7 to 3 is kept forward.
                            // Each Contains is a linear scan of the open list.
                            if (coedgeList.Contains(coedge))
                            {
                                // When a face touches the component on several sides, the last
                                // matching side decides this bound's flag.
                                fb.Orientation = false;
                                compatible = true;
                            }
                            else
                            {
                                coedge = new Tuple<int, int>(v1, v0);
                                if (coedgeList.Contains(coedge))
                                {
                                    fb.Orientation = true;
                                    compatible = true;
                                }
                            }
                        }
                    }
                }
                if (compatible)
                {
                    compatibleFaces.Add(f1);
                    // GetCoedges uses the flag just set, so the sides closed or opened below
                    // follow the face's new direction.
                    List<Tuple<int, int>> f1CoedgeList = GetCoedges(f1);
                    foreach (Tuple<int, int> e in f1CoedgeList)
                    {
                        // A side that is already open in the opposite direction is now closed by
                        // this face and is removed. Any other side, unless it is non-manifold,
                        // becomes newly open.
                        Tuple<int, int> edge = new Tuple<int, int>(e.Item2, e.Item1);
                        if (coedgeList.Contains(edge))
                        {
                            // Remove takes out the first equal pair, since Tuple compares its
                            // items by value.
                            coedgeList.Remove(edge);
                        }
                        else
                        {
                            Tuple<int, int> check = new Tuple<int, int>(
                                Math.Min(e.Item1, e.Item2), Math.Max(e.Item1, e.Item2));
                            if (!nonManifoldEdges.Contains(check))
                            {
                                coedgeList.Add(e);
                            }
                        }
                    }
                }
            }
            foreach (IfcFace f in compatibleFaces)
            {
                unconnectedFaces.Remove(f);
            }
            return compatibleFaces;
        }

        /// <summary>
        /// Faces within one connected face set share vertices and edges through these maps.
        /// Separate face sets do not share them.
        /// </summary>
        private TALLENEX.Shared.Geometry.SolidModel.Shell ConvertConnectedFaceSet(IfcConnectedFaceSet connectedFaceSet)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.Face> faceList = new List<TALLENEX.Shared.Geometry.SolidModel.Face>();
            Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex> vertexMap =
                new Dictionary<IfcCartesianPoint, TALLENEX.Shared.Geometry.SolidModel.Vertex>();
            Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge> edgeMap =
                new Dictionary<string, TALLENEX.Shared.Geometry.SolidModel.Edge>();
            // Faces are converted in file order, and edge sharing depends on that order, because
            // ConvertFace starts a new Edge when a direction on the old one is already taken.
            foreach (IfcFace f in connectedFaceSet.CfsFaces)
            {
                TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertFace(f, vertexMap, edgeMap);
                faceList.Add(face);
            }
            TALLENEX.Shared.Geometry.SolidModel.Shell shell = new TALLENEX.Shared.Geometry.SolidModel.Shell(faceList.ToArray());

            return shell;
        }

        private BrepSolid ConvertFacetedBrep(IfcFacetedBrep facetedBrep)
        {
            // The outer shell keeps the face orientations written in the file. Unlike
            // ConvertShellBasedSurfaceModel, no FixShell pass runs here.
            TALLENEX.Shared.Geometry.SolidModel.Shell shell = ConvertConnectedFaceSet(facetedBrep.Outer);
            if (shell != null)
            {
                Lump lump = new Lump(new TALLENEX.Shared.Geometry.SolidModel.Shell[] { shell });
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid(lump);
                return brepSolid;
            }
            return null;
        }

        /// <summary>
        /// Face sets that produce no shell are skipped. The result is null when none produce one.
        /// </summary>
        private BrepSolid ConvertFaceBasedSurfaceModel(IfcFaceBasedSurfaceModel fbsm)
        {
            List<TALLENEX.Shared.Geometry.SolidModel.Shell> shellList = new List<TALLENEX.Shared.Geometry.SolidModel.Shell>();
            // No FixShell pass runs here either. Every face set becomes one shell of a single
            // lump.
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
                Lump lump = new Lump(shellList.ToArray());
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid(lump);
                return brepSolid;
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
                // FixShell must run first. It only sets the bound orientation flags, and
                // ConvertFace then reverses each polygon whose flag is false, so the built faces
                // follow the consistent orientation.
                FixShell(connectedFaceSet.CfsFaces);
                Shell shell = ConvertConnectedFaceSet(connectedFaceSet);
                if (shell != null)
                    shellList.Add(shell);
            }
            if (shellList.Count > 0)
                return new BrepSolid(new Lump(shellList.ToArray()));
            return null;
        }

        private TALLENEX.Shared.Geometry.SolidModel.Edge ConvertTrimmedCurve(IfcTrimmedCurve tc)
        {
            TALLENEX.Shared.Geometry.SolidModel.Curve curve = null;
            if (tc.BasisCurve is IfcLine)
            {
                IfcLine ifc = tc.BasisCurve as IfcLine;
                Vector3 origin = ConvertCartesianPoint3(ifc.Pnt);
                // The line direction is the IfcVector's orientation, normalised by
                // ConvertDirection. The vector's magnitude is not read, so the trim parameters
                // below measure distance along a unit direction.
                Vector3 dir = ConvertDirection(ifc.Dir.Orientation);
                if (!tc.SenseAgreement)
                {
                    dir = -dir;
                }
                curve = new TALLENEX.Shared.Geometry.SolidModel.Line(origin, dir);
            }
            else if (tc.BasisCurve is IfcCircle)
            {
                IfcCircle ifc = tc.BasisCurve as IfcCircle;
                Vector3 axisX = Vector3.XAxis;
                // Without a RefDirection, the arc measures its angle from the global X axis.
                if (ifc.Position.RefDirection != null)
                {
                    axisX = ConvertDirection(ifc.Position.RefDirection);
                }
                Vector3 axisZ = Vector3.ZAxis;
                // A 2D circle placement keeps Z as the global Z axis.
                if (ifc.Position is IfcAxis2Placement3D && (ifc.Position as IfcAxis2Placement3D).Axis != null)
                {
                    IfcAxis2Placement3D placement = ifc.Position as IfcAxis2Placement3D;
                    axisZ = ConvertDirection(placement.Axis);
                }
                if (!tc.SenseAgreement)
                {
                    // Flipping Z also flips Y, which is computed from it below, so the arc runs
                    // the other way round its centre while starting from the same X axis.
                    axisZ = -axisZ;
                }
                Vector3 axisY = (axisZ * axisX).GetNormalizedCopy();
                // The centre and the radius are scaled as lengths.
                curve = new TALLENEX.Shared.Geometry.SolidModel.Arc(ConvertCartesianPoint3(ifc.Position.Location),
                    axisX, axisY, ConvertLengthMeasure(ifc.Radius.Value));
            }
            else
            {
                throw new NotImplementedException();
            }

            Vertex startVertex = null;
            // GetTrimmingValue returns the kind of trim the curve prefers when both kinds are
            // given.
            IfcTrimmingSelect start = GetTrimmingValue(tc.MasterRepresentation, tc.Trim1);
            if (start is IfcCartesianPoint)
            {
                // A trim point is used as the vertex directly and is not projected onto the curve.
                startVertex = new Vertex(ConvertCartesianPoint3(start as IfcCartesianPoint));
            }
            else
            {
                // A parameter on a line is a distance along it in the file's length unit, scaled
                // by mLengthFactor. On an arc it is an angle in the file's plane angle unit. Multiplying by mPlaneAngleFactor gives degrees,
                // and π/180 then gives radians. A file in radians thus gets 57.2958 × 0.0174533 ≈
                // 1.
                double startParameter = ((IfcParameterValue)start).Value;
                if (curve is TALLENEX.Shared.Geometry.SolidModel.Arc)
                {
                    // For an arc in a degree file, a parameter of 90 gives 90 × 1 × π/180 ≈ 1.5708
                    // radians. On a line in a metre file, a parameter of 2.0 gives 2000.
                    startParameter *= (Math.PI / 180.0) * mPlaneAngleFactor;
                }
                else
                {
                    startParameter *= mLengthFactor;
                }
                // Against the sense the curve runs backwards, so the basis curve's parameter is
                // negated to give its point.
                startVertex = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? startParameter : -startParameter));
            }

            Vertex endVertex = null;
            IfcTrimmingSelect end = GetTrimmingValue(tc.MasterRepresentation, tc.Trim2);
            if (end is IfcCartesianPoint)
            {
                endVertex = new Vertex(ConvertCartesianPoint3(end as IfcCartesianPoint));
            }
            else
            {
                // The end trim follows the same rules as the start trim.
                double endParameter = ((IfcParameterValue)end).Value;
                if (curve is TALLENEX.Shared.Geometry.SolidModel.Arc)
                {
                    endParameter *= (Math.PI / 180.0) * mPlaneAngleFactor;
                }
                else
                {
                    endParameter *= mLengthFactor;
                }
                endVertex = new Vertex(curve.EvaluatePosition(tc.SenseAgreement ? endParameter : -endParameter));
            }

            // For a reversed sense the curve was already flipped above, so the edge runs from the
            // first trim to the second along it.
            Edge edge = new Edge(startVertex, endVertex, curve);
            return edge;
        }

        List<Coedge> ConvertCompositeCurve(IfcCompositeCurve cc, bool connectEdges)
        {
            List<Coedge> coedgeList = new List<Coedge>();
            // Segments are converted in order. Only polylines and trimmed curves are handled, and
            // any other parent curve throws.
            foreach (IfcCompositeCurveSegment ccs in cc.Segments)
            {
                if (ccs.ParentCurve is IfcPolyline)
                {
                    IfcPolyline pl = ccs.ParentCurve as IfcPolyline;
                    if (ccs.SameSense)
                    {
                        // Each polyline side gets its own vertices, so consecutive edges do not
                        // share a Vertex until they are joined below.
                        for (int i = 0; i < pl.Points.Length - 1; ++i)
                        {
                            // A polyline of n points gives n − 1 edges.
                            Vertex v0 = new Vertex(ConvertCartesianPoint3(pl.Points[i]));
                            Vertex v1 = new Vertex(ConvertCartesianPoint3(pl.Points[i + 1]));
                            Edge e = new Edge(v0, v1);
                            Coedge coedge = new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                            coedgeList.Add(coedge);
                        }
                    }
                    else
                    {
                        // For a reversed segment, points are walked backwards. Each edge keeps its
                        // points in file order and is used through a reversed coedge.
                        for (int i = pl.Points.Length - 1; i > 0; --i)
                        {
                            Vertex v0 = new Vertex(ConvertCartesianPoint3(pl.Points[i - 1]));
                            Vertex v1 = new Vertex(ConvertCartesianPoint3(pl.Points[i]));
                            Edge e = new Edge(v0, v1);
                            Coedge coedge = new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);
                            coedgeList.Add(coedge);
                        }
                    }
                }
                else if (ccs.ParentCurve is IfcTrimmedCurve)
                {
                    Edge e = ConvertTrimmedCurve(ccs.ParentCurve as IfcTrimmedCurve);
                    // The segment's sense picks the coedge direction, while the edge keeps the
                    // trimmed curve's own direction.
                    Coedge coedge = (ccs.SameSense) ? new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward) :
                        new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Reversed);
                    coedgeList.Add(coedge);
                }
                else
                {
                    throw new NotImplementedException();
                }
            }
            // Only ConvertCurveToLoop passes true. ConvertCurveToCoedgeList passes false, so swept
            // disk directrices are not joined here.
            if (connectEdges)
            {
                // The index wraps, so the last segment is also joined to the first. This closes
                // the loop.
                for (int i = 0; i < coedgeList.Count; ++i)
                {
                    Coedge c0 = coedgeList[i];
                    Coedge c1 = coedgeList[(i + 1) % coedgeList.Count];
                    // Consecutive segments count as joined when their end points are within 0.5
                    // units, since 0.25 is the squared distance. Coordinates are already scaled by
                    // mLengthFactor, so this is usually 0.5 mm. The next coedge's start vertex is
                    // then replaced by this coedge's end vertex, so the loop shares vertices. A
                    // larger gap aborts the conversion.
                    if ((c0.EndVertex.Position - c1.StartVertex.Position).LengthSquared() < 0.25)
                    {
                        // For a reversed coedge, its start is the edge's end vertex, so the shared
                        // vertex goes on the end.
                        if (c1.Orientation == TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward)
                        {
                            // The vertex is set on the shared Edge object, so every coedge that
                            // uses that edge sees the change.
                            c1.Edge.StartVertex = c0.EndVertex;
                        }
                        else
                        {
                            c1.Edge.EndVertex = c0.EndVertex;
                        }
                    }
                    else
                    {
                        // Ends 0.6 apart give 0.36, which is not below 0.25, so this throws. Ends
                        // 0.3 apart give 0.09 and are joined.
                        throw new Exception("sequential curves not connected in composite curve");
                    }
                }
            }
            return coedgeList;
        }

        /// <summary>
        /// Returns the trim value of the preferred kind when the trim list has one. Otherwise it
        /// returns the first value, which may be of the other kind. An empty list throws.
        /// </summary>
        IfcTrimmingSelect GetTrimmingValue(IfcTrimmingPreference pref, IfcTrimmingSelect[] values)
        {
            // With a CARTESIAN preference and the values [parameter, point], the point is
            // returned. With any other preference, such as UNSPECIFIED, the first value is
            // returned as it is.
            if (pref == IfcTrimmingPreference.CARTESIAN)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values[i] is IfcCartesianPoint)
                    {
                        return values[i];
                    }
                }
            }
            else if (pref == IfcTrimmingPreference.PARAMETER)
            {
                for (int i = 0; i < values.Length; ++i)
                {
                    if (values[i] is IfcParameterValue)
                    {
                        return values[i];
                    }
                }
            }
            // If the preferred kind is absent, the other kind comes back, and ConvertTrimmedCurve
            // handles both kinds.
            return values[0];
        }

        private TALLENEX.Shared.Geometry.SolidModel.Face ConvertProfileDef(IfcProfileDef pd)
        {
            if (pd == null)
            {
                throw new NullReferenceException("missing profile definition in swept area solid");
            }

            if (pd.ProfileName != null)
            {
                // Names are appended, not replaced. A derived or composite profile, or several
                // swept items in one element, give the concatenated names of every profile
                // visited.
                mProfileDefName += pd.ProfileName.Value.Value;
            }
            TALLENEX.Shared.Geometry.SolidModel.Face face = null;
            if (pd is IfcParameterizedProfileDef)
            {
                IfcParameterizedProfileDef ppd = pd as IfcParameterizedProfileDef;
                if (ppd is IfcRectangleHollowProfileDef)
                {
                    IfcRectangleHollowProfileDef rhpd = ppd as IfcRectangleHollowProfileDef;
                    double innerFilletRadius = 0.0;
                    // Optional fillet radii default to 0 when absent.
                    if (rhpd.InnerFilletRadius != null)
                    {
                        innerFilletRadius = ConvertLengthMeasure(rhpd.InnerFilletRadius.Value.Value);
                    }
                    double outerFilletRadius = 0.0;
                    if (rhpd.OuterFilletRadius != null)
                    {
                        outerFilletRadius = ConvertLengthMeasure(rhpd.OuterFilletRadius.Value.Value);
                    }
                    // Every dimension goes through ConvertLengthMeasure before construction, so
                    // Construct works in model units.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleHollowFace(ConvertLengthMeasure(rhpd.XDim.Value),
                        ConvertLengthMeasure(rhpd.YDim.Value), ConvertLengthMeasure(rhpd.WallThickness.Value),
                        innerFilletRadius, outerFilletRadius, out face);
                }
                else if (ppd is IfcRectangleProfileDef)
                {
                    IfcRectangleProfileDef rpd = ppd as IfcRectangleProfileDef;
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleFace(ConvertLengthMeasure(rpd.XDim.Value),
                        ConvertLengthMeasure(rpd.YDim.Value), out face);
                }
                else if (ppd is IfcCircleHollowProfileDef)
                {
                    IfcCircleHollowProfileDef rpd = ppd as IfcCircleHollowProfileDef;
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleHollowFace(ConvertLengthMeasure(rpd.Radius.Value),
                        ConvertLengthMeasure(rpd.WallThickness.Value), out face);
                }
                else if (ppd is IfcCircleProfileDef)
                {
                    IfcCircleProfileDef cpd = ppd as IfcCircleProfileDef;
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(ConvertLengthMeasure(cpd.Radius.Value), out face);
                }
                else if (ppd is IfcIShapeProfileDef)
                {
                    IfcIShapeProfileDef ips = ppd as IfcIShapeProfileDef;
                    double filletRadius = 0.0;
                    if (ips.FilletRadius != null)
                    {
                        filletRadius = ConvertLengthMeasure(ips.FilletRadius.Value.Value);
                    }
                    double edgeRadius = 0.0;
                    if (ips.FlangeEdgeRadius != null)
                    {
                        edgeRadius = ConvertLengthMeasure(ips.FlangeEdgeRadius.Value.Value);
                    }
                    double slope = 0.0;
                    if (ips.FlangeSlope != null)
                    {
                        // FlangeSlope is an angle in file units. It is brought to degrees, then to
                        // radians, and the tangent gives the slope ratio. For example, 5 degrees
                        // gives tan ≈ 0.0875.
                        double a = (ips.FlangeSlope.Value.Value * mPlaneAngleFactor) * Math.PI / 180.0;
                        slope = Math.Tan(a);
                    }
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeIShapeFace(ConvertLengthMeasure(ips.OverallDepth.Value),
                        ConvertLengthMeasure(ips.OverallWidth.Value), ConvertLengthMeasure(ips.FlangeThickness.Value),
                        ConvertLengthMeasure(ips.WebThickness.Value), filletRadius, edgeRadius, slope, out face);
                }
                else if (ppd is IfcEllipseProfileDef)
                {
                    // Ellipse profiles throw with the type named, and the element is logged as
                    // failed.
                    string msg = string.Format("Not yet implemented {0} in ConvertProfileDef", ppd.GetType().Name);
                    throw new NotImplementedException(msg);
                }
                else if (ppd is IfcTShapeProfileDef)
                {
                    IfcTShapeProfileDef tshape = ppd as IfcTShapeProfileDef;
                    double filletRadius = 0.0;
                    double flangeEdgeRadius = 0.0;
                    double webEdgeRadius = 0.0;
                    double webSlope = 0.0;
                    double flangeSlope = 0.0;
                    if (tshape.FilletRadius != null) filletRadius = ConvertLengthMeasure(tshape.FilletRadius.Value.Value);
                    if (tshape.FlangeEdgeRadius != null) flangeEdgeRadius = ConvertLengthMeasure(tshape.FlangeEdgeRadius.Value.Value);
                    if (tshape.WebEdgeRadius != null) webEdgeRadius = ConvertLengthMeasure(tshape.WebEdgeRadius.Value.Value);
                    if (tshape.WebSlope != null) webSlope = tshape.WebSlope.Value.Value;
                    if (tshape.FlangeSlope != null) flangeSlope = tshape.FlangeSlope.Value.Value;
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeTShapeFace(ConvertLengthMeasure(tshape.Depth.Value),
                        ConvertLengthMeasure(tshape.FlangeWidth.Value), ConvertLengthMeasure(tshape.WebThickness.Value),
                        ConvertLengthMeasure(tshape.FlangeThickness.Value), filletRadius, flangeEdgeRadius, webEdgeRadius,
                        webSlope, flangeSlope, out face);
                }
                else if (ppd is IfcLShapeProfileDef)
                {
                    IfcLShapeProfileDef lShape = ppd as IfcLShapeProfileDef;
                    double filletRadius = 0.0;
                    double edgeRadius = 0.0;
                    double slope = 0.0;
                    if (lShape.FilletRadius != null) filletRadius = ConvertLengthMeasure(lShape.FilletRadius.Value.Value);
                    if (lShape.EdgeRadius != null) edgeRadius = ConvertLengthMeasure(lShape.EdgeRadius.Value.Value);
                    if (lShape.LegSlope != null) slope = lShape.LegSlope.Value.Value;

                    // When Width is absent, the leg width falls back to Depth, which gives an
                    // equal-leg angle.
                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeLShapeFace(ConvertLengthMeasure(lShape.Depth.Value),
                        ConvertLengthMeasure(lShape.Width != null ? lShape.Width.Value.Value : lShape.Depth.Value), ConvertLengthMeasure(lShape.Thickness.Value),
                        filletRadius, edgeRadius, slope, out face);
                }
                else if (ppd is IfcUShapeProfileDef)
                {
                    IfcUShapeProfileDef uShape = ppd as IfcUShapeProfileDef;
                    double filletRadius = 0.0;
                    double edgeRadius = 0.0;
                    double slope = 0.0;
                    if (uShape.FilletRadius != null) filletRadius = ConvertLengthMeasure(uShape.FilletRadius.Value.Value);
                    if (uShape.EdgeRadius != null) edgeRadius = ConvertLengthMeasure(uShape.EdgeRadius.Value.Value);
                    if (uShape.FlangeSlope != null) slope = uShape.FlangeSlope.Value.Value;

                    TALLENEX.Shared.Geometry.SolidModel.Construct.MakeUShapeFace(ConvertLengthMeasure(uShape.Depth.Value),
                        ConvertLengthMeasure(uShape.FlangeWidth.Value), ConvertLengthMeasure(uShape.WebThickness.Value),
                        ConvertLengthMeasure(uShape.FlangeThickness.Value),
                        filletRadius, edgeRadius, slope, out face);
                }
                // Parameterised profiles are built around the local origin and then moved by the
                // profile's own Position. Arbitrary, centre-line and composite profiles use their
                // coordinates as given.
                CoordinateSystem cs = ConvertAxis2Placement(ppd.Position);
                TALLENEX.Shared.Geometry.SolidModel.Transform.LocalToGlobal(face, cs);
            }
            else if (pd is IfcArbitraryClosedProfileDef)
            {
                IfcArbitraryClosedProfileDef ifc = pd as IfcArbitraryClosedProfileDef;

                // For polylines, ConvertCurveToLoop makes the outer curve counter-clockwise and
                // each inner curve clockwise.
                Loop outerLoop = ConvertCurveToLoop(ifc.OuterCurve, true);

                if (ifc is IfcArbitraryProfileDefWithVoids)
                {
                    IfcArbitraryProfileDefWithVoids defWithVoid = ifc as IfcArbitraryProfileDefWithVoids;
                    List<Loop> loopList = new List<Loop>();
                    loopList.Add(outerLoop);

                    foreach (IfcCurve ic in defWithVoid.InnerCurves)
                    {
                        Loop innerLoop = ConvertCurveToLoop(ic, false);
                        loopList.Add(innerLoop);
                    }

                    // The profile lies in the XY plane at the origin, and the swept solid's
                    // Position places it later.
                    face = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(
                        Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
                }
                else
                {
                    face = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(
                        Vector3.Zero, Vector3.ZAxis), outerLoop);
                }
            }
            else if (pd is IfcCenterLineProfileDef)
            {
                IfcCenterLineProfileDef cp = pd as IfcCenterLineProfileDef;
                if (cp.Curve is IfcPolyline)
                {
                    // The centre line is taken in 2D, and MakeThickPolylineLoop builds one closed
                    // loop around it, using the thickness scaled as a length.
                    Vector2[] centerPoints = ConvertPolyline(cp.Curve as IfcPolyline);
                    Loop l = null;
                    Construct.MakeThickPolylineLoop(centerPoints, ConvertLengthMeasure(cp.Thickness.Value), out l);
                    face = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(
                        Vector3.Zero, Vector3.ZAxis), l);
                }
                else
                {
                    string msg = string.Format("Not yet implemented {0} curve for IfcCenterLineProfileDef in ConvertProfileDef", cp.Curve.GetType().Name);
                    throw new NotImplementedException(msg);
                }
            }
            else if (pd is IfcDerivedProfileDef)
            {
                // This profile's own name was appended above, before the recursion adds the
                // parent's name, so mProfileDefName lists the derived name first.
                IfcDerivedProfileDef ifc = pd as IfcDerivedProfileDef;
                // The parent profile is built first, then mapped by the derived profile's
                // transformation operator.
                face = ConvertProfileDef(ifc.ParentProfile);
                // The operator combines a rotation, a uniform scale and a translation scaled as a
                // length.
                Matrix4 toP = ConvertCartesianTransformationOperator(ifc.Operator);
                face.Transform(toP);
            }
            else if (pd is IfcCompositeProfileDef)
            {
                IfcCompositeProfileDef ifc = pd as IfcCompositeProfileDef;
                List<Loop> loopList = new List<Loop>();
                foreach (IfcProfileDef p in ifc.Profiles)
                {
                    // Each child is built in full, including its own Position, before its loops
                    // are taken.
                    TALLENEX.Shared.Geometry.SolidModel.Face newFace = ConvertProfileDef(p);
                    // The loops of all child profiles are collected into one planar face. Each
                    // child's own surface is dropped.
                    loopList.AddRange(newFace.LoopList);
                }
                // The merged face lies in the XY plane at the origin, like the other profiles that
                // are not parameterised.
                face = new TALLENEX.Shared.Geometry.SolidModel.Face(new TALLENEX.Shared.Geometry.SolidModel.Plane(
                    Vector3.Zero, Vector3.ZAxis), loopList.ToArray());
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertProfileDef", pd.GetType().Name);
                throw new NotImplementedException(msg);
            }

            return face;
        }

        TALLENEX.Shared.Geometry.SolidModel.Loop ConvertCurveToLoop(IfcCurve curve, bool isOuter)
        {
            TALLENEX.Shared.Geometry.SolidModel.Loop l = null;
            if (curve is IfcPolyline)
            {
                IfcPolyline pl = curve as IfcPolyline;
                // The points are scaled and projected onto XY by ConvertCartesianPoint2.
                Vector2[] vertices = new Vector2[pl.Points.Length];
                for (int i = 0; i < pl.Points.Length; ++i)
                {
                    vertices[i] = ConvertCartesianPoint2(pl.Points[i]);
                }
                // Outer profile loops are made counter-clockwise and inner loops clockwise,
                // regardless of how the file lists the points.
                if (isOuter && Functions.IsClockwise(vertices))
                {
                    vertices = Enumerable.Reverse(vertices).ToArray();
                }
                else if (!isOuter && !Functions.IsClockwise(vertices))
                {
                    vertices = Enumerable.Reverse(vertices).ToArray();
                }

                Construct.MakePolygonLoop(vertices, out l);
            }
            else if (curve is IfcCompositeCurve)
            {
                // Composite curves keep the direction given by their segments, and no clockwise
                // check is made.
                List<Coedge> coedges = ConvertCompositeCurve(curve as IfcCompositeCurve, true);
                // The loop is built from the joined coedges, and its direction follows the
                // segments.
                l = new Loop(coedges.ToArray());
            }
            else
            {
                throw new NotImplementedException();
            }
            return l;
        }

        BrepSolid ConvertExtrudedAreaSolid(IfcExtrudedAreaSolid eas)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertProfileDef(eas.SweptArea);
            if (face != null)
            {
                CoordinateSystem cs = ConvertAxis2Placement(eas.Position);
                // The extrusion vector is the unit direction times the converted depth. For
                // example, a depth of 3.0 in metres gives 3000 along the direction. The swept
                // solid is built in the solid's local frame and then moved by Position.
                Vector3 dir = ConvertDirection(eas.ExtrudedDirection);
                Vector3 scaledDir = ConvertLengthMeasure(eas.Depth.Value) * dir;
                Sweep.SweepFace(face, scaledDir, out brepSolid);
                // The element's own placement is applied later, in ConvertElement, as the entity
                // transform.
                brepSolid.TransformLocalToGlobal(cs);
            }
            return brepSolid;
        }

        /// <summary>
        /// Axis1 and Axis2 are used only when both are given. Otherwise there is no rotation. Scale
        /// is uniform and defaults to 1. LocalOrigin is converted as a length.
        /// </summary>
        Matrix4 ConvertCartesianTransformationOperator(IfcCartesianTransformationOperator cto)
        {
            Matrix3 rot = Matrix3.Identity;
            if (cto.Axis1 != null && cto.Axis2 != null)
            {
                // Axis1 gives the first column and Axis2 the second. The third is their cross
                // product, so the result is a right-handed frame when the two are perpendicular.
                Vector3 col0 = ConvertDirection(cto.Axis1);
                Vector3 col1 = ConvertDirection(cto.Axis2);
                Vector3 col2 = col0 * col1;
                rot = Matrix3.AxesRotation(col0, col1, col2);
            }
            double scale = 1.0;
            if (cto.Scale != null)
            {
                // For example, a scale of 2 doubles the mapped geometry in all three directions.
                scale = cto.Scale.Value;
            }
            // The origin goes through ConvertCartesianPoint3, so a translation of 1.0 in a metre
            // file moves the geometry by 1000.
            Vector3 tr = ConvertCartesianPoint3(cto.LocalOrigin);
            Matrix4 trans = Matrix4.ComposeMatrix(rot, new Vector3(scale, scale, scale), tr);
            return trans;
        }

        /// <summary>
        /// The mapped geometry is first expressed relative to the mapping origin, then placed by
        /// the target operator. An item with no mapped representation yields null.
        /// </summary>
        BrepSolid ConvertMappedItem(IfcMappedItem mappedItem)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            if (mappedItem.MappingSource.MappedRepresentation != null)
            {
                CoordinateSystem sourceToModelBasis =
                    ConvertAxis2Placement(mappedItem.MappingSource.MappingOrigin);
                Matrix4 modelBasisToItemPlacement = ConvertCartesianTransformationOperator(mappedItem.MappingTarget);

                // This recursion runs through ConvertRepresentationItem, so colour lookup and
                // mRepresentationType also run for the mapped items.
                brepSolid = ConvertRepresentation(mappedItem.MappingSource.MappedRepresentation);
                // Take a mapping origin at (100, 0, 0) with default axes and a target that moves
                // by (0, 50, 0) at scale 1. A source point at (100, 0, 0) first goes to (0, 0, 0)
                // and then to (0, 50, 0).
                brepSolid.TransformGlobalToLocal(sourceToModelBasis);

                brepSolid.Transform(modelBasisToItemPlacement);
            }
            return brepSolid;
        }

        BrepSolid ConvertRevolvedAreaSolid(IfcRevolvedAreaSolid ras)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            TALLENEX.Shared.Geometry.SolidModel.Face face = ConvertProfileDef(ras.SweptArea);
            // The axis location and direction are in the profile's frame, before Position is
            // applied.
            Vector3 location = ConvertCartesianPoint3(ras.Axis.Location);
            // With radians as the angle unit, an angle of π becomes 180 before RevolveFace
            // receives it.
            Vector3 dir = ConvertDirection(ras.Axis.Axis);
            // The revolution angle is passed in degrees after mPlaneAngleFactor is applied.
            TALLENEX.Shared.Geometry.SolidModel.Sweep.RevolveFace(face, location, dir,
                mPlaneAngleFactor * ras.Angle.Value, out brepSolid);
            CoordinateSystem cs = ConvertAxis2Placement(ras.Position);
            brepSolid.TransformLocalToGlobal(cs);
            return brepSolid;
        }

        /// <summary>
        /// Before conversion, the operand's mapped colour, if any, becomes the current colour.
        /// Half-space operands produce no solid and return null.
        /// </summary>
        TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertBooleanOperand(IfcBooleanOperand bo)
        {
            // The colour is taken before conversion so that it is current while the operand's
            // geometry is built. ConvertRepresentationItem later applies the containing item's own
            // colour over it.
            if (bo is IfcRepresentationItem)
            {
                IfcRepresentationItem repItem = bo as IfcRepresentationItem;
                Color c;
                if (mRepItemColorMap.TryGetValue(repItem, out c))
                {
                    mCurrentColor = c;
                }
            }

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
                // Nested boolean results recurse, and each keeps only the solid of its own first
                // operand.
                return ConvertBooleanResult(bo as IfcBooleanResult);
            }
            else if (bo is IfcSurfaceCurveSweptAreaSolid)
            {
                return ConvertSurfaceCurveSweptAreaSolid(bo as IfcSurfaceCurveSweptAreaSolid);
            }
            else if (bo is IfcPolygonalBoundedHalfSpace)
            {
                // A half-space second operand therefore changes nothing in ConvertBooleanResult,
                // while a half-space first operand makes the whole result null.
                return null;
            }
            else if (bo is IfcHalfSpaceSolid)
            {
                return null;
            }
            string msg = string.Format("Not yet implemented {0} in ConvertBooleanOperand", bo.GetType().Name);
            throw new NotImplementedException(msg);
        }

        TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertBooleanResult(IfcBooleanResult br)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brep = ConvertBooleanOperand(br.FirstOperand);
            // The second operand is converted but its solid is not used. Converting it can still
            // change mCurrentColor and mProfileDefName.
            ConvertBooleanOperand(br.SecondOperand);
            return brep;
        }

        List<Coedge> ConvertCurveToCoedgeList(IfcCurve c)
        {
            // This is used for swept disk directrices. Composite curves are not joined here, and
            // each polyline side gets its own two vertices.
            List<Coedge> coedges = null;
            if (c is IfcCompositeCurve)
            {
                coedges = ConvertCompositeCurve(c as IfcCompositeCurve, false);
            }
            else if (c is IfcTrimmedCurve)
            {
                coedges = new List<Coedge>();
                Edge e = ConvertTrimmedCurve(c as IfcTrimmedCurve);
                // A trimmed curve gives one forward coedge, because its sense is already built
                // into the edge.
                coedges.Add(new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward));
            }
            else if (c is IfcPolyline)
            {
                coedges = new List<Coedge>();
                IfcPolyline pl = c as IfcPolyline;
                for (int i = 0; i < pl.Points.Length - 1; ++i)
                {
                    Vertex v0 = new Vertex(ConvertCartesianPoint3(pl.Points[i]));
                    Vertex v1 = new Vertex(ConvertCartesianPoint3(pl.Points[i + 1]));
                    Edge e = new Edge(v0, v1);
                    Coedge coedge = new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                    coedges.Add(coedge);
                }
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertCurveToCoedgeList", c.GetType().Name);
                throw new NotImplementedException(msg);
            }
            return coedges;
        }

        Vector2[] ConvertPolyline(IfcPolyline p)
        {
            // The points are scaled to model lengths, and any Z coordinate is dropped.
            Vector2[] centerPoints = new Vector2[p.Points.Length];
            for (int i = 0; i < p.Points.Length; ++i)
            {
                centerPoints[i] = ConvertCartesianPoint2(p.Points[i]);
            }
            return centerPoints;
        }

        /// <summary>
        /// The directrix is used as given. A circle of the converted radius is swept along it.
        /// </summary>
        TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertSweptDiskSolid(IfcSweptDiskSolid sds)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            List<Coedge> coedgeList = ConvertCurveToCoedgeList(sds.Directrix);
            Face face = null;
            // Only the radius is used to build the circle that is swept.
            Construct.MakeCircleFace(ConvertLengthMeasure(sds.Radius.Value), out face);
            Sweep.SweepAlongPaths(face, coedgeList, out brepSolid);
            return brepSolid;
        }

        CoordinateSystem ConvertPlaneToCoordinateSystem(IfcPlane p)
        {
            return ConvertAxis2Placement(p.Position);
        }

        TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertSurfaceCurveSweptAreaSolid(IfcSurfaceCurveSweptAreaSolid scsas)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            // The profile is built before the reference surface is checked, so its name is
            // appended to mProfileDefName even if an unsupported surface then throws.
            TALLENEX.Shared.Geometry.SolidModel.Face profile = ConvertProfileDef(scsas.SweptArea);
            List<Coedge> coedgeList = null;
            if (scsas.ReferenceSurface is IfcPlane)
            {
                // Only a plane is accepted as the reference surface. Its placement is computed but
                // not applied, so the directrix points are taken as lying in XY.
                ConvertPlaneToCoordinateSystem(scsas.ReferenceSurface as IfcPlane);
                if (scsas.Directrix is IfcPolyline)
                {
                    Vector2[] centerPoints = ConvertPolyline(scsas.Directrix as IfcPolyline);
                    coedgeList = new List<Coedge>();
                    Vertex prevVertex = null;
                    // Consecutive points share a Vertex, giving a connected chain of n − 1 edges
                    // for n points.
                    for (int i = 0; i < centerPoints.Length; ++i)
                    {
                        // Points from the 2D directrix are lifted to z = 0.
                        Vector3 p3 = new Vector3(centerPoints[i], 0);
                        Vertex v = new Vertex(p3);
                        if (prevVertex != null)
                        {
                            Edge e = new Edge(prevVertex, v);
                            coedgeList.Add(new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward));
                        }
                        prevVertex = v;
                    }
                    // The chain is swept with the profile as built, in the profile's own frame.
                    Sweep.SweepAlongPaths(profile, coedgeList, out brepSolid);
                }
                else if(scsas.Directrix is IfcTrimmedCurve)
                {
                    // A trimmed-curve directrix becomes a single forward coedge.
                    Edge e = ConvertTrimmedCurve(scsas.Directrix as IfcTrimmedCurve);
                    Coedge c = new Coedge(null, e, TALLENEX.Shared.Geometry.SolidModel.Coedge.Direction.Forward);
                    coedgeList = new List<Coedge>();
                    coedgeList.Add(c);
                    Sweep.SweepAlongPaths(profile, coedgeList, out brepSolid);
                }
                else
                {
                    string msg = string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid", scsas.Directrix.GetType().Name);
                    throw new NotImplementedException(msg);
                }
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertSurfaceCurveSweptAreaSolid", scsas.ReferenceSurface.GetType().Name);
                throw new NotImplementedException(msg);
            }

            return brepSolid;
        }

        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid ConvertRepresentationItem(IfcRepresentationItem ri)
        {
            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            // Each branch appends the item type and a dot to mRepresentationType after converting.
            // Nested items are converted first, so an extruded solid inside a mapped item gives
            // "IfcExtrudedAreaSolid.IfcMappedItem.".
            if (ri is IfcFacetedBrep)
            {
                brepSolid = ConvertFacetedBrep(ri as IfcFacetedBrep);
                mRepresentationType += "IfcFacetedBrep.";
            }
            else if (ri is IfcFaceBasedSurfaceModel)
            {
                brepSolid = ConvertFaceBasedSurfaceModel(ri as IfcFaceBasedSurfaceModel);
                mRepresentationType += "IfcFaceBasedSurfaceModel.";
            }
            else if (ri is IfcShellBasedSurfaceModel)
            {
                brepSolid = ConvertShellBasedSurfaceModel(ri as IfcShellBasedSurfaceModel);
                mRepresentationType += "IfcShellBasedSurfaceModel.";
            }
            else if (ri is IfcExtrudedAreaSolid)
            {
                brepSolid = ConvertExtrudedAreaSolid(ri as IfcExtrudedAreaSolid);
                mRepresentationType += "IfcExtrudedAreaSolid.";
            }
            else if (ri is IfcMappedItem)
            {
                brepSolid = ConvertMappedItem(ri as IfcMappedItem);
                mRepresentationType += "IfcMappedItem.";
            }
            else if (ri is IfcRevolvedAreaSolid)
            {
                brepSolid = ConvertRevolvedAreaSolid(ri as IfcRevolvedAreaSolid);
                mRepresentationType += "IfcRevolvedAreaSolid.";
            }
            else if (ri is IfcBooleanResult)
            {
                brepSolid = ConvertBooleanResult(ri as IfcBooleanResult);
                mRepresentationType += "IfcBooleanResult.";
            }
            else if (ri is IfcSweptDiskSolid)
            {
                brepSolid = ConvertSweptDiskSolid(ri as IfcSweptDiskSolid);
                mRepresentationType += "IfcSweptDiskSolid.";
            }
            else if (ri is IfcSurfaceCurveSweptAreaSolid)
            {
                brepSolid = ConvertSurfaceCurveSweptAreaSolid(ri as IfcSurfaceCurveSweptAreaSolid);
                mRepresentationType += "IfcSurfaceCurveSweptAreaSolid.";
            }
            else
            {
                string msg = string.Format("Not yet implemented {0} in ConvertRepresentationItem", ri.GetType().Name);
                // An unsupported item throws with its type named, and one such item fails the
                // whole element.
                throw new NotImplementedException(msg);
            }

            Color c;
            // The colour is looked up after conversion, so an item's own colour overrides any
            // colour set while its nested operands or mapped items were converted.
            if (mRepItemColorMap.TryGetValue(ri, out c))
            {
                mCurrentColor = c;
            }
            return brepSolid;
        }

        private BrepSolid ConvertRepresentation(IfcRepresentation r)
        {
            List<BrepSolid> repColl = new List<BrepSolid>();
            // Items are converted in order. An item that yields null, such as a boolean whose
            // first operand is a half space, is left out.
            foreach (IfcRepresentationItem ri in r.Items)
            {
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = ConvertRepresentationItem(ri);
                if (brepSolid != null)
                {
                    repColl.Add(brepSolid);
                }
            }

            TALLENEX.Shared.Geometry.SolidModel.BrepSolid compositeSolid = null;
            // Several solids from one representation are merged by moving their lumps into the
            // first solid. The element then becomes one Body.
            if (repColl.Count == 1)
            {
                compositeSolid = repColl[0];
            }
            else if (repColl.Count > 1)
            {
                // The first solid receives the lumps of all the others, so repColl[0] is changed
                // and returned.
                compositeSolid = repColl[0];
                for (int i = 1; i < repColl.Count; ++i)
                    compositeSolid.MoveLumps(repColl[i]);
            }

            // The result is null when no item produced a solid, and ConvertElement reports that as
            // a failure.
            return compositeSolid;
        }

        /// <summary>
        /// Picks the representation whose items score highest. Extruded solids score 12, faceted
        /// breps 10, surface models 9, revolved or swept disk solids 7, clipping results 6, mapped
        /// items 5, surface curve swept solids 4, geometric sets 3 and polylines 2. The score is
        /// that of the last recognised item in the representation. Ties keep the earlier
        /// representation. A representation with no recognised item scores 0, which still beats the
        /// starting -1, so any non-empty list yields a choice.
        /// </summary>
        private IfcRepresentation ChooseRepresentation(IfcProductRepresentation pr)
        {
            IfcRepresentation representation = null;
            int maxRep = -1;
            for (int i = 0; i < pr.Representations.Length; ++i)
            {
                int repWeight = 0;
                // A representation with an extruded solid followed by a polyline scores 2, so an
                // earlier faceted brep representation scoring 10 is chosen over it.
                for (int j = 0; j < pr.Representations[i].Items.Length; ++j)
                {
                    IfcRepresentationItem ri = pr.Representations[i].Items[j];
                    if (ri is IfcExtrudedAreaSolid)
                    {
                        repWeight = 12;
                    }
                    else if (ri is IfcFacetedBrep)
                    {
                        repWeight = 10;
                    }
                    else if (ri is IfcShellBasedSurfaceModel ||
                        ri is IfcFaceBasedSurfaceModel)
                    {
                        repWeight = 9;
                    }
                    else if (ri is IfcRevolvedAreaSolid ||
                        ri is IfcSweptDiskSolid)
                    {
                        repWeight = 7;
                    }
                    else if (ri is IfcBooleanResult)
                    {
                        repWeight = 6;
                    }
                    else if (ri is IfcMappedItem)
                    {
                        repWeight = 5;
                    }
                    else if (ri is IfcSurfaceCurveSweptAreaSolid)
                    {
                        repWeight = 4;
                    }
                    else if (ri is IfcGeometricSet)
                    {
                        repWeight = 3;
                    }
                    else if (ri is IfcPolyline)
                    {
                        repWeight = 2;
                    }
                }
                if (repWeight > maxRep)
                {
                    maxRep = repWeight;
                    representation = pr.Representations[i];
                }
            }
            // The result is null only when the product has no representations, and ConvertElement
            // then throws.
            return representation;
        }

        /// <summary>
        /// An element without a representation that is the parent of an aggregation becomes an
        /// Assembly. It is registered in mAssemblyMap, and null is returned so the caller adds no
        /// entity. Any other element without a representation throws, and the caller logs the
        /// error.
        /// </summary>
        Entity ConvertElement(IfcElement element, bool elementIsAssembly)
        {
            Entity entity = null;
            if (element.Representation == null)
            {
                if (elementIsAssembly)
                {
                    Assembly assembly = new Assembly(mModel);
                    assembly.SetAttribute<int>("EntityNumber", element.Number);
                    // mRepresentationType was reset to empty just before this call, so the
                    // assembly stores an empty representation type.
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
                    // From here on the element is in mAssemblyMap, and the later aggregation pass
                    // attaches converted children to it.
                    mAssemblyMap.Add(element, assembly);
                    return null;
                }
            }

            // A representation-less element that aggregates nothing reaches this throw.
            if (element.Representation == null)
            {
                throw new Exception("element has no product representation");
            }

            // The element's placement chain resolves to its absolute frame. A placement that is
            // not an IfcLocalPlacement gives null, and reading its axes below then throws, which
            // the caller logs.
            CoordinateSystem cs = ConvertObjectPlacement(element.ObjectPlacement);

            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = null;
            // The representation is chosen before any geometry is converted, so
            // mRepresentationType and mProfileDefName reflect only the chosen representation.
            IfcRepresentation r = ChooseRepresentation(element.Representation);
            if (r != null) 
            {
                brepSolid = ConvertRepresentation(r);
            }

            // This also catches representations whose items all converted to null, such as
            // half-space-only boolean results.
            if (brepSolid == null)
            {
                throw new Exception("failed to convert the product representation");
            }
            Body body = new Body(mModel, brepSolid, true);
            // The placement frame becomes the entity transform. Axes and origin are used with unit
            // scale, so body coordinates stay local to the element.
            Matrix4 cs2 = 
                TALLENEX.Shared.Geometry.Matrix4.ComposeMatrix(cs.Axes, Vector3.One, cs.Origin);
            // The body holds the solid in element-local coordinates, and cs2 places it in the
            // model.
            entity = new Entity(mModel, body, cs2);

            entity.SetAttribute<int>("EntityNumber", element.Number);
            entity.SetAttribute<string>("RepresentationType", mRepresentationType);
            // ElementType is the .NET class name, such as IfcBeam. The same name feeds ColorByType
            // when no styled colour exists.
            entity.SetAttribute<string>("ElementType", element.GetType().Name);
            entity.SetAttribute<string>("GlobalId", element.GlobalId.Value);
            entity.SetInstanceID(ToGuid(element.GlobalId.Value).ToString());
            // ProfileDefName holds every profile name appended while the chosen representation was
            // converted, or an empty string when no profile was named.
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
            // A colour from a styled item takes precedence. Otherwise the colour is chosen from
            // the element's type name.
            if (mCurrentColor != null)
            {
                entity.SetInitialColor(mCurrentColor.Value);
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
