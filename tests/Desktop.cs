using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Linq;
using System.Reflection;
using System.Text;
using System.Windows.Forms;
using Microsoft.Win32;
using RallaTro.Desktop;
using RallaTro.Desktop.classes;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    // Drives the program as a user does: its windows, menus and the modal boxes they open.
    static class Desktop
    {
        const BindingFlags All = BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.Instance;

        public static T Get<T>(object o, string name)
        {
            FieldInfo f = o.GetType().GetField(name, All);
            return (T)(f != null ? f.GetValue(o) : o.GetType().GetProperty(name, All).GetValue(o));
        }

        public static object Call(object o, string name, params object[] args)
        {
            return o.GetType().GetMethod(name, All).Invoke(o, args);
        }

        public static RegistryKey Settings()
        {
            return Registry.CurrentUser.CreateSubKey("Software").CreateSubKey("PROSTE");
        }

        // The main window as Program starts it, in English, shown.
        public static fMain Start(params string[] args)
        {
            Settings().SetValue("AutoUpdate", "0");
            TTLanguages.SetSelectedLanguage("EN");
            var main = new fMain(args);
            Assert.True(main.CanStart);
            main.Show();
            Application.DoEvents();
            return main;
        }

        public static void Close(fMain main, params DialogResult[] answers)
        {
            Answer(() => main.Close(), answers);
            main.Dispose();
        }

        public static TreeView Tree(fMain main) { return Get<TreeView>(main, "tvNetwork"); }

        public static TTTreeElement Element(TreeNode node) { return (TTTreeElement)node.Tag; }

        // Runs an action; each modal window that opens meanwhile is answered in turn (Cancel when
        // the answers run out). Returns the text of each: a message box's message, else the caption.
        public static List<string> Answer(Action action, params DialogResult[] answers)
        {
            var seen = new List<string>();
            var answered = new HashSet<Form>();
            var shown = new Dictionary<Form, int>();
            int next = 0;
            var timer = new Timer { Interval = 30 };
            timer.Tick += delegate
            {
                foreach (Form form in Application.OpenForms.Cast<Form>().ToList())
                    if (form.Modal && form.Visible)
                    {
                        // A window is answered once it has shown what it shows; one still open after its answer is cancelled.
                        int ticks;
                        shown[form] = ticks = shown.ContainsKey(form) ? shown[form] + 1 : 1;
                        // There is no window manager here to activate a new window, so the activation comes from here.
                        if (ticks == 1) form.GetType().GetMethod("OnActivated", All).Invoke(form, new object[] { EventArgs.Empty });
                        if (ticks < 3) continue;
                        if (!answered.Add(form)) { form.DialogResult = DialogResult.Cancel; continue; }
                        FieldInfo text = form.GetType().GetField("msgbox_text", All);
                        seen.Add(text != null ? (string)text.GetValue(form) : form.Text + Content(form));
                        DialogResult answer = next < answers.Length ? answers[next++] : DialogResult.Cancel;
                        Button ok = answer == DialogResult.OK ? Buttons(form).FirstOrDefault(b => b.Text == "OK" || b.Text == "Open" || b.Text == "Save") : null;
                        // Clicked from the message loop, not from this tick, so that the windows it opens are answered too.
                        if (ok != null) form.BeginInvoke((Action)ok.PerformClick);
                        else form.DialogResult = answer;
                    }
            };
            timer.Start();
            try { action(); }
            finally { timer.Stop(); timer.Dispose(); }
            return seen;
        }

        // What a window lists: its multi-line boxes and list rows, a line each.
        static string Content(Control parent)
        {
            var lines = new StringBuilder();
            foreach (Control c in parent.Controls)
            {
                if (c is TextBox && ((TextBox)c).Multiline || c is Label) lines.Append("\n" + c.Text.TrimEnd());
                if (c is ListView)
                    foreach (ListViewItem item in ((ListView)c).Items)
                        lines.Append("\n" + string.Join("|", item.SubItems.Cast<ListViewItem.ListViewSubItem>().Select(i => i.Text)));
                lines.Append(Content(c));
            }
            return lines.ToString();
        }

        static IEnumerable<Button> Buttons(Control parent)
        {
            foreach (Control c in parent.Controls)
            {
                if (c is Button) yield return (Button)c;
                foreach (Button b in Buttons(c)) yield return b;
            }
        }

        // Opens a node's context menu and clicks the item at the path of texts.
        public static List<string> Menu(TreeNode node, string[] path, params DialogResult[] answers)
        {
            ContextMenuStrip menu = node.ContextMenuStrip;
            Call(Element(node), "menu_Opening", menu, new CancelEventArgs());
            ToolStripItemCollection items = menu.Items;
            ToolStripMenuItem item = null;
            foreach (string text in path)
            {
                item = items.OfType<ToolStripMenuItem>().First(i => i.Text == text);
                items = item.DropDownItems;
            }
            return Answer(() => item.PerformClick(), answers);
        }

        public static TTPropertyPage Page(fMain main)
        {
            return (TTPropertyPage)Get<TabControl>(main, "tcProperties").TabPages[0].Tag;
        }

        public static void Select(fMain main, TreeNode node, params DialogResult[] answers)
        {
            Answer(() => Tree(main).SelectedNode = node, answers);
        }

        // A new panel of the given type under the root, as the root's Add menu makes it.
        public static TreeNode AddPanel(fMain main, string name)
        {
            TreeNode root = Tree(main).Nodes[0];
            Menu(root, new[] { "Add", name });
            return root.Nodes[root.Nodes.Count - 1];
        }

        public static Control Editor(TTProperty property)
        {
            return Get<Control>(property, "_element");
        }
    }
}
