/*
 * Tests NameValidator and PathValidator, whose failed checks show a modal message box.
 * RunClosingDialogs runs each check inside a DialogAnswers closer so that the boxes are closed and
 * counted instead of blocking the test. Each check is judged both by its return value and by how
 * many boxes it showed.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using TALLENEX.Shared.StruCad;
using Xunit;

namespace TALLENEX.Tests.StruCad
{
    public class ValidatorTests
    {
        /// <summary>
        /// Runs a check that may show a message box, closes each box it shows and counts them.
        /// </summary>
        private static bool RunClosingDialogs(Func<bool> check, out int dialogs)
        {
            // The predicate given to Closing tests form.Modal, so the closer targets modal boxes.
            // The count is read inside the using block, before the closer is disposed.
            using (DialogAnswers closer = DialogAnswers.Closing(form => form.Modal))
            {
                bool result = check();
                dialogs = closer.Closed.Count;
                return result;
            }
        }

        [Fact]
        public void NamesAreCheckedForLengthAndCharacters()
        {
            int dialogs;
            // Letters, a digit and an underscore pass, and no box is shown.
            Assert.True(RunClosingDialogs(() => NameValidator.VerifyName("Warehouse_2", NameValidator.Parameter.ModelName), out dialogs));
            Assert.Equal(0, dialogs);
            // A space makes the model name fail, with exactly one box.
            Assert.False(RunClosingDialogs(() => NameValidator.VerifyName("Ware house", NameValidator.Parameter.ModelName), out dialogs));
            Assert.Equal(1, dialogs);
            // A client name of 34 characters fails for its length, again with one box.
            Assert.False(RunClosingDialogs(() => NameValidator.VerifyName(new string('x', 34), NameValidator.Parameter.ModelClient), out dialogs));
            Assert.Equal(1, dialogs);
        }

        [Fact]
        public void ASavePathIsValidOnlyWhereAFileCanBeWritten()
        {
            int dialogs;
            string path = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            // A path inside the existing temp folder is valid, and the check must not leave a file
            // behind there.
            Assert.True(RunClosingDialogs(() => PathValidator.ValidateSavePath(path), out dialogs));
            Assert.False(File.Exists(path));
            string missingFolder = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName(), "model.bswx");
            // When the folder does not exist, the path fails and one box is shown.
            Assert.False(RunClosingDialogs(() => PathValidator.ValidateSavePath(missingFolder), out dialogs));
            Assert.Equal(1, dialogs);
        }

        [Fact]
        public void CheckingASavePathKeepsTheFileAlreadyThere()
        {
            int dialogs;
            // GetTempFileName creates the file, so this check runs against a file that already
            // exists, and the file's content must survive it.
            string path = Path.GetTempFileName();
            try
            {
                File.WriteAllText(path, "model");
                Assert.True(RunClosingDialogs(() => PathValidator.ValidateSavePath(path), out dialogs));
                Assert.Equal("model", File.ReadAllText(path));
            }
            finally
            {
                File.Delete(path);
            }
        }
    }
}
