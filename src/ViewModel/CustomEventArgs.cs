using System;

namespace PDFConverter.ViewModel
{
    /// <summary>
    /// A named notice from the editor (for example "PageEditChanged" after pages were edited).
    /// </summary>
    public class CustomEventArgs : EventArgs
    {
        public CustomEventArgs(string eventName, object data = null)
        {
            EventName = eventName;
            Data = data;
        }

        public string EventName { get; }

        public object Data { get; }
    }
}
