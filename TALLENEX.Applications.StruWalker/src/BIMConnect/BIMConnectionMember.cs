using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;
using System;
using System.Collections.Generic;
using System.Linq;

namespace BIMConnect
{
    /// <summary>
    /// BIMConnection Member Class that stores the basic info and status from the members involved in the connection
    /// </summary>
    [Serializable]
    public class BIMConnectionMember
    {
        /// <summary>
        /// BIMConnection Member Class Constructor
        /// </summary>
        public BIMConnectionMember()
        {
        }        

        /// <summary>
        /// BIMConnection Member Copy constructor
        /// </summary>
        /// <param name="member"></param>
        public BIMConnectionMember(BIMConnectionMember member)
        {
            // A null source leaves every field at its declared default, so the copy is an
            // undefined member with invalid points and a NaN angle.
            if (member != null)
            {
                m_Name = member.Name;
                m_OriginalSection = member.OriginalSection;
                m_Section = member.Section;
                m_Grade = member.Grade;
                m_Type = member.Type;
                m_StartPoint = member.StartPoint;
                m_EndPoint = member.EndPoint;
                m_AxisY = member.AxisY;
                m_Angle = member.Angle;
                m_EntityIndex = member.EntityIndex;
                m_Height = member.Height;
                m_Width = member.Width;
                m_YOffset = member.YOffset;
            }
        }

        /// <summary>
        /// Member Entity Index
        /// </summary>
        public int EntityIndex
        {
            get { return m_EntityIndex; }
            set { m_EntityIndex = value; }
        }

        /// <summary>
        /// Member Name
        /// </summary>
        public string Name
        {
            get { return m_Name; }
            set { m_Name = value; }
        }

        /// <summary>
        /// Member Original Section Name
        /// </summary>
        public string OriginalSection
        {
            get { return m_OriginalSection; }
            set { m_OriginalSection = value; }
        }

        /// <summary>
        /// Member Section Name
        /// </summary>
        public string Section
        {
            get { return m_Section; }
            set { m_Section = value; }
        }

        /// <summary>
        /// Member Material Grade Name
        /// </summary>
        public string Grade
        {
            get { return m_Grade; }
            set { m_Grade = value; }
        }

        /// <summary>
        /// Member Start End Axis Line Point
        /// </summary>
        public Vector3 StartPoint
        {
            get { return m_StartPoint; }
            set { m_StartPoint = value; }
        }

        /// <summary>
        /// Member End End Axis Line Point
        /// </summary>
        public Vector3 EndPoint
        {
            get { return m_EndPoint; }
            set { m_EndPoint = value; }
        }

        /// <summary>
        /// Member Y Axis Vector
        /// </summary>
        public Vector3 AxisY
        {
            get { return m_AxisY; }
            set { m_AxisY = value; }
        }

        /// <summary>
        /// Member Angle
        /// </summary>
        public double Angle
        {
            get { return m_Angle; }
            set { m_Angle = value; }
        }

        /// <summary>
        /// Member Type
        /// </summary>
        public int Type
        {
            get { return m_Type; }
            set { m_Type = value; }
        }

        /// <summary>
        /// Member Height
        /// </summary>
        public double Height
        {
            get { return m_Height; }
            set { m_Height = value; }
        }

        /// <summary>
        /// Member Width
        /// </summary>
        public double Width
        {
            get { return m_Width; }
            set { m_Width = value; }
        }

        /// <summary>
        /// Member YOffset
        /// </summary>
        public double YOffset
        {
            get { return m_YOffset; }
            set { m_YOffset = value; }
        }

        /// <summary>
        /// Checks for valid member properties
        /// </summary>
        public bool IsValid
        {
            get
            {
                // Height, Width and YOffset take no part here, so a member whose height is still
                // NaN counts as valid.
                return m_StartPoint.IsValid && m_EndPoint.IsValid && m_AxisY.IsValid && !double.IsNaN(m_Angle);
            }
        }

        /// <summary>
        /// Returns the Member Length
        /// </summary>
        public double Length
        {
            get
            {
                // An invalid member reports length zero instead of a distance between InvalidValue
                // points.
                if (!IsValid)
                {
                    return 0.0;
                }
                return m_StartPoint.DistanceToPoint(m_EndPoint);
            }
        }

