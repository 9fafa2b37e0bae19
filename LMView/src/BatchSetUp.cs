using System;
using System.Drawing;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// The batch set-up dialog. Its fields are bound to clsSetUpBatchOnLM, and OK sends them to the
    /// logger through configureBatch.
    /// </summary>
    public class BatchSetUp : DeviceDialog
    {
        private clsSetUpBatchOnLM objSetUpBatch;

        public BatchSetUp(clsSetUpBatchOnLM setUpBatch) : base("Set Up Batch", null)
        {
            objSetUpBatch = setUpBatch;
            bindField("Batch Name", new TextBox(), "Text", "batchNameField_");
            bindField("Operator Name", new TextBox(), "Text", "operatorNameField_");
            bindField("Device Date and Time", newDateTimePicker(), "Value", "currentDateField_");
            bindField("Start Date and Time", newDateTimePicker(), "Value", "startDateField_");
            bindField("Stop Date and Time", newDateTimePicker(), "Value", "stopDateField_");
            TextBox txtInterval = new TextBox();
            txtInterval.ReadOnly = true;
            bindField("Interval (ms)", txtInterval, "Text", "intervalField_");
            bindField("Alarm Temp 1", new TextBox(), "Text", "alarmTemp1Field_");
            bindField("Alarm Temp 2", new TextBox(), "Text", "alarmTemp2Field_");
            bindField("Alarm Temp 3", new TextBox(), "Text", "alarmTemp3Field_");
            bindField("Alarm Delay 1 (minutes)", newDelay(), "Value", "alarmDelay1Field_");
            bindField("Alarm Delay 2 (minutes)", newDelay(), "Value", "alarmDelay2Field_");
            bindField("Alarm Delay 3 (minutes)", newDelay(), "Value", "alarmDelay3Field_");
            ComboBox cmbUnit = new ComboBox();
            cmbUnit.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbUnit.Items.AddRange(new object[] { 'C', 'F' });
            bindField("Unit", cmbUnit, "SelectedItem", "tempUnit_");
            // A ComboBox raises no SelectedItemChanged, so the choice is written back on its index.
            cmbUnit.SelectedIndexChanged += (s, e) => cmbUnit.DataBindings["SelectedItem"].WriteValue();
            CheckBox chkDisplay = new CheckBox();
            chkDisplay.Text = "Display permanently on";
            bindField("", chkDisplay, "Checked", "DisplayPermenantOn");

            addAcceptCancel("OK", btnOK_Click, "Cancel", 430);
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

        /// <summary>
        /// Adds the field and binds its property to the clsSetUpBatchOnLM field of that name.
        /// </summary>
        private void bindField(string sLabel, Control control, string sProperty, string sField)
        {
            addField(sLabel, sField, control).Width = 180;
            control.DataBindings.Add(sProperty, objSetUpBatch, sField, true, DataSourceUpdateMode.OnPropertyChanged);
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
                if (!Constants.OFFLINE)
                    showFailure("Batch is not configured.", ex);
                else
                    this.DialogResult = DialogResult.Cancel;
            }
        }
    }
}
