/* Stand-in for the Windows DLLs (user32, gdi32, kernel32, uxtheme, comctl32, shell32, advapi32,
   winmm ...) on Linux under Mono. Each export answers as Windows with visual styles off would:
   no theme, zero, no handle. Mapped by dllmap.config; built by win32.targets with gcc. */
#include <stdint.h>

typedef void *HANDLE;
typedef int BOOL;

/* ---- App (App.Controls) ------------------------------------------------------------- */
/* user32: messages to a window that is not Windows' answer 0; geometry queries fail (FALSE). */
intptr_t SendMessageW(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
BOOL PostMessageW(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
BOOL GetClientRect(HANDLE hwnd, void *rect) { return 0; }
BOOL GetWindowRect(HANDLE hwnd, void *rect) { return 0; }
BOOL RedrawWindow(HANDLE hwnd, const void *rect, HANDLE rgn, unsigned int flags) { return 0; }
/* gdi32 */
BOOL DeleteObject(HANDLE obj) { return 0; }
/* uxtheme: visual styles off, no theme. */
HANDLE OpenThemeData(HANDLE hwnd, const uint16_t *classes) { return 0; }
intptr_t CloseThemeData(HANDLE theme) { return 0; }
intptr_t DrawThemeBackground(HANDLE theme, HANDLE hdc, int part, int state, const void *rect, const void *clip) { return 0; }

/* ---- SkinnedControls ------------------------------------------------------------------ */
/* Codes.NativeMethods: window queries find no window; the working set is left to the system;
   the caret blinks at Windows' default 530 ms; no sound device plays. */
BOOL SetProcessWorkingSetSize(HANDLE process, intptr_t minimum, intptr_t maximum) { return 1; }
BOOL IsWindowVisible(HANDLE hwnd) { return 0; }
HANDLE GetWindow(HANDLE hwnd, unsigned int cmd) { return 0; }
BOOL AdjustWindowRectEx(void *rect, uint32_t style, BOOL menu, uint32_t exStyle) { return 0; }
unsigned int GetCaretBlinkTime(void) { return 530; }
HANDLE GetForegroundWindow(void) { return 0; }
HANDLE GetActiveWindow(void) { return 0; }
int MapWindowPoints(HANDLE from, HANDLE to, void *points, unsigned int count) { return 0; }
BOOL PlaySound(const void *sound, HANDLE module, uint32_t flags) { return 0; }
