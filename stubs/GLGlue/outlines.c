/*
 * libGLGlue: stand-in for wglUseFontOutlines of opengl32.dll, which the 3D view calls for its outline
 * text: one display list per character of the glyph's outline, flat or extruded towards -z, in units
 * of the font's em square. The font file is the one fontconfig gives for the family and style of the
 * font selected into the device context; FreeType reads the outline and GLU's tessellator fills it.
 */
#include <ft2build.h>
#include FT_FREETYPE_H
#include FT_OUTLINE_H
#include <fontconfig/fontconfig.h>
#include <GL/glu.h>
#include <dlfcn.h>
#include <math.h>
#include <pthread.h>
#include <stdlib.h>
#include <string.h>
#include "glglue.h"

typedef struct {
    float black_box_x, black_box_y, origin_x, origin_y, cell_inc_x, cell_inc_y;
} GLYPHMETRICSFLOAT;

#define WGL_FONT_LINES 0
#define WGL_FONT_POLYGONS 1

/* ---- the font file ---- */

typedef int (*get_family_fn)(void *font, void **family);
typedef int (*get_family_name_fn)(void *family, uint16_t *name, int language);
typedef int (*delete_family_fn)(void *family);
typedef int (*get_style_fn)(void *font, int *style);

/* The family name (UTF-8) and style (1 bold, 2 italic) of a font of libgdiplus, which is what
   Mono's Font.ToHfont() hands out; an empty name when there is none. */
static void font_family(void *font, char *name, size_t size, int *style)
{
    static get_family_fn get_family;
    static get_family_name_fn get_name;
    static delete_family_fn delete_family;
    static get_style_fn get_style;
    uint16_t wide[32] = {0};
    void *family = NULL;
    size_t n = 0;
    int i;
    name[0] = 0;
    *style = 0;
    if (!font)
        return;
    if (!get_family) {
        void *gdiplus = dlopen("libgdiplus.so.0", RTLD_LAZY | RTLD_NOLOAD);
        if (!gdiplus)
            return;
        get_name = (get_family_name_fn)dlsym(gdiplus, "GdipGetFamilyName");
        delete_family = (delete_family_fn)dlsym(gdiplus, "GdipDeleteFontFamily");
        get_style = (get_style_fn)dlsym(gdiplus, "GdipGetFontStyle");
        if (get_name && delete_family && get_style)
            get_family = (get_family_fn)dlsym(gdiplus, "GdipGetFamily");
        if (!get_family)
            return;
    }
    if (get_style(font, style) != 0)
        *style = 0;
    if (get_family(font, &family) != 0 || !family)
        return;
    if (get_name(family, wide, 0) == 0)
        for (i = 0; i < 31 && wide[i] && n + 4 < size; i++) {
            unsigned c = wide[i];
            if (c < 0x80)
                name[n++] = (char)c;
            else if (c < 0x800) {
                name[n++] = (char)(0xC0 | c >> 6);
                name[n++] = (char)(0x80 | (c & 0x3F));
            } else {
                name[n++] = (char)(0xE0 | c >> 12);
                name[n++] = (char)(0x80 | (c >> 6 & 0x3F));
                name[n++] = (char)(0x80 | (c & 0x3F));
            }
        }
    name[n] = 0;
    delete_family(family);
}

static FT_Library library;
static FT_Face face;
static char face_key[300];

/* The scalable face that fontconfig matches to the font, or to its default when there is none. The
   last one opened is kept. */
