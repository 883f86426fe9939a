/*
 * Stand-in for GetDeviceCaps of the Windows API's gdi32.dll, which Mono's libgdiplus lacks.
 * VERTRES (10) and DESKTOPVERTRES (117) both answer the height of the X screen in pixels, read
 * through Xlib: X applies no desktop scaling. Any other index answers 0.
 */
#include <X11/Xlib.h>

int GetDeviceCaps(void *hdc, int index)
{
    Display *display;
    int height;

    if (index != 10 && index != 117)
        return 0;
    display = XOpenDisplay(NULL);
    if (display == NULL)
        return 0;
    height = DisplayHeight(display, DefaultScreen(display));
    XCloseDisplay(display);
    return height;
}
