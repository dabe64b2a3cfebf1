/*
 * Builds B-rep solids for the parts of each kind of connection and stores them by record keyword.
 * Each Create…Solids method looks at which beams or columns the file holds, derives a translation
 * from the joint to the parts from section depths, beam slopes, vertical offsets and plate
 * thicknesses, and passes it to the per-part builders. AddSolid moves each solid by its matrix
 * before storing it, so a later solid with the same key replaces an earlier one. The methods
 * report whether anything was built; those wrapped in try return false on any exception.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StruMacFile;
using StruMacFile.Records;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using BIMConnect.Tools;

namespace BIMConnect
{
    public partial class BIMConnectImport : TALLENEX.Applications.StruWalker.Controls.BaseImport
    {
        #region Solid store

        /// <summary>
        /// Moves the solid by t and stores it under the key, replacing an earlier one. A missing
        /// or empty solid is not stored.
        /// </summary>
        private void AddSolid(string key, BrepSolid solid, Matrix4 t)
        {
            // A null or empty key and solids without lumps are ignored, so GetSolid later returns
            // null for them.
            if (string.IsNullOrEmpty(key) || solid == null || solid.LumpList.Count == 0)
                return;
            // t is applied to the solid object that was passed in before that object is stored.
            solid.Transform(t);
            m_SolidObjects[key] = solid;
        }

        private BrepSolid GetSolid(string key)
        {
            BrepSolid solid;
            // A null key or an unset store gives null instead of throwing.
            if (key == null || m_SolidObjects == null || !m_SolidObjects.TryGetValue(key, out solid))
                return null;
            return solid;
        }

        #endregion

        #region Beam to column

        /// <summary>
        /// AISC extended end plates with their bolt layouts and stiffeners on each beam present,
        /// then the column stiffeners. The bolts grip the end plate and the column flange.
        /// </summary>
        private bool CreateB2CEndPlateAISCSolids()
        {
            bool retvalue = false;
            double Angle = 0;
            double HeightBeam = 0;
            double ThicknessEndPlate = 0;
            // The column record is read before any check, so this method needs the file to hold a
            // column.
            double HeightColumn = mBIMConnectFile.Column.Column.Section.Profile.Height;
            double ThicknessColumnFlange = mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double OffsetZ = 0;
            double OffsetY = 0;
            Matrix4 matColumn2Beam = Matrix4.Identity;

            if (mBIMConnectFile.BeamLeft != null)
            {
                OffsetY = mBIMConnectFile.BeamLeft.Yoffset;
                Angle = mBIMConnectFile.BeamLeft.Angle;
                // Dividing by the cosine gives the vertical depth of a sloped beam: a 400 deep
                // beam at 60 degrees spans 800 vertically.
                HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                ThicknessEndPlate = mBIMConnectFile.EndPlateBmLeft != null ? mBIMConnectFile.EndPlateBmLeft.Plate.Thickness : 0;
                // Half the vertical depth plus the rise over half the column depth; at 0 degrees
                // this is 0.5 * HeightBeam.
                OffsetZ = 0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                // The sloped end plate moves the plate's top up by its thickness times tan(Angle).
                double OffsetX = ThicknessEndPlate * Math.Tan(Angle * deg2rad);

                // The left plate sits on the column face at minus half the column depth.
                Matrix4 matBeam2ColumnL = Matrix4.TranslationMatrix(new Vector3(-HeightColumn / 2, 0, OffsetZ + OffsetX));
                // The column stiffeners use the same height as the left plate.
                matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZ + OffsetX));
                // The bolts grip the end plate and the column flange together, so their grip is
                // the sum of the two thicknesses; |= makes the result true if either side built
                // bolts.
                retvalue |= CreateEndPlateBoltsAISCSolidsLeft(ThicknessEndPlate + ThicknessColumnFlange, matBeam2ColumnL);
            }

            if (mBIMConnectFile.BeamRight != null)
            {
                // OffsetY becomes the right beam's Yoffset minus the left one's, or the right
                // one's alone when there is no left beam.
                OffsetY = mBIMConnectFile.BeamRight.Yoffset - OffsetY;
                Angle = mBIMConnectFile.BeamRight.Angle;
                HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                ThicknessEndPlate = mBIMConnectFile.EndPlateBmRight != null ? mBIMConnectFile.EndPlateBmRight.Plate.Thickness : 0;

                // With a left beam, the right plate height follows the left one, shifted by the
                // difference in Yoffset plus this plate's slope term.
                double OffsetZPlate = OffsetZ + OffsetY + ThicknessEndPlate * Math.Tan(Angle * deg2rad);
                if (mBIMConnectFile.BeamLeft == null)
                {
                    // Without a left beam, the height comes from the right beam alone, and the
                    // stiffeners follow it.
                    OffsetZPlate = 0.5 * HeightBeam + (ThicknessEndPlate + HeightColumn / 2) * Math.Tan(Angle * deg2rad);
                    matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlate));
                }

                Matrix4 matBeam2ColumnR = Matrix4.TranslationMatrix(new Vector3(HeightColumn / 2, 0, OffsetZPlate));
                retvalue |= CreateEndPlateBoltsAISCSolidsRight(ThicknessEndPlate + ThicknessColumnFlange, matBeam2ColumnR);
            }

            // The stiffeners are built even when neither beam is present, and then stay at the
            // identity position.
            CreateColumnStiffenersAISCSolid(matColumn2Beam);

            return retvalue;
        }

        /// <summary>
        /// Beams with directly welded flanges: only the web plates and their bolts are built for
        /// each beam present, placed like those of the flange plated connection, then the column
        /// stiffeners.
        /// </summary>
        private bool CreateB2CFRMDirectAISCSolids()
        {
            // Any exception while building turns into a false result.
            try
            {
                double HeightColumn = mBIMConnectFile.Column.Column.Section.Profile.Height;
                double OffsetZLeft = 0;
                Matrix4 matColumn2Beam = Matrix4.Identity;

                if (mBIMConnectFile.BeamLeft != null)
                {
                    double Angle = mBIMConnectFile.BeamLeft.Angle;
                    double HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                    double WebThicknessBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.WebThickness;
                    OffsetZLeft = 0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                    // A head cut sets the web plate back from the column face by its Sb value.
                    Matrix4 matBeam2ColumnL = Matrix4.TranslationMatrix(new Vector3(-HeightColumn / 2 - CutHead(mBIMConnectFile.CutBeamLeft), 0, OffsetZLeft));
                    matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZLeft));
                    // Web bolts are made only when the web plate was built.
                    if (CreateWebPlateAISCSolids(mBIMConnectFile.PlateBmLeftWeb, WebThicknessBeam, matBeam2ColumnL))
                        CreateWebBoltsAISCSolidsFor(mBIMConnectFile.PlateBmLeftWeb, mBIMConnectFile.BoltgridBmLeftWeb, WebThicknessBeam, matBeam2ColumnL);
                }

                if (mBIMConnectFile.BeamRight != null)
                {
                    double Angle = mBIMConnectFile.BeamRight.Angle;
                    double HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                    double WebThicknessBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.WebThickness;
                    // The right beam's height is the left one's shifted by the difference of their
                    // Yoffsets.
                    double OffsetZRight = OffsetZLeft + mBIMConnectFile.BeamRight.Yoffset - (mBIMConnectFile.BeamLeft != null ? mBIMConnectFile.BeamLeft.Yoffset : 0);
                    if (mBIMConnectFile.BeamLeft == null)
                    {
                        OffsetZRight = 0.5 * HeightBeam + 0.5 * HeightColumn * Math.Tan(Angle * deg2rad);
                        matColumn2Beam = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZRight));
                    }
                    Matrix4 matBeam2ColumnR = Matrix4.TranslationMatrix(new Vector3(HeightColumn / 2 + CutHead(mBIMConnectFile.CutBeamRight), 0, OffsetZRight));
                    if (CreateWebPlateAISCSolids(mBIMConnectFile.PlateBmRightWeb, WebThicknessBeam, matBeam2ColumnR))
                        CreateWebBoltsAISCSolidsFor(mBIMConnectFile.PlateBmRightWeb, mBIMConnectFile.BoltgridBmRightWeb, WebThicknessBeam, matBeam2ColumnR);
                }

                CreateColumnStiffenersAISCSolid(matColumn2Beam);
                // True whenever no exception occurred, even if no part was built.
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// Sb of a head cut, which sets the beam back from the column face; 0 for other cuts.
        /// </summary>
        private static double CutHead(StruCntCutMemberRec cut)
        {
            if (cut == null)
                return 0;
            // This relies on the enum order: any type above CUT_NONE up to and including
            // CUT_HEAD_SYM counts as a head cut, and later types give 0.
            MEMBER_END_CUT_TYPES type = (MEMBER_END_CUT_TYPES)cut.TypeCutEnd;
            return type != MEMBER_END_CUT_TYPES.CUT_NONE && type <= MEMBER_END_CUT_TYPES.CUT_HEAD_SYM ? cut.Sb : 0;
        }

        #endregion

        #region Splices

        /// <summary>
        /// Web and flange splice plates across the joint, drawn from the joint at the top of the
        /// left beam. Each plate is the left beam's record; the left and right bolt grids go
        /// through it on either side of the joint. A welded splice has no grids.
        /// </summary>
        private bool CreateBeamSpliceAISCSolids()
        {
            try
            {
                // The left beam is preferred; if neither beam exists, the null access throws, and
                // the catch returns false.
                StruCntBeamRec beam = mBIMConnectFile.BeamLeft ?? mBIMConnectFile.BeamRight;
                double HeightBeam = beam.Beam.Section.Profile.Height / Math.Cos(beam.Angle * deg2rad);
                double tf = beam.Beam.Section.Profile.FlangeThickness;
                double tw = beam.Beam.Section.Profile.WebThickness;
                // Every splice part is placed from half the beam's vertical depth above the joint.
                Matrix4 t = Matrix4.TranslationMatrix(new Vector3(0, 0, 0.5 * HeightBeam));

                // One web plate serves both sides, so the left and right bolt grids are placed
                // through the same plate.
                StruCntPlateBeamWebRec web = mBIMConnectFile.PlateBmLeftWeb ?? mBIMConnectFile.PlateBmRightWeb;
                if (CreateWebPlateAISCSolids(web, tw, t))
                {
                    CreateWebBoltsAISCSolidsFor(web, mBIMConnectFile.BoltgridBmLeftWeb, tw, t);
                    CreateWebBoltsAISCSolidsFor(web, mBIMConnectFile.BoltgridBmRightWeb, tw, t);
                }

                // The same left-first choice applies to the upper and lower flange plates.
                StruCntPlateBeamFlangeRec up = mBIMConnectFile.PlateBmLeftFlangeUp ?? mBIMConnectFile.PlateBmRightFlangeUp;
                if (CreateFlangePlateAISCSolids(up, HeightBeam, tf, 0, t))
                {
                    CreateFlangeBoltsAISCSolidsFor(up, mBIMConnectFile.BoltgridBmLeftFlangeUp, HeightBeam, tf, 0, true, t);
                    CreateFlangeBoltsAISCSolidsFor(up, mBIMConnectFile.BoltgridBmRightFlangeUp, HeightBeam, tf, 0, true, t);
                }

                StruCntPlateBeamFlangeRec lo = mBIMConnectFile.PlateBmLeftFlangeLo ?? mBIMConnectFile.PlateBmRightFlangeLo;
                if (CreateFlangePlateAISCSolids(lo, HeightBeam, tf, 0, t))
                {
                    CreateFlangeBoltsAISCSolidsFor(lo, mBIMConnectFile.BoltgridBmLeftFlangeLo, HeightBeam, tf, 0, true, t);
                    CreateFlangeBoltsAISCSolidsFor(lo, mBIMConnectFile.BoltgridBmRightFlangeLo, HeightBeam, tf, 0, true, t);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        /// <summary>
        /// End plate splice: the two end plates meet at the joint and one bolt length grips both.
        /// Intermittent flange cover plates get their bolts at both corners.
        /// </summary>
        private bool CreateBeamSpliceEC3Solids()
        {
            bool retvalue = false;
            double OffsetZ = 0;
            double OffsetY = 0;
            // A missing end plate counts as zero thickness.
            double tl = mBIMConnectFile.EndPlateBmLeft != null ? mBIMConnectFile.EndPlateBmLeft.Plate.Thickness : 0;
            double tr = mBIMConnectFile.EndPlateBmRight != null ? mBIMConnectFile.EndPlateBmRight.Plate.Thickness : 0;
            // One grip length, the sum of both end plates, is shared by the bolts on both sides.
            List<double> rbs = new List<double> { tl + tr };

            if (mBIMConnectFile.BeamLeft != null)
            {
                OffsetY = mBIMConnectFile.BeamLeft.Yoffset;
                double Angle = mBIMConnectFile.BeamLeft.Angle;
                double HeightBeam = mBIMConnectFile.BeamLeft.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                OffsetZ = 0.5 * HeightBeam;
                // The end plate bolts include the slope term for the left plate's thickness; the
                // flange plates below are placed without it.
                Matrix4 matL = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZ + tl * Math.Tan(Angle * deg2rad)));
                retvalue |= CreateEndPlateBoltsEC3SolidsLeft(rbs, matL);
                CreateFlangePlatesEC3Solids(mBIMConnectFile.BeamLeft, mBIMConnectFile.PlateBmLeftFlangeUp, mBIMConnectFile.BoltgridBmLeftFlangeUp,
                    mBIMConnectFile.PlateBmLeftFlangeLo, mBIMConnectFile.BoltgridBmLeftFlangeLo, Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZ)));
            }

            if (mBIMConnectFile.BeamRight != null)
            {
                OffsetY = mBIMConnectFile.BeamRight.Yoffset - OffsetY;
                double Angle = mBIMConnectFile.BeamRight.Angle;
                double HeightBeam = mBIMConnectFile.BeamRight.Beam.Section.Profile.Height / Math.Cos(Angle * deg2rad);
                // With a left beam, the right side follows the left height plus the Yoffset
                // difference; otherwise it uses its own half depth.
                double OffsetZPlate = mBIMConnectFile.BeamLeft != null ? OffsetZ + OffsetY : 0.5 * HeightBeam;
                Matrix4 matR = Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlate + tr * Math.Tan(Angle * deg2rad)));
                retvalue |= CreateEndPlateBoltsEC3SolidsRight(rbs, matR);
                CreateFlangePlatesEC3Solids(mBIMConnectFile.BeamRight, mBIMConnectFile.PlateBmRightFlangeUp, mBIMConnectFile.BoltgridBmRightFlangeUp,
                    mBIMConnectFile.PlateBmRightFlangeLo, mBIMConnectFile.BoltgridBmRightFlangeLo, Matrix4.TranslationMatrix(new Vector3(0, 0, OffsetZPlate)));
            }

            return retvalue;
        }

        private void CreateFlangePlatesEC3Solids(StruCntBeamRec beam, StruCntPlateBeamFlangeRec up, StruCntBoltgridSymmetricalRec upbolts,
            StruCntPlateBeamFlangeRec lo, StruCntBoltgridSymmetricalRec lobolts, Matrix4 t)
        {
            // h is the vertical depth of the sloped beam, as in the callers.
            double h = beam.Beam.Section.Profile.Height / Math.Cos(beam.Angle * deg2rad);
            double tf = beam.Beam.Section.Profile.FlangeThickness;
            // Bolts are made only when the plate was built and its bolt grid exists.
            if (CreateFlangePlateAISCSolids(up, h, tf, 0, t) && upbolts != null)
                CreateFlangeBoltsEC3SolidsFor(up, upbolts, h, tf, 0, t);
            if (CreateFlangePlateAISCSolids(lo, h, tf, 0, t) && lobolts != null)
                CreateFlangeBoltsEC3SolidsFor(lo, lobolts, h, tf, 0, t);
        }

        /// <summary>
        /// The apex of two rafters is an end plate splice, with the haunches under the plates.
        /// </summary>
        private bool CreateAppexEC3Solids()
        {
            // The apex reuses the end plate splice without changes.
            return CreateBeamSpliceEC3Solids();
        }

        /// <summary>
        /// Web and flange splice plates of the lower column, drawn from the joint with the column
        /// depth along X; the upper grids go into the column above and the lower ones into the
        /// column below.
        /// </summary>
        private bool CreateColumnSpliceAISCSolids()
        {
            try
            {
                // The lower column is preferred; with no column at all, the null access is caught
                // and the method returns false.
                StruCntColumnRec col = mBIMConnectFile.ColumnBelow ?? mBIMConnectFile.ColumnAbove;
                double h = col.Column.Section.Profile.Height;
                double tf = col.Column.Section.Profile.FlangeThickness;
                double tw = col.Column.Section.Profile.WebThickness;
                // Column splice parts are placed directly from the joint, with no translation.
                Matrix4 t = Matrix4.Identity;

                StruCntPlateColumnWebRec web = mBIMConnectFile.PlateColumnWeb;
                if (CreateWebPlateAISCSolids(web, tw, t))
                {
                    CreateWebBoltsAISCSolidsFor(web, mBIMConnectFile.BoltgridColWebUp, tw, t);
                    CreateWebBoltsAISCSolidsFor(web, mBIMConnectFile.BoltgridColWebLo, tw, t);
                }

                StruCntPlateColumnFlangeRec flange = mBIMConnectFile.PlateColumnFlange;
                // This overload takes no extra offset argument, unlike the beam flange plates.
                if (CreateFlangePlateAISCSolids(flange, h, tf, t))
                {
                    CreateFlangeBoltsAISCSolidsFor(flange, mBIMConnectFile.BoltgridColFlangeUp, h, tf, true, t);
                    CreateFlangeBoltsAISCSolidsFor(flange, mBIMConnectFile.BoltgridColFlangeLo, h, tf, true, t);
                }
                return true;
            }
            catch
            {
                return false;
            }
        }

        #endregion

        #region Base plates

        /// <summary>
        /// Base plate with holding down bolts and their top washers.
        /// </summary>
        private bool CreateBasePlateAISCSolids()
        {
            double pt;
            // pt receives the base plate thickness, which the holding down bolts need.
            if (!CreateBasePlateSolids(out pt))
                return false;
            StruCntHDBoltgridRec grid = mBIMConnectFile.HDBoltgrid;
            if (grid != null)
            {
                // The holding down bolt grid is built from the grid, the bolts, the top washers
                // and the plate thickness.
                AddSolid(grid.KeyWord, CreateHDBoltgrid(grid, mBIMConnectFile.HDBolts, mBIMConnectFile.TopWashers, pt), Matrix4.Identity);
                // The washers are laid out on the same columns, rows and spacings as the bolt
                // grid, with half the bolt diameter passed in.
                if (mBIMConnectFile.TopWashers != null)
                    AddSolid(mBIMConnectFile.TopWashers.KeyWord, CreateTopWashers(mBIMConnectFile.TopWashers, 0.5 * grid.Bolt.Diameter,
                        grid.Columns, grid.Rows, grid.DistColumns, grid.DistRows), Matrix4.Identity);
            }
            return true;
        }

        /// <summary>
        /// Base plate with its anchors laid out as the hook grid says.
        /// </summary>
        private bool CreateBasePlateEC3Solids()
        {
            double pt;
            if (!CreateBasePlateSolids(out pt))
                return false;
            // The anchors are added only when the file holds a hook grid.
            if (mBIMConnectFile.Hookgrid != null)
                AddSolid(mBIMConnectFile.Hookgrid.KeyWord, CreateHookgridLayout(mBIMConnectFile.Hookgrid), Matrix4.Identity);
            return true;
        }

        /// <summary>
        /// The base plate under the joint, with the column depth along Y, the shear lug under it
        /// and the stiffeners on it. False without a base plate.
        /// </summary>
        private bool CreateBasePlateSolids(out double pt)
        {
            // pt stays 0 when there is no base plate.
            pt = 0;
            StruCntPlateRec bp = mBIMConnectFile.BasePlate;
            if (bp == null)
                return false;
            pt = bp.Plate.Thickness;
            AddSolid(bp.KeyWord, CreatePlate(bp.Plate), Matrix4.Identity);

            // The shear lug is moved down by the plate thickness so that it hangs below the plate.
            if (mBIMConnectFile.ShearLug != null)
                AddSolid(mBIMConnectFile.ShearLug.KeyWord, CreateShearLug(mBIMConnectFile.ShearLug), Matrix4.TranslationMatrix(new Vector3(0, 0, -pt)));

            // The column above is preferred; without a column, the stiffeners get zero depth and
            // width.
            StruCntColumnRec col = mBIMConnectFile.ColumnAbove ?? mBIMConnectFile.Column;
            double ch = col != null ? col.Column.Section.Profile.Height : 0;
            double cw = col != null ? col.Column.Section.Profile.Width : 0;
            // Every base stiffener record in the file is built, whatever its keyword.
            foreach (StruCntBaseStiffenerRec rec in mBIMConnectFile.FileRecords.Values.OfType<StruCntBaseStiffenerRec>())
                AddSolid(rec.KeyWord, CreateBasePlateStiffener(rec, ch, cw), Matrix4.Identity);

            // True only when the plate solid was actually stored, since AddSolid skips an empty
            // solid.
            return GetSolid(bp.KeyWord) != null;
        }

        #endregion
    }
}
