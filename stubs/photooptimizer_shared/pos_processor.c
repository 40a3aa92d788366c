/* Plain stand-in of the native image library photooptimizer_shared.dll, for builds and tests
 * without the real engine. Image processor and image object exports: blank placeholder pixels
 * (mid-grey, opaque BGRA) whose size follows the commands. */
#include "photooptimizer_shared.h"
#include <stdlib.h>
#include <string.h>

#define PROC(p) ((PO_ImageProcessor*)obj_live((p), OT_PROC))
/* run the statements under the lock when p is a live processor `ip`; r keeps `dflt` otherwise */
#define WITH_PROC(type, dflt, ...)                    \
    type r = (dflt);                                  \
    pos_lock();                                       \
    PO_ImageProcessor* ip = PROC(p);                  \
    if (ip) { __VA_ARGS__; }                          \
    pos_unlock();                                     \
    return r;

static void touch(PO_ImageProcessor* ip) { ip->changed = ip->unsaved = 1; }

/* DoCommand*: 0 nothing changed, 1 pixels changed, 2 size changed (lock held) */
static int32_t apply(PO_ImageProcessor* ip, uint64_t cmd, int32_t n, const int32_t* v)
{
    int32_t w = ip->w, h = ip->h, r = 0;
    if (cmd == POS_CMD_ROTATE_L || cmd == POS_CMD_ROTATE_R) w = ip->h, h = ip->w, r = 1;
    else if (cmd == POS_CMD_MIRROR_H || cmd == POS_CMD_MIRROR_V) r = 1;
    else if (cmd == POS_CMD_ROTATE && n >= 1 && v[0] % 360) {
        r = 1;
        if ((v[0] % 180 + 180) % 180 == 90) w = ip->h, h = ip->w;
    } else if (cmd == POS_CMD_RESIZE && n >= 2 && v[0] > 0 && v[1] > 0) w = v[0], h = v[1];
    else if (cmd == POS_CMD_RESIZE && n >= 1) fit_size(&w, &h, v[0], 1);
    if (w != ip->w || h != ip->h) r = 2;
    ip->w = w, ip->h = h;
    if (r) touch(ip);
    return r;
}

API(BOOL32) POS_ImageProcessorObject_IsValid(PO_ImageProcessor* p) { return obj_valid(p, OT_PROC); }
API(po_str) POS_ImageProcessorObject_GetLoadingError(PO_ImageProcessor* p) { return u16lit(""); }
API(po_str) POS_ImageProcessorObject_GetLoadingErrorId(PO_ImageProcessor* p) { return u16lit(""); }
API(int32_t) POS_ImageProcessorObject_GetWidthForDisplayPixel(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, r = ip->w) }
API(int32_t) POS_ImageProcessorObject_GetHeightForDisplayPixel(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, r = ip->h) }
API(int32_t) POS_ImageProcessorObject_GetImageWidthPixel(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, r = ip->w) }
API(int32_t) POS_ImageProcessorObject_GetImageHeightPixel(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, r = ip->h) }

/* 0 = filled; -1 = bad arguments. nType (plain, filtered, overlay, frame ...) looks the same here */
API(int32_t) POS_ImageProcessorObject_FillExternalBufferStream(PO_ImageProcessor* p, int32_t nType, uint8_t* pTargetBuffer,
                                                                int32_t nBufferSize, int32_t nWidth, int32_t nHeight)
{
    if (!obj_valid(p, OT_PROC) || !pTargetBuffer || nWidth <= 0 || nHeight <= 0 || nBufferSize < (int64_t)nWidth * nHeight * 4) return -1;
    fill_bgra(pTargetBuffer, nBufferSize, nWidth, nHeight);
    return 0;
}

