/*
 * Parses a logger data file into LMDevice objects, one for each device counted in the header. The
 * constructor loads tag remark texts, reads the device count at offset 16, then for each device
 * reads configuration fields at fixed offsets shifted by where the previous device's data ended.
 * It also reads 40 PDFData entries and the reading stream from offset 2524, which getTempData
 * splits into plain readings and tagged events. validateAndUpdateDevice trims trailing
 * Constants.dSkipLimit readings before the device is stored. The file is closed when the
 * constructor ends, and getters and BatchConfigurationDataTable then serve the parsed values.
 */
using System;
using System.Collections.Generic;
using System.Collections;
using System.Data;
using System.IO;
using System.Configuration;
using com.dalrodor.modbus.util;
using System.Globalization;
using System.Linq;
using System.Windows.Forms;



namespace LMView
{
    public class LittleMasterFileData
    {
        /// <summary>
        /// Static, so the stream is shared across instances; the constructor closes it when it
        /// finishes and clears it.
        /// </summary>
        public static FileStream fs;
        private BinaryReader br;
        /// <summary>
        /// These fields keep the values of the last device parsed; each device's own copy goes into
        /// its BatchConfiguration.
        /// </summary>
        private short headerSize;
        private short byteOrderMark;
        private short unitCode;
        private short deviceCount;
        private string operatorName;
        private string batchName;
        private string appVersion;
        private string productCode;
        private string serialNumber;
        private string versionNumber;
        private string sStartTime;
        private string sStopTime;
        private byte dateTimeFormat;
        /// <summary>
        /// Times are millisecond counts, converted by getDateTime.
        /// </summary>
        private long currentTime;
        private long startTime;
        private long stopTime;
        private long firstEntryTime;
        private long filterStartTime;
        private long filterStopTime;
        private string timezoneInfo;
        private int interval;
        private int alarmDelay1;
        private int alarmDelay2;
        private int alarmDelay3;
        private char supportedSensors;
        private int entryPerRecord;
        private int recordLength;
        private int dataLength;
        private double alarmTemp1;
        private double alarmTemp2;
        private double alarmTemp3;
        private ArrayList arrData;
        /// <summary>
        /// Overwritten by getTempData for each device, so after construction it holds the last
        /// device's timestamps.
        /// </summary>
        private DateTime[] arrDateTime;
        private List<LMDevice> lstLMDevice = new List<LMDevice>();
        private byte[] sByte = new byte[2];
        private byte[] lByte = new byte[8];
        private byte[] dtByte = new byte[6];
        /// <summary>
        /// Replaced by each device's start time before any reading uses it; getTempData advances it
        /// by interval seconds per reading.
        /// </summary>
        private DateTime dtStartDateTimeToDisplay = DateTime.Parse("01/27/2011 00:00:00",
                                                             System.Globalization.CultureInfo.GetCultureInfo("en-US"));
        private string stDateTime = "";
        /// <summary>
        /// Keyed by enum member name; filled by LoadTagRemark and used by GetTaggedData to build
        /// remarks.
        /// </summary>
        private Dictionary<string, string> dicTagRemarks;
        public string __message;

        public bool FileInUse(string path)
        {
            try
            {
                // OpenOrCreate creates the file when it is absent, so a call can leave an empty
                // file behind.
                using (var stream = new FileStream(path, FileMode.OpenOrCreate))
                {
                }
                return false;
            }
            catch (IOException ex)
            {
                __message = ex.Message;
                // Only this message text counts as "in use"; any other IOException is rethrown,
                // and the message is kept in __message either way.
                if (__message.Contains("The process cannot access the file"))
                    return true;
                else
                    throw;
            }
        }

