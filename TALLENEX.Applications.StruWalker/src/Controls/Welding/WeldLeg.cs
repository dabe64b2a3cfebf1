using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Shared.Geometry;

using TALLENEX.Shared.Geometry.SolidModel;

namespace TALLENEX.Applications.StruWalker.Controls.Welding
{
    /// <summary>
    /// A leg on a path. Usually straight.
    /// </summary>
    [System.Diagnostics.DebuggerDisplay("Start = {StartVertex} End = {EndVertex}")]
    public class WeldLeg
    {
        /// <summary>
        /// Minimum angle between two partial plates for an edge weld
        /// </summary>
        internal const double MinimumEdgeWeldAngle = 10.0;

        #region Constructors and Destructors

        /// <summary>
        /// The vertices are set first because Direction reads them. ProfileY is Direction *
        /// ProfileX (cross product; % is the dot product in this file), so both profile axes are
        /// normal to the leg.
        /// </summary>
        internal WeldLeg(WeldVertex startVertex, WeldVertex endVertex)
        {
            StartVertex = startVertex;
            EndVertex = endVertex;
            ProfileX = Direction.GetAnyPerpendicular();
            ProfileY = Direction * ProfileX;
            // New legs use MatchWeld, so CreateSolid builds the face from the weld type.
            Shape = WeldShape.MatchWeld;
        }

        // For use in derived classes only. If we make a ctor that takes in those values, the order needs to be changed.
        protected WeldLeg()
        {
        }

        // Starting and end points of the leg
        internal WeldVertex StartVertex { get; set; }

        internal WeldVertex EndVertex { get; set; }

        #endregion

        #region Public Properties



        /// <summary>
        /// Gets or sets the approach vector.
        /// </summary>
        /// <value>
        /// The approach vector.
        /// </value>
        public Vector3 ApproachVector
        {
            get;
            set;
        }

        /// <summary>
        /// Gets or sets the shape.
        /// </summary>
        /// <value>
        /// The shape.
        /// </value>
        public WeldShape Shape { get; internal set; }

        /// <summary>
        /// These are not recomputed when a vertex moves, so they can stop being perpendicular to
        /// Direction.
        /// </summary>
        public Vector3 ProfileX { get; set; }
        public Vector3 ProfileY { get; set; }

        /// <summary>
        /// Gets the direction of the weld leg.
        /// </summary>
        /// <value>
        /// Gets the direction of the weld leg.
        /// </value>
        public Vector3 Direction
        {
            get
            {
                // Recomputed from the vertex positions on every call.
                return (EndVertex.Position - StartVertex.Position).GetNormalizedCopy();
            }
        }

        /// <summary>
        /// Gets the mid point.
        /// </summary>
        /// <value>
        /// The mid point.
        /// </value>
        public virtual Vector3 MidPoint
        {
            get
            {
                return 0.5 * (StartVertex.Position + EndVertex.Position);
            }
        }

