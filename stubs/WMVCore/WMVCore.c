/* Stand-in for WMVCore.dll, the Windows Media Format runtime, which Linux does not have.
 * It answers as Windows does when Windows Media is not installed: no reader can be created,
 * so the caller gets a failed HRESULT (class not registered) and a null reader.
 * Build: gcc -shared -fPIC -o bin/libWMVCore.so stubs/WMVCore/WMVCore.c */

#define REGDB_E_CLASSNOTREG ((int)0x80040154)

int WMCreateSyncReader(void *pUnkCert, unsigned int dwRights, void **ppSyncReader)
{
    (void)pUnkCert;
    (void)dwRights;
    if (ppSyncReader)
        *ppSyncReader = 0;
    return REGDB_E_CLASSNOTREG;
}
#include "ProfileManager.h"
