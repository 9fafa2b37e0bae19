/*
 * Checks a logger against an acceptance XML file and lists each check's result. The constructor
 * reads the battery voltage and the four error counts from the device once, when the dialog opens,
 * and lays out typed fields for the hand-measured values. The result list and the PCB-ID box sit
 * to the right of those fields. The Check button calls checkAcceptance, which reads the file,
 * fills the PCB-ID codes, and passes each validator to check. check turns the validator's true,
 * false or exception into one row of the list, so a bad value or a failed check never stops the
 * checks after it.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// The acceptance check of a logger against an acceptance XML file. The values the logger gives
    /// are filled in (battery voltage, error flag counts), the test results are typed, and Check
    /// runs every check of the file and lists each one's pass or fail and the file's PCB-ID codes.
    /// </summary>
    public class AcceptanceCheck : DeviceDialog
    {
        /// <summary>
        /// The error-count boxes are kept as fields because checkAcceptance passes their text, not
        /// a parsed number, to the file's validators.
        /// </summary>
        private TextBox txtFile, txtTemperatureErrors, txtRHErrors, txtCommunicationErrors, txtBatteryErrors;
        private TextBox txtBVBeforeSwitch, txtBVAfterSwitch, txtBVBeforeInsert, txtCurrent, txtBVBeforeTest, txtBVAfterTest, txtTestDelta;
        private TextBox txtPCBIDCodes;
        private ListView lvResults;

        public AcceptanceCheck(LittleMasterDevice device) : base("Acceptance Check", device)
        {
            txtFile = addField("Acceptance file", "txtFile", new TextBox());
            txtFile.Width = 450;
            addButton("Browse...", 710, btnBrowse_Click).Top = txtFile.Top;
            // Marks the top of the field column below the file row, so the result list can run
            // from there down to the last field.
            int iResultsTop = iTop;

            // The error flags come in the order temperature, RH, communication, battery.
            short[] arrErrorFlags = getWords(device.getErrorFlags());
            // Index 2 of the current data, shown with two decimals (3.6 shows "3.60"); no check
            // reads this field.
            addReadOnlyField("Battery voltage (V)", "txtBatteryVoltage", device.getCurrentData()[2].ToString("0.00"));
            txtTemperatureErrors = addReadOnlyField("Temperature errors", "txtTemperatureErrors", arrErrorFlags[0].ToString());
            txtRHErrors = addReadOnlyField("RH errors", "txtRHErrors", arrErrorFlags[1].ToString());
            txtCommunicationErrors = addReadOnlyField("Communication (LRC) errors", "txtCommunicationErrors", arrErrorFlags[2].ToString());
            txtBatteryErrors = addReadOnlyField("Battery errors", "txtBatteryErrors", arrErrorFlags[3].ToString());
            txtBVBeforeSwitch = addField("Battery V before switch pressed", "txtBVBeforeSwitch", new TextBox());
            txtBVAfterSwitch = addField("Battery V after switch pressed", "txtBVAfterSwitch", new TextBox());
            txtBVBeforeInsert = addField("Battery V before insertion", "txtBVBeforeInsert", new TextBox());
            txtCurrent = addField("Device current", "txtCurrent", new TextBox());
            txtBVBeforeTest = addField("Battery V before 7-day test", "txtBVBeforeTest", new TextBox());
            txtBVAfterTest = addField("Battery V after 7-day test", "txtBVAfterTest", new TextBox());
            txtTestDelta = addField("7-day test delta", "txtTestDelta", new TextBox());

            lvResults = new ListView();
            lvResults.Name = "lvResults";
            lvResults.View = View.Details;
            lvResults.FullRowSelect = true;
            lvResults.Columns.Add("Check", 300);
            lvResults.Columns.Add("Result", 90);
            // The height leaves room under the list for the PCB-ID row at iTop - 30. For example,
            // the file row gives iResultsTop = 42 and twelve more fields give iTop = 402, so the
            // list is 322 tall, ends at 364, and leaves an 8-pixel gap above the codes row at 372.
            lvResults.Bounds = new Rectangle(390, iResultsTop, 400, iTop - iResultsTop - 38);
            txtPCBIDCodes = new TextBox();
            txtPCBIDCodes.Name = "txtPCBIDCodes";
            txtPCBIDCodes.ReadOnly = true;
            txtPCBIDCodes.Bounds = new Rectangle(490, iTop - 30, 300, 20);
            Label lblPCBIDCodes = new Label();
            lblPCBIDCodes.Text = "PCB-ID codes";
            lblPCBIDCodes.AutoSize = true;
            lblPCBIDCodes.Location = new Point(390, iTop - 27);
            this.Controls.Add(lvResults);
            this.Controls.Add(lblPCBIDCodes);
            this.Controls.Add(txtPCBIDCodes);

            // The Check button never sets DialogResult, so the dialog stays open and can be
            // checked again after the values are edited; only Close ends it.
            addAcceptCancel("Check", (s, e) => checkAcceptance(), "Close", 790);
        }

        private void btnBrowse_Click(object sender, EventArgs e)
        {
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Acceptance File";
            openFileDialog.Filter = "Acceptance File|*.xml";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                txtFile.Text = openFileDialog.FileName;
        }

        /// <summary>
        /// Reads the acceptance file and runs each of its checks on the values in the fields. A
        /// failing check shows its own warning; a value that is not a number, or a limit the file
        /// lacks, is told and its check is listed as not checked.
        /// </summary>
        internal void checkAcceptance()
        {
            // Clearing first means a file that fails to read leaves an empty list and empty codes,
            // not the previous results.
            lvResults.Items.Clear();
            txtPCBIDCodes.Text = "";
            AcceptanceFile acceptanceFile;
            try
            {
                // An exception from reading the path (for example an empty path or a missing
                // file), from the AcceptanceFile constructor, or from getPCBIDCode is shown, and
                // no check runs.
                acceptanceFile = new AcceptanceFile(File.ReadAllText(txtFile.Text));
                txtPCBIDCodes.Text = string.Join(", ", acceptanceFile.getPCBIDCode().ToArray());
            }
            catch (Exception ex)
            {
                showFailure("The acceptance file is not read.", ex);
                return;
            }
            // Each value is read inside the lambda, so a parse failure happens within check and
            // marks only that row "Not checked". The rows appear in the order of these calls.
            check("Battery voltage before switch pressed", () => acceptanceFile.isValid_BVBeforeSwitchPressed(getValue(txtBVBeforeSwitch)));
            check("Battery voltage after switch pressed", () => acceptanceFile.isValid_BVAfterSwitchPressed(getValue(txtBVAfterSwitch)));
            // This check reads both switch fields, so a non-numeric value in either one also makes
            // this row "Not checked", as well as that field's own row.
            check("Battery voltage drop on switch press", () => acceptanceFile.isValid_BVDiffAfterBeforeSwitchPressed(getValue(txtBVBeforeSwitch), getValue(txtBVAfterSwitch)));
            check("Battery voltage before insertion", () => acceptanceFile.isValid_BVBeforeInsertInLM(getValue(txtBVBeforeInsert)));
            check("Device current", () => acceptanceFile.isValid_CurrentOfLM(getValue(txtCurrent)));
            // The error counts are passed as the text of the read-only boxes, exactly as they were
            // filled when the dialog opened.
            check("Temperature errors", () => acceptanceFile.isValid_NoOfErrorInTemperatureMeasurement(txtTemperatureErrors.Text));
            check("RH errors", () => acceptanceFile.isValid_NoOfErrorInRHMeasurement(txtRHErrors.Text));
            check("Battery errors", () => acceptanceFile.isValid_NoOfErrorInBattery(txtBatteryErrors.Text));
            check("Communication (LRC) errors", () => acceptanceFile.isValid_NoOfErrorInLRC(txtCommunicationErrors.Text));
            check("Battery voltage drop in 7-day test", () => acceptanceFile.isValid_BVDiffAfterBeforeDeviceTest(getValue(txtBVBeforeTest), getValue(txtBVAfterTest)));
            check("7-day test delta", () => acceptanceFile.isValid_7_Day_Test(getValue(txtTestDelta)));
        }

        /// <summary>
        /// Parsed with the current culture; empty or non-numeric text throws, and check catches it.
        /// </summary>
        private double getValue(TextBox txtValue)
        {
            return double.Parse(txtValue.Text);
        }

        private void check(string sCheck, Func<bool> isValid)
        {
            string sResult;
            try
            {
                // A false result only lists "Fail". An exception from the validator shows a
                // warning through showFailure and lists "Not checked".
                sResult = isValid() ? "Pass" : "Fail";
            }
            catch (Exception ex)
            {
                showFailure(sCheck + " is not checked.", ex);
                sResult = "Not checked";
            }
            // A row is added in every case, so a successful file read always gives eleven rows.
            lvResults.Items.Add(new ListViewItem(new string[] { sCheck, sResult }));
        }
    }
}
