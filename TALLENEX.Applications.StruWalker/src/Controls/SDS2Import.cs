/*
 * Builds a StruWalker model from an SDS2 XML export. The IFC file named in the XML's MetaData is
 * read through IfcImport for geometry, and the XML's Member, GroupMember and Drawing elements are
 * then copied as attributes onto that model's assemblies and entities. Matching uses dictionaries
 * filled once from the IFC attributes GlobalId, Name and Material_Piecemark, and extended as new
 * assemblies are created. ReadXMLFile fixes the order: IFC read, attribute definitions, lookup
 * maps, user-property dialog, members, group members, drawing sheets, then drawing and CNC files
 * found in folders beside the XML. Later steps read maps and attributes that earlier steps wrote,
 * so that order must be kept.
 */
using System;
using System.Xml.Linq;
using System.Globalization;
using System.IO;
using System.Data;
using System.Linq;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;

using TALLENEX.Shared;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.Imports;

using TALLENEX.Applications.StruWalker.Controls.Forms;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Gets mBackgroundWorker and mImportToExistingDocument from BaseImport. All per-import state
    /// lives in the dictionaries below. Nothing in this class clears them, so a second read on the
    /// same instance would start with the first read's entries still present. Most methods here
    /// return nothing and work only by writing attributes onto objects of mIfcModel, so their
    /// effects are visible only through that model.
    /// </summary>
    internal sealed class SDS2Import : BaseImport
    {
        /// <summary>
        /// Attribute names as the model shows them. Several of these constants are also passed to
        /// Element or Descendants as XML tag names: Piecemark, Description, Sequence, Zone, Grade,
        /// Length, Width, Thickness, Weight, Finish, Main, Type, Diameter, Grip, Size, Fireproofed,
        /// Painted, Vendor, Erected and Drawing. Renaming one of those therefore also changes which
        /// XML element is read. The other keys are paired with tags spelled differently, which are
        /// written out in the reading methods.
        /// </summary>
        private const string PiecemarkAttributeKey = "Piecemark";
        /// <summary>
        /// The value stored under this key comes from the submaterial's AdvanceMill element, not
        /// from an element with this name.
        /// </summary>
        private const string PrelimMarkAttributeKey = "Advanced BOM";
        /// <summary>
        /// Written on assemblies, submaterial bodies, bolts and welds from the XML's IfcGUID or
        /// IfcGuid text, which is also the key used to find them in the GUID maps.
        /// </summary>
        private const string IfcGUIDAttributeKey = "IFC GUID";
        /// <summary>
        /// Written from each element's ManufacturingGUID. ProcessGroupMembers later finds
        /// assemblies again by this value, so it must be set on members before group members are
        /// processed.
        /// </summary>
        private const string ManufacturingGUIDAttributeKey = "Manufacturing GUID";
        private const string ActualLengthAttributeKey = "Actual Length";
        private const string DetailLengthAttributeKey = "Detail Length";
        private const string MemberNumberAttributeKey = "Member Number";
        private const string MemberTypeAttributeKey = "Member Type";
        private const string DescriptionAttributeKey = "Description";
        private const string DateModelCompletedAttributeKey = "Date Model Completed";
        private const string SequenceAttributeKey = "Sequence";
        private const string ZoneAttributeKey = "Zone";
        private const string RevisionLevelAttributeKey = "Revision Level";
        private const string IsExistingAttributeKey = "Is Existing";
        private const string MemberDescriptionAttributeKey = "Member Description";
        private const string MemberCategoryAttributeKey = "Member Category";
        private const string HoldStatusAttributeKey = "Hold Status";
        private const string DateHeldAttributeKey = "Date Held";
        private const string ReasonForHoldAttributeKey = "Reason For Hold";
        private const string SubmittedForApprovalAttributeKey = "Submitted For Approval";
        private const string ReceivedFromApprovalAttributeKey = "Received From Approval";
        private const string ApprovalStatusAttributeKey = "Approval Status";
        private const string ProjectedFabricationCompleteAttributeKey = "Projected Fabrication Complete";
        private const string ReleasedForFabricationAttributeKey = "Released For Fabrication";
        private const string FabricationCompleteAttributeKey = "Fabrication Complete";
        private const string ProjectedShippedDateAttributeKey = "Projected Shipped Date";
        private const string ActualShipDateAttributeKey = "Actual Ship Date";
        private const string ReceivedOnJobSiteAttributeKey = "Received On Job Site";
        private const string ErectedAttributeKey = "Erected";
        private const string RouteOneDescriptionAttributeKey = "Route 1 Description";
        private const string RouteTwoDescriptionAttributeKey = "Route 2 Description";
        private const string RouteThreeDescriptionAttributeKey = "Route 3 Description";
        private const string RouteFourDescriptionAttributeKey = "Route 4 Description";
        /// <summary>
        /// Main flag of a submaterial. It decides whether a submaterial with no length takes the
        /// assembly's Detail Length.
        /// </summary>
        private const string MainAttributeKey = "Main";
        private const string GradeAttributeKey = "Grade";
        private const string LengthAttributeKey = "Length";
        private const string WidthAttributeKey = "Width";
        private const string ThicknessAttributeKey = "Thickness";
        private const string SizeAttributeKey = "Size";
        private const string DiameterAttributeKey = "Diameter";
        private const string GripLengthAttributeKey = "Grip";
        private const string SurfaceAreaAttributeKey = "Surface Area";
        private const string WeightAttributeKey = "Weight";
        private const string FinishAttributeKey = "Finish";
        private const string MaterialTypeAttributeKey = "Material Type";
        private const string QuantityAttributeKey = "Quantity";
        private const string TypeAttributeKey = "Type";
        /// <summary>
        /// Shared by bolts (read from FieldBolt) and welds (read from FieldWeld).
        /// </summary>
        private const string FieldAttributeKey = "Field";
        private const string AllAroundAttributeKey = "Weld All Around";
        private const string GrooveAttributeKey = "Groove Angle";
        private const string DrawingNumberAttributeKey = "Drawing Number";
        /// <summary>
        /// Written only by the detail-sheet branch of AttachDrawings, and only for assemblies whose
        /// piecemark was recorded on a sheet.
        /// </summary>
        private const string MainDrawingAttributeKey = "Main Drawing";
        /// <summary>
        /// Also the tag of the XML elements that ProcessDrawings walks, and the attribute that
        /// AttachDrawings fills on bodies and assemblies.
        /// </summary>
        private const string DrawingAttributeKey = "Drawing";
        /// <summary>
        /// Filled by AttachCamFiles with the CNC file name, on entity bodies first and on
        /// assemblies only when no entity mark matches.
        /// </summary>
        private const string CamFileAttributeKey = "CamFile";
        private const string VerifySectionSizeAttributeKey = "Request Verify Section Size";
        private const string VerifyGradeAttributeKey = "Request Verify Grade";
        private const string VerifyLengthAttributeKey = "Request Verify Length";
        private const string VerifyMemberAttributeKey = "Request Verify Member Position";
        private const string VerifyCamberAttributeKey = "Request Verify Camber";
        private const string EngineerVerifyAttributeKey = "Request Engineer Verify";
        private const string CommentOneAttributeKey = "User Comment 1";
        private const string CommentTwoAttributeKey = "User Comment 2";
        private const string CommentThreeAttributeKey = "User Comment 3";
        private const string VerifyLeftConnMaterialAttributeKey = "Request Verify Left Connection Material";
        private const string VerifyLeftLoadAttributeKey = "Request Verify Left Load";
        private const string VerifyLeftConnConfigAttributeKey = "Request Verify Left Connection Config";
        private const string TieForcesLeftAttributeKey = "Tie Forces Left";
        private const string VerifyRightConnMaterialAttributeKey = "Request Verify Right Connection Material";
        private const string VerifyRightLoadAttributeKey = "Request Verify Right Load";
        private const string VerifyRightConnConfigAttributeKey = "Request Verify Right Connection Config";
        private const string TieForcesRightAttributeKey = "Tie Forces Right";
        private const string SketchLeftAttributeKey = "Sketch Left";
        private const string SketchRightAttributeKey = "Sketch Right";
        private const string SketchGeneralAttributeKey = "Sketch General";
        private const string VerifiedSectionSizeAttributeKey = "Engineer Verified Section Size";
        private const string VerifiedGradeAttributeKey = "Engineer Verified Grade";
        private const string VerifiedLengthAttributeKey = "Engineer Verified Length";
        private const string VerifiedLeftConnAttributeKey = "Engineer Verified Left Connection";
        private const string VerifiedLeftCommentsAttributeKey = "Engineer Verified Left Comments";
        private const string VerifiedRightConnAttributeKey = "Engineer Verified Right Connection";
        private const string VerifiedRightCommentsAttributeKey = "Engineer Verified Right Comments";
        private const string VerifiedBothConnsAttributeKey = "Engineer Verified Both Connections";
        private const string VerifiedSpecialAttributeKey = "Engineer Verified Special";
        private const string VerifiedSpecialCommentsAttributeKey = "Engineer Verified Special Comments";
        private const string VerifiedMemberReadyAttributeKey = "Engineer Verified Member Ready";
        private const string ApprovedByAttributeKey = "Approved By";
        private const string ApprovedByDateAttributeKey = "Approved By Date";
        /// <summary>
        /// Holds the Engineer group's ENG_Comment element.
        /// </summary>
        private const string EngCommentAttributeKey = "Comment";
        private const string ApprovalDepartmentAttributeKey = "Approval Department";
        private const string ReApprovalByAttributeKey = "ReApproval By";
        private const string ReApprovalDateAttributeKey = "ReApproval Date";
        private const string ReApprovalDepartmentAttributeKey = "ReApproval Department";
        private const string InputByAttributeKey = "Input By";
        private const string InputDateAttributeKey = "Input Date";
        private const string ModelCheckedByAttributeKey = "Model Checked By";
        private const string ModelCheckDateAttributeKey = "Model Check Date";
        private const string DetailedByAttributeKey = "Detailed By";
        private const string DetailedDateAttributeKey = "Detailed Date";
        private const string DetailCheckedByAttributeKey = "Detail Checked By";
        private const string DetailCheckedDateAttributeKey = "Detail Checked Date";
        private const string BackCheckedByAttributeKey = "Back Checked By";
        private const string BackCheckedDateAttributeKey = "Back Checked Date";
        private const string DetailFinalCheckByAttributeKey = "Detail Final Check By";
        private const string DetailFinalCheckDateAttributeKey = "Detail Final Check Date";
        private const string FireproofedAttributeKey = "Fireproofed";
        private const string PaintedAttributeKey = "Painted";
        /// <summary>
        /// Filled from the Detailer group's lower-case aess element.
        /// </summary>
        private const string AessAttributeKey = "Architecturally Exposed Structural Steel";
        private const string BeamPentAttributeKey = "Beam Penetration";
        private const string SpecialCutWeldAttributeKey = "Special Cutting and Welding";
        private const string RevisionCheckedByOneAttributeKey = "Revision Checked By (1)";
        private const string RevisionCheckedDateOneAttributeKey = "Revision Checked Date (1)";
        private const string RevisionCheckedByTwoAttributeKey = "Revision Checked By (2)";
        private const string RevisionCheckedDateTwoAttributeKey = "Revision Checked Date (2)";
        private const string RevisionCheckedByThreeAttributeKey = "Revision Checked By (3)";
        private const string RevisionCheckedDateThreeAttributeKey = "Revision Checked Date (3)";
        private const string ShopSequenceAttributeKey = "Shop Sequence";
        private const string LotNameAttributeKey = "Lot Name";
        private const string LoadNumberAttributeKey = "Load Number";
        private const string LoadStatusAttributeKey = "Load Status";
        private const string BatchNumberAttributeKey = "Batch Number";
        private const string PackageNumberAttributeKey = "Package Number";
        private const string HeatCertNumberAttributeKey = "Heat Certificate Number";
        private const string StockStatusAttributeKey = "Stock Status";
        private const string PONumberAttributeKey = "Purchase Order Number";
        private const string VendorAttributeKey = "Vendor";
        private const string DateDueAttributeKey = "Date Due";
        private const string DateReceivedAttributeKey = "Date Received";
        private const string NestIdAttributeKey = "Nest Id";
        private const string NestNameAttributeKey = "Nest Name";
        private const string NestStatusAttributeKey = "Nest Status";
        private const string InstanceStatusAttributeKey = "Instance Status";
        private const string BarcodeIdAttributeKey = "Barcode Id";
        private const string CostCodeReferenceAttributeKey = "Cost Code Reference";
        private const string CostCodeDescriptionAttributeKey = "Cost Code Description";
        private const string CostCodePriceAttributeKey = "Cost Code Price";
        private const string StationCodeAttributeKey = "Station Code";
        private const string StationNameAttributeKey = "Station Name";
        private const string SentToGalvAttributeKey = "Sent To Galvaniser";
        private const string GalvanisedDateAttributeKey = "Galvanised Date";
        private const string ReceivedFromGalvAttributeKey = "Received From Galvaniser";
        private const string RejectedByErectorAttributeKey = "Rejected By Erector";
        private const string RejectedByAttributeKey = "Rejected By";
        private const string ReasonRejectedAttributeKey = "Reason Rejected";
        private const string ErectorMemberPlacedAttributeKey = "Erector Member Placed";
        private const string ErectionBoltedAttributeKey = "Erection Bolted";
        private const string ErectionWeldedAttributeKey = "Erection Welded";
        private const string ErectorNonSteelSupportedAttributeKey = "Erector Non Steel Supported";
        private const string ErectorAvailableAttributeKey = "Erector Available";
        private const string ErectorSequencesAttributeKey = "Erector Sequences";
        private const string ErectorOrderAttributeKey = "Erector Order";
        private const string ErectorCityAttributeKey = "Erector City";
        private const string ErectorLatitudeAttributeKey = "Erector Latitude";
        private const string ErectorLongitudeAttributeKey = "Erector Longitude";
        private const string IFCTaskNameOneAttributeKey = "IFC Task Name 1";
        private const string IFCTaskNameTwoAttributeKey = "IFC Task Name 2";
        private const string IFCTaskNameThreeAttributeKey = "IFC Task Name 3";
        private const string IFCTaskNameFourAttributeKey = "IFC Task Name 4";
        private const string IFCTaskNameFiveAttributeKey = "IFC Task Name 5";
      
        /// <summary>
        /// Path of the SDS2 XML file. It is set by the one-argument AsynchronousReadFiles.
        /// ReadXMLFile uses it to load the XML, as the project-name fallback, to derive the default
        /// IFC file name, and as the base folder for the drawing and CNC directories.
        /// </summary>
        private string mXMLFilePath;
        /// <summary>
        /// Model produced by the nested IFC import and assigned in
        /// IFCBackgroundWorker_RunWorkerCompleted. Every XML value is written onto it, and
        /// ReadXMLFile returns it. If it is still null after the IFC read, ReadXMLFile throws
        /// instead of building a model.
        /// </summary>
        private StruWalkerModel mIfcModel;
        
        /// <summary>
        /// IFC GlobalId to entity, filled once from the IFC model's entities. Submaterials, bolts
        /// and welds only update entities found here by their XML GUID; XML items with no entry are
        /// skipped. When two entities share a GUID, the later one wins.
        /// </summary>
        private Dictionary<string, Entity> mGuidEntityMap = new Dictionary<string, Entity>();
        /// <summary>
        /// IFC GlobalId to assembly. A Member whose IfcGUID is here reuses that assembly; any other
        /// member gets a new assembly from ProcessMembers. Assemblies created later are not added
        /// to this map.
        /// </summary>
        private Dictionary<string, Assembly> mGuidAssemblyMap = new Dictionary<string, Assembly>();
        /// <summary>
        /// Piecemark to entities, built only from the IFC Material_Piecemark attribute. Nothing
        /// later adds to it, so drawing and CNC files are matched against entity marks as the IFC
        /// export gave them, even after ProcessSubMaterials or the bill of materials rewrite an
        /// entity's Piecemark attribute.
        /// </summary>
        private Dictionary<string, HashSet<Entity>> mPiecemarkEntityMap = new Dictionary<string, HashSet<Entity>>();
        /// <summary>
        /// Piecemark to assemblies. IFC assemblies are filed under their Name attribute, and each
        /// assembly that ProcessMembers creates is filed under its XML Piecemark.
        /// ProcessDrawingBOM, the detail drawing folders and CNC matching look assemblies up here;
        /// group assemblies are never filed here.
        /// </summary>
        private Dictionary<string, HashSet<Assembly>> mPiecemarkAssemblyMap = new Dictionary<string, HashSet<Assembly>>();
        /// <summary>
        /// Detail sheet name to the names of the drawings placed on it, including the sheet's own
        /// name when the sheet itself was processed. CheckForDetailOrGatherSheet fills it, and
        /// AttachDrawings reads it for files in DetailSheetDrawings.
        /// </summary>
        private Dictionary<string, HashSet<string>> mPiecemarkDetailSheetMap = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Gather sheet name to the names of the drawings placed on it, filled like the
        /// detail-sheet map and read for files in GatherSheetDrawings.
        /// </summary>
        private Dictionary<string, HashSet<string>> mPiecemarkGatherSheetMap = new Dictionary<string, HashSet<string>>();
        /// <summary>
        /// Drawing name to the first sheet name it was recorded under; later sheets for the same
        /// drawing are ignored. AttachDrawings uses it to name the Drawing and Drawing Number
        /// values after the sheet rather than after the file.
        /// </summary>
        private Dictionary<string, string> mNestedDrawingMap = new Dictionary<string, string>();
		/// <summary>
		/// XML property name to the attribute name and value type chosen in the mapping dialog. It
		/// is filled only when the dialog ends with OK, and ProcessUserDefinedProperties reads it
		/// for every member.
		/// </summary>
		private Dictionary<string, Tuple<string, System.Type>> mUserProperties = new Dictionary<string,Tuple<string,System.Type>>();
		/// <summary>
		/// Set to false when the mapping dialog is cancelled; this skips user-defined groups for
		/// every member of the import.
		/// </summary>
		private bool mLoadUserProperties = true;
		/// <summary>
		/// Control whose Invoke shows the mapping dialog on its thread. Only the three-argument
		/// constructor sets it.
		/// </summary>
		private StruWalkerControl mStruWalkerControl;
        
        public SDS2Import(bool importToExistingDocument)
			: base(importToExistingDocument)
        {
        }

        /// <summary>
        /// The control passed here is the one on whose thread ReadXMLFile shows the user-property
        /// mapping dialog. The import flags go to BaseImport unchanged.
        /// </summary>
        public SDS2Import(bool importToExistingDocument, bool useAlternateImportHandling, StruWalkerControl struWalkerControl)
                : base(importToExistingDocument, useAlternateImportHandling)
        {
            mStruWalkerControl = struWalkerControl;
        }

        /// <summary>
        /// BaseImport's model hook. It returns the IFC-based model that ReadXMLFile filled, or null
        /// when the XML root check fails. Exceptions raised during the read are not caught here: an
        /// unreadable IFC model, a malformed XML file, or a bad boolean or number.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            return ReadXMLFile();
        }

        

        /// <summary>
        /// Starts the inherited worker with whatever mXMLFilePath already holds. Only the other
        /// overload sets that field.
        /// </summary>
        public void AsynchronousReadFiles()
        {
            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// The path is stored before RunWorkerAsync is called, so the read that the worker starts
        /// sees the new path.
        /// </summary>
        public void AsynchronousReadFiles(string xmlFilePath)
        {
            mXMLFilePath = xmlFilePath;
            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Runs a nested IfcImport on the IFC file and blocks until that import's worker completes.
        /// This lets ReadXMLFile use mIfcModel right after the call returns. A Win32Exception is
        /// caught and ignored, which leaves mIfcModel unset; ReadXMLFile then reports this as an
        /// IFC model that could not be read. Other exceptions propagate to the caller.
        /// </summary>
        private void ReadIFCFile(string ifcFilePath)
        {
            try
            {
                // Passes this import's own flag, so the nested import uses the same document mode.
                IfcImport ifcImport = new IfcImport(ifcFilePath, mImportToExistingDocument);
                bool completed = false;
                // Registered first. Handlers on an event run in the order they were added, so
                // mIfcModel is assigned before the lambda on the next line marks completion and
                // ends the wait loop.
                ifcImport.BackgroundWorker.RunWorkerCompleted += IFCBackgroundWorker_RunWorkerCompleted;
                ifcImport.BackgroundWorker.RunWorkerCompleted += (sender, e) => completed = true;
                ifcImport.AsynchronousRead();
                // The loop polls every 10 ms and pumps the message queue until RunWorkerCompleted
                // has run: raised through the thread pool when this method runs on a worker, it
                // may still be running after the worker is no longer busy.
                while(!completed)
                {
                    System.Threading.Thread.Sleep(10);
                    System.Windows.Forms.Application.DoEvents();
                }
            }
            catch(System.ComponentModel.Win32Exception)
            {

            }
        }

        /// <summary>
        /// Takes the first model of the nested import's document as mIfcModel. Error text, a
        /// missing document or an empty model list leave mIfcModel untouched, and the caller then
        /// throws. Any further models in the document are not used.
        /// </summary>
        private void IFCBackgroundWorker_RunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
        {
            // The as cast yields null for a Result of any other type, which is handled the same as
            // no result.
            ImportResult result = e.Result as ImportResult;
            if (result != null)
            {
                if (!string.IsNullOrEmpty(result.ErrorMessage) || result.Document == null)
                {
                    return;
                }

                StruWalkerDocument doc = result.Document;



                if (doc.Models.Count > 0)
                {
                    mIfcModel = doc.Models[0];

                }
            }
        }

        /// <summary>
        /// Drives the whole import and returns the filled IFC model. Progress is reported at 5 and
        /// 45, at 50 and then once per batch of members, and finally at 89 and 98. It throws
        /// InvalidDataException when no IFC model was obtained. XElement.Load throws for a missing
        /// or malformed XML file before any of this runs.
        /// </summary>
        private StruWalkerModel ReadXMLFile()
        {
            XElement root = XElement.Load(mXMLFilePath);
            if (root != null)
            {
                // Defaults used when MetaData lacks the element: folder names relative to the XML
                // file's folder, and the XML file's name without extension as the project name.
                string drawingRoot = "Drawings";
                string cncDirectory = "CNC";
                string projectName = Path.GetFileNameWithoutExtension(mXMLFilePath);

                // Only the first MetaData element anywhere in the tree is read. Without one,
                // ReadIFCFile is never called, mIfcModel stays null and the check below throws.
                XElement metaDataElement = root.Descendants("MetaData").FirstOrDefault();
                if (metaDataElement != null)
                {
                    XElement drawingElement = metaDataElement.Element("DrawingDirectory");
                    drawingRoot = drawingElement != null ? drawingElement.Value : drawingRoot;

                    XElement cncElement = metaDataElement.Element("CNCDirectory");
                    cncDirectory = cncElement != null ? cncElement.Value : cncDirectory;

                    XElement jobElement = metaDataElement.Element("Job");
                    projectName = jobElement != null ? jobElement.Value : projectName;

                    mBackgroundWorker.ReportProgress(5, StruCadSystemStrings.ExtractingGeometryCaption);

                    XElement ifcFileNameElement = metaDataElement.Element("IFCFileName");
                    // With IFCFileName, the name is taken relative to the XML file's folder.
                    // Otherwise the XML path's extension becomes .ifc and every occurrence of
                    // SDS2DataTransfer in the whole path becomes SDS2IFC; for example,
                    // Job7_SDS2DataTransfer.xml gives Job7_SDS2IFC.ifc.
                    string ifcFileName = ifcFileNameElement != null ? Path.Combine(Path.GetDirectoryName(mXMLFilePath), ifcFileNameElement.Value) : Path.ChangeExtension(mXMLFilePath, ".ifc").Replace("SDS2DataTransfer", "SDS2IFC");
                    // Blocks until the nested import finishes. mIfcModel is set only through that
                    // import's completion handler.
                    ReadIFCFile(ifcFileName);
                }

                if (mIfcModel == null)
                {
                    throw new InvalidDataException(string.Format("The IFC model of {0} could not be read.", Path.GetFileName(mXMLFilePath)));
                }

                // Source and name are set on the IFC model itself, because that same object is the
                // model returned. The name comes from Job, or from the file name when Job is
                // absent.
                mIfcModel.Source = StruWalkerModel.ModelSource.SDSTwo;
                mIfcModel.Name = projectName;

                // Runs before any member is processed, so the SDS2 keys already have definitions
                // with their value types when SetAttribute first writes them.
                CreateAttributeDefinitions(mIfcModel);

                mBackgroundWorker.ReportProgress(45, StruCadSystemStrings.ProcessingAttributesCaption);
                #region Map members to existing bodies/assemblies

                // Attribute definitions created by the IFC import. Entities take their piecemark
                // from Material_Piecemark and assemblies take theirs from Name, which is why the
                // two loops below read different definitions.
                AttributeDefinition guidDefinition = mIfcModel.GetAttributeDefinitionByName("GlobalId");
                AttributeDefinition nameDefinition = mIfcModel.GetAttributeDefinitionByName("Name");
                AttributeDefinition piecemarkDefinition = mIfcModel.GetAttributeDefinitionByName("Material_Piecemark"); //SDS2 IFC Exports the Piecemark in the Material_Piecemark attribute

                foreach (Entity entity in mIfcModel.Entities)
                {
                    string guidString = null;
                    // An entity without a GlobalId value is not put in the GUID map, so no XML
                    // submaterial, bolt or weld can reach it.
                    if (entity.Attributes.TryGetValue(guidDefinition, out guidString))
                    {
                        mGuidEntityMap[guidString] = entity;
                    }
                        
                    string piecemark = null;
                    // Entities that share a mark are collected in one set; the HashSet ignores an
                    // entity that is added twice.
                    if(entity.Attributes.TryGetValue(piecemarkDefinition, out piecemark))
                    {
                        if(!mPiecemarkEntityMap.ContainsKey(piecemark))
                        {
                            mPiecemarkEntityMap[piecemark] = new HashSet<Entity>();

                        }

                        mPiecemarkEntityMap[piecemark].Add(entity);

                    }

                }

                foreach (Assembly assembly in mIfcModel.Assemblies)
                {
                    string guidString = null;

                    if (assembly.Attributes.TryGetValue(guidDefinition, out guidString))
                    {
                        mGuidAssemblyMap[guidString] = assembly;
                    }

                    string piecemark = null;
                    // The IFC Name value of each assembly serves as its piecemark key in the
                    // assembly map.
                    if (assembly.Attributes.TryGetValue(nameDefinition, out piecemark))
                    {
                        if (!mPiecemarkAssemblyMap.ContainsKey(piecemark))
                        {
                            mPiecemarkAssemblyMap[piecemark] = new HashSet<Assembly>();
                        }

                        mPiecemarkAssemblyMap[piecemark].Add(assembly);

                    }
                    
                }
                #endregion

                // Mapping of the existing IFC objects is complete. Every step below reads these
                // maps, and ProcessMembers extends the assembly maps as it creates new assemblies.
                mBackgroundWorker.ReportProgress(50, StruCadSystemStrings.ProcessingAttributesCaption);

                // Path.Combine returns its second part unchanged when that part is rooted, so an
                // absolute DrawingDirectory or CNCDirectory from MetaData is used as given.
                string drawingDirectory = Path.Combine(Path.GetDirectoryName(mXMLFilePath), drawingRoot);
                string camDirectory = Path.Combine(Path.GetDirectoryName(mXMLFilePath), cncDirectory);
                

					// User Properties Mapping Screen, shown on the control's thread, as this runs on the import's worker
					mStruWalkerControl.Invoke(new Action(() =>
					{
						using(SDS2UserPropertiesImportForm importForm = new SDS2UserPropertiesImportForm())
						{
								// Groups that have their own readers. Other is not in this list,
								// so its children also appear as rows in the mapping dialog.
								List<XName> standardGroups = new List<XName>()
										{
												XName.Get("Engineer"),
												XName.Get("Detailer"),
												XName.Get("Fabricator"),
												XName.Get("Erector"),
												XName.Get("Tasks")
										};

								HashSet<XName> usedGroups = new HashSet<XName>();

								// Collects the names of all descendant elements of every
								// non-standard group across all members, at any depth and not only
								// direct children. The HashSet keeps one dialog row per name, even
								// when many members carry it.
								foreach(XElement memberPropertiesElement in root.Descendants("MemberProperties"))
								{
										foreach(XElement userDefinedElement in memberPropertiesElement.Elements())
										{
												if(!standardGroups.Contains(userDefinedElement.Name))
												foreach(XElement descendant in userDefinedElement.Descendants())
												{
														usedGroups.Add(descendant.Name);
												}
										}
								}

								foreach(XName usedGroup in usedGroups)
								{
										// The columns are XML name, attribute name and type
										// caption; each row starts with the name repeated and the
										// string caption. After OK, columns 1 and 2 are read back
										// as the user left them.
										importForm.UltraDataSource1.Rows.Add(new object[] { usedGroup.ToString(), usedGroup.ToString(), StruCadSystemStrings.StringCaption });
								}
								// ShowDialog is modal, and Control.Invoke waits for its delegate
								// to finish, so the import thread waits here until the dialog
								// closes.
								DialogResult diaResult = importForm.ShowDialog();

								if (diaResult == DialogResult.OK)
								{
									foreach(Infragistics.Win.UltraWinDataSource.UltraDataRow row in importForm.UltraDataSource1.Rows)
									{
										// mDataTypes maps the type caption chosen in the row to
										// the System.Type used for the definition and for the
										// later conversion.
										System.Type type = importForm.mDataTypes[row[2].ToString()];
									
										string newName = row[1].ToString();

										string oldName = row[0].ToString();

										Tuple<string, System.Type> tuple = Tuple.Create(newName,type);
										// Keyed by the XML name, which is how
										// ProcessUserDefinedProperties looks entries up for each
										// member.
										mUserProperties.Add(oldName,tuple);

										// Defines the attribute under the new name and the chosen
										// type before any member writes a value to it.
										mIfcModel.AddAttributeDefinition(row[1].ToString(),importForm.mDataTypes[row[2].ToString()]);
									}
								}
								else if(diaResult == DialogResult.Cancel)
								{
										// Cancel skips user-defined groups for all members. No
										// mappings or definitions are created, because that only
										// happens on the OK path.
										mLoadUserProperties = false;
								}

						}
					}));

                    // Members nested inside a GroupMember are left out here and are only linked by
                    // ProcessGroupMembers. That call runs afterwards, so the assemblies and
                    // ManufacturingGUID values it searches for already exist.
                    ProcessMembers(root.Descendants("Member").Where(member => !member.Ancestors("GroupMember").Any()));
                    ProcessGroupMembers(root.Descendants("GroupMember"));

                    // The XML's Drawing elements are only read when the drawing folder exists. The
                    // sheet maps must be filled by ProcessDrawings before AttachDrawings reads
                    // them.
                    if (Directory.Exists(drawingDirectory))
                    {
                        ProcessDrawings(root.Descendants(DrawingAttributeKey), GetCommonDrawingFileExtension(drawingDirectory));
                        AttachDrawings(drawingDirectory, mIfcModel);
                    }

                    mBackgroundWorker.ReportProgress(89, StruCadSystemStrings.AttachingDrawingsCaption);

                    // CNC files are attached only when the folder exists, after drawings, with
                    // every member's assembly already filed by piecemark.
                    if (Directory.Exists(camDirectory))
                    {
                        AttachCamFiles(camDirectory, mIfcModel);
                    }

                    mBackgroundWorker.ReportProgress(98, StruCadSystemStrings.AttachingCamFilesCaption);

                    return mIfcModel;

            }
            return null;
        }

        /// <summary>
        /// Adds the SDS2 attribute definitions, each with its value type, at position 3. Every call
        /// uses that same position, so each new definition lands ahead of the ones added before it,
        /// and the final order is the reverse of the calls: Piecemark, Advanced BOM, IFC GUID and
        /// so on, with CamFile last. To move an attribute in that order, move its call and allow
        /// for the reversal. Weight, area and length keys use unit types; the processing methods
        /// convert XML inches and pounds before storing values under them.
        /// </summary>
        private void CreateAttributeDefinitions(StruWalkerModel sdsTwoModel)
        {
            #region Populating Assembly Attribute Definitions
            sdsTwoModel.InsertAttributeDefinition(3, CamFileAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DrawingAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MainDrawingAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DrawingNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, GrooveAttributeKey, typeof(float), false);
            sdsTwoModel.InsertAttributeDefinition(3, AllAroundAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, FieldAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, TypeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, QuantityAttributeKey, typeof(int), false);
            sdsTwoModel.InsertAttributeDefinition(3, IFCTaskNameFiveAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IFCTaskNameFourAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IFCTaskNameThreeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IFCTaskNameTwoAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IFCTaskNameOneAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorLongitudeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorLatitudeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorCityAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorOrderAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorSequencesAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorAvailableAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorNonSteelSupportedAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectionWeldedAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectionBoltedAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectorMemberPlacedAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReasonRejectedAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RejectedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RejectedByErectorAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReceivedFromGalvAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, GalvanisedDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, SentToGalvAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, StationNameAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, StationCodeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, CostCodePriceAttributeKey, typeof(double), false);
            sdsTwoModel.InsertAttributeDefinition(3, CostCodeDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, CostCodeReferenceAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, BarcodeIdAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, InstanceStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, NestStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, NestNameAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, NestIdAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DateReceivedAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, DateDueAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, VendorAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, PONumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, StockStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, HeatCertNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, PackageNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, BatchNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, LoadStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, LoadNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, LotNameAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ShopSequenceAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedDateThreeAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedByThreeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedDateTwoAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedByTwoAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedDateOneAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionCheckedByOneAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, SpecialCutWeldAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, BeamPentAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, AessAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, PaintedAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, FireproofedAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailFinalCheckDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailFinalCheckByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, BackCheckedDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, BackCheckedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailCheckedDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailCheckedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailedDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ModelCheckDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ModelCheckedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, InputDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, InputByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReApprovalDepartmentAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReApprovalDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReApprovalByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ApprovalDepartmentAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, EngCommentAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ApprovedByDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ApprovedByAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedMemberReadyAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedSpecialCommentsAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedSpecialAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedBothConnsAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedRightCommentsAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedRightConnAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedLeftCommentsAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedLeftConnAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedLengthAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedGradeAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifiedSectionSizeAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, SketchGeneralAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, SketchRightAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, SketchLeftAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, TieForcesRightAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyRightConnConfigAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyRightLoadAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyRightConnMaterialAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, TieForcesLeftAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyLeftConnConfigAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyLeftLoadAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyLeftConnMaterialAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, CommentThreeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, CommentTwoAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, CommentOneAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, EngineerVerifyAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyCamberAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyMemberAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyLengthAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifyGradeAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, VerifySectionSizeAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, MaterialTypeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, FinishAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, GradeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MainAttributeKey, typeof(bool), false);
            sdsTwoModel.InsertAttributeDefinition(3, RouteFourDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RouteThreeDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RouteTwoDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RouteOneDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ErectedAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReceivedOnJobSiteAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ActualShipDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ProjectedShippedDateAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, FabricationCompleteAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReleasedForFabricationAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ProjectedFabricationCompleteAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ApprovalStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReceivedFromApprovalAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, SubmittedForApprovalAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, ReasonForHoldAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DateHeldAttributeKey, typeof(DateTime), false);
            sdsTwoModel.InsertAttributeDefinition(3, HoldStatusAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MemberCategoryAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MemberDescriptionAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IsExistingAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, RevisionLevelAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, ZoneAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, SequenceAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, DateModelCompletedAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MemberTypeAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, MemberNumberAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, WeightAttributeKey, typeof(Mass), false);
            sdsTwoModel.InsertAttributeDefinition(3, SurfaceAreaAttributeKey, typeof(Area), false);
            sdsTwoModel.InsertAttributeDefinition(3, GripLengthAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, DiameterAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, SizeAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, ThicknessAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, WidthAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, LengthAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, DetailLengthAttributeKey, typeof(Length), false);
            sdsTwoModel.InsertAttributeDefinition(3, ManufacturingGUIDAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, IfcGUIDAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, PrelimMarkAttributeKey, typeof(string), false);
            sdsTwoModel.InsertAttributeDefinition(3, PiecemarkAttributeKey, typeof(string), false);

            #endregion
        }

        /// <summary>
        /// For each Drawing element: if it is itself a detail or gather sheet, it is recorded under
        /// its own name; otherwise the first sheet it is included on is recorded with this
        /// drawing's name. In both cases the drawing's bill of materials is then applied to
        /// matching bodies. Sheet recording and BOM updates are independent, so the order of
        /// Drawing elements only affects which sheet wins in the nested-drawing map.
        /// </summary>
        private void ProcessDrawings( IEnumerable<XElement> drawings, string extension)
        {
            foreach (XElement drawingElement in drawings)
            {
                // Starts as null so that the first CheckForDetailOrGatherSheet call sets it to
                // this drawing's own name. The second call keeps that value and files it under the
                // referenced sheet.
                string parentName = null;
                bool directlyUnderDetailSheet = CheckForDetailOrGatherSheet(drawingElement, ref parentName);

                if (!directlyUnderDetailSheet)
                {
                    XElement includedOnDrawingNameElement = drawingElement.Element("IncludedOnDrawing");
                    if (includedOnDrawingNameElement != null)
                    {
                        // Only the first DrawingReference found is examined, because the loop
                        // below breaks after one pass. Example: drawing B12, included on DS3 whose
                        // DrawingType is Detail Sheet, adds B12 to the DS3 set and maps B12 to
                        // DS3.
                        IEnumerable<XElement> includedOnDrawingElements = includedOnDrawingNameElement.Descendants("DrawingReference");
                        if (includedOnDrawingElements.Count() > 0)
                        {
                            foreach (XElement drawingRef in includedOnDrawingElements)
                            {
                                CheckForDetailOrGatherSheet(drawingRef, ref parentName);
                                break;

                            }

                        }
                    }
                }

                // Runs for every Drawing, whether or not it was recorded as a sheet.
                ProcessDrawingBOM(drawingElement);

            }
        }

        /// <summary>
        /// Returns true when the element's DrawingType is exactly Detail Sheet or Gather Sheet. In
        /// that case it records parentName in the matching sheet map under the element's Name, and
        /// maps parentName to that name if no sheet was recorded for it yet. A null parentName is
        /// first replaced by the element's own name, so a sheet processed on its own maps to
        /// itself. Any other type, or no DrawingType, returns false and records nothing, although
        /// parentName may already have been filled. A missing Name counts as the empty string.
        /// </summary>
        private bool CheckForDetailOrGatherSheet(XElement drawing, ref string parentName)
        {
            XElement nameElement = drawing.Element("Name");
                string drawingName = nameElement != null ? nameElement.Value : string.Empty;

                if (parentName == null)
                {
                    parentName = drawingName;
                }


                nameElement = drawing.Element("DrawingType");
                if (nameElement != null)
                {
                    // The comparisons are exact and case-sensitive; any other DrawingType text
                    // falls through to false.
                    if (nameElement.Value == "Detail Sheet" || nameElement.Value == "Gather Sheet")
                    {
                        if (nameElement.Value == "Detail Sheet")
                        {
                            if(!mPiecemarkDetailSheetMap.ContainsKey(drawingName))
                            {
                                mPiecemarkDetailSheetMap[drawingName] = new HashSet<string>();

                            }

                            mPiecemarkDetailSheetMap[drawingName].Add(parentName);

                        }
                        else if (nameElement.Value == "Gather Sheet")
                        {
                            if (!mPiecemarkGatherSheetMap.ContainsKey(drawingName))
                            {
                                mPiecemarkGatherSheetMap[drawingName] = new HashSet<string>();

                            }

                            mPiecemarkGatherSheetMap[drawingName].Add(parentName);
                        }

                        // The first sheet recorded for a drawing wins; a drawing placed on several
                        // sheets keeps only that first one here, while it still appears in every
                        // sheet's set.
                        if(!mNestedDrawingMap.ContainsKey(parentName))
                        {
                            mNestedDrawingMap.Add(parentName, drawingName);
                        }

                        return true;
                    }
                }

                return false;
        }
        /// <summary>
        /// Applies a drawing's bill of materials to the bodies of the assemblies whose piecemark
        /// equals the drawing's Name. Each line with CreatedByModelMark is matched against bodies
        /// whose Piecemark equals that model mark, falling back to MinorMark when none match. For
        /// matched bodies, Description, Piecemark, Grade, Length and Weight are replaced only when
        /// the body already has the attribute and the value differs. Quantity is set whenever
        /// UnitQuantity parses. Drawings with no matching assembly or no BillOfMaterial change
        /// nothing.
        /// </summary>
        private void ProcessDrawingBOM(XElement drawing)
        {

            XElement nameElement = drawing.Element("Name");
            if (nameElement != null)
            {
                string name = nameElement.Value;

                if (mPiecemarkAssemblyMap.ContainsKey(name))
                {
                    XElement billOfMaterialElement = drawing.Element("BillOfMaterial");
                    if (billOfMaterialElement != null)
                    {
                        HashSet<Assembly> assemblies = mPiecemarkAssemblyMap[name];

                        List<string> modelMarks = billOfMaterialElement.Elements("BillLine").Where(line => line.Element("CreatedByModelMark") != null).Select(line => line.Element("CreatedByModelMark").Value).ToList();
                        Console.WriteLine(modelMarks);

                        foreach (XElement element in billOfMaterialElement.Elements("BillLine"))
                        {
                            XElement modelMarkElement = element.Element("CreatedByModelMark");
                            if (modelMarkElement != null)
                            {
                                string modelMark = modelMarkElement.Value;

                                XElement modelPiecemarkElement = element.Element(DescriptionAttributeKey);
                                string description = modelPiecemarkElement != null ? modelPiecemarkElement.Value : null;

                                XElement unitWeightElement = element.Element("UnitWeight");
                                string unitWeight = unitWeightElement != null ? unitWeightElement.Value : null;

                                XElement unitQuantityElement = element.Element("UnitQuantity");
                                string unitQuantity = unitQuantityElement != null ? unitQuantityElement.Value : null;

                                XElement minorMarkElement = element.Element("MinorMark");
                                string minorMark = minorMarkElement != null ? minorMarkElement.Value : null;

                                XElement gradeElement = element.Element(GradeAttributeKey);
                                string grade = gradeElement != null ? gradeElement.Value : null;

                                XElement lengthElement = element.Element(LengthAttributeKey);
                                string lengthString = lengthElement != null ? lengthElement.Value : null;



                                // Each line is applied to every assembly filed under the drawing
                                // name, including both IFC assemblies and newly created ones that
                                // share it.
                                foreach (Assembly assembly in assemblies)
                                {
                                    ReadOnlyCollection<Entity> bodies = assembly.Entities;

                                    string piecemark = null;
                                    // Matching uses the Piecemark attribute that
                                    // ProcessSubMaterials wrote; an entity without that attribute
                                    // never matches.
                                    Func<Entity, bool> piecemarkEntityFilter = (entity) => entity.GetAttribute(PiecemarkAttributeKey, out piecemark) && piecemark == modelMark;
                                    IEnumerable<Entity> matchingbodies = bodies.Where(piecemarkEntityFilter);

                                    // A match rewrites the body's Piecemark to the minor mark, so
                                    // a later line with the same model mark finds that body only
                                    // through its own minor-mark fallback. Example: a body marked
                                    // m40 meets a line with model mark m40 and minor mark p2 and
                                    // becomes p2. A second m40 line then finds no m40 body, and
                                    // finds this one again only if its minor mark is also p2.
                                    if (!matchingbodies.Any())
                                    {
                                        ReadOnlyCollection<Entity> entities = assembly.Entities;

                                        Func<Entity, bool> minorPieceMarkEntityFilter = (entity) => entity.GetAttribute(PiecemarkAttributeKey, out piecemark) && piecemark == minorMark;
                                        matchingbodies = entities.Where(minorPieceMarkEntityFilter);

                                    }
                                    foreach (Entity body in matchingbodies)
                                    {
                                        string attributeValue = null;
                                        // A value missing from the line is null, and the ??
                                        // fallback keeps the body's own value in that case.
                                        if (body.GetAttribute(DescriptionAttributeKey, out attributeValue) && attributeValue != description)
                                        {
                                            body.SetAttribute(DescriptionAttributeKey, description ?? attributeValue);
                                        }
                                        if (body.GetAttribute(PiecemarkAttributeKey, out attributeValue) && attributeValue != minorMark)
                                        {
                                            body.SetAttribute(PiecemarkAttributeKey, minorMark ?? attributeValue);
                                        }
                                        if (body.GetAttribute(GradeAttributeKey, out attributeValue) && attributeValue != grade)
                                        {
                                            body.SetAttribute(GradeAttributeKey, grade ?? attributeValue);
                                        }
                                        // BOM length text is in inches and is converted to
                                        // millimetres: 120 becomes 3048. Missing or empty text
                                        // gives 0, which the check below treats as keeping the
                                        // body's length. Non-numeric text throws FormatException.
                                        Length length = (Length)(string.IsNullOrEmpty(lengthString) ? 0d : Convert.ToDouble(lengthString, CultureInfo.InvariantCulture) * 25.4);

                                        if (body.GetAttribute(LengthAttributeKey, out Length bodyLength) && (double)bodyLength != (double)length)
                                        {
                                            // A zero BOM length never overwrites; any other
                                            // differing value replaces the body's length.
                                            body.SetAttribute(LengthAttributeKey, (double)length != (double)default(Length) ? length : bodyLength);
                                        }

                                        // Parsed by Mass.Parse without a units provider. A zero
                                        // result keeps the body's weight, following the same rule
                                        // as the length above.
                                        Mass weight = Mass.Parse(unitWeight, (IUnitsProvider)null);

                                        if (body.GetAttribute(WeightAttributeKey, out Mass bodyWeight) && (double)bodyWeight != (double)weight)
                                        {
                                            body.SetAttribute(WeightAttributeKey, (double)weight != (double)default(Mass) ? weight : bodyWeight);
                                        }

                                        // Invariant integer parse. Text such as 2.0, or an absent
                                        // element, leaves Quantity unchanged.
                                        if (int.TryParse(unitQuantity, NumberStyles.Integer, CultureInfo.InvariantCulture, out int quantity))
                                        {
                                            body.SetAttribute(QuantityAttributeKey, quantity);
                                        }


                                    }


                                }
                            }
                        }
                    }
                }
            }
        }

            /// <summary>
            /// Turns each top-level Member element into an assembly carrying its SDS2 attributes.
            /// The IFC assembly with the same GlobalId is reused; otherwise a new assembly is added
            /// to the model and filed under its piecemark. Its status, property groups,
            /// submaterials, bolts and welds are then processed against that assembly. members is
            /// enumerated twice, once by Count and once by foreach, so the lazy query passed from
            /// ReadXMLFile runs twice.
            /// </summary>
            private void ProcessMembers(IEnumerable<XElement> members)
            {
                int progressCount = 0;
                int reportProgress = 50;
                // Progress rises by one per interval, starting at 50. Example: 95 members give an
                // interval of 4 and 23 reports, from 50 to 72. At most 29 reports can happen (for
                // example 29 members at interval 1, or 59 at interval 2), so the value stays at or
                // below 78 before ReadXMLFile reports 89.
                int progressInterval = (members.Count() / 30) + 1;//+1 to ensure that the interval is never zero


                foreach (XElement member in members)
                {

                    XElement ifcGuidElement = member.Element("IfcGUID");
                    // A missing IfcGUID becomes the empty string, which finds an assembly only if
                    // an IFC assembly had an empty GlobalId.
                    string ifcGUID = ifcGuidElement != null ? ifcGuidElement.Value : string.Empty;

                   XElement pieceMarkElement = member.Element(PiecemarkAttributeKey);
                    string pieceMark = pieceMarkElement != null ? pieceMarkElement.Value : string.Empty;

                    Assembly memberAssembly = null;
                    // A reused IFC assembly stays filed under its IFC Name in the piecemark map;
                    // it is not filed again under this XML piecemark.
                    if (mGuidAssemblyMap.ContainsKey(ifcGUID))
                    {
                        memberAssembly = mGuidAssemblyMap[ifcGUID];
                    }
                    else
                    {
                        memberAssembly = new Assembly(mIfcModel);
                        mIfcModel.AddAssembly(memberAssembly);

                        if (!mPiecemarkAssemblyMap.ContainsKey(pieceMark))
                        {
                            mPiecemarkAssemblyMap[pieceMark] = new HashSet<Assembly>();

                        }

                        // Filing new assemblies lets the BOM, drawing and CNC steps find them by
                        // the XML piecemark. A member without a piecemark is filed under the empty
                        // string.
                        mPiecemarkAssemblyMap[pieceMark].Add(memberAssembly);
                    }

                    memberAssembly.SetAttribute(IfcGUIDAttributeKey, ifcGUID);
                    memberAssembly.SetAttribute(PiecemarkAttributeKey, pieceMark);


                    XElement manufacturingGuidElement = member.Element("ManufacturingGUID");
                    string manufacturingGUID = manufacturingGuidElement != null ? manufacturingGuidElement.Value : string.Empty;
                    memberAssembly.SetAttribute(ManufacturingGUIDAttributeKey, manufacturingGUID);

                    XElement actualLengthElement = member.Element("ActualLength");
                    string actualLengthString = actualLengthElement != null ? actualLengthElement.Value : string.Empty;
                    // ActualLength is in inches, is converted to millimetres, and is stored under
                    // the Length key. Empty text gives 0, and non-numeric text throws
                    // FormatException.
                    Length actualLength = (Length)(string.IsNullOrEmpty(actualLengthString) ? 0d : Convert.ToDouble(actualLengthString, CultureInfo.InvariantCulture) * 25.4);
                    memberAssembly.SetAttribute(LengthAttributeKey, actualLength);

                XElement detailLengthElement = member.Element("DetailLength");
                string detailLengthString = detailLengthElement != null ? detailLengthElement.Value : string.Empty;
                Length detailLength = (Length)(string.IsNullOrEmpty(detailLengthString) ? 0d : Convert.ToDouble(detailLengthString, CultureInfo.InvariantCulture) * 25.4);
                // Detail Length is kept on the assembly because ProcessSubMaterials falls back to
                // it for a main piece that has no length of its own.
                memberAssembly.SetAttribute(DetailLengthAttributeKey, detailLength);

                XElement memberNumberElement = member.Element("MemberNumber");
                string memberNumber = memberNumberElement != null ? memberNumberElement.Value : string.Empty;
                memberAssembly.SetAttribute(MemberNumberAttributeKey, memberNumber);

                XElement memberTypeElement = member.Element("MemberType");
                string memberType = memberTypeElement != null ? memberTypeElement.Value : string.Empty;
                memberAssembly.SetAttribute(MemberTypeAttributeKey, memberType);

                XElement descriptionElement = member.Element(DescriptionAttributeKey);
                string description = descriptionElement != null ? descriptionElement.Value : string.Empty;
                memberAssembly.SetAttribute(DescriptionAttributeKey, description);

                XElement sequenceElement = member.Element(SequenceAttributeKey);
                    string sequence = sequenceElement != null ? sequenceElement.Value : string.Empty;
                    // Sequence and Zone must be set before ProcessSubMaterials runs, because it
                    // copies both values onto each body of the assembly.
                    memberAssembly.SetAttribute(SequenceAttributeKey, sequence);

                    XElement zoneElement = member.Element(ZoneAttributeKey);
                    string zone = zoneElement != null ? zoneElement.Value : string.Empty;
                    memberAssembly.SetAttribute(ZoneAttributeKey, zone);


                    ProcessMemberStatus(member.Element("MemberStatus"), memberAssembly);
                    ProcessMemberProperties(member.Element("MemberProperties"), memberAssembly);
                    // Descendants finds submaterials, bolts and welds at any depth under the
                    // member. The assembly and the member element are passed so that bodies can
                    // inherit the member's values.
                    ProcessSubMaterials(member.Descendants("Submaterial"), memberAssembly,member);
                    // Bolts and welds only get attributes; unlike submaterials, they are not added
                    // to this assembly's entities.
                    ProcessBolts(member.Descendants("Bolt"));
                    ProcessWelds(member.Descendants("Weld"));

                    // Counts processed members only to pace progress reports; it has no effect on
                    // the data.
                    progressCount++;
                    if (progressCount % progressInterval == 0)
                    {
                        mBackgroundWorker.ReportProgress(reportProgress++, StruCadSystemStrings.ProcessingAttributesCaption);

                    }

                }
            }

            #region Member Properties

            /// <summary>
            /// Runs the fixed groups through their own readers. Then, unless the mapping dialog was
            /// cancelled, every child group not in the standard list goes through the user mapping.
            /// Other is not in that list, so its children pass through both ProcessOtherProperties
            /// and ProcessUserDefinedProperties. A member without MemberProperties is left with no
            /// property attributes at all.
            /// </summary>
            private void ProcessMemberProperties(XElement propertiesElement, Assembly memberAssembly)
            {
                if (propertiesElement != null)
                {
                    ProcessEngineerProperties(propertiesElement.Element("Engineer"), memberAssembly);
                    ProcessDetailerProperties(propertiesElement.Element("Detailer"), memberAssembly);
                    ProcessFabricatorProperties(propertiesElement.Element("Fabricator"), memberAssembly);
                    ProcessErectorProperties(propertiesElement.Element("Erector"), memberAssembly);
                    ProcessTasksProperties(propertiesElement.Element("Tasks"), memberAssembly);
                    ProcessOtherProperties(propertiesElement.Element("Other"), memberAssembly);

                        if(mLoadUserProperties)
						{
							List<XName> standardGroups = new List<XName>()
								{
										XName.Get("Engineer"),
										XName.Get("Detailer"),
										XName.Get("Fabricator"),
										XName.Get("Erector"),
										XName.Get("Tasks")
								};

							foreach(XElement userDefinedElement in propertiesElement.Elements())
							{
									if(!standardGroups.Contains(userDefinedElement.Name))
									ProcessUserDefinedProperties(userDefinedElement,memberAssembly);
							}
						}
                }
            }

            /// <summary>
            /// Reads the Engineer group. Flags default to false and texts to empty when their
            /// element is missing. A date is written only when it is present and parses with
            /// DateTime.TryParse in the current culture, so a missing date leaves the attribute
            /// unset rather than storing a minimum value. bool.Parse accepts true or false in any
            /// letter case with surrounding whitespace and throws FormatException for any other
            /// text, which propagates out of ReadXMLFile.
            /// </summary>
            private void ProcessEngineerProperties(XElement engineerElement, Assembly memberAssembly)
            {
                if (engineerElement == null)
                {
                    return;
                }
                

                XElement requestVerifySectionSizeElement = engineerElement.Element("RequestVerifySectionSize");
                bool requestVerifySectionSize = requestVerifySectionSizeElement != null ? bool.Parse(requestVerifySectionSizeElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifySectionSizeAttributeKey, requestVerifySectionSize);

                XElement requestVerifyGradeElement = engineerElement.Element("RequestVerifyGrade");
                bool requestVerifyGrade = requestVerifyGradeElement != null ? bool.Parse(requestVerifyGradeElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyGradeAttributeKey, requestVerifyGrade);

                XElement requestVerifyLengthElement = engineerElement.Element("RequestVerifyLength");
                bool requestVerifyLength = requestVerifyLengthElement != null ? bool.Parse(requestVerifyLengthElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyLengthAttributeKey, requestVerifyLength);

                XElement requestVerifyMemberElement = engineerElement.Element("RequestVerifyMemberPosition");
                bool requestVerifyMember = requestVerifyMemberElement != null ? bool.Parse(requestVerifyMemberElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyMemberAttributeKey, requestVerifyMember);

                XElement requestVerifyCamberElement = engineerElement.Element("RequestVerifyCamber");
                bool requestVerifyCamber = requestVerifyCamberElement != null ? bool.Parse(requestVerifyCamberElement.Value) : false;
                memberAssembly.SetAttribute(VerifyCamberAttributeKey, requestVerifyCamber);

                XElement requestVerifyEngineerElement = engineerElement.Element("RequestEngineerVerify");
                bool requestVerifyEngineer = requestVerifyEngineerElement != null ? bool.Parse(requestVerifyEngineerElement.Value) : false;
                memberAssembly.SetAttribute(EngineerVerifyAttributeKey, requestVerifyEngineer);

                XElement customComment1Element = engineerElement.Element("UserComment1");
                string customComment1 = customComment1Element != null ? customComment1Element.Value : string.Empty;
                memberAssembly.SetAttribute<string>(CommentOneAttributeKey, customComment1);

                XElement customComment2Element = engineerElement.Element("UserComment2");
                string customComment2 = customComment2Element != null ? customComment2Element.Value : string.Empty;
                memberAssembly.SetAttribute<string>(CommentTwoAttributeKey, customComment2);

                XElement customComment3Element = engineerElement.Element("UserComment3");
                string customComment3 = customComment3Element != null ? customComment3Element.Value : string.Empty;
                memberAssembly.SetAttribute<string>(CommentThreeAttributeKey, customComment3);

                XElement requestVerifyLeftMaterialElement = engineerElement.Element("RequestVerifyLeftConnMaterial");
                bool requestVerifyLeftMaterial = requestVerifyLeftMaterialElement != null ? bool.Parse(requestVerifyLeftMaterialElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyLeftConnMaterialAttributeKey, requestVerifyLeftMaterial);

                XElement requestVerifyLeftLoadElement = engineerElement.Element("RequestVerifyLeftLoad");
                bool requestVerifyLeftLoad = requestVerifyLeftLoadElement != null ? bool.Parse(requestVerifyLeftLoadElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyLeftLoadAttributeKey, requestVerifyLeftLoad);

                XElement requestVerifyLeftConfigElement = engineerElement.Element("RequestVerifyLeftConnConfig");
                bool requestVerifyLeftConfig = requestVerifyLeftConfigElement != null ? bool.Parse(requestVerifyLeftConfigElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyLeftConnConfigAttributeKey, requestVerifyLeftConfig);

                XElement requestVerifyLeftTieElement = engineerElement.Element("TieForcesLeft");
                bool requestVerifyLeftTie = requestVerifyLeftTieElement != null ? bool.Parse(requestVerifyLeftTieElement.Value) : false;
                memberAssembly.SetAttribute<bool>(TieForcesLeftAttributeKey, requestVerifyLeftTie);

                XElement requestVerifyRightMaterialElement = engineerElement.Element("RequestVerifyRightConnMaterial");
                bool requestVerifyRightMaterial = requestVerifyRightMaterialElement != null ? bool.Parse(requestVerifyRightMaterialElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyRightConnMaterialAttributeKey, requestVerifyRightMaterial);

                XElement requestVerifyRightLoadElement = engineerElement.Element("RequestVerifyRightLoad");
                bool requestVerifyRightLoad = requestVerifyRightLoadElement != null ? bool.Parse(requestVerifyRightLoadElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyRightLoadAttributeKey, requestVerifyRightLoad);

                XElement requestVerifyRightConfigElement = engineerElement.Element("RequestVerifyRightConnConfig");
                bool requestVerifyRightConfig = requestVerifyRightConfigElement != null ? bool.Parse(requestVerifyRightConfigElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifyRightConnConfigAttributeKey, requestVerifyRightConfig);

                XElement requestVerifyRightTieElement = engineerElement.Element("TieForcesRight");
                bool requestVerifyRightTie = requestVerifyRightTieElement != null ? bool.Parse(requestVerifyRightTieElement.Value) : false;
                memberAssembly.SetAttribute<bool>(TieForcesRightAttributeKey, requestVerifyRightTie);

                XElement leftSketchElement = engineerElement.Element("SketchLeft");
                string leftSketch = leftSketchElement != null ? leftSketchElement.Value : string.Empty;
                memberAssembly.SetAttribute(SketchLeftAttributeKey, leftSketch);

                XElement rightSketchElement = engineerElement.Element("SketchRight");
                string rightSketch = rightSketchElement != null ? rightSketchElement.Value : string.Empty;
                memberAssembly.SetAttribute(SketchRightAttributeKey, rightSketch);

                XElement generalSketchElement = engineerElement.Element("SketchGeneral");
                string generalSketch = generalSketchElement != null ? generalSketchElement.Value : string.Empty;
                memberAssembly.SetAttribute(SketchGeneralAttributeKey, generalSketch);

                

                XElement engineerVerifiedSectionSizeElement = engineerElement.Element("EngineerVerifiedSectionSize");
                bool engineerVerifiedSectionSize = engineerVerifiedSectionSizeElement != null ? bool.Parse(engineerVerifiedSectionSizeElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedSectionSizeAttributeKey, engineerVerifiedSectionSize);

                XElement engineerVerifiedGradeElement = engineerElement.Element("EngineerVerifiedGrade");
                bool engineerVerifiedGrade = engineerVerifiedGradeElement != null ? bool.Parse(engineerVerifiedGradeElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedGradeAttributeKey, engineerVerifiedGrade);

                XElement engineerVerifiedLengthElement = engineerElement.Element("EngineerVerifiedLength");
                bool engineerVerifiedLength = engineerVerifiedLengthElement != null ? bool.Parse(engineerVerifiedLengthElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedLengthAttributeKey, engineerVerifiedLength);

                XElement engineerVerifiedLeftConnElement = engineerElement.Element("EngineerVerifiedLeftConn");
                bool engineerVerifiedLeftConn = engineerVerifiedLeftConnElement != null ? bool.Parse(engineerVerifiedLeftConnElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedLeftConnAttributeKey, engineerVerifiedLeftConn);

                XElement engineerVerifiedLeftCommentsElement = engineerElement.Element("EngineerVerifiedLeftComments");
                string engineerVerifiedLeftComments = engineerVerifiedLeftCommentsElement != null ? engineerVerifiedLeftCommentsElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(VerifiedLeftCommentsAttributeKey, engineerVerifiedLeftComments);

                XElement engineerVerifiedRightConnElement = engineerElement.Element("EngineerVerifiedRightConn");
                bool engineerVerifiedRightConn = engineerVerifiedRightConnElement != null ? bool.Parse(engineerVerifiedRightConnElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedRightConnAttributeKey, engineerVerifiedRightConn);

                XElement engineerVerifiedRightCommentsElement = engineerElement.Element("EngineerVerifiedRightComments");
                string engineerVerifiedRightComments = engineerVerifiedRightCommentsElement != null ? engineerVerifiedRightCommentsElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(VerifiedRightCommentsAttributeKey, engineerVerifiedRightComments);

                XElement engineerVerifiedBothConnsElement = engineerElement.Element("EngineerVerifiedBothConns");
                bool engineerVerifiedBothConns = engineerVerifiedBothConnsElement != null ? bool.Parse(engineerVerifiedBothConnsElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedBothConnsAttributeKey, engineerVerifiedBothConns);

                XElement engineerVerifiedSpecialElement = engineerElement.Element("EngineerVerifiedSpecial");
                bool engineerVerifiedSpecial = engineerVerifiedSpecialElement != null ? bool.Parse(engineerVerifiedSpecialElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedSpecialAttributeKey, engineerVerifiedSpecial);

                // The element name carries an _comments suffix, unlike its attribute key.
                XElement engineerVerifiedSpecialCommentsElement = engineerElement.Element("EngineerVerifiedSpecial_comments");
                string engineerVerifiedSpecialComments = engineerVerifiedSpecialCommentsElement != null ? engineerVerifiedSpecialCommentsElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(VerifiedSpecialCommentsAttributeKey, engineerVerifiedSpecialComments);

                XElement engineerVerifiedMemberReadyElement = engineerElement.Element("EngineerVerifiedMemberReady");
                bool engineerVerifiedMemberReady = engineerVerifiedMemberReadyElement != null ? bool.Parse(engineerVerifiedMemberReadyElement.Value) : false;
                memberAssembly.SetAttribute<bool>(VerifiedMemberReadyAttributeKey, engineerVerifiedMemberReady);

                XElement approvedByElement = engineerElement.Element("ApprovedBy");
                string approvedBy = approvedByElement != null ? approvedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ApprovedByAttributeKey, approvedBy);

                XElement approvedByDateElement = engineerElement.Element("ApprovedByDate");
                DateTime approvedByDate;
                // TryParse overwrites this value whether or not it succeeds; when parsing fails,
                // the attribute is simply not set.
                approvedByDate = DateTime.MinValue;
                if (approvedByDateElement != null && DateTime.TryParse(approvedByDateElement.Value, out approvedByDate))
                {
                    memberAssembly.SetAttribute(ApprovedByDateAttributeKey, approvedByDate);
                }

                // The ENG_Comment element feeds the plain Comment attribute.
                XElement engineerCommentElement = engineerElement.Element("ENG_Comment");
                string engineerComment = engineerCommentElement != null ? engineerCommentElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(EngCommentAttributeKey, engineerComment);

                XElement approvalDepartmentElement = engineerElement.Element("ApprovalDepartment");
                string approvalDepartment = approvalDepartmentElement != null ? approvalDepartmentElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ApprovalDepartmentAttributeKey, approvalDepartment);

                XElement reApproveByElement = engineerElement.Element("ReApprovalBy");
                string reApproveBy = reApproveByElement != null ? reApproveByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ReApprovalByAttributeKey, reApproveBy);

                // The element is ReApprovalByDate, while the attribute key is ReApproval Date.
                XElement reApproveByDateElement = engineerElement.Element("ReApprovalByDate");
                DateTime reApproveByDate;
                reApproveByDate = DateTime.MinValue;
                if (reApproveByDateElement != null && DateTime.TryParse(reApproveByDateElement.Value, out reApproveByDate))
                {
                    memberAssembly.SetAttribute(ReApprovalDateAttributeKey, reApproveByDate);
                }

                XElement reApprovalDepartmentElement = engineerElement.Element("ReApprovalDepartment");
                string reApprovalDepartment = reApprovalDepartmentElement != null ? reApprovalDepartmentElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ReApprovalDepartmentAttributeKey, reApprovalDepartment);

            }

            /// <summary>
            /// Reads the Detailer group with the same defaults as the Engineer group: empty text,
            /// false flags, and dates only when present and parsable.
            /// </summary>
            private void ProcessDetailerProperties(XElement detailerElement, Assembly memberAssembly)
            {
                if (detailerElement == null)
                {
                    return;
                }

                XElement inputByElement = detailerElement.Element("InputBy");
                string inputBy = inputByElement != null ? inputByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(InputByAttributeKey, inputBy);

                XElement inputDateElement = detailerElement.Element("InputDate");
                DateTime inputDate;
                inputDate = DateTime.MinValue;
                if (inputDateElement != null && DateTime.TryParse(inputDateElement.Value, out inputDate))
                {
                    memberAssembly.SetAttribute(InputDateAttributeKey, inputDate);
                }

                XElement modelCheckedByElement = detailerElement.Element("ModelCheckedBy");
                string modelCheckedBy = modelCheckedByElement != null ? modelCheckedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ModelCheckedByAttributeKey, modelCheckedBy);

                XElement modelCheckDateElement = detailerElement.Element("ModelCheckDate");

                DateTime modelCheckDate;
                modelCheckDate = DateTime.MinValue;
                if (modelCheckDateElement != null && DateTime.TryParse(modelCheckDateElement.Value, out modelCheckDate))
                {
                    memberAssembly.SetAttribute(ModelCheckDateAttributeKey, modelCheckDate);
                }

                XElement detailedByElement = detailerElement.Element("DetailedBy");
                string detailedBy = detailedByElement != null ? detailedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(DetailedByAttributeKey, detailedBy);

                XElement detailedDateElement = detailerElement.Element("DetailedDate");
                DateTime detailedDate;
                detailedDate = DateTime.MinValue;
                if (detailedDateElement != null && DateTime.TryParse(detailedDateElement.Value, out detailedDate))
                {
                    memberAssembly.SetAttribute(DetailedDateAttributeKey, detailedDate);
                }

                XElement detailCheckedByElement = detailerElement.Element("DetailCheckedBy");
                string detailCheckedBy = detailCheckedByElement != null ? detailCheckedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(DetailCheckedByAttributeKey, detailCheckedBy);

                XElement detailCheckedDateElement = detailerElement.Element("DetailCheckedDate");
                DateTime detailCheckedDate;
                detailCheckedDate = DateTime.MinValue;
                if (detailCheckedDateElement != null && DateTime.TryParse(detailCheckedDateElement.Value, out detailCheckedDate))
                {
                    memberAssembly.SetAttribute(DetailCheckedDateAttributeKey, detailCheckedDate);
                }

                XElement backCheckedByElement = detailerElement.Element("BackCheckedBy");
                string backCheckedBy = backCheckedByElement != null ? backCheckedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(BackCheckedByAttributeKey, backCheckedBy);

                XElement backCheckedDateElement = detailerElement.Element("BackCheckedDate");
                DateTime backCheckedDate;
                backCheckedDate = DateTime.MinValue;
                if (backCheckedDateElement != null && DateTime.TryParse(backCheckedDateElement.Value, out backCheckedDate))
                {
                    memberAssembly.SetAttribute(BackCheckedDateAttributeKey, backCheckedDate);
                }

                XElement detailFinalCheckByElement = detailerElement.Element("DetailFinalCheckBy");
                string detailFinalCheckBy = detailFinalCheckByElement != null ? detailFinalCheckByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(DetailFinalCheckByAttributeKey, detailFinalCheckBy);

                XElement detailFinalCheckDateElement = detailerElement.Element("DetailFinalCheckDate");
                DateTime detailFinalCheckDate;
                detailFinalCheckDate = DateTime.MinValue;
                if (detailFinalCheckDateElement != null && DateTime.TryParse(detailFinalCheckDateElement.Value, out detailFinalCheckDate))
                {
                    memberAssembly.SetAttribute(DetailFinalCheckDateAttributeKey, detailFinalCheckDate);
                }

                // Fireproofed and Painted use their attribute keys as tag names. The next three
                // flags use different tags.
                XElement fireproofedElement = detailerElement.Element(FireproofedAttributeKey);
                bool fireproofed = fireproofedElement != null ? bool.Parse(fireproofedElement.Value) : false;
                memberAssembly.SetAttribute(FireproofedAttributeKey, fireproofed);

                XElement paintedElement = detailerElement.Element(PaintedAttributeKey);
                bool painted = paintedElement != null ? bool.Parse(paintedElement.Value) : false;
                memberAssembly.SetAttribute(PaintedAttributeKey, painted);

                // The tags here are the lower-case aess, then BeamPent and SpecialCutWeld. XML
                // names are case-sensitive, so any other spelling reads as missing and gives
                // false.
                XElement aessElement = detailerElement.Element("aess");
                bool aess = aessElement != null ? bool.Parse(aessElement.Value) : false;
                memberAssembly.SetAttribute(AessAttributeKey, aess);

                XElement beamPentElement = detailerElement.Element("BeamPent");
                bool beamPent = beamPentElement != null ? bool.Parse(beamPentElement.Value) : false;
                memberAssembly.SetAttribute(BeamPentAttributeKey, beamPent);

                XElement specialCutWeldElement = detailerElement.Element("SpecialCutWeld");
                bool specialCutWeld = specialCutWeldElement != null ? bool.Parse(specialCutWeldElement.Value) : false;
                memberAssembly.SetAttribute(SpecialCutWeldAttributeKey, specialCutWeld);

                // The revision check entries use _1, _2 and _3 suffixes in the XML, and (1), (2)
                // and (3) in the attribute keys.
                XElement revisionCheckedByOneElement = detailerElement.Element("RevisionCheckedBy_1");
                string revisionCheckedByOne = revisionCheckedByOneElement != null ? revisionCheckedByOneElement.Value : string.Empty;
                memberAssembly.SetAttribute(RevisionCheckedByOneAttributeKey, revisionCheckedByOne);

                XElement revisionCheckedDateOneElement = detailerElement.Element("RevisionCheckedDate_1");
                DateTime revisionCheckedDateOne;
                revisionCheckedDateOne = DateTime.MinValue;
                if (revisionCheckedDateOneElement != null && DateTime.TryParse(revisionCheckedDateOneElement.Value, out revisionCheckedDateOne))
                {
                    memberAssembly.SetAttribute(RevisionCheckedDateOneAttributeKey, revisionCheckedDateOne);
                }

                XElement revisionCheckedByTwoElement = detailerElement.Element("RevisionCheckedBy_2");
                string revisionCheckedByTwo = revisionCheckedByTwoElement != null ? revisionCheckedByTwoElement.Value : string.Empty;
                memberAssembly.SetAttribute(RevisionCheckedByTwoAttributeKey, revisionCheckedByTwo);

                XElement revisionCheckedDateTwoElement = detailerElement.Element("RevisionCheckedDate_2");
                DateTime revisionCheckedDateTwo;
                revisionCheckedDateTwo = DateTime.MinValue;
                if (revisionCheckedDateTwoElement != null && DateTime.TryParse(revisionCheckedDateTwoElement.Value, out revisionCheckedDateTwo))
                {
                    memberAssembly.SetAttribute(RevisionCheckedDateTwoAttributeKey, revisionCheckedDateTwo);
                }

                XElement revisionCheckedByThreeElement = detailerElement.Element("RevisionCheckedBy_3");
                string revisionCheckedByThree = revisionCheckedByThreeElement != null ? revisionCheckedByThreeElement.Value : string.Empty;
                memberAssembly.SetAttribute(RevisionCheckedByThreeAttributeKey, revisionCheckedByThree);

                XElement revisionCheckedDateThreeElement = detailerElement.Element("RevisionCheckedDate_3");
                DateTime revisionCheckedDateThree;
                revisionCheckedDateThree = DateTime.MinValue;
                if (revisionCheckedDateThreeElement != null && DateTime.TryParse(revisionCheckedDateThreeElement.Value, out revisionCheckedDateThree))
                {
                    memberAssembly.SetAttribute(RevisionCheckedDateThreeAttributeKey, revisionCheckedDateThree);
                }
            }

            /// <summary>
            /// Reads the Fabricator group. All the work sits inside one null check instead of an
            /// early return, but the defaults are the same as in the other groups: empty text, and
            /// dates only when parsable.
            /// </summary>
            private void ProcessFabricatorProperties(XElement fabricatorElement, Assembly memberAssembly)
            {
                if (fabricatorElement != null)
                {
                    XElement shopSequenceElement = fabricatorElement.Element("ShopSequence");
                    string shopSequence = shopSequenceElement != null ? shopSequenceElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(ShopSequenceAttributeKey, shopSequence);

                    XElement lotNameElement = fabricatorElement.Element("LotName");
                    string lotName = lotNameElement != null ? lotNameElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(LotNameAttributeKey, lotName);

                    XElement loadNumberElement = fabricatorElement.Element("LoadNumber");
                    string loadNumber = loadNumberElement != null ? loadNumberElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(LoadNumberAttributeKey, loadNumber);

                    XElement loadStatusElement = fabricatorElement.Element("LoadStatus");
                    string loadStatus = loadStatusElement != null ? loadStatusElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(LoadStatusAttributeKey, loadStatus);

                    XElement batchNumElement = fabricatorElement.Element("BatchNumber");
                    string batchNum = batchNumElement != null ? batchNumElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(BatchNumberAttributeKey, batchNum);

                    XElement packageNumElement = fabricatorElement.Element("PackageNumber");
                    string packageNum = packageNumElement != null ? packageNumElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(PackageNumberAttributeKey, packageNum);

                    XElement heatNumElement = fabricatorElement.Element("HeatCertNumber");
                    string heatNum = heatNumElement != null ? heatNumElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(HeatCertNumberAttributeKey, heatNum);

                    XElement stockStatusElement = fabricatorElement.Element("StockStatus");
                    string stockStatus = stockStatusElement != null ? stockStatusElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(StockStatusAttributeKey, stockStatus);

                    XElement poNumElement = fabricatorElement.Element("PONumber");
                    string poNum = poNumElement != null ? poNumElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(PONumberAttributeKey, poNum);

                    XElement vendorElement = fabricatorElement.Element(VendorAttributeKey);
                    string vendor = vendorElement != null ? vendorElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(VendorAttributeKey, vendor);

                    XElement dateDueElement = fabricatorElement.Element("DateDue");
                    DateTime dateDue;
                    dateDue = DateTime.MinValue;
                    if (dateDueElement != null && DateTime.TryParse(dateDueElement.Value, out dateDue))
                    {
                        memberAssembly.SetAttribute(DateDueAttributeKey, dateDue);
                    }

                    XElement dateReceivedElement = fabricatorElement.Element("DateReceived");
                    DateTime dateReceived;
                    dateReceived = DateTime.MinValue;
                    if (dateReceivedElement != null && DateTime.TryParse(dateReceivedElement.Value, out dateReceived))
                    {
                        memberAssembly.SetAttribute(DateReceivedAttributeKey, dateReceived);
                    }

                    XElement nestIdElement = fabricatorElement.Element("NestId");
                    string nestId = nestIdElement != null ? nestIdElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(NestIdAttributeKey, nestId);

                    XElement nestNameElement = fabricatorElement.Element("NestName");
                    string nestName = nestNameElement != null ? nestNameElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(NestNameAttributeKey, nestName);

                    XElement nestStatusElement = fabricatorElement.Element("NestStatus");
                    string nestStatus = nestStatusElement != null ? nestStatusElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(NestStatusAttributeKey, nestStatus);

                    XElement instanceStatusElement = fabricatorElement.Element("InstanceStatus");
                    string instanceStatus = instanceStatusElement != null ? instanceStatusElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(InstanceStatusAttributeKey, instanceStatus);

                    XElement barcodeIdElement = fabricatorElement.Element("BarcodeId");
                    string barcodeId = barcodeIdElement != null ? barcodeIdElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(BarcodeIdAttributeKey, barcodeId);

                    XElement costCodeReferenceElement = fabricatorElement.Element("CostCodeReference");
                    string costCodeReference = costCodeReferenceElement != null ? costCodeReferenceElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(CostCodeReferenceAttributeKey, costCodeReference);

                    XElement costCodeDescriptionElement = fabricatorElement.Element("CostCodeDescription");
                    string costCodeDescription = costCodeDescriptionElement != null ? costCodeDescriptionElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(CostCodeDescriptionAttributeKey, costCodeDescription);

                    XElement costCodePriceElement = fabricatorElement.Element("CostCodePrice");
                    // Parsed with the invariant culture, so a decimal point is expected whatever
                    // the machine's locale. A missing element stores 0.0, and non-numeric text
                    // throws FormatException.
                    double costCodePrice = costCodePriceElement != null ? double.Parse(costCodePriceElement.Value, CultureInfo.InvariantCulture) : 0.0;
                    memberAssembly.SetAttribute<double>(CostCodePriceAttributeKey, costCodePrice);

                    XElement stationCodeElement = fabricatorElement.Element("StationCode");
                    string stationCode = stationCodeElement != null ? stationCodeElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(StationCodeAttributeKey, stationCode);

                    XElement stationNameElement = fabricatorElement.Element("StationName");
                    string stationName = stationNameElement != null ? stationNameElement.Value : string.Empty;
                    memberAssembly.SetAttribute<string>(StationNameAttributeKey, stationName);

                    XElement sentToGalvElement = fabricatorElement.Element("SentToGalv");
                    DateTime sentToGalv;
                    sentToGalv = DateTime.MinValue;
                    if (sentToGalvElement != null && DateTime.TryParse(sentToGalvElement.Value, out sentToGalv))
                    {
                        memberAssembly.SetAttribute(SentToGalvAttributeKey, sentToGalv);
                    }

                    // The XML spells GalvanizedDate with a z, while the key uses Galvanised.
                    XElement galvanisedDateElement = fabricatorElement.Element("GalvanizedDate");
                    DateTime galvanisedDate;
                    galvanisedDate = DateTime.MinValue;
                    if (galvanisedDateElement != null && DateTime.TryParse(galvanisedDateElement.Value, out galvanisedDate))
                    {
                        memberAssembly.SetAttribute(GalvanisedDateAttributeKey, galvanisedDate);
                    }

                    XElement receivedFromGalvElement = fabricatorElement.Element("ReceivedFromGalv");
                    DateTime receivedFromGalv;
                    receivedFromGalv = DateTime.MinValue;
                    if (receivedFromGalvElement != null && DateTime.TryParse(receivedFromGalvElement.Value, out receivedFromGalv))
                    {
                        memberAssembly.SetAttribute(ReceivedFromGalvAttributeKey, receivedFromGalv);
                    }
                }
            }

            /// <summary>
            /// Reads the Erector group: three dates set only when parsable, two flags that default
            /// to false, and texts that default to empty.
            /// </summary>
            private void ProcessErectorProperties(XElement erectorElement, Assembly memberAssembly)
            {
                if (erectorElement == null)
                {
                    return;
                }

                // RejectedByErector is stored as a date, parsed like the other dates, not as a
                // flag.
                XElement rejectedByErectorElement = erectorElement.Element("RejectedByErector");
                DateTime rejectedByErected;
                rejectedByErected = DateTime.MinValue;
                if (rejectedByErectorElement != null && DateTime.TryParse(rejectedByErectorElement.Value, out rejectedByErected))
                {
                    memberAssembly.SetAttribute(RejectedByErectorAttributeKey, rejectedByErected);
                }

                XElement rejectedByElement = erectorElement.Element("RejectedBy");
                string rejectedBy = rejectedByElement != null ? rejectedByElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(RejectedByAttributeKey, rejectedBy);

                XElement reasonRejectedElement = erectorElement.Element("ReasonRejected");
                string reasonRejected = reasonRejectedElement != null ? reasonRejectedElement.Value : string.Empty;
                memberAssembly.SetAttribute(ReasonRejectedAttributeKey, reasonRejected);

                XElement erectorPlacedElement = erectorElement.Element("ErectorMemberPlaced");
                DateTime erectorPlaced;
                erectorPlaced = DateTime.MinValue;
                if (erectorPlacedElement != null && DateTime.TryParse(erectorPlacedElement.Value, out erectorPlaced))
                {
                    memberAssembly.SetAttribute(ErectorMemberPlacedAttributeKey, erectorPlaced);
                }

                XElement erectionBoltedElement = erectorElement.Element("ErectionBolted");
                DateTime erectionBolted;
                erectionBolted = DateTime.MinValue;
                if (erectionBoltedElement != null && DateTime.TryParse(erectionBoltedElement.Value, out erectionBolted))
                {
                    memberAssembly.SetAttribute(ErectionBoltedAttributeKey, erectionBolted);
                }

                XElement erectionWeldedElement = erectorElement.Element("ErectionWelded");
                DateTime erectionWelded;
                erectionWelded = DateTime.MinValue;
                if (erectionWeldedElement != null && DateTime.TryParse(erectionWeldedElement.Value, out erectionWelded))
                {
                    memberAssembly.SetAttribute(ErectionWeldedAttributeKey, erectionWelded);
                }

                XElement erectorNonSteelSupportedElement = erectorElement.Element("ErectorNonSteelSupported");
                bool erectorNonSteelSupported = erectorNonSteelSupportedElement != null ? bool.Parse(erectorNonSteelSupportedElement.Value) : false;
                memberAssembly.SetAttribute<bool>(ErectorNonSteelSupportedAttributeKey, erectorNonSteelSupported);

                XElement erectorAvailableElement = erectorElement.Element("ErectorAvailable");
                bool erectorAvailable = erectorAvailableElement != null ? bool.Parse(erectorAvailableElement.Value) : false;
                memberAssembly.SetAttribute<bool>(ErectorAvailableAttributeKey, erectorAvailable);

                XElement erectorSequenceElement = erectorElement.Element("ErectorSequences");
                string erectorSequence = erectorSequenceElement != null ? erectorSequenceElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ErectorSequencesAttributeKey, erectorSequence);

                XElement erectorOrderElement = erectorElement.Element("ErectorOrder");
                string erectorOrder = erectorOrderElement != null ? erectorOrderElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ErectorOrderAttributeKey, erectorOrder);

                XElement erectorCityElement = erectorElement.Element("ErectorCity");
                string erectorCity = erectorCityElement != null ? erectorCityElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ErectorCityAttributeKey, erectorCity);

                // Latitude and longitude are kept as text exactly as read; no number parsing is
                // done.
                XElement erectorLatitudeElement = erectorElement.Element("ErectorLatitude");
                string erectorLatitude = erectorLatitudeElement != null ? erectorLatitudeElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ErectorLatitudeAttributeKey, erectorLatitude);

                XElement erectorLongitudeElement = erectorElement.Element("ErectorLongitude");
                string erectorLongitude = erectorLongitudeElement != null ? erectorLongitudeElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ErectorLongitudeAttributeKey, erectorLongitude);
            }

            /// <summary>
            /// Reads five task names, IFCTaskName_1 to IFCTaskName_5; each is empty when its
            /// element is absent.
            /// </summary>
            private void ProcessTasksProperties(XElement tasksElement, Assembly memberAssembly)
            {
                if (tasksElement == null)
                {
                    return;
                }

                XElement iFCTaskNameOneElement = tasksElement.Element("IFCTaskName_1");
                string iFCTaskNameOne = iFCTaskNameOneElement != null ? iFCTaskNameOneElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IFCTaskNameOneAttributeKey, iFCTaskNameOne);

                XElement iFCTaskNameTwoElement = tasksElement.Element("IFCTaskName_2");
                string iFCTaskNameTwo = iFCTaskNameTwoElement != null ? iFCTaskNameTwoElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IFCTaskNameTwoAttributeKey, iFCTaskNameTwo);

                XElement iFCTaskNameThreeElement = tasksElement.Element("IFCTaskName_3");
                string iFCTaskNameThree = iFCTaskNameThreeElement != null ? iFCTaskNameThreeElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IFCTaskNameThreeAttributeKey, iFCTaskNameThree);

                XElement iFCTaskNameFourElement = tasksElement.Element("IFCTaskName_4");
                string iFCTaskNameFour = iFCTaskNameFourElement != null ? iFCTaskNameFourElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IFCTaskNameFourAttributeKey, iFCTaskNameFour);

                XElement iFCTaskNameFiveElement = tasksElement.Element("IFCTaskName_5");
                string iFCTaskNameFive = iFCTaskNameFiveElement != null ? iFCTaskNameFiveElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IFCTaskNameFiveAttributeKey, iFCTaskNameFive);
            }

        /// <summary>
        /// Turns each child of the Other group into an attribute named by the element's local name.
        /// When no definition of that name exists yet, one is created with a type guessed from the
        /// text of this first occurrence. The value is then converted to the definition's type
        /// where the text parses, and is otherwise stored as text. Children whose names match
        /// built-in keys such as Grade reuse those existing definitions.
        /// </summary>
        private void ProcessOtherProperties(XElement otherElement, Assembly memberAssembly)
        {
            if (otherElement != null)
            {
                foreach (XElement element in otherElement.Elements())
                {
                    string attributeName = element.Name.LocalName;
                    string stringValue = element.Value;

                    DateTime dateValue = DateTime.MinValue;
                    bool boolValue = false;
                    float floatValue = 0.0F;
                  
                    AttributeDefinition attributeDefinition = mIfcModel.GetAttributeDefinitionByName(attributeName);

                    // The first member that carries a name fixes that name's type for all later
                    // members. Example: a first value of 12 defines a float; a later 12A fails the
                    // float parse below and is stored as text.
                    if (attributeDefinition == null)
                    {
                        System.Type attributeType = null;
                        // Order matters. Float is tried first, in the current culture, so 1 or 0
                        // become float rather than bool. Only exact True or False become bool.
                        // **NOT SET**, or any text that parses as a date, creates a DateTime
                        // definition; everything else creates a string definition.
                        if (float.TryParse(stringValue, out floatValue))
                        {
                            attributeType = typeof(float);
                        }
                        else if ((stringValue == "True" || stringValue == "False") && bool.TryParse(stringValue, out boolValue))
                        {
                            attributeType = typeof(bool);
                        }
                        else if (stringValue == "**NOT SET**" || DateTime.TryParse(stringValue, out dateValue))
                        {
                            attributeType = typeof(DateTime);
                        }
                        else
                        {
                            attributeType = typeof(string);
                        }
                        attributeDefinition = mIfcModel.AddUserAttributeDefinition(attributeName, attributeType);
                    }

                    // When parsing fails, the raw text is stored even under a typed definition;
                    // for example, **NOT SET** under a DateTime definition stays text.
                    object parsedValue = stringValue;
                    if (attributeDefinition.DataType == typeof(float) && float.TryParse(stringValue, out floatValue))
                    {
                        parsedValue = floatValue;
                    }
                    else if (attributeDefinition.DataType == typeof(bool) && bool.TryParse(stringValue, out boolValue))
                    {
                        parsedValue = boolValue;
                    }
                    else if (attributeDefinition.DataType == typeof(DateTime) && DateTime.TryParse(stringValue, out dateValue))
                    {
                        parsedValue = dateValue;
                    }



                    memberAssembly.Attributes.Add(attributeDefinition, parsedValue);

                }
            }

        }

		/// <summary>
		/// Copies each direct child of a user-defined group onto the assembly, under the name
		/// chosen in the dialog, converting its text to the chosen type. The lookup uses the
		/// child's full XName, the same string the dialog rows were built from. Types other than
		/// the nine handled here leave the value null, and nothing is written.
		/// </summary>
		private void ProcessUserDefinedProperties(XElement userDefinedElement, Assembly memberAssembly)
		{
				if(userDefinedElement == null)
				{
						return;
				}
			
				// This function uses the user input from the userdefined ui to create a mapping. 
				// It then uses this dictionary to store the data from the member elements into the members

				foreach (XElement element in userDefinedElement.Elements())
				{
						// Requires a mapping for every child name. The dialog rows were seeded
						// from every descendant name of these groups, which includes each direct
						// child.
						Tuple<string,System.Type> stringType = mUserProperties[element.Name.ToString()];

						if(stringType != null)
						{
							string attributeName = stringType.Item1;

							object value = null;

							// Lengths are in inches: 2 becomes 50.8 mm. Area and volume use 25.4
							// squared (645.16) and cubed (16387.064), and mass uses the exact
							// pound-to-kilogram factor 0.45359237. Convert.ToBoolean accepts True
							// or False in any case and throws FormatException otherwise. ToInt32
							// and ToDateTime use the current culture, while the unit types and
							// float use the invariant culture.
							if (element.Value != null)
							{
								// Parses the XML Element value to the type provided by the user in the ui to the model attribute
									if(stringType.Item2 == typeof(string))
									value = Convert.ToString(element.Value);
									else if(stringType.Item2 == typeof(bool))
									value = Convert.ToBoolean(element.Value);
									else if(stringType.Item2 == typeof(int))
									value = Convert.ToInt32(element.Value);
									else if(stringType.Item2 == typeof(Length))
									value = (Length)(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) * 25.4);
									else if(stringType.Item2 == typeof(Area))
									value = (Area)(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) * 645.16);
									else if(stringType.Item2 == typeof(Volume))
									value = (Volume)(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) * 16387.064);
									else if(stringType.Item2 == typeof(Mass))
									value = (Mass)(Convert.ToDouble(element.Value, CultureInfo.InvariantCulture) * 0.45359237);
									else if(stringType.Item2 == typeof(DateTime))
									value = Convert.ToDateTime(element.Value);
									else if(stringType.Item2 == typeof(float))
									value = Convert.ToSingle(element.Value, CultureInfo.InvariantCulture);
							}

							// Stops the Add if value is null
							if(value != null)
							memberAssembly.SetAttribute(attributeName, value);

						}
				}

		}

			/// <summary>
			/// Reads the MemberStatus group. Texts default to empty, and each date is set only when
			/// its element is present and parses in the current culture.
			/// </summary>
			private void ProcessMemberStatus(XElement memberStatus, Assembly memberAssembly)
            {
                if (memberStatus == null)
                {
                    return;
                }

                XElement revisionLevelElement = memberStatus.Element("RevisionLevel");
                string revisionLevel = revisionLevelElement != null ? revisionLevelElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(RevisionLevelAttributeKey, revisionLevel);

                XElement isExistingElement = memberStatus.Element("IsExisting");
                string isExisting = isExistingElement != null ? isExistingElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(IsExistingAttributeKey, isExisting);

                XElement memberDescriptionElement = memberStatus.Element("MemberDescription");
                string memberDescription = memberDescriptionElement != null ? memberDescriptionElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(MemberDescriptionAttributeKey, memberDescription);

                XElement memberCategoryElement = memberStatus.Element("MemberCategory");
                string memberCategory = memberCategoryElement != null ? memberCategoryElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(MemberCategoryAttributeKey, memberCategory);

                XElement holdStatusElement = memberStatus.Element("HoldStatus");
                string holdStatus = holdStatusElement != null ? holdStatusElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(HoldStatusAttributeKey, holdStatus);

                XElement dateHeldElement = memberStatus.Element("DateHeld");
                DateTime dateHeld;
                dateHeld = DateTime.MinValue;
                if (dateHeldElement != null && DateTime.TryParse(dateHeldElement.Value, out dateHeld))
                {
                    memberAssembly.SetAttribute(DateHeldAttributeKey, dateHeld);
                }

                XElement reasonForHoldElement = memberStatus.Element("ReasonForHold");
                string reasonForHold = reasonForHoldElement != null ? reasonForHoldElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ReasonForHoldAttributeKey, reasonForHold);

                XElement submittedForApprovalElement = memberStatus.Element("SubmittedForApproval");
                DateTime submittedForApproval;
                submittedForApproval = DateTime.MinValue;
                if (submittedForApprovalElement != null && DateTime.TryParse(submittedForApprovalElement.Value, out submittedForApproval))
                {
                    memberAssembly.SetAttribute(SubmittedForApprovalAttributeKey, submittedForApproval);
                }

                XElement receivedFromApprovalElement = memberStatus.Element("ReceivedFromApproval");
                DateTime receivedFromApproval;
                receivedFromApproval = DateTime.MinValue;
                if (receivedFromApprovalElement != null && DateTime.TryParse(receivedFromApprovalElement.Value, out receivedFromApproval))
                {
                    memberAssembly.SetAttribute(ReceivedFromApprovalAttributeKey, receivedFromApproval);
                }

                XElement approvalStatusElement = memberStatus.Element("ApprovalStatus");
                string approvalStatus = approvalStatusElement != null ? approvalStatusElement.Value : string.Empty;
                memberAssembly.SetAttribute<string>(ApprovalStatusAttributeKey, approvalStatus);

                XElement projectedFabCompElement = memberStatus.Element("ProjectedFabricationComplete");
                DateTime projectedFabComp;
                projectedFabComp = DateTime.MinValue;
                if (projectedFabCompElement != null && DateTime.TryParse(projectedFabCompElement.Value, out projectedFabComp))
                {
                    memberAssembly.SetAttribute(ProjectedFabricationCompleteAttributeKey, projectedFabComp);
                }

                XElement releasedForFabElement = memberStatus.Element("ReleasedForFabrication");
                DateTime releasedForFab;
                releasedForFab = DateTime.MinValue;
                if (releasedForFabElement != null && DateTime.TryParse(releasedForFabElement.Value, out releasedForFab))
                {
                    memberAssembly.SetAttribute(ReleasedForFabricationAttributeKey, releasedForFab);
                }

                XElement fabCompletedElement = memberStatus.Element("FabricationComplete");
                DateTime fabCompleted;
                fabCompleted = DateTime.MinValue;
                if (fabCompletedElement != null && DateTime.TryParse(fabCompletedElement.Value, out fabCompleted))
                {
                    memberAssembly.SetAttribute(FabricationCompleteAttributeKey, fabCompleted);
                }

                XElement projectedShipDateElement = memberStatus.Element("ProjectedShippedDate");
                DateTime projectedShipDate;
                projectedShipDate = DateTime.MinValue;
                if (projectedShipDateElement != null && DateTime.TryParse(projectedShipDateElement.Value, out projectedShipDate))
                {
                    memberAssembly.SetAttribute(ProjectedShippedDateAttributeKey, projectedShipDate);
                }

                XElement actualShipDateElement = memberStatus.Element("ActualShipDate");
                DateTime actualShipDate;
                actualShipDate = DateTime.MinValue;
                if (actualShipDateElement != null && DateTime.TryParse(actualShipDateElement.Value, out actualShipDate))
                {
                    memberAssembly.SetAttribute(ActualShipDateAttributeKey, actualShipDate);
                }

                XElement receivedOnJobElement = memberStatus.Element("ReceivedOnJobSite");
                DateTime receivedOnJob;
                receivedOnJob = DateTime.MinValue;
                if (receivedOnJobElement != null && DateTime.TryParse(receivedOnJobElement.Value, out receivedOnJob))
                {
                    memberAssembly.SetAttribute(ReceivedOnJobSiteAttributeKey, receivedOnJob);
                }

                // The Erected key doubles as the tag name, while the other status tags are written
                // without spaces.
                XElement erectedElement = memberStatus.Element(ErectedAttributeKey);
                DateTime erected;
                erected = DateTime.MinValue;
                if (erectedElement != null && DateTime.TryParse(erectedElement.Value, out erected))
                {
                    memberAssembly.SetAttribute(ErectedAttributeKey, erected);
                }
            }

            #endregion

            #region GroupMember

            /// <summary>
            /// Creates one new assembly for each GroupMember, tagged with its piecemark, and makes
            /// it the parent of every existing assembly whose ManufacturingGUID matches a
            /// MainMember or Member descendant. It must run after ProcessMembers, which writes
            /// those GUIDs. Group assemblies are added to the model but not to the piecemark map,
            /// so no drawing, BOM or CNC step reaches them by mark.
            /// </summary>
            private void ProcessGroupMembers(IEnumerable<XElement> groupmembers)
            {
                foreach (XElement groupMember in groupmembers)
                {
                    XElement pieceMarkElement = groupMember.Element(PiecemarkAttributeKey);
                    string pieceMark = pieceMarkElement != null ? pieceMarkElement.Value : string.Empty;

                    if (pieceMark != null)
                    {
                        Assembly groupAssembly = new Assembly(mIfcModel);

                        groupAssembly.SetAttribute(PiecemarkAttributeKey, pieceMark);

                        IEnumerable<XElement> mainMembers = groupMember.Descendants("MainMember");
                        foreach (XElement mainElement in mainMembers)
                        {
                            pieceMark = mainElement != null ? mainElement.Value : string.Empty;

                            if (pieceMark != null)
                            {
                                object val;

                                // Scans every assembly for each reference, comparing its
                                // ManufacturingGUID attribute with the element's whole text, both
                                // trimmed. Only the first match is reparented to the group; other
                                // assemblies with the same GUID are left unchanged.
                                Assembly mainAssembly = mIfcModel
                                    .Assemblies
                                    .Where(a => a.GetAttribute(ManufacturingGUIDAttributeKey, out val) && val.ToString().Trim() == mainElement.Value.Trim())
                                    .FirstOrDefault();

                                if (mainAssembly != null)
                                {
                                    mainAssembly.ParentAssembly = groupAssembly;
                                }
                            }
                        }
                        // Member descendants are matched the same way. Their Value is the
                        // concatenated text of the element and all of its children, and that whole
                        // string is compared.
                        mainMembers = groupMember.Descendants("Member");
                        foreach (XElement mainElement in mainMembers)
                        {
                            pieceMark = mainElement != null ? mainElement.Value : string.Empty;

                            if (pieceMark != null)
                            {
                                object val;

                                Assembly mainAssembly = mIfcModel
                                    .Assemblies
                                    .Where(a => a.GetAttribute(ManufacturingGUIDAttributeKey, out val) && val.ToString().Trim() == mainElement.Value.Trim())
                                    .FirstOrDefault();

                                if (mainAssembly != null)
                                {
                                    mainAssembly.ParentAssembly = groupAssembly;
                                }
                            }
                        }

                        // The group assembly is added to the model only after its children point
                        // to it. Each GroupMember gets its own new assembly, even when two groups
                        // share a piecemark.
                        mIfcModel.AddAssembly(groupAssembly);
                    }
                }
            }

            #endregion

            #region Submaterials
            /// <summary>
            /// Copies submaterial data onto the IFC entity with the same GlobalId and, when an
            /// assembly is given, adds the entity to that assembly. Sizes are converted from
            /// inches, square inches and pounds. Sequence and Zone come from the assembly when
            /// there is one, otherwise from the member element. Submaterials with no matching
            /// entity are skipped entirely.
            /// </summary>
            private void ProcessSubMaterials(IEnumerable<XElement> subMaterials, Assembly memberAssembly=null, XElement memberElement=null)
            {

                foreach (XElement subMaterial in subMaterials)
                {
                    XElement ifcGuidElement = subMaterial.Element("IfcGUID");
                    string ifcGUID = ifcGuidElement != null ? ifcGuidElement.Value : string.Empty;

                    if (mGuidEntityMap.ContainsKey(ifcGUID))
                    {
                        Entity bodyEntity = mGuidEntityMap[ifcGUID];

                        bodyEntity.SetAttribute(IfcGUIDAttributeKey, ifcGUID);

                        XElement pieceMarkElement = subMaterial.Element(PiecemarkAttributeKey);
                        string pieceMark = pieceMarkElement != null ? pieceMarkElement.Value : string.Empty;
                        bodyEntity.SetAttribute(PiecemarkAttributeKey, pieceMark);

                        XElement mainElement = subMaterial.Element(MainAttributeKey);
                        // Main is read before the length because the length fallback below depends
                        // on it. Text other than true or false throws FormatException.
                        bool main = mainElement != null ? bool.Parse(mainElement.Value) : false;
                        bodyEntity.SetAttribute(MainAttributeKey, main);

                        XElement manufacturingGuidElement = subMaterial.Element("ManufacturingGUID");
                        string manufacturingGUID = manufacturingGuidElement != null ? manufacturingGuidElement.Value : string.Empty;
                        bodyEntity.SetAttribute(ManufacturingGUIDAttributeKey, manufacturingGUID);

                        // The manufacturing GUID, or the empty string when it is absent, also
                        // becomes the entity's instance id.
                        bodyEntity.SetInstanceID(manufacturingGUID);

                        XElement descriptionElement = subMaterial.Element(DescriptionAttributeKey);
                        string description = descriptionElement != null ? descriptionElement.Value : string.Empty;
                        bodyEntity.SetAttribute(DescriptionAttributeKey, description);

                        XElement gradeElement = subMaterial.Element(GradeAttributeKey);
                        string grade = gradeElement != null ? gradeElement.Value : string.Empty;
                        bodyEntity.SetAttribute(GradeAttributeKey, grade);

                        XElement lengthElement = subMaterial.Element(LengthAttributeKey);
                        string lengthString = lengthElement != null ? lengthElement.Value : string.Empty;
                        // inf gives 0, as empty text does. Example: 36.5 inches becomes 927.1 mm.
                        Length length = (Length)(string.IsNullOrEmpty(lengthString) || lengthString == "inf" ? 0d : Convert.ToDouble(lengthString, CultureInfo.InvariantCulture) * 25.4);
                        // A zero length on a main piece takes the assembly's Detail Length, which
                        // ProcessMembers has already written; pieces that are not main keep 0.
                        if(length.Millimeters==0 && memberAssembly !=null)
                        {
                           
                            if(main)
                            {
                                memberAssembly.GetAttribute(DetailLengthAttributeKey, out length);
                            }
                        }
                        bodyEntity.SetAttribute(LengthAttributeKey, length);

                        XElement widthElement = subMaterial.Element(WidthAttributeKey);
                        string widthString = widthElement != null ? widthElement.Value : string.Empty;
                        Length width = (Length)(string.IsNullOrEmpty(widthString) ? 0d : Convert.ToDouble(widthString, CultureInfo.InvariantCulture) * 25.4);
                        bodyEntity.SetAttribute(WidthAttributeKey, width);

                        XElement thicknessElement = subMaterial.Element(ThicknessAttributeKey);
                        string thicknessString = thicknessElement != null ? thicknessElement.Value : string.Empty;
                        Length thickness = (Length)(string.IsNullOrEmpty(thicknessString) ? 0d : Convert.ToDouble(thicknessString, CultureInfo.InvariantCulture) * 25.4);
                        bodyEntity.SetAttribute(ThicknessAttributeKey, thickness);

                        XElement surfaceAreaElement = subMaterial.Element("SurfaceArea");
                        string surfaceAreaString = surfaceAreaElement != null ? surfaceAreaElement.Value : string.Empty;
                        // Surface area is in square inches and is multiplied by 645.16 (25.4
                        // squared): 2 becomes 1290.32.
                        Area surfaceArea = (Area)(string.IsNullOrEmpty(surfaceAreaString) ? 0d : Convert.ToDouble(surfaceAreaString, CultureInfo.InvariantCulture) * 645.16);
                        bodyEntity.SetAttribute(SurfaceAreaAttributeKey, surfaceArea);

                        XElement weightElement = subMaterial.Element(WeightAttributeKey);
                        string weightString = weightElement != null ? weightElement.Value : string.Empty;
                        // Weight is in pounds: 10 becomes 4.5359237 in the Mass value.
                        Mass weight = (Mass)(string.IsNullOrEmpty(weightString) ? 0d : Convert.ToDouble(weightString, CultureInfo.InvariantCulture) * 0.45359237);
                        bodyEntity.SetAttribute(WeightAttributeKey, weight);

                        XElement finishElement = subMaterial.Element(FinishAttributeKey);
                        string finish = finishElement != null ? finishElement.Value : string.Empty;
                        bodyEntity.SetAttribute(FinishAttributeKey, finish);

                        XElement materialTypeElement = subMaterial.Element("MaterialType");
                        string materialType = materialTypeElement != null ? materialTypeElement.Value : string.Empty;
                        bodyEntity.SetAttribute(MaterialTypeAttributeKey, materialType);

                        XElement prelimMarkElement = subMaterial.Element("AdvanceMill");
                        string prelimMark = prelimMarkElement != null ? prelimMarkElement.Value : string.Empty;
                        bodyEntity.SetAttribute(PrelimMarkAttributeKey, prelimMark);

                        string attributeValue;

                        // Sequence and Zone are copied only when the assembly has them. The body
                        // joins the assembly's entities only once, even if it appears again under
                        // another submaterial element.
                        if(memberAssembly != null)
                        {
                            if(memberAssembly.GetAttribute(SequenceAttributeKey, out attributeValue))
							{
							    bodyEntity.SetAttribute(SequenceAttributeKey, attributeValue);
							}

							if(memberAssembly.GetAttribute(ZoneAttributeKey, out attributeValue))
							{
							    bodyEntity.SetAttribute(ZoneAttributeKey, attributeValue);
							}

							if(!memberAssembly.Entities.Contains(bodyEntity))
							{
							    memberAssembly.AddEntity(bodyEntity);
							}
						}
						else if(memberElement != null)
						{
							// Reached only when no assembly is passed. ProcessMembers always
							// passes one, so this path serves callers that pass only the member
							// element. It writes empty strings for missing tags.
							XElement attributeElement = memberElement.Element(SequenceAttributeKey);
							attributeValue = attributeElement != null ? attributeElement.Value : string.Empty;
							bodyEntity.SetAttribute(SequenceAttributeKey, attributeValue);

							attributeElement = memberElement.Element(ZoneAttributeKey);
							attributeValue = attributeElement != null ? attributeElement.Value : string.Empty;
							bodyEntity.SetAttribute(ZoneAttributeKey, attributeValue);
						}

                    }
                }
            }

            #endregion

            #region Bolts
            /// <summary>
            /// Copies bolt data onto the IFC entity with the same GlobalId; bolts with no matching
            /// entity are skipped. Length, diameter and grip are in inches and are converted to
            /// millimetres. FieldBolt text other than true or false throws FormatException.
            /// </summary>
            private void ProcessBolts(IEnumerable<XElement> bolts)
            {

                foreach (XElement bolt in bolts)
                {
                    // The tag here is IfcGuid, unlike IfcGUID on members and submaterials. XML
                    // names are case-sensitive, so a bolt carrying only IfcGUID reads as an empty
                    // GUID and is skipped unless some entity has an empty GlobalId.
                    XElement ifcGuidElement = bolt.Element("IfcGuid");
                    string ifcGUID = ifcGuidElement != null ? ifcGuidElement.Value : string.Empty;

                    if (mGuidEntityMap.ContainsKey(ifcGUID))
                    {
                        Entity boltEntity = mGuidEntityMap[ifcGUID];

                        boltEntity.SetAttribute(IfcGUIDAttributeKey, ifcGUID);

                        XElement manufacturingGuidElement = bolt.Element("ManufacturingGUID");
                        string manufacturingGUID = manufacturingGuidElement != null ? manufacturingGuidElement.Value : string.Empty;
                        boltEntity.SetAttribute(ManufacturingGUIDAttributeKey, manufacturingGUID);

                        XElement typeElement = bolt.Element(TypeAttributeKey);
                        string type = typeElement != null ? typeElement.Value : string.Empty;
                        // The bolt's Type text is written under the Grade key.
                        boltEntity.SetAttribute(GradeAttributeKey, type);

                        XElement finishElement = bolt.Element(FinishAttributeKey);
                        string finish = finishElement != null ? finishElement.Value : string.Empty;
                        boltEntity.SetAttribute(FinishAttributeKey, finish);

                        XElement lengthElement = bolt.Element(LengthAttributeKey);
                        string lengthString = lengthElement != null ? lengthElement.Value : string.Empty;
                        Length length = (Length)(string.IsNullOrEmpty(lengthString) ? 0d : Convert.ToDouble(lengthString, CultureInfo.InvariantCulture) * 25.4);
                        boltEntity.SetAttribute(LengthAttributeKey, length);

                        XElement diameterElement = bolt.Element(DiameterAttributeKey);
                        string diameterString = diameterElement != null ? diameterElement.Value : string.Empty;
                        Length diameter = (Length)(string.IsNullOrEmpty(diameterString) ? 0d : Convert.ToDouble(diameterString, CultureInfo.InvariantCulture) * 25.4);
                        boltEntity.SetAttribute(DiameterAttributeKey, diameter);

                        XElement gripLengthElement = bolt.Element(GripLengthAttributeKey);
                        string gripLengthString = gripLengthElement != null ? gripLengthElement.Value : string.Empty;
                        Length gripLength = (Length)(string.IsNullOrEmpty(gripLengthString) ? 0d : Convert.ToDouble(gripLengthString, CultureInfo.InvariantCulture) * 25.4);
                        boltEntity.SetAttribute(GripLengthAttributeKey, gripLength);

                        XElement fieldElement = bolt.Element("FieldBolt");
                        bool field = fieldElement != null ? bool.Parse(fieldElement.Value) : false;
                        boltEntity.SetAttribute(FieldAttributeKey, field);
                    }
                }
            }
            #endregion

            #region Welds
            /// <summary>
            /// Copies weld data onto the IFC entity with the same GlobalId, using the same IfcGuid
            /// tag and the same skip rule as bolts. Size and length are in inches and are converted
            /// to millimetres.
            /// </summary>
            private void ProcessWelds(IEnumerable<XElement> welds)
            {

                foreach (XElement weld in welds)
                {
                    XElement ifcGuidElement = weld.Element("IfcGuid");
                    string ifcGUID = ifcGuidElement != null ? ifcGuidElement.Value : string.Empty;

                    if (mGuidEntityMap.ContainsKey(ifcGUID))
                    {
                        Entity weldEntity = mGuidEntityMap[ifcGUID];

                        weldEntity.SetAttribute(IfcGUIDAttributeKey, ifcGUID);

                        XElement manufacturingGuidElement = weld.Element("ManufacturingGUID");
                        string manufacturingGUID = manufacturingGuidElement != null ? manufacturingGuidElement.Value : string.Empty;
                        weldEntity.SetAttribute(ManufacturingGUIDAttributeKey, manufacturingGUID);

                        XElement typeElement = weld.Element(TypeAttributeKey);
                        string type = typeElement != null ? typeElement.Value : string.Empty;
                        // As with bolts, the weld's Type text is written under the Grade key.
                        weldEntity.SetAttribute(GradeAttributeKey, type);

                        XElement sizeElement = weld.Element(SizeAttributeKey);
                        string sizeString = sizeElement != null ? sizeElement.Value : string.Empty;
                        Length size = (Length)(string.IsNullOrEmpty(sizeString) ? 0d : Convert.ToDouble(sizeString, CultureInfo.InvariantCulture) * 25.4);
                        weldEntity.SetAttribute(SizeAttributeKey, size);

                        XElement lengthElement = weld.Element(LengthAttributeKey);
                        string lengthString = lengthElement != null ? lengthElement.Value : string.Empty;
                        Length length = (Length)(string.IsNullOrEmpty(lengthString) ? 0d : Convert.ToDouble(lengthString, CultureInfo.InvariantCulture) * 25.4);
                        weldEntity.SetAttribute(LengthAttributeKey, length);

                        XElement allAroundElement = weld.Element("WeldAllAround");
                        bool allAround = allAroundElement != null ? bool.Parse(allAroundElement.Value) : false;
                        weldEntity.SetAttribute(AllAroundAttributeKey, allAround);

                        XElement fieldElement = weld.Element("FieldWeld");
                        bool field = fieldElement != null ? bool.Parse(fieldElement.Value) : false;
                        weldEntity.SetAttribute(FieldAttributeKey, field);

                        XElement grooveElement = weld.Element("GrooveAngle");
                        string grooveString = grooveElement != null ? grooveElement.Value : string.Empty;
                        // The groove angle is read as a plain invariant number with no unit
                        // conversion; empty text gives 0.
                        float groove = string.IsNullOrEmpty(grooveString) ? 0.0f : Convert.ToSingle(grooveString, CultureInfo.InvariantCulture);
                        weldEntity.SetAttribute(GrooveAttributeKey, groove);
                    }
                }
            }

        #endregion Welds

        #region Drawings

        /// <summary>
        /// Walks five fixed subfolders of the drawing folder, recursively, for .dwg and .pdf files,
        /// links them to bodies and assemblies by file name, and registers them in the model's
        /// drawing container. The order is significant: gather sheets set entity drawings before
        /// SubmaterialDrawings fills only empty ones, and detail sheets set assembly drawings
        /// before DetailDrawings fills only empty ones. Sheet folders rely on the maps that
        /// ProcessDrawings filled; the other folders match the file name directly against
        /// piecemarks.
        /// </summary>
        private void AttachDrawings(string drawingDirectory, StruWalkerModel sdsTwoModel)
        {
            string gatherSheetDirectory = Path.Combine(drawingDirectory, "GatherSheetDrawings");
            if (Directory.Exists(gatherSheetDirectory))
            {
                // Each gather-sheet file is matched by its name without extension against the
                // gather-sheet map.
                foreach (string filePath in GetMultipleFiles(gatherSheetDirectory, "*.dwg|*.pdf"))
                {
                    string piecemarkNoExtension = Path.GetFileNameWithoutExtension(filePath);

                    if (mPiecemarkGatherSheetMap.ContainsKey(piecemarkNoExtension))
                    {
                        HashSet<string> assemblies = mPiecemarkGatherSheetMap[piecemarkNoExtension];
                        foreach (string assemblyPiecemark in assemblies)
                        {
                            Action<Entity> setDrawingAttribute = null;
                            Action<Entity> setDrawingNumberAttribute = null;
                            if (mPiecemarkEntityMap.ContainsKey(assemblyPiecemark))
                            {
                                List<Entity> bodies = mPiecemarkEntityMap[assemblyPiecemark].ToList();
                                if (setDrawingAttribute == null)
                                {
                                    // When the piecemark maps to a sheet, the value is the sheet
                                    // name plus this file's extension; for example, sheet GS2 and
                                    // file GS2.pdf give GS2.pdf. Otherwise it is the file name.
                                    // Drawing is set on each entity's Body, while Drawing Number
                                    // below is set on the entity itself.
                                    setDrawingAttribute = (entity) => entity.Body.SetAttribute(DrawingAttributeKey, mNestedDrawingMap.ContainsKey(assemblyPiecemark) ? mNestedDrawingMap[assemblyPiecemark] + Path.GetExtension(filePath) : Path.GetFileName(filePath));
                                }
                                bodies.ForEach(setDrawingAttribute);

                                if (mNestedDrawingMap.ContainsKey(assemblyPiecemark))
                                {
                                    List<Entity> bodies2 = mPiecemarkEntityMap[assemblyPiecemark].ToList();
                                    if (setDrawingNumberAttribute == null)
                                    {
                                        setDrawingNumberAttribute = (entity) => entity.SetAttribute(DrawingNumberAttributeKey, mNestedDrawingMap.ContainsKey(assemblyPiecemark) ? mNestedDrawingMap[assemblyPiecemark] : Path.GetFileNameWithoutExtension(filePath));
                                    }

                                    bodies2.ForEach(setDrawingNumberAttribute);
                                }
                            }

                            // Registered as a Part drawing once for each piecemark in the sheet's
                            // set. A file whose name is not a known gather sheet is not
                            // registered.
                            sdsTwoModel.DrawingsContainer.GetOrAddDrawingFile(filePath, DrawingFile.DrawingType.Part);
                        }
                    }
                }
            }

            string submaterialDirectory = Path.Combine(drawingDirectory, "SubmaterialDrawings");
            if (Directory.Exists(submaterialDirectory))
            {
                foreach (string filePath in GetMultipleFiles(submaterialDirectory, "*.dwg|*.pdf"))
                {
                    string pieceMarkNoExtention = Path.GetFileNameWithoutExtension(filePath);

                    if (mPiecemarkEntityMap.ContainsKey(pieceMarkNoExtention))
                    {
                        List<Entity> bodies = mPiecemarkEntityMap[pieceMarkNoExtention].ToList();
                        foreach (Entity entity in bodies)
                        {
                            string attributeValue = null;
                            // Set only when absent or empty, so a value written from the gather
                            // sheets above wins. This folder must therefore be processed after the
                            // gather sheets.
                            if (!entity.Body.GetAttribute(DrawingAttributeKey, out attributeValue) || string.IsNullOrEmpty(attributeValue))
                            {
                                entity.Body.SetAttribute(DrawingAttributeKey, Path.GetFileName(filePath));
                            }
                        }

                    }

                    // Every file in this folder is registered, whether or not it matched a
                    // piecemark.
                    sdsTwoModel.DrawingsContainer.GetOrAddDrawingFile(filePath, DrawingFile.DrawingType.Part);
                }
            }

            string detailSheetDirectory = Path.Combine(drawingDirectory, "DetailSheetDrawings");
            if (Directory.Exists(detailSheetDirectory))
            {
                foreach (string filePath in GetMultipleFiles(detailSheetDirectory, "*.dwg|*.pdf"))
                {
                    string piecemarkNoExtension = Path.GetFileNameWithoutExtension(filePath);
                    if (mPiecemarkDetailSheetMap.ContainsKey(piecemarkNoExtension))
                    {
                        HashSet<string> assemblies = mPiecemarkDetailSheetMap[piecemarkNoExtension];
                        foreach (string assemblyPiecemark in assemblies)
                        {
                            Action<Assembly> setDrawingAttribute = null;
                            Action<Assembly> setDrawingAttribute2 = null;
                            Action<Assembly> setDrawingNumberAttribute = null;
                            if (mPiecemarkAssemblyMap.ContainsKey(assemblyPiecemark))
                            {
                                List<Assembly> assemblies2 = mPiecemarkAssemblyMap[assemblyPiecemark].ToList();
                                if (setDrawingAttribute == null)
                                {
                                    // The nested lookup here uses the sheet file's own name, not
                                    // the assembly mark, so all assemblies on the sheet get the
                                    // same value.
                                    setDrawingAttribute = (assembly) => assembly.SetAttribute(DrawingAttributeKey, mNestedDrawingMap.ContainsKey(piecemarkNoExtension) ? mNestedDrawingMap[piecemarkNoExtension] + Path.GetExtension(filePath) : Path.GetFileName(filePath));
                                }
                                assemblies2.ForEach(setDrawingAttribute);

                                // Main Drawing and Drawing Number are written only for marks that
                                // were recorded as placed on a sheet.
                                if (mNestedDrawingMap.ContainsKey(assemblyPiecemark))
                                {
                                    List<Assembly> assemblies3 = mPiecemarkAssemblyMap[assemblyPiecemark].ToList();
                                    if (setDrawingAttribute2 == null)
                                    {
                                        setDrawingAttribute2 = (assembly) => assembly.SetAttribute(MainDrawingAttributeKey, mNestedDrawingMap.ContainsKey(piecemarkNoExtension) ? mNestedDrawingMap[piecemarkNoExtension] + Path.GetExtension(filePath) : Path.GetFileName(filePath));
                                    }
                                    assemblies3.ForEach(setDrawingAttribute2);

                                    List<Assembly> assemblies4 = mPiecemarkAssemblyMap[assemblyPiecemark].ToList();
                                    if (setDrawingNumberAttribute == null)
                                    {
                                        setDrawingNumberAttribute = (assembly) => assembly.SetAttribute(DrawingNumberAttributeKey, mNestedDrawingMap.ContainsKey(piecemarkNoExtension) ? mNestedDrawingMap[piecemarkNoExtension] : Path.GetFileNameWithoutExtension(filePath));
                                    }
                                    assemblies4.ForEach(setDrawingNumberAttribute);
                                }
                            }

                            // Registered as an Assembly drawing, only for files whose name is a
                            // known detail sheet.
                            sdsTwoModel.DrawingsContainer.GetOrAddDrawingFile(filePath, DrawingFile.DrawingType.Assembly);
                        }
                    }
                }
            }

            string detailDirectory = Path.Combine(drawingDirectory, "DetailDrawings");
            if (Directory.Exists(detailDirectory))
            {
                foreach (string filePath in GetMultipleFiles(detailDirectory, "*.dwg|*.pdf"))
                {
                    string piecemarkNoExtension = Path.GetFileNameWithoutExtension(filePath);

                    if (mPiecemarkAssemblyMap.ContainsKey(piecemarkNoExtension))
                    {
                        List<Assembly> assemblies = mPiecemarkAssemblyMap[piecemarkNoExtension].ToList();
                        foreach(Assembly assembly in assemblies )
                        {
                            string attributeValue = null;
                            // Set only when absent or empty, so a value written from the detail
                            // sheets above wins.
                            if(!assembly.GetAttribute(DrawingAttributeKey, out attributeValue) || string.IsNullOrEmpty(attributeValue))
                            {
                                assembly.SetAttribute(DrawingAttributeKey, Path.GetFileName(filePath));
                            }
                        }

                    }

                    // Every detail drawing file is registered as an Assembly drawing, whether or
                    // not it matched a piecemark.
                    sdsTwoModel.DrawingsContainer.GetOrAddDrawingFile(filePath, DrawingFile.DrawingType.Assembly);
                }
            }

            string erectionDirectory = Path.Combine(drawingDirectory, "ErectionSheetDrawings");
            if (Directory.Exists(erectionDirectory))
            {
                foreach (string filePath in GetMultipleFiles(erectionDirectory, "*.dwg|*.pdf"))
                {
                    // Erection sheets are only registered; no attribute links them to any body or
                    // assembly.
                    sdsTwoModel.DrawingsContainer.GetOrAddDrawingFile(filePath, DrawingFile.DrawingType.Erection);

                }
            }
        }

        /// <summary>
        /// Returns the more frequent of .dwg and .pdf among files anywhere under the folder. For
        /// ties and empty sets: 4 and 4 give .dwg, and no files at all give .pdf. EndsWith is
        /// case-sensitive, so files with upper-case extensions are fetched but counted toward
        /// neither.
        /// </summary>
        private string GetCommonDrawingFileExtension(string drawingDirectory)
        {
            List<string> files = GetMultipleFiles(drawingDirectory, "*.dwg|*.pdf").ToList();
            int dwgCount = files.Where(file => file.EndsWith(".dwg")).Count();
            int pdfCount = files.Where(file => file.EndsWith(".pdf")).Count();

            if (dwgCount == 0)
            {
                return ".pdf";
            }
            else if (pdfCount == 0)
            {
                return ".dwg";
            }
            else if (pdfCount > dwgCount)
            {
                return ".pdf";
            }

            return ".dwg";
        }

        /// <summary>
        /// Runs one recursive Directory.GetFiles per |-separated pattern and joins the results.
        /// SelectMany is deferred, so the folders are read each time the result is enumerated.
        /// </summary>
        private IEnumerable<string> GetMultipleFiles(string drawingDirectory, string filters)
        {
            return filters.Split('|').SelectMany(filter => System.IO.Directory.GetFiles(drawingDirectory, filter, SearchOption.AllDirectories));
        }

        #endregion

        #region Cam Files

        /// <summary>
        /// Matches each file under the CNC folder whose extension starts with .nc to entities by
        /// file name without extension, and only when no entity matches, to assemblies; for
        /// example, B12.nc1 matches mark B12. A matched file sets CamFile to its file name and is
        /// added to the model's container; unmatched files are not added.
        /// </summary>
        private void AttachCamFiles(string cncDirectory, StruWalkerModel sdsTwoModel)
        {
            foreach (string filePath in Directory.GetFiles(cncDirectory, "*.nc*", SearchOption.AllDirectories))
            {
                Action<Entity> setCncFileAttribute = null;
                Action<Assembly> setCncFileAttribute2 = null;
                string piecemarkNoExtension = Path.GetFileNameWithoutExtension(filePath);
                if (mPiecemarkEntityMap.ContainsKey(piecemarkNoExtension))
                {
                    List<Entity> bodies = mPiecemarkEntityMap[piecemarkNoExtension].ToList();
                    if (setCncFileAttribute == null)
                    {
                        setCncFileAttribute = (entity) => entity.Body.SetAttribute(CamFileAttributeKey, Path.GetFileName(filePath));
                    }
                    bodies.ForEach(setCncFileAttribute);

                    // Added once per file, after its CamFile value has been written to every
                    // matching body.
                    sdsTwoModel.CamFileContainer.AddCamFile(Path.GetDirectoryName(filePath), Path.GetFileName(filePath));
                }
                else if (mPiecemarkAssemblyMap.ContainsKey(piecemarkNoExtension))
                {
                    List<Assembly> assemblies = mPiecemarkAssemblyMap[piecemarkNoExtension].ToList();
                    if (setCncFileAttribute2 == null)
                    {
                        setCncFileAttribute2 = (assembly) => assembly.SetAttribute(CamFileAttributeKey, Path.GetFileName(filePath));
                    }
                    assemblies.ForEach(setCncFileAttribute2);

                    // The assembly branch adds the file in the same way, so a file matched through
                    // either branch appears once in the container.
                    sdsTwoModel.CamFileContainer.AddCamFile(Path.GetDirectoryName(filePath), Path.GetFileName(filePath));
                }
            }
        }

        #endregion
    }
}
