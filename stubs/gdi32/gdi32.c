/* Stand-in for the Windows gdi32.dll: only TranslateCharsetInfo, which the RTF-to-PDF converter
 * calls to find the code page of a font's charset. With TCI_SRCCHARSET the charset arrives in the
 * pointer slot; the table is Windows' charset -> ANSI code page list, and an unknown charset gives 0.
 * Mono maps gdi32.dll to libgdiplus, so Rtf2Pdf.dll.config (beside it, copied to bin/) points the
 * converter at this library. */
#include <stdint.h>
#include <string.h>

typedef struct { uint32_t fsUsb[4]; uint32_t fsCsb[2]; } FONTSIGNATURE;
typedef struct { uint32_t ciCharset; uint32_t ciACP; FONTSIGNATURE fs; } CHARSETINFO;

static const uint32_t table[][2] = {
    { 0, 1252 }, { 2, 42 }, { 128, 932 }, { 129, 949 }, { 130, 1361 }, { 134, 936 }, { 136, 950 },
    { 161, 1253 }, { 162, 1254 }, { 163, 1258 }, { 177, 1255 }, { 178, 1256 }, { 186, 1257 },
    { 204, 1251 }, { 222, 874 }, { 238, 1250 },
};

int TranslateCharsetInfo(uintptr_t src, CHARSETINFO *cs, uint32_t flags)
{
    if (flags != 1 /* TCI_SRCCHARSET */)
        return 0;
    for (size_t i = 0; i < sizeof table / sizeof table[0]; i++)
        if (table[i][0] == src) {
            memset(cs, 0, sizeof *cs);
            cs->ciCharset = table[i][0];
            cs->ciACP = table[i][1];
            return 1;
        }
    return 0;
}
