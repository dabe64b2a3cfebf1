/*
 * Builds the 3D solids for beam-to-column connections where a left and/or right beam meets a
 * column: an AISC flange-and-web-plate moment joint, an EC3 bolted end-plate joint and an EC3
 * welded joint. Each top-level builder reads section sizes from mBIMConnectFile and derives a
 * translation that puts each beam's parts at the column face (negative X for the left beam,
 * positive X for the right) and at a height taken from the beam's depth, slope and Yoffset. It
 * passes that translation to part builders, which make a solid in local coordinates, place it and
 * register it with AddSolid under the record's KeyWord, then confirm it with GetSolid on that key.
 * The left beam is handled before the right because the right side's offsets start from values the
 * left branch leaves. Column stiffeners are added last, using the transform set by whichever beam
 * was handled.
 */
using System;
using System.Collections.Generic;
using StruMacFile;
using StruMacFile.Records;
using TALLENEX.Shared.Geometry;
using BIMConnect.Tools;
using TALLENEX.Shared.Geometry.SolidModel;

namespace BIMConnect
{
    public partial class BIMConnectImport : global::TALLENEX.Applications.StruWalker.Controls.BaseImport
    {

        #region FAST AISC solids generation functions

        /// <summary>
        /// Places the AISC moment-joint plates and bolts for each beam that exists, then the column
        /// stiffeners. Any exception is caught and reported as false, so true only means the whole
        /// sequence ran, not that every part was created.
        /// </summary>
        private bool CreateB2CFRMomentAISCSolids()
        {
            try 
            {
                double Angle = 0;
                double HeightBeam = 0;
                double FlangeThicknessBeam = 0;
                double WebThicknessBeam = 0;
                double CutHeadBeam = 0;
                // Column, section and profile are read without null checks; if any is missing the
                // throw lands in the catch below and the method returns false.
                double HeightColumn = mBIMConnectFile.Column.Column.Section.Profile.Height;
                double FlangeThicknessColumn = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
                double Yoffset = 0;
                double OffsetZPlateLeft = 0;
                // Stays identity when neither beam exists, so the stiffeners are then placed at
                // the column origin.
                Matrix4 matColumn2Beam = Matrix4.Identity;

                // Beam left 
                if (mBIMConnectFile.BeamLeft != null)
                {
                    //Create solids
                    Yoffset = mBIMConnectFile.BeamLeft.Yoffset;
                    Angle = mBIMConnectFile.BeamLeft.Angle;
                    // Dividing by cos(angle) gives the vertical depth of a sloped beam at the
                    // column face; a 400 profile at 10° gives 400 / 0.9848 ≈ 406.2.
                    HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                    FlangeThicknessBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.FlangeThickness;
                    WebThicknessBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.WebThickness;
                    if (mBIMConnectFile.CutBeamLeft != null)
                    {
                        MEMBER_END_CUT_TYPES typeCutBeam = (MEMBER_END_CUT_TYPES)mBIMConnectFile.CutBeamLeft.TypeCutEnd;
                        // Relies on the enum's numeric order: any cut type other than CUT_NONE
                        // whose value does not exceed CUT_HEAD_SYM counts as a head cut, and its
                        // Sb setback moves the left parts further from the column face. Later
                        // types leave the setback at 0.
                        if (typeCutBeam != MEMBER_END_CUT_TYPES.CUT_NONE && typeCutBeam <= MEMBER_END_CUT_TYPES.CUT_HEAD_SYM)
                            CutHeadBeam = mBIMConnectFile.CutBeamLeft.Sb;
                    }

                    // Half the vertical beam depth plus the beam's rise across half the column
                    // depth; with depth 406.2, column 300 and 10°: 203.1 + 150 × 0.1763 ≈ 229.5.
                    OffsetZPlateLeft = 0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                    // Left-beam parts sit at the column's negative X face, pushed out by any
                    // head-cut setback.
                    Matrix4 matBeam2ColumnL = Matrix4.TranslationMatrix(new Vector3(-HeightColumn / 2 - CutHeadBeam, 0, OffsetZPlateLeft));

                    // With a left beam present, the stiffeners follow the left beam's height.
                    matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlateLeft));

                    // web
                    if (CreateWebPlateAISCSolids(mBIMConnectFile.PlateBmLeftWeb, WebThicknessBeam, matBeam2ColumnL))
                    {
                        // Bolts are added only after their web plate was registered, because their
                        // position is derived from that plate's width, thickness and setbacks.
                        CreateWebBoltsAISCSolidsFor(mBIMConnectFile.PlateBmLeftWeb,
                            mBIMConnectFile.BoltgridBmLeftWeb, WebThicknessBeam, matBeam2ColumnL);
                    }

                    // The upper clearance plate's thickness becomes the extra length given to the
                    // upper flange plate and its bolts. It falls back to 0 when the record is
                    // absent or its solid was not built. The lower flange always gets 0.
                    double LengthClrPlateLeftUp = mBIMConnectFile.PlateClrBeamLeftFlangeUp != null ? mBIMConnectFile.PlateClrBeamLeftFlangeUp.Plate.Thickness : 0.0;
                    if (!CreateBeamFlangeClearencePlateAISCSolids(mBIMConnectFile.PlateClrBeamLeftFlangeUp, LengthClrPlateLeftUp, HeightBeam, matBeam2ColumnL))
                        LengthClrPlateLeftUp = 0;
                    // Upper flange -+-
                    if (CreateFlangePlateAISCSolids(mBIMConnectFile.PlateBmLeftFlangeUp, HeightBeam, FlangeThicknessBeam, LengthClrPlateLeftUp, matBeam2ColumnL))
                    {
                        // Flange bolts get the same depth, flange thickness and clearance length
                        // as the plate they pass through.
                        CreateFlangeBoltsAISCSolidsFor(mBIMConnectFile.PlateBmLeftFlangeUp,
                            mBIMConnectFile.BoltgridBmLeftFlangeUp, HeightBeam, FlangeThicknessBeam, LengthClrPlateLeftUp, true, matBeam2ColumnL);
                    }

                    //Lower flange - +-
                    if (CreateFlangePlateAISCSolids(mBIMConnectFile.PlateBmLeftFlangeLo, HeightBeam, FlangeThicknessBeam, 0, matBeam2ColumnL))
                    {
                        CreateFlangeBoltsAISCSolidsFor(mBIMConnectFile.PlateBmLeftFlangeLo,
                            mBIMConnectFile.BoltgridBmLeftFlangeLo, HeightBeam, FlangeThicknessBeam, 0, true, matBeam2ColumnL);
                    }
                }

