/*
 * View contract for the transmissometer: readings and message, the three mode indicators, status
 * text.
 */
namespace CYVENIA.Meteo.D6307
{
    public interface D6307Interface
    {
        void SetData(int? mvr, int? rounded, int? instant, int? brightness, string message);
        void SetIndicate(bool mdv, bool nephelometer, bool brightness);
        string Status { set; }
    }
}
