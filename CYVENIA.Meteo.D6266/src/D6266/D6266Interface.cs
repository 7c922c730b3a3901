/*
 * View contract for the visibility meter window: visibility, rounded value, state text.
 */
namespace CYVENIA.Meteo.D6266
{
	interface D6266Interface
	{
		void SetData(int? mvr, int? rounded, string state);
		string Status { set; }
	}
}
