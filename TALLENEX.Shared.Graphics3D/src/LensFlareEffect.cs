using System;

using System.Drawing;

using TALLENEX.Shared.Geometry;

namespace TALLENEX.Shared.Graphics3D
{
    /// <summary>
    /// Derived class that draws actual 'shape' of a lens flare
    /// </summary>
    public abstract class LensFlareEffect
    {
        private Texture mHaloTexture = null;
        private Texture mBurstTexture = null;

        /// <summary>
        /// Returns the flare strength for a light at the given screen position; zero or less means
        /// nothing is drawn.
        /// </summary>
        public abstract double GetLensFlareIntensity(Vector2 lightScreenPosition);

        /// <summary>
        /// Constructor
        /// </summary>
        protected LensFlareEffect()
        {
        }

        /// <summary>
        /// Draw the lens flare.  The light argument should be a directional light.
        /// </summary>
        /// <param name="light">Light</param>
        public void DrawLensFlare(Light light)
        {
            // only draw if have lens flare textures
            if (mHaloTexture == null || mBurstTexture == null)
                return;

            // treat as directional light (currently cannot handle anything else)
            DirectionalLight dlight = light as DirectionalLight;
            // Any other light type, or null, draws nothing.
            if (dlight != null)
            {
                // get current state
                Camera camera = Render.Impl.Camera;
                if (light != null && camera != null)
                {
                    // get direction that the light is travelling
                    Vector3 direction = dlight.Direction;
                    // don't draw glare when light in the same direction as the camera
                    double DotProductCameraToLight = camera.Forward % direction;
                    // A positive dot product means the camera faces along the light's travel; at
                    // zero or below the flare is skipped.
                    if (DotProductCameraToLight > 0.0)
                    {
                        const double maxAngle = (System.Math.PI / 4.0);

                        // get point where light ray intersects screen (or a long way in the distance if parallel projection)
                        Vector3 lightLocation = camera.Target;
                        double angle, units;
                        if (camera.IsPerspective)
                        {
                            // In perspective, a point 1e9 units along the ray projects to where
                            // the light meets the screen.
                            units = 1e9;
                        }
                        else
                        {
                            // In parallel projection the distance grows with the angle between
                            // view and light, so the flare moves off-centre as the light turns
                            // away. At 45 degrees, angle/(maxAngle*sin(angle)) is about 1.41, then
                            // doubled and multiplied by the camera scale.
                            angle = Math.Acos(camera.Forward % direction);
                            units = angle / (maxAngle * Math.Sin(angle));
                            units *= 2.0 * camera.Scale;
                        }
                        lightLocation += direction * units;

                        Vector2 screenLocation = camera.MapPoint(lightLocation);
                        // Ghosts are placed on the line from the light's screen point through this
                        // centre.
                        Vector2 screenCentre = new Vector2(Render.Impl.GetViewPortSize().Width / 2.0, Render.Impl.GetViewPortSize().Height / 2.0);

                        // see how 'in-visible' the light is
                        double intensity = GetLensFlareIntensity(screenLocation);
                        if (intensity > 0)
                        {
                            DrawLensFlare(screenLocation, screenCentre, intensity);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// The blend mode and screen space set here must be undone in reverse order at the end, or
        /// later drawing inherits additive blending.
        /// </summary>
        private void DrawLensFlare(Vector2 lightPos, Vector2 centrePos, double intensity)
        {
            Render impl = Render.Impl;
            if (impl != null)
            {
                // set additive blending
                impl.SetBlendMode(RenderConst.BlendMode.Additive);
                // draw in screen space
                impl.PushScreenSpace(true);

                // alpha - recalc every frame
                impl.SetColor4d(1.0, 1.0, 1.0, intensity);

                // draw the halo lens reflections (ghosts)
                mHaloTexture.Bind(0u);
                if (mHaloTexture.Image != null)
                {
                    Vector2 size = new Vector2(mHaloTexture.Image.Width, mHaloTexture.Image.Height);
                    // The third argument is the fraction of the way from the light towards the
                    // centre: 0.5 is halfway, and negative values lie on the far side of the
                    // light. The fourth scales the texture's pixel size.
                    DrawLensFlare(impl, lightPos, centrePos, 0.5, 1.0, size);
                    DrawLensFlare(impl, lightPos, centrePos, 0.2, 0.25, size);
                    DrawLensFlare(impl, lightPos, centrePos, -0.25, 0.5, size);
                }
                mHaloTexture.UnBind();

                // draw the lens flare burst
                mBurstTexture.Bind(0u);
                if (mBurstTexture.Image != null)
                {
                    Vector2 size = new Vector2(mBurstTexture.Image.Width, mBurstTexture.Image.Height);
                    DrawLensFlare(impl, lightPos, centrePos, 1.0 / 3.0, 0.5, size);
                    DrawLensFlare(impl, lightPos, centrePos, -0.5, 1.0, size);
                    DrawLensFlare(impl, lightPos, centrePos, -0.2, 0.25, size);
                }
                mBurstTexture.UnBind();

                impl.PopScreenSpace();

                // return blend mode
                impl.SetBlendMode(RenderConst.BlendMode.None);
            }
        }

        /// <summary>
        /// Draws one textured square of size*scale centred at lightPos + d*(centrePos - lightPos).
        /// For example, d = 0.5 with the light at (0,0) and the centre at (400,300) gives
        /// (200,150).
        /// </summary>
        private void DrawLensFlare(Render render, Vector2 lightPos, Vector2 centrePos, double d, double scale, Vector2 size)
        {
            // position of centre
            Vector2 pos = lightPos + d * (centrePos - lightPos);

            // half of length of side
            Vector2 half = size * (scale / 2.0);

            // get position of corners
            Vector2 p1 = pos - half;
            Vector2 p2 = pos + half;

            // draw
            render.BeginPrimitive(RenderConst.PrimitiveType.TriangleStrip);

            // upper right hand corner
            render.TexCoord2(1.0f, 0.0f);
            // The corner order suits a triangle strip, so the four vertices form two triangles
            // that cover the quad.
            render.Vertex2(p2.X, p1.Y);

            // lower right hand corner
            render.TexCoord2(1.0f, 1.0f);
            render.Vertex2(p2.X, p2.Y);

            // upper left hand corner
            render.TexCoord2(0.0f, 0.0f);
            render.Vertex2(p1.X, p1.Y);

            // lower left hand corner
            render.TexCoord2(0.0f, 1.0f);
            render.Vertex2(p1.X, p2.Y);

            render.EndPrimitive();
        }

        /// <summary>
        /// Call this method to initialise lens flare textures.  
        /// Must be valid GL context and one must be current
        /// </summary>
        public virtual void Initialise()
        {
            // mipmap = false so textures are the correct size for calculating positions
            string path = View3DControl.GetTexturesPath();
            // Both textures must load before DrawLensFlare draws anything; until then it returns
            // early.
            this.mBurstTexture = Render.Factory.CreateTexture(System.IO.Path.Combine(path, "LensFlare/Lensflare5.jpg"), false);
            this.mHaloTexture = Render.Factory.CreateTexture(System.IO.Path.Combine(path, "LensFlare/Lensflare6.jpg"), false);
        }
    }
}
