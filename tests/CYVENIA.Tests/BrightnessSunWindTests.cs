/*
 * Drives the brightness (D6253), sunshine (D6257) and wind (D6440) windows through an emulator or
 * a serial pair and checks what they show, record and raise. Each test opens a window, feeds it a
 * reply, waits with Until for a shown field to change, then checks the display, the YML lines
 * written to the working folder or the Storm event. TimeOut forces a silent link so the tests can
 * see which values are blanked and which are kept.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.D6253;
using CYVENIA.Meteo.D6257;
using CYVENIA.Meteo.D6440;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class BrightnessSunWindTests : WindowTest
	{
		[Fact]
		public void D6253ShowsBrightnessAndKeepsTheAverageOnTimeout()
		{
			// With a period of 100000 the emulator sends once within the test, so the only later
			// change is the forced timeout.
			var link = new Emulator(P("4001234xx"), 100000);
			var form = Open(l => new D6253Form("Север", l, null), link, "Исправен.");
			Assert.Equal("Яркомер (Север)", form.Text);
			Assert.Equal("1234", Value(form, "luminance"));
			Assert.Equal("1234.0", Value(form, "average"));
			Assert.Matches(@"^\d\d:\d\d:\d\d$", Value(form, "time"));
			// Exactly one line is recorded before the timeout, and its average equals the single
			// reading.
			Assert.Contains("{Brightness: 1234, Average: 1234, State: 'Correct'}", Lines().Single());
			TimeOut(link);
			Until(() => Value(form, "state") == TimeoutMessage);
			// On timeout the current brightness is blanked, while the average keeps 1234.0 from
			// the last good reading.
			Assert.Equal("----", Value(form, "luminance"));
			Assert.Equal("1234.0", Value(form, "average"));
		}

		[Fact]
		public void D6257FollowsTheSunInTrueSolarTimeAndClosesTheIntervalOnClose()
		{
			var link = new Emulator(P("c00"), 100000);
			var form = Open(l => new D6257Form("Юг", l, null), link, "Исправен.");
			Assert.Equal("нет", Value(form, "shining"));
			Assert.Equal("----", Value(form, "start"));
			TimeOut(link);
			Until(() => Value(form, "state") == TimeoutMessage);
			string[] south = Lines();
			Assert.Contains("State: 'NM'", south[1]);
			// The timeout line keeps the time key of the line before it; the first 11 characters
			// are the quoted time and its colon, as in the sample line in ChartTests.
			Assert.Equal(south[0].Substring(0, 11), south[1].Substring(0, 11));
			form.Close();

			// This window has an empty name, so its file is the one outside the "Юг" folder, which
			// the search after the block relies on.
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				form = new D6257Form("", port, null);
				form.Show();
				port.Open();
				pair.Send(Frame(P("c01")));
				SerialPair.Deliver(port);
				Until(() => Value(form, "shining") == "есть");
				TimeSpan trueTime = DataElement.TrueTimeCalculation(false, DateTime.Now).TimeOfDay;
				// The start of sunshine is shown in true solar time, so it is compared with
				// TrueTimeCalculation within 5 seconds.
				Assert.InRange((TimeSpan.Parse(Value(form, "start")) - trueTime).Duration().TotalSeconds, 0, 5);
				Assert.Equal("----", Value(form, "end"));
				pair.Send(Frame(P("c00")));
				SerialPair.Deliver(port);
				Until(() => Value(form, "shining") == "нет");
				// Sunshine went off under a second after it came on, so both duration fields still
				// show 00:00:00.
				Assert.InRange((TimeSpan.Parse(Value(form, "end")) - TimeSpan.Parse(Value(form, "start"))).TotalSeconds, 0, 1);
				Assert.Equal("00:00:00", Value(form, "duration"));
				Assert.Equal("00:00:00", Value(form, "dayDuration"));
				pair.Send(Frame(P("c01")));
				SerialPair.Deliver(port);
				Until(() => Value(form, "shining") == "есть");
				// Closing while the sun is shining writes a last line, which the check below
				// expects as Sunshine: 0 after the Sunshine: 1 line.
				form.Close();
			}
			string file = System.IO.Directory.GetFiles(System.IO.Path.Combine(Folder, "DATA"), "*.YML", System.IO.SearchOption.AllDirectories).Single(f => !f.Contains("Юг"));
			string[] lines = System.IO.File.ReadAllLines(file);
			Assert.Equal(4, lines.Length);
			Assert.Contains("Sunshine: 1", lines[2]);
			Assert.Contains("Sunshine: 0", lines[3]);
		}

		[Fact]
		public void D6440ShowsWindKeepsItsPeriodAndWarnsOfStorm()
		{
			XmlElement parameters = AllDay("10");
			XmlDocument doc = parameters.OwnerDocument;
			// Minor sets the averaging period: the window shows 5 and the period dialog opens with
			// 5.
			parameters.AppendChild(doc.CreateElement("Minor")).InnerText = "5";

			var link = new Emulator(P("201230450"), 100000);
			var form = new D6440Form("", link, parameters);
			double? storm = null;
			((IHandler)form).Storm += (s, e) => storm = e.Criterion;
			form.Show();
			link.Open();
			Until(() => Value(form, "state") == "Исправен");
			Assert.Equal("12.3 / 45", Value(form, "current"));
			Assert.Equal("12.3 / 45", Value(form, "maximum"));
			Assert.Equal("5", Value(form, "minor"));
			// The Storm event carries the criterion 10 given by AllDay.
			Assert.Equal(10, storm);
			Assert.Equal(System.Drawing.Color.FromArgb(245, 10, 0).ToArgb(), Find(form, "average").ForeColor.ToArgb());

			var zeroize = form.MainMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == "Сбросить максимум");
			// After the maximum is reset, reopening the link lets the next frame set it again to
			// the same value.
			zeroize.PerformClick();
			link.Open();
			Until(() => Value(form, "maximum") == "12.3 / 45");

			// The dialog is answered with period 7, which the saved XML and a window rebuilt from
			// it must keep, along with the day criteria.
			Command<PeriodForm>(form, "Период осреднения", dialog =>
			{
				Assert.Equal(5, dialog.Period);
				dialog.Period = 7;
				dialog.DialogResult = DialogResult.OK;
			});
			XmlElement saved = ((IHandler)form).FillXmlElement(doc.CreateElement("Saved"));
			Assert.Equal("7", saved.SelectSingleNode("Minor").InnerText);
			Assert.NotNull(saved.SelectSingleNode("Criteria/Day"));
			var again = Open(l => new D6440Form("", l, saved), new Emulator(P("201230450"), 100000), "Исправен");
			Assert.Equal("7", Value(again, "minor"));
		}

		[Fact]
		public void D6440ReportsACrcErrorFromTheSerialLine()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				var form = new D6440Form("", port, null);
				form.Show();
				port.Open();
				// The checksum characters do not match the text, so the status must show the CRC
				// error.
				pair.Send(P(" 201230450AA\r"));
				SerialPair.Deliver(port);
				Until(() => Status(form) == "Ошибка CRC");
				form.Close();
			}
		}
	}
}
