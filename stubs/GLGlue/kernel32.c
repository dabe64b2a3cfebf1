/*
 * libGLGlue: stand-in for LoadLibrary of kernel32.dll, which the 3D view calls to load the Windows
 * graphics libraries: each is loaded under the name it has here.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <strings.h>
#include "glglue.h"

EXPORT void *LoadLibrary(const char *name)
{
    Dl_info self;
    if (!name)
        return NULL;
    if (strcasecmp(name, "opengl32.dll") == 0)
        return dlopen("libGL.so.1", RTLD_LAZY);
    if (strcasecmp(name, "glu32.dll") == 0)
        return dlopen("libGLU.so.1", RTLD_LAZY);
    /* gdi32, user32 and kernel32 are this library. */
    if (strcasecmp(name, "gdi32.dll") == 0 || strcasecmp(name, "user32.dll") == 0 ||
        strcasecmp(name, "kernel32.dll") == 0)
        return dladdr((void *)LoadLibrary, &self) ? dlopen(self.dli_fname, RTLD_LAZY) : NULL;
    return dlopen(name, RTLD_LAZY);
}
