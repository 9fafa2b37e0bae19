using System;
using System.Drawing;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// A dialog of the Device menu that works on the connected logger: its fields one under
    /// another, each named and with its label on the left.
    /// </summary>
    public class DeviceDialog : Form
    {
        protected LittleMasterDevice objDevice;
        protected int iTop = 12;

        protected DeviceDialog(string sTitle, LittleMasterDevice device)
        {
            objDevice = device;
            this.Text = sTitle;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
        }

        /// <summary>
        /// Puts the control, named sName, under the last field, with its label.
        /// </summary>
        protected T addField<T>(string sLabel, string sName, T control) where T : Control
        {
            Label label = new Label();
            label.Text = sLabel;
            label.Location = new Point(12, iTop + 3);
            label.AutoSize = true;
            control.Name = sName;
            control.Location = new Point(250, iTop);
            control.Width = 120;
            this.Controls.Add(label);
            this.Controls.Add(control);
            iTop += 30;
            return control;
        }

        /// <summary>
        /// A field that shows what the logger gives and cannot be typed in.
        /// </summary>
        protected TextBox addReadOnlyField(string sLabel, string sName, string sText)
        {
            TextBox txtField = addField(sLabel, sName, new TextBox());
            txtField.ReadOnly = true;
            txtField.Text = sText;
            return txtField;
        }

        protected Button addButton(string sText, int iLeft, EventHandler onClick)
        {
            Button btn = new Button();
            btn.Text = sText;
            btn.Location = new Point(iLeft, iTop + 8);
            if (onClick != null)
                btn.Click += onClick;
            this.Controls.Add(btn);
            return btn;
        }

        /// <summary>
        /// Puts the accept and cancel buttons under the last field, ending at iRight, and fits the
        /// dialog around them.
        /// </summary>
        protected void addAcceptCancel(string sAccept, EventHandler onAccept, string sCancel, int iRight)
        {
            this.AcceptButton = addButton(sAccept, iRight - 180, onAccept);
            Button btnCancel = addButton(sCancel, iRight - 90, null);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.CancelButton = btnCancel;
            this.ClientSize = new Size(iRight + 20, iTop + 44);
        }

        /// <summary>
        /// The four little-endian 16-bit values of an 8-byte block the logger gives.
        /// </summary>
        protected static short[] getWords(byte[] raw)
        {
            short[] arrWords = new short[4];
            for (int i = 0; i < arrWords.Length; i++)
                arrWords[i] = BitConverter.ToInt16(raw, i * 2);
            return arrWords;
        }

        /// <summary>
        /// Logs the failure and tells the user what was not done and why.
        /// </summary>
        protected void showFailure(string sWhat, Exception ex)
        {
            Logger.Log(this.GetType().Name + " @ " + sWhat + " Exception : " + ex.ToString());
            MyMessageBox.ShowBox(sWhat + "\n" + ex.Message, this.Text, MyMessageBox.MyMessageButtons.OK, MyMessageBox.MyMessageIcon.Warning);
        }
    }
}
