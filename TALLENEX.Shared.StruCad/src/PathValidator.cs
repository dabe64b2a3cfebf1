using System;
using System.IO;

namespace TALLENEX.Shared.StruCad
{
    public static class PathValidator
    {
        public static bool ValidateSavePath(string path)
        {
            try
            {
                // Creates or opens the file to prove it can be written, then deletes it. Any file
                // already at that path is kept.
                bool existed = File.Exists(path);
                File.OpenWrite(path).Close();
                if (!existed)
                    File.Delete(path);
            }
            catch (Exception ex)
            {
                ErrorHandler.Instance.ReportErrorMessageBoxNoLog(ErrorStringHandler.Preset.InvalidSavePathError, ex.Message, ErrorHandler.ErrorLevel.Warning);

                return false;
            }
            return true;
        }
    }
}
