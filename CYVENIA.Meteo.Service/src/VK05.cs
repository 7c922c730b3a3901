/*
 * Tracks a sunshine recorder. Each reading, whether from a packet or set directly, is taken in
 * true solar time. A change to sunshine opens a shining interval, and a change back closes it,
 * adding its time to a total that restarts with each true solar day. Duration and DayDuration also
 * count an interval still open, up to the last reading. GetInstrumentData reports the current
 * sunshine flag, the day total in minutes and the device state.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Гелиограф: есть ли солнце, интервалы солнечного сияния в истинном солнечном времени.</summary>
    public class VK05 : Instrument<Sunshining>
    {
        [Flags]
        public enum State
        {
            Correct = 0,
            /// <summary>Корпус вне 5..50 °С.</summary>
            TempBoundless = 1,
            /// <summary>Нет измерений.</summary>
            NM = 0x10
        }

        private State device_state = State.Correct;
        /// <summary>
        /// Set only by the packet overload of Readin, not when Shining is assigned.
        /// </summary>
        private DateTime? last_packet;
        private DateTime? start_shining;
        private DateTime? end_shining;
        private DateTime? last_reading;
        /// <summary>
        /// Date of the true solar day being totalled; day_closed holds the time of the intervals
        /// closed within it.
        /// </summary>
        private DateTime? day;
        private TimeSpan day_closed;

        public State DeviceState { get { return device_state; } }

        /// <summary>Истинное солнечное время последнего пакета.</summary>
        public DateTime? LastPacket { get { return last_packet; } }

        public Sunshining Shining
        {
            get { return measuring; }
            set { Readin(value); }
        }

        public DateTime? StartShining { get { return start_shining; } }
        public DateTime? EndShining { get { return end_shining; } }

        /// <summary>Длительность текущего интервала до последнего измерения или последнего закрытого.</summary>
        public TimeSpan? Duration
        {
            get
            {
                if (start_shining == null)
                    return null;
                // An open interval runs to the last reading. start_shining is only set in Readin
                // together with last_reading, so last_reading has a value here.
                return (end_shining ?? last_reading.Value) - start_shining.Value;
            }
        }

        /// <summary>Солнечное сияние текущих истинных солнечных суток.</summary>
        public TimeSpan? DayDuration
        {
            get
            {
                if (day == null)
                    return null;
                if (start_shining != null && end_shining == null)
                    return day_closed + (last_reading.Value - (start_shining.Value > day.Value ? start_shining.Value : day.Value));
                return day_closed;
            }
        }

        public void Readin(byte[] packet)
        {
            if (packet == null) throw new ArgumentNullException();
            if (packet.Length < 3) throw new ArgumentOutOfRangeException();
            if (packet[0] != 'c') throw new ArgumentOtherDeviceException();

            // Only the temperature bit comes from the packet, so the next packet clears NM.
            device_state = (State)((packet[1] - '0') & (int)State.TempBoundless);
            // A '1' in the third byte means sunshine; any other byte means none.
            Sunshining reading = new Sunshining(packet[2] == '1');
            last_packet = reading.TrueTime;
            Readin(reading);
        }

        public override void Readin(Sunshining reading)
        {
            if (reading == null) throw new ArgumentNullException("Measuring");
            DateTime time = reading.TrueTime;
            // A new true solar date resets the day total. An open interval carries on and is
            // clipped to midnight when it is counted.
            if (day != time.Date)
            {
                day = time.Date;
                day_closed = TimeSpan.Zero;
            }
            // Before the first reading, measuring is null and is treated as no sunshine.
            bool shone = measuring != null && measuring.Shines;
            if (reading.Shines && !shone)
            {
                start_shining = time;
                end_shining = null;
            }
            else if (!reading.Shines && shone && start_shining != null)
            {
                // Closing adds the interval from its start, or from midnight if it began on an
                // earlier day, to the day total.
                end_shining = time;
                day_closed += time - (start_shining.Value > day.Value ? start_shining.Value : day.Value);
            }
            last_reading = time;
            // shone was read from measuring before this call, so the change is found against the
            // previous reading.
            base.Readin(reading);
        }

        public void TimeOutState()
        {
            // Replaces the whole state, so TempBoundless is dropped as well.
            device_state = State.NM;
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            info.AddValue("Sunshine", Shining.Shines ? 1 : 0);
            // Rounded to a tenth of a minute: 5 min 18 s is written as 5.3.
            info.AddValue("Day duration", Math.Round(DayDuration.Value.TotalMinutes, 1));
            info.AddValue("State", device_state);
        }
    }
}
