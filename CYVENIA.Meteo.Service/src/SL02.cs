/*
 * Brightness meter driver for ASCII packets of at least 9 bytes that start with '4'. Readin keeps
 * the masked status character and passes a Brightness built from a five-character intensity to the
 * base Readin. Any other packet is rejected, with its bytes listed in hex in the message.
 * TimeOutState lets the caller mark a timeout, and the status methods turn the flags into English
 * or Russian text.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Представляет яркостной метр SL02.</summary>
    public class SL02 : Brightnessmeter
    {
        private double temperature;
        /// <summary>
        /// Starts as Correct and is replaced by each accepted packet.
        /// </summary>
        private State device_state = State.Correct;

        public SL02()
        {
        }

        public SL02(Brightnessmeter brightnessmeter) : base(brightnessmeter)
        {
        }

        /// <summary>Получает значение температуры.</summary>
        public double TC
        {
            get
            {
                return temperature;
            }
        }

        /// <summary>Считывает данные из пакета информации.</summary>
        /// <param name="packet">Пакет информации.</param>
        public void Readin(byte[] packet)
        {
            if(packet == null)
            {
                throw new ArgumentNullException();
            }
            if(packet.Length < 9) throw new ArgumentOutOfRangeException();

            byte[] array = new byte[packet.Length];
            Array.Copy(packet, array, array.Length);

            if(array[0] == '4')
            {
                device_state = GetStatus(array[1]);
                // Intensity is the five characters from byte 2, read as an integer and stored as
                // Luminance.
                int intensity = Custom.GetInteger(array, 2, 5);
                Brightness packetBrightness = new Brightness(intensity);
                base.Readin(packetBrightness);
            }
            else
            {
                string str = "";
                // Each byte is appended as a space and two hex digits, so bytes 0x31 and 0x30
                // become 31 30 in the message.
                foreach(byte b in array)
                {
                    str += " " + b.ToString("X2");
                }
                throw new ArgumentOtherDeviceException("The packet is not appropriate. -->" + str);
            }
        }

        /// <summary>Получет состояние устройства.</summary>
        public State DeviceState { get { return device_state; } }

        /// <summary>Переводит устройство в состояние Тайм-аута.</summary>
        public void TimeOutState()
        { device_state |= State.TimeOut; }

        /// <summary>Получает состояние устройства.</summary>
        /// <returns>Состояние устройства.</returns>
        public static State GetStatus(byte s)
        {
            State state = State.Correct;

            // Keeps only bits 1 and 8, SerData and NegValue: '0' (48) gives Correct, '1' (49)
            // gives SerData and '9' (57) gives both. SensorIsOvertemp and TimeOut never come from
            // a packet, and the next accepted packet clears a TimeOut set by TimeOutState.
            state = (State)(s & 9);

            return state;
        }

        /// <summary>Получает информацию о состоянии устройства.</summary>
        /// <returns>Информация о состоянии устройства.</returns>
        public string GetStatusRu(State s)
        {
            string str = "";
            // Only SerData, NegValue and TimeOut count, so SensorIsOvertemp alone still reads as
            // working. The parts are joined with leading spaces that Trim removes.
            if((s & (State.SerData | State.NegValue | State.TimeOut)) == 0)
                str = "Исправен.";
            else
            {
                if((s & State.SerData) != 0) str += " Сервисные данные";
                if((s & State.NegValue) != 0) str += " Необходима корректировка уровня нуля.";
                if((s & State.TimeOut) != 0) str += " Тайм-Аут";
            }
            return str.Trim();
        }

        /// <summary>
        /// English counterpart of GetStatusRu; with several flags the words end up separated by
        /// single spaces.
        /// </summary>
        public string GetStatus(State s)
        {
            string str = "";
            if((s & (State.SerData | State.NegValue | State.TimeOut)) == 0)
                str = "Correct";
            else
            {
                if((s & State.SerData) != 0) str += "Service Data";
                if((s & State.NegValue) != 0) str += " Negative Value";
                if((s & State.TimeOut) != 0) str += " TimeOut";
            }
            return str.Trim();
        }

        [Flags]
        public enum State
        {
            Correct = 0,
            SerData = 1,
            NegValue = 8,
            SensorIsOvertemp = 2,
            TimeOut = 16
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            // The state is masked to the three reported flags before it is turned into text.
            info.AddValue("State", GetStatus(device_state & (State.SerData | State.NegValue | State.TimeOut)));
        }
    }
}
