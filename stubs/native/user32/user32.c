/* Stand-in for the user32.dll calls of GartaFen's EditorLib that Mono has no counterpart for:
   ShowWindow, AnimateWindow and GetMenuItemRect. Mono's windows are not Win32 windows, so these
   show, animate and measure nothing: ShowWindow reports the window as not previously visible,
   AnimateWindow and GetMenuItemRect fail (an empty rectangle). Built into libuser32.so. */
#include <stdint.h>
#include <string.h>

typedef struct { int32_t left, top, right, bottom; } RECT;

int ShowWindow(void *hwnd, int cmd)
{
	return 0;
}

int AnimateWindow(void *hwnd, uint32_t time, uint32_t flags)
{
	return 0;
}

int GetMenuItemRect(void *hwnd, void *hmenu, uint32_t item, RECT *rect)
{
	memset(rect, 0, sizeof(RECT));
	return 0;
}
