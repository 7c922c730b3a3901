/*
 * Holds one solar radiation reading, formatted with three decimals. TrueTime is computed from the
 * inherited Time through DataElement.TrueTimeCalculation with false as its flag.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class Sunlight : Measuring
    {
        private double radiation;
        public double Radiation { get { return radiation; } }
        internal Sunlight(double radiation) { this.radiation = radiation; }
        internal Sunlight(double radiation, DateTime time) { this.radiation = radiation; }
        public DateTime TrueTime { get { return DataElement.TrueTimeCalculation(false, Time); } }
        public override string ToString() { return String.Format("Radiation: {0}", Custom.GetString(radiation, "f3", 6)); }
    }
}
