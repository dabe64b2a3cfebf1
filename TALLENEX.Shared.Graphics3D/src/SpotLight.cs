/*
 * Models a positioned light that shines in a cone along a direction, with attenuation like
 * PointLight plus a cone angle and an exponent. The setters clamp the cone angle to 0..90, the
 * exponent to 0..128 and the attenuation terms to non-negative values. Position and direction can
 * be edited as whole vectors or one component at a time. RefreshUniformBlock fills the shared
 * uniform block with the position and attenuation, a direction transformed by the inverse
 * transpose of the camera's view matrix, and the cosine of the cone angle, then calls the base for
 * the colours.
 */
using System;
using System.ComponentModel;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Encapsulates a spot light in an OpenGL scene
    /// </summary>
    [Serializable]
    public class SpotLight : Light
    {
        protected float mLinearAttenuation;
        protected float mQuadraticAttenuation;
        protected Vector3 mPosition;
        /// <summary>
        /// The defaults are a 15-degree cone and an exponent of 128, the top of its allowed range.
        /// </summary>
        protected int mConeAngle = 15;
        protected int mExponent = 128;
        protected float mConstantAttenuation = 1.0f;
        /// <summary>
        /// Points along the Z axis until set; unlike DirectionalLight, nothing normalises it on
        /// assignment.
        /// </summary>
        protected Vector3 mDirection = Vector3.ZAxis; 

        /// <summary>
        /// Constructor
        /// </summary>
        protected SpotLight()
        {
            // Only the type is set here; the other fields keep their initial values.
            this.mType = LightType.Spot;
        }

        /// <summary>
        /// Number of degree in cone (e.g. 90, 45, 30, 15, 5)
        /// The cutoff must be between 0 and 90, no matter what it's default value is.
        /// </summary>
        [LocalizedDisplayNameAttribute("ConeAngleCaption"),
        LocalizedCategoryAttribute("MiscellaneousCaption"),
        LocalizedDescription("ConeAngleDescriptionCaption")]
        public int ConeAngle
        {
            get { return mConeAngle; }
            set
            {
                // Values above 90 become 90 and values below 0 become 0, so 120 stores 90 and -5
                // stores 0.
                mConeAngle = value;
                if (mConeAngle > 90)
                {
                    mConeAngle = 90;
                }
                else if (mConeAngle < 0)
                {
                    mConeAngle = 0;
                }
            }
        }

        /// <summary>
        /// Spot Exponent (e.g. 128)
        /// </summary>
        [LocalizedDisplayNameAttribute("ExponentCaption"),
        LocalizedCategoryAttribute("MiscellaneousCaption"),
        LocalizedDescription("ExponentDescriptionCaption")]
        public int Exponent
        {
            get { return mExponent; }
            set
            {
                // Clamped to 0..128 in the same way, so 200 stores 128.
                mExponent = value;
                if (mExponent > 128)
                {
                    mExponent = 128;
                }
                else if (mExponent < 0)
                {
                    mExponent = 0;
                }
            }
        }

        /// <summary>
        /// Constant Attentuation
        /// </summary>
        [LocalizedDisplayNameAttribute("ConstantAttenuationCaption"),
        LocalizedCategoryAttribute("AttenuationCaption"),
        LocalizedDescription("ConstantAttenuationDescriptionCaption")]
        public float ConstantAttenuation
        {
            get { return mConstantAttenuation; }
            set
            {
                // Negative values become 0, as they do for the linear and quadratic terms below.
                mConstantAttenuation = value;
                if (mConstantAttenuation < 0.0f) mConstantAttenuation = 0.0f;
            }
        }

        /// <summary>
        /// Linear Attentuation
        /// </summary>
        [LocalizedDisplayNameAttribute("LinearAttenuationCaption"),
        LocalizedCategoryAttribute("AttenuationCaption"),
        LocalizedDescription("LinearAttenuationDescriptionCaption")]
        public float LinearAttenuation
        {
            get { return mLinearAttenuation; }
            set
            {
                mLinearAttenuation = value;
                if (mLinearAttenuation < 0f) mLinearAttenuation = 0f;
            }
        }

        /// <summary>
        /// Quadratic Attentuation
        /// </summary>
        [LocalizedDisplayNameAttribute("QuadraticAttenuationCaption"),
        LocalizedCategoryAttribute("AttenuationCaption"),
        LocalizedDescription("QuadraticAttenuationDescriptionCaption")]
        public float QuadraticAttenuation
        {
            get { return mQuadraticAttenuation; }
            set {
                mQuadraticAttenuation = value;
                if (mQuadraticAttenuation < 0f) mQuadraticAttenuation = 0f;
            }
        }
        
        /// <summary>
        /// Vector representing position of spot light
        /// </summary>
        [Browsable(false)]
        public Vector3 Position
        {
            // Hidden from the grid; PositionX, PositionY and PositionZ edit single components and
            // cast them to and from Length.
            get { return mPosition; }
            set { mPosition = value; }
        }

        /// <summary>
        /// Position.X
        /// </summary>
        [LocalizedDisplayNameAttribute("XValueCaption"),
        LocalizedCategoryAttribute("PositionCaption"),
        LocalizedDescription("PositionXDescriptionCaption")]
        public Length PositionX
        {
            get { return (Length)mPosition.X; }
            set { mPosition.X = (double)value; }
        }

        /// <summary>
        /// Position.Y
        /// </summary>
        [LocalizedDisplayNameAttribute("YValueCaption"),
        LocalizedCategoryAttribute("PositionCaption"),
        LocalizedDescription("PositionYDescriptionCaption")]
        public Length PositionY
        {
            get { return (Length)mPosition.Y; }
            set { mPosition.Y = (double)value; }
        }

        /// <summary>
        /// Position.Z
        /// </summary>
        [LocalizedDisplayNameAttribute("ZValueCaption"),
        LocalizedCategoryAttribute("PositionCaption"),
        LocalizedDescription("PositionZDescriptionCaption")]
        public Length PositionZ
        {
            get { return (Length)mPosition.Z; }
            set { mPosition.Z = (double)value; }
        }

        /// <summary>
        /// Vector representing direction in which the light is pointing
        /// </summary>
        [Browsable(false)]
        public Vector3 Direction
        {
            // Stored as given, at any length; only the copy used in RefreshUniformBlock is
            // normalised.
            get { return mDirection; }
            set { mDirection = value; }
        }

        /// <summary>
        /// Direction.X
        /// </summary>
        [LocalizedDisplayNameAttribute("XValueCaption"),
        LocalizedCategoryAttribute("DirectionCaption"),
        LocalizedDescription("DirectionXDescriptionCaption"),
        TypeConverter(typeof(CustomDoubleConverter))]
        public double DirectionX
        {
            // Writes only X of the stored direction, so its length can change; DirectionY and
            // DirectionZ act the same way on their components.
            get { return mDirection.X; }
            set { mDirection.X = value; }
        }

        /// <summary>
        /// Direction.Y
        /// </summary>
        [LocalizedDisplayNameAttribute("YValueCaption"),
        LocalizedCategoryAttribute("DirectionCaption"),
        LocalizedDescription("DirectionYDescriptionCaption"),
        TypeConverter(typeof(CustomDoubleConverter))]
        public double DirectionY
        {
            get { return mDirection.Y; }
            set { mDirection.Y = value; }
        }

        /// <summary>
        /// Direction.Z
        /// </summary>
        [LocalizedDisplayNameAttribute("ZValueCaption"),
        LocalizedCategoryAttribute("DirectionCaption"),
        LocalizedDescription("DirectionZDescriptionCaption"),
        TypeConverter(typeof(CustomDoubleConverter))]
        public double DirectionZ
        {
            get { return mDirection.Z; }
            set { mDirection.Z = value; }
        }

        public override void RefreshUniformBlock()
        {
            mUniformBlock.mPosition = new Vector4(Position, 1.0); // 1 for positional light
                
            mUniformBlock.mConstantAttenuation = ConstantAttenuation;
            mUniformBlock.mQuadraticAttenuation = QuadraticAttenuation;
            mUniformBlock.mLinearAttenuation = LinearAttenuation;

            // Reads the current camera through Render.Impl, so this must run while the renderer
            // has a camera set. The view matrix is inverted and then transposed, giving the
            // inverse transpose used to carry normals into eye space.
            Matrix4 viewMatrixT = Render.Impl.Camera.ViewMatrix;
            viewMatrixT.Invert();
            viewMatrixT.Transpose();
            
            // Works on a normalised four-component copy with w of 1; the stored Direction keeps
            // its length.
            Vector4 direction = new Vector4(this.Direction, 1.0);
            direction.Normalize();

            mUniformBlock.mSpotDirection = viewMatrixT * direction;
            // Stores the cosine of ConeAngle, converted with ModelManager.DegreesToRadians, rather
            // than the angle itself.
            mUniformBlock.mSpotCosCutoff = (float) Math.Cos(ConeAngle * StruCad.Constants.ModelManager.DegreesToRadians);
            // The integer exponent is stored as is, already within 0..128.
            mUniformBlock.mSpotExponent = Exponent;
            
            // Called last so the base fills the colour fields after these.
            base.RefreshUniformBlock();
        }
    }
}
