using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class PickResultTests
    {
        [Fact]
        public void SelectBufferBecomesATreeOfNamesWithDepths()
        {
            uint quarter = uint.MaxValue / 4, half = uint.MaxValue / 2;
            // Records: names on the stack, min depth, max depth, then the names.
            int[] buffer =
            {
                2, (int)half, (int)half, 1, 7,
                2, (int)quarter, (int)half, 1, 8,
                1, unchecked((int)uint.MaxValue), unchecked((int)uint.MaxValue), 2,
            };

            PickResult result = new PickResult(buffer, 3);

            PickResult model = result.Children[1];
            Assert.Equal(0.25, model.MinDepth, 6);
            Assert.Equal(0.5, model.MaxDepth, 6);
            Assert.Equal(8, model.GetMinDepthChild());
            // A hit at the far limit is never the nearest.
            Assert.Equal(1, result.GetMinDepthChild());
            Assert.Equal(1.0, result.Children[2].MinDepth, 6);
        }
    }
}
