using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Photooptimizer.printing.classes
{
    /// <summary>
    /// Spans the grid of a print layout and draws a thin cutting line through the middle of each
    /// spacer row and column (the Auto-sized ones between the pictures).
    /// </summary>
    public class GridlinesControl : FrameworkElement
    {
        protected override void OnRender(DrawingContext dc)
        {
            Grid grid = Parent as Grid;
            if (grid == null)
                return;
            Pen pen = new Pen(Brushes.LightGray, 0.5);
            double fY = 0;
            foreach (RowDefinition row in grid.RowDefinitions)
            {
                if (row.Height.IsAuto)
                    dc.DrawLine(pen, new Point(0, fY + row.ActualHeight / 2), new Point(ActualWidth, fY + row.ActualHeight / 2));
                fY += row.ActualHeight;
            }
            double fX = 0;
            foreach (ColumnDefinition column in grid.ColumnDefinitions)
            {
                if (column.Width.IsAuto)
                    dc.DrawLine(pen, new Point(fX + column.ActualWidth / 2, 0), new Point(fX + column.ActualWidth / 2, ActualHeight));
                fX += column.ActualWidth;
            }
        }
    }
}
