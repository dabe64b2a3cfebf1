/*
 * Fixed-function OpenGL counterparts of the directional and point light types. Each SetUpLight
 * runs the base setup first. It then either switches on light GL_LIGHT0 + lightNumber and loads it
 * from the inherited colour, attenuation and position fields, or switches that light off when
 * mEnabled is false. The ambient term is always loaded as black, so these lights add no ambient
 * light of their own.
 */
using System;
using System.Drawing;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Directional light that also sets up the fixed-function light it stands for, as
    /// <see cref="GLSpotLight"/> does for spot lights.
    /// </summary>
    [Serializable]
    public class GLDirectionalLight : DirectionalLight
    {
        public GLDirectionalLight()
            : base()
        {
        }

        public GLDirectionalLight(Vector3 direction)
            : base(direction)
        {
        }

        /// <summary>
        /// A w of 0 makes the light directional, shining along -Direction from infinitely far.
        /// </summary>
        public override void SetUpLight(uint lightNumber)
        {
            // Runs before the GL calls below, which read mEnabled and the other inherited fields.
            base.SetUpLight(lightNumber);

            if (mEnabled)
            {
                // lightNumber counts from 0, and OpenGL only has GL_MAX_LIGHTS lights, at least
                // eight.
                OpenGL.glEnable(OpenGL.GL_LIGHT0 + lightNumber);
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_AMBIENT, OpenGL.ToArray(Color.Black));
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_DIFFUSE, OpenGL.ToArray(mDiffuseColour));
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPECULAR, OpenGL.ToArray(mSpecularColour));
                // OpenGL transforms GL_POSITION by the modelview matrix current at this call, so
                // the view matrix must be loaded before SetUpLight for the light to stay fixed in
                // the scene.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_POSITION, new Vector4(mDirection, 0.0).ToFloatArray());
            }
            else
            {
                OpenGL.glDisable(OpenGL.GL_LIGHT0 + lightNumber);
            }
        }
    }

    /// <summary>
    /// Point light that also sets up the fixed-function light it stands for.
    /// </summary>
    [Serializable]
    public class GLPointLight : PointLight
    {
        public GLPointLight()
            : base()
        {
        }

        public override void SetUpLight(uint lightNumber)
        {
            base.SetUpLight(lightNumber);

            if (mEnabled)
            {
                OpenGL.glEnable(OpenGL.GL_LIGHT0 + lightNumber);
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_AMBIENT, OpenGL.ToArray(Color.Black));
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_DIFFUSE, OpenGL.ToArray(mDiffuseColour));
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPECULAR, OpenGL.ToArray(mSpecularColour));
                // With attenuation factors c, l and q, intensity at distance d is scaled by 1 / (c
                // + l·d + q·d²); for example 1, 0, 0 gives no falloff with distance.
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_CONSTANT_ATTENUATION, mConstantAttenuation);
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_LINEAR_ATTENUATION, mLinearAttenuation);
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_QUADRATIC_ATTENUATION, mQuadraticAttenuation);
                // A w of 1 makes this a positional light at mPosition, shining in all directions.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_POSITION, new Vector4(mPosition, 1.0).ToFloatArray());
            }
            else
            {
                OpenGL.glDisable(OpenGL.GL_LIGHT0 + lightNumber);
            }
        }
    }
}
