/*
 * Point of an edge chain, with a Status set during classification and an ID from a shared static
 * counter that VertexCount can reset. Position has a private setter and is fixed after
 * construction; edges compare vertices by reference.
 */
namespace TALLENEX.Shared.Geometry.Boolean2D
{

    public class Vertex2
    {
        public static int _VertexCount;

        public Vertex2(Vector2 position)
        {
            this.Position = position;

            this.Status = Status.Unknown;

            this.ID = _VertexCount++;
        }

        internal static int VertexCount
        {
            set
            {
                _VertexCount = value;
            }
        }

        public Vector2 Position { get; private set; }

        internal Status Status { get; set; }

        internal int ID { get; private set; }

        public override string ToString()
        {
            return string.Format("ID = {0}. Status = {1}. ({2}, {3})", this.ID, this.Status, this.Position.X, this.Position.Y);
        }
    }
}
