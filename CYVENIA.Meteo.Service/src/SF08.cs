using System;
using System.Globalization;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Представляет класс "Пиранометр" для диапозона 0-2000 W/m2.
	/// </summary>
	public class SF08 : Radiometer
	{
		/// <summary>
		/// Raw input from the last reading, before offset and coefficient are applied.
		/// </summary>
		protected double mV;
		protected Temperature temperature;

		/// <summary>
		/// Текущее значение постоянной канала подсветки.
		/// </summary>
		public double Coefficient
		{
			get
			{
				return this.coefficient;
			}
			set
			{
				this.coefficient = value;
			}
		}

		/// <summary>
		/// Текущее значение смещения нуля канала подсветки.
		/// </summary>
		public double Offset
		{
			get
			{
				return this.offset;
			}
			set
			{
				this.offset = value;
			}
		}

		/// <summary>
		/// Последний результат измерения Мощности светового потока в мВ.
		/// </summary>
		public double Millivolt
		{
			get { return this.mV; }
		}

		/// <summary>
		/// Температура датчика в градусах цельсия.
		/// </summary>
		public Temperature Temperature
		{
			get { return this.temperature; }
		}

		public int Subchannel
		{
			get { return this.subchannel; }
		}

		protected double coefficient = 1;									// Калибровочный коэффициент K*10^-4
		protected double offset = 0;										// Смещение нуля в милливольтах.
		protected int subchannel = 0;										// Номер канала в многоканальном варианте.

		#region Constructors

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF08(double coefficient, double offset, int subchannel)
		{
			SetPRM(coefficient, offset, subchannel);
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF08(Radiometer radiometer, double coefficient, double offset, int subchannel) : base(radiometer)
		{
			SetPRM(coefficient, offset, subchannel);
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF08(double coefficient, double offset) : this(coefficient, offset, 0)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF08(Radiometer radiometer, double coefficient, double offset) : this(radiometer, coefficient, offset, 0)
		{
		}

		#endregion

		private void SetPRM(double coefficient, double offset, int subchannel)
		{
			this.coefficient = coefficient;
			this.offset = offset;
			this.subchannel = subchannel;
		}

		/// <summary>
		/// Чтение данных с прибора.
		/// </summary>
		/// <param name="packet">Пакет данных.</param>
		public void Readin(byte[] packet)
		{
			byte[] sf08_packet = new byte[packet.Length];
			Array.Copy(packet, sf08_packet, sf08_packet.Length);


			if (sf08_packet[0] == '3' ||
				sf08_packet[0] == '0' ||
				sf08_packet[0] == 's')
			{
				temperature = new Temperature(Custom.GetDouble(sf08_packet, sf08_packet.Length - 3, 3));
				// For subchannel n, the 6-byte value begins at 3 + 6n, so the packet must reach
				// i_temperature.
				if (subchannel > 0)
				{
					int i_temperature = 3 + 6 * subchannel + 6;
					if (sf08_packet.Length < i_temperature)
					{
						throw new ArgumentOtherDeviceException();
					}
					// 30023760417.+0233.30011040416.+023235241408
					Readin(Custom.GetDouble(sf08_packet, 3 + 6 * subchannel, 6, 3));
				}
				else
				{
					if (sf08_packet.Length > 11)
					{
						Readin(Custom.GetDouble(sf08_packet, 3, 6, 3));
					}
					else
					{
						// In the short form, a '2' in byte 1 marks a negative value, read from 5
						// digits.
						Readin((sf08_packet[1] == '2'? -1 : 1) * Custom.GetDouble(sf08_packet, 3, 5, 3));
					}
				}
			}
			else
			{
				throw new ArgumentOtherDeviceException();
			}
		}

		public virtual void Readin(double millivolt)
		{
			// Unlike SF06 and SF12, the value is not scaled by 3.6 and not clipped at 0.
			base.Readin(new Sunlight((offset + (mV = millivolt)) / coefficient));
		}

		public override string ToString()
		{
			string str = string.Format(CultureInfo.InvariantCulture, "Coefficient: {0}, Offset: {1}", 
													 coefficient, offset);
			return str;
		}

        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            info.AddValue("Millivolt", Math.Round(this.mV,3));
        }
    }
}
