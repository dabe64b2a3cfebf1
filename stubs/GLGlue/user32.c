/*
 * libGLGlue: stand-in for the user32.dll calls that the parts make: GetKeyState, which the 3D view
 * calls to know whether Shift or Control is down, read from the X server's keyboard;
 * GetForegroundWindow, the window in front for a dialog's owner; and SendMessage, by which a ribbon
 * form puts itself in context help mode. Mono's Windows Forms keeps its own message queue on X, and
 * a message reaches it as the client message that its PostMessage uses.
 */
#include <X11/Xatom.h>
#include <X11/cursorfont.h>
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

static Window parent_of(Display *dpy, Window window)
{
    Window root, parent = None, *children = NULL;
    unsigned count;
    if (!XQueryTree(dpy, window, &root, &parent, &children, &count))
        return None;
    if (children)
        XFree(children);
    return parent;
}

/* The first child of a window, None for one without. */
static Window first_child(Display *dpy, Window window)
{
    Window root, parent, *children = NULL, child = None;
    unsigned count;
    if (XQueryTree(dpy, window, &root, &parent, &children, &count) && count)
        child = children[0];
    if (children)
        XFree(children);
    return child;
}

/* The deepest window under the pointer; None over the bare root. */
static Window window_at_pointer(Display *dpy)
{
    Window root = DefaultRootWindow(dpy), window = root, r, child;
    int rx, ry, x, y;
    unsigned mask;
    while (XQueryPointer(dpy, window, &r, &child, &rx, &ry, &x, &y, &mask) && child)
        window = child;
    return window == root ? None : window;
}

/* The top-level window that holds the keyboard focus (the one under the pointer while the focus
   follows the pointer), beneath a window manager's frame where there is one (the window that the
   manager marks with WM_STATE). Mono gives a form the handle of the window it makes inside its
   top-level window, so that is the one returned. Zero when the focus is on no window. */
EXPORT void *GetForegroundWindow(void)
{
    Display *dpy = gg_display();
    Window root, window, focus, parent, inner;
    Atom wm_state, type;
    int revert, format;
    unsigned long items, left;
    unsigned char *data = NULL;
    if (!dpy)
        return NULL;
    root = DefaultRootWindow(dpy);
    gg_trap_errors();
    XGetInputFocus(dpy, &focus, &revert);
    window = focus == PointerRoot ? window_at_pointer(dpy) : focus;
    while (window != None && window != root && (parent = parent_of(dpy, window)) != root)
        window = parent;
    wm_state = XInternAtom(dpy, "WM_STATE", False);
    for (inner = window; inner != None && inner != root; inner = first_child(dpy, inner)) {
        type = None;
        XGetWindowProperty(dpy, inner, wm_state, 0, 0, False, AnyPropertyType, &type, &format, &items, &left, &data);
        if (data)
            XFree(data);
        data = NULL;
        if (type != None) {
            window = inner;
            break;
        }
    }
    inner = window != None && window != root ? first_child(dpy, window) : None;
    if (gg_untrap_errors() || window == root)
        return NULL;
    return (void *)(inner != None ? inner : window);
}

#define WM_HELP 0x0053
#define WM_SYSCOMMAND 0x0112
#define SC_CONTEXTHELP 0xF180

/* Queues a message for a window of Mono's Windows Forms, as its own PostMessage does. */
static void post_message(Display *dpy, Window window, long message, long wparam, long lparam)
{
    XEvent event = {0};
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(dpy, "_SWF_PostMessageAtom", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = (long)window;
    event.xclient.data.l[1] = message;
    event.xclient.data.l[2] = wparam;
    event.xclient.data.l[3] = lparam;
    XSendEvent(dpy, window, False, NoEventMask, &event);
    XFlush(dpy);
}

/* Context help mode: the pointer shows the help cursor until a click, and the control clicked in
   the window then gets WM_HELP (Mono reads the place from the pointer). Escape, another button or a
   click outside the window ends the mode with no help. */
static void context_help(Display *dpy, Window window)
{
    Cursor cursor = XCreateFontCursor(dpy, XC_question_arrow);
    XEvent event;
    int waiting = XGrabPointer(dpy, window, False, ButtonPressMask, GrabModeAsync, GrabModeAsync, None, cursor,
                               CurrentTime) == GrabSuccess;
    if (waiting)
        XGrabKeyboard(dpy, window, False, GrabModeAsync, GrabModeAsync, CurrentTime);
    while (waiting) {
        XNextEvent(dpy, &event);
        if (event.type == KeyPress && XLookupKeysym(&event.xkey, 0) == XK_Escape)
            waiting = 0;
        else if (event.type == ButtonPress) {
            Window target = window_at_pointer(dpy), w;
            for (w = target; event.xbutton.button == Button1 && w != None; w = parent_of(dpy, w))
                if (w == window) {
                    post_message(dpy, target, WM_HELP, 0, 0);
                    break;
                }
            waiting = 0;
        }
    }
    XUngrabKeyboard(dpy, CurrentTime);
    XUngrabPointer(dpy, CurrentTime);
    XFreeCursor(dpy, cursor);
    XFlush(dpy);
}

/* WM_SYSCOMMAND's context help is the system's own work; any other message goes to the window's
   queue. The result is that of a message nobody answers. */
EXPORT intptr_t SendMessage(void *window, int message, intptr_t wparam, intptr_t lparam)
{
    Display *dpy = gg_display();
    if (!dpy || !window)
        return 0;
    gg_trap_errors();
    if (message == WM_SYSCOMMAND && (wparam & 0xFFF0) == SC_CONTEXTHELP)
        context_help(dpy, (Window)window);
    else
        post_message(dpy, (Window)window, message, (long)wparam, (long)lparam);
    gg_untrap_errors();
    return 0;
}
