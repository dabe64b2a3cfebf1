/*
 * Reads a binary .bsw structural model file into a StruWalkerModel and wraps it in a
 * StruWalkerDocument. ReadBswFile checks a version header, then dispatches on one-character
 * section tags until 'F' or the end of the stream. Each section reader consumes its own record,
 * and readers that look one tag ahead step the stream back one byte so the dispatch loop sees that
 * tag. Member entities are indexed by member number; bolts, plates, cleats, welds, curves and
 * assemblies resolve members through that index, so a reference to a member not yet read finds
 * nothing. Records without their own solid reuse an earlier body with the same mark, and bolts are
 * merged into shared grouped bodies. Import flags and colours come from an optional selection
 * result, and everything is imported when it is absent.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

using System.IO;
using System.Drawing;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.ModelObjects.PieceImplementations.Fitting;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Graphics3D;
using static TALLENEX.Shared.Graphics3D.Render;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Most of the lookup state below is rebuilt at the start of each ReadBswFile call, so one read
    /// must finish before the next one starts on the same instance.
    /// </summary>
    class BswImport : BaseImport
    {
        /// <summary>
        /// Maps the clash symbol strings stored in the file to clash kinds. It is shared by all
        /// instances and filled once by the static constructor. ReadClash treats any symbol missing
        /// from it as a hard clash.
        /// </summary>
        static Dictionary<string, StruWalkerClash.ClashType> mClashTypes;

        static BswImport()
        {
            mClashTypes = new Dictionary<string, StruWalkerClash.ClashType>();
            mClashTypes[StruCadSystemStrings.HardClashSymbol] = StruWalkerClash.ClashType.Hard;
            mClashTypes[StruCadSystemStrings.SoftClashSymbol] = StruWalkerClash.ClashType.Soft;
            mClashTypes[StruCadSystemStrings.FlyingFittingSymbol] = StruWalkerClash.ClashType.FlyingFitting;
            mClashTypes[StruCadSystemStrings.MemberClashSymbol] = StruWalkerClash.ClashType.Member;
        }

        public BswImport(bool importToExistingDocument)
            : base(importToExistingDocument)
        {
        }

        public BswImport(bool importToExistingDocument, bool useAlternateImportHandling)
            : base(importToExistingDocument, useAlternateImportHandling)
        {
        }


        /// <summary>
        /// Builds a document holding the single model read by LoadModel. Display settings are
        /// copied from the selection result only when one exists and its UseOptions flag is off;
        /// otherwise the document keeps its own defaults. When a view section was read, the camera
        /// travels with the document as additional serialised data.
        /// </summary>
        protected override StruWalkerDocument LoadDocument()
        {
            StruWalkerDocument newDocument = new StruWalkerDocument();

            newDocument.AddModel(LoadModel());

            newDocument.DocumentPath = mFileName;
            if (mSelectionResult.HasValue && !mSelectionResult.Value.UseOptions)
            {
                newDocument.GridColor = mSelectionResult.Value.GridColor;
                newDocument.AxesColor = mSelectionResult.Value.AxesColor;
                newDocument.EdgeColor = mSelectionResult.Value.EdgeColor;

                newDocument.DisplayAxes = mSelectionResult.Value.DisplayAxes;
                newDocument.DisplayGrid = mSelectionResult.Value.DisplayModelGrid;
                newDocument.DisplayClashes = mSelectionResult.Value.DisplayClashes;
                newDocument.DisplayPlanes = mSelectionResult.Value.DisplayClipPlanes;
                newDocument.GroundPlaneEnabled = mSelectionResult.Value.DisplayGroundPlane;

                newDocument.DisplayShadows = mSelectionResult.Value.DisplayShadows;
                newDocument.DisplayReflections = mSelectionResult.Value.DisplayReflections;
                newDocument.DisplayTerrain = mSelectionResult.Value.DisplayTerrain;

                // Only lights that already have a lens flare are touched. The option can therefore
                // switch flares off, but it cannot turn one on for a light created without one.
                foreach (var directionalLight in newDocument.Lights.OfType<DirectionalLight>().Where(x => x.LensFlare))
                {
                    directionalLight.LensFlare = mSelectionResult.Value.DisplayLensFlare;
                }
            }

            // mCamera is set only by ReadView, so a file without a 'v' section leaves it null on a
            // fresh instance.
            if (mCamera != null)
            {
                newDocument.AdditionalSerialisedData = new AdditionalSerialisedData { Camera = mCamera };
            }

            return newDocument;
        }


        /// <summary>
        /// Reads from mFileName, so that field must already be set, as AsynchronousReadBswFile
        /// does.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            return ReadBswFile(mFileName);
        }


        /// <summary>
        /// Stores the path, where LoadModel and ReadDrawingsLoc read it, and then starts the
        /// background worker. ReadBswFile reports its progress through that same worker.
        /// </summary>
        public void AsynchronousReadBswFile(string filename)
        {
            mFileName = filename;

            mBackgroundWorker.RunWorkerAsync();
        }

        /// <summary>
        /// Builds a fresh model and fresh lookup tables, then reads the header: an Int32 version,
        /// followed by an Int16 and a double that are skipped. Versions above 4 are rejected. Lower
        /// versions change which optional fields the section readers expect, through mFileVersion.
        /// </summary>
        public StruWalkerModel ReadBswFile(string filename)
        {
            mModel = new StruWalkerModel(StruWalkerModel.ModelSource.StruCadBsw);
            mModel.Name = Path.GetFileNameWithoutExtension(filename);

            // Gives the model a new GUID as its identifier whenever it starts without one.
            if (string.IsNullOrEmpty(mModel.Identifier))
            {
                mModel.Identifier = System.Guid.NewGuid().ToString();
            }

            // These tables are rebuilt for each file because the bodies and entities they point to
            // belong to the model being read now.
            mIndividualBolts = new Dictionary<Body, BrepSolid>();
            mGroupedBolts = new List<Body>();
            mMembers = new Dictionary<string, Body>();
            mPlates = new Dictionary<string, Body>();
            mCleats = new Dictionary<string, Body>();
            mEntitiesByMembersNumber = new Dictionary<int, Entity>();

            // The definitions must exist before any section reader calls GetAttributeDefinition by
            // name.
            CreateAttributeDefinitions();

            // With ASCII encoding, ReadChar consumes exactly one byte. The one-byte step-backs in
            // ReadGrid and ReadBody rely on this.
            mReader = new BinaryReader(File.OpenRead(filename), Encoding.ASCII);
            mFileVersion = mReader.ReadInt32();
            mReader.ReadInt16();
            mReader.ReadDouble();
            if (mFileVersion > 4)
            {
                throw new BswImportException("Bsw file version is invalid");
            }

            char section;
            int reportInterval = 0;
            bool finished = false;
            // A file that ends partway through a section leaves the loop through the
            // EndOfStreamException handler below. Whatever was read so far is kept, as if 'F' had
            // been reached.
            try
            {
                while (!finished)
                {
                    section = mReader.ReadChar();

                    // Progress is sent on the 1st, 101st, 201st section and so on. The percentage
                    // is the stream position over its length; for example, 5,000 of 20,000 bytes
                    // gives 25.
                    if (reportInterval++ % 100 == 0)
                    {
                        int progressPercentage
                            = (int)(mReader.BaseStream.Position * 100.0f / mReader.BaseStream.Length);

                        mBackgroundWorker.ReportProgress(
                            progressPercentage,
                            StruCadSystemStrings.ReadingBswFileCaption);
                    }

                    // Each reader consumes its whole record. Inside a body record, 'P' and 'C'
                    // mean plane and cone faces rather than ground plane or clash, because
                    // ReadSolid reads them before control returns here.
                    switch (section)
                    {
                    case 'B':
                        ReadBody();
                        break;
                    case 'G':
                        ReadGrid();
                        break;
                    case 'd':
                        ReadDrawingsLoc();
                        break;
                    case 'c':
                        ReadCurve();
                        break;
                    case 'a':
                        ReadAssembly();
                        break;
                    case 'v':
                        ReadView();
                        break;
                    case 'C':
                        ReadClash();
                        break;
                    case 'P':
                        ReadGroundPlane();
                        break;
                    case 'F':
                        finished = true;
                        break;
                    // An unknown tag means the stream is out of step, and going on would read data
                    // as tags.
                    default:
                        throw new BswImportException("Unrecognised section character: " + section);
                    }
                }
            }
            catch (EndOfStreamException)
            {
            }

            // Add a default level at the maximum grid height
            double currentLevel = 0.0;
            // While currentLevel is still 0 it takes the lower Z of the current line; after that
            // it rises to every larger Z. For example, lines spanning Z 0 to 3000 and then 3000 to
            // 6000 give 0, then 3000, then 6000. With no grid lines the level stays 0.
            foreach (var line in mModel.Grid.Lines)
            {
                if (currentLevel == 0.0)
                {
                    currentLevel = (line.Start.Z > line.End.Z) ? line.End.Z : line.Start.Z;
                }

                if (currentLevel <= line.Start.Z)
                {
                    currentLevel = line.Start.Z;
                }
                if (currentLevel <= line.End.Z)
                {
                    currentLevel = line.End.Z;
                }
            }

            // The default level is added under its caption, and CurrentLevel is then set to 0.0
            // rather than to the level just added.
            mModel.Grid.GridLevels.Add(StruCadSystemStrings.DefaultCaption, currentLevel);
            mModel.Grid.CurrentLevel = 0.0;

            // Closing the reader also closes the file stream it wraps.
            mReader.Close();

            return mModel;
        }

        #region Reading routines

        /// <summary>
        /// Registers the built-in attribute definitions that ReadBody, ReadCurve and GetBoltBody
        /// look up by name, then localises their display strings. The names here must match those
        /// lookups exactly.
        /// </summary>
        void CreateAttributeDefinitions()
        {
            mModel.AddAttributeDefinition("MemberNumber", typeof(int));
            mModel.AddAttributeDefinition("JointNumber", typeof(int));

            mModel.AddAttributeDefinition("BodyType", typeof(Body.BodyType));
            mModel.AddAttributeDefinition("Mark", typeof(string));
            mModel.AddAttributeDefinition("Grade", typeof(string));
            mModel.AddAttributeDefinition("StockSize", typeof(string));
            mModel.AddAttributeDefinition("Length", typeof(Length));

            mModel.AddAttributeDefinition("NumberInX", typeof(int));
            mModel.AddAttributeDefinition("PitchInX", typeof(Length));
            mModel.AddAttributeDefinition("NumberInY", typeof(int));
            mModel.AddAttributeDefinition("PitchInY", typeof(Length));

            mModel.AddAttributeDefinition("BoltDiameter", typeof(Length));
            mModel.AddAttributeDefinition("Grip", typeof(Length));
            mModel.AddAttributeDefinition("BoltType", typeof(string));

            mModel.AddAttributeDefinition("HoldingDownSpec", typeof(string));
            mModel.AddAttributeDefinition("WeldSize", typeof(Length));

            mModel.AddAttributeDefinition("Drawing", typeof(string));
            mModel.AddAttributeDefinition("ShaftDrawing", typeof(string));

            mModel.AddAttributeDefinition("Ownership", typeof(OwnershipType));

            mModel.AddAttributeDefinition("AssemblyMark", typeof(string));

            mModel.AddAttributeDefinition("Layer", typeof(string));

            LocaliseAttributeStrings(mModel);
        }


        /// <summary>
        /// Returns the first definition with this name and a null Key, or adds a new string-typed
        /// user definition. An attribute name repeated across many bodies therefore shares one
        /// definition, while a definition that has a Key is never reused here.
        /// </summary>
        AttributeDefinition GetOrCreateUserAttributeDefinition(string attributeName)
        {
            var attributeDefinition
                = mModel
                    .AttributeDefinitions
                    .FirstOrDefault(x => x.Name == attributeName && x.Key == null);
            if (attributeDefinition == null)
            {
                attributeDefinition
                    = mModel.AddUserAttributeDefinition(attributeName, typeof(string));
            }

            return attributeDefinition;
        }


        /// <summary>
        /// An integer colour is a packed ARGB value, alpha included. A float colour is three 0-to-1
        /// components scaled by 255 and truncated, with full alpha, so 0.5 becomes 127. The two
        /// forms are read differently, so the flag must match what the file holds at that point.
        /// </summary>
        private Color ReadColor(bool fromInteger)
        {
            if (fromInteger)
            {
                int fromColor = mReader.ReadInt32();
                Color alphaColor = Color.FromArgb(fromColor);

                return alphaColor;
            }
            else
            {
                Vector3 floatColor = Vector3SerialisationHelper.ReadVector3Single(mReader);
                Color returncolor = Color.FromArgb(
                    (byte)(floatColor.X * 255),
                    (byte)(floatColor.Y * 255),
                    (byte)(floatColor.Z * 255));

                return returncolor;
            }
        }


        private string ReadString()
        {
            // The Int16 prefix limits a string to 32,767 bytes. A negative prefix makes ReadBytes
            // throw, and a prefix that runs past the end returns fewer bytes without an error.
            short len = mReader.ReadInt16();
	        // len counts bytes, written in the machine's code page like the other StruCad files.
	        return Encoding.Default.GetString(mReader.ReadBytes(len));
        }

        /// <summary>
        /// Consumes the ground plane record, a single double, so the next tag is read from the
        /// right place.
        /// </summary>
        void ReadGroundPlane()
        {
            double ZLevel = mReader.ReadDouble();
        }


        /// <summary>
        /// Reads a count, then a type string and a single-precision location for each clash. Every
        /// record is read even when clashes are not imported, which keeps the stream in step; a
        /// count of zero reads nothing.
        /// </summary>
        void ReadClash()
        {
            int numberOfClashes = mReader.ReadInt32();

            for (int i = 0; i < numberOfClashes; ++i)
            {
                string typeString = ReadString();
                Vector3 location = Vector3SerialisationHelper.ReadVector3Single(mReader);

                StruWalkerClash.ClashType clashType;
                // Unknown symbols become hard clashes instead of failing the import.
                if (!mClashTypes.TryGetValue(typeString, out clashType))
                {
                    clashType = StruWalkerClash.ClashType.Hard;
                }

                bool importClashes = true;
                if (mSelectionResult.HasValue)
                {
                    importClashes = mSelectionResult.Value.ImportClashes;
                }

                if (importClashes)
                {
                    StruWalkerClash clash = new StruWalkerClash(clashType, location);

                    mModel.Clashes.Add(clash);
                }
            }
        }


        /// <summary>
        /// Skips the view's colours and display bytes, whose layout depends on the version, and
        /// keeps only the camera frame. Version 4 reads seven integer colours and three bytes.
        /// Versions 2 and 3 read four float colours and one byte, and version 1 and below read
        /// three float colours and one byte. Every version then skips four Int16 values and the two
        /// trailing singles.
        /// </summary>
        void ReadView()
        {
            ReadColor(mFileVersion > 3);

            if (mFileVersion > 3)
            {
                mReader.ReadByte();
                ReadColor(mFileVersion > 3);
                ReadColor(mFileVersion > 3);
            }

            mReader.ReadByte();
            ReadColor(mFileVersion > 3);
            ReadColor(mFileVersion > 3);

            if (mFileVersion > 1)
            {
                ReadColor(mFileVersion > 3);
                if (mFileVersion > 3)
                {
                    mReader.ReadByte();
                    ReadColor(mFileVersion > 3);
                }
            }

            mReader.ReadInt16();
            mReader.ReadInt16();
            mReader.ReadInt16();
            mReader.ReadInt16();

            Vector3 target = Vector3SerialisationHelper.ReadVector3Single(mReader);
            Vector3 normal = Vector3SerialisationHelper.ReadVector3Single(mReader);
            Vector3 right =Vector3SerialisationHelper.ReadVector3Single(mReader);

            float size = mReader.ReadSingle();
            float externalVolume = mReader.ReadSingle();
            mReader.ReadSingle();
            mReader.ReadSingle();

            // The camera is built from target, normal, right, size and external volume, plus the
            // model's bounding box as it stands when this section is read. LoadDocument later
            // hands the camera to the document.
            mCamera = Factory.CreateCamera();
            mCamera.Initialize(target, normal, right, size, externalVolume, mModel.BoundingBox);
        }

        /// <summary>
        /// Reads a mark and a list of member numbers ended by -1. Numbers not yet in
        /// mEntitiesByMembersNumber are skipped, so an assembly only picks up entities read before
        /// it. A number listed twice, or two numbers that map to one merged curve entity, adds that
        /// entity once.
        /// </summary>
        void ReadAssembly()
        {
            Assembly assembly = new Assembly(mModel);

            string mark = ReadString();
            assembly.SetAttribute("Mark", mark);
            assembly.SetAttribute("BodyType", Body.BodyType.Assembly);

            while (true)
            {
                int member = mReader.ReadInt32();
                if (member == -1)
                {
                    break;
                }

                Entity childEntity;

                if (mEntitiesByMembersNumber.TryGetValue(member, out childEntity))
                {
                    if (!assembly.Entities.Contains(childEntity))
                    {
                        // The mark is written only when the entity joins this assembly. An entity
                        // listed in several assemblies therefore keeps the mark of the last one
                        // that adds it.
                        childEntity.SetAttribute("AssemblyMark", mark);
                        assembly.AddEntity(childEntity);
                    }
                }
            }

            mModel.AddAssembly(assembly);
        }

        /// <summary>
        /// Merges the member entities listed after the mark into one entity whose solid holds all
        /// their lumps. Each component's solid is moved into global coordinates, which is why the
        /// merged entity uses the identity transform. A component whose source solid is neither
        /// compressed nor a BrepSolid adds nothing. If no lump results, the record is still
        /// consumed and the model is left unchanged.
        /// </summary>
        void ReadCurve()
        {
            string mark = ReadString();
            int member;

            List<Entity> curveComponents = new List<Entity>();
            while (true)
            {
                member = mReader.ReadInt32();
                if (member == -1)
                {
                    break;
                }

                Entity memberEntity;
                if (mEntitiesByMembersNumber.TryGetValue(member, out memberEntity))
                {
                    curveComponents.Add(memberEntity);
                }
            }

            BrepSolid brep = new BrepSolid();

            BrepSolid componentBrep;
            ISolid bodySolid;

            foreach (var curveComponent in curveComponents)
            {
                bodySolid = curveComponent.Body.SourceSolid;
                if (bodySolid is CompressedBrepSolid)
                {
                    componentBrep = ((CompressedBrepSolid)bodySolid).ExtractBrepSolid((byte)16);
                }
                else if (bodySolid is BrepSolid)
                {
                    componentBrep = (BrepSolid)bodySolid;
                }
                else
                {
                    continue;
                }

                // Cloning first keeps the component's body unchanged; that body may also be shared
                // with other entities through FindBody.
                componentBrep = componentBrep.Clone();
                componentBrep.TransformLocalToGlobal(curveComponent.EntityTransform);

                foreach (var lump in componentBrep.LumpList)
                {
                    brep.AddLump(lump.Clone());
                }
            }
            // A non-empty result means at least one component was used, so curveComponents[0]
            // exists. Body attributes come from the first component, with the curve mark replacing
            // its own. Entity attributes are copied only where the new entity has none of its own.
            if (brep.LumpList.Count > 0)
            {
                Entity firstComponent = curveComponents[0];
                Body body = new Body(mModel, brep, true);
                foreach (var kvp in firstComponent.Body.Attributes)
                {
                    body.Attributes.Add(kvp);
                }
                body.SetAttribute("Mark", mark);

                Entity entity = new Entity(mModel, body, Matrix4.Identity);
                foreach (var kvp in firstComponent.Attributes)
                {
                    if (!entity.Attributes.ContainsKey(kvp.Key))
                    {
                        entity.Attributes.Add(kvp);
                    }
                }

                // Without a selection result, the merged entity is imported and takes the first
                // component's colour. With one, the member import flag and the member colour
                // apply.
                bool importMembers = true;
                if (mSelectionResult.HasValue)
                {
                    importMembers = mSelectionResult.Value.ImportMembers;

                    entity.SetInitialColor(mSelectionResult.Value.MemberColor);
                }
                else
                {
                    entity.SetInitialColor(firstComponent.DisplayColor);
                }
                entity.DisplayFlags = firstComponent.DisplayFlags;

                entity.SetDisplayDefaults();

                if (importMembers)
                {
                    mModel.AddEntity(entity);
                }

                // Children of every component, such as the entities given this parent in ReadBody,
                // move to the merged entity. Each component's member number now maps to the merged
                // entity, so later assemblies and bodies that name any component find it. The
                // components are then removed from the model.
                foreach (var curveComponent in curveComponents)
                {
                    foreach (var childEntity in curveComponent.GetChildEntities(false))
                    {
                        childEntity.ParentEntity = entity;
                    }

                    int memberNumber;
                    if (curveComponent.GetAttribute("MemberNumber", out memberNumber))
                    {
                        mEntitiesByMembersNumber[memberNumber] = entity;
                    }
                }

                mModel.RemoveEntities(curveComponents);
            }
        }

        /// <summary>
        /// Reads the drawings folder and resolves it against the folder of mFileName; for example,
        /// a stored ..\dwg for a file in jobs\a becomes the full path of jobs\dwg. Files of version
        /// 3 and later also carry a shaft prefix string.
        /// </summary>
        void ReadDrawingsLoc()
        {
            mDrawingsLocation = ReadString();
            // ensure the source location is correct based upon where the origial bsw file was saved
            mDrawingsLocation = Path.GetFullPath(Path.Combine(Path.GetDirectoryName(mFileName), mDrawingsLocation));

            if (mFileVersion > 2)
            {
                mShaftPrefix = ReadString();
            }
        }

        /// <summary>
        /// Skips one byte and a float colour, then reads grid lines while the next tag is 'g'. Each
        /// line is a level caption and two single-precision end points, and lines are read but
        /// dropped when grids are not imported.
        /// </summary>
        void ReadGrid()
        {
            mReader.ReadByte();

            ReadColor(false);

            char section;
            while ((section = mReader.ReadChar()) == 'g')
            {
                string levelString = ReadString();
                Vector3 start = Vector3SerialisationHelper.ReadVector3Single(mReader);
                Vector3 end = Vector3SerialisationHelper.ReadVector3Single(mReader);

                bool importGrids = true;
                if (mSelectionResult.HasValue)
                {
                    importGrids = mSelectionResult.Value.ImportGrids;
                }

                if (importGrids)
                {
                    mModel.Grid.AddGridLine(levelString, start, end);
                }
            }

            // The loop has read one tag past the last grid line. Stepping back one byte, which
            // works because ReadChar reads ASCII, lets the main loop dispatch that tag.
            mReader.BaseStream.Position -= 1;
        }


        /// <summary>
        /// Reads one body record: a type letter and its fixed fields, then optional 'A' attribute,
        /// 'O' placement and 'D' display blocks in that order, then the solid. Body and entity
        /// attributes are gathered in two collections and applied once the body is known. Geometry
        /// either comes with the record or is borrowed from an earlier body of the same type and
        /// mark, and bolts are swapped for a shared grouped body.
        /// </summary>
        void ReadBody()
        {
            // Each letter fixes the layout of the fields that follow, and the read order in each
            // case must match the file exactly.
            char bodyType = mReader.ReadChar();
            AttributeCollection bodyAttributes = new AttributeCollection();
            AttributeCollection entityAttributes = new AttributeCollection();

            Body.BodyType type;
            string markToReturn = null;
            // -1 means no parent. Member records never set it, and a member indexes itself instead
            // of looking up a parent.
            int parentMemberNumber = -1;

            // Each entity starts with its own FileListAttribute under the FileAttachments
            // definition.
            entityAttributes[mModel.GetAttributeDefinition("FileAttachments")] = new FileListAttribute();


            switch (bodyType)
            {
            case 'B':
                type = Body.BodyType.Bolt;
                entityAttributes[mModel.GetAttributeDefinition("JointNumber")] = mReader.ReadInt32();
                // Bolt sizes are stored as singles and widened to double before becoming Length
                // values. NumberInX and NumberInY are Int16 counts, and they are later passed to
                // ReplicateSolid together with the pitches.
                parentMemberNumber = mReader.ReadInt32();
                bodyAttributes[mModel.GetAttributeDefinition("BoltDiameter")] = (Length)(double)mReader.ReadSingle();
                bodyAttributes[mModel.GetAttributeDefinition("Grip")] = (Length)(double)mReader.ReadSingle();
                bodyAttributes[mModel.GetAttributeDefinition("Length")] = (Length)(double)mReader.ReadSingle();
                bodyAttributes[mModel.GetAttributeDefinition("Grade")] = ReadString();
                bodyAttributes[mModel.GetAttributeDefinition("BoltType")] = ReadString();
                string HDownSpec = ReadString();
                // An empty holding-down spec is left out. GetBoltBody then reads it as
                // string.Empty, so a missing spec and an empty spec compare equal.
                if (HDownSpec != "")
                {
                    bodyAttributes[mModel.GetAttributeDefinition("HoldingDownSpec")] = HDownSpec;
                }
                bodyAttributes[mModel.GetAttributeDefinition("NumberInX")] = (int)mReader.ReadInt16();
                bodyAttributes[mModel.GetAttributeDefinition("NumberInY")] = (int)mReader.ReadInt16();
                bodyAttributes[mModel.GetAttributeDefinition("PitchInX")] = (Length)(double)mReader.ReadSingle();
                bodyAttributes[mModel.GetAttributeDefinition("PitchInY")] = (Length)(double)mReader.ReadSingle();
                break;
            case 'M':
                type = Body.BodyType.Member;
                // Only members carry a MemberNumber; it is the key other records use to find them.
                // Grade is present from version 2 onward.
                entityAttributes[mModel.GetAttributeDefinition("MemberNumber")] = mReader.ReadInt32();
                bodyAttributes[mModel.GetAttributeDefinition("StockSize")] = ReadString();
                markToReturn = ReadString();
                if (mFileVersion > 1)
                {
                    bodyAttributes[mModel.GetAttributeDefinition("Grade")] = ReadString();
                }
                break;
            case 'P':
                type = Body.BodyType.Plate;
                entityAttributes[mModel.GetAttributeDefinition("JointNumber")] = mReader.ReadInt32();
                parentMemberNumber = mReader.ReadInt32();
                markToReturn = ReadString();
                bodyAttributes[mModel.GetAttributeDefinition("StockSize")] = ReadString();

                if (mFileVersion > 1)
                {
                    bodyAttributes[mModel.GetAttributeDefinition("Grade")] = ReadString();
                }
                bodyAttributes[mModel.GetAttributeDefinition("Length")] = (Length)(double)mReader.ReadSingle();

                // A negative parent member number marks a fabricator-owned plate. The sign is
                // dropped so the parent lookup still works; for example, -12 links to member 12
                // with Fabricator ownership.
                if (parentMemberNumber < 0)
                {
                    parentMemberNumber = -parentMemberNumber;

                    bodyAttributes[mModel.GetAttributeDefinition("Ownership")] = OwnershipType.Fabricator;
                }
                break;
            case 'C':
                type = Body.BodyType.Cleat;
                entityAttributes[mModel.GetAttributeDefinition("JointNumber")] = mReader.ReadInt32();
                parentMemberNumber = mReader.ReadInt32();
                bodyAttributes[mModel.GetAttributeDefinition("StockSize")] = ReadString();
                markToReturn = ReadString();
                if (mFileVersion > 1)
                {
                    bodyAttributes[mModel.GetAttributeDefinition("Grade")] = ReadString();
                }
                // Cleats follow the same sign rule as plates.
                if (parentMemberNumber < 0)
                {
                    parentMemberNumber = -parentMemberNumber;

                    bodyAttributes[mModel.GetAttributeDefinition("Ownership")] = OwnershipType.Fabricator;
                }
                break;
            case 'W':
                type = Body.BodyType.Weld;
                entityAttributes[mModel.GetAttributeDefinition("JointNumber")] = mReader.ReadInt32();
                parentMemberNumber = mReader.ReadInt32();
                bodyAttributes[mModel.GetAttributeDefinition("Grade")] = ReadString();
                bodyAttributes[mModel.GetAttributeDefinition("WeldSize")] = (Length)(double)mReader.ReadSingle();
                // Welds are always fabricator-owned and carry no mark, so a weld record without
                // its own solid produces no entity.
                bodyAttributes[mModel.GetAttributeDefinition("Ownership")] = OwnershipType.Fabricator;
                break;
            default:
                throw new BswImportException("Unrecognised body type: " + bodyType);
            }

            bodyAttributes[mModel.GetAttributeDefinition("BodyType")] = type;

            // A mark of "-", or one of the listed dummy names after lower-casing, counts as no
            // mark. No Mark attribute is set, the body is not registered for reuse, and a later
            // record cannot borrow it.
            if (markToReturn != null)
            {
                if (markToReturn == "-"
                    || markToReturn.ToLower() == "dummy"
                    || markToReturn.ToLower() == "虚拟物体"
                    || markToReturn.ToLower() == "мнимый"
                    || markToReturn.ToLower() == "fittizio")
                {
                    markToReturn = null;
                }
                else
                {
                    bodyAttributes[mModel.GetAttributeDefinition("Mark")] = markToReturn;
                }
            }

            char section = mReader.ReadChar();

            // 'A' blocks hold a name string and a value string. The layer caption maps to the
            // built-in Layer definition, and any other name maps to a user definition. A value of
            // the text null sets nothing, although the definition is still created.
            while (section == 'A')
            {
                string attributeName = ReadString();
                string value = ReadString();

                AttributeDefinition def;
                if (attributeName == StruCadSystemStrings.LayerCaption)
                {
                    def = mModel.GetAttributeDefinition("Layer");
                }
                else
                {
                    def = GetOrCreateUserAttributeDefinition(attributeName);
                }
                if (value != "null")
                {
                    entityAttributes[def] = value;
                }

                section = mReader.ReadChar();
            }

            // The placement stays the identity unless an 'O' block follows. If several blocks
            // appear, the last one sets the placement.
            Matrix4 localCoOrds = Matrix4.Identity;

            while (section == 'O')
            {
                Vector3 origin = Vector3SerialisationHelper.ReadVector3Single(mReader);
                // The 'X' and 'Y' markers act as checks, and any other character means the record
                // is being misread.
                if (mReader.ReadChar() != 'X')
                {
                    throw new BswImportException("Error reading local coordinates");
                }
                Vector3 X = Vector3SerialisationHelper.ReadVector3Single(mReader);
                if (mReader.ReadChar() != 'Y')
                {
                    throw new BswImportException("Error reading local coordinates");
                }
                Vector3 Y = Vector3SerialisationHelper.ReadVector3Single(mReader);
                // Z is derived from X and Y with Vector3's * operator. The three axes then form
                // the rotation, and origin forms the translation.
                Vector3 Z = X * Y;

                localCoOrds.Matrix3 = Matrix3.AxesRotation(X, Y, Z);
                localCoOrds.Translation = origin;

                section = mReader.ReadChar();
            }

            // These are the defaults for records without a 'D' block: white, with visibility 3,
            // which shows both edges and faces.
            Color entityColor = Color.White;
            int visibility = 3;

            while (section == 'D')
            {
                visibility = mReader.ReadByte();
                entityColor = ReadColor(false);

                section = mReader.ReadChar();
            }

            // ReadSolid consumes the vertex, edge and face tags and leaves section holding the
            // first tag after the solid.
            BrepSolid brep = ReadSolid(ref section);

            Body body = null;

            // A solid with no vertices means the record brings no geometry of its own. A new body
            // is registered by mark for later reuse, and Dictionary.Add throws if a second body of
            // the same type arrives with a mark already used. Each bolt solid is kept with its
            // body as a template for grouping.
            if (brep.VertexList.FirstOrDefault() != null)
            {
                body = new Body(mModel, brep, true);

                foreach (var kvp in bodyAttributes)
                {
                    body.Attributes.Add(kvp.Key, kvp.Value);
                }

                switch (type)
                {
                case Body.BodyType.Member:
                    if (markToReturn != null)
                    {
                        mMembers.Add(markToReturn, body);
                    }
                    break;
                case Body.BodyType.Plate:
                    if (markToReturn != null)
                    {
                        mPlates.Add(markToReturn, body);
                    }
                    break;
                case Body.BodyType.Cleat:
                    if (markToReturn != null)
                    {
                        mCleats.Add(markToReturn, body);
                    }
                    break;
                case Body.BodyType.Bolt:
                    mIndividualBolts.Add(body, brep);
                    break;
                }
            }

            // Bolts always end up on a grouped body, even when they brought their own solid. That
            // body is null when no stored bolt matches, and then no entity is made. Other types
            // without geometry borrow a body by mark, so several entities can share one body
            // placed by their own transforms.
            if (type == Body.BodyType.Bolt)
            {
                body = GetBoltBody(bodyAttributes);
            }
            else if (body == null && markToReturn != null)
            {
                body = FindBody(type, markToReturn);
            }

            if (body != null)
            {
                // When a selection result exists, the import flag and override colour depend on
                // the body type. Without one, every type is imported and no override colour is
                // set.
                bool import = true;
                Color? componentDisplayColor = null;
                if (mSelectionResult.HasValue)
                {
                    switch (type)
                    {
                    case Body.BodyType.Bolt:
                        import = mSelectionResult.Value.ImportBolts;
                        componentDisplayColor = mSelectionResult.Value.BoltColor;
                        break;
                    case Body.BodyType.Cleat:
                        import = mSelectionResult.Value.ImportCleats;
                        componentDisplayColor = mSelectionResult.Value.CleatColor;
                        break;
                    case Body.BodyType.Member:
                        import = mSelectionResult.Value.ImportMembers;
                        componentDisplayColor = mSelectionResult.Value.MemberColor;
                        break;
                    case Body.BodyType.Plate:
                        import = mSelectionResult.Value.ImportPlates;
                        componentDisplayColor = mSelectionResult.Value.PlateColor;
                        break;
                    case Body.BodyType.Weld:
                        import = mSelectionResult.Value.ImportWelds;
                        componentDisplayColor = mSelectionResult.Value.WeldColor;
                        break;
                    }
                }

                // The entity is built and indexed even when it will not be added to the model.
                // Children and assemblies can therefore still resolve it by member number.
                Entity entity = new Entity(mModel, body, localCoOrds);
                foreach (var kvp in entityAttributes)
                {
                    entity.Attributes.Add(kvp.Key, kvp.Value);
                }

                bool useLayerColor = true;
                if (mSelectionResult.HasValue)
                {
                    useLayerColor = mSelectionResult.Value.UseLayerColor;
                }

                // The file's colour becomes the initial colour. The per-type selection colour
                // replaces the display colour only when the selection turns layer colour off.
                entity.SetInitialColor(entityColor);
                if (!useLayerColor)
                {
                    if (componentDisplayColor.HasValue)
                    {
                        entity.DisplayColor = componentDisplayColor.Value;
                    }
                }

                // Visibility 0 hides edges and faces, 1 shows edges only, 2 shows faces only and 3
                // shows both. Any other value leaves the entity's own settings.
                switch (visibility)
                {
                    case 0:
                        entity.ShowEdges = false;
                        entity.ShowFaces = false;
                        break;
                    case 1:
                        entity.ShowEdges = true;
                        entity.ShowFaces = false;
                        break;
                    case 2:
                        entity.ShowEdges = false;
                        entity.ShowFaces = true;
                        break;
                    case 3:
                        entity.ShowEdges = true;
                        entity.ShowFaces = true;
                        break;
                }

                int memberNumber;

                // Members index themselves by number, replacing any earlier entity with that
                // number. Other types link to an already-read member, so a parent that appears
                // later in the file is not linked.
                if (entity.GetAttribute("MemberNumber", out memberNumber))
                {
                    mEntitiesByMembersNumber[memberNumber] = entity;
                }
                else
                {
                    Entity parentEntity;

                    if (mEntitiesByMembersNumber.TryGetValue(parentMemberNumber, out parentEntity))
                    {
                        entity.ParentEntity = parentEntity;
                    }
                }

                entity.SetDisplayDefaults();

                entity.SetDisplayDefaults();

                if (import)
                {
                    mModel.AddEntity(entity);
                }
            }

            // The last ReadChar in ReadSolid took the next section tag. Stepping back one byte
            // lets the main loop read it.
            mReader.BaseStream.Position -= 1;
        }


        /// <summary>
        /// Builds a boundary representation from tagged blocks in a fixed order: 'V' vertices, then
        /// 'S' straight or 'E' arc edges, then 'P' plane or 'C' cone faces, each followed by 'L'
        /// loops. Edges refer to vertices, and loops to edges, by 1-based index, so each list must
        /// be complete before the next block uses it. An index outside its list throws from the
        /// List indexer.
        /// </summary>
        BrepSolid ReadSolid(ref char section)
        {
            BrepSolid brep = new BrepSolid();

            List<Vertex> vertexList = new List<Vertex>();
            while (section == 'V')
            {
                Vector3 position = Vector3SerialisationHelper.ReadVector3Double(mReader);

                vertexList.Add(new Vertex(position));

                section = mReader.ReadChar();
            }

            List<Edge> edgeList = new List<Edge>();
            // 'S' gives a straight edge with no curve, and 'E' gives an arc with centre, normal
            // and radius. Stored vertex numbers 1 and 2 select vertexList[0] and vertexList[1].
            while (section == 'S' || section == 'E')
            {
                Curve curve;
                if (section == 'S')
                {
                    curve = null;
                }
                else if (section == 'E')
                {
                    Vector3 centre = Vector3SerialisationHelper.ReadVector3Double(mReader);
                    Vector3 normal = Vector3SerialisationHelper.ReadVector3Single(mReader);
                    double radius = mReader.ReadSingle();

                    curve = new Arc(centre, normal, radius);
                }
                else
                {
                    throw new BswImportException();
                }

                int startVertexIndex = mReader.ReadInt16() - 1;
                int endVertexIndex = mReader.ReadInt16() - 1;

                Edge edge = new Edge(vertexList[startVertexIndex], vertexList[endVertexIndex], curve);

                edgeList.Add(edge);

                section = mReader.ReadChar();
            }

            while (section == 'P' || section == 'C')
            {
                Surface surface;

                if (section == 'P')
                {
                    Vector3 normal = Vector3SerialisationHelper.ReadVector3Single(mReader);

                    // The distance starts at 0 and is set below from the first coedge of each
                    // loop, since the record stores only the normal. With several loops, the last
                    // loop read sets it.
                    surface = new Plane(normal, 0);
                }
                else if (section == 'C')
                {
                    Vector3 centre = Vector3SerialisationHelper.ReadVector3Double(mReader);
                    Vector3 axis = Vector3SerialisationHelper.ReadVector3Single(mReader);
                    double radius = mReader.ReadSingle();
                    // The half angle is stored in radians and converted to degrees; for example,
                    // 0.5236 gives about 30.
                    double halfConeAngle = mReader.ReadSingle() * 180.0f / Math.PI;

                    surface = new Cone(centre, axis, radius, halfConeAngle);
                }
                else
                {
                    throw new BswImportException();
                }

                var face = new Face(surface);

                section = mReader.ReadChar();

                while (section == 'L')
                {
                    // A loop lists signed 1-based edge numbers ended by 0. For example, 3 uses
                    // edgeList[2] forward and -3 uses the same edge reversed.
                    var loop = face.AddLoop();

                    int edgeIndex = mReader.ReadInt16();
                    while (edgeIndex != 0)
                    {
                        int absEdgeIndex = Math.Abs(edgeIndex) - 1;

                        loop.AddCoedge(
                            edgeList[absEdgeIndex],
                            edgeIndex > 0 ? Coedge.Direction.Forward : Coedge.Direction.Reversed);

                        if (loop.CoedgeList.Count == 1)
                        {
                            //Surface orientation is determined by the orientation of the
                            //first coedge in a loop
                            Plane plane = surface as Plane;
                            // Only plane faces need this step; cone faces keep the geometry given
                            // in their record.
                            if (plane != null)
                            {
                                Coedge coedge = loop.CoedgeList[0];

                                plane.Distance = -plane.Normal % coedge.StartVertex.Position;
                            }
                        }

                        edgeIndex = mReader.ReadInt16();
                    }

                    // Check for borked cone, where two rings are stored as 
                    // lids. In fact, each of these is made up from an
                    // arc that consists of two vertices with the same position
                    if (surface is Cone && face.LoopList.Count == 2 &&
                        face.LoopList.First().CoedgeList.Count == 1 &&
                        face.LoopList.First().CoedgeList.First().Edge.Curve is Arc &&
                        face.LoopList.Last().CoedgeList.Count == 1 &&
                        face.LoopList.Last().CoedgeList.Last().Edge.Curve is Arc)
                    {
                        Edge edge1 = face.LoopList.First().CoedgeList.First().Edge;
                        Edge edge2 = face.LoopList.Last().CoedgeList.Last().Edge;

                        if (edge1.StartVertex.Position == edge1.EndVertex.Position &&
                            edge2.StartVertex.Position == edge2.EndVertex.Position)
                        {
                            // Both rings are collapsed arcs whose ends coincide. The second ring's
                            // vertices take the first ring's X and Y and keep their own Z, so the
                            // two rings' start points share X and Y.
                            edge2.StartVertex.Position = new Vector3(edge1.StartVertex.Position.X, edge1.StartVertex.Position.Y, edge2.StartVertex.Position.Z);
                            edge2.EndVertex.Position = new Vector3(edge1.EndVertex.Position.X, edge1.EndVertex.Position.Y, edge2.EndVertex.Position.Z);
                        }
                    }

                    section = mReader.ReadChar();
                }

                brep.AddFace(face);
            }

            brep.CompactMemoryUsage();

            return brep;
        }

        /// <summary>
        /// Looks up a body registered by mark for members, plates and cleats, and returns null when
        /// that mark has not been seen. Other types throw; ReadBody only calls this for types that
        /// carry marks.
        /// </summary>
        public Body FindBody(Body.BodyType type, string mark)
        {
            Body body;

            switch (type)
            {
            case Body.BodyType.Member:
                mMembers.TryGetValue(mark, out body);
                break;
            case Body.BodyType.Plate:
                mPlates.TryGetValue(mark, out body);
                break;
            case Body.BodyType.Cleat:
                mCleats.TryGetValue(mark, out body);
                break;
            default:
                throw new BswImportException("Invalid body type");
            }

            return body;
        }

        /// <summary>
        /// Finds or makes the shared body for a bolt group. It first returns a grouped body whose
        /// type, bolt type, grade and holding-down spec match exactly, whose counts are equal, and
        /// whose grip, diameter and pitches differ by at most 0.01. Otherwise it takes the first
        /// individual bolt matching on type, bolt type, grade, spec, grip and diameter, replicates
        /// its solid, records the result as a new group and returns it. Length is never compared.
        /// </summary>
        public Body GetBoltBody(AttributeCollection bodyAttributes)
        {
            AttributeDefinition bodyType = mModel.GetAttributeDefinition("BodyType");
            AttributeDefinition boltType = mModel.GetAttributeDefinition("BoltType");
            AttributeDefinition grade = mModel.GetAttributeDefinition("Grade");
            AttributeDefinition holdingDownSpec = mModel.GetAttributeDefinition("HoldingDownSpec");
            AttributeDefinition grip = mModel.GetAttributeDefinition("Grip");
            AttributeDefinition diameter = mModel.GetAttributeDefinition("BoltDiameter");
            AttributeDefinition numberInX = mModel.GetAttributeDefinition("NumberInX");
            AttributeDefinition numberInY = mModel.GetAttributeDefinition("NumberInY");
            AttributeDefinition pitchInX = mModel.GetAttributeDefinition("PitchInX");
            AttributeDefinition pitchInY = mModel.GetAttributeDefinition("PitchInY");
            AttributeDefinition length = mModel.GetAttributeDefinition("Length");

            foreach (Body checkBody in mGroupedBolts)
            {
                if (checkBody.Attributes.TryGetValue(bodyType, default(Body.BodyType))
                        != bodyAttributes.TryGetValue(bodyType, default(Body.BodyType)))
                    continue;

                if (checkBody.Attributes.TryGetValue(boltType, string.Empty)
                        != bodyAttributes.TryGetValue(boltType, string.Empty))
                    continue;

                if (checkBody.Attributes.TryGetValue(grade, string.Empty)
                        != bodyAttributes.TryGetValue(grade, string.Empty))
                    continue;

                if (checkBody.Attributes.TryGetValue(holdingDownSpec, string.Empty)
                        != bodyAttributes.TryGetValue(holdingDownSpec, string.Empty))
                    continue;

                // A grip of 20.004 against 20.0 passes this test, while 20.02 against 20.0 does
                // not.
                if (Math.Abs((double)checkBody.Attributes.TryGetValue(grip, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(grip, Length.Zero)) > 0.01)
                    continue;

                if (Math.Abs((double)checkBody.Attributes.TryGetValue(diameter, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(diameter, Length.Zero)) > 0.01)
                    continue;

                if (checkBody.Attributes.TryGetValue(numberInX, 0) != bodyAttributes.TryGetValue(numberInX, 0))
                    continue;

                if (checkBody.Attributes.TryGetValue(numberInY, 0) != bodyAttributes.TryGetValue(numberInY, 0))
                    continue;
                     
                if (Math.Abs((double)checkBody.Attributes.TryGetValue(pitchInX, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(pitchInX, Length.Zero)) > 0.01)
                    continue;

                if (Math.Abs((double)checkBody.Attributes.TryGetValue(pitchInY, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(pitchInY, Length.Zero)) > 0.01)
                    continue;

                // Return Body as is if it's already a group
                return checkBody;
            }

            // If not found, check individual bolts
            foreach (var checkBolt in mIndividualBolts)
            {
                Body checkBody = checkBolt.Key;

                if (checkBody.Attributes.TryGetValue(bodyType, default(Body.BodyType))
                        != bodyAttributes.TryGetValue(bodyType, default(Body.BodyType)))
                    continue;

                if (checkBody.Attributes.TryGetValue(boltType, string.Empty)
                        != bodyAttributes.TryGetValue(boltType, string.Empty))
                    continue;

                if (checkBody.Attributes.TryGetValue(grade, string.Empty)
                        != bodyAttributes.TryGetValue(grade, string.Empty))
                    continue;

                if (checkBody.Attributes.TryGetValue(holdingDownSpec, string.Empty)
                        != bodyAttributes.TryGetValue(holdingDownSpec, string.Empty))
                    continue;

                if (Math.Abs((double)checkBody.Attributes.TryGetValue(grip, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(grip, Length.Zero)) > 0.01)
                    continue;

                if (Math.Abs((double)checkBody.Attributes.TryGetValue(diameter, Length.Zero)
                        - (double)bodyAttributes.TryGetValue(diameter, Length.Zero)) > 0.01)
                    continue;

                // Counts and pitches are not compared for individual bolts. They come from the
                // incoming record and are passed to ReplicateSolid to build the group's solid from
                // the template.
                int numberX = (int)bodyAttributes[mModel.GetAttributeDefinition("NumberInX")];
                int numberY = (int)bodyAttributes[mModel.GetAttributeDefinition("NumberInY")];

                double pitchX = (Length)bodyAttributes[mModel.GetAttributeDefinition("PitchInX")];
                double pitchY = (Length)bodyAttributes[mModel.GetAttributeDefinition("PitchInY")];

                BrepSolid bodySolid;
                ReplicateSolid(checkBolt.Value, numberX, numberY, pitchX, pitchY, out bodySolid);

                // The incoming attributes are copied onto the group so that the first loop can
                // match later records against it.
                Body newBody = new Body(mModel, bodySolid, false);

                // copy over all parameters for future checks
                foreach (var kvp in bodyAttributes)
                {
                    newBody.Attributes.Add(kvp.Key, kvp.Value);
                }

                // restore the original length from the single bolt
                newBody.Attributes[length] = checkBolt.Key.Attributes[length];

                // add the grouped bolts to the groups and return the new group body 
                mGroupedBolts.Add(newBody);

                return newBody;
            }

            // The result is null when no individual bolt matches, for example a bolt record
            // without its own solid whose size has not appeared with geometry before. ReadBody
            // then creates no entity for it.
            return null;
        }

        #endregion

        /// <summary>
        /// Each bolt body read with geometry, paired with its solid, serves as a template for
        /// replication in GetBoltBody.
        /// </summary>
        private Dictionary<Body, BrepSolid> mIndividualBolts;

        /// <summary>
        /// Group bodies made by GetBoltBody. They are searched first, so matching bolt records
        /// share one body.
        /// </summary>
        private List<Body> mGroupedBolts;

        private StruWalkerModel mModel;
        private BinaryReader mReader;
        /// <summary>
        /// Read from the header. Versions above 4 are rejected, and the readers test it for fields
        /// added in versions 2, 3 and 4.
        /// </summary>
        private int mFileVersion;

        /// <summary>
        /// Bodies with their own geometry, keyed by mark, one table per type. Later records without
        /// a solid reuse them through FindBody.
        /// </summary>
        private Dictionary<string, Body> mMembers;
        private Dictionary<string, Body> mPlates;
        private Dictionary<string, Body> mCleats;

        /// <summary>
        /// Maps member number to entity. Member records fill it, ReadCurve repoints it to merged
        /// entities, and non-member bodies, curves and assemblies read it.
        /// </summary>
        private Dictionary<int, Entity> mEntitiesByMembersNumber;

        /// <summary>
        /// Set by ReadDrawingsLoc, already resolved to a full path.
        /// </summary>
        private string mDrawingsLocation;
        private string mShaftPrefix;

        /// <summary>
        /// Set by AsynchronousReadBswFile, and used by LoadModel and to resolve the drawings
        /// folder.
        /// </summary>
        private string mFileName;

        /// <summary>
        /// Set by ReadView and passed to the document by LoadDocument.
        /// </summary>
        private TALLENEX.Shared.Graphics3D.Camera mCamera;
    }
}
