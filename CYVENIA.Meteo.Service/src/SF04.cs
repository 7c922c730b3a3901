/*
 * Decodes SF04 pluviograph packets into a state, a temperature and a weight count, which becomes
 * precipitation in millimetres and is passed on to the Pluviograph base. A timeout calls the
 * base's timeout handling and adds the TimeOut flag. GetInstrumentData adds temperature and state
 * to the base's values.
 */
using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Осадкомер SF04: температура T1 и счёт веса (мм = счёт / 2000).
	/// </summary>
	public class SF04 : Pluviograph
	{
		[Flags]
		public enum State
		{
			Correct = 0,
			OutOfTemperatureRange = 1,
			NegativeMass = 2,
			DamThawing = 4,
			TimeOut = 0x10
		}

		private SF04.State device_state = State.Correct;
		private double temperature_1;

		public double T1
		{
			get { return temperature_1; }
		}

		public State DeviceState
		{
			get { return device_state; }
		}

		public void Readin(byte[] packet)
		{
			if (packet == null)
				throw new ArgumentNullException();
			if (packet.Length < 12)
				throw new ArgumentOutOfRangeException();
			if (packet[0] != 'a')
				throw new ArgumentOtherDeviceException();

			// Only bits 1, 2 and 4 are taken from the digit. TimeOut therefore never comes from a
			// packet, and the next packet clears an earlier one. Example: '6' gives 6, which is
			// NegativeMass | DamThawing.
			device_state = (State)((packet[1] - '0') & (int)(State.OutOfTemperatureRange | State.NegativeMass | State.DamThawing));
			temperature_1 = Custom.GetDouble(packet, 2, 4, 1);
			// Example: a count of 3000 gives 3000 / 2000 = 1.5 mm.
			base.Readin(new Precipitation(Custom.GetInteger(packet, 6, 6) / 2000.0));
		}

		public void TimeOutState()
		{
			SetTimeOutPrecipitation();
			device_state = device_state | State.TimeOut;
		}

		public static string GetStatusRu(State s)
		{
			if (s == State.Correct)
				return "Исправен.";
			string return_value = "";
			// Flags are joined with spaces and the result is trimmed, so TimeOut alone gives
			// "TimeOut" with no leading space.
			if ((s & State.OutOfTemperatureRange) != State.Correct)
				return_value += "Температура вне диапазона";
			if ((s & State.NegativeMass) != State.Correct)
				return_value += " Отрицательное значение массы";
			if ((s & State.DamThawing) != State.Correct)
				return_value += " Оттаивание";
			if ((s & State.TimeOut) != State.Correct)
				return_value += " TimeOut";
			return return_value.Trim();
		}

		public override void GetInstrumentData(InstrimentInfo info)
		{
			base.GetInstrumentData(info);
			info.AddValue("Temperature", this.temperature_1);
			// Commas in a combined flag name are removed: "NegativeMass, DamThawing" is written as
			// 'NegativeMass DamThawing'.
			info.AddValue("State", device_state.ToString().Replace(",", ""));
		}
	}
}
