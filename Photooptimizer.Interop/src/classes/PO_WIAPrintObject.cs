/*
 * Wraps a native print object by handle. AddImage forwards image URIs and DoPrint forwards a
 * window handle taken from a WPF Window, both to photooptimizer_shared.dll. Those two imports set
 * no calling convention, so they use the platform default, which is StdCall on Windows.
 */
using System;
using System.Runtime.InteropServices;
using Common.Logging.Interfaces;
using Common.Logging.Classes;

using Peru;
using System.Windows;
using System.Windows.Interop;

namespace Photooptimizer.Interop.classes
{
    public class PO_WIAPRintObject : POBase
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// Overwritten by each DoPrint call.
        /// </summary>
        private WindowInteropHelper m_WindowInteropHelper;

        // POS_WIAPRinterObject_IsValid
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_WIAPRinterObject_IsValid", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern bool POS_WIAPRinterObject_IsValid(IntPtr pWIAPrinterObject);

        // POS_WIAPRinterObject_AddImage
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_WIAPRinterObject_AddImage", ExactSpelling = true)]
        private static extern void POS_WIAPRinterObject_AddImage(IntPtr pWIAPrinterObject, [MarshalAs(UnmanagedType.LPWStr)] string sUri);
        // POS_WIAPRinterObject_DoPrint
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_WIAPRinterObject_DoPrint", ExactSpelling = true)]
        private static extern int POS_WIAPRinterObject_DoPrint(IntPtr pWIAPrinterObject, IntPtr MainWindowHandle);

        public PO_WIAPRintObject(IntPtr _Instance) : base(_Instance) { }

        public Boolean IsValid() {
            return POS_WIAPRinterObject_IsValid(instance);
        }

        public void AddImage(Peru.Uri uri) {
            // The URI's string form is marshalled as a UTF-16 wide string for the native call.
            POS_WIAPRinterObject_AddImage(instance, uri.ToString());
        }

        public int DoPrint(Window window) {
            m_WindowInteropHelper = new WindowInteropHelper(window);
            // EnsureHandle creates the window's HWND if it does not exist yet, so a valid handle
            // is passed even for a window that has not been shown.
            IntPtr pMainWindowHandle = m_WindowInteropHelper.EnsureHandle();
            return POS_WIAPRinterObject_DoPrint(instance, pMainWindowHandle);
        }
    }
}
