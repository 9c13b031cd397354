/*
 * Stand-in for a real serial port's modem lines (DTR, RTS, CTS, ...), not part of the program.
 *
 * A pseudo-terminal has no modem lines, so the modem-line ioctls fail on it and Mono's
 * SerialPort.Open refuses a pty. Preloaded with LD_PRELOAD, this answers TIOCMGET, TIOCMSET,
 * TIOCMBIS and TIOCMBIC on a pty from one remembered set of lines, and passes every other call
 * to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <stdio.h>
#include <string.h>
#include <sys/ioctl.h>
#include <unistd.h>

static int modem_lines = TIOCM_DSR | TIOCM_CTS | TIOCM_CD;

static int is_pty(int fd)
{
    char link[64], target[256];
    snprintf(link, sizeof link, "/proc/self/fd/%d", fd);
    ssize_t n = readlink(link, target, sizeof target - 1);
    if (n < 0)
        return 0;
    target[n] = '\0';
    return strncmp(target, "/dev/pts/", 9) == 0 || strcmp(target, "/dev/ptmx") == 0;
}

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list ap;
    va_start(ap, request);
    void *arg = va_arg(ap, void *);
    va_end(ap);

    if ((request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) && is_pty(fd)) {
        int *lines = arg;
        if (request == TIOCMGET)
            *lines = modem_lines;
        else if (request == TIOCMSET)
            modem_lines = *lines;
        else if (request == TIOCMBIS)
            modem_lines |= *lines;
        else
            modem_lines &= ~*lines;
        return 0;
    }

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    return real_ioctl(fd, request, arg);
}
