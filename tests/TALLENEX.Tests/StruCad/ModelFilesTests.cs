/*
 * Checks two StruCad model-file types. UserCatFile merges a local user catalogue in a model folder
 * into a server copy that is held as a deflate-compressed ModelFile. ModelParFile reads "NAME =
 * value * n * label" lines from a file on disk or from a ModelFile, and rewrites values in place.
 * Compressed builds the ModelFile inputs that both tests use.
 */
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Text;
using TALLENEX.Shared.StruCad;
using TALLENEX.Shared.StruCad.ModelManagerContainers;
using Xunit;
using Constants = TALLENEX.Shared.StruCad.Constants;

namespace TALLENEX.Tests.StruCad
{
    public class ModelFilesTests
    {
        /// <summary>
        /// Encodes the text with Encoding.Default and raw-deflates it into a ModelFile, recording
        /// the uncompressed byte count so the data can be inflated again.
        /// </summary>
        private static ModelFile Compressed(string text)
        {
            byte[] data = Encoding.Default.GetBytes(text);
            MemoryStream output = new MemoryStream();
            // Disposing the deflate stream writes its final block, so ToArray runs only after the
            // using block ends; leaveOpen keeps the MemoryStream itself from being disposed with
            // it.
            using (DeflateStream deflate = new DeflateStream(output, CompressionMode.Compress, true))
            {
                deflate.Write(data, 0, data.Length);
            }
            return new ModelFile { Filename = "usercat", DatabaseID = 4, CompressedData = output.ToArray(), UncompressedSize = data.Length };
        }

        [Fact]
        public void TheLocalUserCatalogueIsMergedIntoTheServerOne()
        {
            string modelPath = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            Directory.CreateDirectory(modelPath);
            try
            {
                // The local file uses \n line endings and starts with a '*' comment line, while
                // the server text below uses \r\n.
                File.WriteAllBytes(Path.Combine(modelPath, Constants.Files.UserCatFile), Encoding.ASCII.GetBytes(
                    "* local sections\nUB203 UB 26.00 203.20 133.20\nPL12_9 PLATE 9.42 12.00 100.00\nPL10_3 PLATE 7.85 10.00 100.00\n"));
                ModelFile server = Compressed("PL10_7 PLATE 7.85 10.00 100.00\r\nUB203 UB 25.10 203.20 133.20\r\n");

                // The second ModelFile gives the merge result its database ID, and modelPath is
                // the folder where the local usercat file is found.
                UserCatFile userCat = new UserCatFile(server, new ModelFile { Filename = "usercat", DatabaseID = 9 }, modelPath);
                ModelFile merged = userCat.MergeLocalToServer();

                string text = Encoding.Default.GetString(merged.GetUncompressedData());
                string[] names = System.Array.ConvertAll(text.Split(new[] { "\r\n" }, System.StringSplitOptions.RemoveEmptyEntries), l => l.Split(' ')[0]);
                // Server lines come first and the local comment line is dropped. PL12_9 is new and
                // keeps its name, local UB203 (26.00 against the server's 25.10) becomes UB203_10,
                // and PL10_3 becomes PL10_11.
                Assert.Equal(new[] { "PL10_7", "UB203", "PL12_9", "UB203_10", "PL10_11" }, names);
                // RenameList records the old names in the order they were renamed.
                Assert.Equal(new[] { "UB203", "PL10_3" }, userCat.RenameList.ConvertAll(r => r.OldName));
                Assert.True(userCat.ServerChanges && userCat.LocalChanges);
                // The merged file takes ID 9 from the second ModelFile, not 4 from the server
                // copy.
                Assert.Equal(9, merged.DatabaseID);
            }
            finally
            {
                Directory.Delete(modelPath, true);
            }
        }

        [Fact]
        public void ModelParametersAreReadAndChangedInTheParFile()
        {
            string path = Path.GetTempFileName();
            try
            {
                // The '*' line is a comment, and each other line holds a name, a value, a number
                // and a label separated by " = " and " * ".
                string text = "* model parameters\nCLIENT = ACME * 1 * Client\nSITE = Leeds * 0 * Site\n";
                File.WriteAllBytes(path, Encoding.ASCII.GetBytes(text));
                ModelParFile par = new ModelParFile(path, false);
                Assert.Equal(new Dictionary<string, string> { { "CLIENT", "ACME" }, { "SITE", "Leeds" } }, par.Parameters);
                Assert.Equal(par.Parameters, new ModelParFile(path, true).Parameters);
                Assert.Equal(par.Parameters, new ModelParFile(Compressed(text)).Parameters);
                // Only CLIENT, whose middle field is 1, is a visible parameter.
                Assert.Equal(new[] { "CLIENT" }, par.VisibleParameters.Keys);

                object error = null;
                Assert.True(par.ModifyParamValues(new List<string> { "SITE" }, new List<string> { "York" }, ref error));
                Assert.Equal("York", new ModelParFile(path, false).Parameters["SITE"]);
                // The rewrite changes only the value, keeping the comment line, the other
                // parameter and the \n endings byte for byte.
                Assert.Equal("* model parameters\nCLIENT = ACME * 1 * Client\nSITE = York * 0 * Site\n", File.ReadAllText(path, Encoding.Default));

                // A ModelParFile opened with true reads the same parameters but refuses the change
                // and leaves the file as it was.
                Assert.False(new ModelParFile(path, true).ModifyParamValues(new List<string> { "SITE" }, new List<string> { "Hull" }, ref error));
                Assert.Equal("York", new ModelParFile(path, false).Parameters["SITE"]);

                File.Delete(path);
                // With the file gone, the change fails instead of creating a file.
                Assert.False(new ModelParFile(path, false).ModifyParamValues(new List<string> { "SITE" }, new List<string> { "Hull" }, ref error));
            }
            finally
            {
                // File.Delete does not throw when the file is already gone, so this cleanup also
                // holds after the delete above.
                File.Delete(path);
            }
        }
    }
}
