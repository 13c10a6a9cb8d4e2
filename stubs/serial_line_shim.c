/*
 * Stand-in for the modem-control lines of a real serial port, for use on a pseudo-terminal.
 * Mono's SerialPort.Open sets DTR and RTS with ioctls that a pseudo-terminal refuses
 * ("Inappropriate ioctl for device"). Loaded with LD_PRELOAD, this lets exactly those
 * modem-line ioctls (TIOCMBIS, TIOCMBIC, TIOCMSET, TIOCMGET) succeed where the device refuses
 * them, and passes every other call through unchanged. A real port does not need it.
 *
 * gcc -shared -fPIC -o stubs/serial_line_shim.so stubs/serial_line_shim.c -ldl
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real_ioctl)(int, unsigned long, ...);
    va_list args;
    void *arg;
    int result;

    va_start(args, request);
    arg = va_arg(args, void *);
    va_end(args);
    if (!real_ioctl)
        real_ioctl = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");

    result = real_ioctl(fd, request, arg);
    if (result == -1 && errno == ENOTTY &&
        (request == TIOCMBIS || request == TIOCMBIC || request == TIOCMSET || request == TIOCMGET))
    {
        if (request == TIOCMGET && arg)
            *(int *)arg = 0;
        return 0;
    }
    return result;
}
