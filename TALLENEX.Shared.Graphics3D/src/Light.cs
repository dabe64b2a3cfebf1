/*
 * Base for the scene's lights, holding the enabled flag, the diffuse and specular colours, and a
 * uniform block for the shader. RefreshUniformBlock fills that block: each subclass writes its
 * position-like data and then calls this base version, which adds the colours. SetUpLight captures
 * the current model-view matrix and hands the light to the effects manager under a light number.
 * The uniform block is not serialised; it is reinitialised after binary deserialisation and
 * replaced in clones.
 */
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Xml.Serialization;
using System.Runtime.Serialization;

using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad;


namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Encapsulates a light source in an openGL scene
    /// </summary>
    [Serializable]
    [XmlInclude(typeof(DirectionalLight)), XmlInclude(typeof(PointLight)), XmlInclude(typeof(SpotLight))]
    public abstract class Light : IUnitsProvider
    {
        public enum LightType
        {
            Directional,
            Point,
            Spot
        }

        /// <summary>
        /// Set only by the subclass constructors and read through Type.
        /// </summary>
        protected Light.LightType mType;
        /// <summary>
        /// Excluded from binary serialisation, which is why OnDeserialized calls InitUniformBlock
        /// again.
        /// </summary>
        [NonSerialized]
        protected LightUniformBlock mUniformBlock;

        protected bool mEnabled = true;
        protected Color mDiffuseColour = Color.White;
        protected Color mSpecularColour = Color.Black;

        /// <summary>
        /// Constructor 
        /// </summary>
        public Light()
        {
            InitUniformBlock();
        }

        [Browsable(false)]
        public LightUniformBlock UniformBlock
        {
            get { return mUniformBlock; }
        }

        /// <summary>
        /// This property and SpecularColor are XmlIgnore, so XML carries the colours through the
        /// Html string properties below.
        /// </summary>
        [LocalizedDisplayName("DiffuseColourCaption"),
        LocalizedCategory("ColourCaption"),
        LocalizedDescription("DiffuseDescriptionCaption"), XmlIgnore]
        public Color DiffuseColor
        {
            get { return mDiffuseColour; }
            set { mDiffuseColour = value; }
        }

        [LocalizedDisplayName("SpecularColourCaption"),
        LocalizedCategory("ColourCaption"),
        LocalizedDescription("SpecularDescriptionCaption"), XmlIgnore]
        public Color SpecularColor
        {
            get { return mSpecularColour; }
            set { mSpecularColour = value; }
        }

        /// <summary>
        /// Also XmlIgnore, so a light read back from XML keeps the field's initial value of true.
        /// </summary>
        [LocalizedDisplayName("EnabledCaption"),
        LocalizedCategory("EnabledCaption"),
        LocalizedDescription("EnabledDescriptionCaption"),
        TypeConverter(typeof(YesNoLocalizedBooleanTypeConverter)), XmlIgnore]
        public bool Enabled
        {
            get { return mEnabled; }
            set { mEnabled = value; }
        }

        [Browsable(false)]
        public LightType Type { get { return mType; } }

        /// <summary>
        /// ColorTranslator writes a known colour by name, such as White, and any other colour as
        /// #RRGGBB. The alpha channel does not survive the round trip.
        /// </summary>
        [Browsable(false)]
        public string DiffuseColorHtml
        {
            get { return ColorTranslator.ToHtml(mDiffuseColour); }
            set { mDiffuseColour = ColorTranslator.FromHtml(value); }
        }

        [Browsable(false)]
        public string SpecularColorHtml
        {
            get { return ColorTranslator.ToHtml(mSpecularColour); }
            set { mSpecularColour = ColorTranslator.FromHtml(value); }
        }

        private void InitUniformBlock()
        {
            mUniformBlock.Init();
        }

        [OnDeserialized]
        internal void OnDeserialized(StreamingContext context)
        {
            InitUniformBlock();
        }

        /// <summary>
        /// MemberwiseClone copies every field, and the copy then gets a new, initialised uniform
        /// block. None of the source's cached uniform values carry over, so the copy needs
        /// RefreshUniformBlock before its block holds its colours.
        /// </summary>
        public Light Clone()
        {
            // make a copy
            Light copy = (Light)MemberwiseClone();
            copy.mUniformBlock = new LightUniformBlock();
            copy.InitUniformBlock();
            return copy;
        }

        #region IUnitsProvider Members

        /// <summary>
        /// These IUnitsProvider values are plain auto-properties that nothing here reads; they
        /// start at their zero values.
        /// </summary>
        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfMeasurement Units
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfMass UnitsOfMass
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfArea UnitsOfArea
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfVolume UnitsOfVolume
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.UnitsOfNthPower UnitsOfNthPower
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public int ImperialPrecision
        {
            get;
            set;
        }

        [System.ComponentModel.Browsable(false)]
        public TALLENEX.Shared.Utility.InchDisplayStyle InchesDisplayStyle
        {
            get;
            set;
        }

        #endregion

        private void RestoreLightDefaults(uint lightNumber)
        {
        }

        /// <summary>
        /// Subclass overrides set their own fields and call this last. Ambient is always black
        /// here, and dividing by 255 maps byte channels to 0..1, so White becomes 1 in each
        /// channel.
        /// </summary>
        public virtual void RefreshUniformBlock()
        {
            // diffuse
            mUniformBlock.mDiffuse = mDiffuseColour;
            // specular
            mUniformBlock.mSpecular = mSpecularColour;
            // ambient
            mUniformBlock.mAmbient = new Vec4(Color.Black);

            // colour 0..1
            mUniformBlock.mDiffuse /= 255f;
            mUniformBlock.mSpecular /= 255f;
        }

        /// <summary>
        /// Method called before drawing OpenGL scene to set up the light source.
        /// In general, don't call this and just call Effect.SetLight.
        /// This can be used for specific light overrides!
        /// </summary>
        public virtual void SetUpLight(uint lightNumber)
        {
            // grab global state since we set it explicit in the shader
            if (mEnabled)
            {
                // Point lights must not use light number 0; Debug.Assert checks this only in debug
                // builds.
                System.Diagnostics.Debug.Assert(this.Type != LightType.Point || lightNumber > 0, "Incorrect setup for shader");
                // Only an enabled light captures the model-view matrix now on the stack, so this
                // must run after the scene transform is set. SetLight below runs whether or not
                // the light is enabled.
                mUniformBlock.mModelView = Render.EffectsManager.ToShaderMatrix(Render.Impl.GetMatrixFromStack(RenderConst.MatrixStack.ModelView));
            }
            Render.EffectsManager.SetLight(lightNumber, this, false);
        }
    }
}
