/*
 * Message payload holding one content object set at construction; it is typed as object and must
 * be cast before use.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class ItemFileDeletePDFArgs
    {
        public object Content { get; }
        public ItemFileDeletePDFArgs(object content)
        {
            Content = content;
        }
    }
}
