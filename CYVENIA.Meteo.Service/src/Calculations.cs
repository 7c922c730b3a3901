using System;

namespace CYVENIA.Meteo.Service
{
    /// <summary>Предоставляет методы для рассёта некоторых метеорологических величин.</summary>
    public static class Calculations
    {
        /// <summary>Рассчитывает температуру точки росы по таблице.</summary>
        /// <param name="temperature">Температура среды.</param>
        /// <param name="humidity">Относительная влажность.</param>
        /// <returns>Температура точки росы.</returns>
        public static double Dewpoint(double temperature, double humidity)
        {
            // Magnus constants; humidity is in percent. Example: 20 °C and 50 % give AL ≈ 0.647
            // and a dew point ≈ 9.3 °C. Zero humidity gives log(0), i.e. negative infinity.
            double A = 17.27;
            double B = 237.7;
            double AL = (A * temperature / (B + temperature)) + Math.Log(humidity / 100);
            return (B * AL) / (A - AL);
        }

        /// <summary>Рассчитывает температуру точки росы.</summary>
        /// <param name="drybulb">Температура сухой лампы.</param>
        /// <param name="wetbulb">Температура мокрой лампы.</param>
        /// <param name="pressure">Атмосферное давление.</param>
        /// <returns>Температура точки росы.</returns>
        public static double Dewpoint(double drybulb, double wetbulb, double pressure)
        {
            // Psychrometric formula with factor 0.00066; pressure is taken in the same unit as
            // 6.112.
            double evapor = 6.112 * Math.Exp(17.62 * wetbulb / (243.12 + wetbulb));
            double Ew = evapor - pressure * (drybulb - wetbulb) * 0.00066 * (1 + 0.00115 * wetbulb);
            return 243.12 * Math.Log(Ew / 6.112) / (17.62 - Math.Log(Ew / 6.112));
        }

        /// <summary>Рассчитывает относительную влажность.</summary>
        /// <param name="drybulb">Температура сухой лампы.</param>
        /// <param name="wetbulb">Температура вокрой лампы.</param>
        /// <param name="pressure">Атмосферное давление.</param>
        /// <returns>Относительная влажность.</returns>
        public static double Humidity(double drybulb, double wetbulb, double pressure)
        {
            // Uses constants 17.67/243.5, not the 17.62/243.12 of Dewpoint. Equal bulb
            // temperatures give 100 %.
            double ev_drybulb = 6.112 * Math.Exp(17.67 * drybulb / (drybulb + 243.5));
            double ev_whetbulb = 6.112 * Math.Exp(17.67 * wetbulb / (wetbulb + 243.5));

            double actvapor = ev_whetbulb - pressure * (drybulb - wetbulb) * 0.00066 * (1 + 0.00115 * wetbulb);

            return 100.0 * actvapor / ev_drybulb;
        }
    }
}
