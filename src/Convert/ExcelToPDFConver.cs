/*
 * Derives from Converter and overrides its protected Convert hook. It also declares a static
 * ExportPDF taking a target path, a DataTable and an optional HorV string.
 */
using Aspose.Cells;
using GlobalConfig.Enums;
using System;
using System.Data;
using Aspose.Cells.Rendering;
using PDFConverter.Enums;
using PDFConverter.Helper;
using System.Windows;

namespace PDFConverter.Convert
{
    public class ExcelToPDFConver : Converter
    {

        public static void ExportPDF(string localFilePath, DataTable dtSource, string HorV = null)
        {

        }

        protected override void Convert()
        {

        }
    }
}
