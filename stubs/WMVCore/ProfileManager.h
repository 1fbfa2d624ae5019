/* Stand-in for the profile manager of WMVCore.dll, the Windows Media Format runtime:
 * WMCreateProfileManager gives an object that answers, through IWMCodecInfo3 and IWMStreamConfig
 * (COM interfaces: vtables behind an IUnknown, which Mono calls as Windows does), the codecs and
 * CBR formats of a usual Windows Media 9 installation, as the Configurator's Export tab asks them.
 * Part of libWMVCore.so: included at the end of WMVCore.c. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } WMGUID;
typedef uint16_t WMCHAR;   /* UTF-16, as LPWStr arrives */

#define WM_S_OK 0
#define WM_E_NOINTERFACE ((int)0x80004002)
#define WM_E_NOTIMPL ((int)0x80004001)
#define WM_E_INVALIDARG ((int)0x80070057)
#define WM_E_POINTER ((int)0x80004003)
#define ASF_E_BUFFERTOOSMALL ((int)0xC00D07D1)

static const WMGUID IID_IUnknown_ = { 0x00000000, 0x0000, 0x0000, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const WMGUID IID_IWMProfileManager_ = { 0xd16679f2, 0x6ca0, 0x472d, { 0x8d, 0x31, 0x2f, 0x5d, 0x55, 0xae, 0xe1, 0x55 } };
static const WMGUID IID_IWMCodecInfo3_ = { 0x7e51f487, 0x4d93, 0x4f98, { 0x8a, 0xb4, 0x27, 0xd0, 0x56, 0x5a, 0xdc, 0x51 } };
static const WMGUID IID_IWMStreamConfig_ = { 0x96406bdc, 0x2b2b, 0x11d3, { 0xb3, 0x6b, 0x00, 0xc0, 0x4f, 0x61, 0x08, 0xff } };
static const WMGUID WMMEDIATYPE_Audio_ = { 0x73647561, 0x0000, 0x0010, { 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71 } };
static const WMGUID WMMEDIATYPE_Video_ = { 0x73646976, 0x0000, 0x0010, { 0x80, 0x00, 0x00, 0xAA, 0x00, 0x38, 0x9B, 0x71 } };

typedef struct { int kbps, khz, channels; } WMFormat;
typedef struct { const char *name; const WMFormat *formats; int count; } WMCodec;

static const WMFormat wmaPro[] = { { 440, 48, 6 }, { 256, 48, 6 }, { 192, 48, 2 }, { 128, 44, 2 } };
static const WMFormat wma92[] = { { 192, 48, 2 }, { 160, 48, 2 }, { 128, 44, 2 }, { 96, 44, 2 }, { 64, 44, 2 },
                                  { 48, 44, 2 }, { 32, 44, 2 }, { 20, 22, 2 }, { 16, 16, 1 }, { 8, 8, 1 } };
static const WMFormat wmaVoice[] = { { 20, 22, 1 }, { 16, 16, 1 }, { 12, 16, 1 }, { 8, 8, 1 }, { 5, 8, 1 }, { 4, 8, 1 } };
/* The lossless codec has VBR formats only. */
static const WMCodec wmAudio[] = { { "Windows Media Audio 10 Professional", wmaPro, 4 }, { "Windows Media Audio 9.2 Lossless", 0, 0 },
                                   { "Windows Media Audio 9.2", wma92, 10 }, { "Windows Media Audio Voice 9", wmaVoice, 6 } };
/* A video format is a bit rate the caller sets, so each video codec has one. */
static const WMCodec wmVideo[] = { { "Windows Media Video 9", 0, 1 }, { "Windows Media Video 9 Screen", 0, 1 },
                                   { "Windows Media Video 9 Advanced Profile", 0, 1 }, { "Windows Media Video 9.1 Image", 0, 1 } };
#define WM_COUNT(a) ((int)(sizeof a / sizeof *a))

static int wm_guid_eq(const WMGUID *a, const WMGUID *b) { return memcmp(a, b, sizeof *a) == 0; }

/* The codec table of a media type, or null for another type. */
static const WMCodec *wm_codecs(const WMGUID *type, int *count)
{
    if (wm_guid_eq(type, &WMMEDIATYPE_Audio_)) { *count = WM_COUNT(wmAudio); return wmAudio; }
    if (wm_guid_eq(type, &WMMEDIATYPE_Video_)) { *count = WM_COUNT(wmVideo); return wmVideo; }
    return 0;
}

/* Copies text into a caller's buffer by the two-call rule: a null buffer asks the length with the
 * terminating zero, a short one fails. */
static int wm_text(const char *text, WMCHAR *buffer, uint32_t *pcch)
{
    uint32_t need = (uint32_t)strlen(text) + 1;
    if (!pcch) return WM_E_POINTER;
    if (buffer) {
        if (*pcch < need) { *pcch = need; return ASF_E_BUFFERTOOSMALL; }
        for (uint32_t i = 0; i < need; i++) buffer[i] = (WMCHAR)(unsigned char)text[i];
    }
    *pcch = need;
    return WM_S_OK;
}

/* IWMStreamConfig of one format: its media type and bit rate. */
typedef struct WMStreamConfig { const void *const *vtbl; int refs; WMGUID type; uint32_t bitrate; } WMStreamConfig;

static int wm_sc_qi(WMStreamConfig *self, const WMGUID *iid, void **pp)
{
    if (!wm_guid_eq(iid, &IID_IUnknown_) && !wm_guid_eq(iid, &IID_IWMStreamConfig_)) { *pp = 0; return WM_E_NOINTERFACE; }
    self->refs++;
    *pp = self;
    return WM_S_OK;
}
static uint32_t wm_sc_addref(WMStreamConfig *self) { return (uint32_t)++self->refs; }
static uint32_t wm_sc_release(WMStreamConfig *self)
{
    int refs = --self->refs;
    if (refs == 0) free(self);
    return (uint32_t)refs;
}
static int wm_sc_type(WMStreamConfig *self, WMGUID *type) { *type = self->type; return WM_S_OK; }
static int wm_sc_notimpl(void) { return WM_E_NOTIMPL; }
static int wm_sc_bitrate(WMStreamConfig *self, uint32_t *bitrate) { *bitrate = self->bitrate; return WM_S_OK; }
/* Slots in IWMStreamConfig order: GetStreamType, Get/SetStreamNumber, Get/SetStreamName,
 * Get/SetConnectionName, GetBitrate. */
static const void *const wmStreamConfigVtbl[] = { (void *)wm_sc_qi, (void *)wm_sc_addref, (void *)wm_sc_release, (void *)wm_sc_type,
    (void *)wm_sc_notimpl, (void *)wm_sc_notimpl, (void *)wm_sc_notimpl, (void *)wm_sc_notimpl, (void *)wm_sc_notimpl, (void *)wm_sc_notimpl,
    (void *)wm_sc_bitrate };

/* The profile manager, which is also its IWMCodecInfo3; it keeps the VBR setting of each codec. */
typedef struct WMProfileManager { const void *const *vtbl; int refs; int vbrAudio[WM_COUNT(wmAudio)], vbrVideo[WM_COUNT(wmVideo)]; } WMProfileManager;

static int wm_pm_qi(WMProfileManager *self, const WMGUID *iid, void **pp)
{
    if (!wm_guid_eq(iid, &IID_IUnknown_) && !wm_guid_eq(iid, &IID_IWMProfileManager_) && !wm_guid_eq(iid, &IID_IWMCodecInfo3_)) { *pp = 0; return WM_E_NOINTERFACE; }
    self->refs++;
    *pp = self;
    return WM_S_OK;
}
static uint32_t wm_pm_addref(WMProfileManager *self) { return (uint32_t)++self->refs; }
static uint32_t wm_pm_release(WMProfileManager *self)
{
    int refs = --self->refs;
    if (refs == 0) free(self);
    return (uint32_t)refs;
}

static int wm_pm_info_count(WMProfileManager *self, const WMGUID *type, uint32_t *count)
{
    int n;
    (void)self;
    if (!wm_codecs(type, &n)) return WM_E_INVALIDARG;
    *count = (uint32_t)n;
    return WM_S_OK;
}

/* The codec at index, or null. */
static const WMCodec *wm_codec(const WMGUID *type, uint32_t index)
{
    int n;
    const WMCodec *codecs = wm_codecs(type, &n);
    return codecs && index < (uint32_t)n ? &codecs[index] : 0;
}

static int *wm_vbr(WMProfileManager *self, const WMGUID *type, uint32_t index)
{
    return wm_guid_eq(type, &WMMEDIATYPE_Audio_) ? &self->vbrAudio[index] : &self->vbrVideo[index];
}

/* The table has CBR formats only, so with VBR enabled a codec has none. */
static int wm_pm_format_count(WMProfileManager *self, const WMGUID *type, uint32_t codec, uint32_t *count)
{
    const WMCodec *c = wm_codec(type, codec);
    if (!c) return WM_E_INVALIDARG;
    *count = *wm_vbr(self, type, codec) ? 0 : (uint32_t)c->count;
    return WM_S_OK;
}

static int wm_pm_format(WMProfileManager *self, const WMGUID *type, uint32_t codec, uint32_t format, WMStreamConfig **pp)
{
    uint32_t count;
    int hr = wm_pm_format_count(self, type, codec, &count);
    if (hr != WM_S_OK) return hr;
    if (format >= count || !pp) return WM_E_INVALIDARG;
    WMStreamConfig *sc = calloc(1, sizeof *sc);
    sc->vtbl = wmStreamConfigVtbl;
    sc->refs = 1;
    sc->type = *type;
    const WMCodec *c = wm_codec(type, codec);
    /* A video stream starts at the 100 kbps Windows Media's profiles use. */
    sc->bitrate = c->formats ? (uint32_t)c->formats[format].kbps * 1000 : 100000;
    *pp = sc;
    return WM_S_OK;
}

static int wm_pm_name(WMProfileManager *self, const WMGUID *type, uint32_t codec, WMCHAR *name, uint32_t *pcch)
{
    const WMCodec *c = wm_codec(type, codec);
    (void)self;
    return c ? wm_text(c->name, name, pcch) : WM_E_INVALIDARG;
}

/* Describes a format as Windows Media does, e.g. "192 kbps, 48 kHz, stereo CBR". */
static int wm_pm_format_desc(WMProfileManager *self, const WMGUID *type, uint32_t codec, uint32_t format, WMStreamConfig **pp, WMCHAR *desc, uint32_t *pcch)
{
    int hr = wm_pm_format(self, type, codec, format, pp);
    if (hr != WM_S_OK) return hr;
    char text[80];
    const WMCodec *c = wm_codec(type, codec);
    if (c->formats) {
        const WMFormat *f = &c->formats[format];
        snprintf(text, sizeof text, "%d kbps, %d kHz, %s CBR", f->kbps, f->khz,
                 f->channels == 1 ? "mono" : f->channels == 2 ? "stereo" : f->channels == 6 ? "5.1 channel 24 bit" : "multichannel");
    } else
        snprintf(text, sizeof text, "%s CBR", c->name);
    return wm_text(text, desc, pcch);
}

static int wm_pm_notimpl(void) { return WM_E_NOTIMPL; }

/* _VBRENABLED (BOOL) switches a codec's formats between CBR and VBR; _PASSESUSED is accepted. */
static int wm_pm_set_enum(WMProfileManager *self, const WMGUID *type, uint32_t codec, const WMCHAR *name, int attrType, const uint8_t *value, uint32_t size)
{
    char key[32];
    int i = 0;
    (void)attrType;
    if (!wm_codec(type, codec) || !name || !value || size < 4) return WM_E_INVALIDARG;
    for (; name[i] && i < (int)sizeof key - 1; i++) key[i] = (char)name[i];
    key[i] = 0;
    if (strcmp(key, "_VBRENABLED") == 0)
        *wm_vbr(self, type, codec) = *(const int32_t *)value != 0;
    else if (strcmp(key, "_PASSESUSED") != 0)
        return WM_E_INVALIDARG;
    return WM_S_OK;
}

/* Slots in IWMCodecInfo3 order: GetCodecInfoCount, GetCodecFormatCount, GetCodecFormat (IWMCodecInfo),
 * GetCodecName, GetCodecFormatDesc (IWMCodecInfo2), GetCodecFormatProp, GetCodecProp,
 * SetCodecEnumerationSetting, GetCodecEnumerationSetting. */
static const void *const wmProfileManagerVtbl[] = { (void *)wm_pm_qi, (void *)wm_pm_addref, (void *)wm_pm_release,
    (void *)wm_pm_info_count, (void *)wm_pm_format_count, (void *)wm_pm_format, (void *)wm_pm_name, (void *)wm_pm_format_desc,
    (void *)wm_pm_notimpl, (void *)wm_pm_notimpl, (void *)wm_pm_set_enum, (void *)wm_pm_notimpl };

int WMCreateProfileManager(void **ppProfileManager)
{
    if (!ppProfileManager) return WM_E_POINTER;
    WMProfileManager *pm = calloc(1, sizeof *pm);
    pm->vtbl = wmProfileManagerVtbl;
    pm->refs = 1;
    *ppProfileManager = pm;
    return WM_S_OK;
}
