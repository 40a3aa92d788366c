// Stand-in of Portal.Portal, Portal.Album and Portal.AlbumList from the maker's portal library (sign-in and upload
// services): a service account with its photo albums. No network: nothing is signed in to or uploaded.
using System.Collections.Generic;

namespace Portal
{
    public class Portal
    {
    }

    public class Album
    {
        public Album(string name)
        {
            Name = name;
        }

        public string Name { get; }
    }

    public class AlbumList : List<Album>
    {
    }
}
