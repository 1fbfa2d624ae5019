/* Stand-in for ConfiguratorDLL.dll, the native helper whose GetInfo gives the Configurator's About
 * tab its table of installed components. Here the table lists the product's files in the folder
 * this library was loaded from (the install folder), with their date and size.
 * Built by stubs/Native into bin/libConfiguratorDLL.so. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdio.h>
#include <string.h>
#include <sys/stat.h>
#include <time.h>

static const char *components[] = {
    "Configurator.exe", "NorvaLia.dll", "Rtf2Pdf.dll", "PelviVan.dll", "PeldaNo.dll",
    "CALRAFENPlayerCtrl.dll", "BraleNex.dll", "WelroRex.dll", "AdobePDFMakerForOffice.dll",
};

/* Writes the table as ASCII lines ending in \r\n into buffer (the caller gives 4096 bytes) and
 * returns the number of bytes written. */
int GetInfo(char *buffer)
{
    const int size = 4096;
    char dir[1024] = ".";
    Dl_info info;
    if (dladdr((void *)GetInfo, &info) && info.dli_fname && strrchr(info.dli_fname, '/'))
        snprintf(dir, sizeof dir, "%.*s", (int)(strrchr(info.dli_fname, '/') - info.dli_fname), info.dli_fname);

    int n = 0;
    for (size_t i = 0; i < sizeof components / sizeof *components && n < size; i++) {
        char path[1300], when[32] = "";
        struct stat st;
        snprintf(path, sizeof path, "%s/%s", dir, components[i]);
        if (stat(path, &st) != 0) {
            n += snprintf(buffer + n, size - n, "%-28s not installed\r\n", components[i]);
            continue;
        }
        strftime(when, sizeof when, "%Y-%m-%d %H:%M", localtime(&st.st_mtime));
        n += snprintf(buffer + n, size - n, "%-28s %s %10ld bytes\r\n", components[i], when, (long)st.st_size);
    }
    return n < size ? n : size - 1;
}
