using System.Windows;
using System.Windows.Media;

namespace Photooptimizer.classes
{
    /// <summary>
    /// The editor of the running tool: while set on the picture view, it draws the view (image at
    /// 0,0 in the displayed size) and gets the keys pressed in it ("F1", "F5", ...).
    /// </summary>
    public interface IOutputEventListener
    {
        void OnRender(DrawingContext dc, Size renderSize);
        void ExecuteShortCut(string sCommand);
    }
}
