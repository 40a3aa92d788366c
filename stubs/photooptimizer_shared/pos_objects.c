/* Plain stand-in of the native image library photooptimizer_shared.dll, for builds and tests
 * without the real engine. Small objects: param infos, command parameters, result infos,
 * param objects, WIA printer. */
#include "photooptimizer_shared.h"
#include <stdlib.h>

/* ---- param info: interval 100 ms, the ints GetLiveActionParamInfos gives ("Value1".."Value5"), no bools or strings ---- */
#define PINFO(p) ((PO_CommandParamInfo*)obj_live((p), OT_PARAMINFO))
API(BOOL32) POS_CommandParamInfoObject_IsValid(PO_CommandParamInfo* p) { return obj_valid(p, OT_PARAMINFO); }
API(int32_t) POS_CommandParamInfoObject_getUpdateIntervall(PO_CommandParamInfo* p)
{
    int32_t r = 0;
    pos_lock();
    if (PINFO(p)) r = p->interval;
    pos_unlock();
    return r;
}
API(int32_t) POS_CommandParamInfoObject_getIntValueCount(PO_CommandParamInfo* p)
{
    int32_t r = 0;
    pos_lock();
    if (PINFO(p)) r = p->nints;
    pos_unlock();
    return r;
}
API(po_str) POS_CommandParamInfoObject_getIntValue(PO_CommandParamInfo* p, int32_t nNumber, int32_t* nMinValue, int32_t* nMaxValue, int32_t* nDefaultValue)
{
    int ok = 0;
    pos_lock();
    if (PINFO(p) && nNumber >= 0 && nNumber < p->nints) {
        ok = 1;
        if (nMinValue) *nMinValue = p->min[nNumber];
        if (nMaxValue) *nMaxValue = p->max[nNumber];
        if (nDefaultValue) *nDefaultValue = p->def[nNumber];
    }
    pos_unlock();
    if (!ok) return NULL;
    char name[8] = "Value1";
    name[5] = (char)('1' + nNumber);
    return u16lit(name);
}
API(int32_t) POS_CommandParamInfoObject_getBoolValueCount(PO_CommandParamInfo* p) { return 0; }
API(po_str) POS_CommandParamInfoObject_getBoolValue(PO_CommandParamInfo* p, int32_t nNumber, BOOL32* bDefaultValue) { return NULL; }
API(int32_t) POS_CommandParamInfoObject_getStringValueCount(PO_CommandParamInfo* p) { return 0; }
API(po_str) POS_CommandParamInfoObject_getStringValueDefault(PO_CommandParamInfo* p, int32_t nNumber) { return NULL; }
API(po_str) POS_CommandParamInfoObject_getStringValueName(PO_CommandParamInfo* p, int32_t nNumber) { return NULL; }

/* ---- command parameters: name -> int, double or string (last Add wins) ---- */
enum { K_INT, K_DOUBLE, K_STRING };
#define PARAMS(p) ((PO_CommandParameters*)obj_live((p), OT_PARAMS))

static Param* find(PO_CommandParameters* c, const po_char16* name) /* lock held */
{
    for (Param* q = c->list; q; q = q->next)
        if (u16eq(q->name, name)) return q;
    return NULL;
}

static BOOL32 add(PO_CommandParameters* p, const po_char16* name, int kind, int64_t n, double f, const po_char16* s)
{
    Param* nq = calloc(1, sizeof *nq);
    if (!nq) return 0;
    nq->name = u16dup(name), nq->kind = kind, nq->n = n, nq->f = f, nq->s = u16dup(s);
    pos_lock();
    PO_CommandParameters* c = PARAMS(p);
    Param* old = c ? find(c, name) : NULL;
    if (c) {
        nq->next = old ? old->next : c->list; /* replace in place, or push in front */
        if (old) {
            Param** pp = &c->list;
            while (*pp != old) pp = &(*pp)->next;
            *pp = nq;
        } else c->list = nq;
    }
    pos_unlock();
    if (!c || old) {
        Param* dead = c ? old : nq;
        free(dead->name), free(dead->s), free(dead);
    }
    return c != NULL;
}

