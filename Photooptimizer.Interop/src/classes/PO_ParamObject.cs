/*
 * Wraps a native parameter object that is held as a handle in the inherited instance field. Each
 * public method passes that handle to the matching photooptimizer_shared.dll export with the
 * StdCall convention and returns the result unchanged. The values form an indexed list whose size
 * GetIntValueCount reports.
 */
using System;
using System.Runtime.InteropServices;
using Common.Logging.Interfaces;
using Common.Logging.Classes;

namespace Photooptimizer.Interop.classes
{
    public class PO_ParamObject : POBase
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        // POS_ParamObject_IsValid
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ParamObject_IsValid", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern bool POS_ParamObject_IsValid(IntPtr pParamObject);

        // POS_ParamObject_getIntValueCount
        [DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ParamObject_getIntValueCount", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ParamObject_getIntValueCount(IntPtr pParamObject);

		// POS_ParamObject_getIntValue
		[DllImport(dllName: "photooptimizer_shared.dll", EntryPoint = "POS_ParamObject_getIntValue", CallingConvention = CallingConvention.StdCall, ExactSpelling = true)]
        protected static extern int POS_ParamObject_getIntValue(IntPtr pParamObject, int nNumber);

        /// <summary>
        /// The handle goes to POBase unchecked; IsValid is how to ask the native side whether it is
        /// usable.
        /// </summary>
        public PO_ParamObject(IntPtr _Instance) : base(_Instance) { }

		public  Boolean IsValid() {
            return POS_ParamObject_IsValid(instance);
        }

        public int GetIntValueCount() {
            return POS_ParamObject_getIntValueCount(instance);
        }

        /// <summary>
        /// nNumber is forwarded to native code without any range check against GetIntValueCount.
        /// </summary>
        public int GetIntValue (int nNumber) {
            return POS_ParamObject_getIntValue(instance, nNumber);
        }
    }
}
