using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Класс, представляющий собой пиранометр.
	/// </summary>
	public class Radiometer : Instrument<Sunlight>
	{
		/// <summary>
		/// Базовый конструктор.
		/// </summary>
		public Radiometer()
		{
			// Keeps the last 60 minutes of readings for Total.
			period = 60;
		}

		/// <summary>
		/// Конструктор копирования.
		/// </summary>
		/// <param name="radiometer"></param>
		public Radiometer(Radiometer radiometer)
			: base(radiometer)
		{

		}

		/// <summary>
		/// Интеграл радиации за период.
		/// </summary>
		public Sunlight Total
		{
			get
			{
				if (this.measurings.Count > 0)
				{
					double sum = 0;
					foreach (Sunlight elem in this.measurings)
					{
						sum += elem.Radiation;
					}
					// Total is the mean radiation over the window multiplied by 3.6, not a plain
					// sum. An empty window gives 0.
					return new Sunlight(3.6 * (sum / this.measurings.Count));
				}
				else
				{
					return new Sunlight(0);
				}
			}
		}

        public override void GetInstrumentData(InstrimentInfo info)
        {
            // Throws if no reading has arrived yet.
            info.AddValue("Radiation", Math.Round(this.measuring.Radiation,4));
        }
    }
}
