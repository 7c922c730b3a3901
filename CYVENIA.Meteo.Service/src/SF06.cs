using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Пиранометр.
	/// </summary>
	public class SF06 : SF08
	{
		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF06(double coefficient, double offset, int channel) : base(coefficient, offset, channel)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF06(double coefficient, double offset) : this(coefficient, offset, 1)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		/// <param name="channel">Номер канала для многоканальных датчиков.</param>
		public SF06(Radiometer radiometer, double coefficient, double offset, int channel) : base(radiometer, coefficient, offset, channel)
		{
		}

		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		/// <param name="coefficient">Калибровочный коэффициент.</param>
		/// <param name="offset">Калибровочное смещение начала координат.</param>
		public SF06(Radiometer radiometer, double coefficient, double offset) : this(radiometer, coefficient, offset, 1)
		{
		}

		/// <summary>
		/// The calibrated value is multiplied by 3.6 and negative results are clipped to 0. The raw
		/// millivolts are kept in mV before the conversion.
		/// </summary>
		public override void Readin(double millivolt)
		{
			// A coefficient of 0 makes the result infinite or NaN.
			double mw = (offset + (mV = millivolt)) / coefficient * 3.6;
			base.Readin(new Sunlight(Math.Max(mw,0)));
		}
	}
}
