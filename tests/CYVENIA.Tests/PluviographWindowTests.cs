/*
 * Drives the D6446 and D6448 windows through an emulated link or a pseudo-terminal pair, and
 * checks the labels they show, the day-file lines they record, the storm event and the external
 * programs their menus start. Asserts that can hold only after the form has handled a packet are
 * polled with Until. DataElement.Country is static, so the test that sets it restores it in
 * finally.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.D6446;
using CYVENIA.Meteo.D6448;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class PluviographWindowTests : WindowTest
	{
		/// <summary>
		/// Writes one framed packet at the far end and makes the port handle it at once, so the
		/// caller's next asserts see its effect.
		/// </summary>
		private static void Send(SerialPair pair, SerialPort port, string text)
		{
			pair.Send(Frame(P(text)));
			SerialPair.Deliver(port);
		}

		[Fact]
		public void D6446ShowsWeightAndRecordsTimeoutsUnlessThawing()
		{
			var link = new Emulator(P("a0+235004000"), 100000);
			// The window opens showing the expected state text; rainfall starts at 0.00, and
			// intensity shows dashes until there is a rise.
			var form = Open(l => new D6446Form("", l, null), link, "Исправен.");
			Assert.Equal("0.00", Value(form, "rainfall"));
			Assert.Equal("----", Value(form, "intensity"));
			Assert.Equal("40.0", Value(form, "grams"));
			Assert.Equal("23.5", Value(form, "t1"));
			TimeOut(link);
			Until(() => Value(form, "state") == TimeoutMessage);
			// The timeout changes the state label and appends a second day-file line carrying
			// State 'TimeOut'.
			Until(() => Lines().Length == 2);
			Assert.Contains("State: 'TimeOut'", Lines()[1]);
			form.Close();

			// SF04 reads the a4 packet as DamThawing. In that state the timeout changes the label
			// but writes no line, so the file keeps one line; it is found by the form's first
			// argument appearing in its path.
			var thawing = new Emulator(P("a4+235004000"), 100000);
			form = Open(l => new D6446Form("Оттаивание", l, null), thawing, "Оттаивание");
			TimeOut(thawing);
			Until(() => Value(form, "state") == TimeoutMessage);
			string file = Directory.GetFiles(Path.Combine(Folder, "DATA"), "*.YML", SearchOption.AllDirectories).Single(f => f.Contains("Оттаивание"));
			Assert.Single(File.ReadAllLines(file));
		}

		[Fact]
		public void D6446FollowsRainAndWarnsOfIntensity()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				// Criteria built from "1" make the form raise Storm with criterion 1 once the
				// 004000 to 006000 rise gives 1.00 of rainfall, and they turn the intensity label
				// to the asserted colour.
				var form = new D6446Form("", port, AllDay("1"));
				double? storm = null;
				((IHandler)form).Storm += (s, e) => storm = e.Criterion;
				form.Show();
				port.Open();
				Send(pair, port, "a0+235004000");
				Send(pair, port, "a0+235006000");
				Until(() => Value(form, "rainfall") == "1.00");
				Assert.Matches(@"^\d\d:\d\d:\d\d$", Value(form, "start"));
				Assert.Matches(@"^\d\d:\d\d:\d\d$", Value(form, "preEnd"));
				Assert.Equal("----", Value(form, "end"));
				Assert.Equal(1, storm);
				Assert.Equal(System.Drawing.Color.FromArgb(245, 10, 0).ToArgb(), Find(form, "intensity").ForeColor.ToArgb());
				form.Close();
			}
		}

		[Fact]
		public void D6448WritesFiveMinuteSumsForRu()
		{
			string country = DataElement.Country;
			DataElement.Country = "RU";
			try
			{
				using (var pair = new SerialPair())
				using (var port = new SerialPort(pair.Near, 1200))
				{
					var form = new D6448Form("", port, null);
					form.Show();
					port.Open();
					Send(pair, port, "b0+235-010004000");
					Until(() => Value(form, "state") == "Исправен.");
					Assert.Equal("-1.0", Value(form, "t2"));
					Send(pair, port, "b0+235-010006000");
					// The presenter's private nextFiveMinutes is moved a minute into the past by
					// reflection, so the next packet already crosses the five-minute boundary and
					// writes the sum line without a real wait.
					object presenter = Field(form, "presenter");
					presenter.GetType().GetField("nextFiveMinutes", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic).SetValue(presenter, DateTime.Now.AddMinutes(-1));
					Send(pair, port, "b0+235-010006000");
					string temp = Directory.GetDirectories(Path.Combine(Folder, "DATA"), "*", SearchOption.AllDirectories).Single(d => d.EndsWith("Осадкомер (RU)"));
					string line = File.ReadAllLines(Directory.GetFiles(temp).Single()).Single();
					Assert.Contains("{Rainfall: 1, Temperature: 23.5, State: 'Correct'}", line);
					form.Close();
				}
			}
			finally
			{
				DataElement.Country = country;
			}
		}

		[Fact]
		public void D6448StartsTheChartAndReportPrograms()
		{
			foreach (string program in new[] { "CYVENIA.Chart.exe", "CYVENIA.UniChart.exe", "CYVENIA.Report.exe" })
			{
				// Each program is replaced by a shell script that writes its arguments to a
				// .started file, so a menu click can be checked without the real program.
				File.WriteAllText(Path.Combine(Folder, program), "#!/bin/sh\necho \"$@\" > \"" + program + ".started\"\n");
				System.Diagnostics.Process.Start("chmod", "+x " + program).WaitForExit();
			}
			var link = new Emulator(P("b0+235-010004000"), 100000);
			var form = Open(l => new D6448Form("", l, null), link, "Исправен.");
			foreach (string command in new[] { "График", "График по 5 минутам", "Отчёт" })
				form.MainMenuStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == command).PerformClick();
			Until(() => File.Exists(Path.Combine(Folder, "CYVENIA.Report.exe.started")) && File.Exists(Path.Combine(Folder, "CYVENIA.UniChart.exe.started")) && File.Exists(Path.Combine(Folder, "CYVENIA.Chart.exe.started")));
			Thread.Sleep(200);
			// The chart program's arguments end with the device name and the value name Rainfall.
			Assert.Equal("DATA/Emulator62 30 2B 32 33 35 2D 30 31 30 30 30 34 30 30 30 - Осадкомер (D6448) Rainfall", File.ReadAllText(Path.Combine(Folder, "CYVENIA.Chart.exe.started")).Trim());
			Assert.EndsWith("Осадкомер (D6448) Rainfall", File.ReadAllText(Path.Combine(Folder, "CYVENIA.UniChart.exe.started")).Trim());
			Assert.StartsWith("DATA/", File.ReadAllText(Path.Combine(Folder, "CYVENIA.Report.exe.started")).Trim());
			// The summary report item only has to change the status text from empty.
			form.MainMenuStrip.Items.Cast<System.Windows.Forms.ToolStripItem>().Single(i => i.Text == "Сводный отчёт").PerformClick();
			Until(() => Status(form) != "");
		}
	}
}
