/*
 * View contract through which readings and a status text reach the luminance window.
 */
using System;

namespace CYVENIA.Meteo.D6253
{
    interface D6253Interface
    {
        void SetData(double? luminance, double? average, DateTime? time, double? temperature, string status);
        string Status { set; }
    }
}
