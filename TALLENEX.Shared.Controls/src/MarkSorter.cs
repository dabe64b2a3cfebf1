using System;
using System.Collections.Generic;
using System.Text.RegularExpressions;
using System.Collections;

namespace TALLENEX.Shared.Controls
{
    /// <summary>
    /// Used for sorting grid based on mark.
    /// </summary>
    public class MarkSorter : GridColumnSorter, IComparer<string>
    {
        // Captures the leading non-digits, the digits and the trailing non-digits of a mark.
        Regex mRegex = new Regex(@"^([^\d]*)(\d*)([^\d]*)$");

        public MarkSorter()
        { }

        /// <summary>
        /// Extracts prefix, suffix and number from mark.
        /// </summary>
        /// <param name="mark">Mark.</param>
        private void DecomposeMark(string mark, out string prefix, out string suffix, out int number)
        {
            // Null and empty marks get a null prefix, which string.Compare orders before any
            // string, so they sort first.
            if (!String.IsNullOrEmpty(mark))
            {
                Match m = mRegex.Match(mark);
                if (m.Success)
                {
                    prefix = m.Groups[1].Value;
                    // An empty digit run, or one too long for an int, leaves number at 0; leading
                    // zeros are dropped, so "A01" and "A1" compare equal.
                    int.TryParse(m.Groups[2].Value, out number);
                    suffix = m.Groups[3].Value;
                }
                else
                {
                    // A mark with two digit runs, such as "A1B2", does not match, so it is
                    // compared as a whole prefix with number 0.
                    prefix = mark;
                    suffix = string.Empty;
                    number = 0;
                }
            }
            else
            {
                prefix = null;
                suffix = string.Empty;
                number = 0;
            }
        }

        /// <summary>
        /// Compares based on mark.
        /// </summary>
        protected override int CompareCellValues(object valueX, object valueY)
        {
            return Compare(valueX.ToString(), valueY.ToString());
        }

        #region IComparer<string> Members

        /// <summary>
        /// Compares based on mark.
        /// </summary>
        public int Compare(string x, string y)
        {
            string xPrefix, xSuffix; int xNum;
            DecomposeMark(x, out xPrefix, out xSuffix, out xNum);

            string yPrefix, ySuffix; int yNum;
            DecomposeMark(y, out yPrefix, out ySuffix, out yNum);

            // The suffix is compared before the number, so "A10" comes before "A2B", while "A2"
            // comes before "A10".
            int result = string.Compare(xPrefix, yPrefix, true);
            if (result == 0)
            {
                //Prefixes are the same.
                result = string.Compare(xSuffix, ySuffix, true);

                if (result == 0)
                {
                    //Suffixes are the same also.
                    result = xNum.CompareTo(yNum);
                }
            }
            return result;
        }

        #endregion
    }
}
