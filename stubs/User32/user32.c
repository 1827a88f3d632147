/* Stands in for the Windows window-manager library (user32) that the splash and the Windows layer call: no native window system is here, so each call does nothing and answers zero, except that a window that exists is enabled (no modal dialog disables the host's windows here). */
#include <stdint.h>

typedef void *HWND;

void *LoadCursor(void *instance, int32_t name) { return 0; }
void *LoadCursorA(void *instance, int32_t name) { return 0; }
void *LoadCursorW(void *instance, int32_t name) { return 0; }
HWND GetWindow(HWND hwnd, int32_t cmd) { return 0; }
int32_t IsWindowEnabled(HWND hwnd) { return hwnd != 0; }
int32_t SetWindowPos(HWND hwnd, HWND after, int32_t x, int32_t y, int32_t cx, int32_t cy, uint32_t flags) { return 0; }
int32_t ReleaseCapture(void) { return 0; }
HWND GetCapture(void) { return 0; }
HWND SetParent(HWND child, HWND parent) { return 0; }
intptr_t SendMessage(HWND hwnd, int32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(HWND hwnd, int32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageW(HWND hwnd, int32_t msg, intptr_t wparam, intptr_t lparam) { return 0; }
