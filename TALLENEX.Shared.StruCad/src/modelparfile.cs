using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.IO;
using TALLENEX.Shared.Utility;
using TALLENEX.Shared.StruCad.ModelManagerContainers;

namespace TALLENEX.Shared.StruCad
{
    /// <summary>
    /// This class is an abstraction of a par file adding specific
    /// functions for GetParams/SetParams .
    /// </summary>
    public class ModelParFile
    {
        /// <summary>
        /// Set only when comments were stripped on load. Such a file cannot be written back,
        /// because the removed text would be lost.
        /// </summary>
        private bool mbActiveLinesOnly = false;

        private List<string> mLineListArray = new List<string>(); // Store line by line lists of file
        private string mFilename = String.Empty;

        /// <summary>
        /// Uses the stripped form and sets no filename, so ModifyParamValues always refuses this
        /// instance.
        /// </summary>
        public ModelParFile(IReadOnlyModelFile modelFile)
        {
            mbActiveLinesOnly = true;
            ConvertToActiveLines(modelFile.GetUncompressedData());
        }

        /// <summary>
        /// Create a ModelParFile from a filename.
        /// </summary>
        /// <param name="filename">Full path of file</param>
        /// <param name="bActiveLinesOnly">true: Will give lines with the comments stripped off</param>
        public ModelParFile(string filename, bool bActiveLinesOnly)
        {
            // Instantiate new file and read all text into byte array
            byte[] data = null;
            FileStream fs = null;
            // Any failure to open or read is logged, and a missing or locked file leaves the
            // line list empty and mFilename empty.
            try
            {
                // FileShare.ReadWrite lets the file be read while another process still has it
                // open for writing.
                fs = new FileStream(filename, FileMode.Open, FileAccess.Read, FileShare.ReadWrite);
                if (fs != null)
                {
                    data = new byte[fs.Length];
                    // A single Read call with a length cast to int. Files over int.MaxValue bytes
                    // are not supported here.
                    fs.Read(data, 0, (int)fs.Length);
                }
            }
            catch (Exception ex)
            {
                EventLog.LogError(this, "Unable to read par file " + filename + " with " + ex.Message);
            }
            finally
            {
                if (fs != null)
                {
                    fs.Close();
                    fs.Dispose();
                }
            }

            // If array was created, parse array into line lists.
            if (data != null)
            {
                if (bActiveLinesOnly)
                {
                    mbActiveLinesOnly = true;
                    ConvertToActiveLines(data);
                }
                else
                {
                    ConvertAllLines(data);
                }
                // Set only after a successful read, so an empty filename means that nothing can be
                // saved later.
                mFilename = filename;
            }
        }

        public Dictionary<string, string> Parameters
        {
            get
            {
                Dictionary<string, string> parameterList = new Dictionary<string, string>();
                foreach (string s in mLineListArray)
                {
                    // Lines with no '=' or with more than one '=' are skipped.
                    string[] equalTokens = s.Split('=');                // param1 = value * Semrmabtics * 0* 16 0 Semantics
                    if (equalTokens.Length == 2)
                    {
                        string[] starTokens = equalTokens[1].Split('*');   // The value as been found
                        // A value must be followed by at least one '*' unless the comments were
                        // stripped on load. For example, "p = 5 * 1 * x" gives p -> "5".
                        if (starTokens.Length > 1 || mbActiveLinesOnly)
                        {
                            string parameter = equalTokens[0].Trim();
                            string value = starTokens[0].Trim();            // First item in the star tokens is the value)
                            // Add throws on a repeated parameter name.
                            parameterList.Add(parameter, value);
                        }
                    }
                }
                return parameterList;
            }
        }

        public Dictionary<string, string> VisibleParameters
        {
            get
            {
                Dictionary<string, string> parameterList = new Dictionary<string, string>();
                foreach (string s in mLineListArray)
                {
                    string[] equalTokens = s.Split('=');                // param1 = value * Semrmabtics * 0* 16 0 Semantics
                    if (equalTokens.Length == 2)
                    {
                        string[] starTokens = equalTokens[1].Split('*');   // The value as been found
                        if (starTokens.Length > 1)
                        {
                            string parameter = equalTokens[0].Trim();
                            // The visibility flag is taken from the first three characters after
                            // the first '*'. For example, " 1 " -> "1". A field shorter than
                            // three characters is used whole.
                            string visible = (starTokens[1].Length >= 3 ? starTokens[1].Substring(0, 3) : starTokens[1]).Trim();
                            string value = starTokens[0].Trim();
                            if (visible == "1")
                            {
                                parameterList.Add(parameter, value);            // First item in the star tokens is the value)
                            }
                        }
                    }
                }
                return parameterList;
            }
        }

        private void ConvertToActiveLines(byte[] data)
        {
            // Convert entire file to text and split into separate lines
            string[] lines = Encoding.Default.GetString(data).Split('\n');
            foreach (string s in lines)
            {
                if (s.Length > 0)
                {
                    // Lines starting with '*' are whole-line comments and are dropped. On other
                    // lines, the text after the first '*' is removed.
                    if (s[0] != '*')                // Strip off comment lines
                    {
                        int commentStart = s.IndexOf('*');
                        string activeString = String.Empty;
                        if (commentStart > -1)
                        {
                            activeString = s.Substring(0, commentStart);
                        }
                        else
                        {
                            activeString = s;
                        }
                        activeString = activeString.Trim();
                        // Lines that trim down to nothing are still added.
                        mLineListArray.Add(activeString);
                    }
                }
            }
        }

