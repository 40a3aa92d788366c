/* Plain stand-in of the native image library photooptimizer_shared.dll, for builds and tests
 * without the real engine. Lock, object list and release, UTF-16 strings, URIs, files. */
#include "photooptimizer_shared.h"
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#ifdef _WIN32
#  define WIN32_LEAN_AND_MEAN
#  define NOMINMAX
#  include <windows.h>
#  include <io.h>
#  include <sys/stat.h>
static SRWLOCK g_lock = SRWLOCK_INIT; /* statically initialised, no DllMain needed */
void pos_lock(void) { AcquireSRWLockExclusive(&g_lock); }
void pos_unlock(void) { ReleaseSRWLockExclusive(&g_lock); }
#else
#  include <pthread.h>
#  include <sys/stat.h>
#  include <unistd.h>
static pthread_mutex_t g_lock = PTHREAD_MUTEX_INITIALIZER;
void pos_lock(void) { pthread_mutex_lock(&g_lock); }
void pos_unlock(void) { pthread_mutex_unlock(&g_lock); }
#endif

#define MAGIC 0x504F5331u /* "POS1" */
static Obj* g_objs;

void* obj_new(int type, size_t size)
{
    Obj* o = calloc(1, size);
    if (!o) return NULL;
    o->magic = MAGIC;
    o->type = type;
    pos_lock();
    o->next = g_objs;
    g_objs = o;
    pos_unlock();
    return o;
}

void* obj_live(const void* p, int type)
{
    if (!p) return NULL;
    for (Obj* o = g_objs; o; o = o->next)
        if ((const void*)o == p) return (o->magic == MAGIC && o->type == type) ? o : NULL;
    return NULL;
}

BOOL32 obj_valid(const void* p, int type)
{
    pos_lock();
    BOOL32 r = obj_live(p, type) != NULL;
    pos_unlock();
    return r;
}

/* global: does any live processor have unsaved changes? */
API(BOOL32) POS_HasUnsavedChanges(void)
{
    BOOL32 r = 0;
    pos_lock();
    for (Obj* o = g_objs; o && !r; o = o->next)
        r = o->type == OT_PROC && ((PO_ImageProcessor*)o)->unsaved;
    pos_unlock();
    return r;
}

API(void) POS_ReleaseString(po_char16* pObject) { free(pObject); }

API(void) POS_ReleaseObject(void* pObject)
{
    Obj* o = NULL;
    pos_lock();
    for (Obj** pp = &g_objs; *pp; pp = &(*pp)->next)
        if ((void*)*pp == pObject) { o = *pp; *pp = o->next; break; }
    pos_unlock();
    if (!o) return; /* NULL, unknown or already released */
    o->magic = 0;
    if (o->type == OT_PROC) {
        PO_ImageProcessor* ip = (PO_ImageProcessor*)o;
        free(ip->uri);
        free(ip->path);
    } else if (o->type == OT_IMAGE) {
        free(((PO_ImageObject*)o)->buf);
    } else if (o->type == OT_PARAMS) {
        for (Param *q = ((PO_CommandParameters*)o)->list, *n; q; q = n) {
            n = q->next;
            free(q->name);
            free(q->s);
            free(q);
        }
    }
    free(o);
}

/* ---- UTF-16 ---- */
size_t u16len(const po_char16* s)
{
    size_t n = 0;
    if (s) while (s[n]) n++;
    return n;
}

po_char16* u16dup(const po_char16* s)
{
    if (!s) return NULL;
    size_t n = (u16len(s) + 1) * sizeof *s;
    po_char16* r = malloc(n);
    if (r) memcpy(r, s, n);
    return r;
}

int u16eq(const po_char16* a, const po_char16* b)
{
    static const po_char16 empty[1] = {0};
    if (!a) a = empty;
    if (!b) b = empty;
    while (*a && *a == *b) a++, b++;
    return *a == *b;
}

char* u8from16(const po_char16* s)
{
    if (!s) return NULL;
    char* r = malloc(u16len(s) * 3 + 1), *d = r;
    if (!r) return NULL;
    for (; *s; s++) {
        uint32_t c = *s;
        if (c >= 0xD800 && c < 0xDC00 && s[1] >= 0xDC00 && s[1] < 0xE000)
            c = 0x10000 + ((c - 0xD800) << 10) + (*++s - 0xDC00);
        if (c < 0x80) *d++ = (char)c;
        else if (c < 0x800) *d++ = (char)(0xC0 | c >> 6), *d++ = (char)(0x80 | (c & 63));
        else if (c < 0x10000) *d++ = (char)(0xE0 | c >> 12), *d++ = (char)(0x80 | (c >> 6 & 63)), *d++ = (char)(0x80 | (c & 63));
        else *d++ = (char)(0xF0 | c >> 18), *d++ = (char)(0x80 | (c >> 12 & 63)), *d++ = (char)(0x80 | (c >> 6 & 63)), *d++ = (char)(0x80 | (c & 63));
    }
    *d = 0;
    return r;
}

