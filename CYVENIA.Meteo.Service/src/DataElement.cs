using System;

namespace CYVENIA.Meteo.Service
{
	/// <summary>
	/// Base of every reading: the time it was made, and the station settings that the true solar
	/// time is computed from.
	/// </summary>
	public abstract class DataElement
	{
		private DateTime time = DateTime.Now;

		public DateTime Time
		{
			get { return time; }
			internal set { time = value; }
		}

		public static decimal Longitude = 27.57m;
		public static decimal Latitude = 53.90m;
		public static bool CheckUTC = true;
		public static string Actindex;
		public static string Country;

		private static DateTime correctionDate;
		private static double correction;

		/// <summary>
		/// True solar time: the clock time (in UTC when CheckUTC) plus 4 minutes a degree of
		/// longitude plus the equation of time of that date.
		/// </summary>
		public static DateTime TrueTimeCalculation(bool recalculate, DateTime time)
		{
			if (recalculate || time.Date != correctionDate)
			{
				double b = 2 * Math.PI * (time.DayOfYear - 81) / 364;
				double equation = 9.87 * Math.Sin(2 * b) - 7.53 * Math.Cos(b) - 1.5 * Math.Sin(b);
				correction = (double)Longitude * 4 + equation;
				correctionDate = time.Date;
			}
			return (CheckUTC ? time.ToUniversalTime() : time).AddMinutes(correction);
		}
	}
}
