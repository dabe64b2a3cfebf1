/*
 * Checks start-up of the main window from a command line that names a model file. SaveCube builds
 * a one-body document, writes it to a temporary .bswx file and returns the path. The test passes
 * that path to StruWalkerForm, points the licence web-service setting at a closed local port, and
 * pumps messages until the model's entity appears. The setting is global, so it is read before the
 * change and put back in finally, after the dialog closer is disposed.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;
using Settings = TALLENEX.Applications.StruWalker.Controls.Properties.Settings;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// Starts the program's main window on the X display (Xvfb) with a model named as on the
    /// command line.
    /// </summary>
    public class StartTests
    {
        /// <summary>
        /// Same key as the typed Settings property that the test reads; this name is used with the
        /// indexer to write the value.
        /// </summary>
        private const string ServiceSetting = "AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService";

        private static string SaveCube()
        {
            // Corners of a 500-unit cube at the origin; each face below lists four indices into
            // this list, so { 0, 3, 2, 1 } is the z = 0 face and { 4, 5, 6, 7 } the z = 500 face.
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(500, 0, 0), new Vector3(500, 500, 0), new Vector3(0, 500, 0),
                new Vector3(0, 0, 500), new Vector3(500, 0, 500), new Vector3(500, 500, 500), new Vector3(0, 500, 500)
            };
            List<List<int>> faces = new List<List<int>>
            {
                new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
                new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
            };
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Cube" };
            document.AddModel(model);
            // The faceted cube is turned into the body's boundary solid without stitching.
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
            model.AddEntity(new Entity(model, new Body(model, solid, true), Matrix4.Identity, Color.Red));
            // A random temporary name keeps runs apart; the file is written in the default format
            // and its path is handed back to the caller.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
            document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());
            return file;
        }

        [Fact]
        public void TheMainWindowShowsTheViewAndTheModelNamedOnTheCommandLine()
        {
            string file = SaveCube();
            string original = Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
            // Nothing listens here, so the licence check is refused at once.
            Settings.Default[ServiceSetting] = "http://localhost:1/StruWalkerWebService/StruWalkerWebService.asmx";
            // The registration prompt that follows the refusal is closed as soon as it shows.
            DialogAnswers closer = DialogAnswers.Closing(open => !(open is StruWalkerForm));
            try
            {
                using (StruWalkerForm form = new StruWalkerForm(new[] { file }))
                {
                    form.Show();
                    Stopwatch watch = Stopwatch.StartNew();
                    // Loading goes on while messages are pumped; the loop stops once an entity
                    // exists or after 20 000 ms, and the asserts then show what was missing.
                    while (watch.ElapsedMilliseconds < 20000 && form.StruWalkerControl.GetAllEntities().Count() == 0)
                        Application.DoEvents();

                    Assert.True(form.Visible, "form visible");
                    Assert.NotNull(form.StruWalkerControl.View3DControl);
                    Assert.True(form.StruWalkerControl.View3DControl.Visible, "view visible");
                    Assert.Single(form.StruWalkerControl.GetAllEntities());
                    Assert.Equal(LicenseChecker.LicenseState.TrialExpired, form.StruWalkerControl.LicenseState);
                }
            }
            finally
            {
                closer.Dispose();
                Settings.Default[ServiceSetting] = original;
            }
        }
    }
}
