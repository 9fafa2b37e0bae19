/*
 * Draws a temperature line chart on a ZedGraph control from a table of timestamped readings, with
 * alarm set and reset points, optional alarm bands and threshold lines, zooming, and axis settings
 * kept in the executable's configuration file. The constructor builds three curves in makeSeries
 * and assigns each to the Y or Y2 axis from config. setAllAxis then computes padded ranges, and
 * resetAllAxis lets stored titles, grids, steps and fixed ranges override them. lineItems and
 * lstSeriesInfo stay in the same order and are matched by index throughout. The minval/maxval
 * fields hold the range on screen, and the org fields hold the padded full range that the zoom-out
 * methods restore.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.Drawing;
using System.Linq;
using System.Reflection;
using System.IO;
using System.Windows.Forms;
using GraphicsUtility.UI;
using ZedGraph;
using System.Globalization;

namespace LMView
{
    class LineChart
    {
        /// <summary>
        /// The control whose pane is drawn; AxisChange is called on it after ranges change so
        /// ZedGraph recalculates the scales.
        /// </summary>
        ZedGraphControl grpahControl;
        GraphPane graphPane;
        /// <summary>
        /// Source tables, read by position. The data table holds label, timestamp, value and
        /// marker. The alarm table is a grid of numbers whose rows 0 to 2 are the upper, middle and
        /// lower thresholds. The annotation table holds timestamp, Y value, text and chart label.
        /// </summary>
        DataTable combineDataDataTable, alarmDataTable, annotationDataTable;
        /// <summary>
        /// Curves in the order they were added; index i here matches index i in lstSeriesInfo, and
        /// the axis-assignment code relies on that.
        /// </summary>
        List<LineItem> lineItems;
        /// <summary>
        /// Graph objects that survive setAlarmOn and setAlarmOff: both clear the pane's object list
        /// and then add these back.
        /// </summary>
        List<LineObj> lstMarkerLineObj = null;
        /// <summary>
        /// checkAxis recomputes YAxisOn and Y2AxisOn from the curves on every setAllAxis, so these
        /// initial values matter only before the first call; alarmOn makes the Y ranges include the
        /// alarm values.
        /// </summary>
        bool alarmOn = false, Y2AxisOn = false, YAxisOn = true;
        /// <summary>
        /// One label per data row, taken from column 0 and shown as the text labels of the X axis.
        /// </summary>
        string[] X_string = null;
        /// <summary>
        /// The minval/maxval pairs are the ranges last applied and change with zooming; the org
        /// pairs are the padded full ranges the setMinMax methods compute and the zoom-out methods
        /// restore.
        /// </summary>
        double minvalX, maxvalX, minvalY, maxvalY, minvalY2, maxvalY2, orgMinX, orgMaxX, orgMinY, orgMaxY, orgMinY2, orgMaxY2;
        Color[] colors = new Color[24];
        /// <summary>
        /// Palette filled by setColors: a fixed list followed by a generated grid.
        /// </summary>
        List<Color> lstColor = new List<Color>();
        /// <summary>
        /// Name, color and axis flag per curve, parallel to lineItems; the list itself is never
        /// replaced, only its entries are updated.
        /// </summary>
        readonly List<SeriesInfo> lstSeriesInfo;
        /// <summary>
        /// Default pattern for DateTime.ParseExact, replaced by the constructor argument.
        /// </summary>
        string dateTimeFormat = "dd-MM-yyyy HH:mm:ss";
        /// <summary>
        /// Replaced by the trimmed constructor argument, which stays null when null is passed.
        /// </summary>
        string yAxisTitle = "°C";
        /// <summary>
        /// Builds and configures the whole chart in one pass; if series or axis setup throws, it
        /// shows and logs the error and returns, leaving alarm bands and X text labels unset.
        /// </summary>
        public LineChart(ZedGraphControl chart, DataTable Combinedata, DataTable alarm, bool bAlarmOn, bool bLegend, DataTable annotation, string sDateTimeFormat, string yAxisTitle)
        {
            lineItems = new List<LineItem>();
            lstSeriesInfo = new List<SeriesInfo>();
            grpahControl = chart;
            graphPane = grpahControl.GraphPane;
            combineDataDataTable = Combinedata;
            alarmDataTable = alarm;
            annotationDataTable = annotation;
            lstMarkerLineObj = new List<LineObj>();
            alarmOn = bAlarmOn;
            graphPane.Legend.IsVisible = bLegend;
            dateTimeFormat = sDateTimeFormat;
            // The null-conditional keeps a null title null instead of throwing.
            this.yAxisTitle = yAxisTitle?.Trim();
            setColors();
            try
            {
                // Order matters. makeSeries creates the lists the next calls read.
                // setSeriesOnY2Axis picks each curve's axis before setAllAxis computes ranges per
                // axis. resetAllAxis runs last so config values override the computed titles,
                // grids and ranges.
                makeSeries();
                setSeriesOnY2Axis();
                setAllAxis();
                resetAllAxis();
            }
            catch (Exception e)
            {
                // The full exception text, including the stack trace, goes into the dialog as well
                // as the log.
                MessageBox.Show("Invalid data, cannot generate graph. \n" + e.ToString(), "Error", MessageBoxButtons.OK, MessageBoxIcon.Error);
                Logger.Log("LineChart @ LineChart() Exception : " + e.ToString());
                return;
            }
            // Reads alarm column 0 against data column 2; setAlarmOn calls setAllAxis, which sets
            // the Y and Y2 ranges again from data and alarms and so replaces any fixed range
            // resetAllAxis applied.
            if (bAlarmOn) setAlarmOn(0);

            // A text axis places each point by its ordinal position and labels it from X_string,
            // so X values are row positions rather than times.
            graphPane.XAxis.Type = AxisType.Text;
            graphPane.XAxis.Scale.TextLabels = X_string;
            // "0.0" shows one decimal, and Mag 0 stops ZedGraph from scaling the labels by a power
            // of ten.
            graphPane.YAxis.Scale.Format = "0.0";
            graphPane.YAxis.Scale.Mag = 0;
            graphPane.Y2Axis.Scale.Format = "0.0";
            graphPane.Y2Axis.Scale.Mag = 0;
        }

        /// <summary>
        /// Adds 24 fixed colors, then every combination of red, green and blue from 0 to 250 in
        /// steps of 50: six levels per channel, 6 × 6 × 6 = 216 more, for 240 entries in all.
        /// </summary>
        private void setColors()
        {
            lstColor.Add(Color.FromArgb(0, 0, 255));
            lstColor.Add(Color.FromArgb(255, 0, 0));
            lstColor.Add(Color.FromArgb(0, 255, 0));
            lstColor.Add(Color.FromArgb(0, 255, 255));
            lstColor.Add(Color.FromArgb(255, 255, 0));
            lstColor.Add(Color.FromArgb(255, 0, 255));
            lstColor.Add(Color.FromArgb(0, 128, 0));
            lstColor.Add(Color.FromArgb(128, 0, 128));
            lstColor.Add(Color.FromArgb(207, 87, 39));
            lstColor.Add(Color.FromArgb(55, 135, 55));
            lstColor.Add(Color.FromArgb(23, 119, 175));
            lstColor.Add(Color.FromArgb(191, 239, 127));
            lstColor.Add(Color.FromArgb(175, 127, 47));
            lstColor.Add(Color.FromArgb(215, 127, 191));
            lstColor.Add(Color.FromArgb(47, 47, 103));
            lstColor.Add(Color.FromArgb(143, 167, 119));
            lstColor.Add(Color.FromArgb(247, 143, 95));
            lstColor.Add(Color.FromArgb(79, 167, 71));
            lstColor.Add(Color.FromArgb(7, 127, 223));
            lstColor.Add(Color.FromArgb(159, 71, 175));
            lstColor.Add(Color.FromArgb(239, 119, 87));
            lstColor.Add(Color.FromArgb(2, 71, 105));
            lstColor.Add(Color.FromArgb(180, 186, 34));
            lstColor.Add(Color.FromArgb(128, 0, 0));
            // k is the step; 250 is the last level because 300 fails the i < 255 test.
            for (int k = 50, i = 0; i < 255; i += k)
                for (int j = 0; j < 255; j += k)
                    for (int l = 0; l < 255; l += k)
                        lstColor.Add(Color.FromArgb(i, j, l));
        }

        /// <summary>
        /// Each row is read as column 0 label, column 1 timestamp, column 2 temperature, column 3
        /// marker. The timestamp is parsed with dateTimeFormat under the invariant culture, and a
        /// mismatch throws. An error is logged and passed on to the constructor, which shows it.
        /// </summary>
        private void makeSeries()
        {
            try
            {
                // All four arrays have one slot per row, so the three curves share the row index
                // as their X position.
                X_string = new string[combineDataDataTable.Rows.Count];
                double[] allTemps = new double[combineDataDataTable.Rows.Count];
                double[] alarmSetTemps = new double[combineDataDataTable.Rows.Count];
                double[] alarmResetTemps = new double[combineDataDataTable.Rows.Count];

                for (int i = 0; i < combineDataDataTable.Rows.Count; i++)
                {
                    X_string[i] = combineDataDataTable.Rows[i][0].ToString();
                    DateTime date = DateTime.ParseExact(combineDataDataTable.Rows[i][1].ToString(), dateTimeFormat, CultureInfo.InvariantCulture);
                    // Unlike the timestamp, the value is parsed with the current culture, so its
                    // decimal separator must match the machine's settings.
                    double temp = double.Parse(combineDataDataTable.Rows[i][2].ToString());
                    string marker = combineDataDataTable.Rows[i][3].ToString();

                    allTemps[i] = temp;
                    // Each row feeds at most one alarm curve. An empty marker leaves both NaN, R1,
                    // R2 or R3 marks a reset, and any other text marks a set: markers "", "A1",
                    // "R1" with temperature t give set values NaN, t, NaN and reset values NaN,
                    // NaN, t.
                    if (string.IsNullOrEmpty(marker))
                    {
                        alarmSetTemps[i] = double.NaN;
                        alarmResetTemps[i] = double.NaN;
                    }
                    else if (marker == "R1" || marker == "R2" || marker == "R3")
                    {
                        alarmSetTemps[i] = double.NaN;
                        alarmResetTemps[i] = temp;
                    }
                    else
                    {
                        alarmSetTemps[i] = temp;
                        alarmResetTemps[i] = double.NaN;
                    }
                }
                // A single reading is drawn as a circle because no line can join one point; with
                // more rows the default symbol is used.
                SymbolType shape = (combineDataDataTable.Rows.Count == 1) ? SymbolType.Circle : SymbolType.Default;
                // The legend text is the caption of data column 2; no X array is passed, which
                // matches the text axis that positions points by index.
                LineItem series1 = graphPane.AddCurve(combineDataDataTable.Columns[2].Caption, null, allTemps, Color.Blue, shape);
                series1.Symbol.Size = 2.5F;
                series1.Symbol.Fill.Type = FillType.Solid;
                // With zero rows the curve gets no legend entry; with one row its line is hidden
                // and only the symbol shows.
                series1.Label.IsVisible = (combineDataDataTable.Rows.Count > 0);
                series1.Line.Width = 1f;
                series1.Line.IsVisible = (combineDataDataTable.Rows.Count > 1);

                lineItems.Add(series1);
                // Added right after its curve so lstSeriesInfo keeps the same index as lineItems;
                // the two alarm curves below follow the same pattern.
                lstSeriesInfo.Add(new SeriesInfo().Name(combineDataDataTable.Columns[2].Caption).Color(Color.Blue));
                // The NaN entries from the loop leave only the marked rows as points on each alarm
                // curve.
                LineItem series2 = graphPane.AddCurve("Alarm Set", null, alarmSetTemps, Color.Red, SymbolType.Diamond);
                series2.Line.Width = 1f;
                series2.Line.IsVisible = true;
                lineItems.Add(series2);
                lstSeriesInfo.Add(new SeriesInfo().Name("Alarm Set").Color(Color.Red));
                LineItem series3 = graphPane.AddCurve("Alarm Reset", null, alarmResetTemps, Color.Green, SymbolType.Diamond);
                series3.Line.Width = 1f;
                series3.Line.IsVisible = true;
                lineItems.Add(series3);
                lstSeriesInfo.Add(new SeriesInfo().Name("Alarm Reset").Color(Color.Green));
            }
            catch (Exception e)
            {
                Logger.Log("LineChart @ makeSeries() Exception : " + e.ToString());
                // Rethrows after logging so the constructor's catch shows the error and stops
                // building.
                throw;
            }
        }

        /// <summary>
        /// Places one text label per annotation row at its timestamp and Y value, on the Y2 scale
        /// when the config setting named by the row's chart label is "true". If the config can't be
        /// opened, the error is logged, config may stay null, and labels default to the Y scale. A
        /// bad row is logged and skipped without stopping the rest.
        /// </summary>
        private void makeAnnotation()
        {
            Configuration config = null;
            try
            {
                // The assembly's code base is a file URI; its absolute path keeps percent escapes,
                // and only %20 is turned back into a space, the same as in the other config
                // readers.
                string p = new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath;
                p = p.Replace("%20", " ");
                // OpenExeConfiguration takes the executable path and opens the configuration file
                // belonging to it.
                config = ConfigurationManager.OpenExeConfiguration(p);
                var configFile = config.FilePath;
                // If that file doesn't exist yet, it is written in full first so the mapped open
                // below finds a file with every section.
                if (!File.Exists(configFile))
                {

                    config.SaveAs(configFile, ConfigurationSaveMode.Full);
                }
                // Reopened through a file map on the same path; all settings below are read from
                // this object.
                var configMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
                config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

            }
            catch (Exception ex)
            {
                Logger.Log("LineChart @ makeAnnotation() Exception : " + ex.ToString());
            }

            for (int i = 0; i < annotationDataTable.Rows.Count; i++)
            {
                try
                {
                    DateTime date = DateTime.ParseExact(annotationDataTable.Rows[i][0].ToString(), dateTimeFormat, CultureInfo.InvariantCulture);

                    // Converted to ZedGraph's XDate number, a day count held as a double, which
                    // becomes the label's X coordinate.
                    double time = XDate.DateTimeToXLDate(date);
                    double fixedY = double.Parse(annotationDataTable.Rows[i][1].ToString());
                    string annotation = annotationDataTable.Rows[i][2].ToString();
                    string chartLabel = annotationDataTable.Rows[i][3].ToString();
                    CoordType annotationCoord = CoordType.AxisXYScale;
                    try
                    {
                        // A missing setting keeps the Y scale; only the exact string "true" moves
                        // the label to the Y2 scale.
                        if (config != null && config.AppSettings.Settings[chartLabel] != null)
                        {
                            if (config.AppSettings.Settings[chartLabel].Value == "true")
                                annotationCoord = CoordType.AxisXY2Scale;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("LineChart @ makeAnnotation() Exception 1 : " + ex.ToString());
                    }
                    // trimText removes blank lines from the text first; the label is anchored at
                    // its bottom-left corner, so the text sits above and to the right of the
                    // point.
                    TextObj p = new TextObj(trimText(annotation), time, fixedY, annotationCoord);
                    p.FontSpec.Angle = 0;
                    p.FontSpec.Size = 10;
                    p.FontSpec.FontColor = Color.Black;
                    p.FontSpec.StringAlignment = StringAlignment.Near;
                    p.Location.AlignH = AlignH.Left;
                    p.Location.AlignV = AlignV.Bottom;
                    p.FontSpec.Fill.IsVisible = false;
                    p.FontSpec.Border.IsVisible = false;
                    graphPane.GraphObjList.Add(p);

                }
                catch (Exception ex)
                {
                    Logger.Log("LineChart @ makeAnnotation() Exception 2 : " + ex.ToString());
                }
            }
        }

        /// <summary>
        /// Recomputes which axes are in use and their ranges from the current curves, then calls
        /// AxisChange; it runs again whenever alarms are toggled or curves move between axes.
        /// </summary>
        private void setAllAxis()
        {
            checkAxis();
            setXAxis();
            // Each axis is set up only if some curve uses it.
            if (YAxisOn) setYAxis();
            if (Y2AxisOn) setY2Axis();
            // With every curve on Y2, the left Y axis copies the Y2 range so the two agree.
            if (!YAxisOn && Y2AxisOn)
            {
                graphPane.YAxis.Scale.Min = minvalY2;
                graphPane.YAxis.Scale.Max = maxvalY2;
            }
            // Y2 is hidden only here; when both axes are used, or only Y2 is, it stays visible.
            if (YAxisOn && !Y2AxisOn)
            {
                graphPane.Y2Axis.IsVisible = false;
            }
            // Lets ZedGraph recompute steps and layout for the ranges just set.
            grpahControl.AxisChange();
        }
        /// <summary>
        /// A curve with IsY2Axis set turns Y2 on and any other curve turns Y on; with no curves
        /// both flags stay false.
        /// </summary>
        private void checkAxis()
        {
            Y2AxisOn = false;
            YAxisOn = false;
            foreach (LineItem lItem in lineItems)
            {
                if (lItem.IsY2Axis) Y2AxisOn = true;
                else YAxisOn = true;

            }
        }
        /// <summary>
        /// Styles the X axis and refreshes the stored X ranges; resetAllAxis replaces this title
        /// from the XAxisTittle setting.
        /// </summary>
        private void setXAxis()
        {
            graphPane.XAxis.Title.Text = "Day Time";
            graphPane.XAxis.Title.FontSpec.Family = "Arial";
            graphPane.XAxis.Title.FontSpec.Size = 12;
            graphPane.XAxis.Title.FontSpec.IsBold = true;
            // Stores minvalX/maxvalX and the org pair, but the scale stays automatic (next lines),
            // so these values take effect only through the zoom methods.
            setMinMaxX();
            graphPane.XAxis.Scale.FontSpec.Family = "Trebuchet MS";
            graphPane.XAxis.Scale.FontSpec.Size = 8.25F;
            graphPane.XAxis.Scale.FontSpec.IsBold = false;
            graphPane.XAxis.Scale.MinAuto = true;
            graphPane.XAxis.Scale.MaxAuto = true;
            graphPane.XAxis.Color = Color.Gray;
            graphPane.XAxis.IsVisible = true;
            // Labels are drawn vertically; resetAllAxis can replace the angle from
            // XAxisScaleFontAngle.
            graphPane.XAxis.Scale.FontSpec.Angle = 90;
            graphPane.XAxis.Scale.MajorStepAuto = true;
            graphPane.XAxis.Scale.MinorStepAuto = true;
            graphPane.XAxis.MinorTic.IsOpposite = false;
            graphPane.XAxis.MajorTic.IsOpposite = false;
        }

        /// <summary>
        /// Titles and styles the left Y axis and applies the padded range from setMinMaxY directly
        /// to its scale.
        /// </summary>
        private void setYAxis()
        {
            graphPane.YAxis.Title.Text = yAxisTitle;
            graphPane.YAxis.Title.FontSpec.Family = "Arial";
            graphPane.YAxis.Title.FontSpec.Size = 8.25F;
            graphPane.YAxis.Title.FontSpec.IsBold = true;
            setMinMaxY();
            graphPane.YAxis.Scale.FontSpec.Family = "Trebuchet MS";
            graphPane.YAxis.Scale.FontSpec.Size = 8.25F;
            graphPane.YAxis.Scale.FontSpec.IsBold = false;

            graphPane.YAxis.Scale.Min = minvalY;
            graphPane.YAxis.Scale.Max = maxvalY;
            // A flat range is widened by one on each side: every reading at 25 gives min = max =
            // 25, shown as 24..26.
            if (graphPane.YAxis.Scale.Min >= graphPane.YAxis.Scale.Max)
            {
                graphPane.YAxis.Scale.Min = graphPane.YAxis.Scale.Min - 1;
                graphPane.YAxis.Scale.Max = graphPane.YAxis.Scale.Max + 1;
            }
            graphPane.YAxis.Color = Color.Gray;
            graphPane.YAxis.IsVisible = true;
            graphPane.YAxis.MinorTic.IsOpposite = false;
            graphPane.YAxis.MajorTic.IsOpposite = false;
        }

        /// <summary>
        /// Titles, styles and ranges the Y2 axis; setMinMaxY2 lowers the minimum by 5, so for
        /// finite data min stays below max.
        /// </summary>
        private void setY2Axis()
        {
            // Default title; resetAllAxis replaces it from Y2AxisTittle when that setting exists.
            graphPane.Y2Axis.Title.Text = "Y2 - Axis";
            graphPane.Y2Axis.Title.FontSpec.Family = "Arial";
            graphPane.Y2Axis.Title.FontSpec.Size = 8.25F;
            graphPane.Y2Axis.Title.FontSpec.IsBold = true;
            setMinMaxY2();
            graphPane.Y2Axis.Scale.FontSpec.Family = "Trebuchet MS";
            graphPane.Y2Axis.Scale.FontSpec.Size = 8.25F;
            graphPane.Y2Axis.Scale.FontSpec.IsBold = false;

            graphPane.Y2Axis.Scale.Min = minvalY2;
            graphPane.Y2Axis.Scale.Max = maxvalY2;
            graphPane.Y2Axis.Color = Color.Gray;
            graphPane.Y2Axis.IsVisible = true;
            graphPane.Y2Axis.MinorTic.IsOpposite = false;
            graphPane.Y2Axis.MajorTic.IsOpposite = false;
        }

        /// <summary>
        /// Pads the X range by one gap on each side: the distance from the lowest X to the next
        /// distinct X is taken off the lowest, and likewise added above the highest. X values 1, 2,
        /// 3 give 0..4.
        /// </summary>
        private void setMinMaxX()
        {
            // Distinct values across all curves, made nullable so Min and Max return null on an
            // empty sequence instead of throwing.
            var xValues = lineItems.SelectMany(li => (li.Points as PointPairList).Select(pp => (double?)pp.X)).Distinct();

            double v = xValues.Min() ?? double.MinValue;
            // Second-smallest value; with a single distinct X it falls back to v + 1, so X = 1
            // alone gives 0..2.
            double v2 = xValues.OrderBy(z => z).Skip(1).FirstOrDefault() ?? v + 1;
            minvalX = v - (v2 - v);
            v = xValues.Max() ?? double.MaxValue;
            v2 = xValues.OrderByDescending(z => z).Skip(1).FirstOrDefault() ?? v - 1;
            maxvalX = v + (v - v2);
            orgMinX = minvalX;
            orgMaxX = maxvalX;
        }

        /// <summary>
        /// Pads the Y range by 5% of its span below and 5% above, or 15% above when annotations
        /// exist. Data 20..30 with no annotations gives 19.5..30.5; with annotations it gives
        /// 19.5..31.5.
        /// </summary>
        private void setMinMaxY()
        {
            minvalY = getMinimumValueY();
            maxvalY = getMaximumValueY();
            // With alarms shown, the range is stretched to include every value in the alarm table
            // before padding.
            if (alarmOn)
            {
                minvalY = minvalY < getAlarmMinimumValueY() ? minvalY : getAlarmMinimumValueY();
                maxvalY = maxvalY > getAlarmMaximumValueY() ? maxvalY : getAlarmMaximumValueY();
            }
            orgMinY = minvalY - (maxvalY - minvalY) * 5 / 100;
            if (annotationDataTable != null && annotationDataTable.Rows.Count > 0)
                orgMaxY = maxvalY + (maxvalY - minvalY) * 15 / 100;
            else
                orgMaxY = maxvalY + (maxvalY - minvalY) * 5 / 100;
            // With no curve on Y and alarms off, the helpers return Double.MaxValue and
            // Double.MinValue, their difference overflows to infinity, and the bounds fall back to
            // the alarm table's minimum and maximum.
            if (Double.IsInfinity(orgMinY))
                orgMinY = getAlarmMinimumValueY();
            if (Double.IsInfinity(orgMaxY))
                orgMaxY = getAlarmMaximumValueY();

            // The padded bounds also become the current range, so a later zoom starts from them.
            minvalY = orgMinY;
            maxvalY = orgMaxY;
        }

        /// <summary>
        /// Pads by a fixed 5 units below, and above by 5 or, with annotations, by 10% of the
        /// already lowered span. Data 10..20 gives 5..25 without annotations and 5..21.5 with them.
        /// </summary>
        private void setMinMaxY2()
        {
            minvalY2 = getMinimumValueY2();
            maxvalY2 = getMaximumValueY2();
            // Uses the same alarm table bounds as the Y axis.
            if (alarmOn)
            {
                minvalY2 = minvalY2 < getAlarmMinimumValueY() ? minvalY2 : getAlarmMinimumValueY();
                maxvalY2 = maxvalY2 > getAlarmMaximumValueY() ? maxvalY2 : getAlarmMaximumValueY();
            }

            minvalY2 = minvalY2 - 5;
            if (annotationDataTable != null && annotationDataTable.Rows.Count > 0)
                maxvalY2 = maxvalY2 + (maxvalY2 - minvalY2) * 10 / 100;
            else
                maxvalY2 = maxvalY2 + 5;

            orgMinY2 = minvalY2;
            orgMaxY2 = maxvalY2;
        }

        /// <summary>
        /// Smallest Y over curves on the left axis, taken from each curve's range; returns
        /// Double.MaxValue when no curve is on Y, which setMinMaxY turns into an overflow it
        /// detects.
        /// </summary>
        private double getMinimumValueY()
        {
            double lineItemMinvalY = Double.MaxValue;
            foreach (LineItem lItem in lineItems)
            {
                if (lItem.IsY2Axis == false)
                {
                    double x1, x2, y1, y2;
                    lItem.GetRange(out x1, out x2, out y1, out y2, false, true, graphPane);
                    if (y1 < lineItemMinvalY)
                        lineItemMinvalY = y1;
                }
            }
            return lineItemMinvalY;
        }

        /// <summary>
        /// Largest Y over curves on the left axis; returns Double.MinValue when no curve is on Y.
        /// </summary>
        private double getMaximumValueY()
        {
            double lineItemMaxY = Double.MinValue;
            foreach (LineItem lItem in lineItems)
            {
                if (lItem.IsY2Axis == false)
                {
                    double x1, x2, y1, y2;
                    lItem.GetRange(out x1, out x2, out y1, out y2, false, true, graphPane);
                    if (y2 > lineItemMaxY)
                        lineItemMaxY = y2;
                }
            }
            return lineItemMaxY;
        }
        /// <summary>
        /// Smallest Y over curves on Y2; returns Double.MaxValue when none is on Y2.
        /// </summary>
        private double getMinimumValueY2()
        {
            double lineItemMinvalY2 = Double.MaxValue;
            foreach (LineItem lItem in lineItems)
            {
                if (lItem.IsY2Axis == true)
                {
                    double x1, x2, y1, y2;
                    lItem.GetRange(out x1, out x2, out y1, out y2, false, true, graphPane);
                    if (y1 < lineItemMinvalY2)
                        lineItemMinvalY2 = y1;
                }
            }
            return lineItemMinvalY2;

        }
        /// <summary>
        /// Largest Y over curves on Y2; returns Double.MinValue when none is on Y2.
        /// </summary>
        public double getMaximumValueY2()
        {
            double lineItemMaxY2 = Double.MinValue;
            foreach (LineItem lItem in lineItems)
            {
                if (lItem.IsY2Axis == true)
                {
                    double x1, x2, y1, y2;
                    lItem.GetRange(out x1, out x2, out y1, out y2, false, true, graphPane);
                    if (y2 > lineItemMaxY2)
                        lineItemMaxY2 = y2;
                }
            }
            return lineItemMaxY2;
        }
        private double getAlarmMinimumValueY()
        {
            double alarmMinY = Double.MaxValue;
            for (int i = 0; i < alarmDataTable.Columns.Count; i++)
            {
                for (int j = 0; j < alarmDataTable.Rows.Count; j++)
                {
                    double val = Convert.ToDouble(alarmDataTable.Rows[j][i]);
                    if (val < alarmMinY)
                        alarmMinY = val;
                }
            }
            return alarmMinY;
        }

        /// <summary>
        /// Largest value over every cell of the alarm table; an empty table returns
        /// Double.MinValue, so the data maximum is kept.
        /// </summary>
        private double getAlarmMaximumValueY()
        {
            double alarmMaxY = Double.MinValue;
            for (int i = 0; i < alarmDataTable.Columns.Count; i++)
            {
                for (int j = 0; j < alarmDataTable.Rows.Count; j++)
                {
                    double val = Convert.ToDouble(alarmDataTable.Rows[j][i]);
                    if (val > alarmMaxY)
                        alarmMaxY = val;
                }
            }
            return alarmMaxY;
        }

        /// <summary>
        /// Keeps the middle half of the visible X range by moving each edge in by a quarter of the
        /// width, so 0..100 becomes 25..75. It reads the live scale, so repeated calls halve the
        /// width each time.
        /// </summary>
        public void xAxisZoomIn()
        {
            double xMin = graphPane.XAxis.Scale.Min;
            double xMax = graphPane.XAxis.Scale.Max;
            double newXMin = xMin + 0.25 * (xMax - xMin);
            double newXMax = xMax - 0.25 * (xMax - xMin);
            minvalX = newXMin;
            maxvalX = newXMax;

            graphPane.XAxis.Scale.Min = minvalX;
            graphPane.XAxis.Scale.Max = maxvalX;
        }

        /// <summary>
        /// Same quarter-per-edge zoom on Y, and on Y2 when some curve uses it.
        /// </summary>
        public void yAxisZoomIn()
        {
            double yMin = graphPane.YAxis.Scale.Min;
            double yMax = graphPane.YAxis.Scale.Max;

            double newYMin = yMin + 0.25 * (yMax - yMin);
            double newYMax = yMax - 0.25 * (yMax - yMin);
            // Bounds are rounded by formatting with "F" and parsing back, both under the current
            // culture, which keeps that culture's default number of decimals (two under the
            // invariant culture).
            minvalY = double.Parse(string.Format("{0:F}", newYMin));
            maxvalY = double.Parse(string.Format("{0:F}", newYMax));

            graphPane.YAxis.Scale.Min = minvalY;
            graphPane.YAxis.Scale.Max = maxvalY;
            if (Y2AxisOn)
            {
                double yMin1 = graphPane.Y2Axis.Scale.Min;
                double yMax1 = graphPane.Y2Axis.Scale.Max;
                double newYMin1 = yMin1 + 0.25 * (yMax1 - yMin1);
                double newYMax1 = yMax1 - 0.25 * (yMax1 - yMin1);
                minvalY2 = double.Parse(string.Format("{0:F}", newYMin1));
                maxvalY2 = double.Parse(string.Format("{0:F}", newYMax1));

                graphPane.Y2Axis.Scale.Min = minvalY2;
                graphPane.Y2Axis.Scale.Max = maxvalY2;
            }
        }

        /// <summary>
        /// Recomputes the padded full X range from the curves and applies it, undoing any number of
        /// zoom-ins at once.
        /// </summary>
        public void xAxisZoomOut()
        {
            setMinMaxX();
            graphPane.XAxis.Scale.Min = orgMinX;
            graphPane.XAxis.Scale.Max = orgMaxX;
        }

        /// <summary>
        /// Restores Y, and Y2 when used, to the padded range; setMinMaxY reruns, so the result
        /// follows the current alarmOn state and doesn't read the fixed ranges in config.
        /// </summary>
        public void yAxisZoomOut()
        {
            setMinMaxY();
            graphPane.YAxis.Scale.Min = minvalY;
            graphPane.YAxis.Scale.Max = maxvalY;
            if (Y2AxisOn)
            {
                setMinMaxY2();
                graphPane.Y2Axis.Scale.Min = minvalY2;
                graphPane.Y2Axis.Scale.Max = maxvalY2;
            }
        }

        /// <summary>
        /// Opens a modal dialog to move curves between Y and Y2, copies each curve's axis flag into
        /// lstSeriesInfo by index and recomputes the axes; nothing changes if the dialog is
        /// canceled.
        /// </summary>
        public void transferAxis()
        {
            TransferAxis form = new TransferAxis(lineItems.ToArray());
            form.ShowDialog();
            if (!form.isActionCanceled())
            {
                // The returned curves replace the list; matching them to lstSeriesInfo by index
                // assumes the dialog keeps their order and count.
                lineItems = form.getLineItems().ToList();
                for (int i = 0; i < lineItems.Count; i++)
                    lstSeriesInfo[i].IsOnY2Axis(lineItems[i].IsY2Axis);
                setAllAxis();
            }
            // The dialog is disposed after its result is read, on both paths.
            form.Dispose();
        }

        //code for retrun all  linechart Items to active Series marker
        public LineItem[] getLineItems()
        {
            return lineItems.ToArray();
        }


        /// <summary>
        /// The parameter is incremented, so iColNo-1 indexes the alarm table and iColNo+1 indexes
        /// the data table, past its label and timestamp columns. Passing 0 reads alarm column 0 and
        /// data column 2, the temperature. Alarm rows 0, 1 and 2 are read as u, m and l.
        /// </summary>
        public void setAlarmOn(int iColNo)
        {
            iColNo = iColNo + 1;

            // Fewer than three alarm rows or a non-numeric cell throws; the constructor calls this
            // outside its try, so the exception reaches the constructor's caller.
            double u = double.Parse(alarmDataTable.Rows[0][iColNo - 1].ToString());
            double m = double.Parse(alarmDataTable.Rows[1][iColNo - 1].ToString());
            double l = double.Parse(alarmDataTable.Rows[2][iColNo - 1].ToString());
            // Clearing removes every graph object, including annotation text and any earlier bands
            // and lines, so repeated calls don't stack; only lstMarkerLineObj comes back.
            graphPane.GraphObjList.Clear();
            graphPane.GraphObjList.AddRange(lstMarkerLineObj.ToArray());

            // Set before setAllAxis so the recomputed ranges include the alarm values and the
            // bands and lines fall inside the visible range.
            alarmOn = true;
            setAllAxis();
            // Takes the first curve whose legend text contains the data column's caption; with no
            // match the bands and lines go on the left Y scale.
            CurveItem curveItem = graphPane.CurveList.FirstOrDefault(ci => ci.Label.Text.Contains(combineDataDataTable.Columns[iColNo + 1].Caption));
            bool curveIsY2Axis = curveItem?.IsY2Axis ?? false;

            // This band spans from m down to l. The next band spans from u down to m. Both span
            // the chart's width on the curve's axis scale, behind the curves and clipped to the
            // chart area.
            BoxObj gISafity1 = new BoxObj(0, m, 1, m - l, Color.Empty, Color.FromArgb(150, Color.LightGray));
            gISafity1.Fill = new Fill(Color.Beige, Color.Beige, 45f);
            gISafity1.ZOrder = ZOrder.E_BehindCurves;
            gISafity1.IsClippedToChartRect = true;
            if (curveIsY2Axis)
                gISafity1.Location.CoordinateFrame = CoordType.XChartFractionY2Scale;
            else
                gISafity1.Location.CoordinateFrame = CoordType.XChartFractionYScale;
            graphPane.GraphObjList.Add(gISafity1);
            // With u = 30, m = 25 and l = 20, the first band covers 25 down to 20 and this one
            // covers 30 down to 25.
            BoxObj graphArea1 = new BoxObj(0, u, 1, u - m, Color.Empty, Color.FromArgb(150, Color.LimeGreen));
            
            graphArea1.Fill = new Fill(Color.Beige, Color.Beige, 45f);
            graphArea1.ZOrder = ZOrder.E_BehindCurves;
            graphArea1.IsClippedToChartRect = true;
            if (curveIsY2Axis)
                graphArea1.Location.CoordinateFrame = CoordType.XChartFractionY2Scale;
            else
                graphArea1.Location.CoordinateFrame = CoordType.XChartFractionYScale;
            graphPane.GraphObjList.Add(graphArea1);


            // Three red lines are drawn at u, m and l; for a curve on Y they keep LineObj's
            // default coordinate frame.
            double y1 = u;
            // The threshold lines run from the current X scale min to max, on the curve's axis
            // scale like the bands. After zooming X, they no longer reach the new edges until
            // redrawn.
            LineObj l1 = new LineObj(Color.Red, graphPane.XAxis.Scale.Min, y1, graphPane.XAxis.Scale.Max, y1);
            l1.IsClippedToChartRect = true;
            if (curveIsY2Axis) l1.Location.CoordinateFrame = CoordType.AxisXY2Scale;
            graphPane.GraphObjList.Add(l1);

            double y2 = m;
            LineObj l2 = new LineObj(Color.Red, graphPane.XAxis.Scale.Min, y2, graphPane.XAxis.Scale.Max, y2);
            l2.IsClippedToChartRect = true;
            if (curveIsY2Axis) l2.Location.CoordinateFrame = CoordType.AxisXY2Scale;
            graphPane.GraphObjList.Add(l2);

            double y3 = l;
            LineObj l3 = new LineObj(Color.Red, graphPane.XAxis.Scale.Min, y3, graphPane.XAxis.Scale.Max, y3);
            l3.IsClippedToChartRect = true;
            if (curveIsY2Axis) l3.Location.CoordinateFrame = CoordType.AxisXY2Scale;
            graphPane.GraphObjList.Add(l3);
        }

        /// <summary>
        /// Removes the bands, lines and every other graph object except the marker lines, then
        /// recomputes the axes without alarm values so the Y range shrinks back to the data.
        /// </summary>
        public void setAlarmOff()
        {
            graphPane.GraphObjList.Clear();
            graphPane.GraphObjList.AddRange(lstMarkerLineObj.ToArray());
            alarmOn = false;
            setAllAxis();
        }

        // code for SeriesInfo List to identify series
        public List<SeriesInfo> getSeriesInfo()
        {
            return this.lstSeriesInfo;
        }


        /// <summary>
        /// Drops empty lines and rejoins the rest with "\r\n". The split is on '\r' and '\n'
        /// separately, so each "\r\n" pair yields an empty element that is skipped: "a\r\nb" splits
        /// into "a", "", "b" and comes back as "a\r\nb". A null value throws.
        /// </summary>
        public string trimText(string value)
        {
            string returnValue = "";
            string lineData;
            char[] delimiter = "\r\n".ToCharArray();

            string[] lines = value.Split(delimiter);

            for (int i = 1; i <= lines.Length; i++)
            {

                lineData = lines[i - 1];
                if (lineData != "")
                {
                    returnValue = returnValue + lineData;
                    // The separator follows any non-empty line that isn't the last element, even
                    // when only empty ones follow: "a\r\n" splits into "a", "", "" and returns
                    // "a\r\n".
                    if (i < lines.Length)
                        returnValue = returnValue + "\r\n";
                }
            }
            return returnValue;
        }


        /// <summary>
        /// Moves curves onto Y2 from per-series config settings and applies a stored Y2 range. A
        /// missing setting is written with a default and saved, so the first run creates the
        /// entries and later runs apply them. Per-series and per-range errors are swallowed; a
        /// failure opening the config is logged and skips everything.
        /// </summary>
        private void setSeriesOnY2Axis()
        {
            try
            {
                string p = new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath;
                p = p.Replace("%20", " ");
                Configuration config = ConfigurationManager.OpenExeConfiguration(p);
                var configFile = config.FilePath;
                if (!File.Exists(configFile))
                {
                    config.SaveAs(configFile, ConfigurationSaveMode.Full);
                }
                var configMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
                config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);

                // When this setting is "true", the method returns before any curve is moved;
                // setSeriesOnMulipleYAxis handles that mode.
                string multipleYAxisOn = "false";
                if (config.AppSettings.Settings["IsMultipleYAxis"] == null)
                {
                    config.AppSettings.Settings.Add("IsMultipleYAxis", "false");
                    config.Save(ConfigurationSaveMode.Full);
                }
                else
                {
                    multipleYAxisOn = config.AppSettings.Settings["IsMultipleYAxis"].Value;
                }
                if (multipleYAxisOn == "true") return;
                // Each curve's setting is looked up by the series name at the same index in
                // lstSeriesInfo: the data column caption, "Alarm Set" or "Alarm Reset".
                for (int i = 0; i < lineItems.Count; i++)
                {
                    try
                    {
                        string seriesName = lstSeriesInfo[i].Name();
                        // A new entry is saved as "false", and the curve keeps its current axis.
                        if (config.AppSettings.Settings[seriesName] == null)
                        {
                            config.AppSettings.Settings.Add(seriesName, "false");
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            if (config.AppSettings.Settings[seriesName].Value == "true")
                                lineItems[i].IsY2Axis = true;
                            else
                                lineItems[i].IsY2Axis = false;
                        }
                        // Records the result on the series info so it matches the curve.
                        lstSeriesInfo[i].IsOnY2Axis(lineItems[i].IsY2Axis);
                    }
                    catch (Exception ex)
                    {
                    }
                }
                // This Y2 range is applied before setAllAxis runs, and setY2Axis overwrites it
                // whenever a curve is on Y2; the range that stays is the one resetAllAxis applies
                // when AutoAxisY2 is not "true".
                try
                {
                    if (config.AppSettings.Settings["Y2AxisMin"] == null)
                    {
                        config.AppSettings.Settings.Add("Y2AxisMin", graphPane.Y2Axis.Scale.Min.ToString());
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        double y2AxisMin = Convert.ToDouble(config.AppSettings.Settings["Y2AxisMin"].Value);
                        graphPane.Y2Axis.Scale.Min = y2AxisMin;
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["Y2AxisMax"] == null)
                    {
                        config.AppSettings.Settings.Add("Y2AxisMax", graphPane.Y2Axis.Scale.Max.ToString());
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        double y2AxisMax = Convert.ToDouble(config.AppSettings.Settings["Y2AxisMax"].Value);
                        graphPane.Y2Axis.Scale.Max = y2AxisMax;
                    }
                }
                catch (Exception ex)
                {
                }
            }
            catch (Exception ex)
            {
                Logger.Log("LineChart @ setSeriesOnY2Axis() Exception : " + ex.ToString());
            }

        }
        /// <summary>
        /// Applies stored display settings over the computed chart: title, axis titles, label
        /// angle, grids, X label format, major steps and, unless the matching Auto flag is "true",
        /// fixed Y and Y2 ranges. Each setting has its own try, so one bad value leaves only that
        /// property unchanged. Most missing keys are written with a current or default value and
        /// saved without being applied; GraphTittle and XAxisTittle are read back and applied right
        /// after being added.
        /// </summary>
        private void resetAllAxis()
        {

            try
            {
                string p = new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath;
                p = p.Replace("%20", " ");
                Configuration config = ConfigurationManager.OpenExeConfiguration(p);
                var configFile = config.FilePath;
                if (!File.Exists(configFile))
                {

                    config.SaveAs(configFile, ConfigurationSaveMode.Full);
                }
                var configMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
                config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                try
                {
                    if (config.AppSettings.Settings["IsGraphTittleVisible"] == null)
                    {
                        config.AppSettings.Settings.Add("IsGraphTittleVisible", "false");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        // Only "true" shows the title; any other value hides it.
                        if (config.AppSettings.Settings["IsGraphTittleVisible"].Value == "true")
                            graphPane.Title.IsVisible = true;
                        else
                            graphPane.Title.IsVisible = false;
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["GraphTittle"] == null)
                    {
                        config.AppSettings.Settings.Add("GraphTittle", "");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    string tittle = config.AppSettings.Settings["GraphTittle"].Value;
                    graphPane.Title.Text = tittle;
                }
                catch (Exception ex)
                {
                }

                try
                {
                    if (config.AppSettings.Settings["XAxisTittle"] == null)
                    {
                        // The default "Date Time" is applied at once, so it replaces the "Day
                        // Time" title setXAxis gave.
                        config.AppSettings.Settings.Add("XAxisTittle", "Date Time");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    string xAtittle = config.AppSettings.Settings["XAxisTittle"].Value;
                    graphPane.XAxis.Title.Text = xAtittle;
                }
                catch (Exception ex)
                {

                }
                try
                {
                    if (config.AppSettings.Settings["YAxisTittle"] == null)
                    {
                        // On first run the constructor's title is saved, and the axis keeps the
                        // title setYAxis already gave it.
                        config.AppSettings.Settings.Add("YAxisTittle", yAxisTitle);
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        string yAtittle = config.AppSettings.Settings["YAxisTittle"].Value;
                        graphPane.YAxis.Title.Text = yAtittle;
                    }
                }
                catch (Exception ex)
                {

                }
                try
                {
                    if (config.AppSettings.Settings["Y2AxisTittle"] == null)
                    {
                        config.AppSettings.Settings.Add("Y2AxisTittle", "");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        string y2Atittle = config.AppSettings.Settings["Y2AxisTittle"].Value;
                        graphPane.Y2Axis.Title.Text = y2Atittle;
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["XAxisScaleFontAngle"] == null)
                    {
                        // The default stored is the current angle, 90 from setXAxis.
                        config.AppSettings.Settings.Add("XAxisScaleFontAngle", graphPane.XAxis.Scale.FontSpec.Angle.ToString());
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        float scaleFontAngle = Convert.ToSingle(config.AppSettings.Settings["XAxisScaleFontAngle"].Value);
                        graphPane.XAxis.Scale.FontSpec.Angle = scaleFontAngle;
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["XAxisGridView"] == null)
                    {
                        config.AppSettings.Settings.Add("XAxisGridView", "false");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        // Only "true" shows a dashed light gray grid and anything else hides it;
                        // the Y and Y2 grids below follow the same rule with their own colors.
                        if (config.AppSettings.Settings["XAxisGridView"].Value == "true")
                        {
                            graphPane.XAxis.MajorGrid.IsVisible = true;
                            graphPane.XAxis.MajorGrid.Color = System.Drawing.Color.LightGray;
                            graphPane.XAxis.MajorGrid.DashOff = 2;

                        }
                        else
                        {
                            graphPane.XAxis.MajorGrid.IsVisible = false;
                        }
                    }

                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["YAxisGridView"] == null)
                    {
                        config.AppSettings.Settings.Add("YAxisGridView", "false");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        if (config.AppSettings.Settings["YAxisGridView"].Value == "true")
                        {
                            graphPane.YAxis.MajorGrid.IsVisible = true;
                            graphPane.YAxis.MajorGrid.Color = System.Drawing.Color.LightSteelBlue;
                            graphPane.YAxis.MajorGrid.DashOff = 1;
                        }
                        else
                        {
                            graphPane.YAxis.MajorGrid.IsVisible = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["Y2AxisGridView"] == null)
                    {
                        config.AppSettings.Settings.Add("Y2AxisGridView", "false");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        if (config.AppSettings.Settings["Y2AxisGridView"].Value == "true")
                        {
                            graphPane.Y2Axis.MajorGrid.IsVisible = true;
                            graphPane.Y2Axis.MajorGrid.Color = System.Drawing.Color.LightSalmon;
                            graphPane.Y2Axis.MajorGrid.DashOff = 2;
                        }
                        else
                        {
                            graphPane.Y2Axis.MajorGrid.IsVisible = false;
                        }
                    }
                }
                catch (Exception ex)
                {
                }
                try
                {
                    if (config.AppSettings.Settings["XAxisScaleFormat"] == null)
                    {
                        config.AppSettings.Settings.Add("XAxisScaleFormat", graphPane.XAxis.Scale.Format);
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        string xAScaleFormat = config.AppSettings.Settings["XAxisScaleFormat"].Value;
                        // Spaces in the stored format become line breaks, so each part of a label
                        // is drawn on its own line.
                        graphPane.XAxis.Scale.Format = xAScaleFormat.Replace(" ", "\n");
                    }
                }
                catch (Exception ex)
                {
                }

                try
                {
                    if (config.AppSettings.Settings["AutoAxisY"] == null)
                    {
                        config.AppSettings.Settings.Add("AutoAxisY", "true");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                }
                catch (Exception ex)
                {
                }

                // This read is outside the inner try, so if the key is still missing the exception
                // reaches the outer catch, which logs it and skips every setting after this one.
                if (config.AppSettings.Settings["AutoAxisY"].Value != "true")
                {

                    // On first run the stored values are the computed scale, since setAllAxis and
                    // AxisChange ran before this.
                    try
                    {
                        if (config.AppSettings.Settings["YAxisMin"] == null)
                        {
                            config.AppSettings.Settings.Add("YAxisMin", graphPane.YAxis.Scale.Min.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double yAxisMin = Convert.ToDouble(config.AppSettings.Settings["YAxisMin"].Value);
                            graphPane.YAxis.Scale.Min = yAxisMin;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        if (config.AppSettings.Settings["YAxisMax"] == null)
                        {
                            config.AppSettings.Settings.Add("YAxisMax", graphPane.YAxis.Scale.Max.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double yAxisMax = Convert.ToDouble(config.AppSettings.Settings["YAxisMax"].Value);
                            graphPane.YAxis.Scale.Max = yAxisMax;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        if (config.AppSettings.Settings["YAxisMajorStep"] == null)
                        {
                            config.AppSettings.Settings.Add("YAxisMajorStep", graphPane.YAxis.Scale.MajorStep.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double yAxisMajorStep = Convert.ToDouble(config.AppSettings.Settings["YAxisMajorStep"].Value);
                            graphPane.YAxis.Scale.MajorStep = yAxisMajorStep;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                }
                try
                {
                    if (config.AppSettings.Settings["AutoAxisY2"] == null)
                    {
                        config.AppSettings.Settings.Add("AutoAxisY2", "true");
                        config.Save(ConfigurationSaveMode.Full);
                    }
                }
                catch (Exception ex)
                {
                }
                // Same pattern for Y2; this is the Y2 range that stays, because setAllAxis has
                // already run.
                if (config.AppSettings.Settings["AutoAxisY2"].Value != "true")
                {
                    try
                    {
                        if (config.AppSettings.Settings["Y2AxisMin"] == null)
                        {
                            config.AppSettings.Settings.Add("Y2AxisMin", graphPane.Y2Axis.Scale.Min.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double y2AxisMin = Convert.ToDouble(config.AppSettings.Settings["Y2AxisMin"].Value);
                            graphPane.Y2Axis.Scale.Min = y2AxisMin;
                        }
                    }
                    catch (Exception ex)
                    {
                    }
                    try
                    {
                        if (config.AppSettings.Settings["Y2AxisMax"] == null)
                        {
                            config.AppSettings.Settings.Add("Y2AxisMax", graphPane.Y2Axis.Scale.Max.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double y2AxisMax = Convert.ToDouble(config.AppSettings.Settings["Y2AxisMax"].Value);
                            graphPane.Y2Axis.Scale.Max = y2AxisMax;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                    try
                    {
                        if (config.AppSettings.Settings["Y2AxisMajorStep"] == null)
                        {
                            config.AppSettings.Settings.Add("Y2AxisMajorStep", graphPane.Y2Axis.Scale.MajorStep.ToString());
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            double y2AxisMajorStep = Convert.ToDouble(config.AppSettings.Settings["Y2AxisMajorStep"].Value);
                            graphPane.Y2Axis.Scale.MajorStep = y2AxisMajorStep;
                        }
                    }
                    catch (Exception e)
                    {
                    }
                }
                try
                {
                    if (config.AppSettings.Settings["XAxisMajorStep"] == null)
                    {
                        config.AppSettings.Settings.Add("XAxisMajorStep", graphPane.XAxis.Scale.MajorStep.ToString());
                        config.Save(ConfigurationSaveMode.Full);
                    }
                    else
                    {
                        double xAxisMajorStep = Convert.ToDouble(config.AppSettings.Settings["XAxisMajorStep"].Value);
                        graphPane.XAxis.Scale.MajorStep = xAxisMajorStep;
                        // Minor ticks are set to a fifth of the major step only when it exceeds 5,
                        // so a step of 10 gives minor steps of 2; smaller steps leave the minor
                        // step as it was.
                        if (graphPane.XAxis.Scale.MajorStep > 5)
                            graphPane.XAxis.Scale.MinorStep = graphPane.XAxis.Scale.MajorStep / 5;
                    }
                }
                catch (Exception e)
                {
                }
            }
            catch (Exception ex)
            {
                Logger.Log("LineChart @ resetAllAxis() Exception : " + ex.ToString());
            }
        }



        /// <summary>
        /// When IsMultipleYAxis is "true", adds an extra Y axis and puts every curve whose setting
        /// is "true" on it, copying range, title, step and grid from Y2. Otherwise it returns after
        /// making sure the setting exists. Each call in that mode adds another axis.
        /// </summary>
        public void setSeriesOnMulipleYAxis()
        {
            try
            {
                string p = new Uri(Assembly.GetExecutingAssembly().CodeBase).AbsolutePath;
                p = p.Replace("%20", " ");
                Configuration config = ConfigurationManager.OpenExeConfiguration(p);
                var configFile = config.FilePath;
                if (!File.Exists(configFile))
                {

                    config.SaveAs(configFile, ConfigurationSaveMode.Full);
                }
                var configMap = new ExeConfigurationFileMap { ExeConfigFilename = configFile };
                config = ConfigurationManager.OpenMappedExeConfiguration(configMap, ConfigurationUserLevel.None);
                string multipleYAxisOn = "false";
                if (config.AppSettings.Settings["IsMultipleYAxis"] == null)
                {
                    config.AppSettings.Settings.Add("IsMultipleYAxis", "false");
                    config.Save(ConfigurationSaveMode.Full);
                }
                else
                {
                    multipleYAxisOn = config.AppSettings.Settings["IsMultipleYAxis"].Value;
                }
                // AddYAxis returns the new axis's index in YAxisList, which curves refer to
                // through YAxisIndex.
                int yAxisIndex = -1;
                if (multipleYAxisOn == "true")
                    yAxisIndex = graphPane.AddYAxis("Y2Axis");
                else return;
                for (int i = 0; i < lineItems.Count; i++)
                {
                    try
                    {
                        string seriesName = lstSeriesInfo[i].Name();
                        if (config.AppSettings.Settings[seriesName] == null)
                        {
                            config.AppSettings.Settings.Add(seriesName, "false");
                            config.Save(ConfigurationSaveMode.Full);
                        }
                        else
                        {
                            if (config.AppSettings.Settings[seriesName].Value == "true")
                            {
                                if (graphPane.YAxisList.Count > 0)
                                {
                                    lineItems[i].YAxisIndex = yAxisIndex;
                                }
                                lstSeriesInfo[i].IsOnY2Axis(true);
                            }
                            // Every curve with a stored setting is taken off Y2, so curves set to
                            // "true" are drawn against the added axis; curves whose setting was
                            // just added keep their axis.
                            lineItems[i].IsY2Axis = false;
                        }
                    }
                    catch (Exception ex)
                    {
                        Logger.Log("LineChart @ setSeriesOnMulipleYAxis() Exception 1 : " + ex.ToString());
                    }
                }
                try
                {
                    // The last entry in YAxisList is the axis added above; it gets the standard
                    // fonts here.
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Title.FontSpec.Family = "Arial";
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Title.FontSpec.Size = 8.25F;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Title.FontSpec.IsBold = true;

                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.FontSpec.Family = "Trebuchet MS";
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.FontSpec.Size = 8.25F;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.FontSpec.IsBold = false;

                    // The Y2 values copied here are whatever setAllAxis and resetAllAxis last set.
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.Min = graphPane.Y2Axis.Scale.Min;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.Max = graphPane.Y2Axis.Scale.Max;

                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Title.Text = graphPane.Y2Axis.Title.Text;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].Scale.MajorStep = graphPane.Y2Axis.Scale.MajorStep;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].MajorGrid.IsVisible = graphPane.Y2Axis.MajorGrid.IsVisible;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].MajorGrid.Color = graphPane.Y2Axis.MajorGrid.Color;
                    graphPane.YAxisList[graphPane.YAxisList.Count - 1].MajorGrid.DashOff = graphPane.Y2Axis.MajorGrid.DashOff;

                }
                catch (Exception ex)
                {
                    Logger.Log("LineChart @ setSeriesOnMulipleYAxis() Exception 2 : " + ex.ToString());
                }

            }
            catch (Exception ex)
            {
                Logger.Log("LineChart @ setSeriesOnMulipleYAxis() Exception 3 : " + ex.ToString());
            }
        }
    }
}
