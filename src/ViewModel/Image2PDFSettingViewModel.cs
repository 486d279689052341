/*
 * Builds one ImageRotationItem for each given task, in the same order, copying the source path,
 * the file name and the angle. The left and right commands change an item's angle by 90 degrees.
 * Preview opens a modal window showing the file at its current angle. Only the items change here;
 * the tasks keep their angles until the page copies the new ones back.
 */
using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Models;
using PDFConverter.Views;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// Rotation of the images of the image-to-PDF list (ImageRotationWindow). RotationImageList
    /// keeps the order of the list it was made from; the page copies the angles back by position.
    /// </summary>
    public class Image2PDFSettingViewModel : ObservableObject
    {
        /// <summary>
        /// The order matches the list passed to the constructor, so the page can copy the angles
        /// back by position.
        /// </summary>
        public ObservableCollection<ImageRotationItem> RotationImageList { get; } = new ObservableCollection<ImageRotationItem>();

        public RelayCommand<ImageRotationItem> RotateLeftCommand { get; }
        public RelayCommand<ImageRotationItem> RotateRightCommand { get; }
        public RelayCommand<ImageRotationItem> PreviewCommand { get; }

        public Image2PDFSettingViewModel(List<ConvertTaskModel> convertTaskList)
        {
            foreach (var task in convertTaskList)
            {
                RotationImageList.Add(new ImageRotationItem
                {
                    SourcePath = task.SourcePath,
                    FileName = task.FileName,
                    RotateAngle = task.RotateAngle,
                });
            }
            // Left subtracts 90 and right adds 90. For example, 0 turned left becomes -90, which
            // the setter stores as 270.
            RotateLeftCommand = new RelayCommand<ImageRotationItem>(i => { if (i != null) i.RotateAngle -= 90; });
            RotateRightCommand = new RelayCommand<ImageRotationItem>(i => { if (i != null) i.RotateAngle += 90; });
            PreviewCommand = new RelayCommand<ImageRotationItem>(Preview);
        }

        private void Preview(ImageRotationItem item)
        {
            // A missing item or a missing file shows nothing.
            if (item == null || !File.Exists(item.SourcePath))
                return;
            new PicturePreviewWindow(item.SourcePath, item.RotateAngle) { Owner = Application.Current.MainWindow }.ShowDialog();
        }
    }

    public class ImageRotationItem : ObservableObject
    {
        public string SourcePath { get; set; }

        public string FileName { get; set; }

        private int rotateAngle;
        /// <summary>
        /// Clockwise rotation in degrees, kept in 0..359.
        /// </summary>
        public int RotateAngle
        {
            get => rotateAngle;
            // Normalizes any value into the range 0 to 359: -90 becomes (-90 + 360) % 360 = 270,
            // and 450 becomes (90 + 360) % 360 = 90.
            set => SetProperty(ref rotateAngle, ((value % 360) + 360) % 360);
        }
    }
}
