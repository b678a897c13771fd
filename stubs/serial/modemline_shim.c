/*
 * Stand-in for the modem lines (DTR, RTS, CTS, DSR, CD, RI) of a serial adapter.
 *
 * A pseudo-terminal has no modem lines: TIOCMGET/TIOCMSET/TIOCMBIS/TIOCMBIC fail on it with
 * ENOTTY, and Mono's SerialPort.Open reads and sets DTR/RTS, so it cannot open a pty. Preloaded
 * (LD_PRELOAD), this wraps ioctl(): every call goes to the real ioctl first; only when a modem-line
 * request fails with ENOTTY on a pty does it answer from a line state kept per descriptor, as a
 * serial adapter with a device attached would (the device holds CTS, DSR and CD on). Every other
 * call, process and descriptor is untouched.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <sys/stat.h>
#include <sys/sysmacros.h>
#include <termios.h>

#define MAX_FD 4096
#define DEVICE_LINES (TIOCM_CTS | TIOCM_DSR | TIOCM_CD)

/* Lines the program drives (DTR, RTS) per descriptor; the SEEN bit marks a descriptor already met, so a fresh descriptor
 * starts with DTR and RTS raised as a real port does after open. */
static int host_lines[MAX_FD];
#define SEEN (1 << 30)

static int (*real_ioctl)(int, unsigned long, ...);

static int is_pty(int fd)
{
    struct stat st;
    if (fstat(fd, &st) != 0 || !S_ISCHR(st.st_mode))
        return 0;
    /* Unix98 pty slaves (/dev/pts/N) use majors 136..143; the master /dev/ptmx is 5:2. */
    return (major(st.st_rdev) >= 136 && major(st.st_rdev) <= 143) ||
           (major(st.st_rdev) == 5 && minor(st.st_rdev) == 2);
}

int ioctl(int fd, unsigned long request, ...)
{
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    int rc = real_ioctl(fd, request, arg);
    if (rc == 0 || errno != ENOTTY || fd < 0 || fd >= MAX_FD)
        return rc;
    if (request != TIOCMGET && request != TIOCMSET && request != TIOCMBIS && request != TIOCMBIC)
        return rc;
    if (!is_pty(fd))
        return rc;

    if (!(host_lines[fd] & SEEN))
        host_lines[fd] = SEEN | TIOCM_DTR | TIOCM_RTS;
    int *bits = (int *)arg;
    if (!bits) {
        errno = EFAULT;
        return -1;
    }
    int driven = TIOCM_DTR | TIOCM_RTS;
    switch (request) {
    case TIOCMGET:
        *bits = (host_lines[fd] & driven) | DEVICE_LINES;
        break;
    case TIOCMSET:
        host_lines[fd] = SEEN | (*bits & driven);
        break;
    case TIOCMBIS:
        host_lines[fd] |= *bits & driven;
        break;
    case TIOCMBIC:
        host_lines[fd] &= ~(*bits & driven);
        break;
    }
    errno = 0;
    return 0;
}
