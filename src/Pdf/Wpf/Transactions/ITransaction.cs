using PDFConverter.Pdf.Net;

namespace PDFConverter.Pdf.Wpf.Transactions
{
    /// <summary>
    /// One undoable change of a document. <see cref="Controls.PdfEditor.PushTransaction"/> does it and keeps it for undo;
    /// Undo puts the document back as it was before Do, Do after an Undo does it again.
    /// </summary>
    public interface ITransaction
    {
        void Do(PdfDocument document);

        void Undo(PdfDocument document);
    }

    public class TransactionDoneEventArgs : System.EventArgs
    {
        public TransactionDoneEventArgs(ITransaction transaction)
        {
            Transaction = transaction;
        }

        public ITransaction Transaction { get; }
    }

    public class TransactionUndoneEventArgs : System.EventArgs
    {
        public TransactionUndoneEventArgs(ITransaction transaction)
        {
            Transaction = transaction;
        }

        public ITransaction Transaction { get; }
    }
}
