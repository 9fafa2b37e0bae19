/*
 * Loads a device's batch configuration into editable public fields, which are exposed again as
 * properties for binding, and writes the edited values back to the device. The constructor must
 * run first. It fetches the configuration object from the device held by the main window and
 * copies each setting out. configureBatch then pushes the fields back into that same object and
 * sends it. On a communication failure it switches the application to offline mode before
 * rethrowing.
 */
using System;
using System.Windows;
using LMView.Common;
using System.Windows.Forms;

namespace LMView
{
    public class clsSetUpBatchOnLM
    {
        /// <summary>
        /// The main window is kept so that a failed send can switch it offline. The device is taken
        /// from it once, in the constructor.
        /// </summary>
        LittleMasterMain objLittleMasterMain = null;
        LittleMasterDevice objLittleMasterDevice = null;
        /// <summary>
        /// The configuration object fetched in the constructor. configureBatch updates this same
        /// reference and hands it back to the device, so both must run on one instance.
        /// </summary>
        BatchConfiguration config;
        public int intervel;
        //this is done for data binding
        public string operatorNameField;
        public string batchNameField;
        public DateTime startDateField;
        public DateTime stopDateField;
        public DateTime currentDateField;
        public string alarmTemp1Field;
        public string alarmTemp2Field;
        public string alarmTemp3Field;
        public int alarmDelay1Field;
        public int alarmDelay2Field;
        public int alarmDelay3Field;
        public int alarmAckField;
        public char tempUnit;
        public int numberOfReadingsField;
        public long intervalField;
        public char supportedSensors;
        public bool bDisplayPermenantOn;
        /// <summary>
        /// This is private, unlike the other settings, so it is reached only through the
        /// DateTimeFormat property.
        /// </summary>
        private string dateTimeFormat;

        public clsSetUpBatchOnLM(LittleMasterMain littleMasterMain)
        {
           
            objLittleMasterMain = littleMasterMain;
            objLittleMasterDevice = objLittleMasterMain.littleMasterDevice;
            config = objLittleMasterDevice.getBatchConfiguration();
            operatorNameField = config.getOperatorName();
            batchNameField = config.getBatchName();
            // The configuration holds times as tick counts. Each is wrapped in a DateTime here and
            // turned back with Ticks in configureBatch.
            currentDateField = new DateTime(config.getCurrentTime());
            startDateField = new DateTime(config.getStartTime());
            stopDateField = new DateTime(config.getStopTime());
            numberOfReadingsField = config.getTotalNumberOfReadings();
            // The cast to long comes before the multiply so a large interval cannot overflow int.
            // For example, an interval of 60 gives 60000.
            intervalField = (long)config.getInterval() * 1000;
            supportedSensors = objLittleMasterDevice.getSupportedSensors();
            // For sensor type 'R' the stored alarm temperatures are not read, and each alarm field
            // is set to "0", which configureBatch later parses back to 0.0.
            if (objLittleMasterDevice.getSupportedSensors() == 'R')
            {
                alarmTemp1Field = "0";
                alarmTemp2Field = "0";
                alarmTemp3Field = "0";
            }
            else
            {
                alarmTemp1Field = config.getAlarmTemp1().ToString();
                alarmTemp2Field = config.getAlarmTemp2().ToString();
                alarmTemp3Field = config.getAlarmTemp3().ToString();
            }
            alarmDelay1Field = config.getAlarmDelay1();
            alarmDelay2Field = config.getAlarmDelay2();
            alarmDelay3Field = config.getAlarmDelay3();
            tempUnit = config.getUnit();
            bDisplayPermenantOn = config.getDisplayPermenantOn();
            dateTimeFormat = config.GetDateTimeFormat();
        }
        
