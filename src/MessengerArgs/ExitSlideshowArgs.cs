/*
 * Message type that carries no data, so only its type distinguishes it.
 */
using CommunityToolkit.Mvvm.Messaging.Messages;

namespace PDFConverter.MessengerArgs
{
    class ExitSlideshowArgs
    {
        public ExitSlideshowArgs() 
        {
        
        }    
    }
}
