/*
 * Holds fixed tracking strings: event names, feature sub-event names, action types, action
 * statuses and error labels that callers pass along when they record what the user did or what
 * failed. Every value is a public const, so callers read them through the type name at compile
 * time, and the singleton object carries no state of its own. Several constants in different
 * groups hold the same string, so whoever receives the value cannot tell those constants apart.
 */
using CommonLibrary;

namespace PDFConverter.Tool.Track
{
    public class TrackName
    {

        //单例模式
        private static TrackName _instance;
        /// <summary>
        /// Lock object for Instance. Because C# interns string literals, this reference is the same
        /// object as every other "PDFConverter" literal in the process, so any other lock taken on
        /// that literal contends with this one.
        /// </summary>
        private static string _lockFlag = "PDFConverter";
        /// <summary>
        /// Private, so the only way to get an object is through Instance.
        /// </summary>
        private TrackName() { }

        /// <summary>
        /// Returns the one shared object and creates it on first read. The lock is taken on every
        /// read, not only the first, so two threads reading at the same time cannot each create an
        /// object.
        /// </summary>
        public static TrackName Instance
        {
            get
            {
                lock (_lockFlag)
                {
                    if (_instance == null)
                    {
                        _instance = new TrackName();
                    }
                    return _instance;
                }
            }
        }


        //事件
        public const string Main_Window_VipClick = "Main_Window_VipButton_Click";
        /// <summary>
        /// The value is "Satisfaction", not the constant's own name, so searching received data for
        /// "Function_satisfaction" finds nothing.
        /// </summary>
        public const string Function_satisfaction = "Satisfaction";
        public const string Function_userSetting = "Function_userSetting";
        public const string Function_settingPage = "Function_settingPage";
        public const string Quit_Program = "Quit_Program";
        public const string Program_minimize = "Program_minimize";
        public const string Vip_Access = "Vip_Access";

        public const string Custom_EventName_UserAction = "User_Action";
        public const string Custom_EventName_Cvt2PDF = "Convert_To_PDF";
        /// <summary>
        /// The from-PDF direction sends "PDF_Convert", while the to-PDF direction above sends
        /// "Convert_To_PDF", so the two values do not mirror each other's word order.
        /// </summary>
        public const string Custom_EventName_CvtFromPDF = "PDF_Convert";
        public const string Custom_EventName_PDFOper = "PDF_Operation";

        public const string Custom_EventName_PDFEncryt = "PDF_Encryption";
        public const string Custom_EventName_PDFDecryt = "PDF_Decryption";
        public const string Custom_EventName_MergePDF = "PDF_Merge";
        public const string Custom_EventName_SplitPDF = "PDF_Split";
        public const string Custom_EventName_PDFCompress = "PDF_Compression";
        public const string Custom_EventName_PdfDeletPage = "PDF_Delete_Page";
        public const string Custom_EventName_PdfEditPage = "PDF_Edit_Page";
        public const string Custom_EventName_PdfExportPage = "PDF_Extract_Page";
        /// <summary>
        /// Custom_EventName_EditPDF and PDFEdit_Loction both hold "PDF_Edit", so a receiver gets
        /// the same string for either.
        /// </summary>
        public const string Custom_EventName_EditPDF = "PDF_Edit";
        public const string Custom_EventName_CvtPDFAddWater = "PDF_Add_Watermark";
        /// <summary>
        /// Same value as Custom_PDFRotation.
        /// </summary>
        public const string Custom_EventName_CvtPDFRotation = "PDF_Rotation";
        public const string Custom_EventName_FilePreview = "File_Preview";
        public const string Custom_EventName_TryFilePreview = "Try_File_Preview";
        /// <summary>
        /// Same value as Custom_Preview_PDF, "PDF_Preview".
        /// </summary>
        public const string Custom_EventName_PDFPreview = "PDF_Preview";
        public const string Custom_EventName_FunctSuc = "Conversion_Success_Rate";
        public const string Custom_EventName_RemoveWater = "Remove_Watermark";
        public const string Custom_EventName_CustomWatermark = "Custom_Watermark";
        public const string Custom_EventName_PageSelect = "Select_Page";
        /// <summary>
        /// Same value as Custom_PDFImageExtraction.
        /// </summary>
        public const string Custom_EventName_PDFImageExtraction = "PDF_Image_Extraction";
        public const string Custom_EventName_OtherConversionClick = "Other_Conversion_Click";
        /// <summary>
        /// Unlike its neighbours this is a lowercase key, "step_name", rather than an event name.
        /// </summary>
        public const string CompletTrans_StepName = "step_name";

