/*
 * Opens UniChartForm with visual styles enabled; a missing first argument (the data folder)
 * becomes an empty string, while a missing second argument becomes null.
 */
namespace CYVENIA.Chart
{
    using System;
    using System.Windows.Forms;

    static class Program
    {
        /// <summary>
        /// CYVENIA.UniChart.exe "папка данных" [имя величины]
        /// </summary>
        [STAThread]
        static void Main(string[] args)
        {
            Application.EnableVisualStyles();
            Application.Run(new UniChartForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : null));
        }
    }
}
