namespace PDFConverter.ViewModel.AI
{
    /// <summary>
    /// One message of the AI chat: the user's question or the assistant's answer (markdown).
    /// </summary>
    public class ChatMessageViewModel
    {
        public bool IsUser { get; set; }

        public string Content { get; set; }
    }
}
