using System;
using System.Windows.Forms;

namespace CYVENIA.Chart
{
	static class Program
	{
		/// <summary>
		/// CYVENIA.Chart.exe "папка данных" [имя величины]
		/// </summary>
		[STAThread]
		static void Main(string[] args)
		{
			Application.EnableVisualStyles();
			Application.Run(new ChartForm(args.Length > 0 ? args[0] : "", args.Length > 1 ? args[1] : null));
		}
	}
}
