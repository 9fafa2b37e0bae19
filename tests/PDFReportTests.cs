using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using iTextSharp.text.pdf;
using LMView.Class;
using Xunit;

namespace LMView.Tests
{
    /// <summary>
    /// The Report menu's two PDFs of a logger file opened in the main window: the summary PDF
    /// (PDFReport.GenerateReport of the window's ReportInfo) and the "Generate PDF Report" dialog
    /// (LittleMasterPDFReport through the report library), read back as text.
    /// </summary>
    public class PDFReportTests : IDisposable
    {
        private const string SERIAL = "LM000042 ";
        private static readonly DateTime Start = new DateTime(2026, 3, 1, 22, 0, 0);
        // Hourly readings (C), and an alarm 1 tag with the 9.00 read at 01:00.
        private static readonly short[] Readings = { 500, 300, 700, 900, 400, 100, 600 };
        private readonly string sFolder = Path.Combine(Path.GetTempPath(), "PDFReportTests-" + Guid.NewGuid().ToString("N"));

        public PDFReportTests()
        {
            Directory.CreateDirectory(sFolder);
        }

        public void Dispose()
        {
            Directory.Delete(sFolder, true);
        }

        private LMView openWindow()
        {
            string sFile = Path.Combine(sFolder, "hourly.lmd");
            TestSupport.writeLoggerFile(sFile, Start, 3600, Readings, new double[] { 8, 6, 2 }, Tuple.Create(3, (byte)161, Start.AddHours(3), Readings[3]));
            LMView window = new LMView(null);
            Assert.Empty(TestSupport.closeModalBoxes(() => window.openFile(sFile)));
            return window;
        }

        /// <summary>
        /// The summary PDF as the Report menu writes it; opening it afterwards throws under Mono.
        /// </summary>
        private List<string> writeSummary(ReportInfo objReportInfo)
        {
            objReportInfo.ReportPath = Path.Combine(sFolder, "summary.pdf");
            objReportInfo.ReportTittle = "Summary Report";
            TestSupport.closeModalBoxes(() => Record.Exception(() => new PDFReport(objReportInfo).GenerateReport()));
            return TestSupport.readPdf(objReportInfo.ReportPath).Select(page => page.Replace("*", "")).ToList();
        }

        [Fact]
        public void SummaryPdf_HoldsDeviceBatchStatisticsDailySummaryAndGraphOfTheFile()
        {
            LMView window = openWindow();

            List<string> pages = writeSummary(window.getReportInfo());

            foreach (string text in new[] { "|Summary Report|", "|Serial No. : |LM000042|", "|Model No. : |21010|", "|Batch Name : |BATCH 1   |",
                "|Operator Name : |TESTER    |", "|Alarm Temp 1 (C) : |8.00|", "|Date Format : |dd-mm-yyyy hr:mn:sc|" })
                Assert.Contains(text, pages[0]);
            // The graph's table: the seven readings and the tag, from 22:00 on day 1 to 04:00.
            Assert.Contains("|8|Day 1 - 22:00:00|Day 1 - 04:00:00|", pages[0]);
            // Minimum, maximum, average, average and standard deviation (over all n points), MKT
            // at the window's activation energy (83.144 kJ/mol).
            Assert.Contains("|1.00 °C|9.00 °C|5.50 °C|5.50 °C ± 2.65 °C |5.91 °C|", pages[0]);
            // The file records no day: every day of the daily summary is "not recorded".
            Assert.Contains("|1|-|-|-|-|-|-|-|-|-|-|2|-|", pages[1]);
            Assert.Contains("|Day 1 - 22:00:00 - Day 1 - 04:00:00|", pages.Last());
            assertImage(Path.Combine(sFolder, "summary.pdf"), pages.Count);
        }

        /// <summary>
        /// In F the mean and its deviation are both taken in F, and a NaN reading is left out of the
        /// average as it is of the other statistics; the settings dialog's instance has no report
        /// data and writes none.
        /// </summary>
        [Fact]
        public void SummaryPdf_FahrenheitStatisticsLeaveNaNOut_NoReportDataNoReport()
        {
            LMView window = openWindow();
            ReportInfo objReportInfo = window.getReportInfo();
            objReportInfo.LMDevice.BatchConfiguration.setUnit('F');
            objReportInfo.CombineDataTable.Rows.Add(objReportInfo.CombineDataTable.Rows[7].ItemArray.Take(2).Concat(new[] { "NaN", "" }).ToArray());

            Assert.Contains("|33.80 °F|48.20 °F|41.90 °F|41.90 °F ± 4.76 °F |", writeSummary(objReportInfo)[0]);
            Assert.Null(new PDFReport(window).GenerateReport());
        }

