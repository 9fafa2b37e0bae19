/*
 * Builds a six-row statistics table for the enabled devices. For each chosen column it gives the
 * time and value of the minimum, the time and value of the maximum, the average and the mean
 * kinetic temperature. Every figure is read row by row from the LittleMasterDataTable passed in,
 * with device 0's time stamps used for day positions and filtering. Callers run initColumnList,
 * then setColumnList for each wanted column and setActivationEnergy, before loadDataTable fills
 * one DataRow per statistic. getMinimum and getMaximum also store the time of their result in
 * shared fields, which getValueAt reads right after the call.
 */
using System;
using System.Collections.Generic;
using System.Data;
using System.Drawing;
using System.Drawing.Printing;

namespace LMView
{
    class MinMaxDataTable : DataTable
    {
        LittleMasterFileData littleMasterFileData = null;
        LittleMasterDataTable littleMasterDataTable = null;
        List<LMDevice> lstLMDevice = null;
        /// <summary>
        /// Field codes in the order they were chosen; null until initColumnList runs.
        /// </summary>
        List<int> columnList = null;
        /// <summary>
        /// Starting value for minDateTime and maxDateTime; it stays in place when no row falls
        /// within the first 40 days.
        /// </summary>
        long stopDateTime;
        /// <summary>
        /// Ticks of the row that gave the last minimum or maximum; written by getMinimum or
        /// getMaximum and read by getValueAt.
        /// </summary>
        long minDateTime;
        long maxDateTime;
        /// <summary>
        /// Used only by getCalculatetedMKT; stays 0 until setActivationEnergy is called.
        /// </summary>
        double activationEnergy;

        const int DATE_AND_TIME_FIELD = 0;
        const int TEMPERATURE_DEGC_FIELD = 1;
        const int HUMIDITY_FIELD = 2;
        const int TEMPERATURE_DEGF_FIELD = 3;
        const int TEMPERATURE_DEGK_FIELD = 4;
        const int DEW_POINT_DEGC_FIELD = 5;
        const int DEW_POINT_DEGF_FIELD = 6;

