/*
 * Drives the main StruWalker window through its menus on a model written to a temporary .bswx file
 * and opened as on the command line. InMainWindow writes the model, points the licence service at
 * a port where nothing listens, and closes the registration prompt as soon as it shows. It pumps
 * messages until that prompt has closed and the window holds entities, runs the job, then restores
 * the setting and deletes the file. MenuItem finds an item by its text path through the main menu
 * strip. The tests cover the lights tool, camera paths, erection-sequence speed, view toggles and
 * the enquire tooltip.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Infragistics.Win.UltraWinToolTip;
using TALLENEX.Applications.StruWalker;
using TALLENEX.Applications.StruWalker.Controls;
using TALLENEX.Shared.Geometry;
using TALLENEX.Shared.Graphics3D;
using TALLENEX.Tests.Tools;
using Xunit;
using Settings = TALLENEX.Applications.StruWalker.Controls.Properties.Settings;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// The main window's View and Camera menus, on the window started with a model named as on the
    /// command line.
    /// </summary>
    public class MainWindowMenuTests
    {
        private const string ServiceSetting = "AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService";

        /// <summary>
        /// Opens the window on the small model, by default a single box.
        /// </summary>
        internal static void InMainWindow(Action<StruWalkerForm> job, SmallModel small = null)
        {
            // With no model given, one box named P1 at the origin, with sizes 2000, 500 and 500,
            // is used; the enquire test looks for P1 in its tooltip.
            if (small == null)
            {
                small = new SmallModel();
                small.AddBox("P1", Vector3.Zero, 2000, 500, 500);
            }
            // A random name in the temporary folder, so runs do not share a file; it is deleted in
            // finally.
            string file = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".bswx");
            small.Document.SerializeToFile(file, StruWalkerDocument.FileFormat.Default, new AdditionalSerialisedData());
            // The service setting is shared state, so its value is kept here and written back in
            // finally.
            string original = Settings.Default.AC_Applications_StruWalker_Controls_StruWalkerWeb_StruWalkerWebService;
            // Nothing listens here, so the licence check is refused at once, and the registration
            // prompt that follows is closed as soon as it shows.
            Settings.Default[ServiceSetting] = "http://localhost:1/StruWalkerWebService/StruWalkerWebService.asmx";
            DialogAnswers closer = DialogAnswers.Closing(open => open is RegistrationPromptForm);
            try
            {
                // The file path as the only argument opens the window on that model.
                using (StruWalkerForm form = new StruWalkerForm(new[] { file }))
                {
                    form.Show();
                    Stopwatch watch = Stopwatch.StartNew();
                    // Waits for at most 20 seconds until the prompt has been closed and the model
                    // has loaded. After the timeout the job runs anyway, and its asserts report
                    // what is missing.
                    while (watch.ElapsedMilliseconds < 20000 && (closer.Closed.Count == 0 || !form.StruWalkerControl.GetAllEntities().Any()))
                        Application.DoEvents();
                    job(form);
                }
            }
            finally
            {
                closer.Dispose();
                Settings.Default[ServiceSetting] = original;
                File.Delete(file);
            }
        }

        /// <summary>
        /// Each text must match exactly one item at its level, including the &amp; of an access
        /// key, since Single throws on none or several. The next text is then looked up among that
        /// item's drop-down items, and the last item found is returned. An empty path returns null.
        /// </summary>
        internal static ToolStripMenuItem MenuItem(StruWalkerForm form, params string[] path)
        {
            ToolStripItemCollection items = form.MainMenuStrip.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().Single(i => i.Text == text);
                items = item.DropDownItems;
            }
            return item;
        }

        [Fact]
        public void TheLightsToolHoldsTheDocumentsLightAndTheModelsBox()
        {
            InMainWindow(form =>
            {
                // Clicking Lights must make a LightTool the view's current tool, holding the
                // document's first light and its bounding box.
                MenuItem(form, "&Camera", "Lights").PerformClick();

                LightTool tool = Assert.IsType<LightTool>(form.StruWalkerControl.View3DControl.CurrentUserTool);
                StruWalkerDocument document = form.StruWalkerControl.StruWalkerDocument;
                Assert.Same(document.Lights.First(), tool.CurrentLight);
                Assert.Equal(document.BoundingBox, tool.ModelBoundingBox);
            });
        }

        [Fact]
        public void ACameraPathOfTwoKeyFramesPlaysToItsEnd()
        {
            InMainWindow(form =>
            {
                Camera camera = form.StruWalkerControl.View3DControl.Camera;
                Vector3 start = camera.Target;
                Vector3 end = start + new Vector3(1000, 0, 0);
                // Key frames are recorded at start and at end, which is start + 1000 in X. The
                // camera is then moved back to start, so reaching end can only come from playing
                // the path.
                MenuItem(form, "&Camera", "Camera path", "Add key frame").PerformClick();
                camera.SetTarget(end, false);
                MenuItem(form, "&Camera", "Camera path", "Add key frame").PerformClick();
                camera.SetTarget(start, false);

                MenuItem(form, "&Camera", "Camera path", "Play").PerformClick();
                Stopwatch watch = Stopwatch.StartNew();
                // Pumps messages for at most 30 seconds while the path plays; Enabled turning
                // false marks the end of playing.
                while (watch.ElapsedMilliseconds < 30000 && camera.CameraPath.Enabled)
                    Application.DoEvents();

                Assert.IsType<CameraPathTool>(form.StruWalkerControl.View3DControl.CurrentUserTool);
                Assert.False(camera.CameraPath.Enabled);
                Assert.True((camera.Target - end).Length() < 1e-6, "the camera ends at the last key frame");
                MenuItem(form, "&Camera", "Camera path", "Clear key frames").PerformClick();
                Assert.Empty(camera.CameraPath.CameraKeyFrames);
            });
        }

        [Fact]
        public void AtSpeedX2TheSameTimeAdvancesTheErectionSequenceTwiceAsFar()
        {
            InMainWindow(form =>
            {
                MenuItem(form, "&Erection sequence").ShowDropDown();
                MenuItem(form, "&Erection sequence", "Sequence by attribute", "Mark").PerformClick();
                // Sets a speed, starts the sequence, advances the animator by exactly one second
                // by hand instead of waiting for the timer, reads the time reached and stops. Each
                // run ends with Stop before the next speed is set.
                Func<string, TimeSpan> play = speed =>
                {
                    MenuItem(form, "&Erection sequence", "Speed", speed).PerformClick();
                    MenuItem(form, "&Erection sequence", "Play").PerformClick();
                    // One step of the animator, as the view's update timer makes it, of one second.
                    form.StruWalkerControl.SequenceAnimator.Update(TimeSpan.FromSeconds(1));
                    TimeSpan reached = form.StruWalkerControl.SequenceAnimator.AnimationTime;
                    MenuItem(form, "&Erection sequence", "Stop").PerformClick();
                    return reached;
                };

                // If x1 reaches, say, 1 second of animation time in the one-second step, x2 must
                // reach exactly 2. TimeSpan equality is exact to the tick.
                Assert.Equal(TimeSpan.FromSeconds(2 * play("x1").TotalSeconds), play("x2"));
                // Reopening the menu must show the last chosen speed: x2 ticked and x1 not.
                MenuItem(form, "&Erection sequence").ShowDropDown();
                Assert.True(MenuItem(form, "&Erection sequence", "Speed", "x2").Checked);
                Assert.False(MenuItem(form, "&Erection sequence", "Speed", "x1").Checked);
                MenuItem(form, "&Erection sequence").HideDropDown();
            });
        }

        [Fact]
        public void TheViewTogglesShowTheStateWhenTheViewMenuOpens()
        {
            InMainWindow(form =>
            {
                // The three display states are set on the control directly, not through the menu,
                // so the ticks can only come from the menu reading them as it opens.
                form.StruWalkerControl.DisplayAxes = true;
                form.StruWalkerControl.DisplayGroundPlane = true;
                form.StruWalkerControl.DisplayShadows = false;

                MenuItem(form, "&View").ShowDropDown();

                Assert.True(MenuItem(form, "&View", "Axes").Checked);
                Assert.True(MenuItem(form, "&View", "Ground plane").Checked);
                Assert.False(MenuItem(form, "&View", "Shadows").Checked);
                MenuItem(form, "&View").HideDropDown();
            });
        }

        [Fact]
        public void WithEnquireTickedARightClickOnAPartShowsItsToolTip()
        {
            InMainWindow(form =>
            {
                StruWalkerControl control = form.StruWalkerControl;
                View3DControl view = control.View3DControl;
                // The tooltip manager is a private field, read by reflection; after a right click
                // without Enquire it must still be null.
                FieldInfo tips = typeof(StruWalkerControl).GetField("mToolTipManager", BindingFlags.Instance | BindingFlags.NonPublic);
                // A single right-button press at the middle of the view.
                MouseEventArgs right = new MouseEventArgs(MouseButtons.Right, 1, view.Width / 2, view.Height / 2, 0);
                // The press goes to the view's OnMouseDown handler through MarkingToolTests.Raise,
                // not through a real click.
                MarkingToolTests.Raise(view, "OnMouseDown", right);
                Assert.Null(tips.GetValue(control));

                // With Enquire ticked, the same press must create the manager and show a visible
                // tooltip whose text names P1.
                MenuItem(form, "&View", "Enquire").PerformClick();
                MarkingToolTests.Raise(view, "OnMouseDown", right);

                UltraToolTipManager shown = (UltraToolTipManager)tips.GetValue(control);
                Assert.True(shown.IsToolTipVisible(control));
                Assert.Contains("P1", shown.GetUltraToolTip(control).ToolTipTextFormatted);
            });
        }
    }
}
