/*
 * Contract for objects that take an InstrimentInfo in GetInstrumentData.
 */
namespace CYVENIA.Meteo.Service {
	public interface IInstrument {
		void GetInstrumentData(InstrimentInfo info);
	}
}
