/*
 * Ceilometer driver that parses ASCII packets of at least 16 bytes and builds command packets in
 * the same 16-byte layout. A data packet starts with '9', then has one character each for mode,
 * measuring state and device state. Three four-character layer heights follow at offsets 4, 8 and
 * 12. Readin decodes these fields and stores the three states. It then passes a Cloudbase to the
 * base Readin, marked vertical when the measuring state is Vertical.
 */
using System;

namespace CYVENIA.Meteo.Service
{
    public sealed class SD01 : Ceilometer, IReceiver
    {
        private Modes mode;
        private MeasuringStates msst;
        private DeviceStates dvst;

        public enum Modes
        {
            Periodical = 0,
            Single = 1,
            Waiting = 2,
            Synchronization = 4,
        }

        public enum MeasuringStates : int
        {
            Cloudless = 0,
            Single = 1,
            Double = 2,
            Treble = 3,
            Vertical = 4,
        }

        [Flags]
        public enum DeviceStates : int
        {
            Correct = 0,
        } 

        public Modes Mode { get { return mode; } }
        public DeviceStates DeviceState { get { return dvst; } }
        public MeasuringStates MeasuringState { get { return msst; } }

        public void Readin(byte[] packet)
        {
            if(packet == null) throw new ArgumentNullException();
            if(packet.Length < 16) throw new ArgumentOutOfRangeException();

            byte[] array = new byte[packet.Length];
            Array.Copy(packet, array, array.Length);

            // Any other first byte marks a packet from another device and throws
            // ArgumentOtherDeviceException; the stored states change only for '9' packets.
            if(array[0] == '9')
            {
                mode = GetMode(array[1]);
                msst = GetMeasuringState(array[2]);
                dvst = GetDeviceState(array[3]);
                int? bound1 = GetLayer(array, 4);
                int? bound2 = GetLayer(array, 8);
                int? bound3 = GetLayer(array, 12);
                base.Readin(new Cloudbase(msst == MeasuringStates.Vertical, bound1, bound2, bound3));
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

        /// <summary>
        /// Decodes four bytes with the system default encoding. The markers ----, ////, 0000 and
        /// null mean no layer, so 0450 gives 450 while 0000 gives null. Any other non-numeric text
        /// makes Convert.ToInt32 throw FormatException.
        /// </summary>
        private static int? GetLayer(byte[] packet, int index)
        {
            string str = System.Text.Encoding.Default.GetString(packet, index, 4);
            if(str == "----" || str == "////" || str == "0000" || str == "null")
            {
                return null;
            }
            else
            {
                return Convert.ToInt32(str);
            }
        }

        /// <summary>
        /// The byte arrives as its character code, so the cases compare against '0' (48) and the
        /// other digits. '3' or any other character throws ArgumentException, and GetMeasuringState
        /// likewise throws for anything outside '0' to '4'.
        /// </summary>
        private static Modes GetMode(int m)
        {
            switch(m)
            {
                case '0': return Modes.Periodical;
                case '1': return Modes.Single;
                case '2': return Modes.Waiting;
                case '4': return Modes.Synchronization;
                default: throw new ArgumentException("Can not recognize Behavior Mode");
            }
        }

        private static MeasuringStates GetMeasuringState(int s)
        {
            switch(s)
            {
                case '0': return MeasuringStates.Cloudless;
                case '1': return MeasuringStates.Single;
                case '2': return MeasuringStates.Double;
                case '3': return MeasuringStates.Treble;
                case '4': return MeasuringStates.Vertical;
                default: throw new ArgumentException("Can not recognize Measuring State");
            }
        }

        /// <summary>
        /// Any character other than '0' is cast to DeviceStates by its raw code, so '1' becomes 49
        /// rather than 1.
        /// </summary>
        private static DeviceStates GetDeviceState(int s)
        {
            switch(s)
            {
                case '0': return DeviceStates.Correct;
                default: return (DeviceStates)s;
            }
        }

        /// <summary>
        /// The interval must be 15 to 3600 and a multiple of 15. It is written as four ASCII digits
        /// at bytes 4 to 7 (48 is the code of '0'), so 900 becomes 0, 9, 0, 0. Bytes 2 and 3 are
        /// '0', and the rest is padded with '/' to 16 bytes.
        /// </summary>
        public byte[] GetPeriodicalModePacket(int interval)
        {
            if(interval < 15 || interval > 3600) throw new ArgumentOutOfRangeException("interval");
            if(interval % 15 > 0) throw new ArgumentException("Interval must be multiple of 15", "interval");

            byte[] packet = new byte[]
            {
                (byte)'9',
                (byte)(48 + (int)Modes.Periodical),
                (byte)'0', (byte)'0',
                (byte)(48 + (interval / 1000)),
                (byte)(48 + (interval / 100) % 10),
                (byte)(48 + (interval / 10) % 10),
                (byte)(48 + (interval % 10)),
                (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/'
            };

            return packet;
        }

        /// <summary>
        /// Same header as the periodical command, but with mode Single and the interval field also
        /// filled with '/'.
        /// </summary>
        public byte[] GetSingleMeasuringPacket()
        {
            byte[] packet = new byte[]
            {
                (byte)'9', (byte)(48 + (int)Modes.Single), (byte)'0', (byte)'0',
                (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', 
                (byte)'/', (byte)'/', (byte)'/', (byte)'/'
            };
            return packet;
        }

        /// <summary>
        /// Waiting-mode command, laid out like the single-measurement one.
        /// </summary>
        public byte[] GetWaitingModePacket()
        {
            byte[] packet = new byte[]
            {
                (byte)'9', (byte)(48 + (int)Modes.Waiting), (byte)'0', (byte)'0',
                (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', (byte)'/', 
                (byte)'/', (byte)'/', (byte)'/', (byte)'/'
            };
            return packet;
        }
    }
}
