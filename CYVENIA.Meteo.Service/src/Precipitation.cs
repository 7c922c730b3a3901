/*
 * A precipitation reading in millimetres, with a gram value at a fixed 20 per millimetre and
 * addition of two readings.
 */
using System.Text;

namespace CYVENIA.Meteo.Service
{
	public class Precipitation : Measuring
	{
		protected double millimetres;

		public double Millimetres
		{
			get { return this.millimetres; }
		}

		public double Grams
		{
			get { return this.millimetres * 20; }
		}

		internal Precipitation()
		{
			this.millimetres = 0;
		}

		internal Precipitation(double millimetres)
		{
			this.millimetres = millimetres;
		}

		public override string ToString()
		{
			return string.Format("Precipitation: {0}", Custom.GetString(millimetres, "f4", 6));
		}

		/// <summary>
		/// Only millimetres are added, and the result is built with the millimetre constructor.
		/// </summary>
		public static Precipitation operator +(Precipitation a, Precipitation b)
		{
			return new Precipitation(a.Millimetres + b.Millimetres);
		}
	}
}
