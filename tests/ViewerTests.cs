/*
 * Checks the main logger window against logger files written by TestSupport.writeLoggerFile into a
 * fresh temporary folder. Most tests open the ten-reading hourly file through openWindow, which
 * requires that opening shows no message box. They then read the tables the window builds.
 * setWindow moves the From/To pickers by reading index so that the tables can be checked again.
 * Column names in those tables start with the device serial followed by a newline.
 */
using System;
using System.Collections.Generic;
using System.Configuration;
using System.Data;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GraphicsUtility.UI;
using Xunit;
using ZedGraph;

namespace LMView.Tests
{
    /// <summary>
    /// A logger file opened in the main window, and what the window builds from it: batch
    /// information and readings, tagged events, statistics, graph, analysis and CSV export, for a
    /// From/To window.
    /// </summary>
    public class ViewerTests : IDisposable
    {
        /// <summary>
        /// The serial that writeLoggerFile stores, with the newline that the window's value columns
        /// put between it and the quantity name.
        /// </summary>
        private const string SERIAL = "LM000042\n";
        /// <summary>
        /// Readings are hourly from this time, so reading i is at 22:00 plus i hours, and Day 1
        /// crosses midnight.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2026, 3, 1, 22, 0, 0);
        // Hourly readings (C): in limits, above alarm 1 (8), in, below alarm 3 (2), in, above.
        private static readonly short[] Readings = { 500, 500, 900, 900, 500, 100, 100, 500, 900, 900 };
        /// <summary>
        /// xUnit builds a new instance for each test, so each test gets its own folder, and Dispose
        /// deletes it.
        /// </summary>
        private readonly string sFolder = Path.Combine(Path.GetTempPath(), "ViewerTests-" + Guid.NewGuid().ToString("N"));

        public ViewerTests()
        {
            Directory.CreateDirectory(sFolder);
        }

        public void Dispose()
        {
            Directory.Delete(sFolder, true);
        }

        /// <summary>
        /// A tag placed after reading `index`, stamped with that reading's time and carrying the
        /// same hundredths value, so its table row shows the reading's temperature.
        /// </summary>
        private static Tuple<int, byte, DateTime, short> tag(int index, byte marker)
        {
            return Tuple.Create(index, marker, Start.AddHours(index), Readings[index]);
        }

        /// <summary>
        /// The hourly file with its alarm tags, opened in a new main window.
        /// </summary>
        private LMView openWindow()
        {
            string sFile = Path.Combine(sFolder, "hourly.lmd");
            // Alarm limits 8, 6 and 2 C. Markers 161 and 162 come out as A1 and R1, and 193 and
            // 194 as A3 and R3, at hours 00, 02, 03, 05 and 06.
            TestSupport.writeLoggerFile(sFile, Start, 3600, Readings, new double[] { 8, 6, 2 },
                tag(2, 161), tag(4, 162), tag(5, 193), tag(7, 194), tag(8, 161));
            return openWindow(sFile);
        }

        private static LMView openWindow(string sFile)
        {
            LMView window = new LMView(null);
            // Opening a valid file must not raise any message box; closeModalBoxes would otherwise
            // collect it and the test fails here.
            Assert.Empty(TestSupport.closeModalBoxes(() => window.openFile(sFile)));
            return window;
        }

        private static void setWindow(LMView window, int fromIndex, int toIndex)
        {
            // Both ends are set from the same start, so index 4 to 5 means 02:00 to 03:00 on day
            // 1.
            window.dtpFrom.Value = Start.AddHours(fromIndex);
            window.dtpTo.Value = Start.AddHours(toIndex);
        }

        private static List<string> column(DataTable table, string sColumn)
        {
            // Every cell is read as text, so the numbers are compared in the form the tables
            // format them.
            return table.Rows.Cast<DataRow>().Select(r => r[sColumn].ToString()).ToList();
        }

