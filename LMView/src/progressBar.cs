using System.Drawing;
using System.Windows.Forms;

namespace GraphicsUtility
{
    /// <summary>
    /// A small window with a message and a progress bar, shown while a long transfer runs.
    /// </summary>
    public class progressBar : Form
    {
        public Label progressLabel;
        public PositionProgressBar downloadProgressBar;

        public progressBar(string sTitle)
        {
            this.Text = sTitle;
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.ControlBox = false;
            this.ShowInTaskbar = false;
            this.ClientSize = new Size(360, 80);
            progressLabel = new Label();
            progressLabel.Location = new Point(12, 12);
            progressLabel.AutoSize = true;
            downloadProgressBar = new PositionProgressBar();
            downloadProgressBar.Location = new Point(12, 40);
            downloadProgressBar.Size = new Size(336, 24);
            this.Controls.Add(progressLabel);
            this.Controls.Add(downloadProgressBar);
        }
    }

    /// <summary>
    /// A progress bar set by a whole percentage.
    /// </summary>
    public class PositionProgressBar : ProgressBar
    {
        public int Position
        {
            get { return Value; }
            set { Value = value; }
        }
    }
}
