/*
 * Builds boundary-representation solids for the stiffener parts of a connection record: Morris
 * stiffeners, rib plates, backing plates and transverse stiffeners. There are two sets of
 * builders. The first reads levels and web offsets stored on the record. The second derives each
 * level from the top value, a plate offset, a first-bolt offset and the list of gaps between
 * successive bolt rows. Each builder returns null when the record is null or not present, or when
 * a piece cannot be generated. Each piece is made through BrepSolidGenerator, moved into place
 * with a translation whose X runs along the web height centred on zero and whose Z carries the
 * level, and the pieces are then merged.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using StruMacFile.Records;
namespace BIMConnect
{
    public partial class BIMConnectImport : TALLENEX.Applications.StruWalker.Controls.BaseImport
    {
        private static double ClearenceThickTolerance = 5d;

        #region StruCnt Strum 8.6.x

        #region IsStiffenerBrepSolidCreatable
        /// <summary>
        /// Builds a flat upper plate of rec.Length and a sloped lower plate over the rest of the
        /// web height (perp). For example, cwh 300 and Length 100 give perp 200. With YOffsetLeft
        /// 50, YOffsetRight 200 and Thickness 10, hlen_yoff is 140 and hlen is about 244.1.
        /// </summary>
        private BrepSolid CreateStiffenerMorris(StruMacFile.Records.StruCntMorrisRec rec, double cwh, double cwt)
        {
            if (rec == null || rec.Present == false) return null;
            double perp = cwh - rec.Length;
            double hlen_yoff = Math.Abs(rec.YOffsetLeft - rec.YOffsetRight) - rec.Thickness;
            double hlen = Math.Sqrt(hlen_yoff * hlen_yoff + perp * perp);
            // hlen is never negative, so this rejects only the case where both the horizontal and
            // vertical runs of the sloped piece are near zero.
            if (hlen <= 0.1) return null;
            double ang = Math.Abs(Math.Acos(perp / hlen));
            // Projects the plate thickness by the cosine of the slope angle. In the example above,
            // cos is about 0.819, so perp_th is about 8.2.
            double perp_th = rec.Thickness * Math.Cos(ang);

            double xoff_up = 0f, xoff_lo = 0f, yoff_up = 0f, yoff_lo = 0f, cl_up = 0f, cl_lo = 0f, cx = 0f, cy = 0f,align_y=0;

            // Total width across the web, made of the web thickness plus both web offsets, is
            // passed to the generator as the stiffener width parameter.
            align_y = cwt + rec.WebOffsetFront + rec.WebOffsetBack;
            // Shifts the pieces across the web by half the offset difference. For example, back 4
            // and front 0 give cy = 2.
            cy = (rec.WebOffsetBack - rec.WebOffsetFront) / 2f;
            yoff_lo = rec.YOffsetLeft;  //bot
            yoff_up = rec.YOffsetRight; //top

            // RIGHT flush puts the flat plate at the right end: cx = cwh/2 - Length, so it ends at
            // +cwh/2. The sloped piece then starts at cx - perp, which works out to -cwh/2.
            // Otherwise the flat plate starts at -cwh/2 and the sloped piece starts where it ends.
            if (rec.Flush == StruMacFile.TRANSVERSE_FLUSH.RIGHT)
            {
                // The flat plate's level is taken from the offset on the flush side. That end of
                // the sloped piece is lowered by one thickness so it sits under the flat plate.
                xoff_up = yoff_up;
                yoff_up = yoff_up - rec.Thickness;
                cl_up = rec.Cl;

                cx = cwh / 2f - rec.Length;
                xoff_lo = -perp + cx;
            }
            else
            {
                xoff_up = yoff_lo;
                yoff_lo = yoff_lo - rec.Thickness;
                cl_lo = rec.Cl;

                cx = -cwh / 2f;
                xoff_lo = cx + rec.Length;
            }

            BrepSolid brepUp = null,brepLo=null;

            // Flat plate: both level arguments are the same value. If either generator call fails,
            // nothing is returned, even if the other piece was built.
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(rec.Length, rec.Width, rec.Thickness, cl_lo, 
                cl_up, xoff_up, xoff_up, align_y, BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper, out brepUp) == false) return null;

            // Sloped piece: its length is perp and its thickness is the projected thickness. The
            // clearances are passed in swapped order compared with the flat plate.
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(perp, rec.Width, perp_th, cl_up, 
                cl_lo, yoff_lo, yoff_up, align_y, BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower, out brepLo) == false) return null;

            brepUp.Transform(Matrix4.TranslationMatrix(new Vector3(cx, cy, xoff_up)));
            // The sloped piece is placed one plate thickness below the flat plate's level.
            brepLo.Transform(Matrix4.TranslationMatrix(new Vector3(xoff_lo, cy, xoff_up - rec.Thickness)));
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(brepUp,brepLo);
        }
        /// <summary>
        /// Builds one plate per entry in YOffsets, each at its own level. The category picks the
        /// side: STIFFLEFT starts at -cwh/2 and uses the first clearance argument, while STIFFRIGHT
        /// ends at +cwh/2 and uses the second. Any other category returns null.
        /// </summary>
        private BrepSolid CreateRibPlate(StruMacFile.Records.StruCntRibPlateRec rec, double cwh, double cwt)
        {
            if (rec == null || rec.Present == false || rec.YOffsets == null) return null;

            BrepSolid brep;
            List<BrepSolid> items = new List<BrepSolid>();
            double cl_up = 0f, cl_lo = 0f, cx = 0f, cy = 0f, yoff = 0f, front = 0f, back = 0f, align_y = 0f;
            switch (rec.Category)
            {
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFLEFT:
                    cl_up = rec.Cl;
                    cx = -cwh / 2f;
                    break;
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT:
                    cl_lo = rec.Cl;
                    cx = cwh / 2f - rec.Length;
                    break;
                default: return null;
            }
            for (int i = 0; i < rec.YOffsets.Count; i++)
            {
                yoff = rec.YOffsets[i];
                front = back = 0;
                // The web offset lists are matched to YOffsets by index. A null list, or one
                // shorter than YOffsets, gives zero for the missing entries.
                if (rec.WebOffsetsFront != null && i < rec.WebOffsetsFront.Count)
                    front = rec.WebOffsetsFront[i];
                if (rec.WebOffsetsBack != null && i < rec.WebOffsetsBack.Count)
                    back = rec.WebOffsetsBack[i];
                align_y = cwt + front + back;

                cy = (back - front) / 2f;
                // Plates the generator rejects are skipped, and the remaining ones are still
                // merged.
                if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(rec.Length, rec.Width, rec.Thickness, cl_lo, cl_up, yoff, yoff, align_y, 
                    BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper, out brep))
                {
                    brep.Transform(Matrix4.TranslationMatrix(new Vector3(cx, cy, yoff)));
                    items.Add(brep);
                }
            }
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(items.ToArray());

        }
        /// <summary>
        /// Builds two identical plates, one on each side of the web. A zero length returns null.
        /// </summary>
        private BrepSolid CreateBackingPlatePlate(StruMacFile.Records.StruCntBackingPlateRec rec, double cwh, double cwt)
        {
            if (rec == null || rec.Present == false || rec.Length == 0) return null;

            double cx = 0;
            switch (rec.Category)
            {
                // Centres the plate half its thickness inward from the web end. For example, cwh
                // 300 and Thickness 12 give cx = -144 on the left.
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFLEFT: cx = (-cwh / 2f) + (rec.Thickness / 2f); break;
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT: cx = (cwh / 2f) - (rec.Thickness / 2f); break;
                default: return null;
            }

            BrepSolid brep_t = null, brep_b = null;
            if (BIMConnect.Tools.BrepSolidGenerator.CreatePlate(rec.Width, rec.Thickness, rec.Length, out brep_t) == false) return null;
            // The copy is taken before either transform, so both plates start from the same
            // untransformed geometry.
            brep_b = brep_t.Clone();
            // Moves the centre outward by half the plate width, half the web thickness and the
            // front offset. For example, Width 100, cwt 10 and front 2 give y = -57. The back
            // plate mirrors this using the back offset.
            brep_t.Transform(Matrix4.TranslationMatrix(new Vector3(cx, -rec.Width / 2f - cwt / 2f - rec.WebOffsetFront, rec.YOffsetUp)));
            brep_b.Transform(Matrix4.TranslationMatrix(new Vector3(cx, rec.Width / 2f + cwt / 2f + rec.WebOffsetBack, rec.YOffsetUp)));
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(brep_t, brep_b);
        }
        /// <summary>
        /// Builds one stiffener across the full web height. Its left and right levels are chosen by
        /// category from the left and right beam tops and bottoms, each extended by the matching
        /// edge distance. Tops are raised and bottoms lowered by the absolute edge value. For
        /// example, mltop 400 and ltope -15 give myLeftTop 415.
        /// </summary>
        private BrepSolid CreateTransverseStiffeners(StruMacFile.Records.StruCntTransverseRec rec, double cwh, double cwt_gap,
            double mltop, double mlbot, double ltope, double lbote, double mrtop, double mrbot, double rtope, double rbote,
            double knup_limit, double knlo_limit)
        {
            if (rec == null || !rec.Present) return null;

            double myLeftTop = mltop + Math.Abs(ltope);
            double myLeftBot = mlbot - Math.Abs(lbote);
            double myRightTop = mrtop + Math.Abs(rtope);
            double myRightBot = mrbot - Math.Abs(rbote);

            BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper;
            double cyleft = 0, cyright = 0;

            BrepSolid brep;

            // Each case sets the left level, the right level and which offset line the generator
            // aligns to. CASE90KNUCKLE hands off to a two-piece builder, and unknown categories
            // return null.
            switch(rec.Category)
            {
                //●LU
                case StruMacFile.TRANSVERSE_CATEGORY.TSTIFF1LEFT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper;
                    cyright = cyleft = myLeftTop;
                    break;
                //●RU
                case StruMacFile.TRANSVERSE_CATEGORY.TSTIFF1RIGHT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper;
                    cyright = cyleft = myRightTop;
                    break;
                //●LO
                case StruMacFile.TRANSVERSE_CATEGORY.TSTIFF2LEFT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower;
                    cyright = cyleft = myLeftBot;
                    break;
                //●RO
                case StruMacFile.TRANSVERSE_CATEGORY.TSTIFF2RIGHT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower;
                    cyright = cyleft = myRightBot;
                    break;
                //●LU&RU
                case StruMacFile.TRANSVERSE_CATEGORY.SIDEPLATELT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper;
                    cyleft = myLeftTop;
                    cyright = myRightTop;
                    // Flush only matters when the two tops differ by more than 0.001. LEFT_RIGHT
                    // uses the midpoint of the unextended tops: mltop 400 and mrtop 380 give 400 -
                    // 10 = 390, on the Middle line. Any other flush value keeps the two levels
                    // apart, giving a sloped plate.
                    if (Math.Abs(cyleft - cyright) > 0.001)
                    {
                        switch(rec.Flush)
                        {
                            case StruMacFile.TRANSVERSE_FLUSH.LEFT_RIGHT:
                                transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Middle;
                                cyright = cyleft = Math.Max(mltop, mrtop) - 0.5 * Math.Abs(mltop - mrtop);
                                break;
                            //●左
                            case StruMacFile.TRANSVERSE_FLUSH.LEFT:
                                cyright = cyleft = myLeftTop;
                                break;
                            //●右
                            case StruMacFile.TRANSVERSE_FLUSH.RIGHT:
                                cyright = cyleft = myRightTop;
                                break;
                        }
                    }
                    break;
                //●LO&RO
                case StruMacFile.TRANSVERSE_CATEGORY.SIDEPLATELB:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower;
                    cyleft = myLeftBot;
                    cyright = myRightBot;
                    // This is the same rule applied to the bottoms, using mlbot and mrbot for the
                    // midpoint.
                    if (Math.Abs(cyleft - cyright) > 0.001)
                    {
                        switch(rec.Flush)
                        {
                            case StruMacFile.TRANSVERSE_FLUSH.LEFT_RIGHT:
                                transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Middle;
                                cyright = cyleft = Math.Max(mlbot, mrbot) - 0.5 * Math.Abs(mlbot - mrbot);
                                break;
                            //●左
                            case StruMacFile.TRANSVERSE_FLUSH.LEFT:
                                cyright = cyleft = myLeftBot;
                                break;
                            //●右
                            case StruMacFile.TRANSVERSE_FLUSH.RIGHT:
                                cyright = cyleft = myRightBot;
                                break;
                        }
                    }
                    break;
                //●LU→RO
                case StruMacFile.TRANSVERSE_CATEGORY.CASESIDEPLATELT:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Middle;
                    // Max minus half the absolute difference equals the midpoint of the extended
                    // left top and right bottom.
                    cyright = cyleft = Math.Max(myLeftTop, myRightBot) - 0.5 * Math.Abs(myLeftTop - myRightBot);
                    break;
                //●RO→LU
                case StruMacFile.TRANSVERSE_CATEGORY.CASESIDEPLATELB:
                    transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Middle;
                    cyright = cyleft = Math.Max(myLeftBot, myRightTop) - 0.5 * Math.Abs(myLeftBot - myRightTop);
                    break;
                //●LU-RU
                case StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL1:
                //・LO-RO
                case StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL2:
                    // DIAGONAL1 joins the two tops on the Upper line, and DIAGONAL2 joins the two
                    // bottoms on the Lower line.
                    transLine = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL1 ? BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper : BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower);
                    cyleft = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL1 ? myLeftTop : myLeftBot);
                    cyright = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL1 ? myRightTop : myRightBot);
                    break;
                //●lu-ro
                case StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL3:
                //●lo-ru
                case StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL4:
                    // These cases cross from a top on one side to a bottom on the other.
                    transLine = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL3 ? BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.UpToLo : BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.LoToUp);
                    cyleft = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL3 ? myLeftTop : myLeftBot);
                    cyright = (rec.Category == StruMacFile.TRANSVERSE_CATEGORY.DIAGONAL3 ? myRightBot : myRightTop);
                    break;
                  //●K
                case StruMacFile.TRANSVERSE_CATEGORY.KNUCKLE:
                  // When a left beam exists, the knuckle uses only the left beam's levels: its
                  // bottom raised by the lower limit and its top lowered by the upper limit.
                  // Otherwise the right beam's levels are used, with the ends swapped and the
                  // opposite offset line.
                  if(mBIMConnectFile.BeamLeft != null)
                    {
                        cyleft = myLeftBot + Math.Abs(knlo_limit);
                        cyright = myLeftTop - Math.Abs(knup_limit);
                        transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                    }
                    else
                    {
                        cyright = myRightBot + Math.Abs(knlo_limit);
                        cyleft = myRightTop - Math.Abs(knup_limit);
                        transLine = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                    }
                    break;
                // The levels passed on already include the edge extensions.
                case StruMacFile.TRANSVERSE_CATEGORY.CASE90KNUCKLE: return CreateTransverseStiffenerK(rec, cwh, cwt_gap, myLeftTop, myLeftBot, myRightTop, myRightBot, knup_limit, knlo_limit);
                case StruMacFile.TRANSVERSE_CATEGORY.CENTER_LINE_BASE:
                    //Ignore
                    return null;
                default:
                    return null;
            }

            // The stiffener spans the whole web height cwh, with the same clearance at both ends.
            // cwt_gap is passed as the width across the web.
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(cwh, rec.Width, rec.Thickness, rec.Cl, rec.Cl, cyleft, cyright, cwt_gap, transLine, out brep) == false) return null;
            // Moves the solid so it starts at -cwh/2, at the left level.
            brep.Transform(Matrix4.TranslationMatrix(new Vector3(-cwh / 2, 0, cyleft)));

            return brep;
    
        }
        /// <summary>
        /// Builds a knuckle from two pieces that meet at a shared level halfway between the limited
        /// top and bottom. For example, with a left beam, ltop 415 and knup_limit 20 give up 395,
        /// and lbot -15 and knlo_limit 15 give lo 0. The shared level is then 395 - 197.5 = 197.5.
        /// </summary>
        private BrepSolid CreateTransverseStiffenerK(StruMacFile.Records.StruCntTransverseRec rec, double cwh, double cwt_gap,
            double ltop, double lbot, double rtop,double rbot,double knup_limit,double knlo_limit)
     
        {
            if (rec == null || !rec.Present||rec.Category!=StruMacFile.TRANSVERSE_CATEGORY.CASE90KNUCKLE) return null;

            //左上右下
            BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine oflUp, oflLo;

            double up = 0, lo = 0, Yup = 0, Ylo = 0;

            // With a left beam, the pieces' left ends sit at the limited top and bottom and meet
            // at the midpoint on the right. Without one, the right ends are spread and the left
            // ends meet at the midpoint.
            if (mBIMConnectFile.BeamLeft != null)
            {
                oflUp = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.UpToLo;
                oflLo = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.LoToUp;

                up = ltop - knup_limit;
                lo = lbot + knlo_limit;

                Ylo = Yup = (up - Math.Abs(up - lo) / 2);
               
            }
            else
            {//左下右上
                oflUp = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.LoToUp;
                oflLo = BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.UpToLo;

                Yup = rtop - knup_limit;
                Ylo = rbot + knlo_limit;

                up = lo = (Yup - Math.Abs(Yup - Ylo) / 2);     
            }

            BrepSolid brepUp;
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(cwh, rec.Width, rec.Thickness, rec.Cl, 
                rec.Cl, up, Yup, cwt_gap, oflUp, out brepUp) == false) return null;

            BrepSolid brepLo;
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(cwh, rec.Width, rec.Thickness, rec.Cl, 
                rec.Cl, lo, Ylo, cwt_gap, oflLo, out brepLo) == false) return null;

            // Each piece is placed at the level of its left end.
            brepUp.Transform(Matrix4.TranslationMatrix(new Vector3(-cwh / 2, 0, up)));
            brepLo.Transform(Matrix4.TranslationMatrix(new Vector3(-cwh / 2, 0, lo)));

            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(brepUp,brepLo);
        }
        #endregion

        #region IsStiffenerBrepSolidCreatableModel7
        /// <summary>
        /// Builds a Morris stiffener whose flat plate level comes from the bolt layout. For
        /// example, top 500, plt_dtop 20, bolt_dy 40, BelowBoltRow 3, gaps [80, 80] and
        /// DistanceBelow 30 give cent 250.
        /// </summary>
        private BrepSolid CreateStiffenerMorris(StruMacFile.Records.StruCntMorrisRec rec, double cwh, double cwt_gap,
            double top, double bot, double knlo_limit, double plt_dtop,double bolt_dy,List<double> distBoltRows)
        {
            if (rec == null || rec.Present == false) return null;
            double length_perp = cwh - rec.Length;
            double thickness = rec.Thickness;

           if(rec.Length <=0.0f||length_perp<=0.0f||thickness<=0.0f) return null;

           // BelowBoltRow is 1-based and may run from 1 to Count+1. This keeps the loop below
           // within distBoltRows.
           if(rec.BelowBoltRow<1||rec.BelowBoltRow-1>distBoltRows.Count)return null;

            double cent = top - plt_dtop;

           cent -=bolt_dy;

            for (int i = 0; i < rec.BelowBoltRow - 1; i++)
                cent -= distBoltRows[i];

            cent -= rec.DistanceBelow;

            // Vertical rise of the sloped piece, from the flat plate's underside down to the
            // bottom raised by the lower limit.
            double QAQC = Math.Abs(cent - thickness - bot- knlo_limit);
          
            double length = Math.Sqrt(QAQC * QAQC + length_perp * length_perp);
            if(length<=0.0f) return null;

            double ang = Math.Abs(Math.Acos(length_perp / length));
            // As in the record-offset overload, the sloped piece's thickness is the plate
            // thickness times the cosine of its slope.
            double length_depth = thickness * Math.Cos(ang);

            double xoff_up = 0f, xoff_lo = 0f, cl_up = 0f, cl_lo = 0f, cx = 0f, cx_lo = 0f;

            // RIGHT flush places the flat plate at the right end, and the sloped piece runs from
            // the raised bottom on the left up to the plate's underside. Otherwise the ends are
            // reversed.
            if (rec.Flush == StruMacFile.TRANSVERSE_FLUSH.RIGHT)
            {
                xoff_up = bot + knlo_limit;
                xoff_lo = cent - thickness;
                cl_up = rec.Cl;

                cx = cwh / 2f - rec.Length;
                cx_lo = -length_perp + cx;
            }
            else
            {
                xoff_up = cent - thickness;
                xoff_lo = bot + knlo_limit;                
                cl_lo = rec.Cl;

                cx = -cwh / 2f;
                cx_lo = cx + rec.Length;
            }
            BrepSolid brepUp = null,brepLo=null;
            // Unlike the record-offset overload, no shift across the web is applied. cwt_gap alone
            // gives the width across the web.
            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(rec.Length, rec.Width, rec.Thickness, cl_lo, cl_up, cent, cent, cwt_gap,
                BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper, out brepUp) == false) return null;

            if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(length_perp, rec.Width, length_depth, cl_up, cl_lo, xoff_up, xoff_lo, cwt_gap,
                BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Lower, out brepLo) == false) return null;

            brepUp.Transform(Matrix4.TranslationMatrix(new Vector3(cx, 0, cent)));
            brepLo.Transform(Matrix4.TranslationMatrix(new Vector3(cx_lo, 0, cent - thickness)));          
           
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(brepUp,brepLo);
        }
        /// <summary>
        /// Walks the bolt rows from 1 to Count+1, tracking each row's level. A plate is made only
        /// for rows that have an entry in rec.List, and it is placed that distance below the row.
        /// For example, rows at 440 and 360 with List {2: 25} give a single plate at 335.
        /// </summary>
        private BrepSolid CreateRibPlate(StruMacFile.Records.StruCntRibPlateRec rec, double cwh, double cwt_gap,
    double top, double plt_dtop, double bolt_dy, List<double> distBoltRows)
        {
            if (rec == null || rec.Present == false) return null;

            double cl_up = 0f, cl_lo = 0f, cx = 0f;
            switch (rec.Category)
            {
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFLEFT:
                    cl_up = rec.Cl;
                    cx = -cwh / 2f;
                    break;
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT:
                    cl_lo = rec.Cl;
                    cx = cwh / 2f - rec.Length;
                    break;
                default: return null;
            }

            List<BrepSolid> items = new List<BrepSolid>();
            BrepSolid brep;

            double cent = top - plt_dtop;

            cent -= bolt_dy;

            int rows = distBoltRows.Count + 1;

            for (int i = 1; i <= rows; i++)
            {
                // distBoltRows holds the gaps between consecutive rows, so row i is reached by
                // subtracting gap i-2 from row i-1's level.
                if (i > 1)
                    cent -= distBoltRows[i - 2];

                if (rec.List.ContainsKey(i) == true)
                {
                    double cent1 = cent - rec.List[i];
                    if (BIMConnect.Tools.BrepSolidGenerator.CreateTransverseStiffener(rec.Length, rec.Width, rec.Thickness, cl_lo, cl_up, cent1, cent1, cwt_gap,
                        BIMConnect.Tools.BrepSolidGenerator.TransverseOffsetLine.Upper, out brep) == true)
                    {
                        brep.Transform(Matrix4.TranslationMatrix(new Vector3(cx, 0, cent1)));
                        items.Add(brep);
                    }
                }
            }
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(items.ToArray());

        }
        /// <summary>
        /// Builds two plates, one on each side of the web, spanning from TopBoltRow to BotBoltRow
        /// and extended by LenAbove and LenBelow. Both rows must lie in 1 to Count+1, with the
        /// bottom row not above the top row.
        /// </summary>
        private BrepSolid CreateBackingPlatePlate(StruMacFile.Records.StruCntBackingPlateRec rec, double cwh, double cwt_gap,
            double top, double plt_dtop, double bolt_dy, List<double> distBoltRows)
        {
            if (rec == null || rec.Present == false) return null;
            if(rec.TopBoltRow<1||rec.TopBoltRow-1>distBoltRows.Count
                ||rec.BotBoltRow<rec.TopBoltRow ||rec.BotBoltRow<1||rec.BotBoltRow-1>distBoltRows.Count) return null;
            double cx = 0;
            switch (rec.Category)
            {
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFLEFT: cx = (-cwh / 2f) + (rec.Thickness / 2f); break;
                case StruMacFile.RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT: cx = (cwh / 2f) - (rec.Thickness / 2f); break;
                default: return null;
            }

            double ltop8 = top - plt_dtop;
            ltop8 -= bolt_dy;

            for (int i = 0; i < rec.TopBoltRow - 1; i++)
                ltop8 -= distBoltRows[i];

            // For example, rows at 440, 360 and 280, with TopBoltRow 1, BotBoltRow 3, LenAbove 30
            // and LenBelow 30, give a top of 470 and a bottom of 250, so the plate length is 220.
            double lbot8 = ltop8;

            for (int i = rec.TopBoltRow - 1; i < rec.BotBoltRow - 1; i++)
                lbot8 -= distBoltRows[i];

            ltop8 = ltop8 + rec.LenAbove;
            lbot8 = lbot8 - rec.LenBelow;

            BrepSolid brep_t = null, brep_b = null;
            if (BIMConnect.Tools.BrepSolidGenerator.CreatePlate(rec.Width, rec.Thickness, Math.Abs(ltop8 - lbot8), out brep_t) == false) return null;
            brep_b = brep_t.Clone();
            // The plates are placed at the extended top level. Each is moved outward by half its
            // width and half of cwt_gap, with no separate web offsets.
            brep_t.Transform(Matrix4.TranslationMatrix(new Vector3(cx, -rec.Width / 2f - cwt_gap / 2f, ltop8)));
            brep_b.Transform(Matrix4.TranslationMatrix(new Vector3(cx, rec.Width / 2f + cwt_gap / 2f, ltop8)));
            return BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(brep_t,brep_b);
        }
        #endregion

        #endregion



    }
}
