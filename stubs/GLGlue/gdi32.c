/*
 * libGLGlue: stand-in for the gdi32.dll calls that the 3D view and its four-port container make:
 * the pixel format calls and SwapBuffers over GLX, selecting a font into a device context with its
 * glyph metrics (from an X core font of the font's size and weight), and the XOR track rectangle
 * (SetROP2 and Rectangle) drawn with Xlib.
 */
#include <dlfcn.h>
#include <limits.h>
#include <math.h>
#include <stdio.h>
#include <string.h>
#include "glglue.h"

/* ---- pixel formats ---- */

static void describe(const gg_format *f, PIXELFORMATDESCRIPTOR *pfd)
{
    memset(pfd, 0, sizeof *pfd);
    pfd->nSize = sizeof *pfd;
    pfd->nVersion = 1;
    pfd->dwFlags = PFD_DRAW_TO_WINDOW | PFD_SUPPORT_OPENGL | PFD_SUPPORT_COMPOSITION;
    if (f->double_buffer)
        pfd->dwFlags |= PFD_DOUBLEBUFFER | PFD_SWAP_COPY;
    if (f->stereo)
        pfd->dwFlags |= PFD_STEREO;
    pfd->iPixelType = PFD_TYPE_RGBA;
    /* Colour bits leave out alpha, as the Windows structure counts them. */
    pfd->cColorBits = f->red + f->green + f->blue;
    pfd->cRedBits = f->red;
    pfd->cRedShift = f->red_shift;
    pfd->cGreenBits = f->green;
    pfd->cGreenShift = f->green_shift;
    pfd->cBlueBits = f->blue;
    pfd->cBlueShift = f->blue_shift;
    pfd->cAlphaBits = f->alpha;
    pfd->cAlphaShift = f->alpha_shift;
    pfd->cAccumRedBits = f->accum_red;
    pfd->cAccumGreenBits = f->accum_green;
    pfd->cAccumBlueBits = f->accum_blue;
    pfd->cAccumAlphaBits = f->accum_alpha;
    pfd->cAccumBits = f->accum_red + f->accum_green + f->accum_blue + f->accum_alpha;
    pfd->cDepthBits = f->depth;
    pfd->cStencilBits = f->stencil;
    pfd->cAuxBuffers = f->aux;
}

/* Returns the highest format number, and fills the structure for the given one. */
EXPORT int DescribePixelFormat(void *hdc, int format, unsigned bytes, PIXELFORMATDESCRIPTOR *pfd)
{
    PIXELFORMATDESCRIPTOR described;
    const gg_format *f;
    (void)hdc;
    if (!pfd)
        return gg_format_count();
    f = gg_format_at(format);
    if (!f)
        return 0;
    describe(f, &described);
    memcpy(pfd, &described, bytes < sizeof described ? bytes : sizeof described);
    return gg_format_count();
}

static VisualID window_visual(Drawable window)
{
    XWindowAttributes attributes;
    int failed;
    if (!window)
        return 0;
    gg_trap_errors();
    failed = !XGetWindowAttributes(gg_display(), window, &attributes);
    if (gg_untrap_errors() || failed)
        return 0;
    return XVisualIDFromVisual(attributes.visual);
}

/* The closest format to the request. Flags, buffering and pixel type must match; then, in falling
   weight: no multisampling (this call cannot ask for it), the stencil and depth sizes asked for,
   colour, alpha and accumulation sizes, as few bits beyond the request as may be, and the visual
   of the window. Returns 0 when no format fits. */
