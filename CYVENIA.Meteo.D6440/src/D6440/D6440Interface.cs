/*
 * View contract for the wind meter: six wind readings, state text and period text.
 */
using CYVENIA.Meteo.Service;

namespace CYVENIA.Meteo.D6440
{
    interface D6440Interface
    {
        void SetData(Wind current, Wind average, Wind maximum, Wind gust, Wind ccw, Wind acw, string state, string minor);
        string Status { set; }
    }
}
