/*
 * Renders the batch readings as PDF tables of times and channel values, splitting wide data into
 * groups of channels that each get their own table. Generate walks the groups. For each one it
 * calls SetMargins to pick the orientation, the rows per page and either a new page or a
 * combined-report title, then builds a header row from ChannelDataTable and writes one row per
 * BatchDataTable reading with date separators and alarm fonts. Column 0 of BatchDataTable is the
 * timestamp, and its column k matches column k-1 of ChannelDataTable and AlarmDataTable.
 * SetMargins also writes the shared ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE, which the grouping
 * arithmetic reads.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Data;
using System.Globalization;

namespace com.dalrodor.reportutil
{
    class DataReport_PDF_Format_2 : DataReport
    {
        /// <summary>
        /// Row budget per page for fixed-header output; SetMargins replaces the starting value with
        /// 43 for landscape or 66 for portrait before Generate reads it.
        /// </summary>
        int maxRecordPerPage = ReportConstants.MAX_RECORDS_PER_PAGE;
        iTextSharp.text.Chapter dataChapter = null;
        iTextSharp.text.Section dataSection = null;


        internal override void Generate(iTextSharp.text.Document document)
        {

            int remainder;
            // Number of channel groups is the channel count (all columns but the timestamp)
            // divided by the per-page limit, rounded up. With 46 columns and a limit of 20,
            // DivRem(45, 20) gives 2 remainder 5, so totalPage becomes 3. A table with only a
            // timestamp column gives 0 and nothing is written. The limit is read here before the
            // first SetMargins call assigns it.
            int totalPage = Math.DivRem((BatchDataTable.Columns.Count - 1), ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE, out remainder);

            if (remainder > 0)
                totalPage++;
            // 1-based index of the first BatchDataTable channel column in the current group.
            int count = 1;

            for (int j = 0; j < totalPage; j++)
            {
                // maximum channels exceed, create new page
                SetMargins(document);

                iTextSharp.text.Chapter chapter = new iTextSharp.text.Chapter("", 1);
                chapter.NumberDepth = 0;
                iTextSharp.text.Section intoduction = chapter.AddSection("", 0);

                int channelCount = BatchDataTable.Columns.Count;

                // Once the channels fill at least one group, every group but the last gets the
                // full limit and the last gets the rest: in the 45-channel example, groups one and
                // two get 20 and the last gets 45 - 2*20 = 5.
                if (((BatchDataTable.Columns.Count - 1) / ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE) > 0)
                {
                    if ((j + 1) == totalPage) // last page
                        channelCount = (BatchDataTable.Columns.Count - 1) - (j * ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE);
                    else
                        channelCount = ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;
                }
                else
                {
                    // Drop the timestamp column so that channelCount holds only the channels, as in
                    // the branch above.
                    channelCount = channelCount - 1;
                }

                PdfPTable table = new PdfPTable(channelCount + 1);

                table.WidthPercentage = 98;
                table.HorizontalAlignment = Element.ALIGN_CENTER;
                table.SpacingBefore = 3f;
                // The first row is the header row, which iText repeats when the table runs onto
                // another page and which DeleteBodyRows keeps.
                table.HeaderRows = 1;


                String[] locationLine = new String[channelCount + 1];
                locationLine[0] = "\n Time \n";
                int location = 1;

                // Each channel heading stacks device, name, tag and unit on separate lines.
                // ChannelDataTable has no timestamp column, hence r - 1: for the second group in
                // the example, r runs 21..40 and reads columns 20..39.
                for (int r = count; r < channelCount + count; r++)
                {
                    locationLine[location++] = ChannelDataTable.Rows[ReportConstants.CHANNELDATATABLE_DEVICE_INDEX][r - 1].ToString() + " \n "
                        + ChannelDataTable.Rows[ReportConstants.CHANNELDATATABLE_CHANNELNAME_INDEX][r - 1].ToString() + " \n "
                        + ChannelDataTable.Rows[ReportConstants.CHANNELDATATABLE_CHANNELTAG_INDEX][r - 1].ToString() + " \n "
                        + ChannelDataTable.Rows[ReportConstants.CHANNELDATATABLE_CHANNELUNIT_INDEX][r - 1].ToString();
                }

                ReportFormat.createTableHeaders(table, locationLine);       

                DateTime date = DateTime.Now;
                // Set to MinValue so the first reading always gets a date separator row.
                DateTime day = DateTime.MinValue;

                // Counts down from the page budget, while raw counts the readings written since
                // the last break.
                int maxCounter = maxRecordPerPage;
                int raw = 0;

                    for (int i = 0; i < BatchDataTable.Rows.Count; i++)
                    {
                        raw++;
                        // ParseExact throws a FormatException when a timestamp does not match
                        // DATE_TIME_FORMAT, which ends the whole report.
                        date = DateTime.ParseExact(BatchDataTable.Rows[i][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

                        // FONT COLORS AND BACKGROUND
                        string val = null;

                        // A new separator is added whenever the date differs from the previous
                        // reading's date.
                        if (date.Date != day)
                        {
                            val = date.ToString(ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture);
                            Chunk chunk = new Chunk(val, ReportConstants.DATA_TABLE_HEADER_FONT);
                            Phrase p = new Phrase(chunk);
                            PdfPCell heading = new PdfPCell(p);
                            heading.BackgroundColor = Color.LIGHT_GRAY;
                            heading.Border = PdfPCell.NO_BORDER;
                            heading.HorizontalAlignment = Element.ALIGN_CENTER;
                            heading.Colspan = channelCount + 1;
                            table.AddCell(heading);
                            day = date.Date;
                            // A separator costs two readings of the budget, so a landscape page
                            // with one separator breaks after 41 readings instead of 43.
                            maxCounter = maxCounter - 2;
                        }

                        val = date.ToString(ReportConstants.TIME_STAMP_FORMAT);

                        // Every fifth reading (i = 4, 9, 14, ...) is shaded. Because i counts
                        // readings only, separator rows do not shift the pattern.
                        Color backgroundColor = ((i + 1) % 5 == 0) ? ReportConstants.BLOCK_CELL_BACKGROUND : null;
                        ReportFormat.createCell(table, val, false, ReportConstants.DATA_TABLE_TIME_STAMP_FONT, backgroundColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                   
                        for (int k = count; k < channelCount + count; k++)
                        {
                            // The value is parsed from text and formatted with the ReportInputs
                            // precision pattern before any alarm check.
                            double temp = Double.Parse(BatchDataTable.Rows[i][k].ToString());
                            iTextSharp.text.Font font = ReportConstants.DATA_TABLE_TEXT_FONT;

                            String buffer = String.Format(ReportInputs.GetPrecision, temp);

                            // A third AlarmDataTable row carries a per-channel type. Contact and
                            // TTL channels show a state word instead of a number: values strictly
                            // between -10 and 10 read OFF or LOW, values strictly between 90 and
                            // 110 read ON or HIGH, and anything else keeps the formatted number.
                            // These channels never take the alarm font.
                            if (AlarmDataTable.Rows.Count > 2)
                            {
                                if (AlarmDataTable.Rows[2][k - 1].ToString() == "POT_FR_CONTACT")
                                {
                                    if (temp > (-10) && temp < 10) buffer = "OFF";
                                    if (temp > (90) && temp < 110) buffer = "ON";
                                }
                                else if (AlarmDataTable.Rows[2][k - 1].ToString() == "TTL_LEVEL")
                                {
                                    if (temp > (-10) && temp < 10) buffer = "LOW";
                                    if (temp > (90) && temp < 110) buffer = "HIGH";
                                }
                                else
                                {
                                    // Rows 0 and 1 hold two limits in either order, and each
                                    // branch flags a value outside the range they span. With row 0
                                    // = 50 and row 1 = 10, the values 55 and 5 get the alarm font,
                                    // while 10 and 50 do not.
                                    if (Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()) < Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()))
                                    {
                                        if (temp > Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()) || temp < Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()))
                                        {
                                            font = ReportConstants.DATA_TABLE_ALARM_TEXT_FONT;

                                        }
                                    }
                                    else
                                    {
                                        if (temp < Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()) || temp > Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()))
                                        {
                                            font = ReportConstants.DATA_TABLE_ALARM_TEXT_FONT;

                                        }
                                    }
                                }
                            }
                            else
                            {
                                if (Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()) < Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()))
                                {
                                    if (temp > Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()) || temp < Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()))
                                    {
                                        font = ReportConstants.DATA_TABLE_ALARM_TEXT_FONT;

                                    }
                                }
                                else
                                {
                                    if (temp < Double.Parse(AlarmDataTable.Rows[0][k - 1].ToString()) || temp > Double.Parse(AlarmDataTable.Rows[1][k - 1].ToString()))
                                    {
                                        font = ReportConstants.DATA_TABLE_ALARM_TEXT_FONT;

                                    }
                                }
                            }

                            backgroundColor = ((i + 1) % 5 == 0) ? ReportConstants.BLOCK_CELL_BACKGROUND : null;
                            ReportFormat.createCell(table, buffer, false, font, backgroundColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                        }

                        // PAGE BREAK !
                        if (!(ReportInputs.IsCombineReport) && ReportInputs.IsFixedHeader)
                        {
                            // Flushes the table when the budget is used up or the last reading has
                            // been written. SetMargins is skipped after the final reading so no
                            // empty page follows. Because day is not reset, a continued page gets
                            // a separator only when the date changes.
                            if (raw >= maxCounter || BatchDataTable.Rows.Count == (i + 1))
                            {
                                document.Add(table);
                                table.DeleteBodyRows();

                                if (BatchDataTable.Rows.Count != (i + 1))
                                    SetMargins(document);

                                maxCounter = maxRecordPerPage;
                                raw = 0;

                            }
                        }

                    }

                // No break was forced in these modes, so the whole group goes in at once and iText
                // splits it across pages.
                if (ReportInputs.IsCombineReport || !(ReportInputs.IsFixedHeader))
                    document.Add(table);

                // Start columns run 1, 21, 41 with a limit of 20.
                count = count + ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;

            }

        }

        /// <summary>
        /// Prepares a page for a channel group or a forced break. It chooses landscape or portrait
        /// from the total column count, sets the row budget and the margins, then either starts a
        /// new page or, for a combined report, writes the title in place.
        /// </summary>
        void SetMargins(iTextSharp.text.Document document)
        {
            // Sets the shared channel limit to 20 for every later reader, including the group
            // arithmetic in Generate.
            ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE = 20;
            // The margins are fractions of the page size set here, read back after SetPageSize.
            // SetPageSize only takes effect from the next page.
            float pageWidth = document.PageSize.Width;
            float pageHeight = document.PageSize.Height;

            // The test counts all columns, timestamp included, so every group of one report gets
            // the same orientation.
            if (BatchDataTable.Columns.Count > ReportConstants.MAXIMUM_CHANNELS_FOR_PORTRAIT)
            {
                maxRecordPerPage = 43;
                document.SetPageSize(PageSize.A4.Rotate());
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins((pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX]), (pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX]), (pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX]), (pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX]));

            }
            else
            {
                maxRecordPerPage = 66;
                document.SetPageSize(PageSize.A4);
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins((pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX]), (pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX]), (pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX]), (pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX]));

            }



            // A combined report stays on the current page and sets this section off with a
            // centered ReportName between blank lines.
            if (ReportInputs.IsCombineReport)
            {
                document.Add(new iTextSharp.text.Paragraph("\n"));

                Paragraph title = new Paragraph(ReportName, ReportConstants.TITLE_PAGE_TOPIC_FONT);
                title.SetAlignment("CENTER");
                document.Add(title);

                document.Add(new iTextSharp.text.Paragraph("\n"));
            }
            else
            {

                document.NewPage();
                document.Add(new iTextSharp.text.Paragraph(""));
            }

        }

        /// <summary>
        /// Splits a wide batch table into tables that each repeat the timestamp column and copy
        /// every row by column name. The flush test runs before a column is added, so a full table
        /// holds the limit plus one channel: with a limit of 20, 45 channels give tables of 21, 21
        /// and 3 channels. A table with no more channels than the limit comes back as a one-item
        /// list holding the same table.
        /// </summary>
        List<DataTable> GetDataTables(DataTable batchDataTable)
        {
            List<DataTable> tables = new List<DataTable>();

            if ((batchDataTable.Columns.Count) > (ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE + 1))
            {
                int cols = 0;
                DataTable newTable = new DataTable();
                DataColumn column = new DataColumn(batchDataTable.Columns[0].ColumnName, batchDataTable.Columns[0].DataType);
                column.Caption = batchDataTable.Columns[0].Caption;
                newTable.Columns.Add(column);

                for (int i = 1; i < batchDataTable.Columns.Count; i++)
                {
                    if (cols > ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE)
                    {
                        foreach (DataRow datarow in batchDataTable.Rows)
                        {
                            DataRow newrow = newTable.NewRow();
                            foreach (DataColumn dc in newTable.Columns)
                            {
                                newrow[dc.ColumnName] = datarow[dc.ColumnName];
                            }

                            newTable.Rows.Add(newrow);
                        }

                        tables.Add(newTable);
                        newTable = new DataTable();
                        column = new DataColumn(batchDataTable.Columns[0].ColumnName, batchDataTable.Columns[0].DataType);
                        column.Caption = batchDataTable.Columns[0].Caption;
                        newTable.Columns.Add(column);

                        cols = 0;
                    }

                    column = new DataColumn(batchDataTable.Columns[i].ColumnName, batchDataTable.Columns[i].DataType);
                    column.Caption = batchDataTable.Columns[i].Caption;
                    newTable.Columns.Add(column);
                    cols++;

                }

                // Writes out the last group; cols is 0 only if no column was added since the last
                // flush.
                if (cols > 0)
                {
                    foreach (DataRow datarow in batchDataTable.Rows)
                    {
                        DataRow newrow = newTable.NewRow();
                        foreach (DataColumn dc in newTable.Columns)
                        {
                            newrow[dc.ColumnName] = datarow[dc.ColumnName];
                        }

                        newTable.Rows.Add(newrow);
                    }
                    tables.Add(newTable);
                }

            }
            else
                tables.Add(batchDataTable);

            return tables;
        }

    }
}
