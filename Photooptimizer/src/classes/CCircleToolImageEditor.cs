using System;
using System.Windows;
using System.Windows.Input;
using System.Windows.Media;
using Photooptimizer.Interop.classes;
using Photooptimizer.ToolMenuPanels;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Base of the circle tools (teeth bleaching, remove spot, clone area): a circle of the radius
    /// chosen in the popup follows the mouse, and a click applies the tool there. The processor
    /// keeps the steps, so undo and the end of the tool go to it.
    /// </summary>
    public class CCircleToolImageEditor : CBaseImageEditor, IOutputEventListener, ILiveCircleToolActionHandler
    {
        protected MainCommands m_Command;
        private CircleActionPanel m_CircleActionPanel;
        /// <summary>
        /// Radius in view units, as the circle is drawn.
        /// </summary>
        protected double m_fRadius;
        protected Point m_MousePoint;

        public CCircleToolImageEditor(IPictureView pictureView, IInputElement inputElement, MainCommands command) :
            base(pictureView, inputElement)
        {
            m_Command = command;
            m_fRadius = 0;
            // An X of -1 marks a point as unset.
            m_MousePoint.X = -1;
        }

        public void Init(CircleActionPanel panel)
        {
            m_CircleActionPanel = panel;
            m_PictureView.ImageProcessorObject().CircleTool_Init((ulong)m_Command);
        }

        public override int EndInit(bool bBreak)
        {
            return (int)m_PictureView.ImageProcessorObject().CircleTool_EndInit((ulong)m_Command, !bBreak);
        }

        public int UpdateRadius(double fRadius)
        {
            m_fRadius = fRadius;
            m_PictureView.doInvalidateVisual();
            return 0;
        }

        public void Undo()
        {
            m_PictureView.ImageProcessorObject().CircleTool_UndoLastStep((ulong)m_Command);
            HandleStepDone();
        }

        public int GetUndoCount()
        {
            return m_PictureView.ImageProcessorObject().CircleTool_GetMarkerCount((ulong)m_Command);
        }

        /// <summary>
        /// Applies the tool to the circle around the point; nMode tells the processor which part
        /// of the tool this is. Centre and radius go to the processor in pixels of the real image.
        /// </summary>
        protected void DoCircleFunction(int nMode, Point point)
        {
            double fScale = ImageScale();
            m_PictureView.ImageProcessorObject().CircleTool_DoCircleFunction((ulong)m_Command, nMode, point.X * fScale, point.Y * fScale, m_fRadius * fScale);
        }

        /// <summary>
        /// Shows the changed image and lets the popup enable its undo button.
        /// </summary>
        protected void HandleStepDone()
        {
            UpdatePreviewImage((int)PoRawImage.ImageType.imageScaled);
            if (m_CircleActionPanel != null)
                m_CircleActionPanel.UpdateControls();
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            if (isPointOnPicture(mousePoint))
            {
                // Each click is one step that undo can take back.
                m_PictureView.ImageProcessorObject().CircleTool_MarkActualStep((ulong)m_Command);
                DoCircleFunction(0, mousePoint);
                HandleStepDone();
            }
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            m_MousePoint = e.GetPosition(m_InputElement);
            m_PictureView.doInvalidateVisual();
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            base.OnRender(dc, renderSize);
            if (m_MousePoint.X >= 0 && isPointOnPicture(m_MousePoint))
            {
                dc.DrawEllipse(null, new Pen(Brushes.White, 1), m_MousePoint, m_fRadius, m_fRadius);
            }
        }
    }
}
