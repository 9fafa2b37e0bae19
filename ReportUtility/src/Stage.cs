/*
 * Holds one stage of a report: a time window, a row step, a note and the reports to run. Assigning
 * BatchDataTable or BatchAlarmDataTable first adjusts the window from the table's first and last
 * timestamps, unless Note is "Default". It then keeps every Interval-th row whose timestamp falls
 * inside the window. StartTime, EndTime, Interval and Note must therefore be set before those two
 * tables.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Globalization;
using System.Windows.Forms;

namespace com.dalrodor.reportutil
{
    internal class Stage
    {
        #region Variables

        private DataTable batchDataTable;
        private DataTable channelDataTable;
        private DataTable batchAlarmDataTable;
        private DataTable alarmDataTable;
        private DataTable ackAlarmDataTable;

        private List<ReportTypes> lstReportTypes;

        #endregion

        #region Properties

        internal DateTime StartTime { get; set; }

        internal DateTime EndTime { get; set; }

        internal int Interval { get; set; }

        internal string Note { get; set; }

        internal List<ReportTypes> ReportTypes
        {
            get { return lstReportTypes; }
            set { lstReportTypes = value; }
        }

        internal DataTable BatchDataTable
        {
            get { return batchDataTable; }
            set
            {
                batchDataTable = value;
                // Example: the table spans 10:00 to 12:00 and StartTime is 09:00, so StartTime
                // becomes 10:00; EndTime 09:30 is then not after 10:00, so it becomes 12:00. A
                // StartTime at or after the last timestamp is also reset. With Note "Default" the
                // caller's window is used unchanged. Column 0 must parse with DATE_TIME_FORMAT,
                // and an empty table throws on Rows[0].
                if (Note != "Default")
                {
                    DateTime tStartDateTime = DateTime.ParseExact(value.Rows[0][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                    DateTime tEndDateTime = DateTime.ParseExact(value.Rows[value.Rows.Count - 1][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                    if (StartTime < tStartDateTime || StartTime >= tEndDateTime) StartTime = tStartDateTime;
                    if (EndTime <= StartTime) EndTime = tEndDateTime;
                }
                batchDataTable = GetBatchDataTable(batchDataTable);
            }
        }

        internal DataTable ChannelDataTable
        {
            get { return channelDataTable; }
            set { channelDataTable = value; }
        }

        internal DataTable AlarmDataTable
        {
            get { return alarmDataTable; }
            set { alarmDataTable = value; }
        }

        internal DataTable BatchAlarmDataTable
        {
            get { return batchAlarmDataTable; }
            set
            {
                // Same window adjustment and row filtering as BatchDataTable.
                batchAlarmDataTable = value;
                if (Note != "Default")
                {
                    DateTime tStartDateTime = DateTime.ParseExact(value.Rows[0][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                    DateTime tEndDateTime = DateTime.ParseExact(value.Rows[value.Rows.Count - 1][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                    if (StartTime < tStartDateTime || StartTime >= tEndDateTime) StartTime = tStartDateTime;
                    if (EndTime <= StartTime) EndTime = tEndDateTime;
                }
                batchAlarmDataTable = GetBatchDataTable(batchAlarmDataTable);
            }
        }

        internal DataTable AcknowledgeAlarmDataTable
        {
            get { return ackAlarmDataTable; }
            set { ackAlarmDataTable = value; }
        }

        #endregion

        #region Private methods

        /// <summary>
        /// Copies the schema, then walks rows by index in steps of Interval, testing each visited
        /// row against the inclusive [StartTime, EndTime] window. Sampling is by row position, not
        /// time: Interval 3 visits rows 0, 3, 6 and so on, and only then drops rows outside the
        /// window.
        /// </summary>
        private DataTable GetBatchDataTable(DataTable objDataTable)
        {
            DataTable dtTempTable = new DataTable();
            foreach (DataColumn objDcTpeDataColumn in objDataTable.Columns)
            {
                DataColumn dcTempTable = new DataColumn(objDcTpeDataColumn.ColumnName, objDcTpeDataColumn.DataType);
                dcTempTable.Caption = objDcTpeDataColumn.Caption;
                dtTempTable.Columns.Add(dcTempTable);
            }

            // A zero or negative Interval falls back to 1, which keeps every row and stops a step
            // of 0 from looping forever.
            int step = Interval > 0 ? Interval : 1;
            for (int i = 0; i < objDataTable.Rows.Count; i = i + step)
            {
                DateTime tDateTime = DateTime.ParseExact(objDataTable.Rows[i][0].ToString(), ReportConstants.DATE_TIME_FORMAT, CultureInfo.InvariantCulture);
                if (tDateTime >= StartTime && tDateTime <= EndTime)
                {
                    dtTempTable.ImportRow(objDataTable.Rows[i]);
                }
            }
            return dtTempTable;
        }

        #endregion
    }
}
