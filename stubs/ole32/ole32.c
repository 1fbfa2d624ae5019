/* Stand-in for the Windows ole32.dll: only StgOpenStorage and OleLoad, which the RTF-to-PDF
 * converter (RtfObjData) calls to read a play control from the object data of Word's RTF.
 * StgOpenStorage reads a compound file (the structured storage that OLE saves an object into)
 * and gives a storage object holding its root CLSID and its stream "Contents". OleLoad knows one
 * class, the in-document play control, whose "Contents" holds its Time (8 bytes) and then its Name
 * (a 7-bit length-prefixed UTF-8 string); it gives a control object whose Name and Time are those.
 * Both objects answer QueryInterface, AddRef and Release; the control's interface is a
 * dispinterface, which Mono calls through the vtable slots after IDispatch's, and Mono takes a BSTR
 * as a malloc'd block whose pointer is 4 bytes past its byte length. Failures return ole32's HRESULTs.
 * Built by stubs/Native into bin/libole32.so; Rtf2Pdf.dll.config maps the converter's ole32.dll to it. */
#include <iconv.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

typedef int32_t HRESULT;
typedef uint16_t WCHAR;
typedef struct { uint32_t d1; uint16_t d2, d3; uint8_t d4[8]; } GUID;

#define S_OK 0
#define E_NOINTERFACE ((HRESULT)0x80004002)
#define E_POINTER ((HRESULT)0x80004003)
#define E_NOTIMPL ((HRESULT)0x80004001)
#define E_OUTOFMEMORY ((HRESULT)0x8007000E)
#define REGDB_E_CLASSNOTREG ((HRESULT)0x80040154)
#define STG_E_FILENOTFOUND ((HRESULT)0x80030002)
#define STG_E_FILEALREADYEXISTS ((HRESULT)0x80030050) /* the file is there but is no storage */
#define STG_E_DOCFILECORRUPT ((HRESULT)0x80030109)

