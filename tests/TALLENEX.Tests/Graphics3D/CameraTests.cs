/*
 * Checks the 3D camera's box fitting, standard views, serialisation and mouse navigation on an 800
 * x 600 view. PlanCamera builds a GLCamera looking down on a 40 x 20 x 10 box, switches animation
 * off first, and fits the box without animating. Each test therefore starts from target (20, 10,
 * 5) and a known scale, and expected targets and scales are derived from that scale. AssertVector
 * compares each component to six decimals.
 */
using System;
using System.Drawing;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    public class CameraTests
    {
        private static readonly Rectangle View = new Rectangle(0, 0, 800, 600);

        /// <summary>
        /// A camera on an 800 by 600 view looking straight down on a 40 x 20 x 10 box.
        /// </summary>
        private static Camera PlanCamera()
        {
            // AnimateViews is a static setting shared by all cameras; it is switched off before
            // any view change below.
            View3DControl.AnimateViews = false;
            Box box = new Box(new Vector3(0, 0, 0), new Vector3(40, 20, 10));
            Camera camera = new GLCamera();
            camera.Initialize(View.Width, View.Height, box);
            camera.SetStandardView(Camera.StandardView.PLAN, false);
            camera.FitBox(box, false);
            return camera;
        }

        private static void AssertVector(double x, double y, double z, Vector3 actual)
        {
            Assert.Equal(x, actual.X, 6);
            Assert.Equal(y, actual.Y, 6);
            Assert.Equal(z, actual.Z, 6);
        }

        [Fact]
        public void FitBoxCentresTheBoxAndFitsItsWiderSide()
        {
            Camera camera = PlanCamera();

            AssertVector(20, 10, 5, camera.Target);
            // Half the width, 20, over the aspect ratio 4/3, with a 1 % border.
            Assert.Equal(20 / (800.0 / 600.0) * 1.01, camera.Scale, 6);
        }

        [Fact]
        public void FitBoxFitsAnUndefinedBoxAsTheUnitCube()
        {
            Camera camera = PlanCamera();
            // A default Box counts as undefined, and the test expects it to be fitted as the cube
            // from 0 to 1.
            camera.FitBox(new Box(), false);

            AssertVector(0.5, 0.5, 0.5, camera.Target);
            // Half the cube's height, 0.5, with a 1 % border.
            Assert.Equal(0.5 * 1.01, camera.Scale, 6);
        }

        [Fact]
        public void CameraWithAnAnimationSubscriberSerializesAndAnimatesAfter()
        {
            Camera camera = PlanCamera();
            int completed = 0;
            // Both handlers count into the same variable, so a final count of 1 means only one of
            // them fires after the copy is made.
            camera.CameraAnimationCompleteEvent += c => completed++;
            // The same GLSerializationBinder-equipped formatter both writes the camera and reads
            // it back.
            var formatter = new BinaryFormatter { Binder = new GLSerializationBinder() };
            using (var stream = new MemoryStream())
            {
                formatter.Serialize(stream, camera);
                stream.Position = 0;
                camera = (Camera)formatter.Deserialize(stream);
            }

            AssertVector(20, 10, 5, camera.Target);
            camera.CameraAnimationCompleteEvent += c => completed++;
            camera.AnimateCameraTo(Vector3.Zero, null, null, null, 1.0);
            // An update of two seconds outlasts the 1.0 given to AnimateCameraTo, so the camera is
            // expected to reach its destination and raise the completion event once.
            camera.Update(TimeSpan.FromSeconds(2));
            AssertVector(0, 0, 0, camera.Target);
            Assert.Equal(1, completed);
        }

        [Theory]
        [InlineData(Camera.StandardView.PLAN, 0, 0, -1, 0, 1, 0)]
        [InlineData(Camera.StandardView.FRONT, 0, 1, 0, 0, 0, 1)]
        [InlineData(Camera.StandardView.RIGHT, -1, 0, 0, 0, 0, 1)]
        public void StandardViewsLookAlongTheirAxis(Camera.StandardView view, double fx, double fy, double fz, double ux, double uy, double uz)
        {
            Camera camera = PlanCamera();
            camera.SetStandardView(view, false);

            AssertVector(fx, fy, fz, camera.Forward);
            AssertVector(ux, uy, uz, camera.Up);
        }

        [Fact]
        public void ZoomScalesAboutTheTarget()
        {
            Camera camera = PlanCamera();
            double scale = camera.Scale;

            // Dragging a tenth of the height up zooms in by a tenth.
            camera.Zoom(-60, 600);

            // Zoom(-60, 600) is expected to multiply Scale by 1 - 60/600 = 0.9 and leave the
            // target where it was.
            Assert.Equal(scale * 0.9, camera.Scale, 6);
            AssertVector(20, 10, 5, camera.Target);
        }

        [Fact]
        public void PanMovesTheTargetAgainstTheDrag()
        {
            Camera camera = PlanCamera();
            double scale = camera.Scale;

            // Both drags are a tenth of the view, 80 of 800 and 60 of 600, which the expected
            // target below turns into 0.2 * scale.
            camera.Pan(new Point(80, 60), View);

            // Across: 2 * 80 * scale / 800 widened by the aspect ratio; up: 2 * 60 * scale / 600.
            AssertVector(20 - 0.2 * scale * 800.0 / 600.0, 10 + 0.2 * scale, 5, camera.Target);
        }

        [Fact]
        public void RotateOrbitsAboutTheVertical()
        {
            Camera camera = PlanCamera();
            camera.SetStandardView(Camera.StandardView.FRONT, false);

            // A full turn costs the shorter side of the view, so 150 of 600 pixels is a quarter.
            camera.Rotate(new Point(150, 0), View);

            // From the front view, looking along +Y, a quarter turn about the vertical gives
            // forward +X, with up and target unchanged.
            AssertVector(1, 0, 0, camera.Forward);
            AssertVector(0, 0, 1, camera.Up);
            AssertVector(20, 10, 5, camera.Target);
        }

        [Fact]
        public void WindowInZoomsToTheWindow()
        {
            Camera camera = PlanCamera();
            double scale = camera.Scale;

            // A window a quarter of the view across, right of and below the middle.
            camera.WindowIn(new Point(400, 300), new Point(600, 450), View);

            // The window's centre (500, 375) is 100 and 75 pixels from the view's centre (400,
            // 300). That gives 2 * 100 * scale / 800 * 4/3 = scale/3 across and 2 * 75 * scale /
            // 600 = scale/4 down. Both window sides, 200 of 800 and 150 of 600, are a quarter of
            // the view, so the scale becomes a quarter.
            AssertVector(20 + scale / 3, 10 - scale / 4, 5, camera.Target);
            Assert.Equal(scale / 4, camera.Scale, 6);
        }
    }
}
