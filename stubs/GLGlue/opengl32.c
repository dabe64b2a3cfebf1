/*
 * libGLGlue: stand-in for the wgl* functions of opengl32.dll that the 3D view calls, over GLX:
 * rendering contexts, making them current, extension entry points (wglGetProcAddress, with the
 * two calls of WGL_ARB_pixel_format answered here) and font bitmaps (wglUseFontBitmaps, from X core
 * fonts).
 */
#include <stdlib.h>
#include <string.h>
#include "glglue.h"

/* An HGLRC is the GLX context itself. */
static __thread GLXContext current_context;
static __thread void *current_dc;

EXPORT void *wglCreateContext(void *hdc)
{
    Drawable window = gg_drawable(hdc);
    const gg_format *format;
    GLXContext context;
    if (!window || !gg_display())
        return NULL;
    /* As on Windows, the window must have been given a pixel format first. */
    format = gg_format_at(gg_window_format(window));
    if (!format)
        return NULL;
    gg_trap_errors();
    context = glXCreateNewContext(gg_display(), format->config, GLX_RGBA_TYPE, NULL, True);
    if (gg_untrap_errors())
        return NULL;
    return context;
}

EXPORT BOOL wglMakeCurrent(void *hdc, void *hglrc)
{
    Drawable window;
    Bool done;
    if (!hglrc) {
        if (current_context) {
            /* A window destroyed while current makes the release raise an X error. */
            gg_trap_errors();
            glXMakeCurrent(gg_display(), None, NULL);
            gg_untrap_errors();
        }
        current_context = NULL;
        current_dc = NULL;
        return TRUE;
    }
    window = gg_drawable(hdc);
    if (!window || !gg_window_format(window))
        return FALSE;
    gg_trap_errors();
    done = glXMakeCurrent(gg_display(), window, (GLXContext)hglrc);
    if (gg_untrap_errors() || !done)
        return FALSE;
    current_context = (GLXContext)hglrc;
    current_dc = hdc;
    return TRUE;
}

EXPORT BOOL wglDeleteContext(void *hglrc)
{
    if (!hglrc || !gg_display())
        return FALSE;
    gg_trap_errors();
    if ((GLXContext)hglrc == current_context) {
        glXMakeCurrent(gg_display(), None, NULL);
        current_context = NULL;
        current_dc = NULL;
    }
    glXDestroyContext(gg_display(), (GLXContext)hglrc);
    gg_untrap_errors();
    return TRUE;
}

EXPORT void *wglGetCurrentContext(void)
{
    return current_context;
}

EXPORT void *wglGetCurrentDC(void)
{
    return current_dc;
}

/* ---- WGL_ARB_pixel_format ---- */

#define WGL_DRAW_TO_WINDOW_ARB 0x2001
#define WGL_DRAW_TO_BITMAP_ARB 0x2002
#define WGL_ACCELERATION_ARB 0x2003
#define WGL_SUPPORT_OPENGL_ARB 0x2010
#define WGL_DOUBLE_BUFFER_ARB 0x2011
#define WGL_STEREO_ARB 0x2012
#define WGL_PIXEL_TYPE_ARB 0x2013
#define WGL_COLOR_BITS_ARB 0x2014
#define WGL_RED_BITS_ARB 0x2015
#define WGL_GREEN_BITS_ARB 0x2017
#define WGL_BLUE_BITS_ARB 0x2019
#define WGL_ALPHA_BITS_ARB 0x201B
#define WGL_ACCUM_BITS_ARB 0x201D
#define WGL_DEPTH_BITS_ARB 0x2022
#define WGL_STENCIL_BITS_ARB 0x2023
#define WGL_AUX_BUFFERS_ARB 0x2024
#define WGL_FULL_ACCELERATION_ARB 0x2027
#define WGL_TYPE_RGBA_ARB 0x202B
#define WGL_SAMPLE_BUFFERS_ARB 0x2041
#define WGL_SAMPLES_ARB 0x2042

/* The value of one attribute for a format; -1 for an attribute that is not known here. */
static int format_attribute(const gg_format *f, int attribute)
{
    switch (attribute) {
    case WGL_DRAW_TO_WINDOW_ARB: return 1;
    case WGL_DRAW_TO_BITMAP_ARB: return 0;
    case WGL_ACCELERATION_ARB: return WGL_FULL_ACCELERATION_ARB;
    case WGL_SUPPORT_OPENGL_ARB: return 1;
    case WGL_DOUBLE_BUFFER_ARB: return f->double_buffer;
    case WGL_STEREO_ARB: return f->stereo;
    case WGL_PIXEL_TYPE_ARB: return WGL_TYPE_RGBA_ARB;
    case WGL_COLOR_BITS_ARB: return f->red + f->green + f->blue;
    case WGL_RED_BITS_ARB: return f->red;
    case WGL_GREEN_BITS_ARB: return f->green;
    case WGL_BLUE_BITS_ARB: return f->blue;
    case WGL_ALPHA_BITS_ARB: return f->alpha;
    case WGL_ACCUM_BITS_ARB: return f->accum_red + f->accum_green + f->accum_blue + f->accum_alpha;
    case WGL_DEPTH_BITS_ARB: return f->depth;
    case WGL_STENCIL_BITS_ARB: return f->stencil;
    case WGL_AUX_BUFFERS_ARB: return f->aux;
    case WGL_SAMPLE_BUFFERS_ARB: return f->sample_buffers;
    case WGL_SAMPLES_ARB: return f->samples;
    default: return -1;
    }
}

