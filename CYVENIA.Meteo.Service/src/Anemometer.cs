/*
 * Wind instrument that turns each new Wind reading into running statistics: an all-time maximum, a
 * damped value, a gust over the buffered readings, a vector average over the last Minor minutes,
 * and the two readings whose direction strays furthest either way from that average. Readin drives
 * all of it. It validates the reading, hands it to the base class through Peek, updates each
 * statistic in turn and then raises OnPacketReadin. The properties only expose the stored fields
 * and compute nothing themselves.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Представляет анемометр.</summary>
    public class Anemometer : Instrument<Wind>
    {
        /// <summary>Хранит максимальную измеренную скорость ветра.</summary>
        private Wind maximum;
        /// <summary>Хранит значение порыва ветра.</summary>
        private Wind gust;
        /// <summary>Хранит текущую демпфированную скорость.</summary>
        private Wind storage;
        /// <summary>Хранит среднезначение.</summary>
        private Wind average;
        /// <summary>Хранит по часовой стрелке отклонение.</summary>
        private Wind ccwdiv;
        /// <summary>Хранит против часовой стрелке отклонение.</summary>
        private Wind acwdiv;
        /// <summary>
        /// Width in minutes of the time window used for the average and the deviations; readings
        /// older than this, measured against the clock, are left out.
        /// </summary>
        private int minor = 2;

        /// <summary>Инициализирует новый экземпляр Anemometer.</summary>
        public Anemometer()
        {
            // period is a base-class field; the anemometer starts it at 10.
            period = 10;
        }

        /// <summary>
        /// Copies the base state, then every statistic field, so the copy reports the same damped
        /// value, gust, average and deviations until its next reading.
        /// </summary>
        public Anemometer(Anemometer anemometer): base(anemometer)
        {
            period = anemometer.period;
            maximum = anemometer.maximum;
            gust = anemometer.gust;
            storage = anemometer.storage;
            average = anemometer.average;
            ccwdiv = anemometer.ccwdiv;
            acwdiv = anemometer.acwdiv;
            minor = anemometer.minor;
        }

        /// <summary>Получает демпфированное значение скорости ветра.</summary>
        public Wind Damped { get { return storage; } }

        /// <summary>Получает среднее значение ветра.</summary>
        public Wind Average { get { return average; } }

        /// <summary>Получает порыв ветра.</summary>
        public Wind Gust { get { return gust; } }

        /// <summary>Получает максимальную скорость ветра.</summary>
        public Wind Maximum { get { return maximum; } }

        public Wind CCWDeviation { get { return ccwdiv; } }

        public Wind ACWDeviation { get { return acwdiv; } }

        public int Minor { get { return minor;} set{ minor = value; } }

        /// <summary>Обнуляет максимальную скорость ветра.</summary>
        public void ZeroizeMaximum()
        {
            // With maximum null, the next Readin takes that reading as the new maximum instead of
            // comparing it.
            maximum = null;
        }

        /// <summary>Считывает новое измерение.</summary>
        /// <param name="measuring">Новое измерение.</param>
        public override void Readin(Wind measuring)
        {
            if(measuring == null) throw new ArgumentNullException("Measuring");

            Peek(measuring);

            maximum = maximum != null ? Wind.Max(maximum, measuring) :
                measuring;
            // Each reading is combined with the previous damped value through Wind.Average, so a
            // single spike moves it only partly; the first reading, or any after storage is null,
            // is taken as it is.
            storage = storage != null ? Wind.Average(storage, measuring) : measuring;

            // The gust looks at every buffered reading, while the average below looks only at
            // those inside the Minor window.
            gust = GetGust();
            average = GetAverage();

            // Cleared first so that deviations from an earlier call do not outlive a window that
            // no longer holds them.
            ccwdiv = null;
            acwdiv = null;
            // With no reading in the window there is no average, and no deviation either.
            double averdir = average != null ? average.Direction : 0;
            double maxdif = 0;
            double mindif = 0;
            foreach(Wind w in measurings)
            {
                if((DateTime.Now - w.Time).TotalMinutes <= minor)
                {
                    double dif = Wind.Difference(averdir, w.Direction);
                    // ccwdiv ends as the reading with the most negative difference from the
                    // average direction and acwdiv as the one with the most positive; since both
                    // bounds start at 0, a side with no reading beyond the average stays null.
                    if(maxdif > dif)
                    {
                        ccwdiv = w;
                        maxdif = dif;
                    }
                    if(mindif < dif)
                    {
                        acwdiv = w;
                        mindif = dif;
                    }
                }
            }
            OnPacketReadin();
        }

        /// <summary>
        /// Sums the wind vectors and the scalar speeds of the readings inside the Minor window and
        /// divides both by their count, so direction comes from the vector mean and speed from the
        /// plain mean; speeds 4 and 6 give spd 5. Returns null when no reading is in the window.
        /// </summary>
        private Wind GetAverage()
        {
            Vector vect = new Vector();
            double spd = 0;
            int count = 0;
            foreach(Wind w in measurings)
            {
                if((DateTime.Now - w.Time).TotalMinutes <= minor)
                {
                    vect += w.Vector;
                    spd += w.Speed;
                    count++;
                }
            }
            if(count > 0)
            {
                vect /= count;
                spd /= count;
                return new Wind(vect, spd);
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Seeds the maximum with the front of the buffer and folds Wind.Max over every entry; an
        /// empty buffer gives null.
        /// </summary>
        private Wind GetGust()
        {
            if(measurings.Count > 0)
            {
                Wind max = measurings.Peek();
                foreach(Wind w in measurings)
                {
                    max = Wind.Max(max, w);
                }
                return max;
            }
            else
            {
                return null;
            }
        }

        /// <summary>
        /// Writes the latest reading's speed and direction; expects Measuring to be set, that is,
        /// at least one reading taken.
        /// </summary>
        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Speed", Measuring.Speed);
            info.AddValue("Angle", Measuring.Direction);
        }
    }
}