API(PO_CommandParameters*) POS_CommandParametersObject_CreateObject(void) { return obj_new(OT_PARAMS, sizeof(PO_CommandParameters)); }
API(BOOL32) POS_CommandParametersObject_IsValid(PO_CommandParameters* p) { return obj_valid(p, OT_PARAMS); }
API(BOOL32) POS_CommandParametersObject_AddIntValue(PO_CommandParameters* p, const po_char16* sName, int32_t nValue) { return add(p, sName, K_INT, nValue, nValue, NULL); }
API(BOOL32) POS_CommandParametersObject_AddDoubleValue(PO_CommandParameters* p, const po_char16* sName, double fValue) { return add(p, sName, K_DOUBLE, (int64_t)fValue, fValue, NULL); }
API(BOOL32) POS_CommandParametersObject_AddStringValue(PO_CommandParameters* p, const po_char16* sName, const po_char16* sValue) { return add(p, sName, K_STRING, 0, 0, sValue); }
API(int32_t) POS_CommandParametersObject_GetResultValue(PO_CommandParameters* p)
{
    int32_t r = 0;
    pos_lock();
    if (PARAMS(p)) r = p->result;
    pos_unlock();
    return r;
}
API(int32_t) POS_CommandParametersObject_GetIntValue(PO_CommandParameters* p, const po_char16* sName, int32_t nDefaultValue)
{
    int32_t r = nDefaultValue;
    pos_lock();
    Param* q = PARAMS(p) ? find(p, sName) : NULL;
    if (q && q->kind != K_STRING) r = (int32_t)q->n;
    pos_unlock();
    return r;
}
API(double) POS_CommandParametersObject_GetDoubleValue(PO_CommandParameters* p, const po_char16* sName, double fDefaultValue)
{
    double r = fDefaultValue;
    pos_lock();
    Param* q = PARAMS(p) ? find(p, sName) : NULL;
    if (q && q->kind != K_STRING) r = q->f;
    pos_unlock();
    return r;
}
/* NULL when absent: the wrapper then returns its default itself */
API(po_str) POS_CommandParametersObject_GetStringValue(PO_CommandParameters* p, const po_char16* sName, const po_char16* sDefaultValue)
{
    po_str r = NULL;
    pos_lock();
    Param* q = PARAMS(p) ? find(p, sName) : NULL;
    if (q && q->kind == K_STRING) r = u16dup(q->s);
    pos_unlock();
    return r;
}

/* ---- result infos: no values ---- */
API(BOOL32) POS_ResultInfoObject_IsValid(PO_ResultInfo* p) { return obj_valid(p, OT_RESULT); }
API(int32_t) POS_ResultInfoObject_getIntValueCount(PO_ResultInfo* p) { return 0; }
API(int32_t) POS_ResultInfoObject_getIntValue(PO_ResultInfo* p, int32_t nNumber) { return 0; }
API(int32_t) POS_ResultInfoObject_getBoolValueCount(PO_ResultInfo* p) { return 0; }
API(BOOL32) POS_ResultInfoObject_getBoolValue(PO_ResultInfo* p, int32_t nNumber) { return 0; }
API(int32_t) POS_ResultInfoObject_getStringValueCount(PO_ResultInfo* p) { return 0; }
API(po_str) POS_ResultInfoObject_getStringValue(PO_ResultInfo* p, int32_t nNumber) { return NULL; }

/* ---- param objects: no export creates one ---- */
API(BOOL32) POS_ParamObject_IsValid(PO_ParamObject* p) { return obj_valid(p, OT_PARAMOBJ); }
API(int32_t) POS_ParamObject_getIntValueCount(PO_ParamObject* p) { return 0; }
API(int32_t) POS_ParamObject_getIntValue(PO_ParamObject* p, int32_t nNumber) { return 0; }
API(BOOL32) POS_CommandParamObject_IsValid(PO_CommandParam* p) { return obj_valid(p, OT_CMDPARAM); }

/* ---- WIA printer: images are counted, printing does nothing ---- */
API(PO_WIAPrinter*) POS_WIAPRinterObject_Init(void) { return obj_new(OT_PRINTER, sizeof(PO_WIAPrinter)); }
API(BOOL32) POS_WIAPRinterObject_IsValid(PO_WIAPrinter* p) { return obj_valid(p, OT_PRINTER); }
API(void) POS_WIAPRinterObject_AddImage(PO_WIAPrinter* p, const po_char16* sUri)
{
    pos_lock();
    if (sUri && obj_live(p, OT_PRINTER)) p->count++;
    pos_unlock();
}
API(int32_t) POS_WIAPRinterObject_DoPrint(PO_WIAPrinter* p, void* hWnd) { return 0; }