        /// <summary>
        /// Checks if the member is vertical to the horizontal plane
        /// </summary>
        public bool IsVertical
        {
            get
            {
                if (!IsValid)
                {
                    return false;
                }
                Vector3 dv = StartPoint - EndPoint;
                // The 1E-3 floor keeps the ratio finite when start and end coincide. A zero-length
                // member then has an in-plane length of 0 and counts as vertical.
                double nlen = Math.Max(dv.Length(), 1E-3);
                double inplanelen = Math.Sqrt(dv.X * dv.X + dv.Y * dv.Y);
                // The ratio is the sine of the tilt from global Z, and 1E-4 is about 0.0057
                // degrees. A 3000-long column whose top is shifted 0.3 sideways gives 0.3 / 3000 =
                // 1E-4 and still counts as vertical.
                return inplanelen / nlen <= 1E-4;
            }
        }

        /// <summary>
        /// Returns the Member Local Coordinate System
        /// </summary>
        public CoordinateSystem LocalSystem
        {
            get
            {
                // Z runs from start to end and X = Y × Z. AxisY is only normalised, not made
                // perpendicular to Z, so the frame is orthonormal only when the stored AxisY is
                // perpendicular to the member line.
                CoordinateSystem r = new CoordinateSystem();
                r.Origin = new Vector3(StartPoint);
                r.AxisZ = (EndPoint - StartPoint).GetNormalizedCopy();
                r.AxisY = AxisY.GetNormalizedCopy();
                r.AxisX = (r.AxisY * r.AxisZ).GetNormalizedCopy();
                return r;
            }
        }

        /// <summary>
        /// Return the Local System on the Upper Flank of the Primary Beam of the connection
        /// </summary>
        public CoordinateSystem LocalSystemUpperFlange
        {
            get
            {
                CoordinateSystem cs = LocalSystem;
                double hh = Height / 2.0;
                // The offset is half the height along local Y. When AxisY points downward it is
                // negated, so the origin still ends on the upper face. With Height 400 and AxisY
                // down, the local offset is -200, which is 200 up in global terms.
                if (AxisY.Z < 0.0)
                {
                    hh *= -1.0;
                }
                cs.PositionLocalToGlobal(new Vector3(0.0, hh, 0.0));
                // A NaN Height gives a NaN origin.
                cs.Origin = cs.PositionLocalToGlobal(new Vector3(0.0, hh, 0.0));
                return cs;
            }
        }

        #region Member Type
        /// <summary>
        /// Explicit Definition of the Connection Member Types
        /// </summary>
        public enum MEMBER_TYPE
        {
            /// <summary>
            /// Undefinded Member
            /// </summary>
            UNDEFINDED = 0,
            /// <summary>
            /// Column Member
            /// </summary>
            COLUMN = 1,
            /// <summary>
            /// Column Below Member
            /// </summary>
            COLUMN_BELOW = 2,
            /// <summary>
            /// Column Above Member
            /// </summary>
            COLUMN_ABOVE = 3,
            /// <summary>
            /// Left Beam
            /// </summary>
            BEAM_LEFT = 4,
            /// <summary>
            /// Right Beam
            /// </summary>
            BEAM_RIGHT = 5,
            /// <summary>
            /// Primary Beam
            /// </summary>
            BEAM_PRIMARY = 6
        }

        /// <summary>
        /// Returns the Default Connection Member Type (Undefinded)
        /// </summary>
        public static MEMBER_TYPE DefaultMemberType
        {
            get { return MEMBER_TYPE.UNDEFINDED; }
        }

        #endregion

        /// <summary>
        /// Default Name of the Connection Member
        /// </summary>
        public static string DefaultMemberName
        {
            get { return StruCadSystemStrings.MemberCaption; }
        }

        /// <summary>
        /// Default Name of the Connection Member Section (Undefinded)
        /// </summary>
        public static string DefaultMemberSection
        {
            // This is the text "null", not a null reference.
            get { return "null"; }
        }

        /// <summary>
        /// Default Name of the Connection Member Grade (Undefinded)
        /// </summary>
        public static string DefaultMemberGrade
        {
            get { return "null"; }
        }
        

        #region Serialization Methods

