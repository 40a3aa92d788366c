namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// What the file list reports to the main window while it fills.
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
