namespace Photooptimizer.classes
{
    /// <summary>
    /// The file list as the list's layout control and the main window drive it.
    /// </summary>
    public interface IFileListBox
    {
        void ClearFileList();
        void ChangeVisualMode(int nMode);
    }
}
