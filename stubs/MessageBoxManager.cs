// Stand-in for the third-party MessageBoxManager, which no package registry serves. Written from
// its caller (fMain.Translate): after Register, the OK, Cancel, Yes and No buttons of the message
// boxes that the program opens carry the captions set here. It renames the buttons of each
// message box window (Mono's managed one) while the box is open.
using System;
using System.Windows.Forms;

namespace RallaTro.Desktop
{
    static class MessageBoxManager
    {
        public static string OK = "OK";
        public static string Cancel = "Cancel";
        public static string Yes = "Yes";
        public static string No = "No";
        static bool registered;

        public static void Register()
        {
            if (registered) return;
            registered = true;
            Application.Idle += new EventHandler(Application_Idle);
        }

        static void Application_Idle(object sender, EventArgs e)
        {
            foreach (Form form in Application.OpenForms)
                if (form.GetType().Name == "MessageBoxForm")
                    foreach (Control c in form.Controls)
                        if (c is Button)
                            c.Text = Caption((Button)c);
        }

        // The box's own buttons still carry their English captions, which tell which button each is.
        static string Caption(Button button)
        {
            switch (button.Text.Replace("&", ""))
            {
                case "OK": return OK;
                case "Cancel": return Cancel;
                case "Yes": return Yes;
                case "No": return No;
            }
            return button.Text;
        }
    }
}
