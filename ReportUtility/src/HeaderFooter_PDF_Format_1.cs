/*
 * Builds the page header and footer that iText prints on each page started after they are set.
 * SetHeader and SetFooter first store the document in a field, then pick one builder that writes
 * document.Header or document.Footer. The header choice comes from HeaderType (blank title, custom
 * fields or image), and the footer choice from IsFixedFooter and IsFixedPageFooterWithReportInfo.
 * Text headers wrap a four-column PdfPTable in an otherwise empty Phrase, because HeaderFooter
 * takes a Phrase. Every header shows ReportName, prefixed by the stage note when one is set.
 */
using System;
using System.Linq;
using iTextSharp.text;
using iTextSharp.text.pdf;
using System.Globalization;
using System.Windows.Forms;

namespace com.dalrodor.reportutil
{
    class HeaderFooter_PDF_Format_1 : Header_Footer
    {
        /// <summary>
        /// Set by SetHeader and SetFooter before any builder runs; the builders take no parameters
        /// and reach the document only through this field.
        /// </summary>
        Document document;
   
        /// <summary>
        /// A HeaderType other than BLANK, CUSTOM or IMAGE leaves document.Header as it was.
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
        /// The fixed footer wins. The report-info flag is checked only when IsFixedFooter is false,
        /// and the custom text is the fallback.
        /// </summary>
        internal override void SetFooter(iTextSharp.text.Document document)
        {
            this.document = document;

            if (IsFixedFooter)
                FixedPageFooter();
            else
            {
                if (IsFixedPageFooterWithReportInfo)
                    FixedPageFooterWithReportInfo();
                else
                    CustomPageFooter();
            }



        }

        /// <summary>
        /// Title-only header: one full-width title cell with a rule on top, followed by an empty
        /// spacer cell of the same span.
        /// </summary>
        private void BlankPageHeader()
        {
            // The phrase's own text is empty; it serves only as a container that carries the table
            // into a HeaderFooter.
            Phrase phrase = new Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.HorizontalAlignment = Element.ALIGN_CENTER;
            table.HeaderRows = 1;

            PdfPCell headingPhrase = new PdfPCell();

            Chunk chunk = null;
            Anchor anchor = null;

            // Null, empty and the literal Default all mean no stage. Otherwise the title reads,
            // for example, "Stage : Drying (Batch A)" for StageNote Drying and ReportName Batch A.
            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chunk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName;
            }
            else
            {
                chunk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName + " - " + StageNote;
            }


            headingPhrase = new PdfPCell(new Phrase(chunk));
            // The border is cleared, then only the top edge gets a 1pt black width, which draws a
            // rule above the title.
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            headingPhrase.Colspan = 4;
            headingPhrase.PaddingTop = 5;
            headingPhrase.HorizontalAlignment = Element.ALIGN_CENTER;
            headingPhrase.VerticalAlignment = Element.ALIGN_TOP;

            table.AddCell(headingPhrase);

            headingPhrase = new PdfPCell(new Phrase(new Chunk(" ")));
            headingPhrase.HorizontalAlignment = Element.ALIGN_RIGHT;
            headingPhrase.Colspan = 4;
            headingPhrase.PaddingTop = 5;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            table.AddCell(headingPhrase);

            phrase.Clear();
            phrase.Add(table);

            // false turns off the page number that HeaderFooter can append. DisableBorderSide
            // removes the top and bottom lines the header box draws by default.
            HeaderFooter header = new HeaderFooter(phrase, false);
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);

