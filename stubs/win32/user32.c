/* Stand-in for the user32.dll functions that the programs call on their paths here (Mono on X11).
   The screen comes from the X display; there is no Windows taskbar window and no global low-level
   mouse hook under X, so FindWindow finds nothing and an installed hook gets no events. */
#include <stdint.h>
#include <string.h>
#include <X11/Xlib.h>

typedef int BOOL;
typedef void *HANDLE;
typedef struct { int32_t left, top, right, bottom; } RECT;
typedef struct { uint32_t cbSize; RECT rcMonitor; RECT rcWork; uint32_t dwFlags; } MONITORINFO;
typedef BOOL (*MONITORENUMPROC)(HANDLE, HANDLE, RECT *, intptr_t);

#define MONITORINFOF_PRIMARY 1
#define PRIMARY_MONITOR ((HANDLE)1)

static int screen_rect(RECT *rc)
{
    Display *dpy = XOpenDisplay(NULL);
    if (!dpy)
        return 0;
    rc->left = 0;
    rc->top = 0;
    rc->right = DisplayWidth(dpy, DefaultScreen(dpy));
    rc->bottom = DisplayHeight(dpy, DefaultScreen(dpy));
    XCloseDisplay(dpy);
    return 1;
}

HANDLE FindWindow(const char *cls, const char *name) { return NULL; }

BOOL GetWindowRect(HANDLE hwnd, RECT *rc) { return 0; }

BOOL EnumDisplayMonitors(HANDLE hdc, RECT *clip, MONITORENUMPROC proc, intptr_t data)
{
    RECT rc;
    if (!screen_rect(&rc))
        return 0;
    proc(PRIMARY_MONITOR, hdc, &rc, data);
    return 1;
}

BOOL GetMonitorInfo(HANDLE mon, MONITORINFO *mi)
{
    if (mon != PRIMARY_MONITOR || !screen_rect(&mi->rcMonitor))
        return 0;
    mi->rcWork = mi->rcMonitor;
    mi->dwFlags = MONITORINFOF_PRIMARY;
    return 1;
}

/* The foreground window is the X input focus (ProgressForm hands it back when it closes). */
HANDLE GetForegroundWindow(void)
{
    Window w = None;
    int revert;
    Display *dpy = XOpenDisplay(NULL);
    if (!dpy)
        return NULL;
    XGetInputFocus(dpy, &w, &revert);
    XCloseDisplay(dpy);
    return w == None || w == PointerRoot ? NULL : (HANDLE)w;
}

static int x_failed;

static int note_error(Display *dpy, XErrorEvent *e) { x_failed = 1; return 0; }

BOOL SetForegroundWindow(HANDLE hwnd)
{
    Display *dpy;
    int (*old)(Display *, XErrorEvent *);
    if (!hwnd || !(dpy = XOpenDisplay(NULL)))
        return 0;
    x_failed = 0;
    old = XSetErrorHandler(note_error);
    XRaiseWindow(dpy, (Window)hwnd);
    XSetInputFocus(dpy, (Window)hwnd, RevertToParent, CurrentTime);
    XSync(dpy, False);
    XSetErrorHandler(old);
    XCloseDisplay(dpy);
    return !x_failed;
}

static intptr_t hooks;

HANDLE SetWindowsHookEx(int id, void *proc, HANDLE module, uint32_t thread) { return (HANDLE)++hooks; }

BOOL UnhookWindowsHookEx(HANDLE hook) { return hook != NULL; }

intptr_t CallNextHookEx(HANDLE hook, int code, intptr_t wparam, intptr_t lparam) { return 0; }
