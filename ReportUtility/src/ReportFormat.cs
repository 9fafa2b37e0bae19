using iTextSharp.text;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Builds the cells of the report tables. One instance serves the report library and LMView's
    /// summary PDF; every method adds its cells to the table in row order, so a row is complete
    /// only when its cells fill the table's column count.
    /// </summary>
    public class ReportFormat
    {
        /// <summary>
        /// One header cell per caption: bold table-header font on the header background, centred.
        /// Set HeaderRows to 1 on the table first to repeat the row on every page it spans.
        /// </summary>
        public void createTableHeaders(PdfPTable table, string[] headers)
        {
            foreach (string header in headers)
                createCell(table, header, false, ReportConstants.DATA_TABLE_HEADER_FONT, ReportConstants.HEADER_CELL_BACKGROUND, Element.ALIGN_CENTER, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
        }

        /// <summary>
        /// A data cell with the cell's default padding of 2 points. A null background leaves the
        /// cell unshaded.
        /// </summary>
        public void createCell(PdfPTable table, string text, bool noWrap, Font font, Color background, int horizontalAlignment, int colspan, int verticalAlignment, float leading)
        {
            createCell(table, text, noWrap, font, background, horizontalAlignment, colspan, verticalAlignment, leading, 2f);
        }

        /// <summary>
        /// A data cell: leading is the fixed line height in points, padding applies to all four
        /// sides. With noWrap the text stays on one line even past the cell's width.
        /// </summary>
        public void createCell(PdfPTable table, string text, bool noWrap, Font font, Color background, int horizontalAlignment, int colspan, int verticalAlignment, float leading, float padding)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, font));
            cell.NoWrap = noWrap;
            cell.BackgroundColor = background;
            cell.HorizontalAlignment = horizontalAlignment;
            cell.VerticalAlignment = verticalAlignment;
            cell.Colspan = colspan;
            cell.SetLeading(leading, 0);
            cell.Padding = padding;
            table.AddCell(cell);
        }

        /// <summary>
        /// A cell of fixed height. border is a Rectangle border value (15 = BOX, 0 = none), and a
        /// colspan of 0 counts as 1. Header cells are centred; other cells are left-aligned.
        /// Both are vertically centred.
        /// </summary>
        public void createPdfPCell(PdfPTable table, string text, bool isHeader, Font font, Color background, float fixedHeight, int border, int colspan)
        {
            PdfPCell cell = new PdfPCell(new Phrase(text, font));
            cell.BackgroundColor = background;
            cell.FixedHeight = fixedHeight;
            cell.Border = border;
            cell.Colspan = colspan > 0 ? colspan : 1;
            cell.HorizontalAlignment = isHeader ? Element.ALIGN_CENTER : Element.ALIGN_LEFT;
            cell.VerticalAlignment = Element.ALIGN_MIDDLE;
            table.AddCell(cell);
        }
    }
}
