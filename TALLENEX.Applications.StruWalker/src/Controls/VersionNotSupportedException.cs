using System;

namespace TALLENEX.Applications.StruWalker.Controls
{
    /// <summary>
    /// Thrown when an input file's version is newer than the importer reads; VersionNumber is the
    /// version found in the file.
    /// </summary>
    public class VersionNotSupportedException : Exception
    {
        private readonly float mVersionNumber;

        public VersionNotSupportedException(float versionNumber)
            : base(string.Format("File version {0} is not supported", versionNumber))
        {
            mVersionNumber = versionNumber;
        }

        public float VersionNumber
        {
            get { return mVersionNumber; }
        }
    }
}
