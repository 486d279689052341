/*
 * Borderless image preview sized to the main window, showing a bitmap as given or rotated through
 * a TransformedBitmap. Escape or any mouse button on the window or image closes it, and closing
 * frees the image reference and forces a garbage collection.
 */
using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace PDFConverter.Views
{
    public partial class PicturePreviewWindow : Window
    {
        public PicturePreviewWindow()
        {
            InitializeComponent();
        }

        public PicturePreviewWindow(BitmapImage image)
        {
            InitializeComponent();
            // The size is copied once from the main window, so later resizing of the main window
            // is not followed.
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;
            imgPdf.Source = image;
        }

        /// <summary>
        /// 显示带旋转角度的图片
        /// 
        /// 本窗口可以根据旋转角度实时展示PDF的页面状态
        /// </summary>
        /// <param name="imagePath">图片路径</param>
        /// <param name="rotateAngle">旋转角度</param>
        public PicturePreviewWindow(string imagePath, int rotateAngle)
        {
            InitializeComponent();
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;

            // The Uri constructor needs an absolute path or URI here; a relative string throws.
            BitmapImage bitmap = new BitmapImage(new Uri(imagePath));
            // Source and Transform must be set between BeginInit and EndInit; TransformedBitmap
            // only accepts rotations in multiples of 90 degrees, such as 90 or 270.
            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = bitmap;
            RotateTransform rotate = new RotateTransform(rotateAngle);
            tb.Transform = rotate;
            tb.EndInit();
            imgPdf.Source = tb;
        }
        /// <summary>
        /// 显示带旋转角度的图片
        /// </summary>
        public PicturePreviewWindow(BitmapImage image, int rotateAngle)
        {
            InitializeComponent();
            this.Width = Application.Current.MainWindow.ActualWidth;
            this.Height = Application.Current.MainWindow.ActualHeight;

            TransformedBitmap tb = new TransformedBitmap();
            tb.BeginInit();
            tb.Source = image;

            // Set image rotation.
            RotateTransform rotate = new RotateTransform(rotateAngle);
            tb.Transform = rotate;

            tb.EndInit();
            imgPdf.Source = tb;
        }
        protected override void OnKeyUp(System.Windows.Input.KeyEventArgs e)
        {
            base.OnKeyUp(e);
            if (e.Key == Key.Escape)
            {
                this.Close();
            }
        }

        /// <summary>
        /// Any mouse button on the window closes it, not only the left one.
        /// </summary>
        private void Window_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }


        private void ImgPdf_MouseDown(object sender, MouseButtonEventArgs e)
        {
            this.Close();
        }

        private void Window_Closed(object sender, EventArgs e)
        {
            // Drops the window's reference to the possibly large decoded bitmap and forces a
            // collection, so its memory can be reclaimed soon after the preview closes.
            imgPdf.Source.Freeze();
            imgPdf.Source = null;
            GC.Collect();
        }
    }
}
