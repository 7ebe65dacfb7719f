using System.Drawing;
using System.Windows.Forms;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Splash window that shows the main window's loading progress in ten steps.
    /// </summary>
    public class fWelcome : Form
    {
        private ProgressBar pbLoad;
        private Label lTitle;

        public fWelcome()
        {
            lTitle = new Label();
            lTitle.Text = "ProsTE";
            lTitle.Font = new Font(FontFamily.GenericSansSerif, 20F, FontStyle.Bold);
            lTitle.TextAlign = ContentAlignment.MiddleCenter;
            lTitle.Dock = DockStyle.Fill;
            pbLoad = new ProgressBar();
            pbLoad.Maximum = 10;
            pbLoad.Step = 1;
            pbLoad.Dock = DockStyle.Bottom;
            Controls.Add(lTitle);
            Controls.Add(pbLoad);
            FormBorderStyle = FormBorderStyle.None;
            StartPosition = FormStartPosition.CenterScreen;
            ShowInTaskbar = false;
            Size = new Size(360, 160);
        }

        /// <summary>
        /// Advances one step and repaints at once, since the caller keeps the UI thread busy.
        /// </summary>
        public void Progress()
        {
            pbLoad.PerformStep();
            Refresh();
        }
    }
}
