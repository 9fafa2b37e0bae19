/*
 * Drives one logger device over a Modbus link held in the refObject base. The constructor reads
 * the device identity and checks it, derives battery and temperature limits into the shared
 * Constants, takes current readings, reads the batch setup and logs the error flags. Later calls
 * build on that state: the batch setup methods pack fields into a byte buffer, write it at fixed
 * register addresses, then read it back into the BatchConfiguration; the getters return cached
 * values. downloadDataFromLittleMaster writes a binary file made of a fixed-offset header, forty
 * daily history records and the logged values fetched by file record, and can append to an
 * existing file through a temporary copy.
 */
using System;
using System.Text;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using System.Diagnostics;
using System.Data;
using ReportUtility;
using GraphicsUtility;
using com.dalrodor.modbus.util;
using com.dalrodor.util;

namespace LMView
{
    /// <summary>
    /// Holds one connected device's identity and cached readings; objModbus and
    /// objBatchConfiguration come from the refObject base, and every register read or write here
    /// goes through objModbus.
    /// </summary>
    public class LittleMasterDevice : refObject
    {
        /// <summary>
        /// Decodes the fixed 10-byte batch and operator name fields in readBatchConfiguration.
        /// </summary>
        private System.Text.ASCIIEncoding ascii = new System.Text.ASCIIEncoding();
        System.Text.Encoding unicode = System.Text.Encoding.Unicode;

        /// <summary>
        /// Progress window for downloadDataFromLittleMaster; a new one is created for each download
        /// and closed on both success and failure.
        /// </summary>
        progressBar pb;

        /// <summary>
        /// Set in the constructor to the base's objBatchConfiguration, so readBatchConfiguration
        /// updates that object in place and getBatchConfiguration hands out the same reference.
        /// </summary>
        private BatchConfiguration config;

        private System.IO.Ports.SerialPort port;

       /**
        * Characters used to denote supported sensors:
        * T - Temperature
        * B - Relative Humidity (RH) and Temperature
        */
        private char supportedSensors;

        /** true - internal sensor
         *  false- External Sensor
         */
        private bool isInternalSensor;
        
        // Serial number of the device 
        private string serialNumber;
        
         //Product Code of the device 
        private string productCode;
        
        //Version
        private string version;
        
        //Battery Voltage High value
        private double maxBatteryVoltage;

        //Battery Voltage Medium value
        private double midBatteryVoltage;

        //Battery Voltage Low value
        private double minBatteryVoltage;       

        //Maximum number of Reading count
        private int maxNumberOfEntries;
 
        /// <summary>
        /// When true, a download appends a new batch after the existing contents of the target
        /// file, working on a temporary copy; it must be set through IsMultipleDeviceFile before
        /// downloadDataFromLittleMaster is called.
        /// </summary>
        private bool bIsMultipleDeviceFile = false;

        /** Voltage of battery supply level. If this level reaches a low value, the batch would run only for limited period
          */        
        private double currentBatteryVoltage;  

         //Maximum number of channels 
        private int maxChannels;
       
         //memory size
        private int memorySize;

        //*  true = Device with display; false = no display 
        private bool isDeviseWithDisplay;

        /// <summary>
        /// Device clock, in DateTime ticks, read right after the current-data registers in
        /// getCurrentData.
        /// </summary>
        private long lastReadingTime;
        
        /** array[channel_number][min,max] */
        private double[,] valueRanges;
        
        /// <summary>
        /// Channel names in channel order; the constructor sizes it from numberOfChannels, so it
        /// holds one name for a 'T' device and two for a 'B' device.
        /// </summary>
        private String[] channelTags;

        /// <summary>
        /// 1 for a temperature-only ('T') device and 2 otherwise; the download header stores twice
        /// this value.
        /// </summary>
        private int numberOfChannels;

        /// <summary>
        /// Last values from getCurrentData, each device value divided by 100: [0] temperature in C,
        /// [1] humidity, [2] battery voltage, [3] temperature in F.
        /// </summary>
        private double[] lastValues = new double[4];  
  

        /// <summary>
        /// The constructor clears supportsHumidity for a 'T' device and sets both flags for a 'B'
        /// device; supportsTemperature is not cleared anywhere in this class.
        /// </summary>
        private bool supportsTemperature = true; 

        private bool supportsHumidity = true;

        /// <summary>
        /// Row 0 holds the Celsius [min, max] and row 1 the Fahrenheit [min, max];
        /// setupTemperatureRange rewrites both minimums from the product code.
        /// </summary>
        private double[,] temperatureRange = new double[,] {{-40,50},{-40,122}};  

        private double[] humidityRange = new double[]{0,100};

        /// <summary>
        /// Not assigned anywhere in this class; readBatchConfiguration reads it to shift the batch
        /// times by the gap between the PC clock and the device clock when Constants.LMDISPO is
        /// set.
        /// </summary>
        private bool firstUse = true;

