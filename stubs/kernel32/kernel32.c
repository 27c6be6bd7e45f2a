/*
 * Stand-in for the three kernel32 functions that FileClouder's SymlinkHelper imports, for systems
 * without Windows: CreateSymbolicLink, CreateFileW and GetFinalPathNameByHandleW, with their
 * Windows signatures (paths in UTF-16), done with symlink(2), open(2) and /proc/self/fd.
 * FileClouder.Tests builds it as libkernel32.dll.so beside the program's assemblies.
 */
#define _GNU_SOURCE
#include <errno.h>
#include <fcntl.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <unistd.h>

typedef uint16_t WCHAR;

/* UTF-16 to a new UTF-8 string; the caller frees it. */
static char *to_utf8(const WCHAR *text)
{
    size_t length = 0;
    while (text[length])
        length++;

    char *result = malloc(length * 3 + 1), *out = result;
    if (!result)
        return NULL;

    for (size_t i = 0; i < length; i++)
    {
        uint32_t c = text[i];
        if (c >= 0xD800 && c < 0xDC00 && i + 1 < length)
            c = 0x10000 + ((c - 0xD800) << 10) + (text[++i] - 0xDC00);

        if (c < 0x80)
            *out++ = (char)c;
        else if (c < 0x800)
        {
            *out++ = (char)(0xC0 | c >> 6);
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else if (c < 0x10000)
        {
            *out++ = (char)(0xE0 | c >> 12);
            *out++ = (char)(0x80 | (c >> 6 & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
        else
        {
            *out++ = (char)(0xF0 | c >> 18);
            *out++ = (char)(0x80 | (c >> 12 & 0x3F));
            *out++ = (char)(0x80 | (c >> 6 & 0x3F));
            *out++ = (char)(0x80 | (c & 0x3F));
        }
    }

    *out = 0;
    return result;
}

/* Nonzero on success, else 0 with errno set; flags (file or directory) don't matter here. */
int CreateSymbolicLink(const WCHAR *link, const WCHAR *target, int flags)
{
    (void)flags;
    char *link_path = to_utf8(link), *target_path = to_utf8(target);
    int ok = link_path && target_path && symlink(target_path, link_path) == 0;
    free(link_path);
    free(target_path);
    return ok;
}

/* Opens the path itself, following links, and returns the descriptor, or -1. */
intptr_t CreateFileW(const WCHAR *name, int access, int share, void *security, int disposition, int flags, void *template_file)
{
    (void)access, (void)share, (void)security, (void)disposition, (void)flags, (void)template_file;
    char *path = to_utf8(name);
    int fd = path ? open(path, O_PATH | O_CLOEXEC) : -1;
    free(path);
    return fd;
}

/* Writes the real path behind the descriptor as UTF-16 into buffer; returns its length, or 0. */
int GetFinalPathNameByHandleW(intptr_t handle, WCHAR *buffer, int size, int flags)
{
    (void)flags;
    char fd_path[64], real[4096];
    snprintf(fd_path, sizeof fd_path, "/proc/self/fd/%d", (int)handle);
    ssize_t length = readlink(fd_path, real, sizeof real - 1);
    if (length < 0)
        return 0;

    int written = 0;
    for (ssize_t i = 0; i < length;)
    {
        unsigned char c = (unsigned char)real[i];
        int extra = c >= 0xF0 ? 3 : c >= 0xE0 ? 2 : c >= 0xC0 ? 1 : 0;
        uint32_t code = extra ? c & (0x3F >> extra) : c;
        for (int k = 1; k <= extra && i + k < length; k++)
            code = code << 6 | (real[i + k] & 0x3F);
        i += extra + 1;

        int units = code >= 0x10000 ? 2 : 1;
        if (written + units >= size)
        {
            errno = ENAMETOOLONG;
            return 0;
        }
        if (units == 2)
        {
            code -= 0x10000;
            buffer[written++] = (WCHAR)(0xD800 + (code >> 10));
            buffer[written++] = (WCHAR)(0xDC00 + (code & 0x3FF));
        }
        else
            buffer[written++] = (WCHAR)code;
    }

    buffer[written] = 0;
    return written;
}
