/*
 * Turns CustomDataTable into report output: three PDF layouts that fill an iTextSharp Document
 * with PdfPTable cells, and one HTML layout that fills a text template from the project resources.
 * Each PDF path first calls its class's SetMargins, which picks A4 portrait or landscape from the
 * column count, sets margins as fractions of that page and, for combined reports, writes the
 * report name as a centred title. Rows are then written cell by cell through
 * ReportFormat.createCell with one banding rule: rows whose first column is "TAG" are grey, and
 * every fifth other row gets BLOCK_CELL_BACKGROUND. Formats 2 and 3 send "Data with Tags" to
 * GenerateDataTagReport, which splits the channel columns over several tables and inserts a row
 * whenever the date changes. A table goes straight into the document for combined reports and
 * otherwise into a chapter with an empty title.
 */
using System;
using System.Data;
using System.Windows.Forms;

using com.dalrodor.reportutil;

using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Globalization;


namespace com.dalrodor.reportutil {
    /// <summary>
    /// First PDF layout: one table holding every column of CustomDataTable, turned to landscape
    /// when the columns after the first exceed MAXIMUM_CHANNELS_FOR_PORTRAIT.
    /// </summary>
    class CustomReport_PDF_Format_1 : CustomReport {
        /// <summary>
        /// Starts at the shared MAX_RECORDS_PER_PAGE and is replaced by SetMargins on every call,
        /// with 45 in landscape or 75 in portrait.
        /// </summary>
        private int maxRecordPerPage = ReportConstants.MAX_RECORDS_PER_PAGE;

        /// <summary>
        /// Sets orientation, margins and the records-per-page value, then writes the title for
        /// combined reports; Generate calls it first so these page settings are made before
        /// anything from this report is added.
        /// </summary>
        private void SetMargins(Document document) {
            // Both branches read these again after SetPageSize, so the incoming page size never
            // affects the margins.
            float pageWidth = document.PageSize.Width;
            float pageHeight = document.PageSize.Height;

            // The first column is left out of the count: with a limit of N, N+1 columns still fit
            // portrait and N+2 or more go landscape. Formats 2 and 3 compare the full column count
            // instead.
            if ((CustomDataTable.Columns.Count - 1) > ReportConstants.MAXIMUM_CHANNELS_FOR_PORTRAIT) {
                maxRecordPerPage = 45;
                // Rotate gives A4 with width and height exchanged, so the table runs along the
                // long side of the sheet.
                document.SetPageSize(PageSize.A4.Rotate());
                // The margins are fractions of the size just set, so a rotation swaps the width
                // and height they are taken from.
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins(pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX]);
            }
            else {
                // Portrait is the taller page, so it gets the larger figure, 75 against 45 in
                // landscape.
                maxRecordPerPage = 75;
                document.SetPageSize( PageSize.A4 );
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                // Same pattern as the landscape branch with PORTRAIT_PAGE_MARGINS; for a left
                // fraction of 0.05, the margin on A4's 595-point width would be 29.75 points.
                document.SetMargins( pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX] );
            }

