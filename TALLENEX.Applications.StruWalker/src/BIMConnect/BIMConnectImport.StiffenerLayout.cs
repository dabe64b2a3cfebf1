/*
 * Works out where the stiffening plates of a column connection sit and then builds their solids.
 * The Position methods take the beam top and bottom lines plus the end plate and bolt grid tables
 * held in mBIMConnectFile, and write vertical offsets and orientations back onto each plate
 * record. CalculateWebOffsets then reads the positioned doublers and ribs to set how far
 * stiffeners and ribs stand off the web. The Create methods read those stored fields to build Brep
 * solids. Positions must therefore be written before web offsets are calculated and before solids
 * are generated.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using BIMConnect.Tools;
using StruMacFile;
using StruMacFile.Records;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;


namespace BIMConnect
{
    public partial class BIMConnectImport : TALLENEX.Applications.StruWalker.Controls.BaseImport
    {
        /// <summary>
        /// Builds a mirrored pair of end-plate stiffeners from one generated shape. For example,
        /// with plth=300 and Height=100 the lower copy moves +50 in Y, while the upper copy is
        /// turned half a turn about X and moved -50. Returns null when the record is missing, not
        /// present, or the generator fails.
        /// </summary>
        private TALLENEX.Shared.Geometry.SolidModel.BrepSolid CreateEndPlateStiffenersEx(StruCntStiffEndPlateRec rec, double plth, PLANE_SURFACE fronts, PLANE_SURFACE so, ORIGIN o)
        {
            if (rec == null || rec.Present == false)
                return null;

            BrepSolid bslower;
            // Calculate counter top because it is not in plate height 
            if (!BrepSolidGenerator.CreateEndPlateStiffener(rec.Height, rec.Width, rec.Thickness, rec.Ch, rec.Cw, out bslower))
                return null;

            // The clone is taken before any transform, so both halves start from the same
            // untransformed shape.
            BrepSolid bsupper = bslower.Clone();

            bslower.Transform(TALLENEX.Shared.Geometry.Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, plth / 2.0 - rec.Height, 0)));

            bsupper.Transform(TALLENEX.Shared.Geometry.Matrix4.TranslationMatrix(new TALLENEX.Shared.Geometry.Vector3(0, -plth / 2.0 + rec.Height, 0)) * TALLENEX.Shared.Geometry.Matrix4.RotationMatrix(TALLENEX.Shared.Geometry.Matrix3.XRotation(Math.PI)));

            BrepSolid bs = BrepSolidOperations.MergeBrepSolids(bslower, bsupper);

            // The origin is applied only after the XY surface was set; if that step fails, the
            // merged solid comes back in its local coordinates.
            if (BrepSolidOperations.SetSolidXYSurface(ref bs, fronts))
                BrepSolidOperations.SetSolidOrigin(ref bs, new PositionData(so, o));

            return bs;
        }

        /// <summary>
        /// Writes Orient, YOffsetLeft and YOffsetRight onto a transverse stiffener from the left
        /// and right beam top/bottom lines (m*), their extensions, and the knuckle limits. No
        /// geometry is built here; CreateTransverseStiffener and CreateTransverseStiffenerK read
        /// these fields later.
        /// </summary>
        private void PositionTransverseStiff(StruCntTransverseRec rec, double mltop, double mlbot, double ltope, double lbote,
            double mrtop, double mrbot, double rtope, double rbote, double knup_limit, double knlo_limit
            )

        {
            if (rec == null || rec.Present == false)
                return;

            // Taking the magnitude of an extension always pushes top lines up and bottom lines
            // down, whatever its sign. For example, mltop=200 with ltope=-15 gives tl=215, and
            // mlbot=0 with lbote=15 gives bl=-15.
            double tl = mltop + Math.Abs(ltope);
            double bl = mlbot - Math.Abs(lbote);
            double tr = mrtop + Math.Abs(rtope);
            double br = mrbot - Math.Abs(rbote);

            // These defaults stay in place for categories with no case below, so such records end
            // up with Upper and both offsets at zero.
            BrepSolidGenerator.TransverseOffsetLine ref_line = BrepSolidGenerator.TransverseOffsetLine.Upper;
            double yl = 0;
            double yr = 0;
            double ypl = 0;
            double ypr = 0;

            switch (rec.Category)
            {
                // NONAME returns before the write-back at the end, leaving whatever positioning
                // the record already held.
                case TRANSVERSE_CATEGORY.NONAME:
                    return;
                case TRANSVERSE_CATEGORY.TSTIFF1LEFT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Upper;
                    // Single-side stiffeners are level: both ends take the same extended line.
                    yl = yr = tl;
                    break;
                case TRANSVERSE_CATEGORY.TSTIFF1RIGHT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Upper;
                    yl = yr = tr;
                    break;
                case TRANSVERSE_CATEGORY.TSTIFF2LEFT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Lower;
                    yl = yr = bl;
                    break;
                case TRANSVERSE_CATEGORY.TSTIFF2RIGHT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Lower;
                    yl = yr = br;
                    break;
                case TRANSVERSE_CATEGORY.SIDEPLATELT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Upper;
                    yl = tl;
                    yr = tr;
                    // Ends within 1E-3 of each other count as level, so Flush is consulted only
                    // when the two lines really differ. A Flush value with no case here keeps the
                    // sloped tl/tr plate.
                    if (Math.Abs(yl - yr) > 1E-3)
                    {
                        switch (rec.Flush)
                        {
                            case TRANSVERSE_FLUSH.LEFT_RIGHT:
                                ref_line = BrepSolidGenerator.TransverseOffsetLine.Middle;
                                // Max(a,b) - 0.5*|a-b| is the midpoint of a and b; mltop=200 and
                                // mrtop=180 give 190. This case uses the unextended lines, not
                                // tl/tr.
                                yl = yr = Math.Max(mltop, mrtop) - 0.5 * Math.Abs(mltop - mrtop);
                                break;
                            case TRANSVERSE_FLUSH.LEFT:
                                yl = yr = tl;
                                break;
                            case TRANSVERSE_FLUSH.RIGHT:
                                yl = yr = tr;
                                break;
                        }
                    }
                    break;
                case TRANSVERSE_CATEGORY.SIDEPLATELB:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Lower;
                    yl = bl;
                    yr = br;
                    if (Math.Abs(yl - yr) > 1E-3)
                    {
                        switch (rec.Flush)
                        {
                            case TRANSVERSE_FLUSH.LEFT_RIGHT:
                                ref_line = BrepSolidGenerator.TransverseOffsetLine.Middle;
                                // Same midpoint rule as the top-side plate, applied to the
                                // unextended bottom lines.
                                yl = yr = Math.Max(mlbot, mrbot) - 0.5 * Math.Abs(mlbot - mrbot);
                                break;
                            case TRANSVERSE_FLUSH.LEFT:
                                yl = yr = bl;
                                break;
                            case TRANSVERSE_FLUSH.RIGHT:
                                yl = yr = br;
                                break;
                        }
                    }
                    break;
                case TRANSVERSE_CATEGORY.CASESIDEPLATELT:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Middle;
                    // Takes the midpoint between the left top and the right bottom extended lines;
                    // tl=215 and br=-15 give 100, placed on the Middle line.
                    yl = yr = Math.Max(tl, br) - 0.5 * Math.Abs(tl - br);
                    break;
                case TRANSVERSE_CATEGORY.CASESIDEPLATELB:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Middle;
                    yl = yr = Math.Max(bl, tr) - 0.5 * Math.Abs(bl - tr);
                    break;
                case TRANSVERSE_CATEGORY.DIAGONAL1:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Upper;
                    yl = tl;
                    yr = tr;
                    break;
                case TRANSVERSE_CATEGORY.DIAGONAL2:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.Lower;
                    yl = bl;
                    yr = br;
                    break;
                case TRANSVERSE_CATEGORY.DIAGONAL3:
                    // The sloped diagonals join opposite lines: DIAGONAL3 runs from the left top
                    // to the right bottom, and DIAGONAL4 from the left bottom to the right top.
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                    yl = tl;
                    yr = br;
                    break;
                case TRANSVERSE_CATEGORY.DIAGONAL4:
                    ref_line = BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                    yl = bl;
                    yr = tr;
                    break;
                case TRANSVERSE_CATEGORY.KNUCKLE:
                    //
                    // If knuckle, force side and location
                    //
                    if (mBIMConnectFile.BeamLeft != null)
                    {
                        // When a left beam exists, both ends come from the left lines: the bottom
                        // line is raised by the lower limit and the top line lowered by the upper
                        // limit. Otherwise the right lines are used with the reverse direction.
                        yl = bl + Math.Abs(knlo_limit);
                        yr = tl - Math.Abs(knup_limit);
                        ref_line = BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                    }
                    else
                    {
                        yl = tr - Math.Abs(knup_limit);
                        yr = br + Math.Abs(knlo_limit);
                        ref_line = BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                    }

                    break;
                case TRANSVERSE_CATEGORY.CASE90KNUCKLE:
                    if (mBIMConnectFile.BeamLeft != null)
                    {
                        ref_line = BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                        // Splits the knuckle into two parts that meet at mid-height. With tl=400,
                        // knup_limit=10, bl=0 and knlo_limit=10 this gives yl=390, ypl=10 and
                        // yr=ypr=390-190=200. Here the limits are used with their sign.
                        yl = tl - knup_limit;
                        ypl = bl + knlo_limit;
                        ypr = yr = yl - Math.Abs(yl - ypl) / 2.0;
                    }
                    else
                    {
                        ref_line = BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                        yr = tr - knup_limit;
                        ypr = br + knlo_limit;
                        // Mirror of the left-beam case: the upper part starts on the right lines
                        // and ends at the midpoint, which is also the start of the lower part.
                        ypl = yl = yr - Math.Abs(yr - ypr) / 2.0;
                    }
                    //
                    // Update offsets of auxiliar member
                    //
                    if (rec is StruCntTransKRec)
                    {
                        (rec as StruCntTransKRec).YOffsetLeftLoPart = ypl;
                        (rec as StruCntTransKRec).YOffsetRightLoPart = ypr;
                    }
                    break;
            }

            //
            // Set positioning properties
            //
            rec.Orient = ref_line;
            // Every path other than null, absent or NONAME reaches this write-back.
            rec.YOffsetLeft = yl;
            rec.YOffsetRight = yr;
        }

        /// <summary>
        /// Positions a Morris stiffener as a sloped plate. One end sits a chosen distance below a
        /// bolt row on the flush side's end plate. The other end is the matching bottom line raised
        /// by knlo_limit.
        /// </summary>
        private void PositionMorris(StruCntMorrisRec rec, double ltop, double lbot, double rtop, double rbot, double knlo_limit)
        {
            if (rec == null || rec.Present == false)
                return;

            double refymoris = 0;
            double refyshear = 0;
            StruCntEndPlateRec ep = null;
            StruCntBoltgridTableRec table = null;


            // Any Flush other than RIGHT, LEFT_RIGHT included, uses the left top/bottom lines,
            // left end plate and left bolt table.
            switch (((StruCntTransverseRec)rec).Flush)
            {
                case TRANSVERSE_FLUSH.LEFT:
                case TRANSVERSE_FLUSH.LEFT_RIGHT:
                default:
                    //default to left
                    refymoris = ltop;
                    refyshear = lbot + knlo_limit;
                    ep = mBIMConnectFile.EndPlateBmLeft;
                    table = mBIMConnectFile.BoltgridTableEndPlateLeft;
                    break;
                case TRANSVERSE_FLUSH.RIGHT:
                    refymoris = rtop;
                    refyshear = rbot + knlo_limit;
                    ep = mBIMConnectFile.EndPlateBmRight;
                    table = mBIMConnectFile.BoltgridTableEndPlateRight;
                    break;
            }

            // Without both the end plate and its bolt table the record keeps its previous offsets.
            if (ep == null || table == null)
                return;

            // BelowBoltRow is 1-based and must name an existing row, so the loop below reads at
            // most BelowBoltRow-1 spacings.
            if (rec.BelowBoltRow < 1 || rec.BelowBoltRow > table.Rows)
                return;


            //
            // calculate what should be the offset glo y for Morris
            //
            double yoff = refymoris - ep.Dtop - table.Dy;
            // Walks down from the first bolt row. With ltop=500, Dtop=20 and Dy=40 the first row
            // is at 440; for BelowBoltRow=3 and DistRows [70,80] this gives 290, and
            // DistanceBelow=35 then gives 255.
            for (int i = 0; i < rec.BelowBoltRow - 1; i++)
                yoff = yoff - table.DistRows[i];
            
            //
            // Adjust the y of morris so that it divide the boltrow specified in the cc table and
            // the row below it with the distance specified in DDS field
            //
            yoff = yoff - rec.DistanceBelow;

            //
            // Set Offsets
            //
            if (((StruCntTransverseRec)rec).Flush == TRANSVERSE_FLUSH.RIGHT)
            {
                ((StruCntTransverseRec)rec).Orient = BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                ((StruCntTransverseRec)rec).YOffsetLeft = refyshear;
                ((StruCntTransverseRec)rec).YOffsetRight = yoff;
            }
            else
            {
                ((StruCntTransverseRec)rec).Orient = BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                ((StruCntTransverseRec)rec).YOffsetLeft = yoff;
                ((StruCntTransverseRec)rec).YOffsetRight = refyshear;
            }
        }

        /// <summary>
        /// Fills YOffsets with one height per bolt row listed in rec.List. Each height is that
        /// row's y minus the distance stored for the row.
        /// </summary>
        private void PositionRibPlate(StruCntRibPlateRec rec, double ltop, double rtop)
        {
            if (rec == null || rec.Present == false)
                return;

            double refy = 0;
            StruCntEndPlateRec ep = null;
            StruCntBoltgridTableRec table = null;

            // Only the left and right categories are placed; any other category returns with
            // YOffsets unchanged.
            switch (rec.Category)
            {
                case RIB_BACKING_PLATE_CATEGORY.STIFFLEFT:
                    refy = ltop;
                    ep = mBIMConnectFile.EndPlateBmLeft;
                    table = mBIMConnectFile.BoltgridTableEndPlateLeft;
                    break;
                case RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT:
                    refy = rtop;
                    ep = mBIMConnectFile.EndPlateBmRight;
                    table = mBIMConnectFile.BoltgridTableEndPlateRight;
                    break;
                default:
                    return;
            }

            
            if (ep == null || table == null)
                return;

            // Height of the first bolt row: the beam top line minus the end plate's Dtop minus the
            // table's Dy.
            double yoff = refy - ep.Dtop - table.Dy;

            List<double> os = new List<double>();
            // Rows are walked 1-based. Every row after the first subtracts the spacing from the
            // row above, DistRows[i-2].
            for (int i = 1; i <= table.Rows; i++)
            {
                if (i > 1)
                    yoff = yoff - table.DistRows[i - 2];

                // Rows missing from List are skipped, so YOffsets can be shorter than Rows and its
                // index is not a row number. Example: first row 440, DistRows[0]=70, List {2:30}
                // gives [340].
                if (rec.List.ContainsKey(i))
                    os.Add(yoff - rec.List[i]);
            }

            // CalculateWebOffsets later builds its per-rib lists with one entry for each value
            // stored here.
            rec.YOffsets = os;
        }

        //----------------------------------------------------------
        // Helper function to compute backing plate thickness vector 
        // and also reset offsets values for upper and lower
        //----------------------------------------------------------
        private List<double> PositionBackingPlate(StruCntBackingPlateRec rec, double ltop, double rtop)
        {
            // One entry per bolt row, holding the plate thickness the bolt passes through on that
            // row.
            List<double> plth = new List<double>();

            // The column profile chain is read without null checks, before the category is looked
            // at.
            double fth = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double wth = mBIMConnectFile.Column.Column.Section.Profile.WebThickness;
            double rad = mBIMConnectFile.Column.Column.Section.Profile.Radius;

            double reference_line_y = 0;
            StruCntEndPlateRec ep = null;
            StruCntBoltgridTableRec table = null;

            //
            // get reference values
            //
            switch (rec.Category)
            {
                case RIB_BACKING_PLATE_CATEGORY.STIFFLEFT:
                    reference_line_y = ltop;
                    ep = mBIMConnectFile.EndPlateBmLeft;
                    table = mBIMConnectFile.BoltgridTableEndPlateLeft;

                    break;
                case RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT:
                    reference_line_y = rtop;
                    ep = mBIMConnectFile.EndPlateBmRight;
                    table = mBIMConnectFile.BoltgridTableEndPlateRight;
                    break;
                default:
                    // Null, rather than a list, signals an unsupported side or a missing end plate
                    // or bolt table.
                    return null;
            }


            if (ep == null || table == null)
                return null;

            //
            // Compute total thickness before doing anything else
            //
            double tpl = ep.Plate.Thickness + fth;

            // Every row starts at end plate plus column flange thickness, for example 20+15=35.
            for (int i = 0; i < table.Rows; i++)
                plth.Add(tpl);

            //
            // check if we just want to calculate total plate thickness
            //
            if (rec == null || rec.Present == false)
                return plth;


            //
            // Safety test
            //
            if (rec.TopBoltRow < 1 || rec.TopBoltRow - 1 > table.DistRows.Count ||
                rec.BotBoltRow < rec.TopBoltRow || rec.BotBoltRow < 1 || rec.BotBoltRow - 1 > table.DistRows.Count)
                return plth;


            //
            // get offset of the plate
            //
            //
            // get offset from boltgrid 
            //
            double os = reference_line_y - ep.Dtop - table.Dy;

            // Moves from the first bolt row down to TopBoltRow, so os becomes that row's height.
            for (int i = 0; i < rec.TopBoltRow-1; i++)
                os = os - table.DistRows[i];

            //
            // Compute offset for lower row
            //
            double lower_os = os;
            // Adds the backing plate thickness to each row from TopBoltRow to BotBoltRow
            // inclusive. Example: first row at 440, TopBoltRow=2, BotBoltRow=3, DistRows [70,80]
            // gives os=370, lower_os=290, and thickness added to list entries 1 and 2.
            for (int i = rec.TopBoltRow - 1; i <= rec.BotBoltRow-1; i++)
            {
                plth[i] = plth[i] + rec.Thickness;
                // Breaking before the subtraction makes lower_os stop at BotBoltRow's height
                // instead of going one spacing past it.
                if (i == rec.BotBoltRow - 1)
                    break;
                lower_os = lower_os - table.DistRows[i];
            }

            // LenAbove extends the plate above its top row and LenBelow below its bottom row.
            os = os + rec.LenAbove;
            lower_os = lower_os - rec.LenBelow;   

            //
            // Set offsets to plate
            //
            rec.YOffsetUp = os;
            rec.YOffsetLo = lower_os;

            ((StruCntBackingPlateRec)rec).WebOffsetFront = ((StruCntBackingPlateRec)rec).WebOffsetBack = rad + 3.0;

            return plth;
        }

        /// <summary>
        /// Sets the four corner heights of a doubler plate. It either uses the beam lines plus Hup
        /// and Hlo, or fits between the topmost and lowest positioned transverse stiffeners on the
        /// plate's side.
        /// </summary>
        private void PositionDoublerPlate
         (StruCntDoublerPlateRec rec, List<StruCntTransverseRec> trans,
          double ltop, double lbot, double rtop, double rbot, bool bUseTransverse = false)
        {
            if (rec == null || rec.Present == false)
                return;


            //
            // Get reference lines
            //
            List<TRANSVERSE_CATEGORY> lookupTrans = new List<TRANSVERSE_CATEGORY>();
            double refyup = 0.0;
            double refylo = 0.0;
            // UPPER pairs with the left lines and left stiffeners, LOWER with the right ones. Any
            // other category spans the outermost lines and collects no stiffeners, so it always
            // takes the fallback below.
            switch (rec.Category)
            {
                case DOUBLER_PLATE_CATEGORY.UPPER:
                    refyup = ltop;
                    refylo = lbot;
                    lookupTrans.Add(TRANSVERSE_CATEGORY.TSTIFF1LEFT);
                    lookupTrans.Add(TRANSVERSE_CATEGORY.TSTIFF2LEFT);
                    break;
                case DOUBLER_PLATE_CATEGORY.LOWER:
                    refyup = rtop;
                    refylo = rbot;
                    lookupTrans.Add(TRANSVERSE_CATEGORY.TSTIFF1RIGHT);
                    lookupTrans.Add(TRANSVERSE_CATEGORY.TSTIFF2RIGHT);
                    break;
                default:
                    refyup = Math.Max(ltop, rtop);
                    refylo = Math.Min(lbot, rbot);
                    break;
            }

            

            //
            // setup list of transverse stiffeners in proper way
            //
            List<StruCntTransverseRec> trans0 = trans.Where(x => x.Present && lookupTrans.Contains(x.Category)).ToList();
            // Sorted highest first by the higher end of each stiffener, so First() is the topmost
            // stiffener and Last() the lowest. Only present stiffeners of the doubler's side are
            // ranked.
            trans0 = trans0.OrderByDescending(x => Math.Max(x.YOffsetLeft, x.YOffsetRight)).ToList();

            // Fallback: level edges at the reference lines moved out by Hup and Hlo; ltop=500 with
            // Hup=50 gives 550. It applies when transverse fitting is off or fewer than two
            // matching stiffeners are present.
            if (bUseTransverse == false || trans0.Count < 2)
            {
                rec.YOffsetUpLeft = rec.YOffsetUpRight = refyup + rec.Hup;
                rec.YOffsetLoLeft = rec.YOffsetLoRight = refylo - rec.Hlo;

                return;
            }

            // After the descending sort, First is the highest stiffener and Last the lowest.
            StruCntTransverseRec upper = trans0.First();
            StruCntTransverseRec lower = trans0.Last();


            double dpl_wth = 0;
            // Thickness threshold, rounded to five decimals.
            double wth_limit = Math.Round(0.125 * 76.2, 5);

            // The doubler's own thickness is counted only for a plate with no web weld and a
            // thickness within the threshold; otherwise dpl_wth stays zero.
            if (rec.WeldTypeW == WELD_TYPE.NONE && rec.Thickness <= wth_limit)
                dpl_wth = rec.Thickness;


            //
            // get offsets of transverse stiffener
            //
            double pos_upper_l = upper.YOffsetLeft;
            double pos_upper_r = upper.YOffsetRight;
            double pos_lower_l = lower.YOffsetLeft;
            double pos_lower_r = lower.YOffsetRight;

            // Vertical extent of the stiffener's thickness: the full thickness, or half of it for
            // a Middle line, divided by the cosine of its angle over the clear web depth (Height
            // minus two flange thicknesses). A level 20 plate gives 20, or 10 on Middle.
            double wthUpperLeft = (upper.Orient == BrepSolidGenerator.TransverseOffsetLine.Middle ? 0.5 * upper.Thickness : upper.Thickness) / (Math.Cos(upper.Angle(mBIMConnectFile.Column.Column.Section.Profile.Height - 2.0 * mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness)));
            double wthLowerLeft = (lower.Orient == BrepSolidGenerator.TransverseOffsetLine.Middle ? 0.5 * lower.Thickness : lower.Thickness) / (Math.Cos(upper.Angle(mBIMConnectFile.Column.Column.Section.Profile.Height - 2.0 * mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness)));

            // dum sets the direction of the later correction: +1 moves the upper edge up and the
            // lower edge down, and DOMAIN turns this around with -1.
            int dum = 1;
            //
            // See if doubler plate on web
            //
            if (rec.Type == DOUBLER_TYPE.DOMAIN)
            {
                // DOMAIN plates keep the stiffener heights at each end, pulled inward by dpl_wth.
                pos_upper_l = pos_upper_l - dpl_wth;
                pos_upper_r = pos_upper_r - dpl_wth;
                pos_lower_l = pos_lower_l + dpl_wth;
                pos_lower_r = pos_lower_r + dpl_wth;
                dum = -1;
            }
            else
            {
                // Other types become level at the outermost stiffener ends extended by Hup and
                // Hlo; upper ends 300 and 280 with Hup=40 give 340 on both sides.
                pos_upper_r = pos_upper_l = Math.Max(pos_upper_l, pos_upper_r) + rec.Hup;
                pos_lower_l = pos_lower_r = Math.Min(pos_lower_l, pos_lower_r) - rec.Hlo;
            }

            //
            // Apply yoffset at doublers transverse
            //
            #region Apply Offsets to transverse

            if (upper.Orient != BrepSolidGenerator.TransverseOffsetLine.Upper && upper.Orient != BrepSolidGenerator.TransverseOffsetLine.LoToUp)
                pos_upper_l += dum * wthUpperLeft;

            // An end is corrected only when the stiffener's line is not already on that end's
            // edge. Upper skips both ends, LoToUp the left and UpToLo the right; the lower
            // stiffener does the same with Lower. DOMAIN example: Middle stiffener at 300, 20
            // thick, dpl_wth=8 gives 292 and then 282.
            if (upper.Orient != BrepSolidGenerator.TransverseOffsetLine.Upper && upper.Orient != BrepSolidGenerator.TransverseOffsetLine.UpToLo)
                pos_upper_r += dum * wthUpperLeft;

            if (lower.Orient != BrepSolidGenerator.TransverseOffsetLine.Lower && lower.Orient != BrepSolidGenerator.TransverseOffsetLine.UpToLo)
                pos_lower_l -= dum * wthLowerLeft;

            if (lower.Orient != BrepSolidGenerator.TransverseOffsetLine.Lower && lower.Orient != BrepSolidGenerator.TransverseOffsetLine.LoToUp)
                pos_lower_r -= dum * wthLowerLeft;

            #endregion

            //
            // Set the offsets to doubler plate
            //
            rec.YOffsetUpLeft = pos_upper_l;
            rec.YOffsetUpRight = pos_upper_r;
            rec.YOffsetLoLeft = pos_lower_l;
            rec.YOffsetLoRight = pos_lower_r;
        }
        /// <summary>
        /// Sets how far transverse stiffeners and rib plates stand off each face of the web, from
        /// the thickest present doublers. It expects the doubler offsets, and the rib YOffsets from
        /// PositionRibPlate, to be filled already.
        /// </summary>
        private void CalculateWebOffsets(
            List<StruCntDoublerPlateRec> dps,
            List<StruCntTransverseRec> trans,
            List<StruCntRibPlateRec> ribs)
        {
            // The minth_backing_* values hold the largest thickness of doublers on the beam face
            // (WebSide not DOMAIN), and the maxth_dom_* values the largest on the domain face
            // (WebSide not BEAM). Both stay 0 when there are no doublers.
            double minth_backing_up = 0;
            double minth_backing_down = 0;

            double minth_up2 = 0;
            double minth_down2 = 0;


            double maxth_dom_up = 0;
            double maxth_dom_down = 0;

            double maxth_up2 = 0;
            double maxth_down2 = 0;

            // Vertical span of an upper-group doubler. Each present doubler overwrites it, so the
            // last one in the list sets the span.
            double dplyu = 0.0;
            double dplyl = 0.0;


            double dply2u = 0.0;
            double dply2l = 0.0;


            //
            // calculate max thickness of doublers
            //
            if (dps != null)
            {
                foreach (var dp in dps)
                {
                    if (dp == null || dp.Present == false)
                        continue;

                    // Categories other than LOWER count for the upper group and those other than
                    // UPPER for the lower group, so a doubler of any third category counts for
                    // both.
                    if (dp.Category != DOUBLER_PLATE_CATEGORY.LOWER)
                    {
                        dplyu = Math.Max(dp.YOffsetUpLeft, dp.YOffsetUpRight);
                        dplyl = Math.Min(dp.YOffsetLoLeft, dp.YOffsetLoRight);

                        // A WebSide that is neither DOMAIN nor BEAM counts on both faces.
                        if (dp.WebSide != WEB_SIDE_FLAG.DOMAIN)
                            minth_backing_up = Math.Max(minth_backing_up, dp.Thickness);

                        if (dp.WebSide != WEB_SIDE_FLAG.BEAM)
                            maxth_dom_up = Math.Max(maxth_dom_up, dp.Thickness);
                    }

                    if (dp.Category != DOUBLER_PLATE_CATEGORY.UPPER)
                    {
                        dply2u = Math.Max(dp.YOffsetUpLeft, dp.YOffsetUpRight);
                        dply2l = Math.Min(dp.YOffsetLoLeft, dp.YOffsetLoRight);

                        if (dp.WebSide != WEB_SIDE_FLAG.DOMAIN)
                            minth_backing_down = Math.Max(minth_backing_down, dp.Thickness);

                        if (dp.WebSide != WEB_SIDE_FLAG.BEAM)
                            maxth_dom_down = Math.Max(maxth_dom_down, dp.Thickness);
                    }
                }
            }

            double off_up = 0.0;
            double off_lo = 0.0;

            //
            // Set web offsets for transverse stiffeners
            // 
            if (trans != null)
            {
                foreach (var t in trans)
                {
                    if (t == null || t.Present == false)
                        continue;

                    // Left stiffeners use the upper group, right ones the lower group, and every
                    // other category takes the larger value of the two groups.
                    switch (t.Category)
                    {
                        case TRANSVERSE_CATEGORY.TSTIFF1LEFT:
                        case TRANSVERSE_CATEGORY.TSTIFF2LEFT:
                            off_up = minth_backing_up;
                            off_lo = maxth_dom_up;
                            break;
                        case TRANSVERSE_CATEGORY.TSTIFF1RIGHT:
                        case TRANSVERSE_CATEGORY.TSTIFF2RIGHT:
                            off_up = minth_backing_down;
                            off_lo = maxth_dom_down;
                            break;
                        default:
                            off_up = Math.Max(minth_backing_up, minth_backing_down);
                            off_lo = Math.Max(maxth_dom_up, maxth_dom_down);
                            break;
                    }
                    // The front offset takes the beam-face thickness and the back offset the
                    // domain-face thickness.
                    t.WebOffsetFront = off_up;
                    t.WebOffsetBack = off_lo;
                }
            }


            //
            // Let's caluculate ribs offset values
            //
            if (ribs == null) return;

            // The span is carried across loop iterations and replaced only for left and right
            // ribs.
            double tp_dply = 0;
            double tp_dply_off = 0;
            foreach (var r in ribs)
            {
                if (r == null || !r.Present) continue;

                 if (r.Category == RIB_BACKING_PLATE_CATEGORY.STIFFLEFT)
                {
                    off_up = minth_backing_up;
                    off_lo = maxth_dom_up;
                    tp_dply = dplyu;
                    tp_dply_off = dplyl;
                }
                else if (r.Category == RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT)
                {
                    off_up = minth_backing_down;
                    off_lo = maxth_dom_down;

                    tp_dply = dply2u;
                    tp_dply_off = dply2l;

                }
                else
                {
                    // Ribs of another category get zero offsets whatever span is carried over.
                    off_up = off_lo = 0;
                }

                //
                // we need to touch all the rows
                // setup empty lists
                //
                List<double> list_up = new List<double>();
                List<double> list_lo = new List<double>();

                // One entry is built per YOffsets value, keeping the lists aligned with the rib's
                // positions.
                for (int i = 0; i < r.YOffsets.Count; i++)
                {
                    //
                    // if doubler plate crosses above mentioned rib don't use the offset
                    //
                    if (r.YOffsets[i] <= tp_dply && r.YOffsets[i] > tp_dply_off)
                    {
                        list_up.Add(off_up);
                        list_lo.Add(off_lo);
                    }
                    else
                    {
                        list_up.Add(0);
                        list_lo.Add(0);
                    }

                }
                r.WebOffsetsFront = list_up;
                r.WebOffsetsBack = list_lo;
            }
        }

        /// <summary>
        /// Returns the thickest present upper (TSTIFF1) and lower (TSTIFF2) stiffener across the
        /// left and right sides, or 0 for a group with none present.
        /// </summary>
        private void CalculatePartialDepthLimitsKN(out double ulimit, out double llimit)
        {
            ulimit = llimit = 0;
            StruCntTransverseRec[] upper = new StruCntTransverseRec[] { mBIMConnectFile.TransverseStiffenerEC3(TRANSVERSE_CATEGORY.TSTIFF1LEFT), mBIMConnectFile.TransverseStiffenerEC3(TRANSVERSE_CATEGORY.TSTIFF1RIGHT) };
            StruCntTransverseRec[] lower = new StruCntTransverseRec[] { mBIMConnectFile.TransverseStiffenerEC3(TRANSVERSE_CATEGORY.TSTIFF2LEFT), mBIMConnectFile.TransverseStiffenerEC3(TRANSVERSE_CATEGORY.TSTIFF2RIGHT) };

            foreach (var u in upper)
            {
                if (u == null || u.Present == false)
                    continue;

                ulimit = Math.Max(ulimit, u.Thickness);
            }

            foreach (var lo in lower)
            {
                if (lo == null || lo.Present == false)
                    continue;

                llimit = Math.Max(llimit, lo.Thickness);
            }
        }

        /// <summary>
        /// Per-row thickness list for one side, built from the file's own backing plate without
        /// repositioning anything. Example: end plate 20, flange 15, backing plate 10 on rows 2–3
        /// of four gives [35,45,45,35]. Returns null for another category or a missing end plate or
        /// table.
        /// </summary>
        private List<double> CalculateBoltLenTableEC3(RIB_BACKING_PLATE_CATEGORY side)
        {
            List<double> ret = new List<double>();
            double fth = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            StruCntEndPlateRec ep = null;
            StruCntBoltgridTableRec table = null;
            StruCntBackingPlateRec bp = null;

            switch (side)
            {
                case RIB_BACKING_PLATE_CATEGORY.STIFFLEFT:
                    ep = mBIMConnectFile.EndPlateBmLeft;
                    table = mBIMConnectFile.BoltgridTableEndPlateLeft;
                    bp = mBIMConnectFile.BackingPlateEC3(RIB_BACKING_PLATE_CATEGORY.STIFFLEFT);
                    break;
                case RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT:
                    ep = mBIMConnectFile.EndPlateBmRight;
                    table = mBIMConnectFile.BoltgridTableEndPlateRight;
                    bp = mBIMConnectFile.BackingPlateEC3(RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT);
                    break;
                default:
                    return null;
            }


            if (ep == null || table == null)
                return null;


            double tpl = ep.Plate.Thickness + fth;

            for (int i = 0; i < table.Rows; i++)
                ret.Add(tpl);


            if (bp != null && bp.Present == true)
            {
                // TopBoltRow and BotBoltRow are read 1-based and inclusive.
                for (int i = bp.TopBoltRow-1; i <= bp.BotBoltRow-1; i++)
                    ret[i] = ret[i] + bp.Thickness;
            }

            return ret;
        }

        /// <summary>
        /// Builds a doubler plate solid from its stored corner heights and places one copy on each
        /// web face it covers. WebSide DOMAIN yields only the right copy, BEAM only the left, and
        /// any other value both.
        /// </summary>
        private BrepSolid CreateDoublerPlate(StruCntDoublerPlateRec rec, double cwt, double rad_cut)
        {
            if (rec == null || rec.Present == false)
                return null;

            BrepSolid bsu;

            //
            // Create Doubler Plate
            //
            if (!BrepSolidGenerator.CreateDoublePlateWithRadCutSolid(rec.YOffsetUpLeft, rec.YOffsetUpRight,
                rec.YOffsetLoLeft, rec.YOffsetLoRight, rec.Width, rec.Thickness, rad_cut, out bsu))
                return null;

            BrepSolid left = null, right = null;

            if (rec.WebSide != WEB_SIDE_FLAG.DOMAIN)
            {
                // The clone must come before the right copy transforms bsu in place; otherwise the
                // left copy would inherit the right placement.
                left = bsu.Clone();

                // Centres the plate half a plate plus half a web off the axis: thickness 10 and
                // web 12 give -11. Its height comes from YOffsetUpLeft.
                left.TransformLocalToGlobal(new CoordinateSystem(Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis,
                    new Vector3(0,
                    -rec.Thickness / 2.0 - cwt / 2.0 , rec.YOffsetUpLeft)));
            }


            if (rec.WebSide != WEB_SIDE_FLAG.BEAM)
            {
                right = bsu;

                // Flipping X and Y mirrors the shape onto the opposite face, at +11 in the same
                // example.
                right.TransformLocalToGlobal(new CoordinateSystem(-Vector3.XAxis, -Vector3.YAxis, Vector3.ZAxis,
                   new Vector3(0,
                     rec.Thickness / 2.0 + cwt / 2.0 , rec.YOffsetUpLeft)));
            }

            // The side that was not built is passed as null.
            return BrepSolidOperations.MergeBrepSolids(left, right);
        }

        /// <summary>
        /// Builds the solid of a single transverse stiffener from its stored offsets, orientation
        /// and web offsets. It returns null for categories listed below and on any generator
        /// failure.
        /// </summary>
        private BrepSolid CreateTransverseStiffener(StruCntTransverseRec rec, double cwh, double cwt)
        {
            if (rec == null || rec.Present == false)
                return null;

            switch (rec.Category)
            {
                // No solid is produced here for these categories.
                case TRANSVERSE_CATEGORY.NONAME:
                case TRANSVERSE_CATEGORY.DIAGONAL3:
                case TRANSVERSE_CATEGORY.DIAGONAL4:
                case TRANSVERSE_CATEGORY.CASE90KNUCKLE:
                case TRANSVERSE_CATEGORY.KNUCKLE:
                case TRANSVERSE_CATEGORY.MORRIS:
                    return null;

                default:
                    break;
            }

            // Width spans the web plus both stand-offs. For example, web 10 with front 8 and back
            // 0 gives 18, and a Y shift of -4.
            double width = cwt + rec.WebOffsetFront + rec.WebOffsetBack;

            // Moves the solid back by half the web height along X and up to its left offset along
            // Z.
            Vector3 shift = new Vector3(-cwh / 2.0, (rec.WebOffsetBack - rec.WebOffsetFront) / 2.0, rec.YOffsetLeft);

            BrepSolid bs;
            if (BrepSolidGenerator.CreateTransverseStiffener(cwh,
                 rec.Width, rec.Thickness, rec.Cl, rec.Cl, rec.YOffsetLeft, rec.YOffsetRight, width, rec.Orient, out bs) == false)
                return null;

            bs.Transform(Matrix4.TranslationMatrix(shift));

            return bs;
        }

        /// <summary>
        /// Builds a two-part stiffener: the upper part from YOffsetLeft/Right and Orient, the lower
        /// part from the LoPart offsets and OrientLoPart. Both parts share the same width and
        /// cross-web shift.
        /// </summary>
        private BrepSolid CreateTransverseStiffenerK(StruCntTransKRec rec, double cwh, double cwt)
        {

            if (rec == null || rec.Present == false)
                return null;

            double width = cwt + rec.WebOffsetFront + rec.WebOffsetBack;


            Vector3 shift = new Vector3(-cwh / 2.0, (rec.WebOffsetBack - rec.WebOffsetFront) / 2.0, rec.YOffsetLeft);

            BrepSolid bsupper;
            if (BrepSolidGenerator.CreateTransverseStiffener(cwh,
                 rec.Width, rec.Thickness, rec.Cl, rec.Cl, rec.YOffsetLeft, rec.YOffsetRight, width, rec.Orient, out bsupper) == false)
                return null;

            BrepSolid bslower;

            // PositionTransverseStiff writes YOffsetLeftLoPart and YOffsetRightLoPart for
            // CASE90KNUCKLE records.
            if (BrepSolidGenerator.CreateTransverseStiffener(cwh,
                 rec.Width, rec.Thickness, rec.Cl, rec.Cl, rec.YOffsetLeftLoPart, rec.YOffsetRightLoPart, width, rec.OrientLoPart, out bslower) == false)
                return null;

            bsupper.Transform(Matrix4.TranslationMatrix(shift));

            // The lower part keeps the shared X and Y shift but takes its own left offset as its
            // height.
            bslower.Transform(Matrix4.TranslationMatrix(new Vector3(shift.X, shift.Y , rec.YOffsetLeftLoPart)));

            // A failure on either part returns null before anything is merged.
            return BrepSolidOperations.MergeBrepSolids(bsupper, bslower);
        }
    }
}
