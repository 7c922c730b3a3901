/*
 * Exercises the service layer directly: wind averaging in Anemometer, rain events in Pluviograph
 * and SF11, day files from DataRecorder, storm thresholds and their XML round trip, the formula
 * helpers, true solar time, sunshine intervals in VK05, CurrentTimeService ticking and exception
 * serialization. Several tests change static settings on DataElement or CurrentTimeService, and
 * these settings are shared by the whole test process. The tests save them first and put them back
 * in finally blocks or at the end.
 */
using System;
using System.IO;
using System.Runtime.Serialization.Formatters.Binary;
using System.Text;
using System.Threading;
using System.Xml;
using CYVENIA.Meteo;
using CYVENIA.Meteo.Service;
using Xunit;

namespace CYVENIA.Tests
{
	public class MeteoServiceTests
	{
		/// <summary>
		/// Stamps the sample a given number of minutes before the current clock, so its age decides
		/// whether it falls inside the anemometer's window.
		/// </summary>
		private static Wind W(double direction, double speed, double minutesAgo)
		{
			return new Wind(direction, speed) { Time = DateTime.Now.AddMinutes(-minutesAgo) };
		}

		[Fact]
		public void AnemometerAveragesOverItsMinorWindow()
		{
			var anemometer = new Anemometer { Minor = 10 };
			anemometer.Readin(W(90, 12, 5));
			// The 5-minute-old sample was read under a ten-minute window, but the later samples
			// use two minutes. Gust and Maximum still report its 12, while the average covers only
			// the last two samples: (4 + 6) / 2 = 5 for speed, and 350 and 10 average to 0. Those
			// two directions are also the counter-clockwise and clockwise extremes.
			anemometer.Minor = 2;
			anemometer.Readin(W(350, 4, 0.5));
			anemometer.Readin(W(10, 6, 0));
			Assert.Equal(12, anemometer.Gust.Speed);
			Assert.Equal(12, anemometer.Maximum.Speed);
			Assert.Equal(5, anemometer.Average.Speed, 6);
			Assert.Equal(0, Wind.Difference(0, anemometer.Average.Direction), 6);
			Assert.Equal(350, anemometer.CCWDeviation.Direction, 6);
			Assert.Equal(10, anemometer.ACWDeviation.Direction, 6);
			// ZeroizeMaximum clears only Maximum; the next sample starts it again at 3, and Gust
			// keeps 12.
			anemometer.ZeroizeMaximum();
			Assert.Null(anemometer.Maximum);
			anemometer.Readin(W(20, 3, 0));
			Assert.Equal(3, anemometer.Maximum.Speed);
			Assert.Equal(12, anemometer.Gust.Speed);
			// With a zero window even a one-minute-old sample leaves nothing to average, so
			// Average and the deviations become null.
			anemometer.Minor = 0;
			anemometer.Readin(W(30, 2, 1));
			Assert.Null(anemometer.Average);
			Assert.Null(anemometer.CCWDeviation);
		}

