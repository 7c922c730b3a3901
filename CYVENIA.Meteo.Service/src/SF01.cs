/*
 * Decodes status packets from a two-base transmissometer, keeping the device state, both base
 * ranges and, from longer packets, temperature and calibration coefficients. The selected range is
 * then passed to the inherited visibility handling. GetRecalibrationPacket combines the base pair
 * in BaseValue with the coefficients and ranges from the last packet to build a correction packet.
 * For that to work, a packet of 27 bytes or more must have been read in first.
 */
using System;
using System.Text;

namespace CYVENIA.Meteo.Service
{
    public class SF01 : Transmissometer
    {
        /// <summary>
        /// The high byte holds the long base and the low byte the near base. For example, N25L100 =
        /// 25625 splits into 25625 &gt;&gt; 8 = 100 and 25625 &amp; 0xFF = 25. A zero low byte
        /// means there is no near base, and GetXf then yields a coefficient of 1.
        /// </summary>
        public enum Base : int
        {
            L25    = 25 << 8, // 0x1900 = 6400
            L50    = 50 << 8, // 0x3200 = 12800
            L100   = 100 << 8,   // 0x6400 = 25600
            L200   = 200 << 8,   // 0xC800 = 51200
            N25L100 = (100 << 8) + 25,  // 0x6419 = 25625
            N25L200 = (200 << 8) + 25,  // 0xC819 = 51225
            N50L100 = (100 << 8) + 50,  // 0x642A = 25650
            N50L200 = (200 << 8) + 50,  // 0xC832 = 51250
            N100L200 = (200 << 8) + 100, // 0xC864 = 51300
        }
        
        private SF01.Base base_value = Base.L100;

        private State? state;
        private int? long_base_range = null;
        private int? near_base_range = null;
        private double? temperature = null;
        private double? long_base_coefficient = null;
        private double? near_base_coefficient = null;

        /// <summary>
        /// Only this constructor sets the inherited period to 2; the copying constructor leaves it
        /// to the base constructor.
        /// </summary>
        public SF01(Base BaseValue) { base_value = BaseValue; period = 2; }
        public SF01(Transmissometer transmissometer, Base BaseValue)
            : base(transmissometer)
        {
            base_value = BaseValue;
        }

        [Flags]
        public enum State
        {
            Correct = 0x00000,
            Unsealed = 0x00001,
            NecessaryAdjustment = 0x00002,
            FaultyLamp = 0x00004,
            FaultyPowerSupplyLamp = 0x00008,
        }

        public State? DeviceState { get { return state; } }
        public int? NearBase { get { return near_base_range; } }
        public int? LongBase { get { return long_base_range; } }
        public double? NBCoefficient { get { return near_base_coefficient; } }
        public double? LBCoefficient { get { return long_base_coefficient; } }

        public double? Temperature { get { return temperature; } }

        public Base BaseValue { get { return base_value; } set { base_value = value; } }

        /// <summary>
        /// Status packet: byte 0 is 0x31, byte 1 the status code, byte 2 bit 0 selects the base,
        /// long range in bytes 3..7 and near range in 8..12 as five ASCII digits. Packets of 27
        /// bytes or more add temperature and both coefficients.
        /// </summary>
        public void Readin(Byte[] packet)
        {
            if (packet == null) throw new ArgumentNullException();
            if (packet.Length < 13) throw new ArgumentOutOfRangeException();

            var newpacket = new Byte[packet.Length];
            Array.Copy(packet, newpacket, newpacket.Length);

            if (newpacket[0] == 0x31)
            {
                state = GetStatus(newpacket[1]);
                long_base_range = GetRange(packet, 3);
                near_base_range = GetRange(packet, 8);
                // If bit 0 of byte 2 is set, the long base range becomes the visibility; if it is
                // clear, the near base range does.
                var range = (newpacket[2] & 1) > 0 ? long_base_range.Value : near_base_range.Value;

                // These are cleared on every packet, so values from an earlier long packet do not
                // survive a short one. Only packets of 27 bytes or more set them again.
                long_base_coefficient = null;
                near_base_coefficient = null;
                temperature = null;
                if (packet.Length > 26)
                {
                    temperature = Custom.GetDouble(packet, 13, 4, 1);
                    long_base_coefficient = Custom.GetDouble(packet, 17, 5, 4);
                    near_base_coefficient = Custom.GetDouble(packet, 22, 5, 4);
                }

                Readin(new Visibility(range));
            }
            else
            {
                throw new ArgumentOtherDeviceException();
            }
        }

