/*
 * libGLGlue: a stand-in for the Windows-only calls that the parts make into opengl32.dll (wgl*),
 * gdi32.dll (pixel formats, SwapBuffers, fonts), user32.dll (keys, the foreground window, messages)
 * and kernel32.dll (LoadLibrary, volume and file compression). It runs the graphics calls over GLX
 * and Xlib on the X11 window behind a control: under Mono a Control.Handle is the X window id. The
 * gl* and glu* calls themselves go to the machine's libGL and libGLU through Mono dllmap entries,
 * and only the names listed in those entries come here.
 *
 * This header holds what the files share: the Windows types, the pixel format list and the device
 * context records.
 */
#ifndef GLGLUE_H
#define GLGLUE_H

#include <stdint.h>
#include <X11/Xlib.h>
#include <GL/glx.h>

#define EXPORT __attribute__((visibility("default")))

typedef int BOOL;
#ifndef TRUE
#define TRUE 1
#define FALSE 0
#endif

/* The native PIXELFORMATDESCRIPTOR, 40 bytes. */
typedef struct {
    uint16_t nSize;
    uint16_t nVersion;
    uint32_t dwFlags;
    uint8_t iPixelType;
    uint8_t cColorBits;
    uint8_t cRedBits, cRedShift, cGreenBits, cGreenShift, cBlueBits, cBlueShift, cAlphaBits, cAlphaShift;
    uint8_t cAccumBits, cAccumRedBits, cAccumGreenBits, cAccumBlueBits, cAccumAlphaBits;
    uint8_t cDepthBits;
    uint8_t cStencilBits;
    uint8_t cAuxBuffers;
    uint8_t iLayerType;
    uint8_t bReserved;
    uint32_t dwLayerMask;
    uint32_t dwVisibleMask;
    uint32_t dwDamageMask;
} PIXELFORMATDESCRIPTOR;

#define PFD_DOUBLEBUFFER 0x00000001
#define PFD_STEREO 0x00000002
#define PFD_DRAW_TO_WINDOW 0x00000004
#define PFD_DRAW_TO_BITMAP 0x00000008
#define PFD_SUPPORT_OPENGL 0x00000020
#define PFD_SWAP_COPY 0x00000400
#define PFD_SUPPORT_COMPOSITION 0x00008000
#define PFD_DEPTH_DONTCARE 0x20000000
#define PFD_DOUBLEBUFFER_DONTCARE 0x40000000
#define PFD_STEREO_DONTCARE 0x80000000
#define PFD_TYPE_RGBA 0

/* One pixel format, as the Windows calls number them from 1: a GLX frame buffer configuration that
   can draw to windows of the screen's default depth. */
typedef struct {
    GLXFBConfig config;
    VisualID visual;
    int double_buffer, stereo;
    int red, green, blue, alpha, red_shift, green_shift, blue_shift, alpha_shift;
    int accum_red, accum_green, accum_blue, accum_alpha;
    int depth, stencil, aux, sample_buffers, samples;
} gg_format;

/* The X display this library talks on, opened on first use; NULL when there is none. */
Display *gg_display(void);

/* The number of pixel formats, and format number i (1-based), NULL when out of range. */
int gg_format_count(void);
const gg_format *gg_format_at(int i);

/* The X drawable behind a device context, which under Mono is the handle that System.Drawing gives
   out from Graphics.GetHdc(). Zero when it has none. */
Drawable gg_drawable(void *hdc);

/* The pixel format that was set on a window (0 for none), and setting it. */
int gg_window_format(Drawable window);
void gg_set_window_format(Drawable window, int format);

/* The state that GDI keeps in a device context: its selected font and its mix mode. */
typedef struct gg_dc_state {
    void *hdc;
    void *font;
    int rop2;
    struct gg_dc_state *next;
} gg_dc_state;
#define R2_COPYPEN 13
#define R2_XORPEN 7
gg_dc_state *gg_state(void *hdc);
/* Forgets the state of a device context once it holds only the defaults again. */
void gg_state_tidy(gg_dc_state *state);

/* X errors that a call raises are caught between these two, which returns the error code or 0. */
void gg_trap_errors(void);
int gg_untrap_errors(void);

#endif
