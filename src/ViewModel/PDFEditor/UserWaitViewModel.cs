/*
 * Holds the state for a wait dialog: a boolean Result, a close callback and a tip message with a
 * preset default text.
 */
using System;
using HandyControl.Tools.Extension;
using CommunityToolkit.Mvvm.ComponentModel;

namespace PDFConverter.ViewModel.PDFEditor
{
    public class UserWaitViewModel : ObservableObject, IDialogResultable<bool>
    {
        public bool Result { get; set; }

        public Action CloseAction { get; set; }

        public string TipMessage { get; set; } = "搜索中，请稍候";
    }
}
