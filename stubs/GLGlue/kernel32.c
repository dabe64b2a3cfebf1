/*
 * libGLGlue: stand-in for the kernel32.dll calls that the parts make: LoadLibrary, which the 3D view
 * calls to load the Windows graphics libraries, each loaded under the name it has here; and the
 * volume information, file handles and DeviceIoControl with which the file helpers ask whether a
 * drive or folder is compressed, answered from the mount table, statvfs and the file's inode flags.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <fcntl.h>
#include <linux/fs.h>
#include <mntent.h>
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <sys/ioctl.h>
#include <sys/statvfs.h>
#include <unistd.h>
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

#define FILE_CASE_SENSITIVE_SEARCH 0x00000001
#define FILE_CASE_PRESERVED_NAMES 0x00000002
#define FILE_FILE_COMPRESSION 0x00000010
#define FILE_VOLUME_IS_COMPRESSED 0x00008000
#define FILE_READ_ONLY_VOLUME 0x00080000

static void copy_text(char *buffer, uint32_t size, const char *text)
{
    if (buffer && size)
        snprintf(buffer, size, "%s", text);
}

/* The volume that holds the path: its device as the name, the serial from its file system id, and
   its file system type. A file system mounted to compress what is written to it (btrfs'
   compress options) counts as a compressed volume. Returns nonzero on success. */
EXPORT int GetVolumeInformation(const char *root, char *name, uint32_t name_size, uint32_t *serial,
                                uint32_t *max_component, uint32_t *flags, char *fs_name, uint32_t fs_name_size)
{
    struct statvfs volume;
    struct mntent *entry;
    size_t best = 0;
    uint32_t found = 0;
    FILE *mounts;
    if (!root || statvfs(root, &volume) != 0)
        return 0;
    copy_text(name, name_size, "");
    copy_text(fs_name, fs_name_size, "");
    mounts = setmntent("/proc/self/mounts", "r");
    while (mounts && (entry = getmntent(mounts))) {
        size_t length = strlen(entry->mnt_dir);
        if (length >= best && strncmp(root, entry->mnt_dir, length) == 0 &&
            (length == 1 || root[length] == '/' || root[length] == 0)) {
            best = length;
            copy_text(name, name_size, entry->mnt_fsname);
            copy_text(fs_name, fs_name_size, entry->mnt_type);
            found = hasmntopt(entry, "compress") || hasmntopt(entry, "compress-force")
                        ? FILE_FILE_COMPRESSION | FILE_VOLUME_IS_COMPRESSED : 0;
        }
    }
    if (mounts)
        endmntent(mounts);
    if (serial)
        *serial = (uint32_t)volume.f_fsid;
    if (max_component)
        *max_component = (uint32_t)volume.f_namemax;
    if (flags)
        *flags = FILE_CASE_SENSITIVE_SEARCH | FILE_CASE_PRESERVED_NAMES | found |
                 (volume.f_flag & ST_RDONLY ? FILE_READ_ONLY_VOLUME : 0);
    return 1;
}

#define GENERIC_READ 0x80000000u
#define GENERIC_WRITE 0x40000000u
#define OPEN_EXISTING 3
#define INVALID_HANDLE_VALUE ((void *)(intptr_t)-1)

/* A handle is a file descriptor. Only existing files and folders are opened, as the callers ask. */
EXPORT void *CreateFile(const char *path, uint32_t access, uint32_t share, void *security, uint32_t disposition,
                        uint32_t attributes, void *template_file)
{
    int mode = access & GENERIC_WRITE ? access & GENERIC_READ ? O_RDWR : O_WRONLY : O_RDONLY, fd;
    (void)share;
    (void)security;
    (void)attributes;
    (void)template_file;
    if (!path || disposition != OPEN_EXISTING) {
        errno = EINVAL;
        return INVALID_HANDLE_VALUE;
    }
    fd = open(path, mode | O_CLOEXEC);
    return fd < 0 ? INVALID_HANDLE_VALUE : (void *)(intptr_t)fd;
}

#define FSCTL_GET_COMPRESSION 0x0009003C
#define COMPRESSION_FORMAT_NONE 0
#define COMPRESSION_FORMAT_DEFAULT 1

/* FSCTL_GET_COMPRESSION: the file's compress flag. It fails where the file system keeps no such
   flag, as on Windows for a volume without compression. */
EXPORT BOOL DeviceIoControl(void *handle, uint32_t code, void *in, uint32_t in_size, void *out, uint32_t out_size,
                            uint32_t *returned, void *overlapped)
{
    int inode_flags = 0;
    uint16_t state;
    (void)in;
    (void)in_size;
    (void)overlapped;
    if (returned)
        *returned = 0;
    if (code != FSCTL_GET_COMPRESSION || !out || out_size < sizeof state) {
        errno = EINVAL;
        return FALSE;
    }
    if (ioctl((int)(intptr_t)handle, FS_IOC_GETFLAGS, &inode_flags) != 0)
        return FALSE;
    state = inode_flags & FS_COMPR_FL ? COMPRESSION_FORMAT_DEFAULT : COMPRESSION_FORMAT_NONE;
    memcpy(out, &state, sizeof state);
    if (returned)
        *returned = sizeof state;
    return TRUE;
}

EXPORT BOOL CloseHandle(void *handle)
{
    return close((int)(intptr_t)handle) == 0;
}