                // Beam right
                if (mBIMConnectFile.BeamRight != null)
                {
                    //Create solids
                    Yoffset = mBIMConnectFile.BeamRight.Yoffset - Yoffset;
                    // Yoffset now holds the right beam's Yoffset minus the left one's, or the
                    // right value alone when there is no left beam.
                    Angle = mBIMConnectFile.BeamRight.Angle;
                    HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                    FlangeThicknessBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.FlangeThickness;
                    WebThicknessBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.WebThickness;
                    // Reset is required; otherwise a left-beam setback would carry over to a right
                    // beam that has no head cut.
                    CutHeadBeam = 0;
                    if (mBIMConnectFile.CutBeamRight != null)
                    {
                        MEMBER_END_CUT_TYPES typeCutBeam = (MEMBER_END_CUT_TYPES)mBIMConnectFile.CutBeamRight.TypeCutEnd;
                        if (typeCutBeam != MEMBER_END_CUT_TYPES.CUT_NONE && typeCutBeam <= MEMBER_END_CUT_TYPES.CUT_HEAD_SYM)
                            CutHeadBeam = mBIMConnectFile.CutBeamRight.Sb;
                    }
                    // Rise of the right beam across half the column depth; used only when there is
                    // no left beam.
                    double init_off_holeR = 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                    // With a left beam, the right plates are placed relative to the left ones;
                    // left Yoffset 50, right 80 and left height 229.5 give 229.5 + 30 = 259.5.
                    double OffsetZPlateRight = OffsetZPlateLeft + Yoffset;
                    if (mBIMConnectFile.BeamLeft == null)
                    {
                        // With no left beam, the right beam's height is worked out the same way as
                        // the left's, and the stiffeners follow it.
                        OffsetZPlateRight = 0.5 * HeightBeam + init_off_holeR;
                        matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlateRight));
                    }

                    // Right-beam parts sit at the column's positive X face, pushed out by the
                    // right head-cut setback.
                    Matrix4 matBeam2ColumnR = Matrix4.TranslationMatrix(new Vector3(HeightColumn / 2 + CutHeadBeam, 0, OffsetZPlateRight));
                    //web
                    if (CreateWebPlateAISCSolids(mBIMConnectFile.PlateBmRightWeb, WebThicknessBeam, matBeam2ColumnR))
                    {
                        CreateWebBoltsAISCSolidsFor(mBIMConnectFile.PlateBmRightWeb,
                            mBIMConnectFile.BoltgridBmRightWeb, WebThicknessBeam, matBeam2ColumnR);
                    }

