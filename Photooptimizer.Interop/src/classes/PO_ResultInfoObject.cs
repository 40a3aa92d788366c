/*
 * Wraps a native result object through its handle and exposes three typed value lists: ints, bools
 * and strings. Each list is read as a count plus an indexed getter. Every method forwards the
 * inherited instance handle to the same-named photooptimizer_shared.dll export using StdCall. Only
 * the string getter adds work, turning the returned native pointer into a managed string.
 */
using System;
using System.Runtime.InteropServices;
using Common.Logging.Interfaces;
using Common.Logging.Classes;

namespace Photooptimizer.Interop.classes
{
    public class PO_ResultInfoObject : POBase
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        // POS_ResultInfoObject_IsValid
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_IsValid", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern bool POS_ResultInfoObject_IsValid(IntPtr pResultInfoObject);

        // POS_ResultInfoObject_getIntValueCount
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getIntValueCount", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ResultInfoObject_getIntValueCount(IntPtr pResultInfoObject);

        // POS_ResultInfoObject_getIntValue
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getIntValue", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ResultInfoObject_getIntValue(IntPtr pResultInfoObject, int nNumber);

        // POS_ResultInfoObject_getBoolValueCount
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getBoolValueCount", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ResultInfoObject_getBoolValueCount(IntPtr pResultInfoObject);

        // POS_ResultInfoObject_getBoolValue
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getBoolValue", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern bool POS_ResultInfoObject_getBoolValue(IntPtr pResultInfoObject, int nNumber);

        // POS_ResultInfoObject_getStringValueCount
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getStringValueCount", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ResultInfoObject_getStringValueCount(IntPtr pResultInfoObject);

        // POS_ResultInfoObject_getStringValue
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ResultInfoObject_getStringValue", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern IntPtr POS_ResultInfoObject_getStringValue(IntPtr pResultInfoObject, int nNumber);

        /// <summary>
        /// The handle goes to POBase unchecked; IsValid is how to ask the native side whether it is
        /// usable.
        /// </summary>
        public PO_ResultInfoObject(IntPtr _Instance) : base(_Instance) { }

        public Boolean IsValid() {
            return POS_ResultInfoObject_IsValid(instance);
        }

        public int GetIntValueCount() {
            return POS_ResultInfoObject_getIntValueCount(instance);
        }

        /// <summary>
        /// Like the other indexed getters, this passes nNumber to native code without a range check
        /// against its count.
        /// </summary>
        public int GetIntValue(int nNumber) {
            return POS_ResultInfoObject_getIntValue(instance, nNumber);
        }

        public int GetBoolValueCount() {
            return POS_ResultInfoObject_getBoolValueCount(instance);
        }

        /// <summary>
        /// The extern returns bool with default marshalling, so the native result is read as a
        /// 4-byte Win32 BOOL, where any nonzero value is true.
        /// </summary>
        public Boolean GetBoolValue(int nNumber) {
            return POS_ResultInfoObject_getBoolValue(instance, nNumber);
        }

        public int GetStringValueCount() {
            return POS_ResultInfoObject_getStringValueCount(instance);
        }

        public string GetStringValue(int nNumber) {
            // The export is declared to return IntPtr rather than string, so the interop
            // marshaller does not try to free the native buffer; turning it into text is left to
            // the inherited getStringFromIntPtr.
            IntPtr pStringIntPtr = POS_ResultInfoObject_getStringValue(instance, nNumber);
            // A null pointer yields "" without reaching the converter, so a missing value and an
            // empty string look the same to callers.
            if (pStringIntPtr == IntPtr.Zero) return "";
            return getStringFromIntPtr(pStringIntPtr);
        }
    }
}
