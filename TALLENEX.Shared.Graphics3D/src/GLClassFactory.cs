/*
 * Maps each abstract creation request of the rendering layer to its OpenGL implementation, so code
 * that holds only a ClassFactory gets GL-backed contexts, fonts, buffers, textures, shaders,
 * programs, uniforms and lights. The factory keeps no state. Each call builds a new object and
 * passes its arguments unchanged to that object's constructor.
 */
using TALLENEX.Shared.Geometry;
using System.Drawing;
using System.Runtime.Serialization;

namespace TALLENEX.Shared.Graphics3D
{
	/// <summary>
	/// Class factory for creating object instances.
	/// </summary>
	public class GLClassFactory : ClassFactory
	{		
		public GLClassFactory() : base()
		{
		}

		/// <summary>
		/// The context is created empty; nothing here makes it current or attaches it to a window.
		/// </summary>
		public override Render.Context CreateEmptyRenderContext()
		{
			return new GLRender.GLContext();
		}

		public override FontManager CreateFontManager(Font font)
		{
			return new GLFontManager(font);
		}

		public override FontManager CreateFontManager(Font font, bool useOutlines)
		{
			return new GLFontManager(font, useOutlines);
		}

		/// <summary>
		/// All six options are forwarded unchanged, and this layer checks none of the sizes.
		/// </summary>
		public override FrameBufferObject CreateFrameBufferObject(int width, int height, int arraySize, bool useMultiSampleAA, bool depthTexture, bool normalMap)
		{
			return new GLFrameBufferObject(width, height, arraySize, useMultiSampleAA, depthTexture, normalMap);
		}

		public override PixelBuffer CreatePixelBuffer(int width, int height)
		{
			return new GLPixelBuffer(width, height);
		}

        public override LensFlareEffect CreateLensFlareEffect()
        {
            return new GLLensFlareEffect();
        }

		public override Pick CreatePick()
		{
			return new GLPick();
		}

		public override SerializationBinder CreateSerializationBinder()
		{
			return new GLSerializationBinder();
		}

		public override Tesselator CreateTesselator()
		{
			return new GLTesselator();
		}

		public override Camera CreateCamera()
		{
			return new GLCamera();
		}

        /// <summary>
        /// A null source yields null rather than a default camera, and the texture copy overload
        /// below follows the same rule.
        /// </summary>
        public override Camera CreateCamera(Camera camera)
        {
            if (camera == null)
                return null;

            return new GLCamera(camera);
        }

		public override Texture CreateTexture()
		{
			return new GLTexture();
		}

		/// <summary>
		/// Default argument values are chosen by the static type of the reference, so a caller
		/// holding a ClassFactory gets the base declaration's default, not this one.
		/// </summary>
		public override Texture CreateTexture(string fileLocation, bool freeImageOnVramLoad = false)
		{
			return new GLTexture(fileLocation, freeImageOnVramLoad);
		}
		
		/// <summary>
		/// flipY and freeImageOnVramLoad are forwarded untouched to GLTexture.
		/// </summary>
		public override Texture CreateTexture(Bitmap image, bool flipY, bool freeImageOnVramLoad = false)
		{
            return new GLTexture(image, flipY, freeImageOnVramLoad);
		}

        public override Texture CreateTexture(Texture texture)
        {
            if (texture == null)
                return null;

            return new GLTexture(texture);
        }

		public override RenderableSolid CreateRenderableSolid()
		{
			return new GLRenderableSolid();
		}

		public override UniformBlock CreateUniformBlock()
		{
			return new GLUniformBlock();
		}

		public override Uniform CreateUniform()
		{
			return new GLUniform();
		}

		public override Program CreateProgram()
		{
			return new GLProgram();
		}

		public override Shader CreateShader()
		{
			return new GLShader();
		}

		public override EffectsManager CreateEffectsManager()
		{
			return new GLEffectsManager();
		}

		public override DirectionalLight CreateDirectionalLight()
		{
			return new GLDirectionalLight();
		}
      
		public override DirectionalLight CreateDirectionalLight(Vector3 direction)
		{
            return new GLDirectionalLight(direction);
		}

		public override PointLight CreatePointLight()
		{
            return new GLPointLight();
		}

		public override SpotLight CreateSpotLight()
		{
            return new GLSpotLight();
        }
     }
}
