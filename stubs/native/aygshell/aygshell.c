/* Stand-in for aygshell.dll of Windows Mobile, the call GartaFen's hardware buttons make:
   SHSetAppKeyWndAssoc, which hands a hardware button's key to a window (a null window gives it
   back). The PC has no hardware buttons, so the association is kept and never used. And the
   player's SHFullScreen, which shows or hides the task bar and the input panel's button: the
   state is kept. Built into libaygshell.so. */
#include <stdint.h>

static void *owners[256];

int SHSetAppKeyWndAssoc(uint8_t key, void *hwnd)
{
	owners[key] = hwnd;
	return 1;
}

#define SHFS_SHOWTASKBAR 0x0001
#define SHFS_HIDETASKBAR 0x0002
#define SHFS_SHOWSIPBUTTON 0x0004
#define SHFS_HIDESIPBUTTON 0x0008

static int taskbar_hidden, sip_button_hidden;

int SHFullScreen(void *hwnd, uint32_t state)
{
	if (!hwnd)
		return 0;
	if (state & SHFS_SHOWTASKBAR) taskbar_hidden = 0;
	if (state & SHFS_HIDETASKBAR) taskbar_hidden = 1;
	if (state & SHFS_SHOWSIPBUTTON) sip_button_hidden = 0;
	if (state & SHFS_HIDESIPBUTTON) sip_button_hidden = 1;
	return 1;
}
