/*
 * Visibility instrument that keeps a smoothed visibility and a precipitation phenomenon code on
 * top of the base buffer. Readin updates the smoothed value and then passes the reading to the
 * base class. Averaged computes a plain mean of MVR over the buffer on demand.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Предтавляет метеорологический прибор, измеряющий прозрачность воздуха и определящий природу преициативных явлений.</summary>
    public class PhenomenTransmissometer : Instrument<Visibility>
    {
        private Visibility smoothed;
        /// <summary>
        /// Left at 0 here; SFL03 fills it from its packets.
        /// </summary>
        protected ushort phenomen;

        /// <summary>Получает сглаженное значение дальности видимости.</summary>
        /// <remarks>Заключается в необходиомсти усётания шума измерений.</remarks>
        public Visibility Smoothed { get { return smoothed; } }

        /// <summary>Получает усреднённое значение дальности видимости для протокола ИКАО.</summary>
        public Visibility Averaged
        {
            get
            {
                // With nothing buffered, or period at 0, the latest Measuring is returned as it
                // is.
                if(measurings.Count == 0 || period == 0)
                {
                    return Measuring;
                }
                else
                {
                    double sum = 0;
                    foreach(Visibility v in measurings)
                    {
                        sum += v.MVR;
                    }
                    // Plain mean of MVR; readings 1000 and 2000 give 1500.
                    return new Visibility(sum / measurings.Count);
                }
            }
        }

        /// <summary>Получает код преипитационного явления.</summary>
        public ushort Phenomen { get { return phenomen; } }

        /// <summary>Инициализирует новый экземпляр PhenomenTransmissometer.</summary>
        public PhenomenTransmissometer()
        {
        }

        public PhenomenTransmissometer(PhenomenTransmissometer transmissometer)
            : base(transmissometer)
        {
            // The smoothed value is rebuilt from its MVR, so the copy does not share that object.
            smoothed = transmissometer.smoothed != null ? new Visibility(transmissometer.smoothed.MVR) : null;
            phenomen = transmissometer.phenomen;
        }

        /// <summary>Считывает новое измерение.</summary>
        /// <param name="measuring">Новое измерение.</param>
        public override void Readin(Visibility measuring)
        {
            // Readings that arrive less than 5 minutes after the smoothed one are averaged with
            // it, so smoothed 1000 and reading 2000 give 1500. A longer gap, or no smoothed value
            // yet, restarts smoothing from the reading.
            if(smoothed != null && (measuring.Time - smoothed.Time).TotalMinutes < 5)
            {
                smoothed = new Visibility((smoothed.MVR + measuring.MVR) / 2);
            }
            else
            {
                smoothed = measuring;
            }
            // Base handling comes last, after the smoothed value is updated.
            base.Readin(measuring);
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Visibility", Measuring.MVR);
            info.AddValue("Rounded visibility", Measuring.RoundingIAW824);
        }
    }
}