        /// <summary>
        /// Imports Member Class information from a given Serialization Stream
        /// </summary>
        /// <param name="reader">The Serialization Stream</param>
        /// <param name="version">The Serialization Version</param>
         internal void Deserialize(System.IO.BinaryReader reader, byte version)
        {
            // The read order must match Serialize field for field; the stream carries no field
            // tags.
            m_EntityIndex = reader.ReadInt32();
            m_Name = reader.ReadString();
            m_Section = reader.ReadString();
            m_Grade = reader.ReadString();
            m_Type = (int)reader.ReadInt32();
            m_StartPoint = Vector3SerialisationHelper.ReadVector3Double(reader);
            m_EndPoint = Vector3SerialisationHelper.ReadVector3Double(reader);
            m_AxisY = Vector3SerialisationHelper.ReadVector3Double(reader);
            m_Angle = reader.ReadDouble();

            m_Height = reader.ReadDouble();
            m_Width = reader.ReadDouble();
            m_YOffset = reader.ReadDouble();

            // OriginalSection is the last field and exists only in streams of version 2 or later.
            // Older streams fall back to Section, so comparisons on OriginalSection still see a
            // section name.
            if (version > 1)
            {
                m_OriginalSection = reader.ReadString();
            }
            else
            {
                m_OriginalSection = m_Section;
            }
        }

        /// <summary>
        /// Exports Member Class information to a given Serialization Stream
        /// </summary>
        /// <param name="writer">The Serialization Stream</param>
        internal void Serialize(System.IO.BinaryWriter writer)
        {
            // Serialize takes no version and always writes OriginalSection last, so a stream
            // written here must be read with a version above 1.
            writer.Write(m_EntityIndex);
            // BinaryWriter.Write(string) throws on null, so Name, Section, Grade and
            // OriginalSection must be non-null when this runs.
            writer.Write(m_Name);
            writer.Write(m_Section);
            writer.Write(m_Grade);
            writer.Write(m_Type);
            Vector3SerialisationHelper.WriteDouble(writer, m_StartPoint);
            Vector3SerialisationHelper.WriteDouble(writer, m_EndPoint);
            Vector3SerialisationHelper.WriteDouble(writer, m_AxisY);
            writer.Write(m_Angle);
            writer.Write(m_Height);
            writer.Write(m_Width);
            writer.Write(m_YOffset);
            writer.Write(m_OriginalSection);
        }

        #endregion


