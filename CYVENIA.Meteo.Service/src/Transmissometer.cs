/*
 * Handles visibility readings and adds two derived views: a smoothed value updated on each
 * reading, and an average over the inherited measurings collection.
 */
namespace CYVENIA.Meteo.Service
{
	public class Transmissometer : Instrument<Visibility>
	{
        private Visibility smoothed;

        public Visibility Smoothed { get { return smoothed; } }
        public Visibility Averaged
        {
            get
            {
                // With no measurings or a zero period, the latest Measuring is returned. Otherwise
                // the result is the plain mean of MVR; for example, 800, 1000 and 1200 give 1000.
                if (measurings.Count == 0 || period == 0)
                    return Measuring;

                var value = 0.0;
                foreach (var m in measurings)
                    value += m.MVR;

                return new Visibility(value / measurings.Count);
            }
        }

        public Transmissometer() { }
        public Transmissometer(Transmissometer transmissometer)
            : base(transmissometer)
        {
            // Copies the smoothed MVR into a new Visibility instead of sharing the instance.
            smoothed = transmissometer.smoothed != null ? new Visibility(transmissometer.smoothed.MVR) : null;
        }

        public override void Readin(Visibility measuring)
        {
            // A reading less than five minutes after the smoothed one, including an earlier
            // reading, is averaged with it; for example, 1000 and 2000 give 1500. Otherwise
            // smoothing restarts from the new reading.
            if (smoothed != null && (measuring.Time - smoothed.Time).TotalMinutes < 5)
            {
                smoothed = new Visibility((smoothed.MVR + measuring.MVR) / 2);
            }
            else
            {
                smoothed = measuring;
            }

            base.Readin(measuring);
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Visibility", Measuring.MVR);
            info.AddValue("Rounded visibility", Measuring.RoundingIAW824);
        }
	}
}
