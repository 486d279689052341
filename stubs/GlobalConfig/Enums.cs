// Stand-in for the outside library GlobalConfig (see GlobalConfig.cs): its namespace
// GlobalConfig.Enums, which src/Convert/ExcelToPDFConver.cs imports without using a member of it.
namespace GlobalConfig.Enums
{
    internal enum ConfigScope
    {
        User,
        Temporary,
    }
}
