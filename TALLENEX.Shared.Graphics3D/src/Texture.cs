using System;
using System.ComponentModel;
using System.Runtime.Serialization;
using System.Linq;
using System.IO;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Drawing.Design;
using System.Windows.Forms.Design;
using System.Windows.Forms;

using TALLENEX.Shared.StruCad;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Basic texture map.
	/// </summary>
	[Serializable]
	[TypeConverter(typeof(TextureConverter))]
	[Editor(typeof(TextureEditor), typeof(UITypeEditor))]
	public class Texture
	{
		#region Accessors
		[Browsable(false)]
		public string Filename
		{
			get { return mFilename; }
		}

		/// <summary>
		/// Is it a valid texture (ie has a filename been specified)
		/// </summary>
		public bool Valid
		{
			// A texture counts as valid if it has a filename, an in-memory image or a nonzero
			// stored width. An empty filename alone is not enough to make it invalid.
			get { return (mFilename.Length > 0) || (mImage != null) || (width != 0); }
		}

		public Bitmap Image
		{
			get { return mImage; }
		}

		public bool MipMap
		{
			get { return mMipMap; }
		}

		/// <summary>
		/// \brief Gets the TextureType which defines what type of texture is loaded
		/// (ie. 1D, 2D or 3D)
		/// </summary>
		public RenderConst.TextureType TextureType
		{
			get { return this.mTextureType; }
		}

		public long ImageWidth
		{
			get { return width; }
		}

		public long ImageHeight
		{
			get { return height; }
		}

		public bool FreeImageOnVramLoad
		{
			get { return mFreeImageOnVramLoad; }
		}
		#endregion

		#region Creation

		/// <summary>
		/// Parameterless construction is for derived classes. It leaves the filename empty and the
		/// image null until something else supplies them.
		/// </summary>
		protected Texture()
		{
			this.mFreeImageOnVramLoad = false;
		}

		/// <summary>
		/// Constructor that takes an image filename.
		/// </summary>
		protected Texture(string fileLocation, bool freeImageOnVramLoad = false)
		{
			this.mFilename = fileLocation;
			this.mFreeImageOnVramLoad = freeImageOnVramLoad;
		}

		/// <summary>
		/// Constructor that takes an existing image.
		/// </summary>
		protected Texture(Bitmap image, bool flipY, bool freeImageOnVramLoad = false)
		{
			// The clone keeps the caller's bitmap unflipped. Without flipY the caller's bitmap is
			// shared, not copied.
			if (flipY)
			{
				mImage = (Bitmap)image.Clone();
				mImage.RotateFlip(RotateFlipType.Rotate180FlipX);
			}
			else
				mImage = image;

			this.mFreeImageOnVramLoad = freeImageOnVramLoad;

			// The size is taken from the source image. A flip does not change the dimensions.
			width = image.Width;
			height = image.Height;
		}

		/// <summary>
		/// Copy constructor.
		/// </summary>
		protected Texture(Texture other)
		{
			// The bitmap is shared with other, not cloned, so both textures refer to the same
			// image.
			mImage = other.Image;
			mFilename = other.Filename;
			mMipMap = other.MipMap;
			mFreeImageOnVramLoad = other.FreeImageOnVramLoad;

			// Without an image the width and height stay 0, and ImageWidth and ImageHeight report
			// 0.
			if (other.Image != null)
			{
				width = other.Image.Width;
				height = other.Image.Height;
			}

			this.mTextureType = other.mTextureType;
		}
		#endregion

		#region Serialization support

		/// <summary>
		/// Runs before field values are restored, so data written before mTextureType existed still
		/// deserializes as a 2D texture.
		/// </summary>
		[OnDeserializing]
		private void OnDeserializing(StreamingContext context)
		{
			this.mTextureType = RenderConst.TextureType.Texture2D;
		}
		#endregion

		#region Texture management
		public bool LoadTextureFromFile()
		{
			// Returns false when the file is missing, so Bind simply skips binding instead of
			// throwing.
			if (mFilename == string.Empty || !File.Exists(mFilename))
			{
				return false;
			}
			// Never reloads over an image that is already in memory, so a bitmap passed to the
			// constructor is kept as it is.
			if (mImage != null)
			{
				// We shouldn't try to load if the image is already loaded.
				return false;
			}

			// Image.FromFile keeps the file locked for as long as the bitmap lives.
			mImage = (Bitmap)System.Drawing.Image.FromFile(mFilename);

			// Flip in the y, because OpenGL measures UV space starting at bottom left, and the
			// loaded image is top left.
			mImage.RotateFlip(RotateFlipType.Rotate180FlipX); // rotate the image 

			// Now rescale the image to be a power of 2, as under OpenGL, textures almost always have to be rescaled to the power of 2 anyway.
			Bitmap loadedImage = mImage;
			ScaleImageToPowerOfTwo(mImage);
			if (!ReferenceEquals(loadedImage, mImage))
				loadedImage.Dispose();

			// Store dimentions
			width = mImage.Width;
			height = mImage.Height;

			return true;
		}

		/// <summary>
		/// Gets the texture ready for rendering at a texture stage
		/// </summary>
		/// <param name="textureStage">The texture stage.</param>
		/// <param name="wrapMode">The warp mode to use for the texture</param>
		public void Bind(uint textureStage, RenderConst.TextureWrap wrapMode)
		{
			// The wrap mode is applied after binding, so it affects the texture now active at this
			// stage.
			this.Bind(textureStage);
			Render.Impl.SetTextureWrapMode(this.mTextureType, wrapMode);
		}

		/// <summary>
		/// Gets the texture ready for rendering at a texture stage
		/// </summary>
		/// <param name="wrapMode">The warp mode to use for the texture</param>
		public void Bind(RenderConst.TextureWrap wrapMode)
		{
			// This overload always binds to stage 0.
			this.Bind(0u);
			Render.Impl.SetTextureWrapMode(this.mTextureType, wrapMode);
		}

		/// <summary>
		/// \brief Binds the texture to a texture stage for active use
		/// </summary>
		/// <param name="textureStage">The texture stage which to bind the texture to.</param>
		public void Bind(uint textureStage = 0)
		{
			// We can't bind the texture if the Image is not in memory and
			// we are unable to load the image from file.
			if (mImage == null && !LoadTextureFromFile())
				return;

			// Upload the texture to the VRAM to be active
			if (!this.IsUploadedToVram())
				this.UploadToVram();

			// If the texture is active
			if (this.IsUploadedToVram())
			{
				// Set the texture stage active
				mTextureStage = textureStage;

				// Do the actual binding
				this.DoBind(mTextureStage);

				// Update the effect with the texture stage
				Render.EffectsManager.SetNumTextures((int)mTextureStage + 1);
			}
		}

		/// <summary>
		/// \brief Unbinds a texture which is active at a texture stage
		/// </summary>
		public void UnBind()
		{
			// Only attempt to unbind if the image has been uploaded
			// Otherwise it cannot have been bound in the first place
			if (this.IsUploadedToVram())
			{
				// Resets the effect's texture count to zero, whatever stage this texture was bound
				// at.
				Render.EffectsManager.SetNumTextures(0);
				this.DoUnBind();
			}
		}

		#endregion

		#region Image modification

		/// <summary>
		/// Function which takes a value, and determines if it a power of two (0, 8, 32, 128, 512, etc.).
		/// </summary>
		/// <param name="value">Value to determine if it is a power of two</param>
		/// <returns>Returns true if parameter "value" is a power of two; otherwise, false.</returns>
		public bool IsPowerOfTwo(int value)
		{
			// value & -value isolates the lowest set bit, so the test holds only when a single bit
			// is set. For example, 8 & -8 = 8, while 12 & -12 = 4.
			return ((value & -value) == value);
		}

		/// <summary>
		/// Function which takes a value and rounds it to the nearest power
		/// of two (ie Round(5) = 4)
		/// </summary>
		/// <param name="value">The value you which to round</param>
		/// <returns>An integer of your rounded value</returns>
		public int RoundDownToNearestPowerOfTwo(int value)
		{
			// Math.Round picks the closest power on the log scale. For example, 5 gives log2 ≈
			// 2.32, which rounds to 4, while 7 gives ≈ 2.81, which rounds to 8.
			double power = 0;

			power = Math.Log(value, 2);
			power = Math.Round(power);

			return (int)Math.Pow(2, power);
		}

		/// <summary>
		/// Function which rescales a Bitmap so it is power of two.
		/// </summary>
		public void ScaleImageToPowerOfTwo(System.Drawing.Image image)
		{
			// Determine how much we need to rescale at.
			int newHeight = image.Height;
			int newWidth = image.Width;
			// Each axis is checked on its own, so a 256x300 image changes only its height.
			if (!IsPowerOfTwo(image.Height))
				newHeight = RoundDownToNearestPowerOfTwo(image.Height);
			if (!IsPowerOfTwo(image.Width))
				newWidth = RoundDownToNearestPowerOfTwo(image.Width);

			// Perform the rescale.
			Bitmap newImage = new Bitmap(newWidth, newHeight);
			newImage.SetResolution(image.HorizontalResolution, image.VerticalResolution);
			Graphics g = Graphics.FromImage(newImage);
			// High-quality bicubic interpolation limits blocky artefacts when the image is
			// stretched or shrunk.
			g.InterpolationMode = InterpolationMode.HighQualityBicubic;
			g.DrawImage(image, new Rectangle(0, 0, newWidth, newHeight), new Rectangle(0, 0, image.Width, image.Height), GraphicsUnit.Pixel);
			g.Dispose();
			if (ReferenceEquals(image, mImage))
				mImage = newImage;
			else
				newImage.Dispose();
		}
		#endregion

		#region Abstract functions
		/// <summary>
		/// Does the actual binding of the texture
		/// </summary>
		/// <param name="textureStage"></param>
		protected virtual void DoBind(uint textureStage)
		{
		}

		/// <summary>
		/// Does the actual unbinding of the texture
		/// </summary>
		protected virtual void DoUnBind()
		{
		}

		/// <summary>
		/// The default reports the texture as never uploaded, so Bind does nothing until a derived
		/// class overrides this.
		/// </summary>
		protected virtual bool IsUploadedToVram()
		{
			return false;
		}

		protected virtual void UploadToVram()
		{	
		}

		protected virtual void UnloadFromVram()
		{	
		}
		#endregion

		#region Protected local varaibles

		protected string mFilename = String.Empty;
		protected bool mMipMap = true;
		protected Bitmap mImage;
		/// <summary>
		/// OptionalField lets data saved without this field deserialize without error.
		/// OnDeserializing supplies the default.
		/// </summary>
		[OptionalField(VersionAdded = 2)]
		protected RenderConst.TextureType mTextureType = RenderConst.TextureType.Texture2D;

		/// <summary>
		/// Not serialized. After deserialization the size reads as 0 until the image is loaded
		/// again.
		/// </summary>
		[NonSerialized]
		private long width;
		[NonSerialized]
		private long height;

		/// <summary>
		/// Flag noting if Image should be unloaded once it is uploaded to vram.
		/// </summary>
		[NonSerialized]
		protected bool mFreeImageOnVramLoad;

		/// <summary>
		/// Record the texture stage setting.
		/// </summary>
		[NonSerialized]
		protected uint mTextureStage;
		#endregion
	}
}
