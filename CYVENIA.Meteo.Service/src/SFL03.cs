/*
 * Transmissometer driver for ASCII packets that start with '1'. Readin checks the header, then
 * reads a status character, a mode character, a five-digit visibility and a two-digit phenomenon
 * code. It stores the status, mode and phenomenon and passes the visibility to the base Readin,
 * which updates the smoothed value and the buffer. The static lookups turn the phenomenon code,
 * the status flags and the mode byte into English or Russian text for display and for
 * GetInstrumentData.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public sealed class SFL03 : PhenomenTransmissometer
    {
        /// <summary>
        /// Russian text for the mode character, set by Readin through GetModeRu.
        /// </summary>
        public string Mode { get; private set; }
        /// <summary>
        /// Raw character code of the mode byte, e.g. 51 for '3', not the digit's value.
        /// </summary>
        public int ModeInt32 { get; private set; }

        [Flags]
        public enum State
        {
            Correct = 0,
            ChangeDiode = 2,
            WarningDirtyMirror = 4,
            ClearMirror = 8
        }

        /// <summary>
        /// Null until the first accepted packet.
        /// </summary>
        private State? state = null;

        private Double? temperature = null;

        public SFL03()
        {
        }

        public SFL03(PhenomenTransmissometer transmissometer)
            : base(transmissometer)
        {
        }

        public State? DeviceState { get { return state; } }

        /// <summary>Температура прибора.</summary>
        public double? Temperature { get { return temperature; } }

        /// <summary>Считывает пакет байтовых данных полученных из прибора.</summary>
        /// <param name="packet">Пакет данных.</param>
        public void Readin(byte[] packet)
        {
            if(packet == null) throw new ArgumentNullException();
            byte[] array = new byte[packet.Length];
            Array.Copy(packet, array, array.Length);

            // Only '1' packets are parsed; the length check follows the header check, so shorter
            // packets from other devices still get ArgumentOtherDeviceException.
            if(array[0] == '1')
            {
                if(packet.Length < 13) throw new ArgumentOutOfRangeException();
                state = GetStatus(array[1]);
                // Visibility comes from the five characters at bytes 3 to 7 and the phenomenon
                // from the two at bytes 8 and 9, which the 13-byte minimum covers.
                int vis = GetInteger(packet, 3, 5);
                phenomen = (ushort)GetInteger(packet, 8, 2);
                Mode = GetModeRu(array[2]);
                ModeInt32 = array[2];
                int value = vis;

                base.Readin(new Visibility(value));
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

        /// <summary>Получает словарь преципитационных явлений.</summary>
        public static string GetPhenomen(ushort? _phenomen)
        {
            string str = "";
            if(_phenomen == null)
            {
                str = "Unknown";
            }
            else
            {
                switch(_phenomen)
                {
                    case 0: str = "00 - Clear"; break;
                    case 4: str = "04 - Haze"; break;
                    case 30: str = "30 - Fog"; break;
                    case 40: str = "40 - Precipitation"; break;
                    case 50: str = "50 - Drizzle"; break;
                    case 60: str = "60 - Rain"; break;
                    case 68: str = "68 - Rain and snow"; break;
                    case 70: str = "70 - Snow"; break;
                    case 89: str = "89 - Hail"; break;
                }
            }
            return str;
        }

        /// <summary>
        /// Russian counterpart of GetPhenomen with the same codes; the rain-and-snow text carries a
        /// line break.
        /// </summary>
        public static string GetPhenomenRu(ushort? _phenomen)
        {
            string str = "";
            if(_phenomen == null)
            {
                str = "Неизвестно";
            }
            else
            {
                switch(_phenomen)
                {
                    case 0: str = "00 - Ясно"; break;
                    case 4: str = "04 - Дымка"; break;
                    case 30: str = "30 - Туман"; break;
                    case 40: str = "40 - Осадки"; break;
                    case 50: str = "50 - Морось"; break;
                    case 60: str = "60 - Дождь"; break;
                    case 68: str = "68 - Дождь и \nснег"; break;
                    case 70: str = "70 - Снег"; break;
                    case 89: str = "89 - Град"; break;
                }               
            }
            return str;
        }

        /// <summary>
        /// The status byte is '0' plus the flag bits: ':' is 58, which is 48 + 10, i.e. ChangeDiode
        /// | ClearMirror. Any other character is cast by its raw code, so '1' becomes 49.
        /// </summary>
        private static State GetStatus(int s)
        {
            switch(s)
            {
                case '0': return State.Correct;
                case '2': return State.ChangeDiode;
                case '4': return State.WarningDirtyMirror;
                case '6': return State.ChangeDiode | State.WarningDirtyMirror;
                case '8': return State.ClearMirror;
                case ':': return State.ChangeDiode | State.ClearMirror;
                case '<': return State.WarningDirtyMirror | State.ClearMirror;
                case '>': return State.ChangeDiode | State.WarningDirtyMirror | State.ClearMirror;
                default: return (State)s;
            }
        }

        /// <summary>Получает строковое представление статуса прибора.</summary>
        /// <returns>Строковое представление статуса прибора.</returns>
        public string GetStatus()
        {
            // Only single flags have text; combined states such as ChangeDiode | ClearMirror, and
            // a null state, return an empty string.
            string status = "";
            if(state != null)
            {
                switch(state)
                {
                    case State.Correct:
                        status = "Correct";
                        break;
                    case State.ChangeDiode:
                        status = "Change diode";
                        break;
                    case State.WarningDirtyMirror:
                        status = "Warning dirty mirror";
                        break;
                    case State.ClearMirror:
                        status = "Clear mirror";
                        break;
                }
            }
            return status;
        }

        /// <summary>
        /// Russian counterpart of GetStatus with the same single-flag cases.
        /// </summary>
        public string GetStatusRu()
        {
            string status = "";
            if(state != null)
            {
                switch(state)
                {
                    case State.Correct:
                        status = "Исправен";
                        break;
                    case State.ChangeDiode:
                        status = "Заменить светодиод";
                        break;
                    case State.WarningDirtyMirror:
                        status = "Предупреждение о загрязнении стекла";
                        break;
                    case State.ClearMirror:
                        status = "Очистить стекло";
                        break;
                }
            }
            return status;
        }

        /// <summary>Получает строковый код режима поддержки прибора.</summary>
        /// <param name="mode">Код режима поддержки прибора.</param>
        /// <returns>Строковый код режима поддержки прибора.</returns>
        private static string GetModeRu(byte mode)
        {
            // Accepts the odd digits '1', '3', '5' and '7' (0x31 to 0x37). '1' gives an empty
            // string and the others name the active compensations. Anything else gives an error
            // text.
            switch(mode)
            {
                case 0x31: return "";
                case 0x33: return "Вкл. Компенсация старения светодиода";
                case 0x35: return "Вкл. Компенсация загрезнения стекла";
                case 0x37: return "Вкл. Компенсация старения светодиода\nВкл. Компенсация загрязнения стекла";
                default: return "Ошибка";
            }
        }

        /// <summary>Преобразует указанные данные в формате byte[] к типу int.</summary>
        /// <param name="packet">Пакет данных.</param>
        /// <param name="index">Индекс с которого начинаются данные.</param>
        /// <param name="count">Количество чисел для считывания.</param>
        /// <returns>Значение int.</returns>
        private static int GetInteger(byte[] packet, int index, int count)
        {
            // The markers _____ and ----- map to 0, but they only match five-character fields. In
            // the two-character phenomenon field, any non-numeric text reaches Convert.ToInt32,
            // which throws FormatException.
            string str = System.Text.Encoding.Default.GetString(packet, index, count);
            if(str == "_____" || str == "-----")
            {
                return 0;
            }
            else
            {
                return Convert.ToInt32(str);
            }
        }

        public override void GetInstrumentData(InstrimentInfo info)
        {
            // Adds the phenomenon text and the status after the base visibility entries; a state
            // that is still null gives an empty status.
            base.GetInstrumentData(info);
            info.AddValue("Phenomen", GetPhenomen(phenomen));
            info.AddValue("State", GetStatus());
        }
    }
}
