/*
 * Stand-in for Windows CE's coredll.dll, the device's system library, built as libcoredll.so
 * beside Weather.exe so that Mono finds it for [DllImport("coredll")] and [DllImport("coredll.dll")].
 * Only the functions that the program calls, each as its caller declares it; strings arrive as UTF-8.
 * The named mutex and the window functions do their work on this machine (an abstract unix socket,
 * Xlib on $DISPLAY); the device id is derived from /etc/machine-id; the GDI calls are the device's
 * renderer and only succeed, drawing nothing.
 */
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <sys/socket.h>
#include <sys/un.h>
#include <unistd.h>
#include <X11/Xlib.h>
#include <X11/Xatom.h>

#define ERROR_ALREADY_EXISTS 183

static __thread int lastError;

static unsigned int Fnv1a(unsigned int hash, const unsigned char *data, size_t length)
{
    for (size_t i = 0; i < length; i++)
        hash = (hash ^ data[i]) * 16777619u;
    return hash;
}

int GetLastError(void)
{
    return lastError;
}

/* The first process to create a name holds an abstract socket named after it for its lifetime.
   The last error is also left in errno, where Mono reads it for SetLastError=true. */
int CreateMutexW(void *attributes, int initialOwner, const char *name)
{
    struct sockaddr_un address;
    int fd = socket(AF_UNIX, SOCK_STREAM, 0);
    if (fd < 0)
        return 0;
    memset(&address, 0, sizeof(address));
    address.sun_family = AF_UNIX;
    int length = snprintf(address.sun_path + 1, sizeof(address.sun_path) - 1, "coredll-mutex-%08x",
                          Fnv1a(2166136261u, (const unsigned char *)name, strlen(name)));
    if (bind(fd, (struct sockaddr *)&address, sizeof(sa_family_t) + 1 + length) == 0) {
        errno = lastError = 0;
        return fd;
    }
    close(fd);
    errno = lastError = ERROR_ALREADY_EXISTS;
    return -1;
}

static int IgnoreXError(Display *display, XErrorEvent *error)
{
    return 0;
}

static Window FindNamedWindow(Display *display, Window window, const char *windowName)
{
    Window root, parent, *children = NULL, found = 0;
    unsigned int count;
    char *name = NULL;
    if (XFetchName(display, window, &name) && name) {
        if (strcmp(name, windowName) == 0)
            found = window;
        XFree(name);
    }
    if (!found && XQueryTree(display, window, &root, &parent, &children, &count)) {
        for (unsigned int i = 0; i < count && !found; i++)
            found = FindNamedWindow(display, children[i], windowName);
    }
    if (children)
        XFree(children);
    return found;
}

void *FindWindow(const char *className, const char *windowName)
{
    Display *display = XOpenDisplay(NULL);
    if (!display)
        return NULL;
    XSetErrorHandler(IgnoreXError);
    Window found = windowName ? FindNamedWindow(display, DefaultRootWindow(display), windowName) : 0;
    XCloseDisplay(display);
    return (void *)found;
}

int SetForegroundWindow(void *hWnd)
{
    Window window = (Window)hWnd;
    Display *display = XOpenDisplay(NULL);
    if (!display)
        return 0;
    XSetErrorHandler(IgnoreXError);
    /* ask a window manager, where one runs, then raise and focus the window directly */
    XEvent event;
    memset(&event, 0, sizeof(event));
    event.xclient.type = ClientMessage;
    event.xclient.window = window;
    event.xclient.message_type = XInternAtom(display, "_NET_ACTIVE_WINDOW", False);
    event.xclient.format = 32;
    event.xclient.data.l[0] = 2;
    XSendEvent(display, DefaultRootWindow(display), False,
               SubstructureRedirectMask | SubstructureNotifyMask, &event);
    XRaiseWindow(display, window);
    XSetInputFocus(display, window, RevertToParent, CurrentTime);
    XSync(display, False);
    XCloseDisplay(display);
    return 1;
}

/* 20 bytes from the application data and this machine's id, the same for the same input. */
int GetDeviceUniqueID(const unsigned char *appData, int cbAppData, int version,
                      unsigned char *output, unsigned int *count)
{
    unsigned char machineId[64] = { 0 };
    size_t machineLength = 0;
    FILE *file = fopen("/etc/machine-id", "r");
    if (file) {
        machineLength = fread(machineId, 1, sizeof(machineId), file);
        fclose(file);
    }
    for (unsigned int i = 0; i < 20; i += 4) {
        unsigned int hash = Fnv1a(2166136261u ^ i, machineId, machineLength);
        hash = Fnv1a(hash, appData, cbAppData);
        hash = Fnv1a(hash, (const unsigned char *)&version, sizeof(version));
        memcpy(output + i, &hash, 4);
    }
    *count = 20;
    return 0;
}

/* The device's GDI: success, nothing drawn. */
int AlphaBlend(void *hdcDest, int xDest, int yDest, int cxDest, int cyDest, void *hdcSrc,
               int xSrc, int ySrc, int cxSrc, int cySrc, unsigned int blendFunction)
{
    return 1;
}

void *CreatePen(int penStyle, int width, unsigned int color)
{
    return (void *)1;
}

void *CreateSolidBrush(unsigned int color)
{
    return (void *)1;
}

int DeleteObject(void *gdiObject)
{
    return 1;
}

void *SelectObject(void *hdc, void *gdiObject)
{
    return (void *)1;
}

int RoundRect(void *hdc, int left, int top, int right, int bottom, int width, int height)
{
    return 1;
}