        public LittleMasterFileData(string fileName)
        {
            arrData = new ArrayList();
            arrDateTime = null;
            // Loaded before the file is opened because GetTaggedData needs the remarks while
            // readings are parsed.
            LoadTagRemark();
            try
            {
                fs = File.OpenRead(fileName);
                br = new BinaryReader(fs);
                // The two bytes at 16 hold the device count; bytes 0-15 are the digest written by
                // LittleMasterFile.
                fs.Seek(16, SeekOrigin.Begin);
                deviceCount = readShort();
                // 0 for the first device; after that, the stream position where the previous
                // device's reading loop stopped. Each device's offsets below are added to it.
                long prevPos = 0;
                for (int deviceIndex = 0; deviceIndex < deviceCount; deviceIndex++)
                {
                    LMDevice device = new LMDevice();
                    BatchConfiguration batchConfiguration = new BatchConfiguration();
                    // Every field uses an absolute seek, so the order of the reads does not
                    // matter, as with the alarm delays read before the times.
                    fs.Seek(18 + prevPos, SeekOrigin.Begin);
                    headerSize = readShort();
                    fs.Seek(20 + prevPos, SeekOrigin.Begin);
                    recordLength = readShort();
                    fs.Seek(22 + prevPos, SeekOrigin.Begin);
                    dataLength = readShort();
                    // Integer division; a dataLength of zero throws here and lands in the catch
                    // below.
                    entryPerRecord = recordLength / dataLength;
                    fs.Seek(24 + prevPos, SeekOrigin.Begin);
                    byteOrderMark = readShort();
                    fs.Seek(26 + prevPos, SeekOrigin.Begin);
                    // ReadChars counts characters using BinaryReader's default UTF-8 decoding, so
                    // these lengths equal byte counts only for single-byte text.
                    appVersion = readString(5);
                    fs.Seek(31 + prevPos, SeekOrigin.Begin);
                    // A two-byte big-endian char, compared later against 'T' and 'B' to choose how
                    // readings are parsed.
                    supportedSensors = readChar();
                    device.SupportedSensors = supportedSensors;
                    fs.Seek(34 + prevPos, SeekOrigin.Begin);
                    operatorName = readString(10);
                    batchConfiguration.setOperatorName(operatorName.TrimEnd(' '));
                    fs.Seek(44 + prevPos, SeekOrigin.Begin);
                    batchName = readString(10);
                    batchConfiguration.setBatchName(batchName);
                    fs.Seek(78 + prevPos, SeekOrigin.Begin);
                    interval = readShort();
                    batchConfiguration.setInterval(interval);
                    fs.Seek(278 + prevPos, SeekOrigin.Begin);
                    alarmDelay1 = readShort();
                    batchConfiguration.setAlarmDelay1(alarmDelay1);
                    fs.Seek(286 + prevPos, SeekOrigin.Begin);
                    alarmDelay2 = readShort();
                    batchConfiguration.setAlarmDelay2(alarmDelay2);
                    fs.Seek(294 + prevPos, SeekOrigin.Begin);
                    alarmDelay3 = readShort();
                    batchConfiguration.setAlarmDelay3(alarmDelay3);
                    fs.Seek(54 + prevPos, SeekOrigin.Begin);
                    currentTime = readLong();
                    batchConfiguration.setCurrentTime(currentTime);
                    fs.Seek(62 + prevPos, SeekOrigin.Begin);
                    startTime = readLong();
                    sStartTime = getDateTime(startTime).ToString("dd-MMM-yyyy HH:mm:ss");
                    batchConfiguration.setStartTime(startTime);
                    dtStartDateTimeToDisplay = getDateTime(startTime);
                    fs.Seek(70 + prevPos, SeekOrigin.Begin);
                    stopTime = readLong();
                    sStopTime = getDateTime(stopTime).ToString("dd-MMM-yyyy HH:mm:ss");
                    batchConfiguration.setStopTime(stopTime);
                    fs.Seek(114 + prevPos, SeekOrigin.Begin);
                    alarmTemp1 = readDouble();
                    batchConfiguration.setAlarmTemp1(alarmTemp1);
                    fs.Seek(122 + prevPos, SeekOrigin.Begin);
                    alarmTemp2 = readDouble();
                    batchConfiguration.setAlarmTemp2(alarmTemp2);
                    fs.Seek(130 + prevPos, SeekOrigin.Begin);
                    alarmTemp3 = readDouble();
                    batchConfiguration.setAlarmTemp3(alarmTemp3);
                    fs.Seek(146 + prevPos, SeekOrigin.Begin);
                    unitCode = readShort();
                    // Any unit code other than 0 means Fahrenheit.
                    batchConfiguration.setUnit(unitCode == 0 ? 'C' : 'F');
                    fs.Seek(158 + prevPos, SeekOrigin.Begin);
                    productCode = readString(6);
                    // Only the first five of the six characters are kept on the device; the field
                    // keeps all six.
                    device.ProductCode = productCode.Substring(0, 5);
                    fs.Seek(164 + prevPos, SeekOrigin.Begin);
                    serialNumber = readString(8);
                    device.SerialNumber = serialNumber;
                    fs.Seek(172 + prevPos, SeekOrigin.Begin);
                    versionNumber = readString(6);
                    device.VersionNumber = versionNumber;
                    fs.Seek(178 + prevPos, SeekOrigin.Begin);
                    timezoneInfo = readString(100);
                    // A shared global, so the last device read sets the time zone for everything
                    // that uses it.
                    Constants.offlineTimezoneID = timezoneInfo;
                    fs.Seek(302 + prevPos, SeekOrigin.Begin);
                    List<Class.PDFData> lstPDFData = new List<Class.PDFData>();
                    // z only counts: 1024, 1040 … 1648 gives 40 entries. Each entry is read
                    // sequentially as 2 + 8 + 8 + 13×2 = 44 bytes, so the block spans 302 to 2062.
                    // The seek to 2524 then skips the remaining bytes.
                    for (ushort z = 1024; z <= 1663; z += 16)
                    {
                        Class.PDFData pd = new Class.PDFData();
                        pd.Day = readShort();
                        pd.MinValue = readDouble();
                        pd.MaxValue = readDouble();
                        pd.Alarmduration1Hr = readShort();
                        pd.Alarmduration1Min = readShort();
                        pd.AlarmTrigger1Hr = readShort();
                        pd.AlarmTrigger1Min = readShort();
                        pd.Alarmduration2Hr = readShort();
                        pd.Alarmduration2Min = readShort();
                        pd.AlarmTrigger2Hr = readShort();
                        pd.AlarmTrigger2Min = readShort();
                        pd.Alarmduration3Hr = readShort();
                        pd.Alarmduration3Min = readShort();
                        pd.AlarmTrigger3Hr = readShort();
                        pd.AlarmTrigger3Min = readShort();
                        pd.AlarmStatus = readShort();
                        lstPDFData.Add(pd);
                    }
                    device.PDFData = lstPDFData;
                    fs.Seek(2524 + prevPos, SeekOrigin.Begin);
                    getTempData(device);
                    device.BatchConfiguration = batchConfiguration;
                    device.Enable = true;
                    // Must come after BatchConfiguration is assigned, because trimming moves its
                    // stop time back.
                    validateAndUpdateDevice(device);
                    lstLMDevice.Add(device);
                    // The next device's header is read relative to this position, so it depends on
                    // where the reading loop stopped: after the end markers or at the slot limit.
                    prevPos = fs.Position;
                }
                // Appended after the per-device reading arrays, and only the last device's
                // timestamps.
                arrData.Add(arrDateTime);
            }
            catch (Exception e)
            {
                // Devices parsed before the failure stay in lstLMDevice.
                MessageBox.Show(e.ToString());
                Logger.Log("Error during open and read file.");
            }
            finally
            {
                // Runs on success and failure, and clears the shared static so no closed stream is
                // left behind.
                if (fs != null)
                {
                    fs.Flush();
                    fs.Close();
                    fs.Dispose();
                    fs = null;
                }
            }
        }

