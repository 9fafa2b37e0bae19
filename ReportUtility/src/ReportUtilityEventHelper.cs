/*
 * Draws page footers for an iTextSharp PDF through writer page events. OnOpenDocument prepares the
 * font, the direct content layer and a small template. Each OnEndPage writes "Page N of " and
 * places that template right after it. OnCloseDocument then writes the page total into the
 * template, so every page shows the same total. The two setters choose the footer style: a centred
 * black page number, or a grey one with a printed-by stamp, plus a generated/reviewed block while
 * IsReportInfoOn is true.
 */
using iTextSharp.text;
using iTextSharp.text.pdf;
using System;
using System.Windows.Forms;
using System.Drawing;
using System.Globalization;

namespace com.dalrodor.reportutil
{
    public class ReportUtilityEventHelper : PdfPageEventHelper
    {
        #region Variables

        private iTextSharp.text.pdf.PdfContentByte objContentByte;
        private iTextSharp.text.pdf.PdfTemplate objTemplate;
        private iTextSharp.text.pdf.PdfTemplate objTemplateForLastPage;
        private iTextSharp.text.pdf.BaseFont objBaseFont = null;
        /// <summary>
        /// Set through IsReportInfoOn. While it is true, each later page gets the
        /// generated/reviewed block and the centred page number.
        /// </summary>
        private bool bLastPage = false;
        /// <summary>
        /// Set through IsSecureVersion. It only matters while bLastPage is false, where it switches
        /// to the grey footer with the print stamp.
        /// </summary>
        private bool isSecureVersion = false;
        /// <summary>
        /// Replaced in OnOpenDocument, so the printed-by stamp shows the time the document was
        /// opened, the same on all pages.
        /// </summary>
        private DateTime dtPrintTime = DateTime.Now;

        #endregion

        #region Event Methods

        // we override the onOpenDocument method
        public override void OnOpenDocument(iTextSharp.text.pdf.PdfWriter writer, Document document)
        {
            // This must run before any page ends, because the footer code uses these fields. A
            // failure is shown in a message box and swallowed, leaving the fields unset.
            try
            {
                dtPrintTime = System.DateTime.Now;
                objBaseFont = iTextSharp.text.pdf.BaseFont.CreateFont("Helvetica", iTextSharp.text.pdf.BaseFont.CP1252, iTextSharp.text.pdf.BaseFont.NOT_EMBEDDED);
                objContentByte = writer.DirectContent;
                // This one template is shared by the footers of all pages and stays empty until
                // OnCloseDocument writes the total.
                objTemplate = objContentByte.CreateTemplate(50, 50);
                objTemplateForLastPage = objContentByte.CreateTemplate(document.PageSize.Width, 50);
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString(), "Error");
            }
        }

        public override void OnStartPage(iTextSharp.text.pdf.PdfWriter writer, Document document)
        {
            //Will apply on all pages
        }
        
