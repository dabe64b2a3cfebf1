using System.Drawing;
using System.Windows.Forms;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using Xunit;

namespace TALLENEX.Tests.Graphics3D
{
    /// <summary>
    /// Outline text: glyphs built as polygons in em units (wglUseFontOutlines on the X display).
    /// </summary>
    public class OutlineTextTests
    {
        [Fact]
        public void OutlineTextIsMeasuredInEmsAndDrawnInTheScene()
        {
            Box cube = new Box(new Vector3(-1, -1, -1), new Vector3(1, 1, 1));
            using (Form form = new Form())
            {
                form.ClientSize = new Size(320, 240);
                View3DControl view = new View3DControl(RenderAPI.OpenGL, false);
                view.Dock = DockStyle.Fill;
                view.BackColor = Color.Black;
                Vector2 one = Vector2.Zero, two = Vector2.Zero;
                view.DrawEvent += v =>
                {
                    if (one == Vector2.Zero)
                    {
                        Render.Impl.SetFontAndSize("DejaVu Sans", 10);
                        one = Render.Impl.MeasureString("H", Render.TextType.Outline);
                        two = Render.Impl.MeasureString("HH", Render.TextType.Outline);
                    }
                    Render.Impl.SetLightingEnabled(false);
                    Render.Impl.SetColor(Color.White);
                    Render.Impl.DrawText(Vector3.Zero, "HH", Render.TextType.Outline);
                    return View3DControl.DrawResult.Finished;
                };
                form.Controls.Add(view);
                form.Show();
                view.InitializeCamera(cube);

                int lit = 0;
                using (Bitmap shot = (Bitmap)view.GetScreenshot())
                    for (int y = 0; y < shot.Height; y++)
                        for (int x = 0; x < shot.Width; x++)
                            if (shot.GetPixel(x, y).G > 128)
                                lit++;

                Assert.InRange(one.X, 0.5, 1.0);
                Assert.Equal(2 * one.X, two.X, 6);
                Assert.InRange(lit, 100, 320 * 240 / 4);
            }
        }
    }
}