static FT_Face open_face(void *font)
{
    char name[100], key[300];
    int style, index = 0;
    FcPattern *pattern, *match;
    FcResult result;
    FcChar8 *file = NULL;
    font_family(font, name, sizeof name, &style);
    pattern = FcPatternCreate();
    if (name[0])
        FcPatternAddString(pattern, FC_FAMILY, (const FcChar8 *)name);
    FcPatternAddInteger(pattern, FC_WEIGHT, style & 1 ? FC_WEIGHT_BOLD : FC_WEIGHT_REGULAR);
    FcPatternAddInteger(pattern, FC_SLANT, style & 2 ? FC_SLANT_ITALIC : FC_SLANT_ROMAN);
    FcPatternAddBool(pattern, FC_OUTLINE, FcTrue);
    FcConfigSubstitute(NULL, pattern, FcMatchPattern);
    FcDefaultSubstitute(pattern);
    match = FcFontMatch(NULL, pattern, &result);
    FcPatternDestroy(pattern);
    if (!match)
        return NULL;
    FcPatternGetString(match, FC_FILE, 0, &file);
    FcPatternGetInteger(match, FC_INDEX, 0, &index);
    key[0] = 0;
    if (file && strlen((const char *)file) < sizeof key - 12)
        snprintf(key, sizeof key, "%s:%d", (const char *)file, index);
    if (key[0] && (!face || strcmp(key, face_key) != 0)) {
        if (face)
            FT_Done_Face(face);
        face = NULL;
        if ((library || FT_Init_FreeType(&library) == 0) && FT_New_Face(library, (const char *)file, index, &face) == 0)
            strcpy(face_key, key);
        else
            face = NULL;
    }
    FcPatternDestroy(match);
    return key[0] ? face : NULL;
}

/* ---- a glyph's outline as polygons ---- */

typedef struct {
    GLdouble *points; /* x, y, z of each, in em units */
    int count, capacity;
    int *starts; /* the first point of each contour, and one past the last */
    int contours, contour_capacity;
    double scale, tolerance; /* em units per font unit; the chordal deviation in font units */
    FT_Vector pen;
    void **combined; /* vertices that the tessellator made, freed after the glyph */
    int combined_count;
} outline;

static void add_point(outline *o, double x, double y)
{
    x *= o->scale;
    y *= o->scale;
    if (o->count > o->starts[o->contours] && o->points[3 * o->count - 3] == x && o->points[3 * o->count - 2] == y)
        return;
    if (o->count == o->capacity) {
        o->capacity = o->capacity ? 2 * o->capacity : 256;
        o->points = realloc(o->points, 3 * sizeof *o->points * o->capacity);
    }
    o->points[3 * o->count] = x;
    o->points[3 * o->count + 1] = y;
    o->points[3 * o->count + 2] = 0;
    o->count++;
}

/* Closes the open contour: FreeType ends each on its first point again, which is dropped. A contour
   of fewer than three points is dropped whole. */
static void end_contour(outline *o)
{
    int start = o->starts[o->contours];
    if (o->count - start > 1 && o->points[3 * start] == o->points[3 * (o->count - 1)] &&
        o->points[3 * start + 1] == o->points[3 * (o->count - 1) + 1])
        o->count--;
    if (o->count - start < 3) {
        o->count = start;
        return;
    }
    if (o->contours + 2 > o->contour_capacity) {
        o->contour_capacity = 2 * o->contour_capacity + 8;
        o->starts = realloc(o->starts, sizeof *o->starts * o->contour_capacity);
    }
    o->starts[++o->contours] = o->count;
}

static int move_to(const FT_Vector *to, void *user)
{
    outline *o = user;
    if (o->count > o->starts[o->contours])
        end_contour(o);
    o->pen = *to;
    add_point(o, to->x, to->y);
    return 0;
}

static int line_to(const FT_Vector *to, void *user)
{
    outline *o = user;
    o->pen = *to;
    add_point(o, to->x, to->y);
    return 0;
}

/* Segments enough that no chord strays further from the curve than the deviation: for a Bezier
   curve that is h * h * |B''| / 8 for a step h of its parameter. */
static int steps(double second_derivative, double tolerance)
{
    double n = ceil(sqrt(second_derivative / (8 * tolerance)));
    return n < 1 ? 1 : n > 64 ? 64 : (int)n;
}

