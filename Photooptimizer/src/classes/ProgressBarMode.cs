namespace Photooptimizer.classes
{
    /// <summary>
    /// How MainWindow.ShowMainProgress shows a running command: circle shows the batch progress
    /// bar, none only the wait cursor.
    /// </summary>
    public enum ProgressBarMode
    {
        none,
        circle
    }
}
