/*
 * Opens ReportForm with visual styles enabled, passing the first command-line argument as the data
 * folder, or an empty string when none is given.
 */
using System;
using System.Windows.Forms;

namespace CYVENIA.Report
{
    static class Program
    {
        /// <summary>
        /// CYVENIA.Report.exe "папка данных"
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new ReportForm(args.Length > 0 ? args[0] : ""));
        }
    }
}
