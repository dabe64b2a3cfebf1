using System;
using System.IO;
using System.Linq;
using TALLENEX.Shared.Imports;
using System.Runtime.InteropServices;
using System.Text;

namespace TALLENEX.Shared.Utility
{
    public class FileSystemHelper
    {
        public FileSystemHelper()
        {
        }
        public bool ContainsInvalidPathChar(string path)
        {
            // A '-' is rejected on top of the platform's invalid characters, so "C:\my-data"
            // fails. A null path throws.
            return path.Any(charValue => Path.GetInvalidPathChars().Contains(charValue)) || path.Contains('-');
        }

        public bool ContainsInvalidFileNameChar(string filename)
        {
            return filename.Any(charValue => Path.GetInvalidFileNameChars().Contains(charValue)); 
        }

        /// <summary>
        /// Each offending character is listed once, in order of first appearance. "a-b|c-" gives
        /// "-|".
        /// </summary>
        public string InvalidPathCharListInPathName(string path)
        {
            string strPathErrorsChars = string.Empty;
            foreach (char charValue in path)
            {
                if ((Path.GetInvalidPathChars().Contains(charValue) || charValue == '-') && !strPathErrorsChars.Contains(charValue))
                {
                    strPathErrorsChars = strPathErrorsChars + charValue.ToString();
                }
            }

            return strPathErrorsChars;
        }

        /// <summary>
        /// Unlike the path version, repeats are kept ("a?b?" gives "??") and '-' is allowed.
        /// </summary>
        public string InvalidFileNameCharListInFileName(string filename)
        {
            string strFileErrorsChars = string.Empty;
            foreach (char charValue in filename)
            {
                if (Path.GetInvalidFileNameChars().Contains(charValue))
                {
                    strFileErrorsChars = strFileErrorsChars + charValue.ToString();
                }
            }

            return strFileErrorsChars;
        }

        public bool DirectoryExists(string path)
        {
            // Make sure path doesn't contain invalid characters
            if (!ContainsInvalidPathChar(path))
            {
                DirectoryInfo dirinfo = new DirectoryInfo(path);
                return dirinfo.Exists;
            }
            return false;
        }


        public DriveType GetDriveType(string path)
        {
            // Note the challenge here is to be able to determine the type of target drive using a full path
            // which may not physically exist. You could just strip the path down to a root drive name in the
            // form of "C:\" but there is no guarantee that the target drive will a standard root (i.e. C) or
            // follow the standard file naming convention that uses a Latin-1 character followed by a colon
            // followed by a back slash. For instance the path could be "Data (F):" which makes sense if
            // path = @"Data (F):\Experimental Processes\Results\details.txt" but does NOT fit the standard naming
            // convention (it ends in a colon).
            // We have to assume that the path points to valid local drive and use GetPathRoot() to
            // form an appropriate target path. I suppose we could throw in file name validation just to
            // check for a backslash if need be, might want to change this later in case a display name is
            // targeted instead of a drive path.
            string strRootPath = Path.GetPathRoot(path);

            // A relative path has no root and gives Unknown.
            if (!string.IsNullOrEmpty(strRootPath))
            {
                DriveInfo driveinfo = new DriveInfo(strRootPath);
                return driveinfo.DriveType;
            }

            return DriveType.Unknown;
        }
        public static bool IsCompressedDrive(string path)
        {
            try
            {
                // Null, empty or rootless paths and any exception give false.
                if (!string.IsNullOrEmpty(path))
                {
                    string strRootPath = Path.GetPathRoot(path);
                    if (!string.IsNullOrEmpty(strRootPath))
                    {
                        uint dwSerNum = 0;
                        uint dwSerNum2 = 0;
                        StringBuilder pbufParentName = new StringBuilder(256);
                        uint dwParentNameSize = 0;
                        StringBuilder pbufFileSystemName = new StringBuilder(256);
                        Int64 ret = Kernel32_DLL.GetVolumeInformation(strRootPath, pbufParentName,
                            (uint)pbufParentName.Capacity, ref dwSerNum, ref dwSerNum2, ref dwParentNameSize,
                            pbufFileSystemName, (uint)pbufFileSystemName.Capacity);
                        // The volume flags come back through the sixth argument. Only bit 0x8000
                        // is tested.
                        return ((dwParentNameSize & 0x8000u) != 0);
                    }
                }
            }
            catch { }
            return false;
        }

