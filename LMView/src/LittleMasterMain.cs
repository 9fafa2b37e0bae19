/*
 * Builds a form with a Device menu and a status label, and keeps the connected logger in the
 * public littleMasterDevice field. Connecting creates the device object, and disconnecting drops
 * it. setOffline switches the menu and status label between those two states. Each menu handler
 * calls the device inside try/catch and sends failures to showDeviceError, which logs the
 * exception and shows a box. Download items first pick a file, then go through download; dialog
 * items pass a factory to showDeviceDialog.
 */
using System;
using System.Drawing;
using System.IO;
using System.Windows.Forms;

namespace LMView.Common
{
    /// <summary>
    /// The device side of the main window: the connected logger and the Device menu that works on
    /// it. Every device item is off while the program is offline, and Connect is on.
    /// </summary>
    public class LittleMasterMain : Form
    {
        /// <summary>
        /// Null while offline; handlers other than Connect rely on setOffline having disabled them,
        /// since they dereference this without a null check.
        /// </summary>
        public LittleMasterDevice littleMasterDevice = null;

        protected MenuStrip menuStrip;
        protected ToolStripStatusLabel lblStatus;
        private ToolStripMenuItem mnuDevice;
        private ToolStripMenuItem mnuConnect;

        public LittleMasterMain()
        {
            menuStrip = new MenuStrip();
            mnuDevice = new ToolStripMenuItem("&Device");
            mnuConnect = new ToolStripMenuItem("&Connect", null, mnuConnect_Click);
            mnuDevice.DropDownItems.Add(mnuConnect);
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("Device &Information", null, mnuDeviceInformation_Click));
            // The lambda builds the dialog only when clicked, so it reads littleMasterDevice as it
            // is then, and a constructor failure is caught and reported by showDeviceDialog.
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("&Set Up Batch...", null, (s, e) => showDeviceDialog("Set up batch", () => new BatchSetUp(new clsSetUpBatchOnLM(this)))));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("Do&wnload...", null, mnuDownload_Click));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("Download and &Append...", null, mnuDownloadAppend_Click));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("Sto&p Batch", null, mnuStopBatch_Click));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("&Restore Factory Settings", null, mnuRestoreFactorySettings_Click));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("&Calibration...", null, (s, e) => showDeviceDialog("Calibration", () => new Calibration(littleMasterDevice))));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("&Ramp Test", null, mnuRampTest_Click));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("Acceptance Chec&k...", null, (s, e) => showDeviceDialog("Acceptance check", () => new AcceptanceCheck(littleMasterDevice))));
            mnuDevice.DropDownItems.Add(new ToolStripMenuItem("&Disconnect", null, mnuDisconnect_Click));
            menuStrip.Items.Add(mnuDevice);

            StatusStrip statusStrip = new StatusStrip();
            lblStatus = new ToolStripStatusLabel();
            statusStrip.Items.Add(lblStatus);
            this.Controls.Add(statusStrip);
            this.Controls.Add(menuStrip);
            this.MainMenuStrip = menuStrip;
            // Starts offline; the offline branch of setOffline never touches littleMasterDevice,
            // so it runs safely while the field is still null.
            setOffline(true);
        }

        /// <summary>
        /// Connects the logger on the Modbus link. The first attempt after start fails silently, as
        /// LittleMasterDevice does on its first run; later ones show why they failed.
        /// </summary>
        protected void connectDevice()
        {
            try
            {
                littleMasterDevice = new LittleMasterDevice();
                // Inside the try because setOffline(false) reads the serial number from the
                // device; if that read fails, the catch drops the device and returns to offline.
                setOffline(false);
            }
            catch (Exception ex)
            {
                // Only the message is logged here, and no box is shown, unlike the other device
                // actions.
                Logger.Log("LittleMasterMain @ connectDevice Exception : " + ex.Message);
                littleMasterDevice = null;
                setOffline(true);
            }
        }

        /// <summary>
        /// Precondition: with false, littleMasterDevice must be non-null.
        /// </summary>
        public void setOffline(bool bOffline)
        {
            // Connect is enabled exactly when offline, and every other item exactly when online.
            // With bOffline true, Connect gets (true == true) = enabled and the rest get (false ==
            // true) = disabled.
            foreach (ToolStripItem item in mnuDevice.DropDownItems)
                item.Enabled = (item == mnuConnect) == bOffline;
            lblStatus.Text = bOffline ? "Offline" : "Connected to " + littleMasterDevice.getSerialNumber();
        }

        private void mnuConnect_Click(object sender, EventArgs e)
        {
            connectDevice();
        }

        private void mnuDeviceInformation_Click(object sender, EventArgs e)
        {
            try
            {
                // Element 0 of the current data is shown as the temperature below.
                double[] currentData = littleMasterDevice.getCurrentData();
                BatchConfiguration config = littleMasterDevice.getBatchConfiguration();
                // Start and stop come back as tick counts and are turned into DateTime values to
                // format them; any failing read aborts the whole box.
                string sInfo = "Product code : " + littleMasterDevice.getProductCode()
                    + "\nSerial number : " + littleMasterDevice.getSerialNumber()
                    + "\nVersion : " + littleMasterDevice.getVersion()
                    + "\nBattery : " + littleMasterDevice.getCurrentBatteryVoltage().ToString("0.00") + " V" + (littleMasterDevice.batteryLow() ? " (low)" : "")
                    + "\nTemperature : " + currentData[0].ToString("0.00") + " C"
                    + "\nDevice clock : " + littleMasterDevice.getDeviceRTC().ToString(Constants.DATE_AND_TIME_FORMAT)
                    + "\n\nBatch name : " + config.getBatchName()
                    + "\nOperator : " + config.getOperatorName()
                    + "\nStart : " + new DateTime(config.getStartTime()).ToString(Constants.DATE_AND_TIME_FORMAT)
                    + "\nStop : " + new DateTime(config.getStopTime()).ToString(Constants.DATE_AND_TIME_FORMAT)
                    + "\nInterval (seconds) : " + config.getInterval()
                    + "\nAlarm Temp 1, 2, 3 (C) : " + config.getAlarmTemp1() + ", " + config.getAlarmTemp2() + ", " + config.getAlarmTemp3()
                    + "\nAlarm Delay 1, 2, 3 (minutes) : " + config.getAlarmDelay1() + ", " + config.getAlarmDelay2() + ", " + config.getAlarmDelay3()
                    + "\nUnit : " + config.getUnit();
                MyMessageBox.ShowBox(sInfo, "Device Information", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
            }
            catch (Exception ex)
            {
                showDeviceError("Device information", ex);
            }
        }

        private void mnuDownload_Click(object sender, EventArgs e)
        {
            // The save dialog lets the user name a new file, which download then replaces if it
            // already exists.
            SaveFileDialog saveFileDialog = new SaveFileDialog();
            saveFileDialog.Title = "Download to File";
            saveFileDialog.Filter = "Little Master File|*.lmd";
            if (saveFileDialog.ShowDialog(this) == DialogResult.OK)
                download(saveFileDialog.FileName, false);
        }

        private void mnuDownloadAppend_Click(object sender, EventArgs e)
        {
            // The open dialog requires an existing file, which download appends to.
            OpenFileDialog openFileDialog = new OpenFileDialog();
            openFileDialog.Title = "Append to File";
            openFileDialog.Filter = "Little Master File|*.lmd";
            if (openFileDialog.ShowDialog(this) == DialogResult.OK)
                download(openFileDialog.FileName, true);
        }

        /// <summary>
        /// Downloads the logger's batch into a new file, or after the batches already in an existing
        /// one, then opens the file in the viewer.
        /// </summary>
        private void download(string sFileName, bool bAppend)
        {
            try
            {
                // Without append, an existing file is removed first, so nothing from it remains
                // before the download writes.
                if (!bAppend && File.Exists(sFileName))
                    File.Delete(sFileName);
                // Set on every call, so an earlier append never carries over into a plain
                // download.
                littleMasterDevice.IsMultipleDeviceFile = bAppend;
                littleMasterDevice.downloadDataFromLittleMaster(sFileName);
                // Reached only when the download returned without an exception, so a failed
                // download opens nothing.
                LMViewContainer.Get().openFile(sFileName);
            }
            catch (Exception ex)
            {
                showDeviceError("Download", ex);
            }
        }

        private void mnuStopBatch_Click(object sender, EventArgs e)
        {
            try
            {
                littleMasterDevice.stopBatch();
                // The configuration is read again before the message below takes the stop time
                // from getBatchConfiguration.
                littleMasterDevice.readBatchConfiguration();
                MyMessageBox.ShowBox("Batch stopped at " + new DateTime(littleMasterDevice.getBatchConfiguration().getStopTime()).ToString(Constants.DATE_AND_TIME_FORMAT) + ".", "Stop Batch", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
            }
            catch (Exception ex)
            {
                showDeviceError("Stop batch", ex);
            }
        }

        private void mnuRestoreFactorySettings_Click(object sender, EventArgs e)
        {
            try
            {
                // No confirmation is asked before this call.
                littleMasterDevice.restoreDefaultSettings();
                // The configuration is read again after the restore, as after stopping a batch.
                littleMasterDevice.readBatchConfiguration();
                MyMessageBox.ShowBox("Factory settings restored.", "Restore Factory Settings", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
            }
            catch (Exception ex)
            {
                showDeviceError("Restore factory settings", ex);
            }
        }

        /// <summary>
        /// Shows a dialog on the connected logger; a failure to read what it shows is told.
        /// </summary>
        private void showDeviceDialog(string sAction, Func<Form> newDialog)
        {
            try
            {
                // A modal dialog is not disposed when it closes, so using disposes it once
                // ShowDialog returns.
                using (Form frmDialog = newDialog())
                    frmDialog.ShowDialog(this);
            }
            catch (Exception ex)
            {
                // Catches failures in both building and showing the dialog, with sAction as the
                // title of the error.
                showDeviceError(sAction, ex);
            }
        }

        private void mnuRampTest_Click(object sender, EventArgs e)
        {
            try
            {
                // The text returned by RampTest is shown as it is.
                MyMessageBox.ShowBox(littleMasterDevice.RampTest(), "Ramp Test", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Information);
            }
            catch (Exception ex)
            {
                showDeviceError("Ramp test", ex);
            }
        }

        private void mnuDisconnect_Click(object sender, EventArgs e)
        {
            try
            {
                // A failure here is only logged, because the window goes offline either way.
                littleMasterDevice.disconnectDevice();
            }
            catch (Exception ex)
            {
                Logger.Log("LittleMasterMain @ Disconnect Exception : " + ex.Message);
            }
            // Cleared even when disconnecting failed, so setOffline(true) always follows and
            // Connect is enabled again.
            littleMasterDevice = null;
            setOffline(true);
        }

        protected void showDeviceError(string sAction, Exception ex)
        {
            // The log gets ex.ToString(), with type and stack trace, while the user sees only the
            // message.
            Logger.Log("LittleMasterMain @ " + sAction + " Exception : " + ex.ToString());
            // For sAction "Download", the box reads "Download failed." followed by the exception's
            // message on the next line.
            MyMessageBox.ShowBox(sAction + " failed.\n" + ex.Message, "Error", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Error);
        }
    }
}
