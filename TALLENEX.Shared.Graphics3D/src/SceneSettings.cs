/*
 * Holds the lighting, background, fog and terrain choices for a scene, and at type initialization
 * builds a fixed list of presets from textures and XML files beside the executable. The static
 * constructor fills that list once. It first adds one preset per image in the Backgrounds folder,
 * all sharing default_lights.xml, then thirteen skybox presets with their own light files, fog
 * colours and terrain textures. Lights and the ambient colour are read and written as XML through
 * the LightSettings struct, which carries the colour both as a Color and as an HTML colour string.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Drawing;
using System.IO;
using System.Xml.Serialization;
using System.Xml;


namespace TALLENEX.Shared.Graphics3D
{
    public class SceneSettings
    {
        #region Fields
        /// <summary>
        /// Filled only by the static constructor, and stays empty when the expected folders are
        /// absent.
        /// </summary>
        private static List<SceneSettings> mPredefinedSceneSettings;
        private Color mAmbientColor;
        private List<Light> mLights = new List<Light>();
        private Background mBackground;

        private string mTerrainMainTexture;
        private string mTerrainDetailTexture;
        /// <summary>
        /// Terrain defaults kept by any preset that does not override them. The skybox presets
        /// change only some spacings and the smoothing passes.
        /// </summary>
        private double mTerrainMainTextureSpacing = 54835;
        private double mTerrainDetailTextureSpacing = 5164;
        private double mTerrainRoughness = 1.2;
        private double mTerrainSmoothingFilter = 0.5;
        private int mTerrainSmoothingPasses = 0;

        private Color mFogColor;
        #endregion

        /// <summary>
        /// The list must exist before CreatePredefinedSceneSettings adds to it. An exception during
        /// file loading here, such as a missing lights XML, surfaces as a
        /// TypeInitializationException on first use of SceneSettings, and the type stays unusable
        /// for the rest of the process.
        /// </summary>
        static SceneSettings()
        {
            mPredefinedSceneSettings = new List<SceneSettings>();

            CreatePredefinedSceneSettings();
        }

        #region Properties
        /// <summary>
        /// The wrapper stops callers adding or removing presets. Each SceneSettings in it can still
        /// be changed through its setters, and every later reader sees those changes.
        /// </summary>
        public static ReadOnlyCollection<SceneSettings> PredefinedSceneSettings
        {
            get { return mPredefinedSceneSettings.AsReadOnly(); }
        }

        public Color AmbientColor
        {
            get { return mAmbientColor; }
            set { mAmbientColor = value; }
        }

        /// <summary>
        /// Returns the live list, so callers may edit it in place. DeserialiseLights replaces the
        /// list, so a reference taken earlier stops tracking this object after a load.
        /// </summary>
        public List<Light> Lights
        {
            get { return mLights; }
        }

        public Background Background
        {
            get { return mBackground; }
            set { mBackground = value; }
        }

        public string TerrainMainTexture
        {
            get { return mTerrainMainTexture; }
            set { mTerrainMainTexture = value; }
        }

        public string TerrainDetailTexture
        {
            get { return mTerrainDetailTexture; }
            set { mTerrainDetailTexture = value; }
        }

        public double TerrainMainTextureSpacing
        {
            get { return mTerrainMainTextureSpacing; }
            set { mTerrainMainTextureSpacing = value; }
        }

        public double TerrainDetailTextureSpacing
        {
            get { return mTerrainDetailTextureSpacing; }
            set { mTerrainDetailTextureSpacing = value; }
        }

        public double TerrainRoughness
        {
            get { return mTerrainRoughness; }
            set { mTerrainRoughness = value; }
        }

        public double TerrainSmoothingFilter
        {
            get { return mTerrainSmoothingFilter; }
            set { mTerrainSmoothingFilter = value; }
        }

        public int TerrainSmoothingPasses
        {
            get { return mTerrainSmoothingPasses; }
            set { mTerrainSmoothingPasses = value; }
        }

        public Color FogColor
        {
            get { return mFogColor; }
            set { mFogColor = value; }
        }
        #endregion

        private static void CreatePredefinedSceneSettings()
        {
            // Both the textures folder and the Data folder under the executable's directory must
            // exist; otherwise no presets are created and no error is raised.
            string texturesPath = View3DControl.GetTexturesPath();
            string dataPath = Path.Combine(Path.GetDirectoryName(System.Windows.Forms.Application.ExecutablePath), "Data");
            if (Directory.Exists(texturesPath) && Directory.Exists(dataPath))
            {
                string skyBoxPath = Path.Combine(texturesPath, "SkyBoxes");
                string backgroundsPath = Path.Combine(texturesPath, "Backgrounds");
                string lightsPath = Path.Combine(dataPath, "SceneSettings");
                string terrainPath = Path.Combine(texturesPath, "Terrain");

                // Create a settings object for each of the 2D background images.
                SceneSettings sceneSetting;
                // Directory.GetFiles gives no guaranteed order, so the order of these background
                // presets can differ between machines. Every file becomes a preset, whatever its
                // type.
                if (Directory.Exists(backgroundsPath) && Directory.Exists(lightsPath))
                {
                    foreach (string backgroundPath in Directory.GetFiles(backgroundsPath))
                    {
                        // Each preset deserialises the shared light file itself, so presets get
                        // separate Light objects and editing one does not affect the others.
                        sceneSetting = new SceneSettings();

                        // All scene 2D backgrounds share the same lighting.
                        sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "default_lights.xml"));

                        AssignTexturedBackground(sceneSetting, backgroundPath);
                        mPredefinedSceneSettings.Add(sceneSetting);
                    }
                }

                // Only the presence of at least one subfolder is checked. The thirteen presets
                // below need folders 01 to 13 and files lights01.xml to lights13.xml, and any
                // missing one throws out of the static constructor.
                if (Directory.Exists(skyBoxPath) && Directory.GetDirectories(skyBoxPath).Count() > 0 && Directory.Exists(lightsPath) && Directory.Exists(texturesPath))
                {
                    // Skybox presets are appended after all background presets, in folder order 01
                    // to 13, so their indices in PredefinedSceneSettings depend on how many
                    // background images were found.
                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights01.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "01"));
                    // Fog colours are given as RGB with full alpha. Presets 01, 02 and 11 to 13
                    // share this same colour.
                    sceneSetting.mFogColor = Color.FromArgb(55, 36, 27);
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "CrackedEarthMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "CrackedEarthDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights02.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "02"));
                    sceneSetting.mFogColor = Color.FromArgb(55, 36, 27);
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "CrackedEarthMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "CrackedEarthDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights03.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "03"));
                    sceneSetting.mFogColor = Color.FromArgb(93, 93, 89);
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "CrackedEarthMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "CrackedEarthDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights04.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "04"));
                    sceneSetting.mFogColor = Color.FromArgb(92, 95, 117);
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "SnowMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "SnowDetail.png");
                    // This filter value equals the field default; the preset's real change is two
                    // smoothing passes instead of zero.
                    sceneSetting.TerrainSmoothingFilter = 0.5;
                    sceneSetting.TerrainSmoothingPasses = 2;
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights05.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "05"));
                    sceneSetting.mFogColor = Color.FromArgb(45, 45, 45);
                    // Main-texture spacing of 104835 here, and 34835 in the next two presets,
                    // replaces the default 54835.
                    sceneSetting.TerrainMainTextureSpacing = 104835;
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "GrassMain2.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "GrassDetail2.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights06.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "06"));
                    sceneSetting.mFogColor = Color.FromArgb(45, 46, 38);
                    sceneSetting.TerrainMainTextureSpacing = 34835;
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "GrassMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "GrassDetail2.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights07.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "07"));
                    sceneSetting.mFogColor = Color.FromArgb(56, 64, 23);
                    sceneSetting.TerrainMainTextureSpacing = 34835;
                    // Detail spacing of 1164 here and in the next preset replaces the default
                    // 5164, while preset 09 uses 15164.
                    sceneSetting.TerrainDetailTextureSpacing = 1164;
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "GrassMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "GrassDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights08.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "08"));
                    sceneSetting.mFogColor = Color.FromArgb(27, 27, 31);
                    sceneSetting.TerrainDetailTextureSpacing = 1164;
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "StoneMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "StoneDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights09.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "09"));
                    sceneSetting.mFogColor = Color.Black;
                    sceneSetting.TerrainDetailTextureSpacing = 15164;
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "StoneMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "StoneDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights10.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "10"));
                    sceneSetting.mFogColor = Color.FromArgb(114, 87, 61);
                    sceneSetting.mTerrainMainTexture = Path.Combine(terrainPath, "SandMain.png");
                    sceneSetting.mTerrainDetailTexture = Path.Combine(terrainPath, "SandDetail.png");
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights11.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "11"));
                    sceneSetting.mFogColor = Color.FromArgb(55, 36, 27);
                    // Presets 11 to 13 store empty strings rather than terrain file paths and keep
                    // default spacing and roughness.
                    sceneSetting.mTerrainMainTexture = string.Empty;
                    sceneSetting.mTerrainDetailTexture = string.Empty;
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights12.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "12"));
                    sceneSetting.mFogColor = Color.FromArgb(55, 36, 27);
                    sceneSetting.mTerrainMainTexture = string.Empty;
                    sceneSetting.mTerrainDetailTexture = string.Empty;
                    mPredefinedSceneSettings.Add(sceneSetting);

                    sceneSetting = new SceneSettings();
                    sceneSetting.DeserialiseLights(Path.Combine(lightsPath, "lights13.xml"));
                    AssignSkyboxBackground(sceneSetting, Path.Combine(skyBoxPath, "13"));
                    sceneSetting.mFogColor = Color.FromArgb(55, 36, 27);
                    sceneSetting.mTerrainMainTexture = string.Empty;
                    sceneSetting.mTerrainDetailTexture = string.Empty;
                    mPredefinedSceneSettings.Add(sceneSetting);
                }
            }
        }

        /// <summary>
        /// Hands every file in the folder to SkyBoxBackground in the order GetFiles returns them. A
        /// missing folder throws DirectoryNotFoundException.
        /// </summary>
        private static void AssignSkyboxBackground(SceneSettings scene, string path)
        {
            string[] textures = Directory.GetFiles(path);
            scene.Background = new SkyBoxBackground(textures);
        }

        /// <summary>
        /// The path is the image file itself, not a folder.
        /// </summary>
        private static void AssignTexturedBackground(SceneSettings scene, string path)
        {
            scene.Background = new TexturedBackground(path);
        }

        #region Scene Serialisation
        /// <summary>
        /// Wraps the ambient colour and light list in a LightSettings and writes it as XML,
        /// creating the file or overwriting an existing one. DeserialiseLights reads this format
        /// back.
        /// </summary>
        public void SerialiseLights(string path)
        {
            XmlSerializer xs = new XmlSerializer(typeof(LightSettings));

            StreamWriter sw = new StreamWriter(path);

            LightSettings lightData = new LightSettings();
            lightData.AmbientColor = mAmbientColor;
            lightData.Lights = mLights;
            xs.Serialize(sw, lightData);

            sw.Close();
        }

        public void DeserialiseLights(string path)
        {
            XmlSerializer xs = new XmlSerializer(typeof(LightSettings));

            StreamReader sr = new StreamReader(path);
            XmlReaderSettings readerSettings = new XmlReaderSettings();
            // DTD processing is prohibited and no resolver is set. A file containing a DOCTYPE
            // therefore throws an XmlException instead of having its entities expanded or external
            // resources fetched.
            readerSettings.DtdProcessing = DtdProcessing.Prohibit;
            readerSettings.XmlResolver = null;
            XmlReader reader = XmlReader.Create(sr, readerSettings);
            LightSettings lightData = (LightSettings)xs.Deserialize(reader);
            reader.Close();
            sr.Close();

            // Both values are replaced only after the read succeeds; if deserialisation throws,
            // the previous ambient colour and lights stay in place.
            mAmbientColor = lightData.AmbientColor;
            mLights = lightData.Lights;
        }
        #endregion
    }

    /// <summary>
    /// Carries light data for XML: a value type with a public Color field, a light list and a
    /// string view of the same colour.
    /// </summary>
    public struct LightSettings
    {
        public Color AmbientColor;
        public List<Light> Lights;

        /// <summary>
        /// Reads and writes AmbientColor as an HTML colour. A known colour such as Color.Black
        /// becomes its name, while Color.FromArgb(55, 36, 27) becomes #37241B. The string carries
        /// no alpha, so parsing it back gives an opaque colour.
        /// </summary>
        public string AmbientColorHtml
        {
            get
            {
                return ColorTranslator.ToHtml(AmbientColor);
            }

            set
            {
                AmbientColor = ColorTranslator.FromHtml(value);
            }
        }
    }
}