        #region Member Comparison and Matching
        /// <summary>
        /// Indicates if the given Member is the same as the current one
        /// </summary>
        /// <param name="m1">First Members</param>
        /// <param name="m2">Second Member</param>
        /// <returns>True if the Members are the same, otherwise false</returns>
        public static bool Equals(BIMConnectionMember m1, BIMConnectionMember m2)
        {
            // Two null references give false here too.
            if (m1 == null || m2 == null)
            {
                return false;
            }

            // OriginalSection and Grade are compared ignoring case. Name, Section, Type, Angle and
            // dimensions are not compared.
            if (string.Equals(m1.OriginalSection, m2.OriginalSection, StringComparison.OrdinalIgnoreCase) &&
                string.Equals(m1.Grade, m2.Grade, StringComparison.OrdinalIgnoreCase))
            {
                // The endpoints may be in either order, so a member and its reversed copy are
                // equal. AxisY must still match exactly.
                if ((m1.StartPoint.Equals(m2.StartPoint) && m1.EndPoint.Equals(m2.EndPoint)) ||
                    (m1.StartPoint.Equals(m2.EndPoint) && m1.EndPoint.Equals(m2.StartPoint)))
                {
                    if (m1.AxisY.Equals(m2.AxisY))
                        return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Indicates if the Given Member matches (in terms of basic geometry) with the current one
        /// </summary>
        /// <param name="m1">First Member</param>
        /// <param name="m2">Second Member</param>
        /// <returns>True if the members matches, otherwise false</returns>
        public static bool Match(BIMConnectionMember m1, BIMConnectionMember m2)
        {
            if (m1 == null || m2 == null)
            {
                return false;
            }
            // Grade and absolute position are not compared here, but the member Type must be the
            // same number.
            if (string.Equals(m1.OriginalSection, m2.OriginalSection, StringComparison.OrdinalIgnoreCase) && m1.IsVertical == m2.IsVertical && m1.Type == m2.Type)
            {
                // Vertical members match on section and type alone.
                if (m1.IsVertical)//for columns only type and sec
                {
                    return true;
                }
                //check matching angle and offset
                CoordinateSystem cs = m1.LocalSystem;
                CoordinateSystem cs2 = m2.LocalSystem;
                // The angle tolerance is 0.01 and the Y offset tolerance 0.001, in the stored
                // units. For example, 45.004 and 45.0 match.
                bool angsmatch = Math.Abs(m1.Angle - m2.Angle) < 0.01;
                bool axis = cs.AxisZ.IsParallel(cs2.AxisZ);
                bool axis1 = cs.AxisY.IsParallel(cs2.AxisY);
                bool yofss = Math.Abs(m1.YOffset - m2.YOffset) < 0.001;
                return angsmatch && yofss;
            }
            return false;
        }

        #endregion

        #region Private Version Properties

        /// <summary>
        /// Member Entity Index
        /// </summary>
        private int m_EntityIndex = -1;

        /// <summary>
        /// Member Name
        /// </summary>
        private string m_Name = BIMConnectionMember.DefaultMemberName;

        /// <summary>
        /// Member Section
        /// </summary>
        private string m_Section = BIMConnectionMember.DefaultMemberSection;

        /// <summary>
        /// Member Original Section
        /// </summary>
        private string m_OriginalSection = string.Empty;

        /// <summary>
        /// Member Grade
        /// </summary>
        private string m_Grade = BIMConnectionMember.DefaultMemberGrade;

        /// <summary>
        /// Member Start Point
        /// </summary>
        private Vector3 m_StartPoint = Vector3.InvalidValue;

        /// <summary>
        /// Member End Point
        /// </summary>
        private Vector3 m_EndPoint = Vector3.InvalidValue;

        /// <summary>
        /// Member Axis Direction
        /// </summary>
        private Vector3 m_AxisY = Vector3.InvalidValue;

        /// <summary>
        /// Member Angle
        /// </summary>
        private double m_Angle = double.NaN;

        /// <summary>
        /// Member Type
        /// </summary>
        private int m_Type = (int)DefaultMemberType;

        /// <summary>
        /// Member Height
        /// </summary>
        private double m_Height = double.NaN;

        /// <summary>
        /// Member Width
        /// </summary>
        private double m_Width = double.NaN;

        /// <summary>
        /// Member Y Offset
        /// </summary>
        private double m_YOffset = 0.0;
        
        #endregion

    }

    /// <summary>
    /// Basic Conn Member Comparer only used internally by the bimconnectionmanager templates list
    /// </summary>
    internal class BIMConnMemberTemplateEqComp : IEqualityComparer<BIMConnectionMember>
    {
        /// <summary>
        /// Neither argument is null-checked, so a null member throws. Unlike
        /// BIMConnectionMember.Equals, Section is compared too and the endpoints must match in
        /// stored order. Type is not compared.
        /// </summary>
        public bool Equals(BIMConnectionMember m1, BIMConnectionMember m2)
        {
            if (!string.Equals(m1.OriginalSection, m2.OriginalSection, StringComparison.OrdinalIgnoreCase) ||
                !string.Equals(m1.Section, m2.Section, StringComparison.OrdinalIgnoreCase) ||
                        !string.Equals(m1.Grade, m2.Grade, StringComparison.OrdinalIgnoreCase) ||
                            !m1.StartPoint.Equals(m2.StartPoint) ||
                                !m1.EndPoint.Equals(m2.EndPoint) ||
                                    !m1.AxisY.Equals(m2.AxisY) ||
                                        m1.IsVertical != m2.IsVertical)
                return false;
            return true;
        }

        public int GetHashCode(BIMConnectionMember obj)
        {
            int Hash = obj.OriginalSection.GetHashCode() ^ obj.Section.GetHashCode() ^ obj.Grade.GetHashCode()
                ^ obj.IsVertical.GetHashCode() ^ obj.StartPoint.GetHashCode() ^ obj.EndPoint.GetHashCode() ^ obj.AxisY.GetHashCode();
            return Hash.GetHashCode();
        }
    };
}
