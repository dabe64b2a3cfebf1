/*
 * Builds the 3D solids of a beam-to-column connection's bolt groups and plates, and derives the
 * levels of the column stiffeners. Each bolt or plate method checks its record and builds a local
 * solid with CreatePlate or CreateBoltGridSymmetrical. It then places the solid with
 * CoordinateSystem transforms, merges any mirrored copies with
 * BrepSolidOperations.MergeBrepSolids, and registers the result with AddSolid under the record's
 * KeyWord, passing the matrix t along; inner plates go under KeyWord plus "_INNER". These methods
 * return true only when GetSolid then finds a solid under the main KeyWord. The two stiffener
 * methods read beam, end plate, haunch and flange plate data from mBIMConnectFile, measure levels
 * from the left beam's Yoffset, and return the result of CreateStiffeners.
 */
#region IMPORT(S)

using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using BIMConnect.Tools;
using StruMacFile;
using StruMacFile.Entities;
using StruMacFile.Extensions;
using StruMacFile.Records;
using System;
using System.Collections.Generic;
using System.Linq;

#endregion

namespace BIMConnect
{
    public partial class BIMConnectImport : BaseImport
    {
        #region BIMCONNECT: BOLTS

        /// <summary>
        /// Places the bolt grid that passes through a column web and its web plates, rejecting a
        /// null plate or grid or a plate whose Condition is not NORMAL_CONDITION. Bolt length tp is
        /// the web thickness plus one plate, or two plates when Side is WEBS_RIGHT_LEFT; e.g. 12 mm
        /// plates on a 10 mm web give 22 or 34.
        /// </summary>
        bool CreateWebBoltsAISCSolidsFor(StruCntPlateColumnWebRec plate, StruCntBoltgridSymmetricalRec rec, double tw, Matrix4 t)
        {
            if (plate == null || plate.Condition != CONDITION_FLAGS.NORMAL_CONDITION || rec == null)
            {
                return false;
            }

            // geometry
            double tp = (plate.Side == WEB_SIDE_FLAG.WEBS_RIGHT_LEFT ? 2 : 1) * plate.Plate.Thickness + tw;
            // f1 is +1 for StruCntBoltgridColWebUpRec and -1 for any other grid, which flips the
            // grid offset and the plate end that Dend is measured from.
            double f1 = rec is StruCntBoltgridColWebUpRec ? 1 : -1;
            // Only WEB_RIGHT gives +1; WEB_LEFT and WEBS_RIGHT_LEFT both give -1, so a two-sided
            // plate set is placed like a left one.
            double f2 = plate.Side == WEB_SIDE_FLAG.WEB_RIGHT ? 1 : -1;
            // Shift from the grid's reference point to a corner; e.g. f1 = 1, Width 100, Height
            // 200 gives (50, 0, -100), and f1 = -1 mirrors it.
            Vector3 Xg = new Vector3(f1 * rec.Width / 2, 0, -f1 * rec.Height / 2);
            // X is the plate's half height less Dx; Y is one plate thickness plus half the web on
            // the f2 side; Z starts at Dend for an upper grid or at Dend minus the full plate
            // width for a lower one, then moves by f1 times Dy.
            Vector3 Xl = new Vector3(-f1 * (plate.Plate.Height / 2 - rec.Dx), f2 * (plate.Plate.Thickness + tw / 2), (f1 == 1 ? plate.Dend : -plate.Plate.Width + plate.Dend) - f1 * rec.Dy);
            // The axes depend on f2, so a right-side grid is the mirror image of a left-side one.
            CoordinateSystem cs = new CoordinateSystem(-f2 * Vector3.XAxis, Vector3.ZAxis, f2 * Vector3.YAxis, Xg + Xl);

            BrepSolid brep = CreateBoltGridSymmetrical(rec, tp);
            // A null grid ends the method before anything is registered.
            if (brep == null)
            {
                return false;
            }
            brep.TransformLocalToGlobal(cs);
            AddSolid(rec.KeyWord, brep, t);
            // The result reports what AddSolid stored under the key, not only whether the solid
            // was built.
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Builds a beam flange plate and, when HasInnerPlates is set, a merged pair of inner
        /// plates. f1 (computed above) is -1 for left flange records and +1 for right ones. It
        /// returns false only for a null record or a failed outer plate; a failed inner plate is
        /// just left out.
        /// </summary>
        bool CreateFlangePlateAISCSolids(StruCntPlateBeamFlangeRec rec, double h, double tf, double clr, Matrix4 t)
        {
            if (rec == null)
            {
                return false;
            }

            // geometry
            double f1 = rec is StruCntPlateBeamLeftFlangeUpRec || rec is StruCntPlateBeamLeftFlangeLoRec ? -1 : 1;
            double f2 = rec is StruCntPlateBeamLeftFlangeUpRec || rec is StruCntPlateBeamRightFlangeUpRec ? 1 : -1;
            // Upper plates start at plate thickness plus clearance clr, lower ones at beam depth h
            // plus clr below; e.g. thickness 20, clr 5, h 400 give 25 or -405.
            double offset_z = f2 == 1 ? rec.Plate.Thickness + clr : -h - clr;
            // Half the difference between the outer plate height and the inner plate width; e.g.
            // 250 and 90 give 80, used as ±80 for the two inner plates.
            double offset_y = (rec.Plate.Height - rec.InnerPlateWidth) / 2;
            // Combined with offset_z, this puts an upper inner plate's origin at -tf and a lower
            // one at -h + tf + InnerPlateThickness; e.g. tf 15, clr 5, thickness 20 give -40, and
            // 25 - 40 = -15.
            double inner_offset_x = -f2 * (tf + clr + (f2 == 1 ? rec.Plate.Thickness : rec.InnerPlateThickness));
            // The frame keeps the global axes and moves only its origin: f1 times (half the plate
            // width less Dend) along X, and offset_z along Z.
            CoordinateSystem cs = new CoordinateSystem(Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis, new Vector3(f1 * (rec.Plate.Width / 2 - rec.Dend), 0, offset_z));

            BrepSolid brep = CreatePlate(rec.Plate);
            if (brep == null)
            {
                return false;
            }

            if (rec.HasInnerPlates)
            {
                BrepSolid[] breps = new BrepSolid[2];
                // The inner plate takes the inner width, the outer plate's width, the inner
                // thickness and the outer plate's grade.
                breps[0] = CreatePlate(new StruCntPlate(rec.InnerPlateWidth, rec.Plate.Width, rec.InnerPlateThickness, rec.Plate.Grade));
                if (breps[0] != null)
                {
                    // The two inner origins in the outer plate's frame are mirrored about Y = 0,
                    // with inner_offset_x in the Z slot.
                    Vector3[] ixc = new Vector3[] { new Vector3(0, -offset_y, inner_offset_x), new Vector3(0, offset_y, inner_offset_x) };
                    // The clone is taken before either transform, so both copies start from the
                    // same untransformed plate.
                    breps[1] = breps[0].Clone();
                    breps[0].TransformLocalToGlobal(new CoordinateSystem(cs.Axes, ixc[0]));
                    breps[1].TransformLocalToGlobal(new CoordinateSystem(cs.Axes, ixc[1]));
                    // Both inner copies are merged first and then moved by cs, so their offsets
                    // are relative to the outer plate's origin.
                    BrepSolid b = BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { breps[0], breps[1] });
                    b.TransformLocalToGlobal(cs);
                    // The inner solid is registered before the outer one and has no effect on the
                    // return value.
                    AddSolid(rec.KeyWord + "_INNER", b, t);
                }
            }

            // solid's definition
            brep.TransformLocalToGlobal(cs);
            AddSolid(rec.KeyWord, brep, t);
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Places a bolt grid through a beam flange plate, the flange and any inner plate. tp
        /// (computed above) adds their thicknesses and clr; e.g. 20 + 15 + 5 + 12 = 52 with inner
        /// plates. bUseFrontCorner picks one of the two mirrored grid positions across the plate.
        /// </summary>
        bool CreateFlangeBoltsAISCSolidsFor(StruCntPlateBeamFlangeRec plate, StruCntBoltgridSymmetricalRec rec, double h, double tf, double clr, bool bUseFrontCorner, Matrix4 t)
        {
            if (plate == null || plate.Condition != CONDITION_FLAGS.NORMAL_CONDITION || rec == null)
            {
                return false;
            }

            // geometry
            double tp = plate.Plate.Thickness + tf + clr + (plate.HasInnerPlates ? plate.InnerPlateThickness : 0);
            // c is +1 for left grids and -1 for right ones; c2 is +1 for upper grids. Both come
            // from the grid record's type.
            double c = rec is StruCntBoltgridBmLeftFlangeUpRec || rec is StruCntBoltgridBmLeftFlangeLoRec ? 1 : -1;
            double c2 = rec is StruCntBoltgridBmLeftFlangeUpRec || rec is StruCntBoltgridBmRightFlangeUpRec ? 1 : -1;
            double f1 = plate is StruCntPlateBeamLeftFlangeUpRec || plate is StruCntPlateBeamLeftFlangeLoRec ? -1 : 1; // coefficient for the plate offset towards the beam's end (left to right)
            // t_ is 0 when grid and plate are on the same side (c = 1 with f1 = -1, or c = -1 with
            // f1 = 1) and 1 when they differ; it chooses the plate end that Dend is measured from.
            double t_ = System.Math.Abs((c + f1) / 2);
            // cf is -1 for the front corner and +1 otherwise, which mirrors the grid across Y.
            double cf = bUseFrontCorner ? -1 : 1;
            Vector3 Xg = new Vector3(c * rec.Height / 2, -cf * rec.Width / 2, 0);
            // In X, t_ = 0 uses the plate width minus Dend and t_ = 1 uses Dend, each less Dy. In
            // Z, (1 - c2)/2 is 0 for upper grids and 1 for lower ones; e.g. h 400, thickness 20,
            // clr 5 give 25 or -425.
            Vector3 Xl = new Vector3(-c * ((1 - t_) * (plate.Plate.Width - plate.Dend) + t_ * plate.Dend - rec.Dy), cf * (plate.Plate.Height / 2 - rec.Dx), c2 * ((1 - c2) / 2 * h + plate.Plate.Thickness + clr));
            // For lower grids (c2 = -1) the Y and Z axes are negated, turning the grid over
            // relative to an upper one.
            CoordinateSystem cs = new CoordinateSystem(c2 * Vector3.YAxis, -Vector3.XAxis, c2 * Vector3.ZAxis, Xg + Xl);

            BrepSolid brep = CreateBoltGridSymmetrical(rec, tp);
            if (brep == null)
            {
                return false;
            }
            brep.TransformLocalToGlobal(cs);
            AddSolid(rec.KeyWord, brep, t);
            return GetSolid(rec.KeyWord) != null;
        }

        /// <summary>
        /// Builds the two mirrored halves of an EC3 flange bolt grid with
        /// CreateBoltGridSymmetricalFor (front corner true, then false) in an identity frame. It
        /// merges them and registers the pair under the grid's KeyWord with t. If either half is
        /// null, nothing is registered.
        /// </summary>
        bool CreateFlangeBoltsEC3SolidsFor(StruCntPlateBeamFlangeRec plate, StruCntBoltgridSymmetricalRec rec, double h, double tf, double clr, Matrix4 t)
        {
            BrepSolid b1 = CreateBoltGridSymmetricalFor(plate, rec, h, tf, clr, true, Matrix4.Identity);
            BrepSolid b2 = CreateBoltGridSymmetricalFor(plate, rec, h, tf, clr, false, Matrix4.Identity);

            // check
            if (b1 == null || b2 == null)
            {
                return false;
            }

            // solid
            BrepSolid brep = BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { b1, b2 });
            AddSolid(rec.KeyWord, brep, t);
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Column flange plates: one outer plate per column flange and, when HasInnerPlates is set,
        /// four inner plates under KeyWord + "_INNER". A single template solid is cloned for each
        /// position and moved by cs after cs.Origin is replaced.
        /// </summary>
        bool CreateFlangePlateAISCSolids(StruCntPlateColumnFlangeRec rec, double h, double tf, Matrix4 t)
        {
            if (rec == null)
            {
                return false;
            }

            // geometry
            double inner_offset_x = -rec.Plate.Width / 2 + rec.Dend;
            // The outer origins are at X = -(h/2 + plate thickness) and X = h/2; e.g. h 300 and
            // thickness 20 give -170 and 150. Z is minus half the plate width plus Dend.
            Vector3[] offsets = new Vector3[] 
            { 
                new Vector3(-rec.Plate.Thickness - h / 2, 0, inner_offset_x),
                new Vector3(h / 2, 0, inner_offset_x)
            };
            // h/2 - tf, e.g. 150 - 12 = 138.
            double offset_i_x = h / 2 - tf;
            // Half the inner plate width minus half the outer plate height; it is used with both
            // signs, giving two inner plates per flange.
            double offset_i_y = rec.InnerPlateWidth / 2 - rec.Plate.Height / 2;
            // Each flange gets two inner origins, mirrored in Y: X = -offset_i_x on one flange and
            // X = offset_i_x - InnerPlateThickness on the other.
            Vector3[] offsets_i = new Vector3[] 
            { 
                new Vector3(-offset_i_x, offset_i_y, inner_offset_x),
                new Vector3(-offset_i_x, -offset_i_y, inner_offset_x), 
                new Vector3(-rec.InnerPlateThickness + offset_i_x, offset_i_y, inner_offset_x), 
                new Vector3(-rec.InnerPlateThickness + offset_i_x, -offset_i_y, inner_offset_x) 
            };
            // Local X maps to global Z and local Z to -X. The loops below change only Origin.
            CoordinateSystem cs = new CoordinateSystem(Vector3.ZAxis, Vector3.YAxis, -Vector3.XAxis, Vector3.Zero);

            BrepSolid brep = null;
            BrepSolid brepProvided = CreatePlate(rec.Plate);
            BrepSolid brepInnerProvided = null;
            if (brepProvided == null)
            {
                return false;
            }
            // The inner template is built only when flagged; a null template makes the inner loop
            // run zero times.
            if (rec.HasInnerPlates)
            {
                brepInnerProvided = CreatePlate(new StruCntPlate(rec.InnerPlateWidth, rec.Plate.Width, rec.InnerPlateThickness, rec.Plate.Grade));
            }

            // outer
            List<BrepSolid> bs = new List<BrepSolid>();
            for (int i = 0; i < offsets.Count(); i++)
            {
                // A fresh clone each pass keeps brepProvided unmoved, so each copy is placed from
                // the untransformed template.
                brep = brepProvided.Clone();
                // cs is shared between passes, so Origin must be set before each transform.
                cs.Origin = offsets[i];
                brep.TransformLocalToGlobal(cs);
                bs.Add(brep);
            } // i
            brep = BrepSolidOperations.MergeBrepSolids(bs.ToArray());
            AddSolid(rec.KeyWord, brep, t);

            // inner
            bs = new List<BrepSolid>();
            // The loop condition also covers a missing inner template; bs then stays empty, and
            // the merge and AddSolid below still run.
            for (int i = 0; brepInnerProvided != null && i < offsets_i.Count(); i++)
            {
                brep = brepInnerProvided.Clone();
                cs.Origin = offsets_i[i];
                brep.TransformLocalToGlobal(cs);
                bs.Add(brep);
            } // i
            brep = BrepSolidOperations.MergeBrepSolids(bs.ToArray());
            // The inner result does not affect the return value.
            AddSolid(rec.KeyWord + "_INNER", brep, t);

            // Ok
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Column flange bolts: one grid through each column flange, mirrored about the column axis
        /// and merged under the grid's KeyWord. tp adds plate, flange and any inner plate
        /// thickness; e.g. 20 + 12 + 10 = 42.
        /// </summary>
        bool CreateFlangeBoltsAISCSolidsFor(StruCntPlateColumnFlangeRec plate, StruCntBoltgridSymmetricalRec rec, double h, double tf, bool bUseFrontCorner, Matrix4 t)
        {
            if (plate == null || plate.Condition != CONDITION_FLAGS.NORMAL_CONDITION || rec == null)
            {
                return false;
            }

            // geometry
            double tp = plate.Plate.Thickness + tf + (plate.HasInnerPlates ? plate.InnerPlateThickness : 0);
            double c = rec is StruCntBoltgridColFlangeUpRec ? 1 : -1;  // coefficient for the bolt offset towards the upper or lower flange
            // cf is -1 for the front corner and +1 otherwise.
            double cf = bUseFrontCorner ? -1 : 1;
            // Shift from the grid centre to a corner: -cf times half the width in Y and -c times
            // half the height in Z.
            Vector3 Xg = new Vector3(0, -cf * rec.Width / 2, -c * rec.Height / 2);
            // The X distance from the column axis, h/2 plus plate thickness; e.g. 150 + 20 = 170.
            double fh = h / 2 + plate.Plate.Thickness;
            double fy = cf * (plate.Plate.Height / 2 - rec.Dx);
            // Starts at Dend for an upper grid or at Dend minus the full plate width for a lower
            // one, then moves by c times Dy.
            double fx = (c == 1 ? plate.Dend : -plate.Plate.Width + plate.Dend) - c * rec.Dy;
            // Xl and Xl2 differ only in the sign of fh, which puts the two grids on opposite
            // flanges.
            Vector3 Xl = new Vector3(-fh, fy, fx);
            Vector3 Xl2 = new Vector3(fh, fy, fx);
            CoordinateSystem cs = new CoordinateSystem(-Vector3.YAxis, Vector3.ZAxis, -Vector3.XAxis, Xg + Xl);
            // cs2 negates the X and Z axes of cs, so the second grid is a mirror image rather than
            // a translated copy.
            CoordinateSystem cs2 = new CoordinateSystem(Vector3.YAxis, Vector3.ZAxis, Vector3.XAxis, Xg + Xl2);

            BrepSolid brep = CreateBoltGridSymmetrical(rec, tp);
            BrepSolid brep2 = null;
            if (brep == null)
            {
                return false;
            }
            // The clone is taken before brep is transformed; cloning afterwards would apply cs to
            // the second grid as well.
            brep2 = brep.Clone();
            brep2.TransformLocalToGlobal(cs2);
            brep.TransformLocalToGlobal(cs);

            // solid
            brep = BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { brep, brep2 });
            AddSolid(rec.KeyWord, brep, t);
            return GetSolid(rec.KeyWord) != null;
        }

        #endregion

        #region BIMCONNECT: PLATES

        /// <summary>
        /// Web clearance plates beside a beam web. It rejects a null or absent record or a thick of
        /// zero or less, and writes thick into rec.Plate.Thickness, so the record keeps that value
        /// after the call. fx is -1 for RIGHT_BEAM and +1 otherwise.
        /// </summary>
        bool CreateBeamWebClearencePlateAISCSolids(StruCntPlateClearenceRec rec, double thick, double tw, Matrix4 t)
        {
            if (rec == null || !rec.Present || thick <= 0)
            {
                return false;
            }

            // size
            rec.Plate.Thickness = thick;

            // geometry
            double fx = rec.MemberType == MEMBER_TYPE.RIGHT_BEAM ? -1 : 1;
            // cs1 puts its plate at Y = -thick - tw/2 and cs2 at Y = tw/2; e.g. tw 10, thick 8
            // give -13 and 5. Both drop by half the plate height plus Dtop in Z.
            CoordinateSystem cs1 = new CoordinateSystem(Vector3.XAxis, Vector3.ZAxis, -Vector3.YAxis, new Vector3(fx * rec.Plate.Width / 2, -rec.Plate.Thickness - tw / 2, -rec.Plate.Height / 2 - rec.Dtop));
            CoordinateSystem cs2 = new CoordinateSystem(Vector3.XAxis, Vector3.ZAxis, -Vector3.YAxis, new Vector3(fx * rec.Plate.Width / 2, tw / 2, -rec.Plate.Height / 2 - rec.Dtop));

            // solids
            BrepSolid b = CreatePlate(rec.Plate);
            if (b == null)
            {
                return false;
            }
            // WEB_RIGHT skips the first copy and WEB_LEFT the second; any other Side builds both.
            // Only the first copy is cloned, because b itself serves as the second.
            BrepSolid b1 = rec.Side != WEB_SIDE_FLAG.WEB_RIGHT ? b.Clone() : null;
            BrepSolid b2 = rec.Side != WEB_SIDE_FLAG.WEB_LEFT ? b : null;
            if (b1 != null)
            {
                b1.TransformLocalToGlobal(cs1);
            }
            if (b2 != null)
            {
                b2.TransformLocalToGlobal(cs2);
            }

            // merge
            b = BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { b1, b2 });
            AddSolid(rec.KeyWord, b, t);
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Single clearance plate on a beam flange, with the same checks and Thickness overwrite as
        /// the web version.
        /// </summary>
        bool CreateBeamFlangeClearencePlateAISCSolids(StruCntPlateClearenceRec rec, double thick, double h, Matrix4 t)
        {
            if (rec == null || !rec.Present || thick <= 0)
            {
                return false;
            }

            // size
            rec.Plate.Thickness = thick;

            // geometry
            double fx = rec.MemberType == MEMBER_TYPE.RIGHT_BEAM ? -1 : 1;
            // Only FLANGE_NO_HAUNCH_UPPER places the plate at Z = plate thickness; every other
            // MemberFace places it at -h, e.g. -400 for a 400 deep beam.
            double offset = (rec.MemberFace == MEMBER_FACE.FLANGE_NO_HAUNCH_UPPER ? 1 : -1) == 1 ? rec.Plate.Thickness : -h;
            CoordinateSystem cs = new CoordinateSystem(Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis, new Vector3(fx * rec.Plate.Width / 2, 0, offset));

            // solids
            BrepSolid b = CreatePlate(rec.Plate);
            if (b == null)
            {
                return false;
            }
            b.TransformLocalToGlobal(cs);

            // add
            AddSolid(rec.KeyWord, b, t);
            return GetSolid(rec.KeyWord) != null;
        }
        /// <summary>
        /// Two inner flange clearance plates, placed symmetrically across the flange width and
        /// registered as one merged solid. The checks and Thickness overwrite match the other
        /// clearance methods.
        /// </summary>
        bool CreateBeamInnerFlangeClearencePlateAISCSolids(StruCntPlateClearenceRec rec, double thick, double h, double w, double tf, Matrix4 t)
        {
            if (rec == null || !rec.Present || thick <= 0)
            {
                return false;
            }

            // size
            rec.Plate.Thickness = thick;

            // geometry
            double fx = rec.MemberType == MEMBER_TYPE.RIGHT_BEAM ? -1 : 1;
            // FLANGE_HAUNCH_UPPER gives -tf; any other face gives -h + tf + plate thickness, e.g.
            // h 400, tf 15, thickness 10 give -375.
            double offset = (rec.MemberFace == MEMBER_FACE.FLANGE_HAUNCH_UPPER ? 1 : -1) == 1 ? -tf : -h + tf + rec.Plate.Thickness;
            // With flange width w 200 and plate Height 90 this is 55, so the origins are at Y =
            // -55 and 55.
            double offset_fy = (w - rec.Plate.Height) / 2;
            CoordinateSystem cs = new CoordinateSystem(Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis, new Vector3(fx * rec.Plate.Width / 2, -offset_fy, offset));
            CoordinateSystem cs2 = new CoordinateSystem(Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis, new Vector3(fx * rec.Plate.Width / 2, offset_fy, offset));

            // solids
            BrepSolid b = CreatePlate(rec.Plate);
            BrepSolid b2 = null;
            if (b == null)
            {
                return false;
            }
            // Cloned before b is transformed, so both copies start from the same plate.
            b2 = b.Clone();
            b.TransformLocalToGlobal(cs);
            b2.TransformLocalToGlobal(cs2);

            // merge
            b = BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { b, b2 });
            AddSolid(rec.KeyWord, b, t);
            return GetSolid(rec.KeyWord) != null;
        }

