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
using Xunit;

namespace TALLENEX.Tests.StruWalker
{
    /// <summary>
    /// The form of Tools > Options, shown as the program shows it and answered from code once shown.
    /// The options it saves (the user's settings and the options file) are put back afterwards.
    /// </summary>
    public class OptionsTests
    {
        private static readonly string OptionsFile = Path.Combine(
            Environment.GetFolderPath(Environment.SpecialFolder.CommonApplicationData), @"BrivoRix Ltd\BIMReview\BIMReviewOptions.xml");

        private static T Find<T>(Form form, string name) where T : Control
        {
            return (T)form.Controls.Find(name, true).Single();
        }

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

        [Fact]
        public void OkSavesTheOptionsAndTheBackgroundColourLeavesTheHighlightAlone()
        {
            StruWalkerSettings settings = StruWalkerSettings.Default;
            Dictionary<string, object> savedSettings = settings.Properties.Cast<SettingsProperty>().ToDictionary(p => p.Name, p => Copy(settings[p.Name]));
            byte[] savedFile = File.Exists(OptionsFile) ? File.ReadAllBytes(OptionsFile) : null;
            try
            {
                Color highlight = Color.Empty;
                bool grid = false;
                Exception error = null;
                using (StruWalkerOptionsForm options = new StruWalkerOptionsForm())
                {
                    options.Shown += (sender, e) =>
                    {
                        try
                        {
                            highlight = Find<ACUltraColorPicker>(options, "mHighlightColorColorPicker").Color;
                            Find<ACUltraColorPicker>(options, "mSolidBackgroundColorPicker").Color = Color.Teal;
                            ACUltraCheckBox gridBox = Find<ACUltraCheckBox>(options, "mDisplayGridCheckBox");
                            grid = gridBox.Checked = !gridBox.Checked;
                            options.AcceptButton.PerformClick();
                        }
                        catch (Exception exception)
                        {
                            error = exception;
                            options.DialogResult = DialogResult.Cancel;
                        }
                    };
                    options.ShowDialog();
                }
                Assert.Null(error);

                Assert.Equal(Color.Teal.ToArgb(), settings.BackgroundColour.ToArgb());
                Assert.Equal(highlight.ToArgb(), settings.HighlightColor.ToArgb());
                Assert.Equal(grid, settings.DisplayGrid);
                using (StruWalkerOptionsForm again = new StruWalkerOptionsForm())
                {
                    Assert.Equal(Color.Teal.ToArgb(), Find<ACUltraColorPicker>(again, "mSolidBackgroundColorPicker").Color.ToArgb());
                    Assert.Equal(highlight.ToArgb(), Find<ACUltraColorPicker>(again, "mHighlightColorColorPicker").Color.ToArgb());
                }
            }
            finally
            {
                foreach (KeyValuePair<string, object> setting in savedSettings)
                    settings[setting.Key] = setting.Value;
                settings.Save();
                if (savedFile != null)
                    File.WriteAllBytes(OptionsFile, savedFile);
                else
                    File.Delete(OptionsFile);
            }
        }
    }
}