        public string DateTimeFormat { get; private set; } = "dd-MM-yyyy HH:mm:ss";
        public DateTime filterMinDateTime { get; set; } = DateTime.MinValue;
        public DateTime filterMaxDateTime { get; set; } = DateTime.MaxValue;
        public MinMaxDataTable(LittleMasterFileData littleMasterFileData, LittleMasterDataTable littleMasterDataTable)
        {
            this.littleMasterFileData = littleMasterFileData;
            this.littleMasterDataTable = littleMasterDataTable;
            this.lstLMDevice = littleMasterFileData.getEnableLMDevices();
            // Replaces the initializer: the format comes from the first device's
            // BatchConfiguration, or is "dd-MM-yy HH:mm" when there is no device, no list or no
            // configuration.
            this.DateTimeFormat = this.lstLMDevice?.Count > 0 && this.lstLMDevice[0].BatchConfiguration != null ? lstLMDevice[0].BatchConfiguration.GetDateTimeFormat() : "dd-MM-yy HH:mm";
        }
        /// <summary>
        /// Get Row Count
        /// </summary>
        /// <returns>no of row count</returns>
        public int getRowCount()
        {
            // Fixed at six to match the headers of rows 0 to 5 in getRowHeader.
            return 6;
        }
        /// <summary>
        /// initial column list
        /// </summary>
        public void initColumnList()
        {
            // Must run before setColumnList and loadDataTable, and it discards any earlier
            // selection.
            columnList = new List<int>();
        }
        /// <summary>
        /// set column to columnlist
        /// </summary>
        /// <param name="column"></param>
        public void setColumnList(int column)
        {
            // Only codes 0 to 6 are added and any other value is ignored. Duplicates are kept, so
            // the same cell is then written twice.
            switch (column)
            {
                case DATE_AND_TIME_FIELD:
                    columnList.Add(column);
                    break;
                case TEMPERATURE_DEGC_FIELD:
                    columnList.Add(column);
                    break;
                case HUMIDITY_FIELD:
                    columnList.Add(column);
                    break;
                case TEMPERATURE_DEGF_FIELD:
                    columnList.Add(column);
                    break;
                case TEMPERATURE_DEGK_FIELD:
                    columnList.Add(column);
                    break;
                case DEW_POINT_DEGC_FIELD:
                    columnList.Add(column);
                    break;
                case DEW_POINT_DEGF_FIELD:
                    columnList.Add(column);
                    break;
            }
        }
        /// <summary>
        /// Get Column Count
        /// </summary>
        /// <returns>no of column count</returns>
        public int getColumnCount()
        {
            // One date column plus each device's channel count; two devices with two channels each
            // give 5.
            int iCount = 1;
            foreach (var lmDevice in lstLMDevice)
            {
                iCount += lmDevice.getBatchChannelCount();
            }
            return iCount;
        }
        /// <summary>
        /// Get column name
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
        /// get row header name
        /// </summary>
        /// <param name="row"></param>
        /// <returns>column name</returns>
        public string getRowHeader(int row)
        {
            // Rows 1 and 3 have blank headers because they hold the value that belongs to the time
            // shown in the row above.
            switch (row)
            {
                case 0:
                    return "Minimum";
                case 1:
                    return "";
                case 2:
                    return "Maximum";
                case 3:
                    return "";
                case 4:
                    return "Average";
                case 5:
                    return "MKT";
                default:
                    return "";
            }
        }
        /// <summary>
        /// get data based on row and column
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="iRow"></param>
        /// <param name="iCol"></param>
        /// <returns>data</returns>
        public Object getValueAt(int iDeviceNo, int iRow, int iCol)
        {
            if (lstLMDevice != null)
            {
                if (iRow == 0)
                {
                    // Called only for its side effect of setting minDateTime, which must happen
                    // before the time is read on the next line.
                    getMinimum(iDeviceNo, iCol);
                    DateTime dtMinDateTime = new DateTime(minDateTime);
                    // getStartDate's value is multiplied by TicksPerMillisecond and shifted by a
                    // fixed tick offset, the same conversion as in getMinimum and getMaximum.
                    DateTime dtStartDateTime = new DateTime(littleMasterDataTable.getStartDate() * TimeSpan.TicksPerMillisecond + 621356166000000000);

                    TimeSpan tsDiff = dtMinDateTime.Subtract(dtStartDateTime);
                    // TimeSpan.Days counts whole 24-hour spans from the start, so a reading 30
                    // hours after the start gives Days 1 and shows as "Day 2 - HH:mm:ss".
                    int iDayCount = tsDiff.Days + 1;
                    return "Day " + iDayCount.ToString() + " - " + dtMinDateTime.ToString("HH:mm:ss");
                }
                else if (iRow == 1)
                    return string.Format("{0:0.00}", getMinimum(iDeviceNo, iCol));
                else if (iRow == 2)
                {
                    // As in row 0, this call only sets maxDateTime before it is read.
                    getMaximum(iDeviceNo, iCol);
                    DateTime dtMaxDateTime = new DateTime(maxDateTime);
                    DateTime dtStartDateTime = new DateTime(littleMasterDataTable.getStartDate() * TimeSpan.TicksPerMillisecond + 621356166000000000);

                    TimeSpan tsDiff = dtMaxDateTime.Subtract(dtStartDateTime);
                    int iDayCount = tsDiff.Days + 1;
                    return "Day " + iDayCount.ToString() + " - " + dtMaxDateTime.ToString("HH:mm:ss");
                }

                else if (iRow == 3)
                    return string.Format("{0:0.00}", getMaximum(iDeviceNo, iCol));
                else if (iRow == 4)
                    return string.Format("{0:0.00}", getAverage(iDeviceNo, iCol));
                else if (iRow == 5)
                {
                    // MKT has meaning only for temperature columns, so humidity and dew point show
                    // a dash instead. It is worked out from the Celsius readings and shown in the
                    // column's unit.
                    if (getColumnName(iCol) == "Humidity (%RH)" || getColumnName(iCol) == "Dew Point (C)" ||
                        getColumnName(iCol) == "Dew Point (F)")
                        return "-";
                    else
                        return string.Format("{0:0.00}", ConvertDataToUnit(iCol, getCalculatetedMKT(iDeviceNo, TEMPERATURE_DEGC_FIELD)));
                }
            }
            // Reached when there is no device list or the row is outside 0 to 5.
            return null;
        }
        /// <summary>
        /// get mkt value and format the value in 2 decimal
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="column"></param>
        /// <returns>mkt value</returns>
        public double getCalculatetedMKT(int iDeviceNo, int column)
        {
            double dActivationEnergy = activationEnergy;
            double R = 0.0083144;
            int iRowCount = littleMasterDataTable.getRowCount();
            int iTotal = 0;
            // MKT = (-E/R) / ln(mean of exp(-E/(R·T)))), with T in kelvin; dTemp holds the
            // numerator.
            double dTemp = -dActivationEnergy / R;
            double dSum = 0;

            for (int iRow = 0; iRow < iRowCount; iRow++)
            {
                // Device 0's time stamp decides whether a row counts, for every device.
                DateTime date = (DateTime)littleMasterDataTable.getValueAt(0, iRow, DATE_AND_TIME_FIELD);

                // Filters with littleMasterDataTable's own inclusive bounds, not with this table's
                // filter properties.
                if (date.Ticks >= littleMasterDataTable.filterMinDateTime.Ticks && date.Ticks <= littleMasterDataTable.filterMaxDateTime.Ticks)
                {
                    // Converts the Celsius reading to kelvin; the cast needs the value to be a
                    // boxed double.
                    double dataTemperature = (double)littleMasterDataTable.getValueAt(iDeviceNo, iRow, column) + 273.15;
                    dSum += Math.Exp(-dActivationEnergy / (dataTemperature * R));
                    iTotal++;
                }
            }
            double dAvg = dSum / iTotal;
            double dNat = Math.Log(dAvg);
            // Example: if every reading is 25 °C, then T = 298.15, ln of the average is
            // -E/(R·298.15), and dividing -E/R by it gives 298.15, which becomes 25.00 after the
            // step below.
            double dMKT = dTemp / dNat;
            dMKT -= 273.15;
            // Rounded to two decimals by formatting and parsing again.
            dMKT = double.Parse(String.Format("{0:0.00}", dMKT));
            return dMKT;
        }

