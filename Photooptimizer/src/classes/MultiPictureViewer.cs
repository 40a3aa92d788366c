/*
 * Draws a set of thumbnails as a pile of framed, slightly rotated cards, with a pin on the last
 * ten. The images come either as BitmapSources or as a thumbnail loaded per Uri, and each change
 * calls InvalidateVisual so that OnRender redraws. The layout comes from a Random rebuilt from
 * m_nActualSeed on each render, so redraws keep the same scatter until InitNewSeed changes it.
 * Init must run before a render with images, since OnRender draws the pin from the resource it
 * loads.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Documents;
using System.Windows.Media;
using System.Windows.Media.Imaging;

using Photooptimizer.Interop.classes;


namespace Photooptimizer.classes
{
    /// <summary>
    /// Control to render a preview for a whole package of images
    /// </summary>
    public class MultiPictureViewer : PictureView
    {
        private List<BitmapSource> m_Images = new List<BitmapSource>();

        private int m_nActualSeed;
        private Random m_Random = new Random();

        ImageDrawing m_ImagePin;

        public void Init()
        {
            m_ImagePin = (ImageDrawing)MainWindow.Instance.loadResource("imagepin");
        }

        public void InitNewSeed(int nSeed)
        {
            // force a new appearance of pictures
            m_nActualSeed = nSeed;
        }

        public void Clear()
        {
            m_Images.Clear();
        }

        public void SetImageSources(List<BitmapSource> images)
        {
            Clear();
            foreach (BitmapSource img in images)
            {
                m_Images.Add(img);
            }
            this.InvalidateVisual();
        }
        public void SetImageUris(List<Peru.Uri> uris)
        {
            Clear();
            foreach (Peru.Uri url in uris)
            {
                // Up to four tries per Uri with a 500 ms pause after each failure, blocking the
                // calling thread; a file that never loads is left out.
                for (int iAttempt = 0; iAttempt < 4; ++iAttempt)
                {
                    int nError = 0;
                    BitmapSource pic = MainWindow.Instance.LoadThumbnail(url, Globals.PreviewThumbnailSize, ref nError);
                    if (nError == 0)
                    {
                        m_Images.Add(pic);
                        break;
                    }
                    System.Threading.Thread.Sleep(500);
                }
            }
            this.InvalidateVisual();
        }

        /// <summary>
        /// Shows a new selection with a new scatter.
        /// </summary>
        public void setMultipictureBitmaps(List<BitmapSource> images, List<Peru.Uri> uris)
        {
            // TickCount as seed gives a new scatter per call; refreshMultipictureBitmaps keeps the
            // current seed.
            InitNewSeed(Environment.TickCount);
            refreshMultipictureBitmaps(images, uris);
        }

        /// <summary>
        /// Shows the list's thumbnails again in the same scatter. A file without a thumbnail is
        /// left out.
        /// </summary>
        public void refreshMultipictureBitmaps(List<BitmapSource> images, List<Peru.Uri> uris)
        {
            SetImageSources(images);
        }

        public void ClearAll()
        {
            Clear();
            this.InvalidateVisual();
        }

        public int Count()
        {
            return m_Images.Count;
        }

        /// <summary>
        /// The thumbnails are loaded on the calling thread, so no loading thread is left to stop.
        /// </summary>
        public void CancelThreads()
        {
        }

        protected override void OnRender(DrawingContext dc)
        {
            base.OnRender(dc);

            m_Random = new System.Random(m_nActualSeed);
            for (int i = 0; i < m_Images.Count; ++i)
            {
                // Angle in degrees centred on zero: with a maximum of 20, Next gives 0 to 19 and
                // the angle runs from -10 to 9.
                int nAngle = m_Random.Next(Globals.PreviewRotationMaxAngle) - Globals.PreviewRotationMaxAngle / 2;
                double nAngleRAD = (nAngle / 180.0) * Math.PI;

                RotateTransform rotateTransform = new RotateTransform();
                rotateTransform.CenterX = m_Images[i].Width / 2.0;
                rotateTransform.CenterY = m_Images[i].Height / 2.0;
                rotateTransform.Angle = nAngle;
                TransformGroup myTransformGroup = new TransformGroup();
                myTransformGroup.Children.Add(rotateTransform);
                dc.PushTransform(rotateTransform);

                // The spot lies within 90% of the width and 70% of the height.
                double nX = this.ActualWidth * m_Random.NextDouble() * 0.9;
                double nY = this.ActualHeight * m_Random.NextDouble() * 0.7;

                // calculate offset
                double nX2 = nX * Math.Cos(nAngleRAD) + nY * Math.Sin(nAngleRAD);
                // With nX2, rotates the spot by the opposite angle, so the pushed rotation brings
                // the card back near (nX, nY), off only by how the rotation moves the image
                // centre.
                double nY2 = nX * (-Math.Sin(nAngleRAD)) + nY * Math.Cos(nAngleRAD);
                
                // The frame is 4 px wider on each side and drawn first, so the image covers its
                // middle.
                dc.DrawRectangle(Brushes.GhostWhite, new Pen(Brushes.DarkGray, 1), new Rect(nX2 - 4, nY2 - 4, m_Images[i].Width + 8, m_Images[i].Height + 8));
                dc.DrawImage(m_Images[i], new Rect(nX2, nY2, m_Images[i].Width, m_Images[i].Height));
                
                // Marks the last ten indexes, drawn on top: with 15 images, 5 to 14; with ten or
                // fewer, all.
                if( i > m_Images.Count-11 ) // last ten pictures
                {
                    dc.DrawImage(m_ImagePin.ImageSource, new Rect(nX2, nY2, m_ImagePin.Rect.Width / 2, m_ImagePin.Rect.Height / 2));
                }

                // Pops this card's rotation, so the next card starts untransformed.
                dc.Pop();
            }
        }
    }
}