        [Fact]
        public void OpenFile_ShowsBatchInformationAndReadingsByDayInCFAndK()
        {
            string sFile = Path.Combine(sFolder, "day.lmd");
            // Thirty hourly readings, 250 to 279 hundredths, so row 1 holds 2.51 C.
            TestSupport.writeLoggerFile(sFile, Start, 3600, Enumerable.Range(250, 30).Select(i => (short)i).ToArray(), new double[] { 8, 6, 2 });

            LMView window = openWindow(sFile);

            // Rows 0, 3, 4 and 6 of the batch table are the batch name (padded to ten characters),
            // the interval in seconds, alarm 1 and alarm 3.
            Assert.Equal(new[] { "BATCH 1   ", "3600", "8.00", "2.00" },
                new[] { 0, 3, 4, 6 }.Select(i => window.batchDataTable.Rows[i][1].ToString()));
            DataTable readings = window.littleMasterTable();
            Assert.Equal(30, readings.Rows.Count);
            // Day 1 is the first 24 hours from the start, across midnight.
            Assert.Equal(new[] { "Day 1 - 22:00:00", "Day 1 - 00:00:00", "Day 1 - 21:00:00", "Day 2 - 22:00:00" },
                new[] { 0, 2, 23, 24 }.Select(i => readings.Rows[i]["Day And Time(HH:mm:ss)"].ToString()));
            // Row 2 is two hours after 22:00 on 1 March, which is midnight on 2 March.
            Assert.Equal("02-03-2026 00:00:00", readings.Rows[2]["Datetime"]);
            // 2.51 C is 2.51 × 1.8 + 32 = 36.518, which rounds to 36.52 F, and 2.51 + 273.15 =
            // 275.66 K.
            Assert.Equal(new[] { "2.51", "36.52", "275.66" },
                new[] { "Temperature (C)", "Temperature (F)", "Temperature (K)" }.Select(c => readings.Rows[1][SERIAL + c].ToString()));
        }

        [Fact]
        public void OpenFile_RefusesAFileWithOneByteChanged()
        {
            string sFile = Path.Combine(sFolder, "changed.lmd");
            TestSupport.writeLoggerFile(sFile, Start, 3600, Readings, new double[] { 8, 6, 2 });
            byte[] arrFile = File.ReadAllBytes(sFile);
            // Offset 2524 is the first reading byte. Flipping its low bit leaves the size and
            // layout intact but breaks the stored checksum.
            arrFile[2524] ^= 1;
            File.WriteAllBytes(sFile, arrFile);

            Assert.False(new LittleMasterFile(sFile, "r").checkMD5());
            LMView window = new LMView(null);
            List<string> lstBoxes = TestSupport.closeModalBoxes(() => window.openFile(sFile));
            Assert.Contains(lstBoxes, b => b.Contains("has been changed"));
            // A refused file leaves the window without a readings table.
            Assert.Null(window.littleMasterTable());
        }

        /// <summary>
        /// A file opened to read closes; an int is written big-endian as the other values are;
        /// trailing readings at the skip limit are cut with their times; a file that cannot be
        /// opened after one that was read is told.
        /// </summary>
        [Fact]
        public void FileClasses_ReadModeCloses_IntBigEndian_SkipReadingsCutWithTheirTimes_MissingFileTold()
        {
            string sFile = Path.Combine(sFolder, "skip.lmd");
            // The two trailing 32767 values are the skip marker. Only 500 and 600 remain, and the
            // time array is cut to the same length of 2.
            TestSupport.writeLoggerFile(sFile, Start, 3600, new short[] { 500, 600, 32767, 32767 }, new double[] { 8, 6, 2 });
            LMDevice device = new LittleMasterFileData(sFile).getLMDevices()[0];
            Assert.Equal(new[] { 2, 2 }, new[] { device.BatchData[0].Length, device.BatchDateTime.Length });
            // A missing file raises exactly one message box from the constructor.
            Assert.Single(TestSupport.closeModalBoxes(() => new LittleMasterFileData(Path.Combine(sFolder, "missing.lmd"))));

            // Opening in read mode and closing must release the file, or the read-write open below
            // would fail.
            new LittleMasterFile(sFile, "r").close();
            LittleMasterFile f = new LittleMasterFile(sFile, "rw");
            f.seek(2524);
            // 0x01020304 must land as bytes 1, 2, 3 and 4, with the most significant byte first.
            f.write(0x01020304);
            f.close();
            Assert.Equal(new byte[] { 1, 2, 3, 4 }, File.ReadAllBytes(sFile).Skip(2524).Take(4));
        }

