/*
 * Contract for a criterion that maps a value and flag to an optional number.
 */
namespace CYVENIA.Meteo.Service {
	public interface IStormsCriteria {
		double? Apply(double value, bool up);
	}
}
