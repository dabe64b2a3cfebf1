/*
 * Draws a StruWalkerDocument in a View3DControl hosted in a 320×240 Form using OpenGL, then reads
 * pixels from view screenshots to check the ground plane, shadows, lighting, picking, radial grid
 * lines and background. AddCuboid builds the test solids, and Centre, At and NearLine turn model
 * points into screenshot pixels. Each test hooks DrawEvent before the form is shown and fits the
 * camera after it, and ShowRaisedCube holds the setup shared by the ground, shadow and lighting
 * tests. The background test changes the shared default settings and puts them back when it
 * finishes.
 */
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// Draws documents in a view on the X display (Xvfb) with Mesa's OpenGL.
    /// </summary>
    public class DocumentViewTests
    {
        /// <summary>
        /// Builds an axis-aligned cube from its eight corners, with each face's corners listed
        /// counter-clockwise as seen from outside (the bottom 0,3,2,1 faces -Z, the top 4,5,6,7
        /// faces +Z). The faceted solid is converted to a B-rep, and the entity is placed by a
        /// translation, so at is the cube's minimum corner.
        /// </summary>
        private static Entity AddCuboid(StruWalkerModel model, Vector3 at, double size, Color colour)
        {
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(size, 0, 0), new Vector3(size, size, 0), new Vector3(0, size, 0),
                new Vector3(0, 0, size), new Vector3(size, 0, size), new Vector3(size, size, size), new Vector3(0, size, size)
            };
            List<List<int>> faces = new List<List<int>>
            {
                new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
                new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
            };
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
            Entity entity = new Entity(model, new Body(model, solid, true), Matrix4.TranslationMatrix(at), colour);
            model.AddEntity(entity);
            return entity;
        }

        /// <summary>
        /// Reads the pixel at the screenshot's centre, which is (160, 120) for the 320×240 client
        /// area used here.
        /// </summary>
        private static Color Centre(View3DControl view)
        {
            using (Bitmap shot = (Bitmap)view.GetScreenshot())
            {
                return shot.GetPixel(shot.Width / 2, shot.Height / 2);
            }
        }

        /// <summary>
        /// Projects a model point to client coordinates, then flips Y because the screenshot rows
        /// run upward from the bottom.
        /// </summary>
        internal static Color At(View3DControl view, Vector3 location)
        {
            // The shot is stored bottom row first.
            using (Bitmap shot = (Bitmap)view.GetScreenshot())
            {
                Point point = view.GetClientPosition(location);
                return shot.GetPixel(point.X, shot.Height - point.Y);
            }
        }

        /// <summary>
        /// Returns true if any pixel in the 5×5 block around the projected point is exactly yellow,
        /// so it relies on the line being drawn unlit.
        /// </summary>
        private static bool NearLine(View3DControl view, Vector3 location)
        {
            // The shot is stored bottom row first; a one-pixel line may fall a pixel either side.
            using (Bitmap shot = (Bitmap)view.GetScreenshot())
            {
                Point point = view.GetClientPosition(location);
                for (int x = point.X - 2; x <= point.X + 2; x++)
                    for (int y = shot.Height - point.Y - 2; y <= shot.Height - point.Y + 2; y++)
                        if (shot.GetPixel(x, y).ToArgb() == Color.Yellow.ToArgb())
                            return true;
                return false;
            }
        }

        /// <summary>
        /// A cube raised above the ground, shown in a view with the program's default lights; the
        /// check gets the view.
        /// </summary>
        private static void ShowRaisedCube(StruWalkerDocument document, System.Action<View3DControl> check)
        {
            // With the axes and grid off, only the cube, the ground and the lights decide the
            // pixels.
            document.DisplayAxes = false;
            document.DisplayGrid = false;
            StruWalkerModel model = new StruWalkerModel();
            document.AddModel(model);
            // The cube spans -500 to 500 in X and Y and 1000 to 2000 in Z, so it hangs centred
            // over the origin with a 1000 gap below.
            AddCuboid(model, new Vector3(-500, -500, 1000), 1000, Color.Red);

            using (Form form = new Form())
            {
                form.ClientSize = new Size(320, 240);
                View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                view.Dock = DockStyle.Fill;
                view.BackColor = Color.Black;
                view.DrawEvent += document.NewDraw;
                form.Controls.Add(view);
                form.Show();
                document.SetupDefaultLights();
                Box box = document.BoundingBox;
                // Widens the document's box by 1500 towards -X and -Y and takes it down to z = 0,
                // so the ground where the shadow falls is in view.
                view.InitializeCamera(new Box(new Vector3(box.MinPoint.X - 1500, box.MinPoint.Y - 1500, 0), box.MaxPoint));
                // The check runs while the form is still open, because the view is disposed with
                // the form afterwards.
                check(view);
            }
        }

        [Fact]
        public void TheGroundPlaneIsDrawnUnderTheModel()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            document.GroundPlaneEnabled = true;
            document.DisplayShadows = false;
            ShowRaisedCube(document, view =>
                Assert.Equal(document.GroundPlaneColor.ToArgb(), At(view, new Vector3(0, 0, 0)).ToArgb()));
        }

        [Fact]
        public void TheModelCastsAShadowOnTheGroundPlane()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            document.GroundPlaneEnabled = true;
            document.DisplayShadows = true;
            ShowRaisedCube(document, view =>
            {
                // The key light shines down along (-1, -1, -2): the cube's shadow falls between
                // half and all of its height towards -X and -Y.
                Assert.Equal(document.GroundPlaneColor.ToArgb(), At(view, new Vector3(750, 750, 0)).ToArgb());
                // The base at z 1000 throws its outline 500 towards -X and -Y, covering -1000 to
                // 0, and the top at 2000 throws it 1000, covering -1500 to -500. So (-750, -750)
                // lies in the shadow, and (750, 750) lies outside it.
                Color shadowed = At(view, new Vector3(-750, -750, 0));
                // Green is compared because the ground colour carries it: the shadow must be
                // darker than three quarters of the plain ground but not black.
                Assert.True(shadowed.G > 0 && shadowed.G < document.GroundPlaneColor.G * 3 / 4, shadowed.ToString());
            });
        }

        [Fact]
        public void TheMembersAreLitWithTheAxesOff()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            document.GroundPlaneEnabled = false;
            document.DisplayShadows = false;
            ShowRaisedCube(document, view =>
            {
                // The key light falls more steeply on the top than on the face towards +X.
                Color top = At(view, new Vector3(0, 0, 2000)), side = At(view, new Vector3(500, 0, 1500));
                // Red is compared because the cube is red, so its red channel shows the strength
                // of the light.
                Assert.True(top.R > side.R, top + " " + side);
            });
        }

        [Fact]
        public void TheDocumentDrawsItsEntitiesAndTellsWhichOneIsPicked()
        {
            StruWalkerDocument document = new StruWalkerDocument();
            // Axes, grid, ground and gradient are all off against a black background, so any
            // colour at the centre comes from the cube.
            document.DisplayAxes = false;
            document.DisplayGrid = false;
            document.GroundPlaneEnabled = false;
            document.BackgroundGradient = false;
            document.BackgroundColor = Color.Black;
            StruWalkerModel model = new StruWalkerModel();
            document.AddModel(model);
            // The cube is centred on the origin, so the camera fitted to the document box puts it
            // in the middle of the view.
            Entity red = AddCuboid(model, new Vector3(-500, -500, -500), 1000, Color.Red);

            using (Form form = new Form())
            {
                form.ClientSize = new Size(320, 240);
                View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                view.Dock = DockStyle.Fill;
                view.DrawEvent += document.NewDraw;
                // PickDraw draws the scene for picking, and the result handler below turns the
                // pick into an entity.
                view.PickDrawEvent += document.PickDraw;
                Entity picked = null;
                view.PickResultEvent += args =>
                {
                    PickResult modelGroup;
                    Vector3 position;
                    // Only the model group is read, so picked stays null when nothing in the model
                    // is hit.
                    if (args.PickResult.Children.TryGetValue((int)PickGroup.Model, out modelGroup))
                    {
                        document.GetPickedEntity(modelGroup, out position, out picked);
                    }
                };
                form.Controls.Add(view);
                form.Show();
                view.InitializeCamera(document.BoundingBox);

                Color shown = Centre(view);
                // Shading changes the exact shade, so the test asks only that red clearly leads:
                // above 40 and more than twice green and blue.
                Assert.True(shown.R > 40 && shown.R > 2 * shown.G && shown.R > 2 * shown.B, shown.ToString());

                // (160, 120) is the centre of the 320×240 client area, where the cube lies.
                view.Pick(new Vector2(160, 120), View3DControl.PickType.Point);
                Assert.Same(red, picked);

                red.ShowEdges = false;
                red.ShowFaces = false;
                // With neither faces nor edges drawn, the centre shows the black background.
                Assert.Equal(Color.Black.ToArgb(), Centre(view).ToArgb());
            }
        }

        [Fact]
        public void ARadialGridLineRunsFromItsStartToItsEnd()
        {
            // A quarter arc of radius 1000 from -X round to -Y.
            GridLineRadial line = new GridLineRadial("R1", new Vector3(-1000, 0, 0), new Vector3(0, -1000, 0), 1000, 90, Vector3.Zero);
            using (Form form = new Form())
            {
                form.ClientSize = new Size(320, 240);
                View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                view.Dock = DockStyle.Fill;
                view.BackColor = Color.Black;
                view.DrawEvent += v =>
                {
                    // Lighting is off so the line pixels come out exactly yellow, which NearLine
                    // matches by ARGB.
                    Render.Impl.SetLightingEnabled(false);
                    Render.Impl.SetColor(Color.Yellow);
                    line.Draw(Matrix4.Identity, 0, false);
                    return View3DControl.DrawResult.Finished;
                };
                form.Controls.Add(view);
                form.Show();
                view.InitializeCamera(new Box(new Vector3(-1200, -1200, 0), new Vector3(1200, 1200, 0)));
                // The plan view looks down Z, so the arc's X and Y layout appears directly on
                // screen.
                view.Camera.SetStandardView(Camera.StandardView.PLAN, false);

                // half is about 707.1, so (-707, -707) is the arc's midpoint at 45° between -X and
                // -Y. The diametrically opposite (707, 707) is on the other side of the circle, so
                // this checks that the quarter is drawn through the -X,-Y side.
                double half = 1000 / System.Math.Sqrt(2);
                Assert.True(NearLine(view, new Vector3(-half, -half, 0)));
                Assert.False(NearLine(view, new Vector3(half, half, 0)));
            }
        }

        [Fact]
        public void TheViewClearsToTheBackgroundOfTheSettingsSolidOrGraded()
        {
            // StruWalkerSettings.Default is shared, so its four background values are saved here
            // and restored in finally.
            StruWalkerSettings settings = StruWalkerSettings.Default;
            Color colour = settings.BackgroundColour, top = settings.TopColour, bottom = settings.BottomColour;
            bool gradient = settings.BackgroundGradient;
            try
            {
                settings.BackgroundColour = Color.Teal;
                settings.BackgroundGradient = false;
                settings.TopColour = Color.Red;
                settings.BottomColour = Color.Blue;
                // The document is created after the settings change, and the teal result shows it
                // takes its background from them.
                StruWalkerDocument document = new StruWalkerDocument();
                document.DisplayAxes = false;
                document.DisplayGrid = false;
                document.GroundPlaneEnabled = false;

                using (Form form = new Form())
                {
                    form.ClientSize = new Size(320, 240);
                    View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                    view.Dock = DockStyle.Fill;
                    view.BackColor = Color.Black;
                    view.DrawEvent += document.NewDraw;
                    form.Controls.Add(view);
                    form.Show();

                    Assert.Equal(Color.Teal.ToArgb(), Centre(view).ToArgb());

                    // Turning the gradient on after the form is shown takes effect in the next
                    // screenshot, which redraws the view.
                    document.BackgroundGradient = true;
                    using (Bitmap shot = (Bitmap)view.GetScreenshot())
                    {
                        // The shot is read back bottom row first.
                        Color high = shot.GetPixel(160, shot.Height - 1), low = shot.GetPixel(160, 0);
                        // The top row must be close to the top colour (red) and the bottom row
                        // close to the bottom colour (blue), with a margin of 15 because the
                        // gradient blends between them.
                        Assert.True(high.R > 240 && high.B < 15, high.ToString());
                        Assert.True(low.B > 240 && low.R < 15, low.ToString());
                    }
                }
            }
            finally
            {
                settings.BackgroundColour = colour;
                settings.BackgroundGradient = gradient;
                settings.TopColour = top;
                settings.BottomColour = bottom;
            }
        }
    }
}
