/*
 * Typed publish/subscribe hub with one shared Global instance per T; Fire calls subscribed
 * handlers in order, and TryFire swallows any exception, which also skips handlers after the
 * throwing one.
 */
namespace PDFConverter.Events;

public class XEventBus<T>
{
    public static XEventBus<T> Global { get; } = new XEventBus<T>();

    public event XEventHandler<T> Handler;

    public void On(XEventHandler<T> eventHandler)
    {
        Handler += eventHandler;
    }

    public void Off(XEventHandler<T> eventHandler)
    {
        Handler -= eventHandler;
    }

    public void Fire(T e)
    {
        Handler?.Invoke(e);
    }

    public void TryFire(T e)
    {
        try
        {
            Fire(e);
        }
        catch { }
    }
}
