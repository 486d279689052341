/*
 * Image that loads its picture in the background from RecentFileThumbnailService, keyed by
 * SourcePath and decoded to DecodePixelWidth. A change to either property, and each Loaded event,
 * cancels the pending load, clears Source and starts a new load; Unloaded cancels and clears. At
 * most one load is live at a time, tracked by a single CancellationTokenSource. A finished load is
 * applied only if it is still the current one.
 */
using System;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using PDFConverter.Services.PDFEditor;

namespace PDFConverter.Controls;

public class AsyncThumbnailImage : Image
{
    public static readonly DependencyProperty SourcePathProperty =
        DependencyProperty.Register(
            nameof(SourcePath),
            typeof(string),
            typeof(AsyncThumbnailImage),
            new FrameworkPropertyMetadata(
                null,
                OnThumbnailPropertyChanged));

    /// <summary>
    /// The validate callback rejects zero and negative widths, so setting one throws instead of
    /// starting a load.
    /// </summary>
    public static readonly DependencyProperty DecodePixelWidthProperty =
        DependencyProperty.Register(
            nameof(DecodePixelWidth),
            typeof(int),
            typeof(AsyncThumbnailImage),
            new FrameworkPropertyMetadata(
                DefaultDecodePixelWidth,
                OnThumbnailPropertyChanged),
            IsValidDecodePixelWidth);

    private const int DefaultDecodePixelWidth = 180;

    private CancellationTokenSource? _loadCancellationTokenSource;

    public AsyncThumbnailImage()
    {
        Loaded += AsyncThumbnailImageLoaded;
        Unloaded += AsyncThumbnailImageUnloaded;
    }

    public string? SourcePath
    {
        get => (string?)GetValue(SourcePathProperty);
        set => SetValue(SourcePathProperty, value);
    }

    public int DecodePixelWidth
    {
        get => (int)GetValue(DecodePixelWidthProperty);
        set => SetValue(DecodePixelWidthProperty, value);
    }

    private static void OnThumbnailPropertyChanged(
        DependencyObject dependencyObject,
        DependencyPropertyChangedEventArgs eventArgs)
    {
        if (dependencyObject is AsyncThumbnailImage thumbnailImage)
        {
            thumbnailImage.StartThumbnailLoad();
        }
    }

    private static bool IsValidDecodePixelWidth(object value)
    {
        return value is int decodePixelWidth && decodePixelWidth > 0;
    }

    private void AsyncThumbnailImageLoaded(object sender, RoutedEventArgs eventArgs)
    {
        StartThumbnailLoad();
    }

    private void AsyncThumbnailImageUnloaded(object sender, RoutedEventArgs eventArgs)
    {
        CancelThumbnailLoad();
        Source = null;
    }

    private void StartThumbnailLoad()
    {
        // Cancelling first keeps an earlier, slower load from overwriting the new picture.
        CancelThumbnailLoad();
        Source = null;

        var sourcePath = SourcePath;
        // Property changes can arrive before the control is in the tree; Loaded starts the load
        // later, so nothing is fetched until then. An empty or blank path leaves the image empty.
        if (!IsLoaded || string.IsNullOrWhiteSpace(sourcePath))
        {
            return;
        }

        _loadCancellationTokenSource = new CancellationTokenSource();
        // The task is not awaited; it catches its own exceptions.
        _ = LoadThumbnailAsync(
            sourcePath,
            DecodePixelWidth,
            _loadCancellationTokenSource.Token);
    }

    private async Task LoadThumbnailAsync(
        string sourcePath,
        int decodePixelWidth,
        CancellationToken cancellationToken)
    {
        // Failures and cancellations are swallowed, leaving Source null.
        try
        {
            var bitmapSource = await RecentFileThumbnailService.Instance.LoadAsync(
                sourcePath,
                decodePixelWidth,
                cancellationToken);

            // Discards the result if the load was cancelled, the control was unloaded or
            // SourcePath changed in the meantime. Paths are compared case-insensitively, so
            // "A.pdf" and "a.pdf" count as the same file.
            if (cancellationToken.IsCancellationRequested ||
                !IsLoaded ||
                !string.Equals(SourcePath, sourcePath, StringComparison.OrdinalIgnoreCase))
            {
                return;
            }

            Source = bitmapSource;
        }
        catch (OperationCanceledException)
        {
        }
        catch (Exception)
        {
        }
    }

    private void CancelThumbnailLoad()
    {
        // Clears the field before cancelling, so it never holds a disposed source.
        var cancellationTokenSource = _loadCancellationTokenSource;
        _loadCancellationTokenSource = null;

        if (cancellationTokenSource == null)
        {
            return;
        }

        cancellationTokenSource.Cancel();
        cancellationTokenSource.Dispose();
    }
}
