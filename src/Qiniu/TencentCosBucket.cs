using PDFConverter.Enums;
using System;
using System.Threading.Tasks;

namespace PDFConverter.Qiniu
{
    /// <summary>
    /// The Tencent COS bucket the conversion uploads can go to. No COS client is served here, so an
    /// upload fails and APIHelp.UploadToTencentCloud takes its failure path (empty result).
    /// </summary>
    public class TencentCosBucket
    {
        public TencentCosBucket Initialize()
        {
            return this;
        }

        public Task<string> UploadObject(string filePath, ConvertType convertType)
        {
            var source = new TaskCompletionSource<string>();
            source.SetException(new NotSupportedException("Tencent COS upload is not available: " + convertType));
            return source.Task;
        }
    }
}
