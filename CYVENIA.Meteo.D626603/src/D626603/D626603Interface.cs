/*
 * View contract for the visibility and weather meter: visibility, rounded value, phenomenon code,
 * state text.
 */
namespace CYVENIA.Meteo.D626603
{
    interface D626603Interface
    {
        void SetData(int? mvr, int? rounded, ushort? phenomen, string state);
        string Status { set; }
    }
}
