/*
 * One downloadable entry under a group reference; Download_Count is a stored long with no
 * increment logic here.
 */
namespace Solmedex.Model.Tables
{
    public class Por_Download
    {
        public long Download_ID { get; set; }
        public long Download_DownloadGroup_Ref { get; set; }
        public string Download_Title { get; set; }
        public string Download_Path { get; set; }
        public long Download_Count { get; set; }
    }
}