        public int getRowCount()
        {
            // Number of interval steps in the filter window, counting both ends: a 600000 ms
            // window at 60 s gives 10 + 1 = 11 rows. An interval of zero throws
            // DivideByZeroException.
            return (int)((filterStopTime - filterStartTime) / (interval * 1000)) + 1;
        }

        public String getOperatorName()
        {
            return operatorName;
        }

        public String getBatchName()
        {
            return batchName;
        }

        public String getProductCode()
        {
            return productCode;
        }

        public String getSerialNumber()
        {
            return serialNumber;
        }

        public String getVersionNumber()
        {
            return versionNumber;
        }

        public long getCurrentTime()
        {
            return currentTime;
        }

        public long getStartTime()
        {
            return startTime;
        }

        public String getsStartTime()
        {
            return sStartTime;
        }

        protected long getFilterStartTime()
        {
            return filterStartTime;
        }

        public long getStopTime()
        {
            return stopTime;
        }

        public String getsStopTime()
        {
            return sStopTime;
        }

        protected long getFilterStopTime()
        {
            return filterStopTime;
        }

        public int getInterval()
        {
            return interval;
        }

        public char getSupportedSensors()
        {
            return supportedSensors;
        }

        protected int getEntryPerRecord()
        {
            return entryPerRecord;
        }

        protected int getRecordLength()
        {
            return recordLength;
        }

        protected int getDataLength()
        {
            return dataLength;
        }

