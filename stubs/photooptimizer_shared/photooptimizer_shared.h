/* Plain stand-in of the native image library photooptimizer_shared.dll, for builds and tests
 * without the real engine. It exports every entry point that the [DllImport]s in
 * Photooptimizer.Interop import (139 names) plus POS_ReleaseObject. This header holds
 * the ABI types and the stand-in's internals. ABI rules: strings are UTF-16 (uint16_t, never
 * wchar_t), a .NET bool is a 4-byte BOOL32, InteropFeaturesStruct is 9 bytes packed, every
 * returned po_str is a fresh malloc'd copy that the caller frees with POS_ReleaseString
 * (NULL-safe). */
#ifndef PHOTOOPTIMIZER_SHARED_H
#define PHOTOOPTIMIZER_SHARED_H
#include <stddef.h>
#include <stdint.h>

#if defined(_WIN32)
#  define POS_EXPORT __declspec(dllexport)
#  if defined(_M_IX86) || defined(__i386__)
#    define POS_CALL __stdcall /* DllImports are StdCall; only 32-bit Windows tells them apart */
#  else
#    define POS_CALL
#  endif
#else
#  define POS_EXPORT __attribute__((visibility("default")))
#  define POS_CALL
#endif
#define POS_API(ret) POS_EXPORT ret POS_CALL

typedef uint16_t po_char16;  /* UTF-16 code unit (LPWStr) */
typedef po_char16* po_str;   /* returned string: fresh heap copy, freed by POS_ReleaseString */
typedef int32_t BOOL32;      /* default .NET bool marshalling: 4-byte Win32 BOOL */

typedef struct PO_ImageObject PO_ImageObject;
typedef struct PO_ImageProcessor PO_ImageProcessor;
typedef struct PO_CommandParameters PO_CommandParameters;
typedef struct PO_CommandParamInfo PO_CommandParamInfo;
typedef struct PO_CommandParam PO_CommandParam;
typedef struct PO_ResultInfo PO_ResultInfo;
typedef struct PO_ParamObject PO_ParamObject;
typedef struct PO_WIAPrinter PO_WIAPrinter;

#pragma pack(push, 1)
typedef struct {
    int32_t nStructSize; /* in: 9 (Marshal.SizeOf); out: 9 */
    uint8_t isPO2025, isPO2026, isPO11, isPOPro26, isPOFree;
} InteropFeaturesStruct;
#pragma pack(pop)
_Static_assert(sizeof(InteropFeaturesStruct) == 9, "must match Marshal.SizeOf = 9");

/* Command values the stand-in acts on (DoCommand*), as Photooptimizer.classes.MainCommands gives
 * them; every other command changes nothing (0). */
#define POS_CMD_RESIZE     0x1000000000000810ULL /* 1 param: longest side; 2 params: width, height */
#define POS_CMD_ROTATE_L   0x1000000000000901ULL /* 90 deg left: sides swap */
#define POS_CMD_ROTATE_R   0x1000000000000902ULL /* 90 deg right: sides swap */
#define POS_CMD_MIRROR_H   0x1000000000000903ULL
#define POS_CMD_MIRROR_V   0x1000000000000904ULL
#define POS_CMD_IMAGE_AGE  0x100000000000080FULL /* live action: 4 ints (brightness, contrast, colour mode, effect mode) */
#define POS_CMD_SHEAR      0x2000000000000832ULL /* live actions of 5 ints */
#define POS_CMD_WAVE       0x2000000000000833ULL
#define POS_CMD_FRAME      0x2000000000000837ULL /* live actions of 1 int: the chosen frame or overlay */
#define POS_CMD_OVERLAY    0x2000000000000838ULL
#define POS_CMD_ROTATE     0x1000000000000808ULL /* 1 param: degrees; 90/270 swap the sides */

/* The exports are defined with API(ret) in pos_*.c (139 DllImport names + POS_ReleaseObject);
 * only those called across files are declared here. POS_ReleaseObject is the extra export (not
 * a DllImport in 002): it frees any object this library created (processor, image, param info,
 * parameters, result, printer); NULL-safe, idempotent, any thread. */
#define API POS_API
API(void) POS_ReleaseObject(void* pObject);
API(BOOL32) POS_CommandParametersObject_AddIntValue(PO_CommandParameters* p, const po_char16* sName, int32_t nValue);

#define DEF_W 640 /* size of every loaded image (blank placeholder pixels) */
#define DEF_H 480

/* Every object starts with Obj; live objects are kept in one list so that IsValid and
 * POS_ReleaseObject can tell a live handle from anything else. */
enum { OT_PROC = 1, OT_IMAGE, OT_PARAMINFO, OT_PARAMS, OT_RESULT, OT_PRINTER, OT_PARAMOBJ, OT_CMDPARAM };
typedef struct Obj { struct Obj* next; uint32_t magic; int type; } Obj;

struct PO_ImageProcessor {
    Obj o;
    po_char16* uri; /* as received (NULL: no source) */
    char* path;     /* UTF-8 file path behind uri, or NULL */
    int32_t w, h;   /* pixel size (display size is the same) */
    int changed, unsaved, markers, ncircles;
    uint64_t live;  /* command of the open live action, 0: none */
    double circles[16][3];
};
struct PO_ImageObject { Obj o; int32_t w, h; uint8_t* buf; };
struct PO_CommandParamInfo { Obj o; int32_t interval, nints; int32_t min[5], max[5], def[5]; };
typedef struct Param { struct Param* next; po_char16* name; int kind; int64_t n; double f; po_char16* s; } Param;
struct PO_CommandParameters { Obj o; Param* list; int32_t result; };
struct PO_ResultInfo { Obj o; };
struct PO_WIAPrinter { Obj o; int count; };
struct PO_ParamObject { Obj o; };
struct PO_CommandParam { Obj o; };

/* global lock: taken only by exports, never by the helpers below */
void pos_lock(void);
void pos_unlock(void);
void* obj_new(int type, size_t size);           /* takes the lock itself */
void* obj_live(const void* p, int type);        /* lock held: p if live and of that type */
BOOL32 obj_valid(const void* p, int type);      /* takes the lock itself */

/* UTF-16 strings */
size_t u16len(const po_char16* s);
po_char16* u16dup(const po_char16* s);          /* NULL -> NULL */
po_char16* u16lit(const char* utf8);            /* fresh UTF-16 copy of a UTF-8 string */
int u16eq(const po_char16* a, const po_char16* b); /* NULL equals "" */
char* u8from16(const po_char16* s);             /* NULL -> NULL */
char* s8dup(const char* s);                     /* NULL -> NULL */

/* URIs and files (paths are UTF-8) */
char* uri_path(const po_char16* uri);           /* file: URI or plain path -> path, else NULL */
po_char16* uri_like(const char* path, const po_char16* like); /* path in the form of `like` */
void ext_of(const po_char16* s, char out[16]);  /* lower-case extension without dot */
int is_image_ext(const char* ext);
int f_isfile(const char* path);
int f_exists(const char* path);
int f_writable(const char* path);               /* file, or its folder when it doesn't exist */
int f_remove(const char* path);
int f_copy(const char* from, const char* to);
int f_placeholder(const char* path);            /* writes a 1x1 grey BMP */
int f_touch(const char* path);                  /* opens for append: content kept */

PO_ImageObject* image_new(int32_t w, int32_t h);
void fit_size(int32_t* w, int32_t* h, int32_t max, int grow); /* keep aspect */
void fill_bgra(uint8_t* buf, int32_t size, int32_t w, int32_t h);
#endif
