/*
 * Stand-in for the modem lines of a serial port: stubs/serial.
 * Linux pseudo-terminals refuse the modem-line requests (RTS, DTR) that Mono makes when it opens
 * a port. Preloaded with LD_PRELOAD, this shim answers those requests with success, so a socat
 * terminal pair can stand in for a serial line; every other request goes to the real ioctl.
 */
#define _GNU_SOURCE
#include <dlfcn.h>
#include <stdarg.h>
#include <sys/ioctl.h>

int ioctl(int fd, unsigned long request, ...)
{
	static int (*real_ioctl)(int, unsigned long, void *);
	va_list args;
	void *argument;

	va_start(args, request);
	argument = va_arg(args, void *);
	va_end(args);

	if (request == TIOCMGET || request == TIOCMSET || request == TIOCMBIS || request == TIOCMBIC) {
		if (request == TIOCMGET && argument)
			*(int *)argument = 0;
		return 0;
	}
	if (!real_ioctl)
		real_ioctl = (int (*)(int, unsigned long, void *))dlsym(RTLD_NEXT, "ioctl");
	return real_ioctl(fd, request, argument);
}
