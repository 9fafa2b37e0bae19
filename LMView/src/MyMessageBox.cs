using System;
using System.Drawing;
using System.Windows.Forms;

namespace LMView
{
    /// <summary>
    /// The program's message box: ShowBox asks and waits for OK; Show puts up a "please wait" box
    /// that stays until the caller closes it.
    /// </summary>
    public class MyMessageBox : Form
    {
        public enum MyMessageButtons
        {
            OK
        }

        public enum MyMessageIcon
        {
            Warning,
            Information,
            Error
        }

        private Label lblMessage;
        private PictureBox picIcon;

        private MyMessageBox(string text, string caption, Icon icon)
        {
            this.Text = caption;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterScreen;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ShowInTaskbar = false;
            this.AutoSize = true;
            this.AutoSizeMode = AutoSizeMode.GrowAndShrink;
            this.Padding = new Padding(12);
            this.MinimumSize = new Size(320, 0);

            picIcon = new PictureBox();
            picIcon.Location = new Point(12, 12);
            picIcon.Size = new Size(32, 32);
            picIcon.Image = icon.ToBitmap();
            lblMessage = new Label();
            lblMessage.Location = new Point(56, 12);
            lblMessage.AutoSize = true;
            lblMessage.MaximumSize = new Size(460, 0);
            lblMessage.Text = text;
            this.Controls.Add(picIcon);
            this.Controls.Add(lblMessage);
        }

        /// <summary>
        /// Shows the message with an OK button and returns when it is closed.
        /// </summary>
        public static DialogResult ShowBox(string text, string caption, MyMessageButtons buttons, MyMessageIcon icon)
        {
            Icon sysIcon = icon == MyMessageIcon.Error ? SystemIcons.Error : (icon == MyMessageIcon.Warning ? SystemIcons.Warning : SystemIcons.Information);
            using (MyMessageBox box = new MyMessageBox(text, caption, sysIcon))
            {
                Button btnOK = new Button();
                btnOK.Text = buttons.ToString();
                btnOK.DialogResult = DialogResult.OK;
                btnOK.Location = new Point(56, Math.Max(box.lblMessage.PreferredHeight, 32) + 24);
                box.Controls.Add(btnOK);
                box.AcceptButton = btnOK;
                return box.ShowDialog();
            }
        }

        /// <summary>
        /// Shows the message without buttons and returns at once; the caller closes the box.
        /// </summary>
        public static MyMessageBox Show(string text, string caption)
        {
            MyMessageBox box = new MyMessageBox(text, caption, SystemIcons.Information);
            box.Show();
            box.Activate();
            Application.DoEvents();
            return box;
        }
    }
}
