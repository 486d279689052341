// Stand-in for the outside library CommonLibrary (see Logger.cs): its namespace
// CommonLibrary.CommonEntity.Application, which src/Qiniu/QiniuBase.cs and QiniuOfMyself.cs import
// without using a member of it.
namespace CommonLibrary.CommonEntity.Application
{
    internal static class ApplicationEntity
    {
        internal const string Name = "PDFConverter";
    }
}
