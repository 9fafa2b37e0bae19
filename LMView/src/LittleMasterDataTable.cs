/*
 * Builds a DataTable of logger readings for every enabled device from a LittleMasterFileData
 * source, and derives Fahrenheit, Kelvin and dew-point values from each device's stored Celsius
 * and humidity series. Callers first pick display columns with initColumnList and setColumnList.
 * The table's DataColumns must already be named to match, because loadDataTable writes cells by
 * name. getValueAt is the single read path for loadDataTable and for the statistics in
 * LittleMasterTableGridView, with row counts bounded by getDataLength.
 */
using System;
using System.Data;
using System.Collections.Generic;
using System.Windows.Forms;

namespace LMView
{
 
    public class LittleMasterDataTable : DataTable
    {
        /// <summary>
        /// Pattern passed to DateTime.ToString for the Datetime column; the constructor replaces it
        /// with the first enabled device's batch format when one exists.
        /// </summary>
        public string DateTimeFormat { get; private set; } = "dd-MM-yyyy HH:mm:ss";
        /// <summary>
        /// The order of setColumnList calls sets the order here; loadDataTable writes no per-device
        /// cell for the entry at index 0.
        /// </summary>
        private List<int> columnList;       // store index values of the total columns to be displayed
        /// <summary>
        /// Column codes shared by setColumnList, getColumnName, getColumnNumber and getValueAt.
        /// </summary>
        private const int DATE_AND_TIME_FIELD = 0;
        private const int TEMPERATURE_DEGC_FIELD = 1;
        private const int HUMIDITY_FIELD = 2;
        private const int TEMPERATURE_DEGF_FIELD=3;
        private const int TEMPERATURE_DEGK_FIELD=4;
        private const int DEW_POINT_DEGC_FIELD = 5;
        private const int DEW_POINT_DEGF_FIELD = 6;
        private const int HIDDEN_DATE_TIME_FIELD = 7;

        private LittleMasterFileData littleMasterFileData;
        /// <summary>
        /// Enabled devices; index 0 supplies the timestamps, start time and date format for the
        /// whole table.
        /// </summary>
        List<LMDevice> lstLMDevice;
        private DateTime[] date = null;
        
        private double[] hum = null;
        /// <summary>
        /// Offset added to Celsius for the Kelvin column and the dew-point formula, e.g. 25 gives
        /// 298.15.
        /// </summary>
        double K=273.15;
        /// <summary>
        /// Divisor of ln(RH/100) in the dew-point formula in getValueAt.
        /// </summary>
        int B=5420;
        double[] temp;
        /// <summary>
        /// Intermediates of the dew-point calculation; as instance fields they are overwritten by
        /// each dew-point call and hold only the last call's values.
        /// </summary>
        double numerator;
        double denominator;  
        double midNumerator1;
        double midNumerator2;
        double midDenominator1;
        double middleValue1;
        double middleValue2;
        double dewPoint;
        double dewPoint1;
        double T;
        double RH1;
        double RH;
        /// <summary>
        /// Inclusive bounds of the time window used by the grid view's minimum, maximum, average
        /// and MKT; both hold default DateTime until set.
        /// </summary>
        private DateTime filterMinDate;
        private DateTime filterMaxDate;


        public LittleMasterDataTable(LittleMasterFileData lmFileData)
        {
            littleMasterFileData = lmFileData;
            lstLMDevice = littleMasterFileData.getEnableLMDevices();
            // Falls back to the default pattern when there are no enabled devices or the first has
            // no batch configuration; only device 0 is consulted.
            DateTimeFormat = (lstLMDevice?.Count>0 && lstLMDevice[0].BatchConfiguration != null) ? lstLMDevice[0].BatchConfiguration.GetDateTimeFormat() : "dd-MM-yyyy HH:mm:ss";
        }

        public void initColumnList()
        {
            // Must run before setColumnList and loadDataTable, which use columnList without a null
            // check; calling it again discards earlier selections.
            columnList = new List<int>();
        }