API(int32_t) POS_ImageProcessorObject_DoCommand(PO_ImageProcessor* p, uint64_t nCommand) { WITH_PROC(int32_t, -1, r = apply(ip, nCommand, 0, NULL)) }
API(int32_t) POS_ImageProcessorObject_DoCommand_5i(PO_ImageProcessor* p, uint64_t nCommand, int32_t nParamCount, int32_t nValue1,
                                                   int32_t nValue2, int32_t nValue3, int32_t nValue4, int32_t nValue5)
{
    int32_t v[5] = {nValue1, nValue2, nValue3, nValue4, nValue5};
    WITH_PROC(int32_t, -1, r = apply(ip, nCommand, nParamCount > 5 ? 5 : nParamCount, v))
}
API(int32_t) POS_ImageProcessorObject_DoCommand_6i(PO_ImageProcessor* p, uint64_t nCommand, int32_t nParamCount, int32_t nValue1,
                                                   int32_t nValue2, int32_t nValue3, int32_t nValue4, int32_t nValue5, int32_t nValue6)
{
    int32_t v[6] = {nValue1, nValue2, nValue3, nValue4, nValue5, nValue6};
    WITH_PROC(int32_t, -1, r = apply(ip, nCommand, nParamCount > 6 ? 6 : nParamCount, v))
}
API(int32_t) POS_ImageProcessorObject_DoCommand_4i_8f(PO_ImageProcessor* p, uint64_t nCommand, int32_t nParamCount, int32_t i1,
                                                      int32_t i2, int32_t i3, int32_t i4, double x1, double y1, double x2,
                                                      double y2, double x3, double y3, double x4, double y4)
{
    int32_t v[4] = {i1, i2, i3, i4};
    WITH_PROC(int32_t, -1, r = apply(ip, nCommand, nParamCount > 4 ? 4 : nParamCount, v))
}
API(int32_t) POS_ImageProcessorObject_DoAICOptimization(PO_ImageProcessor* p) { return 0; }
API(BOOL32) POS_ImageProcessorObject_UpdateParams(PO_ImageProcessor* p, int32_t nStoreMetaData, int32_t nUseOriginalFileDate, int32_t nQuality)
{
    return obj_valid(p, OT_PROC);
}
API(BOOL32) POS_ImageProcessorObject_HasChanges(PO_ImageProcessor* p) { WITH_PROC(BOOL32, 0, r = ip->changed) }
API(BOOL32) POS_ImageProcessorObject_HasUnsavedChanges(PO_ImageProcessor* p) { WITH_PROC(BOOL32, 0, r = ip->unsaved) }
API(BOOL32) POS_ImageProcessorObject_HasAlreadyEffect(PO_ImageProcessor* p, uint64_t nCommand) { return 0; }

/* "" or NULL: save to the original (its bytes are kept: the pixels never changed), otherwise
 * copy the source file to sUri (or write a placeholder without source). Returns a copy of the
 * URI written, in the form received; *nResult 0 = saved, -1 = failed. */
API(po_str) POS_ImageProcessorObject_Save(PO_ImageProcessor* p, const po_char16* sUri, int32_t nMode, int32_t* nResult)
{
    char *src = NULL, *dst;
    po_char16* uri = NULL;
    pos_lock();
    PO_ImageProcessor* ip = PROC(p);
    if (ip) src = s8dup(ip->path), uri = u16dup(u16len(sUri) ? sUri : ip->uri);
    pos_unlock();
    int ok = 0;
    dst = u16len(sUri) ? uri_path(sUri) : s8dup(src);
    if (ip && dst) {
        if (src && !strcmp(src, dst) && f_isfile(dst)) ok = f_touch(dst);
        else if (f_isfile(src)) ok = f_copy(src, dst);
        else ok = f_placeholder(dst);
    }
    if (ok) {
        pos_lock();
        if ((ip = PROC(p)) != NULL) {
            ip->unsaved = 0;
            if (u16len(sUri)) {
                free(ip->uri), free(ip->path);
                ip->uri = u16dup(sUri), ip->path = s8dup(dst);
            }
        }
        pos_unlock();
    } else free(uri), uri = NULL;
    free(src), free(dst);
    if (nResult) *nResult = ok ? 0 : -1;
    return uri;
}

static PO_CommandParameters* new_params(void) { return obj_new(OT_PARAMS, sizeof(PO_CommandParameters)); }
API(PO_CommandParameters*) POS_ImageProcessorObject_GetImageInfos(PO_ImageProcessor* p)
{
    int32_t w = POS_ImageProcessorObject_GetImageWidthPixel(p), h = POS_ImageProcessorObject_GetImageHeightPixel(p);
    PO_CommandParameters* c = w > 0 ? new_params() : NULL;
    if (c) POS_CommandParametersObject_AddIntValue(c, u"Width", w), POS_CommandParametersObject_AddIntValue(c, u"Height", h);
    return c;
}
API(PO_CommandParameters*) POS_ImageProcessorObject_ExportImage(PO_ImageProcessor* p, PO_CommandParameters* pParams)
{
    return obj_valid(p, OT_PROC) ? new_params() : NULL;
}
API(int32_t) POS_ImageProcessorObject_ExportImageAsWallpaper(PO_ImageProcessor* p, int32_t nWallPaperExportMode) { return 0; }

