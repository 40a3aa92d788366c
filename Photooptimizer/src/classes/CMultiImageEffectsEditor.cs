using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Image effect on several selected images: the tool menu's effects panel picks the effect,
    /// which the main window then runs as a batch. After each batch the panel is opened again for
    /// the next effect.
    /// </summary>
    public class CMultiImageEffectsEditor : ILiveImageEffectsActionHandler
    {
        private toolMenu m_ToolMenu;
        private MainCommands m_Command;

        public CMultiImageEffectsEditor(MultiPictureViewer multiPictureViewer, toolMenu toolMenu)
        {
            m_ToolMenu = toolMenu;
        }

        public void Init(MainCommands command)
        {
            m_Command = command;
            ReInit();
        }

        public void ReInit()
        {
            // No single image: the panel gets no uri and is told that several images are selected.
            m_ToolMenu.getItem(m_Command).startPanelHandler(m_Command, this, null, true);
        }

        /// <summary>
        /// The selected images show no preview; the panel hands the chosen effect to the batch.
        /// </summary>
        public void UpdateImageEffectsAction(string sEffectUri, bool bInvalidateControls)
        {
        }

        public void EndInit(bool bBreak)
        {
        }
    }
}
