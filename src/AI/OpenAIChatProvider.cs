// Stand-in for the remote AI chat and translation service: there is no such server here, so every
// request answers that the service is unavailable. Initializer keeps the configuration it is given.
using System;
using System.Threading;
using System.Threading.Tasks;

namespace PDFConverter.AI
{
    public class OpenAIChatConfig
    {
        public string APIKEY { get; set; }
    }

    /// <summary>
    /// The outcome of a request: the answer, or why there is none.
    /// </summary>
    public class OpenAIChatResult
    {
        public bool Succeeded { get; set; }
        public string Content { get; set; }
        public string ErrorMessage { get; set; }
    }

    public static class OpenAIChatProvider
    {
        public const string ChatUnavailable = "AI服务不可用，请稍后再试";
        public const string TranslationUnavailable = "翻译服务不可用，请稍后再试";

        public static OpenAIChatConfig Config { get; private set; } = new OpenAIChatConfig();

        public static void Initializer(Action<OpenAIChatConfig> configure)
        {
            var config = new OpenAIChatConfig();
            configure?.Invoke(config);
            Config = config;
        }

        /// <summary>Asks a question about a file.</summary>
        public static Task<OpenAIChatResult> AskAsync(string question, string file, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new OpenAIChatResult { Succeeded = false, ErrorMessage = ChatUnavailable });
        }

        /// <summary>Translates text, or a whole file when text is null, into the target language.</summary>
        public static Task<OpenAIChatResult> TranslateAsync(string text, string file, string targetLanguage, CancellationToken cancellationToken = default)
        {
            cancellationToken.ThrowIfCancellationRequested();
            return Task.FromResult(new OpenAIChatResult { Succeeded = false, ErrorMessage = TranslationUnavailable });
        }
    }
}
