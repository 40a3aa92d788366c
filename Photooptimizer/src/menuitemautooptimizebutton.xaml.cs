/*
 * Opens the auto-optimize selection window beside this control, positioned relative to the main
 * window. The window is not created here: OptimizeSelectionWindow must be set before the first
 * click.
 */
using System;
using System.Windows;
using Photooptimizer.classes;
using Photooptimizer.classes.utils;
using System.Windows.Controls;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using Common;

namespace Photooptimizer
{
    /// <summary>
    /// Interaktionslogik für menuItemAutoOptimizeButton.xaml
    /// </summary>
    public partial class menuItemAutoOptimizeButton : UserControl
    {
        public menuItemAutoOptimizeButton()
        {
            InitializeComponent();
        }

        public OptimizeSelection OptimizeSelectionWindow
        {
            get;
            set;
        }

        #region EventHandler
        private void AutoOptimizeDropDownClick(object sender, EventArgs e)
        {
            // Takes the point at the control's left edge, halfway down, and converts it via screen
            // coordinates into main-window coordinates.
            Point p = MainWindow.Instance.PointFromScreen(this.PointToScreen(new Point(0, this.ActualHeight / 2.0)));
            // bUp is true when that point lies below half of the main window's Height; with Height
            // 800, p.Y 500 gives true and 300 gives false.
            bool bUp = (p.Y > MainWindow.Instance.Height / 2.0);

            OptimizeSelectionWindow.HandleShowModal(p, bUp);
        }
        #endregion
    }
}
