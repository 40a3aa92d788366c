namespace Photooptimizer.classes
{
    /// <summary>
    /// Implemented by the main window, which hands itself as the provider of the listed files to
    /// the upload and wallpaper wizards.
    /// </summary>
    public interface IFileListInfoProvider
    {
    }
}
