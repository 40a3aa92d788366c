namespace Photooptimizer.wizard.classes
{
    /// <summary>
    /// A web portal the upload wizard can send images to: its sign-in values, its albums, the
    /// upload of one image, and how the wizard shows it.
    /// </summary>
    public interface IUploader
    {
        string PortalName { get; }
        string CallbackURL { get; }
        string ClientID { get; }
        string ClientSecret { get; }
        string ClientScope { get; }

        Portal.Album getOrCreateAlbum(Portal.Portal portal, string albumname);
        Peru.Uri UploadPhoto(Portal.Portal portal, Peru.Uri uri, string title, string description, string albumId);
        Portal.AlbumList getAlbumList(Portal.Portal portal);

        /// <summary>
        /// Largest image edge in pixels the portal accepts.
        /// </summary>
        int MaxImageSize { get; }
        System.Uri IconUri { get; }
        string HelpTopic { get; }
    }
}