/* never NULL: the default shape (see pos_objects.c) for every command */
API(PO_CommandParamInfo*) POS_ImageProcessorObject_GetLiveActionParamInfos(PO_ImageProcessor* p, uint64_t nCommand)
{
    /* one int "Value" 0..100 (default 50); the tools that take more or other values as their dialogs ask them */
    PO_CommandParamInfo* pi = obj_new(OT_PARAMINFO, sizeof *pi);
    if (!pi) return NULL;
    pi->interval = 100;
    pi->nints = (nCommand == POS_CMD_IMAGE_AGE) ? 4 : (nCommand == POS_CMD_WAVE || nCommand == POS_CMD_SHEAR) ? 5 : 1;
    for (int i = 0; i < pi->nints; i++) pi->min[i] = 0, pi->max[i] = 100, pi->def[i] = 50;
    if (nCommand == POS_CMD_IMAGE_AGE) pi->max[2] = pi->max[3] = 3, pi->def[2] = pi->def[3] = 0;
    if (nCommand == POS_CMD_FRAME || nCommand == POS_CMD_OVERLAY) pi->max[0] = 5, pi->def[0] = -1;
    return pi;
}

/* live actions: the 5i update applies the command given at InitLiveAction; ending with "add" counts as a change */
API(int32_t) POS_ImageProcessorObject_InitLiveAction(PO_ImageProcessor* p, uint64_t nCommand, uint32_t nProcessId, int32_t nParam) { WITH_PROC(int32_t, 0, ip->live = nCommand) }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_5i(PO_ImageProcessor* p, int32_t n, int32_t v1, int32_t v2, int32_t v3, int32_t v4, int32_t v5)
{
    int32_t v[5] = {v1, v2, v3, v4, v5}; /* the live command with these values, as DoCommand_5i */
    WITH_PROC(int32_t, 0, r = apply(ip, ip->live, n > 5 ? 5 : n, v))
}
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_6i(PO_ImageProcessor* p, int32_t n, int32_t v1, int32_t v2, int32_t v3, int32_t v4, int32_t v5, int32_t v6) { return 0; }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_8i(PO_ImageProcessor* p, int32_t n, int32_t v1, int32_t v2, int32_t v3, int32_t v4, int32_t v5, int32_t v6, int32_t v7, int32_t v8) { return 0; }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_3f(PO_ImageProcessor* p, int32_t n, double f1, double f2, double f3) { return 0; }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_2i_1b(PO_ImageProcessor* p, int32_t n, int32_t v1, int32_t v2, BOOL32 b1) { return 0; }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_3i_1b(PO_ImageProcessor* p, int32_t n, int32_t v1, int32_t v2, int32_t v3, BOOL32 b1) { return 0; }
API(int32_t) POS_ImageProcessorObject_UpdateLiveAction_1i_1s(PO_ImageProcessor* p, int32_t v1, const po_char16* s) { return 0; }
API(int32_t) POS_ImageProcessorObject_EndLiveAction(PO_ImageProcessor* p, BOOL32 bAdd) { WITH_PROC(int32_t, 0, ip->live = 0; if (bAdd) touch(ip)) }

