using System;
using System.Drawing;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// The calibration dialog. For temperature or RH it shows the scale and offset the logger
    /// keeps and its factory calibration, raw as the logger keeps them (scale in thousandths,
    /// offset in hundredths); OK writes the new scale and offset and keeps the other pair.
    /// </summary>
    public class Calibration : DeviceDialog
    {
        // Temperature offset, temperature scale, RH offset, RH scale: the order of both blocks.
        private double[] dScaleAndOffset;
        private short[] arrFactoryCalibration;
        private ComboBox cmbParameter;
        private TextBox txtCurrentScale, txtCurrentOffset, txtFactoryScale, txtFactoryOffset, txtScale, txtOffset;

        public Calibration(LittleMasterDevice device) : base("Calibration", device)
        {
            dScaleAndOffset = device.getScaleAndOffset();
            arrFactoryCalibration = getWords(device.readFactoryCalibration());

            cmbParameter = addField("Parameter", "cmbParameter", new ComboBox());
            cmbParameter.DropDownStyle = ComboBoxStyle.DropDownList;
            cmbParameter.Items.AddRange(new object[] { "Temperature", "RH" });
            txtCurrentScale = addReadOnlyField("Current scale (raw)", "txtCurrentScale", "");
            txtCurrentOffset = addReadOnlyField("Current offset (raw)", "txtCurrentOffset", "");
            txtFactoryScale = addReadOnlyField("Factory scale (raw)", "txtFactoryScale", "");
            txtFactoryOffset = addReadOnlyField("Factory offset (raw)", "txtFactoryOffset", "");
            txtScale = addField("New scale", "txtScale", new TextBox());
            txtOffset = addField("New offset", "txtOffset", new TextBox());
            cmbParameter.SelectedIndexChanged += (s, e) => showParameter();
            cmbParameter.SelectedIndex = 0;

            addAcceptCancel("OK", btnOK_Click, "Cancel", 370);
        }

        /// <summary>
        /// Shows the selected parameter's pairs, and its current scale and offset as the values to
        /// change.
        /// </summary>
        private void showParameter()
        {
            int i = cmbParameter.SelectedIndex * 2;
            txtCurrentOffset.Text = dScaleAndOffset[i].ToString();
            txtCurrentScale.Text = dScaleAndOffset[i + 1].ToString();
            txtFactoryOffset.Text = arrFactoryCalibration[i].ToString();
            txtFactoryScale.Text = arrFactoryCalibration[i + 1].ToString();
            txtOffset.Text = (dScaleAndOffset[i] / 100).ToString();
            txtScale.Text = (dScaleAndOffset[i + 1] / 1000).ToString();
        }

        /// <summary>
        /// Writes the new scale and offset of the selected parameter; a value that is not a number
        /// or that the logger cannot hold is told, and nothing is written.
        /// </summary>
        internal bool saveCalibration()
        {
            try
            {
                objDevice.setScaleAndOffset(cmbParameter.SelectedIndex, double.Parse(txtScale.Text), double.Parse(txtOffset.Text), dScaleAndOffset);
                return true;
            }
            catch (Exception ex)
            {
                showFailure("Calibration is not written.", ex);
                return false;
            }
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            if (saveCalibration())
                this.DialogResult = DialogResult.OK;
        }
    }
}
