/*
 * Sort comparers for grid cells, each expecting UltraGridCell arguments. GridColumnSorter compares
 * values through IComparable, places empty values by its Ascending flag and lets derived classes
 * override the value comparison; GridColumnSorterNumericString zero-pads text so embedded numbers
 * order by size; the two length comparers compare millimetres, one from Length values and one by
 * parsing cell text with the grid's settings.
 */
#define DEBUG

using System;
using System.Collections;
using System.Diagnostics;

using Infragistics.Win.UltraWinGrid;

namespace TALLENEX.Shared.Controls
{
    public class GridColumnSorter : IComparer
    {
        #region Fields

        /// <summary>
        /// Used only to place null and DBNull values; the result of CompareCellValues is returned
        /// as is, whatever this flag says.
        /// </summary>
        private bool mAscending = false;

        #endregion

        #region Properties

        public bool Ascending { get { return mAscending; } set { mAscending = value; } }

        #endregion
        #region IComparer Members

        /// <summary>
        /// The base implementation sorts based on IComparable.
        /// Derived classes can override to provide sorting for specific value types.
        /// </summary>
        protected virtual int CompareCellValues(object valueX, object valueY)
        {
            // Only the left value's IComparable is used; if it has none, the pair counts as equal
            // and 0 is returned.
            IComparable comparer = valueX as IComparable;
            if (comparer != null)
                return comparer.CompareTo(valueY);
            return 0;
        }

        public int Compare(object x, object y)
        {
            UltraGridCell cellX = x as UltraGridCell;
            UltraGridCell cellY = y as UltraGridCell;

            // we are always passed cells. If we are passed something else, that's a coding bug.
            if (cellX != null && cellY != null)
            {
                object cellXValue = cellX.Value;
                object cellYValue = cellY.Value;

                // if the values are the same, it doesn't matter if we are ascending
                // or descending - we return 0.
                if (cellXValue != null)
                {
                    if (cellXValue.Equals(cellYValue))
                        return 0;
                }
                else if (cellYValue != null)
                {
                    if (cellYValue.Equals(cellXValue))
                        return 0;
                }
                else
                {
                    // they are both null
                    return 0;
                }

                // An empty value goes last when Ascending is true and first when false, e.g. with
                // Ascending true, (DBNull, 5) returns 1 and (5, null) returns -1.
                if ((cellXValue is System.DBNull) || (cellXValue == null))
                    return (this.mAscending ? 1 : -1);
                if ((cellYValue is System.DBNull) || (cellYValue == null))
                    return (this.mAscending ? -1 : 1);

                // Both values are non-empty and unequal here.
                return CompareCellValues(cellXValue, cellYValue);
            }

            throw new ArgumentException("Arguments x and y must be instances of UltraGridCell");
        }
        #endregion
    }

    /// <summary>
    /// Orders string cells so that numbers inside them sort by size, by padding each string with
    /// zeros before a culture-sensitive String.Compare. DBNull sorts before any string, and a null
    /// string before any other string.
    /// </summary>
    public class GridColumnSorterNumericString : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            //Check nulls
            if (cellX.Value == System.DBNull.Value && (cellY == null || cellY.Value == System.DBNull.Value))
                return 0;
            else if (cellX.Value == System.DBNull.Value)
                return -1;
            else if (cellY.Value == System.DBNull.Value)
                return 1;

            // Direct casts, so any value other than DBNull must be a string or null.
            string sX = (string)cellX.Value;
            string sY = (string)cellY.Value;

            //Check nulls again
            if (sX == null && sY == null)
                return 0;
            else if (sX != null && sY == null)
                return 1;
            else if (sX == null && sY != null)
                return -1;

            //Pad with zeros - if there is any numeric data
            sX = PadMark(sX);
            sY = PadMark(sY);

