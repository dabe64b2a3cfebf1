using System;

namespace TALLENEX.Shared.Geometry
{
	public static class CurveFunctions
	{
		/// <summary>
		/// Types 1 to 3 all take the tangential path and type 4 copies the points. Type 5 and any
		/// other value return null.
		/// </summary>
		public static Vector3[] MakeCurveSegments(int curveType, Vector3[] controlPoints)
		{
			//Curve types:
			//1. Tangential_Polybezier 
			//2. Tangential_Polyarc
			//3. Tangential_Equal_Polyspiral
			//4. Fixed_Polybezier
			//5. GeneralPoly

			Vector3[] polyPoints = null;

			var iError = 0;

			switch (curveType)
			{
				case 1:
				case 2:
				case 3:
					polyPoints = TanPoly(controlPoints, ref iError);
					break;
				case 4:
					polyPoints = FixedPoly(controlPoints);
					break;
			}

			// iError holds the result of the last intersection or centre calculation in TanPoly.
			// Any failure there replaces the whole output with the plain control points, including
			// a partly filled array from an early return.
			if (iError != 0)
				polyPoints = FixedPoly(controlPoints);
			return polyPoints;
		}

		private static Vector3[] FixedPoly(Vector3[] controlPoints)
		{
			var noOfControlPoints = controlPoints.Length;
			var polyPoints = new Vector3[noOfControlPoints];
			for (var i = 0; i < controlPoints.Length; i++)
				polyPoints[i] = controlPoints[i];
			return polyPoints;
		}

