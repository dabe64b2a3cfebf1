/*
 * Represents a piece of an ellipse as the ellipse plus a start and an end parameter, and gets
 * points, lengths and tangents from the Ellipse methods. Positions passed in become parameters
 * through NearParameter, so they are snapped to the ellipse rather than stored. GetTrimmedCurve
 * takes this arc's ellipse for the trimmed piece, and GetTransformedCopy clones it before
 * transforming.
 */
using System;
using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Shared.Geometry
{
	public class EllipticalArcSegment3 : TrimmedCurve
	{
		private	Ellipse	mEllipse;
		private	double	mStartParameter;
		private double mEndParameter;

		public EllipticalArcSegment3( Vector3 centrePoint, Vector3 majorAxisDirection, double majorRadius,
			Vector3 minorAxisDirection, double minorRadius, Vector3 start, Vector3 end)
		{
			mEllipse = new Ellipse( centrePoint, majorAxisDirection, majorRadius, minorAxisDirection, minorRadius);
			mStartParameter = mEllipse.NearParameter( start);
			mEndParameter = mEllipse.NearParameter( end);
		}

		public EllipticalArcSegment3( Ellipse ellipse, Vector3 start, Vector3 end)
		{
			mEllipse = ellipse;
			mStartParameter = mEllipse.NearParameter( start);
			mEndParameter = mEllipse.NearParameter( end);
		}

		public EllipticalArcSegment3( Ellipse ellipse, double start, double end)
		{
			mEllipse = ellipse;
			mStartParameter = start;
			mEndParameter = end;
		}

		public EllipticalArcSegment3( EllipticalArcSegment3 arc, Vector3 start, Vector3 end)
		{
			mEllipse = arc.Ellipse;
			mStartParameter = mEllipse.NearParameter(start);
			mEndParameter = mEllipse.NearParameter(end);
		}

		public Ellipse Ellipse
		{
			get { return mEllipse; }
			set { mEllipse = value; }
		}

		public Vector3	StartPoint
		{
			get { return mEllipse.EvaluatePosition( mStartParameter); }
		}

		public Vector3 EndPoint
		{
			get { return mEllipse.EvaluatePosition( mEndParameter); }
		}

		public Vector3 MidPoint
		{
			get
			{
				// Halfway in parameter, not in arc length; equal parameter steps cover unequal
				// lengths unless the two radii match. Parameters 0 and π give π/2.
				double	midpointParameter = mStartParameter + 0.5 * (mEndParameter - mStartParameter);
				return mEllipse.EvaluatePosition( midpointParameter);
			}
		}

		public double Length
		{
			get { return mEllipse.GetLength( mStartParameter, mEndParameter); }
		}

		public double DistanceFromStart( Vector3 position)
		{
			// The position is snapped to its nearest parameter, then measured along the ellipse
			// from the start parameter.
			double param = mEllipse.NearParameter( position);
			return mEllipse.GetLength( mStartParameter, param);
		}

		public Vector3 GetDirection( Vector3 position)
		{
			double w = mEllipse.NearParameter(position);
			double cw = Math.Cos(w);
			double sw = Math.Sin(w);
			double c2w = cw * cw;
			double s2w = sw * sw;
			// The tangent is built in the ellipse's own plane with Z left at 0. X is -a·sin w and Y
			// is b·cos w, each divided by sqrt(b²cos²w + a²sin²w), and the result is then rotated
			// from the Z axis onto the ellipse normal.
			double numS = mEllipse.MajorAxisRadius * sw;
			double numC = mEllipse.MinorAxisRadius * cw;
			double den = mEllipse.MajorAxisRadius * mEllipse.MajorAxisRadius * s2w;
			double denS = Math.Sqrt(mEllipse.MinorAxisRadius * mEllipse.MinorAxisRadius * c2w + den);
			// At w = 0 this gives (0, 1, 0) and at w = π/2 it gives (-1, 0, 0); the vector already
			// has unit length, since its squared components sum to 1.
			Vector3 t = new Vector3();
			t.X = -numS / denS;
			t.Y = numC / denS;
			Vector3 tangent = Vector3.ZAxis.GetRotationTo(mEllipse.Normal) * t;
			return tangent.GetNormalizedCopy();
		}

		public TrimmedCurve GetTrimmedCurve( Vector3 startPosition, Vector3 endPosition)
		{
			return new EllipticalArcSegment3( this, startPosition, endPosition);
		}

		public TrimmedCurve GetTransformedCopy( Matrix4 transform)
		{
			// Cloning keeps Transform, which changes the ellipse it is called on, away from this
			// arc's own ellipse; the parameters carry over unchanged.
			Ellipse transformedEllipse = (Ellipse) this.mEllipse.Clone();
			transformedEllipse.Transform( transform);
			return new EllipticalArcSegment3( transformedEllipse, this.mStartParameter, this.mEndParameter);
		}
	}
}
