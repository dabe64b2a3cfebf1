/*
 * Configures one fixed-function OpenGL light slot as a spotlight from the state held by its
 * SpotLight base, or switches that slot off. SetUpLight runs the base setup first and then, when
 * the light is enabled, uploads colours, attenuation, position and spot parameters to the light
 * numbered GL_LIGHT0 plus the given index.
 */
using System;
using System.Linq;
using System.Drawing;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    [Serializable]
    public class GLSpotLight : SpotLight
    {
        public GLSpotLight()
            : base()
        {
        }

        /// <summary>
        /// lightNumber is an offset from GL_LIGHT0, so 2 addresses GL_LIGHT2, and it must stay
        /// below the number of lights the OpenGL context supports.
        /// </summary>
        public override void SetUpLight(uint lightNumber)
        {
            // Set up default base colour lighting. (white shines).
            base.SetUpLight(lightNumber);

            // The ambient term is forced to black, so this light adds no ambient contribution.
            // When the light is disabled only glDisable is issued, and its parameters in OpenGL
            // are left as they were.
            if (mEnabled == true)
            {
                // Enable the light.
                OpenGL.glEnable(OpenGL.GL_LIGHT0 + lightNumber);

                // Set the ambient light.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_AMBIENT, OpenGL.ToArray(Color.Black));

                // Set the diffuse light.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_DIFFUSE, OpenGL.ToArray(mDiffuseColour));

                // Set the specular light.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPECULAR, OpenGL.ToArray(mSpecularColour));

                // Set attenuation properties.
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_CONSTANT_ATTENUATION, mConstantAttenuation);
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_LINEAR_ATTENUATION, mLinearAttenuation);
                OpenGL.glLightf(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_QUADRATIC_ATTENUATION, mQuadraticAttenuation);
                
                // Set position
                Vector4 v = new Vector4(mPosition, 1.0);
                // A w of 1.0 makes OpenGL treat the position as a point in space, so attenuation
                // and the spot cone take effect. OpenGL transforms it by the modelview matrix
                // current at this call.
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_POSITION, v.ToFloatArray());

                // Set Direction
                OpenGL.glLighti(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPOT_CUTOFF, mConeAngle);
                // OpenGL accepts a cutoff of 0 to 90 degrees or the special value 180, and an
                // exponent of 0 to 128. Other values raise GL_INVALID_VALUE.
                OpenGL.glLighti(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPOT_EXPONENT, mExponent);
                Vector4 v1 = new Vector4(mDirection, 1.0);
                OpenGL.glLightfv(OpenGL.GL_LIGHT0 + lightNumber, OpenGL.GL_SPOT_DIRECTION, v1.ToFloatArray());
            }

            else
            {
                OpenGL.glDisable(OpenGL.GL_LIGHT0 + lightNumber);
            }
        }
    }
}
