/*
 * Combines the trial limits with shared string constants for file dialogs, extensions, tracking
 * labels, file-name timestamps, a folder name and password-error text. Both limit properties are
 * evaluated on every read, in a fixed order: the Torlavex_JiaoFang_Lite platform first, then the
 * custom-trial flag, then the defaults. The platform comes from AppManager.Current.AppInfo, not
 * from ApplicationInformation.Platform.
 */
using Torlavex.AppBase;
using Torlavex.Models.App;
using PDFConverter.Properties;

namespace PDFConverter
{
    static class Constants
    {
        private const int CustomTrialPageLimit = 2;
        private const int CustomTrialCountLimit = 1;
        /// <summary>
        /// Returns 1 for Torlavex_JiaoFang_Lite, 2 when custom trial limits are on, and 5
        /// otherwise. The platform check wins even if custom limits are enabled.
        /// </summary>
        public static int ConvertLimitNum
        {
            get
            {
               
                if (AppManager.Current.AppInfo.Platform == PublishPlatform.Torlavex_JiaoFang_Lite)
                {
                    return  1;
                }
                else if (TorlavexApp.Instance.UseCustomTrialLimits)
                {
                    return CustomTrialPageLimit;
                }
                else
                {
                    return 5;
                }
            }
        }

        /// <summary>
        /// Returns 1 for Torlavex_JiaoFang_Lite, 1 when custom trial limits are on, and 2
        /// otherwise.
        /// </summary>
        public static int ConvertNumberOfTrials
        {
            get
            {
                
                if (AppManager.Current.AppInfo.Platform == PublishPlatform.Torlavex_JiaoFang_Lite)
                {
                    return 1;
                }
                else if (TorlavexApp.Instance.UseCustomTrialLimits)
                {
                    return CustomTrialCountLimit;
                }
                else
                {
                    return 2;
                }
            }
        }

        public const string Filter_PDF = "PDF(*.pdf)|*.pdf";
        /// <summary>
        /// In a dialog filter, the text before the pipe is the label and the text after it is a
        /// semicolon-separated list of patterns.
        /// </summary>
        public const string Filter_PDF_OFD = "pdf&ofd&caj(*.pdf,*.ofd,*.caj) | *.pdf; *.ofd; *.caj";
        public const string FileExtension_PDF = ".pdf";
        public const string FileExtension_OFD = ".ofd";
        public const string FileExtension_CAJ = ".caj";
        public const string BuriedPointText_Edit_OpenFile = "PDF-编辑--打开文件";
        public const string BuriedPointText_Edit_Use = "使用编辑功能";
        /// <summary>
        /// 保存文件名时间格式化字符串  月-日-时-分-秒
        /// </summary>
        public const string StringFormat_DefaultDateTime = "MM-dd-HH-mm-ss";
        public const string FolderName_DecryptedFiles = "DecryptedFiles";

        public const string Message_BadUserPassword = "Bad user password";
        public const string Message_OwnerPassword = "owner password";
        public const string Message_InvalidPassword = "password is invalid";
    }
}
