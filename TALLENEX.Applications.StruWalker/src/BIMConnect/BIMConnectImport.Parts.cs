/*
 * Builds solid models for connection parts: stiffeners, doubler, rib and backing plates around a
 * column, plates, bolt grids, anchor rods, hook grids, top washers, haunches, shear lugs and base
 * plate stiffeners, all from records of mBIMConnectFile. CreateStiffeners drives the column part.
 * It sorts every file record by kind, positions each one, computes web offsets, then builds solids
 * and hands each to AddSolid with its keyword and the matrix t. The other methods are builders
 * that return a BrepSolid, or null on null input or a generator failure. The bolt builders make
 * one bolt, replicate it over a grid, then orient and place it with SetSolidXYSurface and
 * SetSolidOrigin.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using StruMacFile;
using StruMacFile.Entities;
using StruMacFile.Records;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using BIMConnect.Tools;

namespace BIMConnect
{
  public partial class BIMConnectImport : BaseImport
  {
    #region Create members

    /// <summary>
    /// Create all stiffeners around the column
    /// </summary>
    /// <returns></returns>
    private bool CreateStiffeners(double mltop, double mlbot, double ltope, double lbote,
                                  double mrtop, double mrbot, double rtope, double rbote,
                                  Matrix4 t)
    {
      // Any exception during positioning or solid creation is caught below, and the method reports
      // false instead of letting it propagate.
      try
      {
        // extended/cut web length
        double mt = mltop + Math.Abs(ltope);
        // mt and pt raise the top marks by the size of the top extensions, while mb and pb lower
        // the bottom marks; the sign of an extension is ignored. Example: mltop 100 with ltope -5
        // gives mt 105; mlbot 20 with lbote 3 gives mb 17.
        double mb = mlbot - Math.Abs(lbote);
        double pt = mrtop + Math.Abs(rtope);
        double pb = mrbot - Math.Abs(rbote);
        // orphan records
        List<StruCntDoublerPlateRec> doubler_plates = new List<StruCntDoublerPlateRec>();
        // Records are collected by kind first because doubler plates are positioned against the
        // complete transverse list, which is only known after the scan.
        List<StruCntTransverseRec> transverse_stiffeners = new List<StruCntTransverseRec>();
        List<StruCntRibPlateRec> rib_plates = new List<StruCntRibPlateRec>();
        List<StruCntBackingPlateRec> backing_plates = new List<StruCntBackingPlateRec>();
        // get partial depth limits
        double radius_toe_krl;
        double radius_toe_std;
        // The two radii come back as out values: krl is used only for plain transverse stiffeners,
        // and std is used for both Morris and transverse stiffeners.
        CalculatePartialDepthLimitsKN(out radius_toe_krl, out radius_toe_std);
        // set leave enabled flags
        bool include_transverse = mBIMConnectFile.Header.DatType != DESIGN_CODE.AISC 
                                || (mBIMConnectFile.StiffenersGeneralData != null && mBIMConnectFile.StiffenersGeneralData.UseTransverse);
        // For design codes other than AISC, transverse stiffeners and doubler plates are always
        // kept. Under AISC they are kept only when general stiffener data exists and its matching
        // flag is set.
        bool include_doublerplates = mBIMConnectFile.Header.DatType != DESIGN_CODE.AISC
                                    || (mBIMConnectFile.StiffenersGeneralData != null && mBIMConnectFile.StiffenersGeneralData.UseDoublerPlates);
        // The type tests run in order and each match continues. Morris is checked before the
        // generic transverse test, so Morris records get PositionMorris and bypass
        // include_transverse. Records of any other type are skipped.
        foreach (string key in mBIMConnectFile.FileRecords.Keys)
        {
          // A record that is not a StruCntRecord becomes null here, fails every type test and is
          // skipped.
          StruCntRecord rec = mBIMConnectFile.FileRecords[key] as StruMacFile.StruCntRecord;
          if (rec is StruCntRibPlateRec)
          {
            StruCntRibPlateRec r = rec as StruCntRibPlateRec;
            PositionRibPlate(r, mt, pt);
            rib_plates.Add(r);
            continue;
          }
          if (rec is StruCntBackingPlateRec)
          {
            StruCntBackingPlateRec r = rec as StruCntBackingPlateRec;
            PositionBackingPlate(r, mt, pt);
            backing_plates.Add(r);
            continue;
          }
          if (rec is StruCntMorrisRec)
          {
            // Morris stiffeners use the extended and cut limits, not the raw marks, and only the
            // standard radius.
            PositionMorris(rec as StruCntMorrisRec, mt, mb, pt, pb, radius_toe_std);
            transverse_stiffeners.Add(rec as StruCntTransverseRec);
            continue;
          }
          if (rec is StruCntTransverseRec && include_transverse)
          {
            // Plain transverse stiffeners receive the raw marks and extensions separately and work
            // out their own limits from both radii.
            PositionTransverseStiff(rec as StruCntTransverseRec,
                                    mltop, mlbot, ltope, lbote, mrtop, mrbot, rtope, rbote,
                                    radius_toe_krl, radius_toe_std);
            transverse_stiffeners.Add(rec as StruCntTransverseRec);
            continue;
          }
          if (rec is StruCntDoublerPlateRec && include_doublerplates)
          {
            doubler_plates.Add(rec as StruCntDoublerPlateRec);
            continue;
          }
        }
        // reposition doubler plates
        foreach (StruCntDoublerPlateRec r in doubler_plates)
        {
          // Each doubler plate sees the full list of positioned transverse stiffeners, and the
          // flag tells it whether AISC rules apply.
          PositionDoublerPlate(r, transverse_stiffeners, mt, mb, pt, pb, mBIMConnectFile.Header.DatType == DESIGN_CODE.AISC);
        }
        // calculate web offsets
        CalculateWebOffsets(doubler_plates, transverse_stiffeners, rib_plates);
        // profile dims
        double web_depth = mBIMConnectFile.Column.Column.Section.Profile.Height - 2 * mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
        double web_thickness = mBIMConnectFile.Column.Column.Section.Profile.WebThickness;
        // One variable is reused across all loops, and it is reassigned before each null test.
        BrepSolid solid = null;
        foreach (StruCntTransverseRec rec in transverse_stiffeners)
        {
          // Dispatch is by record subtype. Morris and K types get their own builders, and every
          // other transverse record uses the generic stiffener builder.
          if (rec is StruCntMorrisRec)
          {
            solid = CreateStiffenerMorris(rec as StruCntMorrisRec, web_depth, web_thickness);
          }
          else if (rec is StruCntTransKRec)
          {
            solid = CreateTransverseStiffenerK(rec as StruCntTransKRec, web_depth, web_thickness);
          }
          else
          {
            solid = CreateTransverseStiffener(rec, web_depth, web_thickness);
          }
          // A part whose builder returns null is silently left out; every solid uses the same
          // matrix t.
          if (solid != null)
            AddSolid(rec.KeyWord, solid, t);
        }
        foreach (StruCntRibPlateRec rec in rib_plates)
        {
          solid = CreateRibPlate(rec, web_depth, web_thickness);
          if (solid != null)
            AddSolid(rec.KeyWord, solid, t);
        }
        foreach (StruCntBackingPlateRec rec in backing_plates)
        {
          solid = CreateBackingPlatePlate(rec, web_depth, web_thickness);
          if (solid != null)
            AddSolid(rec.KeyWord, solid, t);
        }
        foreach (StruCntDoublerPlateRec rec in doubler_plates)
        {
          // Outside AISC the doubler plate is built with no web offset.
          double web_offset = 0.0;
          if (mBIMConnectFile.Header.DatType == DESIGN_CODE.AISC)
          {
            double fillet = 1.5875;
            double depth = mBIMConnectFile.Column.Column.Section.Profile.Height - 2 * mBIMConnectFile.Column.Column.Section.Profile.FlangeThickness;
            double radius = mBIMConnectFile.Column.Column.Section.Profile.Radius + fillet;
            // Straight part of the web left after removing the enlarged root radius at both
            // flanges.
            double new_web_depth = depth - 2.0 * radius;
            // A doubler plate with a flange weld spans the full clear depth between flanges.
            if (rec.WeldTypeF != WELD_TYPE.NONE)
            {
              rec.Width = depth;
            }
            // Only a plate thinner than the enlarged radius is capped, because its edge can reach
            // into the root curve. Example: radius 20, thickness 10 gives a center distance of
            // sqrt(400 - 100) = 17.32. With depth 270 the new_web_depth is 230, so max_width = 230
            // + 34.64 - 3.175 = 261.47.
            if (rec.Thickness < radius)
            {
              // get maximum width allowable for this fillet value
              // <h-<t-r>>^2 + <w/2>^2 = r^2 ==> w/2 = sqrt(r^2-h^2+2rt-t^2)
              double dist_from_center = Math.Sqrt(radius * radius - Math.Pow(radius - rec.Thickness, 2.0));
              double max_width = new_web_depth + 2.0 * dist_from_center - 2.0 * fillet;
              rec.Width = Math.Min(rec.Width, max_width);
            }
            // The offset is half of the width beyond the straight web; a width of 261.47 against
            // 230 gives 15.74.
            web_offset = 0.5 * (rec.Width - new_web_depth);
          }
          // The doubler plate builder receives the web thickness and the offset, not the web
          // depth.
          solid = CreateDoublerPlate(rec, web_thickness, web_offset);
          if (solid != null)
            AddSolid(rec.KeyWord, solid, t);
        }
        return true;
      }
      catch
      {
        // Failure is reported only as false, without the exception.
        return false;
      }
    }

    /// <summary>
    /// Create plates
    /// </summary>
    /// <param name="plate"></param>
    /// <returns></returns>
    private BrepSolid CreatePlate(StruCntPlate plate)
    {
      // Returns a plate at the generator's default placement, or null on null input or generator
      // failure.
      if (plate == null)
        return null;
      BrepSolid solid = null;
      if (!BrepSolidGenerator.CreatePlate(plate.Height, plate.Width, plate.Thickness, out solid))
        return null;
      return solid;
    }

    /// <summary>
    /// Create plate extended
    /// </summary>
    /// <param name="plate"></param>
    /// <param name="fronts"></param>
    /// <param name="so"></param>
    /// <param name="o"></param>
    /// <returns></returns>
    private BrepSolid CreatePlateEx(StruCntPlate plate, PLANE_SURFACE fronts, PLANE_SURFACE so, ORIGIN o)
    {
      if (plate == null)
        return null;
      BrepSolid solid = null;
      if (!BrepSolidGenerator.CreatePlate(plate.Height, plate.Width, plate.Thickness, out solid))
        return null;
      // The origin is set only if orienting the plate succeeds; otherwise the solid is returned in
      // its default orientation.
      if (BrepSolidOperations.SetSolidXYSurface(ref solid, fronts))
      {
        BrepSolidOperations.SetSolidOrigin(ref solid, new PositionData(so, o));
      }
      return solid;
    }

    /// <summary>
    /// Create bolt table
    /// </summary>
    /// <param name="rec"></param>
    /// <param name="len"></param>
    /// <param name="fronts"></param>
    /// <param name="so"></param>
    /// <param name="o"></param>
    /// <returns></returns>
    private BrepSolid CreateBoltGridTableEx(StruCntBoltgridTableRec rec, double len, PLANE_SURFACE fronts, PLANE_SURFACE so, ORIGIN o)
    {
      if (rec == null)
        return null;
      BrepSolid solid = null;
      // All bolt sizes derive from the diameter alone; for d = 20, h = 19.98 and r = 10.
      double d = rec.Bolt.Diameter;
      double h = rec.Bolt.Diameter - 0.02;
      double r = 0.5 * rec.Bolt.Diameter;
      if (!BrepSolidGenerator.CreateBolt(d, h, r, len, d, h, out solid))
        return null;
      // The single bolt is copied according to the record's column and row spacing data before the
      // grid is oriented and placed.
      BrepSolid big_solid = BrepSolidGenerator.ReplicateSolid(solid, rec.DistColumns, rec.DistRows);
      if (BrepSolidOperations.SetSolidXYSurface(ref big_solid, fronts))
      {
        BrepSolidOperations.SetSolidOrigin(ref big_solid, new PositionData(so, o));
      }
      return big_solid;
    }

    /// <summary>
    /// Create bolt table extended, lengths
    /// </summary>
    /// <param name="rec"></param>
    /// <param name="lengths"></param>
    /// <param name="fronts"></param>
    /// <param name="so"></param>
    /// <param name="o"></param>
    /// <returns></returns>
    private BrepSolid CreateBoltGridTableExLengths(StruCntBoltgridTableRec rec, IList<double> lengths, PLANE_SURFACE fronts, PLANE_SURFACE so, ORIGIN o)
    {
      // An empty lengths list yields null, since no row would have a bolt.
      if (rec == null || lengths.Count == 0)
        return null;
      double d = rec.Bolt.Diameter;
      double h = rec.Bolt.Diameter - 0.02;
      double r = 0.5 * rec.Bolt.Diameter;
      BrepSolid solid = null;
      // create bolts
      Dictionary<double, BrepSolid> D = new Dictionary<double, BrepSolid>();
      Dictionary<int, BrepSolid> I = new Dictionary<int, BrepSolid>();
      double len;
      BrepSolid big_solid;
      // Lengths beyond the record's row count are ignored.
      for (int i = 0; i < Math.Min(lengths.Count, rec.Rows); ++i)
      {
        len = lengths[i];
        if (D.ContainsKey(len))
        {
          solid = D[len];
        }
        else
        {
          if (!BrepSolidGenerator.CreateBolt(d, h, r, len, d, h, out solid))
            return null;
          D.Add(len, solid);
        }
        I.Add(i, solid);
      }
      // Rows without their own length reuse the last bolt built or fetched. Example: lengths {30,
      // 40} with 4 rows gives rows of 30, 40, 40 and 40.
      for (int i = lengths.Count; i < rec.Rows; ++i)
      {
        I.Add(i, solid);
      }
      // replicate
      big_solid = BrepSolidGenerator.ReplicateSolidEx(I, rec.DistColumns, rec.DistRows);
      if (BrepSolidOperations.SetSolidXYSurface(ref big_solid, fronts))
      {
        BrepSolidOperations.SetSolidOrigin(ref big_solid, new PositionData(so, o));
      }
      return big_solid;
    }

    /// <summary>
    /// Lays out end-plate bolts in one column gap, with row gaps derived from the beam depth,
    /// flange thickness and the record's Pf and Pb pitches.
    /// </summary>
    private BrepSolid CreateBoltGridLayoutEx(StruCntEndBoltgridAISCRec rec, double beamh, double beamtf, double len, PLANE_SURFACE fronts, PLANE_SURFACE so, ORIGIN o)
    {
      if (rec == null)
        return null;
      BrepSolid solid = null;
      double d = rec.Bolt.Diameter;
      double h = rec.Bolt.Diameter - 0.02;
      double r = 0.5 * rec.Bolt.Diameter;
      if (!BrepSolidGenerator.CreateBolt(d, h, r, len, d, h, out solid))
        return null;
      List<double> cx = new List<double>();
      List<double> cy = new List<double>();
      cy.Add(rec.DistColumns);
      // Four rows need three gaps; any other row count takes the eight-row layout with seven gaps.
      // Example: beamh 400, beamtf 15 and Pf 40 give 95, 290 and 95.
      if (rec.Rows == 4)
      {
        cx.Add(2 * rec.Pf + beamtf);
        cx.Add(beamh - 2 * beamtf - 2 * rec.Pf);
        cx.Add(2 * rec.Pf + beamtf);
      }
      else
      {
        cx.Add(rec.Pb);
        cx.Add(2 * rec.Pf + beamtf);
        cx.Add(rec.Pb);
        // In the eight-row case, Pb 70 with the values above gives a middle gap of 400 - 2*(15 +
        // 40 + 70) = 150.
        cx.Add(beamh - 2 * (beamtf + rec.Pf + rec.Pb));
        cx.Add(rec.Pb);
        cx.Add(2 * rec.Pf + beamtf);
        cx.Add(rec.Pb);
      }
      // Column spacings are passed before row spacings.
      BrepSolid big_solid = BrepSolidGenerator.ReplicateSolid(solid, cy, cx);
      if (BrepSolidOperations.SetSolidXYSurface(ref big_solid, fronts))
      {
        BrepSolidOperations.SetSolidOrigin(ref big_solid, new PositionData(so, o));
      }
      return big_solid;
    }

    /// <summary>
    /// Builds a uniform grid of Columns by Rows bolts with single spacings and leaves it in local
    /// coordinates for the caller to place.
    /// </summary>
    private BrepSolid CreateBoltGridSymmetrical(StruCntBoltgridSymmetricalRec rec, double len)
    {
      if (rec == null)
        return null;
      BrepSolid solid = null;
      double d = rec.Bolt.Diameter;
      double h = rec.Bolt.Diameter - 0.02;
      double r = 0.5 * rec.Bolt.Diameter;
      if (!BrepSolidGenerator.CreateBolt(d, h, r, len, d, h, out solid))
        return null;
      return BrepSolidGenerator.ReplicateSolid(solid, rec.Columns, rec.Rows, rec.DistColumns, rec.DistRows);
    }

    private BrepSolid CreateBoltGridSymmetricalFor(StruCntPlateBeamFlangeRec plate, StruCntBoltgridSymmetricalRec rec, double h, double tf, double clr, bool bUseFrontCorner, Matrix4 t)
    {
      // Only intermittent flange plates receive these bolts; any other condition yields null.
      if (plate == null || plate.Condition != CONDITION_FLAGS.INTERMITTENT || rec == null)
        return null;
      // Bolt length covers the plate, the beam flange, the clearance and any inner plate.
      double len = plate.Plate.Thickness + tf + clr + (plate.HasInnerPlates ? plate.InnerPlateThickness : 0.0);
      // sx is +1 for left-flange grids and -1 for right. srf is +1 for upper grids and -1 for
      // lower. spf is -1 for left-flange plates and +1 for right.
      double sx = rec is StruCntBoltgridBmLeftFlangeUpRec || rec is StruCntBoltgridBmLeftFlangeLoRec ? 1 : -1;
      double srf = rec is StruCntBoltgridBmLeftFlangeUpRec || rec is StruCntBoltgridBmRightFlangeUpRec ? 1 : -1;
      double spf = plate is StruCntPlateBeamLeftFlangeUpRec || plate is StruCntPlateBeamLeftFlangeLoRec ? -1 : 1;
      // p is 0 when the grid and the plate are on the same side (sx + spf = 0) and 1 when they
      // differ (|±2| / 2).
      double p = Math.Abs(sx + spf) / 2.0;
      double sy = bUseFrontCorner ? -1 : 1;
      Vector3 o1 = new Vector3(sx * rec.Height / 2.0, -sy * rec.Width / 2.0, 0.0);
      // With p = 0 the X offset is Width - Dend - Dy, and with p = 1 it is Dend - Dy. For Z, an
      // upper grid sits at thickness + clr; a lower grid, with (1 - srf)/2 = 1, sits at -(h +
      // thickness + clr).
      Vector3 o2 = new Vector3(-sx * ((1 - p) * (plate.Plate.Width - plate.Dend) + p * plate.Dend - rec.Dy),
                               sy * (plate.Plate.Height / 2.0 - rec.Dx),
                               srf * ((1 - srf) / 2.0 * h + plate.Plate.Thickness + clr));
      // The first and third axes flip with srf, so upper and lower grids face opposite ways.
      CoordinateSystem cs = new CoordinateSystem(srf * Vector3.YAxis, -Vector3.XAxis, srf * Vector3.ZAxis, o1 + o2);
      BrepSolid solid = CreateBoltGridSymmetrical(rec, len);
      if (solid == null)
        return null;
      // The grid is built in local coordinates and then moved into the coordinate system computed
      // above.
      solid.TransformLocalToGlobal(cs);
      return solid;
    }

    private BrepSolid CreateHDBoltgrid(StruCntHDBoltgridRec hdboltgroup, StruCntHDBoltsRec hddata, StruCntTopWasherRec topwahsers, double pt)
    {
      if (hdboltgroup == null || hddata == null)
        return null;
      BrepSolid solid = null;
      double h = hdboltgroup.Bolt.Diameter - 0.02;
      // Example: HDLength 500, grout 25, pt 30, projection 150 and d 24 give len 555 and el 150 -
      // 23.98 - 25 - 30 = 71.02.
      double len = hddata.HDBoltdata.HDLength + hddata.HDBoltdata.HDGrout + pt;
      double el = hddata.HDBoltdata.HDProjection - h - hddata.HDBoltdata.HDGrout - pt;
      // A present top washer moves Tw from the projecting length into the rod length; Tw 8 gives
      // 563 and 63.02.
      if (topwahsers != null && topwahsers.Present)
      {
        len += topwahsers.Tw;
        el -= topwahsers.Tw;
      }
      // A hooked rod and a rod with an embedded washer plate are mutually exclusive; the hook flag
      // decides.
      if (hddata.HDBoltdata.HasHook)
      {
        if (!BrepSolidGenerator.CreateHookedRod(hdboltgroup.Bolt.Diameter, h, 0.5 * hdboltgroup.Bolt.Diameter, el, len, hddata.HDBoltdata.HookLength, hddata.HookR, out solid))
          return null;
      }
      else
      {
        if (!BrepSolidGenerator.CreateRodWithEmbeddedWashers(hdboltgroup.Bolt.Diameter, h, 0.5 * hdboltgroup.Bolt.Diameter, el, len, hddata.HDBoltdata.WasherPlateDimension, hddata.HDBoltdata.WasherPlateThickness, out solid))
          return null;
      }
      if (topwahsers != null && topwahsers.Present)
      {
        // The rod is lifted by the washer thickness only after it has been created with the
        // adjusted lengths.
        solid.Transform(Matrix4.TranslationMatrix(new Vector3(0.0, 0.0, topwahsers.Tw)));
      }
      return BrepSolidGenerator.ReplicateSolid(solid, hdboltgroup.Columns, hdboltgroup.Rows, hdboltgroup.DistColumns, hdboltgroup.DistRows);
    }

    private BrepSolid CreateHookgridLayout(StruCntHookgridRec hookgrid)
    {
      if (hookgrid == null)
        return null;
      // Each layout code sets Columns and Rows on the record itself, and those values remain after
      // the call. Unknown codes leave the record's existing Columns and Rows.
      switch (hookgrid.Layout)
      {
        case 22:
          {
            hookgrid.Columns = 2;
            hookgrid.Rows = 2;
          }
          break;
        case 33:
          {
            hookgrid.Columns = 3;
            hookgrid.Rows = 2;
          }
          break;
        case 222:
          {
            hookgrid.Columns = 2;
            hookgrid.Rows = 3;
          }
          break;
        case 44:
          {
            hookgrid.Columns = 4;
            hookgrid.Rows = 2;
          }
          break;
        // Two grids are merged here. One is 3 by 2 with doubled row spacing, and the other is 2 by
        // 1 with doubled column spacing. The spacings are restored afterwards, but Columns and
        // Rows remain 2 and 1.
        case 323:
          {
            hookgrid.Columns = 3;
            hookgrid.Rows = 2;
            hookgrid.DistRows *= 2.0;
            BrepSolid shape1 = CreateHookgrid(hookgrid);
            hookgrid.Columns = 2;
            hookgrid.Rows = 1;
            hookgrid.DistRows /= 2.0;
            hookgrid.DistColumns *= 2.0;
            BrepSolid shape2 = CreateHookgrid(hookgrid);
            hookgrid.DistColumns /= 2.0;
            return BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { shape1, shape2 });
          }
        case 424:
          {
            hookgrid.Columns = 4;
            hookgrid.Rows = 2;
            // The same scheme as 323, with a 4 by 2 outer grid and a 2 by 1 grid at triple column
            // spacing; the spacings are restored afterwards.
            hookgrid.DistRows *= 2.0;
            BrepSolid shape1 = CreateHookgrid(hookgrid);
            hookgrid.Columns = 2;
            hookgrid.Rows = 1;
            hookgrid.DistRows /= 2.0;
            hookgrid.DistColumns *= 3.0;
            BrepSolid shape2 = CreateHookgrid(hookgrid);
            hookgrid.DistColumns /= 3.0;
            return BrepSolidOperations.MergeBrepSolids(new BrepSolid[] { shape1, shape2 });
          }
      }
      return CreateHookgrid(hookgrid);
    }

    /// <summary>
    /// Uses only the embedded length, so every rod in the grid has the same size.
    /// </summary>
    private BrepSolid CreateHookgrid(StruCntHookgridRec hookgrid)
    {
      if (hookgrid == null)
        return null;
      BrepSolid solid = null;
      double bolt_d = hookgrid.Bolt.Diameter;
      double bolt_h = hookgrid.Bolt.Diameter - 0.02;
      double bolt_r = 0.5 * hookgrid.Bolt.Diameter;
      double len = hookgrid.EmbeddedLength;
      if (!BrepSolidGenerator.CreateHDBolt(bolt_d, bolt_h, bolt_r, len, out solid))
        return null;
      return BrepSolidGenerator.ReplicateSolid(solid, hookgrid.Columns, hookgrid.Rows, hookgrid.DistColumns, hookgrid.DistRows);
    }
    
    private BrepSolid CreateTopWashers(StruCntTopWasherRec rec, double holerad, int nx, int ny, double dx, double dy)
    {
      if (rec == null || !rec.Present)
        return null;
      BrepSolid solid = null;
      // Each washer is a square Dw by Dw plate of thickness Tw with a hole of the given radius.
      if (!BrepSolidGenerator.CreatePlateHollow(rec.Dw, rec.Dw, rec.Tw, holerad, out solid))
        return null;
      // Each washer is lifted by its thickness before being replicated nx by ny.
      solid.Transform(Matrix4.TranslationMatrix(new Vector3(0, 0, rec.Tw)));
      return BrepSolidGenerator.ReplicateSolid(solid, nx, ny, dx, dy);
    }

    private BrepSolid CreateHaunch(StruCntHaunchRec rec, double beamangle)
    {
      if (rec == null || rec.Type == HAUNCH_TYPE.NONE)
        return null;
      // Both NONE and PLATE haunches produce no solid here.
      if (rec.Type == HAUNCH_TYPE.PLATE)
        return null;
      BrepSolid solid = null;
      // The beam angle is converted to radians with deg2rad before being passed to the generator.
      if (!BrepSolidGenerator.CreateHaunch(rec.Haunch.Profile.Depth, rec.Haunch.Profile.Width, rec.Haunch.Profile.Tf, rec.Haunch.Profile.Tw, rec.Length, beamangle * deg2rad, out solid))
        return null;
      // A quarter turn about X stands the haunch profile upright.
      Matrix4 mrot = Matrix4.RotationMatrix(Matrix3.XRotation(Math.PI / 2.0));
      solid.Transform(mrot);
      return solid;
    }

    private BrepSolid CreateShearLug(StruCntShearLugRec rec)
    {
      if (rec == null)
        return null;
      BrepSolid solid = null;
      if (!BrepSolidGenerator.CreatePlate(rec.Plate.Height, rec.Plate.Width, rec.Plate.Thickness, out solid))
        return null;
      Matrix4 mt0 = Matrix4.TranslationMatrix(new Vector3(0, 0, 0.5 * rec.Plate.Thickness));
      Matrix4 mrot = Matrix4.RotationMatrix(Matrix3.XRotation(Math.PI / 2.0));
      Matrix4 mt1 = Matrix4.TranslationMatrix(new Vector3(0, 0, -0.5 * rec.Plate.Height));
      // The product joins a half-thickness Z shift, a quarter turn about X and a half-height Z
      // shift. Its order, mt1 * mrot * mt0, decides how they apply, so reordering it moves the
      // lug.
      Matrix4 mat = mt1 * mrot * mt0;
      solid.Transform(mat);
      return solid;
    }

    private BrepSolid CreateBasePlateStiffener(StruCntBaseStiffenerRec rec, double ch, double cw)
    {
      if (rec == null || !rec.Present)
        return null;
      BrepSolid solid = null;
      // The plate is sized Height by Length by Thickness; any category other than the three
      // handled below yields null.
      if (!BrepSolidGenerator.CreatePlate(rec.Height, rec.Length, rec.Thickness, out solid))
        return null;
      switch (rec.Category)
      {
        case STIFFENER_BASE_CATEGORY.WEB: return CreateBasePlateStiffenerWeb(solid, rec.Thickness, ch);
        case STIFFENER_BASE_CATEGORY.TRANSVERSAL: return CreateBasePlateStiffenerTransverse(solid, rec.Thickness, cw);
        case STIFFENER_BASE_CATEGORY.FLANGE: return CreateBasePlateStiffenerFlange(solid, rec.Thickness, ch, cw);
      }
      return null;
    }

    private BrepSolid CreateBasePlateStiffenerWeb(BrepSolid solid, double t, double ch)
    {
      // Two copies on the YZ plane, with origins at the left and right bottom, are shifted to y =
      // ±ch/2 and to x = t/2.
      if (solid == null || !BrepSolidOperations.SetSolidXYSurface(ref solid, PLANE_SURFACE.YZ))
        return null;
      BrepSolid[] solids = new BrepSolid[2];
      solids[0] = solid.Clone();
      solids[1] = solid.Clone();
      BrepSolidOperations.SetSolidOrigin(ref solids[0], new PositionData(PLANE_SURFACE.YZ, ORIGIN.LeftBottom));
      BrepSolidOperations.SetSolidOrigin(ref solids[1], new PositionData(PLANE_SURFACE.YZ, ORIGIN.RightBottom));
      solids[0].Transform(Matrix4.TranslationMatrix(new Vector3(0.5 * t, 0.5 * ch, 0.0)));
      solids[1].Transform(Matrix4.TranslationMatrix(new Vector3(0.5 * t, -0.5 * ch, 0.0)));
      return BrepSolidOperations.MergeBrepSolids(solids);
    }

    private BrepSolid CreateBasePlateStiffenerTransverse(BrepSolid solid, double t, double cw)
    {
      if (solid == null || !BrepSolidOperations.SetSolidXYSurface(ref solid, PLANE_SURFACE.YZ))
        return null;
      BrepSolid[] solids = new BrepSolid[2];
      // The origin is set before cloning so both copies share it; they land at x = -cw/2 and x =
      // cw/2 + t.
      BrepSolidOperations.SetSolidOrigin(ref solid, new PositionData(PLANE_SURFACE.YZ, ORIGIN.CenterBottom));
      solids[0] = solid.Clone();
      solids[1] = solid.Clone();
      solids[0].Transform(Matrix4.TranslationMatrix(new Vector3(-0.5 * cw, 0.0, 0.0)));
      solids[1].Transform(Matrix4.TranslationMatrix(new Vector3(0.5 * cw + t, 0.0, 0.0)));
      return BrepSolidOperations.MergeBrepSolids(solids);
    }

    private BrepSolid CreateBasePlateStiffenerFlange(BrepSolid solid, double t, double ch, double cw)
    {
      if (solid == null || !BrepSolidOperations.SetSolidXYSurface(ref solid, PLANE_SURFACE.XZ))
        return null;
      BrepSolid[] solids = new BrepSolid[4];
      solids[0] = solid.Clone();
      solids[1] = solid.Clone();
      BrepSolidOperations.SetSolidOrigin(ref solids[0], new PositionData(PLANE_SURFACE.XZ, ORIGIN.LeftBottom));
      BrepSolidOperations.SetSolidOrigin(ref solids[1], new PositionData(PLANE_SURFACE.XZ, ORIGIN.RightBottom));
      // The second pair is cloned after the origins are set, so all four keep them. The upper
      // copies go to y = ch/2 and the lower ones to -ch/2 + t, each pair at x = ±cw/2.
      solids[2] = solids[0].Clone();
      solids[3] = solids[1].Clone();
      solids[0].Transform(Matrix4.TranslationMatrix(new Vector3(0.5 * cw, 0.5 * ch, 0.0)));
      solids[1].Transform(Matrix4.TranslationMatrix(new Vector3(-0.5 * cw, 0.5 * ch, 0.0)));
      solids[2].Transform(Matrix4.TranslationMatrix(new Vector3(0.5 * cw, -0.5 * ch + t, 0.0)));
      solids[3].Transform(Matrix4.TranslationMatrix(new Vector3(-0.5 * cw, -0.5 * ch + t, 0.0)));
      return BrepSolidOperations.MergeBrepSolids(solids);
    }

    #endregion

  }
}
