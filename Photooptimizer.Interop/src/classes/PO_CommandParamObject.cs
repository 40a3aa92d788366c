/*
 * Wraps a native command parameter object handle and asks the shared native library, through
 * platform invoke, whether that handle is valid.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using System;
using System.Runtime.InteropServices;

namespace Photooptimizer.Interop.classes
{
    public class PO_CommandParamObject : POBase
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Default bool marshaling reads the native result as a four-byte Win32 BOOL.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamObject_IsValid", ExactSpelling = true, CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParamObject_IsValid(IntPtr pCommandParamObject);

        /// <summary>
        /// Passes the handle to the base class without checking it, so a zero pointer is accepted
        /// here.
        /// </summary>
        public PO_CommandParamObject(IntPtr _Instance) : base(_Instance)
        {

        }

        public bool IsValid()
        {
            return POS_CommandParamObject_IsValid(instance);
        }
    }
}
