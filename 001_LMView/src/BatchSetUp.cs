using System;
using System.Drawing;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// The batch set-up dialog. Its fields are bound to clsSetUpBatchOnLM, and OK sends them to the
    /// logger through configureBatch.
    /// </summary>
    public class BatchSetUp : Form
    {
        private clsSetUpBatchOnLM objSetUpBatch;
        private int iTop = 12;

        public BatchSetUp(clsSetUpBatchOnLM setUpBatch)
        {
            objSetUpBatch = setUpBatch;
            this.Text = "Set Up Batch";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(400, 470);

            addField("Batch Name", new TextBox(), "Text", "batchNameField_");
            addField("Operator Name", new TextBox(), "Text", "operatorNameField_");
            addField("Device Date and Time", newDateTimePicker(), "Value", "currentDateField_");
            addField("Start Date and Time", newDateTimePicker(), "Value", "startDateField_");
            addField("Stop Date and Time", newDateTimePicker(), "Value", "stopDateField_");
            TextBox txtInterval = new TextBox();
            txtInterval.ReadOnly = true;
            addField("Interval (ms)", txtInterval, "Text", "intervalField_");
            addField("Alarm Temp 1", new TextBox(), "Text", "alarmTemp1Field_");
            addField("Alarm Temp 2", new TextBox(), "Text", "alarmTemp2Field_");
            addField("Alarm Temp 3", new TextBox(), "Text", "alarmTemp3Field_");
            addField("Alarm Delay 1 (minutes)", newDelay(), "Value", "alarmDelay1Field_");
            addField("Alarm Delay 2 (minutes)", newDelay(), "Value", "alarmDelay2Field_");
            addField("Alarm Delay 3 (minutes)", newDelay(), "Value", "alarmDelay3Field_");
            ComboBox cmbUnit = new ComboBox();
            cmbUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbUnit.Items.AddRange(new object[] { 'C', 'F' });
            addField("Unit", cmbUnit, "SelectedItem", "tempUnit_");
            CheckBox chkDisplay = new CheckBox();
            chkDisplay.Text = "Display permanently on";
            addField("", chkDisplay, "Checked", "DisplayPermenantOn");

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(200, iTop + 8);
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(290, iTop + 8);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.Add(btnOK);
            this.Controls.Add(btnCancel);
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private DateTimePicker newDateTimePicker()
        {
            DateTimePicker picker = new DateTimePicker();
            picker.Format = DateTimePickerFormat.Custom;
            picker.CustomFormat = Constants.DATE_AND_TIME_FORMAT;
            return picker;
        }

        private NumericUpDown newDelay()
        {
            NumericUpDown delay = new NumericUpDown();
            delay.Maximum = 1439;
            return delay;
        }

        private void addField(string sLabel, Control control, string sProperty, string sField)
        {
            Label label = new Label();
            label.Text = sLabel;
            label.Location = new Point(12, iTop + 3);
            label.AutoSize = true;
            control.Location = new Point(200, iTop);
            control.Width = 180;
            control.DataBindings.Add(sProperty, objSetUpBatch, sField, true, DataSourceUpdateMode.OnPropertyChanged);
            this.Controls.Add(label);
            this.Controls.Add(control);
            iTop += 30;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            try
            {
                objSetUpBatch.configureBatch();
                this.DialogResult = DialogResult.OK;
            }
            catch (Exception ex)
            {
                // configureBatch shows its own box when the device write fails; a name or an alarm
                // that it cannot take is told here, and the dialog stays open to correct it.
                Logger.Log("BatchSetUp @ btnOK_Click Exception : " + ex.ToString());
                if (!Constants.OFFLINE)
                    MyMessageBox.ShowBox("Batch is not configured.\n" + ex.Message, "Set Up Batch", MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
                else
                    this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
