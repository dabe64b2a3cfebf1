using System;
using System.Collections.Generic;
using System.Linq;
using System.Diagnostics;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.Geometry.SolidModel
{
    /// <summary>
    /// Static builders for swept, revolved and stacked boundary solids. Each public builder catches
    /// its own exceptions, traces the message and returns false, so callers must check the result
    /// rather than rely on an exception.
    /// </summary>
    public static class Sweep
    {
        /// <summary>
        /// Facets per half turn, because RevolveFace divides by 180 degrees. A full 360 degree
        /// revolve therefore takes 24 steps and a 90 degree revolve takes 6.
        /// </summary>
        public const int msDefaultCircleFacetCount = 12;

        /// <summary>
        /// Builds the surface traced when a line or arc is moved along 'vector'. Lines give planes
        /// and arcs give cones. Any other curve, or an arc whose normal is not parallel to the
        /// vector, throws NotSupportedException.
        /// </summary>
        public static TALLENEX.Shared.Geometry.SolidModel.Surface SweepCurve(TALLENEX.Shared.Geometry.SolidModel.Curve curve, 
                                                                       TALLENEX.Shared.Geometry.Vector3 vector,
                                                                       double coneAngle = 90.0)
        {
            if (curve is Line)
            {
                Line line = curve as Line;

                // The cross product of the line direction and the sweep vector is normal to the
                // swept plane. It is negated so the side face points outward for the coedge
                // winding used by the callers. A vector parallel to the line gives a zero cross
                // product, so the normal is undefined.
                TALLENEX.Shared.Geometry.Vector3 normal = -(line.Direction * vector).GetNormalizedCopy();
                return new TALLENEX.Shared.Geometry.SolidModel.Plane(line.Position, normal);
            }
            else if (curve is Arc)
            {
                Arc arc = curve as Arc;

                // A cone is only built when the arc plane is perpendicular to the sweep. That
                // holds when the normalized dot product is within AngularTolerance of plus or
                // minus one.
                double dot = arc.Normal % vector.GetNormalizedCopy();
                if (System.Math.Abs(dot) > (1.0 - TALLENEX.Shared.Geometry.SolidModel.Intersect.AngularTolerance))
                {
                    // The sign of the angle follows the sweep direction relative to the arc
                    // normal. The cone has the arc's radius at the arc centre, so it contains the
                    // arc whatever its angle.
                    if (dot > 0.0)
                        return new TALLENEX.Shared.Geometry.SolidModel.Cone(arc.Centre, arc.Normal, arc.Radius, -coneAngle);
                    else if (dot < 0.0)
                        return new TALLENEX.Shared.Geometry.SolidModel.Cone(arc.Centre, arc.Normal, arc.Radius, coneAngle);
                }
            }
            // Also reached by a tilted arc, and by a dot product of exactly zero after the
            // tolerance test.
            throw new NotSupportedException();
        }

        /// <summary>
        /// Sweeps the surface generated from 'stackedProfiles[0]' in a planar fashion.
        /// Each loop is a beam of constant shape/area for which the corresponding loop in the next element of 
        /// 'stackedProfiles' is the target loop, starting at the relative depth 'profiles[*].relativeDepth'.
        /// Each loop from stackedProfiles[n] should have the same topological format i.e.
        ///     number of loops (trimming curves), number of coedges per loop (edges per trimming curve).
        /// </summary>
        /// <param name="stackedProfiles">
        /// array of list of lists :    profiles[n][*] - each array represents one profile defined by a list of loops.
        ///                             stackedProfiles[n][0] - first loop in profile 'n' (would be the outside/perimeter loop 
        ///                                                     of a looped polygon curve)
        ///                             stackedProfiles[n][1, 2, 3...] - inside loops in profile 'n' - each individual loop would detail curves
        ///                                                              that bound an area.
        ///                             stackedProfiles[n][*][*] - each loop would define an array of curves
        /// </param>
        /// <param name="profileDepths">
        ///  The depths are measured from the initial plane from which the stacked surface is initialied.
        ///  
        /// The depths are the relative locations of each plane, profileDepths[0] would be a zero value.
        /// The surface is initialised either from the stackedProfiles[0] in vertical beam sweeps, or found from the intersection of
        ///  the prolongation of the first planar beam sweep of stackedProfiles[0] - stackedProfiles[1] which ever occurs first.
        /// </param>
        public static bool SweepSurfaceUsingMultipleProfilesAtDepths(TALLENEX.Shared.Geometry.SolidModel.Surface surface,
                                                                     List<List<TALLENEX.Shared.Geometry.SolidModel.Loop>> stackedProfiles,
                                                                     List<Vector3> profileDepths,
                                                                     out List<Face> faceList)
        {
            // Checks that all profiles share the same topology, then builds one side face per
            // coedge for each gap between consecutive depths. Only the last gap gets an end cap.
            // Faces go into faceList in order: first profile face, side faces, then the end face.
            // On any failure the method returns false and faceList may be partly filled.
            bool result = true;
            faceList = new List<Face>();

            try
            {
                // Ensure we all valid profiles.
                if (stackedProfiles.Count != profileDepths.Count)
                {
                    throw new Exception("SweepSurfaceUsingLoopArrays - Number of profiles and sweep vectors do not match.");
                }

                // Throws on an empty stackedProfiles list. The catch below turns that into a false
                // result.
                int numFirstProfileLoops = stackedProfiles[0].Count;
                int[] firstProfileShapeArray = new int[numFirstProfileLoops];
                // Determine first profile shape.
                for (int loop = 0; loop < stackedProfiles[0].Count; loop++)
                {
                    // Stores the coedge count of each loop in the first profile. Every later
                    // profile must match these counts loop by loop, because coedges are paired
                    // purely by index.
                    firstProfileShapeArray[loop] = stackedProfiles[0][loop].CoedgeList.Count;
                }

                // compare others.
                foreach (List<Loop> profileLoops in stackedProfiles)
                {
                    // Profile 0 is compared with itself here, which always passes.
                    if (profileLoops.Count != numFirstProfileLoops)
                    {
                        throw new Exception("SweepSurfaceUsingLoopArrays - Not all profiles contain same number of loops");
                    }

                    for (int loop = 0; loop < profileLoops.Count; loop++)
                    {
                        if (profileLoops[loop].CoedgeList.Count != firstProfileShapeArray[loop])
                        {
                            throw new Exception("SweepSurfaceUsingLoopArrays - Not all profile loops contain same number of edges");
                        }
                    }
                }

                // Initialise the stacked surface's first Face.
                Face stackedFace = new Face(surface);
                // The loops of profile 0 are attached to the start face directly rather than
                // copied. Reversing the face below therefore changes these same loop objects.
                foreach (Loop loop in stackedProfiles[0])
                {
                    stackedFace.AddLoop(loop);
                }
                faceList.Add(stackedFace);

                // If the surface is a plane, orientate the loops based on the sweep vector relationship with the plane normal.
                if (surface is Plane)
                {
                    // The direction test uses the last depth, not the second one. If the overall
                    // stack runs along the plane normal, the start face is flipped to point
                    // outward. The later profiles are then reversed to match its winding.
                    Vector3 secondProfileDepthVector = profileDepths[profileDepths.Count - 1];

                    // A value of exactly zero, meaning no net depth, leaves the orientation
                    // unchanged.
                    if ((surface as Plane).Normal % secondProfileDepthVector > 0)
                    {
                        stackedFace.Reverse();

                        for (int profile = 1; profile < stackedProfiles.Count; profile++)
                        {
                            foreach (Loop loop in stackedProfiles[profile])
                            {
                                loop.Reverse();
                            }
                        }
                    }
                }

                // Iterate, generating side-surface faces step by step.
                Vector3[] previousProfileLoopNormals = null;
                List<Loop> previousProfileLoops = new List<Loop>();
                // The previous loops start as the start face's loops, after any reversal above.
                foreach (Loop loop in stackedFace.LoopList)
                {
                    previousProfileLoops.Add(loop);
                }

                // Starts at 1 because each step sweeps from depth index-1 to depth index. With a
                // single depth no side faces and no end cap are produced.
                for (int stackedProfilesIndex = 1; stackedProfilesIndex < profileDepths.Count; stackedProfilesIndex++)
                {
                    Vector3 sweepVectorFrom = profileDepths[stackedProfilesIndex - 1];
                    Vector3 sweepVectorTo = profileDepths[stackedProfilesIndex];

                    List<Loop> currentProfileLoops = stackedProfiles[stackedProfilesIndex];
                    bool isLastProfile = (stackedProfilesIndex == profileDepths.Count - 1);

                    // Create transform such that the model is in the global space.
                    Matrix4 transform = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, sweepVectorTo);

                    // Build paralel edges, point to trace matrix.
                    Dictionary<Vertex, Vertex> pointToTraceMatrix = new Dictionary<Vertex, Vertex>();
                    Dictionary<Vertex, Edge> pointToTraceEdgeMatrix = new Dictionary<Vertex, Edge>();
                    Dictionary<Vertex, TALLENEX.Shared.Geometry.SolidModel.Curve> traceCurveMatrix = new Dictionary<Vertex, TALLENEX.Shared.Geometry.SolidModel.Curve>();

                    for (int loopIndex = 0; loopIndex < previousProfileLoops.Count; loopIndex++)
                    {
                        Loop previousProfileLoop = previousProfileLoops[loopIndex];
                        Loop currentProfileLoop = currentProfileLoops[loopIndex];

                        // The vertex count of the loop in the prior profile should be the same as the vertex count in the loop in the current profile.
                        for (int coedge = 0; coedge < previousProfileLoop.CoedgeList.Count; coedge++)
                        {
                            Edge previousEdge = previousProfileLoop.CoedgeList[coedge].Edge;
                            Edge currentEdge = currentProfileLoop.CoedgeList[coedge].Edge;

                            // Get relevant vertices
                            // Assume the coedge from the 'from' prfile is in the forward harmony (harmony is relative to parent loop)
                            TALLENEX.Shared.Geometry.SolidModel.Vertex startOriginVertex = previousEdge.StartVertex;
                            // The far vertex comes from the current profile, offset by the depth.
                            // It is not the previous vertex translated, which is what lets the
                            // stack change shape between depths.
                            TALLENEX.Shared.Geometry.SolidModel.Vertex endTransformVertex = new Vertex(currentEdge.StartVertex.Position + sweepVectorTo);

                            TALLENEX.Shared.Geometry.SolidModel.Edge mediatorEdge = new Edge(startOriginVertex, endTransformVertex);

                            // Create edge for end surface creation
                            TALLENEX.Shared.Geometry.SolidModel.Curve profileTraceCurve = currentEdge.Curve.Clone();

                            // Add to matrix building composition.
                            pointToTraceMatrix.Add(startOriginVertex, endTransformVertex);
                            pointToTraceEdgeMatrix.Add(startOriginVertex, mediatorEdge);
                            traceCurveMatrix.Add(startOriginVertex, profileTraceCurve);

                        } // for coedge count in target loop.
                    } // for each loop (coedge counts are guaranteed to be the same)

                    // Get loops to extrude
                    // The new transformed loops are to be used to generate the side and end faces.
                    // The faces to which the sweeping is to be performed does not need to be ammended.

                    List<Coedge[]> loopCoedgeSetMatch = new List<Coedge[]>();
                    List<Loop> currentProfileTransformedLoops = new List<Loop>();
                    List<Vector3> currentLoopHyperPlaneNormals = new List<Vector3>();

                    // Create transformed profile loop.
                    // The transformed profile loop is the loop that will be used at the end surface.
                    // This loop is also used as the 'from' or previous loop in the next sweeping operation if required.
                    foreach (Loop loop in previousProfileLoops)
                    {
                        List<Coedge> transformedLoopCoedges = new List<Coedge>();

                        // Iterate through the loop coedges
                        foreach (Coedge coedge in loop.CoedgeList)
                        {
                            Edge fromProfileEdge = coedge.Edge;
                            // Clone transformed curve.
                            TALLENEX.Shared.Geometry.SolidModel.Curve curveEnd = traceCurveMatrix[fromProfileEdge.StartVertex];
                            curveEnd.Transform(transform);

                            // The end vertex is looked up through the map as well. A loop must
                            // therefore be closed, with every end vertex also the start of some
                            // coedge, or the lookup throws KeyNotFoundException.
                            Edge transformedEdge = new Edge(pointToTraceMatrix[fromProfileEdge.StartVertex], pointToTraceMatrix[fromProfileEdge.EndVertex], curveEnd);
                            Coedge loopCoedge = new Coedge(null, transformedEdge, coedge.Orientation);

                            loopCoedgeSetMatch.Add(new Coedge[]{ coedge, loopCoedge });
                            transformedLoopCoedges.Add(loopCoedge);

                        } // for each coedge in loop.

                        Loop endParentLoop = new Loop(transformedLoopCoedges.ToArray());
                        currentProfileTransformedLoops.Add(endParentLoop);

                    } // for each loop in previous profile.

                    // Extrude previous profile to current profile.

                    // The profile used for the stacked sweeping is the same as the parent in the first profile.
                    // Unlike sweeping the profile does not need to be transformed, as it's already in the global space.
                    // However the next profile, designated as the stackedProfiles[stackedProfilesIndex] must be transformed into
                    // the global space, This is defined in the 'transform' above.

                    // Create Composite Fit Faces
                    for (int coedgeSet = 0; coedgeSet < loopCoedgeSetMatch.Count; coedgeSet++)
                    {
                        Coedge[] loopCoedges = loopCoedgeSetMatch[coedgeSet];
                        Coedge startLoopCoedge = loopCoedges[0];
                        Coedge endLoopCoedge = loopCoedges[1];

                        Coedge[] sweepFaceCoedges = new Coedge[4];
                        // The side loop runs: previous edge reversed, then the rail up from its
                        // end, then the far edge, then the rail back down. The two rails reuse the
                        // shared mediator edges, so adjacent side faces share them.
                        if (startLoopCoedge.Orientation == Coedge.Direction.Forward)
                        {
                            // Same polarity edge, make Reversed
                            sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Reversed);
                        }
                        else
                        {
                            sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Forward);
                        }
                        sweepFaceCoedges[2] = endLoopCoedge;
                        sweepFaceCoedges[1] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].EndVertex], Coedge.Direction.Forward);
                        sweepFaceCoedges[3] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].StartVertex], Coedge.Direction.Reversed);

                        double angle = 90.0;

                        // Determine angle of cone from curves
                        Surface sweepSurface = null;
                        // The cone half-angle comes from the rise over the change in radius. For
                        // example, a depth step of 10 with a radius change of 0 gives atan2(10,
                        // 0), which is 90 degrees, a straight cylinder. A step of 10 with a change
                        // of 10 gives 45 degrees.
                        if ( (startLoopCoedge.Edge.Curve is Arc) && (endLoopCoedge.Edge.Curve is Arc) )
                        {
                            Vector3 fromVector = startLoopCoedge.StartVertex.Position - sweepVectorFrom;
                            Vector3 toVector = endLoopCoedge.StartVertex.Position - sweepVectorTo;

                            double sweepVectorLength = (sweepVectorTo - sweepVectorFrom).Length();
                            // Signed by the change of radius, so a widening arc opens the cone
                            // beyond 90 degrees.
                            double toFromDiffVectorLength = (toVector - fromVector).Length() * System.Math.Sign((startLoopCoedge.Edge.Curve as Arc).Radius - (endLoopCoedge.Edge.Curve as Arc).Radius);

                            angle = (System.Math.Atan2(sweepVectorLength, toFromDiffVectorLength) * (180.0 / System.Math.PI));

                            sweepSurface = Sweep.SweepCurve(startLoopCoedge.Edge.Curve, 
                                sweepVectorTo - sweepVectorFrom,   
                                angle); 
                        }
                        else
                        {
                            Curve curve = startLoopCoedge.Edge.Curve;
                            Vector3 sweepVector = endLoopCoedge.StartVertex.Position - startLoopCoedge.StartVertex.Position;
                            // For non-arc curves the angle stays at 90. A line sweep ignores it,
                            // so the side surface follows the actual vertex offset, which may be
                            // slanted.
                            sweepSurface = Sweep.SweepCurve(curve, sweepVector, angle);
                        }

                        // Normals are stored in the same order as loopCoedgeSetMatch. The next
                        // step compares them index by index.
                        currentLoopHyperPlaneNormals.Add(sweepSurface.NormalAtPosition(startLoopCoedge.StartVertex.Position));
                        if(previousProfileLoopNormals != null)
                        {
                            Vector3 previous = previousProfileLoopNormals[coedgeSet];
                            Vector3 current = currentLoopHyperPlaneNormals[coedgeSet];
                            // A side face that stays coplanar with the one below it within about
                            // 0.9999 cosine hides the seam edge between them when tessellated.
                            if(previous % current > 0.9999)
                            {
                                startLoopCoedge.Edge.NoWireEdgeWhenTesselated = true;
                            }
                        }

                        // Create face from last stackedface driving curve
                        Loop loopSweepFace = new Loop( sweepFaceCoedges );

                        faceList.Add(new Face(sweepSurface, new Loop[] {loopSweepFace}));
                    }

                    if (isLastProfile)
                    {
                        // Sweep using transformed source profile plane.
                        // No need to create a split surface as a plane will be coparallel.
                        TALLENEX.Shared.Geometry.SolidModel.Surface transformedProfileSurface = stackedFace.Surface.Clone();
                        transformedProfileSurface.Transform(transform);
                        transformedProfileSurface.Reverse();

                        Face endProfileFace = new Face(transformedProfileSurface);

                        foreach (Loop transformedProfileLoop in currentProfileTransformedLoops)
                        {
                            Coedge[] reversedCoedges = new Coedge[transformedProfileLoop.CoedgeList.Count];
                            for (int coedge = 0; coedge < transformedProfileLoop.CoedgeList.Count; coedge++)
                            {
                                Coedge profileCoedge = transformedProfileLoop.CoedgeList[coedge];

                                if (profileCoedge.Orientation == Coedge.Direction.Forward)
                                {
                                    reversedCoedges[coedge] = new Coedge(null, profileCoedge.Edge, Coedge.Direction.Reversed);
                                }
                                else
                                {
                                    reversedCoedges[coedge] = new Coedge(null, profileCoedge.Edge, Coedge.Direction.Forward);
                                }
                            }

                            Loop reversedLoop = new Loop(reversedCoedges);
                            // Both the coedge directions and the coedge order are reversed, so the
                            // cap loop winds opposite to the transformed loop, matching the
                            // flipped surface.
                            reversedLoop.CoedgeList.Reverse();
                            endProfileFace.AddLoop(reversedLoop);
                        }

                        faceList.Add(endProfileFace);
                    }
                    else
                    {
                        // The translated loops become the 'from' profile of the next step, so each
                        // depth sweeps from the actual built geometry.
                        previousProfileLoops.Clear();
                        foreach (Loop loop in currentProfileTransformedLoops)
                        {
                            previousProfileLoops.Add(loop);
                        }

                        previousProfileLoopNormals = currentLoopHyperPlaneNormals.ToArray();
                    }

                } // for each profile (apart from first)
            }
            catch (Exception e)
            {
                result = false;
                Trace.WriteLine(e.Message);
            }

            return result;
        }
        /// <summary>
        /// Extrudes 'face' along 'vector' into a closed solid: start face, a translated end face,
        /// and one side face per coedge. The input face is modified in place by both Reverse calls.
        /// </summary>
        public static bool SweepFace(Face face, Vector3 vector, out BrepSolid brepSolid)
        {
            bool result = true;
            brepSolid = null;

            try
            {
                // Check we're extruding in the correct direction re the polarity of the source face's normal.
                if((face.Surface is Plane) &&
                    (((face.Surface as Plane).Normal % vector < 0.0)))
                {
                    face.Reverse();
                }

                // Create empty list of faces to build lump with
                List<Face> faceList = new List<Face>();

                // Source face goes into the lump, create singular reference.
                faceList.Add(face);

                // Create paralel edges, point to trace matrix.
                Dictionary<Vertex, Vertex> pointToTraceMatrix = new Dictionary<Vertex,Vertex>();
                Dictionary<Vertex, Edge> pointToTraceEdgeMatrix = new Dictionary<Vertex, Edge>();

	            foreach(Loop loop in face.LoopList)
	            {
		            foreach(Coedge coedge in loop.CoedgeList)
		            {
                       // Each coedge contributes its start vertex. A vertex that starts two
                       // coedges makes Add throw, and the method returns false.
                       Vertex v1 = coedge.StartVertex;
                       Vertex v2 = new Vertex(v1.Position + vector);
                       pointToTraceMatrix.Add(v1, v2);

                       Edge edge1 = new Edge(v1, v2);
                       pointToTraceEdgeMatrix.Add(v1, edge1);
	            }
            }

            // Create transformed face
            List<Coedge[]> coedgeArrays = new List<Coedge[]>();
            Matrix4 transform = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, vector);
            List<Loop> loopList = new List<Loop>();
            foreach(Loop loop in face.LoopList)
            {
                List<Coedge> coedgeList = new List<Coedge>();
                foreach(Coedge coedge in loop.CoedgeList)
                {
                    Edge edge = coedge.Edge;

                    // Clone transformed curve.
                    TALLENEX.Shared.Geometry.SolidModel.Curve curve = edge.Curve.Clone();
                    // The end curve is a translated copy, so the source edges stay shared with the
                    // start face.
                    curve.Transform(transform);

                    Edge endEdgeDirection = new Edge(pointToTraceMatrix[edge.StartVertex],
                                                    pointToTraceMatrix[edge.EndVertex],
                                                    curve);
                    Coedge newCoedge = new Coedge(null, endEdgeDirection, coedge.Orientation);

                    coedgeArrays.Add(new Coedge[] { coedge, newCoedge});

                    coedgeList.Add(newCoedge);
                }

                Loop newLoop2 = new Loop(coedgeList.ToArray());
                loopList.Add(newLoop2);
            }

            TALLENEX.Shared.Geometry.SolidModel.Surface newSurface = face.Surface.Clone();
            newSurface.Transform(transform);
            Face endFace = new Face(newSurface, loopList.ToArray());

            // Endface goes into the lump, it's created after the source face so 
            // it's coedge's are located one index to the right in the lump list.
            faceList.Add(endFace);

            // Sort out face normals by mapping edge polarity.
            face.Reverse();

            // Create face from driving face and composite paralel curve.
            foreach(Coedge[] coedges in coedgeArrays)
            {
                Coedge startLoopCoedge = coedges[0];
                Coedge endLoopCoedge = coedges[1];
                
                Coedge[] sweepFaceCoedges = new Coedge[4];
                if(startLoopCoedge.Orientation == Coedge.Direction.Forward)
                {
                    // Same polarity edge, make Reversed
                    sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Reversed);
                }
                else
                {
                    sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Forward);
                }
                if (endLoopCoedge.Orientation == Coedge.Direction.Forward)
                {
                    // Same polarity edge, make Reversed
                    sweepFaceCoedges[2] = new Coedge(null, endLoopCoedge.Edge, Coedge.Direction.Reversed);
                }
                else
                {
                    sweepFaceCoedges[2] = new Coedge(null, endLoopCoedge.Edge, Coedge.Direction.Forward);
                }
                // The two rail edges come from the shared map, so neighbouring side faces reuse
                // the same edge object along their common rail.
                sweepFaceCoedges[1] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].EndVertex], Coedge.Direction.Forward);
                sweepFaceCoedges[3] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].StartVertex], Coedge.Direction.Reversed);

                // Create face from last face driving curve
                Loop loopSweepFace = new Loop( sweepFaceCoedges );

                TALLENEX.Shared.Geometry.SolidModel.Surface sweepSurface = null;
                TALLENEX.Shared.Geometry.SolidModel.Curve curve = startLoopCoedge.Edge.Curve;
                // Create surface using sweep vector vector and source curve.
                // Assume directrix curve used for surface is a linear translation of the source curve.
                sweepSurface = Sweep.SweepCurve(curve, vector);

                // The sweep surface that is created re sweeping the source coedge's edge should contain a normal 
                // oriented in the same direction as the source edge's coedge.
                // Adjust the normal if found to be incorrect.
                if(startLoopCoedge.Orientation == Coedge.Direction.Reversed)
                {
                    // Match orientation of the source coedge.
                    sweepSurface.Reverse();
                }

                faceList.Add(new Face(sweepSurface, new Loop[] {loopSweepFace}));
            }

            // Create lump from Faces
            Shell overallShell = new Shell(faceList.ToArray());
            Lump lump = new Lump(new Shell[] {overallShell});
            brepSolid = new BrepSolid(lump); // function expected to return BrepSolid
            }
            catch(Exception e)
            {
                result = false;
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Same as SweepFace, except the far vertices and curves are scaled by scaleAtEnd before
        /// translation. ScaleMatrix scales about the origin, so the taper centres on the global
        /// origin, not on the face.
        /// </summary>
        public static bool SweepFaceScaledEnd(Face face,
                                              Vector3 vector,
                                              double scaleAtEnd, 
                                              out BrepSolid brepSolid)
        {
            bool result = true;
            brepSolid = null;

            try
            {
    	        // Create matrix to scale sweep face
                Matrix4 resizeAtEnd = Matrix4.ScaleMatrix(scaleAtEnd);

                // Check we're extruding in the correct direction re the polarity of the source face's normal.
                if((face.Surface is Plane) &&
                    ((face.Surface as Plane).Normal % vector < 0.0))
                {
                    face.Reverse();
                }

                // Create empty list of faces to build lump with
                List<Face> faceList = new List<Face>();

                // Source face goes into the lump, create singular reference.
                faceList.Add(face);

                // Create paralel edges, point to trace matrix.
                Dictionary<Vertex, Vertex> pointToTraceMatrix = new Dictionary<Vertex,Vertex>();
                Dictionary<Vertex, Edge> pointToTraceEdgeMatrix = new Dictionary<Vertex, Edge>();

	            foreach(Loop loop in face.LoopList)
	            {
		            foreach(Coedge coedge in loop.CoedgeList)
		            {
                       Vertex v1 = coedge.StartVertex;
                       // For example, with scale 0.5, a vertex at (2,0,0) and vector (0,0,10) maps
                       // to (1,0,10).
                       Vertex v2 = new Vertex((resizeAtEnd * v1.Position) + vector);
                       pointToTraceMatrix.Add(v1, v2);

                       Edge edge1 = new Edge(v1, v2);
                       pointToTraceEdgeMatrix.Add(v1, edge1);
	            }
            }

            // Create transformed face
            List<Coedge[]> coedgeArrays = new List<Coedge[]>();
            Matrix4 transform = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, vector);
            List<Loop> loopList = new List<Loop>();
            foreach(Loop loop in face.LoopList)
            {
                List<Coedge> coedgeList = new List<Coedge>();
                foreach (Coedge coedge in loop.CoedgeList)
                {
                    Edge edge = coedge.Edge;

                    // Clone transformed curve.
                    TALLENEX.Shared.Geometry.SolidModel.Curve curve = edge.Curve.Clone();
                    // Scale first, then translate. Reversing the order would also scale the
                    // translation.
                    curve.Transform(resizeAtEnd);
                    curve.Transform(transform);

                    Edge endEdgeDirection = new Edge(pointToTraceMatrix[edge.StartVertex],
                                                    pointToTraceMatrix[edge.EndVertex],
                                                    curve);
                    Coedge newCoedge = new Coedge(null, endEdgeDirection, coedge.Orientation);

                    coedgeArrays.Add(new Coedge[] { coedge, newCoedge });

                    coedgeList.Add(newCoedge);
                }

                Loop newLoop2 = new Loop(coedgeList.ToArray());
                loopList.Add(newLoop2);
            }

            TALLENEX.Shared.Geometry.SolidModel.Surface newSurface = face.Surface.Clone();
            // The end surface is scaled like the end loops, then translated, so it still
            // contains the scaled end vertices and curves.
            newSurface.Transform(resizeAtEnd);
            newSurface.Transform(transform);
            Face endFace = new Face(newSurface, loopList.ToArray());

            // Endface goes into the lump, it's created after the source face so 
            // it's coedge's are located one index to the right in the lump list.
            faceList.Add(endFace);

            // Sort out face normals by mapping edge polarity.
            face.Reverse();

            // Create face from driving face and composite paralel curve.
            foreach(Coedge[] coedges in coedgeArrays)
            {
                Coedge startLoopCoedge = coedges[0];
                Coedge endLoopCoedge = coedges[1];
                
                Coedge[] sweepFaceCoedges = new Coedge[4];
                if(startLoopCoedge.Orientation == Coedge.Direction.Forward)
                {
                    // Same polarity edge, make Reversed
                    sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Reversed);
                }
                else
                {
                    sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, Coedge.Direction.Forward);
                }
                if (endLoopCoedge.Orientation == Coedge.Direction.Forward)
                {
                    // Same polarity edge, make Reversed
                    sweepFaceCoedges[2] = new Coedge(null, endLoopCoedge.Edge, Coedge.Direction.Reversed);
                }
                else
                {
                    sweepFaceCoedges[2] = new Coedge(null, endLoopCoedge.Edge, Coedge.Direction.Forward);
                }
                sweepFaceCoedges[1] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].EndVertex], Coedge.Direction.Forward);
                sweepFaceCoedges[3] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].StartVertex], Coedge.Direction.Reversed);

                // Create face from last face driving curve
                Loop loopSweepFace = new Loop( sweepFaceCoedges );

                // Create surface using sweep vector vector and source curve.
                // For lines the direction follows the actual offset to the scaled far vertex; other curves use the sweep vector.
                Vector3 sideVector = (startLoopCoedge.Edge.Curve is Line) ? (endLoopCoedge.StartVertex.Position - startLoopCoedge.StartVertex.Position) : vector;
                // Arcs give a cone from the change of radius over the depth to the scaled far arc; a line ignores the angle.
                double coneAngle = (startLoopCoedge.Edge.Curve is Arc) ? System.Math.Atan2((endLoopCoedge.StartVertex.Position - startLoopCoedge.StartVertex.Position) % vector.GetNormalizedCopy(), (1.0 - scaleAtEnd) * (startLoopCoedge.Edge.Curve as Arc).Radius) * (180.0 / System.Math.PI) : 90.0;
                TALLENEX.Shared.Geometry.SolidModel.Surface sweepSurface = Sweep.SweepCurve(startLoopCoedge.Edge.Curve, sideVector, coneAngle);

                // The sweep surface that is created re sweeping the source coedge's edge should contain a normal 
                // oriented in the same direction as the source edge's coedge.
                // Adjust the normal if found to be incorrect.
                if(startLoopCoedge.Orientation == Coedge.Direction.Reversed)
                {
                    // Match orientation of the source coedge.
                    sweepSurface.Reverse();
                }

                faceList.Add(new Face(sweepSurface, new Loop[] {loopSweepFace}));
            }

                // Create lump from Faces
            Shell overallShell = new Shell(faceList.ToArray());
            Lump lump = new Lump(new Shell[] {overallShell});
            brepSolid = new BrepSolid(lump); // function expected to return BrepSolid
            }
            catch(Exception e)
            {
                result = false;
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Uses msDefaultCircleFacetCount facets per 180 degrees.
        /// </summary>
        public static bool RevolveFace(Face face, 
                                       Vector3 axisPos,
                                       Vector3 axisDir,
                                       double angle,
                                       out BrepSolid brepSolid)
        {
            return RevolveFace(face, axisPos, axisDir, angle, msDefaultCircleFacetCount, out brepSolid);
        }

        /// <summary>
        /// Revolves a faceted copy of 'face' about the axis through axisPos along axisDir in
        /// numSteps equal rotations. Each step produces planar side facets. The angle is in
        /// degrees.
        /// </summary>
        public static bool RevolveFace(Face face, 
								       Vector3 axisPos,
								       Vector3 axisDir,
								       double angle, 
								       int circleFacetCount,
								       out BrepSolid brepSolid)
        {
            bool result = true;
            brepSolid = null;

            try
            {
                // Determine number of times to perform a unit revolve to create final revolve.
                int numSteps = System.Math.Max(System.Convert.ToInt32(circleFacetCount * System.Math.Abs(angle) / 180.0), 1);

	            // Create unit rotation matrix re revolve direction.
	            // The rotation angle is determined by the 'circleFacetCount' parameter.
		        Matrix3 rotationMatrix = Matrix3.AxisAngleRotation(axisDir, 
                                                                         System.Math.PI * angle / numSteps / 180.0);

	            // Create transform matrix to transform the face being revolved from it's orientation re the final Z/global axis and applied direction axis
                // to the current orientation
	            // Initialise to axis aligned to Z axis.
                Matrix4 fromOriginTransformMatrix = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, -axisPos);

                // Create unit rotation matrix re revolve direction.
                // This is a rotation matrix around the orientation axis where 360degrees / numSteps increments are applied successively.
                // This allows forth hand generation of the complex shape through many straigh curve evaluations.
                Matrix4 unitRotationMatrix = Matrix4.ComposeMatrix(rotationMatrix, Vector3.One, Vector3.Zero);
                
                // Create return matrix to move the face from the identity matrix position back to its rotational orientation given by 'direction'
                Matrix4 toAxisTransformMatrix = Matrix4.ComposeMatrix(Matrix3.Identity, Vector3.One, axisPos);

                // Matrices apply right to left: move the axis point to the origin, rotate one
                // step, then move back.
                Matrix4 sweepTransform = toAxisTransformMatrix * unitRotationMatrix * fromOriginTransformMatrix;

                // Temporary hack, replace loops re ordered array fit.
                List<Loop> replacementLoops = new List<Loop>();
                foreach(Loop loop in face.LoopList)
                {
                    // Curved edges are replaced by polygon loops from GetLoopFacets. Every sweep
                    // face can then be a plane through straight edges.
                    List<Vector3> pts = loop.GetLoopFacets();
                    Loop newLoop = null;
                    Construct.MakePolygonLoop(pts.ToArray(), out newLoop);
                    replacementLoops.Add(newLoop);
                }
                face = new Face(face.Surface, replacementLoops.ToArray());

                // Source face goes into the lump, create singular reference.
                List<Face> faceList = new List<Face>();
                faceList.Add(face);

                List<Coedge> sweepIncrementStartCoedges = new List<Coedge>();
                List<int> facetIndexArray = new List<int>();
                foreach(Loop loop in face.LoopList)
                {
                    int start = sweepIncrementStartCoedges.Count();
                    foreach(Coedge coedge in loop.CoedgeList)
                    {
                        sweepIncrementStartCoedges.Add(coedge);
                    }
                    int end = sweepIncrementStartCoedges.Count;
                    // Records the coedge count of each loop so the final end loops can be split
                    // back into the same loops in order.
                    facetIndexArray.Add(end - start);
                }

                for (int count = 0; count < numSteps; count++)
                {
                    // Create paralel edges, point to trace matrix.
                    Dictionary<Vertex, Vertex> pointToTraceMatrix = new Dictionary<Vertex,Vertex>();
                    Dictionary<Vertex, Edge> pointToTraceEdgeMatrix = new Dictionary<Vertex, Edge>();

                    foreach(Coedge coedge in sweepIncrementStartCoedges)
                    {
                        Vertex v1 = coedge.StartVertex;
                        Vertex v2 = new Vertex(v1.Position);
                        // The vertex map is rebuilt each step from that step's end coedges, so
                        // each ring of vertices is generated once and shared.
                        v2.Transform(sweepTransform);
                        pointToTraceMatrix.Add(v1, v2);

                        Edge edge1 = new Edge(v1, v2);
                        pointToTraceEdgeMatrix.Add(v1, edge1);
	                }

                    List<Coedge[]> loopCoedgeSetMatch = new List<Coedge[]>();
	                foreach(Coedge coedge in sweepIncrementStartCoedges)
	                {
                        Edge edge = coedge.Edge;
                        // Clone transformed curve.
                        TALLENEX.Shared.Geometry.SolidModel.Curve curve = edge.Curve.Clone();
                        curve.Transform(sweepTransform);
                        Edge endEdgeDirection = new Edge(pointToTraceMatrix[edge.StartVertex],
                                                        pointToTraceMatrix[edge.EndVertex],
                                                        curve);
                        Coedge newCoedge = new Coedge(null, endEdgeDirection, coedge.Orientation);
                        loopCoedgeSetMatch.Add(new Coedge[]{coedge, newCoedge});
                    }

                    sweepIncrementStartCoedges.Clear();
                    // Create face from driving face and composite paralel curve.
                    foreach(Coedge[] coedges in loopCoedgeSetMatch)
                    {
                        Coedge startLoopCoedge = coedges[0];
                        Coedge endLoopCoedge = coedges[1];
                
                        Coedge[] sweepFaceCoedges = new Coedge[4];
                        Coedge.Direction dir = (startLoopCoedge.Orientation == Coedge.Direction.Forward) ? Coedge.Direction.Reversed : Coedge.Direction.Forward;
                        sweepFaceCoedges[0] = new Coedge(null, startLoopCoedge.Edge, dir);
                
                        sweepFaceCoedges[1] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].EndVertex], Coedge.Direction.Forward);
                        sweepFaceCoedges[2] = endLoopCoedge;
                        sweepFaceCoedges[3] = new Coedge(null, pointToTraceEdgeMatrix[sweepFaceCoedges[0].StartVertex], Coedge.Direction.Reversed);

                        // Create face from last face driving curve
                        Loop loopSweepFace = new Loop( sweepFaceCoedges );

                        // The facet plane uses the normal computed from the quad's own points. It
                        // is correct for a planar quad even when the rotated edge is not parallel
                        // to the original.
                        Vector3 normal = Functions.CalculateNormal(loopSweepFace.GetLoopFacets());
                        Surface sweepSurface = new Plane(sweepFaceCoedges[0].StartVertex.Position, normal);

                        // The sweep surface that is created re sweeping the source coedge's edge should contain a normal 
                        // oriented in the same direction as the source edge's coedge.
                        // Adjust the normal if found to be incorrect.
                        if(startLoopCoedge.Orientation == Coedge.Direction.Reversed)
                        {
                            // Match orientation of the source coedge.
                            sweepSurface.Reverse();
                        }

                        faceList.Add(new Face(sweepSurface, new Loop[] {loopSweepFace}));

                        // Translate driving coedges along the existing sweepIncrement.
                        sweepIncrementStartCoedges.Add(endLoopCoedge);
                    }
                }

                List<Loop> endLoopList = new List<Loop>();

                List<Coedge> loop1 = new List<Coedge>();
                foreach(Coedge coedge in sweepIncrementStartCoedges)
                {
                    Coedge.Direction dir = (coedge.Orientation == Coedge.Direction.Forward) ? Coedge.Direction.Reversed : Coedge.Direction.Forward;
                    Coedge newCoedge = new Coedge(null, coedge.Edge, dir);
                    loop1.Add(newCoedge);

                    // The end cap loops are cut off by the stored per-loop counts. facetIndexArray
                    // is consumed from the front, one entry per loop.
                    if(loop1.Count == facetIndexArray[0])
                    {
                        // Expected polygon polarity.
                        loop1.Reverse();
                        Loop loop2 = new Loop(loop1.ToArray());
                        endLoopList.Add(loop2);
                        loop1.Clear();

                        facetIndexArray.RemoveAt(0);
                    }
                }

                // Create rotation as revolve - original surface is transformed using full rotation transform matrix.
                rotationMatrix = Matrix3.AxisAngleRotation(axisDir, (System.Math.PI * angle) / (180.0));
                unitRotationMatrix = Matrix4.ComposeMatrix(rotationMatrix, Vector3.One, Vector3.Zero);
                sweepTransform = toAxisTransformMatrix * unitRotationMatrix * fromOriginTransformMatrix;

                // Endface goes into the lump, it's created after the source face so 
                // it's coedge's are located one index to the right in the lump list.
                Surface endSurface = face.Surface.Clone();
                // It is flipped before the rotation so the end cap faces opposite to the start
                // face. Its loops were reversed to match above.
                endSurface.Reverse();
                endSurface.Transform(sweepTransform);
                Face endFace = new Face(endSurface, endLoopList.ToArray());
                faceList.Add(endFace);

                Shell shell = new Shell(faceList.ToArray());
                Lump lump = new Lump(new Shell[] {shell});
                brepSolid = new BrepSolid(lump);
            }
            catch(Exception e)
            {
                result = false;
                System.Diagnostics.Trace.WriteLine(e.Message);
            }

            return result;
        }

        /// <summary>
        /// Sweeps a copy of 'face' along each path coedge and merges the lumps into one solid
        /// without any boolean union. Curves other than lines and arcs are skipped. The sub-sweep
        /// results are ignored, so a failed segment adds nothing.
        /// </summary>
        public static bool SweepAlongPaths(TALLENEX.Shared.Geometry.SolidModel.Face face,
                                           List<TALLENEX.Shared.Geometry.SolidModel.Coedge> coedgeList,
                                           out BrepSolid brepSolid)
        {
            bool result = true; // return value
            brepSolid = null;

            try
            {
                foreach(Coedge coedge in coedgeList)
                {
                    Face sweepCopyOfFace = face.Clone();
                    BrepSolid tempSolid = null;

                    if(coedge.Edge.Curve is Line)
                    {
	                    // Calculate a point on the plane from which the global X vector can be subtracted
	                    // from to create a point located on the plane to form the final coordinate system.
	                    // The Plane local is formed from the normal vector and this new vector orthogonal
	                    // to the normal.
                        Vector3 zAxis = (coedge.Edge.Curve as Line).Direction;
                        Vector3 moduleVector = Vector3.XAxis;
                        // The reference axis is switched to Y when X is nearly parallel to the
                        // tangent, with a cosine above 0.9. That keeps the cross product well
                        // defined.
                        if (System.Math.Abs(zAxis % moduleVector) > 0.9)
                        {
                            moduleVector = Vector3.YAxis;
                        }

                        Vector3 yAxis = (zAxis * moduleVector).GetNormalizedCopy();
                        // The frame is right-handed with z along the path, so the face, defined in
                        // its local XY plane, is placed across the path.
                        moduleVector = (yAxis * zAxis);

                        CoordinateSystem local = new CoordinateSystem(moduleVector, yAxis, zAxis, coedge.Edge.StartVertex.Position);

                        sweepCopyOfFace.TransformLocalToGlobal(local);
                        SweepFace(sweepCopyOfFace, 
                            coedge.Edge.EndVertex.Position - coedge.Edge.StartVertex.Position,
                            out tempSolid);
                    }
                    else if(coedge.Edge.Curve is Arc)
                    {
                        Arc arc = coedge.Edge.Curve as Arc;
                        double start = arc.NearParameter(coedge.Edge.StartVertex.Position);
                        double radians = arc.NearParameter(coedge.Edge.EndVertex.Position) - start;
                        double angle = radians * 180.0 / System.Math.PI;
                        // An end parameter at or before the start is treated as wrapping past a
                        // full turn. For example, -90 degrees becomes 270. A zero-length arc
                        // becomes a full circle.
                        if(angle < 0.001)
                        {
                            angle += 360.0;
                        }

                        // Invert the tangent as the start point of the arc is first checked, so the tangent
                        // vector is also inverted.
                        Vector3 zAxis = -arc.EvaluateTangent(start);
                        Vector3 moduleVector = Vector3.XAxis;
                        if (System.Math.Abs(zAxis % moduleVector) > 0.9)
                        {
                            moduleVector = Vector3.YAxis;
                        }

                        Vector3 yAxis = (zAxis * moduleVector).GetNormalizedCopy();
                        moduleVector = (yAxis * zAxis);

                        CoordinateSystem local = new CoordinateSystem(moduleVector, yAxis, zAxis, coedge.Edge.StartVertex.Position);

                        sweepCopyOfFace.TransformLocalToGlobal(local);
                        RevolveFace(sweepCopyOfFace, arc.Centre, arc.Normal,
                            angle, out tempSolid);
                    }

                    if(brepSolid == null)
                    {
                        brepSolid = tempSolid;
                    }
                    else
                    {
                        if(tempSolid != null)
                        {
                            brepSolid.MoveLumps(tempSolid);
                        }
                    }
                }
            }
            catch(Exception e)
            {
                result = false;
                Trace.WriteLine(e.Message);
            }

            return result;
        }
    }
}
