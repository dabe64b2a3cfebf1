using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class RenderableSolidTests
    {
        private static double TriangleArea(Vector3 a, Vector3 b, Vector3 c)
        {
            return ((b - a) * (c - a)).Length() / 2;
        }

        [Fact]
        public void BrepRectangleBecomesTwoTrianglesAndFourEdges()
        {
            if (!Render.HasImpl())
                new GLRender();

            Face face;
            Assert.True(Construct.MakeRectangleFace(4, 2, out face));
            BrepSolid brep = new BrepSolid();
            brep.AddFace(face);

            RenderableSolid solid = RenderableSolid.FromBrepSolid(brep, false);

            Assert.Equal(6, solid.NumIndices);
            double area = 0;
            for (int i = 0; i < solid.NumIndices; i += 3)
            {
                Vector3 a = solid.GetVertexPos(solid.GetIndex(i));
                Vector3 b = solid.GetVertexPos(solid.GetIndex(i + 1));
                Vector3 c = solid.GetVertexPos(solid.GetIndex(i + 2));
                Assert.Equal(0, a.Z, 6);
                area += TriangleArea(a, b, c);
            }
            Assert.Equal(8, area, 6);
            // Each of the four sides is one edge segment, two edge vertices apiece.
            Assert.Equal(8, solid.NumEdgeVertices);
        }

        [Fact]
        public void CylinderSideTextureRunsUpFromItsBase()
        {
            if (!Render.HasImpl())
                new GLRender();

            BrepSolid brep;
            Assert.True(Construct.MakeConeSolid(new Vector3(0, 0, 1000), Vector3.XAxis, Vector3.YAxis, 50, 50, 200, out brep));
            RenderableSolid solid = RenderableSolid.FromBrepSolid(brep, false);

            int side = 0;
            for (uint i = 0; i < solid.NumVertices; i++)
            {
                if (System.Math.Abs(solid.GetVertexNormal(i).Z) > 1e-6)
                    continue;
                // On a cylinder V is the height above the base circle.
                Assert.Equal(solid.GetVertexPos(i).Z - 1000, solid.GetVertexUV0(i).Y, 3);
                side++;
            }
            Assert.True(side > 0);
        }
    }
}