/* red eye: the scan finds nothing; circles added by hand are kept until EndInit */
API(int32_t) POS_ImageProcessorObject_RedEye_Init(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, ip->ncircles = 0) }
API(int32_t) POS_ImageProcessorObject_RedEye_DoScan(PO_ImageProcessor* p, int32_t x1, int32_t y1, int32_t x2, int32_t y2) { return 0; }
API(int32_t) POS_ImageProcessorObject_RedEye_GetCircleInformation(PO_ImageProcessor* p, int32_t nIndex, double* fCenterX, double* fCenterY, double* fRadius, int32_t* nIsUsed)
{
    WITH_PROC(int32_t, -1, if (nIndex >= 0 && nIndex < ip->ncircles) {
        *fCenterX = ip->circles[nIndex][0], *fCenterY = ip->circles[nIndex][1], *fRadius = ip->circles[nIndex][2];
        *nIsUsed = 1, r = 0;
    })
}
API(int32_t) POS_ImageProcessorObject_RedEye_AddCircleInformation(PO_ImageProcessor* p, double fCenterX, double fCenterY, double fRadius)
{
    WITH_PROC(int32_t, -1, if (ip->ncircles < 16) {
        double* c = ip->circles[ip->ncircles];
        c[0] = fCenterX, c[1] = fCenterY, c[2] = fRadius, r = ip->ncircles++;
    })
}
API(int32_t) POS_ImageProcessorObject_RedEye_RemoveIndex(PO_ImageProcessor* p, int32_t nIndex)
{
    WITH_PROC(int32_t, -1, if (nIndex >= 0 && nIndex < ip->ncircles) {
        memmove(ip->circles[nIndex], ip->circles[nIndex + 1], sizeof ip->circles[0] * (size_t)(--ip->ncircles - nIndex));
        r = 0;
    })
}
API(int32_t) POS_ImageProcessorObject_RedEye_IsIndexUsed(PO_ImageProcessor* p, int32_t nIndex) { WITH_PROC(int32_t, 0, r = nIndex >= 0 && nIndex < ip->ncircles) }
API(int32_t) POS_ImageProcessorObject_RedEye_getIndexCount(PO_ImageProcessor* p) { WITH_PROC(int32_t, 0, r = ip->ncircles) }
API(int32_t) POS_ImageProcessorObject_RedEye_EndInit(PO_ImageProcessor* p, int32_t nAdd) { WITH_PROC(int32_t, 0, if (nAdd && ip->ncircles) touch(ip); ip->ncircles = 0) }

API(int32_t) POS_ImageProcessorObject_ImageAge_GetFrameRect(PO_ImageProcessor* p, int32_t nIndex, double* fTop, double* fBottom, double* fLeft, double* fRight, double* fWidth, double* fHeight)
{
    WITH_PROC(int32_t, -1, *fTop = *fLeft = 0; *fRight = *fWidth = ip->w; *fBottom = *fHeight = ip->h; r = 0)
}
API(int32_t) POS_ImageProcessorObject_Watermark_Init(PO_ImageProcessor* p) { return 0; }
API(int32_t) POS_ImageProcessorObject_Watermark_EndInit(PO_ImageProcessor* p, int32_t nAdd, double fOffsetX, double fOffsetY, double fWidth, double fHeight)
{
    WITH_PROC(int32_t, 0, if (nAdd) touch(ip))
}
API(int32_t) POS_ImageProcessorObject_Watermark_UpdateOverlayImage(PO_ImageProcessor* p, int32_t nMode, const po_char16* sImageUri, const po_char16* sUserText,
                                                                   const po_char16* sFontName, int32_t nFontStyle, int32_t nTextColor, int32_t nOpacity,
                                                                   double fDestinationWidth, double fDestinationHeight, int32_t bKeepAspectRatio,
                                                                   double* fResultWidth, double* fResultHeight)
{
    if (fResultWidth) *fResultWidth = fDestinationWidth;
    if (fResultHeight) *fResultHeight = fDestinationHeight;
    return 0;
}

/* circle tools (bleaching, remove spot, clone area): markers are counted, nothing is drawn */
API(int32_t) POS_ImageProcessorObject_CircleTool_Init(PO_ImageProcessor* p, uint64_t nCommand) { WITH_PROC(int32_t, 0, ip->markers = 0) }
API(int32_t) POS_ImageProcessorObject_CircleTool_EndInit(PO_ImageProcessor* p, uint64_t nCommand, int32_t nAdd) { WITH_PROC(int32_t, 0, if (nAdd && ip->markers) touch(ip); ip->markers = 0) }
API(double) POS_ImageProcessorObject_CircleTool_GetScaleFactor(PO_ImageProcessor* p, uint64_t nCommand) { return 1.0; }
API(int32_t) POS_ImageProcessorObject_CircleTool_DoCircleFunction(PO_ImageProcessor* p, uint64_t nCommand, int32_t nMode, double fCenterX, double fCenterY, double fRadius) { WITH_PROC(int32_t, 0, ip->markers++) }
API(int32_t) POS_ImageProcessorObject_CircleTool_MarkActualStep(PO_ImageProcessor* p, uint64_t nCommand) { return 0; }
API(int32_t) POS_ImageProcessorObject_CircleTool_UndoLastStep(PO_ImageProcessor* p, uint64_t nCommand) { WITH_PROC(int32_t, 0, if (ip->markers) ip->markers--) }
API(int32_t) POS_ImageProcessorObject_CircleTool_GetMarkerCount(PO_ImageProcessor* p, uint64_t nCommand) { WITH_PROC(int32_t, 0, r = ip->markers) }