        public static bool IsCompressedFolder(string path)
        {
            // -1 marks "no handle", so the finally block skips CloseHandle when CreateFile never
            // ran or failed.
            IntPtr handle = new IntPtr(-1);
            try
            {
                if (!string.IsNullOrEmpty(path))
                {
                    // A volume root such as "C:\" is never queried. Only folders below it are.
                    if (path.Length > Path.GetPathRoot(path).Length) // You have to ensure the volume is actually a volume and not just a directory.
                    {
                        if (Directory.Exists(path))
                        {
                            handle = Kernel32_DLL.CreateFile(path,
                                Kernel32_DLL.GENERIC_READ,
                                Kernel32_DLL.FILE_SHARE_READ,
                                IntPtr.Zero,              // No security attributes
                                Kernel32_DLL.OPEN_EXISTING,
                                Kernel32_DLL.FILE_FLAG_BACKUP_SEMANTICS,
                                IntPtr.Zero); // Used a handle of a directory, required FILE_FLAG_BACKUP_SEMANTICS 
                            if (handle.ToInt32() != -1 && handle != IntPtr.Zero)
                            {
                                IntPtr ptrValue = IntPtr.Zero;

                                try
                                {
                                    // Two bytes hold the 16-bit compression state. They are zeroed
                                    // first so an unwritten buffer reads as 0.
                                    ptrValue = Marshal.AllocHGlobal(2); // Allocate bytes for the 16-bit return value

                                    uint dwResult = 0;
                                    ushort compressionValue = 0;
                                    Marshal.StructureToPtr(compressionValue, ptrValue, false);

                                    // Get the compression flag
                                    bool success = Kernel32_DLL.DeviceIoControl(handle,
                                           Kernel32_DLL.FSCTL_GET_COMPRESSION,
                                           IntPtr.Zero,
                                           0,
                                           ptrValue,
                                           2,
                                           out dwResult,
                                           IntPtr.Zero);
                                    if (success)
                                    {
                                        compressionValue = (ushort)Marshal.ReadInt16(ptrValue);
                                        // Any nonzero state counts as compressed.
                                        return (compressionValue > 0);
                                    }
                                }
                                finally
                                {
                                    if (ptrValue != IntPtr.Zero)
                                    {
                                        Marshal.FreeHGlobal(ptrValue); // Free the memory
                                    }
                                }
                            }
                        }
                    }
                }

            }
            catch { }
            finally
            {
                // This runs on every exit, including the early return above.
                if (handle.ToInt32() != -1 && handle != IntPtr.Zero)
                {
                    Kernel32_DLL.CloseHandle(handle); // Close the directory handle to prevent resource leaks
                }
            }

            return false;
        }
        public static bool IsCompressedFolderRecursive(string path)
        {
            // The loop walks upward and stops before the root. "C:\a\b\c" checks C:\a\b\c, then
            // C:\a\b, then C:\a. Missing levels are skipped and a null path throws.
            for (string strRecurPath = path; strRecurPath.Length > Path.GetPathRoot(path).Length; strRecurPath = Path.GetDirectoryName(strRecurPath))
            {
                if (Directory.Exists(strRecurPath) && IsCompressedFolder(strRecurPath))
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Returns a string containing all char's that are invalid for path
        /// </summary>
        public string GetInvalidPathChar()
        {
            string strInvalidPathChar = string.Empty;
            foreach (char charValue in Path.GetInvalidPathChars())
            {
                strInvalidPathChar = strInvalidPathChar + charValue.ToString();
            }

            return strInvalidPathChar;
        }
    }
}
