using System;

namespace TALLENEX.Shared.Geometry.SolidModel {
    public static class Drill {

        /// <summary>
        /// Used only as the radius tolerance in DoDrillHole. Start and end radii must differ by
        /// more than 0.001 for a countersink, so radii 5 and 5.0005 still give a plain round bore
        /// of radius 5.
        /// </summary>
        private const double HoleDepthTol = 0.001;

        /// <summary>
        /// One value for the whole process. Each public drill call sets it to null first, and a new
        /// BrepSolid is assigned only by a helper that built a hole with a copy requested, so every
        /// later call discards the previous tool body.
        /// </summary>
        private static BrepSolid mLastHoleDrilled;

        /// <summary>
        /// Returns the tool body from the most recent public drill call, or null when that call did
        /// not ask for a copy or stopped because a face was not found.
        /// </summary>
        public static BrepSolid LastHoleDrilled() {
            return mLastHoleDrilled;
        }

        /// <summary>
        /// Describes one end of a hole. DrillHole and DrillCountersunkHole search for both faces
        /// along the line between the two Centre values, while DrillBlindHole and DrillPopMark
        /// search for the entry face along the start Normal. The end Radius matters only for
        /// countersinks, and the slot fields are read from the start hole alone.
        /// </summary>
        public struct Hole
        {
            public HoleShape Shape;
            public Vector3 Centre;
            public Vector3 Normal;
            public double Radius;
            // Optional slot data; when none of it is set, a plain hole is drilled.
            public Vector3? SlotVector;
            /// <summary>
            /// A nonzero SlotHeight or a SlotVector of nonzero length is what sends DoDrillHole
            /// down the slot path. SlotLength and SlotDirectionVector set on their own still give a
            /// plain hole.
            /// </summary>
            public double? SlotHeight;
            /// <summary>
            /// Read only for a Round slot with height, which also needs SlotHeight and
            /// SlotDirectionVector to be set.
            /// </summary>
            public double? SlotLength;
            /// <summary>
            /// Orients the slot when SlotVector is absent; the X axis is used if this is null too.
            /// It always orients a Round slot with height, even when SlotVector is also set.
            /// </summary>
            public Vector3? SlotDirectionVector;

            /// <summary>
            /// A C# struct constructor must assign every field, hence the explicit nulls. A Hole
            /// made here, with no slot fields set afterwards, drills a plain bore or square hole.
            /// </summary>
            public Hole(HoleShape shape, Vector3 centre, Vector3 normal, double radius)
            {
                this.Shape = shape;
                this.Centre = centre;
                this.Normal = normal;
                this.Radius = radius;
                this.SlotVector = null;
                this.SlotHeight = null;
                this.SlotLength = null;
                this.SlotDirectionVector = null;
            }

            /// <summary>
            /// Prints only shape, centre, normal and radius; the slot fields do not appear.
            /// </summary>
            public override string ToString()
            {
                return String.Format(
                    "Shape = {0}; " + 
                    "Centre = {1}; " +
                    "Normal = {2}, " +
                    "Radius = {3}", Shape, Centre, Normal, Radius);
            }
            
            /// <summary>
            /// Round gives circular bores, countersinks and rounded slots; Square gives rectangular
            /// holes and slots. A value outside these two matches no case in DoDrillHole, which
            /// then returns false.
            /// </summary>
            public enum HoleShape
            {
                Round, 
                Square
            }
        }

        /// <summary>Drills in the specified solid a hole between the specified start and end descriptors, returning true if it succeeded. Optionally creates a copy of the drill shape (tool) for later collision checking.</summary>
        /// <param name="brep">The component in which to drill the hole.</param>
        /// <param name="startHole">The hole specification as a <see cref="Drill.Hole"/>; |startHole.Centre| defines the entry point of the hole.</param>
        /// <param name="endHole">The hole specification as a <see cref="Drill.Hole"/>; |endHole.Centre| defines the exit point of the hole.</param>
        /// <param name="createCopyOfLastHoleDrilled">Specify true to create a copy of the drill shape.</param>
        /// <returns>True if succeeded, else false.</returns>
        public static bool DrillHole(BrepSolid brep, Hole startHole, Hole endHole, bool createCopyOfLastHoleDrilled = false) {
            bool retVal = false;
            // Cleared before anything else, so a call that fails or asks for no copy never leaves
            // the previous tool body visible through LastHoleDrilled.
            mLastHoleDrilled = null;

            // Locate as much for hole front face as ever reasonable
            Vector3 vecHole = (endHole.Centre-startHole.Centre).GetNormalizedCopy();
            // The face lookup tolerance starts at 0.1 and grows by 0.1 after each miss, until a
            // face turns up or the tolerance reaches 3. A centre lying slightly off its surface is
            // still matched, and the tightest tolerance that works is the one used.
            double userTol = 0.1; // 1/10 mm
            Face startFace = null;
            while (null==startFace && userTol<3) {
                // The entry face is looked for from the start centre against the drilling
                // direction; the exit face below is looked for from the end centre along it.
                startFace = brep.FindFace(startHole.Centre, -vecHole, userTol);
                userTol += 0.1;
            }
            // A zero depth makes DoDrillHole skip the countersink branch, so a Round hole here is
            // a straight bore of startHole.Radius even when the end radius differs.
            double countersunkDepth = 0; // no implications for 'drill round hole'

            // Locate as much of hole exit face as ever reasonable
            userTol = 0.1;
            Face endFace = null;
            while (null==endFace && userTol<3) {
                endFace = brep.FindFace(endHole.Centre, vecHole, userTol);
                userTol += 0.1;
            }

            // If either face is missing, no drilling is attempted and false is returned.
            if (null!=startFace && null!=endFace) {
                bool countersunkBored = false; // no implications for 'drill round hole'
                retVal = DoDrillHole(brep, startFace, endFace, startHole, endHole, countersunkDepth, countersunkBored, createCopyOfLastHoleDrilled);
            }

            return retVal;
        }

        /// <summary>
        /// Uses the same face search as DrillHole, but passes the caller's depth and bored flag on
        /// to DoDrillHole. A countersink is cut only for a Round hole whose radii differ by more
        /// than HoleDepthTol and whose depth is nonzero; otherwise the call drills what DrillHole
        /// would.
        /// </summary>
        public static bool DrillCountersunkHole(BrepSolid brep, Hole startHole, Hole endHole, double countersunkDepth, bool countersunkBored, bool createCopyOfLastHoleDrilled = false) {
            bool retVal = false;
            mLastHoleDrilled = null;

            // Locate as much for hole front face as ever reasonable
            Vector3 vecHole = (endHole.Centre-startHole.Centre).GetNormalizedCopy();
            double userTol = 0.1; // initial unit size of search loop
            Face startFace = null;
            while (null==startFace && 3>userTol) {
                startFace = brep.FindFace(startHole.Centre, -vecHole, userTol);
                userTol += 0.1;
            }

            // Locate as much of hole exit face as ever reasonable
            userTol = 0.1;
            Face endFace = null;
            while (null==endFace && userTol<3) {
                endFace = brep.FindFace(endHole.Centre, vecHole, userTol);
                userTol += 0.1;
            }

            if (null!=startFace && null!=endFace) {
                retVal = DoDrillHole(brep, startFace, endFace, startHole, endHole, countersunkDepth, countersunkBored, createCopyOfLastHoleDrilled);
            }

            return retVal;
        }