EXPORT int ChoosePixelFormat(void *hdc, const PIXELFORMATDESCRIPTOR *pfd)
{
    int count = gg_format_count(), best = 0, i;
    long best_penalty = LONG_MAX;
    VisualID visual;
    uint32_t flags;
    if (!pfd || pfd->iPixelType != PFD_TYPE_RGBA)
        return 0;
    flags = pfd->dwFlags;
    if (flags & PFD_DRAW_TO_BITMAP)
        return 0;
    visual = window_visual(gg_drawable(hdc));
    for (i = 1; i <= count; i++) {
        const gg_format *f = gg_format_at(i);
        int accum = f->accum_red + f->accum_green + f->accum_blue + f->accum_alpha;
        long penalty = 0;
        if (!(flags & PFD_DOUBLEBUFFER_DONTCARE) && !(flags & PFD_DOUBLEBUFFER) != !f->double_buffer)
            continue;
        if (!(flags & PFD_STEREO_DONTCARE) && !(flags & PFD_STEREO) != !f->stereo)
            continue;
        if (f->samples)
            penalty += 1L << 28;
        if (f->stencil < pfd->cStencilBits)
            penalty += (long)(pfd->cStencilBits - f->stencil) << 20;
        if (!(flags & PFD_DEPTH_DONTCARE) && f->depth < pfd->cDepthBits)
            penalty += (long)(pfd->cDepthBits - f->depth) << 14;
        if (f->red + f->green + f->blue < pfd->cColorBits)
            penalty += (long)(pfd->cColorBits - f->red - f->green - f->blue) << 10;
        if (f->alpha < pfd->cAlphaBits)
            penalty += (long)(pfd->cAlphaBits - f->alpha) << 10;
        if (accum < pfd->cAccumBits)
            penalty += (long)(pfd->cAccumBits - accum) << 10;
        if (f->depth > pfd->cDepthBits)
            penalty += (f->depth - pfd->cDepthBits) << 2;
        if (f->stencil > pfd->cStencilBits)
            penalty += (f->stencil - pfd->cStencilBits) << 2;
        if (accum > pfd->cAccumBits)
            penalty += (accum - pfd->cAccumBits) << 2;
        if (visual && f->visual != visual)
            penalty += 1;
        if (penalty < best_penalty) {
            best_penalty = penalty;
            best = i;
        }
    }
    return best;
}

/* A window keeps the first format set on it; setting another one fails, as on Windows. */
EXPORT BOOL SetPixelFormat(void *hdc, int format, const PIXELFORMATDESCRIPTOR *pfd)
{
    Drawable window = gg_drawable(hdc);
    int current;
    (void)pfd;
    if (!window || !gg_format_at(format))
        return FALSE;
    current = gg_window_format(window);
    if (current)
        return current == format;
    gg_set_window_format(window, format);
    return TRUE;
}

typedef void (*blit_framebuffer_fn)(int, int, int, int, int, int, int, int, unsigned, unsigned);
typedef void (*bind_framebuffer_fn)(unsigned, unsigned);
#define GL_READ_FRAMEBUFFER 0x8CA8
#define GL_DRAW_FRAMEBUFFER 0x8CA9
#define GL_READ_FRAMEBUFFER_BINDING 0x8CAA
#define GL_DRAW_FRAMEBUFFER_BINDING 0x8CA6

/* After a swap on Windows the front buffer holds the frame just shown, and the view reads it back
   and draws over it. Mesa's software front buffer is kept apart from the window, so the frame is
   copied into it from the back buffer, which a swap leaves as it was. All state touched is put
   back. */
static void copy_back_to_front(Drawable window)
{
    static blit_framebuffer_fn blit;
    static bind_framebuffer_fn bind;
    GLint read_framebuffer, draw_framebuffer, read_buffer, draw_buffer;
    GLboolean scissor;
    Window root;
    int x, y;
    unsigned width, height, border, depth;
    if (!blit) {
        bind = (bind_framebuffer_fn)glXGetProcAddressARB((const GLubyte *)"glBindFramebuffer");
        blit = (blit_framebuffer_fn)glXGetProcAddressARB((const GLubyte *)"glBlitFramebuffer");
    }
    if (!blit || !bind || !XGetGeometry(gg_display(), window, &root, &x, &y, &width, &height, &border, &depth))
        return;
    glGetIntegerv(GL_READ_FRAMEBUFFER_BINDING, &read_framebuffer);
    glGetIntegerv(GL_DRAW_FRAMEBUFFER_BINDING, &draw_framebuffer);
    glGetIntegerv(GL_READ_BUFFER, &read_buffer);
    glGetIntegerv(GL_DRAW_BUFFER, &draw_buffer);
    scissor = glIsEnabled(GL_SCISSOR_TEST);
    bind(GL_READ_FRAMEBUFFER, 0);
    bind(GL_DRAW_FRAMEBUFFER, 0);
    glReadBuffer(GL_BACK);
    glDrawBuffer(GL_FRONT);
    glDisable(GL_SCISSOR_TEST);
    blit(0, 0, (int)width, (int)height, 0, 0, (int)width, (int)height, GL_COLOR_BUFFER_BIT, GL_NEAREST);
    if (scissor)
        glEnable(GL_SCISSOR_TEST);
    glDrawBuffer((GLenum)draw_buffer);
    glReadBuffer((GLenum)read_buffer);
    bind(GL_READ_FRAMEBUFFER, (unsigned)read_framebuffer);
    bind(GL_DRAW_FRAMEBUFFER, (unsigned)draw_framebuffer);
}

