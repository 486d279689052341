// Stand-in for the outside library obox.poco, which no registry serves: the report descriptor
// that the console tool fills and writes as JSON, with the members its caller sets.
using System;

namespace obox.poco
{
    public class ReportFileInfo
    {
        public string FileId { get; set; }

        public string FileName { get; set; }

        public string FilePath { get; set; }

        public int CreateDay { get; set; }

        public DateTime CreateTime { get; set; }
    }
}
