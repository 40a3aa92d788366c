/*
 * Lets the user drag a circle over the shown picture and recolours the area inside it, live, with
 * a chosen colour. A press on the picture starts a drag (stNone to stCreateCircle), and moves
 * track the pointer. A release with a drag length of at least 3 view units fixes the circle
 * (stCircleReady); a shorter one returns to stNone. After that, each colour change scales the
 * centre and radius from view units to real-image pixels and sends them to the image processor's
 * live action. It then refreshes a cached buffer, which OnRender draws beneath the circle outline.
 * Init must run first so the scale factor matches the current image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Imaging;
using System.Windows.Input;
using System.Windows.Media;
using Common.Logging;
using Photooptimizer.Dialogs;
using Common.Logging.Interfaces;
using Common.Logging.Classes;
using Photooptimizer.Interop.classes;

namespace Photooptimizer.classes
{
    public class CEyeColorImageEditor : CBaseImageEditor, IOutputEventListener, ILiveEyeColorActionHandler
    {
        private static readonly Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();

        #region members

        private EyeColorPopupWindow m_EyeColorPopupWindow;
        /// <summary>
        /// Current step of the circle interaction; the mouse handlers and OnRender both branch on
        /// it.
        /// </summary>
        private toolStates m_ActualState;
        /// <summary>
        /// Drag start in view coordinates; X set to -1 marks that no drag is in progress.
        /// </summary>
        private Point m_MouseDownPoint;
        /// <summary>
        /// Last pointer position, updated on every move even when no drag is in progress.
        /// </summary>
        private Point m_MouseMovePoint;

        /// <summary>
        /// Processed image at view size. It stays null until the first update, and OnRender shows
        /// the view's own image while it is null.
        /// </summary>
        private WriteableBitmap m_BGImage;

        private enum toolStates
        {
            stNone,
            stCreateCircle,
            stCircleReady
        };

        private double m_fScaleFactor;
        /// <summary>
        /// Chosen colour as ARGB, sent with the circle.
        /// </summary>
        private int m_nColor;
        /// <summary>
        /// Centre and radius are kept in view units as dragged, and converted to real-image pixels
        /// only when sent in UpdateEye.
        /// </summary>
        private Point m_CirclePoint;
        private double m_fRadius;
        #endregion members

        public CEyeColorImageEditor(IPictureView pictureView, IInputElement inputElement) :
            base(pictureView, inputElement)
        {

            m_BGImage = null;
            m_EyeColorPopupWindow = null;
            m_MouseDownPoint.X = -1;
            m_MouseMovePoint.X = -1;
            m_fScaleFactor = 1;
            m_CirclePoint.X = -1;
            m_fRadius = 0;

         }

        ~CEyeColorImageEditor()
        {
        }

        /// <summary>
        /// Clearing m_BGImage makes the next HandleUpdateImage allocate a fresh buffer.
        /// m_ActualState is left unchanged here.
        /// </summary>
        new public void Reset()
        {
            m_MouseDownPoint.X = -1;
            m_MouseMovePoint.X = -1;
            m_fScaleFactor = 1;
            m_CirclePoint.X = -1;
            m_fRadius = 0;
            m_BGImage = null;
        }

        public override int EndInit(bool bBreak)
        {
            // bBreak is negated before it is passed, so a break sends false and a normal end sends
            // true.
            return m_PictureView.ImageProcessorObject().EndLiveAction(!bBreak);
        }

        public override void ExecuteShortCut(String sCommand)
        {
            // Only F1 and F5 are handled; any other command is ignored.
            switch (sCommand)
            {
                case "F1":
                    {
                        MainWindow.Instance.ShowHelp(Globals.HelpIDEyeColor);
                        break;
                    }
                case "F5":
                    {
                        MainWindow.Instance.HandleMainCommands(MainCommands.refresh, false);
                        break;
                    }
            }
        }

        public void Init(EyeColorPopupWindow eyeColorPopupWindow)
        {
            m_EyeColorPopupWindow = eyeColorPopupWindow;
            setState(toolStates.stNone);
            m_CirclePoint.X = -1;
            m_fRadius = 0;
            // View units per pixel of the real image.
            m_fScaleFactor = m_PictureView.getImageWidth() / m_PictureView.ImageProcessorObject().GetRealWidth();
            // A non-positive factor is only logged and nothing is corrected, so later divisions by
            // it in UpdateEye still use it.
            if (m_fScaleFactor <= 0)
                log.Error("got wrong scale factor ");
        }

        private void setState(toolStates newState)
        {
            m_ActualState = newState;
        }

        private void EnableControls()
        {
         }

        public void UpdateEyeColor_ColorAction(System.Drawing.Color color)
        {
            // Colour changes are forwarded at once, so with a ready circle the recolouring follows
            // each pick.
            m_nColor = color.ToArgb();
            UpdateEye();
        }

        /// <summary>
        /// Once a circle is ready, its centre and radius in pixels of the real image and the colour
        /// go to the live action.
        /// </summary>
        private void UpdateEye()
        {
            // Example: with factor 0.25, centre (100, 60) and radius 20 become (400, 240) and 80;
            // the casts truncate toward zero. Before a circle is ready, only the image is
            // refreshed.
            if (m_ActualState == toolStates.stCircleReady)
                m_PictureView.ImageProcessorObject().UpdateLiveAction_6i(4, (int)(m_CirclePoint.X / m_fScaleFactor), (int)(m_CirclePoint.Y / m_fScaleFactor), (int)(m_fRadius / m_fScaleFactor), m_nColor, 0, 0);
            HandleUpdateImage(true);
        }

        private void HandleUpdateImage(bool bGetNewImage)
        {
            // With bGetNewImage false, pixels are copied only when the buffer has just been
            // created.
            Boolean bUpdate = bGetNewImage;
            if (m_BGImage == null)
            {
                // Adding 0.5 before the cast rounds the view size to the nearest whole pixel. At
                // 96 dpi, one pixel equals one view unit.
                m_BGImage = new WriteableBitmap((int)(m_PictureView.getImageWidth() + 0.5),
                                                    (int)(m_PictureView.getImageHeight() + 0.5),
                                                    96,
                                                    96,
                                                    System.Windows.Media.PixelFormats.Bgra32,
                                                    null);

                bUpdate = true;
            }
            if (bUpdate == true)
            {
                // The back buffer must be locked while the processor writes into it. stride ×
                // height is its full byte count, passed so the write can be bounded. The dirty
                // rect covers the whole image so WPF re-reads it, and Unlock publishes the change.
                m_BGImage.Lock();
                int size = m_BGImage.BackBufferStride * m_BGImage.PixelHeight;
                m_PictureView.ImageProcessorObject().PutImageInBuffer((int)PoRawImage.ImageType.imageScaled, m_BGImage.BackBuffer, size, (int)(m_PictureView.getImageWidth() + 0.5), (int)(m_PictureView.getImageHeight() + 0.5));
                m_BGImage.AddDirtyRect(new System.Windows.Int32Rect(0, 0, (int)(m_PictureView.getImageWidth() + 0.5), (int)(m_PictureView.getImageHeight() + 0.5)));
                m_BGImage.Unlock();
            }
            // Invalidation is what makes OnRender run with the new buffer.
            m_PictureView.doInvalidateVisual();
        }

        /// <summary>
        /// Always returns true; the circle is accepted without further checks.
        /// </summary>
        private bool InitCircle(Point midPoint, double fRadius)
        {
            m_CirclePoint = midPoint;
            m_fRadius = fRadius;
            setState(toolStates.stCircleReady);
            UpdateEye();
            return true;
        }

        public override void OnLeftMouseDown(object sender, MouseButtonEventArgs e)
        {
            Point mousePoint = e.GetPosition(m_InputElement);
            // Presses outside the picture, or while not in stNone, change nothing but still
            // trigger a redraw.
            if (isPointOnPicture(mousePoint))
            {
                if (m_ActualState == toolStates.stNone)
                {
                    setState(toolStates.stCreateCircle);
                    m_MouseDownPoint = mousePoint;
                    // Setting the move point to the press point gives a zero-length drag until the
                    // first move. OnRender skips that because it needs a radius above 0.
                    m_MouseMovePoint = m_MouseDownPoint;
                }
            }
            m_PictureView.doInvalidateVisual();
        }

        public override void OnLeftMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (m_ActualState == toolStates.stCreateCircle)
            {
                // The radius is the distance from the press point to the last move point; the
                // release position itself is not read. Example: (10,10) to (13,14) gives 5 and is
                // accepted, while (10,10) to (11,12) gives about 2.24 and is rejected.
                Vector fVector = m_MouseDownPoint - m_MouseMovePoint;
                double fRadius = fVector.Length;
                if (fRadius < 3) // circle too small
                {
                    m_MouseDownPoint.X = -1;
                    m_MouseMovePoint.X = -1;
                    setState(toolStates.stNone);
                }
                else
                {
                    InitCircle(m_MouseDownPoint, fRadius);
                    m_MouseDownPoint.X = -1;
                    m_MouseMovePoint.X = -1;
                }
            }
            m_PictureView.doInvalidateVisual();
        }

        public override void OnMouseMove(object sender, MouseEventArgs e)
        {
            // The pointer is tracked in every state, but a redraw is requested only while a circle
            // is being dragged.
            m_MouseMovePoint = e.GetPosition(m_InputElement);
            if (m_ActualState == toolStates.stCreateCircle)
                m_PictureView.doInvalidateVisual();
        }

        public override void OnRender(DrawingContext dc, System.Windows.Size renderSize)
        {
            if (m_BGImage != null)
            {
                // The processed image is stretched to the view size, and the outline is drawn on
                // top of it.
                dc.DrawImage(m_BGImage, new Rect(0, 0, m_PictureView.getImageWidth(), m_PictureView.getImageHeight()));
                if (m_ActualState == toolStates.stCreateCircle)
                {
                    Vector fVector = m_MouseDownPoint - m_MouseMovePoint;
                    double fRadius = fVector.Length;
                    if (fRadius > 0)
                    {
                        // While dragging, the preview circle has the drag length as its radius,
                        // as the finished circle has.
                        SolidColorBrush translucentBrush = new SolidColorBrush(Colors.White);
                        // A fill with opacity 0 leaves the inside clear, so only the white outline
                        // shows.
                        translucentBrush.Opacity = 0.0;
                        System.Windows.Media.Pen lPen= new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
                        dc.DrawEllipse(translucentBrush, lPen, m_MouseDownPoint, fRadius, fRadius);
                        // The line from the centre to the pointer shows the radius being dragged.
                        dc.DrawLine(lPen, m_MouseDownPoint, m_MouseMovePoint);
                    }
                }
                else if (m_ActualState == toolStates.stCircleReady)
                {
                    SolidColorBrush translucentBrush = new SolidColorBrush(Colors.White);
                    translucentBrush.Opacity = 0.0;
                    System.Windows.Media.Pen lPen = new System.Windows.Media.Pen(System.Windows.Media.Brushes.White, 1);
                    dc.DrawEllipse(translucentBrush, lPen, m_CirclePoint, m_fRadius, m_fRadius);
                }
            }
            else
            {
                // Before any update has built m_BGImage, the view's own image is shown, without an
                // outline.
                System.Windows.Media.ImageSource img = m_PictureView.Image();
                if (img != null)
                {
                    dc.DrawImage(img, new Rect(0, 0, m_PictureView.getImageWidth(), m_PictureView.getImageHeight()));
                }
            }
        }
    }
}
