/*
 * Holds the rows for a list of limit or notice entries. The rows are kept in itemData and shown
 * through a lazily created default collection view. AddNewPowerData adds one entry with its Unix
 * timestamp formatted as local time. Closing clears the rows and drops the view, so the next
 * access to ToastViewData builds a fresh one.
 */
using Torlavex.AppBase.AppManagers.ThirdControls;
using Torlavex.Models.Applications.Limiting;
using PDFConverter;
using PDFConverter.Utils;
using System;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows;
using System.Windows.Data;

namespace PDFConverter.ViewModel
{
    public class TorlaVexWindowViewModel : CommunityToolkit.Mvvm.ComponentModel.ObservableObject
    {
        private ICollectionView toastViewData;
        /// <summary>
        /// Created on first read from the default view of itemData, and recreated after
        /// CloseWindowAction sets it to null.
        /// </summary>
        public ICollectionView ToastViewData
        {
            get
            {
                if (toastViewData == null)
                {
                    toastViewData = CollectionViewSource.GetDefaultView(itemData);
                }
                return toastViewData;
            }
        }

        public CommunityToolkit.Mvvm.Input.RelayCommand ClosedCmd { get; set; }

        public AsyncObservableCollection<TorlaVexWindowViewModel> BusAbcDatas { get; set; }

        private readonly object _busABcDatasLock = new object();

        private ObservableCollection<LimitDataModel> itemData = new ObservableCollection<LimitDataModel>();

        private string name;
        public string Name
        {
            get { return name; }
            set
            {
                name = value;
                OnPropertyChanged("FileName");
            }
        }

        public TorlaVexWindowViewModel()
        {
            ClosedCmd = new CommunityToolkit.Mvvm.Input.RelayCommand(CloseWindowAction);
        }
        /// <summary>
        /// Runs from ClosedCmd. It drops the cached view and empties the rows so a reopened window
        /// starts empty.
        /// </summary>
        public void CloseWindowAction()
        {
            toastViewData = null;
            itemData.Clear();
        }
        /// <summary>
        /// Adds nine identical fixed entries.
        /// </summary>
        public void GetListBoxSource()
        {
            for (int i = 0; i < 9; i++)
            {
                itemData.Add(new LimitDataModel() { Name = "启动事件", Contents = "asdhgjkdfhasdjfjhsfghegkljrahlihksdajhgkljghaskjdghaskjdaghskldjghsdjkklghkasjdkldlshdjghskdghskd", });
            }

        }

        /// <summary>
        /// times is seconds since 1970-01-01, taken from the local-time epoch. Example: times =
        /// 86400 gives the epoch plus one day, and that local time is appended to the name in
        /// parentheses.
        /// </summary>
        public void AddNewPowerData(string contents, string name, long times)
        {

            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            DateTime dtResult = dtStart.AddSeconds(times);
            name = name + $"({dtResult.ToString()})";
            itemData.Add(new LimitDataModel() { Name = name, Contents = contents });
        }

        /// <summary>
        /// Appending seven zeros turns a seconds string into ticks (1 s = 10,000,000 ticks).
        /// Example: "60" becomes 600000000 ticks, which is 60 s after the epoch.
        /// </summary>
        private DateTime GetDateTime(string timeStamp)
        {
            DateTime dtStart = TimeZone.CurrentTimeZone.ToLocalTime(new DateTime(1970, 1, 1));
            long lTime = long.Parse(timeStamp + "0000000");
            TimeSpan toNow = new TimeSpan(lTime);
            dtStart.Add(toNow);
            return dtStart.Add(toNow);
        }

    }
}
