/*
 * Immutable Celsius reading with derived scales; for example, 20 °C gives 68 °F and 293.15 K.
 * Dewpoint combines it with a humidity's relative value to produce a new Temperature.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class Temperature : Measuring
    {
        private readonly double celsius;
        public double Celsius { get { return celsius; } }
        public double Fahrenheit { get { return 1.8 * celsius + 32; } }
        public double Kelvin { get { return celsius + 273.15; } }
        internal Temperature(double celsius) { this.celsius = celsius; }
        public Temperature Dewpoint(Humidity humidity) { return new Temperature(Calculations.Dewpoint(celsius, humidity.Relative)); }
        public override string ToString() { return String.Format("Celsius: {0}", Custom.GetString(celsius, "f1", 5)); }
    }
}
