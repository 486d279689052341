namespace PDFConverter.ViewModels.PDFEditor
{
    /// <summary>
    /// Message sent when an editor tab closes; Model is the tab's page model.
    /// </summary>
    public class TabItemCloseEvent
    {
        public TabItemCloseEvent(object model)
        {
            Model = model;
        }

        public object Model { get; }
    }
}
