/*
 * Drives the program's calibration dialog, main menu, acceptance check dialog and acceptance rules
 * against the in-memory logger simulation, and compares the modal boxes they show, as collected by
 * TestSupport.closeModalBoxes, with the expected warnings. xUnit builds a new instance for each
 * test, so the constructor gives every test its own acceptance file and Dispose removes it. The
 * calibration tests write to the simulated logger and put the starting scale and offset back in a
 * finally block, so later tests see the values they started with.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Forms;

using LMView.Common;
using Xunit;

namespace LMView.Tests
{
    /// <summary>
    /// The Device menu's checks on the stand-in logger: calibration through its dialog, the ramp
    /// test from the menu, the acceptance check dialog, and each rule of an acceptance file the
    /// test writes. A rule's row gives the warning box its failure shows ("" when it passes).
    /// </summary>
    public class DeviceCheckTests : IDisposable
    {
        /// <summary>
        /// The limits every rule test traces against: before switch 3.25 to 3.75 V, after switch 3
        /// to 3.5 V with a drop limit of 0.25, before insertion 3.5 to 4 V, current 50 (LMVIEW) or
        /// 30 (LMTRANSIT), error counts 0 to 3, a 7-day drop of 0.5 and a 7-day delta of 0.5. The
        /// codes of both PCB-ID elements are listed together in txtPCBIDCodes.
        /// </summary>
        private const string ACCEPTANCE_XML = @"<ACCEPTANCE>
  <PCB-ID><CODE>PCB-A1</CODE></PCB-ID>
  <PCB-ID><CODE>PCB-B2</CODE><CODE>PCB-B3</CODE></PCB-ID>
  <BATTERY_VOLTAGE_BEFORE_SWITCH_PRESSED><MINIMUM>3.25</MINIMUM><MAXIMUM>3.75</MAXIMUM></BATTERY_VOLTAGE_BEFORE_SWITCH_PRESSED>
  <BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED><MINIMUM>3</MINIMUM><MAXIMUM>3.5</MAXIMUM><DIFERENCE>0.25</DIFERENCE></BATTERY_VOLTAGE_AFTER_SWITCH_PRESSED>
  <BATTERY_VOLTAGE_BEFORE_INSERTING_IN_LM><MINIMUM>3.5</MINIMUM><MAXIMUM>4</MAXIMUM></BATTERY_VOLTAGE_BEFORE_INSERTING_IN_LM>
  <CURRENT_OF_LM><LMVIEW>50</LMVIEW><LMTRANSIT>30</LMTRANSIT></CURRENT_OF_LM>
  <NO_OF_ERRORS><TEMPERATURE>0</TEMPERATURE><RH>1</RH><BATTERY>2</BATTERY><LRC>3</LRC></NO_OF_ERRORS>
  <BATTERY_VOLTAGE_AFTER_7_DAY_TEST><DIFERENCE>0.5</DIFERENCE></BATTERY_VOLTAGE_AFTER_7_DAY_TEST>
  <_7_DAY_TEST_CHECK><MAXIMUM>0.5</MAXIMUM></_7_DAY_TEST_CHECK>
</ACCEPTANCE>";
        /// <summary>
        /// Only the first line of a box is compared in the dialog test, so these are the first
        /// lines of the battery warnings.
        /// </summary>
        private const string LOW_BATTERY = "Battery voltage: Low battery voltage. Replace the battery.";
        private const string BAD_BATTERY = "Battery voltage: Not valid battery voltage. Replace the battery.";

        /// <summary>
        /// A new GUID in "N" form, 32 hex digits, gives each test instance its own file name.
        /// </summary>
        private readonly string sAcceptanceFile = Path.Combine(Path.GetTempPath(), "DeviceCheckTests-" + Guid.NewGuid().ToString("N") + ".xml");

        public DeviceCheckTests()
        {
            File.WriteAllText(sAcceptanceFile, ACCEPTANCE_XML);
        }

        public void Dispose()
        {
            File.Delete(sAcceptanceFile);
        }

        [Theory]
        [InlineData(0)]
        [InlineData(1)]
        public void Calibration_WrittenComesBackOnReopen_OtherPairKept(int iParameter)
        {
            LittleMasterDevice device = new LittleMasterDevice();
            // The raw words are kept before anything is written, so the finally block can restore
            // them even when an assertion fails.
            double[] dStart = device.getScaleAndOffset();
            try
            {
                // Each form reads the device when it is built, so the third form shows what the
                // first two wrote.
                using (Calibration frmCalibration = new Calibration(device))
                    Assert.True(save(frmCalibration, 1 - iParameter, "0.98", "-1.5"));
                using (Calibration frmCalibration = new Calibration(device))
                    Assert.True(save(frmCalibration, iParameter, "1.02", "0.5"));
                using (Calibration frmCalibration = new Calibration(device))
                {
                    // The current fields show raw words: scale 1.02 as 1020 thousandths and offset
                    // 0.5 as 50 hundredths; the factory pair stays 1000 and 0.
                    Assert.Equal(new[] { "1020", "50", "1000", "0", "1.02", "0.5" }, fields(frmCalibration, iParameter));
                    // Writing the selected pair second must not overwrite the pair written first:
                    // 0.98 shows as 980 and -1.5 as -150.
                    Assert.Equal(new[] { "980", "-150", "1000", "0", "0.98", "-1.5" }, fields(frmCalibration, 1 - iParameter));
                }
            }
            finally
            {
                // Word 0 is the offset in hundredths and word 1 the scale in thousandths, as the
                // simulation's calibrate reads them, so the factory 0 and 1000 go back as offset 0
                // and scale 1.0.
                device.setScaleAndOffset(0, dStart[1] / 1000, dStart[0] / 100, dStart);
            }
        }

        [Fact]
        public void Calibration_NotANumber_IsToldAndNothingWritten()
        {
            LittleMasterDevice device = new LittleMasterDevice();
            double[] dStart = device.getScaleAndOffset();
            using (Calibration frmCalibration = new Calibration(device))
            {
                // Starting at true means the assertion also fails if the save never runs.
                bool bSaved = true;
                // "1,0x" cannot be read as a number, so the save is refused with one box.
                List<string> lstBoxes = TestSupport.closeModalBoxes(() => bSaved = save(frmCalibration, 0, "1,0x", "0"));
                Assert.False(bSaved);
                Assert.StartsWith("Calibration: Calibration is not written.", Assert.Single(lstBoxes));
            }
            Assert.Equal(dStart, device.getScaleAndOffset());
        }

        [Fact]
        public void RampTest_FromDeviceMenu_ShowsTheDevicesAnswer()
        {
            using (LittleMasterMain frmMain = new LittleMasterMain())
            {
                frmMain.littleMasterDevice = new LittleMasterDevice();
                // The Device menu is used only after going online, and Items[0] is taken to be
                // that menu.
                frmMain.setOffline(false);
                ToolStripMenuItem mnuDevice = (ToolStripMenuItem)frmMain.MainMenuStrip.Items[0];
                ToolStripItem mnuRampTest = mnuDevice.DropDownItems.Cast<ToolStripItem>().Single(i => i.Text == "&Ramp Test");
                List<string> lstBoxes = TestSupport.closeModalBoxes(mnuRampTest.PerformClick);
                // The simulated ramp test depends only on the scale, offset and temperature range,
                // not the clock, so calling it again gives the same text the menu showed.
                Assert.Equal(new[] { "Ramp Test: " + frmMain.littleMasterDevice.RampTest() }, lstBoxes);
            }
        }

        [Fact]
        public void AcceptanceCheck_ListsEachCheck_FailuresWarned_DeviceValuesFilledIn()
        {
            using (AcceptanceCheck frmCheck = new AcceptanceCheck(new LittleMasterDevice()))
            {
                // Name and value pairs: a drop of 3.5 to 3.25 equals the 0.25 limit and fails, 60
                // is above both current limits, the 7-day drop of 0.25 is under 0.5, and "x"
                // leaves the delta unchecked.
                string[] arrTyped = { "txtFile", sAcceptanceFile, "txtBVBeforeSwitch", "3.5", "txtBVAfterSwitch", "3.25", "txtBVBeforeInsert", "3.6",
                    "txtCurrent", "60", "txtBVBeforeTest", "3.5", "txtBVAfterTest", "3.25", "txtTestDelta", "x" };
                for (int i = 0; i < arrTyped.Length; i += 2)
                    frmCheck.Controls[arrTyped[i]].Text = arrTyped[i + 1];
                List<string> lstBoxes = TestSupport.closeModalBoxes(frmCheck.checkAcceptance);

                // The simulated current data block holds 345 hundredths as its third word, shown
                // as 3.45 V.
                Assert.Equal("3.45", frmCheck.Controls["txtBatteryVoltage"].Text);
                // One box for each failure in rule order; the passes, and the error counts that
                // pass against the all-zero error flags, show none.
                Assert.Equal(new[] { BAD_BATTERY, "Current Of LM: Device current is too high.", "Acceptance Check: 7-day test delta is not checked." },
                    lstBoxes.Select(s => s.Split('\n')[0]));
                Assert.Equal(new[] {
                    "Battery voltage before switch pressed: Pass", "Battery voltage after switch pressed: Pass",
                    "Battery voltage drop on switch press: Fail", "Battery voltage before insertion: Pass", "Device current: Fail",
                    "Temperature errors: Pass", "RH errors: Pass", "Battery errors: Pass", "Communication (LRC) errors: Pass",
                    "Battery voltage drop in 7-day test: Pass", "7-day test delta: Not checked" },
                    ((ListView)frmCheck.Controls["lvResults"]).Items.Cast<ListViewItem>().Select(item => item.Text + ": " + item.SubItems[1].Text));
                Assert.Equal("PCB-A1, PCB-B2, PCB-B3", frmCheck.Controls["txtPCBIDCodes"].Text);
            }
        }

        [Fact]
        public void AcceptanceCheck_FileNotRead_IsToldAndNothingChecked()
        {
            using (AcceptanceCheck frmCheck = new AcceptanceCheck(new LittleMasterDevice()))
            {
                // An unclosed root element makes the file unreadable, so the result list stays
                // empty.
                File.WriteAllText(sAcceptanceFile, "<ACCEPTANCE>");
                frmCheck.Controls["txtFile"].Text = sAcceptanceFile;
                List<string> lstBoxes = TestSupport.closeModalBoxes(frmCheck.checkAcceptance);
                Assert.StartsWith("Acceptance Check: The acceptance file is not read.", Assert.Single(lstBoxes));
                Assert.Empty(((ListView)frmCheck.Controls["lvResults"]).Items);
            }
        }

        /// <summary>
        /// Both limits pass; below the minimum is low, above the maximum is not valid.
        /// </summary>
        [Theory]
        [InlineData("isValid_BVBeforeSwitchPressed", 3.25, "")]
        [InlineData("isValid_BVBeforeSwitchPressed", 3.2, LOW_BATTERY)]
        [InlineData("isValid_BVBeforeSwitchPressed", 3.8, BAD_BATTERY)]
        [InlineData("isValid_BVAfterSwitchPressed", 3.5, "")]
        [InlineData("isValid_BVAfterSwitchPressed", 2.9, LOW_BATTERY)]
        [InlineData("isValid_BVAfterSwitchPressed", 3.6, BAD_BATTERY)]
        [InlineData("isValid_BVBeforeInsertInLM", 3.5, "")]
        [InlineData("isValid_BVBeforeInsertInLM", 3.4, LOW_BATTERY)]
        [InlineData("isValid_BVBeforeInsertInLM", 4.1, BAD_BATTERY)]
        public void AcceptanceRule_BatteryVoltageWithinLimits(string sRule, double dVoltage, string sWarning)
        {
            // The limit values themselves pass: 3.25 is the before-switch minimum and 3.5 the
            // after-switch maximum.
            assertRule(sRule, sWarning, dVoltage);
        }

        /// <summary>
        /// A drop equal to DIFERENCE fails.
        /// </summary>
        [Theory]
        [InlineData("isValid_BVDiffAfterBeforeSwitchPressed", 3.5, 3.3, "")]
        [InlineData("isValid_BVDiffAfterBeforeSwitchPressed", 3.5, 3.25, BAD_BATTERY)]
        [InlineData("isValid_BVDiffAfterBeforeDeviceTest", 3.5, 3.25, "")]
        [InlineData("isValid_BVDiffAfterBeforeDeviceTest", 3.5, 3.0, BAD_BATTERY)]
        public void AcceptanceRule_BatteryVoltageDropUnderDifference(string sRule, double dBefore, double dAfter, string sWarning)
        {
            // 3.5 to 3.3 drops about 0.2 and passes, while 3.5 to 3.25 drops exactly the 0.25
            // limit and fails; in the 7-day rule 0.25 stays under 0.5 and 0.5 fails.
            assertRule(sRule, sWarning, dBefore, dAfter);
        }

        /// <summary>
        /// LMDISPO picks the LMTRANSIT limit, otherwise LMVIEW; the limit itself passes.
        /// </summary>
        [Theory]
        [InlineData(false, 50.0, "")]
        [InlineData(false, 50.5, "Current Of LM: Device current is too high.")]
        [InlineData(true, 30.0, "")]
        [InlineData(true, 30.5, "Current Of LM: Device current is too high.")]
        public void AcceptanceRule_CurrentOfLMUpToLimit(bool bLMDISPO, double dCurrent, string sWarning)
        {
            // LMDISPO is shared static state, so its old value is restored even if the rule
            // throws.
            bool bWas = Constants.LMDISPO;
            Constants.LMDISPO = bLMDISPO;
            try
            {
                assertRule("isValid_CurrentOfLM", sWarning, dCurrent);
            }
            finally
            {
                Constants.LMDISPO = bWas;
            }
        }

        [Theory]
        [InlineData("isValid_NoOfErrorInTemperatureMeasurement", "0", "")]
        [InlineData("isValid_NoOfErrorInTemperatureMeasurement", "1", "Error In Device: Error in Temperature Measurement is beyond its requirement.")]
        [InlineData("isValid_NoOfErrorInRHMeasurement", "1", "")]
        [InlineData("isValid_NoOfErrorInRHMeasurement", "2", "Error In Device: Error in RH Measurement is beyond its requirement.")]
        [InlineData("isValid_NoOfErrorInBattery", "2", "")]
        [InlineData("isValid_NoOfErrorInBattery", "3", "Error In Device: Error in Battery is beyond its requirement.")]
        [InlineData("isValid_NoOfErrorInLRC", "3", "")]
        [InlineData("isValid_NoOfErrorInLRC", "4", "Error In Device: Error in LRC is beyond its requirement.")]
        public void AcceptanceRule_ErrorCountUpToLimit(string sRule, string sCount, string sWarning)
        {
            // Counts are passed as strings, and each limit from the file passes while one above it
            // fails.
            assertRule(sRule, sWarning, sCount);
        }

        /// <summary>
        /// The 7-day delta fails above MAXIMUM without a warning of its own.
        /// </summary>
        [Theory]
        [InlineData(0.5, true)]
        [InlineData(0.75, false)]
        public void AcceptanceRule_SevenDayDeltaUpToMaximum(double dDelta, bool bValid)
        {
            AcceptanceFile acceptanceFile = new AcceptanceFile(File.ReadAllText(sAcceptanceFile));
            // Starting opposite to the expected result makes a rule that never runs fail the
            // assertion.
            bool bResult = !bValid;
            Assert.Empty(TestSupport.closeModalBoxes(() => bResult = acceptanceFile.isValid_7_Day_Test(dDelta)));
            Assert.Equal(bValid, bResult);
        }

        private static bool save(Calibration frmCalibration, int iParameter, string sScale, string sOffset)
        {
            ((ComboBox)frmCalibration.Controls["cmbParameter"]).SelectedIndex = iParameter;
            frmCalibration.Controls["txtScale"].Text = sScale;
            frmCalibration.Controls["txtOffset"].Text = sOffset;
            // The parameter is selected before typing, as selecting one shows its own values in
            // these boxes, the way fields reads them back.
            return frmCalibration.saveCalibration();
        }

        /// <summary>
        /// Current scale and offset, factory scale and offset, new scale and offset, as shown.
        /// </summary>
        private static string[] fields(Calibration frmCalibration, int iParameter)
        {
            ((ComboBox)frmCalibration.Controls["cmbParameter"]).SelectedIndex = iParameter;
            // The order matches the expected arrays of the calibration test.
            return new[] { "txtCurrentScale", "txtCurrentOffset", "txtFactoryScale", "txtFactoryOffset", "txtScale", "txtOffset" }
                .Select(sName => frmCalibration.Controls[sName].Text).ToArray();
        }

        /// <summary>
        /// Runs the rule on the acceptance file: it passes when no warning is expected, and
        /// otherwise fails showing that one warning.
        /// </summary>
        private void assertRule(string sRule, string sWarning, params object[] arrArgs)
        {
            AcceptanceFile acceptanceFile = new AcceptanceFile(File.ReadAllText(sAcceptanceFile));
            // Starting opposite to the expected result makes a call that never runs fail.
            bool bValid = sWarning != "";
            // The rule is found by name as a public instance method, and arrArgs must match its
            // parameter types, double or string; an exception inside comes out wrapped by Invoke.
            List<string> lstBoxes = TestSupport.closeModalBoxes(() => bValid = (bool)typeof(AcceptanceFile).GetMethod(sRule).Invoke(acceptanceFile, arrArgs));
            Assert.Equal(sWarning == "", bValid);
            // A passing rule must show no box, and a failing one exactly its one warning.
            Assert.Equal(sWarning == "" ? new string[0] : new[] { sWarning }, lstBoxes);
        }
    }
}