		[Fact]
		public void PluviographFollowsARainEvent()
		{
			var pluviograph = new Pluviograph();
			DateTime t0 = new DateTime(2026, 6, 1, 10, 0, 0);
			// Readings are cumulative totals. The 0.5 rise at minute 1 starts the rain at that
			// sample's time and gives 0.5 for both Rainfall and Intensity.
			pluviograph.Readin(new Precipitation(1.0) { Time = t0 });
			pluviograph.Readin(new Precipitation(1.5) { Time = t0.AddMinutes(1) });
			Assert.Equal(t0.AddMinutes(1), pluviograph.StartRain);
			Assert.Equal(0.5, pluviograph.Rainfall.Millimetres, 6);
			Assert.Equal(0.5, pluviograph.Intensity.Millimetres, 6);
			// The copy continues from the original's state: another 0.2 brings its Rainfall to 0.7
			// and keeps the same start.
			var copy = new Pluviograph(pluviograph);
			copy.Readin(new Precipitation(1.7) { Time = t0.AddMinutes(2) });
			Assert.Equal(t0.AddMinutes(1), copy.StartRain);
			Assert.Equal(0.7, copy.Rainfall.Millimetres, 6);
			// Minutes with no rise keep the event open, and Duration runs from the start to the
			// last sample, 32 - 1 = 31 minutes.
			for (int k = 2; k <= 32; k++)
				pluviograph.Readin(new Precipitation(1.5) { Time = t0.AddMinutes(k) });
			Assert.Null(pluviograph.EndRain);
			Assert.Equal(TimeSpan.FromMinutes(31), pluviograph.Duration);
			// The sample at minute 33 closes the event. EndRain is minute 2, the first sample
			// without a rise, and Rainfall resets to 0.
			pluviograph.Readin(new Precipitation(1.5) { Time = t0.AddMinutes(33) });
			Assert.Equal(t0.AddMinutes(2), pluviograph.EndRain);
			Assert.Equal(0, pluviograph.Rainfall.Millimetres);

			var sf11 = new SF11();
			// The weight group rising from 004000 to 005000 starts a rain event; TimeOutState then
			// closes it at the last measurement time and leaves TimeOut as the only state.
			sf11.Readin(Encoding.ASCII.GetBytes("b0+235+235004000"));
			sf11.Readin(Encoding.ASCII.GetBytes("b0+235+235005000"));
			Assert.NotNull(sf11.StartRain);
			Assert.Null(sf11.EndRain);
			sf11.TimeOutState();
			Assert.Equal(sf11.Measuring.Time, sf11.EndRain);
			Assert.Equal(SF11.State.TimeOut, sf11.DeviceState);
		}

		[Fact]
		public void RecorderWritesADayFileLineByLine()
		{
			// A fresh temporary folder per run keeps day files from earlier runs from adding
			// lines.
			string folder = Path.Combine(Path.GetTempPath(), Guid.NewGuid().ToString("N"));
			var recorder = new DataRecorder(Path.Combine(folder, "SL02"));
			var sl02 = new SL02();
			sl02.Readin(Encoding.ASCII.GetBytes("4001234xx"));
			var time = new DateTime(2026, 3, 5, 7, 8, 9);
			// Record and RecordTemp append to one file named after the date of the time passed in,
			// one line per call keyed by its time of day.
			recorder.Record(sl02, time);
			recorder.RecordTemp(sl02, time.AddSeconds(1), "");
			string file = Path.Combine(folder, "SL02", "2026-03-05.YML");
			Assert.Equal(new[] { "'07:08:09': {Brightness: 1234, Average: 1234, State: 'Correct'}",
				"'07:08:10': {Brightness: 1234, Average: 1234, State: 'Correct'}" }, File.ReadAllLines(file));
			// Rename moves the folder with its files and leaves nothing at the old path.
			recorder.Rename(Path.Combine(folder, "Renamed"));
			Assert.True(File.Exists(Path.Combine(folder, "Renamed", "2026-03-05.YML")));
			Assert.False(Directory.Exists(Path.Combine(folder, "SL02")));

			// Values are written in the order they were added; numbers appear bare and enum values
			// quoted by name.
			var info = new InstrimentInfo(time);
			info.AddValue("Visibility", 1234.5);
			info.AddValue("State", SL03.State.ClearMirror);
			Assert.Equal("'07:08:09': {Visibility: 1234.5, State: 'ClearMirror'}", info.Line);
		}

