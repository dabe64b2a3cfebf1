/*
 * Tests the StruWalker control's CAM file commands through a control shown on a real form. OpenBox
 * saves a one-box model as .bswx and loads it into the control. Each test then adds CAM files or
 * marks changes and runs extract or save, while DialogAnswers answers the dialogs in the order
 * they appear. Answered counts how many dialogs came up. The results are checked in the zip's
 * parts, in the reloaded saved document, or in a file that must not exist.
 */
using System;
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using System.IO.Packaging;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Geometry.SolidModel;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// The control's commands on a model's CAM files, "extract all CAM files" and File > Save,
    /// with their dialogs and questions answered as a user would.
    /// </summary>
    public class CamExtractTests
    {
        [Fact]
        public void AllCamFilesAreExtractedToAZip()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string zip = Path.Combine(folder, "cam.zip");
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenBox(form, folder);
                StruWalkerModel model = control.StruWalkerDocument.Models[0];
                // The second name contains a space, to show how names are changed inside the zip.
                File.WriteAllText(Path.Combine(folder, "B1.nc"), "N10 G00 X0");
                File.WriteAllText(Path.Combine(folder, "C 1.nc"), "N10 G01 Y5");
                // AddCamFile takes the folder and the bare file name, and that name is the key
                // later read from CamFiles.
                model.CamFileContainer.AddCamFile(folder, "B1.nc");
                model.CamFileContainer.AddCamFile(folder, "C 1.nc");

                // The save dialog: the file name, then Save; "Remove the CAM files from the model?": No.
                using (DialogAnswers answers = new DialogAnswers(DialogAnswers.FileName(zip), DialogAnswers.Result(DialogResult.No)))
                {
                    control.ExtractAllCamFilesToZip();
                    // Two dialogs are expected: the save dialog and the question about removing
                    // the files.
                    Assert.Equal(2, answers.Answered);
                }
                // Answering No keeps both CAM files in the model after the extract.
                Assert.Equal(2, model.CamFileContainer.CamFiles.Count);
            }

            // The zip is read as a System.IO.Packaging package, where each part's Uri is its path
            // inside the zip.
            using (Package package = Package.Open(zip, FileMode.Open, FileAccess.Read))
            {
                Dictionary<string, string> parts = package.GetParts().ToDictionary(
                    part => part.Uri.OriginalString, part => new StreamReader(part.GetStream()).ReadToEnd());
                Assert.Equal("N10 G00 X0", parts["/B1.nc"]);
                // "C 1.nc" is stored as the part /C_1.nc, so the space has become an underscore.
                Assert.Equal("N10 G01 Y5", parts["/C_1.nc"]);
                // GetParts does not return the package's content-types entry, so two parts means
                // exactly the two CAM files.
                Assert.Equal(2, parts.Count);
            }
        }

        [Fact]
        public void AModelWithCamFilesIsSavedWithThem()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "saved.bswx");
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenBox(form, folder);
                File.WriteAllText(Path.Combine(folder, "B1.nc"), "N10 G00 X0");
                control.StruWalkerDocument.Models[0].CamFileContainer.AddCamFile(folder, "B1.nc");

                // The save dialog; "Save the drawings and CAM files?": Yes; the drawing selection, laid out: OK. The last two
                // must show on the program's own thread: on the save worker they never come up for a user.
                List<bool> onWorker = new List<bool>();
                // The Yes answer is kept in a variable so the second handler can record the thread
                // first and then answer.
                Func<Form, bool> yes = DialogAnswers.Result(DialogResult.Yes);
                // The third handler checks the drawing selection dialog's layout and then presses
                // its AcceptButton. Each of the two later handlers adds InvokeRequired to
                // onWorker.
                using (DialogAnswers answers = new DialogAnswers(DialogAnswers.FileName(file),
                    dialog => { onWorker.Add(dialog.InvokeRequired); return yes(dialog); },
                    dialog => { onWorker.Add(dialog.InvokeRequired); Layout.AssertLaidOut(dialog); dialog.AcceptButton.PerformClick(); return true; }))
                {
                    control.SaveModel(false);
                    // Three dialogs are expected: the file name, the question, and the drawing
                    // selection.
                    Assert.Equal(3, answers.Answered);
                }
                // Both recorded values must be false, meaning neither dialog needed marshalling to
                // another thread.
                Assert.Equal(new[] { false, false }, onWorker);
            }

            // The saved file must reload with a single model, whose CAM files are keyed by the
            // bare file name.
            StruWalkerModel saved = Assert.Single(StruWalkerDocument.DeserializeFromFile(file, null).Models);
            Assert.Equal(new[] { "B1.nc" }, saved.CamFileContainer.CamFiles.Keys);
        }

        [Fact]
        public void AnOlderVersionSaveAnsweredNoLeavesTheChangesUnsaved()
        {
            string folder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(folder);
            string file = Path.Combine(folder, "old.bswx");
            using (Form form = new Form())
            {
                StruWalkerControl control = OpenBox(form, folder);
                // An original version below the current one makes the save ask whether to keep the
                // older version. ChangesMade is set so the test can check it survives a refused
                // save.
                control.StruWalkerDocument.OriginalFileVersion = 1;
                control.ChangesMade = true;

                // The save dialog, at V4; "Save in this older version?": No.
                using (DialogAnswers answers = new DialogAnswers(DialogAnswers.FileName(file), DialogAnswers.Result(DialogResult.No)))
                {
                    control.SaveModel(false);
                    Assert.Equal(2, answers.Answered);
                }
                // Answering No means nothing is written and the control still reports unsaved
                // changes.
                Assert.False(File.Exists(file));
                Assert.True(control.ChangesMade);
            }
        }

        /// <summary>Opens a model of one box, saved as .bswx, in a control on a form.</summary>
        private static StruWalkerControl OpenBox(Form form, string folder)
        {
            // Builds a cube with a side of 300 from eight corners and six four-index faces, each
            // wound counter-clockwise when seen from outside. For example, the top face 4,5,6,7
            // runs (0,0), (300,0), (300,300), (0,300) seen from above.
            StruWalkerDocument document = new StruWalkerDocument();
            StruWalkerModel model = new StruWalkerModel(StruWalkerModel.ModelSource.StruwalkerBswx) { Name = "Box" };
            document.AddModel(model);
            List<Vector3> vertices = new List<Vector3>
            {
                new Vector3(0, 0, 0), new Vector3(300, 0, 0), new Vector3(300, 300, 0), new Vector3(0, 300, 0),
                new Vector3(0, 0, 300), new Vector3(300, 0, 300), new Vector3(300, 300, 300), new Vector3(0, 300, 300)
            };
            List<List<int>> faces = new List<List<int>>
            {
                new List<int> { 0, 3, 2, 1 }, new List<int> { 4, 5, 6, 7 }, new List<int> { 0, 1, 5, 4 },
                new List<int> { 1, 2, 6, 5 }, new List<int> { 2, 3, 7, 6 }, new List<int> { 3, 0, 4, 7 }
            };
            BrepSolid solid = new FacetedSolid(vertices, faces).ConvertToBrepSolid(FacetedSolid.StitchAction.NoStitch);
            model.AddEntity(new Entity(model, new Body(model, solid, true), Matrix4.Identity, Color.Red));
            string file = Path.Combine(folder, "box.bswx");
            // The model is written to disk first, so the control loads it through
            // LoadDocumentFromFile as it would a user's file.
            document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());

            StruWalkerControl control = new StruWalkerControl { Dock = DockStyle.Fill };
            form.ClientSize = new Size(320, 240);
            form.Controls.Add(control);
            // The form is shown and the 3D view created before loading, so the control has a view
            // to load into.
            form.Show();
            control.CreateView3DControl();
            control.LoadDocumentFromFile(file, false, true, false);
            // DoEvents runs the pending window messages before the control is handed back.
            Application.DoEvents();
            return control;
        }
    }
}
