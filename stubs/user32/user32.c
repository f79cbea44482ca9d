/*
 * Stand-in for user32.dll's ScreenToClient under Mono on X11, where nothing provides user32.dll and
 * a control's handle is its X11 window id: the point is translated from the root window to that
 * window with Xlib. GameUtils.Input.dll.config maps user32.dll here.
 */
#include <X11/Xlib.h>

typedef struct { int x; int y; } POINT;

int ScreenToClient(Window window, POINT *point)
{
    static Display *display;
    Window child;
    int x, y;

    if (display == NULL && (display = XOpenDisplay(NULL)) == NULL)
        return 0;
    if (!XTranslateCoordinates(display, DefaultRootWindow(display), window, point->x, point->y, &x, &y, &child))
        return 0;

    point->x = x;
    point->y = y;
    return 1;
}
