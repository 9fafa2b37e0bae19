/*
 * Builds the landscape A4 PDF report for logged temperature data, and holds the fields the report
 * settings form uses. One constructor takes a ReportInfo and derives the date, time and unit
 * formatting from it. GenerateReport then opens a Document on ReportPath and adds three parts in
 * order: a title chapter with device, batch, data-point and statistical summaries, a per-day alarm
 * table from the device's PDFData, and a graph image of the combined data table. SetTittle,
 * DailySummaryReport and GraphReport each catch and log their own exceptions, so a failing part is
 * left out while the rest is still written. The other constructor builds the settings form around
 * an LMView, and that form's handlers fill pdfReportName and charLength. The statistics helpers
 * read readings from column 2 of the combined table and convert them to the display unit through
 * GetUnitConvertedTempValue.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using GraphicsUtility.UI;
using iTextSharp.text;
using iTextSharp.text.pdf;
using com.dalrodor.reportutil;
using LMView.Class;
using ListItem = iTextSharp.text.ListItem;
using Color = iTextSharp.text.Color;


namespace LMView
{
	public partial class PDFReport : Form
	{
		/// <summary>
		/// Set only by the settings-form constructor. exportToPDF passes it to
		/// LittleMasterPDFReport and reads its littleMasterTable and minMaxTable, so an instance
		/// built from ReportInfo leaves it null.
		/// </summary>
		private LMView lmDisp;
		/// <summary>
		/// Shared by SetTittle, DailySummaryReport and GraphReport, which all add to it.
		/// GenerateReport creates and opens it before calling them and closes it in its finally
		/// block, so those builders only work inside GenerateReport.
		/// </summary>
		private Document document = null;
		private ReportInfo objReportInfo = null;
		private ReportFormat objReportFormat = null;

		/// <summary>
		/// These are defaults for the settings form. The ReportInfo constructor overwrites all five
		/// from the report info, which C# allows for readonly fields inside a constructor.
		/// </summary>
		private readonly string dateTimeFormat = "dd-MM-yy HH:mm";
		private readonly string dateFormat = "dd-MM-yy";
		private readonly string timeFormat = "HH:mm";
		private readonly char unit = 'C';
		private readonly string strUnit = " °C";

		/// <summary>
		/// Stays empty until the Save button handler stores the chosen path. btnReport_Click
		/// refuses an empty name and deletes any existing file at this path before exporting, and
		/// getChartName derives the PNG path from it.
		/// </summary>
		private string pdfReportName = "";
		/// <summary>
		/// Character budget for the summary box. Load copies it to textBoxSummary.MaxLength. The
		/// KeyUp handler takes 60 off for each Enter while the budget is above 60, and adds 60 back
		/// when Backspace or Delete meets a line-feed character.
		/// </summary>
		private int charLength = 1100;

		// Constructor
		public PDFReport(ReportInfo _objReportInfo)
		{
			// This constructor does not call InitializeComponent, so no form controls exist. The
			// instance serves only GenerateReport and the helpers it calls.
			this.objReportInfo = _objReportInfo;

			// DateTimeFormat must hold a date pattern and a time pattern separated by a space. For
			// "dd-MM-yy HH:mm", dateFormat becomes "dd-MM-yy" and timeFormat becomes "HH:mm". With
			// no space, index 1 does not exist and the constructor throws.
			this.dateTimeFormat = _objReportInfo.DateTimeFormat;
			this.dateFormat = _objReportInfo.DateTimeFormat.Split(' ')[0];

			this.timeFormat = _objReportInfo.DateTimeFormat.Split(' ')[1];

			this.unit = _objReportInfo.LMDevice.BatchConfiguration.getUnit();

			// Builds the suffix printed after every temperature. Unit 'c' gives " °C", while 'k'
			// gives " K" with no degree sign.
			this.strUnit = this.unit.ToString().ToUpper();
			this.strUnit = strUnit.StartsWith("K", StringComparison.OrdinalIgnoreCase) ? " " + strUnit : " °" + strUnit;
		}

		// Constructor for the report settings form
		public PDFReport(LMView lmdisp)
		{
			// Builds the settings dialog. From here the report is produced through exportToPDF and
			// LittleMasterPDFReport, not through GenerateReport, which returns null when
			// objReportInfo is missing.
			InitializeComponent();
			this.lmDisp = lmdisp;
		}

		/////////////////// Function to generate Report ///////////////////////

		// function to generate Pdf Report .................
		public byte[] GenerateReport()
		{
			try
			{


				if (objReportInfo == null)
					return null;

				// Document with Margins
				// Last 4 data are left, right top, bottom margins
				document = new Document(PageSize.A4.Rotate(), 40, 25, 12, 12);

				// Connecting the report file
				PdfWriter writer = PdfWriter.GetInstance(document, new
					FileStream(this.objReportInfo.ReportPath, FileMode.Create));

				//open the document
				document.Open();

				// Must exist before the section builders run, because SetTittle and
				// DailySummaryReport create all their table cells through it.
				objReportFormat = new ReportFormat();

				//Add the object to the Pdf Page
				document.NewPage();

				// Set Tittle
				SetTittle();

				// DailySummaryReport starts its own page. Because each builder swallows its own
				// errors, the success message below can appear even when a section was dropped.
				DailySummaryReport();

				// Add Graph Report
				GraphReport();
				
			}
			catch (Exception exp)
			{
				Logger.Log("PDFReport @ GenerateReport() Exception : " + exp.ToString());
				MessageBox.Show("PDF report not generated.", "Generate Report", MessageBoxButtons.OK, MessageBoxIcon.Information);
				return null;
			}
			finally
			{
				// Runs on every path, including the early error return, so the file written so far
				// is closed and flushed; without report data no document was made.
				if (document != null)
					document.Close();
			}

			// Reached only when no exception escaped the try. The finished file is then opened
			// with the program the system associates with PDF files.
			MessageBox.Show("PDF report generated successfully.", "Generate Report", MessageBoxButtons.OK, MessageBoxIcon.Information);
			System.Diagnostics.Process.Start(this.objReportInfo.ReportPath);
			// The report is written to ReportPath, so callers get null here as well as on failure.
			return null;
		}

		// Set the PDF Page margins
		private void SetMargine()
		{
			// Sets the page size to landscape A4, the same size GenerateReport gives the document.
			float width = this.document.PageSize.Width;
			float height = this.document.PageSize.Height;
			this.document.SetPageSize(PageSize.A4.Rotate());
		}

		// function to set tittle on PDF report .............
		private void SetTittle()
		{
			try
			{
				// The title paragraph becomes the chapter heading, and each block below is added
				// as a section of this one chapter. The chapter is added to the document only at
				// the end, so the sections appear in the order they are added.
				Paragraph objMainTitle = new Paragraph(this.objReportInfo.ReportTittle, ReportConstants.REPORT_TITLE_FONT);
				objMainTitle.SetAlignment("CENTER");
				iTextSharp.text.Chapter firstChapter = new Chapter(objMainTitle, 1);

				// NumberDepth 0 keeps iTextSharp from printing a chapter number before the title.
				// The sections below are added with depth 0 for the same reason.
				firstChapter.NumberDepth = 0;

				Paragraph blankline = new Paragraph("  ");
				firstChapter.Add(blankline);

				// Device Information Code Start here...

				try
				{
					Paragraph dvInfo = new Paragraph("Device Information", ReportConstants.TITLE_PAGE_TOPIC_FONT);
					Section sec1 = firstChapter.AddSection(dvInfo, 0);


					List list = new List(false, 10);
					Paragraph serialNumber = new Paragraph();
					serialNumber.Add(new Chunk("Serial No. : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
					serialNumber.Add(new Chunk(this.objReportInfo.LMDevice.SerialNumber, ReportConstants.TITLE_PAGE_TEXT_FONT));
					list.Add(new ListItem(serialNumber));
					Paragraph productCode = new Paragraph();
					productCode.Add(new Chunk("Model No. : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
					productCode.Add(new Chunk(this.objReportInfo.LMDevice.ProductCode, ReportConstants.TITLE_PAGE_TEXT_FONT));
					list.Add(new ListItem(productCode));
					Paragraph versionNumber = new Paragraph();
					versionNumber.Add(new Chunk("Version No. : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
					versionNumber.Add(new Chunk(this.objReportInfo.LMDevice.VersionNumber, ReportConstants.TITLE_PAGE_TEXT_FONT));
					list.Add(new ListItem(versionNumber));
					Paragraph formatDate = new Paragraph();
					formatDate.Add(new Chunk("Date Format : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
					// Shows the format in placeholders. dateFormat "dd-MM-yy" with timeFormat
					// "HH:mm:ss" splits into three parts and gives "dd-mm-yy hr:mn:sc", while
					// "HH:mm" gives "dd-mm-yy hr:mn".
					string strDateFormat = this.dateFormat.ToLowerInvariant() + " " + ((this.timeFormat.Split(':').Count() > 2) ? "hr:mn:sc" : "hr:mn");
					formatDate.Add(new Chunk(strDateFormat, ReportConstants.TITLE_PAGE_TEXT_FONT));
					list.Add(new ListItem(formatDate));
					sec1.Add(blankline);
					sec1.Add(list);
					sec1.Add(blankline);
				}
				catch (Exception exp1)
				{
					Logger.Log("PDFReport @ SetTittle TittleDetail Exception : " + exp1.ToString());
				}

				// Batch Configure Code Start here...
				try
				{
					Paragraph batInfo = new Paragraph("Batch Information", ReportConstants.TITLE_PAGE_TOPIC_FONT);
					Section sec1 = firstChapter.AddSection(batInfo, 0);

					List list = new List(false, 10);
					// Adds one list line per batch entry, in the dictionary's enumeration order,
					// printed as key, colon, value. An empty BatchInfo leaves only the heading and
					// blank lines.
					foreach (KeyValuePair<string, string> kvp in this.objReportInfo.BatchInfo)
					{

						Paragraph paraData = new Paragraph();
						paraData.Add(new Chunk(kvp.Key + " : ", ReportConstants.TITLE_PAGE_SUB_TOPIC_FONT));
						paraData.Add(new Chunk(kvp.Value, ReportConstants.TITLE_PAGE_TEXT_FONT));
						list.Add(new ListItem(paraData));
					}
					sec1.Add(blankline);
					sec1.Add(list);
					sec1.Add(blankline);
				}
				catch (Exception exp1)
				{
					Logger.Log("PDFReport @ SetTittle BatchInfo Exception : " + exp1.ToString());
				}

				// Data Summary Code Start here...
				try
				{
					Paragraph batSummary = new Paragraph("Logged Data Summary", ReportConstants.TITLE_PAGE_TOPIC_FONT);
					Section sec1 = firstChapter.AddSection(batSummary, 0);

					PdfPTable summaryTable = new PdfPTable(3);
					summaryTable.WidthPercentage = 65;
					summaryTable.HorizontalAlignment = Element.ALIGN_LEFT;
					summaryTable.SpacingBefore = 15f;
					
					string[] headers = new string[] { "Data Points", "Starting Time", "Last Record Time" };
					this.objReportFormat.createTableHeaders(summaryTable, headers);

					// Fills the row count, then the time column of the first and last rows. An
					// empty combined table makes Rows[0] throw. Because the section was already
					// added above, the catch leaves its heading in the chapter without a table.
					this.objReportFormat.createCell(summaryTable, this.objReportInfo.CombineDataTable.Rows.Count.ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, this.objReportInfo.CombineDataTable.Rows[0]["Day And Time(HH:mm:ss)"].ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, this.objReportInfo.CombineDataTable.Rows[this.objReportInfo.CombineDataTable.Rows.Count - 1]["Day And Time(HH:mm:ss)"].ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);

					sec1.Add(summaryTable);
					sec1.Add(blankline);
				}
				catch (Exception exp1)
				{
					Logger.Log("PDFReport @ SetTittle DataSummary Exception : " + exp1.ToString());
				}
				finally
				{
				}
				
				// Statistics Summary Code Start here...
				try
				{
					Paragraph batSummary = new Paragraph("Statistical Summary", ReportConstants.TITLE_PAGE_TOPIC_FONT);
					Section sec1 = firstChapter.AddSection(batSummary, 0);

					PdfPTable summaryTable = new PdfPTable(5);
					summaryTable.WidthPercentage = 65;
					summaryTable.HorizontalAlignment = Element.ALIGN_LEFT;
					summaryTable.SpacingBefore = 15f;

					string[] headers = new string[] { "Minimum", "Maximum", "Average", "Mean ± Std Deviation", "MKT" };
					this.objReportFormat.createTableHeaders(summaryTable, headers);

					string valueCaption = this.objReportInfo.CombineDataTable.Columns[2].Caption;
					string minimum = "-";
					string maximum = "-";
					string average = "-";
					string avgAndStd = "-";
					string MKT = "-";

					// Every cell stays "-" when the table has no rows. Minimum, maximum and
					// average are taken on the raw readings and converted only afterward, so all
					// five figures end with the same strUnit.
					if (this.objReportInfo.CombineDataTable.AsEnumerable().Any())
					{
						double avg = this.GetAverageForPDF(this.objReportInfo.CombineDataTable);
						double minValue = this.getMinimumForPDF(this.objReportInfo.CombineDataTable);
						double maxValue = this.getMaximumForPDF(this.objReportInfo.CombineDataTable);

						minimum = Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(minValue))) + this.strUnit;
						maximum = Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(maxValue))) + this.strUnit;
						average = Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(avg))) + this.strUnit;
						// The deviation is computed on converted readings against the converted
						// average, so both sides are in one unit. The cell joins the average, " ±
						// ", the deviation, the unit and " Σ" in that order.
						avgAndStd = average + " ± " + Constants.GetFormatedValue(Convert.ToString(this.computeStdDev(this.objReportInfo.CombineDataTable, this.GetUnitConvertedTempValue(avg)))) + this.strUnit + " Σ";
						MKT = Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(Constants.calculateMKT(this.objReportInfo.CombineDataTable, this.objReportInfo.ActivationEnergy)))) + this.strUnit;
					}

					this.objReportFormat.createCell(summaryTable, minimum, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, maximum, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, average, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, avgAndStd, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);
					this.objReportFormat.createCell(summaryTable, MKT, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, Element.ALIGN_LEFT, 1, Element.ALIGN_MIDDLE, ReportConstants.REPORT_TABLE_LEADING);

					sec1.Add(summaryTable);
					sec1.Add(blankline);
					Paragraph notes = new Paragraph("Note: Day1 00:00:00 corresponds to the date & time (_____________________) mentioned on shipment Information card attached to the device.", ReportConstants.DATA_TABLE_TEXT_FONT);
					sec1.Add(notes);
				}
				catch (Exception exp1)
				{
					Logger.Log("PDFReport @ SetTittle StatisticalSummary Exception : " + exp1.ToString());
				}
				finally
				{
				}


				this.document.Add(firstChapter);
			}
			catch (Exception exp)
			{
				Logger.Log("PDFReport @ SetTittle Exception : " + exp.ToString());
			}
		}

		#region calculations

		// function to get maximum value
		public double getMaximumForPDF(DataTable dtCombineDataTable)
		{
			// An empty table returns 0 instead of the search's start value.
			if (dtCombineDataTable.Rows.Count == 0)
			{
				return 0;
			}

			// initialize parameters
			double dblTemp;
			// Starting at double.MinValue lets the first parsed reading replace it. A NaN reading
			// fails the > test and is never taken, so a table of only NaNs returns
			// double.MinValue.
			double dblMaxtemp = double.MinValue;
			// store maximum value
			for (int i = 0; i < dtCombineDataTable.Rows.Count; i++)
			{
				// double.Parse uses the current culture, so the column-2 text must use its decimal
				// separator. Text it cannot read throws out of this method.
				dblTemp = double.Parse(dtCombineDataTable.Rows[i][2].ToString());
				if (dblTemp > dblMaxtemp)
				{
					dblMaxtemp = dblTemp;
				}
			}

			// return maximum value
			return dblMaxtemp;
		}

		// function to get minimum value
		public double getMinimumForPDF(DataTable dtCombineDataTable)
		{
			if (dtCombineDataTable.Rows.Count == 0)
			{
				return 0;
			}

			// initialize parameters
			double dblTemp;
			// Mirrors the maximum search with double.MaxValue as the start: readings 4, 2 and 7
			// give 2.
			double dblMintemp = double.MaxValue;

			// store minimum value
			for (int i = 0; i < dtCombineDataTable.Rows.Count; i++)
			{
				dblTemp = double.Parse(dtCombineDataTable.Rows[i][2].ToString());
				if (dblTemp < dblMintemp)
				{
					dblMintemp = dblTemp;
				}
			}

			// return minimum value
			return dblMintemp;
		}

		// function to calculate average
		public double GetAverageForPDF(DataTable dtCombineDataTable)
		{
			// initialize averge and counter
			int counter = 0;
			// An empty table returns 0 before any division takes place.
			if (dtCombineDataTable.Rows.Count == 0)
			{
				return 0;
			}

			// store Average value
			double average = 0;
			for (int i = 0; i < dtCombineDataTable.Rows.Count; i++)
			{
				double float_value = double.Parse(dtCombineDataTable.Rows[i][2].ToString());
				// NaN readings are skipped, as in the other statistics.
				if (double.IsNaN(float_value))
					continue;
				average += float_value;
				counter++;
			}
			// counter counts only the non-NaN readings, so 2, NaN and 4 give 6 / 2 = 3. If every
			// reading is NaN, counter stays 0 and 0 / 0 yields NaN, not an exception.
			average = average / counter;
			return average;
		}

		// function to compute standard deviation
		private double computeStdDev(DataTable dtCombineDataTable, double average)
		{
			// initialize parameters
			double stdDevValue = 0;
			// Computes the population deviation: the sum of squares is divided by the number of
			// non-NaN readings, not that number minus one. Converted readings 1 and 3 against
			// average 2 give (1 + 1) / 2 = 1, whose square root is 1. A parse failure is logged
			// and 0 is returned.
			double sumOfSquares = 0;
			int count = 0;
			try
			{
				// calculate Standard Deviation value
				for (int innerIndex = 0; innerIndex < dtCombineDataTable.Rows.Count; innerIndex++)
				{
					double dblTempValue = this.GetUnitConvertedTempValue(double.Parse(dtCombineDataTable.Rows[innerIndex][2].ToString()));
					if (double.IsNaN(dblTempValue))
						continue;
					count++;
					sumOfSquares += ((dblTempValue - average) * (dblTempValue - average));
				}
				// retur  Standard deviation
				stdDevValue = Math.Sqrt(sumOfSquares / count);
			}
			catch (Exception exp2)
			{
				Logger.Log("PDFReport @ computeStdDev Exception : " + exp2.ToString());
			}
			return stdDevValue;
		}

		// function to calculate MKT
		public double calculateMKT(List<BatchData> lstBatchDataWithAlarm, double activationEnergy)
		{
			// Returns 0 when anything inside throws, because result is overwritten only at the end
			// of the try.
			double result = 0;
			try
			{
				// initialize parameters
				double activationFactor = activationEnergy;
				// This is the gas constant in kJ per mol per kelvin, so activationEnergy must be
				// in kJ per mol for the units to cancel.
				double gasConstant = 0.0083144;
				int counter = 0;
				int totalCount = lstBatchDataWithAlarm.Count;

				// (-activationFactor / (R * tempKelvin))
				double factorOne = -activationFactor / gasConstant;

				// calculate mean kinetic temp
				double sum = 0;

				for (int i = 0; i < totalCount; i++)
				{
					// convert to kelvin
					double tempValue = lstBatchDataWithAlarm[i].TempValue;
					if (double.IsNaN(tempValue))
						continue;
					// Each non-NaN reading is taken as degrees Celsius and turned into kelvin. It
					// then adds e^(-E / (R·T)) to the sum, and counter counts only these readings.
					tempValue = tempValue + 273.15;

					// (-activationFactor / (R * tempKelvin))

					// compute R * tempKelvin
					double tmpFactor = tempValue * gasConstant;

					// compute -activationFactor 
					double factor = -activationFactor;

					// compute (-activationFactor / (R * tempKelvin))
					double mainFactor = factor / tmpFactor;

					// compute e ^ (-activationFactor / (R * tempKelvin))
					double value = Math.Exp(mainFactor);

					// add to overall sum
					sum += value;
					counter++;
				}
				// divide by total number and find log of it
				double meanExpFactor = sum / counter;
				// MKT = (-E / R) / ln(mean of the exponentials). With one reading of 25 °C, T =
				// 298.15, and the log of the mean is -E / (R·298.15). The quotient then gives back
				// 298.15, which is 25 after the subtraction below.
				double lnMeanExpFactor = Math.Log(meanExpFactor);

				// get MKT
				result = factorOne / lnMeanExpFactor;
				result -= 273.15;
				// Rounds to two decimals by formatting with "0.00" and parsing back, both in the
				// current culture: 24.876 becomes 24.88.
				result = double.Parse(string.Format("{0:0.00}", result));
			}
			catch (Exception exp2)
			{
				Logger.Log("PDFReport @ calculateMKT Exception : " + exp2.ToString());
			}
			return result;
		}
		#endregion

		// function to create Daily Summary Report .............
		private void DailySummaryReport()
		{
			//Add the object to the Pdf Page
			document.NewPage();
			try
			{
				Paragraph dailySummary = new Paragraph("Data Summary", ReportConstants.TITLE_PAGE_TOPIC_FONT);
				// The chapter has an empty title and NumberDepth 0, so only the "Data Summary"
				// section heading shows above the table.
				Chapter firstChapter = new Chapter("", 1);
				firstChapter.NumberDepth = 0;
				Section sec1 = firstChapter.AddSection(dailySummary, 0);

				PdfPTable dailySummaryTable = new PdfPTable(12);
				dailySummaryTable.WidthPercentage = 100;
				dailySummaryTable.HorizontalAlignment = Element.ALIGN_CENTER;
				dailySummaryTable.SpacingBefore = 3f;
				dailySummaryTable.TotalWidth = document.PageSize.Width * (98f) / (100f);

				float onePercent = dailySummaryTable.TotalWidth / 100;
				// SetWidths treats these values as relative weights, which add up to 85 units (3,
				// ten 7s and 12). The number column gets 3/85 of the table width and the remarks
				// column 12/85.
				float[] columnWidths = new float[] { 3 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 7 * onePercent, 12 * onePercent };
				dailySummaryTable.SetWidths(columnWidths);

				string[] headers = new string[] { "Sr. No.", "Date", "Events", "Events", "Average Temperature", "Minimum Temperature", "Cumulative Time", "Alarm Trigger Time", "Maximum Temperature", "Cumulative Time", "Alarm Trigger Time", "Remarks/Action Taken" };
				// Builds two header rows. In this first row, blank borderless cells surround the
				// three grey "Alarm n" headings, and the last arguments add up to 12, the table's
				// column count. The second row names each of the 12 columns.
				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);

				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm 1", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 2);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm 2", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 2);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm 3", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 2);

				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, " ", true, ReportConstants.DATA_TABLE_HEADER_FONT, null, 20f, PdfPCell.NO_BORDER, 1);

				this.objReportFormat.createPdfPCell(dailySummaryTable, "No.", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Day", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Min Temperature", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Max Temperature", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Duration", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm Trigger Time", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Duration", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm Trigger Time", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Duration", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm Trigger Time", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Alarm Status", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);
				this.objReportFormat.createPdfPCell(dailySummaryTable, "Signature / Remarks / Action taken", true, ReportConstants.DATA_TABLE_HEADER_FONT, Color.LIGHT_GRAY, 20f, PdfPCell.BOX, 1);

				// Writes one table row per PDFData entry in list order. The serial number counts
				// up from 1 whatever the entry's Day value is.
				List<PDFData> lstPDFData = this.objReportInfo.LMDevice.PDFData;
				int count = 1;
				foreach (PDFData pDFData in lstPDFData)
				{
					// Each row emits exactly 12 cells: this number cell, ten data cells from
					// either branch and the empty remarks cell after the branch. Adding or
					// removing a cell breaks the alignment of the 12-column table.
					this.objReportFormat.createPdfPCell(dailySummaryTable, (count++) + "", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 1);
					if (pDFData.Day == 255) // not recorded
					{
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 1);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 1);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
					}
					else
					{
						this.objReportFormat.createPdfPCell(dailySummaryTable, "Day " + pDFData.Day.ToString(), false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 1);
						this.objReportFormat.createPdfPCell(dailySummaryTable, Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(pDFData.MinValue))) + this.strUnit, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 1);
						this.objReportFormat.createPdfPCell(dailySummaryTable, Constants.GetFormatedValue(Convert.ToString(this.GetUnitConvertedTempValue(pDFData.MaxValue))) + this.strUnit, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);

						// Hour and minute are checked together, and a 255 in either prints "-" for
						// the whole pair. Otherwise the cell reads like "1 hr 30 mn". The same
						// rule repeats for the duration and trigger time of all three alarms.
						if (pDFData.Alarmduration1Hr == 255 || pDFData.Alarmduration1Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.Alarmduration1Hr.ToString() + " hr " + pDFData.Alarmduration1Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);							
						}
						if (pDFData.AlarmTrigger1Hr == 255 || pDFData.AlarmTrigger1Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.AlarmTrigger1Hr.ToString() + " hr " + pDFData.AlarmTrigger1Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}

						if (pDFData.Alarmduration2Hr == 255 || pDFData.Alarmduration2Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.Alarmduration2Hr.ToString() + " hr " + pDFData.Alarmduration2Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}

						if (pDFData.AlarmTrigger2Hr == 255 || pDFData.AlarmTrigger2Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.AlarmTrigger2Hr.ToString() + " hr " + pDFData.AlarmTrigger2Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}

						if (pDFData.Alarmduration3Hr == 255 || pDFData.Alarmduration3Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.Alarmduration3Hr.ToString() + " hr " + pDFData.Alarmduration3Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}

						if (pDFData.AlarmTrigger3Hr == 255 || pDFData.AlarmTrigger3Min == 255)	// NA
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "-", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, pDFData.AlarmTrigger3Hr.ToString() + " hr " + pDFData.AlarmTrigger3Min.ToString() + " mn", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}

						
						// Status 0 and status 255 both print OK, and any other value prints ALARM.
						if (pDFData.AlarmStatus == 255 || pDFData.AlarmStatus ==0)
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "OK", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						else
						{
							this.objReportFormat.createPdfPCell(dailySummaryTable, "ALARM", false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);
						}
						
					}
					// This cell is left empty in every row, for handwritten signature and remarks.
					this.objReportFormat.createPdfPCell(dailySummaryTable, string.Empty, false, ReportConstants.DATA_TABLE_TEXT_FONT, null, 15f, PdfPCell.BOX, 0);

				}
				
				Paragraph blankline = new Paragraph("  ");
				sec1.Add(blankline);
				sec1.Add(dailySummaryTable);
				
				document.Add(firstChapter);
			}
			catch (Exception exp1)
			{
				Logger.Log("PDFReport @ DailySummaryReport Exception : " + exp1.ToString());
			}
			finally
			{
			}
		}
		
		// function to Graph Report 
		private void GraphReport()
		{
			try
			{
				// Both the time-span subheading and the graph need at least one row. With none,
				// the graph part is skipped and only a log line is written.
				if (objReportInfo.CombineDataTable.Rows.Count == 0)
				{
					Logger.Log("PDFReport, @GraphReport,  if (this.objReportInfo.CombineDataTable.Rows.Count == 0), return, No graph generated.");
					return;
				}
				// Start Of Graph Generation
				DataTable dtData = new DataTable();
				// Merging into fresh tables hands the graph builder copies of the combined and
				// alarm tables instead of the report info's own tables.
				dtData.Merge(this.objReportInfo.CombineDataTable);

				DataTable dtAlarmData = new DataTable();
				dtAlarmData.Merge(this.objReportInfo.AlarmDataTable);

				int width = 750;
				int height = 475;
				Graph objGraph = new Graph();
				ZedGraph.ZedGraphControl objZedGraph = null;
				// The graph is requested at 750 × 475, and the control is set to the same size so
				// GetImage renders at that size. The report's date-time format and unit suffix are
				// passed through to the graph builder.
				objZedGraph = objGraph.getGraph(dtData, dtAlarmData, "", GraphConstants.ChartType.LineWithSymbol, true, true, null, this.dateTimeFormat, width, height, this.strUnit);
				objZedGraph.Height = height;
				objZedGraph.Width = width;

				// The graph goes in as PNG bytes: the iTextSharp port reads no System.Drawing image.
				iTextSharp.text.Image graphImage = iTextSharp.text.Image.GetInstance((byte[])new ImageConverter().ConvertTo(objZedGraph.GetImage(), typeof(byte[])));

				Chapter firstChapter = new Chapter("", 1);

				firstChapter.NumberDepth = 0;

				Section objMainSec = firstChapter.AddSection("", 0);

				// The subheading joins the first and last values of column 0 with " - ". The row
				// check above guarantees that Rows[0] exists.
				string objPara = dtData.Rows[0][0].ToString() + " - " + dtData.Rows[dtData.Rows.Count - 1][0].ToString();

				// SubHeading
				Paragraph para12 = new Paragraph(objPara, ReportConstants.TITLE_PAGE_TEXT_FONT);
				para12.SetAlignment("CENTER");
				objMainSec.Add(para12);

				Paragraph blankline = new Paragraph("  ");
				objMainSec.Add(blankline);
				objMainSec.Add(graphImage);
				//End Of Graph Generation......
				document.Add(firstChapter);
			}
			catch (Exception exp1)
			{
				Logger.Log("PDFReport, @GraphReport, Exception: " + exp1.ToString());
			}
		}

		// get the DataTable...............
		private DataTable GetDataTable(List<BatchData> lstBatchData)
		{
			// Builds a three-column table from batch records: the time as text in dateTimeFormat,
			// the temperature converted to the report unit, and the name of the record's data
			// type.
			DataTable dtTable = new DataTable();

			DataColumn dc = new DataColumn("DateTime", Type.GetType("System.String"));
			dtTable.Columns.Add(dc);

			dc = new DataColumn("Temperature", Type.GetType("System.Double"));
			dtTable.Columns.Add(dc);

			dc = new DataColumn("DataType", Type.GetType("System.String"));
			dtTable.Columns.Add(dc);

			for (int i = 0; i < lstBatchData.Count; i++)
			{
				DataRow dr = dtTable.NewRow();
				dr[0] = lstBatchData[i].DataTime.ToString(this.dateTimeFormat);
				dr[1] = this.GetUnitConvertedTempValue(lstBatchData[i].TempValue);
				dr[2] = lstBatchData[i].GetDataType().ToString();
				dtTable.Rows.Add(dr);
			}
			return dtTable;
		}

		// get the DataTable for Alarm Lines...............
		private DataTable GetAlarmDataTable()
		{
			// Builds a one-column table of alarm limits in the report unit. The row for alarm
			// temperature 3 comes first, then the row for alarm temperature 1.
			DataTable dtTable = new DataTable();

			DataColumn dc = new DataColumn("Temperature", Type.GetType("System.Double"));
			dtTable.Columns.Add(dc);

			DataRow dr = dtTable.NewRow();
			dr[0] = this.GetUnitConvertedTempValue(this.objReportInfo.LMDevice.BatchConfiguration.getAlarmTemp3());
			dtTable.Rows.Add(dr);

			dr = dtTable.NewRow();
			dr[0] = this.GetUnitConvertedTempValue(this.objReportInfo.LMDevice.BatchConfiguration.getAlarmTemp1());
			dtTable.Rows.Add(dr);		

			return dtTable;
		}

		// Gets the unit converted temperature value
		private double GetUnitConvertedTempValue(double tempValue)
		{
			// Converts a value to the unit read from the batch configuration in the constructor.
			// Every printed temperature and the std-dev readings pass through here, so they all
			// use the same unit.
			return Constants.GetUnitConvertedTempValue(this.unit, tempValue);
		}

		private static TimeSpan GetDeltaTimeWhenDateTimeChangeEvent(IEnumerable<BatchData> combineBatchData)
		{
			// Null or empty input gives a zero span.
			if (combineBatchData == null || !combineBatchData.Any())
				return TimeSpan.Zero;

			// Sorting by time makes each gap measure from the record just before it in time. The
			// loop sums the gap before each DATE_TIME_SET record except the one at index 0.
			// Records at 10:00 and 10:05, with the second a DATE_TIME_SET, give 5 minutes.
			List<BatchData> lstBatchDataWithAlarm = combineBatchData.OrderBy(bd => bd.DataTime).ToList();
			TimeSpan deltaChange = new TimeSpan();

			for (int innerIndex = 0; innerIndex < lstBatchDataWithAlarm.Count; innerIndex++)
			{
				if (innerIndex > 0 && lstBatchDataWithAlarm[innerIndex].GetDataType() == BatchData.enumDataType.DATE_TIME_SET)
				{
					deltaChange = deltaChange.Add(lstBatchDataWithAlarm[innerIndex].DataTime - lstBatchDataWithAlarm[innerIndex - 1].DataTime);
				}
			}
			return deltaChange;
		}
	}
}