        /// <summary>
        /// Drills a hole that stops at holeDepth along startHole.Normal instead of at an existing
        /// exit face. The entry face is searched along -Normal and the bottom is placed at Centre +
        /// Normal*holeDepth, so Normal is the drilling direction into the part. With a unit normal
        /// (0,0,-1), centre (0,0,0) and depth 8, the bottom plane lies at z = -8.
        /// </summary>
        public static bool DrillBlindHole(BrepSolid brep, Hole startHole, double holeDepth, bool createCopyOfLastHoleDrilled = false) {
            bool retVal = false;
            mLastHoleDrilled = null;

            // Locate entry face
            Vector3 entryHoleDirection = startHole.Normal;
            double userTol = 0.1; // 1/10 mm
            Face startFace = null;
            while (null==startFace && userTol<3) {
                startFace = brep.FindFace(startHole.Centre, -entryHoleDirection, userTol);
                userTol += 0.1;
            }

            if (null!=startFace) {
                // Construct virtual 'exit face' endFace' for hole - lies in the plane given by (startHole.Normal,holeDepth)
                Vector3 endHolePos = startHole.Centre + startHole.Normal*holeDepth;
                // The end descriptor copies shape and radius and carries no slot data. DoDrillHole
                // reads slot data from startHole, so a slot-shaped blind hole is still possible.
                Hole endHole = new Hole(startHole.Shape, endHolePos, -startHole.Normal, startHole.Radius);
                // The bottom is a new planar face at the end position, with its normal pointing
                // back toward the entry. It is added to brep before drilling and then receives the
                // hole's end loop.
                Face endFace = new Face(new Plane(endHole.Centre, -entryHoleDirection));
                brep.AddFace(endFace);
                // Passed as the countersink depth. Zero keeps DoDrillHole on the plain bore, so a
                // Round blind hole never gets a countersink.
                double holeLength = 0; // no implications for 'drill blind hole'
                bool countersunkBored = false; // no implications for 'drill blind hole'
                retVal = DoDrillHole(brep, startFace, endFace, startHole, endHole, holeLength, countersunkBored, createCopyOfLastHoleDrilled);
            }

            return retVal;
        }

        /// <summary>
        /// Cuts from an existing entry face, found along -startHole.Normal, down to a new plane
        /// through endHole.Centre that faces back along the start normal. endHole.Normal is not
        /// used.
        /// </summary>
        public static bool DrillPopMark(BrepSolid brep, Hole startHole, Hole endHole, bool createCopyOfLastHoleDrilled = false) {
            bool retVal = false;
            mLastHoleDrilled = null;

            // Search from the hole's centre, against the start hole normal, for the entry face.
            Vector3 vecHole = startHole.Normal;
            double userTol = 0.1; // initial unit size of search loop
            Face startFace = null;
            while (null==startFace && userTol<3) {
                startFace = brep.FindFace(startHole.Centre, -startHole.Normal, userTol);
                userTol += 0.1;
            }

            if (null!=startFace) {
                // The end face is a new plane through the end hole centre, facing against the hole normal.
                Face endFace = new Face(new Plane(endHole.Centre, -vecHole));
                brep.AddFace(endFace);
                // The centre distance is passed as the countersink depth, so a Round mark with
                // differing radii tapers over about its whole length. Radii 2 and 0.5 with centres
                // 1 apart give a slant of atan2(1, 1.5), about 33.7 degrees; equal radii give a
                // straight bore.
                double holeLength = (endHole.Centre-startHole.Centre).Length();
                bool countersunkBored = false; // no implications for 'drill round hole'
                retVal = DoDrillHole(brep, startFace, endFace, startHole, endHole, holeLength, countersunkBored, createCopyOfLastHoleDrilled);
            }

            return retVal;
        }

