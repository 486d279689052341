using CommunityToolkit.Mvvm.ComponentModel;
using System;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// The customer service (contact) dialog that LimitToastHelp.ShowWXServerAsync opens. The
    /// locator hands out a new model on each read, so the open dialog's close is kept static.
    /// </summary>
    public class ShowWxServerViewModel : ObservableObject
    {
        internal static Action CloseDialog;

        /// <summary>Closes the open contact dialog; does nothing when none is open.</summary>
        public void OnClose()
        {
            CloseDialog?.Invoke();
        }
    }

    /// <summary>The one-to-one service prompt: registered with the locator; nothing opens it yet.</summary>
    public class ShowOneToOneServerViewModel : ObservableObject
    {
    }

    /// <summary>Registered with the locator under this name; no screen reads it.</summary>
    public class WaterTripViewModel : ObservableObject
    {
    }
}