            //Compare using String.Compare
            return String.Compare(sX, sY);
        }

        #endregion

        #region Private Methods

        /// <summary>
        /// Inserts zeros before the first digit so the last digit lands at index 99, e.g. "A12"
        /// gets 97 zeros at index 1 and "A9" gets 98, so "A9" compares before "A12". Text with no
        /// digit is padded right with zeros to 100 characters, and text of 100 or more characters
        /// is left unchanged.
        /// </summary>
        private string PadMark(string mark)
        {
            string s = mark;
            if (mark.Length < 100)
            {
                int i = mark.IndexOfAny(new char[] {'0','1','2', '3', '4', '5', '6', '7', '8', '9'});
                int j = mark.LastIndexOfAny(new char[] {'0', '1', '2', '3', '4', '5', '6', '7', '8', '9'});
                if (i < 0)
                    s = mark.PadRight(100, '0');
                else
                {
                    s = mark.Insert(i, new string('0', 100 - j - 1));
                }
            }
            return s;
        }

        #endregion
    }

    /// <summary>
    /// Compares Length cells by millimetres with DBNull first; for any other column type, compares
    /// the ToString text of both values.
    /// </summary>
    public class GridColumnSorterLength : IComparer
    {

        #region IComparer Members

        public int Compare(object x, object y)
        {
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            // The data type of cellX's column decides the branch for both cells.
            if (cellX.Column.DataType == typeof(Utility.Length))
            {
                //Check nulls
                if (cellX.Value == System.DBNull.Value && (cellY == null || cellY.Value == System.DBNull.Value))
                    return 0;
                else if (cellX.Value == System.DBNull.Value)
                    return -1;
                else if (cellY.Value == System.DBNull.Value)
                    return 1;

                //These are Length values
                if (((Utility.Length)cellX.Value).Millimeters > ((Utility.Length)cellY.Value).Millimeters)
                    return 1;
                else if (((Utility.Length)cellX.Value).Millimeters < ((Utility.Length)cellY.Value).Millimeters)
                    return -1;
                else
                    return 0;
            }
            else //Do a string comparison
            {
                string sX = cellX.Value.ToString();
                string sY = cellY.Value.ToString();

                return String.Compare(sX, sY);
            }
        }

        #endregion
    }

    /// <summary>
    /// Parses each cell's text as a length and compares millimetres; text that does not parse
    /// counts as 0 mm and sorts with zero lengths. DBNull sorts first.
    /// </summary>
    public class GridColumnSorterLengthString : IComparer
    {
        #region IComparer Members

        public int Compare(object x, object y)
        {
            UltraGridCell cellX = (UltraGridCell)x;
            UltraGridCell cellY = (UltraGridCell)y;

            //Check nulls
            if (cellX.Value == System.DBNull.Value && (cellY == null || cellY.Value == System.DBNull.Value))
                return 0;
            else if (cellX.Value == System.DBNull.Value)
                return -1;
            else if (cellY.Value == System.DBNull.Value)
                return 1;

            double sX = 0;
            double sY = 0;

            string sX1 = cellX.Value.ToString();
            string sY1 = cellY.Value.ToString();

            //This a proper and fast length, get it as double
            Utility.Length lengthX;
            Utility.Length lengthY;

            // The grid must be an ACUltraGrid; cellX's grid supplies the parse settings for both
            // texts.
            if (Utility.Length.TryParse(sX1, (ACUltraGrid)cellX.Column.Layout.Grid, out lengthX))
                sX = lengthX.Millimeters;
            if (Utility.Length.TryParse(sY1, (ACUltraGrid)cellX.Column.Layout.Grid, out lengthY))
                sY = lengthY.Millimeters;
            
            // Traces each comparison as the text and its millimetres; compiled in because DEBUG is
            // defined at the top of this file.
            Debug.WriteLine(sX1 + "|" + sX.ToString() + "|" + sY1 + "|" + sY.ToString());
            if (sX > sY)
                return 1;
            else if (sX < sY)
                return -1;
            else
                return 0;
        }

        #endregion
    }
}