        public int getRowOffset()
        {
            // Ceiling division for non-negative differences: 90000 ms past the first entry at a 60
            // s interval gives (90000 + 59999) / 60000 = 2.
            return (int)((filterStartTime - firstEntryTime + interval * 1000 - 1) / (interval * 1000));
        }

        public char getUnit()
        {
            return unitCode == 0 ? 'C' : 'F';
        }

        public double getAlarmTemp1()
        {
            return alarmTemp1;
        }

        public double getAlarmTemp2()
        {
            return alarmTemp2;
        }

        public double getAlarmTemp3()
        {
            return alarmTemp3;
        }

        public long getFirstEntryTime()
        {
            return firstEntryTime;
        }

        public void setFirstEntryTime(long firstEntryTime)
        {
            this.firstEntryTime = firstEntryTime;
        }

        private byte readByte()
        {
            return br.ReadByte();
        }

        private byte[] readBytes(int count)
        {
            return br.ReadBytes(count);
        }

        private short readShort()
        {
            // Big-endian: the bytes are reversed before BitConverter reads them in machine order.
            sByte = br.ReadBytes(2);
            Array.Reverse(sByte);
            return BitConverter.ToInt16(sByte, 0);
        }

        private String readString(int length)
        {
            char[] sChar = br.ReadChars(length);
            return new string(sChar);
        }

        private char readChar()
        {
            sByte = br.ReadBytes(2);
            Array.Reverse(sByte);
            return BitConverter.ToChar(sByte, 0);
        }

        private long readLong()
        {
            lByte = br.ReadBytes(8);
            Array.Reverse(lByte);
            return BitConverter.ToInt64(lByte, 0);
        }

        private double readDouble()
        {
            lByte = br.ReadBytes(8);
            Array.Reverse(lByte);
            return BitConverter.ToDouble(lByte, 0);
        }

        private DateTime getDateTime(long lDateTime)
        {
            // Milliseconds become ticks (×10,000) and are added to a fixed tick base; 1000 ms adds
            // 10,000,000 ticks, one second.
            long dt = (lDateTime * TimeSpan.TicksPerMillisecond) + 621356166000000000L;
            return new DateTime(dt);
        }

        private ArrayList __getTempData()
        {
            arrData = new ArrayList();
            DateTime[] dtData;
            double[] temperature;
            double[] humidity;
            long i = -1;

            if (supportedSensors == 'T')
            {
                // Treats everything from offset 1024 as 2-byte temperature slots; a 3024-byte file
                // gives 1000 slots.
                dtData = new DateTime[((fs.Length - 1024) / 2)];
                temperature = new double[((fs.Length - 1024) / 2)];
                for (long index = 1024; index < fs.Length; index += 2)
                {
                    i++;
                    // Timestamps come from the slot index, not the file: at a 60 s interval, slot
                    // 2 is startTime + 120000 ms.
                    dtData[i] = getDateTime(startTime + i * interval * 1000);
                    fs.Seek(index, SeekOrigin.Begin);
                    temperature[i] = readShort() / 100.0;
                }
                arrData.Add(dtData);
                arrData.Add(temperature);

            }

            if (supportedSensors == 'B')
            {
                dtData = new DateTime[((fs.Length - 1024) / 4)];
                temperature = new double[((fs.Length - 1024) / 4)];
                humidity = new double[((fs.Length - 1024) / 4)];

                // 'B' slots are 4 bytes: temperature in the first two, humidity in the next two,
                // each divided by 100.
                for (int index = 1024; index < fs.Length; index += 4)
                {
                    i++;
                    dtData[i] = getDateTime(startTime + i * interval * 1000);
                    fs.Seek(index, SeekOrigin.Begin);
                    temperature[i] = readShort() / 100.0;
                    fs.Seek(index + 2, SeekOrigin.Begin);
                    humidity[i] = readShort() / 100.0;
                }
                arrData.Add(dtData);
                arrData.Add(temperature);
                arrData.Add(humidity);
            }

            return arrData;
        }

        public ArrayList getBatchData()
        {
            return arrData;
        }

        public List<LMDevice> getLMDevices()
        {
            return lstLMDevice;
        }

        public void setLMDevices(List<LMDevice> lstLMDevice)
        {
            this.lstLMDevice = lstLMDevice;
        }

