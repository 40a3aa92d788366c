/*
 * Wraps a native shared library behind a single lazily created instance, so the rest of the
 * program calls ordinary managed methods. Almost every public method forwards to one imported
 * entry point and converts on the way: bools become 1 or 0, Uri values become their text, and
 * returned native pointers become strings, Uri values, frozen WPF bitmaps or wrapper objects that
 * are checked with IsValid. The only managed state, besides the instance and the logger, is the
 * window helper that OnWindowShown creates and DeInit drops. Features reads a size-checked struct
 * of edition flags from the native side on each call and maps the first edition flag that is set
 * to an AppFeatures value.
 */
using System;
using System.IO;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using System.Windows.Media.Imaging;
using Peru;
using Uri = Peru.Uri;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// Only reachable through Instance, because the constructor is private; each method is a thin
    /// forwarder, and null or zero native results are turned into null rather than exceptions,
    /// except in Features.
    /// </summary>
    public class PoApp
    {
        /// <summary>
        /// Kept after OnWindowShown so the helper for the window whose handle went to the native
        /// side stays referenced; DeInit sets it back to null.
        /// </summary>
        private WindowInteropHelper? m_WindowInteropHelper;

        /// <summary>
        /// Backing field for the single instance; it stays null until Instance is first read.
        /// </summary>
        private static PoApp? _instance;
        /// <summary>
        /// Used only by the catch in LoadThumbnail, where exceptions are logged and swallowed.
        /// </summary>
        private Common.Logging.Interfaces.ILog log = Common.Logging.Classes.LogfileManager.Instance.GetCurrentClassLogger();
        /// <summary>
        /// Every import below binds to this library name. The imports marked ExactSpelling are
        /// looked up by exactly their declared name, with no A or W suffix probing.
        /// </summary>
        protected const string DllName = "photooptimizer_shared.dll";
        /// <summary>
        /// Strings marshalled as LPWStr reach native code as null-terminated UTF-16 text, and a
        /// null string arrives as a null pointer.
        /// </summary>
        [DllImport(DllName)]
        private static extern int POS_BeforeStartup(int nAction, [MarshalAs(UnmanagedType.LPWStr)] string? sCommand);
        [DllImport(DllName)]
        private static extern int POS_Init_LogFileHandlershandlers(int nCrashlogFiles, [MarshalAs(UnmanagedType.LPWStr)] string? sApplicationName, [MarshalAs(UnmanagedType.LPWStr)] string? sDllLogFile, [MarshalAs(UnmanagedType.LPWStr)] string? sImageprocessorLogfile, [MarshalAs(UnmanagedType.LPWStr)] string? sConverterLogfile);
        [DllImport(DllName)]
        private static extern void POS_DeInit();
        [DllImport(DllName)]
        private static extern int POS_BreakCallbacks();
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_Init_GUI([MarshalAs(UnmanagedType.LPWStr)] string? sApplicationName, [MarshalAs(UnmanagedType.LPWStr)] string? sProductNumber, [MarshalAs(UnmanagedType.LPWStr)] string? sUpdateVersionShort, [MarshalAs(UnmanagedType.LPWStr)] string? sWindowsRegistryKey, [MarshalAs(UnmanagedType.LPWStr)] string? sCurrentLanguageId);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_OnWindowShown(IntPtr MainWindowHandle);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_GuessCanHandleFile([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_GuessWindowsCanPrintFile([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_IsFileOnReadOnlyMedium([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_DeleteFile([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadThumbnail([MarshalAs(UnmanagedType.LPWStr)] string? sUri, int nMaxSize, ref int nErrorCode);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_StartEditImage([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadEditImagePreview([MarshalAs(UnmanagedType.LPWStr)] string? sUri, int nImageprocessorType, int nMaxSize);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadEditImageLutEffects([MarshalAs(UnmanagedType.LPWStr)] string? sUri, int nMaxSize);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_HasUnsavedChanges();
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_SetCurrentFolderUri([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_StoreString([MarshalAs(UnmanagedType.LPWStr)] string? sName, [MarshalAs(UnmanagedType.LPWStr)] string? sValue);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadString([MarshalAs(UnmanagedType.LPWStr)] string? sName, [MarshalAs(UnmanagedType.LPWStr)] string? sDefault);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_StoreInt([MarshalAs(UnmanagedType.LPWStr)] string? sName, int nValue);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_LoadInt([MarshalAs(UnmanagedType.LPWStr)] string? sName, int nDefault);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern long POS_LoadInt64([MarshalAs(UnmanagedType.LPWStr)] string? sName, long nDefault);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_StoreInt64([MarshalAs(UnmanagedType.LPWStr)] string? sName, long nValue);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_ConvertAndResizeImage([MarshalAs(UnmanagedType.LPWStr)] string? sUri, int nLargestDimension, int nResize, int nKeepMetaData, int nConvertToJPEG, ref int nConverterResult);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_StoreSystemString([MarshalAs(UnmanagedType.LPWStr)] string? sName, [MarshalAs(UnmanagedType.LPWStr)] string? sValue);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadSystemString([MarshalAs(UnmanagedType.LPWStr)] string? sName, [MarshalAs(UnmanagedType.LPWStr)] string? sDefault);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_LoadStaticString([MarshalAs(UnmanagedType.LPWStr)] string? sName, [MarshalAs(UnmanagedType.LPWStr)] string? sDefault);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetSupportedFileExtensionsSave([MarshalAs(UnmanagedType.LPWStr)] string? sDefaultExt);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetPrefferredFileExtensionSave([MarshalAs(UnmanagedType.LPWStr)] string? sDefaultExt);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_IsSaveSupportedOnFileExtension([MarshalAs(UnmanagedType.LPWStr)] string? sExtension);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetSupportedFileExtensionsLoad();
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_ShowHelp([MarshalAs(UnmanagedType.LPWStr)] string? sCurrentLanguageId, [MarshalAs(UnmanagedType.LPWStr)] string? sHelpTopic);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_ForceDeleteAllBackups(IntPtr pImageProcessorObject);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_UpdateContextMenuEntries([MarshalAs(UnmanagedType.LPWStr)] string? sCaption);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_FileExists([MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_AddProxyLogManager(IntPtr pLogManagerPtr);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_RemoveProxyLogManager(IntPtr pLogManagerPtr);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_HandleChangeDatabaseFolder(IntPtr pImageProcessorObject, int nResetToDefault, [MarshalAs(UnmanagedType.LPWStr)] string? sUri);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_CanChangeDatabaseFolder(IntPtr pImageProcessorObject);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetDatabaseFolder(IntPtr pImageProcessorObject);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern long POS_GetDataBaseSize(IntPtr pImageProcessorObject);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern bool POS_HasSessionBackups();
        [DllImport(DllName, ExactSpelling = true)]
        private static extern void POS_DeleteSessionBackups();

        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetUpgradeName();

        /// <summary>
        /// With Pack = 1 the five flag bytes follow the int with no padding, so Marshal.SizeOf
        /// gives 4 + 5 = 9 bytes. That size is the value Features writes into nStructSize and
        /// checks again after the native fill.
        /// </summary>
        [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode, Pack = 1)]
        private struct InteropFeaturesStruct
        {
            /// <summary>
            /// Set by the caller to the managed struct size before POS_FillFeatures; Features reads
            /// it again afterwards to compare the two layouts.
            /// </summary>
            public int nStructSize;
            public byte isPO2025; //byte == BOOL
            public byte isPO2026; //byte == BOOL
            public byte isPO11; //byte == BOOL
            public byte isPOPro26; //byte == BOOL
            public byte isPOFree; //byte == BOOL
        }

        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_FillFeatures(ref InteropFeaturesStruct pFeaturesStruct);
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_GetUsersFiltersFolder();
        [DllImport(DllName, ExactSpelling = true)]
        private static extern IntPtr POS_WIAPRinterObject_Init();
        /// <summary>
        /// The first read creates the instance through ??=; every later read returns that same
        /// object.
        /// </summary>
        public static PoApp Instance
        {
            get
            {
                _instance ??= new();
                return _instance;
            }
        }
        private PoApp()
        {
        }


        /// <summary>
        /// Passes the action number and the command text straight to the native startup hook and
        /// returns its int result unchanged.
        /// </summary>
        public int BeforeStartup(int nSpecialAction, string? sCommand)
        {
            Directory.GetCurrentDirectory();
            return POS_BeforeStartup(nSpecialAction, sCommand);
        }

        /// <summary>
        /// The crash-log switch crosses as an int: true becomes 1 and false becomes 0. The four
        /// names go through as UTF-16 strings, and null is allowed.
        /// </summary>
        public int Init_LogFiles(bool bCrashLogFiles, string? sApplicationName, string? sDllLogFile, string? sImageprocessorLogfile, string? sConverterLogfile)
        {
            return POS_Init_LogFileHandlershandlers(bCrashLogFiles ? 1 : 0, sApplicationName, sDllLogFile, sImageprocessorLogfile, sConverterLogfile);
        }

        /// <summary>
        /// The pointer is handed over as is; the managed side neither checks nor keeps it, so
        /// adding and removing the same pointer is left to the caller.
        /// </summary>
        public void AddProxyLogManager(IntPtr pLogManagerPtr)
        {
            POS_AddProxyLogManager(pLogManagerPtr);
        }
        public void RemoveProxyLogManager(IntPtr pLogManagerPtr)
        {
            POS_RemoveProxyLogManager(pLogManagerPtr);
        }

        public int BreakCallbacks()
        {
            return POS_BreakCallbacks();
        }
        /// <summary>
        /// The native teardown runs first, then the window helper is dropped, so a later
        /// OnWindowShown starts from a fresh helper.
        /// </summary>
        public void DeInit()
        {
            POS_DeInit();
            m_WindowInteropHelper = null;
        }


        public int Init_GUI(string? sApplicationName, string? sProductNumber, string? sUpdateVersionShort, string? sWindowsRegistryKey, string? sCurrentLanguageId)
        {
            return POS_Init_GUI(sApplicationName, sProductNumber, sUpdateVersionShort, sWindowsRegistryKey, sCurrentLanguageId);
        }

        /// <summary>
        /// EnsureHandle creates the Win32 handle if the window has none yet, so the native side
        /// always receives a real window handle rather than zero for a window that exists. The
        /// helper is stored in m_WindowInteropHelper and replaces any earlier one.
        /// </summary>
        public int OnWindowShown(Window? window)
        {
            m_WindowInteropHelper = new(window);
            return POS_OnWindowShown(m_WindowInteropHelper.EnsureHandle());
        }

        public void OnBeforeEnd()
        {
        }


        /// <summary>
        /// Named values go to the native store; the name and the value cross as UTF-16 strings.
        /// </summary>
        public void StoreString(string? sName, string? sValue)
        {
            POS_StoreString(sName, sValue);
        }
        /// <summary>
        /// The default travels to the native side together with the name. The returned pointer is
        /// turned into managed text by POBase.getStringFromIntPtr.
        /// </summary>
        public string? LoadString(string? sName, string? sDefault)
        {
            return POBase.getStringFromIntPtr(POS_LoadString(sName, sDefault));
        }

        public void StoreInt(string? sName, int nValue)
        {
            POS_StoreInt(sName, nValue);
        }
        /// <summary>
        /// The int and Int64 loads pass their defaults to the native side and return its answer
        /// unchanged; the conversion happens in native code, not here.
        /// </summary>
        public int LoadInt(string? sName, int nDefault)
        {
            return POS_LoadInt(sName, nDefault);
        }
        public Int64 LoadInt64(string? sName, Int64 nDefault)
        {
            return POS_LoadInt64(sName, nDefault);
        }
        public void StoreInt64(string? sName, Int64 nValue)
        {
            POS_StoreInt64(sName, nValue);
        }


        /// <summary>
        /// The System variants use their own native entry points, separate from StoreString and
        /// LoadString, so a name written through one pair is passed to different functions from the
        /// other.
        /// </summary>
        public void StoreSystemString(string? sName, string? sValue)
        {
            POS_StoreSystemString(sName, sValue);
        }
        public string? LoadSystemString(string? sName, string? sDefault)
        {
            return POBase.getStringFromIntPtr(POS_LoadSystemString(sName, sDefault));
        }
        /// <summary>
        /// LoadStaticString has no matching store method in this class; it only reads a value by
        /// name, with a default, through the same pointer-to-string conversion.
        /// </summary>
        public string? LoadStaticString(string? sName, string? sDefault)
        {
            return POBase.getStringFromIntPtr(POS_LoadStaticString(sName, sDefault));
        }


        /// <summary>
        /// The file checks below send uri.ToString() to the native side. None of them tests uri for
        /// null, so a null argument throws NullReferenceException before any native call.
        /// </summary>
        public bool GuessCanHandleFile(Uri uri)
        {
            return POS_GuessCanHandleFile(uri.ToString());
        }
        public bool GuessWindowsCanPrintFile(Uri uri)
        {
            return POS_GuessWindowsCanPrintFile(uri.ToString());
        }
        public bool IsFileOnReadOnlyMedium(Uri uri)
        {
            return POS_IsFileOnReadOnlyMedium(uri.ToString());
        }
        public bool DeleteFile(Uri uri)
        {
            return POS_DeleteFile(uri.ToString());
        }


        /// <summary>
        /// Loads a thumbnail no larger than maxSize and copies it into a managed bitmap. A null uri
        /// sets nErrorCode to -1 and returns null without a native call; any other failure returns
        /// null, with whatever code the native side wrote.
        /// </summary>
        public BitmapSource? LoadThumbnail(Uri? uri, int maxSize, ref int nErrorCode)
        {
            if(uri == null)
            {
                nErrorCode = -1;
                return null;
            }

            try
            {
                // The native loader may write nErrorCode even when it succeeds, so the caller sees
                // its value on every path after this call.
                IntPtr pImageObject = POS_LoadThumbnail(uri.ToString(), maxSize, ref nErrorCode);
                if (pImageObject == IntPtr.Zero)
                {
                    return null;
                }

                // The using disposes the native image object once its pixels have been copied into
                // the bitmap, so the bitmap returned to the caller no longer needs it.
                using (PO_ImageObject imageobject = new(pImageObject))
                {
                    if (imageobject == null || !imageobject.IsValid())
                    {
                        return null;
                    }


                    // Bgra32 takes 4 bytes per pixel at 96 dpi. For example, a 160 by 120 image
                    // gives a back buffer stride of at least 640 bytes.
                    WriteableBitmap winWriteableBitmap = new(imageobject.GetWidth(), imageobject.GetHeight(), 96, 96, System.Windows.Media.PixelFormats.Bgra32, null);


                    // The size comes from the bitmap's own stride and height, so it matches what
                    // WPF allocated. For the 160 by 120 example with a 640-byte stride this is 640
                    // * 120 = 76800 bytes.
                    int nBufferSize = winWriteableBitmap.BackBufferStride * winWriteableBitmap.PixelHeight;


                    // The native object writes its pixels straight into the WPF back buffer,
                    // bounded by nBufferSize. If it reports failure, the half-filled bitmap is
                    // discarded and null is returned.
                    if (imageobject.PutImageInBuffer(winWriteableBitmap.BackBuffer, nBufferSize, imageobject.GetWidth(), imageobject.GetHeight()) == false)
                    {
                        return null;
                    }

                    // A frozen bitmap can no longer change and can be used from threads other than
                    // the one that created it. It is frozen only when WPF reports that this is
                    // possible.
                    if (winWriteableBitmap.CanFreeze)
                    {
                        winWriteableBitmap.Freeze();
                    }

                    return winWriteableBitmap;
                }
            }
            catch (Exception ex)
            {
                // Any exception during the load or the copy is logged and then falls through to
                // return null. nErrorCode keeps whatever value was last written to it.
                log.Exception(ex);
            }
            return null;

        }





        /// <summary>
        /// Returns a processor wrapper for the image at uri, or null for a null uri, a zero native
        /// pointer or a wrapper that fails IsValid.
        /// </summary>
        public PO_ImageProcessorObject? POSAPP_LoadEditImagePreview(Uri? uri, int nMaxSize, bool bAllowUndo = false)
        {
            if(uri == null)
            {
                return null;
            }

            // A negative nMaxSize selects processor type 0 and any other value selects 2. For
            // example, -1 gives 0, and 0 or 800 give 2. bAllowUndo asks for type 0 as well: the
            // processor of a full load, whose steps can be undone. nMaxSize is forwarded unchanged
            // either way.
            int nMode = 0;

            if (nMaxSize >= 0 && !bAllowUndo)
            {
                nMode = 2;
            }

            // The chosen mode and the untouched nMaxSize go to the native loader together with the
            // uri text.
            IntPtr pImageProcessorObject = POS_LoadEditImagePreview(uri.ToString(), nMode, nMaxSize);
            if (pImageProcessorObject == IntPtr.Zero)
            {
                return null;
            }

            // The wrapper is built around the native pointer, and a wrapper that reports itself
            // invalid is not handed out.
            PO_ImageProcessorObject imageprocessor = new(pImageProcessorObject);
            if (imageprocessor == null || !imageprocessor.IsValid())
            {
                return null;
            }
            return imageprocessor;
        }



        /// <summary>
        /// A tree icon comes through the thumbnail loader at 16 pixels, the size of a tree row.
        /// Returns null for a null uri, a zero native pointer or an invalid image object.
        /// </summary>
        public PO_ImageObject? LoadIcon(Uri? iconUri)
        {
            if (iconUri == null)
            {
                return null;
            }

            // The error code is local and thrown away, so a caller of LoadIcon only sees null on
            // failure and never the reason.
            int nErrorCode = 0;
            IntPtr pImageObject = POS_LoadThumbnail(iconUri.ToString(), 16, ref nErrorCode);
            if (pImageObject == IntPtr.Zero)
            {
                return null;
            }

            // Unlike in LoadThumbnail, the image object is not wrapped in a using here: it is
            // returned to the caller, who is left to dispose it.
            PO_ImageObject imageobject = new(pImageObject);
            if (imageobject == null || !imageobject.IsValid())
            {
                return null;
            }
            return imageobject;
        }

        /// <summary>
        /// The same pattern as the preview loader, but through the LUT-effects entry point, with no
        /// mode choice and nMaxSize forwarded directly.
        /// </summary>
        public PO_ImageProcessorObject? POSAPP_LoadEditImageForLutEffects(Uri uri, int nMaxSize)
        {
            if (uri == null)
            {
                return null;
            }

            IntPtr pImageProcessorObject = POS_LoadEditImageLutEffects(uri.ToString(), nMaxSize);
            if (pImageProcessorObject == IntPtr.Zero)
            {
                return null;
            }

            PO_ImageProcessorObject imageprocessor = new(pImageProcessorObject);
            if (imageprocessor == null || !imageprocessor.IsValid())
            {
                return null;
            }
            return imageprocessor;
        }

        /// <summary>
        /// Starts a full edit through POS_StartEditImage with no size limit. It returns null on a
        /// null uri, a zero pointer or a wrapper that fails IsValid.
        /// </summary>
        public PO_ImageProcessorObject? POS_LoadEditImage(Uri uri)
        {
            if (uri == null)
            {
                return null;
            }

            IntPtr pImageProcessorObject = POS_StartEditImage(uri.ToString());
            if (pImageProcessorObject == IntPtr.Zero)
            {
                return null;
            }

            PO_ImageProcessorObject imageprocessor = new(pImageProcessorObject);
            if (imageprocessor == null || !imageprocessor.IsValid())
            {
                return null;
            }
            return imageprocessor;
        }

        /// <summary>
        /// Sends the folder text to the native side; the pointer that the native call returns is
        /// not read here.
        /// </summary>
        public void SetCurrentFolderUri(Uri uri)
        {
            POS_SetCurrentFolderUri(uri.ToString());
        }
        /// <summary>
        /// The switches become ints, so bResize true, bKeepMetadata false and bConvertToJPEG true
        /// are sent as 1, 0 and 1. A zero pointer gives null; otherwise the returned text becomes a
        /// new Uri. nResult is written by the native side either way.
        /// </summary>
        public Uri? ConvertAndResizeImage(Uri uri, int nLargestDimension, bool bResize, bool bKeepMetadata, bool bConvertToJPEG, ref int nResult)
        {
            IntPtr pConvertedString = POS_ConvertAndResizeImage(uri.ToString(), nLargestDimension, bResize ? 1 : 0, bKeepMetadata ? 1 : 0, bConvertToJPEG ? 1 : 0, ref nResult);

            if (pConvertedString == IntPtr.Zero)
            {
                return null;
            }
            return new(POBase.getStringFromIntPtr(pConvertedString));
        }


        /// <summary>
        /// The extension lists are returned exactly as the native side formats them; this class
        /// does not split or parse them.
        /// </summary>
        public string GetSupportedFileExtensionsSave(string? sDefaultextension)
        {
            return POBase.getStringFromIntPtr(POS_GetSupportedFileExtensionsSave(sDefaultextension));
        }
        public bool IsSaveSupportedOnFileExtension(string? sFileExtension)
        {
            return POS_IsSaveSupportedOnFileExtension(sFileExtension);
        }
        public string GetPreferredFileExtensionSave(string? sDefaultextension)
        {
            return POBase.getStringFromIntPtr(POS_GetPrefferredFileExtensionSave(sDefaultextension));
        }

        public string GetSupportedFileExtensionsLoad()
        {
            return POBase.getStringFromIntPtr(POS_GetSupportedFileExtensionsLoad());
        }

        public void ShowHelp(string? sCurrentLanguageId, string? sHelpTopic)
        {
            POS_ShowHelp(sCurrentLanguageId, sHelpTopic);
        }

        /// <summary>
        /// A null processor is sent as IntPtr.Zero and any other processor as its Instance pointer.
        /// The database methods below use the same mapping, and what zero means is decided on the
        /// native side.
        /// </summary>
        public void ForceDeleteAllBackups(PO_ImageProcessorObject? imageProcessorObject)
        {
            if (imageProcessorObject == null)
            {
                POS_ForceDeleteAllBackups(IntPtr.Zero);
                return;
            }
            POS_ForceDeleteAllBackups(imageProcessorObject.Instance);
        }
        public int UpdateContextMenuEntries(string? sCaption)
        {
            return POS_UpdateContextMenuEntries(sCaption);
        }

        public bool FileExists(Uri uri)
        {
            return POS_FileExists(uri.ToString());
        }
        /// <summary>
        /// A null newUri becomes an empty string, so a reset with no uri calls the native side with
        /// the processor pointer, 1 and an empty string.
        /// </summary>
        public int HandleChangeDatabaseFolder(PO_ImageProcessorObject? imageProcessorObject, bool bResetToDefault, Uri newUri)
        {
            string sUri = "";
            if (newUri != null)
            {
                sUri = newUri.ToString();
            }

            if (imageProcessorObject == null)
            {
                return POS_HandleChangeDatabaseFolder(IntPtr.Zero, bResetToDefault ? 1 : 0, sUri);
            }
            return POS_HandleChangeDatabaseFolder(imageProcessorObject.Instance, bResetToDefault ? 1 : 0, sUri);
        }
        public Int64 GetDataBaseSize(PO_ImageProcessorObject? imageProcessorObject)
        {
            if (imageProcessorObject == null)
            {
                return POS_GetDataBaseSize(IntPtr.Zero);
            }
            return POS_GetDataBaseSize(imageProcessorObject.Instance);
        }

        public bool CanChangeDatabaseFolder(PO_ImageProcessorObject? imageProcessorObject)
        {
            if (imageProcessorObject == null)
            {
                return POS_CanChangeDatabaseFolder(IntPtr.Zero);
            }
            return POS_CanChangeDatabaseFolder(imageProcessorObject.Instance);
        }
        /// <summary>
        /// pUri starts at zero and is then set by one of the two calls; a zero result gives null,
        /// and anything else is read as text and wrapped in a Uri.
        /// </summary>
        public Uri? GetDatabaseFolder(PO_ImageProcessorObject? imageProcessorObject)
        {
            IntPtr pUri = IntPtr.Zero;
            if (imageProcessorObject == null)
            {
                pUri = POS_GetDatabaseFolder(IntPtr.Zero);
            }
            else
            {
                pUri = POS_GetDatabaseFolder(imageProcessorObject.Instance);
            }

            if (pUri == IntPtr.Zero)
            {
                return null;
            }

            return new Uri(POBase.getStringFromIntPtr(pUri));
        }

        /// <summary>
        /// A zero pointer gives null, so callers can tell "no upgrade name" apart from a returned
        /// string.
        /// </summary>
        public string? GetUpgradeName()
        {
            IntPtr pUpgradeName = POS_GetUpgradeName();
            if (pUpgradeName == IntPtr.Zero)
            {
                return null;
            }

            return POBase.getStringFromIntPtr(pUpgradeName);
        }

        public bool HasSessionBackups()
        {
            return POS_HasSessionBackups();
        }

        public void DeleteSessionBackups()
        {
            POS_DeleteSessionBackups();
        }


        /// <summary>
        /// Returns null when the native side yields no folder; otherwise its text is wrapped in a
        /// new Uri.
        /// </summary>
        public Uri? GetUsersFiltersFolder()
        {
            IntPtr pFolderUri = POS_GetUsersFiltersFolder();

            if (pFolderUri == IntPtr.Zero)
            {
                return null;
            }

            return new(POBase.getStringFromIntPtr(pFolderUri));


        }


        /// <summary>
        /// Creates the native printer object and wraps it. It returns null for a zero pointer or
        /// for a wrapper that fails IsValid.
        /// </summary>
        public PO_WIAPRintObject? POS_Create_WIAPrinter()
        {
            IntPtr pWIAPrintObject = POS_WIAPRinterObject_Init();
            if (pWIAPrintObject == IntPtr.Zero)
            {
                return null;
            }

            PO_WIAPRintObject wiaPrinterObject = new(pWIAPrintObject);
            if (wiaPrinterObject == null || !wiaPrinterObject.IsValid())
            {
                return null;
            }
            return wiaPrinterObject;
        }


        /// <summary>
        /// A plain value struct: each read of Features builds a new copy, so changing a copy does
        /// not affect what later reads return.
        /// </summary>
        public struct AppFeatures
        {
            public bool bAllowBatchProcessingOptimize;
            public bool bShowFavorites;
            public bool bShowFeedback;
            public bool bAllowOnly20XXCommandsToolbar;
            public bool bAllowOnlyFreeCommandsToolbar;
            public bool bAllowOnlyPO11CommandsInToolbar;
            public bool bAllowOnlyPOPro26CommandsInToolbar;
            public bool bMultipleTabMenus;
            public bool bLockNon2022Commands;
            public bool bEnableLutFiles;
            public bool bExtendedExportDialog;

            // The tool menu and the toolbar editor read their gates as int flags: the tools open
            // only for an edition that was reported and doesn't lock the commands beyond the free
            // set, so an edition not handled unlocks nothing here either.
            private bool bToolsUnlocked { get { return !bLockNon2022Commands && (bAllowOnly20XXCommandsToolbar || bAllowOnlyPO11CommandsInToolbar || bAllowOnlyPOPro26CommandsInToolbar); } }
            /// <summary>
            /// All four int gates equal bToolsUnlocked. For the free edition, bLockNon2022Commands
            /// is true, so each one is 0. For PO11 the lock is false and
            /// bAllowOnlyPO11CommandsInToolbar is true, so each one is 1.
            /// </summary>
            public int bEnableFaceEffects { get { return bToolsUnlocked ? 1 : 0; } }
            public int bEnableEffectOverlays { get { return bToolsUnlocked ? 1 : 0; } }
            public int bEnableColorEffects { get { return bToolsUnlocked ? 1 : 0; } }
            public int bEnableAshWebUpload { get { return bToolsUnlocked ? 1 : 0; } }
            // Folders of the user's own .cube files come with the LUT files.
            public bool bUserCubeFolders { get { return bEnableLutFiles; } }
        }


        /// <summary>
        /// The values are distinct powers of two, so styles combine with bitwise OR. For example,
        /// StyleBold | StyleItalic is 3, and all three together are 7.
        /// </summary>
        public enum WatermarkFontStyle
        {
            StyleBold = 1,
            StyleItalic = 2,
            StyleUnderline = 4
        }



        /// <summary>
        /// Each read asks the native side again and builds a new AppFeatures. It throws instead of
        /// returning defaults when the struct exchange fails.
        /// </summary>
        public AppFeatures Features
        {
            get
            {
                InteropFeaturesStruct interopfeatures = new();
                // This writes 9, the packed size of one int and five bytes, so the native side can
                // tell which layout it is filling.
                interopfeatures.nStructSize = Marshal.SizeOf(interopfeatures);

                // A zero return from the native fill is treated as failure and throws before any
                // flag is read.
                if (POS_FillFeatures(ref interopfeatures) == 0)
                {
                    throw new Exception("could not fill features struct. Maybe the structsize is different to the native part?");
                }

                // The size field is compared again after the call; if the native side changed it,
                // the two layouts disagree and the getter throws.
                if (interopfeatures.nStructSize != Marshal.SizeOf(interopfeatures))
                {
                    throw new Exception("struct sizes for features does not match");
                }

                AppFeatures appfeatures = new();

                // Every flag starts off, so an edition that sets none of the five bytes yields all
                // false, and all int gates are 0.
                appfeatures.bAllowBatchProcessingOptimize = false;
                appfeatures.bShowFavorites = false;
                appfeatures.bAllowOnly20XXCommandsToolbar = false;
                appfeatures.bAllowOnlyFreeCommandsToolbar = false;
                appfeatures.bAllowOnlyPO11CommandsInToolbar = false;
                appfeatures.bAllowOnlyPOPro26CommandsInToolbar = false;
                appfeatures.bExtendedExportDialog = false;
                appfeatures.bMultipleTabMenus = false;
                appfeatures.bLockNon2022Commands = false;
                appfeatures.bShowFeedback = false;
                appfeatures.bEnableLutFiles = false;



                // The checks run in order and only the first edition whose byte is nonzero counts.
                // For example, if isPOFree and isPO11 were both set, only the free-edition flags
                // would be applied.
                if (interopfeatures.isPOFree != 0)
                {
                    appfeatures.bShowFavorites = true;
                    appfeatures.bMultipleTabMenus = true;
                    appfeatures.bLockNon2022Commands = true;
                    appfeatures.bAllowOnlyFreeCommandsToolbar = true;
                }
                else if (interopfeatures.isPO2025 != 0)
                {
                    // 2025 and 2026 are handled alike: each turns on only the 20XX toolbar set,
                    // which also opens the tool gates because the lock stays off.
                    appfeatures.bAllowOnly20XXCommandsToolbar = true;
                }
                else if (interopfeatures.isPO2026 != 0)
                {
                    appfeatures.bAllowOnly20XXCommandsToolbar = true;
                }
                else if (interopfeatures.isPO11 != 0)
                {
                    // PO11 gets its own toolbar set together with LUT files, and therefore user
                    // cube folders, plus batch optimize, favorites, multiple tab menus and
                    // feedback.
                    appfeatures.bAllowOnlyPO11CommandsInToolbar = true;
                    appfeatures.bEnableLutFiles = true;
                    appfeatures.bAllowBatchProcessingOptimize = true;
                    appfeatures.bShowFavorites = true;
                    appfeatures.bMultipleTabMenus = true;
                    appfeatures.bShowFeedback = true;
                }
                else if (interopfeatures.isPOPro26 != 0)
                {
                    // Pro26 gets the same flags as PO11, with its own toolbar set, and
                    // additionally the extended export dialog.
                    appfeatures.bAllowOnlyPOPro26CommandsInToolbar = true;
                    appfeatures.bEnableLutFiles = true;
                    appfeatures.bAllowBatchProcessingOptimize = true;
                    appfeatures.bShowFavorites = true;
                    appfeatures.bMultipleTabMenus = true;
                    appfeatures.bShowFeedback = true;
                    appfeatures.bExtendedExportDialog = true;
                }

                return appfeatures;
            }
        }


        [DllImport(DllName, ExactSpelling = true)]
        private static extern int POS_DEBUG_CheckCommand(ulong nCommand, int nTotalCommandCount);

    }
}
