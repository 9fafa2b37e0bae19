using System.Collections.Generic;
using System.Data;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Sets the running page header and footer of a PDF report. The header takes effect from the
    /// next new page, so it is set before each report's first page. PDF forms exist for
    /// FORMAT_1, FORMAT_3 and FORMAT_4; any other choice gives null and pages without them.
    /// </summary>
    internal abstract class Header_Footer
    {
        internal static Header_Footer GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            if (reportFormat != ReportConstants.ReportFormat.PDF) return null;
            switch (ReportConstants.REPORT_TEMPLATES)
            {
                case ReportConstants.ReportTemplates.FORMAT_1: return new HeaderFooter_PDF_Format_1();
                case ReportConstants.ReportTemplates.FORMAT_3: return new HeaderFooter_PDF_Format_3();
                case ReportConstants.ReportTemplates.FORMAT_4: return new HeaderFooter_PDF_Format_4();
                default: return null;
            }
        }

        internal abstract void SetHeader(iTextSharp.text.Document document);

        internal abstract void SetFooter(iTextSharp.text.Document document);

        internal ReportConstants.HeaderType HeaderType { get; set; }

        /// <summary>
        /// The stage's note; null, "" and "Default" all mean no stage in the header title.
        /// </summary>
        internal string StageNote { get; set; }

        internal string ReportName { get; set; }

        /// <summary>
        /// The stage's readings; the custom headers of formats 3 and 4 need at least one row.
        /// </summary>
        internal DataTable BatchDataTable { get; set; }

        internal BatchInfo BatchInfo { get; set; }

        /// <summary>
        /// The custom header's items; the first 8 fill two rows of four.
        /// </summary>
        internal List<HeaderField> lstHeader { get; set; }

        /// <summary>
        /// Path of the header image.
        /// </summary>
        internal string Header { get; set; }

        /// <summary>
        /// Text of the custom footer.
        /// </summary>
        internal string Footer { get; set; }

        internal bool IsFixedFooter { get; set; }

        /// <summary>
        /// The report inputs' setting: the footer keeps blank room for the sign-off that
        /// ReportUtilityEventHelper draws.
        /// </summary>
        internal bool IsFixedPageFooterWithReportInfo
        {
            get { return ReportInputs.IsFixedPageFooterWithReportInfo; }
        }

        internal ReportInputs ReportInputs { get; set; }
    }
}