        /// <summary>
        /// The page draws an image.
        /// </summary>
        private static void assertImage(string sPdf, int iPage)
        {
            PdfReader reader = new PdfReader(sPdf);
            PdfDictionary objects = reader.GetPageN(iPage).GetAsDict(PdfName.Resources).GetAsDict(PdfName.Xobject);
            Assert.Contains(objects.Keys, name => PdfName.Image.Equals(((PdfDictionary)PdfReader.GetPdfObject(objects.Get(name))).Get(PdfName.Subtype)));
            reader.Close();
        }

        /// <summary>
        /// One day record of the daily summary: a day of 255 was not recorded; an hour or minute
        /// of 255 is not available; status 0 and 255 are OK, any other ALARM.
        /// </summary>
        [Theory]
        [InlineData(255, 1, 5, 0, "|1|-|-|-|-|-|-|-|-|-|-|#")]
        [InlineData(3, 1, 5, 0, "|1|Day 3|2.50 °C|7.25 °C|1 hr 5 mn|-|-|-|-|-|OK|#")]
        [InlineData(3, 255, 5, 255, "|1|Day 3|2.50 °C|7.25 °C|-|-|-|-|-|-|OK|#")]
        [InlineData(3, 1, 255, 2, "|1|Day 3|2.50 °C|7.25 °C|-|-|-|-|-|-|ALARM|#")]
        public void SummaryPdf_DailySummaryRow(short day, short durationHr, short durationMin, short status, string sRow)
        {
            ReportInfo objReportInfo = openWindow().getReportInfo();
            objReportInfo.LMDevice.PDFData = new List<PDFData> { new PDFData { Day = day, MinValue = 2.5, MaxValue = 7.25, Alarmduration1Hr = durationHr, Alarmduration1Min = durationMin,
                AlarmTrigger1Hr = 255, AlarmTrigger1Min = 255, Alarmduration2Hr = 255, Alarmduration2Min = 255, AlarmTrigger2Hr = 255, AlarmTrigger2Min = 255,
                Alarmduration3Hr = 255, Alarmduration3Min = 255, AlarmTrigger3Hr = 255, AlarmTrigger3Min = 255, AlarmStatus = status } };

            Assert.EndsWith(sRow, writeSummary(objReportInfo)[1]);
        }

        /// <summary>
        /// The dialog as the Report menu opens it, shown, with its fields typed; the report file is
        /// the one its Save button would have chosen.
        /// </summary>
        private static PDFReport openDialog(LMView window, string sPdfPath, string sTitle, string sCompany)
        {
            PDFReport frmPDFReport = new PDFReport(window);
            frmPDFReport.Show();
            typeof(PDFReport).GetField("pdfReportName", BindingFlags.NonPublic | BindingFlags.Instance).SetValue(frmPDFReport, sPdfPath);
            frmPDFReport.Controls["btnReport"].Enabled = true;
            frmPDFReport.Controls["txtBoxReportTitle"].Text = sTitle;
            frmPDFReport.Controls["txtBoxCompanyName"].Text = sCompany;
            frmPDFReport.Controls["grBoxSummary"].Controls["textBoxSummary"].Text = "Cold room, first week.";
            return frmPDFReport;
        }

        private static List<string> clickReport(PDFReport frmPDFReport)
        {
            return TestSupport.closeModalBoxes(((Button)frmPDFReport.Controls["btnReport"]).PerformClick);
        }