static int conic_to(const FT_Vector *control, const FT_Vector *to, void *user)
{
    outline *o = user;
    double x0 = o->pen.x, y0 = o->pen.y;
    int n = steps(2 * hypot(x0 - 2.0 * control->x + to->x, y0 - 2.0 * control->y + to->y), o->tolerance), i;
    for (i = 1; i <= n; i++) {
        double t = (double)i / n, u = 1 - t;
        add_point(o, u * u * x0 + 2 * t * u * control->x + t * t * to->x,
                  u * u * y0 + 2 * t * u * control->y + t * t * to->y);
    }
    o->pen = *to;
    return 0;
}

static int cubic_to(const FT_Vector *c1, const FT_Vector *c2, const FT_Vector *to, void *user)
{
    outline *o = user;
    double x0 = o->pen.x, y0 = o->pen.y;
    double a = hypot(x0 - 2.0 * c1->x + c2->x, y0 - 2.0 * c1->y + c2->y);
    double b = hypot(c1->x - 2.0 * c2->x + to->x, c1->y - 2.0 * c2->y + to->y);
    int n = steps(6 * (a > b ? a : b), o->tolerance), i;
    for (i = 1; i <= n; i++) {
        double t = (double)i / n, u = 1 - t;
        add_point(o, u * u * u * x0 + 3 * u * u * t * c1->x + 3 * u * t * t * c2->x + t * t * t * to->x,
                  u * u * u * y0 + 3 * u * u * t * c1->y + 3 * u * t * t * c2->y + t * t * t * to->y);
    }
    o->pen = *to;
    return 0;
}

static void GLAPIENTRY combine(GLdouble coords[3], void *data[4], GLfloat weight[4], void **out, void *user)
{
    outline *o = user;
    GLdouble *vertex = malloc(3 * sizeof *vertex);
    (void)data;
    (void)weight;
    memcpy(vertex, coords, 3 * sizeof *vertex);
    o->combined = realloc(o->combined, sizeof *o->combined * (o->combined_count + 1));
    o->combined[o->combined_count++] = vertex;
    *out = vertex;
}

/* One face of the glyph at depth z, facing +z or -z, filled by the non-zero winding rule. */
static void fill_face(GLUtesselator *tess, outline *o, double z, double facing)
{
    int c, i;
    for (i = 0; i < o->count; i++)
        o->points[3 * i + 2] = z;
    gluTessNormal(tess, 0, 0, facing);
    glNormal3d(0, 0, facing);
    gluTessBeginPolygon(tess, o);
    for (c = 0; c < o->contours; c++) {
        gluTessBeginContour(tess);
        for (i = o->starts[c]; i < o->starts[c + 1]; i++)
            gluTessVertex(tess, o->points + 3 * i, o->points + 3 * i);
        gluTessEndContour(tess);
    }
    gluTessEndPolygon(tess);
}

/* The walls between the faces, each facing away from the filled side of its edge: the right of the
   contour's direction for TrueType outlines, the left for PostScript ones. */
static void draw_sides(outline *o, double depth, int fill_left)
{
    int c, i;
    glBegin(GL_QUADS);
    for (c = 0; c < o->contours; c++)
        for (i = o->starts[c]; i < o->starts[c + 1]; i++) {
            int j = i + 1 < o->starts[c + 1] ? i + 1 : o->starts[c];
            const GLdouble *p = o->points + 3 * (fill_left ? j : i), *q = o->points + 3 * (fill_left ? i : j);
            double dx = q[0] - p[0], dy = q[1] - p[1], length = hypot(dx, dy);
            glNormal3d(-dy / length, dx / length, 0);
            glVertex3d(p[0], p[1], 0);
            glVertex3d(q[0], q[1], 0);
            glVertex3d(q[0], q[1], -depth);
            glVertex3d(p[0], p[1], -depth);
        }
    glEnd();
}

static void draw_loops(outline *o, double z)
{
    int c, i;
    for (c = 0; c < o->contours; c++) {
        glBegin(GL_LINE_LOOP);
        for (i = o->starts[c]; i < o->starts[c + 1]; i++)
            glVertex3d(o->points[3 * i], o->points[3 * i + 1], z);
        glEnd();
    }
}

