/*
 * Abstract base for reports. GetInstance maps a report type to that type's own factory, which
 * picks a PDF or HTML implementation by format. Callers then fill the shared inputs through
 * properties and call one of the two Generate overloads. The batch, filtered batch, batch alarm,
 * channel, alarm and MKT setters keep only the channels flagged in SelectedChannels, copying
 * column schema and row values into a new table. The other tables are stored exactly as given.
 */
using System.Data;
using System.Collections.Generic;
using System.Collections;

using ZedGraph;

namespace com.dalrodor.reportutil
{
    public abstract class ReportTypes
    {
        #region Variables

        /// <summary>
        /// Except for acknowldgeAlarmDataTable, these fields hold the filtered copies built by the
        /// property setters, not the tables callers pass in.
        /// </summary>
        private DataTable batchDataTable;
        private DataTable channelDataTable;
        private DataTable alarmDataTable;
        private DataTable filteredBatchDataTable;
        private DataTable mktDataTable;
        private DataTable batchAlarmDataTable;
        private DataTable acknowldgeAlarmDataTable;

        #endregion

        #region Methods

        /// <summary>
        /// Two output paths: the first writes into an iTextSharp document supplied by the caller,
        /// and the second returns the report as a string.
        /// </summary>
        internal abstract void Generate(iTextSharp.text.Document document);
        internal abstract string Generate();