        /// <summary>
        /// Known status codes map to flag combinations. Any other code is cast unchanged, so its
        /// raw bits appear as flags.
        /// </summary>
        static State GetStatus(int s)
        {
            switch (s)
            {
                case 0x30: return State.Correct;
                case 0x31: return State.Unsealed;
                case 0x32: return State.NecessaryAdjustment;
                case 0x33: return State.Unsealed | State.NecessaryAdjustment;
                case 0x34: return State.FaultyLamp;
                case 0x35: return State.Unsealed | State.FaultyLamp;
                case 0x37: return State.FaultyPowerSupplyLamp;
                default: return (State)s;
            }
        }

        /// <summary>
        /// Reads five bytes as text. An all-underscore or all-dash field means no reading and gives
        /// 0, which GetInstrumentData shows as n/a. Any other non-numeric text makes
        /// Convert.ToInt32 throw.
        /// </summary>
        static int GetRange(Byte[] packet, int index)
        {
            var s = Encoding.Default.GetString(packet, index, 5);
            if (s == "_____" || s == "-----")
                return 0;
            else
                return Convert.ToInt32(s);
        }

        /// <summary>
        /// Ranges of 0 are reported as n/a, and values that were never read are left out.
        /// </summary>
        public override void GetInstrumentData(InstrimentInfo info)
        {
            base.GetInstrumentData(info);
            if (near_base_range.HasValue)
            {
                if (near_base_range > 0)
                    info.AddValue("Near Base", near_base_range.Value);
                else
                    info.AddValue("Near Base", "n/a");
            }
            if (long_base_range.HasValue)
            {
                if (long_base_range > 0)
                    info.AddValue("Long Base", long_base_range.Value);
                else
                    info.AddValue("Long Base", "n/a");
            }
            if (state.HasValue)
                info.AddValue("State", state);

            if (near_base_coefficient.HasValue)
                info.AddValue("Near Base Coefficient", near_base_coefficient.Value);
            if (long_base_coefficient.HasValue)
                info.AddValue("Long Base Coefficient", long_base_coefficient.Value);
        }

        /// <summary>
        /// A correction of zero or less returns the reset packet: header 0x31 followed by "10000"
        /// twice in ASCII. That is the same text ConvertXf produces for a coefficient of 1.0000.
        /// </summary>
        public Byte[] GetRecalibrationPacket(int correction)
        {
            if (correction <= 0)
            {
                Byte[] p = Custom.Concat(new Byte[] { 0x31 },
                                          new Byte[] { 0x31, 0x30, 0x30, 0x30, 0x30 },
                                          new Byte[] { 0x31, 0x30, 0x30, 0x30, 0x30 });
                return p;
            }
            // All four values are set only by a packet of 27 bytes or more, so without such a
            // packet this throws.
            if (!long_base_coefficient.HasValue || !near_base_coefficient.HasValue ||
                !long_base_range.HasValue || !near_base_range.HasValue)
                throw new ArgumentNullException("Агрегат не в режиме настройки", new Exception());

            // The long base comes first in the packet, then the near base, each computed from its
            // own coefficient and measured range.
            var Xfb = GetXf((int)base_value >> 8, long_base_coefficient.Value, long_base_range.Value, correction);
            var Xfa = GetXf((int)base_value & 0xFF, near_base_coefficient.Value, near_base_range.Value, correction);
            Byte[] p2 = Custom.Concat(new Byte[] { 0x31 },
                                      ConvertXf(Xfb),
                                      ConvertXf(Xfa));
            return p2;
        }

        /// <summary>
        /// Scales the coefficient by 0.05^(b/c − b/v), where b is the base length, v the measured
        /// visibility and c the corrected one. For b = 100, v = 1000 and c = 1250, this gives
        /// 0.05^(−0.02) ≈ 1.062, so a coefficient of 1.0 becomes about 1.062. Results outside the
        /// open interval 0.8–1.2 throw, and a zero base returns 1.
        /// </summary>
        static double GetXf(int basevalue, double coefficient, int visibility, int correction)
        {
            if (basevalue > 0)
            {
                var Xf = Math.Pow(10, (basevalue * Math.Log10(0.05)) / Convert.ToDouble(visibility));
                var Xf1 = Math.Pow(10, (basevalue * Math.Log10(0.05)) / Convert.ToDouble(correction));
                var XfC = (Xf1 / Xf) * coefficient;
                if (XfC > 0.8 && XfC < 1.2)
                {
                    return XfC;
                }
                throw new ArgumentOutOfRangeException("Отклонение КПД превышает 20%", new Exception());
            }
            return 1;
        }

        /// <summary>
        /// Formats with four decimals in the current culture and drops the separator, so 1.0617
        /// becomes "10617". The 0.8–1.2 limit keeps the result at five digits.
        /// </summary>
        static byte[] ConvertXf(double Xf)
        {
            return Encoding.Default.GetBytes(Xf.ToString("F4").Replace(",", "").Replace(".", ""));
        }
    }

}
