namespace PDFConverter.Enums
{
    /// <summary>What a downloader/VIP report is about.</summary>
    public enum BDConvertType
    {
        VIPVisit,
    }

    /// <summary>Which function a limit toast reports for.</summary>
    public enum FunctEventType
    {
        Function_Default,
    }

    /// <summary>The kind of toast shown after a job.</summary>
    public enum ToastFunctEnum
    {
        ToastRate,
    }
}