        public void setColumnList(int column)
        {
            // Only codes 0 to 7 are accepted; any other value is ignored, and a repeated code is
            // added again.
            switch (column)
            {
                case DATE_AND_TIME_FIELD:
                    columnList.Add(column);                     //Day and Time
                    break;
                case TEMPERATURE_DEGC_FIELD:
                    columnList.Add(column);                     //Temperatures
                    break;
                case HUMIDITY_FIELD:
                    columnList.Add(column);                     //Humidity
                    break;
                case TEMPERATURE_DEGF_FIELD:
                    columnList.Add(column);                     //Temperatures
                    break;
                case TEMPERATURE_DEGK_FIELD:
                    columnList.Add(column);                     //Temperatures
                    break;

                case DEW_POINT_DEGC_FIELD:
                    columnList.Add(column);
                    break;

                case DEW_POINT_DEGF_FIELD:
                    columnList.Add(column);
                    break;

                case HIDDEN_DATE_TIME_FIELD:
                    columnList.Add(column);
                    break;
            }
        }

        public string getColumnName(int column)
        {
            // Returns the caption used in DataColumn names; unknown codes give an empty string.
            switch (column)
            {
                case DATE_AND_TIME_FIELD:
                    return "Day And Time(HH:mm:ss)";            //Day and Time
                case TEMPERATURE_DEGC_FIELD:
                    return "Temperature (C)";                   //Temperature1
                case HUMIDITY_FIELD:
                    return "Humidity (%RH)";                    //Humidity
                case TEMPERATURE_DEGF_FIELD:
                    return "Temperature (F)";                   //Temperature1
                case TEMPERATURE_DEGK_FIELD:
                    return "Temperature (K)";                   //Temperature1

                case DEW_POINT_DEGC_FIELD:
                    return "Dew Point (C)";//Dew Point1

                case DEW_POINT_DEGF_FIELD:
                    return "Dew Point (F)";//Dew Point1

                case HIDDEN_DATE_TIME_FIELD:
                    return "Datetime";

                default:
                    return "";
            }
        }

        public int getColumnNumber(string column)
        {
            // Reverses getColumnName for the seven visible columns; "Datetime" and any unknown
            // caption map to 0, the same code as the day-and-time column.
            switch (column)
            {
                case "Day And Time(HH:mm:ss)":
                    return DATE_AND_TIME_FIELD;        //Day And Time(HH:mm:ss)

                case "Temperature (C)":
                    return TEMPERATURE_DEGC_FIELD;     //Temperature1

                case "Humidity (%RH)":
                    return HUMIDITY_FIELD;             //Humidity

                case "Temperature (F)":
                    return TEMPERATURE_DEGF_FIELD;      //Temperature1

                case "Temperature (K)":
                    return TEMPERATURE_DEGK_FIELD;      //Temperature1

                case "Dew Point (C)":
                    return DEW_POINT_DEGC_FIELD;     //Dew Point1

                case "Dew Point (F)":
                    return DEW_POINT_DEGF_FIELD;     //Dew Point2

                default:
                    return 0;
            }
        }

        /// <summary>
        /// Reads the first enabled device (device 0).
        /// </summary>
        public object getValueAt(int row, int col)
        {
            return getValueAt(0, row, col);
        }
        /// <summary>
        /// Returns a boxed DateTime for the two time columns and a value from
        /// Constants.GetFormatedValue for the rest. The derived branches unbox the Celsius and
        /// humidity results as double, so they depend on that value being a double. Any exception,
        /// such as a row past a device's data, is shown in a message box and null is returned.
        /// </summary>
        public object getValueAt(int iDeviceNo, int row, int col)
        {
            double value = 0;
            try
            {
                switch (col)
                {
                    case DATE_AND_TIME_FIELD:
                        return lstLMDevice[iDeviceNo].BatchDateTime[row];
                    // Per device, BatchData[0] holds Celsius and BatchData[1] holds humidity,
                    // indexed by row.
                    case TEMPERATURE_DEGC_FIELD:                      // Temperature1
                            return Constants.GetFormatedValue(lstLMDevice[iDeviceNo].BatchData[0][row]); 

                    case HUMIDITY_FIELD:                      // Humidity
                            return Constants.GetFormatedValue(lstLMDevice[iDeviceNo].BatchData[1][row]); 

                    case TEMPERATURE_DEGF_FIELD:                      // Temperature1
                            // For 25 C: 25 × 1.8 + 32 = 77 F. The Celsius value is read back after
                            // GetFormatedValue, so formatting is applied before conversion.
                            value = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD ) * 1.8 + 32;
                            return Constants.GetFormatedValue(value); 

                    case TEMPERATURE_DEGK_FIELD:                      // Temperature1
                            value = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD ) + K;
                            return Constants.GetFormatedValue(value); 



