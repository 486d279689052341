/*
 * Message payload carrying a single string value that is set once at construction.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class CloseArgs
    {
        public string Value { get; }
        public CloseArgs(string value)
        {
            this.Value = value;
        }
    }
}