        /// <summary>Drills in the specified solid a round or countersunk hole or slot along the descriptor specified as |Drill.Hole| (optionally) including slot information, returning true if it succeeded. Optionally creates a copy of the drill shape (tool) for later collision checking.</summary>
        /// <param name="brep">The component in which to drill the round hole, round slot, rectangular hole, countersunk hole or countersunk slot.</param>
        /// <param name="startHole">The hole specification as a <see cref="Drill.Hole"/>, including slot information, if slot-specific hole shape is defined; |startHole.Centre| defines the hole's starting position.</param>
        /// <param name="endHole">The hole specification as a <see cref="Drill.Hole"/>, including slot information, if slot-specific hole shape is defined; |endHole.Centre| defines the hole's ending position.</param>
        /// <param name="createCopyOfLastHoleDrilled">Specify true to create a copy of the drill shape.</param>
        private static bool DoDrillHole(
            BrepSolid brep, 
            Face startFace, 
            Face endFace, 
            Hole startHole, 
            Hole endHole, 
            double countersunkDepth, 
            bool countersunkBored, 
            bool createCopyOfLastHoleDrilled)
        {
            bool retVal = false;

            //
            // generalise to round, counter sunk hole and round slot
            //
            Vector3 vecHole = (endHole.Centre-startHole.Centre).GetNormalizedCopy();
            if (null!=startFace && null!=endFace) {       
                // Establish the positions of start and end holes in their respective surface frame
                Vector2 startHoleSurfaceParams = startFace.Surface.NearParameters(startHole.Centre);
                Vector3 startHolePos = startFace.Surface.EvaluatePosition(startHoleSurfaceParams);
                Vector2 endHoleSurfaceParams = endFace.Surface.NearParameters(endHole.Centre);
                Vector3 endHolePos = endFace.Surface.EvaluatePosition(endHoleSurfaceParams);
                // Zero counts as absent in both tests, so SlotHeight = 0 or a zero SlotVector
                // leaves the hole plain.
                bool hasHeight = startHole.SlotHeight.HasValue && 0!=startHole.SlotHeight.Value;
                bool hasDirection = startHole.SlotVector.HasValue && 0!=startHole.SlotVector.Value.LengthSquared();
                // Without slot height or slot vector, a plain hole is drilled.
                if (false==hasHeight && false==hasDirection) {
                    switch (startHole.Shape) {
                        case Hole.HoleShape.Round:
                            // vecX is the radial direction of the seam vertex on each circular
                            // edge. It is formed from the X axis and vecHole, and from the Y axis
                            // instead when that result's squared length is under 0.2.
                            Vector3 vecX = Vector3.XAxis * vecHole;
                        if (Math.Abs(vecX.LengthSquared())<0.2)
                            vecX = Vector3.YAxis * vecHole;
                            // Normalized so that radius*vecX offsets the seam vertex by exactly
                            // the radius.
                            vecX = vecX.GetNormalizedCopy();

                            // Radii 5 and 3 with depth 2 go to the countersunk builder. Radii 5
                            // and 5, or any depth of 0, give a round bore of the start radius.
                            if (Math.Abs(startHole.Radius-endHole.Radius)>HoleDepthTol && 0.0!=countersunkDepth) {
                                // Counter sunk hole code ...
                                retVal = DrillCountersunkHole(brep, startHolePos, endHolePos, vecHole, startHole.Radius, endHole.Radius, countersunkDepth, countersunkBored, startFace, endFace, vecX, createCopyOfLastHoleDrilled);
                            }
                            else {
                                // Round hole code ...
                                retVal = DrillRoundHole(brep, startHolePos, endHolePos, vecHole, startHole.Radius, startFace, endFace, vecX, createCopyOfLastHoleDrilled);
                            }
                            break;
                        case Hole.HoleShape.Square:
                            // A square hole's frame is picked from the sign of the hole
                            // direction's Y, then X, then Z. A direction with zero X and Y uses
                            // the X and Y axes.
                            Vector3 vecY = Vector3.Zero, vecZLocal = Vector3.Zero;
                            // Only exact signs are tested, so the first nonzero component among Y,
                            // X and Z picks the frame. For example, (0.5, 0, 0.8) takes the X
                            // branch.
                            if (vecHole.Y<0)
                            {
                                vecY = -Vector3.ZAxis;
                                vecZLocal = -Vector3.XAxis;
                            }
                            else if(vecHole.Y>0)
                            {
                                vecY = Vector3.ZAxis;
                                vecZLocal = -Vector3.XAxis;
                            }
                            else if(vecHole.X < 0)
                            {
                                vecY = Vector3.ZAxis;
                                vecZLocal = -Vector3.YAxis;
                            }
                            else if(vecHole.X>0)
                            {
                                vecY = Vector3.ZAxis;
                                vecZLocal = Vector3.YAxis;
                            }
                            else if(vecHole.Z<0)
                            {
                                vecY = Vector3.XAxis;
                                vecZLocal = Vector3.YAxis;
                            }
                            else if(vecHole.Z>0)
                            {
                                vecY = Vector3.XAxis;
                                vecZLocal = -Vector3.YAxis;
                            }
                            // vecX is reused as a slot vector of length 2*Radius along vecZLocal.
                            // For vecHole.Y > 0, the slot vector (-2R,0,0) over the frame (Z, -X)
                            // gives length direction -Z and height direction +X, each with
                            // half-size R. The cross-section is then a 2R by 2R square in the XZ
                            // plane.
                            vecX = startHole.Radius*2.0*vecZLocal;
                            double slotRadiusOs7 = startHole.Radius;
                            // The radius argument is the half-side across the height direction;
                            // vecY and vecZLocal form the frame that the slot vector's X and Y are
                            // read in.
                            retVal = DrillRectangularHole(brep, startHolePos, endHolePos, slotRadiusOs7, startFace, endFace, vecY, vecZLocal, vecX, 0.0, createCopyOfLastHoleDrilled);
                            break;
                    }
                }
                else {
                    // The rectangle and slot builders read only the X and Y of their slot vector,
                    // as coordinates in their own (vecX, vecY) frame. Putting the full length on
                    // the X axis makes the slot run along slotVecNorm: SlotVector (0,6,8) becomes
                    // (10,0,0), a length of 10 along (0,0.6,0.8).
                    Vector3 slotVecFull = hasDirection ? startHole.SlotVector.Value.Length()*Vector3.XAxis : Vector3.Zero;
                    // The direction comes from SlotVector if it has length, otherwise from
                    // SlotDirectionVector, otherwise from the X axis.
                    Vector3 slotVecNorm = hasDirection ? startHole.SlotVector.Value.GetNormalizedCopy() : startHole.SlotDirectionVector.GetValueOrDefault(Vector3.XAxis).GetNormalizedCopy();
                    // This gives us the principal direction for slot depth or slot length
                    Vector3 slotVec = (slotVecNorm * vecHole).GetNormalizedCopy();
                    double slotRadius = startHole.Radius; // always present in data struct |Hole|
                    bool hasLength = startHole.SlotLength.HasValue;
                    bool hasDirectionVector = startHole.SlotDirectionVector.HasValue;
                    // Without SlotHeight, the height falls back to the hole radius.
                    double slotHeight = startHole.SlotHeight.HasValue ? 
                        startHole.SlotHeight.Value : startHole.Radius;
                    double slotLength = hasLength ? startHole.SlotLength.Value : 0.0;
                    
                    switch (startHole.Shape) {
                        case Hole.HoleShape.Round:
                            // The rounded slot with height needs all three of SlotHeight,
                            // SlotLength and SlotDirectionVector. With any of them missing, a
                            // plain round slot is cut, 2*Radius wide with straight sides of length
                            // |SlotVector|.
                            if (!hasHeight || !hasLength || !hasDirectionVector)
                                retVal = DrillRoundSlot(brep, startHolePos, endHolePos, 
                                                        slotRadius, startFace, endFace, slotVecNorm,
                                                        slotVec, slotVecFull, 0.0, createCopyOfLastHoleDrilled);
                            else {
                                    // This branch always orients by SlotDirectionVector, even when
                                    // SlotVector also gave a direction, and rebuilds the
                                    // perpendicular to match.
                                    slotVecNorm = startHole.SlotDirectionVector.Value.GetNormalizedCopy();
                                    slotVec = (slotVecNorm*vecHole).GetNormalizedCopy();
                                    // Generalised to round slot with height
                                retVal = DrillRoundSlotWithHeight(
                                    brep, startHolePos, endHolePos, 
                                    slotRadius, slotLength, slotHeight, 
                                    startFace, endFace, slotVecNorm, slotVec, 
                                    createCopyOfLastHoleDrilled);
                            }
                            break;
                        case Hole.HoleShape.Square:
                            // Square slot: half-height slotHeight/2 across slotVec and half-length
                            // |SlotVector|/2 along slotVecNorm, so a SlotVector of length 12 with
                            // SlotHeight 4 gives a 12 by 4 rectangle centred on the axis. With
                            // only SlotHeight set, the zero slot vector gives an H by H square
                            // oriented by SlotDirectionVector or the X axis.
                            retVal = DrillRectangularHole(
                                brep, startHolePos, endHolePos, 
                                slotHeight*0.5, 
                                startFace, endFace, slotVecNorm, slotVec, 
                                slotVecFull, 0.0, createCopyOfLastHoleDrilled);
                            break;
                    }
                }
            }

            return retVal;
        }

