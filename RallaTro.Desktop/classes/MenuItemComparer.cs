/*
 * Orders menu items alphabetically by their Text, using the current culture's string comparison.
 */
using System;
using System.Collections.Generic;
using System.Windows.Forms;

namespace RallaTro.Desktop.classes
{
    public class MenuItemComparer : IComparer<ToolStripMenuItem>
    {
        public int Compare(ToolStripMenuItem x, ToolStripMenuItem y)
        {
            return x.Text.CompareTo(y.Text);

        }
    }
}
