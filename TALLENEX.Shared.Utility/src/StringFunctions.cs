using System;
using System.Collections;
using System.Text;
using System.Reflection;

namespace TALLENEX.Shared.Utility
{
    public class StringFunctions
    {
        public StringFunctions()
        {
        }

        /// <summary>
        /// Convert an array of strings to a string where each element in the array is on its own line.
        /// </summary>
        /// <param name="array">String array to convert to a new line separated string</param>
        /// <returns>New line seperated string</returns>
        public static string ConvertStringArrayToString(string[] array)
        {
            StringBuilder builder = new StringBuilder();
            foreach (string value in array)
            {
                builder.Append(value);
                builder.Append("\r\n");
            }
            return builder.ToString();
        }

        /// <summary>
        /// Convert from multi-byte ANSI to unicode.
        /// </summary>
        /// <param name="input">ANSI encoded string to convert</param>
        /// <returns>Converted unicode output string</returns>        
        public static string ConvertFromAnsiToUnicode(string input)
        {
            // convert from the string to ANSI bytes
            byte[] utf8Bytes = System.Text.Encoding.Default.GetBytes(input);

            // convert from ANSI to Unicode
            byte[] unicodeBytes = System.Text.Encoding.Convert(System.Text.Encoding.Default, System.Text.Encoding.Unicode, utf8Bytes);
            char[] unicodeChars = new char[System.Text.Encoding.Unicode.GetCharCount(unicodeBytes, 0, unicodeBytes.Length)];
            System.Text.Encoding.Unicode.GetChars(unicodeBytes, 0, unicodeBytes.Length, unicodeChars, 0);
            string output = new string(unicodeChars);
            return output;
        }

        /// <summary>
        /// Convert from Unicode to multi-byte ANSI.
        /// </summary>
        /// <param name="input">Unicode string to convert</param>
        /// <returns>Converted ANSI string</returns>        
        public static string ConvertFromUnicodeToAnsi(string input)
        {
            byte[] unicodeBytes = System.Text.Encoding.Unicode.GetBytes(input);
            byte[] ansiBytes = System.Text.Encoding.Convert(System.Text.Encoding.Unicode, System.Text.Encoding.Default, unicodeBytes);
            char[] ansiChars = new char[System.Text.Encoding.Default.GetCharCount(ansiBytes, 0, ansiBytes.Length)];
            System.Text.Encoding.Default.GetChars(ansiBytes, 0, ansiBytes.Length, ansiChars, 0);
            string output = new string(ansiChars);
            return output;
        }

        /// <summary>
        /// Derives the business object name from the fully-qualified object name.   
        /// </summary>
        /// <param name="businessObjectType">Fully-qualified object name</param>
        /// <returns>Business object name devoid of the assembly and package info</returns>
        public static string GetBusinessObjectName(string businessObjectType)
        {
            int dotPosition = -1;
            string retValue = businessObjectType; // in case the typeName doesn't have the '.'

            dotPosition = businessObjectType.LastIndexOf(".");
            if (dotPosition != -1)
                retValue = businessObjectType.Substring(dotPosition + 1, businessObjectType.Length - (dotPosition + 1));
            return retValue;
        }


        /// <summary>
        /// Insert spaces for every capital letter in the string.
        /// Typical use is to change a variable name to something more
        /// friendly for displaying to the user.
        /// </summary>
        public static string InsertSpacesByUpper(string pIn)
        {
            string retStr = "";

            foreach (char c in pIn)
            {
                if (Char.IsUpper(c))
                {
                    retStr = retStr + (String.IsNullOrEmpty(retStr) ? "" : " ") + c.ToString();
                }
                else
                {
                    retStr = retStr + c.ToString();                   // build our string for return
                }
            }

            return retStr;
        }

        /// <summary>
        /// Returns a string array of the names of all the public fields of a particular type.
        /// </summary>
        public static string[] GetStringArray(Type type)
        {
            FieldInfo[] fields = type.GetFields();
            ArrayList array = new ArrayList();

            foreach (FieldInfo field in fields)
            {
                array.Add(field.Name);
            }
            return (string[])array.ToArray(typeof(string));
        }



        /// <summary>
        /// A width of 0 falls back to 50. Wrapping happens only at a space once the count reaches
        /// the width, and that space becomes the line break; words longer than the width are never
        /// split. Any exception returns the input unchanged.
        /// </summary>
        public static string TextWrap(string pStrIn, int lengthOfLine)
        {
            string retStr = "";

            try
            {
                int lineLength = 0;
                string accumStr = "";

                if (lengthOfLine == 0)
                    lengthOfLine = 50;

                foreach (char c in pStrIn)
                {
                    lineLength++;
                    if (lineLength >= lengthOfLine && c == ' ')
                    {
                        accumStr = accumStr + Environment.NewLine;
                        lineLength = 0;
                    }
                    else
                    {
                        accumStr = accumStr + c.ToString();                   // build our string for return
                    }
                }

                retStr = accumStr;
            }
            catch (Exception)
            {
                retStr = pStrIn;
            }

            return retStr;
        }
    }
}