        /// <summary>
        /// Builds a new list on each call; the constructor enables every device, so at first it
        /// matches getLMDevices.
        /// </summary>
        public List<LMDevice> getEnableLMDevices()
        {

            List<LMDevice> lstEnabledDevice = new List<LMDevice>();
            foreach (LMDevice device in lstLMDevice)
            {
                if (device.Enable)
                    lstEnabledDevice.Add(device);
            }
            return lstEnabledDevice;
        }

        public DataTable BatchConfigurationDataTable(string strDateFormat)
        {
            DataTable BatchConfigurationDataTable = new DataTable();
            // The first column holds the label and the second the value, despite the column names.
            BatchConfigurationDataTable.Columns.Add("Sr.No");
            BatchConfigurationDataTable.Columns.Add("Sr");

            //Add Batch name
            DataRow dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Batch Name";
            dr1[1] = batchName;
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Operator Name
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Operator Name";
            dr1[1] = operatorName;
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Report generation date-time
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Date and time of report generation";
            // The row shows when the table was built, not a time from the file.
            dr1[1] = DateTime.Now.ToString(strDateFormat);
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Store interval
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Store interval (Seconds)";
            dr1[1] = interval;
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Alarm Temp 1
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Alarm Temp 1 (" + getUnit() + ")";
            // The alarm value goes through the unit conversion and formatting helpers for the
            // file's unit before display.
            dr1[1] = Constants.GetFormatedValue(Convert.ToString(Constants.GetUnitConvertedTempValue(getUnit(), alarmTemp1)));
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Alarm Temp 2
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Alarm Temp 2 (" + getUnit() + ")";
            dr1[1] = Constants.GetFormatedValue(Convert.ToString(Constants.GetUnitConvertedTempValue(getUnit(), alarmTemp2)));
            BatchConfigurationDataTable.Rows.Add(dr1);

            //Add Alarm Temp 3
            dr1 = BatchConfigurationDataTable.NewRow();
            dr1[0] = "Alarm Temp 3 (" + getUnit() + ")";
            dr1[1] = Constants.GetFormatedValue(Convert.ToString(Constants.GetUnitConvertedTempValue(getUnit(), alarmTemp3)));
            BatchConfigurationDataTable.Rows.Add(dr1);

            return BatchConfigurationDataTable;
        }

        private ArrayList getTempData(LMDevice objLMDevice)
        {
            List<double[]> lstData = new List<double[]>();
            List<BatchData> lstBatchData = new List<BatchData>();
            List<BatchData> lstTagData = new List<BatchData>();
            double divideBy = 100;

            byte[] bShort;
            BatchData bData;
            ArrayList al;
            long ctr = 0;
            int iFEMarker = 0;
            ArrayList dateTime = null;

            if (supportedSensors == 'T')
            {
                // Loop limit in 2-byte slots from offset 2524 to the end of the file.
                ctr = getFileLength();

                dateTime = new ArrayList();
                al = new ArrayList();

                GeneralUtility.TraceService("ReadFileData.log", "----- Device " + objLMDevice.SerialNumber + " Data Start ----- " + DateTime.Now.ToString() + " No of data : " + ctr.ToString());
                for (int index = 0; index < ctr; index++)
                {
                    try
                    {
                        bShort = br.ReadBytes(2);
                        
                        // FF FF counts toward the end marker; any other pair resets the count, so
                        // only Constants.FileEndMarkerCount consecutive FF FF pairs stop the loop.
                        if (bShort[0] == 255 && bShort[1] == 255)
                        {
                            iFEMarker++;
                        }
                        else
                        {
                            iFEMarker = 0;

                            // Equal byte pairs A1, A2, B1, B2, C1 or C2 start a tagged event, not
                            // a reading.
                            if ((bShort[0] == 161 && bShort[1] == 161) || (bShort[0] == 162 && bShort[1] == 162) || (bShort[0] == 177 && bShort[1] == 177)
                                || (bShort[0] == 178 && bShort[1] == 178) || (bShort[0] == 193 && bShort[1] == 193) || (bShort[0] == 194 && bShort[1] == 194))
                            {
                                // GetTaggedData reads 8 more bytes, so the event takes 10 bytes. A
                                // null result, returned on parse failure, is simply not stored.
                                bData = GetTaggedData(bShort);
                                if (bData != null)
                                    lstTagData.Add(bData);

                                // Raises the loop limit by one so this iteration is not counted
                                // against the reading slots.
                                ctr++;
                                continue;
                            }

                            // Plain readings are read in machine byte order, unlike readShort. A
                            // value of 2534 is stored as 25.34.
                            short sh = BitConverter.ToInt16(bShort, 0);
                            double data = sh;
                            dateTime.Add(dtStartDateTimeToDisplay);
                            GeneralUtility.TraceService("ReadFileData.log", (index + 1).ToString() + " Normal data : " + dtStartDateTimeToDisplay.ToString() + " , " + data.ToString());
                            dtStartDateTimeToDisplay = dtStartDateTimeToDisplay.AddSeconds(interval);
                            al.Add(data / divideBy);
                        }

                        if (iFEMarker == Constants.FileEndMarkerCount)
                        {
                            break;
                        }

                    }
                    catch (Exception exp)
                    {
                        Logger.Log("LittleMasterFile@ getTempData() Exception : " + exp.ToString());
                        GeneralUtility.TraceService("ReadFileData.log", "Error on data read no : " + (index + 1).ToString());
                    }
                }


                // Only sensor type 'T' fills readings here, as a single array that becomes
                // BatchData[0].
                double[] doubleData = (double[])al.ToArray(typeof(double));
                arrData.Add(doubleData);
                lstData.Add(doubleData);
            }

            arrDateTime = (DateTime[])dateTime.ToArray(typeof(DateTime));

            objLMDevice.BatchData = lstData;
            objLMDevice.BatchDateTime = arrDateTime;
            objLMDevice.TaggedData = lstTagData;
            objLMDevice.BatchData1 = lstBatchData.OrderBy(x => x.DataTime).ToList();
            return arrData;

        }