        public override void OnEndPage(iTextSharp.text.pdf.PdfWriter writer, Document document)
        {
            base.OnEndPage(writer, document);
            // The report-info block is drawn before the page number on the same page.
            if (bLastPage) FooterOnLastPage(writer, document);

            if (!isSecureVersion || bLastPage)
            {
                int pageN = writer.PageNumber;

                String text = "Page " + pageN + " of ";
                float len = objBaseFont.GetWidthPoint(text, 8);

                iTextSharp.text.Rectangle pageSize = document.PageSize;
                objContentByte.SetRGBColorFill(0, 0, 0);
                objContentByte.BeginText();
                objContentByte.SetFontAndSize(objBaseFont, 8);
                // The text starts at page width / 2 - 25 from the left edge, 15 points above the
                // bottom. On a 595-point-wide page it starts at 272.5.
                objContentByte.SetTextMatrix(pageSize.GetLeft(pageSize.Width / 2 - 25), pageSize.GetBottom(15));
                objContentByte.ShowText(text);
                objContentByte.EndText();
                // The shared template is placed right after the measured text width, so the total
                // reads as the last word of "Page N of ".
                objContentByte.AddTemplate(objTemplate, pageSize.GetLeft(pageSize.Width / 2 - 25) + len, pageSize.GetBottom(15));
            }
            else
            {
                int pageN = writer.PageNumber;
                String text = "Page " + pageN + " of ";
                float len = objBaseFont.GetWidthPoint(text, 8);

                iTextSharp.text.Rectangle pageSize = document.PageSize;
                // Components run from 0 to 255, so this gives a mid grey.
                objContentByte.SetRGBColorFill(100, 100, 100);
                objContentByte.BeginText();
                objContentByte.SetFontAndSize(objBaseFont, 8);
                objContentByte.SetTextMatrix(pageSize.GetLeft(40), pageSize.GetBottom(15));
                objContentByte.ShowText(text);
                objContentByte.EndText();
                objContentByte.AddTemplate(objTemplate, pageSize.GetLeft(40) + len, pageSize.GetBottom(15));

                objContentByte.BeginText();
                objContentByte.SetFontAndSize(objBaseFont, 8);
                // Right-aligned, so the stamp ends 40 points inside the right edge whatever its
                // length.
                objContentByte.ShowTextAligned(Element.ALIGN_RIGHT, "Printed by " + ReportConstants.sReportGeneratedBy +
                                               " on " + dtPrintTime.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture),
                                               pageSize.GetRight(40), pageSize.GetBottom(15), 0);
                objContentByte.EndText();
            }
        }

        public override void OnCloseDocument(iTextSharp.text.pdf.PdfWriter writer, Document document)
        {
            base.OnCloseDocument(writer, document);

            objTemplate.BeginText();
            objTemplate.SetFontAndSize(objBaseFont, 8);
            objTemplate.SetTextMatrix(0, 0);
            // At close the writer's page number is one past the last page, so subtracting one
            // gives the total. Writing it here fills every page that placed this template.
            objTemplate.ShowText("" + (writer.PageNumber - 1));
            objTemplate.EndText();
        }

        #endregion

        #region Properties

        public bool IsReportInfoOn { set { bLastPage = value; } }

        public bool IsSecureVersion { set { isSecureVersion = value; } }

        #endregion

        #region Private Methods

        /// <summary>
        /// Lays out two rows, 40 and 15 points above the bottom. Generated date and by sit at 33
        /// from the left, and reviewed date and by are right-aligned 25 from the right edge. The
        /// centred page number shares the lower row.
        /// </summary>
        private void FooterOnLastPage(iTextSharp.text.pdf.PdfWriter writer, Document document)
        {
            iTextSharp.text.Rectangle pageSize = document.PageSize;

            objContentByte.SetRGBColorFill(0, 0, 0);
            // Resizes the box of the shared page-count template to the page width and 150 points
            // high.
            objTemplate.Width = pageSize.Width;
            objTemplate.Height = 150;

            PdfTemplate footerTemplate = objContentByte.CreateTemplate(pageSize.Width, 150);

            objContentByte.BeginText();
            objContentByte.SetFontAndSize(objBaseFont, 8);
            objContentByte.SetTextMatrix(pageSize.GetLeft(33), pageSize.GetBottom(40));
            // Uses the time at which this page ends, unlike the printed-by stamp, which uses the
            // open time.
            objContentByte.ShowText("Generated Date : " + System.DateTime.Now.ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture));
            objContentByte.EndText();
            objContentByte.AddTemplate(objTemplateForLastPage, pageSize.GetLeft(33), pageSize.GetBottom(30));

            objContentByte.BeginText();
            objContentByte.SetFontAndSize(objBaseFont, 8);
            // Trailing spaces count toward the right-aligned width, so the label ends well left of
            // the margin and leaves blank space after it.
            objContentByte.ShowTextAligned(Element.ALIGN_RIGHT, "Reviewed Date :                                             ", pageSize.GetRight(25), pageSize.GetBottom(40), 0);
            objContentByte.EndText();

            objContentByte.BeginText();
            objContentByte.SetFontAndSize(objBaseFont, 8);
            objContentByte.ShowTextAligned(Element.ALIGN_RIGHT, "Reviewed By :                                                ", pageSize.GetRight(25), pageSize.GetBottom(15), 0);
            objContentByte.EndText();

            objContentByte.BeginText();
            objContentByte.SetFontAndSize(objBaseFont, 8);
            objContentByte.SetTextMatrix(pageSize.GetLeft(33), pageSize.GetBottom(15));
            objContentByte.ShowText("Generated By : " + ReportConstants.sReportGeneratedBy);
            objContentByte.EndText();
        }

        #endregion
    }
}
