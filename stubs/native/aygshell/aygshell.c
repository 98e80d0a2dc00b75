/* Stand-in for aygshell.dll of Windows Mobile, the call GartaFen's hardware buttons make:
   SHSetAppKeyWndAssoc, which hands a hardware button's key to a window (a null window gives it
   back). The PC has no hardware buttons, so the association is kept and never used. Built into
   libaygshell.so. */
#include <stdint.h>

static void *owners[256];

int SHSetAppKeyWndAssoc(uint8_t key, void *hwnd)
{
	owners[key] = hwnd;
	return 1;
}
