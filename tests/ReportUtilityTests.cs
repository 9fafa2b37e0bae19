/*
 * Drives ReportGenerator the way its callers do: helpers build an hourly batch table, add stages
 * with report forms, select every channel, write a PDF or HTML file into a per-test temporary
 * folder, and read it back as text for the assertions. The forms come from factories that depend
 * on the static ReportConstants.REPORT_TEMPLATES. newGenerator therefore sets it before addStage
 * calls the factories, and Dispose sets it back to FORMAT_1. Every reading time is built by time()
 * from Start, so the tables and the expected text agree. The remaining tests check the factories,
 * the title mapping, paging and page headers directly.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Text.RegularExpressions;

using com.dalrodor.reportutil;
using Xunit;

namespace LMView.Tests
{
    /// <summary>
    /// The report library through its public entry, ReportGenerator, as LMView and the example
    /// use it, and the rules its reports rest on. PDFs are read back as one string per page:
    /// "|"-separated text runs, a run in a bold font as *run*, and after "#" the runs of the
    /// forms the page draws (the N of "Page n of N" is one).
    /// </summary>
    public class ReportUtilityTests : IDisposable
    {
        /// <summary>
        /// Every reading time is an hour offset from this instant, so expected dates such as
        /// 04-03-2024 come from it.
        /// </summary>
        private static readonly DateTime Start = new DateTime(2024, 3, 4, 8, 0, 0);
        /// <summary>
        /// A new folder is made for each test instance, so runs do not share output files.
        /// </summary>
        private readonly string sFolder = Path.Combine(Path.GetTempPath(), "ReportUtilityTests-" + Guid.NewGuid().ToString("N"));

        public ReportUtilityTests()
        {
            Directory.CreateDirectory(sFolder);
        }

        public void Dispose()
        {
            // REPORT_TEMPLATES is static and most tests change it; without this reset, a later
            // test's factories could build another template's forms.
            ReportConstants.REPORT_TEMPLATES = ReportConstants.ReportTemplates.FORMAT_1;
            Directory.Delete(sFolder, true);
        }

        [Fact]
        public void CustomReportPdf_ShowsTableOnFirstPageUnderHeaderAndFooter()
        {
            // Two channels, hours 0 to 4, each value equal to the hour. Under FORMAT_1 the factory
            // gives no DATA_REPORT form, as Factories_PickTheFormOfTheTemplateOrNull lists.
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_1, ReportConstants.ReportFormat.PDF, batch(2, 4, (h, c) => h),
                                                     ReportConstants.ReportType.CUSTOM_REPORT, ReportConstants.ReportType.DATA_REPORT);
            // The stage note reaches the page header together with the report's name.
            generator.StageInfo[0].Note = "Hold";
            generator.CustomDataTable = table(new[] { "Type", "Time", "Ch01" }, new[] { "DATA", time(0), "4.5" }, new[] { "TAG", time(1), "7.25" });
            generator.HeaderType = ReportConstants.HeaderType.CUSTOM;
            generator.HeaderFields.Add(new HeaderField().Name("Batch No").Value("B-17"));
            // Hidden with Visible(false), so its name must not reach the page.
            generator.HeaderFields.Add(new HeaderField().Name("Secret").Value("x").Visible(false));
            generator.Footer = "Footer text";

            List<string> pages = writePdf(generator);

            // The template has no data report (null, skipped); the header is on the first page.
            Assert.Single(pages);
            foreach (string text in new[] { "Stage : Hold (Custom Report)", "Batch No : B-17", "|Ch01|", "|TAG|", "|7.25|", "Footer text", "Page 1 of " })
                Assert.Contains(text, pages[0]);
            Assert.DoesNotContain("Secret", pages[0]);
        }

        [Fact]
        public void CustomReportHtml_WritesTableAndGraphImageWhereThePageFindsIt()
        {
            // Under FORMAT_1 the DATA_GRAPH HTML form is DataGraph_HTML_Format_1_3, which saves
            // its PNG under the page's Images folder.
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_1, ReportConstants.ReportFormat.HTML, batch(2, 4, (h, c) => h + c),
                                                     ReportConstants.ReportType.CUSTOM_REPORT, ReportConstants.ReportType.DATA_GRAPH);
            generator.CustomDataTable = table(new[] { "Type", "Ch01" }, new[] { "TAG", "4.5" }, new[] { "DATA", "5.5" });

            string html = writeHtml(generator);

            // Each DataTable row becomes one HTML row, in table order, so TAG comes before DATA.
            Assert.Contains("<tr><th>Type</th><th>Ch01</th></tr>", html);
            Assert.Contains("<tr><td>TAG</td><td>4.5</td></tr>", html);
            Assert.Contains("<tr><td>DATA</td><td>5.5</td></tr>", html);
            // The src is relative to the HTML file, and the PNG must exist at that place.
            assertImage(html, "Images/DataGraph.PNG");
        }

        [Theory]
        [InlineData(ReportConstants.ReportTemplates.FORMAT_1, "Tag Data Graph", "Images/TagDataGraph.PNG")]
        [InlineData(ReportConstants.ReportTemplates.FORMAT_3, "Data Graph", "Images/DataGraph.PNG")]
        [InlineData(ReportConstants.ReportTemplates.FORMAT_4, "Data Graph", "Images/DataGraph.PNG")]
        [InlineData(ReportConstants.ReportTemplates.FORMAT_2, "Data Graph", null)]
        public void DataGraphHtml_SavesTheImageOfEachTemplatesForm(ReportConstants.ReportTemplates template, string sReportName, string sImage)
        {
            // Values are hour times channel: for example, hour 3 on Ch02 gives 6. The marker and
            // annotation times fall inside hours 0 to 5.
            ReportGenerator generator = newGenerator(template, ReportConstants.ReportFormat.HTML, batch(2, 5, (h, c) => h * c), ReportConstants.ReportType.DATA_GRAPH);
            generator.AlarmDataTable = table(new[] { "Ch01", "Ch02" }, new[] { "4", "8" }, new[] { "1", "2" });
            generator.MarkerDataTable = table(new[] { "Time", "Label" }, new[] { time(2), "Door open" });
            generator.AnnotationDataTable = table(new[] { "Time", "Value", "Text" }, new[] { time(3), "3", "Checked" });
            // FORMAT_2 has no HTML graph form, so its slot is null, no name is set, and the page
            // has no image. On FORMAT_1 the name picks the tag graph and its own file name.
            if (generator.StageInfo[0].ReportTypes[0] != null) generator.StageInfo[0].ReportTypes[0].ReportName = sReportName;

            string html = writeHtml(generator);

            if (sImage == null) Assert.DoesNotContain("<img", html);
            else assertImage(html, sImage);
        }

        [Fact]
        public void DataReportPdf_MarksValuesOutsideEitherLimitOrderAndLabelsDigitalInputs()
        {
            // Indexed as [hour, channel - 1]: three hourly rows for four channels, with channels 1
            // and 2 reading 35, 20, 5 and channels 3 and 4 reading 0, 100, 50.
            double[,] values = { { 35, 35, 0, 0 }, { 20, 20, 100, 100 }, { 5, 5, 50, 50 } };
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_2, ReportConstants.ReportFormat.PDF, batch(4, 2, (h, c) => values[h, c - 1]),
                                                     ReportConstants.ReportType.DATA_REPORT);
            generator.ChannelDataTable = channelTable(4);
            // Channels 1 and 2 have the same limits in swapped rows, so both must mark 35 and 5.
            // The third row gives the input types, with channels 3 and 4 digital.
            generator.AlarmDataTable = table(new[] { "a", "b", "c", "d" }, new[] { "30", "10", "", "" }, new[] { "10", "30", "", "" },
                                             new[] { "PT100", "PT100", "POT_FR_CONTACT", "TTL_LEVEL" });
            generator.ReportInputs.SetPrecision = ReportConstants.Precision.ONE_DECIMAL_PLACE;

            // Bold markers are kept, so a marked value is counted as the run *35.0*.
            string page = writePdf(generator, true).Single();

            // 35 and 5 lie outside 10 to 30 on both channels, so each is bold twice; 20 lies
            // inside and stays plain twice.
            Assert.Equal(2, count(page, "*35.0*"));
            Assert.Equal(2, count(page, "*5.0*"));
            Assert.Equal(2, count(page, "20.0"));
            // On the two digital channels, 0 and 100 print as labels, giving OFF, ON, LOW and HIGH
            // once each; 50 prints as a number on both.
            foreach (string label in new[] { "OFF", "ON", "LOW", "HIGH", "50.0" })
                Assert.Equal(label == "50.0" ? 2 : 1, count(page, label));
        }

        [Fact]
        public void Stages_CutTheReadingsToTheirWindowAndInterval()
        {
            // One channel, hours 0 to 9, reading 100 + hour, so each reading names its hour;
            // limits 1000 and 0 keep every value inside.
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_2, ReportConstants.ReportFormat.PDF, batch(1, 9, (h, c) => 100 + h));
            generator.ChannelDataTable = channelTable(1);
            generator.AlarmDataTable = table(new[] { "a" }, new[] { "1000" }, new[] { "0" });
            // Drops the Default stage that newGenerator added, so only the three stages below
            // produce pages.
            generator.StageInfo.Clear();
            // Rows are thinned from row 0 before the window test; a window outside the data falls
            // back to the data's ends, except for the "Default" stage, which keeps its times.
            ReportConstants.ReportFormat pdf = ReportConstants.ReportFormat.PDF;
            ReportConstants.ReportType dataReport = ReportConstants.ReportType.DATA_REPORT;
            // Interval 2 keeps rows 0, 2, 4, 6 and 8; the window of hours 2 to 7 then leaves hours
            // 2, 4 and 6, giving readings 102, 104 and 106.
            addStage(generator, "Hold", Start.AddHours(2), Start.AddHours(7), 2, pdf, dataReport);
            // A start a day early and an end at DateTime.MinValue both lie outside the data, so
            // the stage falls back to the data's ends: all ten readings, 100 to 109.
            addStage(generator, "Ramp", Start.AddDays(-1), DateTime.MinValue, 0, pdf, dataReport);
            // Named Default, so it keeps hour 5 as its start; readings run from 105 to the last
            // one, 109, five in all.
            addStage(generator, "Default", Start.AddHours(5), Start.AddHours(20), 0, pdf, dataReport);

            List<string> pages = writePdf(generator);

            // One page per stage, in the order the stages were added.
            Assert.Equal(3, pages.Count);
            Assert.Equal(new[] { 102, 104, 106 }, readings(pages[0]));
            Assert.Equal(Enumerable.Range(100, 10), readings(pages[1]));
            Assert.Equal(Enumerable.Range(105, 5), readings(pages[2]));
        }

        [Fact]
        public void SelectedChannels_KeepTheirColumnsAndTheirOwnAlarmLimits()
        {
            // Three channels, each reading 10 at hours 0 and 1.
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_2, ReportConstants.ReportFormat.PDF, batch(3, 1, (h, c) => 10),
                                                     ReportConstants.ReportType.DATA_REPORT);
            // Set before writePdf, which only fills a null selection, so channel 2 stays out.
            generator.StageInfo[0].ReportTypes[0].SelectedChannels = new BitArray(new[] { true, false, true });
            generator.ChannelDataTable = channelTable(3);
            // Channel 2's limits would mark 10; channels 1 and 3 keep it inside theirs.
            generator.AlarmDataTable = table(new[] { "a", "b", "c" }, new[] { "50", "1", "50" }, new[] { "0", "0", "0" });

            string page = writePdf(generator, true).Single();

            Assert.Contains("Name1", page);
            Assert.Contains("Name3", page);
            Assert.DoesNotContain("Name2", page);
            // Two rows times two kept channels give four plain 10.00 runs; a bold value would
            // appear as *10.00* and not be counted.
            Assert.Equal(4, count(page, "10.00"));
        }

        [Fact]
        public void CustomDataWithTags_PagesTheChannelsInGroupsOf20()
        {
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_2, ReportConstants.ReportFormat.PDF, batch(1, 1, (h, c) => 1),
                                                     ReportConstants.ReportType.CUSTOM_REPORT);
            generator.StageInfo[0].ReportTypes[0].ReportName = "Data with Tags";
            string[] columns = new[] { "Type", "Time" }.Concat(Enumerable.Range(1, 45).Select(c => "C" + c.ToString("00"))).ToArray();
            // 45 channel columns, C01 to C45, with one TAG row.
            generator.CustomDataTable = table(columns, new[] { "TAG", time(0) }.Concat(Enumerable.Range(1, 45).Select(c => "v" + c)).ToArray());

            List<string> pages = writePdf(generator);

            // 20 channels per page gives 20 + 20 + 5 columns over three pages.
            Assert.Equal(3, pages.Count);
            int[][] groups = { Enumerable.Range(1, 20).ToArray(), Enumerable.Range(21, 20).ToArray(), Enumerable.Range(41, 5).ToArray() };
            for (int page = 0; page < 3; page++)
            {
                Assert.Contains("|Type|Time|", pages[page]);
                // Each page repeats the Type and Time columns, with the row's date as a run of its
                // own.
                Assert.Contains("|04-03-2024|", pages[page]);
                // Only runs shaped like C and two digits count as channel headers, so all other
                // runs are ignored.
                Assert.Equal(groups[page].Select(c => "C" + c.ToString("00")), pages[page].Split('|').Where(run => Regex.IsMatch(run, @"^C\d\d$")));
            }
        }

        [Fact]
        public void TitlePages_ListBatchFieldsByFormatRules()
        {
            string[] pages = new string[2];
            foreach (ReportConstants.ReportTemplates template in new[] { ReportConstants.ReportTemplates.FORMAT_2, ReportConstants.ReportTemplates.FORMAT_3 })
            {
                ReportGenerator generator = newGenerator(template, ReportConstants.ReportFormat.PDF, batch(1, 1, (h, c) => 1));
                // Overrides newGenerator's skip so the title page is written; with no report
                // types, it is the only page.
                generator.ReportInputs.IsTittlePageSkip = false;
                generator.ReportInputs.ReportTitle = "Title";
                generator.ReportInputs.AdditionalInformation = "";
                generator.ReportInputs.IsBatchInfoInReport = true;
                generator.ReportInputs.IsDeviceInfoInReport = true;
                generator.ReportInputs.VersionNo = 7;
                generator.BatchInfo.Field1 = new KeyValuePair<string, string>("Batch No", "B-17");
                // Field2 has a label and no value, and Field3 has a value and no label; the two
                // formats keep opposite ones.
                generator.BatchInfo.Field2 = new KeyValuePair<string, string>("Operator", "");
                generator.BatchInfo.Field3 = new KeyValuePair<string, string>("", "orphan");
                // 90061 s is 1 day, 1 h, 1 min and 1 s, which Format 2 prints as 25:01:01.
                generator.BatchInfo.StoreInterval = 90061;
                // The validity and agency are empty, so Format 3 leaves those certificate lines
                // out.
                generator.DeviceInfo.Add(new DeviceInfo { DeviceName = "Room", SerialNumber = "LM-1", CalibrationCertificateNumber = "CAL-1", CalibrationCertificateValidityUpto = "", CalibratedBy = "" });
                // (int)FORMAT_2 is 1 and (int)FORMAT_3 is 2, so Format 2 lands in slot 0 and
                // Format 3 in slot 1.
                pages[(int)template - 1] = writePdf(generator).Single();
            }

            // Format 2 lists a field that has a label, shows the interval with whole days in the
            // hours and the loggers as a table.
            foreach (string text in new[] { "BATCH NO : ", "OPERATOR : ", "INTERVAL (HH:MM:SS) : |25:01:01", "|LM-1|Room|" })
                Assert.Contains(text, pages[0]);
            Assert.DoesNotContain("orphan", pages[0]);
            Assert.DoesNotContain("VERSION", pages[0]);
            // Format 3 lists a field that has a value, the version, and each certificate line
            // that has text.
            foreach (string text in new[] { "BATCH NO : ", " : |orphan", "VERSION NUMBER : |7", "CALIBRATION CERTIFICATE No. : |CAL-1", "SERIAL No. : |LM-1" })
                Assert.Contains(text, pages[1]);
            foreach (string text in new[] { "OPERATOR", "INTERVAL", "VALID UP TO", "CERTIFYING AGENCY" })
                Assert.DoesNotContain(text, pages[1]);
        }

        [Fact]
        public void TitlePageSkip_LeavesTheTitleOut()
        {
            // newGenerator leaves IsTittlePageSkip true, so the title text set below must not
            // appear.
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_3, ReportConstants.ReportFormat.PDF, batch(1, 1, (h, c) => 1),
                                                     ReportConstants.ReportType.CUSTOM_REPORT);
            generator.ReportInputs.ReportTitle = "Title";
            generator.CustomDataTable = table(new[] { "Name", "Value" }, new[] { "Note", "ok" });

            string page = writePdf(generator).Single();

            Assert.DoesNotContain("Title", page);
            Assert.Contains("|Note|ok|", page);
        }

        [Fact]
        public void Factories_PickTheFormOfTheTemplateOrNull()
        {
            // The expected class name for each form and template, with null where the factory
            // returns no form.
            var expected = new Dictionary<string, string[]>
            {
                // Per template FORMAT_1 to FORMAT_4.
                { "CUSTOM_REPORT PDF", new[] { "CustomReport_PDF_Format_1", "CustomReport_PDF_Format_2", "CustomReport_PDF_Format_3", null } },
                { "CUSTOM_REPORT HTML", new[] { "CustomReport_HTML_Format_1", "CustomReport_HTML_Format_2", null, null } },
                { "DATA_REPORT PDF", new[] { null, "DataReport_PDF_Format_2", null, null } },
                { "DATA_REPORT HTML", new string[4] },
                { "DATA_GRAPH PDF", new string[4] },
                { "DATA_GRAPH HTML", new[] { "DataGraph_HTML_Format_1_3", null, "DataGraph_HTML_Format_3", "DataGraph_HTML_Format_3_3" } },
                { "STABILITY_UNIFORMITY_REPORT PDF", Enumerable.Repeat("StabilityUniformityReport_PDF_Format_1", 4).ToArray() },
                { "ALARM_REPORT PDF", new string[4] },
                { "OBSERVATION_CONCLUSION PDF", new string[4] },
                { "title PDF", new[] { null, "TitleReport_PDF_Format_2", "TitleReport_PDF_Format_3", null } },
                { "title HTML", new string[4] },
                { "header PDF", new[] { "HeaderFooter_PDF_Format_1", null, "HeaderFooter_PDF_Format_3", "HeaderFooter_PDF_Format_4" } },
                { "header HTML", new string[4] },
            };
            foreach (KeyValuePair<string, string[]> kind in expected)
            {
                // Each key reads "kind format"; the format part is parsed to the enum.
                string[] names = kind.Key.Split(' ');
                ReportConstants.ReportFormat format = (ReportConstants.ReportFormat)Enum.Parse(typeof(ReportConstants.ReportFormat), names[1]);
                for (int template = 0; template < 4; template++)
                {
                    // The factories read this static, so it is set before each lookup; Dispose
                    // restores it afterwards.
                    ReportConstants.REPORT_TEMPLATES = (ReportConstants.ReportTemplates)template;
                    // The title and header kinds use their own factories; every other kind goes
                    // through ReportTypes.GetInstance.
                    object instance = names[0] == "title" ? TitleReport.GetInstance(format)
                                    : names[0] == "header" ? (object)Header_Footer.GetInstance(format)
                                    : ReportTypes.GetInstance((ReportConstants.ReportType)Enum.Parse(typeof(ReportConstants.ReportType), names[0]), format);
                    // Compares class names, where null on both sides means no form; the message
                    // names the kind, the template and the actual class.
                    Assert.True(kind.Value[template] == instance?.GetType().Name, kind.Key + " FORMAT_" + (template + 1) + ": " + instance?.GetType().Name);
                }
            }
        }

        [Fact]
        public void ReportTitles_MapBackToEachOfferedType()
        {
            // Every offered type needs a non-empty title that maps back to the same type, which
            // also makes the titles distinct.
            foreach (ReportConstants.ReportType reportType in ReportConstants.reportTypes)
            {
                string sTitle = ReportConstants.getReportTitle(reportType);
                Assert.NotEqual("", sTitle);
                Assert.Equal(reportType, ReportConstants.getReportType(sTitle));
            }
        }

        [Theory]
        [InlineData(ReportConstants.ReportInfoOn.LastPage)]
        [InlineData(ReportConstants.ReportInfoOn.AllPage)]
        public void PageNumbers_CountAllPagesAndTheSignOffFollowsReportInfoOn(ReportConstants.ReportInfoOn reportInfoOn)
        {
            ReportGenerator generator = newGenerator(ReportConstants.ReportTemplates.FORMAT_1, ReportConstants.ReportFormat.PDF, batch(1, 1, (h, c) => 1),
                                                     ReportConstants.ReportType.CUSTOM_REPORT);
            generator.CustomDataTable = table(new[] { "Row" });
            // 150 single-column rows are enough to run past one page.
            for (int row = 0; row < 150; row++) generator.CustomDataTable.Rows.Add("r" + row);
            generator.ReportInputs.IsFixedPageFooterWithReportInfo = true;
            generator.ReportInputs.ReportGeneratedBy = "QA-1";
            // ReportInfoOn decides whether the sign-off appears on every page or only on the last.
            generator.ReportInfoOn = reportInfoOn;

            List<string> pages = writePdf(generator);

            Assert.True(pages.Count > 1);
            for (int page = 0; page < pages.Count; page++)
            {
                Assert.Contains("Page " + (page + 1) + " of ", pages[page]);
                // The total is read from the form runs after '#', so each page must carry the
                // final page count.
                Assert.Contains("|" + pages.Count + "|", pages[page].Substring(pages[page].IndexOf('#')));
                // AllPage signs every page; LastPage signs only the final one.
                bool bSignOff = reportInfoOn == ReportConstants.ReportInfoOn.AllPage || page == pages.Count - 1;
                Assert.Equal(bSignOff, pages[page].Contains("Generated By : QA-1"));
            }
        }

        [Fact]
        public void PageHeaders_Format3SkipsNamedItems_Format4ShowsAreaAndDates()
        {
            string[] pages = new string[2];
            foreach (ReportConstants.ReportTemplates template in new[] { ReportConstants.ReportTemplates.FORMAT_3, ReportConstants.ReportTemplates.FORMAT_4 })
            {
                // Template 4 has no report form of its own, so its header goes around template 1's.
                ReportGenerator generator = newGenerator(template == ReportConstants.ReportTemplates.FORMAT_3 ? template : ReportConstants.ReportTemplates.FORMAT_1,
                                                         ReportConstants.ReportFormat.PDF, batch(1, 1, (h, c) => 1), ReportConstants.ReportType.CUSTOM_REPORT);
                // Switched after the forms were built, so the forms stay those of newGenerator's
                // template while the page header follows this loop's template.
                ReportConstants.REPORT_TEMPLATES = template;
                generator.CustomDataTable = table(new[] { "Name", "Value" }, new[] { "Note", "ok" });
                // Format 3 gets a custom header and Format 4 an image header.
                generator.HeaderType = template == ReportConstants.ReportTemplates.FORMAT_3 ? ReportConstants.HeaderType.CUSTOM : ReportConstants.HeaderType.IMAGE;
                generator.HeaderFields.Add(new HeaderField().Name("Protocol").Value("P-9"));
                generator.HeaderFields.Add(new HeaderField().Name("Batch No").Value("B-17"));
                generator.BatchInfo.BatchName = "Cold store";
                // Format 4's printed start date, 04-03-2024 08:00:00, comes from this value.
                generator.ReportInputs.ReportStartTime = Start;
                generator.IsFixedFooter = true;
                // (int)FORMAT_3 - 2 is 0 and (int)FORMAT_4 - 2 is 1.
                pages[(int)template - 2] = writePdf(generator).Single();
            }

            Assert.Contains("Batch No : B-17", pages[0]);
            Assert.DoesNotContain("P-9", pages[0]);
            Assert.Contains("Performed by:", pages[0]);
            foreach (string text in new[] { "Area Name : Cold store", "Start Date : 04-03-2024 08:00:00", "Custom Report", "Checked By : " })
                Assert.Contains(text, pages[1]);
        }

        #region Helpers

        private static string time(int hour)
        {
            // The invariant culture keeps the text the same under any machine culture; for
            // example, time(2) is 04-03-2024 10:00:00.
            return Start.AddHours(hour).ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture);
        }

        private static DataTable table(string[] columns, params string[][] rows)
        {
            DataTable dataTable = new DataTable();
            foreach (string column in columns) dataTable.Columns.Add(column);
            // Columns added by name are string columns. A string[] row reaches Rows.Add as its
            // object[] of cell values, one per column.
            foreach (string[] row in rows) dataTable.Rows.Add(row);
            return dataTable;
        }

        /// <summary>
        /// Hourly readings from Start for hours 0..lastHour: column 0 the time, then Ch01.. with
        /// value(hour, channel number).
        /// </summary>
        private static DataTable batch(int channels, int lastHour, Func<int, int, double> value)
        {
            // Column 0 is Time, followed by Ch01, Ch02 and so on.
            DataTable dataTable = table(new[] { "Time" }.Concat(Enumerable.Range(1, channels).Select(c => "Ch" + c.ToString("00"))).ToArray());
            for (int hour = 0; hour <= lastHour; hour++)
                dataTable.Rows.Add(new object[] { time(hour) }.Concat(Enumerable.Range(1, channels).Select(c => (object)value(hour, c))).ToArray());
            return dataTable;
        }

        /// <summary>
        /// One "Default" stage over all readings with the given kinds (null where the template
        /// has no form), every channel selected, no title page.
        /// </summary>
        private static ReportGenerator newGenerator(ReportConstants.ReportTemplates template, ReportConstants.ReportFormat format, DataTable batchTable, params ReportConstants.ReportType[] types)
        {
            // Set first, because the factory calls in addStage depend on it to pick the forms.
            ReportConstants.REPORT_TEMPLATES = template;
            ReportGenerator generator = new ReportGenerator();
            generator.ReportInputs.IsTittlePageSkip = true;
            generator.BatchDataTable = batchTable;
            // Start to ten days later covers every batch built here, so the stage holds all
            // readings, and interval 0 keeps every row.
            addStage(generator, "Default", Start, Start.AddDays(10), 0, format, types);
            return generator;
        }

        private static void addStage(ReportGenerator generator, string sNote, DateTime startTime, DateTime endTime, int interval, ReportConstants.ReportFormat format, params ReportConstants.ReportType[] types)
        {
            // A kind the template lacks gives null, which stays in the list so slot indexes match
            // the types passed; later code checks for null.
            List<ReportTypes> reports = types.Select(type => ReportTypes.GetInstance(type, format)).ToList();
            generator.StageInfo.Add(new StageInfo { Note = sNote, StartTime = startTime, EndTime = endTime, Interval = interval, ReportTypes = reports });
        }

        private List<string> writePdf(ReportGenerator generator, bool bMarkBold = false)
        {
            selectAllChannels(generator);
            // A fresh name for each call, so several PDFs in one test do not overwrite each other.
            string sPath = Path.Combine(sFolder, Guid.NewGuid().ToString("N") + ".pdf");
            generator.GeneratePDF(sPath);
            // Bold markers are stripped unless a test asks to count marked runs.
            return TestSupport.readPdf(sPath).Select(page => bMarkBold ? page : page.Replace("*", "")).ToList();
        }

        private string writeHtml(ReportGenerator generator)
        {
            selectAllChannels(generator);
            // A fixed path under a page folder; assertImage looks for the graph images relative to
            // it.
            string sPath = Path.Combine(sFolder, "page", "report.html");
            generator.GenerateHTML(sPath);
            return File.ReadAllText(sPath);
        }

        private static void selectAllChannels(ReportGenerator generator)
        {
            // Only reports with no selection are filled, so a selection a test set stays; the
            // length leaves out the Time column.
            foreach (ReportTypes report in generator.StageInfo.SelectMany(s => s.ReportTypes).Where(r => r != null && r.SelectedChannels == null))
                report.SelectedChannels = new BitArray(generator.BatchDataTable.Columns.Count - 1, true);
        }

        private void assertImage(string html, string sImage)
        {
            Assert.Contains("<img src=\"" + sImage + "\"", html);
            // The graph file is read relative to the page's folder, the same way the src resolves.
            byte[] png = File.ReadAllBytes(Path.Combine(sFolder, "page", sImage));
            // Bytes 1 to 3 of the PNG file signature spell PNG.
            Assert.Equal("PNG", Encoding.ASCII.GetString(png, 1, 3));
        }

        /// <summary>
        /// A channel table for the data report: device, number, name (Name1..), tag and unit rows.
        /// </summary>
        private static DataTable channelTable(int channels)
        {
            // Columns are named c1 to cN, and each row prefix gets the channel number:
            // channelTable(2) has rows Dev1 Dev2, No1 No2, Name1 Name2 and so on.
            string[] columns = Enumerable.Range(1, channels).Select(c => "c" + c).ToArray();
            return table(columns, new[] { "Dev", "No", "Name", "Tag", "Unit" }.Select(row => Enumerable.Range(1, channels).Select(c => row + c).ToArray()).ToArray());
        }

        /// <summary>
        /// How many runs of the page are exactly this text.
        /// </summary>
        private static int count(string page, string run)
        {
            // Runs split on '|' must match exactly, so *35.0* counts bold runs only and 20.0 does
            // not match 120.0.
            return page.Split('|').Count(r => r == run);
        }

        /// <summary>
        /// The readings of a data report page, in order, as whole numbers.
        /// </summary>
        private static IEnumerable<int> readings(string page)
        {
            // Runs ending in .00 are taken as readings, so 102.00 gives 102; this needs
            // two-decimal output and whole-number readings.
            return page.Split('|').Where(run => run.EndsWith(".00")).Select(run => int.Parse(run.Substring(0, run.Length - 3))).ToArray();
        }

        #endregion
    }
}
