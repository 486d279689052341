/*
 * Dialog that binds an Image2PDFSettingViewModel, created from the given conversion tasks, as its
 * DataContext. It lets the user confirm or cancel, and reports the choice through DialogResult. It
 * also switches its own rendering to software mode once it is loaded.
 */
using Torlavex.AppBase;
using PDFConverter.Helper;
using PDFConverter.Models;
using PDFConverter.ViewModel;
using Microsoft.Win32;
using System;
using System.Collections.Generic;
using System.Drawing.Printing;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Documents;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Media3D;
using Convert = Torlavex.AppBase.Ex.Common.Convert;

namespace PDFConverter.Views
{
    /// <summary>
    /// ImageRotationWindow.xaml 的交互逻辑
    /// </summary>
    public partial class ImageRotationWindow: HandyControl.Controls.BlurWindow
    {
        
        /// <summary>
        /// Public so the caller can read the settings after the dialog closes; it is created from
        /// the task list passed to the constructor.
        /// </summary>
        public Image2PDFSettingViewModel image2PDFSettingViewModel;
        public ImageRotationWindow(List<ConvertTaskModel> convertTaskList)
        {
            InitializeComponent();
            image2PDFSettingViewModel = new Image2PDFSettingViewModel(convertTaskList);
            DataContext = image2PDFSettingViewModel;
        }

        /// <summary>
        /// The HwndSource only exists once the window has a handle, which is why this runs in
        /// Loaded. The change to software rendering affects this window alone.
        /// </summary>
        private void BlurWindow_Loaded(object sender, RoutedEventArgs e)
        {
            (PresentationSource.FromVisual(this) as HwndSource)!.CompositionTarget.RenderMode = RenderMode.SoftwareOnly;
        }


        private void Cancel_Click(object sender, RoutedEventArgs e)
        {
            // Setting DialogResult closes the window and makes ShowDialog return false, or true
            // for Determine. It throws if the window was not shown with ShowDialog.
            DialogResult = false;
        }
        private void Determine_Click(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
        }
    }
}
