/*
 * Checks measurements taken from a device against limits held in an XML acceptance document. The
 * constructor wraps the XML text in an XmlReader and hands it to a ReadXMLFile. Every check asks
 * that reader for its limit by node name and field name at the moment it runs, so no limit is
 * cached here. A failed range, difference, current or error-count check shows a warning box and
 * returns false. The seven-day check returns false without showing anything.
 */
using System.Collections;

namespace LMView
{
    class AcceptanceFile
    {
       /// <summary>
       /// The reader is created once over the whole XML string, and ReadXMLFile is given this same
       /// instance.
       /// </summary>
       private System.Xml.XmlReader xmlReader;	
       private ReadXMLFile readXmlFile;
    	
	  public AcceptanceFile(string xmlData)
		 {
            xmlReader = System.Xml.XmlReader.Create(new System.IO.StringReader(xmlData));
		    readXmlFile = new ReadXMLFile(xmlReader);
			  }
		 /// <summary>
		 /// Returns the list ReadXMLFile builds from the CODE values under PCB-ID; nothing here
		 /// checks how many codes it holds.
		 /// </summary>
		 public ArrayList getPCBIDCode() 
		 {
			return readXmlFile.ReadNodeValues("PCB-ID", "CODE");
		 }
		 /*BATTERY_VOLTAGE_BEFORE_SWITCH_PRESSED*/
        public bool isValid_BVBeforeSwitchPressed(double batteryWalt)
        {
            // Limits are parsed with double.Parse in the current culture, so a malformed limit
            // throws instead of making the check return false.
            double minBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_BEFORE_SWITCH_PRESSED", "MINIMUM"));
            double maxBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_BEFORE_SWITCH_PRESSED", "MAXIMUM"));
            // Both bounds are inclusive: with limits 2.8 and 3.6, a reading of exactly 2.8 or 3.6
            // passes, while 2.79 fails as low.
            if (batteryWalt < minBatteryWalt)
            {
                MyMessageBox.ShowBox("Low battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            else if (batteryWalt > maxBatteryWalt)
            {
                MyMessageBox.ShowBox("Not valid battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED*/
        public bool isValid_BVAfterSwitchPressed(double batteryWalt)
        {
            // Same inclusive range test as the before-press check, but using the limits of the
            // after-press node.
            double minBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED", "MINIMUM"));
            double maxBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED", "MAXIMUM"));
            if (batteryWalt < minBatteryWalt)
            {
                MyMessageBox.ShowBox("Low battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            else if (batteryWalt > maxBatteryWalt)
            {
                MyMessageBox.ShowBox("Not valid battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }        
        /*   BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED - DIFERENCE	*/
        public bool isValid_BVDiffAfterBeforeSwitchPressed(double beforeWalt, double afterWalt)
        {
            // The allowed drop is read from the DIFERENCE field of the after-press node, and the
            // key must match the XML's spelling exactly.
            double deltaWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED", "DIFERENCE"));
            // A positive value means the voltage fell; a reading that rose gives a negative drop,
            // which always passes.
            double dfWalt = beforeWalt - afterWalt;
            // A drop equal to the limit already fails: with a limit of 0.2, readings of 3.0 before
            // and 2.9 after give 0.1 and pass, while 3.0 and 2.7 give 0.3 and fail.
            if (dfWalt >= deltaWalt)
            {
                MyMessageBox.ShowBox("Not valid battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*BATTERY_VOLTAGE_BEFORE_INSERTING_IN_LM*/
        public bool isValid_BVBeforeInsertInLM(double batteryWalt)
        {
            // Inclusive range test against the limits for the reading taken before inserting in
            // LM.
            double minBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_BEFORE_INSERTING_IN_LM", "MINIMUM"));
            double maxBatteryWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_BEFORE_INSERTING_IN_LM", "MAXIMUM"));
            if (batteryWalt < minBatteryWalt)
            {
                MyMessageBox.ShowBox("Low battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            else if (batteryWalt > maxBatteryWalt)
            {
                MyMessageBox.ShowBox("Not valid battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*CURRENT_OF_LM*/
        public bool isValid_CurrentOfLM(double currentLM)
        {
            double maxcurrent;
            // When Constants.LMDISPO is set, the LMTRANSIT field is the limit; otherwise the
            // LMVIEW field is used. Only an upper limit applies, and a current equal to it passes.
            if (Constants.LMDISPO)
                maxcurrent = double.Parse(readXmlFile.ReadNodeValue("CURRENT_OF_LM", "LMTRANSIT"));
            else
                maxcurrent = double.Parse(readXmlFile.ReadNodeValue("CURRENT_OF_LM", "LMVIEW"));
            if (currentLM > maxcurrent)
            {
                MyMessageBox.ShowBox("Device current is too high.", "Current Of LM", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*	NO_OF_ERRORS TEMPERATURE*/
        public bool isValid_NoOfErrorInTemperatureMeasurement(string sNoErrorInTemperatureMeasurement)
        {
            // The limit and the reported count both arrive as text and are parsed with int.Parse,
            // so a non-numeric count throws rather than failing the check.
            int noOfErrorInTemperatue = int.Parse(readXmlFile.ReadNodeValue("NO_OF_ERRORS", "TEMPERATURE"));
            int noOfErrorInTemperatueMeasurement = int.Parse(sNoErrorInTemperatureMeasurement);
            // A count equal to the allowed number passes; one more fails.
            if (noOfErrorInTemperatueMeasurement > noOfErrorInTemperatue)
            {
                MyMessageBox.ShowBox("Error in Temperature Measurement is beyond its requirement.", "Error In Device", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*	NO_OF_ERRORS RH */
        public bool isValid_NoOfErrorInRHMeasurement(string sNoErrorInRHMeasurement)
        {
            // Same count test as the temperature check, using the RH limit.
            int iNoOfErrorInRH = int.Parse(readXmlFile.ReadNodeValue("NO_OF_ERRORS", "RH"));
            int iNoOfErrorInRHMeasurement = int.Parse(sNoErrorInRHMeasurement);
            if (iNoOfErrorInRHMeasurement > iNoOfErrorInRH)
            {
                MyMessageBox.ShowBox("Error in RH Measurement is beyond its requirement.", "Error In Device", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*NO_OF_ERRORS BATTERY*/
        public bool isValid_NoOfErrorInBattery(string sNoErrorInBattery)
        {
            // Same count test, using the BATTERY limit.
            int iNoOfErrorInBattery = int.Parse(readXmlFile.ReadNodeValue("NO_OF_ERRORS", "BATTERY"));
            int iNoOfErrorInBatteryCheck = int.Parse(sNoErrorInBattery);
            if (iNoOfErrorInBatteryCheck > iNoOfErrorInBattery)
            {
                MyMessageBox.ShowBox("Error in Battery is beyond its requirement.", "Error In Device", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*NO_OF_ERRORS LRC*/
        public bool isValid_NoOfErrorInLRC(string sNoErrorInLRC)
        {
            // Same count test, using the LRC limit.
            int iNoOfErrorInErrorInLRC = int.Parse(readXmlFile.ReadNodeValue("NO_OF_ERRORS", "LRC"));
            int iNoOfErrorErrorInLRC = int.Parse(sNoErrorInLRC);
            if (iNoOfErrorErrorInLRC > iNoOfErrorInErrorInLRC)
            {
                MyMessageBox.ShowBox("Error in LRC is beyond its requirement.", "Error In Device", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*BATTERY_VOLTAGE_AFTER_7_DAY_TEST - DIFERENCE*/
        public bool isValid_BVDiffAfterBeforeDeviceTest(double beforeWalt, double afterWalt)
        {
            // The drop over the seven-day test is judged like the switch-press drop: before minus
            // after, failing once it reaches the DIFERENCE limit.
            double deltaWalt = double.Parse(readXmlFile.ReadNodeValue("BATTERY_VOLTAGE_AFTER_7_DAY_TEST", "DIFERENCE"));
            double dfWalt = beforeWalt - afterWalt;
            if (dfWalt >= deltaWalt)
            {
                MyMessageBox.ShowBox("Not valid battery voltage. Replace the battery.", "Battery voltage", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                return false;
            }
            return true;
        }
        /*_7_DAY_TEST_CHECK - MAXIMUM	*/
        public bool isValid_7_Day_Test(double deltaY)
        {
            // Fails only when deltaY is above MAXIMUM. It shows no message, so the caller has to
            // report the failure.
            double maxDeltaTemp = double.Parse(readXmlFile.ReadNodeValue("_7_DAY_TEST_CHECK", "MAXIMUM"));
            if (deltaY > maxDeltaTemp)
            {
                return false;
            }
            return true;
        }
    }
}
