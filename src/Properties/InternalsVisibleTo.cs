using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("PDFConverter.Tests")]
