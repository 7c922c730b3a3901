/*
 * Values and status text that a D6448 window takes for display; the same set as D6446 plus T2.
 */
using System;

namespace CYVENIA.Meteo.D6448
{
	interface D6448Interface
	{
		void SetData(double? rainfall, double? intensity, double? grams, DateTime? start, TimeSpan? duration, DateTime? end, DateTime? preEnd, double? t1, double? t2, string state);
		string Status { set; }
	}
}
