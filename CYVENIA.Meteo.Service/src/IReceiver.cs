/*
 * Contract for objects that take in a raw byte packet.
 */
namespace CYVENIA.Meteo.Service {
	public interface IReceiver {
		void Readin(byte[] packet);
	}
}
