using System;
using System.Windows.Forms;

namespace RallaTro.Desktop
{
    static class Program
    {
        /// <summary>
        /// Starts the main window; args[0] may name a .TDF file to open.
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            fMain main = new fMain(args);
            // CanStart is false when the file check failed or no language was chosen.
            if (main.CanStart)
                Application.Run(main);
        }
    }
}