                    // Mirrors the left side: clearance plate thickness, or 0 when the record or
                    // its solid is missing.
                    double LengthClrPlateRightUp = mBIMConnectFile.PlateClrBeamRightFlangeUp != null ? mBIMConnectFile.PlateClrBeamRightFlangeUp.Plate.Thickness : 0.0;
                    if (!CreateBeamFlangeClearencePlateAISCSolids(mBIMConnectFile.PlateClrBeamRightFlangeUp, LengthClrPlateRightUp, HeightBeam, matBeam2ColumnR))
                        LengthClrPlateRightUp = 0;

                    // Upper flange -+-
                    if (CreateFlangePlateAISCSolids(mBIMConnectFile.PlateBmRightFlangeUp, HeightBeam, FlangeThicknessBeam, LengthClrPlateRightUp, matBeam2ColumnR))
                    {
                        CreateFlangeBoltsAISCSolidsFor(mBIMConnectFile.PlateBmRightFlangeUp,
                            mBIMConnectFile.BoltgridBmRightFlangeUp, HeightBeam, FlangeThicknessBeam, LengthClrPlateRightUp, true, matBeam2ColumnR);
                    }

                    //Lower flange - +-
                    if (CreateFlangePlateAISCSolids(mBIMConnectFile.PlateBmRightFlangeLo, HeightBeam, FlangeThicknessBeam, 0, matBeam2ColumnR))
                    {
                        CreateFlangeBoltsAISCSolidsFor(mBIMConnectFile.PlateBmRightFlangeLo,
                            mBIMConnectFile.BoltgridBmRightFlangeLo, HeightBeam, FlangeThicknessBeam, 0, true, matBeam2ColumnR);
                    }
                }

                //Column - stiffeners
                CreateColumnStiffenersAISCSolid(matColumn2Beam); 

                // Reached only if nothing threw; a part that was skipped or failed does not change
                // this result.
                return true;
            } catch   {
                // Solids added before the exception stay registered; this method does not remove
                // them.
                return false;
            }
        }

        /// <summary>
        /// Places the EC3 bolted end plates, their bolts and haunches for each beam, then the
        /// column stiffeners. Returns the last side processed: the right side's result when a right
        /// beam exists, otherwise the left's. Returns false when there is no beam or no end plate.
        /// Unlike the AISC builder, exceptions are not caught here.
        /// </summary>
        private bool CreateB2CBoltedEC3Solids()
        {
            bool retvalue = false; // no end plate bolts created

            double Angle = 0;
            double HeightBeam = 0;
            double ThicknessEndPlate = 0;
            double HeightColumn = mBIMConnectFile.Column.Column.Section.Profile.Height;
            double ThicknessColumnFlange = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double OffsetX = 0;
            double OffsetZ = 0;
            double OffsetY = 0;
            Matrix4 matColumn2Beam = Matrix4.Identity;
            // Bolt length table for the current side, fetched anew for each beam.
            IList<double> rbs = null;

            // Beam left 
            if (mBIMConnectFile.BeamLeft != null)
            {
                //Create solids

                OffsetY = mBIMConnectFile.BeamLeft.Yoffset;
                Angle = mBIMConnectFile.BeamLeft.Angle;
                HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                ThicknessEndPlate = mBIMConnectFile.EndPlateBmLeft != null ? mBIMConnectFile.EndPlateBmLeft.Plate.Thickness : 0;
                // Same height rule as the AISC joint: half the vertical beam depth plus the rise
                // across half the column depth.
                OffsetZ = (0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad));
                // Extra rise of the sloped beam across the end-plate thickness; added to the left
                // placement and to the stiffener transform.
                OffsetX = ThicknessEndPlate * Math.Tan(Angle * deg2rad);

                Matrix4 matBeam2ColumnL = Matrix4.TranslationMatrix(new Vector3(-HeightColumn / 2, 0, OffsetZ + OffsetX));
                matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZ + OffsetX));

                // Bolt lengths come from the left-side stiffener/backing-plate layout.
                rbs = CalculateBoltLenTableEC3(RIB_BACKING_PLATE_CATEGORY.STIFFLEFT);

                if (rbs == null)
                    rbs = new List<double>();
                // With no table, one length equal to end plate plus column flange thickness is
                // used; 20 + 15 gives 35.
                if (rbs.Count == 0)                
                    rbs.Add(ThicknessEndPlate + ThicknessColumnFlange); 

                // This result is replaced if a right beam follows.
                retvalue = CreateEndPlateBoltsEC3SolidsLeft(rbs, matBeam2ColumnL);                
            }

            // Beam right
            if (mBIMConnectFile.BeamRight != null)
            {
                // Right Yoffset minus left Yoffset, or the right value alone when there is no left
                // beam.
                OffsetY = mBIMConnectFile.BeamRight.Yoffset - OffsetY;
                Angle = mBIMConnectFile.BeamRight.Angle;
                HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                ThicknessEndPlate = mBIMConnectFile.EndPlateBmRight != null ? mBIMConnectFile.EndPlateBmRight.Plate.Thickness : 0;
                // Rise across the end plate plus half the column depth; used only for a right beam
                // without a left one.
                OffsetX = (ThicknessEndPlate + HeightColumn / 2) * Math.Tan(Angle * deg2rad);

                //Create solids

                double OffsetZPlate = OffsetZ + OffsetY + ThicknessEndPlate * Math.Tan(Angle * deg2rad);
                // A right beam alone gets its own height; depth 406.2, plate 20, column 300 at 10°
                // give 203.1 + 170 × 0.1763 ≈ 233.1.
                if (mBIMConnectFile.BeamLeft == null)
                {
                    OffsetZPlate = 0.5 * HeightBeam + OffsetX;
                    matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlate));
                }

                Matrix4 matBeam2ColumnR = Matrix4.TranslationMatrix(new Vector3(HeightColumn / 2, 0, OffsetZPlate));

                // Bolt lengths for the right side come from the right-side stiffener/backing-plate
                // layout.
                rbs = CalculateBoltLenTableEC3(RIB_BACKING_PLATE_CATEGORY.STIFFRIGHT);

                if (rbs == null)
                    rbs = new List<double>();
                if (rbs.Count == 0)
                    rbs.Add(ThicknessEndPlate + ThicknessColumnFlange);

                // Overwrites any left-side result.
                retvalue = CreateEndPlateBoltsEC3SolidsRight(rbs, matBeam2ColumnR);
            }

            //Column - stiffeners
            CreateColumnStiffenersEC3Solid(matColumn2Beam);

            return retvalue;
        }

        /// <summary>
        /// For the welded EC3 joint, only the height of the column stiffeners is worked out; no
        /// beam-side solids are made here. Returns true unless something throws.
        /// </summary>
        private bool CreateB2CWeldedEC3Solids()
        {
            double Angle = 0;
            double HeightBeam = 0;
            double OffsetY = 0;
            double OffsetZ = 0;
            double HeightColumn = mBIMConnectFile.Column.Column.Section.Profile.Height;
            double ThicknessColumnFlange = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            Matrix4 matColumn2Beam = Matrix4.Identity;

            // Beam left 
            if (mBIMConnectFile.BeamLeft != null)
            {
                //Create solids

                OffsetY = mBIMConnectFile.BeamLeft.Yoffset;
                Angle = mBIMConnectFile.BeamLeft.Angle;
                HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);

                // Same height rule as the other joints: half the vertical depth plus the rise
                // across half the column depth.
                OffsetZ = (0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad));
                matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZ));
            }			

            // Beam right
            if (mBIMConnectFile.BeamRight != null)
            {
                OffsetY = mBIMConnectFile.BeamRight.Yoffset - OffsetY;
                Angle = mBIMConnectFile.BeamRight.Angle;
                HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);

                double OffsetZPlate = OffsetZ + OffsetY;

                if (mBIMConnectFile.BeamLeft == null)
                {
                    // With no left beam, the stiffeners follow the right beam's own height.
                    OffsetZPlate = 0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                    matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlate));
                }
            }

            //Column - stiffeners
            CreateColumnStiffenersEC3Solid(matColumn2Beam);

            // Always true once the stiffener call returns.
            return true;
        }

        #region Solid to member assembly

        /// <summary>
        /// Adds the left end plate, its bolt table and any haunch, all placed through one combined
        /// transform from t. Reports whether the end plate solid is registered under its key.
        /// boltlen is the per-row bolt length list prepared by the caller.
        /// </summary>
        private bool CreateEndPlateBoltsEC3SolidsLeft(IList<double> boltlen, Matrix4 t)
        {
            if (mBIMConnectFile.EndPlateBmLeft == null)
                return false;

            double angle = mBIMConnectFile.BeamLeft.Angle;
            double height = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(angle * deg2rad);
            double dy = mBIMConnectFile.EndPlateBmLeft.Dtop;
            double thickness = mBIMConnectFile.EndPlateBmLeft.Plate.Thickness;
            // A 180° rotation about Z, placed between t and the plate's own offset, mirrors the
            // left end plate, its bolts and its haunch to face the left beam. The right-side
            // method builds the same product without it.
            Matrix4 matFlipX = Matrix4.RotationMatrix(Matrix3.ZRotation(Math.PI));
            // The plate's own offset is its thickness along local X and Dtop downwards, so the
            // plate's top centre starts Dtop below the transform origin.
            Matrix4 matEndPlate2BeamLeft = t * matFlipX * Matrix4.TranslationMatrix(new Vector3(thickness, 0, -dy));
            AddSolid(mBIMConnectFile.EndPlateBmLeft.KeyWord, CreatePlateEx(mBIMConnectFile.EndPlateBmLeft.Plate,
                PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft);

            // End plate- bolts

            if (mBIMConnectFile.BoltgridTableEndPlateLeft != null)
            {
                // Relative to the plate, the bolt table moves along Z by bolt diameter minus the
                // table's Dy; diameter 20 and Dy 60 give −40.
                Matrix4 matBoltGrid2EndPlate = Matrix4.TranslationMatrix(new
                    Vector3(0, 0, mBIMConnectFile.BoltgridTableEndPlateLeft.Bolt.Diameter - mBIMConnectFile.BoltgridTableEndPlateLeft.Dy));
                AddSolid(mBIMConnectFile.BoltgridTableEndPlateLeft.KeyWord, CreateBoltGridTableExLengths(mBIMConnectFile.BoltgridTableEndPlateLeft, boltlen,
                    PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft * matBoltGrid2EndPlate);
            }

            if (mBIMConnectFile.HaunchLeft != null)
            {
                // Combined with the plate's own −Dtop, this shift of −height + Dtop places the
                // haunch at −height. That is the underside of the beam's vertical depth in t's
                // frame, at the plate's X offset.
                Matrix4 matHaunch2EndPlate = Matrix4.TranslationMatrix(new Vector3(0, 0, -height + dy));
                AddSolid(mBIMConnectFile.HaunchLeft.KeyWord, CreateHaunch(mBIMConnectFile.HaunchLeft, angle),
                    matEndPlate2BeamLeft * matHaunch2EndPlate);    
            }

            // Checks the registry rather than the built solid, so true means an end plate solid
            // exists under that key.
            return GetSolid(mBIMConnectFile.EndPlateBmLeft.KeyWord) != null; // yep, end plate bolts
        }

        /// <summary>
        /// Right-side counterpart with the same steps, the right-side records and no mirroring
        /// rotation.
        /// </summary>
        private bool CreateEndPlateBoltsEC3SolidsRight(IList<double> boltlen, Matrix4 t)
        {
            if (mBIMConnectFile.EndPlateBmRight == null)
                return false;

            double angle = mBIMConnectFile.BeamRight.Angle;
            double height = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(angle * deg2rad);
            double dy = mBIMConnectFile.EndPlateBmRight.Dtop;
            double thickness = mBIMConnectFile.EndPlateBmRight.Plate.Thickness;
            // The plate offset is the same as on the left side, but without the rotation it is not
            // mirrored.
            Matrix4 matEndPlate2BeamLeft = t * Matrix4.TranslationMatrix(new Vector3(thickness, 0, -dy));
            AddSolid(mBIMConnectFile.EndPlateBmRight.KeyWord, CreatePlateEx(mBIMConnectFile.EndPlateBmRight.Plate,
                PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft);

            // End plate -bolts

            if (mBIMConnectFile.BoltgridTableEndPlateRight != null)
            {
                // Same bolt-table shift as the left side: bolt diameter minus Dy along Z.
                Matrix4 matBoltGrid2EndPlate = Matrix4.TranslationMatrix(new
                    Vector3(0, 0, mBIMConnectFile.BoltgridTableEndPlateRight.Bolt.Diameter - mBIMConnectFile.BoltgridTableEndPlateRight.Dy));
                AddSolid(mBIMConnectFile.BoltgridTableEndPlateRight.KeyWord, CreateBoltGridTableExLengths(mBIMConnectFile.BoltgridTableEndPlateRight, boltlen, 
                    PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft * matBoltGrid2EndPlate);
            }

            if (mBIMConnectFile.HaunchRight != null)
            {
                // Places the right haunch at −height in t's frame, as on the left side.
                Matrix4 matHaunch2EndPlate = Matrix4.TranslationMatrix(new Vector3(0, 0, -height + dy));
                AddSolid(mBIMConnectFile.HaunchRight.KeyWord, CreateHaunch(mBIMConnectFile.HaunchRight, angle),
                    matEndPlate2BeamLeft * matHaunch2EndPlate);
        }

            return GetSolid(mBIMConnectFile.EndPlateBmRight.KeyWord) != null; // yep, end plate bolts
        }

        #endregion

        #region Solids to member assembly

        /// <summary>
        /// AISC end-plate variant: one bolt length for all bolts, a grid laid out from the beam's
        /// vertical depth and flange thickness, and optional end-plate stiffeners in place of a
        /// haunch.
        /// </summary>
        private bool CreateEndPlateBoltsAISCSolidsLeft(double boltlen, Matrix4 t)
        {
            if (mBIMConnectFile.EndPlateBmLeft == null)
                return false;

            double angle = mBIMConnectFile.BeamLeft.Angle;
            double height = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(angle * deg2rad);
            // Flange thickness is divided by cos(angle) like the depth, giving its vertical extent
            // at the plate.
            double tbf = mBIMConnectFile.BeamLeft.Beam.Section.Profile.FlangeThickness / Math.Cos(angle * deg2rad);
            double dy = mBIMConnectFile.EndPlateBmLeft.Dtop;
            double hp = mBIMConnectFile.EndPlateBmLeft.Plate.Height;
            double thickness = mBIMConnectFile.EndPlateBmLeft.Plate.Thickness;
            Matrix4 matFlipX = Matrix4.RotationMatrix(Matrix3.ZRotation(Math.PI));
            // Same mirrored placement as the EC3 left plate: 180° about Z, then thickness along X
            // and Dtop downwards.
            Matrix4 matEndPlate2BeamLeft = t * matFlipX * Matrix4.TranslationMatrix(new Vector3(thickness, 0, -dy));
            AddSolid(mBIMConnectFile.EndPlateBmLeft.KeyWord, CreatePlateEx(mBIMConnectFile.EndPlateBmLeft.Plate,
                PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft);

            // End plate- bolts

            if (mBIMConnectFile.EndBoltgridBmLeft != null)
            {
                // Unlike the EC3 table, this layout's shift along Z uses bolt diameter minus Dx.
                Matrix4 matBoltGrid2EndPlate = Matrix4.TranslationMatrix(new
                    Vector3(0, 0, mBIMConnectFile.EndBoltgridBmLeft.Bolt.Diameter - mBIMConnectFile.EndBoltgridBmLeft.Dx));
                AddSolid(mBIMConnectFile.EndBoltgridBmLeft.KeyWord, CreateBoltGridLayoutEx(mBIMConnectFile.EndBoltgridBmLeft,
                    height, tbf, boltlen, PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamLeft * matBoltGrid2EndPlate);
            }

            if (mBIMConnectFile.StiffEndPlateLeft != null)
            {
                // Stiffeners are sized by the plate height, lie in the XZ plane and share the
                // plate's transform.
                AddSolid(mBIMConnectFile.StiffEndPlateLeft.KeyWord, CreateEndPlateStiffenersEx(mBIMConnectFile.StiffEndPlateLeft, hp,
                    PLANE_SURFACE.XZ, PLANE_SURFACE.XZ, ORIGIN.CenterTop), matEndPlate2BeamLeft);
            }

            return GetSolid(mBIMConnectFile.EndPlateBmLeft.KeyWord) != null; // yep, end plate bolts
        }

        /// <summary>
        /// Right-side counterpart of the AISC end plate, without the mirroring rotation.
        /// </summary>
        private bool CreateEndPlateBoltsAISCSolidsRight(double boltlen, Matrix4 t)
        {
            if (mBIMConnectFile.EndPlateBmRight == null)
                return false;

            double angle = mBIMConnectFile.BeamRight.Angle;
            double height = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(angle * deg2rad);
            double tbf = mBIMConnectFile.BeamRight.Beam.Section.Profile.FlangeThickness / Math.Cos(angle * deg2rad);
            double dy = mBIMConnectFile.EndPlateBmRight.Dtop;
            double hp = mBIMConnectFile.EndPlateBmRight.Plate.Height;
            double thickness = mBIMConnectFile.EndPlateBmRight.Plate.Thickness;
            Matrix4 matEndPlate2BeamRight = t * Matrix4.TranslationMatrix(new Vector3(thickness, 0, -dy));
            AddSolid(mBIMConnectFile.EndPlateBmRight.KeyWord, CreatePlateEx(mBIMConnectFile.EndPlateBmRight.Plate,
                PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamRight);

            // End plate- bolts

            if (mBIMConnectFile.EndBoltgridBmRight != null)
            {
                Matrix4 matBoltGrid2EndPlate = Matrix4.TranslationMatrix(new
                    Vector3(0, 0, mBIMConnectFile.EndBoltgridBmRight.Bolt.Diameter - mBIMConnectFile.EndBoltgridBmRight.Dx));
                AddSolid(mBIMConnectFile.EndBoltgridBmRight.KeyWord, CreateBoltGridLayoutEx(mBIMConnectFile.EndBoltgridBmRight,
                    height, tbf, boltlen, PLANE_SURFACE.YZ, PLANE_SURFACE.YZ, ORIGIN.CenterTop), matEndPlate2BeamRight * matBoltGrid2EndPlate);
            }

            if (mBIMConnectFile.StiffEndPlateRight != null)
            {
                AddSolid(mBIMConnectFile.StiffEndPlateRight.KeyWord, CreateEndPlateStiffenersEx(mBIMConnectFile.StiffEndPlateRight, hp,
                    PLANE_SURFACE.XZ, PLANE_SURFACE.XZ, ORIGIN.CenterTop), matEndPlate2BeamRight);
            }

            return GetSolid(mBIMConnectFile.EndPlateBmRight.KeyWord) != null; // yep, end plate bolts
        }

        /// <summary>
        /// Builds the beam-web plate on one or both faces of the web, merges the copies, registers
        /// the result under the record's key and reports whether it is registered.
        /// </summary>
        private bool CreateWebPlateAISCSolids(StruCntPlateBeamWebRec rec, double tw, Matrix4 t)
        {
            if (rec == null)
                return false;

            // Left-beam web plates extend toward negative X, all others toward positive X.
            double sign = rec is StruCntPlateBeamLeftWebRec ? -1 : 1;

            // Both frames use the same axes and differ only in Y, by plate thickness plus web
            // thickness, so the copies sit on opposite faces of a web tw thick; tw 10 and plate 12
            // give −17 and 5. Along X the origin is half the plate width minus Dend; along Z it is
            // half the plate height below −Dtop.
            CoordinateSystem cs1 = new CoordinateSystem(Vector3.XAxis, Vector3.ZAxis, -Vector3.YAxis,
               new Vector3(sign * (rec.Plate.Width / 2 - rec.Dend), -rec.Plate.Thickness - tw / 2, -rec.Plate.Height / 2 - rec.Dtop));
            CoordinateSystem cs2 = new CoordinateSystem(Vector3.XAxis, Vector3.ZAxis, -Vector3.YAxis,
                new Vector3(sign * (rec.Plate.Width / 2 - rec.Dend), tw / 2, -rec.Plate.Height / 2 - rec.Dtop));

            BrepSolid plate = CreatePlate(rec.Plate);

            if (plate == null)
                return false;

            // WEB_LEFT keeps only the second placement, WEB_RIGHT only the first, and any other
            // side keeps both. The first gets a clone so the two placements move separate solids.
            BrepSolid p1 = rec.Side != WEB_SIDE_FLAG.WEB_LEFT ? plate.Clone() : null;
            BrepSolid p2 = rec.Side != WEB_SIDE_FLAG.WEB_RIGHT ? plate : null;

            if (p1 != null)
                p1.TransformLocalToGlobal(cs1);
            if (p2 != null)
                p2.TransformLocalToGlobal(cs2);

            // Either input may be null here when only one side is kept.
            plate = BIMConnect.Tools.BrepSolidOperations.MergeBrepSolids(p1, p2);

            AddSolid(rec.KeyWord, plate, t);
            return GetSolid(rec.KeyWord) != null;
        }

        /// <summary>
        /// Places the bolt grid through a beam-web plate. Returns false when the plate is missing
        /// or not in NORMAL_CONDITION, when the grid is missing, or when no bolt solid could be
        /// built.
        /// </summary>
        private bool CreateWebBoltsAISCSolidsFor(StruCntPlateBeamWebRec plate, StruCntBoltgridSymmetricalRec rec,
            double tw, Matrix4 t)
        {
            if (plate == null || plate.Condition != CONDITION_FLAGS.NORMAL_CONDITION || rec == null)
                return false;

            // Grip length is the web plus one plate, or two plates for WEBS_RIGHT_LEFT; plate 10
            // and web 8 give 18 or 28.
            double dy = (plate.Side == WEB_SIDE_FLAG.WEBS_RIGHT_LEFT ? 2 : 1) * plate.Plate.Thickness + tw;
            double sign1 = rec is StruCntBoltgridBmLeftWebRec ? 1 : -1;
            double sign2 = plate.Side == WEB_SIDE_FLAG.WEB_LEFT ? 1 : -1;
            double sign3 = plate is StruCntPlateBeamLeftWebRec ? -1 : 1;

            // dd is 0 when grid and plate belong to the same beam side (the signs +1 and −1
            // cancel) and 1 when they differ.
            double dd = Math.Abs(sign1 + sign3) / 2.0;

            Vector3 v1 = new Vector3(sign1 * rec.Width / 2, 0, -rec.Height / 2);
            // dd picks the X reference: Width − Dend for dd 0, or Dend alone for dd 1, less the
            // grid's Dx, directed by −sign1. Y is web half-thickness plus plate thickness on the
            // side given by sign2. Z drops by Dtop plus Dy. v1 adds half the grid width along X
            // and minus half its height along Z.
            Vector3 v2 = new Vector3(-sign1 * ((1.0 - dd) * (plate.Plate.Width - plate.Dend) + dd * plate.Dend - rec.Dx),
                sign2 * (plate.Plate.Thickness + tw / 2), -plate.Dtop - rec.Dy);
            // The frame's X and Z axes flip with sign2, turning the grid toward the side chosen by
            // plate.Side; WEBS_RIGHT_LEFT takes the same direction as WEB_RIGHT.
            CoordinateSystem cs = new CoordinateSystem(-sign2 * Vector3.XAxis, Vector3.ZAxis, sign2 * Vector3.YAxis, v1 + v2);

            // Bolts are built with the grip length dy worked out above.
            BrepSolid bolts = CreateBoltGridSymmetrical(rec, dy);
            if (bolts == null)
                return false;
            bolts.TransformLocalToGlobal(cs);

            AddSolid(rec.KeyWord, bolts, t);
            return GetSolid(rec.KeyWord) != null;
        }

        /// <summary>
        /// Column-web rib overload: same one- or two-sided placement as the beam-web plate. Its
        /// frames use different axes, have no X offset and put the origin at −Width/2 + Dend along
        /// Z.
        /// </summary>
        private bool CreateWebPlateAISCSolids(StruCntPlateColumnWebRec rec, double tw, Matrix4 t)
        {
            if (rec == null)
                return false;

            CoordinateSystem cs1 = new CoordinateSystem(Vector3.ZAxis, -Vector3.XAxis, -Vector3.YAxis,
                new Vector3(0, -rec.Plate.Thickness - tw / 2, -rec.Plate.Width / 2 + rec.Dend));
            CoordinateSystem cs2 = new CoordinateSystem(Vector3.ZAxis, -Vector3.XAxis, -Vector3.YAxis,
                new Vector3(0, tw / 2, -rec.Plate.Width / 2 + rec.Dend));

            BrepSolid rib = CreatePlate(rec.Plate);

            if (rib == null)
                return false;

            // Same side rule as the beam-web plate: WEB_LEFT keeps only the second placement,
            // WEB_RIGHT only the cloned first.
            BrepSolid r1 = rec.Side != WEB_SIDE_FLAG.WEB_LEFT ? rib.Clone() : null;
            BrepSolid r2 = rec.Side != WEB_SIDE_FLAG.WEB_RIGHT ? rib : null;

            if (r1 != null)
                r1.TransformLocalToGlobal(cs1);
            if (r2 != null)
                r2.TransformLocalToGlobal(cs2);

            // Merged like the beam-web plate; one input is null when only one side is kept.
            rib = BrepSolidOperations.MergeBrepSolids(r1, r2);
            AddSolid(rec.KeyWord, rib, t);
            return GetSolid(rec.KeyWord) != null;
        }

        #endregion

        #endregion
    }
}
