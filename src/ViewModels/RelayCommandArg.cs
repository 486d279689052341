using System.Collections.Generic;

namespace PDFConverter.ViewModels
{
    /// <summary>
    /// Named arguments handed to a command ("kFilePath", "kNeedVIP", "kFinishAction" ...); the
    /// receiver reads the keys it knows and ignores the rest.
    /// </summary>
    public class RelayCommandArg
    {
        public Dictionary<string, object> Paremeters { get; } = new Dictionary<string, object>();
    }
}
