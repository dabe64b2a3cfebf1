/*
 * Exports the open Inventor part or assembly into a StruWalker model and saves it as a .bswx file,
 * and puts one export button in the Inventor user interface. Each click of the button builds a new
 * StruWalkerDocument and StruWalkerModel, registers the Length, Width and Height attribute
 * definitions, and then walks the active document. Assemblies are walked occurrence by occurrence.
 * Each part body becomes a faceted solid wrapped in a Body and an Entity, with the occurrence's
 * transform and render colour and with attributes read from the document's property sets.
 * Sub-assemblies flagged as bought-out are merged into a single entity instead of becoming nested
 * Assembly nodes. All traversal and attribute methods read and write the shared mModel field, so
 * they can only run after the export handler has created it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using Inventor;
using Application = Inventor.Application;
using Assembly = TALLENEX.Applications.StruWalker.Controls.Assembly;
using Color = System.Drawing.Color;
using Matrix = Inventor.Matrix;
using Path = System.IO.Path;
using Point = Inventor.Point;
using SolidModel = TALLENEX.Shared.Geometry.SolidModel;

namespace LorviVia.BIMReview.Inventor2014Addin
{
    [Guid("0d5a5992-aa86-4f1e-a713-4066a92b6434")]
    public partial class BIMReviewAddInServer : ApplicationAddInServer
    {
        private const int SmallIconSize = 16;
        private const int DefaultLargeIconSize = 32;
        private const int AlternateLargeIconSize = 24;

        /// <summary>
        /// These three names are used twice: as names of model attribute definitions, and as names
        /// of Inventor parameters that GetComponentDimensions looks up on each component
        /// definition.
        /// </summary>
        private const string LengthAttributeKey = "Length";
        private const string WidthAttributeKey = "Width";
        private const string HeightAttributeKey = "Height";
        /// <summary>
        /// An assembly property with this exact name and the exact value "YES" makes
        /// TraverseAssembly merge that sub-assembly into one entity instead of walking its
        /// children.
        /// </summary>
        private const string BoothsBoughtOutAttributeKey = "BOUGHT-OUT";

        /// <summary>
        /// Passed as the client id when the ribbon panels are created; it starts as an empty
        /// string.
        /// </summary>
        private string mClientId = String.Empty;

        private Application mInventorApplication;
        /// <summary>
        /// Replaced on each export click, so nothing from an earlier export carries over.
        /// </summary>
        private StruWalkerDocument mStruWalkerDocument;
        /// <summary>
        /// Shared by every traversal and attribute method; attribute definitions created while
        /// reading one component are reused for all later components in the same export.
        /// </summary>
        private StruWalkerModel mModel;

        /// <summary>
        /// A single button definition that is placed in both ribbon panels and in the classic
        /// command bar, so one execute handler serves every placement.
        /// </summary>
        private ButtonDefinition mExportButton;

        UserInterfaceEvents mToolEvents;
        /// <summary>
        /// A property whose name is in this set gets no new attribute definition, so its value is
        /// only copied if a definition with that name already exists in the model.
        /// </summary>
        private readonly HashSet<string> mNonExportProperties = new HashSet<string> { "Thumbnail" };

        public BIMReviewAddInServer() { }

        #region Inventor.ApplicationAddInServer interface members

        /// <summary>
        /// Releases the COM references held for the button, the UI events and the application, and
        /// then clears the application field. Forcing a collection and waiting for finalizers lets
        /// any remaining runtime-callable wrappers release their Inventor objects before the add-in
        /// unloads.
        /// </summary>
        public void Deactivate()
        {
            Marshal.ReleaseComObject(mExportButton);
            Marshal.ReleaseComObject(mToolEvents);
            Marshal.ReleaseComObject(mInventorApplication);
            mInventorApplication = null;
            GC.Collect();
            GC.WaitForPendingFinalizers();
        }

        public void ExecuteCommand(int commandID)
        {
            // Not used. For more information see:
            // ms-help://Inventor/DevelopmentToolsHelp.kl/Content/IGD_Members/ApplicationAddIns/ApplicationAddInServer_M.htm#ExecuteCommand
        }

        public object Automation
        {
            // This property is provided to allow the AddIn to expose an API 
            // of its own to other programs.
            // To create an AddIn API for other programs to interact with, provide
            // a reference to an object here.  
            // The typical technology used is .NET interop. 
            // If you intend this AddIn to be accessible via the .API namespace
            // the AddIn must be loaded 'Exclusively' in the AddIn manager.
            get { return null; }
        }

        /// <summary>
        /// Explicit interface implementation that forwards to the public property, so both routes
        /// return the same value.
        /// </summary>
        object ApplicationAddInServer.Automation
        {
            get { return Automation; }
        }

        #endregion

        #region Ribbon and menu items

        /// <summary>
        /// Adds a "BIMReview" panel holding the export button to the Add-Ins tab of both the
        /// Assembly ribbon and the Part ribbon. It is also run again from the ribbon-reset event
        /// handler.
        /// </summary>
        private void CreateOrUpdateRibbonTools()
        {
            // Add the button to the Add-Ins tab of the Assembly ribbon.
            // Get the Add-Ins tab from the ribbon
            Ribbon assemblyRibbon = mInventorApplication.UserInterfaceManager.Ribbons["Assembly"];
            Ribbon partRibbon     = mInventorApplication.UserInterfaceManager.Ribbons["Part"];
            RibbonTab assemblyAddinsTab = assemblyRibbon.RibbonTabs["id_AddInsTab"];
            RibbonTab partAddinsTab     = partRibbon.RibbonTabs["id_AddInsTab"];
            // The two panels share a display name but use different internal names, one for each
            // ribbon.
            RibbonPanel assemblyToolsPanel = assemblyAddinsTab.RibbonPanels.Add("BIMReview", "BIMReviewAssemblyPanel", mClientId);
            assemblyToolsPanel.CommandControls.AddButton(mExportButton);

            RibbonPanel partToolsPanel     = partAddinsTab.RibbonPanels.Add("BIMReview", "BIMReviewPartPanel", mClientId);
            partToolsPanel.CommandControls.AddButton(mExportButton);
        }

        /// <summary>
        /// The classic interface gets the button only in the assembly environment's panel bar; no
        /// part environment is touched here.
        /// </summary>
        private void CreateOrUpdateClassicTools()
        {
            // Get the classic Tools menu from the user interface manager
            // object in Inventor's GUI
            Inventor.Environment environment = mInventorApplication.UserInterfaceManager.Environments["AMxAssemblyEnvironment"];

            // Add the button to the Add-Ins pannel bar.
            CommandBar commandBar = environment.PanelBar.DefaultCommandBar;
            commandBar.Controls.AddButton(mExportButton);
        }

        /// <summary>
        /// Walks occurrences depth first. An assembly occurrence either becomes a nested Assembly
        /// node, with recursion into its sub-occurrences using that node as parent, or, when it is
        /// flagged as bought-out, becomes one merged entity. A part occurrence is handed to
        /// TraversePart together with its transformation and render style. Occurrences of any other
        /// document type are skipped. The parent is null at the top level.
        /// </summary>
        private void TraverseAssembly(ComponentOccurrences occurrences, Assembly parentAssembly)
        {
            foreach (ComponentOccurrence occurrence in occurrences)
            {
                if (occurrence.DefinitionDocumentType == DocumentTypeEnum.kAssemblyDocumentObject)
                {
                    bool boughtOutComponent = false;

                    Console.WriteLine(@"Assembly: " + occurrence.Name);

                    // The as-cast yields null for a definition of another type;
                    // GetAssemblyAttributes then returns an empty collection and leaves the flag
                    // false.
                    var assemblyComponent = occurrence.Definition as AssemblyComponentDefinition;

                    // The flag is passed by ref because it is set while the property sets are
                    // read, during the same pass that collects the attributes.
                    var attributes = GetAssemblyAttributes(assemblyComponent, ref boughtOutComponent);

                    if (boughtOutComponent)
                    {
                        ComposeAssemblyAsSinglePart(occurrence, parentAssembly, attributes);
                    }
                    else
                    {
                        // The attributes are copied onto the new node before recursing, so they
                        // are in place before any child refers to this node as its parent.
                        Assembly assembly = new Assembly(mModel);
                        assembly.ParentAssembly = parentAssembly;

                        foreach (var attribute in attributes)
                        {
                            assembly.Attributes[attribute.Key] = attribute.Value;
                        }

                        // Passing the new node as parent means that parts and sub-assemblies found
                        // below attach to it rather than to the outer assembly.
                        TraverseAssembly(occurrence.SubOccurrences as ComponentOccurrences, assembly);

                        if (assembly != null)
                        {
                            // The node is added to the model only after its whole subtree has been
                            // walked, so nested assemblies reach the model before the assemblies
                            // that contain them.
                            mModel.AddAssembly(assembly);
                        }
                    }
                }
                else if (occurrence.DefinitionDocumentType == DocumentTypeEnum.kPartDocumentObject)
                {
                    Console.WriteLine(@"Part: " + occurrence.Name);

                    try
                    {
                        StyleSourceTypeEnum sourceType = StyleSourceTypeEnum.kPartRenderStyle;
                        // Only the returned style is used; the reported style source is ignored.
                        var style = occurrence.GetRenderStyle(out sourceType);

                        // The hard cast assumes that a part-type occurrence always has a
                        // PartComponentDefinition; an InvalidCastException would not be caught by
                        // the handler below.
                        TraversePart((PartComponentDefinition)occurrence.Definition, occurrence.Transformation, style, parentAssembly);
                    }
                    catch (COMException)
                    {
                        // ignored
                    }
                }
            }
        }

        /// <summary>
        /// Merges every body under the occurrence into one FacetedSolid and emits a single entity
        /// with an identity matrix, the occurrence's render colour and the assembly's attributes.
        /// GetRecursiveSolid is called with a null parent transformation.
        /// </summary>
        private void ComposeAssemblyAsSinglePart(ComponentOccurrence occurrence, Assembly parentAssembly, AttributeCollection attributes)
        {
            FacetedSolid iSolid = GetRecursiveSolid(occurrence.SubOccurrences as ComponentOccurrences, null);

            StyleSourceTypeEnum sourceType = StyleSourceTypeEnum.kPartRenderStyle;
            var style = occurrence.GetRenderStyle(out sourceType);

            var iMatrix = Matrix4.Identity;
            Color iColor = Color.White;

            // Without a render style the colour stays opaque white.
            if (style != null)
            {
                byte r = 255, g = 255, b = 255;
                style.GetDiffuseColor(out r, out g, out b);
                // Opacity is scaled to an alpha byte and truncated; for example, an opacity of 0.5
                // gives (int)127.5 = 127.
                iColor = Color.FromArgb((int)(style.Opacity * 255), r, g, b);
            }

            var body = new Body(mModel, iSolid);

            var entity = new Entity(mModel, body, iMatrix, iColor);

            foreach (var attribute in attributes)
            {
                entity.Attributes[attribute.Key] = attribute.Value;
            }

            // The entity is recorded twice: under its parent assembly for the hierarchy, and in
            // the model's own entity list.
            if (parentAssembly != null)
            {
                parentAssembly.AddEntity(entity);
            }

            mModel.AddEntity(entity);
        }

        /// <summary>
        /// Builds the attribute set for an assembly. It starts with the three dimension values,
        /// then visits every property in every property set, creating a model attribute definition
        /// the first time a name is seen. The type comes from RetrieveDataType, or string when the
        /// name is not known. A value is stored only if its runtime type equals the definition's
        /// type exactly, or if it is a double for a Mass definition. The bought-out flag is set
        /// during the same pass.
        /// </summary>
        private AttributeCollection GetAssemblyAttributes(AssemblyComponentDefinition assemblyComponent, ref bool boughtOutComponent)
        {
            var attributes = new AttributeCollection();

            if (assemblyComponent != null)
            {
                Length length, width, height;

                // Missing or unreadable dimension parameters come back as zero lengths, so all
                // three keys are always present in the result.
                GetComponentDimensions(assemblyComponent, out length, out width, out height);

                attributes[mModel.GetAttributeDefinition(LengthAttributeKey)] = length;
                attributes[mModel.GetAttributeDefinition(WidthAttributeKey)] = width;
                attributes[mModel.GetAttributeDefinition(HeightAttributeKey)] = height;

                foreach (PropertySet propertySet in ((AssemblyDocument) assemblyComponent.Document).PropertySets) 
                {
                    foreach (Property property in propertySet)
                    {
                        if (property.Name == BoothsBoughtOutAttributeKey)
                        {
                            // The comparison is exact and case-sensitive, so "Yes" or "yes" leaves
                            // the flag false. If the name appears in more than one property set,
                            // the last one visited decides. The property is still exported as an
                            // ordinary attribute below.
                            boughtOutComponent = property.Value.ToString() == "YES";
                        }

                        // Definitions are model-wide, so the first component that introduces a
                        // name fixes its type for every later component.
                        var attribute = mModel.GetAttributeDefinition(property.Name);

                        if (attribute == null && !mNonExportProperties.Contains(property.Name))
                        {
                            var type = RetrieveDataType(property.Name);

                            if (type != null)
                            {
                                attribute = mModel.AddAttributeDefinition(property.Name, type);
                            }
                            else
                            {
                                attribute = mModel.AddAttributeDefinition(property.Name, typeof(string));
                            }
                        }

                        if (attribute != null && property.Value != null)
                        {
                            // The match must be exact. For example, an integer value under a
                            // string definition goes to the else branch and is dropped, since only
                            // the double-to-Mass case is converted.
                            if (property.Value.GetType() == attribute.DataType)
                            {
                                attributes[attribute] = attribute.DataType == typeof (string) ? property.Value.ToString() : property.Value;
                            }
                            else
                            {
                                if (attribute.DataType == typeof(Mass) && property.Value.GetType() == typeof(double))
                                {
                                    // The double is divided by 1000 before the explicit
                                    // conversion, so a value of 2500.0 is stored as (Mass)2.5.
                                    Mass iMass = (Mass) ((double) property.Value/1000.0);
                                    attributes[attribute] = iMass;
                                }
                            }
                        }

                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Same procedure as GetAssemblyAttributes, but for a part document and with no bought-out
        /// check. TraversePart calls it once per body, so each entity gets its own collection.
        /// </summary>
        private AttributeCollection GetPartAttributes(PartComponentDefinition partComponent)
        {
            var attributes = new AttributeCollection();

            if (partComponent != null)
            {
                Length length, width, height;

                GetComponentDimensions(partComponent, out length, out width, out height);

                attributes[mModel.GetAttributeDefinition(LengthAttributeKey)] = length;
                attributes[mModel.GetAttributeDefinition(WidthAttributeKey)] = width;
                attributes[mModel.GetAttributeDefinition(HeightAttributeKey)] = height;

                foreach (PropertySet propertySet in ((PartDocument) partComponent.Document).PropertySets)
                {
                    foreach (Property property in propertySet)
                    {
                        var attribute = mModel.GetAttributeDefinition(property.Name);

                        if (attribute == null && !mNonExportProperties.Contains(property.Name))
                        {
                            var type = RetrieveDataType(property.Name);

                            if (type != null)
                            {
                                attribute = mModel.AddAttributeDefinition(property.Name, type);
                            }
                            else
                            {
                                attribute = mModel.AddAttributeDefinition(property.Name, typeof(string));
                            }
                        }

                        if (attribute != null && property.Value != null)
                        {
                            if (property.Value.GetType() == attribute.DataType)
                            {
                                attributes[attribute] = attribute.DataType == typeof (string) ? property.Value.ToString() : property.Value;
                            }
                            else
                            {
                                if (attribute.DataType == typeof(Mass) && property.Value.GetType() == typeof(double))
                                {
                                    Mass mass = (Mass)((double)property.Value / 1000.0);
                                    attributes[attribute] = mass;
                                }
                            }
                        }
                    }
                }
            }

            return attributes;
        }

        /// <summary>
        /// Merges bodies depth first. For each occurrence it first merges that occurrence's
        /// sub-occurrences recursively, then appends the occurrence's own surface bodies. The first
        /// non-null solid found becomes the accumulator, and each later solid's vertices and facet
        /// index lists are appended to it. The result is null when there are no occurrences or none
        /// of them has cached facets.
        /// </summary>
        private FacetedSolid GetRecursiveSolid(ComponentOccurrences occurrences, Matrix parentTransformation)
        {
            FacetedSolid solid = null;

            if (occurrences != null)
            {
                foreach (ComponentOccurrence occurrence in occurrences)
                {
                    var occurrenceComponent = GetRecursiveSolid(occurrence.SubOccurrences as ComponentOccurrences, null);

                    if (solid == null)
                    {
                        // The accumulator is the child's own solid object, so later Add calls
                        // change that object in place.
                        solid = occurrenceComponent;
                    }
                    else if (occurrenceComponent != null)
                    {
                        solid.Add(occurrenceComponent.Vertices, occurrenceComponent.Faces.Select(facet => facet.Indices).ToList());
                    }

                    foreach (SurfaceBody body in occurrence.SurfaceBodies)
                    {
                        // A solid that is not a FacetedSolid becomes null here and is skipped.
                        var occurrenceSolid = CreateSolidFromSurfaceBody(body) as FacetedSolid;

                        if (occurrenceSolid != null)
                        {
                            // The solid keeps the identity matrix unless both a parent
                            // transformation and an occurrence transformation are present.
                            Matrix4 matrix4 = Matrix4.Identity;

                            if (parentTransformation != null && occurrence.Transformation != null)
                            {
                                double[] matrixData = new double[0];

                                parentTransformation.GetMatrixData(ref matrixData);
                                occurrence.Transformation.GetMatrixData(ref matrixData);

                                matrix4 = new Matrix4(matrixData);
                                matrix4.Transpose();
                            }

                            // Transform changes the solid in place before it is merged into the
                            // accumulator.
                            occurrenceSolid.Transform(matrix4);

                            if (solid == null)
                            {
                                solid = occurrenceSolid;
                            }
                            else if (occurrenceSolid != null)
                            {
                                solid.Add(occurrenceSolid.Vertices, occurrenceSolid.Faces.Select(facet => facet.Indices).ToList());
                            }
                        }
                    }
                }
            }

            return solid;
        }

        /// <summary>
        /// Creates one entity for each surface body of the part that yields a solid. Each entity
        /// carries the placement matrix, a colour from the render style (white when there is none)
        /// and the part's attributes. Each entity is added to the parent assembly, if one is given,
        /// and always to the model. A standalone part export passes a null matrix, style and
        /// parent.
        /// </summary>
        private void TraversePart(PartComponentDefinition component, Matrix inventorMatrix, RenderStyle style, Assembly parentAssembly)
        {
            foreach (SurfaceBody inventorBody in component.SurfaceBodies)
            {
                // The document is looked up inside the loop; if it is not a PartDocument, every
                // body is skipped.
                var partDocument = component.Document as PartDocument;

                if (partDocument != null)
                {
                    var solid = CreateSolidFromSurfaceBody(inventorBody);

                    if (solid != null)
                    {
                        var iMatrix = Matrix4.Identity;

                        if (inventorMatrix != null)
                        {
                            // GetMatrixData fills the empty array by ref with the sixteen matrix
                            // values; these are loaded into a Matrix4 and transposed before use.
                            double[] matrixData = new double[0];

                            inventorMatrix.GetMatrixData(ref matrixData);

                            iMatrix = new Matrix4(matrixData);
                            iMatrix.Transpose();
                        }

                        Color iColor = Color.White;

                        if (style != null)
                        {
                            byte r = 255, g = 255, b = 255;
                            style.GetDiffuseColor(out r, out g, out b);
                            iColor = Color.FromArgb((int)(style.Opacity * 255), r, g, b);
                        }

                        Body body;

                        // The two solid kinds use different Body constructors, so the concrete
                        // type is checked before choosing one.
                        if (solid is BrepSolid)
                        {
                            body = new Body(mModel, (BrepSolid)solid, false);
                        }
                        else
                        {
                            body = new Body(mModel, (FacetedSolid)solid);
                        }

                        var entity = new Entity(mModel, body, iMatrix, iColor);

                        var attributes = GetPartAttributes(component);

                        foreach (var attribute in attributes)
                        {
                            entity.Attributes[attribute.Key] = attribute.Value;
                        }

                        if (parentAssembly != null)
                        {
                            parentAssembly.AddEntity(entity);
                        }

                        mModel.AddEntity(entity);
                    }
                }
            }
        }

        /// <summary>
        /// Converts an Inventor body into a solid. The facet branch builds a FacetedSolid from the
        /// triangles Inventor has already cached on the body. The other branch rebuilds the
        /// topology as a B-rep from vertices, edges, coedge loops, faces and shells.
        /// </summary>
        private ISolid CreateSolidFromSurfaceBody(SurfaceBody inventorBody)
        {
            bool useTessellation = true;

            if (useTessellation)
            {
                int tessPointCount = 0;
                int tessCount = 0;
                double[] tessPointCoordinates = new double[0];
                double[] tessNormals = new double[0];
                int[] tessIndices = new int[0];
                int numCoord = 0;
                double[] tolerances = new double[0];

                // Only tolerances of facets that already exist are queried; no new tessellation is
                // computed here.
                inventorBody.GetExistingFacetTolerances(out numCoord, out tolerances);
                if (tolerances == null || tolerances.Length == 0)
                {
                    return null;
                }
                // Only the first existing tolerance is used. If the body has no cached facets, the
                // tolerance array is empty and no solid is returned.
                inventorBody.GetExistingFacets(tolerances.First(), out tessPointCount, out tessCount, out tessPointCoordinates, out tessNormals, out tessIndices);

                List<Vector3> vertices = new List<Vector3>();
                List<List<int>> triangles = new List<List<int>>();

                // The coordinates arrive as a flat list of x, y, z triples, so point k is at
                // positions 3k to 3k+2; for example, six values give two vertices.
                for (int i = 0; i < tessPointCoordinates.Length; i = i + 3)
                {
                    vertices.Add(new Vector3(tessPointCoordinates[i], tessPointCoordinates[i+1], tessPointCoordinates[i+2]));
                }

                for (int i = 0; i < tessIndices.Length; i = i + 3)
                {
                    // Inventor's facet indices start at 1, so each one is reduced by one to index
                    // the zero-based vertex list; for example, the triple (1, 2, 3) becomes (0, 1,
                    // 2).
                    triangles.Add(new List<int>(new[] { tessIndices[i] - 1, tessIndices[i + 1] - 1, tessIndices[i + 2] - 1 }));
                }

                var iSolid = new FacetedSolid(vertices, triangles);

                return iSolid;
            }
            else
            {
                var iEdges = new List<SolidModel.Edge>();
                var iFaces = new List<SolidModel.Face>();
                var iShells = new List<SolidModel.Shell>();

                // Each Inventor vertex is converted once, so edges that meet at a vertex share one
                // SolidModel.Vertex object.
                Dictionary<Inventor.Vertex, SolidModel.Vertex> pVertices = new Dictionary<Inventor.Vertex, SolidModel.Vertex>();
                foreach (Inventor.Vertex invVertex in inventorBody.Vertices)
                {
                    pVertices.Add(invVertex, new SolidModel.Vertex(new Vector3(invVertex.Point.X, invVertex.Point.Y, invVertex.Point.Z)));
                }

                Dictionary<Inventor.Edge, SolidModel.Edge> iEdgesDict = new Dictionary<Inventor.Edge, SolidModel.Edge>();
                // Edges whose curve type has no mapping return null and are kept out of the
                // dictionary, so edge uses that refer to them are dropped when the loops are
                // built.
                foreach (Inventor.Edge invEdge in inventorBody.Edges)
                {
                    SolidModel.Edge iEdge = CreateEdgeFromInventorEdge(invEdge, pVertices);

                    if (iEdge != null)
                    {
                        iEdgesDict.Add(invEdge, iEdge);
                    }
                }

                Hashtable processedEdgesTable = new Hashtable();

                foreach (FaceShell invShell in inventorBody.FaceShells)
                {
                    foreach (Inventor.Face invFace in invShell.Faces)
                    {
                        List<SolidModel.Loop> iLoops = new List<SolidModel.Loop>();

                        foreach (EdgeLoop invLoop in invFace.EdgeLoops)
                        {
                            List<SolidModel.Coedge> iCoedges = new List<SolidModel.Coedge>();

                            foreach (EdgeUse invEdgeUse in invLoop.EdgeUses)
                            {
                                SolidModel.Edge iEdge = null;

                                if (iEdgesDict.ContainsKey(invEdgeUse.Edge))
                                {
                                    iEdge = iEdgesDict[invEdgeUse.Edge];
                                }

                                if (iEdge != null)
                                {
                                    // An edge use that runs against its edge's direction becomes a
                                    // reversed coedge that refers to the same shared edge.
                                    SolidModel.Coedge.Direction iDirection = invEdgeUse.IsOpposedToEdge ? SolidModel.Coedge.Direction.Reversed : SolidModel.Coedge.Direction.Forward;

                                    iCoedges.Add(new SolidModel.Coedge(null, iEdge, iDirection));
                                }
                            }

                            if (iCoedges.Count > 0)
                            {
                                // The outer loop is inserted at index 0 so that it comes first,
                                // and inner loops follow in the order they are found. A loop with
                                // no convertible edges is dropped entirely.
                                if (invLoop.IsOuterEdgeLoop)
                                {
                                    iLoops.Insert(0, new SolidModel.Loop(iCoedges.ToArray()));
                                }
                                else
                                {
                                    iLoops.Add(new SolidModel.Loop(iCoedges.ToArray()));
                                }
                            }
                        }

                        SolidModel.Surface iSurface = CreateSurfaceFromInventorFace(invFace);

                        // A face is kept only if its surface converts and it has at least one
                        // loop; if its parameterisation is reversed, the surface is reversed
                        // first.
                        if (iSurface != null && iLoops.Count > 0)
                        {
                            if (invFace.IsParamReversed)
                            {
                                iSurface.Reverse();
                            }

                            iFaces.Add(new SolidModel.Face(iSurface, iLoops.ToArray()));
                        }
                    }

                    if (iFaces.Count > 0)
                    {
                        iShells.Add(new SolidModel.Shell(iFaces.ToArray()));
                    }
                }

                BrepSolid iBrep = null;

                // All shells go into a single lump; with no shells, null is returned.
                if (iShells.Count > 0)
                {
                    SolidModel.Lump iLump = new SolidModel.Lump(iShells.ToArray());

                    iBrep = new BrepSolid(iLump);
                }

                return iBrep;
            }
        }

        /// <summary>
        /// Converts one Inventor edge into a SolidModel edge between the two mapped end vertices.
        /// Circles and circular arcs become an Arc defined by centre, normal and radius, with no
        /// start or end angle; the extent comes only from the end vertices. Lines and line segments
        /// become straight edges with no curve. Any other curve type returns null. The vertex
        /// lookups throw if an end vertex is not in the map.
        /// </summary>
        private SolidModel.Edge CreateEdgeFromInventorEdge(Inventor.Edge inventorEdge, Dictionary<Inventor.Vertex, SolidModel.Vertex> vertexMap)
        {
            switch (inventorEdge.GeometryType)
            {
                case CurveTypeEnum.kCircleCurve:
                    var inventorCircle = (Inventor.Circle)inventorEdge.Geometry;

                    SolidModel.Arc iArc = new SolidModel.Arc(new Vector3(inventorCircle.Center.X, inventorCircle.Center.Y, inventorCircle.Center.Z),
                                                   new Vector3(inventorCircle.Normal.X, inventorCircle.Normal.Y, inventorCircle.Normal.Z),
                                                   inventorCircle.Radius);

                    return new SolidModel.Edge(vertexMap[inventorEdge.StartVertex], vertexMap[inventorEdge.StopVertex], iArc);
                case CurveTypeEnum.kCircularArcCurve:
                    
                    var inventorArc = (Inventor.Arc3d)inventorEdge.Geometry;

                    SolidModel.Arc iArc2 = new SolidModel.Arc(new Vector3(inventorArc.Center.X, inventorArc.Center.Y, inventorArc.Center.Z), new Vector3(inventorArc.Normal.X, inventorArc.Normal.Y, inventorArc.Normal.Z), inventorArc.Radius);

                    return new SolidModel.Edge(vertexMap[inventorEdge.StartVertex], vertexMap[inventorEdge.StopVertex], iArc2);
                case CurveTypeEnum.kEllipseFullCurve:
                    var inventorEllipse = (Inventor.EllipseFull)inventorEdge.Geometry;

                    var majorVector = new Vector3(inventorEllipse.MajorAxisVector.X, inventorEllipse.MajorAxisVector.Y, inventorEllipse.MajorAxisVector.Z);
                    var normalVector = new Vector3(inventorEllipse.Normal.X, inventorEllipse.Normal.Y, inventorEllipse.Normal.Z);

                    // The major direction is normalised and its length is used as the major
                    // radius. The minor direction is the product of the normal and the major
                    // vector, normalised. The minor radius is the ratio times the major length;
                    // for example, a major length of 10 and a ratio of 0.4 give a minor radius of
                    // 4.
                    SolidModel.Ellipse iEllipse = new SolidModel.Ellipse(new Vector3(inventorEllipse.Center.X, inventorEllipse.Center.Y, inventorEllipse.Center.Z),
                                                             majorVector.GetNormalizedCopy(),
                                                             inventorEllipse.MajorAxisVector.Length,
                                                             (normalVector * majorVector).GetNormalizedCopy(),
                                                             inventorEllipse.MinorMajorRatio * inventorEllipse.MajorAxisVector.Length);

                    return new SolidModel.Edge(vertexMap[inventorEdge.StartVertex], vertexMap[inventorEdge.StopVertex], iEllipse);
                case CurveTypeEnum.kEllipticalArcCurve:
                    var inventorEllipticalArc = (Inventor.EllipticalArc)inventorEdge.Geometry;

                    // For an elliptical arc, the axis vectors and radii are passed through as
                    // given, with no normalisation.
                    SolidModel.Ellipse iEllipticalArc = new SolidModel.Ellipse(new Vector3(inventorEllipticalArc.Center.X, inventorEllipticalArc.Center.Y, inventorEllipticalArc.Center.Z),
                                                                   new Vector3(inventorEllipticalArc.MajorAxis.X, inventorEllipticalArc.MajorAxis.Y, inventorEllipticalArc.MajorAxis.Z),
                                                                   inventorEllipticalArc.MajorRadius,
                                                                   new Vector3(inventorEllipticalArc.MinorAxis.X, inventorEllipticalArc.MinorAxis.Y, inventorEllipticalArc.MinorAxis.Z),
                                                                   inventorEllipticalArc.MinorRadius);

                    return new SolidModel.Edge(vertexMap[inventorEdge.StartVertex], vertexMap[inventorEdge.StopVertex], iEllipticalArc);
                case CurveTypeEnum.kLineCurve:
                case CurveTypeEnum.kLineSegmentCurve:
                    return new SolidModel.Edge(vertexMap[inventorEdge.StartVertex], vertexMap[inventorEdge.StopVertex]);
                default:
                    return null;
            }
        }

        /// <summary>
        /// Maps known property names to attribute types using an exact, case-sensitive match. Any
        /// other name returns null, and the callers then create a string definition. "Mass" maps to
        /// Mass, which enables the double conversion in the attribute readers.
        /// </summary>
        private Type RetrieveDataType(string name)
        {
            Type type = null;

            switch (name)
            {
                case "Author":
                case "Comments":
                case "Keywords":
                case "Last Saved By":
                case "Revision Number":
                case "Subject":
                case "Title":
                case "Category":
                case "Company":
                case "Manager":
                case "Authority":
                case "Catalog Web Link":
                case "Categories":
                case "Checked By":
                case "Cost Center":
                case "Description":
                case "Designer":
                case "Document SubType Name":
                case "Engineer":
                case "Engr Approved By":
                case "Language":
                case "Manufacturer":
                case "Material":
                case "Mfg Approved By":
                case "Part Number":
                case "Project":
                case "Size Designation":
                case "Standard":
                case "Standard Revision":
                case "Standards Organization":
                case "Stock Number":
                case "Template Row":
                case "User Status":
                case "Vendor":
                case "Weld Material":
                    type = typeof(String);
                    break;
                case "Defer Updates":
                case "Parameterized Template":
                    type = typeof(Boolean);
                    break;
                case "Mass":
                    type = typeof(Mass);
                    break;
                case "Creation Time":
                    type = typeof(DateTime);
                    break;
            }

            return type;
        }

        /// <summary>
        /// Must run after mModel is created and before any traversal, so that the dimension lookups
        /// in the attribute readers find these three definitions.
        /// </summary>
        private void CreateAttributeDefinitions()
        {
            mModel.AddAttributeDefinition(LengthAttributeKey, typeof(Length));
            mModel.AddAttributeDefinition(WidthAttributeKey, typeof(Length));
            mModel.AddAttributeDefinition(HeightAttributeKey, typeof(Length));
        }

        /// <summary>
        /// Reads the Length, Width and Height parameters, each on its own, from the component.
        /// Inventor reports lengths in centimetres, so each value is multiplied by 10 and rounded
        /// to one decimal place, away from zero. For example, 12.345 cm becomes 123.45, which
        /// rounds to 123.5 mm. A missing parameter or a value that cannot be cast to double is
        /// caught and gives a zero length.
        /// </summary>
        private void GetComponentDimensions(PartComponentDefinition component, out Length length, out Length width, out Length height)
        {
            try
            {
                var lengthParameter = component.Parameters[LengthAttributeKey];
                length = new Length { Millimeters = (Math.Round((double)lengthParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                length = (Length)0;
            }

            try
            {
                var widthParameter = component.Parameters[WidthAttributeKey];
                width = new Length { Millimeters = (Math.Round((double)widthParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                width = (Length)0;
            }

            try
            {
                var heightParameter = component.Parameters[HeightAttributeKey];
                height = new Length { Millimeters = (Math.Round((double)heightParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                height = (Length)0;
            }
        }

        /// <summary>
        /// Assembly overload with the same lookup, unit scaling, rounding and zero fallback as the
        /// part version.
        /// </summary>
        private void GetComponentDimensions(AssemblyComponentDefinition component, out Length length, out Length width, out Length height)
        {
            try
            {
                var lengthParameter = component.Parameters[LengthAttributeKey];
                length = new Length { Millimeters = (Math.Round((double)lengthParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                length = (Length)0;
            }

            try
            {
                var widthParameter = component.Parameters[WidthAttributeKey];
                width = new Length { Millimeters = (Math.Round((double)widthParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                width = (Length)0;
            }

            try
            {
                var heightParameter = component.Parameters[HeightAttributeKey];
                height = new Length { Millimeters = (Math.Round((double)heightParameter.Value * 10, 1, MidpointRounding.AwayFromZero)) };
            }
            catch (Exception)
            {
                height = (Length)0;
            }
        }

        private double GetConversionFactor(string unit)
        {
            switch (unit)
            {
                case "mm":
                    return 10;
                case "cm":
                    return 1;
                case "m":
                    return 100;
                case "in":
                    return 2.54;
                case "ft":
                    return 30.48;
                case "micron":
                    return 0.0001;
                case "nauticalMile":
                    return 185200;
                case "mil":
                    return 0.00254;
                default:
                    return 1;
            }
        }

        #endregion
        #region Event handlers

        //Export button event.
        private void ExportButton_OnExecute(NameValueMap Context)
        {
            var activeDocument = mInventorApplication.ActiveDocument;

            // A new document and model are created on every click, so each export starts from an
            // empty model.
            mStruWalkerDocument = new StruWalkerDocument(TALLENEX.Applications.StruWalker.Controls.UnitSystemType.UKCustomary | TALLENEX.Applications.StruWalker.Controls.UnitSystemType.Metric);
            mModel = new StruWalkerModel(TALLENEX.Applications.StruWalker.Controls.StruWalkerModel.ModelSource.Camera);
            // The model takes the display name of the active document without its extension.
            mModel.Name = Path.GetFileNameWithoutExtension(mInventorApplication.ActiveDocument.DisplayName);
            // A new GUID is generated each time, so exporting the same file twice gives two
            // different identifiers.
            mModel.Identifier = Guid.NewGuid().ToString();
            // The model rotation is the rotation that turns the Y axis onto the Z axis.
            mModel.ModelRotation = Vector3.YAxis.GetRotationTo(Vector3.ZAxis).GetRotationMatrix();

            CreateAttributeDefinitions();

            // An assembly is walked from its top-level occurrences with no parent. A part is
            // walked with no matrix, style or parent, so it gets the identity placement and white
            // colour. Any other document type leaves the model empty, but it is still offered for
            // saving.
            if (mInventorApplication.ActiveDocument is AssemblyDocument)
            {
                TraverseAssembly(((AssemblyDocument)mInventorApplication.ActiveDocument).ComponentDefinition.Occurrences, null);
            }
            else if (mInventorApplication.ActiveDocument is PartDocument)
            {
                TraversePart(((PartDocument) mInventorApplication.ActiveDocument).ComponentDefinition, null, null, null);
            }

            // The model is attached before the dialog opens; cancelling the dialog writes nothing
            // and discards the export.
            mStruWalkerDocument.AddModel(mModel);

            using (SaveFileDialog saveDialog = new SaveFileDialog())
            {
                // The file filter offers only the .bswx extension.
                saveDialog.Filter = StruCadSystemStrings.StruWalkerFileCaption + " (*.bswx)|*.bswx";

                if (saveDialog.ShowDialog() == DialogResult.OK)
                {
                    mStruWalkerDocument.SerializeToFile(saveDialog.FileName, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());
                }
            }
        }

        #endregion event handlers

        #region UserInterfaceEvents

        /// <summary>
        /// When Inventor resets command bars, the button is added again to each reset bar that is
        /// the assembly panel bar's default command bar.
        /// </summary>
        private void ToolEvents_OnResetCommandBars(ObjectsEnumerator CommandBars, NameValueMap Context)
        {
            UserInterfaceManager userInterfaceManager = mInventorApplication.UserInterfaceManager;

            var environment = userInterfaceManager.Environments["AMxAssemblyEnvironment"];

            foreach (CommandBar commandBar in CommandBars)
            {
                if (commandBar == environment.PanelBar.DefaultCommandBar)
                {
                    commandBar.Controls.AddButton(mExportButton);
                }
            }
        }

        private void ToolEvents_OnResetEnvironments(ObjectsEnumerator Environments, NameValueMap Context)
        {
        }

        /// <summary>
        /// A ribbon reset rebuilds the BIMReview panels on both ribbons.
        /// </summary>
        private void ToolEvents_OnResetRibbonInterface(NameValueMap Context)
        {
            CreateOrUpdateRibbonTools();
        }

        #endregion UserInterfaceEvents

        /// <summary>
        /// Returns the class's Guid attribute value in braces, for example
        /// "{0d5a5992-aa86-4f1e-a713-4066a92b6434}". Any failure, such as a type with no Guid
        /// attribute, gives an empty string.
        /// </summary>
        private static string AddInGuid(Type t)
        {
            string guidString = String.Empty;

            try
            {
                object[] customAttributes = t.GetCustomAttributes(typeof(GuidAttribute), false);
                GuidAttribute guidAttribute = (GuidAttribute)customAttributes[0];
                guidString = "{" + guidAttribute.Value.ToString() + "}";
            }
            catch { }

            return guidString;
        }
    }
}
