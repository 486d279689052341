namespace PDFConverter.API
{
    /// <summary>
    /// Settings of the CAJ conversion service: its domain (read from the remote config at start, see
    /// TorlavexApp) and the storage credentials the upload sample signs with.
    /// </summary>
    public static class CAJConvertMacros
    {
        public static string CAJ2PDF_DomainName = "https://api.caj2pdf.cn";

        public static string accessKeyId = "YOUR_ACCESS_KEY_ID";

        public static string secretAccessKey = "YOUR_SECRET_ACCESS_KEY";

        public static string securityToken = "YOUR_SECURITY_TOKEN";
    }
}
