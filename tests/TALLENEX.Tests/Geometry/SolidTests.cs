/*
 * Exercises the boundary-representation solid modeller on a 100 x 50 x 20 plate made by Plate().
 * The tests cover sweeping a face into a solid, drilling and removing holes, offsetting, plane
 * intersection and signed distance, serialising and reading back, SAT export, conversion from a
 * faceted mesh, and sweeps with a scaled end. Extent compares a solid's bounding box with the
 * expected corners to within 1e-6. Each test builds its own solid. The SAT tests write to a
 * uniquely named temp file that a finally block deletes, and the culture test also restores the
 * thread culture there.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Threading;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;

namespace TALLENEX.Tests.Geometry
{
    public class SolidTests
    {
        /// <summary>A 100 x 50 plate, 20 thick, from z = 0 to z = 20.</summary>
        static BrepSolid Plate()
        {
            // Extent below expects -50..50 by -25..25, so the rectangle face is expected centred
            // on the origin in the XY plane.
            Face face;
            Assert.True(Construct.MakeRectangleFace(100, 50, out face));
            BrepSolid solid;
            Assert.True(Sweep.SweepFace(face, new Vector3(0, 0, 20), out solid));
            return solid;
        }

        /// <summary>
        /// Compares both box corners by distance within 1e-6 and puts the actual corner into the
        /// failure message.
        /// </summary>
        static void Extent(BrepSolid solid, Vector3 min, Vector3 max)
        {
            Box box = solid.GetBoundingBox();
            Assert.True((box.MinPoint - min).Length() < 1e-6, box.MinPoint.ToString());
            Assert.True((box.MaxPoint - max).Length() < 1e-6, box.MaxPoint.ToString());
        }

        [Fact]
        public void SweptAndDrilledPlateIsClosed()
        {
            BrepSolid solid = Plate();
            Assert.True(solid.IsClosed);
            Assert.Equal(6, solid.FaceList.Count());
            Extent(solid, new Vector3(-50, -25, 0), new Vector3(50, 25, 20));

            // The hole runs from the top face at z = 20 down to the bottom at z = 0, about x = 10,
            // y = 0, with size 5 at both ends.
            var start = new Drill.Hole(Drill.Hole.HoleShape.Round, new Vector3(10, 0, 20), -Vector3.ZAxis, 5);
            var end = new Drill.Hole(Drill.Hole.HoleShape.Round, new Vector3(10, 0, 0), -Vector3.ZAxis, 5);
            Assert.True(Drill.DrillHole(solid, start, end));
            Assert.True(solid.IsClosed);
            // After drilling through, the top and bottom planar faces each gain a second loop for
            // the hole, and the hole's side is expected on a Cone surface even though both ends
            // have the same size.
            Assert.Equal(2, solid.FaceList.Count(f => f.Surface is Plane && f.LoopList.Count == 2));
            Assert.Contains(solid.FaceList, f => f.Surface is Cone);
            // The hole lies inside the plate, so the bounding box is unchanged.
            Extent(solid, new Vector3(-50, -25, 0), new Vector3(50, 25, 20));

            // RemoveHoles(true) is expected to give back the six faces of the undrilled plate.
            solid.RemoveHoles(true);
            Assert.True(solid.IsClosed);
            Assert.Equal(6, solid.FaceList.Count());
        }

        [Fact]
        public void SquareHoleDrilledDownThroughThePlateHasItsSize()
        {
            BrepSolid solid = Plate();
            var start = new Drill.Hole(Drill.Hole.HoleShape.Square, new Vector3(10, 0, 20), -Vector3.ZAxis, 5);
            var end = new Drill.Hole(Drill.Hole.HoleShape.Square, new Vector3(10, 0, 0), -Vector3.ZAxis, 5);
            Assert.True(Drill.DrillHole(solid, start, end));
            // Size 5 acts as a half-width: a square about (10, 0) spans 5..15 in x and -5..5 in y,
            // so (15,5) must be a top corner and (5,-5) a bottom one.
            Assert.Contains(solid.VertexList, v => (v.Position - new Vector3(15, 5, 20)).Length() < 1e-6);
            Assert.Contains(solid.VertexList, v => (v.Position - new Vector3(5, -5, 0)).Length() < 1e-6);
        }

        [Fact]
        public void OffsetGrowsThePlateOnEverySide()
        {
            BrepSolid solid = Plate();
            Assert.True(Offset.Expand(solid, 5));
            // Expanding by 5 moves every face out by 5: x goes from -50..50 to -55..55, y from
            // -25..25 to -30..30, and z from 0..20 to -5..25.
            Extent(solid, new Vector3(-55, -30, -5), new Vector3(55, 30, 25));
        }

        [Fact]
        public void PlanesIntersectAndDistancesAreMeasured()
        {
            var top = new Plane(new Vector3(0, 0, 20), Vector3.ZAxis);
            var side = new Plane(new Vector3(50, 0, 0), Vector3.XAxis);
            // The planes z = 20 and x = 50 meet on a line along Y; the checks require the line's
            // point to lie on both planes and its direction to be along Y in either sense.
            Line line = Intersect.PlanePlane(top, side);
            Assert.Equal(0, Distance.PointToSurface(line.Position, top), 9);
            Assert.Equal(0, Distance.PointToSurface(line.Position, side), 9);
            Assert.Equal(1, Math.Abs(line.Direction % Vector3.YAxis), 9);
            // Both planes have normal Z and are therefore parallel, which is expected to give null
            // rather than a line.
            Assert.Null(Intersect.PlanePlane(top, new Plane(Vector3.Zero, Vector3.ZAxis)));

            // Distance is signed: (3,4,5) lies 15 below the plane z = 20, whose normal is +Z, so
            // the result is -15.
            Assert.Equal(-15, Distance.PointToSurface(new Vector3(3, 4, 5), top), 9);
        }

        [Fact]
        public void SerialisedSolidReadsBackTheSame()
        {
            BrepSolid solid = Plate();
            MemoryStream data = new SolidModelSerializer().SerializeBrepSolid(solid, 1);
            var copy = new BrepSolid();
            // Deserialising fills an existing empty BrepSolid rather than returning a new one.
            new SolidModelSerializer().DeserializeBrepSolid(data, copy, 1);

            Assert.True(copy.IsClosed);
            Assert.Equal(6, copy.FaceList.Count());
            // Distinct is applied because the vertex list is counted by distinct entries; the
            // plate has 8 corners.
            Assert.Equal(8, copy.VertexList.Distinct().Count());
            Extent(copy, new Vector3(-50, -25, 0), new Vector3(50, 25, 20));
        }

        [Fact]
        public void SatExportWritesPointsInvariantUnderACommaCulture()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sat");
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            try
            {
                // German formatting writes 50.5 as 50,5, so a point written with the current
                // culture would not match the expected line.
                Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
                Face face;
                // A width of 101 makes the half-width 50.5, giving a coordinate with a decimal
                // part for the culture to affect.
                Assert.True(Construct.MakeRectangleFace(101, 50, out face));
                BrepSolid solid;
                Assert.True(Sweep.SweepFace(face, new Vector3(0, 0, 20), out solid));
                new AcisExport().Export(solid, file);
                // The whole line must equal one line of the file; this one is the top corner at
                // (50.5, 25, 20).
                Assert.Contains("point $-1 50.5 25 20 #", File.ReadAllLines(file));
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
                File.Delete(file);
            }
        }

        [Fact]
        public void FacetedCubeBecomesAClosedBrepSolid()
        {
            // Unit cube corners: 0 to 3 form the bottom square and 4 to 7 the top square directly
            // above them.
            var vertices = new[] { new Vector3(0, 0, 0), new Vector3(1, 0, 0), new Vector3(1, 1, 0), new Vector3(0, 1, 0),
                new Vector3(0, 0, 1), new Vector3(1, 0, 1), new Vector3(1, 1, 1), new Vector3(0, 1, 1) }.ToList();
            // Each face runs counter-clockwise seen from outside; for example, the bottom 0,3,2,1
            // gives the normal (0,1,0) x (1,1,0) = (0,0,-1), pointing down.
            var faces = new[] { new[] { 0, 3, 2, 1 }, new[] { 4, 5, 6, 7 }, new[] { 0, 1, 5, 4 },
                new[] { 1, 2, 6, 5 }, new[] { 2, 3, 7, 6 }, new[] { 3, 0, 4, 7 } }.Select(f => f.ToList()).ToList();

            // Stitching is requested; the test expects the result to be closed, with one face per
            // input facet.
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.PerformStitching);

            Assert.True(solid.IsClosed);
            Assert.Equal(6, solid.FaceList.Count());
            Extent(solid, Vector3.Zero, Vector3.One);
        }

        [Fact]
        public void RotatedFacetedSolidTurnsItsFacetNormals()
        {
            var faceted = new FacetedSolid(new[] { Vector3.Zero, Vector3.XAxis, Vector3.YAxis }.ToList(), new[] { new[] { 0, 1, 2 }.ToList() }.ToList());
            // A quarter turn about X takes the facet's normal from +Z to -Y, and the test expects
            // Transform to turn the stored normal with it.
            faceted.Transform(Matrix4.RotationMatrix(Matrix3.XRotation(Math.PI / 2)));
            Assert.True((faceted.Faces[0].Normal + Vector3.YAxis).Length() < 1e-9, faceted.Faces[0].Normal.ToString());
        }

        [Fact]
        public void ScaledEndSweepKeepsFacesOnTheirSurfaces()
        {
            Face face;
            Assert.True(Construct.MakeRectangleFace(100, 50, out face));
            // The face is moved to z = 10 first, so the sweep of 10 runs from z = 10 to 20 and
            // ends at half size.
            face.Transform(Matrix4.TranslationMatrix(new Vector3(0, 0, 10)));
            BrepSolid solid;
            Assert.True(Sweep.SweepFaceScaledEnd(face, new Vector3(0, 0, 10), 0.5, out solid));

            // Every vertex of every face must lie on that face's surface to within 1e-6, including
            // the side faces that meet the scaled end.
            foreach (Face f in solid.FaceList)
                foreach (Vertex v in f.VertexList)
                    Assert.Equal(0, Distance.PointToSurface(v.Position, f.Surface), 6);

            // A cone, narrowing or widening: its side is a cone through both circles.
            foreach (double scale in new[] { 0.5, 2.0 })
            {
                Assert.True(Construct.MakeCircleFace(20, out face));
                Assert.True(Sweep.SweepFaceScaledEnd(face, new Vector3(0, 0, 10), scale, out solid));
                // Only the last face is checked, which the test takes to be the conical side; both
                // a narrowing end and a widening end are tried.
                foreach (Vertex v in solid.FaceList.Last().VertexList)
                    Assert.Equal(0, Distance.PointToSurface(v.Position, solid.FaceList.Last().Surface), 6);
            }
        }

        [Fact]
        public void StackedSweepOfAWideningCircleKeepsItsSideOnItsCone()
        {
            Face small, large;
            Assert.True(Construct.MakeCircleFace(10, out small));
            Assert.True(Construct.MakeCircleFace(20, out large));
            var profiles = new List<List<Loop>> { small.LoopList.ToList(), large.LoopList.ToList() };
            var depths = new List<Vector3> { Vector3.Zero, new Vector3(0, 0, 10) };
            List<Face> faces;
            // Circle profiles of radius 10 at depth 0 and radius 20 at depth 10 are swept on the
            // given plane, and faces[1] is taken as the side between them.
            Assert.True(Sweep.SweepSurfaceUsingMultipleProfilesAtDepths(new Plane(Vector3.ZAxis, 0), profiles, depths, out faces));
            foreach (Vertex v in faces[1].VertexList)
                Assert.Equal(0, Distance.PointToSurface(v.Position, faces[1].Surface), 6);
        }

        [Fact]
        public void SatExportListsBodiesFacesAndVertices()
        {
            string file = Path.Combine(Path.GetTempPath(), Guid.NewGuid() + ".sat");
            try
            {
                new AcisExport().Export(Plate(), file);
                string[] lines = File.ReadAllLines(file);
                // Lines are counted by their leading keyword: the plate should give one body, six
                // faces and eight vertices.
                Assert.Equal(1, lines.Count(l => l.StartsWith("body ")));
                Assert.Equal(6, lines.Count(l => l.StartsWith("face ")));
                Assert.Equal(8, lines.Count(l => l.StartsWith("vertex ")));
            }
            finally
            {
                File.Delete(file);
            }
        }
    }
}
