using System;
using System.Threading;

namespace PDFConverter.Services.OtherView.Conversion.TextOutline
{
	/// <summary>
	/// Writes a copy of a PDF whose text is drawn as vector outlines instead of live text.
	/// </summary>
	public interface IPdfTextOutlineConversionService
	{
		void Convert(string sourcePath, string outputPath, IProgress<int> progress, CancellationToken cancellationToken);
	}
}