        /// <summary>
        /// EC3 column stiffeners: works out top and bottom levels (h1_all, h2_all and their
        /// right-beam counterparts) and half-thicknesses (h1_le, h2_le, h1_re, h2_re), then returns
        /// CreateStiffeners' result. A missing beam leaves its values at 0.
        /// </summary>
        bool CreateColumnStiffenersEC3Solid(Matrix4 t)
        {
            double h_c = mBIMConnectFile.Column.Column.Section.Profile.Height;
            double tf_c = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double tw_c = mBIMConnectFile.Column.Column.Section.Profile.WebThickness;
            double r_c = mBIMConnectFile.Column.Column.Section.Profile.Radius;

            // geometry
            double cotalpha = 0;
            // Holds the end plate thickness of the beam being processed, or 0 when that beam has
            // no end plate.
            double lbdpe = 0;
            double alpha_left = 0, alpha_right = 0;
            double h_bmleft = 0, tf_bmleft = 0;
            double offgl = 0, offgr = 0;
            double h_bmright = 0, tf_bmright = 0;
            double offdist = 0, offdist2 = 0;

            // beam left
            if (mBIMConnectFile.BeamLeft != null)
            {
                alpha_left = mBIMConnectFile.BeamLeft.Angle;
                // Angle is in degrees; dividing by its cosine turns section sizes into vertical
                // sizes, e.g. height 400 at 60° gives 800.
                cotalpha = Math.Cos(alpha_left * deg2rad); // cos
                h_bmleft = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / cotalpha;
                tf_bmleft = mBIMConnectFile.BeamLeft.Beam.Section.Profile.FlangeThickness / cotalpha;
                lbdpe = 0;
                if (mBIMConnectFile.EndPlateBmLeft != null)
                {
                    lbdpe = mBIMConnectFile.EndPlateBmLeft.Plate.Thickness;
                }
                cotalpha = (lbdpe + (h_c / 2)) * Math.Tan(alpha_left * deg2rad); // tan
                // The vertical shift across the end plate thickness, e.g. 20 at 45° gives 20.
                offgl = lbdpe * Math.Tan(alpha_left * deg2rad); // tan
                offdist = mBIMConnectFile.BeamLeft.Yoffset;
            }

            // beam right
            if (mBIMConnectFile.BeamRight != null)
            {
                // Same derivation for the right beam, reusing cotalpha and lbdpe.
                alpha_right = mBIMConnectFile.BeamRight.Angle;
                cotalpha = Math.Cos(alpha_right * deg2rad); // cos
                h_bmright = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / cotalpha;
                tf_bmright = mBIMConnectFile.BeamRight.Beam.Section.Profile.FlangeThickness / cotalpha;
                lbdpe = 0;
                if (mBIMConnectFile.EndPlateBmRight != null)
                {
                    lbdpe = mBIMConnectFile.EndPlateBmRight.Plate.Thickness;
                }
                cotalpha = (lbdpe + (h_c / 2)) * Math.Tan(alpha_right * deg2rad); // tan
                offgr = lbdpe * Math.Tan(alpha_right * deg2rad); // tan
                offdist2 = mBIMConnectFile.BeamRight.Yoffset;
            }

            // Rebases on the left beam: left becomes level 0 and right is taken relative to it,
            // corrected by both end plate shifts; e.g. left 50, right 80, offgl 3, offgr 5 give
            // offdist2 = 32.
            double offbase = offdist;
            offdist = 0;
            offdist2 = offdist2 - offbase - offgl + offgr;

            double h1_le = tf_bmleft / 2;
            double h2_le = tf_bmleft / 2;
            double h1_re = tf_bmright / 2;
            double h2_re = tf_bmright / 2;

            // Top levels lie half a flange below each beam's level, bottom levels one vertical
            // depth lower plus half a flange; e.g. depth 400 and flange 16 give -8 and -392.
            double h1_all = offdist - h1_le;
            double h2_all = offdist - h_bmleft + h2_le;
            double h1_all2 = offdist2 - h1_re;
            double h2_all2 = offdist2 - h_bmright + h2_re;

            // A haunch replaces the bottom values. The half-thickness becomes the haunch flange
            // thickness divided by the cosine of |AngleH| (Math.Cos takes radians), and the level
            // drops by the haunch depth. This test doesn't check the beam, whose alpha stays 0 if
            // it is absent.
            if (mBIMConnectFile.HaunchLeft != null && mBIMConnectFile.HaunchLeft.Type != HAUNCH_TYPE.NONE)
            {
                h2_le = mBIMConnectFile.HaunchLeft.Haunch.Profile.Tf / Math.Cos(Math.Abs(mBIMConnectFile.HaunchLeft.AngleH(alpha_left)));
                h2_all = offdist - h_bmleft - mBIMConnectFile.HaunchLeft.Haunch.Profile.Depth + h2_le;
            }
            if (mBIMConnectFile.HaunchRight != null && mBIMConnectFile.HaunchRight.Type != HAUNCH_TYPE.NONE)
            {
                h2_re = mBIMConnectFile.HaunchRight.Haunch.Profile.Tf / Math.Cos(Math.Abs(mBIMConnectFile.HaunchRight.AngleH(alpha_right)));
                h2_all2 = offdist2 - h_bmright - mBIMConnectFile.HaunchRight.Haunch.Profile.Depth + h2_re;
            }
            return CreateStiffeners(h1_all, h2_all, h1_le, h2_le, h1_all2, h2_all2, h1_re, h2_re, t);
        }

