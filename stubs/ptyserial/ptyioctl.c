/* Stand-in for the modem-control lines (DTR/RTS/CTS...) of a real serial port, for the tests only.
 * The serial tests put the program and the device stand-in on the two ends of a socat
 * pseudo-terminal pair. Mono's SerialPort.Open sets DTR/RTS with TIOCM* ioctls, which a
 * pseudo-terminal refuses; preloaded into the test host (LD_PRELOAD), this makes those calls
 * succeed on a pseudo-terminal and leaves every other ioctl to the C library. */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <errno.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
    static int (*real)(int, unsigned long, ...) = 0;
    va_list ap;
    void *arg;
    int r;
    if (!real)
        real = (int (*)(int, unsigned long, ...))dlsym(RTLD_NEXT, "ioctl");
    va_start(ap, request);
    arg = va_arg(ap, void *);
    va_end(ap);
    r = real(fd, request, arg);
    if (r < 0 && (errno == ENOTTY || errno == EINVAL) &&
        (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC)) {
        if (request == TIOCMGET)
            *(int *)arg = TIOCM_CTS | TIOCM_DSR | TIOCM_CD;
        return 0;
    }
    return r;
}
