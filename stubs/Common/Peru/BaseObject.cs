// Stand-in of Peru.BaseObject from the maker's Peru library: holds the handle of a native object of
// photooptimizer_shared.dll and releases it when disposed or finalized.
using System;
using System.Runtime.InteropServices;

namespace Peru
{
    public class BaseObject : IDisposable
    {
        private const string DllName = "photooptimizer_shared.dll";

        protected IntPtr instance;
        private bool m_bDisposed;

        public BaseObject(IntPtr _Instance)
        {
            instance = _Instance;
        }

        ~BaseObject()
        {
            Dispose(false);
        }

        public IntPtr Instance
        {
            get { return instance; }
        }

        /// <summary>Set by objects whose release without Dispose is expected.</summary>
        public bool IgnoreDefaultDestructorWarnings { get; set; }

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        protected virtual void Dispose(bool bDisposing)
        {
            if (m_bDisposed)
                return;
            m_bDisposed = true;
            if (instance != IntPtr.Zero)
            {
                POS_ReleaseObject(instance);
                instance = IntPtr.Zero;
            }
        }

        /// <summary>Copies a string returned by the native library and releases it.</summary>
        public static string getStringFromIntPtr(IntPtr p)
        {
            string s = Marshal.PtrToStringUni(p);
            POS_ReleaseString(p);
            return s;
        }

        [DllImport(DllName)]
        static extern void POS_ReleaseObject(IntPtr pObject);

        [DllImport(DllName)]
        static extern void POS_ReleaseString(IntPtr pString);
    }
}