                    // Dew point = 1 / (1/(T+K) - ln(RH/100)/B) - K. For T=25 and RH=50: 1/298.15 =
                    // 0.0033540, ln 0.5 / 5420 = -0.0001279, 1/0.0034819 = 287.20, and 287.20 -
                    // 273.15 = 14.05.
                    case DEW_POINT_DEGC_FIELD:             //Dew Point1
                        numerator = 1;
                        midNumerator1 = 1;
                        T = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD ) ;
                        midDenominator1 = T+K;
                        middleValue1 = midNumerator1 / midDenominator1;

                        // With humidity 0, Math.Log gives negative infinity, the denominator
                        // becomes positive infinity, dewPoint1 becomes 0 and the result is
                        // -273.15.
                        RH1 = (double)getValueAt(iDeviceNo, row, HUMIDITY_FIELD);
                        RH = RH1 / 100;
                        midNumerator2 = Math.Log(RH);
                        middleValue2 = midNumerator2 / B;
                        denominator = middleValue1 - middleValue2;
                        dewPoint1 = numerator / denominator;
                        dewPoint = dewPoint1 - K;

                        return Constants.GetFormatedValue(dewPoint); 


                    // This branch uses the same steps as the Celsius branch, from the Celsius
                    // temperature, and converts the result to Fahrenheit.
                    case DEW_POINT_DEGF_FIELD:             //Dew Point2
                        numerator = 1;
                        midNumerator1 = 1;
                        T = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD );
                        midDenominator1 = T + K;
                        middleValue1 = midNumerator1 / midDenominator1;

                        RH1 = (double)getValueAt(iDeviceNo, row, HUMIDITY_FIELD);
                        RH = RH1 / 100;
                        midNumerator2 = Math.Log(RH);
                        middleValue2 = midNumerator2 / B;
                        denominator = middleValue1 - middleValue2;
                        dewPoint1 = numerator / denominator;
                        // Conversion happens after subtracting K, so the unit helper receives the
                        // Celsius dew point, e.g. 14.05.
                        dewPoint = Constants.GetUnitConvertedTempValue('F', dewPoint1 - K);

                        return Constants.GetFormatedValue(dewPoint); 



