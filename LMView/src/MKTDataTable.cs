/*
 * Fills a DataTable with one Celsius column per enabled device and one row per sample index whose
 * time stamp lies within the filter bounds. The device list is read once, when the object is
 * built. getDataLength limits the rows to the shortest device, and getValueAt reads a time stamp
 * or a channel 0 reading for a given device and row. loadDataTable puts these together and uses
 * only device 0's time stamps for filtering. filterMinDateTime and filterMaxDateTime must be set
 * before loadDataTable runs.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace LMView
{
    class MKTDataTable : DataTable
    {
        LittleMasterFileData littleMasterFileData = null;
        List<LMDevice> lstLMDevice = null;
        DateTime filterMinDate;
        DateTime filterMaxDate;

        const int DATE_AND_TIME_FIELD = 0;
        const int TEMPERATURE_DEGC_FIELD = 1;
        const int HUMIDITY_FIELD = 2;
        const int TEMPERATURE_DEGF_FIELD = 3;
        const int TEMPERATURE_DEGK_FIELD = 4;
        const int DEW_POINT_DEGC_FIELD = 5;
        const int DEW_POINT_DEGF_FIELD = 6;

        public MKTDataTable(LittleMasterFileData littleMasterFileData)
        {
            this.littleMasterFileData = littleMasterFileData;
            // The enabled devices are taken once here, so a device enabled or disabled later is
            // not seen by this table.
            lstLMDevice = littleMasterFileData.getEnableLMDevices();
        }
        /// <summary>
        /// get column count
        /// </summary>
        /// <returns>no of column count</returns>
        public int getColumnCount()
        {
            return 1;
        }
        /// <summary>
        /// Set only as a side effect of getDataLength, to the time stamps of the device with the
        /// fewest samples.
        /// </summary>
        DateTime[] date = null;
        /// <summary>
        /// get the length of the data
        /// </summary>
        /// <returns>data length</returns>
        public int getDataLength()
        {
            // The shortest device decides the row count, so every device has a value at each row
            // index. With no devices there are no rows.
            int iMin = lstLMDevice.Count > 0 ? Int32.MaxValue : 0;
            foreach (var lmDevice in lstLMDevice)
            {
                int ctr = lmDevice.getBatchDataCount();
                if (iMin > ctr)
                {
                    iMin = ctr;
                    // The comparison is strict, so when devices tie for the shortest length the
                    // first one in the list supplies the dates.
                    date = lmDevice.BatchDateTime;
                }
            }
            return iMin;
        }
        /// <summary>
        /// get value based on device no and col and row
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="row"></param>
        /// <param name="col"></param>
        /// <returns>data</returns>
        public Object getValueAt(int iDeviceNo, int row, int col)
        {
            try
            {
                switch (col)
                {
                    case DATE_AND_TIME_FIELD:
                        return lstLMDevice[iDeviceNo].BatchDateTime[row];
                    case TEMPERATURE_DEGC_FIELD:
                        // Reads only channel 0 of the device, rounded to two decimals by
                        // formatting and parsing again, e.g. 21.456 becomes 21.46.
                        return double.Parse(String.Format("{0:0.00}", lstLMDevice[iDeviceNo].BatchData[0][row]));
                }
            }
            catch { }
            // Returned for any column other than date or Celsius, and for any exception, such as a
            // row or device index out of range.
            return null;
        }
        /// <summary>
        /// get column name
        /// </summary>
        /// <param name="column"></param>
        /// <returns>column name</returns>
        public string getColumnName(int column)
        {
            switch (column)
            {
                case DATE_AND_TIME_FIELD:
                    return "Day And Time(HH:mm:ss)";
                case TEMPERATURE_DEGC_FIELD:
                    return "Temperature (C)";
                case HUMIDITY_FIELD:
                    return "Humidity (%RH)";
                case TEMPERATURE_DEGF_FIELD:
                    return "Temperature (F)";
                case TEMPERATURE_DEGK_FIELD:
                    return "Temperature (K)";
                case DEW_POINT_DEGC_FIELD:
                    return "Dew Point (C)";
                case DEW_POINT_DEGF_FIELD:
                    return "Dew Point (F)";
                default:
                    return "";
            }
        }
        /// <summary>
        /// property to get or set datetime
        /// </summary>
        public DateTime filterMinDateTime
        {
            set
            {
                filterMinDate = value;
            }
            get
            {
                return filterMinDate;
            }
        }
        /// <summary>
        /// property to get or set datetime
        /// </summary>
        public DateTime filterMaxDateTime
        {
            set
            {
                filterMaxDate = value;
            }
            get
            {
                return filterMaxDate;
            }
        }
        /// <summary>
        /// load datatable
        /// </summary>
        public void loadDataTable()
        {
            this.Clear();
            DataRow dataRow;
            int iColumnCount = getColumnCount();
            // The loop condition calls getDataLength again on every pass, so the device lengths
            // are scanned once per row.
            for (int i = 0; i < getDataLength(); i++)
            {
                DateTime date = (DateTime)getValueAt(0, i, DATE_AND_TIME_FIELD);
                // Both bounds are inclusive. Both default to DateTime's zero value, so unless they
                // are set, only a row dated exactly at that value passes.
                if (date.Ticks >= filterMinDateTime.Ticks && date.Ticks <= filterMaxDateTime.Ticks)
                {
                    dataRow = this.NewRow();
                    for (int j = 0; j < lstLMDevice.Count; j++)
                    {
                        LMDevice lmDevice = lstLMDevice[j];
                        // The target column is named by serial number, a newline and "Temperature
                        // (C)", and it must already exist in the table. A null from getValueAt
                        // formats to an empty string, which Double.Parse rejects with a
                        // FormatException.
                        dataRow[lmDevice.SerialNumber + "\n" + getColumnName(TEMPERATURE_DEGC_FIELD)] = Double.Parse(String.Format("{0:F}", getValueAt(j, i, TEMPERATURE_DEGC_FIELD)));
                    }
                    this.Rows.Add(dataRow);
                }

            }
        }
    }
}
