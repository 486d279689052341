/*
 * Holds a bindable full-screen flag that raises PropertyChanged with the property's name whenever
 * it is assigned.
 */
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace PDFConverter.Helper
{
    /// <summary>
    /// 全屏
    /// </summary>
    public class FullScreenHelper : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        private bool _isFullScreen;

        /// <summary>
        /// 是否全屏
        /// </summary>
        public bool IsFullScreen
        {
            get => _isFullScreen;
            set => this.SetValue(ref _isFullScreen, value);
        }

        /// <summary>
        /// callerName is filled from the calling member, so IsFullScreen raises its own name. The
        /// event fires even when the value is unchanged, and a handler exception is swallowed and
        /// reported as false.
        /// </summary>
        protected bool SetValue<TType>(ref TType property, TType value, [CallerMemberName] string callerName = "")
        {
            try
            {
                property = value;
                PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(callerName));
                return true;
            }
            catch
            {
                return false;
            }
        }
    }
}