EXPORT BOOL SwapBuffers(void *hdc)
{
    Drawable window = gg_drawable(hdc);
    const gg_format *format = gg_format_at(gg_window_format(window));
    if (!window || !format)
        return FALSE;
    gg_trap_errors();
    glXSwapBuffers(gg_display(), window);
    if (format->double_buffer && glXGetCurrentContext() && glXGetCurrentDrawable() == window)
        copy_back_to_front(window);
    return gg_untrap_errors() == 0;
}

/* ---- fonts ---- */

/* The handle SelectObject returns for the font a device context starts with. */
static char default_font;

EXPORT void *SelectObject(void *hdc, void *object)
{
    gg_dc_state *state;
    void *previous;
    if (!hdc || !object)
        return NULL;
    state = gg_state(hdc);
    previous = state->font ? state->font : &default_font;
    state->font = object == &default_font ? NULL : object;
    gg_state_tidy(state);
    return previous;
}

/* The fonts selected here are System.Drawing's, which free themselves when the Font is disposed,
   so there is nothing to free. */
EXPORT BOOL DeleteObject(void *object)
{
    return object != NULL;
}

/* Mono's Font.ToHfont() hands out libgdiplus' font; its size, unit and style are read from there. */
typedef int (*font_float_fn)(void *font, float *value);
typedef int (*font_int_fn)(void *font, int *value);

static void font_size_and_weight(void *font, int *pixels, int *bold)
{
    static font_float_fn get_size;
    static font_int_fn get_unit, get_style;
    float size = 0;
    int unit = 0, style = 0;
    *pixels = 13;
    *bold = 0;
    if (!font)
        return;
    if (!get_size) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
        if (!gdiplus)
            return;
        get_unit = (font_int_fn)dlsym(gdiplus, "GdipGetFontUnit");
        get_style = (font_int_fn)dlsym(gdiplus, "GdipGetFontStyle");
        get_size = (font_float_fn)dlsym(gdiplus, "GdipGetFontSize");
        if (!get_unit || !get_style || !get_size) {
            get_size = NULL;
            return;
        }
    }
    if (get_size(font, &size) != 0 || get_unit(font, &unit) != 0 || get_style(font, &style) != 0 || size <= 0)
        return;
    /* Units: 3 point, 4 inch, 5 document (1/300 inch), 6 millimetre; the rest are pixels. At 96
       pixels an inch, as Windows lays out fonts. */
    switch (unit) {
    case 3: size *= 96.0f / 72.0f; break;
    case 4: size *= 96.0f; break;
    case 5: size *= 96.0f / 300.0f; break;
    case 6: size *= 96.0f / 25.4f; break;
    default: break;
    }
    *pixels = (int)lrintf(size) > 0 ? (int)lrintf(size) : 1;
    *bold = style & 1;
}

typedef struct {
    int pixels, bold;
    XFontStruct *font;
} gg_font;

static gg_font fonts[16];
static int font_count, font_next;

/* The X core font for a device context's selected font: the misc fixed font scaled to its pixel
   size, bold or medium, or the server's "fixed" font failing those. The last sixteen loaded are
   kept; display lists made from a font do not need it afterwards. */
XFontStruct *gg_dc_font(void *hdc)
{
    Display *dpy = gg_display();
    int pixels, bold, i;
    char name[128];
    XFontStruct *font;
    if (!dpy || !hdc)
        return NULL;
    font_size_and_weight(gg_state(hdc)->font, &pixels, &bold);
    gg_state_tidy(gg_state(hdc));
    for (i = 0; i < font_count; i++)
        if (fonts[i].pixels == pixels && fonts[i].bold == bold)
            return fonts[i].font;
    snprintf(name, sizeof name, "-misc-fixed-%s-r-normal--%d-*-*-*-*-*-iso8859-1", bold ? "bold" : "medium", pixels);
    font = XLoadQueryFont(dpy, name);
    if (!font && bold) {
        snprintf(name, sizeof name, "-misc-fixed-medium-r-normal--%d-*-*-*-*-*-iso8859-1", pixels);
        font = XLoadQueryFont(dpy, name);
    }
    if (!font)
        font = XLoadQueryFont(dpy, "fixed");
    if (font) {
        if (font_count < (int)(sizeof fonts / sizeof fonts[0]))
            i = font_count++;
        else {
            i = font_next;
            font_next = (font_next + 1) % font_count;
            XFreeFont(dpy, fonts[i].font);
        }
        fonts[i].pixels = pixels;
        fonts[i].bold = bold;
        fonts[i].font = font;
    }
    return font;
}

