namespace PDFConverter.Services.OtherView.Conversion.TextOutline
{
	/// <summary>
	/// One page written as an SVG file whose text is already outlines; Width and Height are the
	/// PDF page size in points.
	/// </summary>
	internal sealed class SvgOutlinePage
	{
		public SvgOutlinePage(int pageNumber, string svgPath, double width, double height)
		{
			PageNumber = pageNumber;
			SvgPath = svgPath;
			Width = width;
			Height = height;
		}

		public int PageNumber { get; }

		public string SvgPath { get; }

		public double Width { get; }

		public double Height { get; }
	}
}
