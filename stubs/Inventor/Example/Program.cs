// Example host for the Inventor stand-in: it does the host's part and no more. It builds a small
// assembly (two parts with facets and a bought-out sub-assembly of two parts), activates the
// BIMReview add-in as the host does when it loads it, and presses the add-in's Export button.
// The add-in then asks for a file name in a save dialog, which is answered as a person would:
// by typing the name given on the command line and pressing Save.
// Run: xvfb-run -a mono stubs/Inventor/Example/bin/Debug/InventorExample.exe Booth.bswx
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using Inventor;
using LorviVia.BIMReview.Inventor2014Addin;

namespace InventorExample
{
    internal static class Program
    {
        [STAThread]
        private static int Main(string[] args)
        {
            string fileName = Path.GetFullPath(args.Length > 0 ? args[0] : "Booth.bswx");

            var application = new Inventor.Application { ActiveDocument = BuildBooth() };
            ApplicationAddInServer addIn = new BIMReviewAddInServer();
            addIn.Activate(new ApplicationAddInSite(application), true);

            ButtonDefinition exportButton = application.UserInterfaceManager.Ribbons["Assembly"].RibbonTabs["id_AddInsTab"]
                .RibbonPanels.SelectMany(panel => panel.CommandControls).First();
            AnswerSaveDialog(fileName);
            exportButton.Execute();

            Console.WriteLine(File.Exists(fileName) ? "Wrote " + fileName : "Nothing written");
            return File.Exists(fileName) ? 0 : 1;
        }

        /// <summary>A booth: a floor plate, a post beside it and a bought-out counter made of two boxes.</summary>
        private static AssemblyDocument BuildBooth()
        {
            var booth = new AssemblyDocument("Booth.iam");
            var occurrences = booth.ComponentDefinition.Occurrences;

            var plate = Part("Plate.ipt", 200, 100, 2, "PL-1", "S355");
            occurrences.Add(plate, Translation(0, 0, 0)).RenderStyle = new RenderStyle(200, 30, 30, 1.0);
            var post = Part("Post.ipt", 10, 10, 150, "PO-1", "S275");
            occurrences.Add(post, Translation(50, 20, 2)).RenderStyle = new RenderStyle(30, 30, 200, 0.5);

            var counter = new AssemblyDocument("Counter.iam");
            counter.PropertySets.Add(new PropertySet { new Property("BOUGHT-OUT", "YES"), new Property("Vendor", "Stands Ltd") });
            counter.ComponentDefinition.Occurrences.Add(Part("Top.ipt", 80, 40, 3, "CT-1", "Oak"), Translation(0, 0, 90));
            counter.ComponentDefinition.Occurrences.Add(Part("Base.ipt", 80, 40, 90, "CB-1", "Oak"), Translation(0, 0, 0));
            occurrences.Add(counter, Translation(100, 50, 2)).RenderStyle = new RenderStyle(30, 160, 30, 1.0);

            return booth;
        }

        /// <summary>A box-shaped part, sizes in centimetres, with its dimensions as parameters and two document properties.</summary>
        private static PartDocument Part(string name, double length, double width, double height, string partNumber, string material)
        {
            var part = new PartDocument(name);
            part.ComponentDefinition.Parameters.Add("Length", length);
            part.ComponentDefinition.Parameters.Add("Width", width);
            part.ComponentDefinition.Parameters.Add("Height", height);
            part.PropertySets.Add(new PropertySet { new Property("Part Number", partNumber), new Property("Material", material) });
            part.ComponentDefinition.SurfaceBodies.Add(Box(length, width, height));
            return part;
        }

        /// <summary>The twelve triangles of a box from the origin, with 1-based indices as the host gives them.</summary>
        internal static SurfaceBody Box(double x, double y, double z)
        {
            var coordinates = new double[24];
            var normals = new double[24];
            for (int corner = 0; corner < 8; corner++)
            {
                coordinates[corner * 3] = (corner & 1) * x;
                coordinates[corner * 3 + 1] = (corner >> 1 & 1) * y;
                coordinates[corner * 3 + 2] = (corner >> 2 & 1) * z;
                for (int axis = 0; axis < 3; axis++)
                {
                    normals[corner * 3 + axis] = ((corner >> axis & 1) * 2 - 1) / Math.Sqrt(3);
                }
            }
            int[] indices = { 1, 3, 4, 1, 4, 2, 5, 6, 8, 5, 8, 7, 1, 2, 6, 1, 6, 5, 3, 7, 8, 3, 8, 4, 1, 5, 7, 1, 7, 3, 2, 4, 8, 2, 8, 6 };
            return new SurfaceBody(0.01, coordinates, normals, indices);
        }

        private static Matrix Translation(double x, double y, double z)
        {
            return new Matrix(new double[] { 1, 0, 0, x, 0, 1, 0, y, 0, 0, 1, z, 0, 0, 0, 1 });
        }

        /// <summary>Once the save dialog is open, types the file name into it and presses its accept button.</summary>
        private static void AnswerSaveDialog(string fileName)
        {
            var timer = new Timer { Interval = 100 };
            timer.Tick += (sender, e) =>
            {
                Form dialog = System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(form => form.Modal);
                if (dialog != null)
                {
                    timer.Dispose();
                    dialog.ActiveControl.Text = fileName;
                    dialog.AcceptButton.PerformClick();
                }
            };
            timer.Start();
        }
    }
}