char* s8dup(const char* s)
{
    char* r = s ? malloc(strlen(s) + 1) : NULL;
    if (r) strcpy(r, s);
    return r;
}

po_char16* u16lit(const char* s)
{
    const unsigned char* u = (const unsigned char*)(s ? s : "");
    po_char16* r = malloc((strlen((const char*)u) + 1) * sizeof *r), *d = r;
    if (!r) return NULL;
    while (*u) {
        uint32_t c = *u++;
        int more = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        c &= more == 3 ? 7 : more == 2 ? 15 : more == 1 ? 31 : 127;
        for (; more && (*u & 0xC0) == 0x80; more--) c = c << 6 | (*u++ & 63);
        if (c >= 0x10000) *d++ = (po_char16)(0xD800 + ((c - 0x10000) >> 10)), c = 0xDC00 + (c & 0x3FF);
        *d++ = (po_char16)c;
    }
    *d = 0;
    return r;
}

/* ---- URIs ---- */
static int ci_prefix(const char* s, const char* pre)
{
    for (; *pre; s++, pre++) {
        char c = *s >= 'A' && *s <= 'Z' ? (char)(*s + 32) : *s;
        if (c != *pre) return 0;
    }
    return 1;
}

static int is_alpha(char c) { return (c | 32) >= 'a' && (c | 32) <= 'z'; }
static int hexval(char c) { return c >= '0' && c <= '9' ? c - '0' : (c | 32) >= 'a' && (c | 32) <= 'f' ? (c | 32) - 'a' + 10 : -1; }

/* file: URIs lose "file://" (and "localhost"), are percent-decoded and lose the '/' before a
 * drive letter; plain paths pass unchanged; other schemes (shellid: ...) have no path. */
char* uri_path(const po_char16* uri)
{
    char* s = u8from16(uri);
    if (!s || !*s) { free(s); return NULL; }
    if (ci_prefix(s, "file:")) {
        const char* p = s + 5;
        if (p[0] == '/' && p[1] == '/') {
            if (ci_prefix(p + 2, "localhost/")) p += 11;
            else if (p[2] == '/' || (is_alpha(p[2]) && p[3] == ':')) p += 2; /* file:///x, file://C:/x */
        }
        char* d = s; /* decode in place: the result is never longer */
        for (; *p; p++) {
            if (*p == '%' && hexval(p[1]) >= 0 && hexval(p[2]) >= 0) {
                *d++ = (char)(hexval(p[1]) * 16 + hexval(p[2]));
                p += 2;
            } else *d++ = *p;
        }
        *d = 0;
        if (s[0] == '/' && is_alpha(s[1]) && s[2] == ':') memmove(s, s + 1, strlen(s));
        return s;
    }
    size_t i = 0;
    while (is_alpha(s[i]) || (i && ((s[i] >= '0' && s[i] <= '9') || s[i] == '+' || s[i] == '-' || s[i] == '.'))) i++;
    if (i >= 2 && s[i] == ':') { free(s); return NULL; } /* another scheme */
    return s;
}

po_char16* uri_like(const char* path, const po_char16* like)
{
    char* l = u8from16(like);
    int file = l && ci_prefix(l, "file:");
    free(l);
    if (!file) return u16lit(path);
    char* o = malloc(strlen(path) * 3 + 10), *d = o;
    if (!o) return NULL;
    d += sprintf(d, "file://%s", path[0] == '/' ? "" : "/");
    for (const unsigned char* p = (const unsigned char*)path; *p; p++) {
        if (*p == '\\') *d++ = '/';
        else if (*p <= ' ' || *p >= 0x7F || *p == '%' || *p == '#' || *p == '?') d += sprintf(d, "%%%02X", *p);
        else *d++ = (char)*p;
    }
    *d = 0;
    po_char16* r = u16lit(o);
    free(o);
    return r;
}

void ext_of(const po_char16* s, char out[16])
{
    out[0] = 0;
    char* p = uri_path(s);
    if (!p) p = u8from16(s); /* no file path: look at the raw text */
    if (!p) return;
    const char *dot = NULL, *e = p;
    for (const char* c = p; *c; c++)
        if (*c == '.') dot = c;
        else if (*c == '/' || *c == '\\') dot = NULL, e = "";
    if (dot) e = dot + 1; /* "jpg", ".jpg" and "a.jpg" all give "jpg" */
    size_t n = strlen(e);
    if (n < 16)
        for (size_t i = 0; i <= n; i++) out[i] = e[i] >= 'A' && e[i] <= 'Z' ? (char)(e[i] + 32) : e[i];
    free(p);
}

