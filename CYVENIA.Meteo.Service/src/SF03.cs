/*
 * Anemometer driver for ASCII packets of at least 9 bytes that start with '2'. Byte 1 carries a
 * status character that is kept as a State. The speed and angle read from the following bytes
 * become a Wind, which goes to the base Readin and updates all the anemometer statistics.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public class SF03 : Anemometer
    {
        /// <summary>
        /// Null until the first accepted packet, so DeviceState and the State output stay empty
        /// before then.
        /// </summary>
        private State? state = null;

        public SF03()
        {
        }

        public SF03(Anemometer anemometer)
            : base(anemometer)
        {
        }

        public State? DeviceState { get { return state; } }

        public void Readin(byte[] packet)
        {
            if(packet == null) throw new ArgumentNullException();
            if(packet.Length < 9) throw new ArgumentOutOfRangeException();

            byte[] array = new byte[packet.Length];
            Array.Copy(packet, array, array.Length);

            if(array[0] == '2')
            {
                state = GetState(array[1]);
                double speed = Custom.GetDouble(array, 2, 3, 1);
                double angle = Custom.GetDouble(array, 5, 4, 1);
                // Wind takes the angle first, then the speed.
                base.Readin(new Wind(angle, speed));
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

        /// <summary>
        /// Each enum value equals a digit's character code, so OR-ing them rebuilds the digit:
        /// Incorrect | KilometersPerHour is 49 | 50 = 51, which is '3'. Every case, and the default
        /// cast, therefore yields the raw byte as a State.
        /// </summary>
        private static State GetState(int s)
        {
            switch(s)
            {
                case '0': return State.Correct;
                case '1': return State.Incorrect;
                case '2': return State.KilometersPerHour;
                case '3': return State.Incorrect | State.KilometersPerHour;
                case '4': return State.MilesPerHour;
                case '5': return State.Incorrect | State.MilesPerHour;
                case '6': return State.KilometersPerHour | State.MilesPerHour;
                case '7': return State.Incorrect | State.KilometersPerHour | State.MilesPerHour;
                case '8': return State.Knot;
                default: return (State)s;
            }
        }

        /// <summary>
        /// Only the five single values have text; combined states such as '3' return an empty
        /// string.
        /// </summary>
        public string GetStateInStringFormat()
        {
            if(state != null)
            {
                switch(state)
                {
                    case State.Correct: return "Нормальная работа";
                    case State.Incorrect: return "Ошибки в измерении";
                    case State.KilometersPerHour: return "Еденицы измерения: км/ч";
                    case State.MilesPerHour: return "Еденицы измерения: mph";
                    case State.Knot: return "Еденицы измерения: kts";
                }
            }
            return "";
        }

        [Flags]
        public enum State
        {
            Correct = '0',
            Incorrect = '1',
            KilometersPerHour = '2',
            MilesPerHour = '4',
            Knot = '8',
        }

        /// <summary>
        /// The State entry is added only after a packet has set the state.
        /// </summary>
        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            if(state != null)
            {
                info.AddValue("State", GetStateInStringFormat());
            }
        }
    }
}
