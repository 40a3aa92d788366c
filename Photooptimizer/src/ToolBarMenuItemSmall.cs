using System.ComponentModel;
using System.Windows.Controls;
using Photooptimizer.classes;

namespace Photooptimizer
{
    /// <summary>
    /// A user tool button of the toolbar. Its click is a toolbar action.
    /// </summary>
    public class ToolBarMenuItemSmall : menuItemSmall
    {
        public ToolBarMenuItemSmall() : base(false)
        {
            this.MouseDown += (sender, e) => MainWindow.Instance.HandleMainCommands(MainCommand, true);
        }

        /// <summary>
        /// Sets the command and, as for every menu entry, its enabled state.
        /// </summary>
        public new MainCommands MainCommand
        {
            get { return base.MainCommand; }
            set
            {
                base.MainCommand = value;
                if (!DesignerProperties.GetIsInDesignMode(this)) this.SetBinding(UserControl.IsEnabledProperty, MainWindow.Instance.getBindingFromCommand(value));
            }
        }
    }
}
