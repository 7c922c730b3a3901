/*
 * Checks the two chart programs, loaded side by side through extern aliases, against YML files
 * written by DataRecorder. Data writes four readings a day for yesterday and today, Build sets the
 * date pickers and clicks the build button, and Raise calls protected Control handlers to stand in
 * for the wheel and the mouse. The tests cover the points drawn, the messages for empty ranges and
 * missing folders, zoom and pan, the tooltip, the help window, radiation series and YmlParser on
 * its own.
 */
extern alias chart;
extern alias unichart;

using System;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using System.Windows.Forms.DataVisualization.Charting;
using CYVENIA.Meteo;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class ChartTests : WindowTest
	{
		/// <summary>
		/// Read once, so every test and the data written agree on the same day.
		/// </summary>
		private static readonly DateTime Today = DateTime.Today;

		// Two days of lines as the recorder writes them, one every minute from 10:00 and a gap after 10:02;
		// radiation lines carry no State, since its last value ends at the closing brace.
		private string Data(params string[] names)
		{
			string folder = Path.Combine(Folder, "DATA", "Port 1 - Осадкомер (D6448)");
			var recorder = new DataRecorder(folder);
			foreach (DateTime day in new[] { Today.AddDays(-1), Today })
				foreach (int minute in new[] { 0, 1, 2, 30 })
				{
					// Each value is minute + 0.25, so the series hold 0.25, 1.25, 2.25 and 30.25;
					// the tests truncate them to 0, 1, 2, 30.
					var info = new InstrimentInfo(day.AddHours(10).AddMinutes(minute));
					foreach (string name in names)
						info.AddValue(name, minute + 0.25);
					// Names are checked on the first one only, so radiation lines get no State
					// value.
					if (!names[0].StartsWith("Radiation"))
						info.AddValue("State", "Correct");
					recorder.Record(info, day.AddHours(10).AddMinutes(minute));
				}
			return folder;
		}

		private static void Build(Form form, DateTime from, DateTime to)
		{
			((DateTimePicker)Find(form, "from")).Value = from;
			((DateTimePicker)Find(form, "to")).Value = to;
			((Button)Find(form, "build")).PerformClick();
		}

		private static void Raise(Control control, string method, EventArgs args)
		{
			// The handlers are protected, so reflection is the only way to call them from the
			// test.
			typeof(Control).GetMethod(method, BindingFlags.Instance | BindingFlags.NonPublic).Invoke(control, new object[] { args });
		}

		[Fact]
		public void ChartDrawsTheChosenDaysAndSaysWhenThereIsNoData()
		{
			var form = new chart::CYVENIA.Chart.ChartForm(Data("Visibility", "Rounded visibility"), "Visibility");
			form.Show();
			var plot = (Chart)Find(form, "chart");
			Build(form, Today.AddDays(-1), Today);
			// Building twice still gives 8 points, so a new build replaces the series instead of
			// adding to it.
			Build(form, Today.AddDays(-1), Today);
			Assert.Equal("", Value(form, "message"));
			Assert.Equal(8, plot.Series[0].Points.Count);
			Assert.Equal(new[] { 0, 1, 2, 30, 0, 1, 2, 30 }, plot.Series[0].Points.Select(p => (int)p.YValues[0]));
			// One custom label per day, showing the day of the month.
			Assert.Equal(new[] { Today.AddDays(-1).ToString("dd"), Today.ToString("dd") }, plot.ChartAreas[0].AxisX.CustomLabels.Select(l => l.Text));

			// A range with no files gives "Нет данных" and an empty series.
			Build(form, Today.AddDays(-30), Today.AddDays(-20));
			Assert.Equal("Нет данных", Value(form, "message"));
			Assert.Empty(plot.Series[0].Points);

			var missing = new chart::CYVENIA.Chart.ChartForm(Path.Combine(Folder, "none"), "Visibility");
			missing.Show();
			Assert.Equal("The path refers to an not existing Directory", Value(missing, "message"));
		}

		[Fact]
		public void ChartZoomsPansAndShowsValuesUnderTheCursor()
		{
			var form = new chart::CYVENIA.Chart.ChartForm(Data("Visibility"), "Visibility");
			form.Show();
			var plot = (Chart)Find(form, "chart");
			Build(form, Today.AddDays(-1), Today);
			Axis x = plot.ChartAreas[0].AxisX, y = plot.ChartAreas[0].AxisY;
			double before = x.PixelPositionToValue(300);
			// A wheel step of +120 at x = 300 zooms in by 1.1 while keeping the value under the
			// cursor in place.
			Raise(plot, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 300, 200, 120));
			Assert.True(x.ScaleView.IsZoomed);
			Assert.Equal(before, x.PixelPositionToValue(300), 6);
			Assert.Equal((x.Maximum - x.Minimum) / 1.1, x.ScaleView.Size, 6);

			double position = x.ScaleView.Position;
			Raise(plot, "OnMouseDown", new MouseEventArgs(MouseButtons.Right, 1, 300, 200, 0));
			Raise(plot, "OnMouseMove", new MouseEventArgs(MouseButtons.Right, 0, 250, 200, 0));
			// Dragging right-button 50 pixels left moves the view by the value difference between
			// x = 300 and x = 250.
			Assert.Equal(x.PixelPositionToValue(300) - x.PixelPositionToValue(250), x.ScaleView.Position - position, 6);

			Raise(plot, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 300, 200, -120));
			// Two steps out after one step in take both axes back to no zoom at all.
			Raise(plot, "OnMouseWheel", new MouseEventArgs(MouseButtons.None, 0, 300, 200, -120));
			Assert.False(x.ScaleView.IsZoomed);
			Assert.False(y.ScaleView.IsZoomed);
		}

		[Fact]
		public void UniChartShowsValuesHelpAndRadiationSeries()
		{
			var form = new unichart::CYVENIA.Chart.UniChartForm(Data("Rainfall", "Temperature"), "Rainfall");
			form.Show();
			var plot = (Chart)Find(form, "chart");
			Build(form, Today, Today);
			Assert.Equal(new[] { 0, 1, 2, 30 }, plot.Series[0].Points.Where(p => !p.IsEmpty).Select(p => (int)p.YValues[0]));
			// Today alone gives the four readings; two more points are empty, and the assertion
			// checks only their count.
			Assert.Equal(2, plot.Series[0].Points.Count(p => p.IsEmpty));
			Raise(plot, "OnMouseMove", new MouseEventArgs(MouseButtons.None, 0, 300, 200, 0));
			// The tooltip shows the cursor's X and Y values with one decimal.
			Assert.Equal(string.Format("X:{0:f1}; Y:{1:f1}", plot.ChartAreas[0].AxisX.PixelPositionToValue(300), plot.ChartAreas[0].AxisY.PixelPositionToValue(200)), Field(plot, "toolTipText"));

			((Button)Find(form, "help")).PerformClick();
			var help = Application.OpenForms.OfType<unichart::CYVENIA.Chart.HelpForm>().Single();
			Assert.Contains("Колесо мыши", Find(help, "richTextBox1").Text);

			var radiation = new unichart::CYVENIA.Chart.UniChartForm(Data("RadiationQ", "RadiationD", "RadiationR"), "Radiation");
			radiation.Show();
			plot = (Chart)Find(radiation, "chart");
			Build(radiation, Today, Today);
			Assert.Equal(new[] { 30.25, 30.25, 30.25 }, plot.Series.Select(s => s.Points.Last().YValues[0]));
			((CheckBox)Find(radiation, "D")).Checked = false;
			Assert.Empty(plot.Series[1].Points);
			Assert.Equal(6, plot.Series[2].Points.Count);
		}

		[Fact]
		public void ParserReadsOneValueAmongSeveralOverTheDaysGiven()
		{
			string folder = Data("Rainfall", "Temperature");
			// A third file, three days back, holds one Rainfall line and one line that cannot be
			// parsed.
			File.WriteAllLines(Path.Combine(folder, Today.AddDays(-3).ToString("yyyy-MM-dd") + ".YML"), new[] { "'08:00:00': {Rainfall: 4.25}", "broken line" });
			var parser = new unichart::CYVENIA.Chart.YmlParser(folder, "Temperature");
			DateTime[] time;
			double[] values;
			// The later date is passed first, yet the 8 Temperature points start yesterday at
			// 10:00; the old file adds none, having no Temperature value.
			parser.ReadData(Today, Today.AddDays(-3), out time, out values);
			Assert.Equal(8, time.Length);
			Assert.Equal(Today.AddDays(-1).AddHours(10), time[0]);
			Assert.Equal(30.25, values.Last(), 6);
			parser = new unichart::CYVENIA.Chart.YmlParser(folder, "Rainfall");
			parser.ReadData(Today.AddDays(-3), Today.AddDays(-3), out time, out values);
			// From the old file only 4.25 is read; the broken line gives no value.
			Assert.Equal(new[] { 4.25 }, values);
			// A missing folder makes the constructor throw ArgumentException.
			Assert.Throws<ArgumentException>(() => new unichart::CYVENIA.Chart.YmlParser(Path.Combine(folder, "none")));
		}
	}
}
