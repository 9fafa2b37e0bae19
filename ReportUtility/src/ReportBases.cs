using System;
using iTextSharp.text;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// The data report: the readings as a table, one column per channel, with a date row at each
    /// new day. Only template FORMAT_2 has a form, and only as PDF; any other choice gives null.
    /// </summary>
    internal abstract class DataReport : ReportTypes
    {
        internal static DataReport GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            if (reportFormat == ReportConstants.ReportFormat.PDF && ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_2)
                return new DataReport_PDF_Format_2();
            return null;
        }

        /// <summary>
        /// The PDF form has no HTML section.
        /// </summary>
        internal override string Generate()
        {
            return string.Empty;
        }

        public override string ReportName { get; set; } = ReportConstants.getReportTitle(ReportConstants.ReportType.DATA_REPORT);
    }

    /// <summary>
    /// The data graph: the readings drawn as a line chart, saved as an image that the HTML page
    /// shows. Forms exist for HTML only: FORMAT_1 uses template 1, FORMAT_3 template 3, and
    /// FORMAT_4 the template-3 form that always draws markers and annotations.
    /// </summary>
    internal abstract class DataGraph : ReportTypes
    {
        internal static DataGraph GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            if (reportFormat != ReportConstants.ReportFormat.HTML) return null;
            switch (ReportConstants.REPORT_TEMPLATES)
            {
                case ReportConstants.ReportTemplates.FORMAT_1: return new DataGraph_HTML_Format_1_3();
                case ReportConstants.ReportTemplates.FORMAT_3: return new DataGraph_HTML_Format_3();
                case ReportConstants.ReportTemplates.FORMAT_4: return new DataGraph_HTML_Format_3_3();
                default: return null;
            }
        }

        /// <summary>
        /// The HTML forms save the graph as an image file for the page; they add nothing to a PDF.
        /// </summary>
        internal override void Generate(Document document)
        {
        }

        /// <summary>
        /// Image size in pixels of the template-3 forms; Format_1_3 always draws 700 x 400.
        /// </summary>
        internal int Width { get; set; } = 700;

        internal int Height { get; set; } = 400;

        public override string ReportName { get; set; } = ReportConstants.getReportTitle(ReportConstants.ReportType.DATA_GRAPH);
    }

    /// <summary>
    /// The custom report: CustomDataTable as given, TAG rows shaded. PDF forms for FORMAT_1 to
    /// FORMAT_3, HTML forms for FORMAT_1 and FORMAT_2 (whose HTML form is empty).
    /// </summary>
    internal abstract class CustomReport : ReportTypes
    {
        internal static CustomReport GetInstance(ReportConstants.ReportFormat reportFormat)
        {
            ReportConstants.ReportTemplates template = ReportConstants.REPORT_TEMPLATES;
            if (reportFormat == ReportConstants.ReportFormat.PDF)
            {
                if (template == ReportConstants.ReportTemplates.FORMAT_1) return new CustomReport_PDF_Format_1();
                if (template == ReportConstants.ReportTemplates.FORMAT_2) return new CustomReport_PDF_Format_2();
                if (template == ReportConstants.ReportTemplates.FORMAT_3) return new CustomReport_PDF_Format_3();
            }
            else if (reportFormat == ReportConstants.ReportFormat.HTML)
            {
                if (template == ReportConstants.ReportTemplates.FORMAT_1) return new CustomReport_HTML_Format_1();
                if (template == ReportConstants.ReportTemplates.FORMAT_2) return new CustomReport_HTML_Format_2();
            }
            return null;
        }

        /// <summary>
        /// A PDF form has no HTML section.
        /// </summary>
        internal override string Generate()
        {
            return string.Empty;
        }

        /// <summary>
        /// An HTML form adds nothing to a PDF.
        /// </summary>
        internal override void Generate(Document document)
        {
        }

        public override string ReportName { get; set; } = ReportConstants.getReportTitle(ReportConstants.ReportType.CUSTOM_REPORT);
    }

    // The report kinds below have no form yet: GetInstance gives null for every format, as
    // ReportTypes.GetInstance does for a type it lacks, and the caller skips them.

    internal abstract class AlarmReport : ReportTypes
    {
        internal static AlarmReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class AlarmDataReport : ReportTypes
    {
        internal static AlarmDataReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class StatisticalCalculationsReport : ReportTypes
    {
        internal static StatisticalCalculationsReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class IntervalCalculationsReport : ReportTypes
    {
        internal static IntervalCalculationsReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class LethalityHoldTimeReport : ReportTypes
    {
        internal static LethalityHoldTimeReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class HoldTimeReport : ReportTypes
    {
        internal static HoldTimeReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class MKTReport : ReportTypes
    {
        internal static MKTReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class EventReport : ReportTypes
    {
        internal static EventReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }

    internal abstract class AudittrailReport : ReportTypes
    {
        internal static AudittrailReport GetInstance(ReportConstants.ReportFormat reportFormat) { return null; }
    }
}
