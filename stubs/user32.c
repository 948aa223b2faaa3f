/*
 * Stand-in for the Windows API (user32.dll and gdi32.dll) that passkeep imports, for running
 * under Mono on X11. Built into libuser32.so and libgdi32.so beside passkeep.exe. It is not
 * the Windows API: hotkeys are accepted but never delivered, and WM_SETTEXT sets the X window's
 * name. Only the functions that passkeep imports are exported.
 */
#include <X11/Xlib.h>
#include <X11/Xutil.h>
#include <stdint.h>

typedef int BOOL;
typedef struct { int x; int y; } POINT;
typedef struct { int left; int top; int right; int bottom; } RECT;

#define WM_SETTEXT 0x0C

static Display *display;

static int ignore_errors(Display *d, XErrorEvent *e)
{
    (void)d; (void)e;
    return 0;
}

static Display *get_display(void)
{
    if (!display) {
        XSetErrorHandler(ignore_errors);
        display = XOpenDisplay(NULL);
    }
    return display;
}

BOOL RegisterHotKey(void *hwnd, int id, unsigned int modifiers, unsigned int vk)
{
    (void)hwnd; (void)id; (void)modifiers; (void)vk;
    return 1;
}

BOOL UnregisterHotKey(void *hwnd, int id)
{
    (void)hwnd; (void)id;
    return 1;
}

int GetBkColor(void *hdc)
{
    (void)hdc;
    return 0;
}

/* The deepest X window under the point given in root coordinates; 0 for the root itself. */
void *WindowFromPoint(POINT pt)
{
    Display *d = get_display();
    if (!d)
        return 0;
    Window root = DefaultRootWindow(d), window = root, child;
    int x, y;
    while (XTranslateCoordinates(d, root, window, pt.x, pt.y, &x, &y, &child) && child)
        window = child;
    return (void *)(uintptr_t)(window == root ? 0 : window);
}

void *GetParent(void *hwnd)
{
    (void)hwnd;
    return 0;
}

BOOL ScreenToClient(void *hwnd, POINT *pt)
{
    (void)hwnd; (void)pt;
    return 0;
}

void *RealChildWindowFromPoint(void *parent, POINT pt)
{
    (void)parent; (void)pt;
    return 0;
}

BOOL GetWindowRect(void *hwnd, RECT *rect)
{
    Display *d = get_display();
    XWindowAttributes attr;
    Window child;
    int x, y;
    if (!d || !XGetWindowAttributes(d, (Window)(uintptr_t)hwnd, &attr))
        return 0;
    if (!XTranslateCoordinates(d, (Window)(uintptr_t)hwnd, DefaultRootWindow(d), 0, 0, &x, &y, &child))
        return 0;
    rect->left = x;
    rect->top = y;
    rect->right = x + attr.width;
    rect->bottom = y + attr.height;
    return 1;
}

/* WM_SETTEXT stores the text as the window's name; other messages are not handled. */
BOOL SendMessage(void *hwnd, int msg, int wparam, const char *lparam)
{
    Display *d = get_display();
    (void)wparam;
    if (msg != WM_SETTEXT || !d || !lparam)
        return 0;
    XStoreName(d, (Window)(uintptr_t)hwnd, lparam);
    XFlush(d);
    return 1;
}