            document.Header = header;

        }


        /// <summary>
        /// Batch-detail header: the title row, then eight cells filling two rows of four. Row one
        /// holds Field1, start time, Field3 and Field5; row two holds Field2, stop time, Field4 and
        /// Field6.
        /// </summary>
        private void FixedPageHeader()
        {

            // Start and stop times come from the first and last readings and are parsed and
            // re-formatted with the same DATE_TIME_FORMAT. An empty BatchDataTable makes the
            // Rows[0] lookup throw.
            DateTime startRowDate = DateTime.ParseExact(BatchDataTable.Rows[0][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
            DateTime endRowDate = DateTime.ParseExact(BatchDataTable.Rows[BatchDataTable.Rows.Count - 1][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

            String startDate = startRowDate.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

            String stopDate = null;
            stopDate = endRowDate.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);

            Phrase phrase = new Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.HorizontalAlignment = Element.ALIGN_CENTER;
            table.HeaderRows = 1;

            PdfPCell headingPhrase = new PdfPCell();

            Chunk chunk = null;
            Anchor anchor = null;

            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chunk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName;
            }
            else
            {
                chunk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName + " - " + StageNote;
            }


            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            headingPhrase.Colspan = 4;
            headingPhrase.PaddingTop = 5;
            headingPhrase.HorizontalAlignment = Element.ALIGN_CENTER;
            headingPhrase.VerticalAlignment = Element.ALIGN_TOP;

            table.AddCell(headingPhrase);



            // Each batch cell shows the field as "key : value".
            chunk = new Chunk(BatchInfo.Field1.Key + " : " + BatchInfo.Field1.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk("Start Time : " + startDate, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk(BatchInfo.Field3.Key + " : " + BatchInfo.Field3.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk(BatchInfo.Field5.Key + " : " + BatchInfo.Field5.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk(BatchInfo.Field2.Key + " : " + BatchInfo.Field2.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk("Stop Time : " + stopDate, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk(BatchInfo.Field4.Key + " : " + BatchInfo.Field4.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);

            chunk = new Chunk(BatchInfo.Field6.Key + " : " + BatchInfo.Field6.Value, ReportConstants.PAGE_HEADER_TEXT_FONT);
            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.HorizontalAlignment = Element.ALIGN_MIDDLE;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            table.AddCell(headingPhrase);



            // Closing spacer row across all four columns, with a rule on top that separates the
            // header from the page body.
            headingPhrase = new PdfPCell(new Phrase(new Chunk(" ")));
            headingPhrase.HorizontalAlignment = Element.ALIGN_RIGHT;
            headingPhrase.Colspan = 4;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            table.AddCell(headingPhrase);


            phrase.Clear();
            phrase.Add(table);

            HeaderFooter header = new HeaderFooter(phrase, false);
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);

            document.Header = header;

        }


        /// <summary>
        /// Same layout as the other table headers, but the eight cells come from the lstHeader
        /// entries instead of fixed batch fields.
        /// </summary>
        private void CustomPageHeader()
        {
            Phrase phrase = new Phrase("", FontFactory.GetFont(FontFactory.HELVETICA, 0, Font.NORMAL));
            PdfPTable table = new PdfPTable(4);
            table.WidthPercentage = 100;
            table.HorizontalAlignment = Element.ALIGN_CENTER;
            table.HeaderRows = 1;

            PdfPCell headingPhrase = new PdfPCell();

            Chunk chunk = null;
            Anchor anchor = null;

            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                chunk = new Chunk(ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName;
            }
            else
            {
                chunk = new Chunk("Stage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);

                anchor = new Anchor(chunk);
                anchor.Name = ReportName + " - " + StageNote;
            }


            headingPhrase = new PdfPCell(new Phrase(chunk));
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            headingPhrase.Colspan = 4;
            headingPhrase.PaddingTop = 5;
            headingPhrase.HorizontalAlignment = Element.ALIGN_CENTER;
            headingPhrase.VerticalAlignment = Element.ALIGN_TOP;

            table.AddCell(headingPhrase);

            // At most eight entries are used, two rows of four. A hidden entry or one with an
            // empty Name() becomes a blank cell, so later entries keep their positions.
            int lstheadercount = (lstHeader.Count >= 8 ? 8 : lstHeader.Count);

            int counter=0;
            for (counter = 0; counter < lstheadercount; counter++)
            {
                if (lstHeader[counter].Visible() && lstHeader[counter].Name().Length > 0)
                    chunk = new Chunk(lstHeader[counter].Name() + " : " + lstHeader[counter].Value(), ReportConstants.PAGE_HEADER_TEXT_FONT);
                else
                    chunk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);

                headingPhrase = new PdfPCell(new Phrase(chunk));
                headingPhrase.HorizontalAlignment = Element.ALIGN_CENTER;
                headingPhrase.Border = Rectangle.NO_BORDER;
                headingPhrase.PaddingTop = 5;
                table.AddCell(headingPhrase);
            }

            // Pads to eight cells so the second row is complete, since PdfPTable leaves out a
            // partly filled row. With five entries, counter ends at 5 and three blank cells are
            // added.
            for (int i = counter; i < 8; i++)
            {
                chunk = new Chunk(" ", ReportConstants.PAGE_HEADER_TEXT_FONT);
                headingPhrase = new PdfPCell(new Phrase(chunk));
                headingPhrase.HorizontalAlignment = Element.ALIGN_CENTER;
                headingPhrase.Border = Rectangle.NO_BORDER;
                headingPhrase.PaddingTop = 5;
                table.AddCell(headingPhrase);
            }

            headingPhrase = new PdfPCell(new Phrase(new Chunk(" ")));
            headingPhrase.HorizontalAlignment = Element.ALIGN_RIGHT;
            headingPhrase.Colspan = 4;
            headingPhrase.Border = Rectangle.NO_BORDER;
            headingPhrase.PaddingTop = 5;
            headingPhrase.BorderColorTop = iTextSharp.text.Color.BLACK;
            headingPhrase.BorderWidthTop = 1f;
            table.AddCell(headingPhrase);

            phrase.Clear();
            phrase.Add(table);

            HeaderFooter header = new HeaderFooter(phrase, false);
            header.DisableBorderSide(Rectangle.TOP_BORDER | Rectangle.BOTTOM_BORDER);

            document.Header = header;

        }

        /// <summary>
        /// Header with an image scaled into a 528 x 75 point box, followed by the title on its own
        /// line and a bottom border.
        /// </summary>
        private void ImagePageHeader()
        {

            Phrase phrase = new Phrase();			
            
            try
            {
				// A failure while loading or placing the image is shown in a message box, and the
				// header continues with the title alone.
				iTextSharp.text.Image img = iTextSharp.text.Image.GetInstance(Header);

                float imagewidth = img.Width;
                float imageheight = img.Height;
                img.Alignment = Element.ALIGN_MIDDLE;


                // These are the scale factors that fit the image within 528 x 75 points.
                float widthRatio = 528 / imagewidth;
                float heightRatio = 75 / imageheight;

                float ratio;

                // The smaller ratio is used so that both dimensions fit and the proportions stay
                // the same. A 1056 x 100 image gives ratios 0.5 and 0.75, so it is scaled to 50
                // percent, 528 x 50. Small images are enlarged the same way: 264 x 25 gives 2 and
                // 3, so 200 percent.
                if (heightRatio >= widthRatio)
                    ratio = widthRatio;
                else
                    ratio = heightRatio;

                float resize_width = imagewidth * ratio;
                float resize_height = imageheight * ratio;

                img.ScalePercent(ratio * 100);

                PdfPTable tableimage = new PdfPTable(1);
                tableimage.WidthPercentage = 100;

                PdfPCell cell = new PdfPCell(img, false);
                cell.HorizontalAlignment = Element.ALIGN_CENTER;
                cell.VerticalAlignment = Element.ALIGN_TOP;
                cell.Border = Rectangle.NO_BORDER;

                tableimage.AddCell(cell);
                phrase.Add(tableimage);

            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }


            Chunk chunk = null;
            Anchor anchor = null;

            if (StageNote == "Default" || StageNote == null || StageNote == "")
            {
                // The leading newline puts the title on the line below the image.
                chunk = new Chunk("\n"+ReportName, ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chunk);
                anchor.Name = ReportName;
            }
            else
            {
                chunk = new Chunk("\nStage : " + StageNote + " (" + ReportName + ")", ReportConstants.PAGE_HEADER_TITLE_FONT);
                anchor = new Anchor(chunk);
                anchor.Name = ReportName + " - " + StageNote;
            }

            phrase.Add(chunk);


            


            HeaderFooter header = new HeaderFooter(phrase, false);
            // Unlike the table headers, this header keeps a single bottom line and centers its
            // content.
            header.Border = Rectangle.BOTTOM_BORDER;
            header.Alignment = Element.ALIGN_CENTER;

            document.Header = header;







        }


        /// <summary>
        /// Signature footer: audit-trail reports get Generated by and Checked by lines with blank
        /// space to write in, and other reports get underlined Performed by and Reviewed by lines.
        /// Both end with blank lines.
        /// </summary>
        private void FixedPageFooter()
        {

            if (ReportInputs.IsAuditTrailDLLReport)
            {
                Phrase phrase = new Phrase("", ReportConstants.PAGE_FOOTER_FONT);
                phrase.Add("Generated by:                                                            Date:          ");
                phrase.Add("\n\n");
                phrase.Add("Checked by:                                                               Date:          ");
                phrase.Add("\n\n");

                document.Footer = new HeaderFooter(phrase, false);



            }
            else
            {
                Phrase phrase = new Phrase("", ReportConstants.PAGE_FOOTER_FONT);
                phrase.Add("Performed by:___________________________ Date:__________");
                phrase.Add("\n\n");
                phrase.Add("Reviewed  by:___________________________ Date:__________");
                phrase.Add("\n\n");

                document.Footer = new HeaderFooter(phrase, false);
            }

        }

        /// <summary>
        /// Footer of three empty lines, which gives the footer area height but no text.
        /// </summary>
        private void FixedPageFooterWithReportInfo()
        {

            Phrase phrase = new Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrase.Add("\n\n\n");

            document.Footer = new HeaderFooter(phrase, false);


        }


        /// <summary>
        /// Footer of the Footer text followed by two blank lines, with no page number.
        /// </summary>
        private void CustomPageFooter()
        {

            Phrase phrase = new Phrase("", ReportConstants.PAGE_FOOTER_FONT);
            phrase.Add(Footer);
            phrase.Add("\n\n");

            document.Footer = new HeaderFooter(phrase, false);




        }


    }
}
