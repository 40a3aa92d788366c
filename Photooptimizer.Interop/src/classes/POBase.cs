/*
 * Wraps native handles from the shared library and provides a helper that copies a native UTF-16
 * string into a managed string, then releases the native buffer.
 */
using Peru;
using System;
using System.Linq.Expressions;
using System.Runtime.InteropServices;

namespace Photooptimizer.Interop.classes
{
    public class POBase : BaseObject
    {
        protected const string DllName = "photooptimizer_shared.dll";

        protected static int POBASE_FALSE = 0;
        protected static int POBASE_TRUE = 1;

        public POBase(IntPtr _Instance)
            :base(_Instance)
        {
        }

        public static string getStringFromIntPtr(IntPtr p)
        {
            string s = Marshal.PtrToStringUni(p);
            // The release must follow the copy, because reading p after it is released would touch
            // freed memory.
            POS_ReleaseString(p);

            return s;
        }

        [DllImport(DllName, CallingConvention = CallingConvention.StdCall)]
        static extern void POS_ReleaseString(IntPtr pObject);

    }
}