        [Fact]
        public void TaggedEvents_ShowTheTagsInsideTheWindowBothEndsIncluded()
        {
            LMView window = openWindow();
            // Tags are listed in file order: hours 00, 02, 03, 05 and 06.
            Assert.Equal(new[] { "A1", "R1", "A3", "R3", "A1" }, column(window.tagDataTable, "Tag Name"));
            DataRow first = window.tagDataTable.Rows[0];
            // The first tag, after reading 2, has the value 900 hundredths: 9 C, 9 × 1.8 + 32 =
            // 48.2 F and 282.15 K.
            Assert.Equal(new[] { "Day 1 - 00:00:00", "9", "48.2", "282.15", "ALARM 1 SET" },
                new[] { "Day And Time(HH:mm:ss)", SERIAL + "Temperature (C)", SERIAL + "Temperature (F)", SERIAL + "Temperature (K)", "Remarks" }.Select(c => first[c].ToString()));

            setWindow(window, 4, 5);

            // The window from 02:00 to 03:00 keeps the tags exactly at both ends, R1 at index 4
            // and A3 at index 5.
            Assert.Equal(new[] { "R1", "A3" }, column(window.tagDataTable, "Tag Name"));
        }

        [Fact]
        public void Statistics_MinimumMaximumAverageMKTAndAlarmLimits_MKTFollowsTheWindow()
        {
            LMView window = openWindow();
            // The minimum of 1 C is first reached at index 5 (03:00) and the maximum of 9 C at
            // index 2 (00:00). The average is 58 / 10 = 5.80, and the MKT is 6.31.
            Assert.Equal(new[] { "Day 1 - 03:00:00", "1.00", "Day 1 - 00:00:00", "9.00", "5.80", "6.31" },
                column(window.minMaxDataTable, SERIAL + "Temperature (C)"));
            // MKT comes from the Celsius readings, shown in each column's unit.
            Assert.Equal(new[] { "43.36", "279.46" }, new[] { "Temperature (F)", "Temperature (K)" }.Select(c => window.minMaxDataTable.Rows[5][SERIAL + c].ToString()));
            Assert.Equal(new[] { "8", "6", "2" }, column(window.alarmDataTable, SERIAL + "Temperature (C)"));
            // The MKT table has one row for each reading in the window.
            Assert.Equal(10, window.mktDataTable.Rows.Count);

            // Indices 5 to 9 hold 1, 1, 5, 9 and 9 C. Their MKT is 5.76, from 5 rows.
            setWindow(window, 5, 9);

            Assert.Equal("5.76", window.minMaxDataTable.Rows[5][SERIAL + "Temperature (C)"]);
            Assert.Equal(5, window.mktDataTable.Rows.Count);
        }

