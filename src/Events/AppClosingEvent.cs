/*
 * Mutable payload with two flags, Cancle and HasShowCloseMessage, passed to handlers.
 */
namespace PDFConverter.Events;

public class AppClosingEvent
{
    public bool Cancle { get; set; }
    public bool HasShowCloseMessage { get; set; }
}
