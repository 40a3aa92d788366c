/*
 * Wraps one native image-processor object from photooptimizer_shared.dll, whose pointer POBase
 * stores as instance. Each public method passes that pointer to one exported function. Most
 * methods return the native int, bool or double unchanged. Pointer results become a string, a
 * Peru.Uri, or a new wrapper (PO_CommandParametersObject, PO_CommandParamInfoObject,
 * PO_ResultInfoObject, PO_ImageProcessorObject), with null for a zero pointer or a wrapper that
 * fails IsValid. The class holds no state besides the pointer and a logger, so multi-step tool
 * sessions (live actions, red eye, watermark, circle tool) live only in the native object between
 * calls. Some methods catch, log and return a fallback value, and one copies an exported image
 * into a frozen WPF bitmap.
 */
using Common.Logging.Classes;
using Common.Logging.Interfaces;
using Peru;
using System;
using System.Runtime.ConstrainedExecution;
using System.Runtime.InteropServices;
using System.Windows.Interop;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace Photooptimizer.Interop.classes
{
    /// <summary>
    /// Instances come from a caller that already holds a native pointer, or from
    /// CreateImageProcessorPreview, which wraps a second native object derived from this one.
    /// </summary>
    public class PO_ImageProcessorObject: POBase
    {
        
        /// <summary>
        /// Both loading-error imports return a pointer to native text, which GetLoadingError and
        /// GetLoadingErrorId turn into managed strings through the base helper.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr POS_ImageProcessorObject_GetLoadingError(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern IntPtr POS_ImageProcessorObject_GetLoadingErrorId(IntPtr pImageProcessorObject);

        /// <summary>
        /// Protected, so subclasses can call it directly; the bool return uses default marshalling,
        /// a 4-byte Win32 BOOL where any nonzero value reads as true.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern bool POS_ImageProcessorObject_IsValid(IntPtr pImageProcessorObject);
        
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern IntPtr POS_ImageProcessorObject_GetImageInfos(IntPtr pImageProcessorObject);

        /// <summary>
        /// Two size pairs are exported: the display-pixel pair backs GetWidth and GetHeight, and
        /// the image-pixel pair backs GetRealWidth and GetRealHeight, so the two pairs need not
        /// agree.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageProcessorObject_GetWidthForDisplayPixel(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageProcessorObject_GetHeightForDisplayPixel(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageProcessorObject_GetImageWidthPixel(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        protected static extern int POS_ImageProcessorObject_GetImageHeightPixel(IntPtr pImageProcessorObject);

        /// <summary>
        /// Writes pixels into a buffer the caller owns; nBufferSize tells the native side how many
        /// bytes it may write there.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_FillExternalBufferStream(IntPtr pImageProcessorObject, int nType, IntPtr pTargetBuffer, int nBufferSize, int nWidth, int nHeight);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_DoCommand(IntPtr pImageProcessorObject, ulong nCommand);

        /// <summary>
        /// Each DoCommand overload has a fixed argument list, so a command needing fewer values
        /// still passes every slot; the suffix names the count and kind, e.g. _4i_8f is four ints
        /// followed by eight doubles.
        /// </summary>
        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_DoCommand_5i(IntPtr pImageProcessorObject, ulong nCommand, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_DoCommand_6i(IntPtr pImageProcessorObject, ulong nCommand, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_DoCommand_4i_8f(IntPtr pImageProcessorObject, ulong nCommand, int nParamCount, int i1, int i2, int i3, int i4, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4);

        [DllImport("photooptimizer_shared.dll", CallingConvention = CallingConvention.StdCall)]
        private static extern int POS_ImageProcessorObject_DoAICOptimization(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern bool POS_ImageProcessorObject_UpdateParams(IntPtr pImageProcessorObject, int nStoreMetaData, int nUseOriginalFileDate, int nQuality);

        [DllImport("photooptimizer_shared.dll")]
        private static extern bool POS_ImageProcessorObject_HasChanges(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern bool POS_ImageProcessorObject_HasUnsavedChanges(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern bool POS_ImageProcessorObject_HasAlreadyEffect(IntPtr pImageProcessorObject, ulong nCommand);

        /// <summary>
        /// Shared by SaveAs (mode 1 with a target path) and saveChanges (mode 0 with an empty
        /// path); nResult is passed by reference so the native side can report a status alongside
        /// the returned path pointer.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_Save(IntPtr pImageProcessorObject, [MarshalAs(UnmanagedType.LPWStr)] string sUri, int nMode, ref int nResult);

        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_ExportImage(IntPtr pImageProcessorObject, IntPtr pCommandParametersObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_ExportImageAsWallpaper(IntPtr pImageProcessorObject, int nWallPaperExportMode);

        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_GetLiveActionParamInfos(IntPtr pImageProcessorObject, ulong nCommand);

        /// <summary>
        /// The UpdateLiveAction_* imports take no command id, so they act on whatever session the
        /// native object currently holds after this call.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_InitLiveAction(IntPtr pImageProcessorObject, ulong nCommand, uint nProcessId, int nParam);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_5i(IntPtr pImageProcessorObject, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_6i(IntPtr pImageProcessorObject, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_8i(IntPtr pImageProcessorObject, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6, int nValue7, int nValue8);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_3f(IntPtr pImageProcessorObject, int nParamCount, double f1, double f2, double f3);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_2i_1b(IntPtr pImageProcessorObject, int nParamCount, int nValue1, int nValue2, bool bValue1);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_3i_1b(IntPtr pImageProcessorObject, int nParamCount, int nValue1, int nValue2, int nValue3, bool bValue1);

        /// <summary>
        /// The only update import without nParamCount; the string goes out as a null-terminated
        /// UTF-16 pointer.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_UpdateLiveAction_1i_1s(IntPtr pImageProcessorObject, int nValue1, [MarshalAs(UnmanagedType.LPWStr)] string sValue);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_EndLiveAction(IntPtr pImageProcessorObject, bool bAddActionToPicture);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_Init(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_DoScan(IntPtr pImageProcessorObject, int x1, int y1, int x2, int y2);

        /// <summary>
        /// Reports one circle by index through ref doubles; the used flag comes back as an int and
        /// is converted to a bool by RedEyeGetCircleInformation.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_GetCircleInformation(IntPtr pImageProcessorObject, int nIndex, ref double fCenterX, ref double fCenterY, ref double fRadius, ref int nIsUsed);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_AddCircleInformation(IntPtr pImageProcessorObject, double fCenterX, double fCenterY, double fRadius);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_RemoveIndex(IntPtr pImageProcessorObject, int nIndex);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_IsIndexUsed(IntPtr pImageProcessorObject, int nIndex);


        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_getIndexCount(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_RedEye_EndInit(IntPtr pImageProcessorObject, int nAddResultToPicture);

        /// <summary>
        /// Fills six ref doubles for one frame index; ImageAgeGetFrameRect treats a 0 return as
        /// success.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_ImageAge_GetFrameRect(IntPtr pImageProcessorObject, int nIndex, ref double fTop, ref double fBottom, ref double fLeft, ref double fRight, ref double fWidth, ref double fHeight);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_Watermark_Init(IntPtr pImageProcessorObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_Watermark_EndInit(IntPtr pImageProcessorObject, int nAddResultToPicture, double fOffsetX, double fOffsetY, double fWidth, double fHeight);

        /// <summary>
        /// All three strings go out as UTF-16 pointers, and the resulting width and height come
        /// back through the two ref doubles.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_Watermark_UpdateOverlayImage(IntPtr pImageProcessorObject, 
            int nMode, 
            [MarshalAs(UnmanagedType.LPWStr)]
            string sImageUri,
            [MarshalAs(UnmanagedType.LPWStr)]
            string sUserText,
            [MarshalAs(UnmanagedType.LPWStr)]
            string sFontName,
            int nFontStyle,
            int nTextColor,
            int nOpacity,
            double fDestinationWidth,
            double fDestinationHeight,
            int bKeepAspectRatio,
            ref double fResultWidth,
            ref double fResultHeight);



        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_Init(IntPtr pImageProcessorObject, ulong nCommand);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_EndInit(IntPtr pImageProcessorObject, ulong nCommand, int nAddResultToPicture);

        /// <summary>
        /// The only circle-tool import that returns a double rather than an int.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern double POS_ImageProcessorObject_CircleTool_GetScaleFactor(IntPtr pImageProcessorObject, ulong nCommand);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_DoCircleFunction(IntPtr pImageProcessorObject, ulong nCommand, int nMode, double fCenterX, double fCenterY, double fRadius);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_MarkActualStep(IntPtr pImageProcessorObject, ulong nCommand);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_UndoLastStep(IntPtr pImageProcessorObject, ulong nCommand);

        [DllImport("photooptimizer_shared.dll")]
        private static extern int POS_ImageProcessorObject_CircleTool_GetMarkerCount(IntPtr pImageProcessorObject, ulong nCommand);
        

        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_ImageEffect_Apply(IntPtr pImageProcessorObject, [MarshalAs(UnmanagedType.LPWStr)]  string sImageEffectUri);

        /// <summary>
        /// Returns a native image-object pointer and writes a file size through nFileSize.
        /// </summary>
        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_Exporttool_tryGetResultImage(IntPtr pImageProcessorObject, IntPtr pCommandParametersObject, ref long nFileSize);

        [DllImport("photooptimizer_shared.dll")]
        private static extern long POS_ImageProcessorObject_Exporttool_tryGuessExifDataSize(IntPtr pImageProcessorObject, IntPtr pCommandParametersObject);

        [DllImport("photooptimizer_shared.dll")]
        private static extern IntPtr POS_ImageProcessorObject_CreateImageProcessorPreview(IntPtr pImageProcessorObject, int nMaxSize);


        /// <summary>
        /// Logger taken per instance; only the methods that catch exceptions use it, before they
        /// return their fallback value.
        /// </summary>
        private ILog log = LogfileManager.Instance.GetCurrentClassLogger();

        /// <summary>
        /// Only hands the raw pointer to POBase and checks nothing, which is why the methods that
        /// create wrappers call IsValid right after construction.
        /// </summary>
        public PO_ImageProcessorObject(IntPtr _Instance): base(_Instance)
        {            
        }

        /// <summary>
        /// The conversion is left to getStringFromIntPtr, including what a zero pointer turns into.
        /// </summary>
        public string GetLoadingErrorId()
        {
            return getStringFromIntPtr(POS_ImageProcessorObject_GetLoadingErrorId(instance));
        }

        public string GetLoadingError()
        {
            return getStringFromIntPtr(POS_ImageProcessorObject_GetLoadingError(instance));
        }

        public bool IsValid()
        {
            return POS_ImageProcessorObject_IsValid(instance);
        }
        
        /// <summary>
        /// Returns null in two cases: the native call yields a zero pointer, or the wrapped
        /// parameters report IsValid false, so callers must null-check before reading image infos.
        /// </summary>
        public PO_CommandParametersObject GetImageInfos()
        {
            var pImageInfoParameters = POS_ImageProcessorObject_GetImageInfos(instance);

            if (pImageInfoParameters == IntPtr.Zero)
                return null;

            var imageInfosParameters = new PO_CommandParametersObject(pImageInfoParameters);
            if (imageInfosParameters == null || !imageInfosParameters.IsValid())
                return null;

            return imageInfosParameters;
        }
        
        /// <summary>
        /// Display-pixel width; GetRealWidth gives the image-pixel width, which can differ.
        /// </summary>
        public int GetWidth()
        {
            return POS_ImageProcessorObject_GetWidthForDisplayPixel(instance);
        }

        public int GetHeight()
        {
            return POS_ImageProcessorObject_GetHeightForDisplayPixel(instance);
        }

        public int GetRealWidth()
        {
            return POS_ImageProcessorObject_GetImageWidthPixel(instance);
        }

        public int GetRealHeight()
        {
            return POS_ImageProcessorObject_GetImageHeightPixel(instance);
        }


        /// <summary>
        /// Returns the native status unchanged; pTargetBuffer must stay valid and hold at least
        /// nBufferSize bytes for the duration of the call.
        /// </summary>
        public int PutImageInBuffer(int nType, IntPtr pTargetBuffer, int nBufferSize, int nWidth, int nHeight)
        {
            return POS_ImageProcessorObject_FillExternalBufferStream(instance, nType, pTargetBuffer, nBufferSize, nWidth, nHeight);
        }



        public int DoAICOptimization()
        {
            return POS_ImageProcessorObject_DoAICOptimization(instance);
        }

        /// <summary>
        /// The ulong command id goes straight to the native side, and the int result is not
        /// interpreted here.
        /// </summary>
        public int DoCommand(ulong nCommand)
        {
                return POS_ImageProcessorObject_DoCommand(instance, nCommand);
        }

        /// <summary>
        /// nParamCount states how many of the five values are meaningful to the command.
        /// </summary>
        public int DoCommand_5i(ulong nCommand, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5)
        {
            return POS_ImageProcessorObject_DoCommand_5i(instance, nCommand, nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5);
        }

        /// <summary>
        /// Same pattern as DoCommand_5i with a sixth value slot.
        /// </summary>
        public int DoCommand_6i(ulong nCommand, int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5,int nValue6)
        {
            return POS_ImageProcessorObject_DoCommand_6i(instance, nCommand, nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6);
        }

        /// <summary>
        /// Positional: four ints, then the coordinate pairs (x1,y1) through (x4,y4) in that order,
        /// with nParamCount telling the native side how many are meaningful.
        /// </summary>
        public int DoCommand_4i_8f(ulong nCommand, int nParamCount, int i1, int i2, int i3, int i4, double x1, double y1, double x2, double y2, double x3, double y3, double x4, double y4)
        {
            return POS_ImageProcessorObject_DoCommand_4i_8f(instance, nCommand, nParamCount, i1, i2, i3, i4, x1, y1, x2, y2, x3, y3, x4, y4);
        }

        /// <summary>
        /// Passes the three settings as ints straight through to the native object.
        /// </summary>
        public void UpdateParams(int nStoreMetaData, int nUseOriginalFileDate, int nQuality)
        {
            POS_ImageProcessorObject_UpdateParams(instance, nStoreMetaData, nUseOriginalFileDate, nQuality);
        }

        /// <summary>
        /// Any exception from the call, such as a missing DLL or entry point, is logged and
        /// reported as false, so false cannot tell "no changes" apart from a failed call.
        /// </summary>
        public bool HasChanges()
        {
            try
            {
                return POS_ImageProcessorObject_HasChanges(instance);
            }
            catch (Exception e)
            {
                log.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Same fallback as HasChanges: a failed call reads as no unsaved changes.
        /// </summary>
        public bool HasUnsavedChanges()
        {
            try
            {
                return POS_ImageProcessorObject_HasUnsavedChanges(instance);
            }
            catch (Exception e)
            {
                log.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// Asks the native object about the effect for nCommand; a failed call logs and reads as
        /// false.
        /// </summary>
        public bool HasAlreadyEffect(ulong nCommand)
        {
            try
            {
                return POS_ImageProcessorObject_HasAlreadyEffect(instance, nCommand);
            }
            catch (Exception e)
            {
                log.Exception(e);
                return false;
            }
        }

        /// <summary>
        /// parameters.Instance is read outside any try block, so a null argument throws
        /// NullReferenceException to the caller; a zero native result or an invalid wrapper gives
        /// null.
        /// </summary>
        public PO_CommandParametersObject ExportImage(PO_CommandParametersObject parameters)
        {
            var pImageInfoParameters = POS_ImageProcessorObject_ExportImage(instance, parameters.Instance);

            if (pImageInfoParameters == IntPtr.Zero)
                return null;

            var imageInfosParameters = new PO_CommandParametersObject(pImageInfoParameters);
            if (imageInfosParameters == null || !imageInfosParameters.IsValid())
                return null;

            return imageInfosParameters;
        }

        /// <summary>
        /// Mode 1 with the target path as a string; returns the saved location as a Peru.Uri, or
        /// null when the native side returns a zero pointer or an exception is caught. A null
        /// sFileName throws at ToString inside the try, so it is logged and gives null.
        /// </summary>
        public global::Peru.Uri SaveAs(global::Peru.Uri sFileName, ref int nResult)
        {
            try
            {
                var pUri = POS_ImageProcessorObject_Save(instance, sFileName.ToString(), 1, ref nResult);
                if (pUri == IntPtr.Zero)
                    return null;

                return new Peru.Uri(getStringFromIntPtr(pUri));
            }
            catch (Exception e)
            {
                log.Exception(e);
                return null;
            }

        }

        /// <summary>
        /// Saves to the object's current location: mode 0 with an empty path, with the same null
        /// and logging behaviour as SaveAs.
        /// </summary>
        public global::Peru.Uri saveChanges(ref int nResult)
        {
            try
            {
                var pUri = POS_ImageProcessorObject_Save(instance, "", 0, ref nResult);
                if (pUri == IntPtr.Zero)
                    return null;

                return new Peru.Uri(getStringFromIntPtr(pUri));
            }
            catch (Exception e)
            {
                log.Exception(e);
                return null;
            }

        }

        /// <summary>
        /// Returns the native int, or -1 when an exception is caught and logged.
        /// </summary>
        public int exportImageAsWallpaper(int nMode)
        {
            try
            {
                return POS_ImageProcessorObject_ExportImageAsWallpaper(instance, nMode);
            }
            catch (Exception e)
            {
                log.Exception(e);
                return -1;
            }
        }

        /// <summary>
        /// Wraps the pointer as PO_CommandParamInfoObject; null for a zero pointer or an invalid
        /// wrapper.
        /// </summary>
        public PO_CommandParamInfoObject getLiveActionParamInfos(ulong nCommand)
        {
            var pointer = POS_ImageProcessorObject_GetLiveActionParamInfos(instance, nCommand);
            if (pointer == IntPtr.Zero)
                return null;

            var obj = new PO_CommandParamInfoObject(pointer);
            if (obj == null || !obj.IsValid())
                return null;

            return obj;
        }

        /// <summary>
        /// No managed state is kept: the session begun here lives only in the native object, and
        /// the update and end wrappers pass nothing that ties them to this command.
        /// </summary>
        public int InitLiveAction(ulong nCommand, uint nProcessId, int nParam)
        {
            return POS_ImageProcessorObject_InitLiveAction(instance, nCommand, nProcessId, nParam);
        }

        /// <summary>
        /// nParamCount tells the native side how many of the five slots to read; the result comes
        /// back unchanged.
        /// </summary>
        public int UpdateLiveAction_5i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_5i(instance, nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5);
        }

        public int UpdateLiveAction_6i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_6i(instance, nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6);
        }

        /// <summary>
        /// Widest integer update, with eight slots; the native int is returned as is.
        /// </summary>
        public int UpdateLiveAction_8i(int nParamCount, int nValue1, int nValue2, int nValue3, int nValue4, int nValue5, int nValue6, int nValue7, int nValue8)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_8i(instance, nParamCount, nValue1, nValue2, nValue3, nValue4, nValue5, nValue6, nValue7, nValue8);
        }

        /// <summary>
        /// Three double slots, for updates that need fractional values.
        /// </summary>
        public int UpdateLiveAction_3f(int nParamCount, double f1, double f2, double f3)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_3f(instance, nParamCount, f1, f2, f3);
        }

        /// <summary>
        /// The trailing bool uses default marshalling, a 4-byte Win32 BOOL.
        /// </summary>
        public int UpdateLiveAction_3i_1b(int nParamCount, int nValue1, int nValue2, int nValue3, bool bValue1)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_3i_1b(instance, nParamCount, nValue1, nValue2, nValue3, bValue1);
        }

        /// <summary>
        /// Two ints plus a bool, with the same default bool marshalling as the 3i_1b variant.
        /// </summary>
        public int UpdateLiveAction_2i_1b(int nParamCount, int nValue1, int nValue2, bool bValue1)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_2i_1b(instance, nParamCount, nValue1, nValue2, bValue1);
        }

        /// <summary>
        /// No count argument: one int and one string; a null sValue1 is marshalled as a null
        /// pointer.
        /// </summary>
        public int UpdateLiveAction_1i_1s(int nValue1, string sValue1)
        {
            return POS_ImageProcessorObject_UpdateLiveAction_1i_1s(instance, nValue1, sValue1);
        }


        /// <summary>
        /// The flag is passed as a marshalled bool here, whereas RedEyeEndInit and WatermarkEndInit
        /// convert theirs to 1 or 0 before the call.
        /// </summary>
        public int EndLiveAction(bool bAddActionToPicture)
        {
            return POS_ImageProcessorObject_EndLiveAction(instance, bAddActionToPicture);
        }

        /// <summary>
        /// Red-eye state stays in the native object between calls; each wrapper from here to
        /// RedEyeEndInit passes only the handle and its own arguments.
        /// </summary>
        public int RedEyeInit()
        {
            return POS_ImageProcessorObject_RedEye_Init(instance);
        }

        /// <summary>
        /// The scan rectangle is given by two corner points, (x1,y1) and (x2,y2), in ints.
        /// </summary>
        public int RedEyeDoScan(int x1, int y1, int x2, int y2)
        {
            return POS_ImageProcessorObject_RedEye_DoScan(instance, x1, y1, x2, y2);
        }

        /// <summary>
        /// nIsUsed starts at 0, so bIsUsed comes back false if the native side leaves it untouched;
        /// any nonzero value, e.g. 1 or -1, becomes true. bIsUsed is set even when nRes reports a
        /// failure, so check nRes first.
        /// </summary>
        public int RedEyeGetCircleInformation(int nIndex, ref double fCenterX, ref double fCenterY, ref double fRadius, ref bool bIsUsed)
        {
            int nIsUsed = 0;
            int nRes = POS_ImageProcessorObject_RedEye_GetCircleInformation(instance, nIndex, ref fCenterX, ref fCenterY, ref fRadius, ref nIsUsed);
            bIsUsed = (nIsUsed != 0);

            return nRes;
        }

        public int RedEyeAddCircleInformation(double fCenterX, double fCenterY, double fRadius)
        {
            return POS_ImageProcessorObject_RedEye_AddCircleInformation(instance, fCenterX, fCenterY, fRadius);
        }

        public int RedEyeRemoveIndex(int nIndex)
        {
            return POS_ImageProcessorObject_RedEye_RemoveIndex(instance, nIndex);
        }

        /// <summary>
        /// Returns the native int rather than a bool, unlike the flag that
        /// RedEyeGetCircleInformation converts.
        /// </summary>
        public int RedEyeIsIndexUsed(int nIndex)
        {
            return POS_ImageProcessorObject_RedEye_IsIndexUsed(instance, nIndex);
        }

        public int RedEyeGetIndexCount()
        {
            return POS_ImageProcessorObject_RedEye_getIndexCount(instance);
        }

        /// <summary>
        /// true becomes 1 and false 0 for the native int flag.
        /// </summary>
        public int RedEyeEndInit(bool bAddResultToPicture)
        {
            return POS_ImageProcessorObject_RedEye_EndInit(instance, (bAddResultToPicture == true) ? 1 : 0);
        }

        public int WatermarkInit()
        {
            return POS_ImageProcessorObject_Watermark_Init(instance);
        }

        /// <summary>
        /// The flag becomes 1 or 0; the offset and size doubles pass through as given.
        /// </summary>
        public int WatermarkEndInit(bool bAddResultToPicture, double fOffsetX, double fOffsetY, double fWidth, double fHeight)
        {
            return POS_ImageProcessorObject_Watermark_EndInit(instance, (bAddResultToPicture == true) ? 1 : 0, fOffsetX, fOffsetY, fWidth, fHeight);
        }

        /// <summary>
        /// A null imageUri is sent as an empty string rather than a null pointer, and
        /// bKeepAspectRatio becomes 1 or 0. fResultWidth and fResultHeight carry the caller's
        /// values in and return whatever the native side writes.
        /// </summary>
        public int WatermarkUpdateOverlayImage(int nMode, global::Peru.Uri imageUri, string sUsertext, string sFontName, int  nFontStyle, int nTextColor, int nOpacity, double fDestinationWidth, double fDestinationHeight, bool bKeepAspectRatio, ref double fResultWidth, ref double fResultHeight)
        {
            string sImageUri = "";
            if (imageUri != null)
                sImageUri = imageUri.ToString();

            return POS_ImageProcessorObject_Watermark_UpdateOverlayImage(instance, nMode, sImageUri, sUsertext, sFontName, nFontStyle, nTextColor, nOpacity, fDestinationWidth, fDestinationHeight, bKeepAspectRatio == true ? 1:0, ref fResultWidth, ref fResultHeight);
        }

        /// <summary>
        /// Every circle-tool wrapper repeats nCommand, which the native side receives on each call
        /// rather than storing it here.
        /// </summary>
        public int CircleTool_Init(ulong nCommand)
        {
            return POS_ImageProcessorObject_CircleTool_Init(instance, nCommand);
        }

        /// <summary>
        /// The native int status is returned widened to double; bAddResultToImage becomes 1 or 0.
        /// </summary>
        public double CircleTool_EndInit(ulong nCommand, bool bAddResultToImage)
        {
            return POS_ImageProcessorObject_CircleTool_EndInit(instance, nCommand, bAddResultToImage ? 1 : 0);
        }

        public double CircleTool_GetScaleFactor(ulong nCommand)
        {
            return POS_ImageProcessorObject_CircleTool_GetScaleFactor(instance, nCommand);
        }

        public int CircleTool_GetMarkerCount(ulong nCommand)
        {
            return POS_ImageProcessorObject_CircleTool_GetMarkerCount(instance, nCommand);
        }

        /// <summary>
        /// nMode is passed through for the native side to act on; centre and radius pass unchanged
        /// as doubles.
        /// </summary>
        public int CircleTool_DoCircleFunction(ulong nCommand, int nMode, double fCenterX, double fCenterY, double fRadius)
        {
            return POS_ImageProcessorObject_CircleTool_DoCircleFunction(instance, nCommand, nMode, fCenterX, fCenterY, fRadius);
        }

        public int CircleTool_MarkActualStep(ulong nCommand)
        {
            return POS_ImageProcessorObject_CircleTool_MarkActualStep(instance, nCommand);
        }

        public int CircleTool_UndoLastStep(ulong nCommand)
        {
            return POS_ImageProcessorObject_CircleTool_UndoLastStep(instance, nCommand);
        }


        /// <summary>
        /// Returns true only when the native call returns 0, so a nonzero status such as 1 or -1
        /// reads as false.
        /// </summary>
        public bool ImageAgeGetFrameRect(int nFrameNumber, ref double fTop, ref double fBottom, ref double fLeft, ref double fRight, ref double fWidth, ref double fHeight)
        {
            return POS_ImageProcessorObject_ImageAge_GetFrameRect( instance,  nFrameNumber,  ref fTop,  ref fBottom,  ref fLeft,  ref fRight,  ref fWidth, ref fHeight) == 0;
        }

        /// <summary>
        /// The effect path goes out as a UTF-16 string; the result is wrapped as
        /// PO_ResultInfoObject, with null for a zero pointer or an invalid wrapper.
        /// </summary>
        public PO_ResultInfoObject ImageEffect_Apply(string sEffectUri)
        {
            var pResultObj = POS_ImageProcessorObject_ImageEffect_Apply(instance, sEffectUri);
            if (pResultObj == IntPtr.Zero)
                return null;

            PO_ResultInfoObject resultObj = new PO_ResultInfoObject(pResultObj);
            if (resultObj == null || !resultObj.IsValid())
                return null;

            return resultObj;
        }

        public BitmapSource Exporttool_tryGetResultImage(PO_CommandParametersObject parameters, ref long nFileSize)
        {
            // Set before the try so nFileSize stays -1 if anything throws before the native side
            // writes it.
            nFileSize = -1;
            try
            {
                // Inside the try, so a null parameters argument is caught and logged rather than
                // thrown, unlike ExportImage.
                var pImageObj = POS_ImageProcessorObject_Exporttool_tryGetResultImage(instance, parameters.Instance, ref nFileSize);
                if (pImageObj == IntPtr.Zero)
                    return null;

                // The using block disposes the native image wrapper on every exit, including the
                // early returns; by then the pixels have already been copied into the WPF bitmap.
                using (var imageObj = new PO_ImageObject(pImageObj))
                {
                    if (imageObj == null || !imageObj.IsValid())
                        return null;

                    // Bitmap at the native image's size, 96 DPI, 32-bit BGRA, no palette.
                    var ims = new WriteableBitmap(imageObj.GetWidth(), imageObj.GetHeight(), 96, 96, PixelFormats.Bgra32, null);

                    // Total back-buffer bytes are stride times rows, e.g. a 100x50 Bgra32 bitmap
                    // has stride 400 and needs 20000 bytes; computed as long, then cast to int for
                    // the copy.
                    var cbPixels = (long)ims.BackBufferStride * ims.PixelHeight;

                    // A false from the copy returns null; the width and height passed are the
                    // image's own, matching the bitmap.
                    if (!imageObj.PutImageInBuffer(ims.BackBuffer, (int)cbPixels, imageObj.GetWidth(), imageObj.GetHeight()))
                        return null;

                    // A frozen WPF bitmap is read-only and usable from any thread, so it can be
                    // handed to the UI thread after being built elsewhere.
                    if (ims.CanFreeze)
                    { 
                        ims.Freeze();
                    }

                    return ims;
                }
            }
            catch (Exception e)
            {
                // Logged, then control falls through to return null.
                log.Exception(e);
            }
            return null;
        }


        /// <summary>
        /// nMaxSize is passed straight on; the result wraps a separate native processor object, or
        /// is null for a zero pointer or an IsValid failure.
        /// </summary>
        public PO_ImageProcessorObject CreateImageProcessorPreview(int nMaxSize)
        {
            var pImageProcessorObject = POS_ImageProcessorObject_CreateImageProcessorPreview(instance, nMaxSize);

            if (pImageProcessorObject == IntPtr.Zero)
                return null;

            var imgProcessorObject = new PO_ImageProcessorObject(pImageProcessorObject);

            if (imgProcessorObject == null || !imgProcessorObject.IsValid())
                return null;

            return imgProcessorObject;
        }


        /// <summary>
        /// Returns the native long unchanged; parameters.Instance is read without a guard, so a
        /// null argument throws.
        /// </summary>
        public long exporttool_tryGuessExifDataSize(PO_CommandParametersObject parameters)
        {
            return POS_ImageProcessorObject_Exporttool_tryGuessExifDataSize(instance, parameters.Instance);
        }
    }
}
