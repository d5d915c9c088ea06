/* Stand-in for Windows' User32.dll: GetAsyncKeyState answered from the X server's real keyboard
   state. Built into libUser32.so beside the program, where Mono's DllImport("User32.dll") finds it. */
#include <X11/Xlib.h>
#include <X11/keysym.h>

static Display *display;

/* Bit 0x8000 set while the key with the virtual-key code vk is down. */
short GetAsyncKeyState(int vk)
{
    char keys[32];
    KeySym sym = vk == 0xC0 ? XK_grave : NoSymbol; /* the pause key, VK_OEM_3 */
    KeyCode code;
    if (!display)
        display = XOpenDisplay(NULL);
    if (!display || sym == NoSymbol)
        return 0;
    code = XKeysymToKeycode(display, sym);
    XQueryKeymap(display, keys);
    return (keys[code / 8] & (1 << (code % 8))) ? (short)0x8000 : 0;
}
