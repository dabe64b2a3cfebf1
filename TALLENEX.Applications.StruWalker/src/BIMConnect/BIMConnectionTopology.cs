using System;
using System.Collections.Generic;
using System.Linq;
using BIMConnect.Tools;
using TALLENEX.Shared.Geometry;

namespace BIMConnect
{
    /// <summary>
    /// Which end of a member lies at the joint.
    /// </summary>
    public enum MemberEndPointInJoint
    {
        StartPoint = 0,
        EndPoint = 1
    }

    /// <summary>
    /// The members meeting at one joint, each with its connection member type, and the joint
    /// point: where the member axes cross, or where collinear members meet, or the foot of a
    /// lone column.
    /// </summary>
    [Serializable]
    public class BIMConnectionTopology : List<BIMConnectionMember>
    {
        public BIMConnectionTopology(IEnumerable<BIMConnectionMember> members)
            : base(members)
        {
            Joint = FindJoint();
        }

        /// <summary>
        /// The group id the connection was applied under.
        /// </summary>
        public string ID { get; set; }

        public Vector3 Joint { get; set; }

        public BIMConnectionMember Member(BIMConnectionMember.MEMBER_TYPE type)
        {
            return this.FirstOrDefault(x => x != null && x.Type == (int)type);
        }

        public MemberEndPointInJoint GetMemberClosestPointToJoint(BIMConnectionMember member)
        {
            return member.StartPoint.DistanceToPoint(Joint) <= member.EndPoint.DistanceToPoint(Joint) ?
                MemberEndPointInJoint.StartPoint : MemberEndPointInJoint.EndPoint;
        }

        /// <summary>
        /// The frame the connection file is drawn in: origin at the joint, Z up, X along the
        /// beams from the left beam to the right one, or along the depth (local Y) of the column
        /// when there is no beam.
        /// </summary>
        public CoordinateSystem BIMConnectLocalSystem()
        {
            Vector3 x = Vector3.InvalidValue;
            BIMConnectionMember right = Member(BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
            BIMConnectionMember left = Member(BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
            if (right != null)
                x = FarEnd(right) - Joint;
            else if (left != null)
                x = Joint - FarEnd(left);
            else
            {
                BIMConnectionMember column = this.FirstOrDefault(m => m != null && m.IsVertical);
                if (column != null)
                    x = column.AxisY;
            }
            CoordinateSystem cs = new CoordinateSystem();
            cs.Origin = Joint;
            cs.AxisZ = Vector3.ZAxis;
            cs.AxisX = new Vector3(x.X, x.Y, 0).GetNormalizedCopy();
            cs.AxisY = (cs.AxisZ * cs.AxisX).GetNormalizedCopy();
            return cs;
        }

        /// <summary>
        /// Joints match when their members match type by type, so one designed connection fits
        /// them all.
        /// </summary>
        public static bool Match(BIMConnectionTopology t1, BIMConnectionTopology t2)
        {
            if (ReferenceEquals(t1, t2))
                return t1 != null;
            if (t1 == null || t2 == null || t1.Count != t2.Count)
                return false;
            foreach (BIMConnectionMember m in t1)
            {
                if (!BIMConnectionMember.Match(m, t2.Member((BIMConnectionMember.MEMBER_TYPE)m.Type)))
                    return false;
            }
            return true;
        }

        private Vector3 FarEnd(BIMConnectionMember member)
        {
            return GetMemberClosestPointToJoint(member) == MemberEndPointInJoint.StartPoint ? member.EndPoint : member.StartPoint;
        }

        private Vector3 FindJoint()
        {
            if (Count == 0)
                return Vector3.InvalidValue;
            BIMConnectionMember m0 = this[0];
            if (Count == 1)
                return m0.StartPoint.Z <= m0.EndPoint.Z ? m0.StartPoint : m0.EndPoint;
            Vector3 point;
            for (int i = 1; i < Count; i++)
            {
                if (BIMConnectTools.IntersectionPoint(m0.StartPoint, m0.EndPoint, this[i].StartPoint, this[i].EndPoint, 0.1, out point))
                    return point;
            }
            // Collinear members: halfway between the two nearest ends.
            BIMConnectionMember m1 = this[1];
            Vector3[] a = new Vector3[] { m0.StartPoint, m0.EndPoint };
            Vector3[] b = new Vector3[] { m1.StartPoint, m1.EndPoint };
            Vector3 best = Vector3.InvalidValue;
            double dist = double.MaxValue;
            foreach (Vector3 p in a)
            {
                foreach (Vector3 q in b)
                {
                    if (p.DistanceToPoint(q) < dist)
                    {
                        dist = p.DistanceToPoint(q);
                        best = (p + q) * 0.5;
                    }
                }
            }
            return best;
        }
    }
}
