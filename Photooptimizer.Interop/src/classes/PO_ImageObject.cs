using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;
using System.Runtime.InteropServices;


namespace Photooptimizer.Interop.classes
{
    public class PO_ImageObject : POBase
    {


        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_ImageObject_IsValid", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_ImageObject_IsValid(
           IntPtr pImageObject);


        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_ImageObject_GetWidthPixel", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageObject_GetWidthPixel(
           IntPtr pImageObject);

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_ImageObject_GetHeightPixel", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageObject_GetHeightPixel(
           IntPtr pImageObject);

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_ImageObject_GetBuffer", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_ImageObject_GetBuffer(
           IntPtr pImageObject);

        /// <summary>
        /// No access modifier is given, so this import is private and reached only through
        /// PutImageInBuffer.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_ImageObject_PutImageInBuffer", CallingConvention = CallingConvention.StdCall)]
        static extern bool POS_ImageObject_PutImageInBuffer(IntPtr pImageObject,
            IntPtr pTargetBuffer, 
            int nBufferSize,
            int nWidth, 
            int nHeight);

        /// <summary>
        /// Wraps an existing native image handle and does not create or check it; call IsValid
        /// first.
        /// </summary>
        public PO_ImageObject(IntPtr _Instance)
            : base(_Instance)
        { }


        /// <summary>
        /// Prüft, ob das Objekt zulässig ist.
        /// </summary>
        /// <returns>true, wenn das Objekt gültig ist (kann überschrieben werden und z.B. muss bei der
        /// Instantiierung des Objekts überschrieben werden)</returns>
        public bool IsValid()
        {
            return POS_ImageObject_IsValid(instance);
        }

       
        public int GetWidth()
        {
            return POS_ImageObject_GetWidthPixel(instance);
        }

        public int GetHeight()
        {
            return POS_ImageObject_GetHeightPixel(instance);
        }

        /// <summary>
        /// The image's own pixels, top-down BGRA rows of 4 * width bytes; valid while the object lives.
        /// </summary>
        public IntPtr GetBuffer()
        {
            return POS_ImageObject_GetBuffer(instance);
        }
      
        /// <summary>
        /// Kopiert das Bild in einen bereits existierenden Puffer. Idealerweise ist dieser Puffer schon mit den
        /// Speicher auf der entsprechenden Grafikkarte verbunden
        /// </summary>
        /// <param name="pTargetBuffer"></param>
        /// <param name="nBufferSize">Buffersize as Int32 == 4 * width * height, else -1</param>
        /// <param name="nWidth"></param>
        /// <param name="nHeight"></param>
        /// <returns></returns>
        public bool PutImageInBuffer(IntPtr pTargetBuffer, int nBufferSize, int nWidth, int nHeight)
        {
            return POS_ImageObject_PutImageInBuffer(instance,  pTargetBuffer, nBufferSize, nWidth, nHeight);
        }
    }
}
