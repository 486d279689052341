using CommunityToolkit.Mvvm.ComponentModel;
using CommunityToolkit.Mvvm.Input;
using PDFConverter.ViewModel.AI;
using System;
using System.Collections.ObjectModel;
using System.Threading;
using System.Threading.Tasks;

namespace PDFConverter.AI.ViewModel
{
    /// <summary>
    /// The editor's AI assistant: questions about the open file go to OpenAIChatProvider and its
    /// answer, or the reason there is none, is added to the chat.
    /// </summary>
    public class ChatBoxViewModel : ObservableObject
    {
        private CancellationTokenSource _requestCancellation = new CancellationTokenSource();
        private string _file;
        private string _inputText;
        private bool _isBusy;
        private bool _scrollToChatBottom;
        private AsyncRelayCommand _sendCommand;

        public ObservableCollection<ChatMessageViewModel> Messages { get; } = new ObservableCollection<ChatMessageViewModel>();

        /// <summary>The file the questions are about.</summary>
        public string File
        {
            get => _file;
            set => SetProperty(ref _file, value);
        }

        public string InputText
        {
            get => _inputText;
            set
            {
                SetProperty(ref _inputText, value);
                SendCommand.NotifyCanExecuteChanged();
            }
        }

        public bool IsBusy
        {
            get => _isBusy;
            private set => SetProperty(ref _isBusy, value);
        }

        /// <summary>Flipped whenever the chat should scroll to its last message.</summary>
        public bool ScrollToChatBottom
        {
            get => _scrollToChatBottom;
            set => SetProperty(ref _scrollToChatBottom, value);
        }

        public AsyncRelayCommand SendCommand => _sendCommand ??= new AsyncRelayCommand(SendAsync, () => !string.IsNullOrWhiteSpace(InputText) && !IsBusy);

        public async Task SendAsync()
        {
            var question = InputText?.Trim();
            if (string.IsNullOrEmpty(question) || IsBusy)
            {
                return;
            }
            InputText = string.Empty;
            Messages.Add(new ChatMessageViewModel { IsUser = true, Content = question });
            ScrollToChatBottom = !ScrollToChatBottom;
            IsBusy = true;
            try
            {
                var token = _requestCancellation.Token;
                var result = await OpenAIChatProvider.AskAsync(question, File, token);
                if (token.IsCancellationRequested)
                {
                    return;
                }
                Messages.Add(new ChatMessageViewModel { IsUser = false, Content = result.Succeeded ? result.Content : result.ErrorMessage });
                ScrollToChatBottom = !ScrollToChatBottom;
            }
            catch (OperationCanceledException)
            {
            }
            finally
            {
                IsBusy = false;
                SendCommand.NotifyCanExecuteChanged();
            }
        }

        /// <summary>
        /// Called when the editor closes the file: a pending request is dropped and its answer not added.
        /// </summary>
        public void UnRegistEvent()
        {
            _requestCancellation.Cancel();
            _requestCancellation = new CancellationTokenSource();
        }
    }
}