		[Fact]
		public void StormCriteriaApplyAndSurviveXml()
		{
			// The list may contain spaces, decimals and any order. With true, Apply returns the
			// largest threshold not above the value (8 gives 7); with false, the smallest not
			// below it (5 gives 7). It returns null when none fits, as for 3 and 13.
			var criteria = new StormsCriteria("12.18; 4.5;7;8.21");
			Assert.Equal(7, criteria.Apply(8, true));
			Assert.Null(criteria.Apply(3, true));
			Assert.Equal(7, criteria.Apply(5, false));
			Assert.Null(criteria.Apply(13, false));
			Assert.Equal(12, new StormsCriteria(new double[] { 4.5, 12, 7 }).Apply(13, true));

			TimeSpan now = DateTime.Now.TimeOfDay;
			// The two start times lie an hour either side of now, wrapped past midnight modulo one
			// day. The current time therefore falls in the period that starts at before, so Day's
			// threshold of 10 applies to 15, and the swapped pair applies 20 instead.
			TimeSpan before = TimeSpan.FromTicks((now.Ticks + 23 * TimeSpan.TicksPerHour) % TimeSpan.TicksPerDay);
			TimeSpan after = TimeSpan.FromTicks((now.Ticks + TimeSpan.TicksPerHour) % TimeSpan.TicksPerDay);
			var doc = new XmlDocument();
			XmlElement element = new H24StormsCriteria(new TimeOfDayCriteria(before, "10"), new TimeOfDayCriteria(after, "20"))
				.FillXmlElement(doc.CreateElement("Criteria"));
			// Rebuilding from the XML element keeps each period's start time and threshold list.
			var read = new H24StormsCriteria(element);
			Assert.Equal(before, read.Day.Start);
			Assert.Equal(new double[] { 20 }, read.Night.Thresholds);
			Assert.Equal(10, read.Apply(15, true));
			var swapped = new H24StormsCriteria(new TimeOfDayCriteria(after, "10"), new TimeOfDayCriteria(before, "20"));
			Assert.Null(swapped.Apply(15, true));
			// An empty element is rejected with ArgumentException.
			Assert.Throws<ArgumentException>(() => new TimeOfDayCriteria(doc.CreateElement("Day")));
		}

		[Fact]
		public void CalculationsGiveKnownValues()
		{
			Assert.Equal(9.25, Calculations.Dewpoint(20, 50), 2);
			// When the first two arguments are equal, dewpoint equals that temperature and
			// humidity is 100.
			Assert.Equal(15, Calculations.Dewpoint(15, 15, 1000), 6);
			Assert.Equal(100, Calculations.Humidity(15, 15, 1000), 6);
			Assert.Equal(9.25, new Temperature(20).Dewpoint(new Humidity(50)).Celsius, 2);
			// Averages and differences wrap through 0: 350 and 10 average to 0, and the difference
			// is signed, +20 one way and -20 the other.
			Assert.Equal(0, Wind.Average(350, 10));
			Assert.Equal(20, Wind.Difference(350, 10));
			Assert.Equal(-20, Wind.Difference(10, 350));
			// Rounding examples: 1234 gives 1200, 790 gives 750, and 6543 gives 6000.
			Assert.Equal(1200, new Visibility(1234).RoundingIAW824);
			Assert.Equal(750, new Visibility(790).RoundingIAW824);
			Assert.Equal(6000, new Visibility(6543).RoundingIAW824);
			var visibility = new Visibility(500);
			// RVR(1) must exceed the visibility and satisfy the asserted relation to the nearest
			// whole unit. A huge argument returns the visibility unchanged, and 0.5 throws.
			int rvr = visibility.RVR(1);
			Assert.True(rvr > 500);
			Assert.Equal(rvr, 500 / Math.Log(0.05) * Math.Log(rvr * (double)rvr * Math.Pow(10, -6.95) / 1000), 0);
			Assert.Equal(500, new Visibility(500).RVR(1e9));
			Assert.Throws<ArgumentOutOfRangeException>(() => visibility.RVR(0.5));
		}

		[Fact]
		public void TrueSolarTimeAddsLongitudeAndTheEquationOfTime()
		{
			// Longitude and CheckUTC are static, so they are saved here and restored in finally.
			decimal longitude = DataElement.Longitude;
			bool utc = DataElement.CheckUTC;
			try
			{
				DataElement.Longitude = 30;
				DataElement.CheckUTC = false;
				var noon = new DateTime(2026, 3, 22, 12, 0, 0);
				// Longitude 30 shifts the time by 30 × 4 = 120 minutes, and the equation of time
				// for this day subtracts 7.53 more. With CheckUTC on, the local input is first
				// converted to UTC.
				Assert.Equal(noon.AddMinutes(120 - 7.53), DataElement.TrueTimeCalculation(true, noon));
				DataElement.CheckUTC = true;
				var local = new DateTime(2026, 3, 22, 12, 0, 0, DateTimeKind.Local);
				Assert.Equal(local.ToUniversalTime().AddMinutes(120 - 7.53), DataElement.TrueTimeCalculation(false, local));
			}
			finally
			{
				DataElement.Longitude = longitude;
				DataElement.CheckUTC = utc;
			}
		}

