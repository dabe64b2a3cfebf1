/*
 * Models a light at a position whose strength is governed by constant, linear and quadratic
 * attenuation terms. Each attenuation setter clamps negative values to zero. The PositionX,
 * PositionY and PositionZ properties let the property grid edit the position one component at a
 * time as Length values. RefreshUniformBlock copies the position, with w of 1, and the three terms
 * into the shared uniform block, then calls the base for the colours.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Xml.Serialization;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.Utility;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Encapsulates a point light in an OpenGL scene
    /// Uses Attenuation Model 1 - Non-zero constant/linear/quadratic attenuation
    /// </summary>
    [Serializable]
    public class PointLight : Light
    {
        protected float mLinearAttenuation;
        protected float mQuadraticAttenuation;
        protected Vector3 mPosition;
        protected float mConstantAttenuation = 1.0f;

        /// <summary>
        /// Constructor
        /// </summary>
        protected PointLight()
        {
            // By default the constant term is 1 with no linear or quadratic term, and the light
            // sits at (0,0,1).
            mConstantAttenuation = 1f;
            mLinearAttenuation = 0f;
            mQuadraticAttenuation = 0f;
            mPosition = new Vector3(0.0, 0.0, 1f);
            this.mType = LightType.Point;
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
                // A negative input is stored as 0, so -0.5 becomes 0; the linear and quadratic
                // setters follow the same rule.
                mConstantAttenuation = value;
                if (mConstantAttenuation < 0f)
                    mConstantAttenuation = 0f;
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
                if (mLinearAttenuation < 0f)
                    mLinearAttenuation = 0f;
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
            set
            {
                mQuadraticAttenuation = value;
                if (mQuadraticAttenuation < 0f)
                    mQuadraticAttenuation = 0f;
            }
        }
        
        /// <summary>
        /// Vector representing position of point light
        /// </summary>
        [Browsable(false)]
        public Vector3 Position
        {
            // Hidden from the grid, which edits the position through PositionX, PositionY and
            // PositionZ instead.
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
            // Casts the stored double to Length for display. The setter writes back only X and
            // leaves Y and Z unchanged; PositionY and PositionZ do the same for their own
            // components.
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

        public override void RefreshUniformBlock()
        {
            // A w of 1 marks a position, as opposed to the 0 that DirectionalLight writes for a
            // direction.
            mUniformBlock.mPosition = new Vector4( Position, 1.0); // 1 for point light
            // The attenuation values go to the block as stored, already clamped to be
            // non-negative.
            mUniformBlock.mConstantAttenuation = ConstantAttenuation;
            mUniformBlock.mQuadraticAttenuation = QuadraticAttenuation;
            mUniformBlock.mLinearAttenuation = LinearAttenuation;
            mUniformBlock.mSpotCosCutoff = 180;

            // Called last so the base fills the colour fields after these.
            base.RefreshUniformBlock();
        }
    }
}
