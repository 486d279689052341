/*
 * Message payload wrapping one content object set at construction; because it is typed as object,
 * a reader must cast it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class ItemFileDeleteArgs
    {
        public object Content { get; }
        public ItemFileDeleteArgs(object content)
        {
            Content = content;
        }
    }
}
