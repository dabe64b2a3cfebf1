/*
 * Checks two comparers. MarkSorter orders mark strings through List.Sort. GridColumnSorter
 * compares grid cells directly, including how it places empty cells and what it does with
 * arguments that are not cells.
 */
using System;
using System.Collections.Generic;
using System.Data;
using Infragistics.Win.UltraWinGrid;
using TALLENEX.Shared.Controls;
using Xunit;

namespace TALLENEX.Tests.Controls
{
    public class SorterTests
    {
        [Fact]
        public void MarkSorterOrdersByPrefixThenSuffixThenNumber()
        {
            List<string> marks = new List<string> { "B1", "A10", "A2B", "A2", "", "a1" };
            marks.Sort(new MarkSorter());
            // In the expected order, the empty mark comes first and only B1 lies outside prefix A,
            // with a1 counted in it. The empty suffixes of a1, A2 and A10 come before the B of
            // A2B. Among those three, the numbers 1, 2 and 10 order by value, so A10 follows A2
            // rather than coming before it as plain text would.
            Assert.Equal(new[] { "", "a1", "A2", "A10", "A2B", "B1" }, marks);
        }

        [Fact]
        public void GridColumnSorterPlacesEmptyCellsByDirection()
        {
            DataTable table = new DataTable();
            table.Columns.Add("Weight", typeof(double));
            table.Rows.Add(5.0);
            table.Rows.Add(DBNull.Value);
            table.Rows.Add(2.0);
            using (UltraGrid grid = new UltraGrid())
            {
                grid.DataSource = table;
                UltraGridCell five = grid.Rows[0].Cells["Weight"];
                UltraGridCell empty = grid.Rows[1].Cells["Weight"];
                UltraGridCell two = grid.Rows[2].Cells["Weight"];

                // Ascending puts the empty cell after 2.0 and descending puts it before. The same
                // cell on both sides gives 0, and plain doubles instead of cells make Compare
                // throw ArgumentException.
                GridColumnSorter sorter = new GridColumnSorter();
                sorter.Ascending = true;
                Assert.True(sorter.Compare(two, five) < 0);
                Assert.True(sorter.Compare(empty, two) > 0);
                sorter.Ascending = false;
                Assert.True(sorter.Compare(empty, two) < 0);
                Assert.Equal(0, sorter.Compare(five, five));
                Assert.Throws<ArgumentException>(() => sorter.Compare(5.0, 2.0));
            }
        }
    }
}
