using System;
using System.Drawing;
using System.Text.RegularExpressions;
using System.Windows.Forms;
using RallaTro.Desktop.classes;

namespace RallaTro.Desktop
{
    /// <summary>
    /// Shows the log a panel driver writes: the rows and cells of its HTML table.
    /// </summary>
    public class fLog : Form
    {
        public string Log;
        private ListView lvLog;

        public fLog()
        {
            lvLog = new ListView();
            lvLog.View = View.Details;
            lvLog.FullRowSelect = true;
            lvLog.GridLines = true;
            lvLog.HeaderStyle = ColumnHeaderStyle.None;
            lvLog.Dock = DockStyle.Fill;
            Button bClose = new Button();
            bClose.Text = Translations.Translate("CLOSE");
            bClose.Dock = DockStyle.Bottom;
            bClose.DialogResult = DialogResult.Cancel;
            Controls.Add(lvLog);
            Controls.Add(bClose);
            CancelButton = bClose;
            StartPosition = FormStartPosition.CenterParent;
            ClientSize = new Size(640, 400);
            Text = Translations.Translate("LOG");
            Load += new EventHandler(fLog_Load);
        }

        private void fLog_Load(object sender, EventArgs e)
        {
            foreach (Match row in Regex.Matches(Log ?? "", "<tr[^>]*>(.*?)(?=<tr|</table|$)", RegexOptions.Singleline | RegexOptions.IgnoreCase))
            {
                MatchCollection cells = Regex.Matches(row.Groups[1].Value, "<td[^>]*>(.*?)</td>", RegexOptions.Singleline | RegexOptions.IgnoreCase);
                while (lvLog.Columns.Count < cells.Count)
                    lvLog.Columns.Add("", 100);
                ListViewItem item = new ListViewItem();
                for (int i = 0; i < cells.Count; i++)
                {
                    string text = Regex.Replace(cells[i].Groups[1].Value, "<[^>]*>", "").Trim();
                    if (i == 0) item.Text = text; else item.SubItems.Add(text);
                }
                if (cells.Count > 0) lvLog.Items.Add(item);
            }
            lvLog.AutoResizeColumns(ColumnHeaderAutoResizeStyle.ColumnContent);
        }
    }
}
