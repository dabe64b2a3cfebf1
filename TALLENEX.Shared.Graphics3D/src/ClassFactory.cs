/*
 * Declares an abstract factory for rendering objects: contexts, font managers, buffers, textures,
 * shaders, programs, uniforms, cameras, lights and helpers such as picking and tessellation.
 * Calling code gets these objects through a ClassFactory reference without naming a concrete type.
 * A concrete subclass must implement every method.
 */
using System.Drawing;
using System.Runtime.Serialization;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public abstract class ClassFactory
    {
        public abstract Render.Context CreateEmptyRenderContext();
        public abstract FontManager CreateFontManager(Font font);
        /// <summary>
        /// The one-argument overload leaves the outline choice to the implementation. This overload
        /// makes the choice explicit.
        /// </summary>
        public abstract FontManager CreateFontManager(Font font, bool useOutlines);
        /// <summary>
        /// Takes a size in pixels plus an array size and three switches: multisample anti-aliasing,
        /// a depth texture and a normal map. The implementation decides how these combine.
        /// </summary>
        public abstract FrameBufferObject CreateFrameBufferObject(int width, int height,int arraySize, bool useMultiSampleAA, bool depthTexture, bool normalMap);
        public abstract PixelBuffer CreatePixelBuffer(int width, int height);
        public abstract LensFlareEffect CreateLensFlareEffect();
        public abstract Pick CreatePick();
        public abstract Tesselator CreateTesselator();
        public abstract SerializationBinder CreateSerializationBinder();
        public abstract Camera CreateCamera();
        public abstract Camera CreateCamera(Camera camera);
        public abstract Texture CreateTexture();
        /// <summary>
        /// Callers that omit freeMemory get false; what that means for the loaded data is up to the
        /// implementation.
        /// </summary>
        public abstract Texture CreateTexture(string fileLocation, bool freeMemory = false);
        public abstract Texture CreateTexture(Bitmap image, bool flipY, bool freeMemory = false);
        public abstract Texture CreateTexture(Texture texture);
        public abstract RenderableSolid CreateRenderableSolid();
        public abstract UniformBlock CreateUniformBlock();
        public abstract Uniform CreateUniform();
        public abstract Program CreateProgram();
        public abstract Shader CreateShader();
        public abstract EffectsManager CreateEffectsManager();
        public abstract DirectionalLight CreateDirectionalLight();
        public abstract DirectionalLight CreateDirectionalLight(Vector3 direction);
        public abstract PointLight CreatePointLight();
        public abstract SpotLight CreateSpotLight();
    }
}
