using System.Drawing;
using System.IO;
using TALLENEX.Shared.Graphics3D;

namespace TALLENEX.Applications.StruWalker.Controls
{
	/// <summary>
	/// How an entity's faces are shaded: an optional texture with its scale, the specular colour
	/// and shininess, and whether the texture is blended with the entity colour.
	/// </summary>
	public class Material
	{
		private static Material mDefaultMaterial = new Material();

		/// <summary>
		/// The material of entities that have none: untextured, white specular, shininess 32.
		/// </summary>
		public static Material DefaultMaterial => mDefaultMaterial;

		public Texture Texture { get; set; }

		public double TextureScale { get; set; } = 1.0;

		public Color SpecularColor { get; set; } = Color.White;

		public int Shininess { get; set; } = 32;

		public bool BlendTextureWithColor { get; set; } = true;

		/// <summary>
		/// The texture is stored by its file name.
		/// </summary>
		internal void Serialize(BinaryWriter writer)
		{
			writer.Write(Texture != null && Texture.Filename != null ? Texture.Filename : string.Empty);
			writer.Write(TextureScale);
			writer.Write(SpecularColor.ToArgb());
			writer.Write(Shininess);
			writer.Write(BlendTextureWithColor);
		}

		/// <summary>
		/// The texture is loaded again from its file when there is a renderer to load it.
		/// </summary>
		internal void Deserialize(BinaryReader reader)
		{
			string textureFile = reader.ReadString();
			if (textureFile.Length > 0 && Render.Factory != null && File.Exists(textureFile))
			{
				Texture = Render.Factory.CreateTexture(textureFile);
			}
			TextureScale = reader.ReadDouble();
			SpecularColor = Color.FromArgb(reader.ReadInt32());
			Shininess = reader.ReadInt32();
			BlendTextureWithColor = reader.ReadBoolean();
		}
	}
}
