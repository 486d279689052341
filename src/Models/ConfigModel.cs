/*
 * Plain settings record with a free-time count and a first-launch time kept as text.
 */
namespace PDFConverter.Models
{
    public class ConfigModel
    {
        public int FreeTime { get; set; }
        public string FirstLaunchTime { get; set; }
    }
}
