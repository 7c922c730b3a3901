/*
 * Declares a delegate type for methods that turn a DataItem list into one string.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using System.Data.SqlClient;
using Microsoft.Reporting.WinForms;
using CYVENIA.Report;
using System.Timers;

namespace CYVENIA.Report
{
	/// <summary>
	/// Calling an unassigned (null) instance throws NullReferenceException.
	/// </summary>
	public delegate string РазборСуток(List<DataItem> lines);
}
