/*
 * Produces the graph section of an HTML report: each class takes the {DATA_GRAPH} section from an
 * embedded template, fills in the stage name and report type, and renders the batch data as a line
 * chart through Graph.getGraph. The chart is saved as a PNG under ReportImagePath, and
 * {GRAPH_IMAGE_SOURCE} is pointed at the same file name under ReportImageWebPath + "Images/". The
 * classes differ in template, in whether markers and annotations go to the chart, and in image
 * size. A failed save is shown in a message box, and the HTML is returned anyway.
 */
using System;


using System.Drawing;
using System.Drawing.Imaging;
using System.Windows.Forms;
using System.Data.SqlClient;

using com.dalrodor.reportutil;

using GraphicsUtility.CLASS;

using iTextSharp.text;
using iTextSharp.text.pdf;

namespace com.dalrodor.reportutil {
    /// <summary>
    /// Uses template 1 and a fixed 700 by 400 image; markers are drawn only when requested and
    /// present, and tag graphs get their own file name.
    /// </summary>
    class DataGraph_HTML_Format_1_3 : DataGraph {
        internal override String Generate() {
            String htmlReport = ReportUtility.Properties.Resources.HtmlReportTemplate_1;
            if (htmlReport != "") {
                // {STAGE} and then {DATA_GRAPH} cut the template as in the custom report; without
                // those markers the indexing throws.
                String[] templateStage01 = htmlReport.Split(new String[] { "{STAGE}" }, StringSplitOptions.None);
                String tempContent = templateStage01[1];
                String[] templateDataGraph = (tempContent.Split(new String[] { "{DATA_GRAPH}" }, StringSplitOptions.None));
                String templateDataGraph01 = templateDataGraph[1];

                // "Default" leaves the stage name empty and the report name bare; any other note
                // is shown as "Stage : " plus the note, with the name in parentheses.
                if (Stage.Note == "Default") {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "");
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", ReportName);
                }
                else {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "Stage : " + Stage.Note);
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", "(" + ReportName + ")");
                }

                #region Data Graph Generation

                Graph graph = new Graph();
                ZedGraph.ZedGraphControl graphControl = null;
                // MarkerDataTable and true go to getGraph only when the marker table is non-null
                // and IsGraphWithMarker is set; otherwise null and false are passed.
                // AnnotationDataTable is passed in both cases.
                if ((MarkerDataTable == null) || (!IsGraphWithMarker))
                    graphControl = graph.getGraph(BatchDataTable, AlarmDataTable, null, "", GraphicsUtility.UI.GraphConstants.ChartType.LINE, false, false, AnnotationDataTable, ReportConstants.DATE_TIME_FORMAT);
                else
                    graphControl = graph.getGraph(BatchDataTable, AlarmDataTable, MarkerDataTable, "", GraphicsUtility.UI.GraphConstants.ChartType.LINE, true, false, AnnotationDataTable, ReportConstants.DATE_TIME_FORMAT);

                // The size is set before GetImage is called.
                graphControl.Height = 400;
                graphControl.Width = 700;

                System.Drawing.Image graphImage = graphControl.GetImage();
                iTextSharp.text.Image reportImage = iTextSharp.text.Image.GetInstance((byte[])new ImageConverter().ConvertTo(graphImage, typeof(byte[])));

                // A failure to save is shown; the HTML still points at the image path even if no
                // file was written there.
                try {
                    // The exact name "Tag Data Graph" selects strTagDataGraphName; the same test
                    // below must pick the same name for the image source.
                    if (ReportName == "Tag Data Graph")
                        graphImage.Save(ReportImagePath + ReportConstants.strTagDataGraphName, ImageFormat.Png);
                    else
                        graphImage.Save(ReportImagePath + ReportConstants.strDataGraphName, ImageFormat.Png);
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.ToString());
                }
                // The image and the control are disposed after the save attempt, whether or not it
                // failed.
                graphImage.Dispose();
                graphControl.Dispose();
                #endregion Data Graph Generation
                // This file name must match the one saved above; only the base differs, a file
                // path for saving and a web path plus "Images/" for the page.
                if (ReportName == "Tag Data Graph")
                    templateDataGraph01 = templateDataGraph01.Replace("{GRAPH_IMAGE_SOURCE}", ReportImageWebPath + "Images/" + ReportConstants.strTagDataGraphName);
                else
                    templateDataGraph01 = templateDataGraph01.Replace("{GRAPH_IMAGE_SOURCE}", ReportImageWebPath + "Images/" + ReportConstants.strDataGraphName);