		/// <summary>
		/// Needs at least three control points, since indexes 0 to 2 are read unguarded. Returns
		/// n+1 points: the first control point, one per interior point, an end handle and the last
		/// control point. ict finishes at exactly n+1.
		/// </summary>
		private static Vector3[] TanPoly(Vector3[] controlPoints, ref int iError)
		{
			const Double small = 0.95;

			UCSystem.ErrorCode iret1 = UCSystem.ErrorCode.NoError;

			var noOfControlPoints = controlPoints.Length;
			var polyPoints = new Vector3[noOfControlPoints+1];
			var v2 = Vector3.Zero;
			var v3 = Vector3.Zero;
			var vn = Vector3.Zero;//v values in new plane
			var vm = Vector3.Zero;//v values in new plane
			var vf = Vector3.Zero;//v values in new plane
			var vc = Vector3.Zero;
			var v1 = controlPoints[0];
			var v4 = controlPoints[1];
			var v5 = controlPoints[2];
			var vam = Vector3.Zero;
			var var1 = Vector3.Zero;

			var ucs1 = new UCSystem(v1, v4, v5, ref iret1);

			var ict = 1;

			polyPoints[0] = v1;

			bool useTan;

			//Initialise to zero to get rid of the nasty warning
			var pos1 = Vector3.Zero;
			var pos2 = Vector3.Zero;

			if (iret1 == UCSystem.ErrorCode.NoError)
			{
				vn = ucs1.WorldToUCS(v1);
				vm = ucs1.WorldToUCS(v4);
				vf = ucs1.WorldToUCS(v5);

				vc = ArcCentre(vn, vm, vf, ref iError);
				if (iError == 1) //No solution
					return polyPoints;

				var p1 = new[] { vn[0], vn[1] };
				// p2 - vn is (vn - vc) turned a right angle, so the line p1-p2 is the tangent to
				// the circle at vn.
				var p2 = new[] { -vc[1] + vn[1] + vn[0], vc[0] - vn[0] + vn[1] };
				pos1 = new Vector3(vm[0], vm[1], 0);
				pos2 = new Vector3(-vc[1] + vm[1] + vm[0], vc[0] - vm[0] + vm[1], 0);

				var vfInt = CurveFunctions.IntSt2(pos1.ToArray(), pos2.ToArray(), p1, p2, ref iError);
				if (iError == 1) //No solution
					return polyPoints;

				var1 = ucs1.UCSToWorld(new Vector3(vfInt[0], vfInt[1], 0));
				useTan = true;
			}
			else
			{//V1 V2 V3 form a stright line, use Bezier instead
				ucs1 = new UCSystem();
				useTan = false;
				// When the points are collinear, pos1 is 95% of the way from v1 to v4: v1=(0,0,0)
				// and v4=(10,0,0) give (9.5,0,0).
				pos1 = v1 + small * (v4 - v1);
				pos2 = 0.5 * (v4 + v5);
				var1 = pos1;
			}
			//End of setting up starting Bezier spline
			polyPoints[1] = new Vector3(var1);
			ict++;

			for (var i = 3; i < controlPoints.Length; i++)
			{
				var posold1 = ucs1.UCSToWorld(pos1);
				var posold2 = ucs1.UCSToWorld(pos2);

				v1 = controlPoints[i - 2];
				v2 = controlPoints[i - 1];
				v3 = controlPoints[i];

				ucs1 = new UCSystem(v1, v2, v3, ref iret1);

				if (iret1 == UCSystem.ErrorCode.NoError)
				{
					//Get projections of points into new 'plane' XY
					vam = ucs1.WorldToUCS(v1);
					vm = ucs1.WorldToUCS(v2);
					vf = ucs1.WorldToUCS(v3);

					//Centre of circle through vam,vm & vf
					vc = ArcCentre(vam, vm, vf, ref iError);
					if (iError == 1) //No solution
						return polyPoints;
					//Convert Start & Middle into new system
					pos1 = ucs1.WorldToUCS(posold1);
					pos2 = ucs1.WorldToUCS(posold2);

					var p1 = new[] { vm[0], vm[1] };
					var p2 = new[] { -vc[1] + vm[1] + vm[0], vc[0] - vm[0] + vm[1] };

					//Find intersection point of line from middle through vc and line
					//from position through tangential position
					var vfInt = CurveFunctions.IntSt2(pos1.ToArray(), pos2.ToArray(), p1, p2, ref iError);
					//Get back into old ucs system from the new ucs system
					if (iError == 1) //No solution
						return polyPoints;
					var1 = ucs1.UCSToWorld(new Vector3(vfInt[0], vfInt[1], 0));
					//Store last position for next iteration
					pos1.X = p1[0];
					pos1.Y = p1[1];
					pos1.Z = 0;
					pos2.X = p2[0];
					pos2.Y = p2[1];
					pos2.Z = 0;
					useTan = true;
				}
				else
				{//V1 V2 V3 form a stright line, use Bezier instead
					ucs1 = new UCSystem();
					pos1 = 0.5 * (v1 + v2);
					pos2 = 0.5 * (v2 + v3);
					if (useTan) //If using tangential previously we need to bring position on equal footing
						var1 = v1;
					else //Otherwise we can use it, but move point to bezier point
						var1 = pos1;
					useTan = false;
				}
				polyPoints[ict++] = var1;
			} //End of big for loop
			if (useTan) //If useTan is still true there is a bit at the end required ...
			{
				var p1 = new[] { vf[0], vf[1] };
				var p2 = new[] { -vc[1] + vf[1] + vf[0], vc[0] - vf[0] + vf[1] };

				//Find intersection point of line from middle through vc and line
				//from position through tangential position
				var vfInt = CurveFunctions.IntSt2(pos1.ToArray(), pos2.ToArray(), p1, p2, ref iError);
				//Get back into old ucs system from the new ucs system
				var1 = ucs1.UCSToWorld(new Vector3(vfInt[0], vfInt[1], 0));
			}
			else //We can use a single curve to end the string ...
			{
				v1 = controlPoints[noOfControlPoints - 1];
				v2 = controlPoints[noOfControlPoints - 2];
				// The end handle sits 5% of the way from the second-last point toward the last.
				pos2 = v2 + 0.05 * (v1 - v2);
				var1 = pos2;
			}
			polyPoints[ict++] = var1;
			polyPoints[ict++] = controlPoints[noOfControlPoints - 1];

			return polyPoints;
		}

		public static double[] IntSt2(double[] pos1, double[] pos2, double[] pos3, double[] pos4, ref int error)
		{
			//Set up return positions
			var retpos = new double[2];

			//Firstly, get terms of straight line equations
			var x1 = pos1[0] - pos2[0];
			var y1 = pos1[1] - pos2[1];
			// x2 and y2 hold the second line's dy and dx, swapped, so denom is the cross product
			// of the two directions.
			var x2 = pos4[1] - pos3[1];
			var y2 = pos4[0] - pos3[0];

			//Check that we can find the point of intersection,
			//then find the intersection point
			var denom = x1 * x2 - y1 * y2;
			// The 0.1 threshold is absolute and does not scale with line length, so short lines
			// are treated as parallel sooner. On failure, retpos stays (0,0).
			if (Math.Abs(denom) < 0.1)
			{ //No intersection point				
				error = 1;
			}
			else
			{
				// t runs along pos2 to pos1, and the result is pos2 + t*(pos1 - pos2).
				var t = ((x2 * (pos4[0] - pos2[0])) - (y2 * (pos4[1] - pos2[1]))) / denom;
				retpos[0] = pos2[0] + (t * x1);
				retpos[1] = pos2[1] + (t * y1);
				error = 0;
			}
			return retpos;
		}

