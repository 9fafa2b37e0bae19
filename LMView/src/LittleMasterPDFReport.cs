using System;
using System.Collections;
using System.Collections.Generic;
using System.Data;
using System.Drawing.Imaging;
using System.Globalization;
using System.Linq;
using com.dalrodor.reportutil;
using GraphicsUtility.UI;
using LMView.Class;

namespace LMView
{
    /// <summary>
    /// The "Generate PDF Report" dialog's report, written by the report library's ReportGenerator
    /// in template FORMAT_3, whose title page carries the calibration certificate: the title page
    /// (title, company, summary, batch details, the first device with its calibration when
    /// given), the min/max table, then the readings, under a header naming the company, batch and
    /// device, with "Page n of N" on every page and, with Edit Footer, the reviewer and approver
    /// in every page's footer. The template has no PDF
    /// graph: with Import Graph the main window's chart is saved as PNG at the chart path, and
    /// that picture is the last page.
    /// </summary>
    public class LittleMasterPDFReport
    {
        private const string MIN_MAX_REPORT_NAME = "Minimum, Maximum and Average";
        private const string READINGS_REPORT_NAME = "Data with Tags";

        private string sPdfFileName;
        private LMView lmView;
        private ReportGenerator objReportGenerator = new ReportGenerator();
        private DeviceInfo objDeviceInfo = new DeviceInfo();
        private DataTable dtLittleMasterTable;
        private DataTable dtMinMaxTable;
        private bool bMKT = false;
        private double dMktActivationEnergy;
        private bool bEditFooter = false;
        private string sReviewedBy = "";
        private DateTime dtReviewedDate;
        private string sApprovedBy = "";
        private DateTime dtApprovedDate;
        private bool bImportGraph = false;
        private string sChartPath;

        /// <summary>
        /// The report of the file open in lmView, written to pdfFileName by print().
        /// </summary>
        public LittleMasterPDFReport(string pdfFileName, LMView lmView)
        {
            this.sPdfFileName = pdfFileName;
            this.lmView = lmView;
            objReportGenerator.ReportInputs.AdditionalInformation = "";
            objReportGenerator.ReportInputs.IsBatchInfoInReport = true;
            objReportGenerator.ReportInputs.IsDeviceInfoInReport = true;
            // Empty calibration lines are left off the title page.
            objDeviceInfo.CalibrationCertificateNumber = "";
            objDeviceInfo.CalibrationCertificateValidityUpto = "";
            objDeviceInfo.CalibratedBy = "";
        }

        public void setReportTitle(string sReportTitle)
        {
            objReportGenerator.ReportInputs.ReportTitle = sReportTitle;
        }

        /// <summary>
        /// The summary is the title page's additional information.
        /// </summary>
        public void setSummary(string sSummary)
        {
            objReportGenerator.ReportInputs.AdditionalInformation = sSummary;
        }

        public void setCompanyName(string sCompanyName)
        {
            objReportGenerator.ReportInputs.CompanyName = sCompanyName;
        }

        public void setCalibrationCertificateNumber(string sCertificateNumber)
        {
            objDeviceInfo.CalibrationCertificateNumber = sCertificateNumber;
        }

        /// <summary>
        /// Shown as the certificate's "valid up to" date.
        /// </summary>
        public void setCalibrationDueDate(DateTime dtDueDate)
        {
            objDeviceInfo.CalibrationCertificateValidityUpto = dtDueDate.ToString(ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture);
        }

        public void setCalibratedBy(string sCalibratedBy)
        {
            objDeviceInfo.CalibratedBy = sCalibratedBy;
        }

        public void setActivationEnergy(double dActivationEnergy)
        {
            objReportGenerator.ReportInputs.ActivityEnergy = dActivationEnergy;
        }

        /// <summary>
        /// The activation energy (kJ/mol) the min/max table's MKT row is calculated with.
        /// </summary>
        public void setMkt(double dActivationEnergy)
        {
            dMktActivationEnergy = dActivationEnergy;
        }

        /// <summary>
        /// With false the min/max table has no MKT row.
        /// </summary>
        public void setMKT(bool bMKT)
        {
            this.bMKT = bMKT;
        }

        /// <summary>
        /// With true the reviewer and approver with their dates are the footer of every page.
        /// </summary>
        public void isEditFooter(bool bEditFooter)
        {
            this.bEditFooter = bEditFooter;
        }

        public void setReviewedBy(string sReviewedBy)
        {
            this.sReviewedBy = sReviewedBy;
        }

