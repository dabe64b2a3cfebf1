using System.IO;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// Folders the application keeps its working files in.
    /// </summary>
    public static class ApplicationFolders
    {
        private static readonly string TemporaryFolderName = "StruCad";

        /// <summary>
        /// The application's folder under the user's temporary folder, created when missing. It
        /// holds logs and saved layouts.
        /// </summary>
        public static string GetTemporaryFolder()
        {
            string folder = Path.Combine(Path.GetTempPath(), TemporaryFolderName);
            Directory.CreateDirectory(folder);
            return folder;
        }
    }
}
