/*
 * Builds the title page of a PDF report as one iTextSharp chapter and adds it to a Document
 * supplied by the caller. Generate(Document) reads ReportInputs, BatchInfo and DeviceInfo, lays
 * out a centred report title and company name, and then attaches optional sections: free
 * additional text, batch/test details as an unnumbered list, and data-logger details as a
 * three-column table. Nothing reaches the document until the whole chapter is assembled, so the
 * final Add is the only step that writes output. The parameterless Generate is not supported by
 * this format.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using iTextSharp.text;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Title-page variant whose batch rows are filtered on field keys and whose logger details are
    /// laid out as one table row per device.
    /// </summary>
    class TitleReport_PDF_Format_2 : TitleReport
    {

        /// <summary>
        /// Turns the fractional Margins entries into points: horizontal margins are scaled by page
        /// width and the top and bottom by page height, so an entry of 0.05 on a 595-point-wide
        /// page becomes 29.75 points.
        /// </summary>
        private void SetMargins(Document document)
        {
            float width = document.PageSize.Width;
            float height = document.PageSize.Height;

            document.SetMargins(width * Margins[ReportConstants.RIGHT_MARGIN_INDEX], width * Margins[ReportConstants.RIGHT_MARGIN_INDEX], height * Margins[ReportConstants.TOP_MARGIN_INDEX], height * Margins[ReportConstants.BOTTOM_MARGIN_INDEX]);
        }
        #region Generate

        internal override void Generate(Document document)
        {

            Paragraph titlePara1 = new Paragraph(ReportInputs.ReportTitle, ReportConstants.REPORT_TITLE_FONT);
            titlePara1.SetAlignment("CENTER");
            // The Chapter constructor needs a number, but setting NumberDepth to 0 keeps
            // iTextSharp from printing a "1." prefix before the title.
            Chapter chapter = new Chapter(titlePara1, 1);
            chapter.NumberDepth = 0;

            Paragraph titlePara2 = new Paragraph(ReportInputs.CompanyName, ReportConstants.REPORT_SUB_TITLE_FONT);
            titlePara2.SetAlignment("CENTER");
            chapter.Add(titlePara2);

            // Two spaces give the paragraph some text, so it works as a one-line vertical spacer;
            // the same object is added again wherever later sections need a gap.
            Paragraph blankRow = new Paragraph("  ");
            chapter.Add(blankRow);
            // Only a non-empty AdditionalInformation gets its own section, and depth 0 hides its
            // section number. The spacer is recreated here, and later sections reuse the new
            // instance.
            if (ReportInputs.AdditionalInformation != "")
            {
                Paragraph titlePara3 = new Paragraph(ReportInputs.AdditionalInformation, ReportConstants.TITLE_PAGE_TEXT_FONT);
                Section section = chapter.AddSection(titlePara3, 0);
                blankRow = new Paragraph("  ");
                section.Add(blankRow);
            }
            // The batch start and stop values are treated as tick counts by the DateTime(long)
            // constructor. Formatting with the invariant culture keeps the digits and month names
            // the same on every machine.
            DateTime st = new DateTime(BatchInfo.BatchStartTime);
            DateTime et = new DateTime(BatchInfo.BatchStopTime);
            string start_time = st.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            string stop_time = et.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

            if (ReportInputs.IsBatchInfoInReport)
            {
                Paragraph titlePara4 = new Paragraph("Batch/Test Details :", ReportConstants.TITLE_PAGE_TOPIC_FONT);
                Section section = chapter.AddSection(titlePara4, 0);
                // An unnumbered list with a 10-point symbol indent. Rows are collected first, and
                // the list is added to the section only after the last row is built.
                List list = new List(false, 10);
                section.Add(blankRow);

                // Each of the six custom fields becomes a "KEY : value" row with the key
                // upper-cased. The paragraph is built either way, but the row is listed only when
                // the key is non-empty, so a field with a value and no name is dropped.
                Paragraph fn1 = new Paragraph();
                fn1.Add(new Chunk(BatchInfo.Field1.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn1.Add(new Chunk(BatchInfo.Field1.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field1.Key.Length > 0)
                    list.Add(new ListItem(fn1));

                Paragraph fn2 = new Paragraph();
                fn2.Add(new Chunk(BatchInfo.Field2.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn2.Add(new Chunk(BatchInfo.Field2.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field2.Key.Length > 0)
                    list.Add(new ListItem(fn2));

                Paragraph fn3 = new Paragraph();
                fn3.Add(new Chunk(BatchInfo.Field3.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn3.Add(new Chunk(BatchInfo.Field3.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field3.Key.Length > 0)
                    list.Add(new ListItem(fn3));

                Paragraph fn4 = new Paragraph();
                fn4.Add(new Chunk(BatchInfo.Field4.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn4.Add(new Chunk(BatchInfo.Field4.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field4.Key.Length > 0)
                    list.Add(new ListItem(fn4));

                Paragraph fn5 = new Paragraph();
                fn5.Add(new Chunk(BatchInfo.Field5.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn5.Add(new Chunk(BatchInfo.Field5.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field5.Key.Length > 0)
                    list.Add(new ListItem(fn5));

                Paragraph fn6 = new Paragraph();
                fn6.Add(new Chunk(BatchInfo.Field6.Key.ToUpper() + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                fn6.Add(new Chunk(BatchInfo.Field6.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
                if (BatchInfo.Field6.Key.Length > 0)
                    list.Add(new ListItem(fn6));

                // Start and stop times are always listed, even when every custom field was
                // skipped.
                Paragraph st1 = new Paragraph();
                st1.Add(new Chunk("START DATE AND TIME : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                st1.Add(new Chunk(start_time, ReportConstants.TITLE_PAGE_TEXT_FONT));
                list.Add(new ListItem(st1));

                Paragraph en1 = new Paragraph();
                en1.Add(new Chunk("STOP DATE AND TIME : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                en1.Add(new Chunk(stop_time, ReportConstants.TITLE_PAGE_TEXT_FONT));
                list.Add(new ListItem(en1));

                Paragraph si1 = new Paragraph();
                si1.Add(new Chunk("INTERVAL (HH:MM:SS) : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
                // Whole days count in the hours: 90061 seconds (1 day, 1 hour, 1 minute, 1 second)
                // prints as 25:01:01, and 3725 prints as 01:02:05.
                String interval = String.Format("{0,0:00}:{1,0:00}:{2,0:00}", (int)TimeSpan.FromSeconds(BatchInfo.StoreInterval).TotalHours, TimeSpan.FromSeconds(BatchInfo.StoreInterval).Minutes, TimeSpan.FromSeconds(BatchInfo.StoreInterval).Seconds);
                si1.Add(new Chunk(interval, ReportConstants.TITLE_PAGE_TEXT_FONT));

                list.Add(new ListItem(si1));

                section.Add(list);

                // Adding blank row to provide spacing
                section.Add(blankRow);
                section.Add(blankRow);
            }

            if (ReportInputs.IsDeviceInfoInReport)
            {
                Paragraph titlePara5 = new Paragraph("Data Logger Details :", ReportConstants.TITLE_PAGE_TOPIC_FONT);
                Section section = chapter.AddSection(titlePara5, 0);
                List list = new List(false, 10);
                section.Add(blankRow);
                int rows = DeviceInfo.Count + 1; // Additional Row is to show Table headings
                int columns = 3;
                // The table has three columns, so each group of three cells created below fills
                // exactly one row. Cells must therefore be created in the same order as
                // headingNames; the table is centred at 60% width with 3 points of space above.
                PdfPTable DataLoggerTable = new PdfPTable(columns);
                DataLoggerTable.WidthPercentage = 60;
                DataLoggerTable.HorizontalAlignment = Element.ALIGN_CENTER;
                DataLoggerTable.SpacingBefore = 3.0f;
                string[] headingNames = { "Sr.No.", "Serial Number", "ID Name" };
                // The heading row is created before any data cells, so it sits above them in the
                // table.
                ReportFormat.createTableHeaders(DataLoggerTable, headingNames);

                int srNo = 1;
                // srNo++ turns the current value into text before incrementing, so three devices
                // are numbered "1", "2", "3". An empty DeviceInfo leaves the table with only its
                // heading row.
                foreach (DeviceInfo device_info in DeviceInfo)
                {
                    // Sr.No
                    ReportFormat.createCell(DataLoggerTable, srNo++ + "", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_CENTER, 1, Element.ALIGN_MIDDLE, 10f, 3f);

                    // Serial Number
                    ReportFormat.createCell(DataLoggerTable, device_info.SerialNumber, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_CENTER, 1, Element.ALIGN_MIDDLE, 10f, 3f);

                    // Device Name
                    ReportFormat.createCell(DataLoggerTable, device_info.DeviceName, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_CENTER, 1, Element.ALIGN_MIDDLE, 10f, 3f);
                }
                section.Add(DataLoggerTable);
            }
            // The chapter is added only after every optional section has been attached, so the
            // whole title page goes into the document in one Add.
            document.Add(chapter);
        }

        /// <summary>
        /// This format renders only into an iTextSharp Document; the string-returning overload
        /// always throws NotSupportedException.
        /// </summary>
        internal override string Generate()
        {
            throw new NotSupportedException();
        }
        #endregion


    }
}
