// Stand-in of Portal.Picasa.Picasa from the maker's portal library: a plain stand-in with no network, which has no
// albums and uploads nothing.
namespace Portal.Picasa
{
    public class Picasa : Portal
    {
        public AlbumList GetAlbumList()
        {
            return new AlbumList();
        }

        public Album CreateAlbum(string name, string description)
        {
            return new Album(name);
        }

        public void UploadPhoto(string nativePath, string title, string description, string albumId)
        {
        }
    }
}
