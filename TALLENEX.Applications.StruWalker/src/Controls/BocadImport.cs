/*
 * Imports a structural model from an XML export and the IFC file that goes with it. The IFC file
 * supplies the geometry through a nested IfcImport, and the XML adds attributes, assembly
 * grouping, bolts and links to drawing and CNC files. ReadXMLFile does all the work on the
 * background worker: it reads the units and folder names from Config, waits for the IFC model, and
 * builds lookup tables from IFC GlobalIds and XML IDs. It then handles part instances, assembly
 * instances and bolts in that order, because each later step finds entities that an earlier step
 * registered in mIdEntityMap. Lengths are scaled to millimetres, and the drawing and CAM files
 * found on disk are added to the model's containers under lowercased names.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Windows.Forms;
using System.Xml.Linq;
using System.Linq;
using System.Threading;
using System.Globalization;

using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// A file reader for XML Files saved from Bocad, to import the geomtery, attributes and cam/drwaing files for all assemblies, main parts and bolts.  
    /// </summary>
    internal sealed class BocadImport : BaseImport
    {
        /// <summary>
        /// Attribute names used by SetAttribute and by CreateAttributeDefinitions. Several of them
        /// (ID, Mark, Name, Finish, Revision, CamFile) also serve as XML element names when the
        /// file is read.
        /// </summary>
        private const string IDAttributeKey = "ID";

        private const string MarkAttributeKey = "Mark";

        private const string GUIDAttributeKey = "GUID";

        private const string IfcGUIDAttributeKey = "IFC GUID";

        private const string MemberTypeAttributeKey = "Member Type";

        private const string NameAttributeKey = "Name";

        private const string DescriptionAttributeKey = "Description";

        private const string PhaseAttributeKey = "Phase";

        private const string LotAttributeKey = "Lot";

        private const string MainPartAttributeKey = "Main Part";

        private const string GradeAttributeKey = "Grade";

        private const string ProfileAttributeKey = "Profile";

        private const string FinishAttributeKey = "Finish";

        private const string LengthAttributeKey = "Length";

        private const string WidthAttributeKey = "Width";

        private const string DepthAttributeKey = "Depth";

        private const string SizeAttributeKey = "Size";

        private const string DiameterAttributeKey = "Diameter";

        private const string GripLengthAttributeKey = "Grip";

        private const string SurfaceAreaAttributeKey = "Surface Area";

        private const string WeightAttributeKey = "Weight";

        private const string ExecutionClassAttributeKey = "Execution Class";

        private const string RevisionAttributeKey = "Revision";

        private const string BoltTypeAttributeKey = "Bolt Type";

        private const string BoltCountAttributeKey = "Bolt Count";

        private const string QuantityAttributeKey = "Quantity";

        private const string TypeAttributeKey = "Type";

        private const string FieldAttributeKey = "Field";

        private const string DrawingAttributeKey = "Drawing";

        private const string CamFileAttributeKey = "CamFile";

        /// <summary>
        /// Path of the XML file to import. It must be set before the worker starts, either by
        /// AsynchronousReadFiles(string) or earlier; Config folder names and the IFC file name are
        /// resolved relative to its directory.
        /// </summary>
        private string mXMLFilePath;

        /// <summary>
        /// Model produced by the nested IFC import. It is assigned only in
        /// IFCBackgroundWorker_RunWorkerCompleted, and ReadXMLFile then enriches and returns it.
        /// </summary>
        private StruWalkerModel mIfcModel;

        /// <summary>
        /// Maps the text of a part instance's or bolt's GUID element (not its IFC GUID) to its
        /// entity. Assembly Items and bolt ConnectingItems/Primary values are looked up here.
        /// </summary>
        private Dictionary<string, Entity> mIdEntityMap = new Dictionary<string, Entity>();

        /// <summary>
        /// Maps IFC GlobalId to entity. ProcessPartInstances and ProcessBolts use it to find the
        /// entity named by an instance's IfcGUID element.
        /// </summary>
        private Dictionary<string, Entity> mGuidEntityMap = new Dictionary<string, Entity>();

        /// <summary>
        /// Maps IFC GlobalId to assembly. When an assembly instance's IfcGUID is found here, the
        /// IFC assembly is reused instead of a new one being built.
        /// </summary>
        private Dictionary<string, Assembly> mGuidAssemblyMap = new Dictionary<string, Assembly>();

        /// <summary>
        /// Part definition elements keyed by their ID element. A part instance's BaseID selects its
        /// definition here.
        /// </summary>
        private Dictionary<string, XElement> mIdPartElementMap = new Dictionary<string, XElement>();

        /// <summary>
        /// Assembly definition elements keyed by their ID element. An assembly instance's BaseID
        /// selects its definition here.
        /// </summary>
        private Dictionary<string, XElement> mIdAssemblyElementMap = new Dictionary<string, XElement>();

        /// <summary>
        /// Millimetres per file length unit, set by ProcessUnit. It multiplies every length,
        /// diameter and bolt coordinate read from the XML.
        /// </summary>
        private double mLengthScaleFactor = 1.0;

        private double mAreaScaleFactor = 1.0;

        private double mVolumeScaleFactor = 1.0;

        public BocadImport(bool importToExistingDocument) : base(importToExistingDocument)
        {
        }

        public BocadImport(bool importToExistingDocument, bool useAlternateImportHandling) : base(importToExistingDocument, useAlternateImportHandling)
        {
        }

        /// <summary>
        /// Supplies the model to the base import by reading mXMLFilePath. The path must already be
        /// set when this runs.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            return ReadXMLFile();
        }

        /// <summary>
        /// Starts the worker with the path already stored in mXMLFilePath. As usual for a
        /// BackgroundWorker, RunWorkerAsync throws InvalidOperationException if the worker is still
        /// busy.
        /// </summary>
        public void AsynchronousReadFiles()
        {
            this.mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Stores the path first, because ReadXMLFile reads it on the worker thread.
        /// </summary>
        public void AsynchronousReadFiles(String xmlFilePath)
        {
            mXMLFilePath = xmlFilePath;
            this.mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs a nested IfcImport and blocks until its completion handlers have run. The first
        /// handler stores the model in mIfcModel, and the second only raises the completed flag.
        /// </summary>
        private void ReadIFCFile(string ifcFilePath)
        {
            try
            {
                IfcImport ifcImport = new IfcImport(ifcFilePath, this.mImportToExistingDocument);
                bool completed = false;
                // Handlers run in the order they were subscribed, so the model is already stored
                // by the time completed becomes true.
                ifcImport.BackgroundWorker.RunWorkerCompleted += IFCBackgroundWorker_RunWorkerCompleted;
                ifcImport.BackgroundWorker.RunWorkerCompleted += (sender, e) => completed = true;
                ifcImport.AsynchronousRead();

                // Waits for the IFC worker's completion handler while pumping messages.
                // RunWorkerCompleted is raised through the synchronization context of the thread
                // that started the worker: on this worker thread that is the thread pool, where
                // the worker is no longer busy before the handler that sets mIfcModel has run.
                while (!completed)
                {
                    Thread.Sleep(10);
                    Application.DoEvents();
                }
            }
            catch (Win32Exception)
            {
                // Win32Exception is the only exception caught here. mIfcModel then stays null
                // unless the handler ran, and ReadXMLFile throws.
                Debug.WriteLine("Worker already in progress.");
            }
        }

        /// <summary>
        /// Takes the first model of the IFC import's document. On an error message, a null document
        /// or an empty model list it leaves mIfcModel untouched, so the import fails in
        /// ReadXMLFile.
        /// </summary>
        private void IFCBackgroundWorker_RunWorkerCompleted(Object sender, RunWorkerCompletedEventArgs e)
        {
            if (e.Result is ImportResult)
            {
                var result = (ImportResult)e.Result;

                if (!string.IsNullOrEmpty(result.ErrorMessage) || result.Document == null)
                    return;

                var ifcDocument = result.Document;

                if (ifcDocument.Models.Count > 0)
                {
                    mIfcModel = ifcDocument.Models[0];
                }
            }
        }

        /// <summary>
        /// Reads the whole XML and returns the IFC model enriched with its data. Steps run in a
        /// fixed order: units first so all lengths scale, the IFC model next, then the attribute
        /// definitions, the lookup maps, the instances and bolts, and the files on disk.
        /// XElement.Load throws on a missing file or malformed XML.
        /// </summary>
        private StruWalkerModel ReadXMLFile()
        {
            XElement bocadData = XElement.Load(mXMLFilePath);

            if (bocadData != null)
            {
                // Default folder names, used when Config lacks a Drawings or Cam element. Both are
                // taken relative to the XML file's directory.
                string drawingDirectory = "Drawings";
                string cncDirectory = "CNC";

                string fileName = Path.GetFileNameWithoutExtension(mXMLFilePath);
                // Config is searched at any depth and the first one found is used. Assembly, Part,
                // PartInstance, AssemblyInstance and Bolt are read only as direct children of the
                // root.
                XElement configElement = bocadData.Descendants("Config").FirstOrDefault();

                if (configElement != null)
                {
                    ProcessUnit(configElement.Element("Units"));

                    XElement drawingsElement = configElement.Element("Drawings");
                    // An empty Drawings element gives an empty name, and Path.Combine then yields
                    // the XML's own folder as the drawing folder.
                    drawingDirectory = drawingsElement != null ? drawingsElement.Value : drawingDirectory;

                    XElement camElement = configElement.Element("Cam");
                    cncDirectory = camElement != null ? camElement.Value : cncDirectory;

                    this.mBackgroundWorker.ReportProgress(5, StruCadSystemStrings.ExtractingGeometryCaption);

                    XElement ifcElement = configElement.Element("IFC");
                    // With no IFC element, the IFC file is taken to sit beside the XML under the
                    // same name, so plant.xml is paired with plant.ifc. An IFC value is combined
                    // with the XML's directory.
                    string ifcFilePath = ifcElement != null ? Path.Combine(Path.GetDirectoryName(mXMLFilePath), ifcElement.Value) : Path.ChangeExtension(mXMLFilePath, ".ifc");
                    ReadIFCFile(ifcFilePath);
                }

                // Relies on mIfcModel having been set by IFCBackgroundWorker_RunWorkerCompleted
                // during ReadIFCFile. If there is no Config element, or the IFC import reports an
                // error, returns no document or has no models, the import stops here.
                if (mIfcModel == null)
                {
                    throw new InvalidDataException(string.Format("The IFC model of {0} could not be read.", Path.GetFileName(mXMLFilePath)));
                }

                // Reached only when the IFC model exists, so the model returned carries the XML
                // file's name without its extension.
                mIfcModel.Source = StruWalkerModel.ModelSource.Bocad;
                mIfcModel.Name = fileName;

                // Must run before the Process methods, which set attributes under these names.
                CreateAttributeDefinitions(mIfcModel);

                this.mBackgroundWorker.ReportProgress(45, StruCadSystemStrings.ProcessingAttributesCaption);

                // Entities and assemblies without a GlobalId value are left out of the maps. When
                // two carry the same GlobalId, the later one wins because the indexer overwrites.
                AttributeDefinition globalIdAttribute = mIfcModel.GetAttributeDefinitionByName("GlobalId");

                foreach (Entity entity in mIfcModel.Entities)
                {
                    string guid = null;
                    if (entity.Attributes.TryGetValue<string>(globalIdAttribute, out guid))
                    {
                        mGuidEntityMap[guid] = entity;
                    }
                }

                foreach (Assembly item in mIfcModel.Assemblies)
                {
                    string guid = null;
                    if (item.Attributes.TryGetValue<string>(globalIdAttribute, out guid))
                    {
                        mGuidAssemblyMap[guid] = item;
                    }
                }

                // Blank or missing IDs are skipped. Dictionary.Add throws ArgumentException when
                // two Assembly elements, or two Part elements, share an ID.
                foreach (XElement bocadAssemblyElement in bocadData.Elements("Assembly"))
                {
                    XElement idElement = bocadAssemblyElement.Element(IDAttributeKey);
                    if (idElement != null && !string.IsNullOrWhiteSpace(idElement.Value))
                    {
                        mIdAssemblyElementMap.Add(idElement.Value, bocadAssemblyElement);
                    }
                }

                foreach (XElement bocadPartElement in bocadData.Elements("Part"))
                {
                    XElement idElement = bocadPartElement.Element(IDAttributeKey);
                    if (idElement != null && !string.IsNullOrWhiteSpace(idElement.Value))
                    {
                        mIdPartElementMap.Add(idElement.Value, bocadPartElement);
                    }
                }

                this.mBackgroundWorker.ReportProgress(50, StruCadSystemStrings.ProcessingAttributesCaption);

                // Path.Combine returns the second path unchanged when it is absolute, so Config
                // may give either relative or absolute folders.
                string fileDirectory = Path.GetDirectoryName(mXMLFilePath);
                string drwaingDirectoryPath = Path.Combine(fileDirectory, drawingDirectory);
                string cncDirectoryPath = Path.Combine(fileDirectory, cncDirectory);

                // The order matters: part instances fill mIdEntityMap, assembly instances read it
                // to collect members, and bolts read it to find their primary part.
                ProcessPartInstances(bocadData.Elements("PartInstance"), drwaingDirectoryPath, cncDirectoryPath);
                ProcessAssemblyInstances(bocadData.Elements("AssemblyInstance"), drwaingDirectoryPath);
                ProcessBolts(bocadData.Elements("Bolt"), mIfcModel);

                // Both folder checks keep Directory.GetFiles from throwing
                // DirectoryNotFoundException when a folder is absent.
                if (Directory.Exists(drwaingDirectoryPath))
                {
                    AttachDrawings(drwaingDirectoryPath, mIfcModel);
                }

                this.mBackgroundWorker.ReportProgress(89, StruCadSystemStrings.AttachingDrawingsCaption);

                if (Directory.Exists(cncDirectoryPath))
                {
                    AttachCamFiles(cncDirectoryPath, mIfcModel);
                }

                this.mBackgroundWorker.ReportProgress(98, StruCadSystemStrings.AttachingCamFilesCaption);

                return mIfcModel;
            }

            return null;
        }

        /// <summary>
        /// Sets the length factor from Config/Units/Length. For example, a Length of 12 in a file
        /// in inches becomes 12 × 25.4 = 304.8 mm.
        /// </summary>
        private void ProcessUnit(XElement unitsElement)
        {
            var lengthElement = unitsElement != null ? unitsElement.Element(LengthAttributeKey) : null;
            // Only the exact value "Inches" changes the scale. Any other or missing value, or no Units, keeps
            // millimetres with a factor of 1.0. The area and volume factors are never changed
            // here.
            switch (lengthElement != null ? lengthElement.Value : string.Empty)
            {
                case "Inches":
                    this.mLengthScaleFactor = 25.4;
                    break;

                default:
                    //Millimeter			
                    this.mLengthScaleFactor = 1.0;
                    break;
            }
        }

        /// <summary>
        /// Each instance either reuses the IFC assembly whose GlobalId equals its IfcGUID or builds
        /// a new assembly. It then copies attributes from the instance and from the definition
        /// named by its BaseID.
        /// </summary>
        private void ProcessAssemblyInstances(IEnumerable<XElement> assemblyInstances, string drawingDirectoryPath)
        {
            XElement element;

            foreach (XElement assemblyInstance in assemblyInstances)
            {
                element = assemblyInstance.Element("IfcGUID");
                string assemblyInstanceGuid = element != null ? element.Value : string.Empty;

                Assembly assembly = null;

                // A missing IfcGUID element gives an empty key, which matches only if an IFC
                // assembly has an empty GlobalId.
                if (mGuidAssemblyMap.ContainsKey(assemblyInstanceGuid))
                {
                    assembly = mGuidAssemblyMap[assemblyInstanceGuid];
                }
                else
                {
                    // A new assembly collects the entities whose GUID appears as text of an
                    // Items/PartInstance child. Only parts and bolts already registered by
                    // ProcessPartInstances can match, because bolts are handled later.
                    assembly = new Assembly(mIfcModel);

                    XElement itemsElement = assemblyInstance.Element("Items");
                    if (itemsElement != null)
                    {
                        foreach (XElement itemElement in itemsElement.Elements("PartInstance"))
                        {
                            if (!string.IsNullOrWhiteSpace(itemElement.Value) && mIdEntityMap.ContainsKey(itemElement.Value))
                            {
                                assembly.AddEntity(mIdEntityMap[itemElement.Value]);
                            }
                        }
                    }

                    mIfcModel.AddAssembly(assembly);
                }

                // Set for reused and new assemblies alike. An assembly without an IfcGUID element
                // gets an empty string.
                assembly.SetAttribute<string>(IfcGUIDAttributeKey, assemblyInstanceGuid);

                element = assemblyInstance.Element("BaseID");
                string assemblyId = element != null ? element.Value : string.Empty;

                // An unknown or missing BaseID only skips the definition attributes; the instance
                // attributes below are still set.
                if (mIdAssemblyElementMap.ContainsKey(assemblyId))
                {
                    ProcessAssembly(assembly, mIdAssemblyElementMap[assemblyId], drawingDirectoryPath);
                }

                element = assemblyInstance.Element("GUID");
                string assemblyInstanceId = element != null ? element.Value : string.Empty;

                assembly.SetAttribute<string>(GUIDAttributeKey, assemblyInstanceId);

                element = assemblyInstance.Element("Phase");
                string phase = element != null ? element.Value : string.Empty;

                assembly.SetAttribute<string>(PhaseAttributeKey, phase);

                element = assemblyInstance.Element("Lot");
                phase = element != null ? element.Value : string.Empty;

                assembly.SetAttribute<string>(LotAttributeKey, phase);

                ProcessInstanceUserAttributes(assembly, assemblyInstance.Element("UserDefined"));
            }
        }

        /// <summary>
        /// Only instances whose IfcGUID matches an IFC entity are used; the rest are skipped
        /// without notice. For a match, it sets the IFC GUID, the definition attributes from
        /// BaseID, the instance GUID, phase, lot and user attributes.
        /// </summary>
        private void ProcessPartInstances(IEnumerable<XElement> partinstances, string drawingDirectoryPath, string cncDirectoryPath)
        {
            XElement element;

            foreach (XElement partInstance in partinstances)
            {
                element = partInstance.Element("IfcGUID");
                string partInstanceGuid = element != null ? element.Value : string.Empty;

                if (mGuidEntityMap.ContainsKey(partInstanceGuid))
                {
                    var entity = mGuidEntityMap[partInstanceGuid];
                    entity.SetAttribute<string>(IfcGUIDAttributeKey, partInstanceGuid);

                    element = partInstance.Element("BaseID");
                    string partId = element != null ? element.Value : string.Empty;

                    // The definition is applied before the instance values, so instance attributes
                    // such as GUID are set after it.
                    if (mIdPartElementMap.ContainsKey(partId))
                    {
                        ProcessPart(entity, mIdPartElementMap[partId], drawingDirectoryPath, cncDirectoryPath);
                    }

                    element = partInstance.Element("GUID");
                    string partInstanceId = element != null ? element.Value : string.Empty;

                    entity.SetAttribute<string>(GUIDAttributeKey, partInstanceId);

                    // The instance GUID becomes the key later used by assemblies and bolts. Add
                    // throws when two matched instances share a GUID, including two with no GUID
                    // element, since both give the empty string.
                    mIdEntityMap.Add(partInstanceId, entity);

                    element = partInstance.Element("Phase");
                    string phase = element != null ? element.Value : string.Empty;

                    entity.SetAttribute<string>(PhaseAttributeKey, phase);

                    element = partInstance.Element("Lot");
                    phase = element != null ? element.Value : string.Empty;

                    entity.SetAttribute<string>(LotAttributeKey, phase);

                    ProcessInstanceUserAttributes(entity, partInstance.Element("UserDefined"));
                }
            }
        }

        /// <summary>
        /// Every descendant of UserDefined, at any depth, becomes a string attribute named after
        /// the element's local name, and its definition is created if missing. A parent element's
        /// Value joins the text of all its children, and a later element with the same name
        /// overwrites an earlier one.
        /// </summary>
        private void ProcessInstanceUserAttributes(Entity entity, XElement attributesElement)
        {
            if (attributesElement != null)
            {
                foreach (XElement attributeElement in attributesElement.Descendants())
                {
                    AttributeDefinition attributeDefinition = mIfcModel.GetAttributeDefinitionByName(attributeElement.Name.LocalName)
                        ?? mIfcModel.AddUserAttributeDefinition(attributeElement.Name.LocalName, typeof(String));

                    entity.Attributes[attributeDefinition] = attributeElement.Value;
                }
            }
        }

        /// <summary>
        /// Same handling as the entity overload, applied to assembly attributes.
        /// </summary>
        private void ProcessInstanceUserAttributes(Assembly assembly, XElement attributesElement)
        {
            if (attributesElement != null)
            {
                foreach (XElement attributeElement in attributesElement.Descendants())
                {
                    AttributeDefinition attributeDefinition = mIfcModel.GetAttributeDefinitionByName(attributeElement.Name.LocalName)
                        ?? mIfcModel.AddUserAttributeDefinition(attributeElement.Name.LocalName, typeof(String));

                    assembly.Attributes[attributeDefinition] = attributeElement.Value;
                }
            }
        }

        /// <summary>
        /// Copies the attributes of a part definition onto an instance's entity. Missing string
        /// elements give empty strings and missing sizes give 0.0.
        /// </summary>
        private void ProcessPart(Entity entity, XElement part, string drawingDirectoryPath, string cncDirectoryPath)
        {
            XElement element = part.Element(MarkAttributeKey);
            string propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(MarkAttributeKey, propertyValue);

            element = part.Element("Name");
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(NameAttributeKey, propertyValue);

            element = part.Element("MainPart");
            // A missing MainPart counts as false. Any value other than true or false (case aside)
            // makes bool.Parse throw FormatException and stops the import.
            bool isMainPart = element != null && bool.Parse(element.Value);

            entity.SetAttribute<bool>(MainPartAttributeKey, isMainPart);

            element = part.Element("MaterialGrade");
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(GradeAttributeKey, propertyValue);

            element = part.Element(FinishAttributeKey);
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(FinishAttributeKey, propertyValue);

            element = part.Element("ShapeProfile");
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(ProfileAttributeKey, propertyValue);

            element = part.Element("Length");
            // Sizes are parsed with the invariant culture, so a decimal point is required; a value
            // such as 3,5 throws. The result is scaled to millimetres by mLengthScaleFactor.
            Length length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            entity.SetAttribute<Length>(LengthAttributeKey, length);

            element = part.Element("Width");
            length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            entity.SetAttribute<Length>(WidthAttributeKey, length);

            element = part.Element("Depth");
            length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            entity.SetAttribute<Length>(DepthAttributeKey, length);

            element = part.Element("ExecClass");
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(ExecutionClassAttributeKey, propertyValue);

            element = part.Element(RevisionAttributeKey);
            propertyValue = element != null ? element.Value : string.Empty;

            entity.SetAttribute<string>(RevisionAttributeKey, propertyValue);

            element = part.Element("DrawingFile");
            propertyValue = element != null ? element.Value : string.Empty;

            // The drawing and CAM names are stored on the entity's Body, reduced to the lowercase
            // file name. For example, a DrawingFile of dwg\Part.DWG becomes part.dwg, and a
            // missing element gives an empty string.
            entity.Body.SetAttribute<string>(DrawingAttributeKey, Path.GetFileName(propertyValue).ToLower());

            element = part.Element(CamFileAttributeKey);
            propertyValue = element != null ? element.Value : string.Empty;

            entity.Body.SetAttribute<string>(CamFileAttributeKey, Path.GetFileName(propertyValue).ToLower());
        }

        /// <summary>
        /// Copies an assembly definition's attributes onto an assembly. Unlike ProcessPart it sets
        /// no main part, grade or profile, and the drawing name goes on the assembly itself.
        /// </summary>
        private void ProcessAssembly(Assembly assembly, XElement assemblyElement, string drawingDirectoryPath)
        {
            XElement element = assemblyElement.Element(MarkAttributeKey);
            string propertyValue = element != null ? element.Value : string.Empty;

            assembly.SetAttribute<string>(MarkAttributeKey, propertyValue);

            element = assemblyElement.Element("Name");
            propertyValue = element != null ? element.Value : string.Empty;

            assembly.SetAttribute<string>(NameAttributeKey, propertyValue);

            element = assemblyElement.Element("Length");
            Length length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            assembly.SetAttribute<Length>(LengthAttributeKey, length);

            element = assemblyElement.Element("Width");
            length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            assembly.SetAttribute<Length>(WidthAttributeKey, length);

            element = assemblyElement.Element("Depth");
            length = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

            assembly.SetAttribute<Length>(DepthAttributeKey, length);

            element = assemblyElement.Element("Finish");
            propertyValue = element != null ? element.Value : string.Empty;

            assembly.SetAttribute<string>(FinishAttributeKey, propertyValue);

            element = assemblyElement.Element("ExecClass");
            propertyValue = element != null ? element.Value : string.Empty;

            assembly.SetAttribute<string>(ExecutionClassAttributeKey, propertyValue);

            element = assemblyElement.Element(RevisionAttributeKey);
            propertyValue = element != null ? element.Value : string.Empty;

            assembly.SetAttribute<string>(RevisionAttributeKey, propertyValue);

            element = assemblyElement.Element("DrawingFile");
            propertyValue = element != null ? element.Value : string.Empty;

            // Lowercased the same way as the part drawing names and the files added in
            // AttachDrawings.
            assembly.SetAttribute<string>(DrawingAttributeKey, Path.GetFileName(propertyValue).ToLower());
        }

        /// <summary>
        /// Each bolt either reuses the IFC entity named by its IfcGUID or gets new geometry swept
        /// along its Locations axes. It then receives attributes and may get one extra entity per
        /// Component, and it is added to the assembly of its primary connected part.
        /// </summary>
        private void ProcessBolts(IEnumerable<XElement> boltInstances, StruWalkerModel model)
        {
            foreach (XElement bolt in boltInstances)
            {
                // The list is created with one slot of capacity per Component element; the
                // geometry loop below relies on that capacity.
                List<XElement> components = bolt.Elements("Component").ToList();
                List<BrepSolid> boltComponents = new List<BrepSolid>(components.Count());

                XElement element = bolt.Element("IfcGUID");
                string idPropertyValue = element != null ? element.Value : string.Empty;

                Entity boltEntity = null;

                // A reused IFC bolt keeps its IFC geometry. No swept bodies are built for it, so
                // it gets no component entities.
                if (mGuidEntityMap.ContainsKey(idPropertyValue))
                {
                    boltEntity = mGuidEntityMap[idPropertyValue];
                    boltEntity.SetAttribute<string>(IfcGUIDAttributeKey, idPropertyValue);
                }
                else
                {
                    element = bolt.Element("BoltDiameter");
                    double diameter = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

                    XElement locationsElement = bolt.Element("Locations");

                    // Without Locations no geometry is built, boltEntity stays null and the bolt
                    // is skipped entirely. With Locations but no Axis, an entity with an empty
                    // solid is still created.
                    if (locationsElement != null)
                    {
                        BrepSolid sweptFullBoltBody = new BrepSolid();
                        List<XElement> boltLocations = locationsElement.Elements("Axis").ToList();

                        // Every Axis adds one cylinder to the bolt body and one to each component
                        // body, so a single entity carries all locations of the bolt group.
                        for (int n = 0; n < boltLocations.Count; n++)
                        {
                            XElement boltLocation = boltLocations[n];
                            XAttribute attr = boltLocation.Attribute("x1");

                            double x1 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            attr = boltLocation.Attribute("y1");

                            double y1 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            attr = boltLocation.Attribute("z1");

                            double z1 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            attr = boltLocation.Attribute("x2");

                            double x2 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            attr = boltLocation.Attribute("y2");

                            double y2 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            attr = boltLocation.Attribute("z2");

                            double z2 = attr != null ? double.Parse(attr.Value, CultureInfo.InvariantCulture) : 0.0;

                            // Coordinates are scaled like the lengths. An axis from (0,0,0) to
                            // (0,0,10) in inches runs from the origin to (0,0,254) mm, with
                            // direction (0,0,1).
                            Vector3 start = new Vector3(x1, y1, z1) * mLengthScaleFactor;
                            Vector3 end = new Vector3(x2, y2, z2) * mLengthScaleFactor;
                            Vector3 direction = (end - start).GetNormalizedCopy();

                            Face boltTipFace;
                            // The circle of radius diameter / 2 lies at the start point, facing
                            // along the axis.
                            Construct.MakeCircleFace(diameter / 2.0, start, direction, out boltTipFace);

                            BrepSolid sweptHalfBoltBody;
                            // Sweeping by end - start gives a cylinder covering exactly the
                            // segment from start to end.
                            Sweep.SweepFace(boltTipFace, end - start, out sweptHalfBoltBody);

                            if (boltComponents.Capacity > 0)
                            {
                                // Capacity equals the number of Component elements set at
                                // construction, and adding never goes past it, so this runs once
                                // per component. The first axis adds a new solid for each
                                // component, and later axes move their lumps into it.
                                for (int i = 0; i < boltComponents.Capacity; i++)
                                {
                                    BrepSolid sweptBoltComponentBody;
                                    // Component cylinders are swept twice the axis length from the
                                    // same start. In the example above that is 508 mm along z.
                                    Sweep.SweepFace(boltTipFace, (end - start) * 2.0, out sweptBoltComponentBody);

                                    if (boltComponents.Count <= i)
                                    {
                                        boltComponents.Add(sweptBoltComponentBody);
                                    }
                                    else
                                    {
                                        boltComponents[i].MoveLumps(sweptBoltComponentBody);
                                    }
                                }
                            }

                            // Moves this axis's lumps into the combined body.
                            sweptFullBoltBody.MoveLumps(sweptHalfBoltBody);
                        }

                        // The swept geometry is already in model coordinates, so the entity uses
                        // the identity transform.
                        var outerBody = new Body(model, sweptFullBoltBody, false);
                        boltEntity = new Entity(model, outerBody, Matrix4.Identity);

                        model.AddEntity(boltEntity);
                    }
                }

                // Attributes are set the same way for reused and newly built bolts.
                if (boltEntity != null)
                {
                    element = bolt.Element("GUID");
                    string propertyValue = element != null ? element.Value : string.Empty;

                    boltEntity.SetAttribute<string>(GUIDAttributeKey, propertyValue);

                    // Registers the bolt under its GUID. Add throws when this GUID is already used
                    // by a part or another bolt, including two bolts with no GUID element.
                    mIdEntityMap.Add(propertyValue, boltEntity);

                    element = bolt.Element("Name");
                    propertyValue = element != null ? element.Value : string.Empty;

                    boltEntity.SetAttribute<string>(NameAttributeKey, propertyValue);

                    element = bolt.Element("BoltDiameter");
                    double diameter = element != null ? double.Parse(element.Value, CultureInfo.InvariantCulture) * mLengthScaleFactor : 0.0;

                    boltEntity.SetAttribute<Length>(DiameterAttributeKey, diameter);

                    element = bolt.Element("BoltCount");
                    // Quantity holds the BoltCount value, or 0 when it is absent.
                    int boltCount = element != null ? int.Parse(element.Value, CultureInfo.InvariantCulture) : 0;

                    boltEntity.SetAttribute<int>(QuantityAttributeKey, boltCount);

                    element = bolt.Element("BoltType");
                    propertyValue = element != null ? element.Value : string.Empty;

                    // Field is true only when BoltType is exactly Site; any other value or a
                    // missing element gives false.
                    boltEntity.SetAttribute<bool>(FieldAttributeKey, propertyValue == "Site");

                    element = bolt.Element(FinishAttributeKey);
                    propertyValue = element != null ? element.Value : string.Empty;

                    boltEntity.SetAttribute<string>(FinishAttributeKey, propertyValue);

                    element = bolt.Element("Material");
                    propertyValue = element != null ? element.Value : string.Empty;

                    // The bolt's Material element fills the Grade attribute.
                    boltEntity.SetAttribute<string>(GradeAttributeKey, propertyValue);

                    List<Entity> associatedComponents = new List<Entity>();

                    // Only true for bolts built from Locations with at least one Axis, so
                    // Locations is present for the count below and boltComponents has one solid
                    // per Component.
                    if (boltComponents.Count > 0)
                    {
                        for (int j = 0; j < components.Count; j++)
                        {
                            Body body = new Body(model, boltComponents[j], false);
                            Entity entity = new Entity(model, body, Matrix4.Identity);

                            XElement comp = components[j];
                            element = comp.Element(NameAttributeKey);
                            propertyValue = element != null ? element.Value : string.Empty;

                            entity.SetAttribute<string>(DescriptionAttributeKey, propertyValue);

                            element = comp.Element("Count");
                            int qunatity = element != null ? int.Parse(element.Value, CultureInfo.InvariantCulture) : 0;

                            // The quantity is the per-bolt Count times the number of Axis
                            // locations. For example, Count 2 with 3 axes gives 6.
                            entity.SetAttribute<int>(QuantityAttributeKey, qunatity * bolt.Element("Locations").Elements("Axis").ToList().Count);

                            associatedComponents.Add(entity);
                            model.AddEntity(entity);
                        }
                    }

                    XElement connecctingItemsElement = bolt.Element("ConnectingItems");

                    if (connecctingItemsElement != null)
                    {
                        XElement primaryElement = connecctingItemsElement.Element("Primary");
                        string primaryPropertyValue = primaryElement != null ? primaryElement.Value : string.Empty;
                        if (!string.IsNullOrWhiteSpace(primaryPropertyValue) && mIdEntityMap.ContainsKey(primaryPropertyValue))
                        {
                            var entity = mIdEntityMap[primaryPropertyValue];

                            // The bolt and its components join the primary part's assembly only if
                            // that part has one. Otherwise they stay as model entities outside any
                            // assembly.
                            if (entity.ParentAssembly != null)
                            {
                                entity.ParentAssembly.AddEntity(boltEntity);

                                foreach (var item in associatedComponents)
                                {
                                    entity.ParentAssembly.AddEntity(item);
                                }
                            }
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Adds the import's attribute definitions at index 3. If insertion shifts earlier entries
        /// down as a list insert does, the last call (ID) ends up first and the first call
        /// (CamFile) last.
        /// </summary>
        private void CreateAttributeDefinitions(StruWalkerModel model)
        {
            model.InsertAttributeDefinition(3, CamFileAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, DrawingAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, LotAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, PhaseAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, FieldAttributeKey, typeof(Boolean), false);
            model.InsertAttributeDefinition(3, TypeAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, QuantityAttributeKey, typeof(Int32), false);
            model.InsertAttributeDefinition(3, RevisionAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, ExecutionClassAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, FinishAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, ProfileAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, GradeAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, MainPartAttributeKey, typeof(Boolean), false);
            model.InsertAttributeDefinition(3, WeightAttributeKey, typeof(Mass), false);
            model.InsertAttributeDefinition(3, SurfaceAreaAttributeKey, typeof(Area), false);
            model.InsertAttributeDefinition(3, GripLengthAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, DiameterAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, SizeAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, DepthAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, WidthAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, LengthAttributeKey, typeof(Length), false);
            model.InsertAttributeDefinition(3, IfcGUIDAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, GUIDAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, MarkAttributeKey, typeof(String), false);
            model.InsertAttributeDefinition(3, IDAttributeKey, typeof(String), false);
        }

        /// <summary>
        /// Registers every .dwg, .dxf and .pdf file under the folder and its subfolders, with the
        /// path lowercased. The type is left Unknown.
        /// </summary>
        private void AttachDrawings(String drawingDirectory, StruWalkerModel bocadModel)
        {
            var fileList = this.GetMultipleFiles(drawingDirectory, "*.dwg|*.dxf|*.pdf");

            if (fileList.Any())
            {
                foreach (String file in fileList)
                    bocadModel.DrawingsContainer.GetOrAddDrawingFile(file.ToLower(), DrawingFile.DrawingType.Unknown);
            }
        }

        /// <summary>
        /// Picks the extension that occurs more often among .dwg and .pdf files. For example, 3 dwg
        /// and 5 pdf give .pdf, a tie gives .dwg, and no files at all give .pdf.
        /// </summary>
        private String GetCommonDrawingFileExtension(String drawingDirectory)
        {
            var fileNames = this.GetMultipleFiles(drawingDirectory, "*.dwg|*.pdf").ToList();
            // EndsWith here is case-sensitive, so a file ending in .DWG is found by the search but
            // not counted.
            int dwgCount = fileNames.Count(file => file.EndsWith(".dwg"));
            int pdfCount = fileNames.Count(file => file.EndsWith(".pdf"));

            if (dwgCount == 0)
                return ".pdf";

            if (pdfCount == 0)
                return ".dwg";

            return(pdfCount > dwgCount) ? ".pdf" : ".dwg"; 
        }

        /// <summary>
        /// Runs one recursive Directory.GetFiles per pattern in the |-separated list and joins the
        /// results. A file matching two patterns appears twice, and the search runs again each time
        /// the result is enumerated.
        /// </summary>
        private IEnumerable<String> GetMultipleFiles(String drawingDirectory, String filters)
        {
            return (from filter in filters.Split('|') 
                    from directoryFile in Directory.GetFiles(drawingDirectory, filter, SearchOption.AllDirectories)
                    select directoryFile);
        }

        private void AttachCamFiles(String cncDirectory, StruWalkerModel bocadModel)
        {
            // The pattern *.nc* also takes extensions that start with nc, such as .nc1, at any
            // folder depth.
            string[] camFiles = Directory.GetFiles(cncDirectory, "*.nc*", SearchOption.AllDirectories);
            foreach (String camFile in camFiles)
            {
                // The folder is passed unchanged, but the file name is lowercased like the CamFile
                // values set on part bodies.
                bocadModel.CamFileContainer.AddCamFile(Path.GetDirectoryName(camFile), Path.GetFileName(camFile).ToLower());
            }
        }
    }
}
