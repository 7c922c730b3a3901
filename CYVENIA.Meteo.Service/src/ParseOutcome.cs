/*
 * Abstract base with a protected constructor, so only derived classes can be created.
 */
namespace CYVENIA.Meteo.Service
{
	public abstract class ParseOutcome
	{
		protected ParseOutcome()
		{
		}
	}
}
