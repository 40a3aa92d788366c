/*
 * Connects the export wizard to Facebook. Its client credentials, callback and scope are read from
 * the application's static strings, with an empty string if one is not set. Each portal operation
 * first checks that the given portal is a Facebook portal and throws otherwise. getOrCreateAlbum
 * reuses an existing album with a matching name before creating one. UploadPhoto passes the
 * photo's URI as a string to the portal's upload call.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Xml.Serialization;
using Photooptimizer.Interop.classes;
using System.Windows;
using Portal;
using Portal.Picasa;
using Portal.Facebook;

namespace Photooptimizer.wizard.classes
{
    public class FacebookUploader : IUploader
    {
        #region IUploader Members

        public string PortalName
        {
            get
            {
                return "facebook";
            }
        }

        /// <summary>
        /// The callback address for approving
        /// your application access to a user's facebook account.
        /// </summary>
        public string CallbackURL
        {
            get
            {
                // The second argument is the fallback, so an unconfigured key yields an empty
                // string rather than null.
                return PoApp.Instance.LoadStaticString("FACEBOOK_APP_CALLBACK_URL", "");
            }
        }


        /// <summary>
        /// The consumer key for your application from facebook.
        /// </summary>
        public string ClientID
        {
            get
            {
                return PoApp.Instance.LoadStaticString("FACEBOOK_APP_KEY", "");
            }
        }


        /// <summary>
        /// The consumer secret from facebook
        /// </summary>
        public string ClientSecret
        {
            get
            {
                return PoApp.Instance.LoadStaticString("FACEBOOK_APP_SECRET", "");
            }
        }

        /// <summary>
        /// The facebook app scope
        /// </summary>
        public string ClientScope
        {
            get
            {
                return PoApp.Instance.LoadStaticString("FACEBOOK_APP_CLIENT_SCOPES", "");
            }
        }

        public AlbumList getAlbumList(Portal.Portal portal)
        {
            // A null portal also fails the is test, so it throws the same exception.
            if (!(portal is Portal.Facebook.Facebook))
                throw new Exception("portal is not a facebook portal");

            // Albums are requested for the "me" identifier, which getOrCreateAlbum also uses.
            return ((Portal.Facebook.Facebook)portal).GetAlbumList("me");
        }

        public Portal.Album getOrCreateAlbum(Portal.Portal portal, string albumname)
        {
            if (!(portal is Portal.Facebook.Facebook))
                throw new Exception("portal is not a facebook portal");

            Portal.Facebook.Facebook p = (Portal.Facebook.Facebook)portal;
            AlbumList albums = p.GetAlbumList("me");
            // The first album whose name matches, ignoring case, is returned; "Holiday" matches
            // "holiday". A new album is created only when none match.
            foreach (Portal.Album a in albums)
                if (a.Name.Equals(albumname, StringComparison.OrdinalIgnoreCase))
                    return a;
            return p.CreateAlbum(albumname);
        }


        /// <summary>
        /// Uploads a photo to facebook.
        /// </summary>
        public Peru.Uri UploadPhoto(Portal.Portal portal, Peru.Uri uri, string title, string description, string albumId)
        {
            if (!(portal is Portal.Facebook.Facebook))
                throw new Exception("portal is not a facebook portal");

            Portal.Facebook.Facebook f = (Portal.Facebook.Facebook)portal;
            // The title and album id are forwarded with the photo.
            f.UploadPhoto(uri.ToString(), title, albumId);
            return null;
        }

        public int MaxImageSize
        {
            get { return 1024; }
        }

        public Uri IconUri
        {
            get
            {
                // The assembly's short name forms a pack-style component URI so the icon resolves
                // from this assembly's embedded resources.
                string assemblyname = System.Reflection.Assembly.GetExecutingAssembly().GetName().Name;
                // The relative path uses the pack component form, "/Name;component/…", with this
                // assembly's short name.
                return new Uri("/" + assemblyname + ";component/Resources/menu_export_icon_facebook.png", UriKind.Relative);
            }
        }

        public string HelpTopic
        {
            get { return ""; }
        }
        #endregion
    }
}
