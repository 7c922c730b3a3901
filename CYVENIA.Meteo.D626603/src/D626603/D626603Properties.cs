/*
 * Composes the text once, at construction, from the link name and the instrument's mode,
 * temperature and status, using the invariant culture. It is a snapshot, not a live view.
 */
using System.Globalization;
using CYVENIA.Communication;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D626603
{
    /// <summary>Свойства измерителя: связь, режим, температура и состояние последнего пакета.</summary>
    public class D626603Properties : PropertiesForm
    {
        public D626603Properties(ILink link, SFL03 instrument)
            : base(string.Format(CultureInfo.InvariantCulture, "Связь: {0}\nРежим: {1}\nТемпература, °С: {2}\nСостояние: {3}",
                link.Name, instrument.Mode, instrument.Temperature, instrument.GetStatusRu()))
        {
        }
    }
}
