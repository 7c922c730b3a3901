/*
 * Decodes two packet types from a single-value transmissometer. A 0x64 packet carries status, one
 * visibility and temperature. A 0x31 packet carries status, a mode byte and two visibilities, one
 * of which is selected. In both cases the visibility goes on to the inherited Readin, which
 * smooths and stores it.
 */
using System;
using System.Text;

namespace CYVENIA.Meteo.Service
{
    public sealed class SL03 : Transmissometer
    {
        [Flags]
        public enum State
        {
            Correct = 0x00000,
            ChangeDiode = 0x00002,
            WarningDirtyMirror = 0x00004,
            ClearMirror = 0x00008
        }
        
        private State? state;
        private double? temperature = null;

        public SL03() { }
        public SL03(Transmissometer transmissometer) : base(transmissometer) { }

        public State? DeviceState { get { return state; } }
        public double? Temperature { get { return temperature; } }
        public string Mode { get; private set; }
        public int ModeInt32 { get; private set; }

        /// <summary>
        /// An empty packet fails on the first byte access with IndexOutOfRangeException. Any lead
        /// byte other than 0x64 or 0x31 throws ArgumentOtherDeviceException.
        /// </summary>
        public void Readin(Byte[] packet)
        {
            if (packet == null) throw new ArgumentNullException();
            var newpacket = new Byte[packet.Length];
            Array.Copy(packet, newpacket, newpacket.Length);
            switch (newpacket[0])
            {
                case 0x64:
                    // Mode is not updated here, so it keeps its value from the last 0x31 packet.
                    if (packet.Length < 11) throw new ArgumentOutOfRangeException();
                    state = GetStatus(newpacket[1]);
                    var visibility = GetInteger(packet, 3, 5);
                    temperature = Custom.GetDouble(packet, 8, 3, 1);
                    Readin(new Visibility(visibility));
                    break;
                case 0x31:
                    if (packet.Length < 13) throw new ArgumentOutOfRangeException();
                    state = GetStatus(newpacket[1]);
                    var vis1 = GetInteger(packet, 3, 5);
                    var vis2 = GetInteger(packet, 8, 5);
                    Mode = GetMode(newpacket[2]);
                    ModeInt32 = newpacket[2];
                    // If bit 0 of the mode byte is set, the visibility at offset 3 is used; if it
                    // is clear, the one at offset 8. Temperature keeps its value from the last
                    // 0x64 packet.
                    int v =  (newpacket[2] & 1) > 0 ? vis1 : vis2;
                    Readin(new Visibility(v));
                    break;
                default: throw new ArgumentOtherDeviceException();
            }
        }

        /// <summary>
        /// Each named code is 0x30 plus the flag value, e.g. 0x3a − 0x30 = 10 = ChangeDiode |
        /// ClearMirror. Unknown codes are cast unchanged.
        /// </summary>
        static State GetStatus(int s)
        {
            switch (s)
            {
                case 0x30: return State.Correct;
                case 0x32: return State.ChangeDiode;
                case 0x34: return State.WarningDirtyMirror;
                case 0x36: return State.ChangeDiode | State.WarningDirtyMirror;
                case 0x38: return State.ClearMirror;
                case 0x3a: return State.ChangeDiode | State.ClearMirror;
                case 0x3c: return State.WarningDirtyMirror | State.ClearMirror;
                case 0x3e: return State.ChangeDiode | State.WarningDirtyMirror | State.ClearMirror;
                default: return (State)s;
            }
        }

        /// <summary>
        /// Unknown mode bytes return a fixed error text instead of throwing. 0x37 returns a
        /// two-line text that covers both compensations.
        /// </summary>
        static string GetMode(byte mode)
        {
            switch (mode)
            {
                case 0x31: return "";
                case 0x33: return "Вкл. Компенсация старения светодиода";
                case 0x35: return "Вкл. Компенсация загрезнения стекла";
                case 0x37: return "Вкл. Компенсация старения светодиода\nВкл. Компенсация загрязнения стекла";
                default: return "Ошибка";
            }
        }

        /// <summary>
        /// The placeholder check compares against five-character strings, so it can only match when
        /// count is 5, as it is in every call here.
        /// </summary>
        static int GetInteger(Byte[] packet, int index, int count)
        {
            var s = Encoding.Default.GetString(packet, index, count);
            if (s == "_____" || s == "-----")
                return 0;
            return Convert.ToInt32(s);
        }

        /// <summary>
        /// Only State is added here; temperature and mode are not reported.
        /// </summary>
        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            if (state.HasValue)
                info.AddValue("State", state);
        }
    }

}