            // Only combined reports get this heading; otherwise Generate places the table in a
            // chapter whose title is empty.
            if (ReportInputs.IsCombineReport) {
                // The blank paragraphs before and after set the title apart from what surrounds
                // it.
                document.Add(new Paragraph("\n"));
                Paragraph title = new Paragraph( ReportName, ReportConstants.TITLE_PAGE_TOPIC_FONT );
                title.SetAlignment( "CENTER" );
                document.Add( title );
                document.Add(new Paragraph("\n"));
            }
        }

        /// <summary>
        /// Order matters: SetMargins, then captions, then data rows, then the single add to the
        /// document.
        /// </summary>
        internal override void Generate(Document document) {
            SetMargins(document);
            // The chapter and its section are used only when the report is not combined;
            // NumberDepth 0 keeps a chapter number from being printed.
            Chapter chapter = new Chapter( "", 1 );
            chapter.NumberDepth = 0;
            Section section = chapter.AddSection("", 0);

            // Each row of the table is written as one PDF row with one cell per column.
            int recordCount = CustomDataTable.Rows.Count;
            int recordColumnCount = CustomDataTable.Columns.Count;

            // One PDF column per DataTable column, so every row below must give exactly
            // recordColumnCount cells, or later cells shift out from under their captions.
            PdfPTable dataTable = new PdfPTable( recordColumnCount );
            // The table takes 98 percent of the width between the margins, is centred, and has 3
            // points of space before it.
            dataTable.WidthPercentage = 98;
            dataTable.HorizontalAlignment = Element.ALIGN_CENTER;
            dataTable.SpacingBefore = 3;
            // The first row is a header that iText repeats at the top of each page the table
            // continues onto; createTableHeaders runs before any data cell is added, so the
            // captions come first.
            dataTable.HeaderRows = 1;

            // The PDF labels columns by Caption, while the HTML format below uses ColumnName.
            String[] headers = new String[recordColumnCount];
            for (int i = 0; i < recordColumnCount; i++)
                headers[i] = CustomDataTable.Columns[i].Caption;

            ReportFormat.createTableHeaders(dataTable, headers);
            // Counts only non-TAG rows, starting at 1 and tested before it is incremented, so the
            // 5th, 10th, 15th such rows are banded. Example: rows N, N, TAG, N, N, N give a grey
            // third row and a banded sixth row, the fifth non-TAG one.
            int cellColorIndicator = 1;
            for (int i = 0; i < recordCount; i++) {
                Color cellColor = null;
                // The match on "TAG" is exact and case-sensitive; a TAG row neither advances the
                // banding counter nor takes the band colour.
                if (CustomDataTable.Rows[i][0].ToString() == "TAG")
                    cellColor = Color.GRAY;
                else
                    cellColor = (cellColorIndicator++ % 5) == 0 ? ReportConstants.BLOCK_CELL_BACKGROUND : null;

                for (int j = 0; j < recordColumnCount; j++) {
                    // A DBNull value's ToString gives an empty string, so missing values appear as
                    // empty cells.
                    String cellValue = CustomDataTable.Rows[i][j].ToString();
                    ReportFormat.createCell(dataTable, cellValue, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                }
            } /* ENd of the for loop */

            // Combined reports put the table straight into the document after the title from
            // SetMargins; otherwise the table goes into the section, and adding the chapter brings
            // the section with it.
            if (ReportInputs.IsCombineReport) {
                document.Add(dataTable);
            }
            else {
                section.Add(dataTable);
                document.Add(chapter);
            }
        }
    }
    /// <summary>
    /// Second PDF layout: like the first, but landscape is chosen on the full column count, a
    /// spacer paragraph precedes the table in chapter output, and "Data with Tags" is split into
    /// tables by channel count.
    /// </summary>
    class CustomReport_PDF_Format_2 : CustomReport {

        private void SetMargins(Document document) {

            // This writes a shared static, so it changes the per-table channel limit for every
            // later reader of ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE, including
            // GenerateDataTagReport here and Format_3.
            ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE = 20;

            float pageWidth = document.PageSize.Width;
            float pageHeight = document.PageSize.Height;

            // Every column counts here: with a limit of N, N columns stay portrait and N+1 go
            // landscape.
            if (CustomDataTable.Columns.Count > ReportConstants.MAXIMUM_CHANNELS_FOR_PORTRAIT) {
                document.SetPageSize(PageSize.A4.Rotate());
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins(pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX]);
            }
            else {
                document.SetPageSize( PageSize.A4 );
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins( pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX] );

            }

            // Same title block as Format_1, written only in combined mode.
            if (ReportInputs.IsCombineReport) {
                document.Add(new Paragraph("\n"));
                Paragraph title = new Paragraph( ReportName, ReportConstants.TITLE_PAGE_TOPIC_FONT );
                title.SetAlignment( "CENTER" );
                document.Add( title );
                document.Add(new Paragraph("\n"));
            }
        }

        /// <summary>
        /// The exact name "Data with Tags" takes the split channel layout and returns before
        /// SetMargins here, because GenerateDataTagReport calls SetMargins itself once for each
        /// table it writes.
        /// </summary>
        internal override void Generate(Document document) {
            if (ReportName == "Data with Tags") {
                GenerateDataTagReport(document);
                return;
            }

            SetMargins(document);
            Chapter chapter = new Chapter( "", 1 );
            chapter.NumberDepth = 0;
            Section section = chapter.AddSection("", 0);

            int recordCount = CustomDataTable.Rows.Count;
            int recordColumnCount = CustomDataTable.Columns.Count;

            PdfPTable dataTable = new PdfPTable( recordColumnCount );
            dataTable.WidthPercentage = 98;
            dataTable.HorizontalAlignment = Element.ALIGN_CENTER;
            dataTable.SpacingBefore = 3;
            dataTable.HeaderRows = 1;

            String[] headers = new String[recordColumnCount];
            for (int i = 0; i < recordColumnCount; i++)
                headers[i] = CustomDataTable.Columns[i].Caption;

            ReportFormat.createTableHeaders(dataTable, headers);
            // Same banding as Format_1: TAG rows are grey, and each fifth non-TAG row gets
            // BLOCK_CELL_BACKGROUND.
            int cellColorIndicator = 1;
            for (int i = 0; i < recordCount; i++) {
                Color cellColor = null;
                if (CustomDataTable.Rows[i][0].ToString() == "TAG")
                    cellColor = Color.GRAY;
                else
                    cellColor = (cellColorIndicator++ % 5) == 0 ? ReportConstants.BLOCK_CELL_BACKGROUND : null;

                for (int j = 0; j < recordColumnCount; j++) {
                    String cellValue = CustomDataTable.Rows[i][j].ToString();
                    ReportFormat.createCell(dataTable, cellValue, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                }
            } /* ENd of the for loop */

            if (ReportInputs.IsCombineReport) {
                document.Add(dataTable);
            }
            else {
                // A single-space paragraph puts an empty line before the table in chapter output;
                // combined output has no such spacer.
                section.Add(new Paragraph(" "));
                section.Add(dataTable);
                document.Add(chapter);
            }
        }

        /// <summary>
        /// Column 0 is compared with "TAG" and written as the first cell, and column 1 is parsed as
        /// a timestamp; columns from 2 on are channels. Each table repeats the first two columns
        /// and carries up to MAXIMUM_CHANNELS_FOR_PAGE channels, so a wide table becomes several
        /// narrower ones added one after another.
        /// </summary>
        private void GenerateDataTagReport(Document document) {
            int remainingChannelsInLastPage = 0;
            // Rounds channels over the per-table limit up. Example with 20 per table and 47
            // columns: 45 channels, DivRem gives 2 remainder 5, so 3 tables. With only two columns
            // there are no channels and no tables, so nothing is written. The divisor is read
            // here, before the first SetMargins call in the loop writes 20 into it.
            int totalPagesToGenerate = Math.DivRem((CustomDataTable.Columns.Count - 2), ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE, out remainingChannelsInLastPage);
            if (remainingChannelsInLastPage > 0)
                totalPagesToGenerate++;

            int loadIndex = 2;   // start index of the channel data ie 2

            for (int pageIndex = 0; pageIndex < totalPagesToGenerate; pageIndex++) {
                // Called once per table, so each table re-applies page size and margins and, in
                // combined mode, gets its own title.
                SetMargins(document);
                Chapter chapter = new Chapter( "", 1 );
                chapter.NumberDepth = 0;
                Section section = chapter.AddSection("", 0);

                int recordCount = CustomDataTable.Rows.Count;
                int recordColumnCount = CustomDataTable.Columns.Count;
                int channelCount = 0;

                // With 45 channels at 20 per table, tables 0 and 1 take 20 each and the last takes
                // 45 - 2*20 = 5; with 40 channels the last takes 40 - 20 = 20. Under 20 channels
                // there is one table holding all of them.
                if ((CustomDataTable.Columns.Count - 2) / ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE > 0) {
                    if ((pageIndex + 1) == totalPagesToGenerate)
                        channelCount = (CustomDataTable.Columns.Count - 2) - pageIndex * ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;
                    else
                        channelCount = ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;
                }
                else {
                    channelCount = recordColumnCount - 2;
                }

                // The table width is the two fixed columns plus this table's channels, e.g. 22 for
                // a full table and 7 for a 5-channel last one.
                recordColumnCount = channelCount + 2;

                PdfPTable dataTable = new PdfPTable( recordColumnCount );
                dataTable.WidthPercentage = 98;
                dataTable.HorizontalAlignment = Element.ALIGN_CENTER;
                dataTable.SpacingBefore = 3;
                dataTable.HeaderRows = 1;

                // Captions 0 and 1 head every table; the rest come from this table's slice of
                // channel columns, loadIndex up to loadIndex + channelCount - 1.
                String[] headers = new String[recordColumnCount];
                headers[0] = CustomDataTable.Columns[0].Caption;
                headers[1] = CustomDataTable.Columns[1].Caption;
                int headerColumnIndex = 2;

                for (int i = loadIndex; i < channelCount + loadIndex; i++) {
                    headers[headerColumnIndex++] = CustomDataTable.Columns[i].Caption;
                }

                ReportFormat.createTableHeaders(dataTable, headers);

                DateTime recordDate = new DateTime();
                // lastDate and the banding counter are declared inside the table loop, so each
                // table starts with a date row and its banding restarts from its own first row.
                DateTime lastDate = DateTime.MinValue;
                int cellColorIndicator = 1;
                for (int i = 0; i < recordCount; i++) {
                    // The timestamp is read in DATE_TIME_FORMAT, as Format_3 reads it; the current
                    // culture's rules swapped day and month under a month-first culture.
                    recordDate = DateTime.ParseExact( CustomDataTable.Rows[i][1].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture );

                    String cellValue = null;
                    Color cellColor = null;

                    // A full-width date row is added whenever the date differs from the previous
                    // record's. The MinValue start makes sure the first record always gets a date
                    // row.
                    if (!(recordDate.Date == lastDate)) {
                        // The date row uses DATE_STAMP_FORMAT with the invariant culture, set in
                        // the header font on light grey, with no border and centred.
                        cellValue = recordDate.ToString( ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture );

                        Chunk dateChunk = new Chunk( cellValue, ReportConstants.DATA_TABLE_HEADER_FONT );
                        Phrase datePhrase = new Phrase( dateChunk );
                        PdfPCell dateCell = new PdfPCell( datePhrase );
                        dateCell.BackgroundColor = Color.LIGHT_GRAY;
                        dateCell.Border = PdfPCell.NO_BORDER;
                        dateCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        // Spanning recordColumnCount makes the date cell fill a whole row by
                        // itself, so the data row after it still starts in the first column.
                        dateCell.Colspan = recordColumnCount;
                        dataTable.AddCell( dateCell );
                        lastDate = recordDate.Date;
                    }

                    // The time cell uses TIME_STAMP_FORMAT with no culture argument, so it follows
                    // the current culture, unlike the date row above.
                    cellValue = recordDate.ToString( ReportConstants.TIME_STAMP_FORMAT );
                    if (CustomDataTable.Rows[i][0].ToString() == "TAG")
                        cellColor = Color.GRAY;
                    else
                        cellColor = (cellColorIndicator++ % 5) == 0 ? ReportConstants.BLOCK_CELL_BACKGROUND : null;

                    // The first column's text and the time fill the two fixed columns; with the
                    // channel cells below, each record adds exactly recordColumnCount cells.
                    ReportFormat.createCell(dataTable, CustomDataTable.Rows[i][0].ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                    ReportFormat.createCell(dataTable, cellValue, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);

                    // Only this table's slice of channels is written, matching the captions chosen
                    // above.
                    for (int j= loadIndex; j < channelCount + loadIndex; j++) {
                        String cellVal = CustomDataTable.Rows[i][j].ToString();
                        ReportFormat.createCell(dataTable, cellVal, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                    }
                } /* ENd of the for loop */

                if (ReportInputs.IsCombineReport) {
                    document.Add(dataTable);
                }
                else {
                    section.Add(dataTable);
                    document.Add(chapter);
                }

                // Moves to the next slice; at 20 per table, loadIndex goes 2, 22, 42.
                loadIndex += ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;

            } /* for plain pages */
        }
    }
    /// <summary>
    /// Third PDF layout: its plain path fixes two column widths, and its "Data with Tags" path
    /// splits channels and parses timestamps the same way as Format_2.
    /// </summary>
    class CustomReport_PDF_Format_3 : CustomReport {

        private void SetMargins(Document document) {

            // Same shared write of 20 to MAXIMUM_CHANNELS_FOR_PAGE as in Format_2.
            ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE = 20;

            float pageWidth = document.PageSize.Width;
            float pageHeight = document.PageSize.Height;

            if (CustomDataTable.Columns.Count > ReportConstants.MAXIMUM_CHANNELS_FOR_PORTRAIT) {
                document.SetPageSize(PageSize.A4.Rotate());
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins(pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.LANDSCAPE_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX]);
            }
            else {
                document.SetPageSize( PageSize.A4 );
                pageWidth = document.PageSize.Width;
                pageHeight = document.PageSize.Height;
                document.SetMargins( pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.LEFT_MARGIN_INDEX],
                                    pageWidth * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.RIGHT_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.TOP_MARGIN_INDEX],
                                    pageHeight * ReportConstants.PORTRAIT_PAGE_MARGINS[ReportConstants.BOTTOM_MARGIN_INDEX] );

            }

            if (ReportInputs.IsCombineReport) {
                document.Add(new Paragraph("\n"));
                Paragraph title = new Paragraph( ReportName, ReportConstants.TITLE_PAGE_TOPIC_FONT );
                title.SetAlignment( "CENTER" );
                document.Add( title );
                document.Add(new Paragraph("\n"));
            }

        }

        internal override void Generate(Document document) {
            if (ReportName == "Data with Tags") {
                GenerateDataTagReport(document);
                return;
            }

            SetMargins(document);
            Chapter chapter = new Chapter( "", 1 );
            chapter.NumberDepth = 0;
            Section section = chapter.AddSection("", 0);

            int recordCount = CustomDataTable.Rows.Count;
            int recordColumnCount = CustomDataTable.Columns.Count;

            PdfPTable dataTable = new PdfPTable( recordColumnCount );
            dataTable.WidthPercentage = 98;
            dataTable.HorizontalAlignment = Element.ALIGN_CENTER;
            dataTable.SpacingBefore = 3;
            dataTable.HeaderRows = 1;
            // SetWidths takes one entry per column, so this plain path expects a data table of
            // exactly two columns; the first gets 15 percent and the second 85 percent of the
            // table width.
            dataTable.SetWidths(new int[] { 15, 85 });

            String[] headers = new String[recordColumnCount];
            for (int i = 0; i < recordColumnCount; i++)
                headers[i] = CustomDataTable.Columns[i].Caption;

            ReportFormat.createTableHeaders(dataTable, headers);
            int cellColorIndicator = 1;
            for (int i = 0; i < recordCount; i++) {
                Color cellColor = null;
                if (CustomDataTable.Rows[i][0].ToString() == "TAG")
                    cellColor = Color.GRAY;
                else
                    cellColor = (cellColorIndicator++ % 5) == 0 ? ReportConstants.BLOCK_CELL_BACKGROUND : null;

                for (int j = 0; j < recordColumnCount; j++) {
                    String cellValue = CustomDataTable.Rows[i][j].ToString();
                    ReportFormat.createCell(dataTable, cellValue, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                }
            } /* ENd of the for loop */

            if (ReportInputs.IsCombineReport) {
                document.Add(dataTable);
            }
            else {
                // Unlike Format_2, no spacer paragraph comes before the table in the chapter.
                section.Add(dataTable);
                document.Add(chapter);
            }
        }

        /// <summary>
        /// Same paging as Format_2's GenerateDataTagReport; the worked numbers there hold here as
        /// well.
        /// </summary>
        private void GenerateDataTagReport(Document document) {
            int remainingChannelsInLastPage = 0;
            int totalPagesToGenerate = Math.DivRem((CustomDataTable.Columns.Count - 2), ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE, out remainingChannelsInLastPage);
            if (remainingChannelsInLastPage > 0)
                totalPagesToGenerate++;

            int loadIndex = 2;   // start index of the channel data ie 2

            for (int pageIndex = 0; pageIndex < totalPagesToGenerate; pageIndex++) {
                SetMargins(document);
                Chapter chapter = new Chapter( "", 1 );
                chapter.NumberDepth = 0;
                Section section = chapter.AddSection("", 0);

                int recordCount = CustomDataTable.Rows.Count;
                int recordColumnCount = CustomDataTable.Columns.Count;
                int channelCount = 0;

                if ((CustomDataTable.Columns.Count - 2) / ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE > 0) {
                    if ((pageIndex + 1) == totalPagesToGenerate)
                        channelCount = (CustomDataTable.Columns.Count - 2) - pageIndex * ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;
                    else
                        channelCount = ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;
                }
                else {
                    channelCount = recordColumnCount - 2;
                }

                recordColumnCount = channelCount + 2;

                PdfPTable dataTable = new PdfPTable( recordColumnCount );
                dataTable.WidthPercentage = 98;
                dataTable.HorizontalAlignment = Element.ALIGN_CENTER;
                dataTable.SpacingBefore = 3;
                dataTable.HeaderRows = 1;

                String[] headers = new String[recordColumnCount];
                headers[0] = CustomDataTable.Columns[0].Caption;
                headers[1] = CustomDataTable.Columns[1].Caption;
                int headerColumnIndex = 2;

                for (int i = loadIndex; i < channelCount + loadIndex; i++) {
                    headers[headerColumnIndex++] = CustomDataTable.Columns[i].Caption;
                }

                ReportFormat.createTableHeaders(dataTable, headers);

                DateTime recordDate = new DateTime();
                DateTime lastDate = DateTime.MinValue;
                int cellColorIndicator = 1;
                for (int i = 0; i < recordCount; i++) {
                    // ParseExact throws a FormatException when a timestamp does not match
                    // DATE_TIME_FORMAT exactly, which stops the whole report.
                    recordDate = DateTime.ParseExact( CustomDataTable.Rows[i][1].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture );

                    String cellValue = null;
                    Color cellColor = null;

                    if (!(recordDate.Date == lastDate)) {
                        cellValue = recordDate.ToString( ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture );

                        Chunk dateChunk = new Chunk( cellValue, ReportConstants.DATA_TABLE_HEADER_FONT );
                        Phrase datePhrase = new Phrase( dateChunk );
                        PdfPCell dateCell = new PdfPCell( datePhrase );
                        dateCell.BackgroundColor = Color.LIGHT_GRAY;
                        dateCell.Border = PdfPCell.NO_BORDER;
                        dateCell.HorizontalAlignment = PdfPCell.ALIGN_CENTER;
                        dateCell.Colspan = recordColumnCount;
                        dataTable.AddCell( dateCell );
                        lastDate = recordDate.Date;
                    }

                    cellValue = recordDate.ToString( ReportConstants.TIME_STAMP_FORMAT );
                    if (CustomDataTable.Rows[i][0].ToString() == "TAG")
                        cellColor = Color.GRAY;
                    else
                        cellColor = (cellColorIndicator++ % 5) == 0 ? ReportConstants.BLOCK_CELL_BACKGROUND : null;

                    ReportFormat.createCell(dataTable, CustomDataTable.Rows[i][0].ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                    ReportFormat.createCell(dataTable, cellValue, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);

                    for (int j = loadIndex; j < channelCount + loadIndex; j++) {
                        String cellVal = CustomDataTable.Rows[i][j].ToString();
                        ReportFormat.createCell(dataTable, cellVal, false, ReportConstants.DATA_TABLE_TEXT_FONT, cellColor, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
                    }
                } /* ENd of the for loop */

                if (ReportInputs.IsCombineReport) {
                    document.Add(dataTable);
                }
                else {
                    section.Add(dataTable);
                    document.Add(chapter);
                }

                loadIndex += ReportConstants.MAXIMUM_CHANNELS_FOR_PAGE;

            } /* for plain pages */
        }
    }
    /// <summary>
    /// Builds the HTML custom report by cutting the embedded template at marker strings and
    /// repeating the pieces between them for each column and each row.
    /// </summary>
    class CustomReport_HTML_Format_1 : CustomReport {
        /// <summary>
        /// The template must hold a {STAGE} section containing a {CUSTOM_REPORT} section. Inside
        /// that, a pair of {HEADER_COLUMN_CHANNEL} markers wraps one header-cell snippet, followed
        /// by a pair of {DATA_ROW} markers whose row snippet holds a pair of {DATA_CHANNEL_COLUMN}
        /// markers around one data-cell snippet. Missing markers leave too few pieces, and the
        /// array indexing then throws IndexOutOfRangeException.
        /// </summary>
        internal override String Generate() {
            String htmlReport = ReportUtility.Properties.Resources.HtmlReportTemplate_1;
            // An empty template is returned unchanged.
            if (htmlReport != "") {
                // Piece 1 is the text from the first {STAGE} to the next one, or to the end; text
                // outside that span is not part of the result.
                String[] templateStage01 = htmlReport.Split(new String[] { "{STAGE}" }, StringSplitOptions.None);
                String tempContent = templateStage01[1];
                String[] templateDataReport = (tempContent.Split(new String[] { "{CUSTOM_REPORT}" }, StringSplitOptions.None));
                String templateDataReport01 = templateDataReport[1];
                // Example: Stage.Note "Heating" and ReportName "Custom" give "Stage : Heating" and
                // "(Custom)"; the note "Default" gives an empty stage name and the bare report
                // name.
                if (Stage.Note == "Default") {
                    templateDataReport01 = templateDataReport01.Replace("{STAGE_NAME}", "");
                    templateDataReport01 = templateDataReport01.Replace("{REPORT_TYPE}", ReportName);
                }
                else {
                    templateDataReport01 = templateDataReport01.Replace("{STAGE_NAME}", "Stage : " + Stage.Note);
                    templateDataReport01 = templateDataReport01.Replace("{REPORT_TYPE}", "(" + ReportName + ")");
                }

                int colCount = CustomDataTable.Columns.Count;

                String originalTemplate = templateDataReport01;

                // Three pieces: [0] the text before the header cells, [1] one header-cell snippet,
                // [2] everything after it, which holds the data-row part.
                String[] tempDataReport01 = templateDataReport01.Split(new String[] { "{HEADER_COLUMN_CHANNEL}" }, StringSplitOptions.None);

                /*************************** Channel *********************************/
                String htmlReportHeaderColumnChannel = tempDataReport01[1];

                // The header part is closed with one copy of the snippet per column, and piece [2]
                // is kept as the source for the rows.
                String tempHtmlReportHeaderColumnChannel = CreateDataReportHeaderColumnChannel(htmlReportHeaderColumnChannel);

                templateDataReport01 = tempDataReport01[0] + tempHtmlReportHeaderColumnChannel;

                originalTemplate = tempDataReport01[2];

                /*************************** Data **********************************/

                String[] tempHtmlReport = null;
                String tempHtmlReportDataValue = "";
                // Each pass splits the same text: piece [1] of the {DATA_ROW} split is the row
                // snippet, and within it pieces [0] and [2] of the {DATA_CHANNEL_COLUMN} split are
                // the row's opening and closing around one cell snippet per column.
                for (int j = 0; j < CustomDataTable.Rows.Count; j++) {
                    tempHtmlReport = originalTemplate.Split(new String[] { "{DATA_ROW}" }, StringSplitOptions.None);
                    String tempHtmlReport01 = tempHtmlReport[0];
                    String tempHtmlReport02 = tempHtmlReport[1];

                    String[] tempHtmlReportData = tempHtmlReport02.Split(new String[] { "{DATA_CHANNEL_COLUMN}" }, StringSplitOptions.None);
                    String htmlReportDataValue = tempHtmlReportData[1];

                    String tempHtmlReportDataValue01 = CreateDataReportDataColumnChannel(htmlReportDataValue, j);

                    tempHtmlReportDataValue = tempHtmlReportDataValue + tempHtmlReportData[0] + tempHtmlReportDataValue01 + tempHtmlReportData[2];
                }

                // With no rows the loop never split the template, so it is split here to get the
                // text after the rows; the output then holds only the header part and that closing
                // text.
                if (tempHtmlReport == null)
                    tempHtmlReport = originalTemplate.Split(new String[] { "{DATA_ROW}" }, StringSplitOptions.None);

                // The result is the header part with column names, then every row, then the text
                // after the second {DATA_ROW}.
                templateDataReport01 = templateDataReport01 + tempHtmlReportDataValue + tempHtmlReport[2];

                htmlReport = templateDataReport01;
            }

            return htmlReport;
        }

        /// <summary>
        /// Repeats the header-cell snippet once per column, each copy with every {DEVICE_NAME}
        /// replaced by that column's ColumnName; three columns give three copies in column order.
        /// </summary>
        private String CreateDataReportHeaderColumnChannel(String strHeaderColumnChannelTemplate) {
            int colCount = CustomDataTable.Columns.Count;

            String finalDefaultHeaderColumnDeviceTemplate = "";

            // Create DataColumn Channels
            for (int i = 0; i < colCount; i++) {
                finalDefaultHeaderColumnDeviceTemplate += strHeaderColumnChannelTemplate.Replace("{DEVICE_NAME}", CustomDataTable.Columns[i].ColumnName);
            }
            return finalDefaultHeaderColumnDeviceTemplate;
        }

        /// <summary>
        /// Repeats the data-cell snippet once per column of row irecNo, replacing {DATA_VALUE} with
        /// that value's text; a DBNull value gives an empty cell.
        /// </summary>
        private String CreateDataReportDataColumnChannel(String strDataColumnChannelTemplate, int irecNo) {
            int colCount = CustomDataTable.Columns.Count;

            String finalDefaultHeaderColumnDataDeviceTemplate = "";

            // Create DataColumn Channels
            for (int i = 0; i < colCount; i++) {
                finalDefaultHeaderColumnDataDeviceTemplate += strDataColumnChannelTemplate.Replace("{DATA_VALUE}", CustomDataTable.Rows[irecNo][i].ToString());
            }

            return finalDefaultHeaderColumnDataDeviceTemplate;
        }
    }
    /// <summary>
    /// Declares no members, so it has only what it inherits from CustomReport.
    /// </summary>
    class CustomReport_HTML_Format_2 : CustomReport {
    }
}
