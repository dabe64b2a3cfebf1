using System;
using System.Collections.Generic;
using System.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using StruMacFile;

namespace BIMConnect
{
    /// <summary>
    /// The designed connections of one model: builds the joint of the members the user picked
    /// and imports a connection file onto it.
    /// </summary>
    public class BIMConnectManager
    {
        public const int MaxConnectionNameLength = 32;

        private readonly List<BIMConnection> mConnections = new List<BIMConnection>();

        public BIMConnectManager(StruWalkerModel model)
        {
            Model = model;
            AttributesManager = BIMConnectAttributesManager.GenerateAttributesManager(model);
        }

        public StruWalkerModel Model { get; private set; }

        public BIMConnectAttributesManager AttributesManager { get; private set; }

        /// <summary>
        /// Only models whose members the attributes manager can read take connections.
        /// </summary>
        public bool IsValid
        {
            get { return Model != null && AttributesManager != null && AttributesManager.IsValid; }
        }

        public List<BIMConnection> Connections
        {
            get { return mConnections; }
        }

        /// <summary>
        /// The joint of the given members. Vertical members are columns: a lone one is the column
        /// above a base, two are the columns below and above a splice, and with beams it is the
        /// column they frame into. Beams are left or right by which side of the joint they lie
        /// on, along the column depth or, without a column, along global X then Y. Null when a
        /// member can not be read.
        /// </summary>
        public BIMConnectionTopology CreateTopology(IEnumerable<Entity> entities)
        {
            if (!IsValid || entities == null)
                return null;
            List<BIMConnectionMember> members = new List<BIMConnectionMember>();
            foreach (Entity entity in entities)
            {
                BIMConnectionMember member = AttributesManager.GenerateMember(entity);
                if (member == null || !member.IsValid)
                    return null;
                member.EntityIndex = Model.Entities.IndexOf(entity);
                members.Add(member);
            }
            List<BIMConnectionMember> columns = members.Where(m => m.IsVertical).OrderBy(m => Math.Min(m.StartPoint.Z, m.EndPoint.Z)).ToList();
            List<BIMConnectionMember> beams = members.Where(m => !m.IsVertical).ToList();
            if (members.Count == 0 || columns.Count > 2 || beams.Count > 2 || (columns.Count == 2 && beams.Count > 0))
                return null;

            if (columns.Count == 1 && beams.Count == 0)
                columns[0].Type = (int)BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE;
            else if (columns.Count == 2)
            {
                columns[0].Type = (int)BIMConnectionMember.MEMBER_TYPE.COLUMN_BELOW;
                columns[1].Type = (int)BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE;
            }
            else if (columns.Count == 1)
                columns[0].Type = (int)BIMConnectionMember.MEMBER_TYPE.COLUMN;

            // The column goes first: the connection's parts become its children.
            BIMConnectionTopology topology = new BIMConnectionTopology(columns.Concat(beams));
            Vector3 side = columns.Count == 1 ? columns[0].AxisY : Vector3.XAxis;
            foreach (BIMConnectionMember beam in beams)
            {
                Vector3 far = topology.GetMemberClosestPointToJoint(beam) == MemberEndPointInJoint.StartPoint ? beam.EndPoint : beam.StartPoint;
                Vector3 d = far - topology.Joint;
                double s = Math.Abs(d % side) > 1e-6 || columns.Count == 1 ? d % side : d.Y;
                beam.Type = (int)(s < 0 ? BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT : BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
                // Slope of the beam, rising away from the joint, in degrees.
                beam.Angle = Math.Atan2(d.Z, Math.Sqrt(d.X * d.X + d.Y * d.Y)) * 180.0 / Math.PI;
                beam.YOffset = beam.LocalSystemUpperFlange.Origin.Z - topology.Joint.Z;
            }
            if (beams.Count == 2 && beams[0].Type == beams[1].Type)
                beams[1].Type = (int)(beams[0].Type == (int)BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT ?
                    BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT : BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
            return topology;
        }

        /// <summary>
        /// Reads the connection file and builds the connection into the model at the joint of
        /// the given members, under the connection of that name (made if new). Returns the model,
        /// or null when the file can not be read, the joint not be made, or the import refuses
        /// the connection.
        /// </summary>
        public StruWalkerModel ImportConnection(string fileName, string name, IEnumerable<Entity> entities)
        {
            StruCntFile file;
            try
            {
                file = StruCntFile.Read(fileName);
            }
            catch (Exception)
            {
                return null;
            }
            BIMConnectionTopology topology = CreateTopology(entities);
            if (topology == null)
                return null;
            BIMConnection connection = mConnections.FirstOrDefault(c => c.Name == name) ?? new BIMConnection(name, file);
            BIMConnectImport import = new BIMConnectImport(this, file);
            StruWalkerModel model = import.ReadFromStruCntFile(connection, new List<BIMConnectionTopology> { topology });
            if (model != null && !mConnections.Contains(connection))
                mConnections.Add(connection);
            return model;
        }
    }
}
