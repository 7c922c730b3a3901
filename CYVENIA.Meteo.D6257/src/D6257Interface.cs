/*
 * View contract for the sunshine recorder window: sunshine flag, start, duration, end, daily
 * total, status text.
 */
using System;
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6257
{
    interface D6257Interface
    {
        void SetData(Sunshining shining, DateTime? start, TimeSpan? duration, DateTime? end, TimeSpan? dayDuration, string status);
        string Status { set; }
    }
}