        /// <summary>
        /// Dispatches on report type to that type's own GetInstance and passes the format through.
        /// A type not listed here yields null. Each factory decides what an unsupported format
        /// gives; StabilityUniformityReport returns null.
        /// </summary>
        public static ReportTypes GetInstance(ReportConstants.ReportType reportType, ReportConstants.ReportFormat reportFormat)
        {
            if (reportType == ReportConstants.ReportType.DATA_REPORT) return DataReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.DATA_GRAPH) return DataGraph.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.ALARM_REPORT) return AlarmReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.ALARM_DATA_REPORT) return AlarmDataReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.AVERAGE_REPORT) return StatisticalCalculationsReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.AVERAGE_SUMMARY_REPORT) return IntervalCalculationsReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.STABILITY_UNIFORMITY_REPORT) return StabilityUniformityReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.F0_FH_REPORT) return LethalityHoldTimeReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.HOLD_TIME_REPORT) return HoldTimeReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.MKT_REPORT) return MKTReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.CUSTOM_REPORT) return CustomReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.EVENT_REPORT) return EventReport.GetInstance(reportFormat);
            else if (reportType == ReportConstants.ReportType.AUDITTRAIL_REPORT) return AudittrailReport.GetInstance(reportFormat);
            else return null;
        }

        #endregion

        #region Properties

        internal BatchInfo BatchInfo { get; set; }

        internal List<DeviceInfo> DeviceInfo { get; set; }

        internal DataTable BatchDataTable
        {
            get { return batchDataTable; }
            // Assigning runs the batch filter, which always keeps column 0 ahead of the channels
            // and reads channel i from column i + 1.
            set { batchDataTable = GetBatchDataTableOfSelectedChannels(value); }
        }

        internal DataTable ChannelDataTable
        {
            get { return channelDataTable; }
            set { channelDataTable = GetChannelDataTableOfSelectedChannels(value); }
        }

        internal DataTable AlarmDataTable
        {
            get { return alarmDataTable; }
            set { alarmDataTable = GetAlarmDataTableOfSelectedChannels(value); }
        }

        internal DataTable BatchAlarmDataTable
        {
            get { return batchAlarmDataTable; }
            // Uses the same batch filter as BatchDataTable, so it also keeps column 0 and reads
            // channel i from column i + 1.
            set { batchAlarmDataTable = GetBatchDataTableOfSelectedChannels(value); }
        }

        internal DataTable AcknowledgeAlarmDataTable
        {
            get { return acknowldgeAlarmDataTable; }
            // Stored as given, with no channel filtering.
            set { acknowldgeAlarmDataTable = value; }
        }

        internal DataTable FilteredBatchDataTable
        {
            get { return filteredBatchDataTable; }
            set { filteredBatchDataTable = GetBatchDataTableOfSelectedChannels(value); }
        }

        internal DataTable MKTDataTable
        {
            get { return mktDataTable; }
            set {
                // With the FORMAT_2 template the MKT table is kept whole. Any other template
                // filters it like the channel table, with channel i at column i and no leading
                // column.
                if (ReportConstants.REPORT_TEMPLATES == ReportConstants.ReportTemplates.FORMAT_2) mktDataTable = value;
                else mktDataTable = GetMKTDataTableOfSelectedChannels(value);
            }
        }

        internal DataTable CustomDataTable { get; set; }

        internal DataTable EventDataTable { get; set; }

        internal DataTable AudittrailDataTable { get; set; }

        internal DataTable MarkerDataTable { get; set; }

        internal DataTable AnnotationDataTable { get; set; }

        internal DataTable QualityBatchDataTable { get; set; }

        internal ReportFormat ReportFormat { get; set; }

        internal ReportInputs ReportInputs { get; set; }

        internal Stage Stage { get; set; }

        /// <summary>
        /// One flag per channel, where bit i selects channel i. The filtering setters read
        /// SelectedChannels.Length, so it must be assigned before any filtered table; a null value
        /// throws there.
        /// </summary>
        public BitArray SelectedChannels { get; set; }

        internal string ReportImagePath { get; set; }

        internal string ReportImageWebPath { get; set; }

        #endregion

        #region Private methods

        /// <summary>
        /// Builds a copy of a batch table that holds column 0 and the selected channel columns.
        /// Example: flags [true, false, true] over columns [A, B, C, D] give [A, B, D]. A null or
        /// row-less input returns null rather than an empty table, so the getter can return null.
        /// </summary>
        private DataTable GetBatchDataTableOfSelectedChannels(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0) return null;

            DataTable dtTempTable = new DataTable();
            // Column 0 is copied with its type and caption before any flag is checked.
            DataColumn dataColumn = new DataColumn(dataTable.Columns[0].ColumnName, dataTable.Columns[0].DataType);
            dataColumn.Caption = dataTable.Columns[0].Caption;
            dtTempTable.Columns.Add(dataColumn);
            for (int i = 0; i < SelectedChannels.Length; i++)
            {
                if (!SelectedChannels[i]) continue;

                // Only set flags touch the source. If k is the highest set flag, the source needs
                // at least k + 2 columns.
                dataColumn = new DataColumn(dataTable.Columns[i + 1].ColumnName, dataTable.Columns[i + 1].DataType);
                dataColumn.Caption = dataTable.Columns[i + 1].Caption;
                dtTempTable.Columns.Add(dataColumn);
            }

            // Values are copied by column name and rows keep their source order.
            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow objDrTemp = dtTempTable.NewRow();
                foreach (DataColumn dataColumnTemp in dtTempTable.Columns)
                {
                    objDrTemp[dataColumnTemp.ColumnName] = dataRow[dataColumnTemp.ColumnName];
                }
                dtTempTable.Rows.Add(objDrTemp);
            }
            return dtTempTable;
        }

        /// <summary>
        /// Same copy as the batch filter but with no leading column, so flag i maps straight to
        /// column i. Example: flags [true, false, true] over [A, B, C] give [A, C]. Null or
        /// row-less input returns null.
        /// </summary>
        private DataTable GetChannelDataTableOfSelectedChannels(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0) return null;

            DataTable dtTempTable = new DataTable();
            for (int i = 0; i < SelectedChannels.Length; i++)
            {
                if (!SelectedChannels[i]) continue;
                DataColumn dataColumn = new DataColumn(dataTable.Columns[i].ColumnName, dataTable.Columns[i].DataType);
                dataColumn.Caption = dataTable.Columns[i].Caption;
                dtTempTable.Columns.Add(dataColumn);
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow objDrTemp = dtTempTable.NewRow();
                foreach (DataColumn dataColumnTemp in dtTempTable.Columns)
                {
                    objDrTemp[dataColumnTemp.ColumnName] = dataRow[dataColumnTemp.ColumnName];
                }
                dtTempTable.Rows.Add(objDrTemp);
            }
            return dtTempTable;
        }

        /// <summary>
        /// Same column mapping as the channel filter, applied to alarm tables.
        /// </summary>
        private DataTable GetAlarmDataTableOfSelectedChannels(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0) return null;

            DataTable dtTempTable = new DataTable();
            for (int i = 0; i < SelectedChannels.Length; i++)
            {
                if (!SelectedChannels[i]) continue;
                DataColumn dataColumn = new DataColumn(dataTable.Columns[i].ColumnName, dataTable.Columns[i].DataType);
                dataColumn.Caption = dataTable.Columns[i].Caption;
                dtTempTable.Columns.Add(dataColumn);
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow objDrTemp = dtTempTable.NewRow();
                foreach (DataColumn dataColumnTemp in dtTempTable.Columns)
                {
                    objDrTemp[dataColumnTemp.ColumnName] = dataRow[dataColumnTemp.ColumnName];
                }
                dtTempTable.Rows.Add(objDrTemp);
            }
            return dtTempTable;
        }

        /// <summary>
        /// Same mapping as the channel filter. It is reached only when the template is not
        /// FORMAT_2.
        /// </summary>
        private DataTable GetMKTDataTableOfSelectedChannels(DataTable dataTable)
        {
            if (dataTable == null || dataTable.Rows.Count == 0) return null;

            DataTable dtTempTable = new DataTable();
            for (int i = 0; i < SelectedChannels.Length; i++)
            {
                if (!SelectedChannels[i]) continue;
                DataColumn dataColumn = new DataColumn(dataTable.Columns[i].ColumnName, dataTable.Columns[i].DataType);
                dataColumn.Caption = dataTable.Columns[i].Caption;
                dtTempTable.Columns.Add(dataColumn);
            }

            foreach (DataRow dataRow in dataTable.Rows)
            {
                DataRow objDrTemp = dtTempTable.NewRow();
                foreach (DataColumn dataColumnTemp in dtTempTable.Columns)
                {
                    objDrTemp[dataColumnTemp.ColumnName] = dataRow[dataColumnTemp.ColumnName];
                }
                dtTempTable.Rows.Add(objDrTemp);
            }
            return dtTempTable;
        }

        #endregion

        #region Virtual Properties

        /// <summary>
        /// Virtual so that a subclass can back the name with its own field, as
        /// StabilityUniformityReport does with its default name.
        /// </summary>
        public virtual string ReportName { get; set; }

        public virtual bool IsGraphWithMarker { get; set; }

        public virtual ReportConstants.ReportType ReportType { get; set; }

        #endregion
    }
}
