/*
 * Checks the Google Earth export, which writes a KMZ package holding a COLLADA scene and a KML
 * document that links to it. The first test calls the private worker method through reflection
 * under a German culture, then opens the package and inspects its parts. The second test puts a
 * folder where the package should go and answers the export's dialogs through DialogAnswers. Each
 * test works in a temporary folder that is deleted in finally.
 */
using System.Collections.Generic;
using System.Globalization;
using System.ComponentModel;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using Xunit;

namespace TALLENEX.Tests.Tools
{
	public class GoogleEarthExportTests
	{
		[Fact]
		public void TheKmzHoldsTheModelOfTheVisibleParts()
		{
			SmallModel small = new SmallModel();
			small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			// The x of 5000.5 gives the scene a fractional number, which a comma decimal separator
			// would show.
			small.AddBox("C2", new Vector3(5000.5, 0, 0), 300, 300, 3000);
			// The beam's display flags are cleared so it is hidden, leaving only the two columns
			// to be exported.
			Entity hidden = small.AddBox("B1", new Vector3(0, 0, 3000), 6000, 200, 400);
			hidden.DisplayFlags = 0;
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			Directory.CreateDirectory(folder);
			try
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					GoogleEarthExport export = new GoogleEarthExport(control);
					// Calling the worker directly skips the save dialog; the DoWorkEventArgs
					// argument holds the package path and the control, and the sender is null.
					MethodInfo work = typeof(GoogleEarthExport).GetMethod("ExportWorker_DoWork", BindingFlags.Instance | BindingFlags.NonPublic);
					// A machine that writes a comma for decimals still writes the scene with dots.
					CultureInfo culture = Thread.CurrentThread.CurrentCulture;
					// The de-DE culture writes decimals with a comma, and the old culture is
					// restored in finally so later tests on this thread are unaffected.
					Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
					try
					{
						work.Invoke(export, new object[] { null, new DoWorkEventArgs(new List<object> { Path.Combine(folder, "Small Frame.kmz"), control }) });
					}
					finally
					{
						Thread.CurrentThread.CurrentCulture = culture;
					}
				}

				using (Package kmz = Package.Open(Path.Combine(folder, "Small Frame.kmz"), FileMode.Open, FileAccess.Read))
				{
					// The part name replaces the space in "Small Frame" with an underscore.
					PackagePart model = kmz.GetParts().Single(part => part.Uri.OriginalString == "/Small_Frame.dae");
					XDocument collada;
					using (Stream stream = model.GetStream())
					{
						collada = XDocument.Load(stream);
					}
					XNamespace ns = "http://www.collada.org/2005/11/COLLADASchema";
					// Two geometries and two instances match the two visible columns, and the
					// hidden beam adds neither.
					Assert.Equal(2, collada.Descendants(ns + "geometry").Count());
					Assert.Equal(2, collada.Descendants(ns + "instance_geometry").Count());
					// The parts are opaque, so their material is too.
					Assert.Equal("1", collada.Descendants(ns + "transparency").Single().Element(ns + "float").Value);
					// The numbers in the arrays, matrices and colours are space-separated, so any
					// comma here could only be a decimal separator.
					Assert.DoesNotContain(",", string.Concat(collada.Descendants(ns + "float_array").Select(array => array.Value)));
					Assert.DoesNotContain(",", string.Concat(collada.Descendants(ns + "matrix").Concat(collada.Descendants(ns + "color")).Select(element => element.Value)));

					// The viewer places the model through the package's KML document, which links the scene.
					XDocument kml;
					using (Stream stream = kmz.GetParts().Single(part => part.Uri.OriginalString.EndsWith(".kml")).GetStream())
					{
						kml = XDocument.Load(stream);
					}
					XNamespace kmlNs = "http://www.opengis.net/kml/2.2";
					// The KML Placemark's Model link points at the scene part by its relative
					// name.
					Assert.Equal("Small_Frame.dae", kml.Root.Element(kmlNs + "Placemark").Element(kmlNs + "Model").Element(kmlNs + "Link").Element(kmlNs + "href").Value);
				}
				// No folder named after the model is left beside the package.
				Assert.False(Directory.Exists(Path.Combine(folder, "Small Frame")));
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}

		[Fact]
		public void AnExportThatCannotWriteThePackageIsReportedAsAFailure()
		{
			SmallModel small = new SmallModel();
			small.AddBox("C1", Vector3.Zero, 200, 200, 3000);
			string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
			// A folder already has the package's name, so the package cannot be written.
			Directory.CreateDirectory(Path.Combine(folder, "Small Frame.kmz"));
			// The save dialog is answered with the blocked path, and the error message is answered
			// with OK.
			try
			{
				using (Form form = new Form())
				{
					StruWalkerControl control = small.Open(form, folder);
					GoogleEarthExport export = new GoogleEarthExport(control);
					// The export dialog: the package file; then the error: OK.
					using (DialogAnswers answers = new DialogAnswers(DialogAnswers.FileName(Path.Combine(folder, "Small Frame.kmz")),
						DialogAnswers.Result(DialogResult.OK)))
					{
						// ExportDocument reports the failure by returning false.
						Assert.False(export.ExportDocument());
						// Two answers were used, showing that both the file dialog and the error
						// message appeared.
						Assert.Equal(2, answers.Answered);
					}
				}
			}
			finally
			{
				Directory.Delete(folder, true);
			}
		}
	}
}