        private void ConvertAllLines(byte[] data)
        {
            // Convert entire file to text and split into separate lines
            string[] lines = Encoding.Default.GetString(data).Split('\n');
            foreach (string s in lines)
            {
                // The '\n' removed by Split is put back, so writing the lines out rebuilds the
                // file. Any '\r' stays at the end of each line.
                if (s != string.Empty)
                    mLineListArray.Add(s + '\n');
            }
        }

        public List<string> GetParamValues(List<string> paramNameList)
        {
            List<string> values = new List<string>();
            // The result lines up with paramNameList by index. Names that are not found stay null.
            string[] initOut = new string[paramNameList.Count];
            values.AddRange(initOut);

            foreach (string s in mLineListArray)
            {
                string[] equalTokens = s.Split('=');                // param1 = value * Semrmabtics * 0* 16 0 Semantics
                if (equalTokens.Length == 2)
                {
                    string thisName = equalTokens[0].Trim();
                    int index = paramNameList.IndexOf(thisName);
                    if (index > -1)
                    {
                        // Unlike Parameters, the value here keeps everything after '=', including
                        // the '*' fields.
                        string value = equalTokens[1].Trim();            // Everything after the equals is the value
                        values[index] = value;
                    }
                }
            }
            return values;
        }

        /// <summary>
        /// Modify a list of values determined by key to list of values provided. Keys must appear in same order as value list.
        /// </summary>
        /// <param name="paramNameList"></param>
        /// <param name="paramValueList"></param>
        /// <returns></returns>
        public bool ModifyParamValues(List<string> paramNameList, List<string> paramValueList, ref object errorObject)
        {
            bool bSuccess = false;
            // Only a file loaded with all its lines keeps the comments and line endings needed to
            // write it back unchanged.
            if (false == mbActiveLinesOnly)
            {
                if (paramNameList.Count == paramValueList.Count)
                {
                    bSuccess = true;
                    // Counts every line, comments included, so that the indices point into
                    // mLineListArray.
                    int count = 0;
                    List<string> modifiedLines = new List<string>();            // Line to modify
                    List<int> lineIndices = new List<int>();                    // Line numbers
                    foreach (string s in mLineListArray)
                    {
                        if (s.Length > 0 && s[0] != '*')
                        {
                            string[] equalTokens = s.Split('=');                // param1 = value * Semrmabtics * 0* 16 0 Semantics
                            if (equalTokens.Length == 2)
                            {
                                string thisName = equalTokens[0].Trim();
                                int index = paramNameList.IndexOf(thisName);
                                if (index >= 0)
                                {
                                    int firstequals = s.IndexOf('=');
                                    // The search starts at '=', so a '*' placed before '=' is not
                                    // used as the end of the value.
                                    int firststar = s.IndexOf('*', firstequals);
                                    if (firststar > 0 && firstequals > 0)               // If star and equals not found then invalid line.
                                    {
                                        // Only the value between '=' and the first '*' is
                                        // replaced. For example, "p = 5 * 1" becomes "p = 7 * 1".
                                        string newstr = s.Remove(firstequals + 1, firststar - (firstequals + 1));     // |Remove text between equals and stars
                                        lineIndices.Add(count);                         // Add modified strings to another list then 
                                        modifiedLines.Add(newstr.Insert(firstequals + 1, " " + paramValueList[index] + " "));    // | ... "Insert" new text.
                                    }
                                    else
                                    {
                                        bSuccess = false;
                                        errorObject = "Unable to modify model.par file with cannot find equals and star on line\n" + s;
                                        EventLog.LogError(this, errorObject.ToString());
                                        // A single bad line stops the whole update, and no line is
                                        // changed in memory or on disk.
                                        break;
                                    }
                                }
                            }
                        }
                        count++;
                    }
                    // Lines are changed only after the scan has finished, so a failed scan leaves
                    // the list untouched.
                    if (bSuccess && mFilename != string.Empty)
                    {
                        int cnt = 0;
                        foreach (int index in lineIndices)
                        {
                            mLineListArray[index] = modifiedLines[cnt];                 // Insert modified lines back into original list
                            cnt++;
                        }
                        try
                        {
                            // Overwrites the whole file in the same default encoding that was used
                            // to read it.
                            using (StreamWriter sw = new StreamWriter(mFilename, false, Encoding.Default))
                            {
                                foreach (string line in mLineListArray)
                                {
                                    sw.Write(line);                                     // Write original list back to file.
                                }
                                sw.Flush();
                                sw.Close();
                            }
                        }
                        catch (Exception ex)
                        {
                            // The write failed after the lines had already been changed in memory,
                            // so the in-memory list no longer matches the file.
                            errorObject = "Unable to modify model.par file with " + ex.Message;
                            EventLog.LogError(this, errorObject.ToString());
                            bSuccess = false;
                        }
                    }
                    else if (bSuccess)
                    {
                        errorObject = "Unable to modify model.par file with file was not read";
                        EventLog.LogError(this, errorObject.ToString());
                        bSuccess = false;
                    }
                }
                else
                {
                    errorObject = "Unable to modify model.par file with new value count must match key count";
                    EventLog.LogError(this, errorObject.ToString());
                }
            }
            else
            {
                errorObject = "Unable to modify model.par file with file was loaded using filtered lines";
                EventLog.LogError(this, errorObject.ToString());
            }
            return bSuccess;
        }
    }
}
