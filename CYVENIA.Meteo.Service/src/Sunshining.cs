/*
 * Records whether the sun is shining, with a settable flag, a TrueTime derived from the inherited
 * Time, and a localized text form.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class Sunshining : Measuring
    {
        protected bool shining; 
        public bool Shines { get { return shining; } set { shining = value; } }
        public DateTime TrueTime { get { return DataElement.TrueTimeCalculation(false, Time); } }
        public Sunshining(bool shining) { this.shining = shining; }
        public override string ToString() { return String.Format("Солнце: {0}", shining ? "есть" : "нет"); }
    }
}