        public void configureBatch()
        {
            string strOperator = operatorNameField;
            // Pads the name with spaces to the length of the space literal. For example, "ABC"
            // takes Substring(3), which is seven spaces, giving ten characters. A name longer than
            // the literal throws ArgumentOutOfRangeException and a null name throws
            // NullReferenceException, both before anything is sent.
            strOperator = strOperator + "          ".Substring(strOperator.Length);
            config.setOperatorName(strOperator);
            string strbatch = batchNameField;
            // Uses the same fixed-width padding and has the same length and null limits as the
            // operator name.
            strbatch = strbatch + "          ".Substring(strbatch.Length);
            config.setBatchName(strbatch);
            // A failure here shows its message and ends the set-up, so nothing is sent with a
            // rejected time.
            try
            {
                config.setStartTime(startDateField.Ticks);
                config.setStopTime(stopDateField.Ticks);
                config.setCurrentTime(currentDateField.Ticks);
            }
            catch (Exception e)
            {                
                System.Windows.Forms.MessageBox.Show(e.Message);
                throw;
            }
            // double.Parse uses the current culture. Text that is not a number in that culture
            // throws FormatException here, after the times were set but before the send.
            config.setAlarmTemp1(double.Parse(alarmTemp1Field));
            config.setAlarmTemp2(double.Parse(alarmTemp2Field));
            config.setAlarmTemp3(double.Parse(alarmTemp3Field));
            config.setAlarmDelay1(alarmDelay1Field);
            config.setAlarmDelay2(alarmDelay2Field);
            config.setAlarmDelay3(alarmDelay3Field);
            config.setUnit(tempUnit);
            config.setDisplayPermenantOn(bDisplayPermenantOn)  ;
            config.SetDateTimeFormat(dateTimeFormat);
            // On failure the order is: set the global offline flag, warn the user, tell the main
            // window to go offline, and log the stack trace. The rethrow keeps the success box
            // below from showing.
            try { objLittleMasterDevice.setUpBatchConfiguration(config); }
            catch (Exception ex) {
                // Constants.OFFLINE is static, so the offline state is shared beyond this object.
                Constants.OFFLINE = true;
                MyMessageBox.ShowBox("Error : C0007\n" + "Error Communicating With Device...." + "\n" + "Switching To Offline Mode", "LittleMaster", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                objLittleMasterMain.setOffline(Constants.OFFLINE);
                Logger.Log("clsSetupBatchOnLM@configureBatch Exception : " + ex.StackTrace);
                throw;
            }

            // Reached only when every step above succeeded, since each failure path either throws
            // or rethrows.
            MyMessageBox.ShowBox("Batch is Configured Successfully.", "Configuration Successful", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);

        }
        
        /// <summary>
        /// Each underscore-suffixed property reads and writes one public field above with no other
        /// logic. A binding and direct field access therefore change the same value, and that value
        /// is what configureBatch reads for the settings it sends.
        /// </summary>
        public string operatorNameField_
        {
            get
            {
                return this.operatorNameField;
            }
            set
            {
                this.operatorNameField = value;
            }
        }
        public string batchNameField_
        {
            get
            {
                return this.batchNameField;
            }
            set
            {
                this.batchNameField = value;
            }
        }
        public DateTime startDateField_
        {
            get
            {
                return this.startDateField;
            }
            set
            {
                this.startDateField = value;
            }
        }
        public DateTime stopDateField_
        {
            get
            {
                return this.stopDateField;
            }
            set
            {
                this.stopDateField = value;
            }
        }
        public DateTime currentDateField_
        {
            get
            {
                return this.currentDateField;
            }
            set
            {
                this.currentDateField = value;
            }
        }
        public string alarmTemp1Field_
        {
            get
            {
                return this.alarmTemp1Field;
            }
            set
            {
                this.alarmTemp1Field = value;
            }
        }
        public string alarmTemp2Field_
        {
            get
            {
                return this.alarmTemp2Field;
            }
            set
            {
                this.alarmTemp2Field = value;
            }
        }
        public string alarmTemp3Field_
        {
            get
            {
                return this.alarmTemp3Field;
            }
            set
            {
                this.alarmTemp3Field = value;
            }
        }
        public int alarmDelay1Field_
        {
            get
            {
                return this.alarmDelay1Field;
            }
            set
            {
                this.alarmDelay1Field = value;
            }
        }
        public int alarmDelay2Field_
        {
            get
            {
                return this.alarmDelay2Field;
            }
            set
            {
                this.alarmDelay2Field = value;
            }
        }
        public int alarmDelay3Field_
        {
            get
            {
                return this.alarmDelay3Field;
            }
            set
            {
                this.alarmDelay3Field = value;
            }
        }
        /// <summary>
        /// Maps to alarmAckField, whose name differs from the property's.
        /// </summary>
        public int alarmAcknowldegeField_
        {
            get
            {
                return this.alarmAckField;
            }
            set
            {
                this.alarmAckField = value;
            }
        }
        public char tempUnit_
        {
            get
            {
                return this.tempUnit;
            }
            set
            {
                this.tempUnit = value;
            }
        }
        public int numberOfReadingsField_
        {
            get
            {
                return this.numberOfReadingsField;
            }
            set
            {
                this.numberOfReadingsField = value;
            }
        }
        /// <summary>
        /// Holds the value computed in the constructor, which is the configured interval times
        /// 1000.
        /// </summary>
        public long intervalField_
        {
            get
            {
                return this.intervalField;
            }
            set
            {
                this.intervalField = value;
            }
        }
        /// <summary>
        /// Set in the constructor from the device. The 'R' test there queries the device again
        /// rather than reading this field, so changing this later does not alter the alarm
        /// defaults.
        /// </summary>
        public char SupportedSensors_
        {
            get
            {
                return this.supportedSensors;
            }
            set
            {
                this.supportedSensors = value;
            }
        }
        /// <summary>
        /// Unlike the underscore properties, this and DateTimeFormat have plain names. Both feed
        /// setters in configureBatch.
        /// </summary>
        public bool DisplayPermenantOn
        {
            get { return bDisplayPermenantOn; }
            set { bDisplayPermenantOn = value; }
        }

        /// <summary>
        /// The only public access to dateTimeFormat, which configureBatch writes back with
        /// SetDateTimeFormat.
        /// </summary>
        public string DateTimeFormat
        {
            get { return dateTimeFormat; }
            set { dateTimeFormat = value; }
        } 

        }
}
