/* Plain stand-in of the native image library photooptimizer_shared.dll, for builds and tests
 * without the real engine. The PoApp exports: edition, settings, file tests, loaders, paths. */
#include "photooptimizer_shared.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <time.h>

/* ---- edition: always the free edition; nothing switches it ---- */
API(int32_t) POS_FillFeatures(InteropFeaturesStruct* p)
{
    if (!p || p->nStructSize != (int32_t)sizeof(InteropFeaturesStruct)) return 0;
    p->isPO2025 = p->isPO2026 = p->isPO11 = p->isPOPro26 = 0;
    p->isPOFree = 1;
    p->nStructSize = (int32_t)sizeof(InteropFeaturesStruct);
    return 1;
}
API(po_str) POS_GetUpgradeName(void) { return NULL; }
API(po_str) POS_LoadStaticString(const po_char16* sName, const po_char16* sDefault) { return u16dup(sDefault); }

/* ---- settings: in memory for the run; one namespace for ints and strings (system strings apart).
 * Keys are opaque UTF-16 (NULL is the key ""). Ints are kept as int64: LoadInt64 finds StoreInt,
 * LoadInt truncates StoreInt64; a value of the other kind makes Load* return the default. ---- */
typedef struct Setting { struct Setting* next; po_char16* key; int sys, isstr; int64_t n; po_char16* s; } Setting;
static Setting* g_settings;

static Setting* set_find(const po_char16* key, int sys) /* lock held */
{
    for (Setting* e = g_settings; e; e = e->next)
        if (e->sys == sys && u16eq(e->key, key)) return e;
    return NULL;
}

static void set_store(const po_char16* key, int sys, int isstr, int64_t n, const po_char16* s)
{
    static const po_char16 empty[1] = {0};
    po_char16* copy = isstr ? u16dup(s ? s : empty) : NULL;
    pos_lock();
    Setting* e = set_find(key, sys);
    if (!e && (e = calloc(1, sizeof *e)) != NULL) {
        e->key = u16dup(key);
        e->sys = sys;
        e->next = g_settings;
        g_settings = e;
    }
    if (e) {
        free(e->s);
        e->s = copy, e->isstr = isstr, e->n = n;
    } else free(copy);
    pos_unlock();
}

static int set_int(const po_char16* key, int64_t* out) /* 1 if an int is stored under key */
{
    pos_lock();
    Setting* e = set_find(key, 0);
    int ok = e && !e->isstr;
    if (ok) *out = e->n;
    pos_unlock();
    return ok;
}

static po_str set_string(const po_char16* key, int sys, const po_char16* def)
{
    pos_lock();
    Setting* e = set_find(key, sys);
    po_str r = u16dup(e && e->isstr ? e->s : def);
    pos_unlock();
    return r;
}

API(void) POS_StoreString(const po_char16* sName, const po_char16* sValue) { set_store(sName, 0, 1, 0, sValue); }
API(po_str) POS_LoadString(const po_char16* sName, const po_char16* sDefault) { return set_string(sName, 0, sDefault); }
API(void) POS_StoreSystemString(const po_char16* sName, const po_char16* sValue) { set_store(sName, 1, 1, 0, sValue); }
API(po_str) POS_LoadSystemString(const po_char16* sName, const po_char16* sDefault) { return set_string(sName, 1, sDefault); }
API(void) POS_StoreInt(const po_char16* sName, int32_t nValue) { set_store(sName, 0, 0, nValue, NULL); }
API(void) POS_StoreInt64(const po_char16* sName, int64_t nValue) { set_store(sName, 0, 0, nValue, NULL); }
API(int64_t) POS_LoadInt64(const po_char16* sName, int64_t nDefault)
{
    int64_t v;
    return set_int(sName, &v) ? v : nDefault;
}
API(int32_t) POS_LoadInt(const po_char16* sName, int32_t nDefault)
{
    int64_t v;
    return set_int(sName, &v) ? (int32_t)(uint32_t)(uint64_t)v : nDefault; /* low 32 bits */
}

