/*
 * Stand-in for the Windows user32.dll: only the window functions the product calls by
 * P/Invoke (NorvaLia.NativeMethods). It keeps its own table of windows made by
 * CreateWindowExW; windows of the real desktop (Word's "OpusApp", other processes) do not
 * exist here. Strings arrive as UTF-16 (CharSet.Unicode), as the W entry points get them.
 * Build: gcc -shared -fPIC -O2 -o bin/libuser32.so stubs/user32/user32.c -lpthread
 */
#include <errno.h>
#include <stdint.h>
#include <stddef.h>
#include <unistd.h>
#include <pthread.h>
#include <sys/syscall.h>

typedef uint16_t WCHAR;
#define MAX_WND 64
#define HWND_MESSAGE ((intptr_t)-3)
#define ERROR_NOT_ENOUGH_MEMORY 8

static struct { WCHAR cls[64], name[256]; intptr_t parent; int tid; } wnds[MAX_WND];
static int count;
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Windows handles start above zero; handle = index + 1 + 0x10000. */
static int wnd_index(intptr_t h) { intptr_t i = h - 0x10001; return i >= 0 && i < count ? (int)i : -1; }

static void wcopy(WCHAR *dst, const WCHAR *src, size_t cap)
{
    size_t i = 0;
    for (; src && src[i] && i + 1 < cap; i++) dst[i] = src[i];
    dst[i] = 0;
}

/* Case-insensitive for ASCII letters, as class and window names compare on Windows. */
static int wsame(const WCHAR *a, const WCHAR *b)
{
    for (;; a++, b++) {
        WCHAR x = *a >= 'a' && *a <= 'z' ? *a - 32 : *a, y = *b >= 'a' && *b <= 'z' ? *b - 32 : *b;
        if (x != y) return 0;
        if (!x) return 1;
    }
}

intptr_t CreateWindowExW(uint32_t exStyle, const WCHAR *cls, const WCHAR *name, uint32_t style, int x, int y,
                         int w, int h, intptr_t parent, intptr_t menu, intptr_t inst, intptr_t param)
{
    intptr_t hwnd = 0;
    pthread_mutex_lock(&lock);
    if (count < MAX_WND) {
        wcopy(wnds[count].cls, cls, 64);
        wcopy(wnds[count].name, name, 256);
        wnds[count].parent = parent;
        wnds[count].tid = (int)syscall(SYS_gettid);
        hwnd = 0x10001 + count++;
    } else
        errno = ERROR_NOT_ENOUGH_MEMORY; /* Marshal.GetLastWin32Error reads errno under Mono */
    pthread_mutex_unlock(&lock);
    return hwnd;
}

/* Top-level windows only: message-only windows (parent HWND_MESSAGE) are not found. */
intptr_t FindWindowW(const WCHAR *cls, const WCHAR *name)
{
    intptr_t hwnd = 0;
    pthread_mutex_lock(&lock);
    for (int i = 0; i < count && !hwnd; i++)
        if (wnds[i].parent == 0 && (!cls || wsame(cls, wnds[i].cls)) && (!name || wsame(name, wnds[i].name)))
            hwnd = 0x10001 + i;
    pthread_mutex_unlock(&lock);
    return hwnd;
}

intptr_t GetParent(intptr_t hwnd)
{
    int i = wnd_index(hwnd);
    return i < 0 || wnds[i].parent == HWND_MESSAGE ? 0 : wnds[i].parent;
}

int SetForegroundWindow(intptr_t hwnd) { return wnd_index(hwnd) >= 0; }

/* The table's windows have no window procedure: nothing handles the message. */
intptr_t SendMessageW(intptr_t hwnd, int msg, intptr_t wParam, intptr_t lParam) { return 0; }

/* No window of this table ever opens the clipboard. */
intptr_t GetOpenClipboardWindow(void) { return 0; }

uint32_t GetWindowThreadProcessId(intptr_t hwnd, int *pid)
{
    int i = wnd_index(hwnd);
    if (pid) *pid = i < 0 ? 0 : (int)getpid();
    return i < 0 ? 0 : (uint32_t)wnds[i].tid;
}
