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
    }
}
