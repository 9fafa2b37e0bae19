/*
 * Builds the page header and footer that an iTextSharp Document repeats on its pages for one
 * report layout. SetHeader and SetFooter first store the target document in a field. They then
 * pick one private builder using HeaderType and two footer flags inherited from Header_Footer.
 * Each builder assembles a Phrase, wraps it in a HeaderFooter without page numbering and assigns
 * it to the document. The header builders share one title rule: the report name alone, or "Stage :
 * note (name)" when a stage note is set.
 */
using System;
using System.Globalization;
using iTextSharp;

using iTextSharp.text;
using iTextSharp.text.pdf;
using iTextSharp.text.pdf.draw;


namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Header and footer builder for one report format; only the two entry points of Header_Footer
    /// are overridden, and all builders are private.
    /// </summary>
    class HeaderFooter_PDF_Format_3 : Header_Footer
    {

        /// <summary>
        /// Target document shared by every builder; it is assigned at the start of SetHeader and
        /// SetFooter, and the builders write through it, so they must be reached through those two
        /// methods.
        /// </summary>
        iTextSharp.text.Document document;
        /// <summary>
        /// The three checks compare the same HeaderType, so at most one builder runs; any other
        /// value leaves document.Header as it was.
        /// </summary>
        internal override void SetHeader(iTextSharp.text.Document document)
        {
            this.document = document;
            if (HeaderType == ReportConstants.HeaderType.BLANK)
                BlankPageHeader();
            if (HeaderType == ReportConstants.HeaderType.CUSTOM)
                CustomPageHeader();
            if (HeaderType == ReportConstants.HeaderType.IMAGE)
                ImagePageHeader();
        }

        /// <summary>
        /// The footer choice is ordered: IsFixedFooter wins over IsFixedPageFooterWithReportInfo,
        /// and the Footer text is used only when both flags are false, so one footer is always
        /// assigned.
        /// </summary>
        internal override void SetFooter(iTextSharp.text.Document document)
        {
            this.document = document;
            if (IsFixedFooter)
                FixedPageFooter();
            else if (IsFixedPageFooterWithReportInfo)
                FixedPageFooterWithReportInfo();
            else
                CustomPageFooter();
        }

        /// <summary>
        /// Title-only header built with the older Table class: four columns by two rows at 98
        /// percent width, holding a title row and a blank spacer row, each a single cell spanning
        /// all four columns.
        /// </summary>
        private void BlankPageHeader()
        {
            // The placeholder text and font only matter until the phrase is cleared and the table
            // is added further down.
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            iTextSharp.text.Table tblHeader = new iTextSharp.text.Table(4, 2);
            tblHeader.TableFitsPage = true;
            tblHeader.AutoFillEmptyCells = true;
            tblHeader.Width = 98;
            tblHeader.Border = Rectangle.NO_BORDER;
            iTextSharp.text.Cell cell = new iTextSharp.text.Cell();
            iTextSharp.text.Chunk chnk = null;

            iTextSharp.text.Anchor anchor = null;
            // A stage note of null, empty or the literal "Default" means no stage; otherwise, for
            // note "2" and name "Batch", the title reads "Stage : 2 (Batch)" and the anchor name
            // "Batch - 2".
            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chnk = new iTextSharp.text.Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new iTextSharp.text.Anchor(chnk);
                anchor.Name = ReportName;
            }
            else
            {
                chnk = new iTextSharp.text.Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new iTextSharp.text.Anchor(chnk);
                anchor.Name = ReportName + " - " + StageNote;
            }

            // Spanning all four columns lets the title centre across the full table width.
            cell = new iTextSharp.text.Cell(chnk);
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.Leading = 18f;
            cell.Border = Rectangle.NO_BORDER;
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 0.5f;
            cell.Colspan = 4;
            cell.VerticalAlignment = Element.ALIGN_TOP;
            tblHeader.AddCell(cell);

            // A single space gives the spacer row content, so it keeps its 15pt line of space
            // under the title.
            cell = new iTextSharp.text.Cell(new Chunk(" "));
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.Leading = 15f;
            cell.Colspan = 4;
            cell.Border = Rectangle.NO_BORDER;
            cell.BorderColorBottom = Color.BLACK;
            cell.BorderWidthBottom = 0.5f;
            tblHeader.AddCell(cell);

            // Clear drops the empty starting text, leaving the table as the phrase's only element.
            phr.Clear();
            phr.Add(tblHeader);
            // The false argument turns off the page number that HeaderFooter would otherwise add
            // after the phrase.
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            // Disabling the top and bottom sides stops the HeaderFooter frame from drawing lines
            // of its own around the table.
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);
            document.Header = header;
        }

        /// <summary>
        /// Header with the title over a grid of "Name : Value" entries taken from lstHeader. The
        /// grid is a four-column PdfPTable, so the entries fill two rows of four under the title.
        /// </summary>
        private void CustomPageHeader()
        {
            // Reads the first column of the first and last rows of BatchDataTable as dates. The
            // table needs at least one row, and both values must match DATE_TIME_FORMAT exactly;
            // otherwise the row index or ParseExact throws before any header is assigned.
            DateTime startDate = DateTime.ParseExact(BatchDataTable.Rows[0][0].ToString(), ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture); ;
            DateTime endDate = DateTime.ParseExact(BatchDataTable.Rows[BatchDataTable.Rows.Count - 1][0].ToString(), ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);

            string startDateString = startDate.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            string endDateString = null;
            endDateString = endDate.ToString(ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);



            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable pTable = new PdfPTable(4);
            pTable.WidthPercentage = 100f;
            pTable.HorizontalAlignment = Element.ALIGN_CENTER;
            // Marks the title row as the table's header row, repeated if the table is split.
            pTable.HeaderRows = 1;

            PdfPCell cell = new PdfPCell();
            Chunk chnk = null;

            Anchor anchor = null;

            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chnk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chnk);
                anchor.Name = ReportName;
            }
            else
            {
                chnk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chnk);
                anchor.Name = ReportName + " - " + StageNote;
            }

            cell = new PdfPCell(new Phrase(chnk));
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.Border = Rectangle.NO_BORDER;
            cell.Colspan = 4;
            cell.VerticalAlignment = Element.ALIGN_TOP;
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 1f;
            cell.PaddingTop = 5f;
            pTable.AddCell(cell);

            // Only the first eight entries are examined, so totalValue is the smaller of
            // lstHeader.Count and 8.
            int totalValue = 0;
            int counter = 0;
            if (lstHeader.Count >= 8)
                totalValue = 8;
            else
                totalValue = lstHeader.Count;

            for (int headerCount = 0; headerCount < totalValue; headerCount++)
            {
                // Skipped names do not pull in a later entry. For example, with ten entries and
                // "Protocol" at index 3, seven cells are added and indexes 8 and 9 are never
                // shown.
                if (lstHeader[headerCount].Name() == "Load Number" || lstHeader[headerCount].Name() == "Std. Load Pattern" || lstHeader[headerCount].Name() == "Protocol")
                {
                    continue;
                }
                // An entry whose Visible() is false still takes its grid slot, shown as a blank
                // cell.
                if (lstHeader[headerCount].Visible())
                    chnk = new Chunk(lstHeader[headerCount].Name() + " : " + lstHeader[headerCount].Value(), ReportConstants.PAGE_HEADER_TEXT_FONT);
                else
                    chnk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);

                cell = new PdfPCell(new Phrase(chnk));
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.Border = Rectangle.NO_BORDER;
                cell.PaddingTop = 5f;
                pTable.AddCell(cell);
                // counter counts only the cells actually added, skipped names excluded, and sets
                // where the padding below starts.
                counter++;
            }

            // Pads with blank cells up to eight so the grid ends in whole rows of four: counter 7
            // adds one blank, and counter 0 adds eight.
            for (int i = counter; i < 8; i++)
            {
                chnk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);
                cell = new PdfPCell(new Phrase(chnk));
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.Border = Rectangle.NO_BORDER;
                cell.PaddingTop = 5f;
                pTable.AddCell(cell);
            }

            // Closing full-width row whose 1pt black top rule separates the header from the page
            // body.
            cell = new PdfPCell(new Phrase(new Chunk(" ")));
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.Colspan = 4;
            cell.Border = Rectangle.NO_BORDER;                        
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 1f;
            cell.PaddingTop = 5f;
            pTable.AddCell(cell);

            phr.Clear();
            phr.Add(pTable);
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);
            document.Header = header;
        }

        /// <summary>
        /// Title-and-rule header in a full-width four-column PdfPTable, using the same stage-note
        /// title rule as the other builders.
        /// </summary>
        private void FixedPageHeader()
        {
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable pTable = new PdfPTable(4);
            pTable.WidthPercentage = 100f;
            pTable.HorizontalAlignment = Element.ALIGN_CENTER;
            pTable.HeaderRows = 1;

            PdfPCell cell = new PdfPCell();
            Chunk chnk = null;

            Anchor anchor = null;

            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chnk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chnk);
                anchor.Name = ReportName;
            }
            else
            {
                chnk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chnk);
                anchor.Name = ReportName + " - " + StageNote;
            }

            cell = new PdfPCell(new Phrase(chnk));
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.Border = Rectangle.NO_BORDER;
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 1f;
            cell.Colspan = 4;
            cell.VerticalAlignment = Element.ALIGN_TOP;
            pTable.AddCell(cell);

            // A blank second row whose 1pt top rule draws a line under the title.
            cell = new PdfPCell(new Phrase(new Chunk(" ")));
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.Colspan = 4;
            cell.Border = Rectangle.NO_BORDER;            
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 1f;            
            pTable.AddCell(cell);

            phr.Clear();
            phr.Add(pTable);
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);
            document.Header = header;
        }

        /// <summary>
        /// Header of a scaled image table with the title on the line below and a bottom border
        /// under both.
        /// </summary>
        private void ImagePageHeader()
        {
            // The phrase is created outside the try, so it still receives the title if the image
            // part fails.
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase();            
            try
            {                
                // Header must be something Image.GetInstance can load. On any failure here, the
                // empty catch below leaves the phrase without the image table, and the header
                // shows only the title.
                iTextSharp.text.Image image = iTextSharp.text.Image.GetInstance(Header);
                float imageWidth = image.Width;
                float imageHeight = image.Height;

                image.Alignment = Element.ALIGN_MIDDLE;

                //Resize image depend upon your need

                float widthRatio = 528f / imageWidth;

                // The image fits a 528 by 100 point box, and the smaller ratio wins so the aspect
                // ratio is kept. A 1056x100 image gives 0.5 and 1, so ratio 0.5 and a 528x50
                // result. A 200x400 image gives 2.64 and 0.25, so 50x100. Small images are
                // enlarged: 264x50 gives 2, so 200 percent.
                float heightRatio = 100f / imageHeight;

                float ratio;

                if (heightRatio < widthRatio)
                    ratio = heightRatio;
                else
                    ratio = widthRatio;

                float newImageWidth = imageWidth * ratio;
                float newImageHeight = imageHeight * ratio;

                // ScalePercent takes a percentage, hence ratio times 100.
                image.ScalePercent(ratio * 100);

                PdfPTable tableHeader = new PdfPTable(1);
                tableHeader.WidthPercentage = 100f;
                // Passing false keeps the cell from refitting the image, so the scaled size
                // stands.
                PdfPCell cell = new PdfPCell(image, false);
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.VerticalAlignment = Element.ALIGN_TOP;
                cell.Border = Rectangle.NO_BORDER;
                tableHeader.AddCell(cell);
                phr.Add(tableHeader);
            }
            catch (Exception ex)
            { }

            iTextSharp.text.Chunk hdrchunk = null;
            iTextSharp.text.Anchor anchor = null;
            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                // The leading newline puts the title on its own line below the image table.
                hdrchunk = new Chunk("\n" + ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(hdrchunk);
                anchor.Name = ReportName;
            }
            else
            {
                hdrchunk = new Chunk("\nStage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(hdrchunk);
                anchor.Name = ReportName + " - " + StageNote;
            }
            phr.Add(hdrchunk);
            
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            // Unlike the table-based headers, this one uses the HeaderFooter's own bottom border
            // as the rule under the title.
            header.Border = Rectangle.BOTTOM_BORDER;                               
            header.Alignment = Element.ALIGN_CENTER;        
            document.Header = header;
        }

        /// <summary>
        /// Two signature-and-date lines, each followed by two line breaks that leave writing space
        /// beneath.
        /// </summary>
        private void FixedPageFooter()
        {
            iTextSharp.text.Phrase phrs = new iTextSharp.text.Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrs.Add("Performed by:___________________________ Date:__________");
            phrs.Add("\n\n");
            phrs.Add("Reviewed  by:___________________________ Date:__________");
            phrs.Add("\n\n");
            document.Footer = new iTextSharp.text.HeaderFooter(phrs, false);
        }  

        /// <summary>
        /// A footer of only three line breaks, which reserves space at the page bottom without
        /// printing text.
        /// </summary>
        private void FixedPageFooterWithReportInfo()
        {
            iTextSharp.text.Phrase phrs = new iTextSharp.text.Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrs.Add("\n\n\n");                       
            document.Footer = new iTextSharp.text.HeaderFooter(phrs, false);
        }

        /// <summary>
        /// Footer text comes from Footer, followed by two line breaks as space below it.
        /// </summary>
        private void CustomPageFooter()
        {
            iTextSharp.text.Phrase phrs = new iTextSharp.text.Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrs.Add(Footer);
            phrs.Add("\n\n");
            document.Footer = new iTextSharp.text.HeaderFooter(phrs, false);
        }
    }
}
