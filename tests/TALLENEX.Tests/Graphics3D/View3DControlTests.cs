using System;
using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    /// <summary>
    /// Runs the view on the X display (Xvfb) with Mesa's OpenGL.
    /// </summary>
    public class View3DControlTests
    {
        [Fact]
        public void ViewDrawsTheSceneAndPicksWhatIsUnderThePoint()
        {
            Box cube = new Box(new Vector3(-1, -1, -1), new Vector3(1, 1, 1));
            using (Form form = new Form())
            {
                form.ClientSize = new Size(320, 240);
                View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                view.Dock = DockStyle.Fill;
                view.BackColor = Color.DarkBlue;
                PickResultEventArgs picked = null;
                view.DrawEvent += v => { Render.Impl.DrawBoxSolid(cube, Color.Red); return View3DControl.DrawResult.Finished; };
                view.PickDrawEvent += () => { Render.Impl.PushName(5); Render.Impl.PickDrawBoxSolid(cube); Render.Impl.PopName(); };
                view.PickResultEvent += args => picked = args;
                form.Controls.Add(view);
                form.Show();
                view.InitializeCamera(cube);

                using (Bitmap shot = (Bitmap)view.GetScreenshot())
                {
                    Assert.Equal(Color.Red.ToArgb(), shot.GetPixel(160, 120).ToArgb());
                    Assert.Equal(Color.DarkBlue.ToArgb(), shot.GetPixel(2, 2).ToArgb());
                }

                Vector3? hit = view.Pick(new Vector2(160, 120), View3DControl.PickType.Point);
                Assert.True(hit.HasValue);
                Assert.Equal(1.0, Math.Max(Math.Abs(hit.Value.X), Math.Max(Math.Abs(hit.Value.Y), Math.Abs(hit.Value.Z))), 3);
                Assert.Equal(View3DControl.PickType.Click, picked.PickType);
                Assert.True(picked.PickResult.Children[(int)PickGroup.Model].Children.ContainsKey(5));

                Assert.Null(view.Pick(new Vector2(5, 5), View3DControl.PickType.Point));
            }
        }
    }
}
