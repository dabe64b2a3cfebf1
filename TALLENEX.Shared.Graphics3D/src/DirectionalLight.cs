/*
 * Models a light that shines along a unit direction rather than from a point. The direction always
 * enters normalised: the default is +Z, and the other constructor and the Direction setter
 * normalise. Pitch and Yaw rebuild the vector from angles. Pitch reads Z as an elevation and Yaw
 * reads X/Y as a heading, so setting one keeps the other, except that a vertical direction has no
 * heading to keep. RefreshUniformBlock writes the direction into the shared uniform block and then
 * lets the base class add the colours.
 */
using System;
using System.ComponentModel;
using System.Xml.Serialization;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Encapsulates a directional light source in an openGL scene
    /// </summary>
    [Serializable]
    public class DirectionalLight : Light
    {
        protected Vector3 mDirection;
        protected bool mCastShadows;
        protected bool mLensFlare;

        /// <summary>
        /// Constructor
        /// </summary>
        protected DirectionalLight()
        {
            this.mDirection = new Vector3(0.0f, 0.0f, 1.0f);
            this.mType = LightType.Directional;
        }

        /// <summary>
        /// Constructor that sets the direction of the light source
        /// </summary>
        /// <param name="direction">Direction vector</param>
        protected DirectionalLight(Vector3 direction)
        {
            // Normalized here, as the Direction setter also does.
            this.mDirection = direction;
            this.mDirection.Normalize();
            this.mType = LightType.Directional;
        }

        /// <summary>
        /// Hidden from the property grid and from XML, so the grid edits the direction through
        /// Pitch and Yaw. The setter normalises, so assigning (0,0,5) stores (0,0,1).
        /// </summary>
        [Browsable(false), XmlIgnore]
        public Vector3 Direction
        {
            get { return mDirection; }
            set
            {
                mDirection = value;
                mDirection.Normalize();
            }
        }

        [LocalizedDisplayNameAttribute("CastShadowsCaption"),
        LocalizedCategoryAttribute("ShadowsCategoryCaption"),
        LocalizedDescription("CastShadowsDescriptionCaption"),
        TypeConverter(typeof(YesNoLocalizedBooleanTypeConverter))]
        public bool CastShadows
        {
            get { return mCastShadows; }
            set { mCastShadows = value; }
        }

        [LocalizedDisplayNameAttribute("LensFlareCaption"),
        LocalizedCategoryAttribute("LensFlareCategoryCaption"),
        LocalizedDescription("LensFlareDescriptionCaption"),
        TypeConverter(typeof(YesNoLocalizedBooleanTypeConverter))]
        public bool LensFlare
        {
            get { return mLensFlare; }
            set { mLensFlare = value; }
        }

        [LocalizedDisplayNameAttribute("PitchCaption"),
        LocalizedCategoryAttribute("DirectionCaption"),
        LocalizedDescription("PitchDescriptionCaption"),
        TypeConverter(typeof(CustomDoubleConverter))]
        public double Pitch
        {
            // Because the direction is unit length, asin of Z is its elevation; for example, Z of
            // 0.5 reads as 30 degrees.
            get { return Math.Asin(mDirection.Z) * 180.0 / Math.PI; }
            set
            {
                // The input is clamped to -90..90. Z becomes sin(pitch), and X/Y are rescaled to
                // length cos(pitch), so the vector stays unit and keeps its heading; from (1,0,0),
                // a pitch of 30 gives about (0.866, 0, 0.5). When X/Y is shorter than 1e-6 there
                // is no heading to keep, so X takes the whole horizontal length, as if Yaw were 0.
                value = Math.Min(value, 90.0);
                value = Math.Max(value, -90.0);
                mDirection.Z = Math.Sin(value * Math.PI / 180.0);
                double d1 = Math.Sqrt(mDirection.X * mDirection.X + mDirection.Y * mDirection.Y);
                double d2 = Math.Sqrt(1.0 - mDirection.Z * mDirection.Z);
                if (d1 > 1.0E-6)
                {
                    mDirection.X *= d2 / d1;
                    mDirection.Y *= d2 / d1;
                }
                else
                    mDirection.X = d2;
            }
        }

        [LocalizedDisplayNameAttribute("YawCaption"),
        LocalizedCategoryAttribute("DirectionCaption"),
        LocalizedDescription("YawDescriptionCaption"),
        TypeConverter(typeof(CustomDoubleConverter))]
        public double Yaw
        {
            // Heading in degrees from atan2, in the range -180..180.
            get { return Math.Atan2(mDirection.Y, mDirection.X) * 180.0 / Math.PI; }
            set
            {
                // Keeps Z and spreads the horizontal length cos(pitch) over X and Y, so a yaw of
                // 90 with Z of 0 gives about (0, 1, 0).
                double cosT = Math.Sqrt(1.0 - mDirection.Z * mDirection.Z);
                mDirection.X = Math.Cos(value * Math.PI / 180.0) * cosT;
                mDirection.Y = Math.Sin(value * Math.PI / 180.0) * cosT;
            }
        }

        public override void RefreshUniformBlock()
        {
            // A w of 0 marks a direction rather than a position; PointLight and SpotLight write 1
            // here.
            mUniformBlock.mPosition = new Vector4( Direction, 0.0);

            base.RefreshUniformBlock();
        }
    }
}