        /// <summary>
        /// Title, company, summary, readings and min/max always; the calibration certificate, the
        /// MKT row at the dialog's activation energy, the reviewer and approver, and the chart's PNG
        /// with its page after the readings only when ticked. The window's own MKT stays at its
        /// activation energy.
        /// </summary>
        [Theory]
        [InlineData(true)]
        [InlineData(false)]
        public void GeneratePdfReport_EachSettingReachesThePdfOnlyWhenTicked(bool bTicked)
        {
            LMView window = openWindow();
            string sPdf = Path.Combine(sFolder, "report.pdf");
            PDFReport frmPDFReport = openDialog(window, sPdf, "Cold Room Report", "Example Pharma");
            ((CheckBox)frmPDFReport.Controls["ckbCalibrationCertificateNum"]).Checked = bTicked;
            frmPDFReport.Controls["txtBoxCalibrationCertificateNum"].Text = "CAL-118";
            ((DateTimePicker)frmPDFReport.Controls["dateTimePicCaliDueOn"]).Value = new DateTime(2027, 1, 31);
            frmPDFReport.Controls["txtBoxCalibratedBy"].Text = "Metrology Lab";
            ((ComboBox)frmPDFReport.Controls["cmbIsMKT"]).SelectedIndex = bTicked ? 0 : 1;
            frmPDFReport.Controls["txtBoxActivationEnergy"].Text = "100";
            ((CheckBox)frmPDFReport.Controls["chkEditFooter"]).Checked = bTicked;
            frmPDFReport.Controls["txtReviewedBy"].Text = "R. Viewer";
            ((DateTimePicker)frmPDFReport.Controls["dateTimePicReviewedBy"]).Value = new DateTime(2026, 3, 9);
            frmPDFReport.Controls["txtApprovedBy"].Text = "A. Prover";
            ((DateTimePicker)frmPDFReport.Controls["dateTimePicApprovedBy"]).Value = new DateTime(2026, 3, 10);
            ((CheckBox)frmPDFReport.Controls["ckbImportGraph"]).Checked = bTicked;

            List<string> lstBoxes = clickReport(frmPDFReport);

            Assert.Equal("PDF Report: " + sPdf + " pdf File Created.", lstBoxes[0]);
            List<string> lstPages = TestSupport.readPdf(sPdf);
            string sPdfText = string.Join("\n", lstPages).Replace("*", "");
            foreach (string text in new[] { "|Cold Room Report|Example Pharma|", "|Cold room, first week.|", "|BATCH NAME : |BATCH 1   |",
                "|START DATE AND TIME : |01-03-2026 22:00:00|", "|SERIAL No. : |LM000042|", "|Company : Example Pharma|Batch Name : BATCH 1|Serial No. : LM000042|",
                "|Minimum|" + SERIAL + "Temperature (C) : Day 1 - 03:00:00|", "|" + SERIAL + "Temperature (C) : 9.00|", "|Average|" + SERIAL + "Temperature (C) : 5.00|",
                "|Day 1 - 01:00:00|01:00:00|9|48.2|282.15|", "Page 3 of " })
                Assert.Contains(text, sPdfText);
            string[] arrTicked = { "|CALIBRATION CERTIFICATE No. : |CAL-118|VALID UP TO : |31-01-2027|CERTIFYING AGENCY : |Metrology Lab|",
                "|MKT (Activation Energy|100 kJ/mol)|" + SERIAL + "Temperature (C) : 5.44|",
                "|Reviewed By : R. Viewer   Date : 09-03-2026          Approved By : A. Prover   Date : 10-03-2026|" };
            foreach (string text in arrTicked)
                Assert.Equal(bTicked, sPdfText.Contains(text));
            Assert.Equal(bTicked, sPdfText.Contains("CALIBRATION") || sPdfText.Contains("MKT") || sPdfText.Contains("Reviewed By"));
            string sChart = Path.Combine(sFolder, "report.png");
            Assert.Equal(bTicked, File.Exists(sChart));
            if (bTicked)
                Assert.Equal("PNG", Encoding.ASCII.GetString(File.ReadAllBytes(sChart), 1, 3));
            Assert.Equal(bTicked ? new[] { lstPages.Count - 1 } : new int[0], Enumerable.Range(0, lstPages.Count).Where(i => lstPages[i].Contains("|IMAGE|")));
            Assert.Equal("5.36", window.minMaxTable().Rows[5]["LM000042\nTemperature (C)"]);
        }

        /// <summary>
        /// The activation energy the dialog offers is read as written where the decimal separator
        /// is a comma.
        /// </summary>
        [Fact]
        public void GeneratePdfReport_OfferedActivationEnergyReadAsWrittenInACommaCulture()
        {
            string sPdf = Path.Combine(sFolder, "comma.pdf");
            PDFReport frmPDFReport = openDialog(openWindow(), sPdf, "Cold Room Report", "Example Pharma");
            ((ComboBox)frmPDFReport.Controls["cmbIsMKT"]).SelectedIndex = 0;
            CultureInfo culture = Thread.CurrentThread.CurrentCulture;
            Thread.CurrentThread.CurrentCulture = new CultureInfo("de-DE");
            try
            {
                clickReport(frmPDFReport);
            }
            finally
            {
                Thread.CurrentThread.CurrentCulture = culture;
            }

            Assert.Contains("|MKT (Activation Energy|83.144 kJ/mol)|", string.Join("\n", TestSupport.readPdf(sPdf)).Replace("*", ""));
        }

        [Theory]
        [InlineData("", "Example Pharma", 1, "PDF Report: Report Title can not be blank.")]
        [InlineData("Cold Room Report", "", 1, "PDF Report: Company Name can not be blank.")]
        [InlineData("Cold Room Report", "Example Pharma", 0, "PDF Report: Enter valid Activation Energy.")]
        public void GeneratePdfReport_RefusesEmptyTitleEmptyCompanyAndActivationEnergyNotANumber(string sTitle, string sCompany, int iMKT, string sBox)
        {
            string sPdf = Path.Combine(sFolder, "refused.pdf");
            using (PDFReport frmPDFReport = openDialog(openWindow(), sPdf, sTitle, sCompany))
            {
                ((ComboBox)frmPDFReport.Controls["cmbIsMKT"]).SelectedIndex = iMKT;
                frmPDFReport.Controls["txtBoxActivationEnergy"].Text = "8x";

                Assert.Equal(new[] { sBox }, clickReport(frmPDFReport));
                Assert.False(File.Exists(sPdf));
                Assert.True(frmPDFReport.Visible);
            }
        }
    }
}