/* Sizes are minimums and the rest must match exactly, as the extension lays down. */
static int is_minimum(int attribute)
{
    switch (attribute) {
    case WGL_COLOR_BITS_ARB: case WGL_RED_BITS_ARB: case WGL_GREEN_BITS_ARB: case WGL_BLUE_BITS_ARB:
    case WGL_ALPHA_BITS_ARB: case WGL_ACCUM_BITS_ARB: case WGL_DEPTH_BITS_ARB: case WGL_STENCIL_BITS_ARB:
    case WGL_AUX_BUFFERS_ARB: case WGL_SAMPLE_BUFFERS_ARB: case WGL_SAMPLES_ARB:
        return 1;
    default:
        return 0;
    }
}

typedef struct {
    int format;
    int excess;
} gg_match;

static const gg_format no_format;

static int by_excess(const void *a, const void *b)
{
    const gg_match *x = a, *y = b;
    return x->excess != y->excess ? x->excess - y->excess : x->format - y->format;
}

/* Lists the formats that meet every attribute, those with the fewest bits beyond the request
   first. The float attributes are all ones this library has none of, so only an empty list
   passes. */
static BOOL wglChoosePixelFormatARB(void *hdc, const int *int_attributes, const float *float_attributes,
                                    unsigned max_formats, int *formats, unsigned *format_count)
{
    int count = gg_format_count(), found = 0, i;
    gg_match *matches;
    (void)hdc;
    if (!format_count || (max_formats && !formats))
        return FALSE;
    *format_count = 0;
    if (float_attributes && float_attributes[0] != 0.0f)
        return FALSE;
    if (int_attributes)
        for (i = 0; int_attributes[i]; i += 2)
            if (format_attribute(&no_format, int_attributes[i]) < 0)
                return FALSE;
    matches = calloc(count > 0 ? count : 1, sizeof *matches);
    for (i = 1; i <= count; i++) {
        const gg_format *f = gg_format_at(i);
        int excess = 0, ok = 1, a;
        for (a = 0; int_attributes && int_attributes[a]; a += 2) {
            int have = format_attribute(f, int_attributes[a]), want = int_attributes[a + 1];
            if (is_minimum(int_attributes[a])) {
                if (have < want)
                    ok = 0;
                else
                    excess += have - want;
            } else if (have != want) {
                ok = 0;
            }
        }
        if (ok) {
            matches[found].format = i;
            matches[found].excess = excess;
            found++;
        }
    }
    qsort(matches, found, sizeof *matches, by_excess);
    for (i = 0; i < found && (unsigned)i < max_formats; i++)
        formats[i] = matches[i].format;
    *format_count = (unsigned)(found < (int)max_formats ? found : (int)max_formats);
    free(matches);
    return TRUE;
}

/* The values of the asked attributes of one format; fails on one that is not known here. */
static BOOL wglGetPixelFormatAttribivARB(void *hdc, int format, int layer, unsigned count, const int *attributes,
                                         int *values)
{
    const gg_format *f = gg_format_at(format);
    unsigned i;
    (void)hdc;
    if (!f || layer != 0 || (count && (!attributes || !values)))
        return FALSE;
    for (i = 0; i < count; i++) {
        values[i] = format_attribute(f, attributes[i]);
        if (values[i] < 0)
            return FALSE;
    }
    return TRUE;
}

/* Entry points of WGL extensions (WGL_ARB_pixel_format) are answered here; the rest come from GLX. */
EXPORT void *wglGetProcAddress(const char *name)
{
    if (!name)
        return NULL;
    if (strcmp(name, "wglChoosePixelFormatARB") == 0)
        return (void *)wglChoosePixelFormatARB;
    if (strcmp(name, "wglGetPixelFormatAttribivARB") == 0)
        return (void *)wglGetPixelFormatAttribivARB;
    if (strncmp(name, "wgl", 3) == 0)
        return NULL;
    return (void *)glXGetProcAddressARB((const GLubyte *)name);
}

/* ---- fonts ---- */

XFontStruct *gg_dc_font(void *hdc);

/* Builds one display list of a glBitmap per character from the font selected into the device
   context, each moving the raster position on by the character's width. */
EXPORT BOOL wglUseFontBitmaps(void *hdc, uint32_t first, uint32_t count, uint32_t list_base)
{
    XFontStruct *font;
    if (!current_context)
        return FALSE;
    font = gg_dc_font(hdc);
    if (!font)
        return FALSE;
    glXUseXFont(font->fid, (int)first, (int)count, (int)list_base);
    return TRUE;
}