        public void setReviewedDate(DateTime dtReviewedDate)
        {
            this.dtReviewedDate = dtReviewedDate;
        }

        public void setApprovedBy(string sApprovedBy)
        {
            this.sApprovedBy = sApprovedBy;
        }

        public void setApprovedDate(DateTime dtApprovedDate)
        {
            this.dtApprovedDate = dtApprovedDate;
        }

        public void setImportGraph(bool bImportGraph)
        {
            this.bImportGraph = bImportGraph;
        }

        /// <summary>
        /// The readings as the main window shows them: "Datetime" (text in the device's format),
        /// day and time, then one column per device and field.
        /// </summary>
        public void setLittleMasterTable(DataTable dtLittleMasterTable)
        {
            this.dtLittleMasterTable = dtLittleMasterTable;
        }

        /// <summary>
        /// The main window's min/max table (MinMaxDataTable).
        /// </summary>
        public void setMinMaxTable(DataTable dtMinMaxTable)
        {
            this.dtMinMaxTable = dtMinMaxTable;
        }

        /// <summary>
        /// Where the chart's PNG is saved when Import Graph is ticked.
        /// </summary>
        public void setChartPath(string sChartPath)
        {
            this.sChartPath = sChartPath;
        }

        /// <summary>
        /// Writes the PDF, and the chart's PNG when Import Graph is ticked. Errors are left to the
        /// caller.
        /// </summary>
        public void print()
        {
            ReportInfo objReportInfo = lmView.getReportInfo();
            LMDevice lmDevice = objReportInfo.LMDevice;

            // The library reads times in its own format: the stage's readings (time, values) and
            // the readings report in its "Data with Tags" layout (day and time, time, values).
            DataTable dtBatch = new DataTable();
            DataTable dtReadings = new DataTable();
            dtBatch.Columns.Add("Time");
            dtReadings.Columns.Add(dtLittleMasterTable.Columns[1].ColumnName);
            dtReadings.Columns.Add("Time");
            for (int i = 2; i < dtLittleMasterTable.Columns.Count; i++)
            {
                dtBatch.Columns.Add(dtLittleMasterTable.Columns[i].ColumnName);
                dtReadings.Columns.Add(dtLittleMasterTable.Columns[i].ColumnName);
            }
            List<DateTime> lstTimes = new List<DateTime>();
            foreach (DataRow row in dtLittleMasterTable.Rows)
            {
                lstTimes.Add(DateTime.ParseExact(row["Datetime"].ToString(), objReportInfo.DateTimeFormat, CultureInfo.InvariantCulture));
                string sTime = lstTimes[lstTimes.Count - 1].ToString(ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                object[] arrValues = row.ItemArray.Skip(2).ToArray();
                dtBatch.Rows.Add(new object[] { sTime }.Concat(arrValues).ToArray());
                dtReadings.Rows.Add(new object[] { row[1], sTime }.Concat(arrValues).ToArray());
            }
            DateTime dtFirst = lstTimes[0];
            DateTime dtLast = lstTimes[lstTimes.Count - 1];

            objDeviceInfo.SerialNumber = lmDevice.SerialNumber;
            objDeviceInfo.ProductCode = lmDevice.ProductCode;
            objDeviceInfo.VersionNumber = lmDevice.VersionNumber;
            objReportGenerator.DeviceInfo.Add(objDeviceInfo);

            // The title page has six batch fields: the batch information rows but the date of the
            // report, with the readings' first and last time as start and stop.
            List<KeyValuePair<string, string>> lstFields = objReportInfo.BatchInfo.Where(kvp => kvp.Key != "Date and time of report generation").ToList();
            BatchInfo objBatchInfo = objReportGenerator.BatchInfo;
            objBatchInfo.Field1 = lstFields[0];
            objBatchInfo.Field2 = lstFields[1];
            objBatchInfo.Field3 = lstFields[2];
            objBatchInfo.Field4 = lstFields[3];
            objBatchInfo.Field5 = lstFields[4];
            objBatchInfo.Field6 = lstFields[5];
            objBatchInfo.BatchStartTime = dtFirst.Ticks;
            objBatchInfo.BatchStopTime = dtLast.Ticks;
            objBatchInfo.StoreInterval = lmDevice.BatchConfiguration.getInterval();
            objBatchInfo.BatchName = lmDevice.BatchConfiguration.getBatchName();

            // Each page's header: the report's name over the company, batch and device.
            objReportGenerator.HeaderType = ReportConstants.HeaderType.CUSTOM;
            objReportGenerator.HeaderFields.Add(new HeaderField().Name("Company").Value(objReportGenerator.ReportInputs.CompanyName));
            objReportGenerator.HeaderFields.Add(new HeaderField().Name("Batch Name").Value(objBatchInfo.BatchName.Trim()));
            objReportGenerator.HeaderFields.Add(new HeaderField().Name("Serial No.").Value(lmDevice.SerialNumber));

            if (bEditFooter)
                objReportGenerator.Footer = "Reviewed By : " + sReviewedBy + "   Date : " + dtReviewedDate.ToString(ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture) +
                    "          Approved By : " + sApprovedBy + "   Date : " + dtApprovedDate.ToString(ReportConstants.DATE_STAMP_FORMAT, CultureInfo.InvariantCulture);

            ReportConstants.REPORT_TEMPLATES = ReportConstants.ReportTemplates.FORMAT_3;
            ReportTypes objMinMaxReport = ReportTypes.GetInstance(ReportConstants.ReportType.CUSTOM_REPORT, ReportConstants.ReportFormat.PDF);
            objMinMaxReport.ReportName = MIN_MAX_REPORT_NAME;
            objMinMaxReport.CustomDataTable = getMinMaxReportTable(objReportInfo.ActivationEnergy);
            ReportTypes objReadingsReport = ReportTypes.GetInstance(ReportConstants.ReportType.CUSTOM_REPORT, ReportConstants.ReportFormat.PDF);
            objReadingsReport.ReportName = READINGS_REPORT_NAME;
            objReadingsReport.CustomDataTable = dtReadings;
            StageInfo objStageInfo = new StageInfo();
            objStageInfo.Note = "Default";
            objStageInfo.StartTime = dtFirst;
            objStageInfo.EndTime = dtLast;
            objStageInfo.ReportTypes = new List<ReportTypes> { objMinMaxReport, objReadingsReport };
            foreach (ReportTypes objReport in objStageInfo.ReportTypes)
                objReport.SelectedChannels = new BitArray(dtBatch.Columns.Count - 1, true);
            objReportGenerator.StageInfo.Add(objStageInfo);
            objReportGenerator.BatchDataTable = dtBatch;

            if (bImportGraph)
            {
                ZedGraph.ZedGraphControl objZedGraph = new Graph().getGraph(objReportInfo.CombineDataTable, objReportInfo.AlarmDataTable, "", GraphConstants.ChartType.LineWithSymbol,
                    true, true, null, objReportInfo.DateTimeFormat, 750, 475, "°C");
                objZedGraph.GetImage().Save(sChartPath, ImageFormat.Png);
                objReportGenerator.GraphImagePath = sChartPath;
            }
            objReportGenerator.GeneratePDF(sPdfFileName);
        }

        /// <summary>
        /// The min/max table in the template's two columns: the row's label, then each device and
        /// field with its value, one a line. The MKT row is there only with MKT ticked, calculated
        /// with the dialog's activation energy; the window's own is set back after.
        /// </summary>
        private DataTable getMinMaxReportTable(double dWindowActivationEnergy)
        {
            MinMaxDataTable objMinMaxTable = (MinMaxDataTable)dtMinMaxTable;
            // The last row is the MKT.
            int iMKTRow = objMinMaxTable.getRowCount() - 1;
            DataTable dtTable = new DataTable();
            dtTable.Columns.Add("Statistic");
            dtTable.Columns.Add("Value");
            for (int i = 0; i < iMKTRow; i++)
                dtTable.Rows.Add(objMinMaxTable.getRowHeader(i), getMinMaxValues(objMinMaxTable.Rows[i]));
            if (bMKT)
            {
                objMinMaxTable.setActivationEnergy(dMktActivationEnergy);
                objMinMaxTable.loadDataTable();
                dtTable.Rows.Add(objMinMaxTable.getRowHeader(iMKTRow) + " (Activation Energy " + dMktActivationEnergy.ToString(CultureInfo.InvariantCulture) + " kJ/mol)",
                    getMinMaxValues(objMinMaxTable.Rows[iMKTRow]));
                objMinMaxTable.setActivationEnergy(dWindowActivationEnergy);
                objMinMaxTable.loadDataTable();
            }
            return dtTable;
        }

        private string getMinMaxValues(DataRow row)
        {
            List<string> lstValues = new List<string>();
            for (int i = 1; i < row.Table.Columns.Count; i++)
                lstValues.Add(row.Table.Columns[i].ColumnName.Replace("\n", " ") + " : " + row[i]);
            return string.Join("\n", lstValues);
        }
    }
}
