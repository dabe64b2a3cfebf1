// Stand-in for the commercial Windows Forms UI suite (namespace Infragistics.Win.UltraWinGrid.ExcelExport): exports
// the visible rows of a grid to a workbook file. The stand-in writes the XML spreadsheet format that Excel opens:
// one worksheet, a caption row for each band's columns, then the rows as they are shown.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Xml;

namespace Infragistics.Win.UltraWinGrid.ExcelExport
{
    public class UltraGridExcelExporter : Component
    {
        public UltraGridExcelExporter(IContainer container)
        {
            if (container != null) container.Add(this);
        }

        public void Export(UltraGrid grid, string fileName)
        {
            XmlWriterSettings settings = new XmlWriterSettings();
            settings.Indent = true;
            const string ss = "urn:schemas-microsoft-com:office:spreadsheet";
            using (XmlWriter w = XmlWriter.Create(fileName, settings))
            {
                w.WriteProcessingInstruction("mso-application", "progid=\"Excel.Sheet\"");
                w.WriteStartElement("Workbook", ss);
                w.WriteAttributeString("xmlns", "ss", null, ss);
                w.WriteStartElement("Worksheet", ss);
                w.WriteAttributeString("Name", ss, "Sheet1");
                w.WriteStartElement("Table", ss);
                UltraGridBand headerBand = null;
                foreach (UltraGridRow row in grid.VisibleRows())
                {
                    List<UltraGridColumn> columns = row.Band.VisibleColumns;
                    if (row.Band != headerBand)
                    {
                        WriteRow(w, ss, row.Band.Depth, columns.ConvertAll(c => (object)c.Header.Caption));
                        headerBand = row.Band;
                    }
                    WriteRow(w, ss, row.Band.Depth, columns.ConvertAll(c => CellValue(row.Cells[c])));
                }
                w.WriteEndElement();
                w.WriteEndElement();
                w.WriteEndElement();
            }
        }

        /// <summary>Numbers stay numbers unless a data filter or value list turns them into text.</summary>
        private static object CellValue(UltraGridCell cell)
        {
            object value = cell.Value;
            string text = cell.Text;
            double d;
            if (GridBinding.TryGetDouble(value, out d) && Convert.ToString(value, CultureInfo.CurrentCulture) == text) return d;
            return text;
        }

        private static void WriteRow(XmlWriter w, string ss, int indent, List<object> values)
        {
            w.WriteStartElement("Row", ss);
            bool first = true;
            foreach (object value in values)
            {
                w.WriteStartElement("Cell", ss);
                if (first && indent > 0) w.WriteAttributeString("Index", ss, (indent + 1).ToString(CultureInfo.InvariantCulture));
                first = false;
                w.WriteStartElement("Data", ss);
                w.WriteAttributeString("Type", ss, value is double ? "Number" : "String");
                w.WriteString(value is double ? ((double)value).ToString("R", CultureInfo.InvariantCulture) : Convert.ToString(value, CultureInfo.CurrentCulture));
                w.WriteEndElement();
                w.WriteEndElement();
            }
            w.WriteEndElement();
        }
    }
}
