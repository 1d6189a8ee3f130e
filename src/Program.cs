/*
 * Enables visual styles and runs the main window as the message loop until it closes.
 */
using System;
using System.Windows.Forms;

namespace uloha
{
    static class Program
    {
        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            Application.EnableVisualStyles();
            Application.SetCompatibleTextRenderingDefault(false);
            Application.Run(new Form1());
        }
    }
}
