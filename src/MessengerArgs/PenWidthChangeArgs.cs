/*
 * Message payload carrying one pen width value, fixed once the object is constructed and read-only
 * afterwards.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class PenWidthChangeArgs
    {
        public double PenWidth { get; }

        public PenWidthChangeArgs(double penWidth)
        {
            PenWidth = penWidth;
        }
        
    }
}
