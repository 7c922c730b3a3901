/*
 * DO22 decodes fixed-length byte packets into readable properties, and DO22Decimals lists the
 * decimal places those decodes use. Handle picks the layout by packet length and overwrites only
 * the fields that layout carries, so values persist between calls and several are shared by both
 * layouts. GetInstrumentData then reports two of the current values.
 */
namespace CYVENIA.Meteo.Service
{
    /// <summary>
    /// All properties start at 0 and change only through Handle or their public setters.
    /// </summary>
    public class DO22 : IInstrument
    {
        /// <summary>
        /// BoardTemperature and the six state bytes are set only by base packets.
        /// </summary>
        public double BoardTemperature { get; private set; }
        public byte FirstState { get; private set; }
        public byte SecondState { get; private set; }
        public byte ThirdState { get; private set; }
        public byte FourthState { get; private set; }
        public byte FifthState { get; private set; }
        public byte SixthState { get; private set; }
        public double PrecipitationIntensity { get; private set; }
        public double Precipitation { get; private set; }
        public double SensorTemperature { get; private set; }

        /// <summary>
        /// Weights, rain amount and the service states are set only by service packets or by
        /// callers.
        /// </summary>
        public double UncompensatedWeight { get; set; }
        public double CompensatedWeight { get; set; }
        public double RainPrecipitation { get; set; }

        public byte FirstServiceState { get; set; }
        public byte SecondServiceState { get; set; }

        public DO22()
        {
        }

        public PacketType Handle(byte[] packet)
        {
            // Packet length selects the type: 30 is base, 48 is service. Any other length changes
            // nothing and returns UNDEFINE.
            if(packet.Length is 30)
            {
                // Bytes 5 to 10 are copied raw; bytes 0 to 4 are not read.
                FirstState = packet[5];
                SecondState = packet[6];
                ThirdState = packet[7];
                FourthState = packet[8];
                FifthState = packet[9];
                SixthState = packet[10];
                // The digit counts passed here match the DO22Decimals values.
                PrecipitationIntensity = Custom.GetDouble(packet, 11, 6, 3);
                // Base fields follow each other with no gap: 11+6=17, 17+5=22, 22+4=26, 26+4=30,
                // which is the packet length.
                Precipitation = Custom.GetDouble(packet, 17, 5, 2);
                SensorTemperature = Custom.GetDouble(packet, 22, 4, 1);
                BoardTemperature = Custom.GetDouble(packet, 26, 4, 1);
                return PacketType.BASE;
            }

            if(packet.Length is 48)
            {
                FirstServiceState = packet[1];
                SecondServiceState = packet[2];
                // Service fields leave one byte between them: 4+7=11, and the next field starts at
                // 12.
                UncompensatedWeight = Custom.GetDouble(packet, 4, 7, 2);
                CompensatedWeight = Custom.GetDouble(packet, 12, 7, 2);
                // Service packets also overwrite Precipitation, intensity and sensor temperature,
                // so these hold whichever packet came last.
                Precipitation= Custom.GetDouble(packet, 20, 7, 2);
                PrecipitationIntensity = Custom.GetDouble(packet, 28, 7, 3);
                RainPrecipitation = Custom.GetDouble(packet, 36, 6, 2);
                SensorTemperature = Custom.GetDouble(packet, 43, 4, 1);
                return PacketType.SERVICE;
            }
            return PacketType.UNDEFINE;
        }

        public void GetInstrumentData(InstrimentInfo info)
        {
            // Logs only intensity and amount.
            info.AddValue("Интенсивность", PrecipitationIntensity);
            info.AddValue("Количество осадков", Precipitation);
        }
    }

    /// <summary>
    /// Decimal places for DO22 fields, matching the Custom.GetDouble calls in Handle.
    /// </summary>
    public static class DO22Decimals
    {
        public static byte BoardTemperatureDecimal => 1;
        public static byte PrecipitationIntensityDecimal => 3;
        public static byte PrecipitationDecimal => 2;

        public static double TemperatureDecimal => 1;

        public static double UncompensatedWeightDecimal => 2;
        public static double CompensatedWeightDecimal => 2;

        /// <summary>
        /// Despite its name, this is a decimal count of 2, not a rain reading.
        /// </summary>
        public static double RainPrecipitation => 2;
    }
}