/* ---- start-up, shut-down and other calls with nothing to do here ---- */
API(int32_t) POS_BeforeStartup(int32_t nAction, const po_char16* sCommand) { return 0; }
API(int32_t) POS_Init_LogFileHandlershandlers(int32_t nCrashlogFiles, const po_char16* sApplicationName, const po_char16* sDllLogFile,
                                               const po_char16* sImageprocessorLogfile, const po_char16* sConverterLogfile)
{
    return 0;
}
API(int32_t) POS_Init_GUI(const po_char16* sApplicationName, const po_char16* sProductNumber, const po_char16* sUpdateVersionShort,
                          const po_char16* sWindowsRegistryKey, const po_char16* sCurrentLanguageId)
{
    return 0;
}
API(void) POS_DeInit(void) {} /* settings stay for the run */
API(int32_t) POS_BreakCallbacks(void) { return 0; }
API(int32_t) POS_OnWindowShown(void* hWnd) { return 0; }
API(int32_t) POS_ShowHelp(const po_char16* sCurrentLanguageId, const po_char16* sHelpTopic) { return 0; }
API(int32_t) POS_UpdateContextMenuEntries(const po_char16* sCaption) { return 0; }
API(void) POS_AddProxyLogManager(void* pLogManager) {}
API(void) POS_RemoveProxyLogManager(void* pLogManager) {}
API(int32_t) POS_ForceDeleteAllBackups(PO_ImageProcessor* p) { return 0; }
API(BOOL32) POS_HasSessionBackups(void) { return 0; }
API(void) POS_DeleteSessionBackups(void) {}
API(po_str) POS_GetUsersFiltersFolder(void) { return NULL; }
API(int32_t) POS_DEBUG_CheckCommand(uint64_t nCommand, int32_t nTotalCommandCount) { return 0; }

/* ---- folders ---- */
static po_char16 *g_dbfolder, *g_curfolder;

API(void*) POS_SetCurrentFolderUri(const po_char16* sUri)
{
    po_char16* c = u16dup(sUri);
    pos_lock();
    free(g_curfolder);
    g_curfolder = c;
    pos_unlock();
    return NULL; /* PoApp ignores (and never frees) the result */
}
API(BOOL32) POS_CanChangeDatabaseFolder(PO_ImageProcessor* p) { return 1; }
API(int64_t) POS_GetDataBaseSize(PO_ImageProcessor* p) { return 0; }
API(po_str) POS_GetDatabaseFolder(PO_ImageProcessor* p)
{
    pos_lock();
    po_str r = u16dup(g_dbfolder);
    pos_unlock();
    return r;
}
/* 0 moved (or reset), -10 same folder, -1 no folder given */
API(int32_t) POS_HandleChangeDatabaseFolder(PO_ImageProcessor* p, int32_t nResetToDefault, const po_char16* sUri)
{
    if (!nResetToDefault && !u16len(sUri)) return -1;
    po_char16* c = nResetToDefault ? NULL : u16dup(sUri);
    int32_t r = 0;
    pos_lock();
    if (c && u16eq(c, g_dbfolder)) r = -10, free(c);
    else free(g_dbfolder), g_dbfolder = c;
    pos_unlock();
    return r;
}

/* ---- file tests, done for real ---- */
API(BOOL32) POS_GuessCanHandleFile(const po_char16* sUri)
{
    char e[16];
    ext_of(sUri, e);
    return is_image_ext(e);
}
API(BOOL32) POS_GuessWindowsCanPrintFile(const po_char16* sUri) { return POS_GuessCanHandleFile(sUri); }
API(BOOL32) POS_FileExists(const po_char16* sUri)
{
    char* path = uri_path(sUri);
    BOOL32 r = f_isfile(path);
    free(path);
    return r;
}
API(BOOL32) POS_IsFileOnReadOnlyMedium(const po_char16* sUri)
{
    char* path = uri_path(sUri);
    BOOL32 r = path && !f_writable(path);
    free(path);
    return r;
}
API(BOOL32) POS_DeleteFile(const po_char16* sUri)
{
    char* path = uri_path(sUri);
    BOOL32 r = f_isfile(path) && f_remove(path);
    free(path);
    return r;
}

/* ---- file types ---- */
static const char* const g_save[][2] = {
    {"|jpg|jpeg|jpe|jfif|", "JPEG (*.jpg;*.jpeg)|*.jpg;*.jpeg"},
    {"|png|", "PNG (*.png)|*.png"},
    {"|bmp|", "BMP (*.bmp)|*.bmp"},
    {"|tif|tiff|", "TIFF (*.tif;*.tiff)|*.tif;*.tiff"},
};
#define NSAVE (int)(sizeof g_save / sizeof g_save[0])

static int save_type(const po_char16* s, char e[16])
{
    char key[20];
    ext_of(s, e);
    if (!*e) return -1;
    sprintf(key, "|%s|", e);
    for (int i = 0; i < NSAVE; i++)
        if (strstr(g_save[i][0], key)) return i;
    return -1;
}