                htmlReport = templateDataGraph01;
            }

            return htmlReport;
        }
    }
    /// <summary>
    /// Uses template 3, takes its image size from the Width and Height properties, and passes
    /// neither markers nor annotations.
    /// </summary>
    class DataGraph_HTML_Format_3 : DataGraph {
        internal override String Generate() {
            String htmlReport = ReportUtility.Properties.Resources.HtmlReportTemplate_3;
            if (htmlReport != "") {
                String[] templateStage01 = htmlReport.Split(new String[] { "{STAGE}" }, StringSplitOptions.None);
                String tempContent = templateStage01[1];
                String[] templateDataGraph = (tempContent.Split(new String[] { "{DATA_GRAPH}" }, StringSplitOptions.None));
                String templateDataGraph01 = templateDataGraph[1];

                if (Stage.Note == "Default") {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "");
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", ReportName);
                }
                else {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "Stage : " + Stage.Note);
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", "(" + ReportName + ")");
                }

                #region Data Graph Generation

                Graph graph = new Graph();
                ZedGraph.ZedGraphControl graphControl = graph.getGraph(BatchDataTable, AlarmDataTable, null, "", GraphicsUtility.UI.GraphConstants.ChartType.LINE, false, false, null, ReportConstants.DATE_TIME_FORMAT);
                graphControl.Width = Width;
                graphControl.Height = Height;

                // The using block disposes the image even when Save throws; the exception is then
                // shown.
                try {
                    using (System.Drawing.Image graphImage = graphControl.GetImage())
                        graphImage.Save(ReportImagePath + ReportConstants.strDataGraphName, ImageFormat.Png);
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.ToString());
                }
                graphControl.Dispose();
                #endregion Data Graph Generation

                templateDataGraph01 = templateDataGraph01.Replace("{GRAPH_IMAGE_SOURCE}", ReportImageWebPath + "Images/" + ReportConstants.strDataGraphName);

                htmlReport = templateDataGraph01;
            }

            return htmlReport;
        }
    }
    /// <summary>
    /// Like Format_3, but always passes MarkerDataTable, true and AnnotationDataTable to getGraph,
    /// whatever IsGraphWithMarker holds.
    /// </summary>
    class DataGraph_HTML_Format_3_3 : DataGraph {
        internal override String Generate() {
            String htmlReport = ReportUtility.Properties.Resources.HtmlReportTemplate_3;
            if (htmlReport != "") {
                String[] templateStage01 = htmlReport.Split(new String[] { "{STAGE}" }, StringSplitOptions.None);
                String tempContent = templateStage01[1];
                String[] templateDataGraph = (tempContent.Split(new String[] { "{DATA_GRAPH}" }, StringSplitOptions.None));
                String templateDataGraph01 = templateDataGraph[1];

                if (Stage.Note == "Default") {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "");
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", ReportName);
                }
                else {
                    templateDataGraph01 = templateDataGraph01.Replace("{STAGE_NAME}", "Stage : " + Stage.Note);
                    templateDataGraph01 = templateDataGraph01.Replace("{REPORT_TYPE}", "(" + ReportName + ")");
                }

                #region Data Graph Generation

                Graph graph = new Graph();
                ZedGraph.ZedGraphControl graphControl = graph.getGraph(BatchDataTable, AlarmDataTable, MarkerDataTable, "", GraphicsUtility.UI.GraphConstants.ChartType.LINE, true, false, AnnotationDataTable, ReportConstants.DATE_TIME_FORMAT);
                graphControl.Width = Width;
                graphControl.Height = Height;

                try {
                    // Saves under strDataGraphName just as Format_3 does, so with the same
                    // ReportImagePath each overwrites the other's file.
                    using (System.Drawing.Image graphImage = graphControl.GetImage())
                        graphImage.Save(ReportImagePath + ReportConstants.strDataGraphName, ImageFormat.Png);
                }
                catch (Exception ex) {
                    MessageBox.Show(ex.ToString());
                }
                graphControl.Dispose();
                #endregion Data Graph Generation

                // Points the page at the same file name under ReportImageWebPath + "Images/".
                templateDataGraph01 = templateDataGraph01.Replace("{GRAPH_IMAGE_SOURCE}", ReportImageWebPath + "Images/" + ReportConstants.strDataGraphName);

                htmlReport = templateDataGraph01;
            }

            return htmlReport;
        }
    }
}
