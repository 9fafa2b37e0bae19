/*
 * Stability & Uniformity report family. GetInstance picks a PDF or HTML subclass by format, and
 * the base keeps a settable report name that defaults to "Stability & Uniformity". In both
 * subclasses the document overload draws nothing and the string overload returns an empty string.
 */
using iTextSharp.text;
using iTextSharp.text.html;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    internal abstract class StabilityUniformityReport : ReportTypes
    {
        private string strReportName = "Stability & Uniformity";

        /// <summary>
        /// Any format other than PDF or HTML returns null, which ReportTypes.GetInstance hands
        /// straight back to its caller.
        /// </summary>
        internal static StabilityUniformityReport GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            if (reportFormat == ReportConstants.ReportFormat.PDF)
            {
                return new StabilityUniformityReport_PDF_Format_1();
            }
            else if (reportFormat == ReportConstants.ReportFormat.HTML)
            {
                return new StabilityUniformityReport_HTML_Format_1();
            }
            return null;
        }

        #region Properties

        public override string ReportName
        {
            get
            {
                return strReportName;
            }
            set
            {
                strReportName = value;
            }
        }

        #endregion
    }

    /// <summary>
    /// HTML form: it writes nothing to the document and returns an empty string.
    /// </summary>
    internal class StabilityUniformityReport_HTML_Format_1 : StabilityUniformityReport
    {
        internal override void Generate(Document document)
        {
        }

        internal override string Generate()
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// PDF form: like the HTML form, it draws nothing and returns an empty string.
    /// </summary>
    internal class StabilityUniformityReport_PDF_Format_1 : StabilityUniformityReport
    {
        internal override void Generate(Document document)
        {
        }

        internal override string Generate()
        {
            return string.Empty;
        }
    }
}
