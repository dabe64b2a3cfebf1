/*
 * Tests importing a BIMConnect connection file into a StruWalker model that holds a column and a
 * beam built as plain boxes. Each test writes connection text to a temporary file and passes it,
 * with the members, to ImportConnection. It then finds the added parts by their Name attribute and
 * checks their attributes and world bounding boxes. The column stands along Z with its 300 depth
 * along X. The beam runs along X from -3000 and, being 2850 long, ends at X = -150, where the
 * tests place the column flange face.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using BIMConnect;
using BIMConnect.Tools;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.BIMConnect
{
    public class BIMConnectImportTests : IDisposable
    {
        // A column 300 deep along X at the origin and a beam 400 deep coming in from -X to its
        // flange, centred on the joint at level 0.
        private const string Members = @"
[COLUMN]
Column.Section.Profile.Values = 300 280 11 19 27
[BEAM_LEFT]
Beam.Section.Profile.Values = 400 180 8.6 13.5 21
";

        /// <summary>
        /// End-plate connection text shared by the tests, which append sections to it or replace
        /// its type name. Dtop = -80 puts the plate top 80 above the beam top (200 + 80 = 280), so
        /// the 560 high plate reaches down to -280.
        /// </summary>
        private const string EndPlate = @"[HEADER]
DatType = AISC
[CONNECTION_TYPE]
Name = EndPlateMomentTopEdge
" + Members + @"
[END_PLATE_BEAM_LEFT]
Plate.Height = 560
Plate.Width = 200
Plate.Thickness = 25
Plate.Grade = S355
Dtop = -80
[END_BOLTGRID_LAYOUT_BEAM_LEFT]
Bolt.Diameter = 20
Rows = 4
DistColumns = 110
Pf = 40
Dx = 40
";

        /// <summary>
        /// Paths created by WriteFile, deleted in Dispose after each test.
        /// </summary>
        private readonly List<string> mFiles = new List<string>();
        /// <summary>
        /// Field initialisers run before the constructor body, so the model already exists when the
        /// constructor calls AddMember.
        /// </summary>
        private readonly StruWalkerModel mModel = new StruWalkerModel(StruWalkerModel.ModelSource.TeklaBswx);
        private readonly BIMConnectManager mManager;
        private readonly Entity mColumn;
        private readonly Entity mBeam;

        public BIMConnectImportTests()
        {
            // xUnit builds a new instance for each test, so every test starts from this column and
            // beam. They are the first two entities, which the tests rely on when counting or
            // skipping entities.
            mColumn = AddMember(4000, 300, 280, new Vector3(0, 0, -2000), Vector3.ZAxis, Vector3.XAxis);
            mBeam = AddMember(2850, 400, 180, new Vector3(-3000, 0, 0), Vector3.XAxis, Vector3.ZAxis);
            mManager = new BIMConnectManager(mModel);
        }

        public void Dispose()
        {
            // Each path came from Path.GetTempFileName, which created the file, so every listed
            // file exists to be deleted.
            mFiles.ForEach(File.Delete);
        }

        /// <summary>
        /// A box along local X, deep along local Y, drawn in place along axis with its depth along up.
        /// </summary>
        private Entity AddMember(double length, double depth, double width, Vector3 start, Vector3 axis, Vector3 up)
        {
            BrepSolid solid;
            BrepSolidGenerator.CreatePlate(depth, length, width, out solid);
            // Shifts the box by half its length along local X, so the member runs from start to
            // start + length along axis once it is placed.
            solid.Transform(Matrix4.TranslationMatrix(new Vector3(length / 2, 0, width / 2)));
            solid.TransformLocalToGlobal(new CoordinateSystem(axis, up, axis * up, start));
            // The solid already carries its world placement, so the entity is given the identity
            // transform.
            Entity entity = new Entity(mModel, new Body(mModel, solid), Matrix4.Identity);
            mModel.AddEntity(entity);
            return entity;
        }

        private string WriteFile(string text)
        {
            // GetTempFileName creates an empty file with a unique name, and the connection text
            // then overwrites it.
            string path = Path.GetTempFileName();
            File.WriteAllText(path, text);
            mFiles.Add(path);
            return path;
        }

        private static Box WorldBox(Entity entity)
        {
            // Uses the source solid under the entity transform, which is where a cut such as the
            // beam's shows up.
            return entity.Body.SourceSolid.GetBoundingBox(entity.EntityTransform);
        }

        private Entity Part(string name)
        {
            string value;
            // Single throws unless exactly one entity has this Name, so a missing or duplicated
            // part fails the test here.
            return mModel.Entities.Single(e => e.GetAttribute("Name", out value) && value == name);
        }

        private static T Attribute<T>(Entity entity, string key)
        {
            T value;
            // Looks on the entity first and falls back to its body. The key is the failure
            // message, so a missing attribute is named in the test output.
            Assert.True(entity.GetAttribute(key, out value) || entity.Body.GetAttribute(key, out value), key);
            return value;
        }

        [Fact]
        public void AnEndPlateConnectionAddsPlateAndBoltsAndCutsTheBeam()
        {
            // A non-null result means the import succeeded.
            Assert.NotNull(mManager.ImportConnection(WriteFile(EndPlate), "EP1", new[] { mColumn, mBeam }));

            Entity plate = Part("END_PLATE_BEAM_LEFT");
            Entity bolts = Part("END_BOLTGRID_LAYOUT_BEAM_LEFT");
            // Column, beam, plate and bolt group: the import adds two parts.
            Assert.Equal(4, mModel.Entities.Count);
            Assert.Same(mColumn, plate.ParentEntity);
            Assert.Equal(new object[] { "PL25*200", "S355", Body.BodyType.Plate, "EP1", "EP1_1" },
                new object[] { Attribute<string>(plate, "Profile"), Attribute<string>(plate, "Grade"), Attribute<Body.BodyType>(plate, "BodyType"), Attribute<string>(plate, "BIMConnection"), Attribute<string>(plate, "BIMConnectionGroup") });
            Assert.Equal(new object[] { 20.0, Body.BodyType.Bolt, "EP1_1" },
                new object[] { Attribute<double>(bolts, "BoltDiameter"), Attribute<Body.BodyType>(bolts, "BodyType"), Attribute<string>(bolts, "BIMConnectionGroup") });

            // The plate stands on the column flange, 80 above the beam top; the beam ends on it.
            Box box = WorldBox(plate);
            // The plate is 25 thick from the flange face at -150 back to -175, 200 wide centred on
            // Y, and 560 high from -280 to 280.
            Assert.Equal(new[] { -175.0, -100.0, -280.0, -150.0, 100.0, 280.0 }, new[] { box.MinPoint.X, box.MinPoint.Y, box.MinPoint.Z, box.MaxPoint.X, box.MaxPoint.Y, box.MaxPoint.Z }.Select(x => Math.Round(x, 6)));
            // The beam is cut back by the plate thickness: its end moves from -150 to -175 and its
            // length from 2850 to 2825.
            Assert.Equal(-175.0, WorldBox(mBeam).MaxPoint.X, 6);
            Assert.Equal(2825.0, Attribute<double>(mBeam, "Length"), 6);
            // The bolts grip plate and flange, 25 + 19.
            Assert.True(WorldBox(bolts).MinPoint.X < -175 && WorldBox(bolts).MaxPoint.X > -131);
        }

        [Fact]
        public void EachJointOfAConnectionGetsAGroupOfItsOwn()
        {
            string file = WriteFile(EndPlate);
            Entity column2 = AddMember(4000, 300, 280, new Vector3(0, 6000, -2000), Vector3.ZAxis, Vector3.XAxis);
            Entity beam2 = AddMember(2850, 400, 180, new Vector3(-3000, 6000, 0), Vector3.XAxis, Vector3.ZAxis);

            Assert.NotNull(mManager.ImportConnection(file, "EP1", new[] { mColumn, mBeam }));
            Assert.NotNull(mManager.ImportConnection(file, "EP1", new[] { column2, beam2 }));

            // Both imports use the name EP1, so they share one connection, and its joints are
            // numbered in order, _1 then _2.
            Assert.Equal(new[] { "EP1_1", "EP1_2" }, mManager.Connections.Single().AppliedTopologies.Select(t => t.ID));
            // Skip(4) passes over the four members, which were all added before either import.
            // Each import then adds a plate and a bolt group carrying its own group ID.
            Assert.Equal(new[] { "EP1_1", "EP1_1", "EP1_2", "EP1_2" }, mModel.Entities.Skip(4).Select(e => Attribute<string>(e, "BIMConnectionGroup")));
        }

        [Fact]
        public void ADoublerPlateTakesNoStiffenerThatIsNotPresent()
        {
            string text = EndPlate + @"
[STIFFENERS_GENERAL_DATA]
UseTransverse = 1
UseDoublerPlates = 1
[TRANSVERSE_STIFFENER_1]
Category = TSTIFF1LEFT
Present = 0
[TRANSVERSE_STIFFENER_2]
Category = TSTIFF2LEFT
Width = 130
Thickness = 10
[DOUBLER_PLATE_1]
Category = UPPER
Type = DOMAIN
Width = 200
Thickness = 8
Hup = 50
Hlo = 50
";
            Assert.NotNull(mManager.ImportConnection(WriteFile(text), "EP1", new[] { mColumn, mBeam }));

            // With one stiffener present the doubler spans the beam, 50 past each flange.
            Box box = WorldBox(Part("DOUBLER_PLATE_1"));
            // The beam flanges sit at Z = -200 and 200, and Hlo and Hup of 50 take the doubler to
            // -250 and 250.
            Assert.Equal(new[] { -250.0, 250.0 }, new[] { box.MinPoint.Z, box.MaxPoint.Z }.Select(x => Math.Round(x, 6)));
        }

        [Fact]
        public void ABasePlateConnectionAddsTheBasePlateUnderTheColumn()
        {
            string text = @"[HEADER]
DatType = EC3
[CONNECTION_TYPE]
Name = BasePlateFixed
[COLUMN_ABOVE]
Column.Section.Profile.Values = 300 280 11 19 27
[BASE_PLATE]
Plate.Height = 500
Plate.Width = 450
Plate.Thickness = 30
Plate.Grade = S275
";
            Assert.NotNull(mManager.ImportConnection(WriteFile(text), "BP1", new[] { mColumn }));

            Entity plate = Part("BASE_PLATE");
            // The column foot is at Z = -2000, so the 30 thick plate spans -2030 to -2000, with
            // its 450 width along Y.
            Box box = WorldBox(plate);
            // The column depth runs along X here, so the plate's 500 does too.
            Assert.Equal(new[] { -250.0, -225.0, -2030.0, 250.0, 225.0, -2000.0 }, new[] { box.MinPoint.X, box.MinPoint.Y, box.MinPoint.Z, box.MaxPoint.X, box.MaxPoint.Y, box.MaxPoint.Z }.Select(x => Math.Round(x, 6)));
            // The profile gives thickness then width, as PL25*200 does for the end plate.
            Assert.Equal(new object[] { "PL30*450", "BP1_1" }, new object[] { Attribute<string>(plate, "Profile"), Attribute<string>(plate, "BIMConnectionGroup") });
        }

        [Fact]
        public void AConnectionTypeTheImportDoesNotKnowIsRefused()
        {
            // Bounds are taken before the import so the test can show afterwards that the beam was
            // not cut.
            Box beam = WorldBox(mBeam);

            // Only the type name changes, so the rest of the file still matches; ImportConnection
            // is expected to return null.
            Assert.Null(mManager.ImportConnection(WriteFile(EndPlate.Replace("EndPlateMomentTopEdge", "Beam2BeamEqual")), "X", new[] { mColumn, mBeam }));

            // No part was added and no connection was recorded.
            Assert.Equal(2, mModel.Entities.Count);
            Assert.Equal(beam.MaxPoint.X, WorldBox(mBeam).MaxPoint.X);
            Assert.Empty(mManager.Connections);
        }
    }
}
