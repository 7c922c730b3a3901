using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("CYVENIA.Tests")]
