/*
 * Builds and adjusts boundary-representation solids. A planar face can be swept into a prism, and
 * several solids can be combined into one new solid by cloning their lumps. An existing solid can
 * also be rotated onto a chosen reference plane or shifted by an offset taken from PositionData.
 * The rotation and origin helpers catch any exception, write its message to the trace and return
 * false, so callers must check the return value instead of catching.
 */
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using BIMConnect.Tools;
using System;
using System.Collections.Generic;
using System.Diagnostics;

namespace BIMConnect.Tools
{
    public static class BrepSolidOperations
    {
        /// <summary>
        /// Degree-to-radian factor used for the fixed rotations in SetSolidXYSurface.
        /// </summary>
        private static double deg2rad = Math.PI / 180;

        /// <summary>
        /// Sweeps the face along its plane's Z axis by length, then places the result with that
        /// plane's coordinate system through TransformLocalToGlobal. A null face, or a sweep that
        /// produces no solid, returns null.
        /// </summary>
        internal static BrepSolid ConvertExtrudedAreaSolid(TALLENEX.Shared.Geometry.SolidModel.Face face, double length)
        {
            BrepSolid brep = null;
            if (face != null)
            {
                TALLENEX.Shared.Geometry.CoordinateSystem cs = BIMConnectTools.ConvertPlane2Placement(face.Surface as TALLENEX.Shared.Geometry.SolidModel.Plane);
                TALLENEX.Shared.Geometry.Vector3 dir = cs.AxisZ;
                TALLENEX.Shared.Geometry.Vector3 normalLength = length * dir;
                TALLENEX.Shared.Geometry.SolidModel.Sweep.SweepFace(face, normalLength, out brep);
                if (brep != null)
                    brep.TransformLocalToGlobal(cs);
            }
            return brep;
        }

        public static TALLENEX.Shared.Geometry.SolidModel.BrepSolid MergeBrepSolids(params TALLENEX.Shared.Geometry.SolidModel.BrepSolid[] solids)
        {
            // An empty argument list gives null, but a list holding only null entries gives an
            // empty new solid.
            if (solids.Length == 0)
                return null;

            TALLENEX.Shared.Geometry.SolidModel.BrepSolid brepSolid = new TALLENEX.Shared.Geometry.SolidModel.BrepSolid();
            List<Lump> lumpList = new List<TALLENEX.Shared.Geometry.SolidModel.Lump>();

            for (int i = 0; i < solids.Length; i++)
            {
                if (solids[i] != null)
                {
                    foreach (Lump lump in solids[i].LumpList)
                    {
                        TALLENEX.Shared.Geometry.SolidModel.Lump lump1 = lump.Clone();
                        lumpList.Add(lump1);
                    }
                }
            }

            foreach (TALLENEX.Shared.Geometry.SolidModel.Lump lump2 in lumpList)
            {
                brepSolid.AddLump(lump2);
            }
            return brepSolid;
        }

        /// <summary>
        /// XY and any unlisted value leave the solid untouched and report success. XZ applies a -90
        /// degree rotation about X, and YZ applies the product of 90 degree rotations about Z and
        /// X. False comes back for a null solid or for a thrown exception.
        /// </summary>
        public static bool SetSolidXYSurface(ref TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid, PLANE_SURFACE xysurface)
        {
            try
            {
                if (solid == null) return false;
                Matrix4 mat;
                switch (xysurface)
                {
                    case PLANE_SURFACE.XY:
                        return true;
                    case PLANE_SURFACE.XZ:
                        mat = Matrix4.RotationMatrix(Matrix3.XRotation(deg2rad * -90));
                        break;
                    case PLANE_SURFACE.YZ:
                        mat = Matrix4.RotationMatrix(Matrix3.ZRotation(deg2rad * 90) * Matrix3.XRotation(deg2rad * 90));
                        break;
                    default:
                        return true;
                }
                solid.Transform(mat);
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }

        public static bool SetSolidOrigin(ref TALLENEX.Shared.Geometry.SolidModel.BrepSolid solid, PositionData position)
        {
            try
            {
                if (solid == null) return false;
                // Only the box extents feed the offset, so the shift is made of half-widths along
                // the two axes of the position's plane.
                Box box = solid.GetBoundingBox();
                solid.Transform(position.GetTranslationMatrix(box));
                return true;
            }
            catch (Exception ex)
            {
                Trace.WriteLine(ex.Message);
                return false;
            }
        }
    }
}