int is_image_ext(const char* e)
{
    static const char* const list[] = {"jpg", "jpeg", "jpe", "jfif", "png", "bmp", "dib", "gif", "tif", "tiff",
                                       "webp", "heic", "heif", "ico", "dng", "cr2", "nef", "arw", "orf", "rw2", 0};
    for (int i = 0; list[i]; i++)
        if (!strcmp(e, list[i])) return 1;
    return 0;
}

/* ---- files ---- */
#ifdef _WIN32
static FILE* f_open(const char* path, const char* mode)
{
    po_char16 *w = u16lit(path), *m = u16lit(mode);
    FILE* f = (w && m) ? _wfopen((const wchar_t*)w, (const wchar_t*)m) : NULL;
    free(w);
    free(m);
    return f;
}
static int f_mode(const char* path) /* 0 missing, 1 file, 2 folder */
{
    po_char16* w = u16lit(path);
    struct _stat64 st;
    int r = w && _wstat64((const wchar_t*)w, &st) == 0 ? ((st.st_mode & _S_IFDIR) ? 2 : 1) : 0;
    free(w);
    return r;
}
static int f_access_w(const char* path)
{
    po_char16* w = u16lit(path);
    int r = w && _waccess((const wchar_t*)w, 2) == 0;
    free(w);
    return r;
}
int f_remove(const char* path)
{
    po_char16* w = u16lit(path);
    int r = w && _wremove((const wchar_t*)w) == 0;
    free(w);
    return r;
}
#else
static FILE* f_open(const char* path, const char* mode) { return fopen(path, mode); }
static int f_mode(const char* path)
{
    struct stat st;
    return stat(path, &st) == 0 ? (S_ISDIR(st.st_mode) ? 2 : 1) : 0;
}
static int f_access_w(const char* path) { return access(path, W_OK) == 0; }
int f_remove(const char* path) { return remove(path) == 0; }
#endif

int f_isfile(const char* path) { return path && f_mode(path) == 1; }
int f_exists(const char* path) { return path && f_mode(path) != 0; }

int f_writable(const char* path)
{
    if (!path) return 0;
    if (f_exists(path)) return f_access_w(path);
    char* dir = malloc(strlen(path) + 2);
    if (!dir) return 0;
    strcpy(dir, path);
    char* cut = NULL;
    for (char* c = dir; *c; c++)
        if (*c == '/' || *c == '\\') cut = c;
    if (cut) cut[cut == dir ? 1 : 0] = 0;
    else strcpy(dir, ".");
    int r = f_access_w(dir);
    free(dir);
    return r;
}

int f_copy(const char* from, const char* to)
{
    FILE *in = f_open(from, "rb"), *out = in ? f_open(to, "wb") : NULL;
    int ok = in && out;
    char buf[65536];
    size_t n;
    while (ok && (n = fread(buf, 1, sizeof buf, in)) > 0) ok = fwrite(buf, 1, n, out) == n;
    if (in) fclose(in);
    if (out && fclose(out) != 0) ok = 0;
    return ok;
}

int f_placeholder(const char* path)
{
    static const unsigned char bmp[58] = {'B', 'M', 58, 0, 0, 0, 0, 0, 0, 0, 54, 0, 0, 0, 40, 0, 0, 0, 1, 0, 0, 0,
                                          1, 0, 0, 0, 1, 0, 24, 0, 0, 0, 0, 0, 4, 0, 0, 0, 0x13, 0x0B, 0, 0, 0x13,
                                          0x0B, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0, 0x80, 0x80, 0x80, 0};
    FILE* f = f_open(path, "wb");
    if (!f) return 0;
    int ok = fwrite(bmp, 1, sizeof bmp, f) == sizeof bmp;
    return fclose(f) == 0 && ok;
}

int f_touch(const char* path)
{
    FILE* f = f_open(path, "ab");
    return f && fclose(f) == 0;
}

/* ---- pixels ---- */
void fit_size(int32_t* w, int32_t* h, int32_t max, int grow)
{
    int32_t big = *w > *h ? *w : *h;
    if (max <= 0 || big <= 0 || (big <= max && !grow)) return;
    *w = (int32_t)(((int64_t)*w * max + big / 2) / big);
    *h = (int32_t)(((int64_t)*h * max + big / 2) / big);
    if (*w < 1) *w = 1;
    if (*h < 1) *h = 1;
}

/* mid-grey, opaque, top-down rows of w BGRA pixels, stride size / h */
void fill_bgra(uint8_t* buf, int32_t size, int32_t w, int32_t h)
{
    int32_t stride = size / h;
    for (int32_t y = 0; y < h; y++)
        for (int32_t x = 0; x < w; x++) {
            uint8_t* px = buf + (size_t)y * (size_t)stride + (size_t)x * 4;
            px[0] = px[1] = px[2] = 0x80;
            px[3] = 0xFF;
        }
}