        //子事件(功能)
        public const string Custom_Word2PDF = "Word_to_PDF";
        public const string Custom_Excel2PDF = "Excel_to_PDF";
        public const string Custom_PPT2PDF = "PPT_to_PDF";
        public const string Custom_IMG2PDF = "Image_to_PDF";
        public const string Custom_OFD2PDF = "OFD_to_PDF";
        public const string Custom_CAD2PDF = "CAD_to_PDF";
        public const string Custom_CAJ2PDF = "CAJ_to_PDF";
        public const string Custom_HTML2PDF = "HTML_to_PDF";

        public const string Custom_Preview_OFD = "OFD_Preview";
        public const string Custom_Preview_PDF = "PDF_Preview";
        public const string Custom_Preview_CAJ = "CAJ_Preview";

        public const string Custom_PDF2Word = "PDF_to_Word";
        public const string Custom_PDF2Excel = "PDF_to_Excel";
        public const string Custom_PDF2PPT = "PDF_to_PPT";
        public const string Custom_PDF2IMG = "PDF_to_Image";
        public const string Custom_PDF2CAD = "PDF_to_CAD";
        public const string Custom_PDFAddWaterMark = "Add_Watermark_to_PDF";
        /// <summary>
        /// Shares "PDF_Rotation" with Custom_EventName_CvtPDFRotation.
        /// </summary>
        public const string Custom_PDFRotation = "PDF_Rotation";
        public const string Custom_PDFPrew_Save = "Save_PDF_Preview";

        public const string Custom_PDFImageExtraction = "PDF_Image_Extraction";
        public const string Custom_PDFPrew_Print = "Print_PDF_Preview";
        public const string Custom_PDFEdit_Print = "Print_PDF_Edit";
        public const string Custom_AddPage = "Insert_Page";
        /// <summary>
        /// Custom_PDFEncrypt, Custom_PDFMerge, Custom_PDFSplit and Custom_PDFDecrypt repeat the
        /// values of the matching Custom_EventName_ constants, so editing one member of a pair
        /// without the other makes them differ.
        /// </summary>
        public const string Custom_PDFEncrypt = "PDF_Encryption";
        public const string Custom_PDFMerge = "PDF_Merge";
        public const string Custom_PDFSplit = "PDF_Split";
        public const string Custom_PDFDecrypt = "PDF_Decryption";
        public const string Custom_DeletePage = "Delete_Page";
        public const string Custom_ResortPage = "Page_Sorting";
        public const string Custom_VipPurchase = "VIP_Purchase";
        public const string Custom_AppLaunch = "App_Launch";

        /**PDF添加水印操作相关*/
        public const string Custom_PDFCloseWaterMark = "Close_Watermark_Window";
        public const string Custom_PDFCancelWaterMark = "Cancel_Watermark_Window";
        public const string Custom_PDFConfigWaterMark = "Set_Watermark_Window";

        /*功能限制**/
        public const string Custom_FuctionLimit = "Restriction_Popup";
        public const string Custom_FuctionLimit_Complet = "Completion_Popup";
        /// <summary>
        /// Only the label is defined here; the value mentions a 2M size limit that nothing in this
        /// class checks.
        /// </summary>
        public const string Custom_FuctionLimit_Error = "Size_exceeds_2M";


        //事件（功能）
        public const string Custom_ActionType_SwitchWord2PDF = "Switch_Word_to_PDF";
        public const string Custom_ActionType_SwitchExcel2PDF = "Switch_Excel_to_PDF";
        public const string Custom_ActionType_SwitchPPT2PDF = "Switch_PPT_to_PDF";
        public const string Custom_ActionType_SwitchIMG2PDF = "Switch_Image_to_PDF";
        public const string Custom_ActionType_SwitchOFD2PDF = "Switch_OFD_to_PDF";
        public const string Custom_ActionType_SwitchCAD2PDF = "Switch_CAD_to_PDF";
        public const string Custom_ActionType_SwitchCAJ2PDF = "Switch_CAJ_to_PDF";
        public const string Custom_ActionType_SwitchHTML2PDF = "Switch_HTML_to_PDF";

        public const string Custom_ActionType_SwitchPDF2Word = "Switch_PDF_to_Word";
        public const string Custom_ActionType_SwitchPDF2Excel = "Switch_PDF_to_Excel";
        public const string Custom_ActionType_SwitchPDF2PPT = "Switch_PDF_to_PPT";
        public const string Custom_ActionType_SwitchPDF2IMG = "Switch_PDF_to_Image";

