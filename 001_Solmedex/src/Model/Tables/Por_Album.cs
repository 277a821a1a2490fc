/*
 * Album data held as plain properties; Album_PicCount and Album_FirstPicture are stored values,
 * and nothing in this class derives them from Por_AlbumImage objects.
 */
namespace Solmedex.Model.Tables
{
    public class Por_Album
    {
        public long Album_ID { get; set; }
        public long Album_Company_Ref { get; set; }
        /// <summary>
        /// Nullable branch reference, while the company reference is required.
        /// </summary>
        public long? Album_Branch_Ref { get; set; }
        public string Album_Name { get; set; }
        public bool Album_Active { get; set; }
        public long Album_Visit { get; set; }
        public string Album_FirstPicture { get; set; }
        public int Album_PicCount { get; set; }
    }
}
