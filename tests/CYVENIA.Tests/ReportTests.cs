/*
 * Checks the report window and the YML reader behind it on day files written by DataRecorder or by
 * hand. Data writes lines at 09:00, 09:05 and 09:10 for yesterday and today, with rainfall 0, 0.5
 * and 1, and the last line of each day is in state TimeOut. A two-day range therefore yields six
 * rows.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using CYVENIA.Meteo;
using CYVENIA.Meteo.Service;
using CYVENIA.Report;
using Xunit;

namespace CYVENIA.Tests
{
	public class ReportTests : WindowTest
	{
		private static readonly DateTime Today = DateTime.Today;

		private string Data()
		{
			// The folder name has the form "port - device", and the report title takes the part
			// after the dash.
			string folder = Path.Combine(Folder, "DATA", "Port 1 - Осадкомер (RU)");
			var recorder = new DataRecorder(folder);
			foreach (DateTime day in new[] { Today.AddDays(-1), Today })
				for (int minute = 0; minute < 3; minute++)
				{
					DateTime time = day.AddHours(9).AddMinutes(minute * 5);
					var info = new InstrimentInfo(time);
					info.AddValue("Rainfall", minute * 0.5);
					info.AddValue("Temperature", 21.5);
					info.AddValue("State", minute == 2 ? "TimeOut" : "Correct");
					recorder.Record(info, time);
				}
			return folder;
		}

		[Fact]
		public void ReportShowsTheItemsOfTheChosenDates()
		{
			var form = new ReportForm(Data());
			form.Show();
			Assert.Equal("Отчёт: Осадкомер (RU)", form.Text);
			((DateTimePicker)Find(form, "from")).Value = Today.AddDays(-1);
			((Button)Find(form, "show")).PerformClick();
			var grid = (DataGridView)Find(form, "grid");
			Assert.Equal(new[] { "Time", "Rainfall", "Temperature", "Status" }, grid.Columns.Cast<DataGridViewColumn>().Select(c => c.HeaderText));
			Assert.Equal(6, grid.Rows.Count);
			DataGridViewRow last = grid.Rows[5];
			// The last row is today's 09:10 line; its values come back as strings, with Rainfall 1
			// from 2 × 0.5.
			Assert.Equal(Today.AddHours(9).AddMinutes(10), last.Cells[0].Value);
			Assert.Equal(new object[] { "1", "21.5", "TimeOut" }, new[] { last.Cells[1].Value, last.Cells[2].Value, last.Cells[3].Value });
		}

		[Fact]
		public void ReportShowsWhyThereIsNone()
		{
			// A missing or empty folder is reported in the message label, and the viewer is
			// hidden.
			var missing = new ReportForm(Path.Combine(Folder, "none"));
			Assert.Equal("The path refers to an not existing Directory", Value(missing, "message"));
			Assert.False(Find(missing, "viewer").Visible);
			Directory.CreateDirectory(Path.Combine(Folder, "empty"));
			Assert.Equal("Data files not found", Value(new ReportForm(Path.Combine(Folder, "empty")), "message"));
		}

		[Fact]
		public void ReaderNamesTheValuesAndItemsReadEachLine()
		{
			string folder = Path.Combine(Folder, "Link - Трансмиссометр (D6435)");
			Directory.CreateDirectory(folder);
			File.WriteAllLines(Path.Combine(folder, Today.ToString("yyyy-MM-dd") + ".YML"), new[] { "'08:00:00': {Visibility: 900, Rounded visibility: 900, Near Base: 950, State: 'Correct'}" });
			var reader = new YmlReader(folder);
			// The names come from the first line: the first key is the major value and the next
			// two are the minor values, with State kept apart.
			Assert.Equal("Трансмиссометр (D6435)", reader.DeviceName);
			Assert.Equal(new[] { "Visibility", "Rounded visibility", "Near Base" }, new[] { reader.MajorValueName, reader.Minor1ValueName, reader.Minor2ValueName });
			File.WriteAllLines(Path.Combine(folder, Today.AddDays(-2).ToString("yyyy-MM-dd") + ".YML"), new[] { "'08:00:00': {Visibility: 800}", "not a line" });
			// The older file holds a one-value line and an unparsable one. Reading from today back
			// three days gives two items, oldest first, with the bad line skipped. Values come
			// back with a leading space, and missing ones are null.
			var items = reader.ReadData(Today, Today.AddDays(-3));
			Assert.Equal(2, items.Count);
			Assert.Equal(new object[] { " 800", null, null, null }, new object[] { items[0].Major, items[0].Minor1, items[0].Minor2, items[0].Status });
			Assert.Equal(new object[] { " 900", " 900", " 950", "Correct" }, new object[] { items[1].Major, items[1].Minor1, items[1].Minor2, items[1].Status });

			var two = new DataItem(Today, "'10:30:00': {Sunshine: 1, State: 'NM'}");
			// DataItem parses the time of day against its date: '10:30:00' becomes the day plus
			// 10.5 hours.
			Assert.Equal(Today.AddHours(10.5), two.Time);
			Assert.Equal(new object[] { " 1", null, "NM" }, new object[] { two.Major, two.Minor1, two.Status });

			File.Delete(Path.Combine(folder, Today.AddDays(-2).ToString("yyyy-MM-dd") + ".YML"));
			File.WriteAllLines(Path.Combine(folder, Today.ToString("yyyy-MM-dd") + ".YML"), new[] { "'08:00:00': {Brightness: 12, State: 'Correct'}" });
			// With only a one-value file left, a new reader takes Brightness as the major name and
			// finds no minor name.
			reader = new YmlReader(folder);
			Assert.Equal("Brightness", reader.MajorValueName);
			Assert.Null(reader.Minor1ValueName);
		}
	}
}