/* an effect file "applied": counts as a change; the result object has no values */
API(PO_ResultInfo*) POS_ImageProcessorObject_ImageEffect_Apply(PO_ImageProcessor* p, const po_char16* sImageEffectUri)
{
    pos_lock();
    PO_ImageProcessor* ip = PROC(p);
    if (ip && u16len(sImageEffectUri)) touch(ip);
    pos_unlock();
    return ip ? obj_new(OT_RESULT, sizeof(PO_ResultInfo)) : NULL;
}
API(PO_ImageObject*) POS_ImageProcessorObject_Exporttool_tryGetResultImage(PO_ImageProcessor* p, PO_CommandParameters* pParams, int64_t* nFileSize)
{
    int32_t w = POS_ImageProcessorObject_GetImageWidthPixel(p), h = POS_ImageProcessorObject_GetImageHeightPixel(p);
    PO_ImageObject* im = w > 0 ? image_new(w, h) : NULL;
    if (im && nFileSize) *nFileSize = (int64_t)w * h / 4; /* a rough JPEG size */
    return im;
}
API(int64_t) POS_ImageProcessorObject_Exporttool_tryGuessExifDataSize(PO_ImageProcessor* p, PO_CommandParameters* pParams) { return 0; }
API(PO_ImageProcessor*) POS_ImageProcessorObject_CreateImageProcessorPreview(PO_ImageProcessor* p, int32_t nMaxSize)
{
    PO_ImageProcessor* np = obj_new(OT_PROC, sizeof *np);
    if (!np) return NULL;
    pos_lock();
    PO_ImageProcessor* ip = PROC(p);
    if (ip) np->uri = u16dup(ip->uri), np->path = s8dup(ip->path), np->w = ip->w, np->h = ip->h;
    pos_unlock();
    if (!ip) { POS_ReleaseObject(np); return NULL; }
    fit_size(&np->w, &np->h, nMaxSize, 0);
    return np;
}

/* ---- image objects (thumbnails, export results) ---- */
PO_ImageObject* image_new(int32_t w, int32_t h)
{
    PO_ImageObject* im = obj_new(OT_IMAGE, sizeof *im);
    if (im) im->w = w, im->h = h;
    return im;
}
#define IMG(p) ((PO_ImageObject*)obj_live((p), OT_IMAGE))
API(BOOL32) POS_ImageObject_IsValid(PO_ImageObject* p) { return obj_valid(p, OT_IMAGE); }
/* int32_t as PO_ImageObject.cs imports it; ImageObject.cs imports these names returning double,
 * which would read the wrong register (x87/XMM0 instead of EAX/RAX) */
API(int32_t) POS_ImageObject_GetWidthPixel(PO_ImageObject* p) { int32_t r = 0; pos_lock(); if (IMG(p)) r = p->w; pos_unlock(); return r; }
API(int32_t) POS_ImageObject_GetHeightPixel(PO_ImageObject* p) { int32_t r = 0; pos_lock(); if (IMG(p)) r = p->h; pos_unlock(); return r; }
/* borrowed pointer: top-down BGRA, stride 4 * width, valid while the object lives */
API(uint8_t*) POS_ImageObject_GetBuffer(PO_ImageObject* p)
{
    uint8_t* r = NULL;
    pos_lock();
    if (IMG(p)) {
        int32_t size = p->w * p->h * 4;
        if (!p->buf && (p->buf = malloc((size_t)size)) != NULL) fill_bgra(p->buf, size, p->w, p->h);
        r = p->buf;
    }
    pos_unlock();
    return r;
}
API(BOOL32) POS_ImageObject_PutImageInBuffer(PO_ImageObject* p, uint8_t* pTargetBuffer, int32_t nBufferSize, int32_t nWidth, int32_t nHeight)
{
    if (!obj_valid(p, OT_IMAGE) || !pTargetBuffer || nWidth <= 0 || nHeight <= 0 || nBufferSize < (int64_t)nWidth * nHeight * 4) return 0;
    fill_bgra(pTargetBuffer, nBufferSize, nWidth, nHeight);
    return 1;
}
