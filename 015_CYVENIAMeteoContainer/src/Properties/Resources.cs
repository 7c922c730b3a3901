using System.Drawing;

namespace CYVENIA.Meteo.Container.Properties
{
    /// <summary>
    /// Ресурсы контейнера. Remove - пустая картинка-заглушка кнопки «скрыть панель».
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Remove
        {
            get { return new Bitmap(12, 12); }
        }
    }
}
