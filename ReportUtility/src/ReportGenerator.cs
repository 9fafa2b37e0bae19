using System;
using System.Collections.Generic;
using System.Data;
using System.IO;
using System.Text;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil
{
    /// <summary>
    /// Writes a whole report, as a PDF file or as an HTML page, from the inputs below. Set
    /// ReportConstants.REPORT_TEMPLATES before making each stage's reports with
    /// ReportTypes.GetInstance, and set each report's SelectedChannels (bit i for channel column
    /// i + 1 of BatchDataTable) before generating. A report that GetInstance gave as null (a
    /// kind or template with no form) is skipped, and so are a title page or a header that the
    /// template lacks. Errors are left to the caller.
    /// </summary>
    public class ReportGenerator
    {
        #region Properties

        public ReportInputs ReportInputs { get; set; } = new ReportInputs();

        public BatchInfo BatchInfo { get; set; } = new BatchInfo();

        public List<DeviceInfo> DeviceInfo { get; set; } = new List<DeviceInfo>();

        /// <summary>
        /// The stages in order, each with its reports in order. A stage other than "Default" has
        /// its window clamped to the readings; the "Default" stage keeps the times given.
        /// </summary>
        public List<StageInfo> StageInfo { get; set; } = new List<StageInfo>();

        /// <summary>
        /// The readings: column 0 the time in ReportConstants.DATE_TIME_FORMAT, then one column
        /// per channel. Needed by every report; each stage cuts it to its window and interval.
        /// </summary>
        public DataTable BatchDataTable { get; set; }

        /// <summary>
        /// One column per channel; rows as the ReportConstants.CHANNELDATATABLE_*_INDEX say:
        /// device, channel number, name, tag, unit. Read by the data report's column captions.
        /// </summary>
        public DataTable ChannelDataTable { get; set; }

        /// <summary>
        /// One column per channel; rows 0 and 1 the two alarm limits, an optional row 2 the input
        /// type (POT_FR_CONTACT and TTL_LEVEL are digital). Read by the data report and graph.
        /// </summary>
        public DataTable AlarmDataTable { get; set; }

        /// <summary>
        /// The custom report's table as shown; a row whose column 0 is "TAG" is shaded. A report
        /// named "Data with Tags" reads column 1 as the time and pages the other columns. A
        /// report given a table of its own (ReportTypes.CustomDataTable) keeps it, so one PDF
        /// can hold several custom tables.
        /// </summary>
        public DataTable CustomDataTable { get; set; }

        /// <summary>
        /// Graph markers, one per row: time, label.
        /// </summary>
        public DataTable MarkerDataTable { get; set; }

        /// <summary>
        /// Graph annotations, one per row: time, value, text.
        /// </summary>
        public DataTable AnnotationDataTable { get; set; }

        public ReportConstants.HeaderType HeaderType { get; set; }

        /// <summary>
        /// Items of the CUSTOM page header; the first 8 are shown.
        /// </summary>
        public List<HeaderField> HeaderFields { get; set; } = new List<HeaderField>();

        /// <summary>
        /// Path of the IMAGE page header's picture.
        /// </summary>
        public string Header { get; set; }

        /// <summary>
        /// Text of the page footer, unless IsFixedFooter or
        /// ReportInputs.IsFixedPageFooterWithReportInfo is set.
        /// </summary>
        public string Footer { get; set; } = "";

        /// <summary>
        /// A footer with lines for the performer's and reviewer's signatures.
        /// </summary>
        public bool IsFixedFooter { get; set; }

        /// <summary>
        /// With ReportInputs.IsFixedPageFooterWithReportInfo: the generated and reviewed sign-off
        /// on every page, or on the last page only.
        /// </summary>
        public ReportConstants.ReportInfoOn ReportInfoOn { get; set; }

        /// <summary>
        /// Path of a graph picture (PNG) that the PDF shows on a page of its own after the stages'
        /// reports, under the last report's header, scaled to the page width. None when null.
        /// </summary>
        public string GraphImagePath { get; set; }

        #endregion

        #region Methods

        /// <summary>
        /// Writes the PDF: the title page unless ReportInputs.IsTittlePageSkip, then each stage's
        /// reports, each under a header naming it, then the graph picture if any, with
        /// "Page n of N" on every page.
        /// </summary>
        public void GeneratePDF(string sPdfPath)
        {
            ReportFormat reportFormat = new ReportFormat();
            List<KeyValuePair<Stage, ReportTypes>> lstReports = getReports(reportFormat, null);
            Header_Footer headerFooter = Header_Footer.GetInstance(ReportConstants.ReportFormat.PDF);
            TitleReport titleReport = ReportInputs.IsTittlePageSkip ? null : TitleReport.GetInstance(ReportConstants.ReportFormat.PDF);
            // A header set before Open is on the first page, so it is set there only when no
            // title page comes first.
            bool bHeaderOnFirstPage = headerFooter != null && titleReport == null && lstReports.Count > 0;

            float[] margins = ReportConstants.PORTRAIT_PAGE_MARGINS;
            Rectangle pageSize = PageSize.A4;
            Document document = new Document(pageSize, pageSize.Width * margins[ReportConstants.LEFT_MARGIN_INDEX], pageSize.Width * margins[ReportConstants.RIGHT_MARGIN_INDEX],
                                              pageSize.Height * margins[ReportConstants.TOP_MARGIN_INDEX], pageSize.Height * margins[ReportConstants.BOTTOM_MARGIN_INDEX]);
            using (FileStream stream = new FileStream(sPdfPath, FileMode.Create))
            {
                PdfWriter writer = PdfWriter.GetInstance(document, stream);
                ReportUtilityEventHelper eventHelper = new ReportUtilityEventHelper();
                eventHelper.IsSecureVersion = ReportInputs.IsSecureVersion;
                eventHelper.IsReportInfoOn = ReportInputs.IsFixedPageFooterWithReportInfo && ReportInfoOn == ReportConstants.ReportInfoOn.AllPage;
                writer.PageEvent = eventHelper;

                if (headerFooter != null)
                {
                    headerFooter.HeaderType = HeaderType;
                    headerFooter.BatchInfo = BatchInfo;
                    headerFooter.lstHeader = HeaderFields;
                    headerFooter.Header = Header;
                    headerFooter.Footer = Footer;
                    headerFooter.IsFixedFooter = IsFixedFooter;
                    headerFooter.ReportInputs = ReportInputs;
                    if (bHeaderOnFirstPage) setHeaderFooter(headerFooter, lstReports[0], document);
                }

                document.Open();
                if (bHeaderOnFirstPage) writer.PageEvent = new FirstPageHeader(writer);
                if (titleReport != null)
                {
                    setInputs(titleReport, reportFormat);
                    titleReport.Generate(document);
                }

                foreach (KeyValuePair<Stage, ReportTypes> stageReport in lstReports)
                {
                    // The report's next new page takes the header set here.
                    if (headerFooter != null) setHeaderFooter(headerFooter, stageReport, document);
                    stageReport.Value.Generate(document);
                }
                if (GraphImagePath != null)
                {
                    Image graph = Image.GetInstance(File.ReadAllBytes(GraphImagePath));
                    graph.ScaleToFit(document.Right - document.Left, document.Top - document.Bottom);
                    document.NewPage();
                    document.Add(graph);
                }

                // The sign-off is drawn on each page ended while it is on, so turning it on now
                // puts it on the last page only.
                if (ReportInputs.IsFixedPageFooterWithReportInfo) eventHelper.IsReportInfoOn = true;
                document.Close();
            }
        }

        /// <summary>
        /// Writes the HTML page: the template's text around each report's section. Graph images
        /// are saved in the folder Images beside the page, where the page finds them. Templates
        /// FORMAT_3 and FORMAT_4 use page template 3, the others page template 1.
        /// </summary>
        public void GenerateHTML(string sHtmlPath)
        {
            string sImagePath = Path.Combine(Path.GetDirectoryName(Path.GetFullPath(sHtmlPath)), "Images") + Path.DirectorySeparatorChar;
            Directory.CreateDirectory(sImagePath);

            bool bTemplate3 = ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_3 || ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_4;
            string sTemplate = bTemplate3 ? ReportUtility.Properties.Resources.HtmlReportTemplate_3 : ReportUtility.Properties.Resources.HtmlReportTemplate_1;
            string[] templateParts = sTemplate.Split(new string[] { "{STAGE}" }, StringSplitOptions.None);

            StringBuilder htmlPage = new StringBuilder(templateParts[0]);
            foreach (KeyValuePair<Stage, ReportTypes> stageReport in getReports(new ReportFormat(), sImagePath))
                htmlPage.Append(stageReport.Value.Generate());
            htmlPage.Append(templateParts[templateParts.Length - 1]);

            File.WriteAllText(sHtmlPath, htmlPage.ToString(), ReportInputs.Encoding);
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Each stage's reports, in order, with the stage's readings and the common inputs handed
        /// to each. A null report is left out.
        /// </summary>
        private List<KeyValuePair<Stage, ReportTypes>> getReports(ReportFormat reportFormat, string sImagePath)
        {
            List<KeyValuePair<Stage, ReportTypes>> lstReports = new List<KeyValuePair<Stage, ReportTypes>>();
            foreach (StageInfo stageInfo in StageInfo)
            {
                Stage stage = new Stage();
                stage.StartTime = stageInfo.StartTime;
                stage.EndTime = stageInfo.EndTime;
                stage.Interval = stageInfo.Interval;
                stage.Note = stageInfo.Note;
                stage.ReportTypes = stageInfo.ReportTypes;
                // Clamps the window, then keeps the rows in it at the interval.
                stage.BatchDataTable = BatchDataTable;

                foreach (ReportTypes report in stage.ReportTypes)
                {
                    if (report == null) continue;
                    report.Stage = stage;
                    setInputs(report, reportFormat);
                    // These setters keep the report's SelectedChannels only.
                    report.BatchDataTable = stage.BatchDataTable;
                    report.ChannelDataTable = ChannelDataTable;
                    report.AlarmDataTable = AlarmDataTable;
                    if (report.CustomDataTable == null) report.CustomDataTable = CustomDataTable;
                    report.MarkerDataTable = MarkerDataTable;
                    report.AnnotationDataTable = AnnotationDataTable;
                    report.ReportImagePath = sImagePath;
                    report.ReportImageWebPath = "";
                    lstReports.Add(new KeyValuePair<Stage, ReportTypes>(stage, report));
                }
            }
            return lstReports;
        }

        private void setInputs(ReportTypes report, ReportFormat reportFormat)
        {
            report.ReportInputs = ReportInputs;
            report.BatchInfo = BatchInfo;
            report.DeviceInfo = DeviceInfo;
            report.ReportFormat = reportFormat;
        }

        private void setHeaderFooter(Header_Footer headerFooter, KeyValuePair<Stage, ReportTypes> stageReport, Document document)
        {
            headerFooter.StageNote = stageReport.Key.Note;
            headerFooter.ReportName = stageReport.Value.ReportName;
            headerFooter.BatchDataTable = stageReport.Key.BatchDataTable;
            headerFooter.SetHeader(document);
            headerFooter.SetFooter(document);
        }

        #endregion

        /// <summary>
        /// A page header's tables are drawn in the writer's direct content, so a first page
        /// holding only its header is not empty, and the first report's new page would leave it
        /// blank. This takes the header off the first page at Open and puts it back under that
        /// page's content when the page ends.
        /// </summary>
        private class FirstPageHeader : PdfPageEventHelper
        {
            private PdfContentByte headerContent;

            internal FirstPageHeader(PdfWriter writer)
            {
                headerContent = writer.DirectContentUnder.Duplicate;
                headerContent.Add(writer.DirectContentUnder);
                headerContent.Add(writer.DirectContent);
                writer.DirectContentUnder.Reset();
                writer.DirectContent.Reset();
            }

            public override void OnEndPage(PdfWriter writer, Document document)
            {
                if (writer.PageNumber == 1) writer.DirectContentUnder.Add(headerContent);
            }
        }
    }
}
