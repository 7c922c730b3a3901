/*
 * Brightness instrument that keeps the latest reading and reports it together with the arithmetic
 * mean of the buffered readings.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Представляет яркостной метр.</summary>
    public class Brightnessmeter : Instrument<Brightness>
    {
        public Brightnessmeter()
        {
            // countPeriod is a base-class field; this meter starts it at 4.
            countPeriod = 4;
        }

        public Brightnessmeter(Brightnessmeter brightnessmeter) : base(brightnessmeter)
        {
        }

        /// <summary>Получает последнее значение яркости.</summary>
        public Brightness Simple
        {
            get
            {
                return measuring;
            }
            // Setting writes the base field directly and bypasses Readin, so the buffer used by
            // Average stays as it was.
            set
            {
                measuring = value;
            }
        }

        /// <summary>Получает среднезначение на определённом интервале времени.</summary>
        public Brightness Average
        {
            get
            {
                // Mean of Luminance over the whole buffer, e.g. 100, 200 and 300 give 200; an
                // empty buffer gives 0 rather than null.
                if(measurings.Count > 0)
                {
                    double sum = 0;
                    foreach(Brightness b in measurings)
                    {
                        sum += b.Luminance;
                    }
                    return new Brightness(sum / measurings.Count);
                }
                else
                {
                    return new Brightness(0);
                }
            }
        }

        /// <summary>Получает содержимое измерения яркости.</summary>
        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Brightness", Simple.Luminance);
            info.AddValue("Average", Average.Luminance);
        }
    }
}
