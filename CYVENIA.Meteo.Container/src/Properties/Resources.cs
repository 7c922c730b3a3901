using System.Drawing;

namespace CYVENIA.Meteo.Container.Properties
{
    /// <summary>
    /// Ресурсы контейнера. Remove - картинка-заглушка (светло-серый квадрат) кнопки «скрыть панель».
    /// </summary>
    internal static class Resources
    {
        internal static Bitmap Remove
        {
            get
            {
                Bitmap bitmap = new Bitmap(12, 12);
                using (Graphics graphics = Graphics.FromImage(bitmap))
                    graphics.Clear(Color.LightGray);
                return bitmap;
            }
        }
    }
}
