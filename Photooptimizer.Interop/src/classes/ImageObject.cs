/*
 * Wraps a native image handle by forwarding each query to an export of photooptimizer_shared.dll.
 * The constructor passes the handle to the base class, and each method hands the inherited
 * instance back to the native call.
 */
using System;
using System.Runtime.InteropServices;

namespace Photooptimizer.Interop.classes
{
    public class ImageObject : POBase
    {
        // DLL Einsprungpunkte
        [DllImport("photooptimizer_shared.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_ImageObject_IsValid(IntPtr pImageObject);
        /// <summary>
        /// ExactSpelling stops the runtime from also trying A- or W-suffixed names, so each export
        /// must match these names exactly.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_ImageObject_GetBuffer(IntPtr pImageObject);
        [DllImport("photooptimizer_shared.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageObject_GetWidthPixel(IntPtr pImageObject);
        [DllImport("photooptimizer_shared.dll", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageObject_GetHeightPixel(IntPtr pImageObject);

        public ImageObject(IntPtr _Instance)
            : base(_Instance)
        {
        }

        public IntPtr GetBuffer()
        {
            return POS_ImageObject_GetBuffer(instance);
        }

        public bool IsValid()
        {
            return POS_ImageObject_IsValid(instance);
        }

        public double GetWidth()
        {
            // The native int pixel count widens to double without loss, so 1920 comes back as
            // 1920.0.
            return POS_ImageObject_GetWidthPixel(instance);
        }

        public double GetHeight()
        {
            return POS_ImageObject_GetHeightPixel(instance);
        }
    }
}
