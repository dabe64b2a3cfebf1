/*
 * Shows the Tools > Options form modally, changes controls found by name once it is shown, and
 * presses its accept button. It then checks what was saved to StruWalkerSettings and what a newly
 * made form shows. PuttingBackTheOptions snapshots every user setting and the options file before
 * a test. Afterwards it writes them back and saves, or deletes the file if there was none before.
 * ShowAndAnswer runs the answer from the Shown event, while ShowDialog's modal loop is already
 * running, and cancels the dialog if the answer throws.
 */
using System;
using System.Collections.Generic;
using System.Collections.Specialized;
using System.Configuration;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Applications.StruWalker.Controls.Forms;
using TALLENEX.Applications.StruWalker.Core.Properties;
using TALLENEX.Shared.Controls;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// The form of Tools > Options, shown as the program shows it and answered from code once shown.
    /// The options it saves (the user's settings and the options file) are put back afterwards.
    /// </summary>
    public class OptionsTests
    {
        /// <summary>
        /// The options file lies under the machine-wide application data folder, so its bytes are
        /// kept and restored around each test.
        /// </summary>
        private static readonly string OptionsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BrivoRix Ltd\BIMReview\BIMReviewOptions.xml");

        /// <summary>
        /// Searches the whole control tree. Single throws unless exactly one control has the name,
        /// and the cast throws if that control is of another type.
        /// </summary>
        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

        /// <summary>
        /// A StringCollection is copied item by item, so later changes to the live collection leave
        /// the snapshot alone; any other value is returned as it is.
        /// </summary>
        private static object Copy(object value)
        {
            StringCollection list = value as StringCollection;
            if (list == null)
                return value;
            StringCollection copy = new StringCollection();
            foreach (string item in list)
                copy.Add(item);
            return copy;
        }

        /// <summary>Runs the test and puts back the user's settings and the options file it saves.</summary>
        private static void PuttingBackTheOptions(Action test)
        {
            StruWalkerSettings settings = StruWalkerSettings.Default;
            // Every settings property is snapshotted by name, through the indexer.
            Dictionary<string, object> savedSettings = settings.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Copy(settings[p.Name]));
            byte[] savedFile = File.Exists(OptionsFile) ? File.ReadAllBytes(OptionsFile) : null;
            try
            {
                test();
            }
            finally
            {
                // Every kept value is written back and saved, undoing what OK saved. A file that
                // existed is rewritten byte for byte, and one that did not is deleted.
                foreach (KeyValuePair<string, object> setting in savedSettings)
                    settings[setting.Key] = setting.Value;
                settings.Save();
                if (savedFile != null)
                    File.WriteAllBytes(OptionsFile, savedFile);
                else
                    File.Delete(OptionsFile);
            }
        }

        /// <summary>Shows the form and answers it once shown; what the answer throws is kept and returned.</summary>
        private static Exception ShowAndAnswer(StruWalkerOptionsForm options, Action answer)
        {
            Exception error = null;
            // An exception from the answer is caught here, so it does not escape the Shown event.
            // Setting DialogResult closes the modal form, so ShowDialog returns and the test gets
            // the error instead of waiting on an open dialog.
            options.Shown += (sender, e) =>
            {
                try
                {
                    answer();
                }
                catch (Exception exception)
                {
                    error = exception;
                    options.DialogResult = DialogResult.Cancel;
                }
            };
            options.ShowDialog();
            // Null means the answer ran without throwing, which each test asserts.
            return error;
        }

        [Fact]
        public void OkSavesTheOptionsAndTheBackgroundColourLeavesTheHighlightAlone()
        {
            StruWalkerSettings settings = StruWalkerSettings.Default;
            PuttingBackTheOptions(() =>
            {
                Color highlight = Color.Empty;
                bool grid = false;
                using (StruWalkerOptionsForm options = new StruWalkerOptionsForm())
                {
                    Assert.Null(ShowAndAnswer(options, () =>
                    {
                        // The highlight colour is read before the background is changed, and it
                        // must then come through both the save and a new form unchanged.
                        highlight = Find<ACUltraColorPicker>(options, "mHighlightColorColorPicker").Color;
                        Find<ACUltraColorPicker>(options, "mSolidBackgroundColorPicker").Color = Color.Teal;
                        ACUltraCheckBox gridBox = Find<ACUltraCheckBox>(options, "mDisplayGridCheckBox");
                        // The grid box is flipped from whatever it showed, and its new state is
                        // kept for the check after saving.
                        grid = gridBox.Checked = !gridBox.Checked;
                        options.AcceptButton.PerformClick();
                    }));
                }

                Assert.Equal(Color.Teal.ToArgb(), settings.BackgroundColour.ToArgb());
                Assert.Equal(highlight.ToArgb(), settings.HighlightColor.ToArgb());
                Assert.Equal(grid, settings.DisplayGrid);
                // A new form must load the saved background and highlight colours back.
                using (StruWalkerOptionsForm again = new StruWalkerOptionsForm())
                {
                    Assert.Equal(Color.Teal.ToArgb(), Find<ACUltraColorPicker>(again, "mSolidBackgroundColorPicker").Color.ToArgb());
                    Assert.Equal(highlight.ToArgb(), Find<ACUltraColorPicker>(again, "mHighlightColorColorPicker").Color.ToArgb());
                }
            });
        }

        [Fact]
        public void OkSavesImperialLengthsAndTheFormShowsThemAgain()
        {
            PuttingBackTheOptions(() =>
            {
                string shown = null;
                using (StruWalkerOptionsForm options = new StruWalkerOptionsForm())
                {
                    Assert.Null(ShowAndAnswer(options, () =>
                    {
                        // The combo's index is taken as the value of UnitsOfMeasurement.Imperial.
                        Find<ACUltraComboEditor>(options, "mUnitsComboEditor").SelectedIndex = (int)UnitsOfMeasurement.Imperial;
                        // The plate centreline length is read after the switch to imperial, as the
                        // form then shows it.
                        shown = Find<ACUltraMaskedEdit>(options, "mPlateCentrelineLengthMaskedEdit").Text;
                        options.AcceptButton.PerformClick();
                    }));
                }

                Assert.Equal(UnitsOfMeasurement.Imperial, StruWalkerSettings.Default.Units);
                // The shown text with a trailing inch mark is parsed as a length, and its
                // millimetre value must equal the saved one; e.g. a field showing 12 would give 12
                // inches, 304.8 mm.
                Assert.Equal(Length.Parse(shown + "\"").Millimeters, StruWalkerSettings.Default.PlateCentrelineLength);
                using (StruWalkerOptionsForm again = new StruWalkerOptionsForm())
                    Assert.Equal(shown, Find<ACUltraMaskedEdit>(again, "mPlateCentrelineLengthMaskedEdit").Text);
            });
        }
    }
}
