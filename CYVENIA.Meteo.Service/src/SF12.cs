using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр.
	/// </summary>
	public class SF12 : SF08
	{
		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF12(double coefficient, double offset, int channel) : base(coefficient, offset, channel)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF12(double coefficient, double offset) : this(coefficient, offset, 1)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF12(Radiometer radiometer, double coefficient, double offset, int channel) : base(radiometer, coefficient, offset, channel)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF12(Radiometer radiometer, double coefficient, double offset) : this(radiometer, coefficient, offset, 1)
		{
		}

		/// <summary>
		/// Same conversion as SF06: scaled by 3.6 and clipped at 0, with a default subchannel of 1.
		/// </summary>
		public override void Readin(double millivolt)
		{
			double mw = (offset + (mV = millivolt)) / coefficient * 3.6;
			base.Readin(new Sunlight(Math.Max(mw,0)));
		}
	}
}
