/*
 * Stand-in for a serial port's modem lines on a pseudo-terminal.
 *
 * Mono's SerialPort reads and sets the modem-control lines (DTR, RTS ...) with ioctl, and a
 * pseudo-terminal has no such lines: the kernel answers ENOTTY and the port fails to open.
 * Preloaded (LD_PRELOAD) into the program that opens the port, this library answers those
 * ioctls on a terminal as a port with no lines raised would; every other call goes to the C
 * library unchanged.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>
#include <unistd.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *argument;

    va_start(args, request);
    argument = va_arg(args, void *);
    va_end(args);

    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    int result = real_ioctl(fd, request, argument);
    if (result == -1 && (errno == ENOTTY || errno == EINVAL) && isatty(fd))
    {
        switch (request)
        {
        case TIOCMGET:
            *(int *)argument = 0;
            return 0;
        case TIOCMSET:
        case TIOCMBIS:
        case TIOCMBIC:
            return 0;
        }
        errno = ENOTTY;
    }
    return result;
}
