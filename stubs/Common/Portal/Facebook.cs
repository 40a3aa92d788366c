// Stand-in of Portal.Facebook.Facebook from the maker's portal library: a plain stand-in with no network, which has
// no albums and uploads nothing.
namespace Portal.Facebook
{
    public class Facebook : Portal
    {
        public AlbumList GetAlbumList(string user)
        {
            return new AlbumList();
        }

        public Album CreateAlbum(string name)
        {
            return new Album(name);
        }

        public void UploadPhoto(string uri, string title, string albumId)
        {
        }
    }
}
