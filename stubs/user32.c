/*
 * Stand-in for user32.dll, built with gcc beside WebAdminReader.exe when the build is not on
 * Windows (as libuser32.so, and libUser32.Dll.so linked to it), for the calls NativeWin32 and the
 * SendKeys stand-in make. The desktop's open windows are the lines of the text file
 * $WTA_STUBS_DIR/windows.txt (default /tmp/wta-stubs/windows.txt): one title a line, top to
 * bottom, all visible. The desktop is handle 1 and the window on line n is handle n + 1.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

#define DESKTOP_HANDLE 1
#define GW_HWNDNEXT 2
#define GW_CHILD 5

static int m_ForegroundHandle = 0;

/* Copies the title of a window into title (when not NULL); returns 0 when no such window is open. */
static int ReadWindowTitle(int handle, char *title, int maxCount)
{
    char path[4096], line[1024];
    const char *folder = getenv("WTA_STUBS_DIR");
    snprintf(path, sizeof path, "%s/windows.txt", folder != NULL ? folder : "/tmp/wta-stubs");
    FILE *windowsFile = fopen(path, "r");
    int found = 0;
    if (windowsFile == NULL)
    {
        return 0;
    }
    for (int lineHandle = DESKTOP_HANDLE + 1; !found && fgets(line, sizeof line, windowsFile) != NULL; lineHandle++)
    {
        if (lineHandle == handle)
        {
            found = 1;
            line[strcspn(line, "\r\n")] = '\0';
            if (title != NULL && maxCount > 0)
            {
                snprintf(title, maxCount, "%s", line);
            }
        }
    }
    fclose(windowsFile);
    return found;
}

int GetDesktopWindow(void)
{
    return DESKTOP_HANDLE;
}

int GetWindow(int handle, int command)
{
    int next = 0;
    if (command == GW_CHILD && handle == DESKTOP_HANDLE)
    {
        next = DESKTOP_HANDLE + 1;
    }
    else if (command == GW_HWNDNEXT && handle > DESKTOP_HANDLE)
    {
        next = handle + 1;
    }
    return ReadWindowTitle(next, NULL, 0) ? next : 0;
}

int IsWindowVisible(int handle)
{
    return ReadWindowTitle(handle, NULL, 0);
}

void GetWindowText(int handle, char *text, int maxCount)
{
    if (!ReadWindowTitle(handle, text, maxCount) && maxCount > 0)
    {
        text[0] = '\0';
    }
}

int SetForegroundWindow(int handle)
{
    if (!ReadWindowTitle(handle, NULL, 0))
    {
        return 0;
    }
    m_ForegroundHandle = handle;
    return 1;
}

int GetForegroundWindow(void)
{
    return m_ForegroundHandle;
}
