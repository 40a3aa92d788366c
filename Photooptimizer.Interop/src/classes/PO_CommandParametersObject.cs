/*
 * Wraps a native parameter object from photooptimizer_shared.dll through P/Invoke, keeping its
 * handle in the inherited instance field and passing that handle to every native call. The
 * parameterless constructor creates a new native object, while the IntPtr constructor wraps a
 * handle that already exists. Callers add named int, double and string values, read named values
 * back with a fallback they supply, and read a separate integer result through GetResultValue.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;
using System.Runtime.InteropServices;


namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// Repräsentiert ein Parameterobjekt im Format, was z.B. vom FramebashService genutzt wird. Standardwerte zu den
    /// Parametern gibt es bei diesem Objekt nicht, vielmehr muss beim Aufruf mindestens der Standard mitgegeben werden.
    /// 
    /// Bei dem Objekt handelt es sich in der Regel um ein von C# jedesmal anzulegendes Objekt, was also vor jedem Aufruf aufgerufen und
    /// danach wieder wegen Speicherverbrauches gelöscht werden muss.
    /// </summary>
    public class PO_CommandParametersObject : BaseObject
    {
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        #region Declarations
        protected const String DllName = "photooptimizer_shared.dll";

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_CreateObject", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_CommandParametersObject_CreateObject();
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_IsValid", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParametersObject_IsValid(
        IntPtr pCommandParamObject);
        /// <summary>
        /// Names and string values cross to native code as null-terminated UTF-16 strings (LPWStr).
        /// Each Add import returns a bool, but the Add wrappers below do not pass it on, so callers
        /// cannot tell from them whether a value was stored.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_AddIntValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParametersObject_AddIntValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            int nValue
            );

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_AddDoubleValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParametersObject_AddDoubleValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            double fValue
            );

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_AddStringValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_CommandParametersObject_AddStringValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            [MarshalAs(UnmanagedType.LPWStr)] string sValue
            );

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_GetResultValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_CommandParametersObject_GetResultValue(
            IntPtr pCommandParamObject);

        /// <summary>
        /// The caller's default crosses to native code along with the name, and GetInt returns the
        /// native int unchanged. The same holds for GetDouble with the double import below.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_GetIntValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_CommandParametersObject_GetIntValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            int nDefaultValue);

        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_GetDoubleValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern double POS_CommandParametersObject_GetDoubleValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            double fDefaultValue);

        /// <summary>
        /// Returns a pointer to a native string rather than a managed string, so GetString must
        /// check it for zero before converting it.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", EntryPoint = "POS_CommandParametersObject_GetStringValue", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_CommandParametersObject_GetStringValue(
            IntPtr pCommandParamObject,
            [MarshalAs(UnmanagedType.LPWStr)] string sName,
            [MarshalAs(UnmanagedType.LPWStr)] string sDefaultValue);

        #endregion

        /// <summary>
        /// Instantiiert das Objekt im C++-Speicherbereich
        /// </summary>
        public PO_CommandParametersObject():base(IntPtr.Zero)
        {
            // The base is built with a zero handle and the real handle is stored only afterwards.
            // The flag is set only on this path, where the wrapper created the native object
            // itself, and not in the IntPtr constructor below.
            this.IgnoreDefaultDestructorWarnings = true;
            // If native creation returns IntPtr.Zero, instance stays zero, and later calls such as
            // IsValid pass that zero handle to native code.
            this.instance = POS_CommandParametersObject_CreateObject();
        }

        /// <summary>
        /// Wraps a handle created elsewhere and leaves IgnoreDefaultDestructorWarnings at the
        /// base's value.
        /// </summary>
        public PO_CommandParametersObject(IntPtr _Instance)
            : base(_Instance)
        { }

        /// <summary>
        /// Prüft, ob das Objekt zulässig ist.
        /// </summary>
        /// <returns>true, wenn das Objekt gültig ist (kann überschrieben werden und z.B. muss bei der
        /// Instantiierung des Objekts überschrieben werden)</returns>
        public bool IsValid()
        {
            return POS_CommandParametersObject_IsValid(instance);
        }

        /// <summary>
        /// Fügt einen neuen Int-Wert hinterlegt.
        /// </summary>
        /// <param name="sName"></param>
        /// <param name="nValue"></param>
        public void AddInt(string sName, int nValue)
        {
            // Any native bool result is dropped here. AddDouble and AddString below do the same.
            POS_CommandParametersObject_AddIntValue(instance, sName, nValue);
        }

        public void AddDouble(string sName, Double fValue)
        {
            POS_CommandParametersObject_AddDoubleValue(instance, sName, fValue);
        }

        public void AddString(string sName, string sValue)
        {
            POS_CommandParametersObject_AddStringValue(instance, sName, sValue);
        }

        public int GetInt(string sName, int nDefaultValue)
        {
            return POS_CommandParametersObject_GetIntValue(instance, sName, nDefaultValue);
        }

        public double GetDouble(string sName, Double fDefaultValue)
        {
            return POS_CommandParametersObject_GetDoubleValue(instance, sName, fDefaultValue);
        }

        public String GetString(string sName, string sDefaultValue)
        {
            IntPtr p = POS_CommandParametersObject_GetStringValue(instance, sName, sDefaultValue);

            // A zero pointer is the one case where the native string is not converted. For
            // example, GetString("mode", "auto") returns the caller's own "auto" when the native
            // call yields IntPtr.Zero.
            if (p == IntPtr.Zero)
            {
                return sDefaultValue;
            }
            // Any non-zero pointer is converted with the inherited getStringFromIntPtr helper, so
            // a native value can come back even when a default was given.
            return getStringFromIntPtr(p);
        }

        public int GetResultValue()
        {
            return POS_CommandParametersObject_GetResultValue(instance);
        } 

    }
}
