/*
 * Feeds ASCII packets into each instrument parser through Readin and checks the fields it decodes,
 * the command packets some parsers assemble, and that a packet of another device type raises
 * ArgumentOtherDeviceException. Each parser object is reused for several packets, so later asserts
 * depend on state left by earlier Readin calls; SF01's recalibration checks are an example. DO22
 * is driven through Handle instead, which returns the PacketType it recognised.
 */
using System;
using System.Text;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class InstrumentTests
	{
		/// <summary>
		/// Turns test text into the raw bytes a device would send, one byte per character.
		/// </summary>
		private static byte[] P(string text)
		{
			return Encoding.ASCII.GetBytes(text);
		}

		[Fact]
		public void VisibilityMetersReadTheirPackets()
		{
			var sf01 = new SF01(SF01.Base.N50L200);
			sf01.Readin(P("1001234505678"));
			Assert.Equal(5678, sf01.Measuring.MVR);
			Assert.Equal(12345, sf01.LongBase);
			// No packet read so far has carried a coefficient, so LBCoefficient is null and a
			// request for a non-zero value throws ArgumentNullException; zero still yields a
			// packet.
			Assert.Null(sf01.LBCoefficient);
			Assert.Throws<ArgumentNullException>(() => sf01.GetRecalibrationPacket(5000));
			Assert.Equal(P("11000010000"), sf01.GetRecalibrationPacket(0));
			// This longer packet carries temperature and a coefficient; afterwards 1000 gives the
			// same recalibration packet as zero did, while 500 is refused as out of range.
			sf01.Readin(P("1010100001000+2351000010000"));
			Assert.Equal(1000, sf01.Measuring.MVR);
			Assert.Equal(23.5, sf01.Temperature);
			Assert.Equal(1.0, sf01.NBCoefficient);
			Assert.Equal(P("11000010000"), sf01.GetRecalibrationPacket(1000));
			Assert.Throws<ArgumentOutOfRangeException>(() => sf01.GetRecalibrationPacket(500));

			var sl03 = new SL03();
			// The trailing +12 is read in tenths, giving 1.2.
			sl03.Readin(P("d4x01234+12"));
			Assert.Equal(1234, sl03.Measuring.MVR);
			Assert.Equal(SL03.State.WarningDirtyMirror, sl03.DeviceState);
			Assert.Equal(1.2, sl03.Temperature);
			sl03.Readin(P("10300500_____"));
			Assert.Equal(500, sl03.Measuring.MVR);
			Assert.Equal("Вкл. Компенсация старения светодиода", sl03.Mode);

			var sfl03 = new SFL03();
			sfl03.Readin(P("1810030060xxx"));
			Assert.Equal(300, sfl03.Measuring.MVR);
			Assert.Equal((ushort)60, sfl03.Phenomen);
			// The copy constructor carries Phenomen over to the new object.
			Assert.Equal((ushort)60, new SFL03(sfl03).Phenomen);
			Assert.Equal("Очистить стекло", sfl03.GetStatusRu());

			var at21 = new TransmissometerAt21();
			// A measurement packet makes Readin return true. Packets beginning 010 are calibration
			// answers: with no dialog attached, an OK answer is stored in answerCalibrate before
			// the exception is thrown.
			Assert.True(at21.Readin(P("0220123400567")));
			Assert.Equal(1234, at21.Measuring.MVR);
			Assert.Equal("567", at21.Brightness);
			Assert.True(at21.IsBrightnessMode);
			Assert.Equal("Необходима юстировка. ", at21.StatusMessage);
			Assert.Throws<ArgumentOutOfRangeException>(() => at21.Readin(P("010OK000")));
			Assert.Equal("OK: 010OK000", at21.answerCalibrate);
			// The dialog only records that the answer callback ran; once attached, an ERR answer
			// makes Readin return false and notify it.
			var dialog = new Dialog();
			at21.CalibrationDialog = dialog;
			Assert.False(at21.Readin(P("010ERR00")));
			Assert.True(dialog.Answered);
			Assert.StartsWith("ERROR", at21.answerCalibrate);
			// The value is written after 011 as six zero-padded digits: 1500 becomes 001500.
			Assert.Equal(P("011001500"), at21.AssemblePackage(TransmissometerAt21.SelectedMode.WriteNefelometer, 1500));

			// A packet beginning with 2 is accepted by none of these parsers, so each throws
			// ArgumentOtherDeviceException.
			Assert.Throws<ArgumentOtherDeviceException>(() => new SF01(SF01.Base.L100).Readin(P("2001234505678")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sl03.Readin(P("2001234505678")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sfl03.Readin(P("2001234505678")));
		}

		/// <summary>
		/// Minimal dialog that only sets Answered when MessageAnswerSensorCalibrate is called;
		/// PaketOn does nothing.
		/// </summary>
		private class Dialog : ICalibrationDialogD6307
		{
			public bool Answered;
			public void PaketOn() { }
			public void MessageAnswerSensorCalibrate() { Answered = true; }
		}

		[Fact]
		public void OtherInstrumentsReadTheirPackets()
		{
			var sl02 = new SL02();
			sl02.Readin(P("4901234xx"));
			Assert.Equal(1234, sl02.Simple.Luminance);
			// DeviceState is a flags value, and this packet sets two flags at once.
			Assert.Equal(SL02.State.SerData | SL02.State.NegValue, sl02.DeviceState);

			var sf11 = new SF11();
			// T1 and T2 come from the signed three-digit groups read in tenths: +235 gives 23.5
			// and -010 gives -1.0.
			sf11.Readin(P("b1+235-010004000"));
			Assert.Equal(2.0, sf11.Measuring.Millimetres);
			Assert.Equal(23.5, sf11.T1);
			Assert.Equal(-1.0, sf11.T2);
			Assert.Equal(SF11.State.OutOfTemperatureRange, sf11.DeviceState);

			var sd01 = new SD01();
			// A group of dashes decodes as a null reading, so Measuring[0] is null while 0120
			// gives 120.
			sd01.Readin(P("9020----01200300"));
			Assert.Null(sd01.Measuring[0]);
			Assert.Equal(120, sd01.Measuring[1]);
			Assert.Equal(SD01.MeasuringStates.Double, sd01.MeasuringState);
			// Command packets are padded with slashes to sixteen characters; the period 900 is
			// written as 0900 after 9000.
			Assert.Equal(P("90000900////////"), sd01.GetPeriodicalModePacket(900));
			Assert.Equal(P("9100////////////"), sd01.GetSingleMeasuringPacket());
			Assert.Equal(P("9200////////////"), sd01.GetWaitingModePacket());

			var do22 = new DO22();
			// Handle works out the packet kind from the content, and five zero bytes come back as
			// UNDEFINE.
			Assert.Equal(PacketType.BASE, do22.Handle(P("xxxxx00000100123412345+123+250")));
			Assert.Equal(1.234, do22.PrecipitationIntensity);
			Assert.Equal(123.45, do22.Precipitation);
			Assert.Equal(PacketType.SERVICE, do22.Handle(P("x00 0012345 0012346 0000100 0001000 000200 +123x")));
			Assert.Equal(123.45, do22.UncompensatedWeight);
			Assert.Equal(2.0, do22.RainPrecipitation);
			Assert.Equal(PacketType.UNDEFINE, do22.Handle(new byte[5]));

			// With the arguments 2 and 1, radiation equals (1 + millivolts) / 2, where 012345
			// reads as 12.345 mV.
			var sf08 = new SF08(2, 1);
			sf08.Readin(P("300012345025"));
			Assert.Equal(12.345, sf08.Millivolt);
			Assert.Equal((1 + 12.345) / 2, sf08.Measuring.Radiation, 6);
			Assert.Equal(25, sf08.Temperature.Celsius);
			var sf06 = new SF06(2, 1, 0);
			sf06.Readin(P("300012345025"));
			// SF06 gives the same value multiplied by 3.6; SF12 with its arguments reports 0 for
			// the same packet.
			Assert.Equal((1 + 12.345) / 2 * 3.6, sf06.Measuring.Radiation, 6);
			var sf12 = new SF12(1, -20, 0);
			sf12.Readin(P("300012345025"));
			Assert.Equal(0, sf12.Measuring.Radiation);

			var sfa8 = new SFA8();
			// +01234 and +150 read in tenths give 123.4, scaled by 0.001, and 15.0 degrees. The
			// unsigned packet after it is a coefficient answer that sets Zapros, with 012345 read
			// as 123.45.
			sfa8.Readin(P("<00+01234+150"));
			Assert.Equal(123.4 * 0.001, sfa8.Measuring.Radiation, 6);
			Assert.Equal(15.0, sfa8.Temperature.Celsius);
			sfa8.Readin(P("<000012345xxx"));
			Assert.True(sfa8.Zapros);
			Assert.Equal(123.45, sfa8.Coefficient);

			var sf04 = new SF04();
			sf04.Readin(P("a4-050004000"));
			Assert.Equal(-5.0, sf04.T1);
			Assert.Equal(2.0, sf04.Measuring.Millimetres);
			Assert.Equal(SF04.State.DamThawing, sf04.DeviceState);
			Assert.Equal("Оттаивание", SF04.GetStatusRu(sf04.DeviceState));
			// TimeOutState adds the TimeOut flag and keeps the DamThawing flag already set.
			sf04.TimeOutState();
			Assert.Equal(SF04.State.DamThawing | SF04.State.TimeOut, sf04.DeviceState);

			// SF11 refuses the a-prefixed packet that SF04 accepts, and SD01, SF08, SF03 and SF04
			// refuse SF11's b-prefixed one.
			Assert.Throws<ArgumentOtherDeviceException>(() => sl02.Readin(P("2001234505678")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sf11.Readin(P("a1+235-010004000")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sd01.Readin(P("b1+235-010004000")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sf08.Readin(P("b1+235-010004000")));
			Assert.Throws<ArgumentOtherDeviceException>(() => new SF03().Readin(P("b1+235-010004000")));
			Assert.Throws<ArgumentOtherDeviceException>(() => sf04.Readin(P("b1+235-010004000")));
			Assert.Throws<ArgumentOtherDeviceException>(() => new VK05().Readin(P("a01")));
		}
	}
}
