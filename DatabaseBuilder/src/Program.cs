/*
 * Starts the Windows Forms main window after making the executable's folder the working directory,
 * so relative paths resolve there.
 */
using System;
using System.Windows.Forms;
using System.IO;

namespace Database_Builder
{
    internal sealed class Program
    {
        [STAThread]
        static void Main(string[] args)
        {
            // Runs before MainForm is constructed, so the form already sees the new working
            // directory.
            setCWD();

            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            MainForm mf = new MainForm();
            Application.Run(mf);
        }

        static private void setCWD()
        {
            string path = Application.ExecutablePath;
            // Cutting at the last separator drops the file name, e.g. C:\App\Builder.exe becomes
            // C:\App.
            int pos = path.LastIndexOf(Path.DirectorySeparatorChar);
            Directory.SetCurrentDirectory(path.Substring(0, pos));
        }
    }
}
