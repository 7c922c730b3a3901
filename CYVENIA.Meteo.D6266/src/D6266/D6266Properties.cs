/*
 * Builds the properties text once, at construction, with the invariant culture, so the temperature
 * uses a '.' separator. The values are a snapshot and do not update while the window is open.
 */
using System.Globalization;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6266
{
	/// <summary>Свойства измерителя: связь, режим, температура и состояние последнего пакета.</summary>
	public class D6266Properties : PropertiesForm
	{
		public D6266Properties(ILink link, SL03 instrument)
			: base(string.Format(CultureInfo.InvariantCulture, "Связь: {0}\nРежим: {1}\nТемпература, °С: {2}\nСостояние: {3}",
				link.Name, instrument.Mode, instrument.Temperature, D6266Presenter.Translation(instrument.DeviceState)))
		{
		}
	}
}
