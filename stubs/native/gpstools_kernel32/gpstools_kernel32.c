/* Stand-in for the kernel32 serial-port calls of GpsToolsNET (010), which Mono lacks: a port named
   COMn (or \\.\COMn) is opened as the POSIX serial device that the environment variable
   GPSTOOLS_COMn names, else /dev/ttyS(n-1). A handle is its file descriptor plus one, so that it is
   never 0, which the library takes for no port; failures leave the Win32
   error code in errno, where Mono's SetLastError reads it. Built as libgpstools_kernel32.so, which
   GpsToolsNET.dll.config maps "kernel32" to. */
#include <errno.h>
#include <fcntl.h>
#include <poll.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/file.h>
#include <sys/ioctl.h>
#include <termios.h>
#include <unistd.h>

typedef struct { uint32_t ReadIntervalTimeout, ReadTotalTimeoutMultiplier, ReadTotalTimeoutConstant,
	WriteTotalTimeoutMultiplier, WriteTotalTimeoutConstant; } COMMTIMEOUTS;
typedef struct { uint32_t DCBlength, BaudRate, Flags; uint16_t wReserved, XonLim, XoffLim;
	uint8_t ByteSize, Parity, StopBits; char XonChar, XoffChar, ErrorChar, EofChar, EvtChar;
	uint16_t wReserved1; } DCB;

#define MAX_FD 1024
#define FD(h) ((h) - 1)
static COMMTIMEOUTS timeouts[MAX_FD];
static const struct { uint32_t rate; speed_t speed; } rates[] = {
	{ 110, B110 }, { 300, B300 }, { 600, B600 }, { 1200, B1200 }, { 2400, B2400 }, { 4800, B4800 },
	{ 9600, B9600 }, { 19200, B19200 }, { 38400, B38400 }, { 57600, B57600 }, { 115200, B115200 },
	{ 230400, B230400 } };

static int fail(int win32_error) { errno = win32_error; return 0; }

int CreateFile(const char *name, uint32_t access, uint32_t share, void *sa, uint32_t disposition,
	uint32_t flags, int template_file)
{
	const char *com = strstr(name, "COM");
	char var[32], dev[64];
	const char *path;
	int n, fd;
	if (!com || (n = atoi(com + 3)) < 1) { errno = 2; return -1; }
	snprintf(var, sizeof var, "GPSTOOLS_COM%d", n);
	snprintf(dev, sizeof dev, "/dev/ttyS%d", n - 1);
	path = getenv(var) ? getenv(var) : dev;
	fd = open(path, O_RDWR | O_NOCTTY);
	if (fd < 0) { errno = errno == ENOENT || errno == ENXIO ? 2 : errno == EACCES || errno == EBUSY ? 5 : 31; return -1; }
	if (fd >= MAX_FD || flock(fd, LOCK_EX | LOCK_NB) != 0) { close(fd); errno = 5; return -1; }
	memset(&timeouts[fd], 0, sizeof timeouts[fd]);
	return fd + 1;
}

int CloseHandle(int h) { return h > 0 && close(FD(h)) == 0 ? 1 : fail(6); }

int SetupComm(int h, uint32_t in, uint32_t out) { return 1; }

int SetCommMask(int h, uint32_t mask) { return 1; }

int GetCommTimeouts(int h, COMMTIMEOUTS *t) { *t = timeouts[FD(h)]; return 1; }

int SetCommTimeouts(int h, COMMTIMEOUTS *t) { timeouts[FD(h)] = *t; return 1; }

int PurgeComm(int h, int flags)
{
	if (flags & 8) tcflush(FD(h), TCIFLUSH);
	if (flags & 4) tcflush(FD(h), TCOFLUSH);
	return 1;
}

/* 5 SETDTR, 6 CLRDTR; a pseudo-terminal has no modem lines, which is no failure. */
int EscapeCommFunction(int h, int function)
{
	int bits = TIOCM_DTR;
	if (function == 5) ioctl(FD(h), TIOCMBIS, &bits);
	else if (function == 6) ioctl(FD(h), TIOCMBIC, &bits);
	return 1;
}

int GetCommState(int h, DCB *dcb)
{
	struct termios t;
	size_t i;
	if (tcgetattr(FD(h), &t) != 0) return fail(1);
	for (i = 0; i < sizeof rates / sizeof rates[0]; i++)
		if (rates[i].speed == cfgetospeed(&t)) dcb->BaudRate = rates[i].rate;
	dcb->ByteSize = (t.c_cflag & CSIZE) == CS7 ? 7 : 8;
	dcb->Parity = !(t.c_cflag & PARENB) ? 0 : (t.c_cflag & PARODD) ? 1 : 2;
	dcb->StopBits = (t.c_cflag & CSTOPB) ? 2 : 0;
	return 1;
}

/* Raw mode at the DCB's rate, byte size, parity (0 none, 1 odd, 2 even), stop bits (0 one, 2 two)
   and RTS/CTS flow control (fOutxCtsFlow). */
int SetCommState(int h, DCB *dcb)
{
	struct termios t;
	size_t i;
	speed_t speed = 0;
	for (i = 0; i < sizeof rates / sizeof rates[0]; i++)
		if (rates[i].rate == dcb->BaudRate) speed = rates[i].speed;
	if (!speed || tcgetattr(FD(h), &t) != 0) return fail(87);
	cfmakeraw(&t);
	cfsetispeed(&t, speed);
	cfsetospeed(&t, speed);
	t.c_cflag = (t.c_cflag & ~(CSIZE | PARENB | PARODD | CSTOPB | CRTSCTS)) | CLOCAL | CREAD
		| (dcb->ByteSize == 7 ? CS7 : CS8) | (dcb->Parity ? PARENB : 0) | (dcb->Parity == 1 ? PARODD : 0)
		| (dcb->StopBits == 2 ? CSTOPB : 0) | ((dcb->Flags & 4) ? CRTSCTS : 0);
	return tcsetattr(FD(h), TCSANOW, &t) == 0 ? 1 : fail(87);
}

/* Waits as the timeouts say (with MAXDWORD interval and multiplier: at most the constant for the
   first byte), then returns what has come in. Nothing is ever left pending. */
int ReadFile(int h, void *buf, uint32_t len, uint32_t *done, void *overlapped)
{
	struct pollfd p = { FD(h), POLLIN, 0 };
	COMMTIMEOUTS *t = &timeouts[FD(h)];
	int wait = t->ReadIntervalTimeout == 0xFFFFFFFF && t->ReadTotalTimeoutMultiplier == 0 && t->ReadTotalTimeoutConstant == 0
		? 0 : t->ReadTotalTimeoutConstant ? (int)t->ReadTotalTimeoutConstant : -1;
	ssize_t n;
	int r;
	*done = 0;
	/* Mono's own signals interrupt the wait; that is no failure. */
	while ((r = poll(&p, 1, wait)) < 0 && errno == EINTR);
	if (r < 0) return fail(995);
	if (!(p.revents & (POLLIN | POLLHUP | POLLERR))) return 1;
	while ((n = read(FD(h), buf, len)) < 0 && errno == EINTR);
	if (n <= 0) return fail(995);
	*done = (uint32_t)n;
	return 1;
}

int WriteFile(int h, const void *buf, uint32_t len, uint32_t *done, void *overlapped)
{
	ssize_t n = write(FD(h), buf, len);
	*done = n > 0 ? (uint32_t)n : 0;
	return n >= 0 ? 1 : fail(1117);
}

int GetOverlappedResult(int h, void *overlapped, uint32_t *done, uint32_t wait) { return 1; }
