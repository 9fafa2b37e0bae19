/*
 * Builds a DataTable with one row per alarm threshold, laying each enabled device's selected
 * fields side by side. The constructor fetches the enabled devices once. A caller must then call
 * initColumnList, add the wanted field codes with setColumnList, and call loadDataTable.
 * loadDataTable asks getValueAt for each row, device and chosen field, and writes the result into
 * a column named from the serial number and getColumnName. The Fahrenheit, Kelvin and dew-point
 * values are derived from the Celsius threshold and the humidity through nested getValueAt calls.
 */
using System;
using System.Collections.Generic;
using System.Data;

namespace LMView
{
    public class AlarmDataTable : DataTable 
    {
         // Filter column list
        private List<int> columnList;

        /// <summary>
        /// Field codes 0 to 6; Analysis declares the same codes with the same values.
        /// </summary>
        private const int DATE_AND_TIME_FIELD = 0;
        private const int TEMPERATURE_DEGC_FIELD = 1;
        private const int HUMIDITY_FIELD = 2;
        private const int TEMPERATURE_DEGF_FIELD = 3;
        private const int TEMPERATURE_DEGK_FIELD = 4;
        private const int DEW_POINT_DEGC_FIELD = 5;
        private const int DEW_POINT_DEGF_FIELD = 6;
         
        /// <summary>
        /// The device list is read only in the constructor, so devices enabled later appear only in
        /// a newly built table.
        /// </summary>
        private LittleMasterFileData littleMasterFileData;
        private List<LMDevice> lstLMDevice;

        /// <summary>
        /// Working values for the dew-point branches of getValueAt. Each branch sets every one of
        /// them before reading it, so nothing carries over between calls.
        /// </summary>
        double numerator;
        double denominator;

        double midNumerator1;
        double midNumerator2;
        double midDenominator1;

        double middleValue1;
        double middleValue2;

        double dewPoint, dewPoint1;
        double T;
        double RH1;
        double RH;

        /// <summary>
        /// K converts Celsius to Kelvin here. The same 273.15 is used again in the Kelvin column.
        /// </summary>
        double K = 273.15; // this value is in Kelvin 
        /// <summary>
        /// B divides ln(RH) in the dew-point formula; the division is done in double because the
        /// numerator is a double.
        /// </summary>
        int B = 5420; // this value is in Kelvin 



        public AlarmDataTable(LittleMasterFileData lmFileData)
        {
            littleMasterFileData = lmFileData;
            lstLMDevice = littleMasterFileData.getEnableLMDevices();
        }

        /// <summary>
        /// One row per alarm threshold: getValueAt maps rows 0, 1 and 2 to alarm temperatures 1, 2
        /// and 3. With no device list there are no rows.
        /// </summary>
        public int getRowCount() {
		if (lstLMDevice == null)
			return 0;
		return 3;
	}

        public string getChannelTags(int modelIndex)
        {
           return "Ch  + batch.getBatchConfig().getChannelConfigs()[modelIndex].getChannelNumber()";
	}
       
	/// <summary>
	/// One column for time plus every batch channel of every enabled device; two devices with 2
	/// channels each give 5.
	/// </summary>
	public int getColumnCount() {
		int columnCount = 1; // For time row
                foreach(LMDevice lmDevice in lstLMDevice)
                {
                    columnCount += lmDevice.getBatchChannelCount();
                }
		return columnCount;
	}

        /// <summary>
        /// Must run before setColumnList and loadDataTable, which both use the list. Calling it
        /// again drops any earlier selection.
        /// </summary>
        public void initColumnList()
        {
            columnList = new List<int>();
        }

        /// <summary>
        /// Only codes 0 to 6 are kept and any other code is ignored. A code passed twice is added
        /// twice, and loadDataTable then writes that column twice.
        /// </summary>
        public void setColumnList(int column)
        {
            switch (column)
            {
                case DATE_AND_TIME_FIELD: columnList.Add(column);
                    break;
                case TEMPERATURE_DEGC_FIELD: columnList.Add(column);
                    break;
                case HUMIDITY_FIELD: columnList.Add(column);
                    break;
                case TEMPERATURE_DEGF_FIELD: columnList.Add(column);
                    break;
                case TEMPERATURE_DEGK_FIELD: columnList.Add(column);
        	        break;
                case DEW_POINT_DEGC_FIELD: columnList.Add(column);
                    break;
                case DEW_POINT_DEGF_FIELD: columnList.Add(column);
                    break;
            }
        }