        [Fact]
        public void Graph_ReadingsWithTagMarkers_AlarmBandsZoomAndTransferAxis()
        {
            LMView window = openWindow();
            // Each tag follows the reading logged at its time.
            Assert.Equal(new[] { "", "", "", "A1", "", "", "R1", "", "A3", "", "", "R3", "", "A1", "" }, column(window.combineDataTable, "Tag Name"));
            LineItem[] arrLineItems = window.lineChart.getLineItems();
            // The first series has a point on every one of the 15 rows. The other two have 3 and 2
            // non-NaN points, which matches the A tags and the R tags.
            Assert.Equal(new[] { 15, 3, 2 }, arrLineItems.Select(li => Enumerable.Range(0, li.Points.Count).Count(i => !double.IsNaN(li.Points[i].Y))));

            GraphPane pane = window.zedGraph.GraphPane;
            Assert.Equal(new[] { 8.0, 6.0, 2.0 }, pane.GraphObjList.OfType<LineObj>().Select(l => l.Location.Y));
            // As drawn, the bands fill the Y scale between the lines: 6 down to 2, and 8 down to 6.
            window.zedGraph.GetImage();
            Assert.Equal(new[] { 6.0, 2.0, 8.0, 6.0 }, pane.GraphObjList.OfType<BoxObj>().Select(b => b.Location.TransformRect(pane))
                .SelectMany(r => new[] { r.Top, r.Bottom }).Select(y => Math.Round(pane.YAxis.Scale.ReverseTransform(y), 1)));
            // Turning the alarms off removes every line and band from the pane.
            window.lineChart.setAlarmOff();
            Assert.Empty(pane.GraphObjList);

            // Zoom in keeps the middle half; zoom out shows the 15 points with a point's gap each side.
            double xSpan = pane.XAxis.Scale.Max - pane.XAxis.Scale.Min;
            window.lineChart.xAxisZoomIn();
            Assert.Equal(xSpan / 2, pane.XAxis.Scale.Max - pane.XAxis.Scale.Min, 6);
            window.lineChart.xAxisZoomOut();
            Assert.Equal(new[] { 0.0, 16.0 }, new[] { pane.XAxis.Scale.Min, pane.XAxis.Scale.Max });

            // OK moves the ticked series to Y2 and keeps the choice; Cancel changes nothing.
            try
            {
                transferAxis(window, true);
                Assert.Equal(new[] { true, false, false }, window.lineChart.getLineItems().Select(li => li.IsY2Axis));
                // The OK choice is saved in the executable's configuration under the series name,
                // so the finally block resets it for later tests.
                Assert.Equal("true", ConfigurationManager.OpenExeConfiguration(ConfigurationUserLevel.None).AppSettings.Settings["Temperature (C)"].Value);
                transferAxis(window, false);
                // Cancel after a previous OK leaves the first series on Y2.
                Assert.True(window.lineChart.getLineItems()[0].IsY2Axis);
            }
            finally
            {
                Constants.UpdateAppSettings("Temperature (C)", "false");
            }
        }

        /// <summary>
        /// Opens the Transfer Axis dialog from the chart, ticks the first series and presses OK, or
        /// closes the dialog.
        /// </summary>
        private static void transferAxis(LMView window, bool bOK)
        {
            // The timer polls while transferAxis blocks in its modal dialog, and the callback must
            // close the dialog so the call returns.
            TestSupport.onModalForm(f => f is TransferAxis, form =>
            {
                form.Controls.OfType<CheckedListBox>().Single().SetItemChecked(0, true);
                if (bOK)
                    form.Controls.OfType<Button>().Single(b => b.Text == "OK").PerformClick();
                else
                    form.Close();
            }, window.lineChart.transferAxis);
        }

        [Fact]
        public void Analysis_OutOfLimitPeriods_OneStillOpenClosesAtTheWindowEnd()
        {
            LMView window = openWindow();
            // Built as a function so each call rebuilds the analysis from the tables as the
            // current From/To window leaves them.
            Func<List<string>> periods = () => new Analysis(window.littleMasterDataTable, window.littleMasterFileData).AnalysisData().Rows.Cast<DataRow>()
                .Select(r => string.Join("|", r["Out of Limit"], DateTime.Parse(r["Start Time"].ToString()).Hour, DateTime.Parse(r["End Time"].ToString()).Hour, r["Intervel"], r["Temperature (C)"])).ToList();

            // Each period ends at the first reading back in limits. Readings of 9 at hours 00 and
            // 01 give Max from 0 to 2, and 1 C at hours 03 and 04 gives Min from 3 to 5. The last
            // Max, at hours 06 and 07, never returns to limits, so it ends at the last reading, 7.
            Assert.Equal(new[] { "Max|0|2|02:00:00|9", "Min|3|5|02:00:00|1", "Max|6|7|01:00:00|9" }, periods());
            int iShownRows = 0;
            TestSupport.onModalForm(f => f.Name == "Analysis", form =>
            {
                // The dialog's grid must show the same three periods.
                iShownRows = form.Controls.OfType<DataGridView>().Single().Rows.Count;
                form.Close();
            }, () => new Analysis(window.littleMasterDataTable, window.littleMasterFileData).showAnalysis(window));
            Assert.Equal(3, iShownRows);

            setWindow(window, 5, 8);

            // The window from 03:00 to 06:00 keeps the whole Min period. It cuts the Max period to
            // its single reading at 06, which closes at the window end with a zero length.
            Assert.Equal(new[] { "Min|3|5|02:00:00|1", "Max|6|6|00:00:00|9" }, periods());
        }