        /// <summary>
        /// Turns a Celsius value into the unit of the column: 25 gives 77 for Fahrenheit and 298.15
        /// for kelvin. Humidity and any other code are returned unchanged.
        /// </summary>
        private double ConvertDataToUnit(int column, double dataValue)
        {
            switch (column)
            {
                case TEMPERATURE_DEGC_FIELD:
                case HUMIDITY_FIELD:
                    return dataValue;
                case TEMPERATURE_DEGF_FIELD:
                    return dataValue * 1.8 + 32;
                case TEMPERATURE_DEGK_FIELD:
                    return dataValue + 273.15;
                default:
                    return dataValue;
            }
        }
        /// <summary>
        /// load datatable
        /// </summary>
        public void loadDataTable()
        {
            try
            {
                // Clear removes the rows and keeps the columns, so the columns for each device
                // must already be defined.
                this.Clear();
                DataRow dataRow;
                int iColumnCount = this.Columns.Count - 1;
                iColumnCount = columnList.Count;
                for (int i = 0; i < getRowCount(); i++)
                {
                    dataRow = this.NewRow();
                    for (int j = 0; j < lstLMDevice.Count; j++)
                    {
                        LMDevice lmDevice = lstLMDevice[j];
                        // Starts at 1, so entry 0 of columnList is skipped; the shared date column
                        // is filled below instead. Each target column is named by serial number, a
                        // newline and the column name, and a missing name makes the indexer throw,
                        // which is caught below.
                        for (int k = 1; k < iColumnCount; k++)
                        {
                            dataRow[lmDevice.SerialNumber + "\n" + getColumnName(columnList[k])] = getValueAt(j, i, columnList[k]);
                        }
                    }
                    // Statistics rows have no single time, so the date column gets "--".
                    dataRow["Day And Time(HH:mm:ss)"] = "--";
                    this.Rows.Add(dataRow);
                }
            }
            catch (Exception ex)
            {
                // Any failure is logged and shown to the user. Rows added before the failure stay
                // in the table.
                Logger.Log("MinMaxDataTable @ loadDataTable Exception : " + ex.ToString());
                MyMessageBox.ShowBox("The statistics cannot be loaded.\n" + ex.Message, "Statistics", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);
            }
        }
        /// <summary>
        /// get and format minimum value
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="iColumn"></param>
        /// <returns>minimum value</returns>
        public double getMinimum(int iDeviceNo, int iColumn)
        {
            // An empty source gives 0 and leaves minDateTime as it was.
            if (littleMasterDataTable.getRowCount() == 0)
            {
                return 0;
            }
            double dMin = double.MaxValue;
            // Reset on each call so that a time found by an earlier call is not carried over.
            minDateTime = stopDateTime;
            for (int iRow = 0; iRow < littleMasterDataTable.getRowCount(); iRow++)
            {
                DateTime date = (DateTime)littleMasterDataTable.getValueAt(0, iRow, DATE_AND_TIME_FIELD);
                DateTime dtStartDateTime = new DateTime(littleMasterDataTable.getStartDate() * TimeSpan.TicksPerMillisecond + 621356166000000000);

                TimeSpan tsDiff = date.Subtract(dtStartDateTime);
                int iDayCount = tsDiff.Days + 1;
                // Rows past day 40, counted as in getValueAt, are left out of the minimum. If
                // every row is left out, double.MaxValue is returned.
                if (iDayCount > 40) continue;
                double dDataValue = (double)littleMasterDataTable.getValueAt(iDeviceNo, iRow, iColumn);
                // The comparison is strict, so on ties the earliest row's time is kept.
                if (dDataValue < dMin)
                {
                    dMin = dDataValue;
                    minDateTime = date.Ticks;
                }
            }

            return dMin;
        }
        /// <summary>
        /// get and format maximum value
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="iColumn"></param>
        /// <returns>maximum value</returns>
        public double getMaximum(int iDeviceNo, int iColumn)
        {
            if (littleMasterDataTable.getRowCount() == 0)
            {
                return 0;
            }
            double dMax = double.MinValue;
            // Same reset as in getMinimum, for maxDateTime.
            maxDateTime = stopDateTime;
            for (int iRow = 0; iRow < littleMasterDataTable.getRowCount(); iRow++)
            {
                DateTime date = (DateTime)littleMasterDataTable.getValueAt(0, iRow, DATE_AND_TIME_FIELD);
                DateTime dtStartDateTime = new DateTime(littleMasterDataTable.getStartDate() * TimeSpan.TicksPerMillisecond + 621356166000000000);

                TimeSpan tsDiff = date.Subtract(dtStartDateTime);
                int iDayCount = tsDiff.Days + 1;
                // Same 40-day limit as getMinimum; if every row is left out, double.MinValue is
                // returned.
                if (iDayCount > 40) continue;
                double dDataValue = (double)littleMasterDataTable.getValueAt(iDeviceNo, iRow, iColumn);
                // The comparison is strict, so the earliest of equal maxima keeps its time.
                if (dDataValue > dMax)
                {
                    dMax = dDataValue;
                    maxDateTime = date.Ticks;
                }
            }

            return dMax;
        }