        /// <summary>
        /// These titles, prefixed by a device serial number and a newline, are the column names
        /// loadDataTable writes to. An unknown code gives an empty title.
        /// </summary>
        public String getColumnName(int column)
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
                default: return "";
            }
        }


        /// <summary>
        /// Reports double for every column index.
        /// </summary>
        public Type getColumnClass(int col)
        {
            return typeof(double);
        }

        /// <summary>
        /// The derived fields call this method again for the Celsius value and the humidity of the
        /// same row. Any exception inside, such as an index out of range, makes the method return
        /// null.
        /// </summary>
        public Object getValueAt(int iDeviceNo, int row, int col)
        {
            double tempC = 0;
            try
            {
                switch (col)
                 {
                    case DATE_AND_TIME_FIELD:
                        return lstLMDevice[iDeviceNo].BatchData1[row].DataTime;
                    case TEMPERATURE_DEGC_FIELD:
                        // Each threshold is formatted to two decimals and parsed back, which
                        // rounds it: 4.567 becomes 4.57.
                        if (row == 0)
                            return double.Parse(String.Format("{0:0.00}", lstLMDevice[iDeviceNo].BatchConfiguration.getAlarmTemp1()));
                        else if (row == 1)
                            return double.Parse(String.Format("{0:0.00}", lstLMDevice[iDeviceNo].BatchConfiguration.getAlarmTemp2()));
                        else
                            return double.Parse(String.Format("{0:0.00}", lstLMDevice[iDeviceNo].BatchConfiguration.getAlarmTemp3()));
                    case HUMIDITY_FIELD:
                        // Humidity is the device's second channel, as in LittleMasterDataTable.
                        return double.Parse(String.Format("{0:0.00}", lstLMDevice[iDeviceNo].BatchData[1][row]));
                    case TEMPERATURE_DEGF_FIELD:
                         // The result is rounded to one decimal: 25.0 C gives 77.0 F, and 4.57 C
                         // gives 40.226, stored as 40.2.
                         tempC = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD);
                             tempC = tempC * 1.8 + 32;
                             tempC = (Math.Round(tempC * 10)) / 10;
                             return double.Parse(String.Format("{0:0.00}", tempC));
                    case TEMPERATURE_DEGK_FIELD:
                             tempC = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD);
                             // Converts to Kelvin: 25.00 C gives 298.15, which rounds to 298.2.
                             tempC = tempC + 273.15;
                             tempC = (Math.Round(tempC * 10)) / 10;
                             return double.Parse(String.Format("{0:0.00}", tempC));

                    case DEW_POINT_DEGC_FIELD:
                        // Dew point = 1 / (1/(T+K) - ln(RH)/B) - K, with RH as a fraction. For 25
                        // C and 50 %RH: 1/298.15 + 0.6931/5420 = 0.003482, which inverts to about
                        // 287.2 K, or about 14 C.
                        numerator = 1;

                        midNumerator1 = 1;

                        // T is this row's alarm threshold, while RH1 is the humidity sample at the
                        // same row index.
                        T = (double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD);

                        midDenominator1 = T + K;

                        middleValue1 = midNumerator1 / midDenominator1;

                        RH1 = (double)getValueAt(iDeviceNo, row, HUMIDITY_FIELD);

                        RH = RH1 / 100;

                        // A humidity of 0 gives a log of negative infinity, which drives the
                        // result to -273.15 before rounding.
                        midNumerator2 = Math.Log(RH); //returns log value of the radix e (2.7182818…) of a specified number.

                        middleValue2 = midNumerator2 / B;

                        denominator = middleValue1 - middleValue2;

                        dewPoint1 = numerator / denominator;

                        dewPoint = dewPoint1 - K;

                        // Rounds to one decimal; Math.Round rounds halves to even by default.
                        dewPoint = (Math.Round(dewPoint * 10)) / 10;

                        return double.Parse(String.Format("{0:0.00}", dewPoint));

                    case DEW_POINT_DEGF_FIELD:
                        // The formula takes Celsius; its result is then converted to Fahrenheit.
                        numerator = 1;

                        midNumerator1 = 1;

                        T = ((double)getValueAt(iDeviceNo, row, TEMPERATURE_DEGC_FIELD));

                        midDenominator1 = T + K;

                        middleValue1 = midNumerator1 / midDenominator1;

                        RH1 = (double)getValueAt(iDeviceNo, row, HUMIDITY_FIELD);

                        RH = RH1 / 100;

                        midNumerator2 = Math.Log(RH); //returns log value of the radix e (2.7182818…) of a specified number.

                        middleValue2 = midNumerator2 / B;

                        denominator = middleValue1 - middleValue2;

                        dewPoint1 = numerator / denominator;

                        // The Kelvin result is brought back to Celsius before
                        // Constants.GetUnitConvertedTempValue is asked for the 'F' value.
                        dewPoint = Constants.GetUnitConvertedTempValue('F', dewPoint1 - K);

                        dewPoint = (Math.Round(dewPoint * 10)) / 10;

                        return double.Parse(String.Format("{0:0.00}", dewPoint));
                  }
			}
			catch (Exception ex) { }
            return null;
        }

        /// <summary>
        /// Clears existing rows first, then builds one DataRow per threshold. Any exception, such
        /// as a missing column name or a null value from getValueAt, stops loading and is logged
        /// and shown in an error box. Rows added before the failure stay in the table.
        /// </summary>
        public void loadDataTable()
        {
            Clear();
            try
            {
                DataRow row;
                for (int iRow = 0; iRow < getRowCount(); iRow++) {
                    row = NewRow();
                    for(int k=0; k<lstLMDevice.Count; k++)
                    {
                        LMDevice lmDevice = lstLMDevice[k];
                        for (int j = 0; j < columnList.Count; j++)
                        {
                            // Column names join the device serial number and the column title with
                            // a newline. Columns with those names must already exist in the table.
                            // The date and time is written as it is; every other field is a number.
                            Object value = this.getValueAt(k, iRow, columnList[j]);
                            // Numbers pass through {0:F}, which gives two decimals in the current
                            // culture, and are parsed back. A null number makes double.Parse
                            // throw, while a null date is stored as DBNull.
                            row[lmDevice.SerialNumber + "\n" + getColumnName(columnList[j])] 
                                 = columnList[j] == DATE_AND_TIME_FIELD ? (value ?? DBNull.Value) : (double.Parse(String.Format("{0:F}", value)));
           		        }
			        }
                    // The row is added only after every device's fields are set, so a failure
                    // partway through leaves that row out.
                    Rows.Add(row);
                }
            }
            catch (Exception ex) 
            {
                Logger.Log("AlarmDataTable @ loadDataTable Exception : " + ex.ToString());
                MyMessageBox.ShowBox("The alarm table cannot be loaded.\n" + ex.Message, "Alarm Table", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);
            }
        }
    }
}
