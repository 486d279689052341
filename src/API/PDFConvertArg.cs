using PDFConverter.Enums;
using PDFConverter.Models;
using System.Collections.Generic;

namespace PDFConverter.API
{
    /// <summary>
    /// 转换/处理参数: what a worker (ConvertAPIBase) is given for one task.
    /// </summary>
    public partial class PDFConvertArg
    {
        /// <summary>任务标识</summary>
        public int TaskID { get; set; }

        public ConvertType ConvertType { get; set; }

        /// <summary>输入文件 (the decrypted or prepared copy when there is one)</summary>
        public string FileFullPath { get; set; }

        /// <summary>源文件名 (无扩展名)</summary>
        public string FileNameWithoutExtension { get; set; }

        /// <summary>保存文件夹</summary>
        public string SavePath { get; set; }

        /// <summary>输出扩展名, without the leading dot</summary>
        public string OutPutExtension { get; set; }

        /// <summary>转换服务的参数类型 (the output extension)</summary>
        public string Arg_Type { get; set; }

        /// <summary>转换服务地址</summary>
        public string ConvertURL { get; set; }

        public int TotalPage { get; set; }

        public SelectPageModel SelectPageModel { get; set; }

        /// <summary>每页的旋转角度</summary>
        public List<int> PdfPageRotateList { get; set; }

        public int RotateAngle { get; set; }

        /// <summary>加密/打开密码</summary>
        public string userPassword { get; set; }

        /// <summary>水印设置</summary>
        public PDFWaterToolModel waterSetModel { get; set; }
    }
}
