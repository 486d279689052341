/*
 * Code-behind for the default program prompt control; the constructor only loads its XAML layout.
 */
using Torlavex.AppBase;
using System;
using System.Windows;
using System.Windows.Controls;
using Convert = Torlavex.AppBase.Ex.Common.Convert;

namespace PDFConverter.Views
{
    /// <summary>
    /// DefaultProgramPromptControl.xaml 的交互逻辑
    /// </summary>
    public partial class DefaultProgramPromptControl : System.Windows.Controls.UserControl
    {
        public DefaultProgramPromptControl()
        {
            InitializeComponent();
        }
    }
}
