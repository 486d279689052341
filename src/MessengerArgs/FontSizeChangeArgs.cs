/*
 * Message payload carrying one font size value, fixed once the object is constructed.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class FontSizeChangeArgs
    {
        public double FontSize { get; }

        public FontSizeChangeArgs(double fontSize)
        {
            FontSize = fontSize;
        }
    }
}
