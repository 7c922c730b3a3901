/*
 * Runs each device window against an emulated link or a serial pair and checks what the window
 * shows for a received packet. A test builds the form, shows it, opens the link, then polls with
 * Until until the state text appears, and checks the display, the storm event, the logged YML line
 * and the dialogs. Where a test ends with TimeOut, it checks that a receive timeout blanks the
 * values to "----". Calibration tests reach the presenter's instrument by reflection, so the
 * dialog and the window share one instrument.
 */
using System;
using System.Linq;
using System.Windows.Forms;
using System.Xml;
using CYVENIA.Communication;
using CYVENIA.Meteo.D626603;
using CYVENIA.Meteo.D6266;
using CYVENIA.Meteo.D6307;
using CYVENIA.Meteo.D6435;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class VisibilityWindowTests : WindowTest
	{
		/// <summary>
		/// Colours are compared as ARGB integers because Color equality also compares whether a
		/// colour is named, while the label's colour may not be.
		/// </summary>
		private static readonly int StormColor = System.Drawing.Color.FromArgb(245, 10, 0).ToArgb();

		/// <summary>
		/// Adds a base attribute to the day-and-night criteria built by the one-argument overload
		/// in WindowTest.
		/// </summary>
		private static XmlElement AllDay(string thresholds, string @base)
		{
			XmlElement parameters = AllDay(thresholds);
			parameters.SetAttribute("base", @base);
			return parameters;
		}

		[Fact]
		public void D6266ShowsRecordsWarnsAndBlanksOnTimeout()
		{
			var link = new Emulator(P("d0x01234+12"), 100000);
			// WindowTest is named here because the one-argument call already resolves to the base
			// overload, so the prefix only makes that explicit.
			var form = new D6266Form("", link, WindowTest.AllDay("1500; 2000"));
			double? storm = null;
			((IHandler)form).Storm += (s, e) => storm = e.Criterion;
			form.Show();
			link.Open();
			Until(() => Value(form, "state") == "Исправен");
			Assert.Equal("1234", Value(form, "mvr"));
			Assert.Equal("1200", Value(form, "rounded"));
			// The packet shows 1234, and with thresholds 1500 and 2000 the Storm event reports
			// criterion 1500.
			Assert.Equal(1500, storm);
			Assert.Equal(StormColor, Find(form, "mvr").ForeColor.ToArgb());
			// Lines throws unless the DATA folder holds exactly one YML file, and Single requires
			// that file to hold exactly one line.
			Assert.Contains("{Visibility: 1234, Rounded visibility: 1200, State: 'Correct'}", Lines().Single());
			Command<D6266Properties>(form, "Свойства", dialog => Assert.Contains("Температура, °С: 1.2", Value(dialog, "properties")));
			// Closing the emulator and shortening its timeout to 200 ms makes the receive timeout
			// fire well within Until's 5 s limit.
			TimeOut(link);
			Until(() => Value(form, "state") == TimeoutMessage);
			Assert.Equal("----", Value(form, "mvr"));
			Assert.Equal("----", Value(form, "rounded"));
		}

		[Fact]
		public void D626603ShowsThePhenomenonAndItsProperties()
		{
			var link = new Emulator(P("1030123460xxx"), 100000);
			var form = Open(l => new D626603Form("", l, null), link, "Исправен");
			Assert.Equal("1234", Value(form, "mvr"));
			Assert.Equal("60 - Дождь", Value(form, "phenomen"));
			Assert.Single(Lines());
			Command<D626603Properties>(form, "Свойства", dialog => Assert.Contains("Режим: Вкл. Компенсация старения светодиода", Value(dialog, "properties")));
			TimeOut(link);
			Until(() => Value(form, "state") == TimeoutMessage);
			Assert.Equal("----", Value(form, "phenomen"));
		}

		[Fact]
		public void D6307ShowsModesAndItsCalibrationDialogTalksToTheDevice()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				var form = new D6307Form("", port, null);
				form.Show();
				port.Open();
				byte[] data = P("0220123400567");
				pair.Send(Frame(data));
				SerialPair.Deliver(port);
				Until(() => Value(form, "instant") == "1234");
				Assert.Equal("567", Value(form, "brightness"));
				Assert.Equal("Необходима юстировка. ", Value(form, "state"));
				Assert.True(Find(form, "brightnessMode").Enabled);
				Assert.False(Find(form, "mdvMode").Enabled);
				Assert.Single(Lines());

				// The window's own instrument is used so that the dialog and the window share its
				// state.
				var instrument = (TransmissometerAt21)Field(Field(form, "presenter"), "_instrument");
				var dialog = new D6307CalibrationDialog(port, instrument);
				dialog.Show();
				((ComboBox)Find(dialog, "mode")).SelectedIndex = 2;
				((NumericUpDown)Find(dialog, "value")).Value = 123;
				((Button)Find(dialog, "write")).PerformClick();
				byte[] command = instrument.AssemblePackage(TransmissometerAt21.SelectedMode.Setting, 123);
				// The expected reply is the command's length plus 4 bytes: the leading space, two
				// CRC characters and the closing CR that Frame adds.
				Assert.Equal(Frame(command), pair.Receive(command.Length + 4));

				byte[] reply = P("010OK000");
				pair.Send(Frame(reply));
				SerialPair.Deliver(port);
				Assert.Equal("OK: 010OK000", Value(dialog, "answer"));
				dialog.Close();
				// Closing the dialog must clear the instrument's link back to it.
				Assert.Null(instrument.CalibrationDialog);

				// Every message at once: the text wraps within the window, above the status line.
				pair.Send(Frame(P("03?0725012345")));
				SerialPair.Deliver(port);
				Until(() => Value(form, "state").StartsWith("Подключен"));
				Control message = Find(form, "state");
				// Converts the state label's area to the form's client coordinates, so it can be
				// tested against the client rectangle and the status strip.
				var shown = form.RectangleToClient(message.RectangleToScreen(message.ClientRectangle));
				Assert.True(form.ClientRectangle.Contains(shown));
				Assert.True(shown.Bottom <= form.Controls.OfType<StatusStrip>().Single().Top);
				form.Close();
			}
		}

		[Fact]
		public void D6435KeepsItsBaseAndCriteriaAndWarns()
		{
			var link = new Emulator(P("1000500001234"), 100000);
			var form = new D6435Form("", link, AllDay("1500", "N25L100"));
			double? storm = null;
			((IHandler)form).Storm += (s, e) => storm = e.Criterion;
			form.Show();
			link.Open();
			Until(() => Value(form, "state") == "Исправен");
			Assert.Equal("1234", Value(form, "mvr"));
			Assert.Equal("5000", Value(form, "longBase"));
			Assert.Equal("1234", Value(form, "nearBase"));
			Assert.Equal(1500, storm);
			Assert.Equal(StormColor, Find(form, "mvr").ForeColor.ToArgb());
			// Saving and then loading into a new window must reproduce the same XML, base and
			// criteria included.
			XmlElement saved = ((IHandler)form).FillXmlElement(new XmlDocument().CreateElement("Saved"));
			Assert.Equal("N25L100", saved.GetAttribute("base"));
			var again = new D6435Form("", new Emulator(P("1000500001234"), 100000), saved);
			XmlElement savedAgain = ((IHandler)again).FillXmlElement(new XmlDocument().CreateElement("Saved"));
			Assert.Equal(saved.OuterXml, savedAgain.OuterXml);
			TimeOut(link);
			// This window reports the timeout in its status strip, so the check uses Status rather
			// than the state control.
			Until(() => Status(form) == TimeoutMessage);
			Assert.Equal("----", Value(form, "mvr"));
			Assert.Equal("----", Value(form, "longBase"));
		}

		[Fact]
		public void D6435CalibrationDialogAdjustsOnlyInSettingMode()
		{
			using (var pair = new SerialPair())
			using (var port = new SerialPort(pair.Near, 1200))
			{
				var form = new D6435Form("", port, null);
				form.Show();
				port.Open();
				var dialog = new D6435CalibrationDialog(port, (SF01)Field(Field(form, "presenter"), "instrument"));
				dialog.Show();
				((NumericUpDown)Find(dialog, "visibility")).Value = 1000;
				((Button)Find(dialog, "adjust")).PerformClick();
				// Before any packet has arrived, adjusting is refused.
				Assert.Equal("Агрегат не в режиме настройки", Value(dialog, "message"));

				byte[] data = P("1010100000000+2351000010000");
				pair.Send(Frame(data));
				SerialPair.Deliver(port);
				// Once this packet is shown, the adjust command is accepted and sends a frame.
				Until(() => Value(form, "mvr") == "1000");
				((Button)Find(dialog, "adjust")).PerformClick();
				byte[] packet = P("11000010000");
				Assert.Equal(Frame(packet), pair.Receive(packet.Length + 4));
				Assert.Equal("Записано", Value(dialog, "message"));
				dialog.Close();
				form.Close();
			}
		}
	}
}
