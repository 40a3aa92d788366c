/*
 * Presents a picture to WPF as a frozen BitmapSource in 32-bit BGRA at 96 DPI, from one of two
 * backings. It either wraps a native image object and reads from its buffer on demand, or holds a
 * byte array that an image processor filled once at construction. CopyPixels serves WPF's reads
 * from whichever backing is set, one row at a time. DisposeImage releases the backing, after which
 * CopyPixels copies nothing. DisposeBrush closes a WIC handle found by reflection.
 */
using System;
using System.Windows.Media.Imaging;
using System.Windows.Media;
using System.Windows;
using System.Reflection;

using System.Runtime.InteropServices;

namespace Photooptimizer.classes
{
    /// <summary>
    /// Exposes a native image buffer to WPF as 32-bit BGRA at 96 DPI without copying it up front,
    /// or a copy of an image processor's picture taken at creation.
    /// </summary>
    class ImageProcessorBitmapSource : BitmapSource
    {
        /// <summary>
        /// At most one of this field and m_Pixels is non-null; when both are null the source has no
        /// pixels to give.
        /// </summary>
        private Photooptimizer.Interop.classes.PO_ImageObject m_peruImage = null;
        private byte[] m_Pixels = null;
        private int m_ImageWidth = 0;
        private int m_ImageHeight = 0;

        public ImageProcessorBitmapSource(Photooptimizer.Interop.classes.PO_ImageObject image)
        {
            // A null image gives a 0 x 0 source, and CopyPixels returns at once because neither
            // backing is set.
            if (image == null)
            {
                m_peruImage = null;
                m_ImageWidth = 0;
                m_ImageHeight = 0;
            }
            else
            {
                m_peruImage = image;
                m_ImageWidth = image.GetWidth();
                m_ImageHeight = image.GetHeight();
            }

            // Freezing makes the source read-only to WPF and lets it be used from other threads;
            // the fields stay unchanged after this point.
            this.Freeze();
        }

        /// <summary>
        /// The processor fills a buffer of this source with the image of nImageType scaled to
        /// nWidth x nHeight; later changes of the processor do not reach it.
        /// </summary>
        public ImageProcessorBitmapSource(Photooptimizer.Interop.classes.PO_ImageProcessorObject imageProcessor, int nImageType, int nWidth, int nHeight)
        {
            m_ImageWidth = nWidth;
            m_ImageHeight = nHeight;
            // Four bytes per BGRA pixel, so a 640 x 480 image needs 640 * 480 * 4 = 1,228,800
            // bytes.
            m_Pixels = new byte[nWidth * nHeight * 4];
            // Pinning keeps the array at a fixed address while native code writes into it through
            // the raw pointer.
            GCHandle handle = GCHandle.Alloc(m_Pixels, GCHandleType.Pinned);
            try
            {
                imageProcessor.PutImageInBuffer(nImageType, handle.AddrOfPinnedObject(), m_Pixels.Length, nWidth, nHeight);
            }
            finally
            {
                // Runs even if PutImageInBuffer throws, so the array is never left pinned.
                handle.Free();
            }
            this.Freeze();
        }

        ~ImageProcessorBitmapSource()
        {

        }

        /// <summary>
        /// Drops the byte copy and disposes the native image; a second call finds both null and
        /// does nothing more.
        /// </summary>
        public void DisposeImage()
        {
            m_Pixels = null;
            if (m_peruImage == null)
            {
                return;
            }
            m_peruImage.Dispose();
            m_peruImage = null;
        }

        /// <summary>
        /// Looks up a non-public instance field named _wicSource on the runtime type; it closes the
        /// handle only when that field exists and holds one.
        /// </summary>
        public void DisposeBrush()
        {
            FieldInfo wicSourceField = this.GetType().GetField("_wicSource", BindingFlags.Instance | BindingFlags.NonPublic);
            if (wicSourceField != null)
            {
                System.Runtime.InteropServices.SafeHandle wicSource = (System.Runtime.InteropServices.SafeHandle)wicSourceField.GetValue(this);
                if (wicSource != null)
                {
                    wicSource.Close();
                }
            }
        }

        /// <summary>
        /// The Freezable copy wraps the same native image object rather than a copy of it.
        /// </summary>
        protected override System.Windows.Freezable CreateInstanceCore()
        {
            return new ImageProcessorBitmapSource(m_peruImage);
        }

        /// <summary>
        /// Fixed at four bytes per pixel, which the multiplications by 4 in CopyPixels depend on.
        /// </summary>
        public override System.Windows.Media.PixelFormat Format
        {
            get { return PixelFormats.Bgra32; }
        }

        public override int PixelWidth
        {
            get { return m_ImageWidth; }
        }

        public override int PixelHeight
        {
            get { return m_ImageHeight; }
        }

        public override double DpiX
        {
            get { return 96; }
        }

        public override double DpiY
        {
            get { return 96; }
        }

        public override BitmapPalette Palette
        {
            get { return null; }
        }

        public void UpdateCachedSettings()
        {
        }

        /// <summary>
        /// sourceRect must lie inside the image and the target must hold Height rows of stride
        /// bytes from offset. For an image 10 pixels wide and a rectangle at X 2, Y 1, 3 wide:
        /// nOffset = 1*10*4 + 2*4 = 48, each row copies 12 bytes, and the next row starts 40 bytes
        /// later.
        /// </summary>
        public override void CopyPixels(System.Windows.Int32Rect sourceRect, System.Array pixels, int stride, int offset)
        {
            if (m_peruImage == null && m_Pixels == null)
            {
                return;
            }

            IntPtr ptr = (m_peruImage != null) ? m_peruImage.GetBuffer() : IntPtr.Zero;
            int nOffset = sourceRect.Y * m_ImageWidth * 4 + sourceRect.X * 4;
            int nBase = offset;
            int nIterationSize = sourceRect.Width * 4;
            for (int i = 0; i < sourceRect.Height; i++)
            {
                // Offsets are in bytes; for the native buffer pixels must be a byte array.
                if (m_Pixels != null)
                    Buffer.BlockCopy(m_Pixels, nOffset, pixels, nBase, nIterationSize);
                else
                    Marshal.Copy(IntPtr.Add(ptr, nOffset), (byte[])pixels, nBase, nIterationSize);
                nOffset += m_ImageWidth * (32 / 8);
                nBase += stride;
            }
        }

        /// <summary>
        /// Copies the full image, starting at the top-left corner.
        /// </summary>
        public override void CopyPixels(Array pixels, int stride, int offset)
        {
            CopyPixels(new System.Windows.Int32Rect(0, 0, m_ImageWidth, m_ImageHeight), pixels, stride, offset);
        }

        public override void CopyPixels(System.Windows.Int32Rect sourceRect, System.IntPtr buffer, int bufferSize, int stride)
        {
        }

        /// <summary>
        /// The pixels are always local, so no download events are raised, and the accessors discard
        /// any handlers.
        /// </summary>
        public override bool IsDownloading
        {
            get { return false; }
        }

        public override event EventHandler DownloadCompleted
        {
            add { }
            remove { }
        }

        public override event EventHandler<DownloadProgressEventArgs> DownloadProgress
        {
            add { }
            remove { }
        }

        public override event EventHandler<ExceptionEventArgs> DownloadFailed
        {
            add { }
            remove { }
        }

        public override event EventHandler<ExceptionEventArgs> DecodeFailed
        {
            add { }
            remove { }
        }
    }
}