API(BOOL32) POS_IsSaveSupportedOnFileExtension(const po_char16* sExtension)
{
    char e[16];
    return save_type(sExtension, e) >= 0;
}
API(po_str) POS_GetPrefferredFileExtensionSave(const po_char16* sDefaultExt)
{
    char e[16], dot[18] = ".jpg";
    if (save_type(sDefaultExt, e) >= 0) sprintf(dot, ".%s", e);
    return u16lit(dot);
}
/* a FileDialog filter; the type of sDefaultExt comes first */
API(po_str) POS_GetSupportedFileExtensionsSave(const po_char16* sDefaultExt)
{
    char e[16], buf[512] = "";
    int first = save_type(sDefaultExt, e);
    if (first < 0) first = 0;
    strcat(buf, g_save[first][1]);
    for (int i = 0; i < NSAVE; i++)
        if (i != first) strcat(strcat(buf, "|"), g_save[i][1]);
    return u16lit(buf);
}
API(po_str) POS_GetSupportedFileExtensionsLoad(void)
{
    return u16lit("Images|*.jpg;*.jpeg;*.jpe;*.jfif;*.png;*.bmp;*.dib;*.gif;*.tif;*.tiff;*.webp;*.heic;*.heif;*.ico;"
                  "*.dng;*.cr2;*.nef;*.arw;*.orf;*.rw2|All files (*.*)|*.*");
}

/* ---- loading: any existing file gives a DEF_W x DEF_H placeholder, capped by nMaxSize ---- */
static PO_ImageProcessor* open_proc(const po_char16* uri, int32_t nMaxSize)
{
    char* path = uri_path(uri);
    PO_ImageProcessor* ip = f_isfile(path) ? obj_new(OT_PROC, sizeof *ip) : NULL;
    if (!ip) { free(path); return NULL; }
    ip->uri = u16dup(uri);
    ip->path = path;
    ip->w = DEF_W, ip->h = DEF_H;
    fit_size(&ip->w, &ip->h, nMaxSize, 0);
    return ip;
}
API(PO_ImageProcessor*) POS_StartEditImage(const po_char16* sUri) { return open_proc(sUri, 0); }
API(PO_ImageProcessor*) POS_LoadEditImagePreview(const po_char16* sUri, int32_t nImageprocessorType, int32_t nMaxSize)
{
    return open_proc(sUri, nImageprocessorType == 0 ? 0 : nMaxSize); /* type 0 (full, undoable) loads whole */
}
API(PO_ImageProcessor*) POS_LoadEditImageLutEffects(const po_char16* sUri, int32_t nMaxSize) { return open_proc(sUri, nMaxSize); }

/* *nErrorCode: 0 loaded, -1 no URI, -2 no such file, -3 out of memory */
API(PO_ImageObject*) POS_LoadThumbnail(const po_char16* sUri, int32_t nMaxSize, int32_t* nErrorCode)
{
    char* path = uri_path(sUri);
    int32_t w = DEF_W, h = DEF_H, err = !sUri ? -1 : !f_isfile(path) ? -2 : 0;
    PO_ImageObject* im = NULL;
    free(path);
    if (!err) {
        fit_size(&w, &h, nMaxSize, 0);
        if (!(im = image_new(w, h))) err = -3;
    }
    if (nErrorCode) *nErrorCode = err;
    return im;
}

/* copies the file to a new temp file (never hands back the original); *res 0 = done */
API(po_str) POS_ConvertAndResizeImage(const po_char16* sUri, int32_t nLargestDimension, int32_t nResize, int32_t nKeepMetaData,
                                      int32_t nConvertToJPEG, int32_t* nConverterResult)
{
    static unsigned counter;
    char* path = uri_path(sUri);
    po_str r = NULL;
    if (f_isfile(path)) {
        const char *tmp = getenv("TMPDIR"), *base = path;
        if (!tmp) tmp = getenv("TEMP");
        if (!tmp) tmp = getenv("TMP");
        if (!tmp) tmp = "/tmp";
        for (const char* c = path; *c; c++)
            if (*c == '/' || *c == '\\') base = c + 1;
        pos_lock();
        unsigned n = ++counter;
        pos_unlock();
        char* out = malloc(strlen(tmp) + strlen(base) + 48);
        if (out) {
            sprintf(out, "%s/pos_convert_%u_%u_%s", tmp, (unsigned)time(NULL), n, base);
            if (nConvertToJPEG) {
                char* dot = strrchr(out + strlen(tmp), '.');
                strcpy(dot ? dot : out + strlen(out), ".jpg");
            }
            if (f_copy(path, out)) r = uri_like(out, sUri);
            free(out);
        }
    }
    free(path);
    if (nConverterResult) *nConverterResult = r ? 0 : -1;
    return r;
}
