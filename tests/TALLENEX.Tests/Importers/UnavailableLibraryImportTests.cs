/*
 * For each of three extensions, writes a file holding only the word "model" and hands it to the
 * matching importer. Each case expects no document and an error message that names the file.
 */
using System.IO;
using TALLENEX.Applications.StruWalker.Controls;
using Xunit;

namespace TALLENEX.Tests.Importers
{
    public class UnavailableLibraryImportTests
    {
        [Theory]
        [InlineData(".i.dgn")]
        [InlineData(".ism.dgn")]
        [InlineData(".gtcx")]
        public void FilesOfLibrariesThatAreNotHereAreReportedAsNotOpened(string extension)
        {
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName() + extension);
            File.WriteAllText(path, "model");

            ImportResult result;
            // The extension alone picks the importer and its read method.
            if (extension == ".i.dgn")
            {
                IModelImport importer = new IModelImport(false);
                result = ImportRunner.Run(importer, () => importer.AsynchronousReadIModel(path));
            }
            else if (extension == ".ism.dgn")
            {
                ISMImport importer = new ISMImport(false);
                result = ImportRunner.Run(importer, () => importer.AsynchronousReadISMModel(path));
            }
            else
            {
                GraitecImport importer = new GraitecImport(false);
                result = ImportRunner.Run(importer, () => importer.AsynchronousReadGtcFile(path));
            }
            // Deleting before the asserts leaves no file behind when one of them fails.
            File.Delete(path);

            Assert.Null(result.Document);
            Assert.Contains("can't be opened", result.ErrorMessage);
            // The message must carry the full temp path, not just the extension.
            Assert.Contains(path, result.ErrorMessage);
        }
    }
}
