namespace PDFConverter.Interfaces
{
    /// <summary>
    /// A page that takes files dropped on the elevated main window (MainWindow hands the paths on
    /// by the selected page).
    /// </summary>
    public interface IUACDrag
    {
        void UACDragDropAddFile(string[] dropFilePaths);
    }
}