        [Fact]
        public void ExportCSV_WritesBatchInformationReadingsAndLabelledStatistics()
        {
            LMView window = openWindow();
            string sCSV = Path.Combine(sFolder, "export.csv");

            // A successful export also shows a confirmation box, which closeModalBoxes closes and
            // records.
            List<string> lstBoxes = TestSupport.closeModalBoxes(() => new LittleMasterTableGridView().exportToCSV(window.batchDataTable, window.littleMasterDataTable, window.minMaxDataTable, window.activationEnergy, sCSV));

            Assert.Contains(lstBoxes, b => b.Contains("csv File Created."));
            string[] arrLines = File.ReadAllLines(sCSV);
            Assert.Equal("Batch Name,BATCH 1   ", arrLines[0]);
            Assert.Equal("", arrLines[7]);
            Assert.Equal("Datetime,Day And Time(HH:mm:ss),LM000042 Temperature (C),LM000042 Temperature (F),LM000042 Temperature (K)", arrLines[8]);
            // Reading 0 is 500 hundredths: 5 C, 41 F and 278.15 K.
            Assert.Equal("01-03-2026 22:00:00,Day 1 - 22:00:00,5,41,278.15", arrLines[9]);
            Assert.Equal(new[] { "", "" }, arrLines.Skip(19).Take(2));
            // The minimum and maximum each take a value line and a time line with no label.
            // Average and MKT take one line each.
            Assert.Equal(new[] { "Minimum,", ",", "Maximum,", ",", "Average,", "MKT," }, arrLines.Skip(21).Select(l => l.Substring(0, l.IndexOf(',') + 1)));
            Assert.StartsWith("MKT,6.31,", arrLines[26]);
            // A folder chosen in place of a file is told.
            Assert.Contains(TestSupport.closeModalBoxes(() => new LittleMasterTableGridView().exportToCSV(window.batchDataTable, window.littleMasterDataTable, window.minMaxDataTable, window.activationEnergy, sFolder)),
                b => b.Contains("CSV report is not generated due to Error."));
        }

        [Fact]
        public void DayNumbers_StopAfterDay40_InReadingsTagsAndExtremes()
        {
            string sFile = Path.Combine(sFolder, "long.lmd");
            short[] arrReadings = Enumerable.Repeat((short)500, 180).ToArray();
            // Index 170 (−3 C) falls after day 40, so the extremes must not include it.
            arrReadings[170] = -300;
            // Six-hourly readings give 4 per day, so 40 days are 160 readings. The tag at index
            // 160 is the first past that limit.
            TestSupport.writeLoggerFile(sFile, Start, 6 * 3600, arrReadings, new double[] { 8, 6, 2 },
                Tuple.Create(159, (byte)193, Start.AddHours(159 * 6), (short)100), Tuple.Create(160, (byte)193, Start.AddHours(160 * 6), (short)100));

            LMView window = openWindow(sFile);

            Assert.Equal(160, window.littleMasterTable().Rows.Count);
            // 159 × 6 hours is 39 days and 18 hours, and 22:00 plus 18 hours is 16:00 on day 40.
            Assert.Equal("Day 40 - 16:00:00", window.littleMasterTable().Rows[159]["Day And Time(HH:mm:ss)"]);
            Assert.Equal(new[] { "Day 40 - 16:00:00" }, column(window.tagDataTable, "Day And Time(HH:mm:ss)"));
            // With −3 C and the tag at index 160 dropped, every kept reading is 5 C, so the
            // minimum stays 5.00.
            Assert.Equal("5.00", window.minMaxDataTable.Rows[1][SERIAL + "Temperature (C)"]);
        }