/* The metrics of one character of a font; NULL for one the font does not hold. */
static XCharStruct *char_metrics(XFontStruct *font, unsigned c)
{
    unsigned columns = font->max_char_or_byte2 - font->min_char_or_byte2 + 1;
    unsigned byte1 = c >> 8, byte2 = c & 0xff, index;
    if (font->min_byte1 == 0 && font->max_byte1 == 0) {
        if (c < font->min_char_or_byte2 || c > font->max_char_or_byte2)
            return NULL;
        index = c - font->min_char_or_byte2;
    } else {
        if (byte1 < font->min_byte1 || byte1 > font->max_byte1 || byte2 < font->min_char_or_byte2 ||
            byte2 > font->max_char_or_byte2)
            return NULL;
        index = (byte1 - font->min_byte1) * columns + byte2 - font->min_char_or_byte2;
    }
    return font->per_char ? &font->per_char[index] : &font->max_bounds;
}

typedef struct {
    int32_t x, y;
} POINT;

typedef struct {
    uint32_t gmBlackBoxX;
    uint32_t gmBlackBoxY;
    POINT gmptGlyphOrigin;
    int16_t gmCellIncX;
    int16_t gmCellIncY;
} GLYPHMETRICS;

#define GGO_METRICS 0
#define GDI_ERROR 0xFFFFFFFFu

/* Only the metrics form is served: the ink box of the character, its origin (left bearing and
   ascent) and its advance. */
EXPORT uint32_t GetGlyphOutline(void *hdc, uint32_t character, uint32_t format, GLYPHMETRICS *metrics,
                                uint32_t buffer_size, void *buffer, const void *transform)
{
    XFontStruct *font;
    XCharStruct *c;
    (void)buffer_size;
    (void)buffer;
    (void)transform;
    if (format != GGO_METRICS || !metrics)
        return GDI_ERROR;
    font = gg_dc_font(hdc);
    if (!font)
        return GDI_ERROR;
    c = char_metrics(font, character);
    memset(metrics, 0, sizeof *metrics);
    if (c) {
        metrics->gmBlackBoxX = c->rbearing - c->lbearing > 0 ? c->rbearing - c->lbearing : 1;
        metrics->gmBlackBoxY = c->ascent + c->descent > 0 ? c->ascent + c->descent : 1;
        metrics->gmptGlyphOrigin.x = c->lbearing;
        metrics->gmptGlyphOrigin.y = c->ascent;
        metrics->gmCellIncX = c->width;
    }
    return 1;
}

/* ---- the XOR track rectangle ---- */

EXPORT int SetROP2(void *hdc, int mode)
{
    gg_dc_state *state;
    int previous;
    if (!hdc)
        return 0;
    state = gg_state(hdc);
    previous = state->rop2;
    state->rop2 = mode;
    gg_state_tidy(state);
    return previous;
}

/* Draws with the device context's first pen (black, one pixel) and brush (white): the inside is
   filled and the border drawn, combined with the screen by the mix mode, XOR or plain copy. The
   right and bottom edges are left out, as GDI does. */
EXPORT BOOL Rectangle(void *hdc, int left, int top, int right, int bottom)
{
    Display *dpy = gg_display();
    Drawable drawable = gg_drawable(hdc);
    int screen, width = right - left, height = bottom - top;
    GC gc;
    if (!dpy || !drawable)
        return FALSE;
    if (width <= 0 || height <= 0)
        return TRUE;
    screen = DefaultScreen(dpy);
    gg_trap_errors();
    gc = XCreateGC(dpy, drawable, 0, NULL);
    XSetFunction(dpy, gc, gg_state(hdc)->rop2 == R2_XORPEN ? GXxor : GXcopy);
    gg_state_tidy(gg_state(hdc));
    if (width > 2 && height > 2) {
        XSetForeground(dpy, gc, WhitePixel(dpy, screen));
        XFillRectangle(dpy, drawable, gc, left + 1, top + 1, width - 2, height - 2);
    }
    XSetForeground(dpy, gc, BlackPixel(dpy, screen));
    XDrawRectangle(dpy, drawable, gc, left, top, width - 1, height - 1);
    XFreeGC(dpy, gc);
    return gg_untrap_errors() == 0;
}
