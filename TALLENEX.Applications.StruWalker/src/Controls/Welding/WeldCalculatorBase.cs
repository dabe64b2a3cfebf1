using TALLENEX.Applications.StruWalker.Controls.Profiles;
using TALLENEX.Shared.Geometry;
using System;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// Base class for Weld calculators
    /// </summary>
    internal class WeldCalculatorBase 
    {        
        /// <summary>
        /// This is static and public, so changing it affects every weld calculator in the process.
        /// </summary>
        public static CornerHandlingEnum CornerHandling = CornerHandlingEnum.SharedCorner;

        /// <summary>
        /// Differnt ways to handle how the welds in the corners of profiles (Round Corners and Crippled Triangles)
        /// </summary>
        public enum CornerHandlingEnum
        {
            /// <summary>
            /// Use the slant edges in the corner for welding
            /// </summary>
            SharedCorner = 0,
            ToCornersIfSucceded = SharedCorner,
            AsOriginal = SharedCorner,
            Cut = SharedCorner,

            /// <summary>
            /// Move the corner lines to the flanges for calculations and weld path
            /// </summary>
            AllToFlange,
        };

        /// <summary>
        /// We are using the curved section of the Round corner for calculating welds on the web
        /// this controls the accuracy - number of facets in the circle that we calculate perpendiculars too
        /// </summary>
        internal const int NumberCircleFacets = 32;

        /// <summary>
        /// Only derived calculators set this field. WeldStatus exposes it read-only.
        /// </summary>
        protected Weld.WeldStatusEnum mWeldStatus;
        protected bool mIsPredictingWeldPath;
        public Weld.WeldStatusEnum WeldStatus
        {
            get 
            {
                return mWeldStatus;
            }
        }
        /// <summary>
        /// The base version calculates nothing and returns false. Calculators that produce paths
        /// must override it.
        /// </summary>
        internal virtual bool CalculatePathsForUserCreatedWeld(Weld weld, Vector3[] arrowPolygon, bool around, WeldParameters arrowParams, WeldParameters otherParams, CoordinateSystem weldCoords, bool isPredictingWeldPath = false)
        {

            return false;
        }

        /// <summary>
        /// Standard profile orientation with X to the right
        /// </summary>
        public static CoordinateSystem ProfileOrientation = new CoordinateSystem(Vector3.ZAxis, Vector3.YAxis, -1.0 * Vector3.XAxis, Vector3.Zero);

        /// <summary>
        /// Maximum angle between vectors for the faces to be considered non skewed
        /// Applied for contacting faces in welds.
        /// </summary>
        internal static readonly double MaximumSkewAngle = 30.0;

        /// <summary>
        /// Maximum allowable coedge angle above the weld path edge when finding below coedges
        /// </summary>
        internal static readonly double MaxCoEdgeAngleDifferenceFindingBelowPathEdge = 15.0;

        /// <summary>
        /// Maximum for angle between contact vectors for normal fillet and square butt welds, e.g. for a two face fillet weld the angle between the contacting face vectors must be less than this
        /// </summary>
        internal static readonly double MinAngleBetweenBetweenContactFacesForNonEdgeWelds = 135.0;

        /// <summary>
        /// This is the band used around face positions in the location tests, in the same units as
        /// the profile dimensions.
        /// </summary>
        internal static readonly double DistanceTolerance = 0.2;
        internal static readonly double AngularTolerance = 0.001;
        internal static readonly double ComputationalTolerance = 0.001;

        /// <summary>
        /// Gap/GroupCut defect areas may overlap, and then we will need to subtract them during an up coming specialized check phase of Weld fixing (CalculateAndFixWeld)
        /// This check phase takes the first precedence, and also may need to extend lengths of gaps and cut to make sure there is a minimal contact,
        /// so we limit how much they can extend their defected lengths.
        /// </summary>
        internal static readonly double CheckAndFixMaxContactGap = 2.51; //Use 2.51 as 2.5 doesn't processes the 2,508 stub so the welds are not seen as closed to the bends

        /// <summary>
        /// Tests run in a fixed order and the first match wins: Around, then the right web, left
        /// web, top flange and bottom flange. Both end points of the leg must pass a test. If none
        /// match, the result is Unknown.
        /// </summary>
        public static IProfile.Position GetWeldLocationOnProfile(Weld weld, WeldLeg weldEdge, IProfile profile, Matrix4 transformWeldToPart)
        {
            IProfile.Position weldLocation = IProfile.Position.Unknown;
            // Both ends must lie above this height to count as top flange, or below its negative
            // to count as bottom flange. For example, a WebHeight of 200 gives a band from y = 100
            // to y = -100 that belongs to neither flange.
            double precisionTolerance = 0.5 * profile.WebHeight;

            // An Around weld is classified from the weld alone, so weldEdge and its vertices are
            // never read in that case.
            if (weld.Around)
                weldLocation = IProfile.Position.Around;
            else
            {
                Vector3 wvs = transformWeldToPart * weldEdge.StartVertex.Position;
                Vector3 wve = transformWeldToPart * weldEdge.EndVertex.Position;

                double yStart = wvs % ProfileOrientation.AxisY;
                double yEnd = wve % ProfileOrientation.AxisY;
                
                double xStart = wvs % ProfileOrientation.AxisX;
                double xEnd = wve % ProfileOrientation.AxisX;

                // The web faces sit at x = ±WebThickness/2. With a thickness of 10, both ends must
                // be within 0.2 of x = 5 (right) or x = -5 (left). The web is tested first, so a
                // leg on a web face stays web even when its y falls in a flange band.
                if (Math.Abs(xStart - 0.5 * profile.WebThickness) < DistanceTolerance && Math.Abs(xEnd - 0.5 * profile.WebThickness) < DistanceTolerance)
                {
                    weldLocation = IProfile.Position.RightWeb;
                }
                else if (Math.Abs(xStart + 0.5 * profile.WebThickness) < DistanceTolerance && Math.Abs(xEnd + 0.5 * profile.WebThickness) < DistanceTolerance)
                {
                    weldLocation = IProfile.Position.LeftWeb;
                }
                //CHANNELS: Top flange. This must be the first test, because the next test on top flange to the above web edge will find that location.
                else if (((yStart < (0.5 * profile.Depth - profile.FlangeEdgeHeight + DistanceTolerance) &&
                    yEnd < (0.5 * profile.Depth - profile.FlangeEdgeHeight + DistanceTolerance) &&
                    yStart > precisionTolerance && yEnd > precisionTolerance &&
                    xStart * xEnd > 0) ||    //Means they are both on the same side of the web
                                            //Alos include the top edge of the flange in the location, as the precision tolerance can potentially go beyond the edge of the flange, if the weld is a top and a botton weld
                      (yStart < (0.5 * profile.Depth + DistanceTolerance) &&
                      yEnd < (0.5 * profile.Depth + DistanceTolerance) &&
                      yStart > precisionTolerance && yEnd > precisionTolerance)))
                {
                    weldLocation = IProfile.Position.TopFlange;
                }
                else if (((yStart > (-0.5 * profile.Depth + profile.FlangeEdgeHeight - DistanceTolerance) &&
                    yEnd > (-0.5 * profile.Depth + profile.FlangeEdgeHeight - DistanceTolerance) &&
                    yStart < -precisionTolerance && yEnd < -precisionTolerance &&
                    xStart * xEnd > 0) ||    //Means they are both on the same side of the web
                                             //Alos include the bottom edge of the flange in the location, as the precision tolerance can potentially go beyond the edge of the flange, if the weld is a top and a botton weld
                      (yStart > (-0.5 * profile.Depth - DistanceTolerance) && yEnd > ((-0.5 * profile.Depth - DistanceTolerance)) &&
                      yStart < -precisionTolerance && yEnd < -precisionTolerance)))
                {
                    weldLocation = IProfile.Position.BottomFlange;
                }
            }

            return weldLocation;
        }

        public static UProfile.Position GetWeldLocationOnProfile(Weld weld, WeldLeg weldEdge, UProfile profile, Matrix4 transformWeldToPart)
        {
            UProfile.Position weldLocation = UProfile.Position.Unknown;
            // Here the band is half of InnerWebHeight, and the flange tests widen it by
            // DistanceTolerance. This is looser than the IProfile version.
            double precisionTolerance = 0.5 * profile.InnerWebHeight;

            if (weld.Around)
                weldLocation = UProfile.Position.Around;
            else
            {
                Vector3 wvs = transformWeldToPart * weldEdge.StartVertex.Position;
                Vector3 wve = transformWeldToPart * weldEdge.EndVertex.Position;

                double xStart = wvs % ProfileOrientation.AxisX;
                double xEnd = wve % ProfileOrientation.AxisX;

                double yStart = wvs % ProfileOrientation.AxisY;
                double yEnd = wve % ProfileOrientation.AxisY;

                double depth2 = 0.5 * profile.Depth;

                double flange2 = 0.5 * profile.FlangeWidth;

                // The U web lies on the negative X side. With a FlangeWidth of 100 and a
                // WebThickness of 6, the outer web face is at x = -50 and the inner face at x =
                // -44.
                if (Math.Abs(xStart + flange2 - profile.WebThickness) < DistanceTolerance &&
                    Math.Abs(xEnd + flange2 - profile.WebThickness) < DistanceTolerance)
                {
                    weldLocation = UProfile.Position.InnerWeb;
                }

                else if (Math.Abs(xStart + flange2) < DistanceTolerance &&
                    Math.Abs(xEnd + flange2) < DistanceTolerance)
                {
                    weldLocation = UProfile.Position.OuterWeb;
                }

                //Also include the top edge of the flange in the location, as the precision tolerance can potentially go beyond the edge of the flange, if the weld is a top and a botton weld
                else if ( yStart < (depth2 + DistanceTolerance) &&
                    yEnd < (depth2 + DistanceTolerance) &&
                    yStart > (precisionTolerance - DistanceTolerance) && yEnd > (precisionTolerance - DistanceTolerance))
                {
                    weldLocation = UProfile.Position.TopFlange;
                }
                
                //Also include the botton edge of the flange in the location, as the precision tolerance can potentially go beyond the edge of the flange, if the weld is a top and a botton weld
                else if (wvs.Y > (-depth2 - DistanceTolerance) &&
                    wve.Y > ((-depth2 - DistanceTolerance)) &&
                    wvs.Y < (-precisionTolerance + DistanceTolerance) &&
                    wve.Y < (-precisionTolerance + DistanceTolerance)
                    )
                {
                    weldLocation = UProfile.Position.BottomFlange;
                }
            }

            return weldLocation;
        }

        public static TProfile.Position GetWeldLocationOnProfile( Weld weld, WeldLeg weldEdge, TProfile profile, Matrix4 transformWeldToPart)
        {
            TProfile.Position weldLocation = TProfile.Position.Unknown;
            // The whole MaxWebHeight is used as the band, not half of it.
            double precisionTolerance = profile.MaxWebHeight;

            // There is no bottom flange test here, so a leg that is off the web and below
            // MaxWebHeight comes back as Unknown.
            if (weld.Around)
                weldLocation = TProfile.Position.Around;
            else
            {
                Vector3 wvs = transformWeldToPart * weldEdge.StartVertex.Position;
                Vector3 wve = transformWeldToPart * weldEdge.EndVertex.Position;

                double xStart = wvs % ProfileOrientation.AxisX;
                double xEnd = wve % ProfileOrientation.AxisX;
                double yStart = wvs % ProfileOrientation.AxisY;
                double yEnd = wve % ProfileOrientation.AxisY;
                                
                if (Math.Abs(xStart - 0.5 * profile.WebThickness) < DistanceTolerance && Math.Abs(xEnd - 0.5 * profile.WebThickness) < DistanceTolerance)
                {
                    weldLocation = TProfile.Position.RightWeb;
                }
                else if (Math.Abs(xStart + 0.5 * profile.WebThickness) < DistanceTolerance && Math.Abs(xEnd + 0.5 * profile.WebThickness) < DistanceTolerance)
                {
                    weldLocation = TProfile.Position.LeftWeb;
                }
                else if (yStart < (0.5 * profile.Depth + DistanceTolerance) &&
                          yEnd < (0.5 * profile.Depth + DistanceTolerance) &&
                          yStart > precisionTolerance && yEnd > precisionTolerance)
                {
                    //Alos include the top edge of the flange in the location, as the precision tolerance can potentially go beyond the edge of the flange, if the weld is a top and a botton weld
                    weldLocation = TProfile.Position.TopFlange;
                }
            }

            return weldLocation;
        }
    }
}
