/*
 * Implements IUploader for a portal that must be a Picasa instance, and reads the app callback
 * URL, key and secret from static strings each time those properties are read. Each album and
 * upload method checks the portal type and throws if it is not Picasa. It then casts the portal
 * and hands the work to the Picasa portal's own album listing, album creation or photo upload.
 */
using System;
using System.Drawing.Drawing2D;
using System.Drawing.Imaging;
using Peru;
using Portal;
using Portal.Picasa;

namespace Photooptimizer.wizard.classes
{
    class PicasaUploader : IUploader
    {
        public string PortalName { get { return "picasa"; } }
        public string CallbackURL { get { return Photooptimizer.Interop.classes.PoApp.Instance.LoadStaticString("PICASA_APP_CALLBACK_URL", ""); } }
        public string ClientID { get { return Photooptimizer.Interop.classes.PoApp.Instance.LoadStaticString("PICASA_APP_KEY", ""); } }
        public string ClientSecret { get { return Photooptimizer.Interop.classes.PoApp.Instance.LoadStaticString("PICASA_APP_SECRET", ""); } }
        public string ClientScope { get { return ""; } }
        /// <summary>
        /// Returns the first listed album whose name matches ignoring case by ordinal rules, so
        /// "Trip" finds "TRIP". A new album is created only when no name matches.
        /// </summary>
        public Album getOrCreateAlbum(Portal.Portal portal, string albumname)
        {
            if (!(portal is Picasa))
                throw new Exception("portal is not a picasa portal");
            Picasa p = (Picasa)portal;
            AlbumList aList = p.GetAlbumList();
            foreach (Album a in aList)
            {
                if (a.Name.Equals(albumname, StringComparison.OrdinalIgnoreCase))
                    return a;
            }
            return p.CreateAlbum(albumname, "");
        }
        /// <summary>
        /// The file URI is converted to a native path before upload, and the method always returns
        /// null, so callers get no URI for the uploaded photo.
        /// </summary>
        public Peru.Uri UploadPhoto(Portal.Portal portal, Peru.Uri uri, string title, string description, string albumId)
        {
            if (!(portal is Picasa))
                throw new Exception("portal is not a picasa portal");
            Picasa picasa = (Picasa)portal;
            picasa.UploadPhoto(Peru.Pathes.UriToNativePath(uri), title, description, albumId);
            return null;
        }
        public AlbumList getAlbumList(Portal.Portal portal)
        {
            if (!(portal is Picasa))
                throw new Exception("portal is not a picasa portal");
            Picasa picasa = (Picasa)portal;
            return picasa.GetAlbumList();
        }
        public int MaxImageSize { get { return 1024; } }
        public System.Uri IconUri { get { return new System.Uri("/Photooptimizer;component/Resources/menu_export_icon_picasa.png", UriKind.Relative); } }
        public string HelpTopic { get { return Photooptimizer.classes.Globals.HelpIDExportPicasa; } }
    }
}
