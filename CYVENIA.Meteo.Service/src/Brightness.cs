using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Представляет измерение яркости света.</summary>
    public class Brightness : Measuring
    {
        /// <summary>
        /// Luminance value as decoded from the packet.
        /// </summary>
        private double brightness;

        /// <summary>Получает яркость света в кандела(candela).</summary>
        public double Luminance { get { return brightness; } }

        /// <summary>Инициализирует новый экземпляр Brightness.</summary>
        /// <param name="brightness">Яркость света.</param>
        internal Brightness(double brightness)
        {
            this.brightness = brightness;
        }

        internal Brightness(double brightness, DateTime time)
        {
            this.brightness = brightness;
            Time = time;
        }

        /// <summary>Возвращает строковую инвормацию.</summary>
        public override string ToString()
        {
            // Four decimals, width passed as 6 to Custom.GetString.
            return String.Format("Brightness: {0}", Custom.GetString(brightness, "f4", 6));
        }
    }
}