		public static Vector3 ArcCentre(Vector3 vs, Vector3 vm, Vector3 vf, ref int error)
		{
			var vc = Vector3.Zero;
			var x1 = vs[0] - vm[0];
			var y1 = vs[1] - vm[1];
			var x2 = vf[0] - vm[0];
			var y2 = vf[1] - vm[1];
			var denom = x1 * y2 - x2 * y1;
			// Only X and Y are read, and the result has Z = 0. Points nearly in a line (doubled
			// signed area below 0.01) report error 1 and return the zero vector.
			if (Math.Abs(denom) < 0.01)
			{//No unique solution
				error = 1;
			}
			else
			{
				var ot2d = 0.5 / denom;
				var s2m = x1 * x1 + y1 * y1;
				var f2m = x2 * x2 + y2 * y2;
				vc = new Vector3();

				vc[0] = vm[0] + ot2d * (s2m * y2 - f2m * y1);
				vc[1] = vm[1] + ot2d * (x1 * f2m - x2 * s2m);
				vc[2] = 0.0;

				error = 0;
			}
			return vc;
		}

		/// <summary>
		/// Indexes are 1-based. Facets are grouped into runs that lie within 1 unit of the plane
		/// through the run's first three non-collinear points, and each run is aligned separately.
		/// rot and mtos need at least noOfFacets-1 entries.
		/// </summary>
		public static void AdjustCrv(double angle, Vector3[] curveFacets, double[] rot, int[] mtos)
		{
			var noOfFacets = curveFacets.Length;

			var iS1 = 1;
			int iS2;
			do
			{
				iS2 = iS1;
				var p1 = curveFacets[iS2 - 1];
				iS2++;
				if (iS2 > noOfFacets)
					break;
				var p2 = curveFacets[iS2 - 1];
				iS2++;
				if (iS2 > noOfFacets)
					break;
				Vector3 p3;
				UCSystem.ErrorCode error;
				UCSystem memPlane;
				do
				{
					p3 = curveFacets[iS2 - 1];
					error = UCSystem.ErrorCode.NoError;
					memPlane = CurveFunctions.DefMemPlane(p1, p2, p3, ref error);
					if (error == UCSystem.ErrorCode.Colinear)
					{//Try the next one
						iS2++;
						continue;
					}
					break;
				} while (iS2 <= noOfFacets);
				// If every remaining point is collinear with p1 and p2, those segments keep their
				// rot values and only get the angle added.
				if (error == UCSystem.ErrorCode.Colinear)
					break;
				var reachedEnd = false;
				do
				{
					iS2++;
					if (iS2 > noOfFacets)
					{
						CurveFunctions.AlignPMem(iS1, noOfFacets, curveFacets, rot, noOfFacets, p1, p2, p3);
						reachedEnd = true;
						break;
					}
				} while (CurveFunctions.OnMemPlane(memPlane, curveFacets[iS2 - 1]));
				if (reachedEnd)
					break;
				CurveFunctions.AlignPMem(iS1, iS2 - 1, curveFacets, rot, noOfFacets, p1, p2, p3);
				// The next run starts at the last point of this run, so adjacent runs share that
				// point.
				iS1 = iS2 - 1;
			} while (true);
			for (var i = 1; i < noOfFacets; i++)
			{
				rot[i - 1] = rot[i - 1] + angle;
				// mtos is 1 when a segment rises less than 1 unit in Z.
				if (Math.Abs(curveFacets[i][2] - curveFacets[i - 1][2]) < 1)
					mtos[i - 1] = 1;
				else
					mtos[i - 1] = 0;
			}
		}

		public static UCSystem DefMemPlane(Vector3 p1, Vector3 p2, Vector3 p3, ref UCSystem.ErrorCode error)
		{
			return new UCSystem(p1, p2, p3, ref error);
		}

		static private void AlignPMem(int iS, int iE, Vector3[] pts, double[] rot, int npts,
			Vector3 p1, Vector3 p2, Vector3 p3)
		{
			var iret = 0;
			var norm = (p3 - p2) * (p1 - p2);
			norm.Normalize();
			// After normalising, the offset is 20 units long, so p33 sits 20 units off each
			// segment start.
			norm = 20 * norm;
			for (var i = iS; i <= iE - 1; i++)
			{
				var p11 = pts[i - 1];
				var p22 = pts[i];
				var p33 = norm + p11;
				MemberRotation.CalRot(p11, p22, p33, ref rot[i - 1], ref iret);
			}

		}

		static private Boolean OnMemPlane(UCSystem ucsMem, Vector3 p)
		{
			if (Math.Abs(ucsMem.WorldToUCS(p)[2]) < 1)
				return true;

			return false;
		}
	}
}
