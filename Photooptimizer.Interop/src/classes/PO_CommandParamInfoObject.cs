using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;
using System.Runtime.InteropServices;


namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// Hier wird ein Wrapper um das PO_CommandParamInfoObject Object implementiert zum einfachen Zugriff auf
    /// die Befehlsparameterinformationen.
    /// </summary>
    public class PO_CommandParamInfoObject : POBase
    {

        /// <summary>
        /// The logger is only declared here; no method in this class writes to it.
        /// </summary>
        ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Wraps a handle the native library already owns; this constructor neither creates nor
        /// validates the object, so call IsValid before relying on the other getters.
        /// </summary>
        public PO_CommandParamInfoObject(IntPtr _Instance)
            : base(_Instance)
        { }


        /// <summary>
        /// The plain bool return is marshalled as a 4-byte Win32 BOOL by default, which is the only
        /// form this declaration works with.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_IsValid", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParamInfoObject_IsValid(
            IntPtr pCommandParamInfoObject);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getUpdateIntervall", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_CommandParamInfoObject_getUpdateIntervall(
            IntPtr pCommandParamInfoObject);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getIntValueCount", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_CommandParamInfoObject_getIntValueCount(
            IntPtr pCommandParamInfoObject);
        /// <summary>
        /// The return value is a pointer to the setting's name, or zero when nNumber has no entry;
        /// min, max and default are written through the ref arguments.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getIntValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_CommandParamInfoObject_getIntValue(
            IntPtr pCommandParamInfoObject,
            Int32 nNumber,
            ref Int32 nMinValue,
            ref Int32 nMaxValue,
            ref Int32 nDefaultValue);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getBoolValueCount", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_CommandParamInfoObject_getBoolValueCount(
            IntPtr pCommandParamInfoObject);
        /// <summary>
        /// Like getIntValue, this returns a name pointer or zero, and writes the default through
        /// the ref argument, which is marshalled as a 4-byte BOOL.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getBoolValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_CommandParamInfoObject_getBoolValue(
            IntPtr pCommandParamInfoObject,
            Int32 nNumber,
            ref Boolean bDefaultValue);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getStringValueCount", CallingConvention = CallingConvention.StdCall)]
        protected static extern Int32 POS_CommandParamInfoObject_getStringValueCount(
            IntPtr pCommandParamInfoObject);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getStringValueDefault", CallingConvention = CallingConvention.StdCall)]

        protected static extern IntPtr POS_CommandParamInfoObject_getStringValueDefault(
            IntPtr pCommandParamInfoObject,
            Int32 nNumber);
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParamInfoObject_getStringValueName", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_CommandParamInfoObject_getStringValueName(
            IntPtr pCommandParamInfoObject,
            Int32 nNumber);

        /// <summary>
        /// Stellt fest, ob das Parameterobjekt gültig ist
        /// </summary>
        /// <returns>true, wenn das Objekt gültig ist (kann überschrieben werden und z.B. muss bei der
        /// Instantiierung des Objekts überschrieben werden)</returns>
        public bool IsValid()
        {
            // Every other method passes the same handle to the library unchecked, so this is the
            // check to make first.
            return POS_CommandParamInfoObject_IsValid(instance);
        }

        /// <summary>
        /// Gibt zurück wie lange zwischen zwei Calls von UpdateParameters aus der Kamera gewartet werden soll
        /// </summary>
        /// <returns></returns>
        public int GetUpdateIntervall()
        {
            // The interval is passed through unchanged; its unit is set by the library.
            return POS_CommandParamInfoObject_getUpdateIntervall(instance);
        }

        /// <summary>
        /// Gibt zurück wie oft ein Int-Wert vorkommt.
        /// </summary>
        /// <returns></returns>
        public int GetIntValueCount()
        {
            return POS_CommandParamInfoObject_getIntValueCount(instance);
        }


        /// <summary>
        /// Gibt den Int-Wert an einer bestimmten Stelle im Array wieder.
        /// </summary>
        /// <param name="nNumber"></param>
        /// <param name="sName"></param>
        /// <param name="nMinValue"></param>
        /// <param name="nMaxValue"></param>
        /// <param name="nDefaultValue"></param>
        /// <returns></returns>
        public bool GetIntValue(int nNumber, ref string sName, ref int nMinValue, ref int nMaxValue, ref int nDefaultValue)
        {
            IntPtr p = POS_CommandParamInfoObject_getIntValue(instance, nNumber, ref nMinValue, ref nMaxValue, ref nDefaultValue);

            if (p == IntPtr.Zero)
            {
                return false;
            }
            // The name is copied into a managed string only once the pointer is known to be
            // non-zero.
            sName = getStringFromIntPtr(p);
            return true;
        }

        /// <summary>
        /// Gibt zurück wie oft ein Bool-Wert hinterlegt wurde
        /// </summary>
        /// <returns></returns>
        public Int32 GetBoolValueCount()
        {
            return POS_CommandParamInfoObject_getBoolValueCount(instance);
        }

        /// <summary>
        /// Gibt den Boolean-Wert an einer bestimmten Stelle im Array wieder.
        /// </summary>
        /// <param name="nNumber"></param>
        /// <param name="sName"></param>
        /// <param name="bDefaultValue"></param>
        /// <returns></returns>
        public bool GetBoolValue(int nNumber, ref string sName, ref bool bDefaultValue)
        {
            IntPtr p = POS_CommandParamInfoObject_getBoolValue(instance, nNumber, ref bDefaultValue);

            if (p == IntPtr.Zero)
            {
                return false;
            }
            sName = getStringFromIntPtr(p);
            return true;
        }

        /// <summary>
        /// Gibt zurück wie oft ein String-Wert hinterlegt wurde
        /// </summary>
        /// <returns></returns>
        public int GetStringValueCount()
        {
            return POS_CommandParamInfoObject_getStringValueCount(this.instance);
        }

        /// <summary>
        /// Gibt den voreingestellten Wert des Strings an einer bestimmten Stelle im Array wieder.
        /// </summary>
        /// <returns></returns>
        public string GetStringValueDefault(int nNumber)
        {
            IntPtr p = POS_CommandParamInfoObject_getStringValueDefault(instance, nNumber);
            if (p == IntPtr.Zero)
            {
                return "";
            }
            return getStringFromIntPtr(p);

        }

        /// <summary>
        /// Gibt den Namen des Strings an einer bestimmten Stelle im Array wieder.
        /// </summary>
        /// <returns></returns>
        public string GetStringValueName(int nNumber)
        {
            IntPtr p = POS_CommandParamInfoObject_getStringValueName(instance, nNumber);
            if (p == IntPtr.Zero)
            {
                return "";
            }
            return getStringFromIntPtr(p);
        }


    }
}
