using System;
using System.IO;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// A binary file read and written in order. Counts and fixed-width strings go straight to the
    /// file; a record is gathered in a buffer of its own size, field by field, and read or written
    /// in one piece. Strings are in the system default code page, padded with spaces.
    /// </summary>
    public class BinaryFile
    {
        private FileStream mFileStream;
        private byte[] mBuffer = new byte[0];
        private int mBufferPosition;
        private bool mWritePending;

        public BinaryFile()
        {
        }

        /// <summary>
        /// Opens an existing file for reading. Returns false when it is missing or cannot be opened.
        /// </summary>
        public bool OpenFile(string fileName)
        {
            try
            {
                if (File.Exists(fileName))
                {
                    mFileStream = new FileStream(fileName, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                    return true;
                }
            }
            catch (Exception)
            {
                CloseFile();
            }
            return false;
        }

        /// <summary>
        /// Creates the file, or empties an existing one, for writing.
        /// </summary>
        public bool CreateFile(string fileName)
        {
            try
            {
                mFileStream = new FileStream(fileName, FileMode.Create, FileAccess.ReadWrite, FileShare.ReadWrite);
                return true;
            }
            catch (Exception)
            {
                CloseFile();
            }
            return false;
        }

        /// <summary>
        /// Writes any record still open, then closes the file.
        /// </summary>
        public void CloseFile()
        {
            if (mFileStream != null)
            {
                if (mFileStream.CanWrite)
                {
                    WriteEndBuffer();
                }
                mFileStream.Close();
                mFileStream = null;
            }
        }

        #region Reading

        public short ReadInt16()
        {
            return BitConverter.ToInt16(ReadBytes(Constants.MiscWorkspace.SizeOfShort), 0);
        }

        /// <summary>
        /// Reads a string of size characters, trimmed of its padding.
        /// </summary>
        public string ReadString(int size)
        {
            return DecodeString(ReadBytes(size * Constants.MiscWorkspace.SizeOfChar), 0, size * Constants.MiscWorkspace.SizeOfChar);
        }

        /// <summary>
        /// Reads a record of size bytes; its fields are then taken in order with the Get methods.
        /// </summary>
        public void ReadIntoBuffer(int size)
        {
            mBuffer = ReadBytes(size);
            mBufferPosition = 0;
        }

        /// <summary>
        /// Ends the record read last; fields not taken from it are skipped.
        /// </summary>
        public void ReadEndBuffer()
        {
            mBuffer = new byte[0];
            mBufferPosition = 0;
        }

        public int GetInt32FromBuffer()
        {
            int value = BitConverter.ToInt32(mBuffer, mBufferPosition);
            mBufferPosition += Constants.MiscWorkspace.SizeOfInt;
            return value;
        }

        public double GetDoubleFromBuffer()
        {
            double value = BitConverter.ToDouble(mBuffer, mBufferPosition);
            mBufferPosition += Constants.MiscWorkspace.SizeOfDouble;
            return value;
        }

        public char GetCharFromBuffer()
        {
            char value = (char)mBuffer[mBufferPosition];
            mBufferPosition += Constants.MiscWorkspace.SizeOfChar;
            return value;
        }

        /// <summary>
        /// Takes a string of size characters from the record, trimmed of its padding.
        /// </summary>
        public string GetStringFromBuffer(int size)
        {
            string value = DecodeString(mBuffer, mBufferPosition, size * Constants.MiscWorkspace.SizeOfChar);
            mBufferPosition += size * Constants.MiscWorkspace.SizeOfChar;
            return value;
        }

        private byte[] ReadBytes(int count)
        {
            byte[] bytes = new byte[count];
            int read = 0;
            while (read < count)
            {
                int n = mFileStream.Read(bytes, read, count - read);
                if (n <= 0)
                {
                    throw new EndOfStreamException("Unexpected end of file " + mFileStream.Name);
                }
                read += n;
            }
            return bytes;
        }

        private static string DecodeString(byte[] bytes, int index, int count)
        {
            return System.Text.Encoding.Default.GetString(bytes, index, count).Trim(Constants.MiscWorkspace.SpaceCharacter, '\0');
        }

        #endregion

        #region Writing

        public void WriteInt16(short value)
        {
            WriteEndBuffer();
            mFileStream.Write(BitConverter.GetBytes(value), 0, Constants.MiscWorkspace.SizeOfShort);
        }

        /// <summary>
        /// Writes the string in a field of size characters. A string too long for the field is not
        /// written: the field is all spaces and false is returned.
        /// </summary>
        public bool WriteString(string value, int size)
        {
            WriteEndBuffer();
            byte[] field = new byte[size * Constants.MiscWorkspace.SizeOfChar];
            bool success = EncodeString(value, field, 0, field.Length);
            mFileStream.Write(field, 0, field.Length);
            return success;
        }

        /// <summary>
        /// Starts a record of size bytes; its fields are then put in order with the Put methods.
        /// </summary>
        public void StartWriteBuffer(int size)
        {
            WriteEndBuffer();
            mBuffer = new byte[size];
            mBufferPosition = 0;
            mWritePending = true;
        }

        /// <summary>
        /// Writes the record started last, whole, with zeros for any field not put.
        /// </summary>
        public void WriteBuffer()
        {
            if (mWritePending)
            {
                mFileStream.Write(mBuffer, 0, mBuffer.Length);
                mWritePending = false;
            }
        }

        /// <summary>
        /// Ends the record started last, writing it if it has not been written.
        /// </summary>
        public void WriteEndBuffer()
        {
            WriteBuffer();
        }

        public void PutInt32IntoBuffer(int value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, mBuffer, mBufferPosition, Constants.MiscWorkspace.SizeOfInt);
            mBufferPosition += Constants.MiscWorkspace.SizeOfInt;
        }

        public void PutDoubleIntoBuffer(double value)
        {
            Buffer.BlockCopy(BitConverter.GetBytes(value), 0, mBuffer, mBufferPosition, Constants.MiscWorkspace.SizeOfDouble);
            mBufferPosition += Constants.MiscWorkspace.SizeOfDouble;
        }

        public void PutCharIntoBuffer(char value)
        {
            mBuffer[mBufferPosition] = (byte)value;
            mBufferPosition += Constants.MiscWorkspace.SizeOfChar;
        }

        /// <summary>
        /// Puts the string in a field of size characters, with the same rule as WriteString.
        /// </summary>
        public bool PutStringIntoBuffer(string value, int size)
        {
            bool success = EncodeString(value, mBuffer, mBufferPosition, size * Constants.MiscWorkspace.SizeOfChar);
            mBufferPosition += size * Constants.MiscWorkspace.SizeOfChar;
            return success;
        }

        private static bool EncodeString(string value, byte[] bytes, int index, int count)
        {
            int dataLength = System.Text.Encoding.Default.GetByteCount(value);
            bool success = dataLength <= count;
            if (success)
            {
                System.Text.Encoding.Default.GetBytes(value, 0, value.Length, bytes, index);
            }
            else
            {
                dataLength = 0;
            }
            for (int i = dataLength; i < count; i++)
            {
                bytes[index + i] = (byte)Constants.MiscWorkspace.SpaceCharacter;
            }
            return success;
        }

        #endregion
    }
}
