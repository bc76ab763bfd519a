/*
 * Stand-in for Windows' user32.dll, which Linux lacks: a table of the windows of this process.
 * A program registers its window with RegisterWindow (stand-in only: what creating a window does
 * on Windows); FindWindow, SetForegroundWindow and SendMessage then work on that table.
 * Built by the build as libuser32.so, which Mono loads for user32.dll.
 */
#include <errno.h>
#include <stdint.h>
#include <string.h>

typedef intptr_t (*WNDPROC)(intptr_t hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam);

#define MAX_WINDOWS 256
#define FIRST_HANDLE 0x10010
#define ERROR_INVALID_WINDOW_HANDLE 1400

static struct
{
    char className[256];
    char title[256];
    WNDPROC proc;
} windows[MAX_WINDOWS];
static int windowCount = 0;

/* index of a handle in the table, -1 when unknown */
static int find_handle(intptr_t hWnd)
{
    int index = (int)(hWnd - FIRST_HANDLE);
    return (index >= 0 && index < windowCount) ? index : -1;
}

intptr_t RegisterWindow(const char *className, const char *title, WNDPROC proc)
{
    if (windowCount == MAX_WINDOWS)
    {
        return 0;
    }
    strncpy(windows[windowCount].className, className ? className : "", 255);
    strncpy(windows[windowCount].title, title ? title : "", 255);
    windows[windowCount].proc = proc;
    return FIRST_HANDLE + windowCount++;
}

/* NULL matches any class or title; 0 when no window matches */
intptr_t FindWindow(const char *className, const char *title)
{
    for (int i = 0; i < windowCount; i++)
    {
        if ((className == NULL || strcmp(className, windows[i].className) == 0) &&
            (title == NULL || strcmp(title, windows[i].title) == 0))
        {
            return FIRST_HANDLE + i;
        }
    }
    return 0;
}

/* nonzero when the window is known; nothing is drawn, so there is nothing to bring forward */
int SetForegroundWindow(intptr_t hWnd)
{
    return find_handle(hWnd) >= 0;
}

/* calls the window's procedure and returns its result; 0 for an unknown handle */
intptr_t SendMessage(intptr_t hWnd, unsigned int msg, intptr_t wParam, intptr_t lParam)
{
    int index = find_handle(hWnd);
    intptr_t result = 0;
    if (index < 0)
    {
        errno = ERROR_INVALID_WINDOW_HANDLE;
        return 0;
    }
    if (windows[index].proc != NULL)
    {
        result = windows[index].proc(hWnd, msg, wParam, lParam);
    }
    errno = 0;
    return result;
}
