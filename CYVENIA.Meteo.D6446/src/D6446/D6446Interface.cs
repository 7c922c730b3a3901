/*
 * Values and status text that a D6446 window takes for display, implemented by D6446Form.
 */
using System;

namespace CYVENIA.Meteo.D6446 {
	interface D6446Interface {
		void SetData(double? rainfall,double? intensity,double? grams,DateTime? start,TimeSpan? duration,DateTime? end,DateTime? preEnd,double? t1,string state);
		string Status { set; }
	}
}
