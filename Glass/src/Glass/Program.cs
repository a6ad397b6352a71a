using System;
using System.Windows.Forms;

namespace Glass
{
    static class Program
    {
        /// <summary>Runs the keyboard with the first two command-line arguments, "" for one not given.</summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.Run(new MainForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : ""));
        }
    }
}
