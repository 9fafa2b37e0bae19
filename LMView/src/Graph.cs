using System.Data;
using System.Drawing;
using GraphicsUtility.UI;
using ZedGraph;

namespace LMView
{
    /// <summary>
    /// The program's graph as an image for the reports: the chart the main window draws, on a
    /// control of a given size.
    /// </summary>
    public class Graph
    {
        /// <summary>
        /// A control of width x height pixels drawn by LineChart with the same table, alarm
        /// limits, alarm bands, legend, annotations, date-time format and Y-axis title. LineChart
        /// takes its title from the graph settings and its symbols from the table, so sTitle and
        /// chartType change nothing.
        /// </summary>
        public ZedGraphControl getGraph(DataTable dtData, DataTable dtAlarmData, string sTitle, GraphConstants.ChartType chartType, bool bAlarmOn, bool bLegend,
            DataTable dtAnnotation, string sDateFormat, int width, int height, string sYTitle)
        {
            ZedGraphControl objZedGraph = new ZedGraphControl();
            objZedGraph.Size = new Size(width, height);
            new LineChart(objZedGraph, dtData, dtAlarmData, bAlarmOn, bLegend, dtAnnotation, sDateFormat, sYTitle);
            objZedGraph.AxisChange();
            return objZedGraph;
        }
    }
}