                    case HIDDEN_DATE_TIME_FIELD:
                        return lstLMDevice[iDeviceNo].BatchDateTime[row];
                }
            }
            catch (Exception ex)
            {
                MessageBox.Show(ex.ToString());
            }
            return null;
        }

        public List<int> getColmunList()
        {
            return columnList;
        }

        public int getColumnCount()
        {
            // Starts at 1 for the shared time column, then adds each device's channel count, e.g.
            // two devices with two channels each give 5.
            int nColumnCount = 1;
            foreach (LMDevice lmDevice in lstLMDevice)
            {
                nColumnCount = nColumnCount + lmDevice.getBatchChannelCount();
            }
            return nColumnCount;
        }

        /// <summary>
        /// Rows are limited to the shortest device so that every device has a value at each row
        /// index; with no devices there are no rows. As a side effect, date is set to the
        /// timestamps of that device.
        /// </summary>
        public int getDataLength()
        {
            int minDataLength = lstLMDevice.Count > 0 ? Int32.MaxValue : 0;
            int ntempLength = 0;

            foreach (LMDevice lmDevice in lstLMDevice)
            {
                ntempLength = lmDevice.getBatchDataCount();
                // The strict comparison keeps the first device among equal lengths, so date points
                // at that device's timestamps.
                if (minDataLength > ntempLength)
                {
                    minDataLength = ntempLength;
                    date = lmDevice.BatchDateTime;
                }
            }
            return minDataLength;
        }

        public int getRowCount()
        {
            // Recomputes the minimum over all devices on each call, and so also resets date.
            return getDataLength();
        }

        public char getSupportedSensors()
        {
            return littleMasterFileData.getSupportedSensors();
        }

        public double getAlarmTemp1()
        {
            return littleMasterFileData.getAlarmTemp1();
        }

        public double getAlarmTemp2()
        {
            return littleMasterFileData.getAlarmTemp2();
        }

        public double getAlarmTemp3()
        {
            return littleMasterFileData.getAlarmTemp3();
        }

        /// <summary>
        /// Returns raw long values from the file data, not DateTime; the grid view converts the
        /// stop value with the same tick arithmetic as getDateTime.
        /// </summary>
        public long getStartDate()
        {
            return littleMasterFileData.getStartTime();
        }

        public long getEndDate()
        {
            return littleMasterFileData.getStopTime();
        }

        public DateTime filterMinDateTime
        {
            get
            {
                return filterMinDate;
            }
            set
            {
                filterMinDate = value;
            }
        }

        public DateTime filterMaxDateTime
        {
            get
            {
                return filterMaxDate;
            }
            set
            {
                filterMaxDate = value;
            }
        }

        private DateTime getDateTime(long lDateTime)
        {
            // Scales milliseconds to 100-ns ticks and adds a fixed tick offset; e.g. 1000 lands
            // 10,000,000 ticks, one second, after that offset.
            long tdt = lDateTime * TimeSpan.TicksPerMillisecond + 621356166000000000;
            return new DateTime(tdt);
        }

        public void loadDataTable()
        {
            // Clear removes rows only, so the DataColumns named below must already exist; writing
            // to a missing name throws.
            this.Clear();
            DataRow dataRow;
            int columnCount = columnList.Count;
            // getDataLength is re-evaluated on every pass, so the bound is the shortest device and
            // date is reset each iteration.
            for (int rowIndex = 0; rowIndex < getDataLength(); rowIndex++)
            {
                DateTime dt = (DateTime)this.getValueAt(0,rowIndex, DATE_AND_TIME_FIELD);

                // The start time comes from device 0's batch configuration, which must be non-null
                // here.
                DateTime dtStart = getDateTime(lstLMDevice[0].BatchConfiguration.getStartTime());

                TimeSpan tsStart = dt.Subtract(dtStart);
                dataRow = NewRow();
                // Day numbering is 1-based: 26 hours after start gives Days 1 and the label "Day 2
                // - HH:mm:ss". Rows whose day number exceeds 40 are skipped and never added.
                int daynumber = tsStart.Days + 1 ;
                if (daynumber > 40)
                    continue;
                dataRow["Datetime"] = dt.ToString(DateTimeFormat) ;
                dataRow["Day And Time(HH:mm:ss)"] = "Day " + daynumber.ToString() + " - " + dt.ToString("HH:mm:ss");
                for (int deviceIndex = 0; deviceIndex < lstLMDevice.Count; deviceIndex++)
                {
                    LMDevice lmDevice = lstLMDevice[deviceIndex];
                    // Starts at 1, so columnList[0] gets no per-device cell; the time columns are
                    // written once per row above. Each cell's column name is the serial number, a
                    // newline, then the caption.
                    for (int i = 1; i < columnCount; i++)
                    {
                        dataRow[lmDevice.SerialNumber + "\n" + getColumnName(columnList[i])] = getValueAt(deviceIndex,rowIndex, columnList[i]);
                    }
                }
                this.Rows.Add(dataRow);
            }
        }
    }
}
