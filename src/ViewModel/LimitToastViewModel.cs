using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.Enums;
using PDFConverter.Helper;
using PDFConverter.Utils;
using System;
using Torlavex.AppBase;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// The limit toast (LimitToastControl) a free user sees at a job's start or end: how many free
    /// uses are left, a way to the goods window, and, while uses are left, a way on.
    /// </summary>
    public class LimitToastViewModel : ObservableObject
    {
        private string title;
        public string Title
        {
            get => title;
            set => SetProperty(ref title, value);
        }

        private string message;
        public string Message
        {
            get => message;
            set => SetProperty(ref message, value);
        }

        private ConvertType convertType;
        public ConvertType ConvertType
        {
            get => convertType;
            set => SetProperty(ref convertType, value);
        }

        private int useCount;
        /// <summary>
        /// Jobs the free user has finished.
        /// </summary>
        public int UseCount
        {
            get => useCount;
            set
            {
                if (SetProperty(ref useCount, value))
                    RefreshLimit();
            }
        }

        private int freeUseLimit;
        /// <summary>
        /// Jobs a free user may run.
        /// </summary>
        public int FreeUseLimit
        {
            get => freeUseLimit;
            set
            {
                if (SetProperty(ref freeUseLimit, value))
                    RefreshLimit();
            }
        }

        public int RemainingUses => Math.Max(0, FreeUseLimit - UseCount);

        /// <summary>
        /// A VIP always goes on; a free user only while free uses are left.
        /// </summary>
        public bool CanContinue => IsContinueAllowed(SettingService.Instance.IsVip, UseCount, FreeUseLimit);

        /// <summary>
        /// Called with true when the user goes on, false when the toast is closed.
        /// </summary>
        public Action<bool> Closed { get; set; }

        public RelayCommand OpenVipCommand { get; }
        public RelayCommand ContinueCommand { get; }
        public RelayCommand CloseCommand { get; }

        public LimitToastViewModel()
        {
            OpenVipCommand = new RelayCommand(OpenVip);
            ContinueCommand = new RelayCommand(() => Closed?.Invoke(true), () => CanContinue);
            CloseCommand = new RelayCommand(() => Closed?.Invoke(false));
        }

        public static bool IsContinueAllowed(bool isVip, int useCount, int freeUseLimit)
        {
            return isVip || useCount < freeUseLimit;
        }

        private void RefreshLimit()
        {
            OnPropertyChanged(nameof(RemainingUses));
            OnPropertyChanged(nameof(CanContinue));
            ContinueCommand?.NotifyCanExecuteChanged();
        }

        private void OpenVip()
        {
            AppManager.Current.Payment.OpenGoodsWindow();
            SettingConfig.SaveFirstVisitVip();
        }
    }
}