        public const string Custom_ActionType_SwitchPDF2Water = "Switch_PDF_Watermark";
        public const string Custom_ActionType_SwitchPDFImageExtraction = "Switch_PDF_Image_Extraction";
        public const string Custom_ActionType_SwitchPDFRotation = "Switch_PDF_Rotation";
        public const string Custom_ActionType_AddFile_FileBrowser = "Add_File_Select";
        public const string Custom_ActionType_AddFile_FileDrop = "Add_File_DragDrop";
        public const string Custom_ActionType_AddFile_RightKey = "Add_File_Right_Click_Menu";
        public const string Custom_ActionType_ClearList = "Clear_List";
        public const string Custom_ActionType_DeleteFile = "Delete_File";
        public const string Custom_ActionType_Convert = "Convert";
        public const string Custom_ActionType_BeforeConversion = "File_Processing_Before_Conversion";
        public const string Custom_ActionType_Save = "Save";
        public const string Custom_ActionType_Print = "Print";
        public const string Custom_ActionType_Merge = "Merge";
        public const string Custom_ActionType_Split = "Split";
        public const string Custom_ActionType_Drag2Resort = "Drag_to_Sort";
        public const string Custom_ActionType_OpenDirectly = "Double_Click_to_Open";
        public const string Custom_ActionType_EnterVipPage = "Enter_VIP";
        public const string Custom_ActionType_FinishPurchase = "Purchase_Completed";
        public const string Custom_ActionType_PurchaseCancel = "Purchase_Canceled";
        public const string Custom_ActionType_Extract = "Extract";

        //事件(状态)
        public const string Custom_ActionStatus_Begin = "Begin";
        public const string Custom_ActionStatus_Failed = "Failed";
        public const string Custom_ActionStatus_Finish = "Finish";
        public const string Custom_ActionStatus_Cancel = "Cancel";
        public const string Custom_ActionStatus_FinishWithNoVIP = "Finish_Non_VIP_User";


        //事件(点击转换)
        public const string Click_Trans = "Click_Convert";
        public const string Click_Split = "Click_Split";
        public const string Click_Merg = "Click_Merge";
        public const string Click_Delt = "Click_Delete";
        public const string Click_Export = "Click_Extract";

        //点击所邮件事件
        public const string PDFEdit_Click = "PDF_Edit_Operation";
        public const string PDFEdit_Loction = "PDF_Edit";

        //点击添加按钮操作
        public const string PDFEdit_AddFile = "Operation";
        public const string PDFEdit_Edit = "Edit";

        public const string Track_Purchase_Directly = "Direct_Purchase";

        //文件预览页面
        public const string Track_PreviewFile = "Preview_File";
        public const string Track_dirct_Login = "Direct_Login";
        public const string Track_BuyNow_Button = "Click_BuyNow";


        public const string Custom_ActionType_SelectAll = "Select_All";
        public const string Custom_ActionType_UnSelection = "Invert_Selection";
        public const string Custom_ActionType_inputPage = "Input";
        /// <summary>
        /// From here the constants label service steps and failures, such as uploads, downloads,
        /// parsing and page-count errors, rather than user clicks.
        /// </summary>
        public const string Custom_ActionType_UploadQiniuCloud = "Upload_to_Qiniu_Cloud";
        public const string Custom_ActionType_DownloadFileError = "Download_File_Failed";
        public const string Custom_ActionType_ParsingException = "Conversion_Interface_Data_Parsing_Exception";
        public const string Custom_ActionType_GetConversionProgress = "Failed_to_Get_Conversion_Progress";
        public const string Custom_ActionType_AddWatermarkWater = "Add_Watermark_Exception";
        public const string Custom_ActionType_ExtractPageNumber = "Extract_Page_Number_Exception";
        public const string Custom_ActionType_ConvertByAspose = "Aspose_Conversion_to_Word_Failed";

        /// <summary>
        /// These three constants have no Custom_ prefix, but they belong to the same set of failure
        /// labels.
        /// </summary>
        public const string ProgressQueryInterfaceDataParsingError = "Progress_Query_Interface_Data_Parsing_Error";
        public const string ProgressQueryFailed = "Progress_Query_Interface_Returned_Failure";
        public const string TheAdapterReturnedNull = "Conversion_Interface_Returned_Null_Data";

        public const string GetDocPageCountError = "Get_Page_Count_Exception";
        public const string CloseDocError = "Close_Document_Exception";
        /// <summary>
        /// A new name is added as another const here; giving it a string already in use makes the
        /// two indistinguishable to whatever receives them.
        /// </summary>
        public const string Translation = "Document_Translation";
        public const string TranslationWord = "Word_Translation";
    }
}
