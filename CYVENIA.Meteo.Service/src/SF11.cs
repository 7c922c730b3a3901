using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Датчик жидких осадков.
	/// </summary>
	public class SF11 : Pluviograph
	{
		/// <summary>
		/// <para>Код состояния датчика состоит из суммы следующих значений:</para>
		/// <list type="table">
		/// <listheader>
		///		<term>Состояние</term>
		///		<description>Значение</description>
		/// </listheader>
		/// <item>
		///		<term>Корректное состояние.</term>
		///		<description>0x0.</description>
		/// </item>
		/// <item>
		///		<term>Температура ниже -23 град С или выше 28 град С.</term>
		///		<description>0x01.</description>
		/// </item>
		/// <item>
		///		<term>Отрицательная масса.</term>
		///		<description>0x02.</description>
		/// </item>
		/// <item>
		///		<term>Данных не поступает.</term>
		///		<description>0x10.</description>
		/// </item>
		/// </list>
		/// <para>Когда в приборе возникает состояние неисправности, в канале с информацией о количестве осадков начинают выдаваться
		/// данные о произошедшей неисправности (закодированые определенным образом целыми числами), а в канале с информацией о температуре
		/// корпуса выдаётся температура корпуса в цифровом виде.
		/// В данном приборе используются только состояния ошибки "Температура ниже -23 град С или выше 28 град С" и "Отрицательная масса".
		/// Ошибка "Данных не поступает" может возникнуть при отсутствии данных от провайдера.</para> 
		/// </summary>
		[Flags]
		public enum State
		{
			/// <summary>
			/// Корректное состояние.
			/// </summary>
			Correct = 0,
			/// <summary>
			/// Only these two bits are taken from the packet. TimeOut is set locally by
			/// TimeOutState.
			/// </summary>
			OutOfTemperatureRange = 1,
			NegativeMass = 2,
			TimeOut = 0x10
		}

		private SF11.State device_state = State.Correct;
		private double temperature_1, temperature_2;

		public SF11() : base()
		{

		}

		public SF11(Pluviograph pluviometer) : base(pluviometer)
		{
			/* Make a copy of all values. */
		}

		public double T1
		{
			get { return temperature_1; }
		}

		public double T2
		{
			get { return temperature_2; }
		}

		/// <summary>
		/// Интерпретация данных датчика.
		/// </summary>
		/// <param name="packet">Пакет данных.</param>
		public void Readin(byte[] packet)
		{
			if (packet == null)
				throw new ArgumentNullException();

			if (packet.Length < 16)
				throw new ArgumentOutOfRangeException();

			byte[] sf11_packet = new byte[packet.Length];
			Array.Copy(packet, sf11_packet, sf11_packet.Length);

			if (sf11_packet[0] == 'b')
			{
				device_state = GetStatus(sf11_packet[1]);

				#region Get T1 T2

				temperature_1 = Custom.GetDouble(packet, 2, 4, 1);
				temperature_2 = Custom.GetDouble(packet, 6, 4, 1);

				#endregion

				#region Get Precipitation

				Int32 m = Custom.GetInteger(packet, 10, 6);
				// The raw count divided by 2000 gives millimetres. Example: 4000 gives 2.0 mm.
				double mm = m / 2000.0;

				Precipitation c = new Precipitation(mm);

				// A faulty status still feeds the reading to the rain logic; both branches behave
				// the same.
				if (device_state != State.Correct)
				{
					
					base.Readin(c);
				}
				else
				{
					// исправен.
					base.Readin(c);
				}

				#endregion
			}
			else 
			{
				// The whole packet is included as hex bytes in the message so a rejected packet
				// can be inspected.
				string hh = "";
				for (int i = 0; i < sf11_packet.Length; i++)
				{
					hh += " " + sf11_packet[i].ToString("X2");
				}
				throw new ArgumentOtherDeviceException("The packet is not appropriate. -->" + hh);
			}
		}

		public State DeviceState
		{
			get { return device_state; }
		}

		private static State GetStatus(byte s)
		{
			State return_value = State.Correct;

            unchecked
            {
			    // The status byte is masked to the two device-reported bits, so any other bits in
			    // the packet are ignored.
			    return_value = (State) (s & (byte)(SF11.State.OutOfTemperatureRange | SF11.State.NegativeMass));
            }

            return return_value;
		}

		/// <summary>
		/// Besides setting the TimeOut flag, this closes any open rain.
		/// </summary>
		public void TimeOutState()
		{
			SetTimeOutPrecipitation();
			device_state = device_state | State.TimeOut;
		}

		/// <summary>
		/// Replaces the last reading with a bare Precipitation and does not raise PacketReadin.
		/// </summary>
		public void SetTempData(double milimetry, double temperature, SF11.State dState)
		{
			SetPrecipitation(milimetry);
			this.temperature_1 = temperature;
			this.device_state = dState;
		}

		/// <summary>
		/// The flags are listed in a fixed order and separated by spaces.
		/// </summary>
		public static string GetStatus(State s)
		{
			string return_value = "";
			if ((s & (State.OutOfTemperatureRange | State.NegativeMass | State.TimeOut)) == State.Correct)
				return_value = "Correct";
			else
			{
				if ((s & State.OutOfTemperatureRange) != State.Correct)
					return_value += "OutOfTemperatureRange";
				if ((s & State.NegativeMass) != State.Correct)
					return_value += " NegativeMass";
				if ((s & State.TimeOut) != State.Correct)
					return_value += " TimeOut";
			}

			return return_value.Trim();
		}

		public static string GetStatusRu(State s)
		{
			string return_value = "";
			if ((s & (State.OutOfTemperatureRange | State.NegativeMass | State.TimeOut)) == State.Correct)
				return_value = "Исправен.";
			else
			{
				if ((s & State.OutOfTemperatureRange) != State.Correct)
					return_value += "Отсутствие тары";
				if ((s & State.NegativeMass) != State.Correct)
					return_value += " Отрицательное значение массы";
				if ((s & State.TimeOut) != State.Correct)
					return_value += " TimeOut";
			}

			return return_value.Trim();
		}

        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            info.AddValue("Temperature", this.temperature_1);
            info.AddValue("State", GetStatus(this.DeviceState & (State.OutOfTemperatureRange | State.NegativeMass | State.TimeOut)));
        }
    }
}
