/*
 * Turns entity solids into steel members and tags the parts of an imported connection with
 * attributes, for models saved as documents. MapModelAttributes fills the key-to-definition map,
 * reusing the model's definitions and creating the missing ones. GenerateMember measures a member
 * from the bounding box of the entity's solid and the entity transform, and GenerateProfile builds
 * on that result. GenerateAttritubesList turns a plate, bolt grid or stiffening record of a
 * connection file into attribute values under the record's keyword, and ChangeMemberAttributes
 * writes a member's length back to its entity.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using StruMacFile;
using StruMacFile.Entities;
using StruMacFile.Records;

namespace BIMConnect
{
    /// <summary>
    /// Attributes manager of models saved as documents: members are read from their solids, and
    /// the parts of a connection get a name, profile, grade or bolt diameter and body type.
    /// </summary>
    public class BIMConnectAttributesManagerTeklaBswx : BIMConnectAttributesManager
    {
        /// <summary>
        /// These keys are also the names of the attribute definitions looked up or created in the
        /// model.
        /// </summary>
        public const String AttributeName = "Name";
        public const String AttributeProfile = "Profile";
        public const String AttributeGrade = "Grade";
        public const String AttributeLength = "Length";
        public const String AttributeBoltDiameter = "BoltDiameter";
        public const String AttributeBodyType = "BodyType";

        public BIMConnectAttributesManagerTeklaBswx(StruWalkerModel model)
            : base(model)
        {
        }

        /// <summary>
        /// Maps each key to the model's attribute definition, adding those the model lacks.
        /// </summary>
        protected override void MapModelAttributes()
        {
            // Without a model there is no map at all, not an empty one.
            if (m_Model == null)
            {
                mAttriburesMap = null;
                return;
            }
            mAttriburesMap = new Dictionary<String, AttributeDefinition>();
            Map(AttributeBIMConnection, typeof(String));
            Map(AttributeBIMConnectionGroup, typeof(String));
            Map(AttributeName, typeof(String));
            Map(AttributeProfile, typeof(String));
            Map(AttributeGrade, typeof(String));
            Map(AttributeLength, typeof(double));
            Map(AttributeBoltDiameter, typeof(double));
            Map(AttributeBodyType, typeof(Body.BodyType));
        }

        private void Map(String key, Type type)
        {
            // An existing definition is reused whatever its type, so the type only matters when
            // the definition is created here.
            mAttriburesMap[key] = m_Model.GetAttributeDefinition(key) ?? m_Model.AddAttributeDefinition(key, type);
        }

        /// <summary>
        /// The member along the longest side of the entity's solid, as drawn in the entity: its
        /// depth (local Y) along the longer of the two other sides. Section and grade come from
        /// the Profile and Grade attributes.
        /// </summary>
        public override BIMConnectionMember GenerateMember(Entity entity)
        {
            if (entity == null || entity.Body == null || entity.Body.SourceSolid == null)
                return null;
            // The box is taken in the solid's own coordinates; the entity transform is applied to
            // the end points afterwards.
            Box box = entity.Body.SourceSolid.GetBoundingBox(Matrix4.Identity);
            if (!box.IsDefined)
                return null;
            Vector3 size = box.MaxPoint - box.MinPoint;
            Vector3[] axes = new Vector3[] { Vector3.XAxis, Vector3.YAxis, Vector3.ZAxis };
            double[] len = new double[] { size.X, size.Y, size.Z };
            // Index of the longest side; on a tie the earlier axis wins, so a box with equal X and
            // Y picks X.
            int a = 0;
            for (int i = 1; i < 3; i++)
                if (len[i] > len[a])
                    a = i;
            // The other two axes in cyclic order, swapped so that d is the longer. For a size of
            // (200, 6000, 300): a = 1, d = 2, w = 0; 300 > 200, so no swap, giving height 300 and
            // width 200.
            int d = (a + 1) % 3, w = (a + 2) % 3;
            if (len[w] > len[d])
            {
                int k = d;
                d = w;
                w = k;
            }
            Matrix4 trans = entity.EntityTransform;
            Vector3 centre = box.Centre;
            BIMConnectionMember member = new BIMConnectionMember();
            // The ends lie at the box centre plus and minus half the long side, mapped into model
            // space.
            member.StartPoint = trans * (centre - axes[a] * (len[a] / 2));
            member.EndPoint = trans * (centre + axes[a] * (len[a] / 2));
            // Taking the difference of two transformed points cancels the translation, leaving
            // only the direction of the depth axis.
            member.AxisY = (trans * (centre + axes[d]) - trans * centre).GetNormalizedCopy();
            member.Angle = 0;
            member.Height = len[d];
            member.Width = len[w];
            String text;
            // Each attribute is optional; when it is not found, the member keeps its default
            // value.
            if (TryGetEntityAttributeRecursive(entity, GetAttribute(AttributeName), out text))
                member.Name = text;
            if (TryGetEntityAttributeRecursive(entity, GetAttribute(AttributeProfile), out text))
                member.Section = member.OriginalSection = text;
            if (TryGetEntityAttributeRecursive(entity, GetAttribute(AttributeGrade), out text))
                member.Grade = text;
            return member;
        }

        /// <summary>
        /// Height and width of the member; the thicknesses and radius are not known here and are
        /// left negative, so the file keeps its own.
        /// </summary>
        public override SteelProfile GenerateProfile(Entity entity)
        {
            BIMConnectionMember member = GenerateMember(entity);
            if (member == null)
                return null;
            SteelProfile profile = new SteelProfile();
            profile.Type = "I";
            // Height and width first, then three values of -1.
            profile.Values = new List<double> { member.Height, member.Width, -1, -1, -1 };
            return profile;
        }

        protected override Dictionary<String, Dictionary<AttributeDefinition, Object>> GenerateAttritubesList(IStruCntRecord record)
        {
            var list = new Dictionary<String, Dictionary<AttributeDefinition, Object>>();
            StruCntRecord rec = record as StruCntRecord;
            // A record that is not a StruCntRecord, or is not present, gives an empty list.
            if (rec == null || !rec.Present)
                return list;
            var map = new Dictionary<AttributeDefinition, Object>();
            if (rec is StruCntPlateRec)
            {
                StruCntPlate plate = ((StruCntPlateRec)rec).Plate;
                // The profile text keeps up to two decimals with a point as separator: thickness
                // 12.5 and width 150 give "PL12.5*150".
                this.AddAttribute(map, AttributeProfile, PlateProfile(plate.Thickness, plate.Width));
                if (plate.Grade != null)
                    this.AddAttribute(map, AttributeGrade, plate.Grade);
                this.AddAttribute(map, AttributeBodyType, Body.BodyType.Plate);
            }
            else if (rec is StruCntBoltgridRec)
            {
                this.AddAttribute(map, AttributeBoltDiameter, ((StruCntBoltgridRec)rec).Bolt.Diameter);
                this.AddAttribute(map, AttributeBodyType, Body.BodyType.Bolt);
            }
            else if (rec is StruCntStiffEndPlateRec || rec is StruCntTransverseRec || rec is StruCntRibPlateRec ||
                     rec is StruCntBackingPlateRec || rec is StruCntDoublerPlateRec || rec is StruCntBaseStiffenerRec ||
                     rec is StruCntHaunchRec)
            {
                this.AddAttribute(map, AttributeBodyType, Body.BodyType.Cleat);
            }
            else
            {
                // Record kinds not listed above produce no attributes.
                return list;
            }
            this.AddAttribute(map, AttributeName, rec.KeyWord);
            // The result holds a single entry, keyed by the record keyword, which is also stored
            // as the part's name.
            list.Add(rec.KeyWord, map);
            return list;
        }

        private static String PlateProfile(double thickness, double width)
        {
            return String.Format(CultureInfo.InvariantCulture, "PL{0:0.##}*{1:0.##}", thickness, width);
        }

        public override bool IsBodyAttribute(AttributeDefinition attr)
        {
            // Of all the mapped attributes, only the body type counts as a body attribute.
            return attr != null && attr.Key == AttributeBodyType;
        }

        /// <summary>
        /// Keeps the length attribute of a trimmed or extended member up to date.
        /// </summary>
        public override void ChangeMemberAttributes(Entity entity, BIMConnectionMember member)
        {
            // With no member, the entity is left unchanged.
            if (member != null)
                this.AddEntityAttribute<double>(entity, GetAttribute(AttributeLength), member.Length);
        }
    }
}
