/*
 * libGLGlue (stand-in for the Windows display driver side of opengl32/gdi32): the X display, the
 * list of pixel formats, the pixel format set on each window, and the window behind the device
 * contexts that the view hands to the other calls.
 */
#include <dlfcn.h>
#include <stdlib.h>
#include <pthread.h>
#include "glglue.h"

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;
static Display *display;
static gg_format *formats;
static int format_count;

static int lowest_bit(unsigned long mask)
{
    int shift = 0;
    if (!mask)
        return 0;
    while (!(mask & 1)) {
        mask >>= 1;
        shift++;
    }
    return shift;
}

/* Keeps the frame buffer configurations that render RGBA into windows of the screen's depth; the
   slow and non-conformant ones (software accumulation buffers) are left out. */
static void load_formats(Display *dpy)
{
    int screen = DefaultScreen(dpy), count = 0, i;
    GLXFBConfig *configs = glXGetFBConfigs(dpy, screen, &count);
    formats = calloc(count > 0 ? count : 1, sizeof *formats);
    for (i = 0; i < count; i++) {
        int renderable = 0, render_type = 0, drawable_type = 0, caveat = 0;
        XVisualInfo *vi;
        gg_format *f = &formats[format_count];
        glXGetFBConfigAttrib(dpy, configs[i], GLX_X_RENDERABLE, &renderable);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_RENDER_TYPE, &render_type);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_DRAWABLE_TYPE, &drawable_type);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_CONFIG_CAVEAT, &caveat);
        if (!renderable || !(render_type & GLX_RGBA_BIT) || !(drawable_type & GLX_WINDOW_BIT) || caveat != GLX_NONE)
            continue;
        vi = glXGetVisualFromFBConfig(dpy, configs[i]);
        if (!vi)
            continue;
        if (vi->depth != DefaultDepth(dpy, screen) || vi->class != TrueColor) {
            XFree(vi);
            continue;
        }
        f->config = configs[i];
        f->visual = vi->visualid;
        f->red_shift = lowest_bit(vi->red_mask);
        f->green_shift = lowest_bit(vi->green_mask);
        f->blue_shift = lowest_bit(vi->blue_mask);
        XFree(vi);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_DOUBLEBUFFER, &f->double_buffer);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_STEREO, &f->stereo);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_RED_SIZE, &f->red);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_GREEN_SIZE, &f->green);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_BLUE_SIZE, &f->blue);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_ALPHA_SIZE, &f->alpha);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_ACCUM_RED_SIZE, &f->accum_red);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_ACCUM_GREEN_SIZE, &f->accum_green);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_ACCUM_BLUE_SIZE, &f->accum_blue);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_ACCUM_ALPHA_SIZE, &f->accum_alpha);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_DEPTH_SIZE, &f->depth);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_STENCIL_SIZE, &f->stencil);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_AUX_BUFFERS, &f->aux);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_SAMPLE_BUFFERS, &f->sample_buffers);
        glXGetFBConfigAttrib(dpy, configs[i], GLX_SAMPLES, &f->samples);
        /* Alpha sits above the colour bits in a 32-bit pixel. */
        f->alpha_shift = f->alpha ? f->red_shift + f->red : 0;
        format_count++;
    }
    /* The configurations belong to GLX; only the array that lists them is ours. */
    if (configs)
        XFree(configs);
}

Display *gg_display(void)
{
    pthread_mutex_lock(&lock);
    if (!display) {
        display = XOpenDisplay(NULL);
        if (display)
            load_formats(display);
    }
    pthread_mutex_unlock(&lock);
    return display;
}

int gg_format_count(void)
{
    return gg_display() ? format_count : 0;
}

const gg_format *gg_format_at(int i)
{
    if (i < 1 || i > gg_format_count())
        return NULL;
    return &formats[i - 1];
}

/* ---- X errors ---- */

static int trapped_error;
static int (*previous_handler)(Display *, XErrorEvent *);

static int trap_handler(Display *dpy, XErrorEvent *event)
{
    (void)dpy;
    trapped_error = event->error_code;
    return 0;
}

