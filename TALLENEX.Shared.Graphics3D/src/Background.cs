using System;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// What is shown behind the model.
    /// </summary>
    [Serializable]
    public abstract class Background
    {
    }

    /// <summary>
    /// A single picture behind the model.
    /// </summary>
    [Serializable]
    public class TexturedBackground : Background
    {
        public TexturedBackground(string texturePath)
        {
            TexturePath = texturePath;
        }

        public string TexturePath { get; private set; }
    }

    /// <summary>
    /// A sky box: the pictures on the inside faces of a cube around the scene.
    /// </summary>
    [Serializable]
    public class SkyBoxBackground : Background
    {
        public SkyBoxBackground(string[] texturePaths)
        {
            TexturePaths = texturePaths;
        }

        public string[] TexturePaths { get; private set; }
    }
}