        //
        // Constructor
        // 
        public LittleMasterDevice()
        {            
            // Construction either yields a fully read device or throws. Any failure sets
            // Constants.OFFLINE and rethrows, and a failed identity check throws an Exception with
            // the message "errorDeviceInfo" after showing its own warning box.
            Logger.Log( ">>> LittleMasterDevice" );
            config = objBatchConfiguration;
            // Reset before identification; validProductCode sets it again, and the clock-shifting
            // branch in readBatchConfiguration runs only while it is true.
            Constants.LMDISPO = false;
            try
            {
                try
                {
                    // Fills objModbus.structDeciceId_1 with the identity fields read below; every
                    // later step depends on that struct.
                    objModbus.GetMEIInfo( "60" );

                    // Only the first five characters are kept; Substring throws if the code is
                    // shorter, and that exception lands in the general catch and is reported as a
                    // communication error.
                    productCode = objModbus.structDeciceId_1.ProductCode.Substring( 0, 5 );
                    Logger.Log("ProductCode  ~~~~~~~~~~~~~~~~~~ " + objModbus.structDeciceId_1.ProductCode);

                    // validProductCode also sets the device profile: sensors 'T', external sensor,
                    // display present, USB interface and 57600 entries.
                    if (!validProductCode())
                    {
                        MyMessageBox.ShowBox("Invalid Product code. Device doesnot connect.", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                        Logger.Log("Warning : Unvalid Product code. Device doesnot connect.");
                        // The message text is the marker the catch below uses to rethrow without
                        // showing the communication warning a second time.
                        throw new Exception("errorDeviceInfo");
                    }

                    version = objModbus.structDeciceId_1.Version;
                    Logger.Log("Version      ~~~~~~~~~~~~~~~~~~ " + objModbus.structDeciceId_1.Version);
                    // validVersion parses the version text after its first character: 1.05 passes
                    // and 0.9 fails, and text that does not parse throws FormatException into the
                    // general catch.
                    if (!validVersion())
                    {
                        MyMessageBox.ShowBox("Device version is lower than software version.\nUpdate Software for communication using this device.", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                        Logger.Log("Warning : Device version is lower than software version. Update Software for communication using this device.");
                        throw new Exception("errorDeviceInfo");
                    }

                    serialNumber = objModbus.structDeciceId_1.SerialNumber;
                    Logger.Log("SerialNumber ~~~~~~~~~~~~~~~~~~ " + objModbus.structDeciceId_1.SerialNumber);

                    maxChannels = objModbus.structDeciceId_1.MaxChannel;
                    // Devices reporting more than two channels are rejected; two or fewer go on.
                    if (maxChannels > 2)
                    {
                        MyMessageBox.ShowBox("Incompatible Device. Device doesnot connect.", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                        Logger.Log("Warning : Incompatible Device. Device doesnot connect.");
                        throw new Exception("errorDeviceInfo");
                    }

                    memorySize = objModbus.structDeciceId_1.MemorySize;
                    Logger.Log("MemorySize ~~~~~~~~~~~~~~~~~~ " + objModbus.structDeciceId_1.MemorySize.ToString());
                    // Memory sizes above 65536 are rejected.
                    if (memorySize > 65536)
                    {
                        MyMessageBox.ShowBox("Incompatible Device. Device doesnot connect.", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                        Logger.Log("Warning : Incompatible Device. Device doesnot connect.");
                        throw new Exception("errorDeviceInfo");
                    }

                    // Identity values are in hundredths: a BatteryVoltageHigh of 360 gives 3.60 V.
                    maxBatteryVoltage = objModbus.structDeciceId_1.BatteryVoltageHigh / 100d;
                    midBatteryVoltage = objModbus.structDeciceId_1.BatteryVoltageMedium / 100d;
                    minBatteryVoltage = objModbus.structDeciceId_1.BatteryVoltageLow / 100d;

                    // Also shared through Constants and also in hundredths: a TemperatureLow of
                    // -4000 gives -40.00.
                    Constants.TEMPERATURE_HIGH_RANGE = objModbus.structDeciceId_1.TemperatureHigh / 100d;
                    Constants.TEMPERATURE_LOW_RANGE = objModbus.structDeciceId_1.TemperatureLow / 100d;

                    // Celsius is converted to Fahrenheit as C*1.8+32: -40 stays -40 and 50 becomes
                    // 122.
                    Constants.TEMPERATURE_F_LOW_RANGE = (Constants.TEMPERATURE_LOW_RANGE*1.8)+32;
                    Constants.TEMPERATURE_F_HIGH_RANGE = (Constants.TEMPERATURE_HIGH_RANGE*1.8)+32;

                    // The eighty and ninety percent levels scale the maximum voltage alone, while
                    // the fifty and ten percent levels lie between minimum and maximum. With 3.6 V
                    // and 2.4 V, fifty percent is 2.4+1.2*0.5 = 3.0 V and ten percent is 2.4+0.12
                    // = 2.52 V.
                    Constants.EIGHTY_PERCENT_BATTERY_LEVEL = maxBatteryVoltage*Constants.EIGHTY_PERCENT;                    
                    Constants.NINTY_PERCENT_BATTERY_LEVEL = maxBatteryVoltage*Constants.NINTY_PERCENT;
                    Constants.FIFTY_PERCENT_BATTERY_LEVEL = minBatteryVoltage + ((maxBatteryVoltage-minBatteryVoltage)*50/100);
                    Constants.TEN_PERCENT_BATTERY_LEVEL = minBatteryVoltage + ((maxBatteryVoltage-minBatteryVoltage)*10/100);
                    // batteryLow compares the current voltage against this ten percent level.
                    Constants.LOW_BATTERY_LEVEL = Constants.TEN_PERCENT_BATTERY_LEVEL;

                    // Reads the live values and the device clock, which also sets
                    // currentBatteryVoltage and lastReadingTime; the array it returns is not kept
                    // here.
                    getCurrentData();

                    // The channel count starts at two and is narrowed by the sensor code that
                    // validProductCode set; a code other than 'T' or 'B' keeps both channels.
                    numberOfChannels = 2;
                    if( supportedSensors == 'T' )
                    {
                        supportsHumidity = false;
                        numberOfChannels = 1;
                    }
                    if (supportedSensors == 'B')
                    {
                        supportsTemperature = true;
                        supportsHumidity = true;
                        numberOfChannels = 2;
                    }
                    // Both arrays are sized only after the count is settled, so the tag indexes
                    // below stay in range.
                    channelTags = new String[numberOfChannels];
                    valueRanges = new Double[numberOfChannels, 2];

                    // setter is the next free channel index. Temperature takes index 0 when
                    // supported and humidity takes the next one, so a 'B' device gets
                    // [Temperature, Humidity] and a 'T' device gets [Temperature].
                    int setter = 0;
                    if (supportsTemperature)
                    {
                        channelTags[setter ] = "Temperature";
                        // Copies the minimum before setupTemperatureRange runs, so
                        // valueRanges[0,0] holds the field's starting value of -40; only the
                        // temperature channel's minimum is filled.
                        valueRanges[setter++, 0] = temperatureRange[0,0];
                    }
                    if (supportsHumidity)
                    {
                        channelTags[setter ] = "Humidity";
                    }

                    if (supportsTemperature)
                    {
                        // Needs productCode to be set, because it reads the code's fourth
                        // character.
                        setupTemperatureRange();
                    } 

                    
                    // Cleared before the batch read; any failure from here on sets it back to true
                    // in the catch blocks.
                    Constants.OFFLINE = false;
                    // READ Devise's batch configuration
                    readBatchConfiguration();
                    // Only logs; a failure while reading the flags is logged and does not stop
                    // construction.
                    logErrorFlags();
                }
                catch (IOException ioe)
                {
                    // A communication failure switches to offline mode and rethrows. The warning
                    // box is skipped during the application's first run, which the finally clause
                    // then ends.
                    Logger.Log("Error : constructor LittleMasterDevice \r" + ioe.ToString());
                    Constants.OFFLINE = true;
                    if (!Constants.APPS_FIRST_TIME_RUN)
                        MyMessageBox.ShowBox("Error : C0009\nError Communicating With Device....\nSwitching To Offline Mode", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);                    
                    throw;
                }
                catch (Exception exc)
                {
                    Logger.Log("Error : constructor LittleMasterDevice \r" + exc.ToString());
                    Constants.OFFLINE = true;                  
                    // Identity rejections have already shown their own warning, so they are
                    // rethrown without the communication box.
                    if (exc.Message == "errorDeviceInfo")
                        throw;  
                    if (!Constants.APPS_FIRST_TIME_RUN)
                        MyMessageBox.ShowBox("Error : C0009\nError Communicating With Device....\nSwitching To Offline Mode", "Warning", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);                    
                    throw;
                }
            }
            finally
            {
                // Runs whether construction succeeds or fails, so only the first attempt is
                // silent.
                Constants.APPS_FIRST_TIME_RUN = false;
            }
        }

        /// <summary>
        /// Reads the error-flag registers through getErrorFlags and logs them as four 16-bit
        /// values, in the order temperature, RH, communication and battery. A reply shorter than
        /// eight bytes leaves the missing values at 0, as readShort does, and any exception is only
        /// logged.
        /// </summary>
        public void logErrorFlags()
        {
            try
            {
                byte[] data = getErrorFlags();

                Stream s = new MemoryStream(data);
                s.Seek(0, SeekOrigin.Begin);

                int temperatureFailure = readShort(s);
                int rhFailure = readShort(s);
                int communicationFailure = readShort(s);
                int batteryFailure = readShort(s);

                Logger.Log( "---------- Error Flags ----------" );
                Logger.Log("Temperature Failure : " + temperatureFailure); 
                Logger.Log("RH Failure : " + rhFailure ); 
                Logger.Log("Communication Failure : " + communicationFailure ); 
                Logger.Log("Battery Faliure : " + batteryFailure ); 
                Logger.Log( "---------------------------------" );
            }
            catch (Exception e)
            {
                Logger.Log("Log Error Flags : " + e.Message);
            }
        }

        /// <summary>
        /// Picks the lower limits from the fourth product-code character: 'B' gives -40 C and -40
        /// F, and anything else gives -20 C and -4 F, the same temperature in both scales. The
        /// upper limits stay at 50 C and 122 F.
        /// </summary>
        private void setupTemperatureRange()
        {
            char tempChannel = getProductCode()[3];
 
            temperatureRange[0, 0] = ((tempChannel == 'B')? -40 : -20); 
            temperatureRange[0, 1] = 50;
            temperatureRange[1, 0] = ((tempChannel == 'B')? -40 : -4);
            temperatureRange[1, 1] = 122;
        }
        
        /** Returns the supported sensors
         * 
         * @return
         */
        public char getSupportedSensors()
        {
            return supportedSensors;
        }  

        /** Check whether this instance supports Humidity
          * @return true if Humidity is supported */
        public bool SupportsHumidity()
        {
            return supportsHumidity;
        }
        /** Check whether this instance supports Temperature
          * @return true if Temperature is supported */
        public bool SupportsTemperature()
        {
            return supportsTemperature;
        }

        /// <summary>
        /// Returns -1 once the stream is used up, so a read past the end gives -1 instead of an
        /// exception.
        /// </summary>
        private int readByte(Stream s)
        {
            return s.ReadByte();
        }

        /// <summary>
        /// Reads two bytes and decodes them in the machine byte order through BitConverter. The
        /// buffer starts zeroed, so bytes missing at the end of the stream read as 0 instead of
        /// failing.
        /// </summary>
        private short readShort(Stream s)
        {
            byte[] data = new byte[2];
            s.Read(data, 0, 2);
            return BitConverter.ToInt16(data, 0);
        }

        /// <summary>
        /// Same as readShort for four bytes; used for the remaining-reading count in the batch
        /// block.
        /// </summary>
        private int readInt(Stream s)
        {
            byte[] data = new byte[4];
            s.Read(data, 0, 4);
            return (BitConverter.ToInt32(data, 0));
        }

        private long readLong(Stream s)
        {
            byte[] data = new byte[8];
            s.Read(data, 0, 8);
            return BitConverter.ToInt64(data, 0);
        }

        /** Returns total number of reading capacity of the device
          * @return */
        public int getMaxNumberOfEntries()
        {
            return maxNumberOfEntries;
        }

        /// <summary>
        /// A 'B' device stores two values per reading, so 57600 entries give 28800 readings; other
        /// devices get one reading per entry.
        /// </summary>
        public int getMaxNumberOfReadings()
        {  
            // return max reading depending on sensor.  
            if (supportedSensors == 'B')
            {         
                return maxNumberOfEntries/2;     
            }      
            else      
            {       
                return maxNumberOfEntries;      
            }   
        }

        /** Returns the maximum Battery Voltage of this device 
          * @return */
        public double getMaxBatteryVoltage()
        {
            return maxBatteryVoltage;
        }

        public double getMidBatteryVoltage()
        {
            return midBatteryVoltage;
        }

        public double getMinBatteryVoltage()
        {
            return minBatteryVoltage;
        }

        /// <summary>
        /// Assigned only in getCurrentData, so it holds the battery voltage from the last
        /// current-data read.
        /// </summary>
        public double getCurrentBatteryVoltage()
        {
            return currentBatteryVoltage;
        }

        /// <summary>
        /// Writes all four calibration registers in one block, so the parameter not being edited
        /// must be passed back unchanged in scaleOffsetData. The array uses the raw register order
        /// that getScaleAndOffset returns: [0] temperature offset, [1] temperature scale, [2] RH
        /// offset, [3] RH scale.
        /// </summary>
        public void setScaleAndOffset(int selectedParameter, double dScale, double dOffset,double[] scaleOffsetData)  
        {    
            Logger.Log(">>> Set scale and offset");
            try     
            {      
                byte[] raw = new byte[8];

                MemoryStream ms = new MemoryStream();
                BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.ASCII);

                double dVersion = Double.Parse(version.Substring(1));
                // Offsets go out in hundredths and scales in thousandths: an offset of 0.5 becomes
                // 50 and a scale of 1.002 becomes 1002.
                int tempOffsetPrecision = 100;
                int tempScalePrecision = 1000;
                // Write temperature scale and offset data.    
                if (selectedParameter == 0)     
                {      
                    // Convert.ToInt16 rounds to a whole number and throws OverflowException
                    // outside -32768..32767; a scale of 33 gives 33000 and throws.
                    bw.Write(Convert.ToInt16(dOffset*tempOffsetPrecision));
                    bw.Write(Convert.ToInt16(dScale * tempScalePrecision));
                    // The other parameter's values are already raw register values and are written
                    // as they are.
                    bw.Write(Convert.ToInt16(scaleOffsetData[2]));     
                    bw.Write(Convert.ToInt16(scaleOffsetData[3]));     

                    Logger.Log(" Temperature offset : " + (dOffset * tempOffsetPrecision).ToString() + ", Temperature scale : " + (dScale * tempScalePrecision).ToString());
                    Logger.Log(" Rh offset : " + scaleOffsetData[2].ToString() + ", Rh scale : " + scaleOffsetData[3].ToString());
                }     
                // Write RH scale and offset data.     
                else     
                {      
                    bw.Write(Convert.ToInt16(scaleOffsetData[0]));
                    bw.Write(Convert.ToInt16(scaleOffsetData[1]));
                    bw.Write(Convert.ToInt16(dOffset * tempOffsetPrecision));
                    bw.Write(Convert.ToInt16(dScale * tempScalePrecision));

                    Logger.Log(" Temperature offset : " + scaleOffsetData[0].ToString() + ", Temperature scale : " + scaleOffsetData[1].ToString());
                    Logger.Log(" Rh offset : " + (dOffset * tempOffsetPrecision).ToString() + ", Rh scale : " + (dScale * tempScalePrecision).ToString());
                }     

                
                // Eight bytes: four 16-bit values, little-endian as BinaryWriter writes them.
                raw = ms.ToArray();           
                objModbus.WriteMultipleRegisters( Constants.SCALE_AND_OFFSET_REGISTER_ADDRESS, raw);
            }     
            catch (IOException ioe)     
            {
                // Only IOException is logged here; other exceptions, such as an overflow from the
                // conversions, leave the method without a log entry.
                Logger.Log("Error on setScaleAndOffset() : " + ioe.Message);
                throw;      
            } 
        } 

        /// <summary>
        /// Reads the four calibration registers and returns them as raw numbers, not divided by the
        /// precisions used in setScaleAndOffset, so a temperature offset of 0.5 comes back as 50.
        /// </summary>
        public double[] getScaleAndOffset()  
        {      
            Logger.Log(">>> Get scale and offset");
            UInt16 scaleAndOffsetRegAddress = Constants.SCALE_AND_OFFSET_REGISTER_ADDRESS;      
            UInt16 scaleAndOffsetRegCount = 4;      
            // Two bytes per register: 4 registers give 8 bytes.
            int scaleAndOffsetSize = scaleAndOffsetRegCount * 2;          
            double[] data = new double[4];      
            byte[] raw = new byte[scaleAndOffsetSize];      
            try     
            {       
                raw = objModbus.readMultipleRegisters(scaleAndOffsetRegAddress, scaleAndOffsetRegCount);
                Stream s = new MemoryStream(raw);
             
                data[0] = Convert.ToDouble( readShort(s) );
                data[1] = Convert.ToDouble( readShort(s) );
                data[2] = Convert.ToDouble( readShort(s) );
                data[3] = Convert.ToDouble( readShort(s) );
            }     
            catch (Exception e)     
            {
                Logger.Log("Error on getScaleAndOffset() : " + e.Message);
                throw;      
            }          
            return data; 
        }

        //setup the batch configuration in the device     
        public void setUpBatchConfiguration(string operatorName, string batchName, long currentTime, long startTime, long stopTime, int interval, int readingCount,      
            double alarmHiTemp, double alarmLowTemp, double alarmHiRH, double alarmLowRH, char unit, bool bDisplayPermenantOn) 
        {      
            // Packs the batch fields into one buffer in the device's register layout. It then sets
            // the device clock, writes the buffer at the batch configuration address and reads it
            // back, so the shared config mirrors the device.
            Logger.Log( ">>> Setting batch config :: " );
            Logger.Log    ("    Operator : "         + operatorName );
            Logger.Log    ("    Batch Name : "       + batchName );
            DateTime dt = new DateTime( currentTime );
                Logger.Log("    Current Time : "     + dt.ToString() );              
            DateTime sTime = new DateTime( startTime );
                Logger.Log("    Start Time : "       + sTime.ToString() );
            DateTime eTime = new DateTime( stopTime );
                Logger.Log("    Stop Time : "        + eTime.ToString() );
            Logger.Log("    Interval : "         + interval.ToString() );
            Logger.Log("    Reading count : "    + readingCount.ToString() );
            Logger.Log("    Temp. Alarm : "      + alarmLowTemp.ToString() +", "+ alarmHiTemp.ToString()) ;
            Logger.Log("    RH. Alarm : "        + alarmLowRH.ToString()   +", "+ alarmHiRH.ToString()) ;
            Logger.Log("    Unit : "             + unit.ToString());
            Logger.Log("    Display : "         +  (bDisplayPermenantOn ? "Permenant On" : "Auto Off Display"));            

            int   converted = 0;      
            MemoryStream ms = new MemoryStream();      
            BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.ASCII);      
            // Names are written as raw bytes with no length prefix. readBatchConfiguration reads
            // them back as 10-byte fields at offsets 0 and 10, so the later fields line up only
            // when each name is exactly 10 bytes.
            bw.Write(System.Text.Encoding.ASCII.GetBytes(batchName));
            bw.Write(System.Text.Encoding.ASCII.GetBytes(operatorName));

            // A time field is a hex string of a zero byte, the date and time in
            // Constants.RTC_FORMAT and the weekday (Sunday 0) as two digits. HexEncoding turns
            // each pair of digits into one byte. readBatchConfiguration takes each time as an
            // 8-byte block and keeps the 12 digits after the leading pair.
            String strStartTime = "00" + sTime.ToString(Constants.RTC_FORMAT) + ((Int16)(sTime.DayOfWeek)).ToString("00");
            bw.Write(HexEncoding.GetBytes(strStartTime, out converted));
                                
            String strEndTime = "00" + eTime.ToString(Constants.RTC_FORMAT) + ((Int16)(eTime.DayOfWeek)).ToString("00");
            bw.Write(HexEncoding.GetBytes(strEndTime, out converted));
            
            // The interval goes out as a 16-bit value and the reading count as a 32-bit int,
            // matching readShort and readInt on read-back.
            bw.Write((short)interval);      
            bw.Write(readingCount); 
            // Alarm limits are sent in hundredths, and the cast truncates: 25.5 becomes 2550 and
            // 25.555 becomes 2555.
            bw.Write((short)(alarmHiTemp * 100));      
            bw.Write((short)(alarmLowTemp * 100));      
            bw.Write((short)(alarmHiRH * 100));      
            bw.Write((short)(alarmLowRH * 100));      
            // The unit byte is 0 for 'C' and 0xFF for anything else; the display byte is 0 for
            // auto-off and 0xFF for permanently on.
            bw.Write((byte)(unit == 'C' ? 0 : 0xFF));      
            bw.Write((byte)(!bDisplayPermenantOn ? 0 : 0xFF));

            byte[] raw = ms.ToArray();

            // The notice stays open during the write and is closed on both the error path and the
            // normal path.
            MyMessageBox clearMemoryInfo = MyMessageBox.Show("Clearing device memory..... This may take few minutes. \nPlease wait...", "Clear Memory" ); 
            try  
            {       
                // The clock is set before the configuration is written, and the read-back runs
                // last, so config shows what the device holds after the write.
                setDeviceRTC(dt);                 
                objModbus.WriteMultipleRegisters(Constants.BATCH_CONFIGURATION_REGISTER_ADDRESS, raw);

                readBatchConfiguration();
            }      
            catch (Exception e)      
            {             
                clearMemoryInfo.Close();
                Console.Write("Error : setUpBatchConfiguration \r" + e.Message);
                throw;      
            }
            finally
            {
                clearMemoryInfo.Close(); 
            }
        }

        /// <summary>
        /// Same write sequence as the overload that takes separate fields, but the values come from
        /// a BatchConfiguration and the layout is wider: three alarm temperatures, three alarm
        /// delays as hour and minute bytes, a date-format byte and a trailing byte.
        /// </summary>
        public void setUpBatchConfiguration( BatchConfiguration objBatchConfig )
        {
            Logger.Log( ">>> Setting batch config :: " );
            Logger.Log    ("    Operator : "         + objBatchConfig.getOperatorName() );
            Logger.Log    ("    Batch Name : "       + objBatchConfig.getBatchName() );
            DateTime dt = new DateTime( objBatchConfig.getCurrentTime() );
                Logger.Log("    Current Time : "     + dt.ToString() );                          
            DateTime sTime = new DateTime( objBatchConfig.getStartTime() );           
                Logger.Log("    Start Time : "       + sTime.ToString() );
            DateTime eTime = new DateTime( objBatchConfig.getStopTime() );           
                Logger.Log("    Stop Time : "        + eTime.ToString() );
            Logger.Log("    Interval : "         + objBatchConfig.getInterval().ToString() );
            Logger.Log("    Reading count : "    + objBatchConfig.getTotalNumberOfReadings().ToString() );
            Logger.Log("    Alarm Temp 1 : "     + objBatchConfig.getAlarmTemp1().ToString()) ;
            Logger.Log("    Alarm Temp 2 : , "     + objBatchConfig.getAlarmTemp2().ToString()) ;
            Logger.Log("    Alarm Temp 3 : , "     + objBatchConfig.getAlarmTemp3().ToString()) ;
            Logger.Log("    Alarm Delay 1: "     + objBatchConfig.getAlarmDelay1().ToString() );         
            Logger.Log("    Alarm Delay 2: "     + objBatchConfig.getAlarmDelay2().ToString() );
            Logger.Log("    Alarm Delay 3: "     + objBatchConfig.getAlarmDelay3().ToString() );
            Logger.Log("    Unit : "             + objBatchConfig.getUnit().ToString());
            Logger.Log("    Display : "          + (objBatchConfig.getDisplayPermenantOn() ? "Permenant On" : "Auto Off Display"));            

            int converted = 0;      
            MemoryStream ms = new MemoryStream();      
            BinaryWriter bw = new BinaryWriter(ms, System.Text.Encoding.ASCII);      
            bw.Write(System.Text.Encoding.ASCII.GetBytes( objBatchConfig.getBatchName() ));
            bw.Write(System.Text.Encoding.ASCII.GetBytes( objBatchConfig.getOperatorName() ));
            
            String strStartTime = "00" + sTime.ToString(Constants.RTC_FORMAT) + ((Int16)(sTime.DayOfWeek)).ToString("00");
            bw.Write(HexEncoding.GetBytes(strStartTime, out converted));
                                
            String strEndTime = "00" + eTime.ToString(Constants.RTC_FORMAT) + ((Int16)(eTime.DayOfWeek)).ToString("00");
            bw.Write(HexEncoding.GetBytes(strEndTime, out converted));

            bw.Write((short)objBatchConfig.getInterval() );      
            bw.Write( objBatchConfig.getNumberOfReadings() ); 
            bw.Write((short)( objBatchConfig.getAlarmTemp1() * 100));      
            bw.Write((short)( objBatchConfig.getAlarmTemp2() * 100));      
            bw.Write((short)( objBatchConfig.getAlarmTemp3() * 100));  
            
            long alarmDelay1 = objBatchConfig.getAlarmDelay1();
            // Delays are kept in minutes and sent as an hour byte and a minute byte: 90 minutes
            // becomes 1 and 30. TimeSpan.Hours covers only 0 to 23 and whole days are not written,
            // so only delays of 0 to 1439 minutes read back the same.
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay1).Hours));
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay1).Minutes));

            long alarmDelay2 = objBatchConfig.getAlarmDelay2();
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay2).Hours));
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay2).Minutes));

            long alarmDelay3 = objBatchConfig.getAlarmDelay3();
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay3).Hours));
            bw.Write((byte)(TimeSpan.FromMinutes(alarmDelay3).Minutes));



            bw.Write( (byte)( objBatchConfig.getUnit() == 'C' ? 0 : 0xFF ));      
            bw.Write( (byte)( !objBatchConfig.getDisplayPermenantOn()? 0 : 0xFF ));

            // 0x55 marks the day-first format and 0xAA any other format. readBatchConfiguration
            // does not read this byte and sets config to the day-first format.
            bw.Write((byte)( objBatchConfig.GetDateTimeFormat() == "dd-MM-yyyy HH:mm:ss" ? 0x55 : 0xAA));      


            // One more 0xFF byte closes the block.
            bw.Write((byte)(0xFF));
            

            byte[] raw = ms.ToArray();

            MyMessageBox clearMemoryInfo = MyMessageBox.Show("Clearing device memory..... This may take few minutes. \nPlease wait...", "Clear Memory" ); 
            try  
            {                     
                setDeviceRTC(dt);
                objModbus.WriteMultipleRegisters(Constants.BATCH_CONFIGURATION_REGISTER_ADDRESS, raw);
                readBatchConfiguration();
            }      
            catch (Exception e)      
            {
                clearMemoryInfo.Close();
                Logger.Log("LittleMasterDevice @ setUpBatchConfiguration Exception : " + e.ToString());
                throw;      
            }
            finally
            {
                clearMemoryInfo.Close(); 
            }
        }

        /// <summary>
        /// Encodes the time like the batch start and end times (zero byte, 12 RTC digits, weekday)
        /// and writes it at the clock register; failures are printed to the console and rethrown.
        /// </summary>
        private void setDeviceRTC( DateTime dtDateTime )  
        {      
            Logger.Log( ">>> Set Device RTC" );
            String current_time = "00" + dtDateTime.ToString(Constants.RTC_FORMAT) + ((Int16)(dtDateTime.DayOfWeek)).ToString("00");
            int converted;  
            byte[] raw = HexEncoding.GetBytes( current_time, out converted );
            try  
            {
                string res = objModbus.WriteMultipleRegisters(Constants.DEVICE_RTC_REGISTER_ADDRESS, raw);
                Logger.Log("Set Device RTC : " + dtDateTime.ToString(Constants.DATE_AND_TIME_FORMAT));
            }      
            catch (Exception e)      
            {            
                Console.Write("Error : setUpBatchConfiguration \r" + e.Message);
                throw;      
            }  
        }

        /// <summary>
        /// Reads the clock registers and parses them into a DateTime. ParseExact throws
        /// FormatException when the digits do not form a valid time; that is logged and rethrown,
        /// so the DateTime.MinValue default is not returned on failure.
        /// </summary>
        public DateTime getDeviceRTC()  
        {      

            Logger.Log(">>> Reading RTC"); 
            byte[] raw = null;      
            DateTime dt = System.DateTime.MinValue;      
            try      
            {
                raw = objModbus.readMultipleRegisters(Constants.DEVICE_RTC_REGISTER_ADDRESS,
                                         Constants.DEVICE_RTC_REGISTER_COUNT);

                String strDeviceTime = HexEncoding.ToString(raw);          
                // Drops the leading zero byte (two hex digits) and the trailing weekday, keeping
                // the 12 digits that RTC_FORMAT parses.
                strDeviceTime = strDeviceTime.Substring(2, 12); // Filter unwanted data
                dt = DateTime.ParseExact(strDeviceTime, Constants.RTC_FORMAT , null);
                Logger.Log("Device RTC : " + dt.ToString(Constants.DATE_AND_TIME_FORMAT) + " at PC RTC : " + DateTime.Now.ToString(Constants.DATE_AND_TIME_FORMAT));
            }      
            catch (Exception e)      
            {           
                Logger.Log("Error : " + e.Message);
                throw;      
            }           

            return dt;  
        }  

        /// <summary>
        /// Reads the batch block and copies it into config. Offsets: names at 0 and 10, start time
        /// 20 to 27, end time 28 to 35, interval at 36, remaining count at 38, three alarm
        /// temperatures from 42, six delay bytes from 48, unit at 54 and display at 55.
        /// </summary>
        public void readBatchConfiguration() 
        {      
            Logger.Log( ">>> Reading batch config" );
            byte[] raw = null;      
            try      
            {
                raw = objModbus.readMultipleRegisters(Constants.BATCH_CONFIGURATION_REGISTER_ADDRESS,
                                         Constants.BATCH_CONFIGURATION_REGISTER_COUNT);            
            }      
            catch (System.IO.IOException e)      
            {
                Logger.Log("Error : " + e.Message);
                throw;      
            }     
            catch (Exception e)      
            {
                Logger.Log("Error : " + e.Message);
                throw;      
            }     

            try      
            {    
                // Filter batch name from raw data          
                string batchName = ascii.GetString(raw, 0, 10);     
                // Filter operator name from raw data     
                string operatorName = ascii.GetString(raw, 10, 10);           
                byte[] rawStartTime = new byte[8];
                System.Buffer.BlockCopy(raw, 20, rawStartTime, 0, 8);             

                string strStartTime = HexEncoding.ToString(rawStartTime );   // get device start time in hexa decimal format

                // Keeps only the 12 date-time digits after the leading zero byte, dropping the
                // weekday.
                strStartTime = strStartTime.Substring(2, 12);
                byte[] rawEndTime = new byte[8];
                System.Buffer.BlockCopy(raw, 28, rawEndTime, 0, 8);    
                string strEndTime = HexEncoding.ToString(rawEndTime);
                strEndTime = strEndTime.Substring(2, 12);
    
                Stream s = new MemoryStream(raw);
                // Skips the names and both times; every later field is read in order from offset
                // 36.
                s.Seek(36, SeekOrigin.Begin);   

                DateTime devStartTime = DateTime.ParseExact(strStartTime, Constants.RTC_FORMAT, null);          
                DateTime devEndTime = DateTime.ParseExact(strEndTime, Constants.RTC_FORMAT, null);      

                // The current time comes from a separate clock read, not from this block, so this
                // method makes two register reads.
                long currentTime = getDeviceRTC().Ticks; 
                long startTime   = devStartTime.Ticks; 
                long stopTime    = devEndTime.Ticks; 
 
                int interval = readShort(s);      
                int numberOfReadingsRemaining = readInt(s);

                // When Constants.LMDISPO is set, the remaining count is not taken from the device
                // but recomputed from the batch span as (stop - start) / (interval * 1000) + 1 on
                // tick values, and it is 0 when stop is not after start. When firstUse is set,
                // start and stop are first moved by the PC clock minus the device clock, and the
                // current time becomes the PC time.
                if (  Constants.LMDISPO  )
                {
                    long samplingRate = interval * 1000;
                    if (  firstUse  )
                    {
                        long diff = DateTime.Now.Ticks - currentTime;
                        currentTime = DateTime.Now.Ticks;
                        startTime = startTime + diff;
                        stopTime = stopTime + diff;
                    }

                    numberOfReadingsRemaining = ( (int)((stopTime - startTime)/samplingRate) +1 );
                    
                    if(  stopTime <= startTime  )
                    {
                        numberOfReadingsRemaining = 0;
                    }
                }

                // Alarm temperatures are stored in hundredths: 2550 reads as 25.5.
                double alarmTemp1 = readShort(s) / 100d;  
                double alarmTemp2 = readShort(s) / 100d;  
                double alarmTemp3 = readShort(s) / 100d;                   

                int alarmDelay1Hr = readByte (s);      
                int alarmDelay1Min = readByte (s);      
                int alarmDelay2Hr = readByte (s);      
                int alarmDelay2Min = readByte (s);      
                int alarmDelay3Hr = readByte (s);      
                int alarmDelay3Min = readByte (s); 


                // Any non-zero unit byte reads as 'F', and any non-zero display byte reads as
                // permanently on.
                char unit = ((readByte(s) == 0) ? 'C' : 'F');      
                bool bDisplayPermenantOn = ((readByte(s) == 0) ? false : true);

                // The operator name loses its trailing spaces, while the batch name keeps all 10
                // bytes as read.
                config.setOperatorName(operatorName.TrimEnd(new char[] { ' ' }));   
                config.setBatchName(batchName);      
                config.setInterval(interval);      
                config.setCurrentTime(currentTime);      
                config.setStartTime(startTime);      
                config.setStopTime(stopTime);      
                config.setNumberOfReadingsRemaining(numberOfReadingsRemaining);      
                config.setAlarmTemp1(alarmTemp1);      
                config.setAlarmTemp2(alarmTemp2);      
                config.setAlarmTemp3(alarmTemp3);       
                // Delays go back to minutes: 1 hour and 30 minutes gives 90.
                config.setAlarmDelay1( ( alarmDelay1Hr  *60) + alarmDelay1Min);      
                config.setAlarmDelay2( ( alarmDelay2Hr  *60) + alarmDelay2Min);      
                config.setAlarmDelay3( ( alarmDelay3Hr  *60) + alarmDelay3Min); 
                config.setUnit(unit);      
                config.setDisplayPermenantOn(bDisplayPermenantOn);

                // Always set to the day-first format, whatever format byte the device holds.
                config.SetDateTimeFormat("dd-MM-yyyy HH:mm:ss");
    
                Logger.Log( ">>> Retrived batch config :: " );
                Logger.Log    ("    Operator : "         + operatorName );
                Logger.Log    ("    Batch Name : "       + batchName );
                DateTime dt = new DateTime( currentTime );
                Logger.Log    ("    Current Time : "     + dt.ToString() );
                Debug.Print("##########    Current Time : " + dt.ToString() + "    PC Time : " + DateTime.Now.ToString());              
                dt = new DateTime( startTime );
                Logger.Log    ("    Start Time : "       + dt.ToString() );
                Debug.Print("##########    Start Time : " + dt.ToString());
                dt = new DateTime( stopTime );
                Logger.Log    ("    Stop Time : "        + dt.ToString() );
                Debug.Print("##########    Stop Time : " + dt.ToString());
                Logger.Log    ("    Interval : "         + interval.ToString() );
                Logger.Log    ("    Remaining reading count : "    + numberOfReadingsRemaining.ToString() );
                Debug.Print("##########    Remaining reading count : " + numberOfReadingsRemaining.ToString());
                Logger.Log    ("    Temp. Alarm 1 : "      + alarmTemp1.ToString()) ;
                Logger.Log    ("    Temp. Alarm 2 : "      + alarmTemp2.ToString()) ;
                Logger.Log    ("    Temp. Alarm 3 : "      + alarmTemp3.ToString()) ;
                Logger.Log    ("    Alarm Delay 1 : "      + alarmDelay1Hr.ToString() +", "+ alarmDelay1Min.ToString()) ;
                Logger.Log    ("    Alarm Delay 2 : "      + alarmDelay2Hr.ToString() +", "+ alarmDelay2Min.ToString()) ;
                Logger.Log    ("    Alarm Delay 3 : "      + alarmDelay3Hr.ToString() +", "+ alarmDelay3Min.ToString()) ;               
                Logger.Log("    Unit : "             + config.getUnit().ToString());
                Logger.Log("    Display Permenant On : " + config.getDisplayPermenantOn().ToString());                  
            }      
            catch (Exception e)      
            {
                Logger.Log("Error : Reading batch config : " + e.Message);
                throw;      
            }  
        }

        /// <summary>
        /// Reads the current-data registers and the device clock, then decodes four 16-bit values
        /// in hundredths into lastValues; a reading of 2345 becomes 23.45. The returned array is
        /// the lastValues field itself, so a later call overwrites values a caller still holds.
        /// </summary>
        public double[] getCurrentData()  
        {      
            Logger.Log( ">>> Getting current data " );
            byte[] raw = null;      
            try     
            {
                raw = objModbus.readMultipleRegisters(Constants.CURRENT_DATA_REGISTER_ADDRESS, Constants.CURRENT_DATA_REGISTER_COUNT);           

                 // lastReadingTime is taken from the device clock, not the PC clock, just after
                 // the values are read.
                 lastReadingTime = getDeviceRTC().Ticks;
            }      
            catch (Exception e)      
            {           
                Logger.Log("Error : " + e.ToString());
                throw;      
            }           

            Stream s = new MemoryStream(raw);
            try
            {
                int temp = readShort(s);      
                int humidity = readShort(s);      
                int battery = readShort(s);      
                int tempf = readShort(s);      

                this.lastValues[0] = temp/100d;      
                this.lastValues[1] = humidity/100d;      
                this.lastValues[2] = battery/100d;      
                this.lastValues[3] = tempf/100d;      
            }      
            catch (Exception)      
            {        
                Logger.Log("Current data is not valid.");          
                MyMessageBox.ShowBox("Invalid Current data.", "Error" , MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);          
                throw;      
            }           

            // Cached for getCurrentBatteryVoltage and batteryLow.
            currentBatteryVoltage = this.lastValues[2];     
            
            Logger.Log( ">>> Current data :: " );
            Logger.Log( "    Temp (C) : "       + this.lastValues[0]);
            Logger.Log( "    Humidity : "       + this.lastValues[1]);
            Logger.Log( "    Battery  : "       + this.lastValues[2]);
            Logger.Log( "    Temp (F) : "       + this.lastValues[3]);

            return lastValues;  
        }


        /// <summary>
        /// Writes one batch to a file: header fields at fixed offsets, 40 daily history records
        /// from offset 302, logged values from offset 2524, then an end marker and writeMD5. In
        /// single mode the target is written directly and deleted on failure. In multiple mode the
        /// batch is appended to a temporary copy, which replaces the target only after success.
        /// Every offset below is relative to startPositionLittleMasterFile except the batch count
        /// at 16.
        /// </summary>
        public void downloadDataFromLittleMaster( String saveFileName )   
        {      
            Logger.Log( ">>> Downloading from littlemaster" );
            String operatorName = config.getOperatorName();     
            String batchName = config.getBatchName();     
            long startTime = config.getStartTime();     
            long stopTime = config.getStopTime();     
            int interval = config.getInterval();     
            char unit = config.getUnit();

            // ISO-8859-1 maps each character to one byte, so names, codes and version text take
            // one byte per character.
            System.Text.Encoding ENCODING = System.Text.Encoding.GetEncoding("ISO-8859-1");     
            byte[] raw_opnname = null;    
            byte[] raw_btchname = null;     
            try     
            {      
                raw_opnname = ENCODING.GetBytes(operatorName);	 
                raw_btchname = ENCODING.GetBytes(batchName); 
            } 
            catch (Exception e)     
            {
                // A failed encoding is only logged, and the download goes on.
                Logger.Log("Error : " + e.ToString());
            } 
          
            int noOfReadings = 0;          
            DateTime dev_RTC;
            try     
            {         
                dev_RTC = getDeviceRTC();
                // While the batch is still running (start before the device clock and stop after
                // it), the stop time is cut to the device clock and stored back in config, so the
                // header covers data up to now.
                if (config.getStartTime() < dev_RTC.Ticks && config.getStopTime() > dev_RTC.Ticks )
                {
                    stopTime = dev_RTC.Ticks;
                    config.setStopTime(stopTime);
                }

                // Both branches give the device's total entry count: getMaxNumberOfReadings halves
                // it for 'B' and this branch doubles it back. With maxNumberOfEntries at 57600,
                // both give 57600.
                if (  supportedSensors == 'B'  )     
                {         
                    noOfReadings = getMaxNumberOfReadings() * 2;     
                }    
                else     
                {        
                    noOfReadings = getMaxNumberOfReadings();     
                }

            } 
            catch (Exception exc)     
            {
                MessageBox.Show( exc.ToString() );
                throw;
            }     
            int noOfEntriesLeft = noOfReadings;     
            Logger.Log( "###### Readings Count in LMDevice-->>" + noOfReadings.ToString() );
            // Open File       
            LittleMasterFile f = null;     
            try    
            {       
                // Multiple mode copies the target to a temporary file and appends to that copy,
                // leaving the target untouched until the download finishes.
                if (bIsMultipleDeviceFile)
                {
                    String tempFile = CreateTempFile(saveFileName);
                    f = new LittleMasterFile(tempFile, "rw");      
                }
                else
                {
                    f = new LittleMasterFile(saveFileName, "rw");
                }

                long startPositionLittleMasterFile = 0;
                
                if (bIsMultipleDeviceFile)
                {
                    // The new batch starts at the current end of the copy; in single mode it
                    // starts at 0.
                    startPositionLittleMasterFile = f.getLength();
                }

                Logger.Log("Writing file headers Start Time :" + System.DateTime.Now.ToString("HH:mm:ss") );
                short batches = 0;
                // Offset 16 holds the batch count for the whole file and is not shifted by the
                // start position. An existing count is read only when the file holds more than 32
                // bytes; otherwise counting starts at 1.
                f.seek( 16 );        
                if (bIsMultipleDeviceFile)
                {
                    if (f.getLength() > 32)
                        batches = f.readShort();
                }

                f.seek(16);         
                f.writeShort( (++batches) );        
                f.seek(18+startPositionLittleMasterFile);         
                // 2524 is where the logged values begin, matching the seek before the data loop.
                f.writeShort(2524);        
                f.seek(20+startPositionLittleMasterFile);         
                // The header stores twice the channel count: 2 for a 'T' device and 4 for a 'B'
                // device.
                f.writeShort( (short)(numberOfChannels*2) );        
                f.seek(22+startPositionLittleMasterFile);         
                f.writeShort(2);               

                //          
                // Writing Logged Data type to the File          
                //          
                f.writeChar('\uFFFE');
                
                //          
                // Writing File version to the File          
                //          
                f.seek(26+startPositionLittleMasterFile);      
                System.String fileVersion = "LMD1.0.1";          
                byte[] rawFileVersion = ENCODING.GetBytes( fileVersion );          
                f.write( rawFileVersion );
                f.seek(31+startPositionLittleMasterFile);      
                //          
                // Writing sensor configuration to the File          
                //          
                f.writeChar(supportedSensors);
                                 
                f.seek(34+startPositionLittleMasterFile);         
                f.write(raw_opnname);        
                f.seek(44+startPositionLittleMasterFile);         
                f.write(raw_btchname);         
                //          
                // Writing Batch Creation Time to the File          
                //         
                
                
                f.seek(54+startPositionLittleMasterFile);
                // Times are stored as milliseconds: the tick value minus 621356166000000000,
                // divided by 10000 ticks per millisecond. A value 10,000,000 ticks past that
                // constant becomes 1000. The creation time is the device clock at download.
                f.writeLong( (dev_RTC.Ticks - 621356166000000000L) / TimeSpan.TicksPerMillisecond );//writelong writes 8 bytes.
                                
                //          
                // Writing Batch Start Time to the File          
                //                
                f.seek(62+startPositionLittleMasterFile);         
                f.writeLong((startTime - 621356166000000000L) / TimeSpan.TicksPerMillisecond);//writelong writes 8 bytes.
                //          
                // Writing Batch End Time to the File          
                //          
                f.seek(70+startPositionLittleMasterFile);         
                f.writeLong((stopTime - 621356166000000000L) / TimeSpan.TicksPerMillisecond);//writelong writes 8 bytes.
                //          
                // Writing Sample Interval to the File          
                //          
                f.seek(78+startPositionLittleMasterFile);         
                f.writeShort((Int16)config.getInterval());         
                //
                // Writing Alarm Delays to the File          
                //   

                f.seek(278 + startPositionLittleMasterFile);
                // Alarm delays go in as 16-bit minute counts at 278, 286 and 294, 8 bytes apart.
                f.writeShort((Int16)config.getAlarmDelay1());     

                f.seek(286 + startPositionLittleMasterFile);
                f.writeShort((Int16)config.getAlarmDelay2());     

                f.seek(294 + startPositionLittleMasterFile);
                f.writeShort((Int16)config.getAlarmDelay3());



                f.seek(86+startPositionLittleMasterFile);         
                f.writeShort((Int16)config.getTotalNumberOfReadings() );       
                f.seek(114+startPositionLittleMasterFile);         
                // Alarm temperatures go in as 8-byte doubles at 114, 122 and 130, not scaled.
                f.writeDouble(config.getAlarmTemp1());     

                f.seek(122+startPositionLittleMasterFile);      
                f.writeDouble(config.getAlarmTemp2());      

                f.seek(130+startPositionLittleMasterFile);         
                f.writeDouble(config.getAlarmTemp3()); 
                f.seek(146+startPositionLittleMasterFile);         
                // The unit field is 0 for Celsius and 15 for any other unit.
                f.writeShort((Int16)(( unit == 'C' ? 0 : 15  )));
                // Write the Little master device productCode to file          
                f.seek(158 + startPositionLittleMasterFile);
                // The product code (5 characters) goes at 158, the serial number at 164 and the
                // firmware version at 172.
                String pCode = getProductCode();     
                byte[] rawPCode = ENCODING.GetBytes( pCode );          
                f.write( rawPCode );
                f.seek(158+startPositionLittleMasterFile);         
                // Write the Little master device serial number to file          
                f.seek(164+startPositionLittleMasterFile);
                String serNum = getSerialNumber();     
                byte[] rawSerNum = ENCODING.GetBytes( serNum );           
                f.write( rawSerNum );  

                f.seek(172+startPositionLittleMasterFile);    

                String firmVersion = getVersion();            
                byte[] rawversion = ENCODING.GetBytes(firmVersion);         
                f.write( rawversion );        
                f.seek(178+startPositionLittleMasterFile);    

                // The time-zone display name from Constants is written from 178 for its own
                // length; the seek to 302 then moves past it.
                String timeZoneName = Constants.objTimeZoneInfo.DisplayName;          
                byte[] rawTimeZoneName = ENCODING.GetBytes( timeZoneName );          
                f.write( rawTimeZoneName ); 

                f.seek(302+startPositionLittleMasterFile);

                GeneralUtility.TraceService("HistoryReportData.log",  "File download start------------ " + DateTime.Now.ToString());

                // History block: registers 1024 to 1663 in steps of 16 give 40 reads (1024 up to
                // 1648), each a day record of 16 registers (32 bytes).
                for (ushort historyIncrementer = 1024; historyIncrementer <= 1663; historyIncrementer += 0x10)    
                {     

                    byte[] raw = null;          
                    try          
                    {
                        raw = objModbus.readMultipleRegisters(historyIncrementer, 0x10);                
                    }          
                    catch (IOException e)          
                    {            
                        Logger.Log("Error : " + e.Message );
                        throw;          
                    }          
                    catch (Exception e)          
                    {
                        Logger.Log("Error : " + e.Message);
                        throw;          
                    }

                    string rawHistoryValues = ByteUtility.ByteArrayToString(raw);
                    GeneralUtility.TraceService("HistoryReportData.log", rawHistoryValues);

                    Stream s = new MemoryStream(raw);        
                    // Only the first 20 bytes of each record are decoded: a day byte, minimum and
                    // maximum temperature in hundredths, twelve bytes of alarm duration and
                    // trigger hours and minutes, a status byte and a 16-bit spare value.
                    int day =  readByte(s) ;
                    GeneralUtility.TraceService("HistoryReportData.log", "Day: " + day);

                    double dMinTemp = readShort(s) / 100d;
                    GeneralUtility.TraceService("HistoryReportData.log", "dMinTemp: " + dMinTemp);

                    double dMaxTemp = readShort(s) / 100d;
                    GeneralUtility.TraceService("HistoryReportData.log", "dMaxTemp: " + dMaxTemp);

                    int alarmduration1Hr = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration1Hr: " + alarmduration1Hr);

                    int alarmduration1Min = readByte (s);
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration1Min: " + alarmduration1Min);

                    int alarmTrigger1Hr = readByte (s);
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger1Hr: " + alarmTrigger1Hr);

                    int alarmTrigger1Min = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger1Min: " + alarmTrigger1Min);

                    int alarmduration2Hr = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration2Hr: " + alarmduration2Hr);
                                       
                    int alarmduration2Min = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration2Min: " + alarmduration2Min);
                  
                    int alarmTrigger2Hr = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger2Hr: " + alarmTrigger2Hr);


                    int alarmTrigger2Min = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger2Min: " + alarmTrigger2Min);
                   

                    int alarmduration3Hr = readByte (s);        
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration3Hr: " + alarmduration3Hr);
              
                    int alarmduration3Min = readByte (s);
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmduration3Min: " + alarmduration3Min);
                   

                    int alarmTrigger3Hr = readByte (s);    
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger3Hr: " + alarmTrigger3Hr);
                    
                    int alarmTrigger3Min = readByte (s);
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmTrigger3Min: " + alarmTrigger3Min);
                                        
                    int alarmStatus = readByte(s);
                    GeneralUtility.TraceService("HistoryReportData.log", "alarmStatus: " + alarmStatus);

                    double unusedByte = readShort(s);
                    GeneralUtility.TraceService("HistoryReportData.log", "unusedByte: " + unusedByte);


                    // Each record goes into the file as 44 bytes (one short, two doubles, thirteen
                    // shorts), so the 40 records fill 302 to 2062, below the data start at 2524.
                    f.writeShort((Int16)day);  
                    f.writeDouble(dMinTemp);
                    f.writeDouble(dMaxTemp);

                    f.writeShort((Int16)alarmduration1Hr);
                    f.writeShort((Int16)alarmduration1Min);
 
                    f.writeShort((Int16)alarmTrigger1Hr); 
                    f.writeShort((Int16)alarmTrigger1Min); 
 
                    f.writeShort((Int16)alarmduration2Hr); 
                    f.writeShort((Int16)alarmduration2Min); 
 
                    f.writeShort((Int16)alarmTrigger2Hr); 
                    f.writeShort((Int16)alarmTrigger2Min); 
 
                    f.writeShort((Int16)alarmduration3Hr); 
                    f.writeShort((Int16)alarmduration3Min); 
 
                    f.writeShort((Int16)alarmTrigger3Hr); 
                    f.writeShort((Int16)alarmTrigger3Min);

                    f.writeShort((Int16)alarmStatus);    
                }

                Logger.Log("End of Writing file headers Start Time :" + System.DateTime.Now.ToString("HH:mm:ss") );

                // Logged values start here, however much of the space the history block used.
                f.seek(2524+startPositionLittleMasterFile); 
                //
                // Pull data from little master to the saved file          
                //         
                int noDataValues = noOfEntriesLeft;
                // fileId counts file-record files from 0; the loop increments it before first use.
                short fileId = -1;

                pb = new progressBar("Download");
                pb.StartPosition = FormStartPosition.CenterScreen;
                pb.Show(refObject.lmView);
                int packRead = 0;

                pb.progressLabel.Text = "     Download in progress...Please wait...     ";
                pb.Refresh();

                Logger.Log("Start : " + DateTime.Now.ToString("HH:mm:ss") + ":" + DateTime.Now.Millisecond.ToString());
                GeneralUtility.TraceService("DownloadData.log", "File download start------------ " + DateTime.Now.ToString());

                // File 0 starts at record 256 and later files at record 0; each file ends at
                // record 9999. With 57600 values, file 0 gives 9744 values in 609 reads of up to
                // 16, and each later file gives up to 10000.
                int incrementer = 256;
                while (noDataValues > 0)
                {          
                    fileId++;
                    if (fileId > 0)
                    {
                        incrementer = 0;
                    }
                    while ( ( incrementer < 10000  ) && (noDataValues > 0  ))          
                    {
                        // Up to 16 registers per request; the last request takes the remainder, so
                        // 5 values left give one 5-register read.
                        int noToRead = ((noDataValues < 16) ? (noDataValues) : 16); 
                        // Arguments are the file number, the starting record and the count.
                        byte[] raw = objModbus.readFileRecord((ushort)fileId, (ushort)incrementer, (ushort)noToRead);

                        byte[] rawData = new byte[noToRead * 2];           
                        // The first 3 reply bytes are skipped; the next two bytes per register are
                        // the values kept.
                        System.Buffer.BlockCopy(raw, 3, rawData, 0, noToRead * 2);    

                        string rawDataValues = ByteUtility.ByteArrayToString(rawData);
                        GeneralUtility.TraceService("DownloadData.log", rawDataValues);

                        // A chunk of all 0xFF bytes marks the end of logged data. It is trimmed,
                        // nothing from it is written, and the loop stops. A chunk that ends in
                        // 0xFF words holds the end of the data: only the data before them is
                        // written, so the end marker follows the last entry.
                        if (IsDataCompleted(rawData)) //checking data is null or not  
                        {
                            byte[] rawData2 = ProcessForNullData(rawData);
                            noDataValues = 0;
                            f.write(rawData2);
                        }
                        else
                        {
                            byte[] rawData2 = ProcessForNullData(rawData);
                            if (rawData2.Length < rawData.Length)
                                noDataValues = 0;
                            f.write(rawData2);
                        }
                        // After an end marker noDataValues is already 0 and goes negative here,
                        // which ends both loops.
                        noDataValues = noDataValues - noToRead;       
                        incrementer = incrementer + noToRead;         
                        packRead = noOfEntriesLeft - noDataValues;      
                        // Percentage of the expected count fetched so far, in integer math: 8000
                        // of 57600 shows 13 %.
                        pb.downloadProgressBar.Position = (packRead * 100)/noOfEntriesLeft;
                        pb.downloadProgressBar.Text = ((packRead * 100) / noOfEntriesLeft).ToString() + " %";
                        pb.Refresh();

                    }
                }         

                // Appended after the last value so readers find where the data ends.
                f.write(FileEndMarker());


                // Runs only after all data and the end marker are in the file.
                f.writeMD5();
                f.close();
                pb.Close();
                Logger.Log("End : " + DateTime.Now.ToString("HH:mm:ss") + ":" + DateTime.Now.Millisecond.ToString());
            }    
            catch (Exception exc)     
            {
                // Cleanup on failure closes the progress window and the file, then removes the
                // partial output (the temporary copy in multiple mode, the target itself in single
                // mode) and rethrows. An error during cleanup is logged with the original
                // exception's message.
                try
                {
                    if (pb != null)
                        pb.Close();
                    f.close();
                    if (bIsMultipleDeviceFile)
                        DeleteTempFile(saveFileName, false);
                    else
                        File.Delete(saveFileName);                       
                }
                catch (Exception)
                {
                    Logger.Log("Error while downloading the file.... Error : " + exc.Message);
                }
                throw;      
            }
            finally
            {
                try
                {
                    if (pb != null)
                        pb.Close();
                    f.close();
                }
                catch (Exception)
                {
                    Logger.Log("Error Closing Downloaded File.");
                }
            }    
            // Reached only when no exception escaped, so the temporary copy replaces the target
            // only after a complete download.
            if (bIsMultipleDeviceFile)
                DeleteTempFile(saveFileName, true);
        }


        /// <summary>
        /// True when every byte is 0xFF; an empty array also gives true.
        /// </summary>
        private bool IsDataCompleted(byte[] byteArr)
        {
            byte byteValidator = 255;
            return byteArr.All(x => x == byteValidator);
        }


        /// <summary>
        /// Builds Constants.FileEndMarkerCount pairs of bytes, with both bytes of each pair set to
        /// the first byte that BitConverter gives for Constants.FileEndMarkerValue.
        /// </summary>
        private byte[] FileEndMarker()
        {
            byte[] loByteConvertor = new byte[2];
            loByteConvertor = BitConverter.GetBytes(Constants.FileEndMarkerValue);
            byte[] fileEndMarker = new byte[2 * Constants.FileEndMarkerCount];
            for (int i = 0; i < fileEndMarker.Length; i += 2)
            {
                fileEndMarker[i] = loByteConvertor[0];
                fileEndMarker[i + 1] = loByteConvertor[0];
            }
            return fileEndMarker;
        }


        /// <summary>
        /// Scans in 2-byte steps for the first run of 0xFF that lasts to the end and keeps the bytes
        /// before it; a chunk with no such run is kept whole, and an all-0xFF chunk gives an empty
        /// result.
        /// </summary>
        private byte[] ProcessForNullData(byte[] dataArr)
        {
            // i starts at the full length, so a chunk with no trailing 0xFF run is copied whole.
            // For example, 01 02 03 04 FF FF FF FF gives 01 02 03 04, while 01 02 03 FF is kept
            // whole because the run must start at an even offset.
            int i = dataArr.Length;
            for (int j = 0; j < dataArr.Length; j += 2)
            {
                byte[] arr = new byte[dataArr.Length - j];
                Array.Copy(dataArr, j, arr, 0, arr.Length);
                byte byteValidator = 255;

                if (arr.All(x => x == byteValidator))
                {
                    i = j;
                    break;
                }
            }

            byte[] result = new byte[i];
            Array.Copy(dataArr, 0, result, 0, i);
            return result;
        }

        /// <summary>
        /// Copies the whole target file to Constants.TEMP_FILENAME, with the target's extension, in
        /// the same directory, replacing any file of that name, and returns that path.
        /// </summary>
        private String CreateTempFile( String sRefFileName ) // function to create Temporary file used for Single download and Multi download
        {
            FileStream fs = new FileStream(sRefFileName, FileMode.Open);
            String tempFileName = System.IO.Path.GetDirectoryName(sRefFileName) + "\\" + Constants.TEMP_FILENAME + System.IO.Path.GetExtension(sRefFileName);
            using (fs)
            using (FileStream tempFs = File.Create(tempFileName, (int)fs.Length))
            {
                byte[] arrFs = new byte[fs.Length];
                fs.Read(arrFs, 0, arrFs.Length);
                tempFs.Write(arrFs, 0, arrFs.Length);
                fs.Close();
                tempFs.Close();
            }
            return tempFileName;
        }

        private void DeleteTempFile(string sRefFileName, bool bIsDownloadSuccessfull)
        {
            // Built the same way as in CreateTempFile, so both methods refer to the same file. On
            // success the temporary file is copied back over the target; in either case it is then
            // deleted if it exists.
            String tempFileName = System.IO.Path.GetDirectoryName(sRefFileName) + "\\" + Constants.TEMP_FILENAME + System.IO.Path.GetExtension(sRefFileName);

            //copy temp file to the Original File location.
            if (bIsDownloadSuccessfull)
            {
                FileStream tempFs = new FileStream(tempFileName, FileMode.Open);
                using (FileStream fs = File.Create(sRefFileName, (int)tempFs.Length))
                {
                    byte[] arrTempFs = new byte[tempFs.Length];
                    tempFs.Read(arrTempFs, 0, arrTempFs.Length);
                    fs.Write(arrTempFs, 0, arrTempFs.Length);
                    tempFs.Close();
                    fs.Close();
                }
            }

            //After copying delete temp file
            if (File.Exists(tempFileName))
                File.Delete(tempFileName);
        }

        public void restoreDefaultSettings()  
        {      
            Logger.Log( ">>> Restore factory settings" );
            try     
            {          
                byte[] command = new byte[2];          
                // Writes two zero bytes to the restore register; only IOException is logged before
                // the rethrow.
                objModbus.WriteSingleRegister(Constants.RESTORE_FACTORY_SETTINGS_REGISTER_ADDRESS, command);      
            }      
            catch (IOException e)     
            {
                Logger.Log("Error : " + e.Message);
                throw;      
            }  
        }  

        public void stopBatch()  
        {      
            Logger.Log( ">>> Stop batch" );
           
            try     
            {
                byte[] command = new byte[2];          
                // Writes two zero bytes to the stop register; any failure logs the stack trace and
                // is rethrown.
                objModbus.WriteSingleRegister(Constants.STOP_BATCH_REGISTER_ADDRESS, command);      
            }
            catch (Exception e)     
            {
                Logger.Log("LittleMasterDevice @ stopBatch Error : " + e.StackTrace);
                throw;      
            }
        }  

        /// <summary>
        /// Returns the raw error-flag bytes; logErrorFlags decodes them.
        /// </summary>
        public byte[] getErrorFlags()  
        {      
            Logger.Log( ">>> Reading error flags" );
            byte[] raw = null;      
            try     
            {          
                raw = objModbus.readMultipleRegisters(Constants.ERROR_FLAGS_REGISTER_ADDRESS,
                                         Constants.ERROR_FLAGS_REGISTER_COUNT);      
            }      
            catch (Exception e)     
            {
                Logger.Log("Error : " + e.Message);
                throw;      
            }          
            return raw;  
        } 

        public byte[] readFactoryCalibration()  
        {      
            Logger.Log( ">>> Reading factory calibration" );
            byte[] raw = null;      
            try     
            {          
                // Reads 4 registers starting at address 32 and returns the 8 bytes without
                // decoding them.
                raw = objModbus.readMultipleRegisters(32, 4);      
            }      
            catch (Exception e)      
            {
                Logger.Log("Error : " + e.Message);
                throw;      
            }      
            return raw;
        }

        /// <summary>
        /// downloadDataFromLittleMaster reads this flag at several points, so set it before the
        /// download starts.
        /// </summary>
        public bool IsMultipleDeviceFile
        {
            get { return bIsMultipleDeviceFile; }
            set { bIsMultipleDeviceFile = value; }
        }

        private bool isValidDevice() {
            LittleMasterDevice ld = new LittleMasterDevice();
            if (ld == null) 
            {
                return false;
            }
            if (maxChannels != ld.maxChannels) 
            {
                return false;
            }
            if (config.getCurrentTime() != ld.config.getCurrentTime()) 
            {
                return false;
            }
            if (config.getStartTime() != ld.config.getStartTime()) 
            {
                return false;
            }
            if (config.getStopTime() != ld.config.getStopTime()) 
            {
                return false;
            }
            if (config.getNumberOfReadings() != ld.config.getNumberOfReadings()) 
            {
                return false;
            }
            return true;
        }

        public void disconnectDevice()
        {            
            objModbus.closeCommPort();
        }

        public String getProductCode() 
        {
            return productCode;
        }
        public String getVersion()
        {
            return version;
        }
        public String getSerialNumber()
        {
            return serialNumber;
        }
        
        public BatchConfiguration getBatchConfiguration() 
        {      
            return config;
        }

        /// <summary>
        /// True below the ten percent level set in the constructor: 2.52 V when the maximum is 3.6
        /// V and the minimum 2.4 V.
        /// </summary>
        public bool batteryLow()  {     
            return getCurrentBatteryVoltage() < Constants.LOW_BATTERY_LEVEL;  
        }   

        private double[,] getValueRange()  {      
            return valueRanges;  
        }

        /// <summary>
        /// Device clock ticks taken at the last getCurrentData call.
        /// </summary>
        public long getLastReadingTime()  {      
            return lastReadingTime;  
        }

        public int getNumberOfChannels()  {      
            return numberOfChannels;  
        }   

        public bool isFirstUse()  {      
            return firstUse;  
        }


        private bool validVersion()
        { 
            // Double.Parse uses the current culture, so the text after the first character must
            // use that culture's decimal separator.
            double deviceVersion = Double.Parse(version.Substring(1));
            if (deviceVersion >= 1)
                return true;

            return false;
        }      

        /// <summary>
        /// Sets a fixed profile without reading productCode: not LMDISPO, USB interface, display
        /// present, sensors 'T', external sensor and 57600 entries. It then returns true.
        /// </summary>
        private bool validProductCode()
        {
            Constants.LMDISPO = false;
            Constants.PC_INTERFACE_USB = true;
            isDeviseWithDisplay = true;
            supportedSensors = 'T';
            isInternalSensor = false;            
            maxNumberOfEntries = 57600;

            return true;
        }

        private bool setLMType()
        {
            string lmType = productCode.Substring(0,1);
            switch(lmType)
            {                
                case "1":
                    Constants.LMDISPO = true;
                    return true;
                case "2":
                    Constants.LMDISPO = false;
                    return true;
                case "3":
                    Constants.LMDISPO = false;
                    return true;
                case "4":
                    Constants.LMDISPO = true;
                    return true;
                default:
                    return false;
            }
        }

        private bool setPcInterface()
        {           
            String pcInterface = productCode.Substring(1,1);
            switch (pcInterface)
            {
                case "0":                      
                    Constants.PC_INTERFACE_USB = false;
                    return true;
                case "1":
                    Constants.PC_INTERFACE_USB = true;
                    return true;
                default:
                    return false;
            }
        }

        private bool setDisplay()
        {
            string isDisplay = productCode.Substring(1, 1);
            switch (isDisplay)
            {
                case "0":
                    isDeviseWithDisplay = false;
                    return true;
                case "1":
                    isDeviseWithDisplay = true;
                    return true;
                default:
                    return false;
            }
        }

        private bool setSensor()
        {
            string sensor = productCode.Substring(2, 1);
            switch (sensor)
            {
                case "0":
                    supportedSensors = 'T';
                    return true;
                case "1":
                    supportedSensors = 'B';
                    return true;
                default:
                    return false;
            }
        }

        private bool setSensorType()
        {
            string sensorType = productCode.Substring(3, 1);
            switch (sensorType)
            {
                case "0":
                    isInternalSensor = true;
                    return true;
                case "1":
                    isInternalSensor = false;
                    return true;
                default:
                    return false;
            }
        }

        private bool setMemorySize()
        {
            maxNumberOfEntries = 57600;
            return true;
        }

        public string RampTest()
        {
            // Passes straight through to the modbus object and returns its text.
            return objModbus.RampTest();
        }

        private static readonly Object _locker = new Object();

        /// <summary>
        /// Exposes the modbus link that every device method here uses.
        /// </summary>
        public modbus GetModbusObject()
        {
            return objModbus;
        }

        private static readonly object locker = new object();
    }
}