        private long getFileLength()
        {
            long ctr = 0;

            if (supportedSensors == 'T')
                ctr = (fs.Length - 2524) / 2;
            else
                ctr = (fs.Length - 2524) / 4;

            return ctr;
        }

        /// <summary>
        /// Removes trailing readings equal to dSkipLimit and moves the stop time back by interval x
        /// count; for example, 3 trailing at 60 s gives 180000 ms earlier. Only BatchData[0] sets
        /// the count, and every series and its timestamps are cut by it.
        /// </summary>
        private void validateAndUpdateDevice(LMDevice lmDevice)
        {
            double[] batch1Data = lmDevice.BatchData[0];
            int SkipCount = 0;
            for (var i = batch1Data.Length - 1; i >= 0; i--)
            {
                // Exact equality, so only readings identical to Constants.dSkipLimit are trimmed,
                // and only from the end.
                if (batch1Data[i] == Constants.dSkipLimit)
                    SkipCount++;
                else
                {
                    break;
                }
            }

            if (SkipCount > 0)
            {
                List<double[]> lstNewBatchData = new List<double[]>();
                try
                {
                    foreach (double[] batchData in lmDevice.BatchData)
                    {
                        // Every series is cut by the same count; a series shorter than SkipCount
                        // throws, and the catch rethrows it to the constructor.
                        double[] temp = new double[batchData.Length - SkipCount];
                        Array.Copy(batchData, 0, temp, 0, temp.Length);
                        lstNewBatchData.Add(temp);
                    }
                    lmDevice.BatchData = null;
                    lmDevice.BatchData = lstNewBatchData;
                    DateTime[] newDateTime = new DateTime[lmDevice.BatchDateTime.Length - SkipCount];
                    Array.Copy(lmDevice.BatchDateTime, 0, newDateTime, 0, newDateTime.Length);
                    lmDevice.BatchDateTime = newDateTime;

                    long batchStopTime = lmDevice.BatchConfiguration.getStopTime();
                    batchStopTime -= lmDevice.BatchConfiguration.getInterval() * SkipCount * 1000L;
                    lmDevice.BatchConfiguration.setStopTime(batchStopTime);
                }
                catch
                {
                    throw;
                }
            }
        }

