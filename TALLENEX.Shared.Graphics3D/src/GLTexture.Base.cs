/*
 * Puts a bitmap-backed texture into OpenGL. UploadToVram creates a texture name and copies the
 * locked bitmap pixels into it, with or without mipmaps, and can release the bitmap afterwards.
 * DoBind and DoUnBind enable or disable the texture target on a texture unit, selecting that unit
 * first when multitexturing is available. A texture name of zero marks a texture that is not in
 * video memory, which IsUploadedToVram and UnloadFromVram rely on.
 */
using System;
using System.ComponentModel;
using System.Drawing;
using System.Drawing.Design;
using System.Windows.Forms;

namespace TALLENEX.Shared.Graphics3D
{
	[Serializable]
	[TypeConverter(typeof(TextureConverter))]
	[Editor(typeof(TextureEditor), typeof(UITypeEditor))]
	public class GLTexture : Texture
	{
		/// <summary>
		/// Not serialized, so a deserialized texture reads as zero and is uploaded again.
		/// </summary>
		[NonSerialized]
		protected uint mTextureId;
		
		public GLTexture()
		{
		}
		
		public GLTexture(string fileLocation, bool freeImageOnVramLoad = false)
		: base(fileLocation, freeImageOnVramLoad)
		{
		}
		
		public GLTexture(Bitmap image, bool flipY, bool freeImageOnVramLoad = false)
		: base(image, flipY, freeImageOnVramLoad)
		{
		}
		
		public GLTexture(Texture other)
		: base(other)
		{
		}

		private void GenerateTextureId()
		{
			uint[] texIdSet = new uint[1];
			OpenGL.glGenTextures(1, texIdSet);
			mTextureId = texIdSet[0];
		}
		
		protected override void DoBind(uint textureStage)
		{
			// GL_INVALID_VALUE from UnAbstract means the texture type has no GL target, so nothing
			// is bound.
			uint type = GLRender.UnAbstract(mTextureType);
			
			if(type == OpenGL.GL_INVALID_VALUE)
			{
				return;
			}
			
			// Stored so that DoUnBind can disable the same unit.
			mTextureStage = textureStage;
			if(OpenGLExtensions.IsInitalised && OpenGLExtensions.MultiTexturingSupported)
			{
				OpenGLExtensions.ActiveTexture(OpenGL.GL_TEXTURE0 + mTextureStage);
			}
			
			OpenGL.glEnable(type);
			OpenGL.glBindTexture(type, mTextureId);
		}
		
		protected override void DoUnBind()
		{
			uint type = GLRender.UnAbstract(this.TextureType);

			if(type == OpenGL.GL_INVALID_VALUE)
			{
				return;
			}

			if(OpenGLExtensions.IsInitalised && OpenGLExtensions.MultiTexturingSupported)
			{
				OpenGLExtensions.ActiveTexture(OpenGL.GL_TEXTURE0 + mTextureStage);
			}
			
			OpenGL.glDisable(type);

			// Resets the active unit to 0 so later texture calls do not affect this stage.
			if(OpenGLExtensions.IsInitalised && OpenGLExtensions.MultiTexturingSupported)
			{
				OpenGLExtensions.ActiveTexture(OpenGL.GL_TEXTURE0);
			}
		}

		protected override bool IsUploadedToVram()
		{
			return this.mTextureId != 0;
		}

		protected override void UploadToVram()
		{
			if(IsUploadedToVram())
			{
				return;
			}
			
			GenerateTextureId();
			
			uint type = GLRender.UnAbstract(mTextureType);
			
			if(type == OpenGL.GL_INVALID_VALUE)
			{
				return;
			}
				
			Rectangle rect = new Rectangle(0, 0, mImage.Width, mImage.Height);
			// Format32bppArgb stores bytes as B,G,R,A in memory on little-endian machines, which
			// is why the uploads below pass GL_BGRA_EXT.
			System.Drawing.Imaging.BitmapData bitmapData = mImage.LockBits(rect,
			                                                               System.Drawing.Imaging.ImageLockMode.ReadOnly,
			                                                               System.Drawing.Imaging.PixelFormat.Format32bppArgb);
			
			// Binding on unit 0 makes the new texture name the target of the parameter and image
			// calls below.
			DoBind(0);

			OpenGL.glTexParameteri(type, OpenGL.GL_TEXTURE_MAG_FILTER, OpenGL.GL_LINEAR);

			if (!mMipMap)
			{
				//Regular waterdown texturing.
				OpenGL.glTexParameteri(type, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_LINEAR);

				if (type == OpenGL.GL_TEXTURE_1D)
				{
					OpenGL.glTexImage1D(OpenGL.GL_TEXTURE_1D, 0, OpenGL.GL_RGBA,
					                    mImage.Width, 0, OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, bitmapData.Scan0);
				}
				else
				{
					OpenGL.glTexImage2D(OpenGL.GL_TEXTURE_2D, 0, OpenGL.GL_RGBA,
					                    mImage.Width, mImage.Height, 0, OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, bitmapData.Scan0);
				}
			}
			else
			{
				//mip-mapping
				OpenGL.glTexParameteri(type, OpenGL.GL_TEXTURE_MIN_FILTER, OpenGL.GL_LINEAR_MIPMAP_LINEAR);

				if (type == OpenGL.GL_TEXTURE_1D)
				{
					// The 4 is the RGBA component count, and GLU builds every mip level from the
					// base image.
					OpenGL.gluBuild1DMipmaps(OpenGL.GL_TEXTURE_1D, 4,
					                         mImage.Width, OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, bitmapData.Scan0);
				}
				else
				{
					OpenGL.gluBuild2DMipmaps(OpenGL.GL_TEXTURE_2D, 4,
					                         mImage.Width, mImage.Height, OpenGL.GL_BGRA_EXT, OpenGL.GL_UNSIGNED_BYTE, bitmapData.Scan0);
				}
			}
			
			// Unlocked only after GL has read the pixels from Scan0.
			mImage.UnlockBits(bitmapData);

			if(this.mFreeImageOnVramLoad)
			{
				mImage.Dispose();
				mImage = null;
			}
		}

		protected override void UnloadFromVram()
		{
			OpenGL.glDeleteTextures(1, new uint[]{mTextureId});
			// Zeroing the name makes IsUploadedToVram report false, so the next upload generates a
			// new name.
			mTextureId = 0;
		}
	}
}
