/*
 * View contract for the transmissometer: visibility, rounded, near and long base values, status
 * text.
 */
namespace CYVENIA.Meteo.D6435
{
    interface D6435Interface
    {
        void SetData(int? mvr, int? rounded, int? nearBase, int? longBase, string status);
        string Status { set; }
    }
}
