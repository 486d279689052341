using System;
using System.Collections.Generic;
using System.IO;
using System.Runtime.ExceptionServices;
using System.Text;
using System.Threading;
using UglyToad.PdfPig;

namespace PDFConverter.Services.OtherView.Conversion.TextOutline
{
	/// <summary>
	/// PDF to outlined-text PDF in two stages: each page becomes an SVG file with every glyph as a
	/// path (0-50%), then WpfDrawingPdfWriter draws the SVG pages into the output PDF (50-99%).
	/// </summary>
	public sealed class PdfTextOutlineConversionService : IPdfTextOutlineConversionService
	{
		const int SvgStageEndProgress = 50;
		const int WriteStageEndProgress = 99;
		const string TemporaryDirectoryPrefix = "PDFConverter-Outline-";
		const string SvgPageFileNameFormat = "page_{0}.svg";
		const string EmptyPdfMessage = "The source PDF does not contain any pages.";

		public static PdfTextOutlineConversionService Instance { get; } = new ();

		PdfTextOutlineConversionService()
		{
		}

		/// <summary>
		/// The SVG pages live in a temporary folder that is removed in every case; the output is
		/// written only when every page succeeded.
		/// </summary>
		public void Convert(string sourcePath, string outputPath, IProgress<int> progress, CancellationToken cancellationToken)
		{
			string temporaryDirectory = Path.Combine(Path.GetTempPath(), TemporaryDirectoryPrefix + Guid.NewGuid().ToString("N"));
			Directory.CreateDirectory(temporaryDirectory);
			try
			{
				IReadOnlyList<SvgOutlinePage> pages = WriteSvgPages(sourcePath, temporaryDirectory, progress, cancellationToken);
				RunOnStaThread(() => new WpfDrawingPdfWriter().Write(
					pages,
					outputPath,
					progress,
					SvgStageEndProgress,
					WriteStageEndProgress,
					cancellationToken));
			}
			finally
			{
				DeleteTemporaryDirectory(temporaryDirectory);
			}
		}

		static IReadOnlyList<SvgOutlinePage> WriteSvgPages(
			string sourcePath,
			string temporaryDirectory,
			IProgress<int> progress,
			CancellationToken cancellationToken)
		{
			List<SvgOutlinePage> pages = new ();
			using PdfDocument document = PdfDocument.Open(sourcePath);
			document.AddPageFactory<SvgOutlinePageMarkup, SvgOutlinePageFactory>();
			if (document.NumberOfPages <= 0)
			{
				throw new InvalidOperationException(EmptyPdfMessage);
			}

			for (int pageNumber = 1; pageNumber <= document.NumberOfPages; pageNumber++)
			{
				cancellationToken.ThrowIfCancellationRequested();

				SvgOutlinePageMarkup markup = document.GetPage<SvgOutlinePageMarkup>(pageNumber);
				string svgPath = Path.Combine(temporaryDirectory, string.Format(SvgPageFileNameFormat, pageNumber));
				File.WriteAllText(svgPath, markup.Svg, new UTF8Encoding(false));
				pages.Add(new SvgOutlinePage(pageNumber, svgPath, markup.Width, markup.Height));

				progress.Report(pageNumber * SvgStageEndProgress / document.NumberOfPages);
			}

			return pages;
		}

		/// <summary>
		/// WPF drawings and bitmaps need a single-threaded apartment, which thread-pool threads are
		/// not; the writer's exception is rethrown here with its own stack.
		/// </summary>
		static void RunOnStaThread(Action action)
		{
			ExceptionDispatchInfo? failure = null;
			Thread thread = new (() =>
			{
				try
				{
					action();
				}
				catch (Exception exception)
				{
					failure = ExceptionDispatchInfo.Capture(exception);
				}
			});
			thread.SetApartmentState(ApartmentState.STA);
			thread.IsBackground = true;
			thread.Start();
			thread.Join();
			failure?.Throw();
		}

		static void DeleteTemporaryDirectory(string temporaryDirectory)
		{
			try
			{
				if (Directory.Exists(temporaryDirectory))
				{
					Directory.Delete(temporaryDirectory, true);
				}
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (IOException)
			{
				// A leftover temporary folder must not hide the conversion result.
			}
		}
	}
}
