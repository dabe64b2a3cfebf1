/*
 * Turns a reference plane and an anchor label into a translation. The solid's bounding box
 * supplies its two extents on that plane, and half of each extent becomes an offset. The offset's
 * sign depends on whether the anchor is left or right, and top or bottom. SetSolidOrigin in
 * BrepSolidOperations applies the resulting matrix.
 */
using TALLENEX.Shared.Geometry;
using BIMConnect.Tools;

namespace BIMConnect.Tools
{
    public class PositionData
    {
        public PLANE_SURFACE SurfaceOrigin;
        public ORIGIN Origin;

        public PositionData(PLANE_SURFACE pso, ORIGIN o)
        {
            SurfaceOrigin = pso;
            Origin = o;
        }

        public Matrix4 GetTranslationMatrix(Box boundingbox)
        {
            // An undefined box, or a plane value other than XY, XZ or YZ, yields the identity, so
            // the solid stays where it is.
            if (!boundingbox.IsDefined)
                return Matrix4.Identity;

            double width = 0;
            double height = 0;
            switch (SurfaceOrigin)
            {
                case PLANE_SURFACE.XY:
                    width = boundingbox.MaxPoint.X - boundingbox.MinPoint.X;
                    height = boundingbox.MaxPoint.Y - boundingbox.MinPoint.Y;
                    break;
                case PLANE_SURFACE.XZ:
                    width = boundingbox.MaxPoint.X - boundingbox.MinPoint.X;
                    height = boundingbox.MaxPoint.Z - boundingbox.MinPoint.Z;
                    break;
                case PLANE_SURFACE.YZ:
                    width = boundingbox.MaxPoint.Y - boundingbox.MinPoint.Y;
                    height = boundingbox.MaxPoint.Z - boundingbox.MinPoint.Z;
                    break;
                default:
                    return Matrix4.Identity;
            }

            double dx, dy, dz;
            GetOriginValues(width, height, out dx, out dy, out dz);
            return Matrix4.TranslationMatrix(new Vector3(dx, dy, dz));
        }

        /// <summary>
        /// len1 is the extent along the plane's first axis and len2 the extent along its second.
        /// Top labels shift by -len2/2, Bottom by +len2/2, Left by +len1/2 and Right by -len1/2,
        /// while Center and Middle add nothing. Example: an XZ box 4 wide and 2 high with RightTop
        /// gives dx = -2, dz = -1 and dy = 0.
        /// </summary>
        private void GetOriginValues(double len1, double len2, out double dx, out double dy, out double dz)
        {
            dx = dy = dz = 0;
            double dif1 = 0;
            double dif2 = 0;

            switch (Origin)
            {
                case ORIGIN.LeftTop:
                case ORIGIN.RightTop:
                case ORIGIN.CenterTop:
                    dif2 = -0.5 * len2;
                    break;
                case ORIGIN.RightBottom:
                case ORIGIN.LeftBottom:
                case ORIGIN.CenterBottom:
                    dif2 = 0.5 * len2;
                    break;
            }

            switch (Origin)
            {
                case ORIGIN.LeftBottom:
                case ORIGIN.LeftTop:
                case ORIGIN.LeftMiddle:
                    dif1 = 0.5 * len1;
                    break;
                case ORIGIN.RightBottom:
                case ORIGIN.RightTop:
                case ORIGIN.RightMiddle:
                    dif1 = -0.5 * len1;
                    break;
            }

            // The two offsets go onto the axes of the chosen plane, and the third axis stays 0.
            switch (SurfaceOrigin)
            {
                case PLANE_SURFACE.XY:
                    dx = dif1;
                    dy = dif2;
                    break;
                case PLANE_SURFACE.XZ:
                    dx = dif1;
                    dz = dif2;
                    break;
                case PLANE_SURFACE.YZ:
                    dy = dif1;
                    dz = dif2;
                    break;
            }
        }
    }
}