        /// <summary>
        /// AISC column stiffeners: uses the same base derivation as the EC3 method but has no
        /// haunch step. For AISC360_10 with ConnectionType 2 (4ES), the levels follow the flange
        /// and clearance plates instead of the beam flanges.
        /// </summary>
        bool CreateColumnStiffenersAISCSolid(Matrix4 t)
        {
            double h_c = mBIMConnectFile.Column.Column.Section.Profile.Height;
            double tf_c = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double tw_c = mBIMConnectFile.Column.Column.Section.Profile.WebThickness;
            double r_c = mBIMConnectFile.Column.Column.Section.Profile.Radius;

            // geometry
            double cotalpha = 0;
            double lbdpe = 0;
            double alpha_left = 0, alpha_right = 0;
            double h_bmleft = 0, tf_bmleft = 0;
            double offgl = 0, offgr = 0;
            double h_bmright = 0, tf_bmright = 0;
            double offdist = 0, offdist2 = 0;

            // Upper (pfuh) and lower (pfdh) flange plate thicknesses and clearance plate
            // thicknesses per side; they stay 0 unless the 4ES case applies and the plate exists.
            double pfuh1 = 0, pfdh1 = 0, pfuh2 = 0, pfdh2 = 0;
            double pclr1 = 0, pclr2 = 0;

            // beam left
            if (mBIMConnectFile.BeamLeft != null)
            {
                alpha_left = mBIMConnectFile.BeamLeft.Angle;
                cotalpha = Math.Cos(alpha_left * deg2rad); // cos
                h_bmleft = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / cotalpha;
                tf_bmleft = mBIMConnectFile.BeamLeft.Beam.Section.Profile.FlangeThickness / cotalpha;
                lbdpe = 0;
                if (mBIMConnectFile.EndPlateBmLeft != null)
                {
                    lbdpe = mBIMConnectFile.EndPlateBmLeft.Plate.Thickness;
                }
                cotalpha = (lbdpe + (h_c / 2)) * Math.Tan(alpha_left * deg2rad); // tan
                offgl = lbdpe * Math.Tan(alpha_left * deg2rad); // tan
                offdist = mBIMConnectFile.BeamLeft.Yoffset;
                if (mBIMConnectFile.Header.DatType == DESIGN_CODE.AISC360_10 && mBIMConnectFile.ConnectionType.ConnectionType == 2) // 4ES
                {
                    pclr1 = mBIMConnectFile.PlateClrBeamLeftFlangeUp != null ? mBIMConnectFile.PlateClrBeamLeftFlangeUp.Plate.Thickness : 0;
                    pfuh1 = mBIMConnectFile.PlateBmLeftFlangeUp != null ? mBIMConnectFile.PlateBmLeftFlangeUp.Plate.Thickness : 0;
                    pfdh1 = mBIMConnectFile.PlateBmLeftFlangeLo != null ? mBIMConnectFile.PlateBmLeftFlangeLo.Plate.Thickness : 0;
                }
            }

            // beam right
            if (mBIMConnectFile.BeamRight != null)
            {
                alpha_right = mBIMConnectFile.BeamRight.Angle;
                cotalpha = Math.Cos(alpha_right * deg2rad); // cos
                h_bmright = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / cotalpha;
                tf_bmright = mBIMConnectFile.BeamRight.Beam.Section.Profile.FlangeThickness / cotalpha;
                lbdpe = 0;
                if (mBIMConnectFile.EndPlateBmRight != null)
                {
                    lbdpe = mBIMConnectFile.EndPlateBmRight.Plate.Thickness;
                }
                cotalpha = (lbdpe + (h_c / 2)) * Math.Tan(alpha_right * deg2rad); // tan
                offgr = lbdpe * Math.Tan(alpha_right * deg2rad); // tan
                offdist2 = mBIMConnectFile.BeamRight.Yoffset;
                if (mBIMConnectFile.Header.DatType == DESIGN_CODE.AISC360_10 && mBIMConnectFile.ConnectionType.ConnectionType == 2) // 4ES
                {
                    pclr2 = mBIMConnectFile.PlateClrBeamRightFlangeUp != null ? mBIMConnectFile.PlateClrBeamRightFlangeUp.Plate.Thickness : 0;
                    pfuh2 = mBIMConnectFile.PlateBmRightFlangeUp != null ? mBIMConnectFile.PlateBmRightFlangeUp.Plate.Thickness : 0;
                    pfdh2 = mBIMConnectFile.PlateBmRightFlangeLo != null ? mBIMConnectFile.PlateBmRightFlangeLo.Plate.Thickness : 0;
                }
            }

            // Same rebasing on the left beam's Yoffset as in the EC3 method.
            double offbase = offdist;
            offdist = 0;
            offdist2 = offdist2 - offbase - offgl + offgr;

            double h1_le = tf_bmleft / 2;
            double h2_le = tf_bmleft / 2;
            double h1_re = tf_bmright / 2;
            double h2_re = tf_bmright / 2;

            double h1_all = offdist - h1_le;
            double h2_all = offdist - h_bmleft + h2_le;
            double h1_all2 = offdist2 - h1_re;
            double h2_all2 = offdist2 - h_bmright + h2_re;

            // Top level is the beam level plus clearance plate plus half the upper flange plate;
            // bottom is one depth down less half the lower plate. E.g. pclr 5, plates 20, depth
            // 400 give 15 and -410.
            if (mBIMConnectFile.Header.DatType == DESIGN_CODE.AISC360_10 && mBIMConnectFile.ConnectionType.ConnectionType == 2) // 4ES
            {
                h1_le = pfuh1 / 2;
                h2_le = pfdh1 / 2;
                h1_re = pfuh2 / 2;
                h2_re = pfdh2 / 2;

                h1_all = offdist + pclr1 + h1_le;
                h2_all = offdist - h_bmleft - h2_le;
                h1_all2 = offdist2 + pclr2 + h1_re;
                h2_all2 = offdist2 - h_bmright - h2_re;
            }

            return CreateStiffeners(h1_all, h2_all, h1_le, h2_le, h1_all2, h2_all2, h1_re, h2_re, t);
        }

        #endregion

    }
}
