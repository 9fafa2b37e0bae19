/*
 * Builds the repeating page header and footer of an iTextSharp Document for another report layout.
 * SetHeader and SetFooter save the document into a field, then dispatch on HeaderType and two
 * footer flags from Header_Footer. Each chosen builder assembles a Phrase, wraps it in an
 * unnumbered HeaderFooter and assigns it. The image header adds a two-column block with the area
 * name, the report start and end times, and a logo scaled into 264 by 50 points. The fixed footer
 * prints three sign-off labels on one line.
 */
using System;
using System.Globalization;
using iTextSharp;

using iTextSharp.text;
using iTextSharp.text.pdf;


namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Header and footer builder for one report format; it overrides the two Header_Footer entry
    /// points and keeps all builders private.
    /// </summary>
    class HeaderFooter_PDF_Format_4 : Header_Footer
    {

        /// <summary>
        /// Document the builders write to; it is set by SetHeader or SetFooter before any builder
        /// runs, so the builders are only reached through those methods.
        /// </summary>
        iTextSharp.text.Document document;
        /// <summary>
        /// HeaderType can match only one of the three checks, so at most one header builder runs;
        /// other values leave document.Header unchanged.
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
        /// Footer priority: the fixed sign-off footer first, then the report-info spacer, and only
        /// when both flags are false the custom Footer text.
        /// </summary>
        internal override void SetFooter(iTextSharp.text.Document document)
        {
            this.document = document;
            if (IsFixedFooter)
            {
                FixedPageFooter();
            }
            else if (IsFixedPageFooterWithReportInfo)
            {
                FixedPageFooterWithReportInfo();
            }
            else
            {
                CustomPageFooter();
            }
        }      

        /// <summary>
        /// Title-only header in an older Table of four columns by two rows at 98 percent width,
        /// with one full-width cell per row.
        /// </summary>
        private void BlankPageHeader()
        {
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            iTextSharp.text.Table tblHeader = new iTextSharp.text.Table(4, 2);
            tblHeader.TableFitsPage = true;
            tblHeader.AutoFillEmptyCells = true;
            tblHeader.Width = 98;
            tblHeader.Border = Rectangle.NO_BORDER;
            iTextSharp.text.Cell cell = new iTextSharp.text.Cell();
            iTextSharp.text.Chunk chnk = null;

            iTextSharp.text.Anchor anchor = null;
            // A null, empty or "Default" stage note gives the bare report name; any other note
            // gives, for note "A" and name "Run", "Stage : A (Run)".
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

            cell = new iTextSharp.text.Cell(chnk);
            cell.HorizontalAlignment = Element.ALIGN_CENTER;
            cell.Leading = 18f;
            // The title cell carries a 0.5pt black top rule and the spacer cell below carries a
            // bottom rule, so the two lines frame the title.
            cell.Border = Rectangle.TOP_BORDER;
            cell.BorderColorTop = Color.BLACK;
            cell.BorderWidthTop = 0.5f;
            cell.Colspan = 4;
            cell.VerticalAlignment = Element.ALIGN_TOP;
            tblHeader.AddCell(cell);

            // The single-space chunk gives the spacer row content, so its 15pt leading holds the
            // gap before the bottom rule.
            cell = new iTextSharp.text.Cell(new Chunk(" "));
            cell.HorizontalAlignment = Element.ALIGN_RIGHT;
            cell.Leading = 15f;
            cell.Colspan = 4;
            cell.Border = Rectangle.BOTTOM_BORDER;
            cell.BorderColorBottom = Color.BLACK;
            cell.BorderWidthBottom = 0.5f;
            tblHeader.AddCell(cell);

            phr.Clear();
            phr.Add(tblHeader);
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            // Turning off the HeaderFooter's top and bottom sides leaves only the table's own
            // rules visible.
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);
            document.Header = header;
        }

        /// <summary>
        /// Title plus a two-row grid of up to eight "Name : Value" entries from lstHeader, in a
        /// four-column PdfPTable at 98 percent width.
        /// </summary>
        private void CustomPageHeader()
        {
            // BatchDataTable must have at least one row, and the first column of its first and
            // last rows must match DATE_TIME_FORMAT exactly; otherwise the indexer or ParseExact
            // throws and no header is set.
            DateTime startDate = DateTime.ParseExact(BatchDataTable.Rows[0][0].ToString(), ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture); ;
            DateTime endDate = DateTime.ParseExact(BatchDataTable.Rows[BatchDataTable.Rows.Count - 1][0].ToString(), ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);

            string startDateString = startDate.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            string endDateString = null;
            endDateString = endDate.ToString(ReportConstants.DATE_TIME_FORMAT, System.Globalization.CultureInfo.InvariantCulture);



            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable pTable = new PdfPTable(4);
            pTable.WidthPercentage = 98f;
            pTable.HorizontalAlignment = Element.ALIGN_CENTER;
            // The title row is marked as the table's single header row.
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

            int totalValue = 0;
            int counter = 0;
            // Caps the scan at the first eight entries, because the grid has eight slots.
            if (lstHeader.Count >= 8)
                totalValue = 8;
            else
                totalValue = lstHeader.Count;

            for (int headerCount = 0; headerCount < totalValue; headerCount++)
            {
                // These three names are skipped without taking a later entry's place, so each one
                // skipped among the first eight leaves one extra blank at the end.
                if (lstHeader[headerCount].Name() == "Load Number" || lstHeader[headerCount].Name() == "Std. Load Pattern" || lstHeader[headerCount].Name() == "Protocol")
                {
                    continue;
                }
                // An entry hidden by Visible() keeps its slot as a blank cell, so positions of
                // later entries do not shift.
                if (lstHeader[headerCount].Visible())
                    chnk = new Chunk(lstHeader[headerCount].Name() + " : " + lstHeader[headerCount].Value(), ReportConstants.PAGE_HEADER_TEXT_FONT);
                else
                    chnk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);

                cell = new PdfPCell(new Phrase(chnk));
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.Border = Rectangle.NO_BORDER;
                cell.PaddingTop = 5f;
                pTable.AddCell(cell);
                counter++;
            }

            // Fills the remaining slots with blanks up to eight, so the grid ends in whole rows;
            // with five cells added, three blanks follow.
            for (int i = counter; i < 8; i++)
            {
                chnk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);
                cell = new PdfPCell(new Phrase(chnk));
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.Border = Rectangle.NO_BORDER;
                cell.PaddingTop = 5f;
                pTable.AddCell(cell);
            }

            // Closing row spanning four columns whose 1pt top rule separates the header from the
            // page body.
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
            // Centres the header block on the page.
            header.Alignment = Element.ALIGN_CENTER;
            document.Header = header;
        }

        /// <summary>
        /// Title-and-rule header in a 98 percent wide four-column PdfPTable, with a blank rule row
        /// under the title.
        /// </summary>
        private void FixedPageHeader()
        {
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable pTable = new PdfPTable(4);
            pTable.WidthPercentage = 98f;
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
            // Here the HeaderFooter's own bottom border stays on, adding a line beneath the table.
            header.Border = Rectangle.BOTTOM_BORDER;
            header.Alignment = Element.ALIGN_CENTER;
            document.Header = header;
        }

        /// <summary>
        /// Image header: a two-column block of area name, start and end dates beside a scaled logo,
        /// followed by the report title, all above a bottom border.
        /// </summary>
        private void ImagePageHeader()
        {
            // The dates come from ReportInputs, not from BatchDataTable, and are written with
            // DATE_TIME_FORMAT in the invariant culture so output does not vary with machine
            // culture.
            string startDateString = this.ReportInputs.ReportStartTime.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            string endDateString = this.ReportInputs.ReportEndTime.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            
            iTextSharp.text.Phrase phr = new iTextSharp.text.Phrase();
            try
            {
                iTextSharp.text.Image image = null;

                try
                {
                    // If GetInstance throws, image stays null and the table below puts a blank
                    // cell in its place; the rest of the header is still built.
                    image = iTextSharp.text.Image.GetInstance(Header);
                    float imageWidth = image.Width;
                    float imageHeight = image.Height;

                    image.Alignment = Element.ALIGN_MIDDLE;

                    //Resize image depend upon your need

                    float widthRatio = 264f / imageWidth;

                    // The logo fits a 264 by 50 point box using the smaller ratio. For a 528x200
                    // image, widthRatio is 0.5 and heightRatio is 0.25, so ratio 0.25 gives
                    // 132x50. For a 100x25 image the ratios are 2.64 and 2, so it is enlarged to
                    // 200x50.
                    float heightRatio = 50f / imageHeight;

                    float ratio;

                    if (heightRatio < widthRatio)
                        ratio = heightRatio;
                    else
                        ratio = widthRatio;

                    float newImageWidth = imageWidth * ratio;
                    float newImageHeight = imageHeight * ratio;

                    // ScalePercent expects a percentage, so the ratio is multiplied by 100.
                    image.ScalePercent(ratio * 100);
                }
                catch (Exception e)
                { }

                // Two columns by three rows. Cells fill in the order added, so the image, added
                // second, lands at the top right and spans down. Start Date and End Date then fill
                // the left column below Area Name.
                iTextSharp.text.Table tableHeader = new iTextSharp.text.Table(2, 3);
                tableHeader.TableFitsPage = true;
                tableHeader.AutoFillEmptyCells = true;
                tableHeader.Width = 98;
                tableHeader.Border = Rectangle.NO_BORDER;
                // The "Area Name" label shows BatchInfo.BatchName.
                iTextSharp.text.Cell cell = new iTextSharp.text.Cell(new iTextSharp.text.Chunk("Area Name : " + BatchInfo.BatchName, ReportConstants.PAGE_HEADER_TEXT_FONT));                
                cell.Border = Rectangle.NO_BORDER;
                tableHeader.AddCell(cell);

                if (null != image)
                    cell = new iTextSharp.text.Cell(new Chunk(image, 0, 0));
                else
                    cell = new iTextSharp.text.Cell(new Chunk(" "));

                cell.Border = Rectangle.NO_BORDER;
                // A rowspan of three keeps the image beside all three text rows.
                cell.Rowspan = 3;
                cell.HorizontalAlignment = Element.ALIGN_RIGHT;
                cell.VerticalAlignment = Element.ALIGN_TOP;
                tableHeader.AddCell(cell);

                cell = new iTextSharp.text.Cell(new Chunk("Start Date : " + startDateString, ReportConstants.PAGE_HEADER_TEXT_FONT));
                cell.Border = Rectangle.NO_BORDER;
                tableHeader.AddCell(cell);

                cell = new iTextSharp.text.Cell(new Chunk("End Date : " + endDateString, ReportConstants.PAGE_HEADER_TEXT_FONT));
                cell.Border = Rectangle.NO_BORDER;
                tableHeader.AddCell(cell);
                phr.Add(tableHeader);
            }
            catch (Exception e)
            {
                // Any error while building the block shows the exception text in a message box and
                // carries on, so the header then holds only the title.
                System.Windows.Forms.MessageBox.Show(e.ToString());
            }

            iTextSharp.text.Chunk hdrchunk = null;
            iTextSharp.text.Anchor anchor = null;
            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                // A null or empty name is replaced by a single space written back to ReportName,
                // so later uses of the property see the space too.
                if (ReportName == null || ReportName == "")
                    ReportName = " ";

                hdrchunk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(hdrchunk);
                anchor.Name = ReportName;
            }
            else
            {
                hdrchunk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(hdrchunk);
                anchor.Name = ReportName + " - " + StageNote;
            }
            phr.Add(hdrchunk);            
            iTextSharp.text.HeaderFooter header = new iTextSharp.text.HeaderFooter(phr, false);
            // A bottom border on the HeaderFooter draws the rule under the title.
            header.Border = Rectangle.BOTTOM_BORDER;            
            header.Alignment = Element.ALIGN_CENTER;            
            document.Header = header;
        }

        /// <summary>
        /// Footer of three sign-off labels on one line, each followed by a chunk built from its own
        /// LineSeparator.
        /// </summary>
        private void FixedPageFooter()
        {
            Chunk c1 = new Chunk("    Checked By : ", ReportConstants.PAGE_FOOTER_FONT);
            // LineSeparator arguments: zero line width, 75 percent length, white colour, left
            // alignment and a -5 vertical offset.
            iTextSharp.text.pdf.draw.VerticalPositionMark seperator = new iTextSharp.text.pdf.draw.LineSeparator(0f, 75f, Color.WHITE, Element.ALIGN_LEFT, -5);
            Chunk c1seperator = new iTextSharp.text.Chunk(seperator);

            Chunk c2 = new Chunk("    Reviewed By : ", ReportConstants.PAGE_FOOTER_FONT);
            iTextSharp.text.pdf.draw.VerticalPositionMark seperator_2 = new iTextSharp.text.pdf.draw.LineSeparator(0f, 75f, Color.WHITE, Element.ALIGN_LEFT, -5);
            Chunk c2seperator = new iTextSharp.text.Chunk(seperator_2);

            Chunk c3 = new Chunk("    Approved by : ", ReportConstants.PAGE_FOOTER_FONT);
            iTextSharp.text.pdf.draw.VerticalPositionMark seperator_3 = new iTextSharp.text.pdf.draw.LineSeparator(0f, 75f, Color.WHITE, Element.ALIGN_LEFT, -5);
            Chunk c3seperator = new iTextSharp.text.Chunk(seperator_3);

            // The phrase is nested in finalPara and then para; para can be passed to HeaderFooter
            // because a Paragraph is a Phrase.
            Paragraph para = new Paragraph(); 
            Phrase phrs = new Phrase();
            Paragraph finalPara = new Paragraph();          

            phrs.Add(c1);
            phrs.Add(c1seperator);
            phrs.Add(c2);
            phrs.Add(c2seperator);
            phrs.Add(c3);
            phrs.Add(c3seperator);
            
            finalPara.Add(phrs);            
            para.Add(finalPara);

            // The false argument means no page number follows the labels.
            document.Footer = new iTextSharp.text.HeaderFooter(para, false);
        }

        /// <summary>
        /// Holds only three line breaks, reserving footer height without printing any text.
        /// </summary>
        private void FixedPageFooterWithReportInfo()
        {
            iTextSharp.text.Phrase phrs = new iTextSharp.text.Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrs.Add("\n\n\n");
            document.Footer = new iTextSharp.text.HeaderFooter(phrs, false);
        }

        /// <summary>
        /// Prints the Footer text with two line breaks after it as space below.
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