        /// <summary>
        /// Gets the line segment.
        /// </summary>
        /// <value>
        /// The line segment.
        /// </value>
        public Segment3 LineSegment
        {
            get
            {
                return new Segment3(StartVertex.Position, EndVertex.Position);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is arc.
        /// </summary>
        /// <value>
        ///   <c>true</c> if this instance is arc; otherwise, <c>false</c>.
        /// </value>
        public virtual bool IsArc
        {
            get { return false; }
        }

        /// <summary>
        /// Gets the length of this weld leg.
        /// </summary>
        /// <value>
        /// The length of this weld leg.
        /// </value>
        public virtual double Length
        {
            get
            {
                // Straight distance between the two vertices.
                return (EndVertex.Position - StartVertex.Position).Length();
            }
        }

        /// <summary>
        /// Gets the trimmed curve for this weld leg.
        /// </summary>
        /// <value>
        /// The trimmed curve for this weld leg
        /// </value>
        public virtual TrimmedCurve TrimmedCurve
        {
            get
            {
                return LineSegment;
            }
        }

        /// <summary>
        /// Gets the normal. Work set only.
        /// </summary>
        /// <value>
        /// The normal.
        /// </value>

        internal virtual Vector3 Normal // We don't need this publically.
        {
            get
            {
                // ProfileX * Direction is normal to both, and the sign is chosen so the result
                // points along ProfileY. When the dot product is exactly zero, the negated vector
                // is returned.
                Vector3 n = (this.ProfileX * this.Direction).GetNormalizedCopy();
                if ((n % ProfileY) > 0.0)
                {
                    return n;
                }
                else
                {
                    return -n;
                }
            }
        }
        #endregion

        #region Helper Methods

        /// <summary>The weld sizes we provide are extremely conservative.
        /// This method adjusts the size to account for weld angle. May need to
        /// be updated when a root opening is allowed.
        /// </summary>
        /// <param name="path">The weld path.</param>
        /// <returns>The adjusted weld size.</returns>
        internal double SizeForPath(WeldPath path)
        {
            // Sizes are in millimetres here; CreateSolid converts them to model units afterwards.
            double size = path.Size.Millimeters;
            if (path.WeldType == Weld.WeldTypeEnum.Fillet && path.SizeDefinition == Weld.WeldSizeDefinitionEnum.Throat)
            {
                // get angle between partial plates
                var cosAlpha = Math.Abs(ProfileX % ApproachVector);
                // Alpha is the angle between ProfileX and ApproachVector, and twice alpha is
                // compared with the limit. Example: cosAlpha 0.7071 gives alpha 45 and 90 degrees;
                // if that is under the limit, a 5 mm throat becomes 5 / 0.7071 = 7.07 mm.
                if (Math.Acos(cosAlpha) * 2 * 180 / Math.PI < Weld.ms_MaxAngleDegreesOfFilletWeldsWithThroatSize)
                {
                    size /= cosAlpha;
                }
            }

            // Zero, negative or near-zero sizes fall back to 5 mm, so the swept solid is never
            // flat.
            if (size < WeldCalculatorBase.DistanceTolerance)
            {
                size = 5.0;
            }
            return size;
        }


        #endregion
        #region Public access methods

        /// <summary>
        /// Record layout: IsArc, start and end vertex indices, ProfileX, ProfileY, ApproachVector,
        /// Shape as a byte, then Centre and Clockwise for arcs. Deserialize reads in the same
        /// order, so both must change together.
        /// </summary>
        internal virtual void Serialize(System.IO.BinaryWriter writer, List<WeldVertex> weldVertexList, byte documentVersion)
        {
            writer.Write(IsArc);

            // Both vertices must be in weldVertexList. IndexOf writes -1 otherwise, and reading
            // that index back throws.
            writer.Write(weldVertexList.IndexOf(this.StartVertex));
            writer.Write(weldVertexList.IndexOf(this.EndVertex));

            Vector3SerialisationHelper.WriteDouble(writer, ProfileX);
            Vector3SerialisationHelper.WriteDouble(writer, ProfileY);
            Vector3SerialisationHelper.WriteDouble(writer, ApproachVector);
            writer.Write((byte)Shape);

            // IsArc true is taken to mean ArcWeldLeg; any other type returning true would fail on
            // this cast.
            if (IsArc)
            {
                ArcWeldLeg thisAsArc = this as ArcWeldLeg;
                Vector3SerialisationHelper.WriteDouble(writer, thisAsArc.Centre);
                writer.Write(thisAsArc.Clockwise);
            }
        }

        internal static WeldLeg Deserialize(System.IO.BinaryReader reader, List<WeldVertex> weldVertexList, byte documentVersion)
        {
            WeldLeg leg;
            // The leading flag chooses the type before any field is read. The indices refer to the
            // vertex list in the order it had when writing.
            if (reader.ReadBoolean())
            {
                ArcWeldLeg arc = new ArcWeldLeg();
                leg = arc;

                arc.StartVertex = weldVertexList[reader.ReadInt32()];
                arc.EndVertex = weldVertexList[reader.ReadInt32()];
                arc.ProfileX = Vector3SerialisationHelper.ReadVector3Double(reader);
                arc.ProfileY = Vector3SerialisationHelper.ReadVector3Double(reader);
                arc.ApproachVector = Vector3SerialisationHelper.ReadVector3Double(reader);
                // The byte is cast without a range check; values outside the enum reach the
                // default case in CreateSolid.
                arc.Shape = (WeldShape)reader.ReadByte();
                arc.Centre = Vector3SerialisationHelper.ReadVector3Double(reader);
                arc.Clockwise = reader.ReadBoolean();
            }
            else
            {
                leg = new WeldLeg();
                leg.StartVertex = weldVertexList[reader.ReadInt32()];
                leg.EndVertex = weldVertexList[reader.ReadInt32()];
                leg.ProfileX = Vector3SerialisationHelper.ReadVector3Double(reader);
                leg.ProfileY = Vector3SerialisationHelper.ReadVector3Double(reader);
                leg.ApproachVector = Vector3SerialisationHelper.ReadVector3Double(reader);
                leg.Shape = (WeldShape)reader.ReadByte();
            }

            return leg;
        }

        /// <summary>
        /// Creates the solid representing part for a given path.
        /// </summary>
        /// <param name="path">The path.</param>
        /// <returns></returns>
        internal virtual BrepSolid CreateSolid(WeldPath path, Weld weld)
        {
            // The weld sizes we provide are extremely conservative.
            // This method adjusts the size to account for weld angle.May need to
            // be updated when a root opening is allowed.
            double size = SizeForPath(path);

            // compensate for scale up on the model (size is responce to weld path, not converted)
            size /= weld.ParentModel.ModelScale.X;


            // Only ModelScale.X is used, for the opening as for the size. Example: X = 2 turns a
            // 10 mm size into 5.
            double opening = (double)weld.RootOpening / weld.ParentModel.ModelScale.X;
            

            Vector3[] weldPoints = null ;
            Face f = null;
            // Every branch leaves a face in f at StartVertex, in the plane of the profile axes,
            // which is then swept.
            switch (Shape)
            {
                case WeldLeg.WeldShape.DEPRECATED_Triangle:
                    weldPoints = new[]
                        {
                            StartVertex.Position,
                            StartVertex.Position+size*ProfileX,
                            StartVertex.Position+size*ProfileY,
                        };
                    Construct.MakePolygonFace(weldPoints, out f);
                    break;

                case WeldShape.DEPRECATED_Chord:
                    // A chord 2 * size wide with bulge size / 4 is built in local axes, then moved
                    // onto the profile axes at the start vertex.
                    Construct.MakeChordFace(2 * size, size / 4, out f);
                    Vector3 pX = ProfileX;
                    Vector3 pY = ProfileY;
                    Vector3 pZ = pX * pY;


                    CoordinateSystem transform = new CoordinateSystem(pX, pY, pZ, StartVertex.Position);
                    f.Transform(transform);
                    break;

                case WeldShape.DEPRECATED_Square:
                    // Rectangle opening wide along ProfileX and size high along ProfileY, centred
                    // on the start vertex.
                    weldPoints =
                        new[]
                            {
                                StartVertex.Position-0.5*opening*ProfileX,
                                StartVertex.Position-0.5*opening*ProfileX+size*ProfileY,
                                StartVertex.Position+0.5*opening*ProfileX+size*ProfileY,
                                StartVertex.Position+0.5*opening*ProfileX,
                            };
                    Construct.MakePolygonFace(weldPoints, out f);
                    break;

                case WeldShape.DEPRECATED_Vee:
                    // Half-width of the vee is size times tan(half the groove angle). Example:
                    // groove 60 and size 10 give 10 * tan 30 = 5.77.
                    double xOffset = size * Math.Tan(Math.PI * 0.5 * path.GrooveAngle / 180.0);
                    // If the weld has a root opening we need to make the shape smaller.
                    if (opening > 0)
                    {
                        // With an opening, a rectangle replaces the vee and xOffset is not used.
                        weldPoints = new[]
                            {
                                StartVertex.Position - 0.5 * opening*ProfileX,
                                StartVertex.Position - 0.5 * opening*ProfileX + size * ProfileY,
                                StartVertex.Position + 0.5 * opening*ProfileX + size * ProfileY,
                                StartVertex.Position + 0.5 * opening*ProfileX,
                            };
                    }
                    else
                    {
                        // Triangle with its apex size along ProfileY and a base 2 * xOffset wide;
                        // opening is zero or less on this branch.
                        weldPoints =
                            new[]
                            {
                                StartVertex.Position-(0.5*opening+xOffset)*ProfileX,
                                StartVertex.Position+size*ProfileY,
                                StartVertex.Position+(0.5*opening+xOffset)*ProfileX,
                            };
                    }
                    Construct.MakePolygonFace(weldPoints, out f);
                    break;

                case WeldShape.MatchWeld:
                    f = MakePolygonFaceFromWeldProperties(path, weld, size, opening);
                    break;
                case WeldShape.DEPRECATED_Diamond:// No break - deliberate fallthrough to default.
                default:
                    // Diamond with corners size away on both profile axes, so each diagonal is 2 *
                    // size. Shape values not listed above also end up here.
                    weldPoints =
                        new[]
                            {
                                StartVertex.Position + size * ProfileX,
                                StartVertex.Position + size * ProfileY,
                                StartVertex.Position - size * ProfileX,
                                StartVertex.Position - size * ProfileY,
                            };
                    Construct.MakePolygonFace(weldPoints, out f);
                    break;
            }

            BrepSolid r = null;
            // The profile is swept along the straight chord from start to end, also for derived
            // legs that keep this method.
            Sweep.SweepFace(f, EndVertex.Position - StartVertex.Position, out r);

            return r;
        }

        /// <summary>
        /// Make a polygon face from properties of the weld.
        /// </summary>
        /// <param name="path">Path specifying weld type.</param>
        /// <param name="weld">Weld specifying additional parameters (i.e. flat out/in, over flush, short/long leg, etc).</param>
        /// <param name="size">Weld size as calculated for the weld path.</param>
        /// <param name="opening">Weld opening.</param>
        /// <returns>The polygonal face.</returns>
        protected Face MakePolygonFaceFromWeldProperties(WeldPath path, Weld weld, double size, double opening)
        {
            Vector3[] weldPoints = null;
            Face f = null;

            // When there is no contact or the type is undefined, a generic diamond with
            // half-diagonal size / 2 is built whatever the weld type.
            if ((weld.Status.HasFlag(Weld.WeldStatusEnum.NoPartContact) || weld.Status.HasFlag(Weld.WeldStatusEnum.UndefinedType)))
            {
                // Estimate size of weld without ability of flat out/in or over/flush etc.
                // Rotation of gap normal in direction of weld in 45 degrees

                Vector3 downVector = this.ApproachVector * this.Direction;
                Vector3 upVector = -this.ApproachVector * this.Direction;
                Vector3 leftVector = downVector * this.Direction;
                Vector3 rightVector = downVector * -this.Direction;

                Quaternion rotation = new Quaternion(this.Direction.X, this.Direction.Y, this.Direction.Z, Math.Cos(Math.PI * 0.25));

                downVector = rotation * downVector;
                leftVector = rotation * leftVector;
                upVector = rotation * upVector;
                rightVector = rotation * rightVector;

                weldPoints = new[]
                            {
                                StartVertex.Position + size * 0.5 * downVector,
                                StartVertex.Position + size * 0.5 * leftVector,
                                StartVertex.Position + size * 0.5 * upVector,
                                StartVertex.Position + size * 0.5 * rightVector,
                            };
            }
            else
            {
                switch (path.WeldType)
                {
                    case Weld.WeldTypeEnum.Fillet:
                        // Right triangle with legs of length size on each profile axis and the
                        // right angle at the start vertex.
                        weldPoints = new[]
                            {
                                StartVertex.Position,
                                StartVertex.Position + size * ProfileX,
                                StartVertex.Position + size * ProfileY,
                            };
                        break;

                    case Weld.WeldTypeEnum.BevelGroove:
                    case Weld.WeldTypeEnum.BevelGrooveWithBroadRootFace:
                    case Weld.WeldTypeEnum.FlareBevelGroove:
                    case Weld.WeldTypeEnum.SteepFlankedBevelGroove:

                        // a = size * sqrt 2. Example: size 10 gives 14.14, so the ProfileY side is
                        // 1.41 times the ProfileX side.
                        double a = Math.Sqrt(size * size + size * size);

                        weldPoints = new[]
                            {
                                StartVertex.Position,
                                StartVertex.Position -(size) * ProfileX,
                                StartVertex.Position - (size) * ProfileX + a * ProfileY,
                            };
                        break;

                    case Weld.WeldTypeEnum.SquareGroove:
                        // Width is size along -ProfileX and height is the root opening, not the
                        // size. With opening 0, all four points lie on one line.
                        weldPoints =
                            new[]
                            {
                                StartVertex.Position-1.0*size*ProfileX,
                                StartVertex.Position-1.0*size*ProfileX+opening*ProfileY,
                                StartVertex.Position+0.0*size*ProfileX+opening*ProfileY,
                                StartVertex.Position+0.0*size*ProfileX,
                            };
                        break;

                    case Weld.WeldTypeEnum.FlangeEdge:
                    case Weld.WeldTypeEnum.Backing:
                    case Weld.WeldTypeEnum.Spot:
                    case Weld.WeldTypeEnum.Seam:
                    case Weld.WeldTypeEnum.FlangeCorner:
                    case Weld.WeldTypeEnum.PartialPenetrationBevelGroovePlusFillet:
                    case Weld.WeldTypeEnum.MeltThrough:
                    case Weld.WeldTypeEnum.Fold:
                    case Weld.WeldTypeEnum.Inclined:

                        // ProfileX * Direction lies on the ProfileY line, giving a hexagon size
                        // wide along ProfileX and size high across it.
                        Vector3 profileCorrectionYOffset = ProfileX * Direction;

                        weldPoints =
                            new[]
                            {
                                StartVertex.Position- 0.5 * size * ProfileX, 
                                StartVertex.Position- 0.25 * size * ProfileX - 0.5 * size * profileCorrectionYOffset, 
                                StartVertex.Position+ 0.25 * size * ProfileX - 0.5 * size * profileCorrectionYOffset, 
                                StartVertex.Position+ 0.5 * size * ProfileX, 
                                StartVertex.Position+ 0.25 * size * ProfileX + 0.5 * size * profileCorrectionYOffset, 
                                StartVertex.Position- 0.25 * size * ProfileX + 0.5 * size * profileCorrectionYOffset, 
                            };
                        break;

                    case Weld.WeldTypeEnum.PartialPenetrationSquareGroovePlusFillet:

                        // The same hexagon turned a quarter: long axis on ProfileY, height along
                        // ProfileY * Direction.
                        profileCorrectionYOffset = ProfileY * Direction;

                        weldPoints =
                            new[]
                            {
                                StartVertex.Position- 0.5 * size * ProfileY,
                                StartVertex.Position- 0.25 * size * ProfileY - 0.5 * size * profileCorrectionYOffset,
                                StartVertex.Position+ 0.25 * size * ProfileY - 0.5 * size * profileCorrectionYOffset,
                                StartVertex.Position+ 0.5 * size * ProfileY,
                                StartVertex.Position+ 0.25 * size * ProfileY + 0.5 * size * profileCorrectionYOffset,
                                StartVertex.Position- 0.25 * size * ProfileY + 0.5 * size * profileCorrectionYOffset,
                            };
                        break;

                    case Weld.WeldTypeEnum.VGroove:
                    case Weld.WeldTypeEnum.VGrooveWithBroadRootFace:
                    case Weld.WeldTypeEnum.UGroove:
                    case Weld.WeldTypeEnum.FlareVGroove:
                    case Weld.WeldTypeEnum.SteepFlankedVGroove:

                        // Leg length b = size / sin(2 * groove angle). Example: 45 gives sin 90 =
                        // 1, so b = size; 60 gives b = size / 0.866 = 1.155 * size. At 0 or 90 the
                        // sine is zero.
                        double b = size / Math.Sin(Math.PI * 2 * path.GrooveAngle / 180);
                        // normalize necessary to construct a perfect triangle
                        Vector3 t = (size * -((ProfileX + ProfileY).GetNormalizedCopy()));


                        // The right-angle corner sits size back from the start vertex, along the
                        // bisector of -ProfileX and -ProfileY.
                        weldPoints = new[]
                            {
                                StartVertex.Position+t,
                                StartVertex.Position+t+b * ProfileX,
                                StartVertex.Position+t+b * ProfileY,
                            };
                        break;

                    case Weld.WeldTypeEnum.JGroove:

                        // Same leg rule as the vee, with the corner size back along -ProfileX and
                        // the third point on the start vertex.
                        double ba = size / Math.Sin(Math.PI * 2 * path.GrooveAngle / 180);
                        Vector3 ta = (size * -(ProfileX).GetNormalizedCopy());

                        weldPoints = new[]
                            {
                                StartVertex.Position+ta,
                                StartVertex.Position+ta+ba * ProfileY,
                                StartVertex.Position,
                            };
                        break;

                    case Weld.WeldTypeEnum.Edge:
                    case Weld.WeldTypeEnum.Surfacing:

                        double chordSize = 2 * size;
                        // Example: size 8 gives a chord 16 wide, with bulge 2 for Edge and 0.5 for
                        // Surfacing.
                        double chordBulge = (path.WeldType == Weld.WeldTypeEnum.Edge) ? size / 4 : size / 16;

                        // specific handling of face due to bulge - needs transformation
                        Construct.MakeChordFace(chordSize, chordBulge, out f);
                        Vector3 pX = ProfileX;
                        // Oriented by ApproachVector, not by ProfileY as in the deprecated chord.
                        // f is set here, so the polygon step below is skipped.
                        Vector3 pY = ApproachVector;
                        Vector3 pZ = pX * pY;

                        CoordinateSystem cs = new CoordinateSystem(pX, pY, pZ, StartVertex.Position);
                        f.Transform(cs);
                        

                        break;

                    default:
                        weldPoints = new[]
                            {
                                StartVertex.Position+ size * ProfileX,
                                StartVertex.Position+ size * ProfileY,
                                StartVertex.Position- size * ProfileX,
                                StartVertex.Position- size * ProfileY,
                            };
                        break;
                }
            }

            // Only branches that produced points get a polygon; the chord branch already has its
            // face.
            if (weldPoints != null && f == null)
            {
                Construct.MakePolygonFace(weldPoints, out f);
            }
            return f;
        }

        /// <summary>
        /// Gets the offset position.
        /// </summary>
        /// <param name="startPosition">The start position.</param>
        /// <param name="offset">The offset.</param>
        /// <returns></returns>
        internal virtual Vector3 GetOffsetPosition(Vector3 startPosition, double offset)
        {
            // No clamping: an offset beyond Length or below zero gives a point off the leg.
            return startPosition + offset * Direction;
        }




        /// <summary>
        /// Create a stitch leg that has all of the properties of this leg. Does not copy the vertices.
        /// </summary>
        /// <param name="startVertex">The start vertex.</param>
        /// <param name="endVertex">The end vertex.</param>
        /// <returns></returns>
        internal virtual WeldLeg CreateStitchLeg(WeldVertex startVertex, WeldVertex endVertex)
        {
            // The constructor picks a new ProfileX from the new direction, but the initializer
            // then overwrites both profile axes and the approach vector with this leg's. The
            // stitch therefore keeps the parent's orientation.
            return new WeldLeg(startVertex, endVertex)
            {
                Shape = this.Shape,
                // Could derived classes hav different normals?
                ProfileX = this.ProfileX,
                ProfileY = this.ProfileY,
                ApproachVector = this.ApproachVector,
            };
        }

        /// <summary>
        /// Determines whether the specified other WeldLeg is equal. Ignores if the elements are ordered in the other direction (start and end points are swapped).
        /// </summary>
        /// <param name="other">The other.</param>
        /// <param name="transform">The transform.</param>
        /// <param name="tolerance">The tolerance.</param>
        /// <returns>Returns true if the specified object is equal; otherwise false.</returns>
        internal virtual bool IsEqual(WeldLeg other, Matrix4 transform, double tolerance)
        {
            // A straight leg never equals an arc, and arc centres are not compared here.
            if (this.IsArc != other.IsArc)
            {
                return false;
            }

            // Squared distances avoid square roots. Example: tolerance 0.1 gives 0.01, so points
            // must be closer than 0.1, and a distance of exactly 0.1 fails.
            double dt = tolerance * tolerance;

            // Only this leg is transformed; other is taken to be in the target frame already.
            Vector3 thisStart = transform * this.StartVertex.Position;
            Vector3 thisEnd = transform * this.EndVertex.Position;

            if ((thisStart - other.StartVertex.Position).LengthSquared() < dt)
            {
                if ((thisEnd - other.EndVertex.Position).LengthSquared() < dt)
                {
                    return true;
                }
            }
            if ((thisEnd - other.StartVertex.Position).LengthSquared() < dt)
            {
                if ((thisStart - other.EndVertex.Position).LengthSquared() < dt)
                {
                    return true;
                }
            }

            return false;
        }


        /// <summary>
        /// Get a trimmed curve offset from the original. Positive offset moves in +Z.
        /// </summary>
        /// <param name="offset">The offset.</param>
        /// <returns>TrimmedCurve.</returns>
        internal virtual TrimmedCurve GetOffsetCurve(double offset)
        {
            // The shift follows ApproachVector, normalised so that offset is the distance; the
            // straight segment keeps its length.
            Matrix4 trans = Matrix4.TranslationMatrix(offset * this.ApproachVector.GetNormalizedCopy());
            return this.LineSegment.GetTransformedCopy(trans);
        }

        #endregion

        /// <summary>The shape of the weld on a given leg.</summary>
        public enum WeldShape : byte
        {
            /// <summary>
            /// Serialize writes Shape as a byte and Deserialize casts it back, so members must keep
            /// their order and new ones go at the end.
            /// </summary>
            DEPRECATED_Diamond,
            DEPRECATED_Triangle,
            DEPRECATED_Chord,
            DEPRECATED_Square,
            DEPRECATED_Vee,
            MatchWeld
        }
    }
}
