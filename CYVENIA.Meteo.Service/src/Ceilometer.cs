/*
 * Cloud-base instrument that reports the three layer heights and the vertical flag of its latest
 * Cloudbase reading; Cloudbase pads its layers to three, so indexes 0 to 2 stay in range.
 */
namespace CYVENIA.Meteo.Service
{
    public class Ceilometer : Instrument<Cloudbase>
    {
        public Ceilometer()
        {
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Layer 1", Measuring[0]);
            info.AddValue("Layer 2", Measuring[1]);
            info.AddValue("Layer 3", Measuring[2]);
            info.AddValue("Vertical", Measuring.Vertical);
        }
    }
}
