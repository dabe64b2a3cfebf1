/*
 * Builds 3D steel-connection objects from a loaded StruCnt connection file and places them into
 * the model at every matching joint. ReadFromStruCntFile splits the topologies into groups that
 * match each other and runs ReadFromStruCntFileOnce per group. That pass first overwrites the
 * file's section profiles with dimensions taken from the group's first topology. It then resets
 * the shared solid dictionaries and calls the type-specific Create...Solids builder. For each
 * topology it generates attributes and calls ApplyConnection, which trims or extends the members
 * to planes at the joint, computes a joint transform and adds one entity per key in
 * m_SolidObjects. The fields mBIMConnection, mTopologies, m_SolidObjects and m_ObjectAttributes
 * are set during a pass and then read by the helpers, so those helpers only work inside that
 * sequence.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Infragistics.Win;
using Infragistics.Win.UltraWinGrid;
using Plane = TALLENEX.Shared.Geometry.SolidModel.Plane;
using System.Management;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Shared.StruCad;
using StruMacFile;
using StruMacFile.Entities;
using StruMacFile.Records;

namespace BIMConnect
{
    public partial class BIMConnectImport : BaseImport
    {
        private const int ModelObjectsProgressPercentage = 50;
        /// <summary>
        /// GetTopologyPosition treats AngleWithVector's result as degrees and multiplies it by this
        /// factor before Matrix3.ZRotation, e.g. 90 * π/180 ≈ 1.5708 rad.
        /// </summary>
        private const double deg2rad = Math.PI / 180.0;
        private const double rad2deg = 180.0 / Math.PI;

        /// <summary>
        /// Supplies the target model (Model) and the AttributesManager used for profile generation
        /// and all attribute writes.
        /// </summary>
        private BIMConnectManager mBIMConnectManager;
        /// <summary>
        /// Set on each ReadFromStruCntFileOnce call; its ConnectionType picks the solid builder and
        /// its ConnectionTemplateType picks the positioning and member preparation.
        /// </summary>
        private BIMConnection mBIMConnection;
        /// <summary>
        /// The current group of mutually matching topologies; all of them share one set of solids.
        /// </summary>
        private List<BIMConnectionTopology> mTopologies;
        /// <summary>
        /// Source connection file; its section profiles are overwritten by CorrectProfileData and
        /// its end-plate and cut records drive the member trimming offsets.
        /// </summary>
        private StruCntFile mBIMConnectFile;
        /// <summary>
        /// Solids keyed by object name, recreated empty at the start of each group pass;
        /// ApplyConnection adds one entity per key.
        /// </summary>
        private Dictionary<string, BrepSolid> m_SolidObjects;
        private Dictionary<string, Entity> m_SolidObjectsParent;
        /// <summary>
        /// Attribute values per object key, generated once per pass from mBIMConnectFile and read
        /// by AddEntityAttributes using the same keys as m_SolidObjects.
        /// </summary>
        private Dictionary<string, Dictionary<AttributeDefinition, object>> m_ObjectAttributes;

        public BIMConnectImport(BIMConnectManager manager, StruCntFile file ) : base(true)
        {
            // The manager and file are kept for the whole import; ReadFromStruCntFileOnce returns
            // null if either is missing or invalid.
            this.mBIMConnectManager = manager;
            this.mBIMConnectFile = file;
        }

        /// <summary>
        /// Returns no model; this importer writes straight into mBIMConnectManager.Model through
        /// ReadFromStruCntFile.
        /// </summary>
        protected override StruWalkerModel LoadModel()
        {
            return null;
        }

        protected override StruWalkerDocument LoadDocument()
        {
            return null;
        }

        /// <summary>
        /// Copies dimension values position by position from newprofile into oldprofile, but only
        /// when both exist and have the same Type, and only up to the shorter list. Negative new
        /// values are skipped, so the old value stays. Example: old [300,150,7,10] and new
        /// [310,-1,8] give [310,150,8,10].
        /// </summary>
        private void CorrectProfileData(SteelProfile oldprofile , SteelProfile newprofile)
        {
            if (oldprofile == null || newprofile == null)
                return;
            if (oldprofile.Type != newprofile.Type)
                return;
            for (int i = 0; i < Math.Min(oldprofile.Values.Count, newprofile.Values.Count); i++)
            {
                if (newprofile.Values[i] < 0)
                    continue;
                oldprofile.Values[i] = newprofile.Values[i];
            }
        }
        /// <summary>
        /// For each member with a valid entity index, builds a profile from the model entity and
        /// writes it into the file's section for that member role. Null members, out-of-range
        /// indexes and member types not listed in the switch are skipped. If two members share a
        /// role, the later one wins.
        /// </summary>
        private void CorrectProfileData(BIMConnectionTopology topology)
        {
            if (topology == null)
                return;
            Entity entity = null;
            SteelProfile profile = null;
            foreach(BIMConnectionMember member in topology)
            {
                if (member == null)
                    continue;
                if (member.EntityIndex < 0 || member.EntityIndex >= mBIMConnectManager.Model.Entities.Count)
                    continue;
                entity = mBIMConnectManager.Model.Entities[member.EntityIndex];
                profile = mBIMConnectManager.AttributesManager.GenerateProfile(entity);
                switch((BIMConnectionMember.MEMBER_TYPE)member.Type)
                {
                    case BIMConnectionMember.MEMBER_TYPE.COLUMN:
                        CorrectProfileData(mBIMConnectFile.Column.Column.Section.Profile, profile);
                        break;
                    case BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE:
                        CorrectProfileData(mBIMConnectFile.ColumnAbove.Column.Section.Profile, profile);
                        break;
                    case BIMConnectionMember.MEMBER_TYPE.COLUMN_BELOW:
                        CorrectProfileData(mBIMConnectFile.ColumnBelow.Column.Section.Profile, profile);
                        break;
                    case BIMConnectionMember.MEMBER_TYPE.BEAM_PRIMARY:
                        CorrectProfileData(mBIMConnectFile.BeamPrimary.Beam.Section.Profile, profile);
                        break;
                    case BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT:
                        CorrectProfileData(mBIMConnectFile.BeamLeft.Beam.Section.Profile, profile);
                        break;
                    case BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT:
                        CorrectProfileData(mBIMConnectFile.BeamRight.Beam.Section.Profile, profile);
                        break;
                }
            }
        }
        /// <summary>
        /// Only starts base.mBackgroundWorker; the work it runs is set up by the base import class.
        /// </summary>
        public void AsynchronousRead()
        {
            base.mBackgroundWorker.RunWorkerAsync();
        }
        /// <summary>
        /// Returns the shared model if at least one group produced connections, otherwise null. The
        /// list must not be empty, because topologies[0] is read before the loop test.
        /// </summary>
        public StruWalkerModel ReadFromStruCntFile(BIMConnection connection, List<BIMConnectionTopology> topologies)
        {
            bool bRet = false;
            List<BIMConnectionTopology> subtopologes = null;
            do
            {
                // Collects every remaining topology that matches the first remaining one. The
                // first element must match itself so that each pass removes at least one item and
                // the loop ends. Example: A, B, C with A matching C gives [A, C] first, then [B].
                subtopologes = topologies.FindAll(x => BIMConnectionTopology.Match(topologies[0], x));
                // The |= keeps the result true once any group succeeds, even if later groups fail.
                bRet |= this.ReadFromStruCntFileOnce(connection, subtopologes) != null;
                // Except is a set operation, so duplicate entries left in the list are also
                // collapsed here.
                topologies = topologies.Except(subtopologes).ToList();
            } while(topologies.Count > 0);
            if (!bRet)
                return null;
            return this.mBIMConnectManager.Model;

        }
        /// <summary>
        /// Runs one full import for a group of matching topologies. It validates its inputs, builds
        /// the solids once and applies them at each topology. Any exception, an unsupported type or
        /// a failed builder returns null.
        /// </summary>
        private StruWalkerModel ReadFromStruCntFileOnce(BIMConnection connection, List<BIMConnectionTopology> topologies)
        {
            try
            {
                // These fields are stored before validation because every helper called below
                // reads them instead of taking parameters.
                this.mBIMConnection = connection;
                this.mTopologies = topologies;
                if (this.mBIMConnectManager == null || !this.mBIMConnectManager.IsValid || this.mBIMConnection == null ||
                    this.mTopologies == null || this.mTopologies.Count == 0)
                    return null;
                if (mBIMConnectFile == null || mBIMConnectFile.Header == null || mBIMConnectFile.ConnectionType == null)
                    return null;
                // Only the first topology corrects the file profiles; the others in the group are
                // taken as matching, so they reuse the same solids.
                this.CorrectProfileData(mTopologies[0]);
                bool bcontr = false;
                // Fresh dictionaries stop solids from an earlier group pass from being placed
                // again.
                m_SolidObjects = new Dictionary<string, BrepSolid>();
                m_SolidObjectsParent = new Dictionary<string, Entity>();
                switch (mBIMConnection.ConnectionType)
                {
                    case BIMConnection.CONNECTION.AISC_BasePlate:
                        bcontr = this.CreateBasePlateAISCSolids();
                        break;
                    case BIMConnection.CONNECTION.EC3_BasePlatePinned:
                    case BIMConnection.CONNECTION.EC3_BasePlateFixed:
                        bcontr = this.CreateBasePlateEC3Solids();
                        break;
                    case BIMConnection.CONNECTION.EC3_Apex:
                        bcontr = this.CreateAppexEC3Solids();
                        break;
                    case BIMConnection.CONNECTION.EC3_BeamSplice:
                        bcontr = this.CreateBeamSpliceEC3Solids();
                        break;
                    case BIMConnection.CONNECTION.AISC_BeamSpliceBolted:
                    case BIMConnection.CONNECTION.AISC_BeamSpliceWelded:
                        bcontr = this.CreateBeamSpliceAISCSolids();
                        break;
                    case BIMConnection.CONNECTION.AISC_ColumnSplice:
                        bcontr = this.CreateColumnSpliceAISCSolids();
                        break;
                    case BIMConnection.CONNECTION.EC3_Beam2ColumnBoltedTopEdge:
                    case BIMConnection.CONNECTION.EC3_Beam2ColumnBoltedIntermediate:
                        bcontr = this.CreateB2CBoltedEC3Solids();
                        break;
                    case BIMConnection.CONNECTION.EC3_Beam2ColumnWeldedTopEdge:
                    case BIMConnection.CONNECTION.EC3_Beam2ColumnWeldedIntermediate:
                        bcontr = this.CreateB2CWeldedEC3Solids();
                        break;
                    case BIMConnection.CONNECTION.AISC_EndPlateMomentTopEdge:
                    case BIMConnection.CONNECTION.AISC_EndPlateMomentIntermediate:
                        bcontr = this.CreateB2CEndPlateAISCSolids();
                        break;
                    case BIMConnection.CONNECTION.AISC_FrmMomentDirect:
                        bcontr = this.CreateB2CFRMDirectAISCSolids();
                        break;
                    case BIMConnection.CONNECTION.AISC_FrmMoment:
                        bcontr = this.CreateB2CFRMomentAISCSolids();
                        break;
                    // An unknown connection type leaves the model untouched.
                    default:
                        return null;
                }
                if (!bcontr)
                    return null;
                // Generated after the solids so the attributes reflect the corrected profile data.
                m_ObjectAttributes = this.mBIMConnectManager.AttributesManager.GenerateAttributes(mBIMConnectFile);
                string groupID = string.Empty;
                // Begin/EndModelUpdate bracket all entity additions and member edits for the
                // group.
                this.mBIMConnectManager.Model.BeginModelUpdate();
                foreach (BIMConnectionTopology t in this.mTopologies)
                {
                    // Each topology asks for its own group ID; only when ApplyConnection succeeds
                    // is that ID written to the topology and the topology added to
                    // AppliedTopologies.
                    groupID = this.mBIMConnection.GetNextAvailableGroupID();
                    if (this.ApplyConnection(t, groupID))
                    {
                        t.ID = groupID;
                        this.mBIMConnection.AppliedTopologies.Add(t);
                    }
                }
                this.mBIMConnectManager.Model.EndModelUpdate();

            }
            catch
            {
                return null;
            }
            return this.mBIMConnectManager.Model;
        }
        /// <summary>
        /// Builds a transform made of a translation to the joint times a rotation about Z. The
        /// angle is measured from a reference axis to the topology's local X axis, with -Z as the
        /// sense axis. Base plates use global Y as the reference; the other templates use global X.
        /// Returns false and leaves transform at identity when the joint is invalid, required
        /// members are missing, the template is unknown or an exception occurs. Example: a splice
        /// whose local X equals global X gives angle 0, which is a pure translation to the joint.
        /// </summary>
        private bool GetTopologyPosition(BIMConnectionTopology t, out Matrix4 transform)
        {
            transform = Matrix4.Identity;
            try
            {
                Vector3 upis = t.Joint;
                double ang = 0;
                CoordinateSystem sys = t.BIMConnectLocalSystem();
                BIMConnectionMember m1 , m2, memcol;
                Vector3 v1 = t.Joint;
                // The joint was already copied into upis, so this check guards the translation as
                // well.
                if (!v1.IsValid)
                    return false;
                switch (this.mBIMConnection.ConnectionTemplateType)
                {
                    case BIMConnection.CON_TEMPLATE_TYPE.BasePlate:
                        // Base plates need only the column above.
                        memcol = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE);
                        if (memcol == null)
                            return false;
                        v1 = sys.AxisX;
                        ang = v1.AngleWithVector(Vector3.YAxis, -Vector3.ZAxis);
                        transform = Matrix4.TranslationMatrix(upis) * Matrix4.RotationMatrix(Matrix3.ZRotation(ang * deg2rad));
                        break;
                    case BIMConnection.CON_TEMPLATE_TYPE.ColumnSplice:
                        BIMConnectionMember memcb = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN_BELOW);
                        BIMConnectionMember memca = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE);
                        if (memcb == null || memca == null)
                            return false;
                        v1 = sys.AxisX;
                        ang = v1.AngleWithVector(Vector3.XAxis, -Vector3.ZAxis);
                        transform = Matrix4.TranslationMatrix(upis) * Matrix4.RotationMatrix(Matrix3.ZRotation(ang * deg2rad));
                        break;
                    case BIMConnection.CON_TEMPLATE_TYPE.BeamSplice:
                        m1 = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
                        m2 = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
                        if (m1 == null || m2 == null)
                            return false;
                        v1 = sys.AxisX;
                        ang = v1.AngleWithVector(Vector3.XAxis, -Vector3.ZAxis);
                        transform = Matrix4.TranslationMatrix(upis) * Matrix4.RotationMatrix(Matrix3.ZRotation(ang * deg2rad));
                        break;
                    case BIMConnection.CON_TEMPLATE_TYPE.BeamToColumn:
                        memcol = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN);
                        m1 = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
                        m2 = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
                        // A beam-to-column joint needs the column and at least one beam, either
                        // side.
                        if (memcol == null || (m1 == null && m2 == null))
                            return false;
                        v1 = sys.AxisX;
                        ang = v1.AngleWithVector(Vector3.XAxis, -Vector3.ZAxis);
                        transform = Matrix4.TranslationMatrix(upis) * Matrix4.RotationMatrix(Matrix3.ZRotation(ang * deg2rad));
                        break;
                    default:
                        return false;
                }
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }
        /// <summary>
        /// Trims the members first and then places every solid in m_SolidObjects at the topology.
        /// The first member's entity becomes the parent of each new entity, and every new entity
        /// gets the group's attributes. PrepareTopology's result is not checked, so members may
        /// already be edited when positioning later fails.
        /// </summary>
        private bool ApplyConnection(BIMConnectionTopology t, string group)
        {
            bool bret = false;
            try
            {
                this.PrepareTopology(t);

                Matrix4 transform = Matrix4.Identity;
                if (!this.GetTopologyPosition(t, out transform))
                    return bret;
                BIMConnectionMember mem = t[0];
                // EntityIndex is not range-checked here; an out-of-range index throws and the
                // catch returns the current bret.
                Entity parentE = this.mBIMConnectManager.Model.Entities[mem.EntityIndex];                                     
                Entity entity = null;
                foreach (string key in m_SolidObjects.Keys)
                {
                    entity = this.AddEntity(key, parentE,transform);
                    if (entity == null)
                        continue;
                    bret = true;
                    this.mBIMConnectManager.AttributesManager.AddBIMConnectionGroupAttributes(entity, group);
                }
                // == binds tighter than |, so this is bret | (Count == 0): zero solids also count
                // as success.
                return bret | m_SolidObjects.Count == 0;
            }
            catch (Exception)
            {
                return bret;
            }
        }
        /// <summary>
        /// Only splice and beam-to-column templates trim members; base plates and any other
        /// template return true with no change.
        /// </summary>
        private bool PrepareTopology(BIMConnectionTopology t)
        {
            switch (this.mBIMConnection.ConnectionTemplateType)
            {
                case BIMConnection.CON_TEMPLATE_TYPE.BeamSplice:
                    return this.PrepareBeamSplice(t);
                case BIMConnection.CON_TEMPLATE_TYPE.ColumnSplice:
                    return this.PrepareColumnSplice(t);
                case BIMConnection.CON_TEMPLATE_TYPE.BeamToColumn:
                    return this.PrepareBeamToColumn(t);
            }
            return true;
        }
        /// <summary>
        /// Places a cutting plane with normal along local X on each side of the joint. The left
        /// plane sits at joint − X·(left end-plate thickness + Sb of a left cut whose TypeCutEnd is
        /// 0–2), and the right plane is mirrored along +X. Example: end plate 20 and a cut with
        /// TypeCutEnd 1 and Sb 5 put the left plane 25 behind the joint. Both beams are processed
        /// before the results are combined.
        /// </summary>
        private bool PrepareBeamSplice(BIMConnectionTopology t)
        {
            BIMConnectionMember beamleft = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
            BIMConnectionMember beamright = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
            if (beamleft == null || beamright == null)
                return false;
            CoordinateSystem sys = t.BIMConnectLocalSystem();
            MemberEndPointInJoint pnt_l = t.GetMemberClosestPointToJoint(beamleft);
            MemberEndPointInJoint pnt_r = t.GetMemberClosestPointToJoint(beamright);
            double lende = 0;
            double risde = 0;
            if (mBIMConnectFile.EndPlateBmLeft != null)
                lende += ((StruCntEndPlateRec)this.mBIMConnectFile.EndPlateBmLeft).Plate.Thickness;
            if (this.mBIMConnectFile.CutBeamLeft != null &&
                ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).TypeCutEnd >= 0 &&
                ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).TypeCutEnd <= 2)
                lende += ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).Sb;
            if (this.mBIMConnectFile.EndPlateBmRight != null)
                risde += ((StruCntEndPlateRec)this.mBIMConnectFile.EndPlateBmRight).Plate.Thickness;
            if (this.mBIMConnectFile.CutBeamRight != null &&
                ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).TypeCutEnd >= 0 &&
                ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).TypeCutEnd <= 2)
                risde += ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).Sb;
            Plane pl_l = new Plane(t.Joint - sys.AxisX * lende, sys.AxisX);
            Plane pl_r = new Plane(t.Joint + sys.AxisX * risde, sys.AxisX);
            bool brl = this.ExtendShortentMember(beamleft, pl_l, pnt_l);
            bool brr = this.ExtendShortentMember(beamright, pl_r, pnt_r);
            return brl && brr;
        }
        /// <summary>
        /// Here `above` holds the COLUMN_BELOW member and `below` holds the COLUMN_ABOVE member.
        /// </summary>
        private bool PrepareColumnSplice(BIMConnectionTopology t)
        {
            BIMConnectionMember above = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN_BELOW);
            BIMConnectionMember below = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN_ABOVE);
            if (above == null || below == null)
                return false;
            CoordinateSystem sys = t.BIMConnectLocalSystem();
            MemberEndPointInJoint pnt_above = t.GetMemberClosestPointToJoint(above);
            MemberEndPointInJoint pnt_below = t.GetMemberClosestPointToJoint(below);
            // With dist 0, both planes (normal local Z) pass through the joint, so both columns
            // end exactly at it.
            double dist = 0;
            Plane pl_above = new Plane(t.Joint - sys.AxisZ * dist, sys.AxisZ);
            Plane pl_below = new Plane(t.Joint + sys.AxisZ * dist, sys.AxisZ);
            bool bpa = this.ExtendShortentMember(above, pl_above, pnt_above);
            bool bpb = this.ExtendShortentMember(below, pl_below, pnt_below);
            return bpa && bpb;
        }
        /// <summary>
        /// For each present beam, the plane lies along local X at the column's Height/2, plus that
        /// side's end-plate thickness, plus Sb of a cut whose TypeCutEnd is 0–2. The left plane is
        /// on −X and the right on +X. Example: Height 300 and an end plate of 15 put the plane 165
        /// from the joint. A missing beam counts as success for its side.
        /// </summary>
        private bool PrepareBeamToColumn(BIMConnectionTopology t)
        {
            BIMConnectionMember columm = t.Member(BIMConnectionMember.MEMBER_TYPE.COLUMN);
            BIMConnectionMember beamleft = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_LEFT);
            BIMConnectionMember beamright = t.Member(BIMConnectionMember.MEMBER_TYPE.BEAM_RIGHT);
            if (columm == null || (beamleft == null && beamright == null))
                return false;
            CoordinateSystem sys = t.BIMConnectLocalSystem();
            bool bl = true;
            bool br = true;
            if (beamleft != null)
            {
                MemberEndPointInJoint pnt_l = t.GetMemberClosestPointToJoint(beamleft);
                double distance = columm.Height / 2;
                if (this.mBIMConnectFile.EndPlateBmLeft != null)
                    distance += ((StruCntEndPlateRec)this.mBIMConnectFile.EndPlateBmLeft).Plate.Thickness;
                if (this.mBIMConnectFile.CutBeamLeft != null &&
                    ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).TypeCutEnd >= 0 &&
                    ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).TypeCutEnd <= 2)
                    distance += ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamLeft).Sb;

                Plane pl_l = new Plane(t.Joint - sys.AxisX * distance, sys.AxisX);
                bl = this.ExtendShortentMember(beamleft, pl_l, pnt_l);
            }
            if (beamright != null)
            {
                MemberEndPointInJoint pnt_r = t.GetMemberClosestPointToJoint(beamright);
                double distance = columm.Height / 2;
                if (this.mBIMConnectFile.EndPlateBmRight != null)
                    distance += ((StruCntEndPlateRec)this.mBIMConnectFile.EndPlateBmRight).Plate.Thickness;
                if (this.mBIMConnectFile.CutBeamRight != null &&
                    ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).TypeCutEnd >= 0 &&
                    ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).TypeCutEnd <= 2)
                    distance += ((StruCntCutMemberRec)this.mBIMConnectFile.CutBeamRight).Sb;

                Plane pl_r = new Plane(t.Joint + sys.AxisX * distance, sys.AxisX);
                br = this.ExtendShortentMember(beamright, pl_r, pnt_r);
            }
           
            return bl && br;
        }
        /// <summary>
        /// extend or cut member to plane bu entity
        /// </summary>
        private bool ExtendShortentMember(BIMConnectionMember member,Plane plane , MemberEndPointInJoint end_pnt)
        {
            // Moves one member end onto the plane. It intersects the member's axis with the plane,
            // projects the solid face found at that end onto the plane, and stores the solid back
            // in entity-local space. Then it moves the end point to the intersection and refreshes
            // the member attributes. Any exception returns false.
            try
            {
                Vector3 pnt = end_pnt == MemberEndPointInJoint.StartPoint ? member.StartPoint : member.EndPoint;
                // The line runs through StartPoint along the member axis; if there is no
                // intersection, nothing is modified.
                Vector3 dir = member.EndPoint - member.StartPoint;
                Vector3? _pnt_in_profile = Intersect.LinePlane(new Line(member.StartPoint, dir), plane);
                if (!_pnt_in_profile.HasValue)
                    return false;

                // An EntityIndex out of range throws and ends in the catch, so the method returns
                // false.
                Entity entity = this.mBIMConnectManager.Model.Entities[member.EntityIndex];
                BrepSolid solid = this.ProjectEntity(entity, plane , pnt );
                if( solid == null)
                {
                    return false;
                }
                StruWalkerModel model = entity.ParentModel;
                // ProjectEntity works in world coordinates, so the inverse transform brings the
                // solid back to the entity frame before it replaces the body's source solid.
                Matrix4 trans = entity.EntityTransform;
                trans.Invert();
                solid.Transform(trans);
                entity.Body.SourceSolid = solid;
                // Only the end that was projected moves, so the member's other end stays fixed.
                if (end_pnt == MemberEndPointInJoint.StartPoint)
                {
                    member.StartPoint = _pnt_in_profile.Value;
                }
                else
                {
                    member.EndPoint = _pnt_in_profile.Value;
                }
                this.mBIMConnectManager.AttributesManager.ChangeMemberAttributes(entity, member);
                return true;
            }
            catch
            {
            }
            return false;
        }
        /// <summary>
        /// Works on a clone of the body's source solid; a compressed solid is first extracted using
        /// the document file version. Source types other than these two return null. The clone is
        /// moved to world coordinates, the face containing facepnt is located and projected onto a
        /// copy of the plane. A missing face or a failed projection returns null.
        /// </summary>
        private BrepSolid ProjectEntity(Entity entity,Plane plane , Vector3 facepnt)
        {
            Body body = entity.Body;
            TALLENEX.Shared.Geometry.SolidModel.ISolid source = body.SourceSolid;
            BrepSolid solid = null;
            if (source is CompressedBrepSolid)
            {
                solid = ((CompressedBrepSolid)source).ExtractBrepSolid(body.ParentModel.ParentDocument.DocumentFileVersion).Clone();
            }
            else if (source is BrepSolid)
            {
                solid = ((BrepSolid)source).Clone();
            }
            else
                return null;
            Matrix4 trans = entity.EntityTransform;
            solid.Transform(trans);
            Face _face_to_project = solid.FindFace(facepnt);
            if (_face_to_project == null)
                return null;

            bool projected = TALLENEX.Shared.Geometry.SolidModel.Modify.ProjectOntoSurface(_face_to_project, new Plane(plane));
            
            if (!projected)
                return null;

            return solid;
        }
        /// <summary>
        /// Returns null when no solid exists for the key. Otherwise it creates the entity with the
        /// joint transform, links the parent, adds attributes and color, and registers the entity
        /// in both the model's entity list and its visible list.
        /// </summary>
        private Entity AddEntity(string key,Entity parent,Matrix4 transform)
        {
            BrepSolid solid = this.GetSolid(key);
            if (solid == null)
                return null;
            
            Entity ent = new Entity(this.mBIMConnectManager.Model, new Body(this.mBIMConnectManager.Model, solid,true) , transform);
            if (parent != null)
                ent.ParentEntity = parent;
            this.AddEntityAttributes(key, ent);
            this.AssignColor(key, ent);
            ent.ParentModel.AddEntity(ent);
            ent.ParentModel.VisibleEntities.Add(ent);
            return ent;
        }
        /// <summary>
        /// Maps an object key to one of the base member, plate, bolt, weld or cleat colors; any
        /// other key keeps the entity's InitialColor. Matching is exact, so "BASESTIFFENER_"
        /// matches only that string and not, for example, "BASESTIFFENER_1".
        /// </summary>
        private void AssignColor(string key, Entity entity)
        {
            System.Drawing.Color color = entity.InitialColor;
            switch(key)
            {
                case "COLUMN":
                case "COLUMN_BELOW":
                case "COLUMN_ABOVE":
                case "BEAM_PRIMARY":
                case "BEAM_LEFT":
                case "BEAM_RIGHT":
                    color = BaseImport.MemberColor;
                    break;
                case "BASE_PLATE":
                case "PLATE_BEAM_LEFT_WEB":
                case "PLATE_BEAM_RIGHT_WEB":
                case "PLATE_BEAM_LEFT_FLANGE_UP":
                case "PLATE_BEAM_LEFT_FLANGE_LO":
                case "PLATE_BEAM_RIGHT_FLANGE_UP":
                case "PLATE_BEAM_RIGHT_FLANGE_LO":
                case "PLATE_BEAM_LEFT_FLANGE_UP_INNER":
                case "PLATE_BEAM_LEFT_FLANGE_LO_INNER":
                case "PLATE_BEAM_RIGHT_FLANGE_UP_INNER":
                case "PLATE_BEAM_RIGHT_FLANGE_LO_INNER":
                case "PLATE_BEAM_PRIMARY_FLANGE_UP":
                case "PLATE_BEAM_PRIMARY_FLANGE_LO":
                case "PLATE_COLUMN_WEB":
                case "PLATE_COLUMN_FLANGE":
                case "PLATE_COLUMN_FLANGE_INNER":
                case "END_PLATE_BEAM_LEFT":
                case "END_PLATE_BEAM_RIGHT":
                    color = BaseImport.PlateColor;
                    break;
                case "BOLTGRID_COLUMN_WEB_UP":
                case "BOLTGRID_COLUMN_WEB_LO":
                case "BOLTGRID_COLUMN_FLANGE_UP":
                case "BOLTGRID_COLUMN_FLANGE_LO":
                case "BOLTGRID_BEAM_LEFT_WEB":
                case "BOLTGRID_BEAM_RIGHT_WEB":
                case "BOLTGRID_BEAM_LEFT_FLANGE_UP":
                case "BOLTGRID_BEAM_LEFT_FLANGE_LO":
                case "BOLTGRID_BEAM_RIGHT_FLANGE_UP":
                case "BOLTGRID_BEAM_RIGHT_FLANGE_LO":
                case "BOLTGRID_BEAM_PRIMARY_FLANGE_UP":
                case "BOLTGRID_BEAM_PRIMARY_FLANGE_LO":
                case "END_BOLTGRID_BEAM_LEFT":
                case "END_BOLTGRID_BEAM_RIGHT":
                case "BOLTGRID_END_PLATE_LEFT":
                case "BOLTGRID_END_PLATE_RIGHT":
                case "END_BOLTGRID_LAYOUT_BEAM_LEFT":
                case "END_BOLTGRID_LAYOUT_BEAM_RIGHT":
                case "BOLTGRIDTABLE_END_PLATE_LEFT":
                case "BOLTGRIDTABLE_END_PLATE_RIGHT":
                case "HDBOLTGRID":
                case "HOOKGRID":
                    color = BaseImport.BoltColor;
                    break;
                case "WELD_PLATE_BMLEFT_WEB":
	            case "WELD_PLATE_BMLEFT_FLANGE_UP":
	            case "WELD_PLATE_BMLEFT_FLANGE_LO":
	            case "WELD2_PLATE_BMLEFT_FLANGE_UP":
	            case "WELD2_PLATE_BMLEFT_FLANGE_LO":
	            case "WELD_PLATE_BMRIGHT_WEB":
	            case "WELD_PLATE_BMRIGHT_FLANGE_UP":
	            case "WELD_PLATE_BMRIGHT_FLANGE_LO":
	            case "WELD2_PLATE_BMRIGHT_FLANGE_UP":
	            case "WELD2_PLATE_BMRIGHT_FLANGE_LO":
	            case "WELD_BEAM_LEFT_WEB":
	            case "WELD_BEAM_LEFT_FLANGE":
	            case "WELD_BEAM_LEFT_TOP_FLANGE":
	            case "WELD_BEAM_LEFT_BOTTOM_FLANGE":
	            case "WELD_BEAM_RIGHT_WEB":
	            case "WELD_BEAM_RIGHT_FLANGE":
	            case "WELD_BEAM_RIGHT_TOP_FLANGE":
	            case "WELD_BEAM_RIGHT_BOTTOM_FLANGE":
	            case "WELD_COLUMN_ABOVE_WEB":
                case "WELD_COLUMN_ABOVE_FLANGE":
                    color = BaseImport.WeldColor;
                    break;
                case "STIFF_END_PLATE_TOP_LEFT":
	            case "STIFF_END_PLATE_BOT_LEFT":
	            case "STIFF_END_PLATE_TOP_RIGHT":
                case "STIFF_END_PLATE_BOT_RIGHT":
                case "STIFF_END_PLATE_LEFT":
                case "STIFF_END_PLATE_RIGHT":
                case "HAUNCH_LEFT":
                case "HAUNCH_RIGHT":
                case "TRANSVERSE_STIFFENER_FRONT_TOP":
	            case "TRANSVERSE_STIFFENER_FRONT_BOT":
	            case "TRANSVERSE_STIFFENER_BACK_TOP":
	            case "TRANSVERSE_STIFFENER_BACK_BOT":
                case "TRANSVERSE_STIFFENER_COMPRESSION":
                case "TRANSVERSE_STIFFENER_TENSION":
                case "TRANSVERSE_STIFFENER_SHEAR":
                case "BASESTIFFENER_":
                case "DOUBLER_PLATE_STIFFENER_FRONT":
	            case "DOUBLER_PLATE_STIFFENER_BACK":
	            case "TRANSVERSE_STIFFENER_":
	            case "DOUBLER_PLATE_":
	            case "BACKING_PLATE_":
                case "RIB_PLATE_":
                case "SHEAR_LUG":
                case "WASHER":
                    color = BaseImport.CleatColor;
                    break;
            }
            entity.DisplayColor = color;
            entity.SetInitialColor(color);
        }
        /// <summary>
        /// Adds the pass's attribute values stored for the key; a key without entries gets none of
        /// these.
        /// </summary>
        private void AddEntityAttributes(string key,Entity entity)
        {
            try
            {
                if (this.m_ObjectAttributes.ContainsKey(key))
                {
                    foreach (AttributeDefinition definition in this.m_ObjectAttributes[key].Keys)
                    {
                        this.mBIMConnectManager.AttributesManager.AddEntityAttribute<object>(entity, definition, this.m_ObjectAttributes[key][definition]);
                    }
                }
            }
            catch (Exception)
            {
            }
            // Every new entity, whatever its key, is tagged with the attributes of the current
            // connection.
            this.mBIMConnectManager.AttributesManager.AddBIMConnectionAttributes(entity, this.mBIMConnection);
        }
    }
}
