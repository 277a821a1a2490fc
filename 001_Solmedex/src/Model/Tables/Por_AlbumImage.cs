/*
 * One image entry whose AlbumImage_Album_Ref is a plain long, with no object reference to a
 * Por_Album.
 */
namespace Solmedex.Model.Tables
{
    public class Por_AlbumImage
    {
        public long AlbumImage_ID { get; set; }
        public long AlbumImage_Album_Ref { get; set; }
        public string AlbumImage_Title { get; set; }
        public string AlbumImage_Path { get; set; }
    }
}
