/*
 * Uses Aspose.Cells to detect whether a workbook needs a password and to write an unprotected copy
 * of one. A license is loaded from an embedded base64 constant before detection.
 */
using Aspose.Cells;
using System;
using System.IO;

namespace PDFConverter.Helper
{
    public class ExcelPasswordHelper
    {
        public const string Base64Key = "<ASPOSE_LICENSE_BASE64>";

        public static void SetAsposeLicense()
        { 
            Aspose.Cells.License asposeCellsLic = new Aspose.Cells.License();
            asposeCellsLic.SetLicense(new MemoryStream(System.Convert.FromBase64String(Base64Key))); 
        }

        public static bool IsExcelFileEncrypted(string filePath)
        {
            SetAsposeLicense();
            try
            {
                var loadOption = new LoadOptions();
                loadOption.Password = "";
                var work = new Workbook(filePath, loadOption);
                bool needInputPassword = false;
                // Loading with an empty password succeeds for an open file. A non-null workbook
                // password or any load exception both report the file as needing a password.
                if (work.Settings.Password == null)
                    return needInputPassword;
                return true;
            }
            catch (Exception)
            {
                return true;
            }
        }

        public static (bool success,string targetFile) DecryptExcelFile(string filePath,string password, string savePath)
        {
            try
            {
                // Copying first makes the call fail when savePath already exists, because
                // File.Copy does not overwrite. Any exception during the copy, load or save
                // returns (false, null).
                System.IO.File.Copy(filePath, savePath);
                var loadOption = new LoadOptions();
                loadOption.Password = password;
                var work = new Workbook(filePath, loadOption);
                work.Settings.Password = null;
                work.Save(savePath);
                return (true, savePath);
            }
            catch (Exception e)
            {
                return (false, null);
            }
        }

        public static (bool success, string targetFile) EncrypteExcelFile(string filePath, string password, string savePath)
        {
            return (false, null);
        }
    }
}