void gg_trap_errors(void)
{
    if (!display)
        return;
    XSync(display, False);
    trapped_error = 0;
    previous_handler = XSetErrorHandler(trap_handler);
}

int gg_untrap_errors(void)
{
    if (!display)
        return 0;
    XSync(display, False);
    XSetErrorHandler(previous_handler);
    return trapped_error;
}

/* ---- windows and device contexts ---- */

typedef struct gg_window {
    Drawable window;
    int format;
    struct gg_window *next;
} gg_window;

static gg_window *windows;
static gg_dc_state *states;

static gg_window *find_window(Drawable window, int create)
{
    gg_window *w;
    for (w = windows; w; w = w->next)
        if (w->window == window)
            return w;
    if (!create)
        return NULL;
    w = calloc(1, sizeof *w);
    w->window = window;
    w->next = windows;
    windows = w;
    return w;
}

int gg_window_format(Drawable window)
{
    gg_window *w;
    int format;
    pthread_mutex_lock(&lock);
    w = find_window(window, 0);
    format = w ? w->format : 0;
    pthread_mutex_unlock(&lock);
    return format;
}

void gg_set_window_format(Drawable window, int format)
{
    pthread_mutex_lock(&lock);
    find_window(window, 1)->format = format;
    pthread_mutex_unlock(&lock);
}

/* Mono's Graphics.GetHdc() returns libgdiplus' Graphics structure itself. That structure starts
   with its backend (0 for cairo) and then its cairo context, whose target is an Xlib surface when
   the Graphics was made for a window. The cairo calls are looked up in the cairo that libgdiplus
   has loaded. */
typedef void *(*cairo_get_target_fn)(void *cr);
typedef int (*cairo_surface_get_type_fn)(void *surface);
typedef Drawable (*cairo_xlib_surface_get_drawable_fn)(void *surface);
#define CAIRO_SURFACE_TYPE_XLIB 3

static Drawable graphics_drawable(void *graphics)
{
    static cairo_get_target_fn get_target;
    static cairo_surface_get_type_fn get_type;
    static cairo_xlib_surface_get_drawable_fn get_drawable;
    void *cr, *surface;
    if (!get_drawable) {
        void *cairo = dlopen("libcairo.so.2", RTLD_LAZY | RTLD_NOLOAD);
        if (!cairo)
            return 0;
        get_target = (cairo_get_target_fn)dlsym(cairo, "cairo_get_target");
        get_type = (cairo_surface_get_type_fn)dlsym(cairo, "cairo_surface_get_type");
        get_drawable = (cairo_xlib_surface_get_drawable_fn)dlsym(cairo, "cairo_xlib_surface_get_drawable");
        if (!get_target || !get_type || !get_drawable) {
            get_drawable = NULL;
            return 0;
        }
    }
    if (*(int *)graphics != 0)
        return 0;
    cr = *(void **)((char *)graphics + sizeof(void *));
    if (!cr)
        return 0;
    surface = get_target(cr);
    if (!surface || get_type(surface) != CAIRO_SURFACE_TYPE_XLIB)
        return 0;
    return get_drawable(surface);
}

Drawable gg_drawable(void *hdc)
{
    return hdc ? graphics_drawable(hdc) : 0;
}

gg_dc_state *gg_state(void *hdc)
{
    gg_dc_state *s;
    pthread_mutex_lock(&lock);
    for (s = states; s; s = s->next)
        if (s->hdc == hdc)
            break;
    if (!s) {
        s = calloc(1, sizeof *s);
        s->hdc = hdc;
        s->rop2 = R2_COPYPEN;
        s->next = states;
        states = s;
    }
    pthread_mutex_unlock(&lock);
    return s;
}

void gg_state_tidy(gg_dc_state *state)
{
    gg_dc_state **p;
    if (state->font || state->rop2 != R2_COPYPEN)
        return;
    pthread_mutex_lock(&lock);
    for (p = &states; *p; p = &(*p)->next)
        if (*p == state) {
            *p = state->next;
            free(state);
            break;
        }
    pthread_mutex_unlock(&lock);
}
