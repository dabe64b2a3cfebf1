/*
 * Converts Revit XYZ points to Vector3 values component by component, through an extension method.
 */
using TALLENEX.Shared.Geometry;
using Autodesk.Revit.DB;

namespace LorviVia.BIMProject.RevitAddin
{
    internal static class RevitHelpers
    {
        public static Vector3 ToVector3(this XYZ point)
        {
            return new Vector3(point.X, point.Y, point.Z);
        }
    }
}