        private BatchData GetTaggedData(byte[] tagByteArray)
        {

            BatchData bData = new BatchData();

            try
            {

                // The marker's two bytes and these eight form the 10-byte event record.
                byte[] metaByteArray = br.ReadBytes(8);

                byte[] fullByteArray = CombineBytesArray(tagByteArray, metaByteArray);

                if (fullByteArray.Length > 10) return null;

                // Byte 0 sets the tag type, bytes 2-6 hold the time, bytes 7-8 hold the value, and
                // bytes 1 and 9 are not read.
                bData.SetTagType(fullByteArray[0]);
                // Five bytes go into the start of the shared six-byte dtByte; its last byte is not
                // written anywhere in this class.
                Buffer.BlockCopy(fullByteArray, 2, dtByte, 0, 5);
                stDateTime = HexEncoding.ToString(dtByte);

                string stemp = "-";

                byte[] tempBytes = new byte[2];
                Buffer.BlockCopy(fullByteArray, 7, tempBytes, 0, 2);

                // Machine byte order, divided by 100 like plain readings.
                Int16 iData = BitConverter.ToInt16(tempBytes, 0);
                double dData = iData;
                dData = dData / 100;
                stemp = Constants.GetFormatedValue(dData).ToString();

                bData.TempValue = dData;

                // The remark text can contain a {0} placeholder, which receives the formatted
                // value.
                if (dicTagRemarks.Keys.Contains(bData.GetDataType().ToString()))
                    bData.Remark = string.Format(dicTagRemarks[bData.GetDataType().ToString()], stemp);

                DateTime dt = DateTime.ParseExact(stDateTime, Constants.RTC_FORMAT, null);

                bData.DataTime = dt;
                bData.TagValue = stemp;
                if (supportedSensors == 'T')
                {
                    GeneralUtility.TraceService("ReadFileData.log", "Tag data : " + dt.ToString() + " , " + stemp);
                }
                // The device being parsed is added to lstLMDevice only after parsing, so the count
                // equals its zero-based index.
                bData.DeviceNumber = lstLMDevice.Count;

            }
            catch (Exception ex)
            {
                Logger.Log("LittleMasterFile@ GetTaggedData() Exception : " + ex.ToString());
                GeneralUtility.TraceService("ReadFileData.log", "Error on tag data read.");


                // For 'B' devices two more bytes are consumed before returning null.
                if (supportedSensors == 'B')
                    br.ReadInt16();

                return null;
            }
            return bData;

        }

        public static byte[] CombineBytesArray(byte[] first, byte[] second)
        {
            // Simple concatenation: a 2-byte marker and 8 bytes of data give a 10-byte array.
            byte[] ret = new byte[first.Length + second.Length];
            Buffer.BlockCopy(first, 0, ret, 0, first.Length);
            Buffer.BlockCopy(second, 0, ret, first.Length, second.Length);
            return ret;
        }
        
        private void LoadTagRemark()
        {
            dicTagRemarks = new Dictionary<string, string>();
            try
            {

                foreach (BatchData.enumDataType obj in Enum.GetValues(typeof(BatchData.enumDataType)))
                {
                    // Remark text comes from appSettings under the enum member name.
                    string RegSettingValue = ConfigurationManager.AppSettings[obj.ToString()];
                    // A missing key gets a default text and is written back, so later runs find it
                    // in the settings. Enum values outside the nine listed here keep null.
                    if (RegSettingValue == null)
                    {
                        if (obj == BatchData.enumDataType.ALARM1_SET)
                            RegSettingValue = "ALARM 1 SET";
                        if (obj == BatchData.enumDataType.ALARM1_RESET)
                            RegSettingValue = "ALARM 1 RESET";
                        if (obj == BatchData.enumDataType.ALARM2_SET)
                            RegSettingValue = "ALARM 2 SET";
                        if (obj == BatchData.enumDataType.ALARM2_RESET)
                            RegSettingValue = "ALARM 2 RESET";
                        if (obj == BatchData.enumDataType.ALARM3_SET)
                            RegSettingValue = "ALARM 3 SET";
                        if (obj == BatchData.enumDataType.ALARM3_RESET)
                            RegSettingValue = "ALARM 3 RESET";
                        if (obj == BatchData.enumDataType.DATE_TIME_SET)
                            RegSettingValue = "Date Set";
                        if (obj == BatchData.enumDataType.SENSOR_ERROR)
                            RegSettingValue = "Sensor Open";
                        if (obj == BatchData.enumDataType.PAUSE_DATA)
                            RegSettingValue = "Pause Data";

                        Constants.UpdateAppSettings(obj.ToString(), RegSettingValue);
                    }
                    dicTagRemarks.Add(obj.ToString(), RegSettingValue);
                }
            }
            catch (Exception ex)
            {
                // The dictionary keeps the entries added before the error.
                Logger.Log("LittleMasterFileData@ LoadTagRemark Error : " + ex.ToString());
            }
        }
    }
}