        /// <summary>
        /// get and format average value
        /// </summary>
        /// <param name="iDeviceNo"></param>
        /// <param name="iColumn"></param>
        /// <returns>average value</returns>
        public double getAverage(int iDeviceNo, int iColumn)
        {
            int iTotalCounter = 0;
            if (littleMasterDataTable.getRowCount() == 0)
            {
                return 0;
            }
            double dSum = 0;
            // Unlike the minimum, maximum and MKT, the average uses every row, with no 40-day
            // limit and no date filter.
            for (int iRow = 0; iRow < littleMasterDataTable.getRowCount(); iRow++)
            {
                DateTime date = (DateTime)littleMasterDataTable.getValueAt(0, iRow, DATE_AND_TIME_FIELD);

                double dDataValue = (double)littleMasterDataTable.getValueAt(iDeviceNo, iRow, iColumn);
                dSum += dDataValue;
                iTotalCounter++;
            }
            dSum /= iTotalCounter;


            // Rounded to two decimals by formatting and parsing again.
            return double.Parse(String.Format("{0:0.00}", dSum));
        }
        /// <summary>
        /// to set the activation energy
        /// </summary>
        /// <param name="dActivationEnergy"></param>
        public void setActivationEnergy(double dActivationEnergy)
        {
            // Must be set before the MKT row is computed, because getCalculatetedMKT reads it on
            // each call.
            this.activationEnergy = dActivationEnergy;
        }
    }
}
