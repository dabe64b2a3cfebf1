/*
 * Writes settings of several types to an XML file through SettingsFile and reads them into a new
 * instance. A missing file makes Read return false.
 */
using System.Collections.Generic;
using System.Drawing;
using System.IO;
using TALLENEX.Shared.Utility;
using Xunit;

namespace TALLENEX.Tests.Utility
{
    public class SettingsFileTests
    {
        [Fact]
        public void SettingsWrittenToAFileAreReadBackEqual()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try
            {
                SettingsFile written = new SettingsFile(path);
                written.AddOrUpdateSetting("Background", Color.FromArgb(255, 10, 20, 30));
                written.AddOrUpdateSetting("Precision", 8);
                // A second add under the same key replaces the value, so 16 is read back.
                written.AddOrUpdateSetting("Precision", 16);
                written.AddOrUpdateSetting("LiteMode", true);
                written.AddOrUpdateSetting("Layers", new List<int> { 3, 1, 2 });
                Assert.True(written.Write());

                SettingsFile read = new SettingsFile(path);
                Assert.True(read.Read());
                // Compared by ToArgb because Color equality also compares the colour's name and
                // kind, which can differ between equal ARGB values.
                Assert.Equal(Color.FromArgb(255, 10, 20, 30).ToArgb(), ((Color)read["Background"]).ToArgb());
                // The boxed int read back must equal 16.
                Assert.Equal(16, read["Precision"]);
                Assert.Equal(true, read["LiteMode"]);
                // The list comes back in the order written, 3, 1, 2, not sorted.
                Assert.Equal(new List<int> { 3, 1, 2 }, read["Layers"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AStringSettingIsReadBack()
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + ".xml");
            try
            {
                SettingsFile written = new SettingsFile(path);
                // The braces are kept as plain text through the write and the read.
                written.AddOrUpdateSetting("WeldTailInformationTemplate", "{Size} {Length}");
                Assert.True(written.Write());

                SettingsFile read = new SettingsFile(path);
                Assert.True(read.Read());
                Assert.Equal("{Size} {Length}", read["WeldTailInformationTemplate"]);
            }
            finally
            {
                File.Delete(path);
            }
        }

        [Fact]
        public void AMissingFileReadsAsFalse()
        {
            // A random name with no extension that is never created, so Read has no file and no
            // keys are loaded.
            SettingsFile settings = new SettingsFile(Path.Combine(Path.GetTempPath(), Path.GetRandomFileName()));
            Assert.False(settings.Read());
            Assert.False(settings.HasKey("Precision"));
        }
    }
}
