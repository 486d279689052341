namespace PDFConverter.Events;

/// <summary>
/// A handler of XEventBus&lt;T&gt;: receives the fired payload.
/// </summary>
public delegate void XEventHandler<T>(T e);
