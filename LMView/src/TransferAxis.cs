using System;
using System.Drawing;
using System.Windows.Forms;
using LMView;
using ZedGraph;

namespace GraphicsUtility.UI
{
    /// <summary>
    /// Lets the user put each chart series on the Y or the Y2 axis. OK applies the choice to the
    /// series and keeps it in the settings under the series name, where the chart reads it when it
    /// is drawn again; Cancel leaves every series as it was.
    /// </summary>
    public class TransferAxis : Form
    {
        private LineItem[] arrLineItems;
        private CheckedListBox lstSeries;
        private bool bActionCanceled = true;

        public TransferAxis(LineItem[] lineItems)
        {
            arrLineItems = lineItems;
            this.Text = "Transfer Axis";
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.StartPosition = FormStartPosition.CenterParent;
            this.MinimizeBox = false;
            this.MaximizeBox = false;
            this.ClientSize = new Size(300, 220);

            System.Windows.Forms.Label label = new System.Windows.Forms.Label();
            label.Text = "Ticked series go on the Y2 axis:";
            label.Location = new Point(12, 12);
            label.AutoSize = true;
            lstSeries = new CheckedListBox();
            lstSeries.Location = new Point(12, 36);
            lstSeries.Size = new Size(276, 130);
            lstSeries.CheckOnClick = true;
            foreach (LineItem lineItem in arrLineItems)
                lstSeries.Items.Add(lineItem.Label.Text, lineItem.IsY2Axis);

            Button btnOK = new Button();
            btnOK.Text = "OK";
            btnOK.Location = new Point(120, 180);
            btnOK.Click += btnOK_Click;
            Button btnCancel = new Button();
            btnCancel.Text = "Cancel";
            btnCancel.Location = new Point(210, 180);
            btnCancel.DialogResult = DialogResult.Cancel;
            this.Controls.AddRange(new Control[] { label, lstSeries, btnOK, btnCancel });
            this.AcceptButton = btnOK;
            this.CancelButton = btnCancel;
        }

        private void btnOK_Click(object sender, EventArgs e)
        {
            for (int i = 0; i < arrLineItems.Length; i++)
            {
                arrLineItems[i].IsY2Axis = lstSeries.GetItemChecked(i);
                Constants.UpdateAppSettings(arrLineItems[i].Label.Text, arrLineItems[i].IsY2Axis ? "true" : "false");
            }
            bActionCanceled = false;
            this.DialogResult = DialogResult.OK;
        }

        public bool isActionCanceled()
        {
            return bActionCanceled;
        }

        public LineItem[] getLineItems()
        {
            return arrLineItems;
        }
    }
}
