/*
 * Moves a planar face onto a new plane and rebuilds its straight edges and vertices to match. Each
 * line edge becomes the intersection of the neighbouring face's plane with the new plane. Each
 * start vertex moves to where an adjacent edge line crosses that plane. A curved face or edge,
 * parallel planes or an exception return false, and earlier updates stay in place.
 */
using System;
using System.Linq;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.Geometry.SolidModel
{
  public static class Modify
  {
    public static bool ProjectOntoSurface(Face face, Plane plane)
    {
      bool outcome = true;
      try
      {
        if (!(face.Surface is Plane))
        {
          return false;
        }

        Plane fcPlane = face.Surface as Plane;
        // Flipping to the old normal's side keeps the face's orientation.
        if (plane.Normal % fcPlane.Normal < 0) { plane.Reverse(); }
        face.Surface = plane;
        foreach (Loop loop in face.LoopList)
        {
          foreach (Coedge coedge in loop.CoedgeList)
          {
            if (coedge.Edge.Curve is Line)
            {
              Line line = Intersect.PlanePlane(coedge.PartnerCoedge.ParentLoop.ParentFace.Surface as Plane, plane);
              if (line != null)
              {
                // Keeping the edge's existing sense leaves coedge directions valid.
                if ((coedge.Edge.Curve as Line).Direction % line.Direction < 0) { line.Direction = -line.Direction; }
                coedge.Edge.Curve = line;
              }
              else return false;

            }
            else return false;

            Vector3? pnt = Intersect.LinePlane(coedge.PartnerCoedge.NextCoedge.Edge.Curve as Line, plane);
            if (pnt.HasValue) coedge.StartVertex.Position = pnt.Value;
            else return false;
          }
        }
      }
      catch (Exception e)
      {
        outcome = false;
        System.Diagnostics.Trace.WriteLine(e.Message);
      }
      return outcome;
    }
  }
}
