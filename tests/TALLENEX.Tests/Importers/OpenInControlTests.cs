using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    /// <summary>
    /// Opens files in the viewer control on the X display (Xvfb), as the program's File Open does.
    /// </summary>
    public class OpenInControlTests
    {
        [Fact]
        public void OpeningIntoAnOpenModelAddsItsModel()
        {
            string sat = AcisModelImporterTests.WriteSat(AcisModelImporterTests.Tetrahedron);
            string wrl = VrmlParserTests.WriteFile(VrmlParserTests.TwoSquares, ".wrl");
            using (Form form = new Form())
            {
                StruWalkerControl control = new StruWalkerControl();
                control.Dock = DockStyle.Fill;
                form.ClientSize = new Size(320, 240);
                form.Controls.Add(control);
                form.Show();
                control.CreateView3DControl();
                // A dialog would stop the test; any that shows is noted and closed.
                DialogAnswers closer = DialogAnswers.Closing(open => open != form && !open.InvokeRequired);

                control.LoadDocument(sat, false, true, false);
                Application.DoEvents();
                control.LoadDocument(wrl, true, true, false);
                Application.DoEvents();
                closer.Dispose();

                Assert.Empty(closer.Closed.Select(open => open.Text));
                Assert.Equal(new[] { 1, 2 }, control.StruWalkerDocument.Models.Select(m => m.Entities.Count));
            }
            File.Delete(sat);
            File.Delete(wrl);
        }
    }
}
