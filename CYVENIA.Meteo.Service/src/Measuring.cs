/*
 * Abstract base for the reading types, such as Precipitation, that instruments store and queue.
 */
namespace CYVENIA.Meteo.Service
{
	public abstract class Measuring : DataElement
	{
		protected Measuring()
		{
		}
	}
}
