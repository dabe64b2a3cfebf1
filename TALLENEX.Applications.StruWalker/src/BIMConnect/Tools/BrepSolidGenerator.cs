/*
 * Builds boundary-representation solids for steel connection parts: bolt and anchor assemblies,
 * plates, stiffeners and haunches, plus helpers that copy a solid over a grid. Each builder makes
 * a planar face, extrudes or sweeps it, moves the pieces into place along Z and combines them with
 * BrepSolidOperations.MergeBrepSolids. Any exception is caught, its message goes to Trace and the
 * out solid is set to null, so callers check only the bool result. The assembly methods reuse the
 * single-profile methods, and the only shared state is the static GapDistance.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;

namespace BIMConnect.Tools
{
    public static class BrepSolidGenerator
    {
        /// <summary>
        /// Subtracted from a hole radius to size a rod slightly smaller than its hole, e.g. holerad
        /// 10 gives a rod radius of 9.999. It is a mutable static, so changing it affects every
        /// later call from any thread.
        /// </summary>
        internal static double GapDistance = 0.001;
        /// <summary>
        /// Upper, Middle and Lower choose how far CreateTransverseStiffener shifts its solid along
        /// Z. UpToLo and LoToUp first trigger a slope recalculation there and are then treated as
        /// Upper and Lower.
        /// </summary>
        public enum TransverseOffsetLine { Upper = 0, Lower = 1, Middle = 2, UpToLo = 3, LoToUp = 4 }
        #region BOLTS

        /// <summary>
        /// Extrudes an arc-shaped face from FaceGenerator.MakeArcFace. Returns false with a null
        /// solid when the face cannot be built or an exception occurs.
        /// </summary>
        internal static bool CreateArcSolid(double radius, double sa, double ea, double length, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = FaceGenerator.MakeArcFace(radius, sa, ea, out f);

                if (!ok)
                {
                    return false;
                }

                // The sign of length is dropped and the distance is always passed as negative, so
                // -40 and 40 give the same solid.
                var len = Math.Abs(length);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Extrudes a hexagonal face, used as a bolt head or a plain nut, by the absolute length
        /// taken as a negative distance.
        /// </summary>
        internal static bool CreateHexagonSolid(double radius, double length, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = FaceGenerator.MakeHexagonFace(radius, out f);

                if (!ok)
                {
                    return false;
                }

                var len = Math.Abs(length);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Extrudes a circular face into a rod. The rod, head and nut builders below call this for
        /// the shank.
        /// </summary>
        internal static bool CreateCircleSolid(double radius, double length, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(radius, out f);

                if (!ok)
                {
                    return false;
                }

                var len = Math.Abs(length);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a nut as a hexagonal face with an inner circular loop, extruded by the absolute
        /// length.
        /// </summary>
        internal static bool CreateNutSolid(double radius, double length, double holerad, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = FaceGenerator.MakeHexagonFace(radius, out f);

                if (!ok)
                {
                    return false;
                }

                TALLENEX.Shared.Geometry.SolidModel.Loop hole;

                // When no hole loop can be made, the nut is still produced, as a solid hexagon
                // with no hole.
                var hasHole = FaceGenerator.GenerateHoleLoopCircle(holerad, out hole);

                if (hasHole)
                {
                    f.AddLoop(hole);
                }

                var len = Math.Abs(length);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Sweeps a circular cross-section of the given radius along a two-segment path in the YZ
        /// plane: an arc of radius radius + hookrad around the X axis, then a straight leg along Y.
        /// </summary>
        internal static bool CreateHookShapeLSolid(double radius, double hooklength, double hookrad, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                var coedges = new List<Coedge>();

                // Bend radius measured to the bar's centreline, e.g. radius 10 and hookrad 30 give
                // 40.
                var holerad = radius + hookrad;

                var toRad = Math.PI / 180d;

                // With -90° the start point is (0, -holerad, 0), since sin is -1 and cos is 0.
                // With -180° the end point is (0, 0, -holerad), since sin is 0 and cos is -1.
                var holestart = toRad * -(90d);
                var hookend = toRad * -(180d);

                var v0 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(0, holerad * Math.Sin(holestart), holerad * Math.Cos(holestart)));
                var v1 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(0, holerad * Math.Sin(hookend), holerad * Math.Cos(hookend)));
                // The straight leg starts at the arc's end and runs along +Y for hooklength -
                // radius. With hooklength 100, radius 10 and holerad 40 it ends at (0, 90, -40).
                var v2 = new TALLENEX.Shared.Geometry.SolidModel.Vertex(new TALLENEX.Shared.Geometry.Vector3(v1.Position.X, v1.Position.Y + hooklength - radius, v1.Position.Z));

                // Centred at the origin with its axis along X, so both vertices above lie on this
                // circle.
                var a1 = new TALLENEX.Shared.Geometry.SolidModel.Arc(Vector3.Zero, Vector3.XAxis, holerad);
                var e1 = new TALLENEX.Shared.Geometry.SolidModel.Edge(v0, v1, a1);
                // The coedges are created without an owning loop. They only give the sweep an
                // ordered path.
                var c0 = new Coedge(null, e1, Coedge.Direction.Forward);
                coedges.Add(c0);

                var e2 = new TALLENEX.Shared.Geometry.SolidModel.Edge(v1, v2);
                var c1 = new Coedge(null, e2, Coedge.Direction.Forward);
                coedges.Add(c1);

                Face f = null;
                var ok = TALLENEX.Shared.Geometry.SolidModel.Construct.MakeCircleFace(radius, out f);

                // The result depends only on whether the sweep produced a solid; the circle face
                // flag is not checked.
                TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepAlongPaths(f, coedges, out solid);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a hooked anchor rod from a nut at the top, a straight shank and a bent hook at
        /// the bottom. All three parts must succeed before any of them is moved and merged.
        /// </summary>
        public static bool CreateHookedRod(double headrad, double headlen, double holerad, double projection, double length, double hooklen, double hookradius, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid0, solid1;
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid2 = null;
                // Shank and hook radius, just under the hole radius by GapDistance.
                var gap = holerad - GapDistance;
                // Shank length spans from its top at projection + headlen down to -length. With
                // projection 50, headlen 20 and length 300 it is 370, reaching from z 70 to z
                // -300.
                var ziron = projection + headlen + length;

                var ok1 = CreateNutSolid(headrad, headlen, holerad, out solid0);
                var ok2 = CreateCircleSolid(gap, ziron, out solid1);
                // The hook's straight leg is shortened by half the bar radius and clamped at zero,
                // so a hooklen shorter than gap / 2 gives a leg length of 0 before the radius is
                // taken off inside the hook builder.
                var ok3 = CreateHookShapeLSolid(gap, Math.Max(0, hooklen - gap / 2d), hookradius, out solid2);

                if (!ok1 || !ok2 || !ok3)
                {
                    return false;
                }

                //translation
                {
                    // Each part was built at z = 0. These shifts put the nut at headlen, the shank
                    // top at projection + headlen and the hook start at -length, matching the
                    // shank's bottom.
                    var disp = new Vector3(0, 0, headlen);
                    solid0.Transform(Matrix4.TranslationMatrix(disp));

                    var disp1 = new Vector3(0, 0, projection + headlen);
                    solid1.Transform(Matrix4.TranslationMatrix(disp1));

                    var disp2 = new Vector3(0, 0, -length);
                    solid2.Transform(Matrix4.TranslationMatrix(disp2));
                }

                // All three parts end up in one returned solid.
                solid = BrepSolidOperations.MergeBrepSolids(solid0, solid1, solid2);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds an anchor rod with a nut at the top, a shank, and a square washer plate and plain
        /// hexagon at the bottom. Any of the four builders failing returns false before anything is
        /// moved.
        /// </summary>
        public static bool CreateRodWithEmbeddedWashers(double headrad, double headlen, double holerad, double projection, double length, double washerdim, double washerthick,
                out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            solid = null;

            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid0 = null;
                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid2, solid1, solid3;

                var gap = holerad - GapDistance;
                // Same shank length rule as the hooked rod: top at projection + headlen, bottom at
                // -length.
                var ziron = projection + headlen + length;

                var ok1 = CreateHexagonSolid(headrad, headlen, out solid2);
                var ok2 = CreateNutSolid(headrad, headlen, holerad, out solid0);
                var ok3 = CreateCircleSolid(gap, ziron, out solid1);
                // The washer is a washerdim by washerdim plate, washerthick thick.
                var ok4 = CreatePlate(washerdim, washerdim, washerthick, out solid3);

                if (!ok1 || !ok2 || !ok3 || !ok4)
                {
                    return false;
                }

                //translation
                {
                    var disp = new Vector3(0, 0, headlen);
                    solid0.Transform(Matrix4.TranslationMatrix(disp));

                    var disp1 = new Vector3(0, 0, projection + headlen);
                    solid1.Transform(Matrix4.TranslationMatrix(disp1));

                    // The washer's placement is washerthick above the bottom hexagon's placement
                    // at -length. With length 300 and washerthick 12 the washer is placed at -288
                    // and the hexagon at -300.
                    var disp3 = new Vector3(0, 0, -length + washerthick);
                    solid3.Transform(Matrix4.TranslationMatrix(disp3));

                    var disp2 = new Vector3(0, 0, -length);
                    solid2.Transform(Matrix4.TranslationMatrix(disp2));
                }

                solid = BrepSolidOperations.MergeBrepSolids(solid0, solid1, solid2, solid3);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a head-and-shank bolt: a hexagon head raised to headlen and a shank that is not
        /// translated.
        /// </summary>
        public static bool CreateHDBolt(double headrad, double headlen, double holerad, double holelen, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid0, solid1;

                var gap = holerad - GapDistance;
                // The shank is made a fixed 100 longer than holelen, in the model's length units.
                var ziron = holelen + 100;

                var ok1 = CreateHexagonSolid(headrad, headlen, out solid0);
                var ok2 = CreateCircleSolid(gap, ziron, out solid1);

                if (!ok1 || !ok2)
                {
                    return false;
                }

                //translation
                var disp = new Vector3(0, 0, headlen);
                solid0.Transform(Matrix4.TranslationMatrix(disp));

                solid = BrepSolidOperations.MergeBrepSolids(solid0, solid1);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a through bolt: a hexagon head above z = 0, a shank, and a nut with a hole placed
        /// at -holelen.
        /// </summary>
        public static bool CreateBolt(double headrad, double headlen, double holerad, double holelen, double nutrad, double nutlen, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid0, solid1, solid2;

                // The shank radius is holerad itself; GapDistance is not subtracted here.
                var gap = holerad;
                // Room for a nut length at each end: holelen 40 and nutlen 16 give a shank of 72.
                var ziron = holelen + 2 * nutlen;

                var ok1 = CreateHexagonSolid(headrad, headlen, out solid0);
                var ok2 = CreateCircleSolid(gap, ziron, out solid1);
                var ok3 = CreateNutSolid(nutrad, nutlen, holerad, out solid2);

                if (!ok1 || !ok2 || !ok3)
                {
                    return false;
                }

                //translation
                {
                    var disp = new Vector3(0, 0, headlen);
                    solid0.Transform(Matrix4.TranslationMatrix(disp));

                    // The head is raised by its own length and the nut is lowered by holelen, so
                    // the hole length separates them.
                    var disp2 = new Vector3(0, 0, -holelen);
                    solid2.Transform(Matrix4.TranslationMatrix(disp2));
                }

                solid = BrepSolidOperations.MergeBrepSolids(solid0, solid1, solid2);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }
        #endregion

        #region PLATES
        /// <summary>
        /// Extrudes a rectangle by the absolute len. The rectangle helper receives xdim before
        /// ydim, the reverse of this method's parameter order.
        /// </summary>
        public static bool CreatePlate(double ydim, double xdim, double len, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleFace(xdim, ydim, out f);

                if (!ok)
                {
                    return false;
                }

                var len1 = Math.Abs(len);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len1);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Same rectangular plate with one circular hole loop added. If the loop cannot be made, a
        /// plate without a hole is returned.
        /// </summary>
        public static bool CreatePlateHollow(double ydim, double xdim, double len, double holerad,  out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = TALLENEX.Shared.Geometry.SolidModel.Construct.MakeRectangleFace(xdim, ydim, out f);

                if (!ok)
                {
                    return false;
                }

                TALLENEX.Shared.Geometry.SolidModel.Loop hole;

                var hasHole = FaceGenerator.GenerateHoleLoopCircle(holerad, out hole);

                if (hasHole)
                {
                    f.AddLoop(hole);
                }

                var len1 = Math.Abs(len);

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -len1);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a plate whose edges in the XZ plane may slope. The top edge runs through the
        /// higher of each pair of z values and the bottom edge through the lower.
        /// </summary>
        public static bool CreateDoublePlateSolid(double zleft1, double zright1, double zleft2, double zright2, double width, double thickness, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                // Example: zleft 0 and -200, zright 50 and -150 give a top edge from (0, 0) to
                // (width, 50) and a bottom edge from (0, -200) to (width, -150). The order within
                // each pair does not matter.
                var tzleft = Math.Max(zleft1, zleft2);
                var tzright = Math.Max(zright1, zright2);
                var bzleft = Math.Min(zleft1, zleft2);
                var bzright = Math.Min(zright1, zright2);

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = FaceGenerator.MakePolygonFace(new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(0, 0, tzleft), new TALLENEX.Shared.Geometry.Vector3(width, 0, tzright), new TALLENEX.Shared.Geometry.Vector3(width, 0, bzright), new TALLENEX.Shared.Geometry.Vector3(0, 0, bzleft) }, out f);

                if (!ok)
                {
                    return false;
                }

                // The quadrilateral lies in the XZ plane, so it is swept along +Y by thickness
                // rather than extruded along Z.
                ok = TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(f, new TALLENEX.Shared.Geometry.Vector3(0, thickness, 0), out solid);

                if (!ok)
                {
                    return false;
                }

                // Moves the solid down by the top-left height, so the top-left corner sits at z =
                // 0. In the example above the shift is 0.
                solid.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, 0, -tzleft)));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a trapezoid of width by thickness in the XY plane, its edge at +thickness/2
        /// narrowed by rad_cut on each side. It is extruded by the plate's total depth. Unlike the
        /// previous method, sloped edges are levelled first.
        /// </summary>
        public static bool CreateDoublePlateWithRadCutSolid(double zleft1, double zright1, double zleft2, double zright2, double width, double thickness, double rad_cut, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                var tzleft = Math.Max(zleft1, zleft2);
                var tzright = Math.Max(zright1, zright2);
                var bzleft = Math.Min(zleft1, zleft2);
                var bzright = Math.Min(zright1, zright2);

                // The top and bottom are each collapsed to their higher value. Continuing the
                // example above, the top becomes 50 and the bottom -150, so the extrusion depth is
                // 200.
                tzleft = Math.Max(tzleft, tzright);
                tzright = tzleft;
                bzleft = Math.Max(bzleft, bzright);
                bzright = bzleft;

                // A negative rad_cut is treated as zero. With width 100 and rad_cut 15 the narrow
                // edge spans ±35 and the wide edge ±50.
                var dx = width / 2 - Math.Max(rad_cut, 0);
                var dxb = width / 2;
                var dy = thickness / 2;

                TALLENEX.Shared.Geometry.SolidModel.Face f;
                var ok = FaceGenerator.MakePolygonFace(new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(dx, dy, 0), new TALLENEX.Shared.Geometry.Vector3(-dx, dy, 0), new TALLENEX.Shared.Geometry.Vector3(-dxb, -dy, 0), new TALLENEX.Shared.Geometry.Vector3(dxb, -dy, 0) }, out f);

                if (!ok)
                {
                    return false;
                }

                // Only the difference of the two levels is used. The absolute heights do not move
                // the solid.
                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -Math.Abs(tzleft - bzleft));
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a five-sided stiffener plate. It is a width by height rectangle with its top
        /// corner on the +X side cut off by a straight line from (width, ch) to (cw, height).
        /// </summary>
        public static bool CreateEndPlateStiffener(double height, double width, double thickness, double ch, double cw, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                var x = 0.0;
                var y = 0.0;
                var z = thickness / 2;
                TALLENEX.Shared.Geometry.SolidModel.Face f;
                // The face sits at z = thickness/2 and is extruded by -thickness, so with
                // extrusion along Z the plate straddles z = 0.
                var ok = FaceGenerator.MakePolygonFace(new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(x, y, z), new TALLENEX.Shared.Geometry.Vector3(x + width, y, z), new TALLENEX.Shared.Geometry.Vector3(x + width, y + ch, z), new TALLENEX.Shared.Geometry.Vector3(x + cw, y + height, z), new TALLENEX.Shared.Geometry.Vector3(x, y + height, z) }, out f);

                if (!ok)
                {
                    return false;
                }

                solid = BrepSolidOperations.ConvertExtrudedAreaSolid(f, -thickness);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }
        #endregion

        #region STIFFENERS
        /// <summary>
        /// Builds a pair of mirrored stiffener plates on either side of a central gap. They are
        /// tilted about Y by the slope between the left and right Z offsets, with optional corner
        /// clips, then shifted along Z by the offset line.
        /// </summary>
        public static bool CreateTransverseStiffener(double length_hor, double width, double thickness, double cll, double clr, double zoffsetl, double zoffsetr, double gap, TransverseOffsetLine orient, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                var zheavyad = zoffsetl;
                var zweb = zoffsetr;
                // For UpToLo and LoToUp the end offsets are pushed apart or together by alength /
                // 2 each. alength is the positive root of a x² + b x + c = 0, chosen so the
                // plate's thickness measured along Z matches the offset change.
                if (orient == TransverseOffsetLine.UpToLo || orient == TransverseOffsetLine.LoToUp)
                {
                    var dir = orient == TransverseOffsetLine.UpToLo ? 1 : -1;

                    var tbass = Math.Abs(zoffsetl - zoffsetr);

                    // Example: length_hor 100, thickness 10, equal offsets (tbass 0) give a = 99,
                    // b = 0, c = -10000, discriminant 3,960,000 and roots ±10.05.
                    var a = length_hor * length_hor / (thickness * thickness) - 1;
                    var b = 2 * tbass;
                    var c = -length_hor * length_hor - tbass * tbass;

                    var discriminant = b * b - 4 * a * c;
                    // A negative discriminant, or a = 0 (length_hor equal to thickness), has no
                    // usable root and returns false.
                    if (!(discriminant >= 0 && a != 0))
                    {
                        return false;
                    }

                    var bx1 = (-b - Math.Sqrt(discriminant)) / (2 * a);
                    var bx2 = (-b + Math.Sqrt(discriminant)) / (2 * a);

                    var alength = Math.Max(bx1, bx2);

                    // Continuing with UpToLo and both offsets 0: the ends become -5.03 and +5.03.
                    // The tilt then gives a vertical thickness of 10 / cos(β) = 10.05, equal to
                    // alength.
                    zheavyad = zoffsetl - dir * alength / 2;
                    zweb = zoffsetr + dir * alength / 2;

                    // After the slope is set, these two modes fall through to the plain Upper or
                    // Lower placement below.
                    orient = orient == TransverseOffsetLine.UpToLo ? TransverseOffsetLine.Upper : TransverseOffsetLine.Lower;
                }

                // Tilt angle from the end height difference. A 20 rise over 100 gives β = 0.197
                // rad, so the sloped length is 101.98. Thickness and clip sizes are scaled by the
                // same 1 / cos β.
                var beta = Math.Atan((zheavyad - zweb) / length_hor);
                var length_horp = length_hor / Math.Cos(beta);
                var thicknessp = thickness / Math.Cos(beta);

                var cllp = cll / Math.Cos(beta);
                var clrp = clr / Math.Cos(beta);
                
                var x = 0.0;
                var dy = 0.0;
                var z = 0.0;

                TALLENEX.Shared.Geometry.Vector3[] pts = null;
                // The profile lies in the XY plane at z = 0, running from y = -gap/2 down to
                // -gap/2 - width. A positive cll or clr cuts the corner on that end's gap side
                // with equal legs, so the polygon has four, five or six vertices.
                if (cll > 0 && clr > 0)
                {
                    dy = -gap / 2;
                    pts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(x, dy - cllp, z), new TALLENEX.Shared.Geometry.Vector3(x, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - clrp, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp - clrp, dy, z), new TALLENEX.Shared.Geometry.Vector3(x + cllp, dy, z) };
                }
                else if (cll > 0)
                {
                    dy = -gap / 2;
                    pts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(x, dy - cllp, z), new TALLENEX.Shared.Geometry.Vector3(x, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy, z), new TALLENEX.Shared.Geometry.Vector3(x + cllp, dy, z) };
                }
                else if (clr > 0)
                {
                    dy = -gap / 2;
                    pts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(x, dy, z), new TALLENEX.Shared.Geometry.Vector3(x, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - clrp, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp - clrp, dy, z) };
                }
                else
                {
                    dy = -gap / 2;
                    pts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(x, dy, z), new TALLENEX.Shared.Geometry.Vector3(x, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy - width, z), new TALLENEX.Shared.Geometry.Vector3(x + length_horp, dy, z)};
                }

                TALLENEX.Shared.Geometry.SolidModel.Face f1;
                var ok = FaceGenerator.MakePolygonFace(pts, out f1);

                if (!ok)
                {
                    return false;
                }

                // The clone gets a half turn about X on top of the same tilt, which puts the twin
                // plate on the opposite side of the gap.
                var f2 = f1.Clone();
                f1.Transform(Matrix4.RotationMatrix(Matrix3.YRotation(beta)));
                f2.Transform(Matrix4.RotationMatrix(Matrix3.YRotation(beta)) * Matrix4.RotationMatrix(Matrix3.XRotation(Math.PI)));

                TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid1, solid2;

                // Each tilted face is swept straight down Z by the vertical thickness, not along
                // its own normal.
                ok = TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(f1, new TALLENEX.Shared.Geometry.Vector3(0, 0, -thicknessp), out solid1);

                if (!ok)
                {
                    return false;
                }

                ok = TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(f2, new TALLENEX.Shared.Geometry.Vector3(0, 0, -thicknessp), out solid2);

                if (!ok)
                {
                    return false;
                }

                solid = BrepSolidOperations.MergeBrepSolids(solid1, solid2);

                // Upper leaves the solid as swept. Middle raises it by half the vertical thickness
                // and Lower by the whole of it.
                switch (orient)
                {
                    case TransverseOffsetLine.Middle:
                        solid.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, 0, thicknessp / 2)));
                        break;

                    case TransverseOffsetLine.Lower:
                        solid.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, 0, thicknessp)));
                        break;
                }
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }

        /// <summary>
        /// Builds a haunch from two prisms drawn in the XY plane: a triangular web and a
        /// quadrilateral flange strip along its sloped edge. The web is extruded by webThickness
        /// and the flange by width.
        /// </summary>
        public static bool CreateHaunch(double depth, double width, double flangeThickness, double webThickness, double hlength, double beamangle, out TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid)
        {
            try
            {
                solid = null;

                // The haunch's far end lies at (xl, zl) along the beam direction. zl is used as
                // the Y coordinate of the profile points.
                var xl = Math.Abs(hlength * Math.Cos(beamangle));
                var zl = hlength * Math.Sin(beamangle);
                var zlength = depth + zl;
                var sb = xl > 0 ? Math.Atan(zlength / xl) : 0;
                var flangelength = xl /  Math.Cos(sb);

                // Example: depth 300 and hlength 600 give cosangle 0.5 and a haunch angle of π/3.
                var cosangle = depth / hlength;
                var haunch_angle = Math.Acos(cosangle);

                // With beamangle 0 this is cos(π/6) ≈ 0.866, so a flange thickness of 15 becomes
                // 17.32 on the vertical edge. A cosine of zero or less keeps the raw thickness.
                var cs1 = Math.Cos(Math.PI / 2 + beamangle - haunch_angle);
                var flangeThickness1 = cs1 > 0 ? flangeThickness / cs1 : flangeThickness;

                // Flange thickness projected along hlength: 15 / 0.5 = 30 in the example. The
                // inner corner of the web then lies at hlength - 30 = 570 along the beam.
                var flangeThickness2 = cosangle > 0 ? flangeThickness / cosangle : flangeThickness;

                var zc1 = (hlength - flangeThickness2)  * Math.Sin(beamangle);
                var xc1 = Math.Abs((hlength - flangeThickness2) * Math.Cos(beamangle));

                // Example profiles: web triangle (0,0), (0,-282.68), (570,0); flange strip
                // (0,-282.68), (0,-300), (600,0), (570,0). The two profiles share the edge from
                // (0,-282.68) to (570,0).
                var tpts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(0, 0, 0), new TALLENEX.Shared.Geometry.Vector3(0, -depth + flangeThickness1, 0), new TALLENEX.Shared.Geometry.Vector3(xc1, zc1, 0) };
                var wpts = new TALLENEX.Shared.Geometry.Vector3[] { new TALLENEX.Shared.Geometry.Vector3(0, -depth + flangeThickness1, 0), new TALLENEX.Shared.Geometry.Vector3(0, -depth, 0), new TALLENEX.Shared.Geometry.Vector3(xl, zl, 0), new TALLENEX.Shared.Geometry.Vector3(xc1, zc1, 0) };

                TALLENEX.Shared.Geometry.SolidModel.Face tface, wface;
                var ok = FaceGenerator.MakePolygonFace(tpts, out tface);
                var ok1 = FaceGenerator.MakePolygonFace(wpts, out wface);

                if (!ok || !ok1)
                {
                    return false;
                }

                var wsolid = BrepSolidOperations.ConvertExtrudedAreaSolid(tface, -webThickness);
                var tsolid = BrepSolidOperations.ConvertExtrudedAreaSolid(wface, -width);

                // Each prism is moved by half its own extrusion depth, so the web and flange share
                // one mid-plane.
                wsolid.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, 0, webThickness/2)));
                tsolid.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, 0, width/2)));

                solid = BrepSolidOperations.MergeBrepSolids(wsolid, tsolid);
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                solid = null;
            }

            return solid != null;
        }
        #endregion

        /// <summary>
        /// Copies every lump of the solid onto a numberInX by numberInY grid and centres the grid
        /// on the origin. The input solid is only cloned, not changed.
        /// </summary>
        public static TALLENEX.Shared.Geometry.SolidModel.BrepSolid ReplicateSolid(TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid, int numberInX, int numberInY, double pitchInX, double pitchInY)
        {
            try
            {
                var sol = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid();

                int i, j;

                var lumps = new List<TALLENEX.Shared.Geometry.SolidModel.Lump>();
                var cs = new CoordinateSystem();
                for (i = 0; i < numberInX; i++)
                {
                    for (j = 0; j < numberInY; j++)
                    {
                        // One CoordinateSystem is reused; only its origin changes per cell, at
                        // (i·pitchInX, j·pitchInY, 0).
                        cs.Origin = new TALLENEX.Shared.Geometry.Vector3(i * pitchInX, j * pitchInY, 0);
                        foreach (var lump in solid.LumpList)
                        {
                            var l = lump.Clone();

                            // Copies in even rows, the first row included, are turned half a turn
                            // about Z in their local frame before being placed.
                            if (j % 2 == 0)
                            {
                                l.Transform(Matrix4.RotationMatrix(Matrix3.ZRotation(Math.PI)));
                            }
                            l.TransformLocalToGlobal(cs);
                            lumps.Add(l);
                        }
                    }
                }

                foreach (var lump in lumps)
                {
                    sol.AddLump(lump);
                }

                // Centres the grid: 3 columns at pitch 100 sit at 0, 100 and 200, then shift by
                // -100 to -100, 0 and 100. A count of zero adds no lumps.
                var len1 = 0.5 * (numberInY - 1) * pitchInY;
                var len2 = 0.5 * (numberInX - 1) * pitchInX;

                sol.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(-len2, -len1, 0)));

                return sol;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Places copies at cumulative offsets. n pitches give n + 1 positions; X grows positive
        /// and rows step toward -Y. The grid is then centred.
        /// </summary>
        public static TALLENEX.Shared.Geometry.SolidModel.BrepSolid ReplicateSolid(TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid, IList<double> pitchInX, IList<double> pitchInY)
        {
            try
            {
                var sol = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid();

                var lenx = 0.0;
                var leny = 0.0;

                var lumps = new List<TALLENEX.Shared.Geometry.SolidModel.Lump>();
                var cs = new CoordinateSystem();
                // Example: pitchInX [100, 150] gives x 0, 100 and 250, and pitchInY [80] gives y 0
                // and -80. Empty lists give one copy at the origin.
                for (int i = 0; i < pitchInX.Count + 1; i++)
                {
                    lenx += (i > 0) ? pitchInX[i - 1] : 0;
                    // The Y running total restarts for each column. After the loops it holds the
                    // full sum of pitchInY, which the centring below uses.
                    leny = 0.0; 

                    for (int j = 0; j < pitchInY.Count + 1; j++)
                    {
                        leny += (j > 0) ? pitchInY[j - 1] : 0;

                        cs.Origin = new TALLENEX.Shared.Geometry.Vector3(lenx, -leny, 0);
                        
                        foreach (var lump in solid.LumpList)
                        {
                            var l = lump.Clone();

                            l.TransformLocalToGlobal(cs);
                            lumps.Add(l);
                        }
                    }
                }

                foreach (var lump in lumps)
                {
                    sol.AddLump(lump);
                }

                // Half the totals: in the example the grid shifts by -125 in X and +40 in Y,
                // giving x -125, -25, 125 and y 40, -40.
                var len1 = 0.5 * (leny);
                var len2 = 0.5 * (lenx);

                sol.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(-len2, len1, 0)));

                return sol;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }

        /// <summary>
        /// Like the list overload, but each row j uses the solid stored under key j. Rows without a
        /// key stay empty yet still advance the Y offset.
        /// </summary>
        public static TALLENEX.Shared.Geometry.SolidModel.BrepSolid ReplicateSolidEx(Dictionary<int, TALLENEX.Shared.Geometry.SolidModel.BrepSolid> solidsInY, IList<double> pitchInX, IList<double> pitchInY)
        {
            try
            {
                var sol = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid();

                var lenx = 0.0;
                var leny = 0.0;

                var lumps = new List<TALLENEX.Shared.Geometry.SolidModel.Lump>();
                var cs = new CoordinateSystem();
                for (int i = 0; i < pitchInX.Count + 1; i++)
                {
                    lenx += (i > 0) ? pitchInX[i - 1] : 0;
                    leny = 0.0;

                    for (int j = 0; j < pitchInY.Count + 1; j++)
                    {
                        leny += (j > 0) ? pitchInY[j - 1] : 0;

                        cs.Origin = new TALLENEX.Shared.Geometry.Vector3(lenx, -leny, 0);

                        // Keys outside 0 to pitchInY.Count never match a row and are ignored.
                        if (solidsInY.ContainsKey(j))
                        {

                            foreach (var lump in solidsInY[j].LumpList)
                            {
                                var l = lump.Clone();
                                l.TransformLocalToGlobal(cs);
                                lumps.Add(l);
                            }
                        }
                    }
                }

                // Unlike the other overloads, an empty result returns null rather than an empty
                // solid.
                if (lumps.Count == 0)
                {
                    return null;
                }


                foreach (var lump in lumps)
                {
                    sol.AddLump(lump);
                }

                var len1 = 0.5 * (leny);
                var len2 = 0.5 * (lenx);

                sol.Transform(Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(-len2, len1, 0)));

                return sol;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return null;
            }
        }
    }
}
