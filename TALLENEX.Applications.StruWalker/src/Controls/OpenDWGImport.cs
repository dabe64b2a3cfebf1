/*
 * Imports a DWG drawing into a StruWalkerModel through the Teigha libraries. LoadModel opens the
 * file and walks model space, and also paper space if model space gave no wire geometry.
 * ProcessBlockTableRecord hands each entity to ProcessEntity, which dispatches it by type. Lines,
 * polylines, splines, curves, hatches and text become vertex lists with edge loops, are
 * transformed into world coordinates and merged into the shared mLinesSolid, which becomes one
 * body at the end. Polyface meshes and proxy entities each become their own entity at once, and
 * block references, dimensions and leaders recurse with a composed transform.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Teigha.Core;
using Teigha.TD;

namespace TALLENEX.Applications.StruWalker.Controls
{
    public sealed class OpenDWGImport : BaseImport
    {
        /// <summary>
        /// Extent coordinates whose magnitude equals this value make ProcessProxyObject skip the
        /// proxy, since the box would be unbounded.
        /// </summary>
        private const Double OpenDWGInfinity = 1.0E+20;

        /// <summary>
        /// Read by LoadModel when the background worker runs, so it must be set before the worker
        /// starts.
        /// </summary>
        private String mFilePath;
        private StruWalkerModel mModel;

        /// <summary>
        /// Optional; when set, LoadModel turns it into the model transform. It stays null with the
        /// first two constructors.
        /// </summary>
        private TALLENEX.Shared.Geometry.SolidModel.Plane mDrawingPlane;

        /// <summary>
        /// Collects all wire geometry (edges without faces) in world coordinates. It is null until
        /// the first entity adds to it: the first contributor either creates it or, for text,
        /// becomes it, and later ones append. LoadModel also uses its null state to decide whether
        /// paper space is read.
        /// </summary>
        private TALLENEX.Shared.Geometry.SolidModel.FacetedSolid mLinesSolid;

        public OpenDWGImport(Boolean importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        public OpenDWGImport(Boolean importToExistingDocument, Boolean useAlternateImportHandling)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
        }

        public OpenDWGImport(Boolean importToExistingDocument, TALLENEX.Shared.Geometry.SolidModel.Plane drawingPlane)
            : base(importToExistingDocument)
        {
            mDrawingPlane = drawingPlane;
        }

        public OpenDWGImport(Boolean importToExistingDocument, Boolean useAlternateImportHandling, TALLENEX.Shared.Geometry.SolidModel.Plane drawingPlane)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
            mDrawingPlane = drawingPlane;
        }

        /// <summary>
        /// LoadModel reads mFilePath, so the path is stored before the worker is started; a second
        /// call while the worker is busy would overwrite the path in use.
        /// </summary>
        public void AsynchronousReadRealDWGFile(String filename)
        {
            mFilePath = filename;

            mBackgroundWorker.RunWorkerAsync();
        }

        protected override StruWalkerModel LoadModel()
        {
            // A new model is built on every load; the Process methods add their entities to this
            // field.
            mModel = new StruWalkerModel(StruWalkerModel.ModelSource.DWG);

            mModel.Name = Path.GetFileNameWithoutExtension(mFilePath);

            // Only fills the identifier when the new model does not already carry one, giving each
            // imported model a fresh GUID string.
            if (String.IsNullOrEmpty(mModel.Identifier))
                mModel.Identifier = Guid.NewGuid().ToString();

            mModel.ModelScale = Vector3.One * 1000.0;

            MemoryManager memoryManager = MemoryManager.GetMemoryManager();

            // Two nested memory transactions wrap all Teigha work; the finally block stops them in
            // reverse order before shutting the library down.
            MemoryTransaction mt = memoryManager.StartTransaction();

            BIMReviewHostAppServices hostApp = new BIMReviewHostAppServices();

            ExSystemServices svcs = new ExSystemServices();

            // The runtime must be initialized, and the field evaluator module loaded, before
            // readFile and oddbEvaluateFields are called.
            Teigha.TD.TD_Db.odInitialize(svcs);

            Globals.odrxDynamicLinker().loadModule("ExFieldEvaluator");

            MemoryTransaction mt1 = memoryManager.StartTransaction();

            try
            {
            // Opens the file read-only with no share restriction and an empty password; a null
            // database skips all processing but still runs the cleanup below.
            OdDbDatabase db = hostApp.readFile(mFilePath, true, false, FileShareMode.kShareDenyNo, "");

            if (db != null)
            {
                // Field values are evaluated before the walk so that text entities carry their
                // evaluated contents.
                TD_Db.oddbEvaluateFields(db, 1);

                OdDbBlockTableRecord space = db.getModelSpaceId().safeOpenObject() as OdDbBlockTableRecord;

                // Model space is walked with the identity transform and progress reporting on;
                // nested blocks report no progress.
                ProcessBlockTableRecord(space, Matrix4.Identity, true);

                // Paper space is a fallback: it is read only when model space added no wire
                // geometry. Meshes and proxies go straight to the model, so a model space holding
                // only those still leads to a paper space read.
                if (mLinesSolid == null)
                {
                    OdDbBlockTableRecord space1 = db.getPaperSpaceId().safeOpenObject() as OdDbBlockTableRecord;

                    ProcessBlockTableRecord(space1, Matrix4.Identity, true);
                }
            }
            }
            finally
            {
            memoryManager.StopTransaction(mt1);

            memoryManager.StopTransaction(mt);

            memoryManager.StopAll();

            TD_Db.odUninitialize();
            Helpers.odUninit();
            }

            // All merged wire geometry becomes one body under one root entity with the identity
            // transform, because its vertices are already in world coordinates.
            if (mLinesSolid != null)
            {
                Body body = new Body(mModel, mLinesSolid);

                Entity rootEntity = new Entity(mModel, body, Matrix4.Identity);

                mModel.AddEntity(rootEntity);
            }

            // Maps the drawing's XY plane onto the given plane: rotate Z onto the plane normal,
            // then offset along the normal. Example: normal (0,0,1) with distance 5 gives no
            // rotation and an offset of (0,0,-5).
            if (mDrawingPlane != null)
            {
                Vector3 startVector = Vector3.ZAxis;

                Quaternion planeRotation = startVector.GetRotationTo(mDrawingPlane.Normal);

                Vector3 offset = mDrawingPlane.Normal * -mDrawingPlane.Distance;

                mModel.ModelTransform = Matrix4.ComposeMatrix(planeRotation.GetRotationMatrix(), Vector3.One, offset);
            }

            return mModel;
        }

        /// <summary>
        /// Iterates the record's entities once to count them (only when reporting progress) and
        /// once to process them, so the percentage can be computed against the total.
        /// </summary>
        private void ProcessBlockTableRecord(OdDbBlockTableRecord tableRecord, Matrix4 parentTransform, Boolean reportProgress)
        {
            OdDbObjectIterator entityIterator = tableRecord.newIterator();

            Int32 numberOfEntities = 0;
            Int32 processedEntities = 0;

            if (reportProgress)
            {
                entityIterator.start();
                while (!entityIterator.done())
                {
                    numberOfEntities++;
                    entityIterator.step();
                }
            }

            entityIterator.start();

            while (!entityIterator.done())
            {
                OdDbEntity entity = entityIterator.entity();

                ProcessEntity(entity, parentTransform);

                if (reportProgress)
                {
                    // Progress is reported before the counter increases, so the first entity
                    // reports 0. Example: 4 entities report 0, 25, 50 and 75, never 100. Zero
                    // entities never reach this line, so the division by zero cannot run.
                    BackgroundWorker.ReportProgress((Int32)((Single)100 / numberOfEntities * processedEntities));
                    processedEntities++;
                }

                entityIterator.step();
            }
        }

        /// <summary>
        /// Dispatches one entity by type. Each branch returns, so the first matching test wins.
        /// Line, polyline and spline are tested before the broader OdDbCurve test so they get their
        /// own handling, and types matching no test add nothing to the model.
        /// </summary>
        private void ProcessEntity(OdDbEntity entity, Matrix4 parentTransform)
        {
            // Writes each entity's class names and layer to the console as a trace of the walk.
            Console.WriteLine();
            Console.WriteLine(entity.isA().ToString());
            Console.WriteLine(entity.GetType().Name);
            Console.WriteLine("Layer = {0}", entity.layer());

            // Opens each object in the entity's field dictionary in turn; nothing read here is
            // kept.
            if (entity.hasFields())
            {
                OdDbDictionary dict = entity.getFieldDictionary().safeOpenObject() as OdDbDictionary;

                if (dict != null)
                {
                    OdDbDictionaryIterator iter = dict.newIterator();
                    while (!iter.done())
                    {
                        iter.objectId().safeOpenObject();

                        iter.next();
                    }
                }
            }

            if (entity is OdDbLine)
            {
                ProcessLine((OdDbLine)entity, parentTransform);

                return;
            }

            if (entity is OdDbPolyline)
            {
                ProcessPolyLine((OdDbPolyline)entity, parentTransform);

                return;
            }

            if (entity is OdDbSpline)
            {
                ProcessSpline((OdDbSpline)entity, parentTransform);

                return;
            }

            if (entity is OdDbCurve) //Arcs Circles and Ellipses share this base class
            {
                ProcessCurve((OdDbCurve)entity, parentTransform);

                return;
            }

            if (entity is OdDbPolyFaceMesh)
            {
                ProcessPolyFaceMesh((OdDbPolyFaceMesh)entity, parentTransform);

                return;
            }

            if (entity is OdDbProxyEntity)
            {
                ProcessProxyObject((OdDbProxyEntity)entity, parentTransform);

                return;
            }

            // A block reference is expanded in place: its block transform is composed after the
            // parent's, so the geometry of nested references is placed through every level.
            // Progress is off for the inner walk.
            if (entity is OdDbBlockReference)
            {
                OdDbBlockReference reference = (OdDbBlockReference)entity;

                OdGeMatrix3d referenceTransform = reference.blockTransform();
                Matrix4 transformMatrix = ConvertOdGeMatrix(referenceTransform);

                OdDbBlockTableRecord blockRecord = reference.blockTableRecord().safeOpenObject() as OdDbBlockTableRecord;

                if (blockRecord != null)
                {
                    ProcessBlockTableRecord(blockRecord, parentTransform * transformMatrix, false);
                }

                return;
            }

            if (entity is OdDbMText)
            {
                ProcessMText((OdDbMText)entity, parentTransform);

                return;
            }

            if (entity is OdDbText)
            {
                ProcessText((OdDbText)entity, parentTransform);

                return;
            }

            if (entity is OdDbImage)
            {
                ProcessImage((OdDbImage)entity);

                return;
            }

            if (entity is OdDbHatch)
            {
                ProcessHatch((OdDbHatch)entity, parentTransform);

                return;
            }

            if (entity is OdDbDimension)
            {
                ProcessDimension((OdDbDimension)entity, parentTransform);

                return;
            }

            if (entity is OdDbMLeader)
            {
                ProcessLeader((OdDbMLeader)entity, parentTransform);

                return;
            }

            if (entity is OdDbViewport)
            {
                OdDbViewport viewport = entity as OdDbViewport;

                if (viewport != null)
                    return;
            }
        }

        /// <summary>
        /// Adds a hatch twice over. The exploded pieces go through ProcessEntity, and the loop
        /// boundaries are sampled into 2D points at z = 0, moved by the hatch's compound transform
        /// and merged as edge loops.
        /// </summary>
        private void ProcessHatch(OdDbHatch hatch, Matrix4 parentTransform)
        {
            Int32 vertexIndex = 0;

            List<Vector3> vertices = new List<Vector3>();
            List<List<Int32>> coveredEdgesLoops = new List<List<Int32>>();

            OdRxObjectPtrArray entityArray = new OdRxObjectPtrArray();
            // Exploded pieces carry the same parent transform, and each is dispatched like any
            // other entity, including further recursion.
            hatch.explode(entityArray);

            for (int i = 0; i < entityArray.Count; i++)
            {
                ProcessEntity((OdDbEntity)entityArray[i], parentTransform);
            }

            for (int i = 0; i < hatch.numLoops(); i++)
            {
                OdDbHatch.HatchLoopType hatchlooptype = (OdDbHatch.HatchLoopType)hatch.loopTypeAt(i);
                // The loop type is a bit set; a loop with the polyline bit adds an empty index
                // list, while every other loop is read edge by edge.
                if ((hatchlooptype & OdDbHatch.HatchLoopType.kPolyline) != 0)
                {
                    List<Int32> loopIndices = new List<Int32>();

                    OdGePoint2dArray occurrence = new OdGePoint2dArray();
                    OdGeDoubleArray doubleArray = new OdGeDoubleArray();
                    hatch.getLoopAt(i, occurrence, doubleArray);

                    coveredEdgesLoops.Add(loopIndices);
                }
                else
                {
                    OdGe.EntityId edgeType;

                    EdgeArray edgeArray = new EdgeArray();
                    hatch.getLoopAt(i, edgeArray);

                    for (Int32 j = 0; j < edgeArray.Count; j++)
                    {
                        // Each edge gets its own index list, so every edge becomes a separate open
                        // polyline rather than one closed loop.
                        List<Int32> loopIndices = new List<Int32>();

                        OdGeCurve2d curve = edgeArray[j];
                        OdGeInterval interval = new OdGeInterval();

                        curve.getInterval(interval);

                        double start, end;
                        interval.getBounds(out start, out end);

                        edgeType = curve.type();

                        // A straight edge needs only its two end points.
                        if (edgeType == OdGe.EntityId.kLineSeg2d)
                        {
                            OdGePoint2d x = curve.evalPoint(start);
                            vertices.Add(new Vector3(x.x, x.y, 0.0));
                            loopIndices.Add(vertexIndex);
                            vertexIndex++;

                            x = curve.evalPoint(end);
                            vertices.Add(new Vector3(x.x, x.y, 0.0));
                            loopIndices.Add(vertexIndex);
                            vertexIndex++;
                        }
                        else
                        {
                            OdGePoint2d x = curve.evalPoint(start);
                            vertices.Add(new Vector3(x.x, x.y, 0.0));
                            loopIndices.Add(vertexIndex++);

                            // Curved edges are sampled in steps of 25/600 = 1/24 of the parameter
                            // range. Only strictly interior parameters are kept, since the ends
                            // are added on their own. Example: range 0 to 2.4 gives step 0.1, so
                            // the points are start, about 23 interior points and end.
                            for (Double stepStart = 0.0; stepStart < (Double)1; stepStart += (Double)25 / 600)
                            {
                                Double param = start + stepStart * (end - start);
                                if (param > start && param < end)
                                {
                                    x = curve.evalPoint(param);
                                    vertices.Add(new Vector3(x.x, x.y, 0.0));
                                    loopIndices.Add(vertexIndex++);
                                }
                            }

                            x = curve.evalPoint(end);
                            vertices.Add(new Vector3(x.x, x.y, 0.0));
                            loopIndices.Add(vertexIndex++);
                        }
                        coveredEdgesLoops.Add(loopIndices);
                    }
                }
            }

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            // When no compound transform is available the identity is used, so the points stay as
            // they were read.
            if (hatch.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            for (Int32 index = 0; index < vertices.Count; index++)
            {
                vertices[index] = totalTransform * vertices[index];
            }

            // The hatch vertices are numbered from zero, and these indices are passed to the merge
            // as they are.
            if (mLinesSolid == null)
                mLinesSolid = new FacetedSolid(vertices, null, coveredEdgesLoops);
            else
                mLinesSolid.Add(vertices, null, coveredEdgesLoops);
        }

        /// <summary>
        /// An MLeader is exploded into simpler entities, which are dispatched with the same parent
        /// transform; the leader itself adds nothing.
        /// </summary>
        private void ProcessLeader(OdDbMLeader leader, Matrix4 parentTransform)
        {
            OdRxObjectPtrArray entityArray = new OdRxObjectPtrArray();
            leader.explode(entityArray);

            for (int i = 0; i < entityArray.Count; i++)
            {
                ProcessEntity((OdDbEntity)entityArray[i], parentTransform);
            }
        }

        /// <summary>
        /// A dimension is drawn from the block it refers to. That block is walked with the parent
        /// transform only and without progress, and a failed open or cast leaves the dimension out.
        /// </summary>
        private void ProcessDimension(OdDbDimension dimension, Matrix4 parentTransform)
        {
            OdDbBlockTableRecord blockRecord = OdDbBlockTableRecord.cast(dimension.dimBlockId().openObject());

            if (blockRecord != null)
            {
                ProcessBlockTableRecord(blockRecord, parentTransform, false);
            }
        }

        /// <summary>
        /// Raster images only have their frame vertices written to the console; no geometry reaches
        /// the model.
        /// </summary>
        private void ProcessImage(OdDbImage image)
        {
            if (image is OdDbRasterImage)
            {
                OdDbRasterImage rasterImage = (OdDbRasterImage)image;

                OdGePoint3dArray vertexArray = new OdGePoint3dArray();

                rasterImage.getVertices(vertexArray);

                for (int i = 0; i < vertexArray.Count; i++)
                {
                    Console.WriteLine("Frame Vertex {0} = {1}", i, vertexArray[i]);
                }
            }
        }

        private void ProcessMText(OdDbMText text, Matrix4 parentTransform)
        {
            // Keeps only the text after the first semicolon, when one exists. Example: contents
            // "\A1;Level 2" give "Level 2", and contents with no semicolon are used whole.
            String[] textSplit = text.contents().ToString().Split(new Char[] { ';' }, 2);

            String ownText = textSplit.Length > 1 ? textSplit[1] : text.contents().ToString();

            // The MText paragraph code \P becomes a newline before the vector text is built.
            ownText = ownText.Replace(@"\P", "\n");

            // The solid is sized to fit the entity's actual width and height, unlike ProcessText,
            // which scales by the text height.
            FacetedSolid textSolid = FontManager.CreateVectorTextSolidWithinBounds(ownText, new Vector2(text.actualWidth(), text.actualHeight()));

            Double horizontalModifier;
            Double verticalModifier;

            Matrix4 localMatrix = Matrix4.Identity;
            TALLENEX.Shared.Geometry.Box originBox = textSolid.GetBoundingBox(localMatrix);

            // The horizontal and vertical modes shift the solid by half its bounding box size.
            // Example: a box 10 wide with left alignment moves +5 in x, and right moves -5.
            // Center, middle and any other mode give no shift.
            switch (text.horizontalMode())
            {
                case TextHorzMode.kTextLeft:
                    horizontalModifier = originBox.Size.X / 2;
                    break;
                case TextHorzMode.kTextRight:
                    horizontalModifier = -(originBox.Size.X / 2);
                    break;
                case TextHorzMode.kTextCenter:
                default:
                    horizontalModifier = 0;
                    break;
            }

            switch (text.verticalMode())
            {
                case TextVertMode.kTextBottom:
                    verticalModifier = originBox.Size.Y / 2;
                    break;
                case TextVertMode.kTextTop:
                    verticalModifier = -(originBox.Size.Y / 2);
                    break;
                case TextVertMode.kTextVertMid:
                default:
                    verticalModifier = 0;
                    break;
            }

            OdGePoint3d location = text.location();

            // The local placement rotates about Z by the entity's rotation, then translates to the
            // insertion point plus the alignment shift. The parent transform is applied after
            // that.
            localMatrix.Matrix3 = Matrix3.ZRotation(text.rotation());
            localMatrix.Translation = new Vector3(location.x + horizontalModifier, location.y + verticalModifier, location.z);

            Matrix4 totalTransform = parentTransform * localMatrix;

            textSolid.Transform(totalTransform);

            // When text is the first contributor, the text solid itself becomes the shared solid,
            // and later geometry is appended to it.
            if (mLinesSolid == null)
                mLinesSolid = textSolid;
            else
                mLinesSolid.Add(textSolid.Vertices, null, textSolid.EdgeSections);
        }

        /// <summary>
        /// Builds vector text scaled by the text height on both axes and places it with the
        /// entity's compound transform instead of its insertion point and rotation.
        /// </summary>
        private void ProcessText(OdDbText text, Matrix4 parentTransform)
        {
            FacetedSolid textSolid = FontManager.CreateVectorTextSolidUsingScale(text.textString().ToString(), new Vector2(text.height(), text.height()));

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (text.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            textSolid.Transform(totalTransform);

            if (mLinesSolid == null)
                mLinesSolid = textSolid;
            else
                mLinesSolid.Add(textSolid.Vertices, null, textSolid.EdgeSections);
        }

        /// <summary>
        /// Converts a Teigha matrix into a Matrix4 through a coordinate system. The axes keep their
        /// lengths, so the scale in the source matrix is kept along with rotation and translation.
        /// </summary>
        private Matrix4 ConvertOdGeMatrix(OdGeMatrix3d matrix)
        {
            // The identity case returns directly and skips building a coordinate system.
            if (matrix.isEqualTo(OdGeMatrix3d.kIdentity))
            {
                return Matrix4.Identity;
            }

            OdGeVector3d cs;

            cs = matrix.getCsXAxis();
            Vector3 xAxis = new Vector3(cs.x, cs.y, cs.z);

            cs = matrix.getCsYAxis();
            Vector3 yAxis = new Vector3(cs.x, cs.y, cs.z);

            cs = matrix.getCsZAxis();
            Vector3 zAxis = new Vector3(cs.x, cs.y, cs.z);

            OdGePoint3d point = matrix.getCsOrigin();
            Vector3 translation = new Vector3(point.x, point.y, point.z);

            CoordinateSystem csResult = new CoordinateSystem(xAxis, yAxis, zAxis, translation);

            return (Matrix4)csResult;
        }

        /// <summary>
        /// A line becomes one two-vertex edge. Its points are transformed to world coordinates
        /// before merging, because the shared solid holds everything in one coordinate system.
        /// </summary>
        private void ProcessLine(OdDbLine line, Matrix4 parentTransform)
        {
            List<Vector3> vertices = new List<Vector3>();

            OdGePoint3d point = line.startPoint();
            vertices.Add(new Vector3(point.x, point.y, point.z));

            point = line.endPoint();
            vertices.Add(new Vector3(point.x, point.y, point.z));

            List<List<Int32>> faces = new List<List<int>>();
            faces.Add(new List<Int32> { 0, 1 });

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            // If the compound transform is not reported, the identity is used. The total is parent
            // then entity, so block nesting applies on top of the entity's own placement.
            if (line.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            for (int index = 0; index < vertices.Count; index++)
            {
                vertices[index] = totalTransform * vertices[index];
            }

            if (mLinesSolid == null)
                mLinesSolid = new FacetedSolid(vertices, null, faces);
            else
                mLinesSolid.Add(vertices, null, faces);
        }

        /// <summary>
        /// Emits the polyline as one open index chain through its vertex positions, in order; only
        /// vertex positions are read, and each consecutive pair forms a straight edge.
        /// </summary>
        private void ProcessPolyLine(OdDbPolyline polyline, Matrix4 parentTransform)
        {
            Int32 numberOfVertices = (Int32)polyline.numVerts();

            List<Vector3> vertices = new List<Vector3>();

            List<Int32> loopIndices = new List<Int32>();

            for (Int32 lineIndex = 0; lineIndex < numberOfVertices; lineIndex++)
            {
                OdGePoint3d point = new OdGePoint3d();
                polyline.getPointAt((UInt32)lineIndex, point);
                vertices.Add(new Vector3(point.x, point.y, point.z));
                loopIndices.Add(lineIndex);
            }

            // A closed polyline repeats its first point as a new vertex at the end. Example: 4
            // vertices give indices 0..3 plus index 4, which holds a copy of vertex 0.
            if (polyline.isClosed())
            {
                OdGePoint3d point = new OdGePoint3d();
                polyline.getPointAt(0, point);
                vertices.Add(new Vector3(point.x, point.y, point.z));
                loopIndices.Add(loopIndices.Last() + 1);
            }

            List<List<Int32>> faces = new List<List<Int32>>();
            faces.Add(loopIndices);

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (polyline.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            for (int index = 0; index < vertices.Count; index++)
            {
                vertices[index] = totalTransform * vertices[index];
            }

            if (mLinesSolid == null)
                mLinesSolid = new FacetedSolid(vertices, null, faces);
            else
                mLinesSolid.Add(vertices, null, faces);
        }

        /// <summary>
        /// Samples the spline at 24 equal steps between its start and end parameters and joins the
        /// points into one open chain.
        /// </summary>
        private void ProcessSpline(OdDbSpline spline, Matrix4 parentTransform)
        {
            Int32 vertexIndex = 0;

            Double start = 0;
            spline.getStartParam(out start);

            Double end = 0;
            spline.getEndParam(out end);

            Double steps = (end - start) / 24;

            List<Vector3> vertices = new List<Vector3>();

            List<Int32> loopIndices = new List<Int32>();

            // The loop includes the end parameter. Example: range 0 to 12 gives step 0.5 and
            // samples at 0, 0.5, ..., 12, which is 25 points. A parameter the spline cannot
            // evaluate is skipped without leaving a gap in the indices.
            for (Double stepStart = start; stepStart <= end; stepStart += steps)
            {
                OdGePoint3d point = new OdGePoint3d();

                if (spline.getPointAtParam(stepStart, point) == OdResult.eOk)
                {
                    vertices.Add(new Vector3(point.x, point.y, point.z));
                    loopIndices.Add(vertexIndex++);
                }
            }

            List<List<Int32>> faces = new List<List<Int32>>();
            faces.Add(loopIndices);

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (spline.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            for (int index = 0; index < vertices.Count; index++)
            {
                vertices[index] = totalTransform * vertices[index];
            }

            if (mLinesSolid == null)
                mLinesSolid = new FacetedSolid(vertices, null, faces);
            else
                mLinesSolid.Add(vertices, null, faces);
        }

        /// <summary>
        /// Samples arcs, circles, ellipses and other OdDbCurve types at parameters 0 to 2π in steps
        /// of π/12 and joins the accepted points into one chain. A nonzero start parameter adds the
        /// start point first, and an end parameter other than 2π adds the end point last.
        /// </summary>
        private void ProcessCurve(OdDbCurve curve, Matrix4 parentTransform)
        {
            Double start = 0.0;
            Double end = 2 * Math.PI;

            Int32 vertexIndex = 0;

            Double beginningStart;

            List<Vector3> vertices = new List<Vector3>();

            List<Int32> loopIndices = new List<Int32>();

            if (curve.getStartParam(out beginningStart) == OdResult.eOk && beginningStart != 0)
            {
                OdGePoint3d point = new OdGePoint3d();
                curve.getStartPoint(point);
                vertices.Add(new Vector3(point.x, point.y, point.z));
                loopIndices.Add(vertexIndex++);
            }

            // For an open ellipse only, the sample window narrows to its own parameter range.
            // Otherwise start and end keep 0 and 2π, and the window test below does not run.
            if (!curve.isClosed() && curve is OdDbEllipse)
            {
                start = beginningStart;
                curve.getEndParam(out end);
            }

            for (Double i = 0.0; i < 2 * Math.PI; i += 2 * Math.PI / 24)
            {
                OdGePoint3d point = new OdGePoint3d();

                if (curve.getPointAtParam(i, point) == OdResult.eOk)
                {
                    // Open ellipses keep only samples strictly inside their range. Closed curves
                    // and open arcs keep every sample that evaluates. Other open curves keep only
                    // the explicit start and end points.
                    if (!curve.isClosed() && curve is OdDbEllipse)
                    {
                        if (i > start && i < end)
                        {
                            vertices.Add(new Vector3(point.x, point.y, point.z));
                            loopIndices.Add(vertexIndex++);
                        }
                    }
                    else if (curve.isClosed() || (!curve.isClosed() && curve is OdDbArc))
                    {
                        vertices.Add(new Vector3(point.x, point.y, point.z));
                        loopIndices.Add(vertexIndex++);
                    }
                }
            }

            Double endingEnd;

            // An end parameter equal to 2π adds no end point, since the sampling loop stops just
            // short of 2π.
            if (curve.getEndParam(out endingEnd) == OdResult.eOk && endingEnd != 2 * Math.PI)
            {
                OdGePoint3d point = new OdGePoint3d();
                curve.getEndPoint(point);
                vertices.Add(new Vector3(point.x, point.y, point.z));
                loopIndices.Add(vertexIndex++);
            }

            List<List<Int32>> faces = new List<List<Int32>>();
            faces.Add(loopIndices);

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (curve.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            Matrix4 totalTransform = parentTransform * entityTransform;

            for (int index = 0; index < vertices.Count; index++)
            {
                vertices[index] = totalTransform * vertices[index];
            }

            if (mLinesSolid == null)
                mLinesSolid = new FacetedSolid(vertices, null, faces);
            else
                mLinesSolid.Add(vertices, null, faces);
        }

        /// <summary>
        /// Builds a faceted solid with real faces from a polyface mesh and adds it as its own
        /// entity. Vertex records and face records come from the same iterator, and the vertices
        /// are collected in iteration order.
        /// </summary>
        private void ProcessPolyFaceMesh(OdDbPolyFaceMesh polyFaceMesh, Matrix4 parentTransform)
        {
            List<Vector3> vertices = new List<Vector3>();
            List<List<Int32>> faces = new List<List<Int32>>();

            OdDbObjectIterator vertexIterator = polyFaceMesh.vertexIterator();
            vertexIterator.start();

            while (!vertexIterator.done())
            {
                OdDbEntity entity = vertexIterator.entity();

                if (entity is OdDbPolyFaceMeshVertex)
                {
                    OdDbPolyFaceMeshVertex vertex = (OdDbPolyFaceMeshVertex)entity;
                    OdGePoint3d point = vertex.position();
                    Vector3 vector = new Vector3(point.x, point.y, point.z);
                    vertices.Add(vector);
                }
                else if (entity is OdDbFaceRecord)
                {
                    List<Int32> currentFace = new List<int>();

                    OdDbFaceRecord faceRecord = (OdDbFaceRecord)entity;

                    // A face record holds up to four vertex indices; 0 marks an unused slot and is
                    // dropped. The sign only marks edge visibility, so Abs removes it before the
                    // shift to 0-based. Example: indices (1, 2, -3, 0) give the face [0, 1, 2].
                    for (Int32 vertex = 0; vertex < 4; vertex++)
                    {
                        Int32 index = faceRecord.getVertexAt(vertex);

                        if (index != 0)
                        {
                            //vertices used as face indices in the DWG are 1-based (starting from 1 instead of 0)
                            currentFace.Add(Math.Abs(index) - 1);
                        }
                    }

                    faces.Add(currentFace);
                }

                vertexIterator.step();
            }

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (polyFaceMesh.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }

            // Unlike the wire handlers, the vertices stay in entity coordinates, and the
            // parent-then-entity transform is set on the entity instead.
            Body body = new Body(mModel, new FacetedSolid(vertices, faces, null));

            Entity bodyEntity = new Entity(mModel, body, parentTransform * entityTransform);

            mModel.AddEntity(bodyEntity);
        }

        /// <summary>
        /// Stands in a proxy entity by a box over its geometric extents, added as its own entity.
        /// Proxies whose extents cannot be read, or that reach the infinity value on any axis, are
        /// skipped.
        /// </summary>
        private void ProcessProxyObject(OdDbProxyEntity proxyEntity, Matrix4 parentTransform)
        {
            OdGeExtents3d extends = new OdGeExtents3d();

            if (proxyEntity.getGeomExtents(extends) != OdResult.eOk)
            {
                return;
            }

            OdGePoint3d maxPointOdGe = extends.maxPoint();
            OdGePoint3d minPointOdGe = extends.minPoint();

            if (Math.Abs(maxPointOdGe.x) == OpenDWGInfinity || Math.Abs(maxPointOdGe.y) == OpenDWGInfinity || Math.Abs(maxPointOdGe.z) == OpenDWGInfinity ||
                Math.Abs(minPointOdGe.x) == OpenDWGInfinity || Math.Abs(minPointOdGe.y) == OpenDWGInfinity || Math.Abs(minPointOdGe.z) == OpenDWGInfinity)
            {
                return;
            }

            Vector3 maxPoint = new Vector3(maxPointOdGe.x, maxPointOdGe.y, maxPointOdGe.z);
            Vector3 minPoint = new Vector3(minPointOdGe.x, minPointOdGe.y, minPointOdGe.z);

            TALLENEX.Shared.Geometry.Box bb = new TALLENEX.Shared.Geometry.Box(minPoint, maxPoint);

            // The box is built straight from the extent corners; the compound transform then goes
            // on the entity rather than on the box's points.
            BrepSolid boxSolid = new BrepSolid(Lump.CreateFromBox(bb));

            Matrix4 entityTransform = Matrix4.Identity;
            OdGeMatrix3d compoundObjectTransform = new OdGeMatrix3d();

            if (proxyEntity.getCompoundObjectTransform(compoundObjectTransform) == OdResult.eOk)
            {
                entityTransform = ConvertOdGeMatrix(compoundObjectTransform);
            }


            Body geoBody = new Body(mModel, boxSolid, false);

            Entity entity = new Entity(mModel, geoBody, parentTransform * entityTransform);

            mModel.AddEntity(entity);
        }
    }
}
