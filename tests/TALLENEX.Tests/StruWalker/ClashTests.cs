/*
 * Tests ClashBusinessLogic on axis-aligned cuboid entities. ClashEntities must report Overlap for
 * parts that pass into each other and NoResult for parts that only touch. MinimumDistanceEntities
 * must flag a part that stands far from another. Cuboid adds each entity to the model and pairs it
 * with its world bounding box, and both checks take that pair.
 */
using System.Collections.Generic;
using System.Drawing;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Controls.Clash;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    public class ClashTests
    {
        /// <summary>
        /// The corners run from the origin to (x, y, z), and the entity's translation matrix then
        /// moves the cuboid to at. The world box therefore spans at to at + (x, y, z).
        /// </summary>
        private static KeyValuePair<Entity, Box> Cuboid(StruWalkerModel model, Vector3 at, double x, double y, double z)
        {
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(x, 0, 0), new Vector3(x, y, 0), new Vector3(0, y, 0),
                new Vector3(0, 0, z), new Vector3(x, 0, z), new Vector3(x, y, z), new Vector3(0, y, z)
            };
            List<List<int>> faces = new List<List<int>>
            {
                new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
                new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
            };
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
            Entity entity = new Entity(model, new Body(model, solid, true), Matrix4.TranslationMatrix(at), Color.White);
            model.AddEntity(entity);
            return new KeyValuePair<Entity, Box>(entity, entity.WorldBoundingBox);
        }

        /// <summary>
        /// Calls ClashEntities with an empty Entity-to-BrepSolid dictionary and a null solid for
        /// the first entity, and returns its result type and centre.
        /// </summary>
        private static ClashResult.ResultType Clash(KeyValuePair<Entity, Box> a, KeyValuePair<Entity, Box> b, out Vector3 centre)
        {
            BrepSolid solidA = null;
            string notes;
            return ClashBusinessLogic.ClashEntities(null, new Dictionary<Entity, BrepSolid>(), a, b, ref solidA, out notes, out centre, 0.5, 0.03);
        }

        [Fact]
        public void PartsThatPassThroughEachOtherClashWhilePartsThatTouchDoNot()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel();
            document.AddModel(model);
            KeyValuePair<Entity, Box> column = Cuboid(model, Vector3.Zero, 200, 200, 3000);
            // A beam pushed 50 into the column: its end corners lie inside it.
            KeyValuePair<Entity, Box> beam = Cuboid(model, new Vector3(150, 50, 2500), 2000, 100, 300);
            // A plate sitting on top of the column, face to face.
            KeyValuePair<Entity, Box> cap = Cuboid(model, new Vector3(0, 0, 3000), 200, 200, 20);
            // A bar passing right through the column with no corner inside it.
            KeyValuePair<Entity, Box> bar = Cuboid(model, new Vector3(-500, 90, 1000), 1200, 20, 20);

            Vector3 centre;
            Assert.Equal(ClashResult.ResultType.Overlap, Clash(column, beam, out centre));
            // The centre must fall within the overlap's x range of 150 to 200.
            Assert.InRange(centre.X, 150.0, 200.0);
            Assert.Equal(ClashResult.ResultType.NoResult, Clash(column, cap, out centre));
            Assert.Equal(ClashResult.ResultType.Overlap, Clash(column, bar, out centre));
        }

        [Fact]
        public void APartFarFromTheOthersIsFlaggedByTheMinimumDistanceCheck()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel();
            document.AddModel(model);
            KeyValuePair<Entity, Box> column = Cuboid(model, Vector3.Zero, 200, 200, 3000);
            // Near starts at x 203, leaving a gap of 3 to the column face at x 200, while far
            // starts at x 400 with a gap of 200. Only far is expected to be flagged.
            KeyValuePair<Entity, Box> near = Cuboid(model, new Vector3(203, 0, 0), 100, 100, 100);
            KeyValuePair<Entity, Box> far = Cuboid(model, new Vector3(400, 0, 0), 100, 100, 100);
            string notes;

            Assert.Equal(ClashResult.ResultType.NoResult, ClashBusinessLogic.MinimumDistanceEntities(2.4995, 0.075, new Dictionary<Entity, BrepSolid>(), column, near, null, null, out notes));
            Assert.Equal(ClashResult.ResultType.MinimumDistance, ClashBusinessLogic.MinimumDistanceEntities(2.4995, 0.075, new Dictionary<Entity, BrepSolid>(), column, far, null, null, out notes));
        }
    }
}
