using System.Collections.Generic;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// The title page: report title, company, notes, batch details and the data loggers. PDF
    /// forms exist for FORMAT_2 and FORMAT_3; any other choice gives null and no title page.
    /// </summary>
    internal abstract class TitleReport : ReportTypes
    {
        internal static TitleReport GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            if (reportFormat != ReportConstants.ReportFormat.PDF) return null;
            if (ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_2) return new TitleReport_PDF_Format_2();
            if (ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_3) return new TitleReport_PDF_Format_3();
            return null;
        }

        /// <summary>
        /// Page margins as fractions of the page size, indexed by the *_MARGIN_INDEX constants.
        /// </summary>
        internal float[] Margins { get; set; } = ReportConstants.TITLE_PAGE_MARGINS;
    }
}