static const GUID IID_IUnknown = { 0x00000000, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IDispatch = { 0x00020400, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
static const GUID IID_IStorage = { 0x0000000B, 0, 0, { 0xC0, 0, 0, 0, 0, 0, 0, 0x46 } };
/* The play control's class and its interface IHCPlayControl (WelroRex). */
static const GUID CLSID_PlayCtrl = { 0xA0418111, 0xCD85, 0x4969, { 0x83, 0x85, 0x29, 0x7E, 0xC9, 0xEB, 0xB3, 0xA8 } };
static const GUID IID_IHCPlayControl = { 0x4A74238C, 0xD8C8, 0x459B, { 0xA4, 0x83, 0x11, 0xEB, 0xC6, 0xA6, 0x3C, 0x72 } };

/* Both objects: a vtable, a reference count, what the storage read or the control holds. */
typedef struct Object {
    void **vtbl;
    int refs;
    const GUID *iid;
    GUID clsid;
    uint8_t *contents;
    size_t length;
} Object;

static HRESULT QueryInterface(Object *o, const GUID *iid, void **out)
{
    if (!out)
        return E_POINTER;
    if (memcmp(iid, &IID_IUnknown, sizeof *iid) && memcmp(iid, o->iid, sizeof *iid)
        && (o->iid != &IID_IHCPlayControl || memcmp(iid, &IID_IDispatch, sizeof *iid))) {
        *out = NULL;
        return E_NOINTERFACE;
    }
    o->refs++;
    *out = o;
    return S_OK;
}

static uint32_t AddRef(Object *o) { return ++o->refs; }

static uint32_t Release(Object *o)
{
    if (--o->refs > 0)
        return o->refs;
    free(o->contents);
    free(o);
    return 0;
}

static HRESULT NotImpl(void) { return E_NOTIMPL; }

/* The Time is the first 8 bytes of "Contents". */
static HRESULT get_Time(Object *o, uint64_t *time)
{
    memcpy(time, o->contents, 8);
    return S_OK;
}

/* Converts inLen bytes of in from one encoding to another into out; the bytes written, or -1 on bad input. */
static long Recode(const char *to, const char *from, const void *in, size_t inLen, char *out, size_t outCap)
{
    char *inPtr = (char *)in, *outPtr = out;
    size_t outLeft = outCap;
    iconv_t cd = iconv_open(to, from);
    size_t done = iconv(cd, &inPtr, &inLen, &outPtr, &outLeft);
    iconv_close(cd);
    return done == (size_t)-1 ? -1 : (long)(outCap - outLeft);
}

/* The Name follows as BinaryWriter writes a string: its UTF-8 length in 7-bit groups, then the bytes. */
static HRESULT get_Name(Object *o, WCHAR **name)
{
    size_t len = 0, at = 8;
    for (int shift = 0; at < o->length; shift += 7) {
        len |= (size_t)(o->contents[at] & 0x7F) << shift;
        if (!(o->contents[at++] & 0x80))
            break;
    }
    if (len > o->length - at)
        return STG_E_DOCFILECORRUPT;
    uint32_t *bstr = malloc(4 + 2 * len + 2);
    if (!bstr)
        return E_OUTOFMEMORY;
    long bytes = Recode("UTF-16LE", "UTF-8", o->contents + at, len, (char *)(bstr + 1), 2 * len);
    if (bytes < 0) {
        free(bstr);
        return STG_E_DOCFILECORRUPT;
    }
    bstr[0] = (uint32_t)bytes;
    memset((char *)(bstr + 1) + bytes, 0, 2);
    *name = (WCHAR *)(bstr + 1);
    return S_OK;
}

static void *storageVtbl[] = { QueryInterface, AddRef, Release };
/* IUnknown, IDispatch's four, then get_Name, put_Name, get_Time, put_Time. */
static void *controlVtbl[] = { QueryInterface, AddRef, Release, NotImpl, NotImpl, NotImpl, NotImpl, get_Name, NotImpl, get_Time, NotImpl };

/* The compound file in memory: its sectors, FAT, directory, mini FAT and mini stream. */
typedef struct {
    uint8_t *data;
    size_t size, sector;
    uint32_t *fat;
    size_t fatCount;
} Cfb;

static uint32_t u32(const uint8_t *p) { return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24; }

/* Copies the chain from start (through fat, units of unit bytes in base) into a new buffer; NULL if broken. */
static uint8_t *ReadChain(const uint8_t *base, size_t baseSize, size_t unit, const uint32_t *fat, size_t fatCount,
                          uint32_t start, size_t *length)
{
    size_t count = 0, cap = baseSize / unit + 1;
    uint8_t *buf = malloc(cap * unit);
    for (uint32_t s = start; buf && s < 0xFFFFFFFA; s = fat[s]) {
        if (s >= fatCount || count == cap || (size_t)s * unit + unit > baseSize) {
            free(buf);
            return NULL;
        }
        memcpy(buf + count++ * unit, base + s * unit, unit);
    }
    *length = count * unit;
    return buf;
}

/* Finds the stream named name among the entries of the sibling tree at id. */
static const uint8_t *FindStream(const uint8_t *dir, size_t entries, uint32_t id, const char *name, int depth)
{
    if (id >= entries || depth > 64)
        return NULL;
    const uint8_t *e = dir + id * 128;
    int match = e[0x42] == 2 && (e[0x40] | e[0x41] << 8) == 2 * strlen(name) + 2;
    for (size_t i = 0; match && name[i]; i++)
        match = e[2 * i] == (uint8_t)name[i] && e[2 * i + 1] == 0;
    if (match)
        return e;
    const uint8_t *found = FindStream(dir, entries, u32(e + 0x44), name, depth + 1);
    return found ? found : FindStream(dir, entries, u32(e + 0x48), name, depth + 1);
}

/* Reads the root CLSID and the stream "Contents" into o; a failing HRESULT if the file is no sound storage. */
static HRESULT ReadStorage(Cfb *f, Object *o)
{
    static const uint8_t signature[] = { 0xD0, 0xCF, 0x11, 0xE0, 0xA1, 0xB1, 0x1A, 0xE1 };
    if (f->size < 512 || memcmp(f->data, signature, 8))
        return STG_E_FILEALREADYEXISTS;
    uint8_t *h = f->data;
    f->sector = (size_t)1 << (h[0x1E] & 31);
    size_t mini = (size_t)1 << (h[0x20] & 31), sectors = f->size / f->sector - 1, fatSectors = u32(h + 0x2C);
    if (f->sector < 128 || f->size < 2 * f->sector || fatSectors > sectors)
        return STG_E_DOCFILECORRUPT;
    const uint8_t *body = h + f->sector;
    size_t bodySize = sectors * f->sector, perSector = f->sector / 4;
    f->fat = malloc(fatSectors * f->sector + 4);
    f->fatCount = fatSectors * perSector;
    /* The FAT's sectors: 109 in the header, the rest in the DIFAT chain. */
    uint32_t difat = u32(h + 0x44);
    for (size_t i = 0; i < fatSectors; i++) {
        uint32_t s;
        if (i < 109)
            s = u32(h + 0x4C + 4 * i);
        else {
            size_t k = (i - 109) % (perSector - 1);
            if (k == 0 && i > 109)
                difat = u32(body + difat * f->sector + f->sector - 4);
            if (difat >= sectors)
                return STG_E_DOCFILECORRUPT;
            s = u32(body + difat * f->sector + 4 * k);
        }
        if (s >= sectors)
            return STG_E_DOCFILECORRUPT;
        for (size_t j = 0; j < perSector; j++)
            f->fat[i * perSector + j] = u32(body + s * f->sector + 4 * j);
    }
    size_t dirSize, miniFatSize = 0, miniStreamSize;
    uint8_t *dir = ReadChain(body, bodySize, f->sector, f->fat, f->fatCount, u32(h + 0x30), &dirSize);
    if (!dir || dirSize < 128) {
        free(dir);
        return STG_E_DOCFILECORRUPT;
    }
    memcpy(&o->clsid, dir + 0x50, sizeof o->clsid);
    const uint8_t *e = FindStream(dir, dirSize / 128, u32(dir + 0x4C), "Contents", 0);
    HRESULT hr = S_OK;
    if (e) {
        size_t length = u32(e + 0x78), got = 0;
        uint8_t *chain = NULL;
        if (length < u32(h + 0x38)) {
            /* A small stream lies in the mini stream (the root's stream), by the mini FAT. */
            uint32_t *miniFat = (uint32_t *)ReadChain(body, bodySize, f->sector, f->fat, f->fatCount, u32(h + 0x3C), &miniFatSize);
            uint8_t *miniStream = ReadChain(body, bodySize, f->sector, f->fat, f->fatCount, u32(dir + 0x74), &miniStreamSize);
            if (miniFat && miniStream)
                chain = ReadChain(miniStream, miniStreamSize, mini, miniFat, miniFatSize / 4, u32(e + 0x74), &got);
            free(miniFat);
            free(miniStream);
        }
        else
            chain = ReadChain(body, bodySize, f->sector, f->fat, f->fatCount, u32(e + 0x74), &got);
        if (!chain || got < length) {
            free(chain);
            hr = STG_E_DOCFILECORRUPT;
        }
        else {
            o->contents = chain;
            o->length = length;
        }
    }
    free(dir);
    return hr;
}

static char *Utf8(const WCHAR *name)
{
    size_t len = 0;
    while (name[len])
        len++;
    char *path = malloc(3 * len + 1);
    long bytes = Recode("UTF-8", "UTF-16LE", name, 2 * len, path, 3 * len);
    path[bytes < 0 ? 0 : bytes] = 0;
    return path;
}

HRESULT StgOpenStorage(const WCHAR *name, void *priority, uint32_t mode, void *exclude, uint32_t reserved, Object **storage)
{
    *storage = NULL;
    char *path = Utf8(name);
    FILE *file = fopen(path, "rb");
    free(path);
    if (!file)
        return STG_E_FILENOTFOUND;
    Cfb f = { 0 };
    fseek(file, 0, SEEK_END);
    f.size = (size_t)ftell(file);
    rewind(file);
    f.data = malloc(f.size + 1);
    f.size = fread(f.data, 1, f.size, file);
    fclose(file);
    Object *o = calloc(1, sizeof *o);
    HRESULT hr = ReadStorage(&f, o);
    free(f.data);
    free(f.fat);
    if (hr < 0) {
        free(o->contents);
        free(o);
        return hr;
    }
    o->vtbl = storageVtbl;
    o->refs = 1;
    o->iid = &IID_IStorage;
    *storage = o;
    return S_OK;
}

/* The storage's class is created and loaded from it; only the play control is known here. */
HRESULT OleLoad(Object *storage, const GUID *iid, void *site, void **object)
{
    *object = NULL;
    if (!storage || storage->vtbl != storageVtbl)
        return E_POINTER;
    if (memcmp(&storage->clsid, &CLSID_PlayCtrl, sizeof(GUID)))
        return REGDB_E_CLASSNOTREG;
    if (storage->length < 8) /* no "Contents", or too short for a Time */
        return STG_E_FILENOTFOUND;
    Object *o = calloc(1, sizeof *o);
    o->vtbl = controlVtbl;
    o->iid = &IID_IHCPlayControl;
    o->contents = malloc(storage->length);
    memcpy(o->contents, storage->contents, storage->length);
    o->length = storage->length;
    HRESULT hr = QueryInterface(o, iid, object);
    if (hr < 0)
        Release(o);
    return hr;
}
