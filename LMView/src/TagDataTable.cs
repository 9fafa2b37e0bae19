/*
 * Builds a grid-ready DataTable of tagged readings from the devices returned by
 * getEnableLMDevices. The constructor pools each device's TaggedData into one list and picks the
 * date-time format. Callers then call initColumnList, add column constants in display order with
 * setColumnList, set both filter bounds and call loadDataTable. loadDataTable walks the pooled
 * list and keeps entries inside the filter window and within 40 days of the batch start. It fills
 * one row per kept entry and reads every cell through getValueAt, which turns a row index and
 * column constant into a raw, converted or derived value such as Fahrenheit, Kelvin or dew point.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using com.dalrodor.util;
using System.Data;

namespace LMView
{
    public class TagDataTable : DataTable
    {
        /// <summary>
        /// Column constants in display order; loadDataTable treats its first two positions as fixed
        /// and fills per-device columns from position 2 onward. Stays null until initColumnList
        /// runs.
        /// </summary>
        List<int> columnList;
        /// <summary>
        /// Column constants used as switch keys in setColumnList, getColumnName and getValueAt;
        /// getColumnName maps each to the header text that also serves as the DataTable column
        /// name.
        /// </summary>
        const int TAG_NAME = 0;
        const int DATE_AND_TIME_FIELD = 1;
        const int TEMPERATURE_DEGC_FIELD = 2;
        const int HUMIDITY_FIELD = 3;
        const int TEMPERATURE_DEGF_FIELD = 4;
        const int TEMPERATURE_DEGK_FIELD = 5;
        const int DEW_POINT_DEGC_FIELD = 6;
        const int DEW_POINT_DEGF_FIELD = 7;
        const int REMARKS = 8;
        const int HIDDEN_DATETIME_FIELD = 9;
        LittleMasterFileData littleMasterFileData;
        /// <summary>
        /// Devices in the order the file returns them; used for the date format, the batch start
        /// time and the per-device columns.
        /// </summary>
        List<LMDevice> lstLMDevice;
        /// <summary>
        /// All devices' tagged entries concatenated in device order; the row index passed to
        /// getValueAt indexes this list.
        /// </summary>
        List<BatchData> lstTaggedData;
        double[] temp = null;
        DateTime[] date = null;
        double[] hum = null;
        /// <summary>
        /// Scratch terms of the dew point formula, overwritten on every dew point request in
        /// getValueAt.
        /// </summary>
        double numerator;
        double denominator;
        double midNumerator1;
        double midNumerator2;
        double midDenominator1;

        double middleValue1;
        double middleValue2;

        /**
         * Date and time format used for the hidden date time field.
         */
        public string DateTimeFormat { get; private set; } = "dd-MM-yy HH:mm";
        public TagDataTable(LittleMasterFileData lmFileData)
        {
            this.littleMasterFileData = lmFileData;
            this.lstLMDevice = littleMasterFileData.getEnableLMDevices();
            // Only the first device's BatchConfiguration is consulted; an empty list or a missing
            // configuration falls back to the default format.
            if (lstLMDevice?.Count > 0 && lstLMDevice[0].BatchConfiguration != null)
            {
                DateTimeFormat = lstLMDevice[0].BatchConfiguration.GetDateTimeFormat();
            }
            else
            {
                DateTimeFormat = "dd-MM-yy HH:mm";
            }
            lstTaggedData = new List<BatchData>();
            // Entries are appended device by device, so all of the first device's entries come
            // before the second device's.
            foreach (LMDevice lmDevice in lstLMDevice)
            {
                lstTaggedData.AddRange(lmDevice.TaggedData);
            }

            // ArrangeTaggedData returns the list as given, so the concatenated order is kept.
            lstTaggedData = ArrangeTaggedData(lstTaggedData);

        }

        /**
         * Returns the tagged data in the order it was collected from the devices.
         */
        private List<BatchData> ArrangeTaggedData(List<BatchData> lstTaggedData)
        {
            return lstTaggedData;
        }

        /**
        * Initialize the List of Columns.		
        */
        public void initColumnList()
        {
            // Must run before setColumnList, getColmunList or loadDataTable; calling it again
            // discards the previously chosen columns.
            columnList = new List<int>();
        }

        /**
         * Add the column index to List to maintain the order of fields Display.
         */
        public void setColumnList(int column)
        {
            // Appends only the indices 0 to 9 and ignores any other value without error; a
            // repeated index is appended again, giving a duplicate position.
            switch (column)
            {
                case TAG_NAME:
                    columnList.Add(column);
                    break;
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
                case REMARKS:
                    columnList.Add(column);
                    break;

                case HIDDEN_DATETIME_FIELD:
                    columnList.Add(column);
                    break;

            }
            
        }

        /**
      * Get the Column Name for Display.		
      */
        public string getColumnName(int column)
        {
            // The returned text doubles as the DataTable column name in loadDataTable, where
            // device columns prefix it with a serial number and a newline. Unknown indices give an
            // empty string.
            switch (column)
            {
                case TAG_NAME:
                    return "Tag Name";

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
                case REMARKS:
                    return "Remarks";

                case HIDDEN_DATETIME_FIELD:
                    return "Datetime";
            }
            return "";
        }

        /**
         * Get the Column Number based on the column Name. 
         */
        public int getColumnNumber(string column)
        {
            // Inverse of getColumnName for the first nine headers; any other text, including the
            // hidden column's "Datetime", falls to the default and yields DATE_AND_TIME_FIELD.
            switch (column)
            {
                case "Tag Name":
                    return TAG_NAME;

                case "Day And Time(HH:mm:ss)":
                    return DATE_AND_TIME_FIELD;

                case "Temperature (C)":
                    return TEMPERATURE_DEGC_FIELD;

                case "Humidity (%RH)":
                    return HUMIDITY_FIELD;

                case "Temperature (F)":
                    return TEMPERATURE_DEGF_FIELD;

                case "Temperature (K)":
                    return TEMPERATURE_DEGK_FIELD;

                case "Dew Point (C)":
                    return DEW_POINT_DEGC_FIELD;

                case "Dew Point (F)":
                    return DEW_POINT_DEGF_FIELD;
                case "Remarks":
                    return REMARKS;
                default:
                    return DATE_AND_TIME_FIELD;
            }

        }

        /**
        * Get the Value for the corresponding Row and Column.
        * Converted temperatures and dew points are formatted before they are returned.
        */
        public object getValueAt(int row, int col)
        {
            // Row indexes lstTaggedData; an out-of-range row or a failed cast throws, is caught
            // below and gives null, as does a column constant with no case.
            object retVal = null;
            double formated_value = 0;
            try
            {
                switch (col)
                {
                    case TAG_NAME:
                        return GeneralUtility.GetEnumDescription(lstTaggedData[row].GetDataType());

                    case DATE_AND_TIME_FIELD:
                        return lstTaggedData[row].DataTime;

                    case TEMPERATURE_DEGC_FIELD:
                        // Returns a double when TagValue parses, otherwise the raw string; the
                        // Fahrenheit and Kelvin branches test for this double to decide whether to
                        // convert.
                        if (double.TryParse(lstTaggedData[row].TagValue, out double temp)) return temp;
                        else return lstTaggedData[row].TagValue;

                    case HUMIDITY_FIELD:
                        return lstTaggedData[row].HumValue;

                    case REMARKS:
                        return lstTaggedData[row].Remark;

                    case TEMPERATURE_DEGF_FIELD:
                        retVal = getValueAt(row, TEMPERATURE_DEGC_FIELD);
                        if (!(retVal is Double))
                            return retVal;

                        // Example: 25 C gives 25 * 1.8 + 32 = 77.
                        formated_value = (Double)retVal * 1.8 + 32;
                        // Rounds to two decimals; Math.Round defaults to round-half-to-even, so
                        // 77.125 becomes 7712.5 hundredths, rounds to 7712 and gives 77.12.
                        formated_value = (Math.Round(formated_value * 100.0)) / 100.0;
                        return Constants.GetFormatedValue(formated_value);

                    case TEMPERATURE_DEGK_FIELD:
                        retVal = getValueAt(row, TEMPERATURE_DEGC_FIELD);
                        if (!(retVal is Double))
                            return retVal;

                        // Worked example: 25 C gives 25 + 273.15 = 298.15.
                        formated_value = (Double)retVal + 273.15;
                        formated_value = (Math.Round(formated_value * 100.0)) / 100.0;
                        return Constants.GetFormatedValue(formated_value);

                    case DEW_POINT_DEGC_FIELD:
                        retVal = null;
                        double K = 273.15;
                        double B = 5420;
                        double dewPoint;
                        double dewPoint1;
                        double T, RH1, RH;

                        // Computes 1 / (1/(T + 273.15) - ln(RH/100)/5420) - 273.15. Example: T =
                        // 25 and RH = 50 give 1/298.15 = 0.003354 and ln 0.5 / 5420 = -0.000128,
                        // so the denominator is 0.003482; 1/0.003482 = 287.20, minus 273.15 =
                        // 14.05.
                        numerator = 1;
                        midNumerator1 = 1;
                        // The casts to Double throw when temperature or humidity is not a boxed
                        // double; the catch then makes the whole call return null.
                        T = (Double)getValueAt(row, TEMPERATURE_DEGC_FIELD);
                        midDenominator1 = T + K;
                        middleValue1 = midNumerator1 / midDenominator1;
                        RH1 = (Double)getValueAt(row, HUMIDITY_FIELD);
                        RH = RH1 / 100.0;
                        // An RH of 0% makes Math.Log return negative infinity, which drives the
                        // denominator to infinity and the result to -273.15.
                        midNumerator2 = System.Math.Log(RH);
                        middleValue2 = midNumerator2 / B;
                        denominator = middleValue1 - middleValue2;
                        dewPoint1 = numerator / denominator;

                        dewPoint = dewPoint1 - K;
                        dewPoint = (Math.Round(dewPoint * 100.0)) / 100.0;
                        return Constants.GetFormatedValue(dewPoint);

                    case DEW_POINT_DEGF_FIELD:
                        double K1 = 273.15;
                        double B1 = 5420;
                        double dewPoint2, dewPoint3;
                        double T1, RH2, RH3;

                        numerator = 1;
                        midNumerator1 = 1;
                        // As in the Celsius branch, converted to Fahrenheit at the end.
                        T1 = (Double)getValueAt(row, TEMPERATURE_DEGC_FIELD);
                        midDenominator1 = T1 + K1;
                        middleValue1 = midNumerator1 / midDenominator1;
                        RH2 = (Double)getValueAt(row, HUMIDITY_FIELD);
                        RH3 = RH2 / 100.0;
                        midNumerator2 = System.Math.Log(RH3);
                        middleValue2 = midNumerator2 / B1;
                        denominator = middleValue1 - middleValue2;
                        dewPoint3 = numerator / denominator;

                        // The Celsius dew point (absolute value minus 273.15) is passed to
                        // Constants.GetUnitConvertedTempValue with 'F' before rounding.
                        dewPoint2 = Constants.GetUnitConvertedTempValue('F', dewPoint3 - K1);
                        dewPoint2 = (Math.Round(dewPoint2 * 100.0)) / 100.0;
                        return Constants.GetFormatedValue(dewPoint2);
                    case HIDDEN_DATETIME_FIELD:
                        // Returns the same DataTime as DATE_AND_TIME_FIELD; loadDataTable uses
                        // this case both for filtering and for the formatted Datetime cell.
                        return lstTaggedData[row].DataTime;

                }
            }
            catch (Exception exp)
            {

            }
            return null;
        }

        /**
         * Returns the List of Column Index Prefered for Display.
         */
        public List<int> getColmunList()
        {
            // Returns the live list, so a caller that changes it also changes the order
            // loadDataTable uses.
            return columnList;
        }

        /**
   * Get the Total Column Count.	
   */
        public int getColumnCount()
        {
            // Counts one leading column plus each device's batch channel count; two devices with 2
            // channels each give 5.
            int nNumofChannels = 1;
            foreach (LMDevice lmDevice in lstLMDevice)
            {
                nNumofChannels += lmDevice.getBatchChannelCount();
            }
            return nNumofChannels;
        }

        /**
         * Get the number of tagged data entries.
         **/
        public int getDataLength()
        {
            return lstTaggedData.Count;
        }

        /**
         * Get the Row Count of Data Table.Call this if data table is not Device Wise. 
         */
        public int getRowCount()
        {

            // Counts all pooled entries, before loadDataTable's date filter and 40-day limit
            // remove any.
            return getDataLength();
        }

        /**
         * Get the Filter Minimum DateTime.
         */
        private DateTime filterMinDate;
        /// <summary>
        /// Inclusive lower bound of the window that loadDataTable keeps. Left unset, it is
        /// DateTime.MinValue, so nothing is excluded at the low end.
        /// </summary>
        public DateTime filterMinDateTime
        {
            get { return filterMinDate; }
            set { filterMinDate = value; }
        }

        /**
         * Get the Filter Maximum DateTime. 
         */
        private DateTime filterMaxDate;
        /// <summary>
        /// Inclusive upper bound. Left unset, it is DateTime.MinValue, so it must be set before
        /// loadDataTable or practically no entry passes.
        /// </summary>
        public DateTime filterMaxDateTime
        {
            get { return filterMaxDate; }
            set { filterMaxDate = value; }
        }

        /**
         * Get the DateTime from the Long Value. 
         */
        private DateTime getDateTime(long lDateTime)
        {

            // Multiplies milliseconds by 10,000 ticks each and adds a fixed tick offset, so 1 ms
            // moves the result by 10,000 ticks.
            long ticks = (lDateTime * TimeSpan.TicksPerMillisecond) + 621356166000000000;
            return new DateTime(ticks);
        }

        /**
        * Load the DataTable with Data.	
        */
        public void loadDataTable(LittleMasterDataTable dtLittleMasterDataTable)
        {
            // Clear previous one
            this.Clear();
            // Add the stored data
            DataRow drRow;
            // The count comes from the chosen column order, not from the table's own columns.
            int nNumofCols = columnList.Count;
            // Iterates over pooled entries, not rows; entries that are skipped leave no row, so
            // DataTable row i need not match entry i.
            for (int i = 0; i < getDataLength(); i++)
            {
                // Create new row 
                DateTime dateValue = (DateTime)getValueAt(i, HIDDEN_DATETIME_FIELD);
                // Compares ticks, so both bounds are inclusive and DateTimeKind is ignored.
                if (dateValue.Ticks >= filterMinDateTime.Ticks && dateValue.Ticks <= filterMaxDateTime.Ticks)
                {
                    drRow = this.NewRow();

                    drRow[getColumnName(TAG_NAME)] = (string)getValueAt(i, TAG_NAME);

                    // Fallback start time in milliseconds, used when the first device has no batch
                    // configuration; it passes through getDateTime like a configured value.
                    long longdate = 1640975400000;
                    if (lstLMDevice?.Count > 0 && lstLMDevice[0].BatchConfiguration != null)
                    {
                         longdate = lstLMDevice[0].BatchConfiguration.getStartTime();
                    }

                  
                    DateTime StartDate = getDateTime(longdate);
                    DateTime TagTime=(DateTime)getValueAt(i, DATE_AND_TIME_FIELD);
                    TimeSpan ts = TagTime.Subtract(StartDate);
                    // Day numbers start at 1 and count whole elapsed days: a tag 2 days 5 hours
                    // after the start is Day 3.
                    int startDay = ts.Days + 1;

                    // Entries past Day 40 are dropped, even when they fall inside the filter
                    // window.
                    if (startDay > 40) {
                        continue;
                    }
                    drRow[getColumnName(HIDDEN_DATETIME_FIELD)] = ((DateTime)getValueAt(i, HIDDEN_DATETIME_FIELD)).ToString(DateTimeFormat);
                    // Copy corresponding column values 
                    for (int j = 0; j < lstLMDevice.Count; j++)
                    {
                        LMDevice lmDevice = lstLMDevice[j];
                        if (lmDevice.TaggedData.Count > 0)
                        {
                            // Starts at position 2, so the first two chosen columns are never
                            // written per device; tag name and day are filled separately.
                            for (int c = 2; c < nNumofCols; c++)
                            {
                                 // A device matches a row when its first tagged entry's
                                 // DeviceNumber equals the row's; every non-matching device gets
                                 // "-" in its columns.
                                 if (lmDevice.TaggedData[0].DeviceNumber == lstTaggedData[i].DeviceNumber)
                                {
                                    // Column names combine the serial number, a newline and the
                                    // header; such columns must already exist on the table or the
                                    // DataRow indexer throws.
                                    drRow[lmDevice.SerialNumber + "\n" + getColumnName(columnList[c])] = getValueAt(i, columnList[c]);
                                }
                                else
                                {
                                    drRow[lmDevice.SerialNumber + "\n" + getColumnName(columnList[c])] = "-";
                                }
                            }
                        }
                    }

                    // Example cell: "Day 3 - 14:05:30".
                    drRow[getColumnName(DATE_AND_TIME_FIELD)] = "Day " + startDay.ToString() + " - " + TagTime.ToString("HH:mm:ss");
                    drRow[getColumnName(REMARKS)] = (string)getValueAt(i, REMARKS);
                    // Add the row to the Data Table 
                    this.Rows.Add(drRow);
                 
                }
            }
        }

    }
}
