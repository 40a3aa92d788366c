using System.Windows.Controls;
using Photooptimizer.classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.ToolMenuPanels
{
    /// <summary>
    /// Sub-menu panel of the circle tools (teeth bleaching, remove spot, clone area). It opens the
    /// tool's popup with the parameters and the editor, and passes the editor's steps on to it so
    /// its undo button follows them.
    /// </summary>
    public class CircleActionPanel : UserControl
    {
        private BleachingPopupWindow m_BleachingPopupWindow;
        private RemoveSpotPopupWindow m_RemoveSpotPopupWindow;

        public void startPanelHandler(MainCommands command, PO_CommandParamInfoObject paramInfo, ILiveCircleToolActionHandler liveCircleToolActionHandler)
        {
            switch (command)
            {
                case MainCommands.bleaching_tooth:
                    m_BleachingPopupWindow = new BleachingPopupWindow();
                    m_BleachingPopupWindow.InitParams(paramInfo);
                    m_BleachingPopupWindow.HandleShowModal(liveCircleToolActionHandler);
                    break;

                case MainCommands.removespot:
                    m_RemoveSpotPopupWindow = new RemoveSpotPopupWindow();
                    m_RemoveSpotPopupWindow.InitParams(paramInfo);
                    m_RemoveSpotPopupWindow.HandleShowModal(liveCircleToolActionHandler);
                    break;

                case MainCommands.clonearea:
                    CloneAreaPopupWindow cloneAreaPopupWindow = new CloneAreaPopupWindow();
                    cloneAreaPopupWindow.InitParams(paramInfo);
                    cloneAreaPopupWindow.HandleShowModal(liveCircleToolActionHandler);
                    break;
            }
        }

        /// <summary>
        /// Called by the editor after each step and undo; the clone area popup has no undo button.
        /// </summary>
        public void UpdateControls()
        {
            if (m_BleachingPopupWindow != null)
                m_BleachingPopupWindow.UpdateControls();
            if (m_RemoveSpotPopupWindow != null)
                m_RemoveSpotPopupWindow.UpdateControls();
        }
    }
}
