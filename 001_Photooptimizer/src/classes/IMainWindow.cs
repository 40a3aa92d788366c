using Photooptimizer.classes;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// What the file list and the folder tree report to the main window. It names the program's
    /// tree item, so it lives with the program rather than in the interop library.
    /// </summary>
    public interface IMainWindow
    {
        void onStartFileListBoxProgressIndicator();

        /// <summary>
        /// nFileCount is the number of files the list holds once filled.
        /// </summary>
        void onFileListViewFillCompleted(int nFileCount);
    }
}