		[Fact]
		public void SunshineRecorderKeepsIntervalsInTrueSolarTime()
		{
			bool utc = DataElement.CheckUTC;
			DataElement.CheckUTC = false;
			try
			{
				var vk05 = new VK05();
				DateTime t0 = new DateTime(2026, 6, 1, 12, 0, 0);
				// Builds a sunshine sample m minutes after 12:00; each assignment to Shining feeds
				// one sample.
				Func<int, bool, Sunshining> at = (m, s) => new Sunshining(s) { Time = t0.AddMinutes(m) };
				vk05.Shining = at(0, true);
				vk05.Shining = at(10, true);
				// StartShining and EndShining hold true solar times, so they are compared with
				// TrueTime. EndShining is the time of the first sample without sunshine.
				Assert.Equal(at(0, true).TrueTime, vk05.StartShining);
				Assert.Null(vk05.EndShining);
				Assert.Equal(TimeSpan.FromMinutes(10), vk05.Duration);
				vk05.Shining = at(20, false);
				Assert.Equal(at(20, true).TrueTime, vk05.EndShining);
				vk05.Shining = at(30, true);
				vk05.Shining = at(40, true);
				// Duration covers only the current interval, 30 to 40, while DayDuration adds the
				// finished one: 20 + 10 = 30.
				Assert.Equal(TimeSpan.FromMinutes(10), vk05.Duration);
				Assert.Equal(TimeSpan.FromMinutes(30), vk05.DayDuration);
				vk05.Shining = at(50, false);
				// A sample a day later resets DayDuration to zero.
				vk05.Shining = at(24 * 60, false);
				Assert.Equal(TimeSpan.Zero, vk05.DayDuration);

				vk05.Readin(Encoding.ASCII.GetBytes("c11"));
				Assert.Equal(VK05.State.TempBoundless, vk05.DeviceState);
				Assert.NotNull(vk05.LastPacket);
				vk05.TimeOutState();
				var info = new InstrimentInfo(t0);
				vk05.GetInstrumentData(info);
				Assert.Equal("'12:00:00': {Sunshine: 1, Day duration: 0, State: 'NM'}", info.Line);
			}
			finally
			{
				DataElement.CheckUTC = utc;
			}
		}

		[Fact]
		public void CurrentTimeServiceTicksUntilStopped()
		{
			int ticks = 0;
			// SetTime is a static callback, so it is cleared at the end. After 3.5 s the count may
			// be 2 to 4, and it must not grow once Stop has returned.
			CurrentTimeService.SetTime = t => Interlocked.Increment(ref ticks);
			CurrentTimeService.Start();
			Thread.Sleep(3500);
			CurrentTimeService.Stop();
			int stopped = ticks;
			Assert.InRange(stopped, 2, 4);
			Thread.Sleep(1500);
			Assert.Equal(stopped, ticks);
			CurrentTimeService.SetTime = null;
		}

		[Fact]
		public void OtherDeviceExceptionKeepsItsTypeThroughSerialization()
		{
			var stream = new MemoryStream();
			// BinaryFormatter round trip: DeviceType survives, and the message shows it in hex, 11
			// as 0x0B.
			new BinaryFormatter().Serialize(stream, new ArgumentOtherDeviceException("Other", 11));
			stream.Position = 0;
			var read = (ArgumentOtherDeviceException)new BinaryFormatter().Deserialize(stream);
			Assert.Equal(11, read.DeviceType);
			Assert.Contains("0x0B", read.Message);
		}
	}
}
