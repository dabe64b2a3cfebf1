/*
 * Merges neighbouring planar faces of a BrepSolid whose planes match within the given tolerances,
 * working one shell at a time. MergeCoplanarFaces first collects edges shared by the outer loops
 * of two matching planes. For each one it splices one face's outer-loop coedges into the other's
 * and drops the face whose outer loop has no more coedges. The loops left behind are then tidied
 * in a fixed order: RemoveDanglingEdges runs until nothing is removed, PartitionLoops splits loops
 * that hold both coedges of one edge, and each planar face's Plane is rebuilt from its outer loop.
 * Coedge ParentLoop links and vertex EdgeList contents are the shared state each later step reads
 * to see what earlier steps changed.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    public static class Clean
    {
        /// <summary>
        /// This function will find all the edges in a BRep that have two coplanar faces on either side of them.
        /// The coplanar faces are merged by removing the edge between the faces and then partitiioning the resultant loops
        /// </summary>
        /// <param name="brep">The BrepSolid to clean</param>
        public static bool MergeCoplanarFaces(BrepSolid brep, double normalTolerance, double distanceTolerance)
        {
            bool ret = false;
            try
            {
                foreach (var lump in brep.LumpList)
                {
                    foreach (var shell in lump.ShellList)
                    {
                        // Find all edges with two planar faces attached to them (on either side).
                        List<Edge> mergeEdges = new List<Edge>();
                        foreach (var edge in shell.EdgeList)
                        {
                            // An edge used by only one coedge has no face on its other side, so it
                            // is never a merge candidate.
                            if (edge.ForwardCoedge != null && edge.ReversedCoedge != null)
                            {
                                var face1 = edge.ForwardCoedge.ParentLoop.ParentFace;
                                var face2 = edge.ReversedCoedge.ParentLoop.ParentFace;

                                if (face1 != null && face2 != null)
                                {
                                    // Only edges lying on the outer loop (loop 0) of both faces
                                    // qualify; edges bounding holes are left alone.
                                    if ((edge.ForwardCoedge.ParentLoop == face1.LoopList[0]) &&
                                        (edge.ReversedCoedge.ParentLoop == face2.LoopList[0]))
                                    {
                                        var plane1 = face1.Surface as Plane;
                                        var plane2 = face2.Surface as Plane;

                                        if (plane1 != null && plane2 != null)
                                        {
                                            // With normalTolerance 0.001 the % product of the
                                            // normals must exceed 0.999. Planes with opposite
                                            // normals never pass, even if their Distance values
                                            // match. Distances of 5.0 and 5.0004 pass with
                                            // distanceTolerance 0.001.
                                            if (plane1.Normal % plane2.Normal > 1.0 - normalTolerance && Math.Abs(plane1.Distance - plane2.Distance) < distanceTolerance)
                                            {
                                                mergeEdges.Add(edge);
                                            }
                                        }
                                    }
                                }
                            }
                        }

                        while (mergeEdges.Count > 0)
                        {
                            var edge = mergeEdges[0];
                            var face1 = edge.ForwardCoedge.ParentLoop.ParentFace;
                            var face2 = edge.ReversedCoedge.ParentLoop.ParentFace;

                            // An earlier merge reassigns ParentLoop, so a later edge between two
                            // already merged faces reports the same face twice. Such edges are
                            // skipped here and handled by the dangling-edge and partition passes.
                            if (face1 != null && face2 != null && face1 != face2)
                            {
                                Face face = face2;
                                Face remove = face1;
                                Coedge removeCoedge = edge.ReversedCoedge;
                                Coedge keepCoedge = edge.ForwardCoedge;

                                // The face whose outer loop has more coedges is kept; on a tie
                                // face2 is kept. For example, counts 4 and 4 remove face1.
                                if (face1.LoopList[0].CoedgeList.Count > face2.LoopList[0].CoedgeList.Count)
                                {
                                    face = face1;
                                    remove = face2;
                                    removeCoedge = edge.ForwardCoedge;
                                    keepCoedge = edge.ReversedCoedge;
                                }

                                // Remove the edge and two coedges
                                // Add the remaining face's coedges to the merge faces coedge loop and update their ParentLoop
                                List<Coedge> coedgeList = new List<Coedge>();
                                // The walk starts after keepCoedge and stops on returning to it,
                                // relying on NextCoedge wrapping. With loop [a,b,k,c] and k as
                                // keepCoedge it collects [c,a,b].
                                Coedge coedge = keepCoedge.NextCoedge;
                                while (coedge != keepCoedge)
                                {
                                    coedgeList.Add(coedge);
                                    coedge = coedge.NextCoedge;
                                }

                                // Inserting at removeCoedge's index and incrementing pushes
                                // removeCoedge forward, so the collected coedges land in order
                                // just before it. With [p,r,q], removing r afterwards gives
                                // [p,c,a,b,q], closing the gap the shared edge left with matching
                                // start and end vertices.
                                int index = removeCoedge.ParentLoop.CoedgeList.IndexOf(removeCoedge);
                                foreach (Coedge cedge in coedgeList)
                                {
                                    cedge.ParentLoop = removeCoedge.ParentLoop;
                                    removeCoedge.ParentLoop.CoedgeList.Insert(index++, cedge);
                                }

                                // Dropping the edge from both vertices lowers their edge counts,
                                // which the dangling-edge test later relies on.
                                removeCoedge.Edge.StartVertex.EdgeList.Remove(removeCoedge.Edge);
                                removeCoedge.Edge.EndVertex.EdgeList.Remove(removeCoedge.Edge);
                                removeCoedge.ParentLoop.CoedgeList.Remove(removeCoedge);

                                // Only the removed face's inner loops are carried over; its outer
                                // loop is discarded along with the face.
                                if (remove.LoopList.Count > 1)
                                {
                                    // Add any additional loops from the merged face to the other face
                                    for (int iii=1; iii<remove.LoopList.Count; iii++)
                                    {
                                        face.LoopList.Add(remove.LoopList[iii]);
                                        remove.LoopList[iii].ParentFace = face;
                                    }
                                }

                                shell.RemoveFace(remove);
                            }

                            // The processed edge is always dropped from the work list, whether or
                            // not a merge happened, so the while loop ends.
                            mergeEdges.Remove(edge);
                        }

                        // Removing one spike can leave its other vertex with a single edge, so the
                        // scan repeats until a full pass removes nothing.
                        bool edgesRemoved = true;
                        while (edgesRemoved)
                        {
                            edgesRemoved = RemoveDanglingEdges(shell);
                        }

                        PartitionLoops(shell);

                        // At this stage we should have removed unwanted loops - any loops left are true holes in a face.
                        // Run through the faces and reset all planar faces to the correct definition taking account of the merge
                        foreach (var face in shell.FaceList)
                        {
                            // Only the outer loop's start vertices define the new plane; hole
                            // loops are ignored.
                            Loop loop = face.LoopList[0];
                            List<Vector3> pointList = new List<Vector3>();

                            foreach (var coedge in loop.CoedgeList)
                            {
                                pointList.Add(coedge.StartVertex.Position);
                            }

                            Vector3 normal = Functions.CalculateNormal(pointList);

                            if (face.Surface is Plane)
                            {
                                // The rebuilt Plane passes through the loop's first vertex with
                                // the computed normal, replacing the pre-merge plane.
                                face.Surface = new Plane(pointList[0], normal);
                            }
                        }
                    }
                }
                ret = true;
            }
            catch
            {
                // Any exception makes the result false, but edits already applied to earlier
                // shells and faces stay in place.
                ret = false;
            }
            return ret;
        }

        /// <summary>
        /// Removes a spike: an edge whose vertex has no other edge and whose two coedges sit next
        /// to each other in one loop, going out and straight back.
        /// </summary>
        private static bool RemoveEdgeIfDangling(Vertex vertex)
        {
            if (vertex.EdgeList.Count == 1)
            {
                var edge = vertex.EdgeList[0];
                if (edge.ForwardCoedge != null && edge.ReversedCoedge != null && edge.ForwardCoedge.ParentLoop == edge.ReversedCoedge.ParentLoop)
                {
                    Coedge nextCoedge = null;
                    Coedge oldCoedge = null;
                    // This works out which coedge comes first in the loop. If neither directly
                    // follows the other, both stay null and nothing is removed.
                    if (edge.ForwardCoedge.NextCoedge == edge.ReversedCoedge)
                    {
                        nextCoedge = edge.ForwardCoedge;
                        oldCoedge = edge.ReversedCoedge;
                    }
                    else if (edge.ReversedCoedge.NextCoedge == edge.ForwardCoedge)
                    {
                        nextCoedge = edge.ReversedCoedge;
                        oldCoedge = edge.ForwardCoedge;
                    }

                    if (nextCoedge != null && oldCoedge != null)
                    {
                        Loop loop = edge.ForwardCoedge.ParentLoop;
                        Vertex endVertex = null;
                        if (edge.StartVertex == vertex)
                        {
                            endVertex = edge.EndVertex;
                        }
                        else
                        {
                            endVertex = edge.StartVertex;
                        }

                        // Only the far vertex's EdgeList is edited here; the dangling vertex's own
                        // list still names the edge.
                        endVertex.EdgeList.Remove(edge);
                        loop.CoedgeList.Remove(nextCoedge);
                        loop.CoedgeList.Remove(oldCoedge);

                        return true;
                    }
                }
            }
            return false;
        }

        /// <summary>
        /// Returns after the first removal, so the caller rescans from the start of VertexList.
        /// </summary>
        private static bool RemoveDanglingEdges(Shell shell)
        {
            foreach (var vertex in shell.VertexList)
            {
                if (RemoveEdgeIfDangling(vertex))
                {
                    return true;
                }
            }

            return false;
        }                

        /// <summary>
        /// When more than one coedge in loop 0 ends at vertex and prevMergeCoedge is one of them,
        /// that coedge is reused. Otherwise it returns the first coedge ending at vertex, or null
        /// if none does.
        /// </summary>
        private static Coedge FindNextCoedgeWithEndVertexInLoopZero(Vertex vertex, Face face, Coedge prevMergeCoedge)
        {
            if (face.LoopList[0].CoedgeList.FindAll(coedge => coedge.EndVertex == vertex).Count() > 1 &&
                prevMergeCoedge.EndVertex == vertex)
            {
                return prevMergeCoedge;
            }
            else
            {
                return face.LoopList[0].CoedgeList.Find(coedge => coedge.EndVertex == vertex);
            }
        }

        /// <summary>
        /// Returns the first coedge in loop 0 starting at vertex, or null if none does.
        /// </summary>
        private static Coedge FindNextCoedgeWithStartVertexInLoopZero(Vertex vertex, Face face)
        {
            foreach (Coedge coedge in face.LoopList[0].CoedgeList)
            {
                if (coedge.StartVertex == vertex)
                {
                    return coedge;
                }
            }

            return null;
        }

        /// <summary>
        /// Splits any loop that holds both coedges of one edge into two loops. The edge itself is
        /// then dropped from its vertices' edge lists.
        /// </summary>
        private static void PartitionLoops(Shell shell)
        {
            // Iteration runs over a copy of the shell's edge list.
            foreach (var edge in shell.EdgeList.ToArray())
            {
                // Find all edges with the same coedge neighbor already specified. Partition the coedges associated with the
                // second coedge between the two area of the loop/face and create two seperate loops from them. and replace the loop that contained the two
                // coedges with the two new loops
                if (edge.ForwardCoedge != null  && edge.ReversedCoedge != null && 
                    edge.ForwardCoedge.ParentLoop == edge.ReversedCoedge.ParentLoop)
                {
                    var originalLoop = edge.ForwardCoedge.ParentLoop;
                    Face face = edge.ForwardCoedge.ParentLoop.ParentFace;
                    Plane plane = face.Surface as Plane;

                    // Non-planar faces pass a null normal to PointOnPolygon.
                    Vector3? normal = null;

                    if (plane != null)
                    {
                        normal = plane.Normal;
                    }

                    List<int> polygon1 = new List<int>();
                    List<int> polygon2 = new List<int>();

                    int coedgeIndex1 = originalLoop.CoedgeList.IndexOf(edge.ForwardCoedge);
                    int coedgeIndex2 = originalLoop.CoedgeList.IndexOf(edge.ReversedCoedge);

                    // Pass 0 gathers the indexes strictly after the forward coedge up to the
                    // reversed one; pass 1 gathers the rest. For 8 coedges with indexes 1 and 5,
                    // polygon1 is 2,3,4 and polygon2 is 6,7,0. Neither coedge of the edge itself
                    // is included.
                    for (int index = 0; index < 2; ++index)
                    {
                        int loopLocation = (index == 0 ? coedgeIndex1 : coedgeIndex2) + 1;
                        if (loopLocation == originalLoop.CoedgeList.Count)
                        {
                            loopLocation = 0;
                        }

                        while (loopLocation != (index == 0 ? coedgeIndex2 : coedgeIndex1))
                        {
                            if (index == 0)
                            {
                                polygon1.Add(loopLocation);
                            }
                            else
                            {
                                polygon2.Add(loopLocation);
                            }

                            ++loopLocation;

                            if (loopLocation == originalLoop.CoedgeList.Count)
                            {
                                loopLocation = 0;
                            }
                        }
                    }

                    // If the two coedges are adjacent, one side is empty and the loop is left
                    // unsplit. For example, with 4 coedges and indexes 0 and 1, polygon1 is empty.
                    if (polygon1.Count > 0 && polygon2.Count > 0)
                    {
                        Loop loopOne = new Loop();
                        Loop loopTwo = new Loop();

                        polygon1.ForEach(coedgeIndex => loopOne.AddCoedge(originalLoop.CoedgeList[coedgeIndex]));
                        polygon2.ForEach(coedgeIndex => loopTwo.AddCoedge(originalLoop.CoedgeList[coedgeIndex]));

                        loopOne.CoedgeList.ForEach(coedge => coedge.ParentLoop = loopOne);
                        loopTwo.CoedgeList.ForEach(coedge => coedge.ParentLoop = loopTwo);

                        if (originalLoop == face.LoopList[0])
                        {
                            // There is the potential problem that there are holes in the original loop (which is always going to be returned as loop 0).
                            // Therefore we need to confirm which is the actual outer loop
                            if (Functions.PointOnPolygon(edge.StartVertex.Position, loopOne.GetLoopFacets(), 0.001, normal) || 
                                Functions.PointOnPolygon(edge.EndVertex.Position, loopOne.GetLoopFacets(), 0.001, normal))
                            {
                                face.LoopList[0] = loopOne;
                                loopOne.ParentFace = face;
                                face.AddLoop(loopTwo);
                                loopTwo.ParentFace = face;
                                edge.StartVertex.EdgeList.Remove(edge);
                                edge.EndVertex.EdgeList.Remove(edge);
                            }
                            else if (Functions.PointOnPolygon(edge.StartVertex.Position, loopTwo.GetLoopFacets(), 0.001, normal) || 
                                    Functions.PointOnPolygon(edge.EndVertex.Position, loopTwo.GetLoopFacets(), 0.001, normal))
                            {
                                face.LoopList[0] = loopTwo;
                                loopTwo.ParentFace = face;
                                face.AddLoop(loopOne);
                                loopOne.ParentFace = face;
                                edge.StartVertex.EdgeList.Remove(edge);
                                edge.EndVertex.EdgeList.Remove(edge);
                            }
                        }
                        else
                        {
                            // A split inner loop yields two inner loops, both appended after the
                            // outer loop.
                            face.LoopList.Remove(originalLoop);
                            face.LoopList.Add(loopOne);
                            face.LoopList.Add(loopTwo);
                            loopOne.ParentFace = face;
                            loopTwo.ParentFace = face;
                            edge.StartVertex.EdgeList.Remove(edge);
                            edge.EndVertex.EdgeList.Remove(edge);
                        }
                    }
                }
            }
        }
    }
}
