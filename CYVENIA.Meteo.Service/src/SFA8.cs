using System;
using System.Globalization;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Представляет класс "Радиометр" с цифровым выходом.
	/// </summary>
	public class SFA8 : Radiometer
	{
		protected double mV;
		protected Temperature temperature;
		private SFA8.State? state;

		public double ToMV(double _value)
		{
			// Scales a raw value by the coefficient. The offset is not applied.
			double mW = _value * coefficient;
			return mW;
		}

		/// <summary>
		/// Смещение начала координат.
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

		public bool Zapros
		{
			get { return this.naZapros; }
		}

		public double Coefficient
		{
			get { return this.coefficient; }
		}

		/// <summary>
		/// Последний результат измерения.
		/// </summary>
		public double Millivolt
		{
			get { return this.mV; }
		}

		/// <summary>
		/// Температура корпуса датчика.
		/// </summary>
		public Temperature Temperature
		{
			get { return this.temperature; }
		}

		/// <summary>
		/// Тип прибора.
		/// </summary>
		public byte Typ
		{
			get
			{
				return this.typDev;
			}
		}

		/// <summary>
		/// ID прибора.
		/// </summary>
		public byte ID
		{
			get
			{
				return this.idDev;
			}
		}

		/// <summary>
		/// Состояние прибора.
		/// </summary>
		public SFA8.State? DeviceState
		{
			get { return this.state; }
		}

		public int Subchannel
		{
			get { return this.subchannel; }
		}

		protected double offset = 0;								// Смещение нуля в милливольтах.
		protected int subchannel = 0;								// Номер канала в многоканальном варианте.
		/// <summary>
		/// 0x3C means the type is not set yet; the first packet that arrives supplies it.
		/// </summary>
		protected byte typDev = 0x3C;
		protected byte idDev = 0;
		protected bool naZapros = false;
		protected double coefficient = 1;							// Калибровочный коэффициент К.

		/// <summary>
		/// Конструктор по-умолчанию.
		/// </summary>
		public SFA8()
		{
			SetTYID(0x3C, 0x30);
		}

		/// <summary>
		/// Устанавливает идентификатор типа устройства и голову устройства 
		/// </summary>
		/// <param name="_typdev">Идентификатор типа устройства.</param>
		/// <param name="_iddev">Голова устройства.</param>
		public SFA8(byte _typdev, byte _iddev)
		{
			SetTYID(_typdev, _iddev);
		}

		/// <summary>
		/// Устанавливает идентификатор типа устройства и голову устройства. 
		/// </summary>
		/// <param name="_typdev">Идентификатор типа устройства.</param>
		/// <param name="_iddev">Голова устройства.</param>
		private void SetTYID(byte _typdev, byte _iddev)
		{
			typDev = _typdev;
			idDev = _iddev;
		}

		/// <summary>
		/// Переустановить идентификатор типа устройства.
		/// </summary>
		/// <param name="_typdev">Идентификатор типа устройства.</param>
		/// <param name="_iddev">Голова устройства.</param>
		public void ReSetTYP(byte _iddev, byte _typdev)
		{
			if (_iddev == idDev)
			{
				typDev = _typdev;
			}
			else
			{
				return;
			}
		}

		/// <summary>
		/// Чтение данных с прибора.
		/// </summary>
		/// <param name="packet">Пакет данных.</param>
		public void Readin(byte[] packet)
		{
			byte[] sfa8_packet = new byte[packet.Length];
			Array.Copy(packet, sfa8_packet, sfa8_packet.Length);
			if (sfa8_packet.Length < 13)
			{
				throw new ArgumentOtherDeviceException();
			}
			byte dev = sfa8_packet[0];
			byte iden = sfa8_packet[1];
			State? st = GetStatus(sfa8_packet[2]);
			//8C0PC.+05.21.65.8   M0+02560029.0188[CR][LF]
			if (sfa8_packet[3] < '0')
			{
				naZapros = false;
				if (typDev == dev)
				{
				}
				else
				{
					if (typDev == 0x3C)
					{
						typDev = dev;
					}
				}
				double e_energy = 0;
				if (dev == typDev)
				{
					// The state is stored only when the packet matches the device type. A wrong
					// type throws and leaves the previous state in place.
					state = st;
					e_energy = Custom.GetDouble(sfa8_packet, 3, 6, 1);
					double t_temperature = Custom.GetDouble(sfa8_packet, 3 + 6, 4, 1);
					temperature = new Temperature(t_temperature);
					Readin(e_energy);
					// Set after Readin, so handlers of PacketReadin still see the previous mV.
					mV = e_energy * coefficient;
				}
				else
				{
					throw new ArgumentOtherDeviceException("Wrong Type Device 6");
				}
			}
			else
			{
				naZapros = true;
				// A coefficient reply updates the calibration and raises no reading.
				coefficient = Custom.GetDouble(sfa8_packet, 5, 5, 2);
				if (typDev == 0x3C)
				{
					typDev = dev;
				}
			}
		}

		public virtual void Readin(double _energie)
		{
			// The energy is divided by 1000 before it becomes radiation.
			base.Readin(new Sunlight(_energie * 0.001));
		}

		public override string ToString()
		{
			string str = string.Format(CultureInfo.InvariantCulture, "Coefficient: {0}, Offset: {1}",
													 coefficient, offset);
			return str;
		}

		public static SFA8.State GetStatus(byte s)
		{
			SFA8.State returnState = SFA8.State.Correct;
			// The status is an ASCII character offset from '0', masked to the defined flag bits
			// 0x17.
			returnState = (SFA8.State)((s - '0') & 0x17);
			return returnState;
		}

		public string GetStatus()
		{
			return GetStatus(this.state);
		}

		public static string GetStatus(State? s)
		{
			string str = "";
			if (s == null)
			{
				str = "Unknown";
			}
			else
			{
				// The text starts with the hex value of the flags, followed by their names.
				str = string.Format("{0:x}", (byte)s);
				if (s == State.Correct) str = "Correct";
				else
				{
					if ((s & State.NoHorizon) != 0)       str += " NoHorizon";
					if ((s & State.ThermoElementBreak) != 0) str += " ThermoElementBreak";
					if ((s & State.OutOfRange) != 0)     str += " OutOfRange";
					if ((s & State.TimeOut) != 0)        str += " TimeOut";
				}
			}
			return str.Trim();
		}

		public string GetStatusRu()
		{
			return GetStatusRu(this.state);
		}

		public string GetStatusRu(State? st)
		{
			string str = "";
			if (st == null)
			{
				str = "Неизвестно";
			}
			else
			{
				str = string.Format("{0:x}", (byte)st);
				if (st == State.Correct) str = "Исправен";
				else
				{
					if ((st & State.NoHorizon) != 0) str += " Отсутствует горизонт";
					if ((st & State.ThermoElementBreak) != 0) str += " Обрыв термоэлемента";
					if ((st & State.OutOfRange) != 0) str += " Вход за пределы измерения";
					if ((st & State.TimeOut) != 0) str += " TimeOut";
				}
			}
			return str.Trim();
		}

		/// <summary>
		/// Устанавливает состояние выхода за предел ожидания.
		/// </summary>
		public void TimeOutState()
		{
			// While the state is still unknown (null), the result stays null and TimeOut is not
			// recorded.
			this.state = this.state | State.TimeOut;
		}

		/// <summary>
		/// Состояние датчика. Сумма.
		/// </summary>
		[Flags]
		public enum State
		{
			/// <summary>
			/// Корректное состояние.
			/// </summary>
			Correct = 0,

			/// <summary>
			/// Обрыв термоэлемента.
			/// </summary>
			ThermoElementBreak = 1,

			/// <summary>
			/// Не выставлен горизонт.
			/// </summary>
			NoHorizon = 2,
			/// <summary>
			/// Изменения освещенности выходит за пределы измерения.
			/// </summary>
			OutOfRange = 4,
			/// <summary>
			/// Данных не поступает.
			/// </summary>
			TimeOut = 16
		}

        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            info.AddValue("Millivolt", Math.Round(this.mV, 3));
        }
    }
}
