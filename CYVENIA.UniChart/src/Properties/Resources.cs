namespace CYVENIA.Chart.Properties
{
    using System.IO;

    /// <summary>
    /// Ресурсы графика: Help - справка в формате RTF, вложенная в сборку.
    /// </summary>
    internal static class Resources
    {
        internal static byte[] Help
        {
            get
            {
                using (var stream = typeof(Resources).Assembly.GetManifestResourceStream("CYVENIA.Chart.Help.rtf"))
                using (var memory = new MemoryStream())
                {
                    stream.CopyTo(memory);
                    return memory.ToArray();
                }
            }
        }
    }
}