        [Fact]
        public void FahrenheitKelvinAndDewPointFromCelsiusAndHumidity_InReadingsTagsAndAlarmLimits()
        {
            LittleMasterFileData fileData = openWindow().littleMasterFileData;
            LMDevice device = fileData.getLMDevices()[0];
            // The device is replaced by one reading of 25 C at 50 % humidity, so every derived
            // column comes from those two values.
            device.BatchData = new List<double[]> { new[] { 25.0 }, new[] { 50.0 } };
            device.BatchDateTime = new[] { Start };
            device.TaggedData = new List<BatchData> { new BatchData { TagValue = "25", HumValue = 50, DataTime = Start } };

            LittleMasterDataTable table = new LittleMasterDataTable(fileData);

            // 25 C is 77 F and 298.15 K. The dew point is 14.05 C, which is 57.29 F.
            Assert.Equal(new object[] { 25.0, 50.0, 77.0, 298.15, 14.05, 57.29 }, new[] { 1, 2, 3, 4, 5, 6 }.Select(c => table.getValueAt(0, 0, c)));
            // A tag's dew point in C and F, and alarm limit 1 (8 C) with the humidity at its row.
            Assert.Equal(new object[] { 14.05, 57.29 }, new[] { 6, 7 }.Select(c => new TagDataTable(fileData).getValueAt(0, c)));
            // Alarm 1 (8 C) at the row's 50 % humidity gives a dew point of −1.8 C, and −1.8 × 1.8
            // + 32 = 28.76, shown as 28.8 F.
            Assert.Equal(new object[] { 50.0, -1.8, 28.8 }, new[] { 2, 5, 6 }.Select(c => new AlarmDataTable(fileData).getValueAt(0, 0, c)));
        }

        [Fact]
        public void AlarmTable_LoadsWithItsDateColumn_AndSaysWhenItCannotBeLoaded()
        {
            AlarmDataTable alarms = new AlarmDataTable(openWindow().littleMasterFileData);
            alarms.initColumnList();
            alarms.setColumnList(0);
            alarms.setColumnList(1);
            // Only the day column is added, without the temperature column, so loading must fail
            // with a message.
            alarms.Columns.Add(SERIAL + "Day And Time(HH:mm:ss)");

            Assert.Contains(TestSupport.closeModalBoxes(alarms.loadDataTable), b => b.Contains("alarm table cannot be loaded"));
            alarms.Columns.Add(SERIAL + "Temperature (C)");
            // Once the temperature column is present, the same load runs without any box.
            Assert.Empty(TestSupport.closeModalBoxes(alarms.loadDataTable));
            Assert.Equal(new[] { "8", "6", "2" }, column(alarms, SERIAL + "Temperature (C)"));
        }

        [Fact]
        public void ReadingsAndMKT_WithNoDeviceEnabled_HaveNoRows()
        {
            LittleMasterFileData fileData = openWindow().littleMasterFileData;
            // With the only device disabled, neither table has a device to read.
            fileData.getLMDevices()[0].Enable = false;
            LittleMasterDataTable readings = new LittleMasterDataTable(fileData);
            readings.initColumnList();
            MKTDataTable mkt = new MKTDataTable(fileData);

            // Loading with nothing enabled must not raise any message box.
            Assert.Empty(TestSupport.closeModalBoxes(() => { readings.loadDataTable(); mkt.loadDataTable(); }));
            Assert.Equal(0, readings.Rows.Count + mkt.Rows.Count);
        }
    }
}