static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

/* Each list draws its character with the em square as the unit and ends by moving on by the
   character's advance. The deviation is in em units too; zero means one unit of the font's design
   grid. */
EXPORT BOOL wglUseFontOutlines(void *hdc, uint32_t first, uint32_t count, uint32_t list_base, float deviation,
                               float extrusion, int format, GLYPHMETRICSFLOAT *metrics)
{
    static const FT_Outline_Funcs funcs = {move_to, line_to, conic_to, cubic_to, 0, 0};
    GLUtesselator *tess;
    outline o;
    FT_Face f;
    uint32_t n;
    BOOL done = TRUE;
    if (!glXGetCurrentContext() || !hdc || (format != WGL_FONT_LINES && format != WGL_FONT_POLYGONS))
        return FALSE;
    pthread_mutex_lock(&lock);
    f = open_face(gg_state(hdc)->font);
    gg_state_tidy(gg_state(hdc));
    tess = f ? gluNewTess() : NULL;
    if (!tess) {
        pthread_mutex_unlock(&lock);
        return FALSE;
    }
    gluTessProperty(tess, GLU_TESS_WINDING_RULE, GLU_TESS_WINDING_NONZERO);
    gluTessCallback(tess, GLU_TESS_BEGIN, (_GLUfuncptr)glBegin);
    gluTessCallback(tess, GLU_TESS_VERTEX, (_GLUfuncptr)glVertex3dv);
    gluTessCallback(tess, GLU_TESS_END, (_GLUfuncptr)glEnd);
    gluTessCallback(tess, GLU_TESS_COMBINE_DATA, (_GLUfuncptr)combine);
    memset(&o, 0, sizeof o);
    o.scale = 1.0 / f->units_per_EM;
    o.tolerance = deviation > 0 ? deviation * f->units_per_EM : 1.0;
    for (n = 0; n < count && done; n++) {
        FT_GlyphSlot slot = f->glyph;
        int i;
        if (FT_Load_Char(f, first + n, FT_LOAD_NO_SCALE | FT_LOAD_NO_BITMAP) != 0 ||
            slot->format != FT_GLYPH_FORMAT_OUTLINE) {
            done = FALSE;
            break;
        }
        o.count = o.contours = 0;
        o.starts = realloc(o.starts, sizeof *o.starts * (o.contour_capacity = o.contour_capacity ? o.contour_capacity : 8));
        o.starts[0] = 0;
        FT_Outline_Decompose(&slot->outline, &funcs, &o);
        if (o.count > o.starts[o.contours])
            end_contour(&o);
        glNewList(list_base + n, GL_COMPILE);
        if (format == WGL_FONT_POLYGONS) {
            fill_face(tess, &o, 0, 1);
            if (extrusion != 0) {
                fill_face(tess, &o, -extrusion, -1);
                draw_sides(&o, extrusion, FT_Outline_Get_Orientation(&slot->outline) == FT_ORIENTATION_POSTSCRIPT);
            }
        } else {
            draw_loops(&o, 0);
            if (extrusion != 0)
                draw_loops(&o, -extrusion);
        }
        glTranslated(slot->metrics.horiAdvance * o.scale, 0, 0);
        glEndList();
        for (i = 0; i < o.combined_count; i++)
            free(o.combined[i]);
        o.combined_count = 0;
        if (metrics) {
            metrics[n].black_box_x = (float)(slot->metrics.width * o.scale);
            metrics[n].black_box_y = (float)(slot->metrics.height * o.scale);
            metrics[n].origin_x = (float)(slot->metrics.horiBearingX * o.scale);
            metrics[n].origin_y = (float)(slot->metrics.horiBearingY * o.scale);
            metrics[n].cell_inc_x = (float)(slot->metrics.horiAdvance * o.scale);
            metrics[n].cell_inc_y = 0;
        }
    }
    gluDeleteTess(tess);
    free(o.points);
    free(o.starts);
    free(o.combined);
    pthread_mutex_unlock(&lock);
    return done;
}
