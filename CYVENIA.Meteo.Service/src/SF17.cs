/*
 * Anemometer subtype with no behaviour of its own; both constructors defer to Anemometer.
 */
namespace CYVENIA.Meteo.Service
{
    public class SF17 : Anemometer
    {
        public SF17()
        {
        }

        public SF17(Anemometer anemometer)
            : base(anemometer)
        {
        }
    }
}