        /// <summary>
        /// The builder's start and end loops are added to the found faces as extra loops, and the
        /// bore wall is added to brep. These edits come before any copy, and true means the
        /// topology was attached.
        /// </summary>
        private static bool DrillRoundHole(BrepSolid brep, Vector3 startPos, Vector3 endPos, Vector3 vecHole, double radius, Face startFace, Face endFace, Vector3 vecX, bool createCopyOfLastHoleDrilled) {
            bool retVal = false;
            if (null!=startFace && null!=endFace) {
                Face innerFace;
                Loop holeLoopS, holeLoopE;
                CreateRoundHoleLoopsAndInnerFace(startPos, endPos, vecHole, radius, startFace, endFace, vecX, out innerFace, out holeLoopS, out holeLoopE);
                startFace.AddLoop(holeLoopS);
                endFace.AddLoop(holeLoopE);
                brep.AddFace(innerFace);

                retVal = true;

                // The builder runs again instead of reusing the objects above, so the tool body
                // has its own vertices, edges and wall and shares no topology with brep.
                if (createCopyOfLastHoleDrilled) {
                    mLastHoleDrilled = new BrepSolid();
                    Face innerFaceClone;
                    Loop holeLoopSClone, holeLoopEClone;
                    CreateRoundHoleLoopsAndInnerFace(startPos, endPos, vecHole, radius, startFace, endFace, vecX, out innerFaceClone, out holeLoopSClone, out holeLoopEClone);
                    // The copy's end caps are new faces on cloned surfaces, given only the hole
                    // loop added here, not the loops of the part's own faces.
                    Face startFaceClone = new Face(startFace.Surface.Clone());
                    Face endFaceClone   = new Face(  endFace.Surface.Clone());
                    startFaceClone.AddLoop(holeLoopSClone);
                    endFaceClone.AddLoop(holeLoopEClone);

                    mLastHoleDrilled.AddFace(innerFaceClone);
                    mLastHoleDrilled.AddFace(startFaceClone);
                    mLastHoleDrilled.AddFace(endFaceClone);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Each rim is one closed arc edge whose single vertex is both its start and its end,
        /// placed at radius along vecX from the rim centre.
        /// </summary>
        private static void CreateRoundHoleLoopsAndInnerFace(Vector3 startPos, Vector3 endPos, Vector3 vecHole, double radius, Face startFace, Face endFace, Vector3 vecX, out Face innerFace, out Loop loopS, out Loop loopE) {
            Vertex[] vtxHole = new Vertex[2];
            vtxHole[0] = new Vertex(startPos+radius*vecX, Tolerance.ModelPosition);
            vtxHole[1] = new Vertex(endPos+radius*vecX, Tolerance.ModelPosition);
            Edge[] edgeHole = new Edge[2];
            // The start arc's normal is -vecHole and the end arc's is +vecHole, so each faces away
            // from the other end of the hole.
            edgeHole[0] = new Edge(vtxHole[0], vtxHole[0], new Arc(startPos, -vecHole, radius));
            edgeHole[1] = new Edge(vtxHole[1], vtxHole[1], new Arc(endPos, vecHole, radius));

            loopS = new Loop();
            loopE = new Loop();
            // Both rims are used reversed in the end-face loops and forward in the wall's loops,
            // so each arc edge is traversed once in each direction by its two faces.
            loopS.AddCoedge(edgeHole[0], Coedge.Direction.Reversed);
            loopE.AddCoedge(edgeHole[1], Coedge.Direction.Reversed);

            // |Cone| uses negative slant angle to set up an internal 
            // hole.
            innerFace = new Face(new Cone(startPos, vecHole, radius, -90)); 
            // The wall gets two loops, one per rim.
            Loop innerLoop1 = innerFace.AddLoop();
            Loop innerLoop2 = innerFace.AddLoop();
            innerLoop1.AddCoedge(edgeHole[0], Coedge.Direction.Forward);
            innerLoop2.AddCoedge(edgeHole[1], Coedge.Direction.Forward);
        }

        // The following generalised function is an extension of the 
        // @DrillRoundHole()@ function: it drills a single round slot
        // with a length and a height between the start and end faces.
        private static bool DrillRoundSlotWithHeight(BrepSolid brep, Vector3 startPos, Vector3 endPos, 
                                                     double radius, double length, double height,
                                                     Face startFace, Face endFace, Vector3 vecX, Vector3 vecY, 
                                                     bool createCopyOfLastHoleDrilled) 
        {
            bool retVal = false;
            if (null!=startFace && null!=endFace) {
                Face[] holeFaces;
                Loop holeLoopS = null, holeLoopE = null;
                // Same pattern as DrillRoundHole: the builder's end loops go onto the found faces
                // and every side face goes into brep. With a copy requested, the builder runs
                // again to make the separate tool body.
                CreateRoundSlotWithHieghtLoopsAndInnerFace(startPos, endPos, radius, length, height, startFace, endFace,
                    vecX, vecY, out holeFaces, out holeLoopS, out holeLoopE);
                startFace.AddLoop(holeLoopS);
                endFace.AddLoop(holeLoopE);
                foreach(Face innerFace in holeFaces)
                    brep.AddFace(innerFace);

                retVal = true;

                if (createCopyOfLastHoleDrilled) {
                    mLastHoleDrilled = new BrepSolid();
                    Face[] innerFaceClones;
                    Loop holeLoopSClone, holeLoopEClone;
                    CreateRoundSlotWithHieghtLoopsAndInnerFace(startPos, endPos, radius, length, height, startFace, endFace, 
                        vecX, vecY, out innerFaceClones, out holeLoopSClone, 
                        out holeLoopEClone);
                    Face startFaceClone = new Face(startFace.Surface.Clone());
                    Face endFaceClone   = new Face(endFace.Surface.Clone());
                    startFaceClone.AddLoop(holeLoopSClone);
                    endFaceClone.AddLoop(holeLoopEClone);

                    foreach(Face innerFaceClone in innerFaceClones)
                        mLastHoleDrilled.AddFace(innerFaceClone);
                    mLastHoleDrilled.AddFace(startFaceClone);
                    mLastHoleDrilled.AddFace(endFaceClone);
                }
            }
            return retVal;
        }

        private static void CreateRoundSlotWithHieghtLoopsAndInnerFace(Vector3 startPos, Vector3 endPos, 
                                                                       double radius, double slotLength, double slotHeight, 
                                                                       Face startFace, Face endFace,
                                                                       Vector3 vecX, Vector3 vecY,
                                                                       out Face[] innerFaces, out Loop loopS, out Loop loopE) 
        {
            // The depth direction comes from the projected end points; vecX gives the length axis
            // and vecY the height axis. The profile is an L by H rectangle grown by radius all
            // round, with rounded corners. L = 20, H = 10 and radius 2 give a 24 by 14 outline
            // with corner arcs centred at (±10, ±5).
            Vector3 holeDepthDir = (endPos-startPos).GetNormalizedCopy();
            Vector3 holeLengthDir = vecX.GetNormalizedCopy();
            Vector3 holeHeightDir = vecY.GetNormalizedCopy();
            // hd/d and e/w are the same half-length and half-height, used for the two opposite
            // sides. eH/wH and eL/wL step out to the rectangle's sides, and the r versions add the
            // corner radius.
            double hd = 0.5 * slotLength, d = 0.5 * slotLength;
            double e = 0.5 * slotHeight, w = 0.5 * slotHeight;
            Vector3 eH = hd * holeLengthDir, wH = -d * holeLengthDir;
            Vector3 eL = e * holeHeightDir, wL = -w * holeHeightDir;
            Vector3 eHr = eH + radius * holeLengthDir, wHr = wH - radius * holeLengthDir;
            Vector3 eLr = eL + radius * holeHeightDir, wLr = wL - radius * holeHeightDir;
            int numVertices = 8; // in upper bound for <for> loops
            Vertex[] sfhVertices = new Vertex[numVertices];
            // Vertices run round the outline starting at the +length end of the upper straight
            // side. Each straight side ends where a corner arc starts, so even indices begin
            // straight sides and odd ones begin arcs.
            Vector3[] startPositions = new [] {startPos+eH+eLr, startPos+wH+eLr, startPos+wHr+eL, startPos+wHr+wL,
                startPos+wH+wLr, startPos+eH+wLr, startPos+eHr+wL, startPos+eHr+eL};
            for (int i=0; i<sfhVertices.Length; i++)
                sfhVertices[i] = new Vertex(startPositions[i], Tolerance.ModelPositionCoarse);
            Vertex[] efhVertices = new Vertex[numVertices];
            Vector3[] endPoseu = new [] {endPos+eH+eLr, endPos+wH+eLr, endPos+wHr+eL, endPos+wHr+wL,
                endPos+wH+wLr, endPos+eH+wLr, endPos+eHr+wL, endPos+eHr+eL};
            for (int i=0; i<efhVertices.Length; i++)
                efhVertices[i] = new Vertex(endPoseu[i], Tolerance.ModelPositionCoarse);
            // hEdges are the straight lines along the depth that join each start vertex to its end
            // counterpart; they carry no curve.
            Edge[] hEdges = new Edge[numVertices];
            for (int i=0; i<hEdges.Length; i++) 
                hEdges[i] = new Edge(sfhVertices[i], efhVertices[i], null);
            Edge[] sfhEdges = new Edge[numVertices];
            // Even-numbered edges are straight sides; odd-numbered edges are arcs of the given
            // radius around the four rectangle corners.
            sfhEdges[0] = new Edge(sfhVertices[0], sfhVertices[1], null);
            sfhEdges[1] = new Edge(sfhVertices[1], sfhVertices[2], new Arc(startPos+wH+eL, -holeDepthDir, radius));
            sfhEdges[2] = new Edge(sfhVertices[2], sfhVertices[3], null);
            sfhEdges[3] = new Edge(sfhVertices[3], sfhVertices[4], new Arc(startPos+wH+wL, -holeDepthDir, radius));
            sfhEdges[4] = new Edge(sfhVertices[4], sfhVertices[5], null);
            sfhEdges[5] = new Edge(sfhVertices[5], sfhVertices[6], new Arc(startPos+eH+wL, -holeDepthDir, radius));
            sfhEdges[6] = new Edge(sfhVertices[6], sfhVertices[7], null);
            sfhEdges[7] = new Edge(sfhVertices[7], sfhVertices[0], new Arc(startPos+eH+eL, -holeDepthDir, radius));
            Edge[] efhEdges = new Edge[numVertices];
            efhEdges[0] = new Edge(efhVertices[0], efhVertices[1], null);
            efhEdges[1] = new Edge(efhVertices[1], efhVertices[2], new Arc(endPos+wH+eL, -holeDepthDir, radius));
            efhEdges[2] = new Edge(efhVertices[2], efhVertices[3], null);
            efhEdges[3] = new Edge(efhVertices[3], efhVertices[4], new Arc(endPos+wH+wL, -holeDepthDir, radius));
            efhEdges[4] = new Edge(efhVertices[4], efhVertices[5], null);
            efhEdges[5] = new Edge(efhVertices[5], efhVertices[6], new Arc(endPos+eH+wL, -holeDepthDir, radius));
            efhEdges[6] = new Edge(efhVertices[6], efhVertices[7], null);
            efhEdges[7] = new Edge(efhVertices[7], efhVertices[0], new Arc(endPos+eH+eL, -holeDepthDir, radius));

            // Face i lies between hEdges[i] and hEdges[i+1]. Straight sides get planes with
            // normals pointing at the axis, and corners get cones with the same -90 slant as the
            // round bore wall.
            innerFaces = new [] {
                    new Face(new Plane(startPositions[0], -holeHeightDir)),
                    new Face(new Cone(startPos+wH+eL, holeDepthDir, radius, -90)),
                    new Face(new Plane(startPositions[2], holeLengthDir)),
                    new Face(new Cone(startPos+wH+wL, holeDepthDir, radius, -90)),
                    new Face(new Plane(startPositions[4], holeHeightDir)),
                    new Face(new Cone(startPos+eH+wL, holeDepthDir, radius, -90)),
                    new Face(new Plane(startPositions[6], -holeLengthDir)),
                    new Face(new Cone(startPos+eH+eL, holeDepthDir, radius, -90))
                    };
            loopS = new Loop();
            loopE = new Loop();
            // The start loop takes the outline edges in reverse order, each reversed, while the
            // end loop takes them in order and forward, matching the two faces' positions at
            // opposite ends of the hole.
            for (int i=0; i<numVertices; i++) {
                loopS.AddCoedge(sfhEdges[numVertices-1-i], Coedge.Direction.Reversed);
                loopE.AddCoedge(efhEdges[i], Coedge.Direction.Forward);
            }
            // Each side face is a quad: hEdges[i] reversed, outline edge i forward, hEdges[i+1]
            // forward, end edge i reversed. Together with the end loops and the neighbouring
            // faces, every edge is traversed once in each direction.
            for (int i=0; i<numVertices-1; i++) {
                Loop innerLoop = innerFaces[i].AddLoop();
                innerLoop.AddCoedge(hEdges[i], Coedge.Direction.Reversed);
                innerLoop.AddCoedge(sfhEdges[i], Coedge.Direction.Forward); 
                innerLoop.AddCoedge(hEdges[i+1], Coedge.Direction.Forward); 
                innerLoop.AddCoedge(efhEdges[i], Coedge.Direction.Reversed);
            }
            
            // The last face closes the ring by wrapping back to hEdges[0], which the loop above
            // cannot reach.
            Loop innerLoop2 = innerFaces[numVertices-1].AddLoop();
            innerLoop2.AddCoedge(hEdges[numVertices-1], Coedge.Direction.Reversed);
            innerLoop2.AddCoedge(sfhEdges[numVertices-1], Coedge.Direction.Forward); 
            innerLoop2.AddCoedge(hEdges[0], Coedge.Direction.Forward); 
            innerLoop2.AddCoedge(efhEdges[numVertices-1], Coedge.Direction.Reversed);
        }

        /// <summary>
        /// Same attach-and-copy pattern for a round slot with straight sides. slotVector supplies
        /// length and orientation, and slotOffset shifts the slot along its length.
        /// </summary>
        private static bool DrillRoundSlot(BrepSolid brep, Vector3 startPos, Vector3 endPos, 
                                           double radius, Face startFace, Face endFace, 
                                           Vector3 vecX, Vector3 vecY, Vector3 slotVector, double slotOffset,
                                           bool createCopyOfLastHoleDrilled) {
            bool retVal = false;
            if (null!=startFace && null!=endFace) {
                Face[] holeFaces;
                Loop holeLoopS = null, holeLoopE = null;
                CreateRoundSlotLoopsAndInnerFace(startPos, endPos, radius, startFace, endFace, 
                    vecX, vecY, slotVector, slotOffset, out holeFaces, out holeLoopS, 
                    out holeLoopE);
                startFace.AddLoop(holeLoopS);
                endFace.AddLoop(holeLoopE);
                foreach(Face innerFace in holeFaces)
                    brep.AddFace(innerFace);

                retVal = true;

                if (createCopyOfLastHoleDrilled) {
                    mLastHoleDrilled = new BrepSolid();
                    Face[] innerFaceClones;
                    Loop holeLoopSClone, holeLoopEClone;
                    CreateRoundSlotLoopsAndInnerFace(startPos, endPos, radius, startFace, endFace, 
                        vecX, vecY, slotVector, slotOffset, 
                        out innerFaceClones, out holeLoopSClone, out holeLoopEClone );
                    Face startFaceClone = new Face(startFace.Surface.Clone());
                    Face endFaceClone   = new Face(endFace.Surface.Clone());
                    startFaceClone.AddLoop(holeLoopSClone);
                    endFaceClone.AddLoop(holeLoopEClone);

                    foreach(Face innerFaceClone in innerFaceClones)
                        mLastHoleDrilled.AddFace(innerFaceClone);
                    mLastHoleDrilled.AddFace(startFaceClone);
                    mLastHoleDrilled.AddFace(endFaceClone);
                }
            }
            return retVal;
        }

        private static void CreateRoundSlotLoopsAndInnerFace(Vector3 startPos, Vector3 endPos, 
                                                             double radius, Face startFace, Face endFace, 
                                                             Vector3 vecX, Vector3 vecY, Vector3 slotVector,
                                                             double slotOffset, out Face[] innerFaces, 
                                                             out Loop loopS, out Loop loopE) {
            Vector3 holeDepthDir = (endPos-startPos).GetNormalizedCopy();
            // slotVector's X and Y act as coordinates in the (vecX, vecY) frame, and its Z is
            // ignored. (ux, uy) sets the length axis and the rotated (-uy, ux) sets the width
            // axis. From DoDrillHole the vector is (L, 0, 0), so the length runs along vecX and
            // the width along vecY.
            double ux = slotVector.X, uy = slotVector.Y;
            double slotLength = slotVector.Length();
            Vector3 holeLengthDir = ux*vecX + uy*vecY;
            Vector3 holeHeightDir = -uy*vecX + ux*vecY;
            holeLengthDir.Normalize(); holeHeightDir.Normalize();
            // The offset moves the slot along its length. L = 10 with offset 2 puts the head arc
            // centre 7 and the tip arc centre 3 from the hole axis, on opposite sides. Offset 0,
            // which DoDrillHole passes, centres the slot.
            double halfBodyLength = 0.5*slotLength + slotOffset;
            double halfTipLength = 0.5*slotLength - slotOffset;
            Vector3 slotFullHead = halfBodyLength*holeLengthDir;
            Vector3 slotFullTip = -halfTipLength*holeLengthDir;
            Vector3 slotRad = radius*holeHeightDir;
            Vertex[] sfhVertices = new Vertex[4];
            // Corners run head/+width, tip/+width, tip/-width, head/-width, so the slot is
            // 2*radius wide with straight sides of length L. L = 10 with radius 3 gives an overall
            // length of 16.
            Vector3[] startPositions = new [] {startPos+slotFullHead+slotRad, startPos+slotFullTip+slotRad, startPos+slotFullTip-slotRad, startPos+slotFullHead-slotRad};
            for (int i=0; i<4; i++)
                sfhVertices[i] = new Vertex(startPositions[i], Tolerance.ModelPositionCoarse);
            Vertex[] efhVertices = new Vertex[4];
            Vector3[] endPoseu = new [] {endPos+slotFullHead+slotRad, endPos+slotFullTip+slotRad, endPos+slotFullTip-slotRad, endPos+slotFullHead-slotRad};
            for (int i=0; i<4; i++)
                efhVertices[i] = new Vertex(endPoseu[i], Tolerance.ModelPositionCoarse);
            Edge[] hEdges = new Edge[4];
            for (int i=0; i<4; i++) 
                hEdges[i] = new Edge(sfhVertices[i], efhVertices[i], null);
            Edge[] sfhEdges = new Edge[4];
            sfhEdges[0] = new Edge(sfhVertices[0], sfhVertices[1], null);
            // The odd-numbered edges are arcs round the tip and head centres that join the two
            // straight sides.
            sfhEdges[1] = new Edge(sfhVertices[1], sfhVertices[2], new Arc(startPos+slotFullTip, -holeDepthDir, radius));
            sfhEdges[2] = new Edge(sfhVertices[2], sfhVertices[3], null);
            sfhEdges[3] = new Edge(sfhVertices[3], sfhVertices[0], new Arc(startPos+slotFullHead, -holeDepthDir, radius));
            Edge[] efhEdges = new Edge[4];
            efhEdges[0] = new Edge(efhVertices[0], efhVertices[1], null);
            efhEdges[1] = new Edge(efhVertices[1], efhVertices[2], new Arc(endPos+slotFullTip, -holeDepthDir, radius));
            efhEdges[2] = new Edge(efhVertices[2], efhVertices[3], null);
            efhEdges[3] = new Edge(efhVertices[3], efhVertices[0], new Arc(endPos+slotFullHead, -holeDepthDir, radius));
            // Face i lies between hEdges[i] and hEdges[i+1]: a plane on each straight side with
            // its normal toward the axis, and a -90 cone at each end.
            innerFaces = new []{new Face(new Plane(startPositions[0], -holeHeightDir)),
                                new Face(new Cone(startPos+slotFullTip, holeDepthDir, radius, -90)), 
                                new Face(new Plane(startPositions[2], holeHeightDir)), 
                                new Face(new Cone(startPos+slotFullHead, holeDepthDir, radius, -90))};
            loopS = new Loop();
            loopE = new Loop();
            // Start loop reversed and in reverse order, end loop forward and in order, side quads
            // built as in the height variant, so each edge is traversed once in each direction.
            for (int i = 0; i<4; i++) {
                loopS.AddCoedge(sfhEdges[3-i], Coedge.Direction.Reversed);
                loopE.AddCoedge(efhEdges[i], Coedge.Direction.Forward);
            }
            for (int i = 0; i<3; i++) {
                Loop innerLoop = innerFaces[i].AddLoop();
                innerLoop.AddCoedge(hEdges[i], Coedge.Direction.Reversed);
                innerLoop.AddCoedge(sfhEdges[i], Coedge.Direction.Forward);
                innerLoop.AddCoedge(hEdges[i+1], Coedge.Direction.Forward);
                innerLoop.AddCoedge(efhEdges[i], Coedge.Direction.Reversed);
            }            
            Loop innerLoop2 = innerFaces[3].AddLoop();
            innerLoop2.AddCoedge(hEdges[3], Coedge.Direction.Reversed);
            innerLoop2.AddCoedge(sfhEdges[3], Coedge.Direction.Forward);
            innerLoop2.AddCoedge(hEdges[0], Coedge.Direction.Forward);
            innerLoop2.AddCoedge(efhEdges[3], Coedge.Direction.Reversed);
        }

        /// <summary>
        /// Same attach-and-copy pattern for straight-walled rectangular holes and slots.
        /// </summary>
        private static bool DrillRectangularHole(BrepSolid brep, Vector3 startPos, Vector3 endPos, 
                                                 double radius, Face startFace, Face endFace, 
                                                 Vector3 vecX, Vector3 vecY, Vector3 slotVector,
                                                 double slotOffset, bool createCopyOfLastHoleDrilled) {
            bool retVal = false;
            if (null!=startFace && null!=endFace) {
                Face[] holeFaces;
                Loop holeLoopS = null, holeLoopE = null;
                CreateRectangularHoleLoopsAndInnerFace(startPos, endPos, radius, startFace, endFace, vecX, vecY, 
                    slotVector, slotOffset, out holeFaces, out holeLoopS, out holeLoopE);
                startFace.AddLoop(holeLoopS);
                endFace.AddLoop(holeLoopE);
                foreach(Face innerFace in holeFaces)
                    brep.AddFace(innerFace);

                retVal = true;

                if (createCopyOfLastHoleDrilled) {
                    mLastHoleDrilled = new BrepSolid();
                    Face[] innerFaceClones;
                    Loop holeLoopSClone, holeLoopEClone;
                    CreateRectangularHoleLoopsAndInnerFace(startPos, endPos, radius, startFace, endFace, vecX, vecY, 
                        slotVector, slotOffset, out innerFaceClones, out holeLoopSClone, out holeLoopEClone );
                    Face startFaceClone = new Face(startFace.Surface.Clone());
                    Face endFaceClone   = new Face(endFace.Surface.Clone());
                    startFaceClone.AddLoop(holeLoopSClone);
                    endFaceClone.AddLoop(holeLoopEClone);

                    foreach(Face innerFaceClone in innerFaceClones)
                        mLastHoleDrilled.AddFace(innerFaceClone);
                    mLastHoleDrilled.AddFace(startFaceClone);
                    mLastHoleDrilled.AddFace(endFaceClone);
                }
            }
            return retVal;
        }

        private static void CreateRectangularHoleLoopsAndInnerFace(Vector3 startPos, Vector3 endPos, 
                                                                   double radius, Face startFace, Face endFace, 
                                                                   Vector3 vecX, Vector3 vecY, Vector3 slotVector, 
                                                                   double slotOffset, 
                                                                   out Face[] innerFaces, out Loop loopS, out Loop loopE) {
            // With a zero slot vector, vecX and vecY are used directly and every half-size equals
            // radius, giving a 2*radius square.
            Vector3 holeLengthDir = vecX, holeHeightDir = vecY;
            double holeBodyRad = radius, holeTipRad = radius;
            double ux = slotVector.X, uy = slotVector.Y;
            double slotLength = slotVector.Length();
            // A nonzero slot vector rotates the frame by its X and Y (Z is ignored) and sets the
            // half-lengths, while radius stays the half-height across.
            if (slotVector.LengthSquared()>0.0) {
                holeLengthDir = ux*vecX+uy*vecY;
                holeHeightDir = -uy*vecX+ux*vecY;
                holeLengthDir.Normalize(); holeHeightDir.Normalize();
                // As in the round slot, slotOffset lengthens one end and shortens the other; at 0
                // the rectangle is centred on the axis.
                holeBodyRad = 0.5*slotLength + slotOffset;
                holeTipRad = 0.5*slotLength - slotOffset;
            }
            Vertex[] sfhVertices = new Vertex[4];
            // Corners run body/+height, tip/+height, tip/-height, body/-height. The two rings
            // below repeat this at the end position.
            Vector3[] startPositions = new [] {
                startPos+holeBodyRad*holeLengthDir+radius*holeHeightDir,
                startPos-holeTipRad*holeLengthDir+radius*holeHeightDir,
                startPos-holeTipRad*holeLengthDir-radius*holeHeightDir,
                startPos+holeBodyRad*holeLengthDir-radius*holeHeightDir
            };
            for (int i=0; i<4; i++)
                sfhVertices[i] = new Vertex(startPositions[i], Tolerance.ModelPositionCoarse);
            Vertex[] efhVertices = new Vertex[4];
            Vector3[] endPoseu = new [] {
                endPos+holeBodyRad*holeLengthDir+radius*holeHeightDir,
                endPos-holeTipRad*holeLengthDir+radius*holeHeightDir,
                endPos-holeTipRad*holeLengthDir-radius*holeHeightDir,
                endPos+holeBodyRad*holeLengthDir-radius*holeHeightDir
            };
            for (int i=0; i<4; i++)
                efhVertices[i] = new Vertex(endPoseu[i], Tolerance.ModelPositionCoarse);
            Edge[] hEdges = new Edge[4];
            for (int i=0; i<4; i++) 
                hEdges[i] = new Edge(sfhVertices[i], efhVertices[i], null);
            Edge[] sfhEdges = new Edge[4];
            // All eight outline edges are straight, so none carries a curve.
            sfhEdges[0] = new Edge(sfhVertices[0], sfhVertices[1], null);
            sfhEdges[1] = new Edge(sfhVertices[1], sfhVertices[2], null);
            sfhEdges[2] = new Edge(sfhVertices[2], sfhVertices[3], null);
            sfhEdges[3] = new Edge(sfhVertices[3], sfhVertices[0], null);
            Edge[] efhEdges = new Edge[4];
            efhEdges[0] = new Edge(efhVertices[0], efhVertices[1], null);
            efhEdges[1] = new Edge(efhVertices[1], efhVertices[2], null);
            efhEdges[2] = new Edge(efhVertices[2], efhVertices[3], null);
            efhEdges[3] = new Edge(efhVertices[3], efhVertices[0], null);
            innerFaces = new Face[4];
            // Each side plane's normal points back toward the axis: -height on the +height side,
            // +length on the tip side, +height on the -height side, and -length on the body side.
            Vector3[] innerFaceNormals = new [] {-holeHeightDir, holeLengthDir, holeHeightDir, -holeLengthDir };
            for (int i=0; i<4; i++) 
                innerFaces[i] = new Face(new Plane(startPositions[i], innerFaceNormals[i]));
            loopS = new Loop();
            loopE = new Loop();
            // Loops follow the same pattern as the slot builders, so every edge is traversed once
            // in each direction.
            for (int i = 0; i<4; i++) {
                loopS.AddCoedge(sfhEdges[3-i], Coedge.Direction.Reversed);
                loopE.AddCoedge(efhEdges[i], Coedge.Direction.Forward);
            }
            for (int i = 0; i<3; i++) {
                Loop innerLoop = innerFaces[i].AddLoop();
                innerLoop.AddCoedge(hEdges[i], Coedge.Direction.Reversed);
                innerLoop.AddCoedge(sfhEdges[i], Coedge.Direction.Forward);
                innerLoop.AddCoedge(hEdges[i+1], Coedge.Direction.Forward);
                innerLoop.AddCoedge(efhEdges[i], Coedge.Direction.Reversed);
            }            
            Loop innerLoop2 = innerFaces[3].AddLoop();
            innerLoop2.AddCoedge(hEdges[3], Coedge.Direction.Reversed);
            innerLoop2.AddCoedge(sfhEdges[3], Coedge.Direction.Forward);
            innerLoop2.AddCoedge(hEdges[0], Coedge.Direction.Forward);
            innerLoop2.AddCoedge(efhEdges[3], Coedge.Direction.Reversed);
        }

        /// <summary>
        /// Attach-and-copy pattern for countersunk and stepped bores. headRadius is the radius at
        /// the entry face, and endRadius is the bore radius down to the exit face.
        /// </summary>
        private static bool DrillCountersunkHole(BrepSolid brep, Vector3 startPos, Vector3 endPos, Vector3 vecHole, double headRadius, double endRadius, double countersunkDepth, bool countersunkBored, Face startFace, Face endFace, Vector3 vecX, bool createCopyOfLastHoleDrilled) {
            bool retVal = false;
            if (null!=startFace && null!=endFace) {
                Face[] holeFaces;
                Loop holeLoopS = null, holeLoopE = null;
                CreateCountersunkHoleLoopsAndInnerFace(startPos, endPos, vecHole, headRadius, endRadius, countersunkDepth, countersunkBored, startFace, endFace, vecX, out holeFaces, out holeLoopS, out holeLoopE);
                startFace.AddLoop(holeLoopS);
                endFace.AddLoop(holeLoopE);
                foreach (Face holeFace in holeFaces)
                    brep.AddFace(holeFace);

                retVal = true;

                if (createCopyOfLastHoleDrilled) {
                    mLastHoleDrilled = new BrepSolid();
                    Face[] holeFaceClones;
                    Loop holeLoopSClone, holeLoopEClone;
                    CreateCountersunkHoleLoopsAndInnerFace(startPos, endPos, vecHole, headRadius, endRadius, countersunkDepth, countersunkBored, startFace, endFace, vecX, out holeFaceClones, out holeLoopSClone, out holeLoopEClone);
                    Face startFaceClone = new Face(startFace.Surface.Clone());
                    Face endFaceClone   = new Face(  endFace.Surface.Clone());
                    startFaceClone.AddLoop(holeLoopSClone);
                    endFaceClone.AddLoop(holeLoopEClone);

                    foreach (Face holeFaceClone in holeFaceClones)
                        mLastHoleDrilled.AddFace(holeFaceClone);
                    mLastHoleDrilled.AddFace(startFaceClone);
                    mLastHoleDrilled.AddFace(endFaceClone);
                }
            }
            return retVal;
        }

        /// <summary>
        /// Builds the profile from circles stacked along vecHole, each a closed arc edge with one
        /// seam vertex at its radius along vecX. The first circle lies on the entry face and the
        /// last on the exit face.
        /// </summary>
        private static void CreateCountersunkHoleLoopsAndInnerFace(Vector3 startPos, Vector3 endPos, Vector3 vecHole, double headRadius, double endRadius, double countersunkDepth, bool countersunkBored, Face startFace, Face endFace, Vector3 vecX, out Face[] innerFaces, out Loop loopS, out Loop loopE) {
            // Figure out slant angle from countersunk depth
            double slantAngle = Math.Atan2(countersunkDepth, headRadius-endRadius)*(180.0/Math.PI);

            // Form bounding edges of holed face
            Vector3 endPosOfRadialInc = startPos+countersunkDepth*vecHole;
            // Without the bored flag, the head tapers from headRadius to endRadius over
            // countersunkDepth. With it, the head is a straight wall of headRadius that ends in a
            // flat step.
            if (!countersunkBored) {
                // Countersunk profile (unbored)
                Vertex[] hVertices = new Vertex[3];
                // Three circles: the head on the entry face, the bottom of the taper at
                // countersunkDepth from startPos, and the bore exit at endPos.
                hVertices[0] = new Vertex(startPos+headRadius*vecX, Tolerance.ModelPosition);
                hVertices[1] = new Vertex(endPosOfRadialInc+endRadius*vecX, Tolerance.ModelPosition);
                hVertices[2] = new Vertex(endPos+endRadius*vecX, Tolerance.ModelPosition);

                Edge[] radialHoleEdges = new Edge[3];
                radialHoleEdges[0] = new Edge(hVertices[0], hVertices[0], new Arc(startPos, -vecHole, headRadius));
                radialHoleEdges[1] = new Edge(hVertices[1], hVertices[1], new Arc(endPosOfRadialInc, vecHole, endRadius));
                radialHoleEdges[2] = new Edge(hVertices[2], hVertices[2], new Arc(endPos, vecHole, endRadius));

                loopS = new Loop();
                loopE = new Loop();

                // Only the head and exit circles become hole loops in the end faces; the middle
                // circle is internal, shared by the taper and the bore wall.
                loopS.AddCoedge(radialHoleEdges[0], Coedge.Direction.Reversed);
                loopE.AddCoedge(radialHoleEdges[2], Coedge.Direction.Reversed);

                innerFaces = new Face[2];
                // The taper cone uses the negated slant computed above. headRadius 5, endRadius 3
                // and depth 2 give atan2(2, 2) = 45 degrees, passed as -45; equal radii would give
                // 90, the value the straight walls use.
                innerFaces[0] = new Face(new Cone(startPos, vecHole, headRadius, -slantAngle));
                Loop inner1loop1 = innerFaces[0].AddLoop();
                Loop inner1loop2 = innerFaces[0].AddLoop();
                inner1loop1.AddCoedge(radialHoleEdges[0], Coedge.Direction.Forward);
                inner1loop2.AddCoedge(radialHoleEdges[1], Coedge.Direction.Forward);

                // The straight bore wall runs between the middle and exit circles, built at endPos
                // along vecHole.
                innerFaces[1] = new Face(new Cone(endPos, vecHole, endRadius, -90)); 
                Loop inner2loop1 = innerFaces[1].AddLoop();
                Loop inner2loop2 = innerFaces[1].AddLoop();
                inner2loop1.AddCoedge(radialHoleEdges[1], Coedge.Direction.Reversed);
                inner2loop2.AddCoedge(radialHoleEdges[2], Coedge.Direction.Reversed);
            }
            else {
                // Countersunk profile (+bored)
                // 4 vertices and bounding edges instead of 3 for the unbored variant
                Vertex[] hVertices = new Vertex[4];
                // Four circles: head radius at the entry and at the step depth, bore radius at the
                // step depth, and the exit.
                hVertices[0] = new Vertex(startPos+headRadius*vecX, Tolerance.ModelPosition);
                hVertices[1] = new Vertex(endPosOfRadialInc+headRadius*vecX, Tolerance.ModelPosition);
                hVertices[2] = new Vertex(endPosOfRadialInc+endRadius*vecX, Tolerance.ModelPosition);
                hVertices[3] = new Vertex(endPos+endRadius*vecX, Tolerance.ModelPosition);

                Edge[] radialHoleEdges = new Edge[4];
                radialHoleEdges[0] = new Edge(hVertices[0], hVertices[0], new Arc(startPos, -vecHole, headRadius));
                radialHoleEdges[1] = new Edge(hVertices[1], hVertices[1], new Arc(endPosOfRadialInc, vecHole, headRadius));
                radialHoleEdges[2] = new Edge(hVertices[2], hVertices[2], new Arc(endPosOfRadialInc, vecHole, endRadius));
                radialHoleEdges[3] = new Edge(hVertices[3], hVertices[3], new Arc(endPos, vecHole, endRadius));

                loopS = new Loop();
                loopE = new Loop();

                loopS.AddCoedge(radialHoleEdges[0], Coedge.Direction.Reversed);
                loopE.AddCoedge(radialHoleEdges[3], Coedge.Direction.Reversed);

                innerFaces = new Face[3];
                // Wall of headRadius from the entry face down to the step.
                innerFaces[0] = new Face(new Cone(startPos, vecHole, headRadius, -90));
                Loop inner1loop1 = innerFaces[0].AddLoop();
                Loop inner1loop2 = innerFaces[0].AddLoop();
                inner1loop1.AddCoedge(radialHoleEdges[0], Coedge.Direction.Forward);
                inner1loop2.AddCoedge(radialHoleEdges[1], Coedge.Direction.Forward);

                // Flat ring at the step depth with normal -vecHole, between the bottom circle of
                // the head wall and the top circle of the bore.
                innerFaces[1] = new Face(new Plane(endPosOfRadialInc, -vecHole));
                Loop inner1_5loop1 = innerFaces[1].AddLoop();
                Loop inner1_5loop2 = innerFaces[1].AddLoop();
                inner1_5loop1.AddCoedge(radialHoleEdges[1], Coedge.Direction.Reversed);
                inner1_5loop2.AddCoedge(radialHoleEdges[2], Coedge.Direction.Forward);

                // ... and this is the end of the counter sunk hole.
                innerFaces[2] = new Face(new Cone(endPos, vecHole, endRadius, -90)); 
                // Bore wall of endRadius from the step to the exit face.
                Loop inner2loop1 = innerFaces[2].AddLoop();
                Loop inner2loop2 = innerFaces[2].AddLoop();
                inner2loop1.AddCoedge(radialHoleEdges[2], Coedge.Direction.Reversed);
                inner2loop2.AddCoedge(radialHoleEdges[3], Coedge.Direction.Reversed);
            }
        }
    }
}
