/*
 * Tracks rain episodes from a series of cumulative precipitation readings. Readin compares each
 * new reading with the previous one to find where a rain starts and where it ends after a dry gap
 * of about thirty minutes. It also builds the episode's rainfall total. Intensity comes from a
 * sliding window of about one minute, kept by filtrQueue. The base Readin runs last, so during the
 * comparison measuring still holds the previous reading. SetPrecipitation and
 * SetTimeOutPrecipitation let subclasses seed or close this state when no packet arrives.
 */
using System;
using System.Collections.Generic;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Pluviograph.
	/// </summary>
	public class Pluviograph : Instrument<Precipitation>
	{
		protected DateTime? start_rain = null;									// Время начала дождя.
		protected DateTime? end_rain = null;									// Время окончания дождя.
		protected Precipitation intensity = null;								// Интенсивность осадков.
		protected Precipitation rainfall = null;								// Количество осадков за дождь.
		/// <summary>
		/// Time of the latest reading whose cumulative value rose. It is exposed as PreEndRain, and
		/// dry gaps are measured from it.
		/// </summary>
		protected DateTime? last_positive_intensity = null;
		/// <summary>
		/// Window used only for intensity, kept apart from the base history queue.
		/// </summary>
		protected Queue<Precipitation> queue = new Queue<Precipitation>();

		public Pluviograph()
		{
			
		}

		/// <summary>
		/// The base copy constructor leaves out the current measuring, so it is copied here. That
		/// lets the next Readin's deltas and Duration work on the copy at once.
		/// </summary>
		public Pluviograph(Pluviograph pluviometer) : base(pluviometer)
		{
			/* We make a copy of base class & copy all data. */
			this.measuring = pluviometer.measuring;
			this.start_rain = pluviometer.start_rain;
			this.end_rain = pluviometer.end_rain;
			this.intensity = pluviometer.intensity;
			this.rainfall = pluviometer.rainfall;
			this.last_positive_intensity = pluviometer.last_positive_intensity;
			this.queue = new Queue<Precipitation>(pluviometer.queue);
		}

		public DateTime? StartRain
		{
			get { return start_rain; }
		}

		public DateTime? EndRain
		{
			get { return end_rain; }
		}

		public DateTime? PreEndRain
		{
			get { return last_positive_intensity; }
		}

		public TimeSpan? Duration
		{
			get
			{
				// While the rain is still open, the duration runs up to the time of the latest
				// reading.
				if (start_rain != null)
				{
					if (end_rain != null)
						return end_rain - start_rain;
					else
						return measuring.Time - start_rain;
				}
				else
				{
					return null;
				}
			}
		}

		public Precipitation Rainfall
		{
			get { return rainfall; }
		}

		public Precipitation Intensity
		{
			get { return intensity; }
		}

		public override void Readin(Precipitation value)
		{
			// Если прибор нуждается в интерполяции по мм, то при первом измерении
			// нельзя определить количество осадков, выпавших в прошлый интервал, 
			// поэтому первое измерение выпавших осадков занесено в measuring.
			if (this.measuring != null)
			{
				Precipitation first_precipitation;
				// Negative when the counter drops, for example after the sensor resets.
				double delta_millimetres = value.Millimetres - this.measuring.Millimetres;			// изменение осадков в миллиметрах
				double delta_time = (value.Time - this.measuring.Time).TotalSeconds;				// дельта два точки

				first_precipitation = filtrQueue(value);
				// Gives millimetres per minute over the window. Example: the oldest window entry
				// is 0.4 mm from 60 s earlier and the new reading is 0.7 mm, so 0.3 × 60 / 60 =
				// 0.3. The result is null when no time has passed.
				intensity = ((value.Time - first_precipitation.Time).TotalSeconds > 0) ? new Precipitation(Math.Max(value.Millimetres - first_precipitation.Millimetres, 0) * 60 / (value.Time - first_precipitation.Time).TotalSeconds) : null;

				if (delta_millimetres > 0)
				{
					// The gap is the time since the last rise minus the current reading interval.
					// At 1800 s or more, the rain is closed at the last rise plus one interval.
					// Example: rise at 10:00, readings 60 s apart, next rise at 10:40 gives 2400 −
					// 60 = 2340 ≥ 1800, so end_rain becomes 10:01.
					if (this.last_positive_intensity != null)
					{
						// Предыдущая точка закончилась на last_positive_intensity, поэтому
						// следующая начинается с last_positive_intensity + delta_time.

						if (!this.end_rain.HasValue && (value.Time - this.last_positive_intensity.Value).TotalSeconds - delta_time >= 30 * 60)
						{
							this.end_rain = this.last_positive_intensity.Value.AddSeconds(delta_time); // из-за интерполяции
							System.Console.WriteLine("Конец дождя -- {0} чуть дождались {1} секунд.", (this.last_positive_intensity.Value.AddSeconds(delta_time)), (value.Time - this.last_positive_intensity.Value.AddSeconds(delta_time)));
						}
						// Reached whether the rain was closed just now or earlier, by a zero
						// reading or by the timeout path. Either way a new episode starts with
						// rainfall reset.
						if (this.end_rain.HasValue)
						{
							// Начинаем новый дождь.
							this.end_rain = null;
							this.start_rain = value.Time;
							this.rainfall = new Precipitation();
							System.Console.WriteLine("Начало очередного дождя -- {0}.", value.Time);
						}
						else
						{
							// Shorter gaps only log a message; the rain stays open.
							if ((value.Time - this.last_positive_intensity.Value).TotalSeconds >= 100)
								System.Console.WriteLine("Продолжение дождя, перерыв c {0} до {1} - {2} минут.", (this.last_positive_intensity.Value.AddSeconds(delta_time)), value.Time, (value.Time - this.last_positive_intensity.Value.AddSeconds(delta_time)));
						}
					}
					else
					{
						// No earlier rise is known, either on the very first rain or after
						// SetTimeOutPrecipitation cleared last_positive_intensity.
						this.end_rain = null;
						this.start_rain = value.Time;
						this.rainfall = new Precipitation();
						System.Console.WriteLine("Начало первого дождя -- {0}.", value.Time);
					}
					this.last_positive_intensity = value.Time;
					
					// Rainfall grows only on rises. Example: 1.2 mm so far plus a delta of 0.3
					// gives 1.5.
					this.rainfall = new Precipitation(this.rainfall.Millimetres + Math.Max(0, delta_millimetres));
				}
				else
				{
					// An exact zero is taken as a reset from the sensor itself. It closes an open
					// rain at once, without the thirty-minute wait.
					if (value.Millimetres == 0)
					{
						if (!this.end_rain.HasValue && last_positive_intensity.HasValue)
						{
							System.Console.WriteLine("Похоже пришел конец дождю прямо с датчика -- в {0}.", value.Time);
							this.end_rain = this.last_positive_intensity.Value.AddSeconds(delta_time);
							this.rainfall = new Precipitation();
						}
					}
					else
					{
						if (!this.last_positive_intensity.HasValue)
						{
							System.Console.WriteLine("Что-то пришло в самом начале {0}.", value.Millimetres);
						}
						else
						{
							// The same gap rule as the rising branch, but with a strict
							// comparison, and the interval is added to the last rise before
							// subtracting.
							if (!this.end_rain.HasValue && (value.Time - this.last_positive_intensity.Value.AddSeconds(delta_time)).TotalSeconds > 30 * 60)
							{
								this.end_rain = this.last_positive_intensity.Value.AddSeconds(delta_time); // из-за интерполяции
								System.Console.WriteLine("Конец дождя -- {0} ждали {1} секунд.", (this.last_positive_intensity.Value.AddSeconds(delta_time)), (value.Time - this.last_positive_intensity.Value.AddSeconds(delta_time)));
								this.rainfall = new Precipitation();
							}
						}
					}
				}
			}
			else
			{
				// First reading: there is nothing to compare with, so rainfall starts at zero and
				// the reading only seeds the intensity window.
				this.rainfall = new Precipitation();
				filtrQueue(value);
			}
			// Must come last: the deltas above need the previous measuring, and this call replaces
			// it and raises PacketReadin.
			base.Readin(value);
		}

		protected void SetPrecipitation(double mm)
		{
			// Replaces the current reading without queueing it or raising PacketReadin, so the
			// next Readin measures its deltas against mm.
			if (this.measuring == null)
				this.measuring = new Precipitation(mm);
			else
			{
				this.measuring = new Precipitation(mm);
			}
		}

		protected void SetTimeOutPrecipitation()
		{
			if (this.measuring == null)
				this.measuring = new Precipitation();
			else
			{
				// On timeout, an open rain is closed at its last rise. The last rise is then
				// forgotten, so the next rise starts a new rain.
				if (this.last_positive_intensity != null && this.end_rain == null)
				{
					this.end_rain = this.last_positive_intensity;
				}
				this.last_positive_intensity = null;
			}
		}

		private Precipitation filtrQueue(Precipitation meass)
		{
			queue.Enqueue(meass);
			Precipitation return_value = queue.Peek();
			// Drops entries more than 60 s older than the new one. The returned value is the head
			// taken before trimming, so it can be slightly older than 60 s.
			while ((meass.Time - queue.Peek().Time).TotalSeconds > 60)
			{
				queue.Dequeue();
			}
			return return_value;
		}

        public override void GetInstrumentData(InstrimentInfo info)
        {
            // Reports the latest cumulative reading, not the per-rain total held in rainfall.
            info.AddValue("Rainfall", this.Measuring.Millimetres);
        }
    }
}
