/*
 * Works out how visible a lens flare should be at a light's screen position, as a value from 0 to
 * 1. When the occlusion-query extension is available, Initialise creates one query object, and
 * GetLensFlareIntensity reuses it each call. It draws an invisible 100x100 quad around the light
 * with depth testing on and counts the samples that pass. Without the extension, it only checks
 * whether the light lies inside the viewport. Initialise has to run first so that the query handle
 * is set.
 */
using System.Drawing;
using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    public class GLLensFlareEffect : LensFlareEffect
    {
        /// <summary>
        /// Query object name from Initialise; it stays 0 when occlusion queries are unsupported.
        /// </summary>
        private uint mQueryObject;

        public GLLensFlareEffect()
        {
        }

        public override void Initialise()
        {
            base.Initialise();
            
            if(OpenGLExtensions.OcclusionQuerySupported)
            {
                uint[] QueryObject = new uint[1];
                OpenGLExtensions.GenQueriesARB.Invoke(1, QueryObject);
                mQueryObject = QueryObject[0];
            }
        }

        public override double GetLensFlareIntensity(Vector2 lightScreenPosition)
        {
            Render render = Render.Impl;

            if (render != null)
            {
                if(OpenGLExtensions.OcclusionQuerySupported)
                {
                    render.PushScreenSpace(true);

                    // enable depth test, but disable all drawing to colour buffers
                    render.EnableDepthStencilState(RenderConst.DepthStencilState.DepthTest);

                    // draw a quad around the light position
                    Vector2 halfSize = new Vector2(50, 50);
                    // The quad spans 50 pixels each way, so a light at (400,300) gives corners
                    // (350,250) and (450,350).
                    Vector2 TopLeft = lightScreenPosition - halfSize;
                    Vector2 BottomRight = lightScreenPosition + halfSize;

                    // start query
                    OpenGLExtensions.BeginQueryARB.Invoke(RenderConst.OpenGLConst.GL_SAMPLES_PASSED_ARB, mQueryObject);

                    // Colour writes are off so the quad only feeds the sample count and leaves the
                    // image unchanged; they are turned back on right after.
                    render.SetColorWriteState(RenderConst.ColorWriteState.DisableAll);
                    render.DrawShapeRectangle(TopLeft, BottomRight, Color.White, -0.999999);
                    render.SetColorWriteState(RenderConst.ColorWriteState.EnableAll);

                    // end query
                    OpenGLExtensions.EndQueryARB.Invoke(RenderConst.OpenGLConst.GL_SAMPLES_PASSED_ARB);
                    render.PopScreenSpace();

                    // get query result
                    uint[] Result = new uint[1];
                    // Asking for GL_QUERY_RESULT_ARB waits until the query has finished, so this
                    // call can stall until the quad has been processed.
                    OpenGLExtensions.GetQueryObjectuivARB.Invoke(mQueryObject, RenderConst.OpenGLConst.GL_QUERY_RESULT_ARB, Result);

                    // normalise to [0..1]
                    double intensity = (Result[0] / 10000.0);
                    if (intensity > 1.0) intensity = 1.0;

                    return intensity;
                }
                else
                {
                    // The fallback does no occlusion test; a light exactly at X equal to the
                    // viewport width counts as off-screen.
                    if (lightScreenPosition.X >= 0.0 && lightScreenPosition.X < render.GetViewPortSize().Width &&
                        lightScreenPosition.Y >= 0.0 && lightScreenPosition.Y < render.GetViewPortSize().Height)
                    {
                        // make the flare totally visible
                        return 1.0f;
                    }
                    else
                    {
                        // make the flare totally invisible
                        return 0.0f;
                    }
                }
            }

            // With no render implementation, the flare is hidden.
            return 0.0f;
        }
    }
}
