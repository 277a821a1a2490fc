/*
 * Group record with a required company reference and a nullable branch reference, plus a name and
 * an active flag.
 */
namespace Solmedex.Model.Tables
{
    public class Por_DownloadGroup
    {
        public long DownloadGroup_ID { get; set; }
        public long DownloadGroup_Company_Ref { get; set; }
        public long? DownloadGroup_Branch_Ref { get; set; }
        public string DownloadGroup_Name { get; set; }
        public bool DownloadGroup_Active { get; set; }
    }
}
