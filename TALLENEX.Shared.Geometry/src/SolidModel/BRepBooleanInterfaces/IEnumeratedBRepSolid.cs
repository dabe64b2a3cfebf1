/*
 * Presents a boundary-representation solid as indexed tables to walk top-down: shells hold faces,
 * each face refers to a plane or cone surface and holds loops, loops hold oriented edges, and
 * edges join two vertices, either straight or along an arc. Totals come from the NoOf properties,
 * and each per-parent lookup turns a position within its parent into a global index for the next
 * level.
 */
namespace TALLENEX.Shared.Geometry.SolidModel.BRepBooleanInterfaces
{
    public interface IEnumeratedBRepSolid
    {
        int NoOfShells { get; }
        int NoOfFaces { get; }
        int NoOfPlanes { get; }
        int NoOfCones { get; }
        int NoOfLoops { get; }
        int NoOfEdges { get; }
        int NoOfArcs { get; }
        int NoOfVertices { get; }
        int NoOfFacesInShell(int shellIndex);
        void GetPlaneEquationCeofficients(int planeIndex, out double paramA, out double paramB, out double paramC, out double paramD);
        void GetConeSurfaceGeometry(int coneIndex, out double centreX, out double centreY, out double centreZ, out double axisX, out double axisY, out double axisZ, out double radius, out double angle);
        int FaceIndexInShell(int shellIndex, int faceCountInShell);
        /// <summary>
        /// Going by the parameter names, surfaceIndex is read against the plane table when
        /// surfaceIsPlane is true and against the cone table otherwise.
        /// </summary>
        void GetFaceDetails(int faceIndex, out bool surfaceIsPlane, out int surfaceIndex, out int noOfLoopsInFace);
        int LoopIndexInFace(int faceIndex, int loopCountInFace);
        int NoOfEdgesInLoop(int loopIndex);
        void GetArcGeometry(int arcIndex, out double centreX, out double centreY, out double centreZ, out double perpendicularX, out double perpendicularY, out double perpendicularZ, out double radius);
        void GetEdgeInLoop(int loopIndex, int edgeCountInLoop, out int edgeIndex, out bool forward);
        void GetEdgeDetails(int edgeIndex, out int startVertexIndex, out int endVertexIndex, out bool straight, out int arcIndex);
        void GetVertexLocationCoordinates(int vertexIndex, out double vertexXOrdinate, out double vertexYOrdinate, out double vertexZOrdinate);
    }
}
