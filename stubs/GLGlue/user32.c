/*
 * libGLGlue: stand-in for GetKeyState of user32.dll, which the 3D view calls to know whether Shift
 * or Control is down: read from the X server's keyboard.
 */
#include <X11/keysym.h>
#include "glglue.h"

#define VK_SHIFT 0x10
#define VK_LCONTROL 0xA2
#define VK_RCONTROL 0xA3

static int key_down(const char *keys, KeySym symbol)
{
    KeyCode code = XKeysymToKeycode(gg_display(), symbol);
    return code && (keys[code / 8] & (1 << (code % 8)));
}

/* The high bit (a negative result) while the key is down. */
EXPORT short GetKeyState(int virtual_key)
{
    char keys[32];
    int down = 0;
    if (!gg_display())
        return 0;
    XQueryKeymap(gg_display(), keys);
    switch (virtual_key) {
    case VK_SHIFT: down = key_down(keys, XK_Shift_L) || key_down(keys, XK_Shift_R); break;
    case VK_LCONTROL: down = key_down(keys, XK_Control_L); break;
    case VK_RCONTROL: down = key_down(keys, XK_Control_R); break;
    default: break;
    }
    return down ? (short)0x8000 : 0;
}
