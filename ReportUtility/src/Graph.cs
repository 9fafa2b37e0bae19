using System;
using System.Data;
using System.Drawing;
using System.Globalization;

using ZedGraph;

namespace GraphicsUtility.UI
{
    public class GraphConstants
    {
        /// <summary>
        /// LINE joins the readings with plain lines; LineWithSymbol also marks each reading.
        /// </summary>
        public enum ChartType
        {
            LINE,
            LineWithSymbol
        }
    }
}

namespace GraphicsUtility.CLASS
{
    /// <summary>
    /// Draws a batch table as a line chart for the report pages.
    /// </summary>
    public class Graph
    {
        /// <summary>
        /// Curve colours, taken in channel order and repeated past the last one.
        /// </summary>
        private static readonly Color[] channelColors = { Color.Blue, Color.Red, Color.Green, Color.DarkOrange, Color.Purple, Color.Teal, Color.Brown, Color.Magenta };

        /// <summary>
        /// One curve per channel column of dtBatchData (column 0 holds the times in
        /// sDateTimeFormat, each other column one channel, named by its Caption) against time.
        /// dtAlarmData holds the alarm limits per channel in rows 0 and 1, in the order of the
        /// batch columns after the time; each limit that reads as a number is drawn as a dashed
        /// line in its channel's colour. With bMarkerOn, each row of dtMarkerData (time, label)
        /// is drawn as a vertical line with its label; each row of dtAnnotation (time, value,
        /// text) puts its text at that point. Either table may be null. The control is sized
        /// by the caller before its image is taken.
        /// </summary>
        public ZedGraphControl getGraph(DataTable dtBatchData, DataTable dtAlarmData, DataTable dtMarkerData, string sTitle,
            GraphicsUtility.UI.GraphConstants.ChartType chartType, bool bMarkerOn, bool bLegend, DataTable dtAnnotation, string sDateTimeFormat)
        {
            ZedGraphControl graphControl = new ZedGraphControl();
            GraphPane graphPane = graphControl.GraphPane;
            graphPane.Title.Text = sTitle;
            graphPane.Title.IsVisible = !string.IsNullOrEmpty(sTitle);
            graphPane.Legend.IsVisible = bLegend;
            graphPane.XAxis.Type = AxisType.Date;
            graphPane.XAxis.Scale.Format = sDateTimeFormat;
            graphPane.XAxis.Scale.FontSpec.Angle = 90;
            graphPane.XAxis.Title.Text = "Time";
            graphPane.YAxis.Title.Text = "Value";

            double[] times = new double[dtBatchData.Rows.Count];
            for (int i = 0; i < times.Length; i++)
                times[i] = readTime(dtBatchData.Rows[i][0], sDateTimeFormat);

            SymbolType symbol = chartType == GraphicsUtility.UI.GraphConstants.ChartType.LINE ? SymbolType.None : SymbolType.Circle;
            for (int column = 1; column < dtBatchData.Columns.Count; column++)
            {
                Color color = channelColors[(column - 1) % channelColors.Length];
                PointPairList points = new PointPairList();
                for (int i = 0; i < times.Length; i++)
                    points.Add(times[i], double.Parse(dtBatchData.Rows[i][column].ToString()));
                graphPane.AddCurve(dtBatchData.Columns[column].Caption, points, color, symbol);

                // A limit that is not a number (a digital input's, or none) draws no line.
                for (int row = 0; dtAlarmData != null && times.Length > 0 && row < Math.Min(2, dtAlarmData.Rows.Count); row++)
                {
                    double limit;
                    if (column - 1 >= dtAlarmData.Columns.Count || !double.TryParse(dtAlarmData.Rows[row][column - 1].ToString(), out limit)) continue;
                    LineItem limitLine = graphPane.AddCurve("", new double[] { times[0], times[times.Length - 1] }, new double[] { limit, limit }, color, SymbolType.None);
                    limitLine.Line.Style = System.Drawing.Drawing2D.DashStyle.Dash;
                    limitLine.Label.IsVisible = false;
                }
            }

            if (bMarkerOn && dtMarkerData != null)
            {
                foreach (DataRow marker in dtMarkerData.Rows)
                {
                    double time = readTime(marker[0], sDateTimeFormat);
                    LineObj markerLine = new LineObj(Color.Gray, time, 0, time, 1);
                    markerLine.Location.CoordinateFrame = CoordType.XScaleYChartFraction;
                    markerLine.Line.Style = System.Drawing.Drawing2D.DashStyle.Dot;
                    graphPane.GraphObjList.Add(markerLine);
                    graphPane.GraphObjList.Add(newText(marker[1].ToString(), time, 0, CoordType.XScaleYChartFraction, AlignV.Top));
                }
            }

            if (dtAnnotation != null)
            {
                foreach (DataRow annotation in dtAnnotation.Rows)
                    graphPane.GraphObjList.Add(newText(annotation[2].ToString(), readTime(annotation[0], sDateTimeFormat), double.Parse(annotation[1].ToString()), CoordType.AxisXYScale, AlignV.Bottom));
            }

            graphControl.AxisChange();
            return graphControl;
        }

        private static double readTime(object value, string sDateTimeFormat)
        {
            return XDate.DateTimeToXLDate(DateTime.ParseExact(value.ToString(), sDateTimeFormat, CultureInfo.InvariantCulture));
        }

        private static TextObj newText(string text, double x, double y, CoordType coordType, AlignV alignV)
        {
            TextObj textObj = new TextObj(text, x, y, coordType, AlignH.Left, alignV);
            textObj.FontSpec.Size = 9;
            textObj.FontSpec.Fill.IsVisible = false;
            textObj.FontSpec.Border.IsVisible = false;
            return textObj;
        }
    }
}
