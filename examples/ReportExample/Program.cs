/*
 * Writes sample reports for each template and format from small made-up tables of readings,
 * channel details, alarm limits, a custom table and a marker. The tables, batch details, device
 * and logo are built once. Then each pass of the template-by-format loop fills a fresh
 * ReportGenerator, sets ReportConstants.REPORT_TEMPLATES and makes the stage's reports with
 * ReportTypes.GetInstance. It sets REPORT_TEMPLATES back to the pass's own template before
 * writing, so the generator's header, footer, title page and HTML page template follow it. A pass
 * for which no report has a form only prints a line.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Imaging;
using System.Globalization;
using System.IO;

using com.dalrodor.reportutil;

namespace ReportExample
{
    /// <summary>
    /// Writes the report library's PDF and HTML reports for every template from small made-up
    /// tables: three channels read hourly over two days, their alarm limits, and a custom table
    /// with TAG rows. Usage: ReportExample.exe [output folder]
    /// </summary>
    class Program
    {
        static void Main(string[] args)
        {
            // With no argument the files go to a folder named reports under the working directory.
            string sFolder = args.Length > 0 ? args[0] : "reports";
            DateTime start = new DateTime(2024, 3, 4, 8, 0, 0);

            // Column 0 holds the time as text, written with the invariant culture so the text is
            // the same on every machine. Hours 0 to 48 give 49 rows. At hour 6 Cold Room is 5 +
            // 3·sin(1.5) ≈ 7.99, above its limit of 7, and Freezer, with 6 % 12 == 6, is -12. Door
            // reads 100 at hours 3, 13, 23, 33 and 43.
            DataTable batch = new DataTable();
            batch.Columns.Add("Time");
            string[] channels = { "Cold Room", "Freezer", "Door" };
            foreach (string channel in channels) batch.Columns.Add(channel, typeof(double));
            for (int hour = 0; hour <= 48; hour++)
                batch.Rows.Add(start.AddHours(hour).ToString("dd-MM-yyyy HH:mm:ss", CultureInfo.InvariantCulture),
                               5 + 3 * Math.Sin(hour / 4.0), -18 + (hour % 12 == 6 ? 6 : Math.Cos(hour / 3.0)), hour % 10 == 3 ? 100 : 0);

            // The five rows follow the order that the generator's description of ChannelDataTable
            // gives: device, channel number, name, tag, unit.
            DataTable channelTable = new DataTable();
            foreach (string channel in channels) channelTable.Columns.Add(channel);
            channelTable.Rows.Add("LM-0421", "LM-0421", "LM-0422");
            channelTable.Rows.Add("1", "2", "1");
            channelTable.Rows.Add("Cold Room", "Freezer", "Door");
            channelTable.Rows.Add("CR-1", "FZ-1", "DR-1");
            channelTable.Rows.Add("°C", "°C", "");

            // Rows 0 and 1 are the two alarm limits, left empty for Door. Row 2 is the input type,
            // and POT_FR_CONTACT marks Door as digital.
            DataTable alarms = new DataTable();
            foreach (string channel in channels) alarms.Columns.Add(channel);
            alarms.Rows.Add("7", "-15", "");
            alarms.Rows.Add("2", "-20", "");
            alarms.Rows.Add("PT100", "PT100", "POT_FR_CONTACT");

            // Column 1 is the time, which a report named "Data with Tags" reads as such. One row
            // every 6 hours gives 9 rows (hours 0 to 48), and only hour 18 is a shaded TAG row.
            DataTable custom = new DataTable();
            custom.Columns.Add("Type");
            custom.Columns.Add("Time");
            foreach (string channel in channels) custom.Columns.Add(channel);
            for (int hour = 0; hour <= 48; hour += 6)
            {
                DataRow row = batch.Rows[hour];
                custom.Rows.Add(hour == 18 ? "TAG" : "DATA", row[0], string.Format("{0:0.0}", row[1]), string.Format("{0:0.0}", row[2]), row[3]);
            }

            // The marker reuses the batch time text of hour 18, so it falls on the same reading as
            // the TAG row.
            DataTable markers = new DataTable();
            markers.Columns.Add("Time");
            markers.Columns.Add("Label");
            markers.Rows.Add(batch.Rows[18][0], "Door open");

            BatchInfo batchInfo = new BatchInfo();
            batchInfo.Field1 = new KeyValuePair<string, string>("Batch No", "B-17");
            batchInfo.Field2 = new KeyValuePair<string, string>("Product", "Vaccine lot 42");
            batchInfo.Field3 = new KeyValuePair<string, string>("Operator", "");
            batchInfo.BatchStartTime = start.Ticks;
            batchInfo.BatchStopTime = start.AddHours(48).Ticks;
            batchInfo.StoreInterval = 3600;
            batchInfo.BatchName = "Cold store 2";

            DeviceInfo device = new DeviceInfo();
            device.DeviceName = "Cold Room";
            device.CompanyName = "Cold Chain Instruments";
            device.ProductCode = "LM-T";
            device.SerialNumber = "LM-0421";
            device.Accuracy = "±0.5 °C";
            device.SensorType = ReportConstants.enumSensorType.TYPE_RTD_PT_100;
            device.CalibrationCertificateNumber = "CAL-2024-118";
            device.CalibrationCertificateValidityUpto = "03-03-2025";
            device.CalibratedBy = "Metrology Lab";

            // The logo is drawn and saved before the loop, so that the IMAGE header of FORMAT_4
            // has a picture at Header's path.
            Directory.CreateDirectory(sFolder);
            string sLogo = Path.Combine(sFolder, "logo.png");
            using (Bitmap logo = new Bitmap(300, 60))
            using (Graphics graphics = Graphics.FromImage(logo))
            {
                graphics.Clear(Color.White);
                graphics.DrawString("Example Pharma", new Font(FontFamily.GenericSansSerif, 18, FontStyle.Bold), Brushes.DarkBlue, 4, 12);
                logo.Save(sLogo, ImageFormat.Png);
            }
            // Each pass makes a new generator because HeaderFields and StageInfo are lists that
            // Add would otherwise keep filling.
            foreach (ReportConstants.ReportTemplates template in Enum.GetValues(typeof(ReportConstants.ReportTemplates)))
            {
                foreach (ReportConstants.ReportFormat format in new[] { ReportConstants.ReportFormat.PDF, ReportConstants.ReportFormat.HTML })
                {
                    ReportGenerator generator = new ReportGenerator();
                    generator.ReportInputs.ReportTitle = "Cold Chain Report";
                    generator.ReportInputs.CompanyName = "Example Pharma Ltd.";
                    generator.ReportInputs.AdditionalInformation = "Two days of hourly readings from the cold store.";
                    generator.ReportInputs.IsBatchInfoInReport = true;
                    generator.ReportInputs.IsDeviceInfoInReport = true;
                    generator.ReportInputs.ReportStartTime = start;
                    generator.ReportInputs.ReportEndTime = start.AddHours(48);
                    generator.ReportInputs.ReportGeneratedBy = "QA";
                    // Each template shows another footer: custom text, the sign-off on the last
                    // page, or the fixed signature line.
                    generator.Footer = "Example Pharma Ltd. - cold store monitoring";
                    // With ReportInfoOn set to LastPage, GeneratePDF turns the sign-off on only
                    // just before Close, so FORMAT_3 shows it on the last page.
                    generator.ReportInputs.IsFixedPageFooterWithReportInfo = template == ReportConstants.ReportTemplates.FORMAT_3;
                    generator.ReportInfoOn = ReportConstants.ReportInfoOn.LastPage;
                    generator.IsFixedFooter = template == ReportConstants.ReportTemplates.FORMAT_4;
                    generator.BatchInfo = batchInfo;
                    generator.DeviceInfo = new List<DeviceInfo> { device };
                    generator.BatchDataTable = batch;
                    generator.ChannelDataTable = channelTable;
                    generator.AlarmDataTable = alarms;
                    generator.CustomDataTable = custom;
                    generator.MarkerDataTable = markers;
                    // CUSTOM headers show the HeaderFields below, and only the first 8 of them.
                    generator.HeaderType = template == ReportConstants.ReportTemplates.FORMAT_4 ? ReportConstants.HeaderType.IMAGE : ReportConstants.HeaderType.CUSTOM;
                    generator.Header = sLogo;
                    generator.HeaderFields.Add(new HeaderField().Name("Batch No").Value("B-17"));
                    generator.HeaderFields.Add(new HeaderField().Name("Area").Value("Cold store 2"));

                    // Template 4 has a header and footer but no PDF report form of its own: its
                    // PDF puts them around the reports of template 1.
                    ReportConstants.REPORT_TEMPLATES = template == ReportConstants.ReportTemplates.FORMAT_4 && format == ReportConstants.ReportFormat.PDF ? ReportConstants.ReportTemplates.FORMAT_1 : template;
                    StageInfo stage = new StageInfo();
                    // A stage note of "Default" keeps the start and end times as given, instead of
                    // clamping them to the readings.
                    stage.Note = "Default";
                    stage.StartTime = start;
                    stage.EndTime = start.AddHours(48);
                    stage.ReportTypes = new List<ReportTypes>();
                    foreach (ReportConstants.ReportType type in new[] { ReportConstants.ReportType.CUSTOM_REPORT, ReportConstants.ReportType.DATA_REPORT, ReportConstants.ReportType.DATA_GRAPH })
                    {
                        // A kind with no form for this template and format gives null. For
                        // example, in HTML under FORMAT_3 the custom report and data report have
                        // no form and only the graph is made.
                        ReportTypes report = ReportTypes.GetInstance(type, format);
                        if (report == null) continue;
                        // The graph leaves out the door contact, whose 0/100 would flatten the
                        // temperatures.
                        report.SelectedChannels = new BitArray(new[] { true, true, type != ReportConstants.ReportType.DATA_GRAPH });
                        // Formats 2 and 3 page this form by channel groups, with a date row per day.
                        if (type == ReportConstants.ReportType.CUSTOM_REPORT) report.ReportName = "Data with Tags";
                        stage.ReportTypes.Add(report);
                    }
                    generator.StageInfo.Add(stage);

                    // This must come after the GetInstance calls above and before generating. For
                    // FORMAT_4 PDF, the reports were made as FORMAT_1 while the header and footer
                    // follow FORMAT_4.
                    ReportConstants.REPORT_TEMPLATES = template;
                    // For example report_format_1.pdf. HTML goes to report_format_1/report.html,
                    // and GenerateHTML's CreateDirectory for the Images subfolder also creates
                    // that folder.
                    string sName = Path.Combine(sFolder, "report_" + template.ToString().ToLower());
                    // A stage with no reports would give a file with nothing in it, so the pass is
                    // only reported on the console.
                    if (stage.ReportTypes.Count == 0)
                        Console.WriteLine(sName + " (" + format + "): the template has no report of this format");
                    else if (format == ReportConstants.ReportFormat.PDF)
                        generator.GeneratePDF(sName + ".pdf");
                    else
                        generator.GenerateHTML(Path.Combine(sName, "report.html"));
                }
            }
            Console.WriteLine("Reports written to " + Path.GetFullPath(sFolder));
        }
    }
}
