/*
 * Compresses a video by running an external CompressVideo.exe, found beside the application's
 * executable, with arguments built by GetCompressVideoArguments. CompressVideo waits for the tool
 * to finish, returns its standard error text, and reports success when the exit code is zero.
 */
using System.Diagnostics;
using System.IO;
using System.ComponentModel;
using System.Windows.Forms;

namespace TALLENEX.Shared.Utility
{
    public static class VideoCompressor
    {
        const string AuthorName = "StruMIS";
        const string FFmpegExecutableName = "ffmpeg.exe";
        const string CompressVideoExecutableName = "CompressVideo.exe";
        public static string FFmpegExecutablePath;
        public static string CompressVideoExecutablePath;

        static VideoCompressor()
        {
            // This is a public static field, so callers can point it elsewhere after this default
            // is set.
            CompressVideoExecutablePath = Path.Combine(Path.GetDirectoryName(Application.ExecutablePath), CompressVideoExecutableName);
        }

        /// <param name="bitRate">0 for keep source</param>
        public static bool CompressVideo(
            string input,
            string output,
            int bitRate,
            out string outputText)
        {
            outputText = string.Empty;

            string arguments = GetCompressVideoArguments(input, output, bitRate);

            // build process
            ProcessStartInfo processStartInfo = 
                new ProcessStartInfo(CompressVideoExecutablePath, arguments);
            processStartInfo.UseShellExecute = false;
            processStartInfo.CreateNoWindow = true;
            processStartInfo.RedirectStandardError = true;

            // run the process
            try
            {
                Process process = Process.Start(processStartInfo);
                // Standard error is read to the end before WaitForExit, so the child cannot stall
                // on a full pipe while this process waits.
                outputText = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode == 0)
                    return true;
                return false;
            }
            catch (Win32Exception)
            {
                // Process.Start raises Win32Exception when the executable cannot be started, for
                // example when the file is missing. Other exceptions propagate to the caller.
                MessageBox.Show("CompressVideo.exe not found in: " + VideoCompressor.CompressVideoExecutablePath,
                    "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                return false;
            }
        }

        public static string GetCompressVideoArguments(
            string input,
            string output,
            int bitRate)
        {
            // Example: input a.avi, output b.avi and bitRate 800 give -i "a.avi" -b 800k -y
            // -author "<AuthorName>" "b.avi"; bitRate 0 leaves out the -b part.
            string arguments = string.Format("-i \"{0}\"", input);

            // if 0, keep source bit rate
            if (bitRate != 0)
                arguments += string.Format(" -b {0}k", bitRate);

            // "-y" overwrite output files
            arguments += " -y";

            arguments += string.Format(" -author \"{0}\"", AuthorName);

            arguments += string.Format(" \"{0}\"", output);

            return arguments;
        }

    }
}
