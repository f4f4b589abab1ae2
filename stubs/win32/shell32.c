/* Stand-in for the shell32.dll functions that the programs call on their paths here (Mono on
   Linux): folder paths, and opening a folder, an address or a document with the desktop's program
   for it, for which xdg-open stands in for the shell. A UNC path \\host\share becomes
   smb://host/share. */
#include <pthread.h>
#include <spawn.h>
#include <stdint.h>
#include <stdlib.h>
#include <string.h>
#include <sys/wait.h>

#define S_OK 0
#define E_FAIL ((int)0x80004005)
#define CSIDL_DESKTOPDIRECTORY 0x10
#define CSIDL_COMMON_DESKTOPDIRECTORY 0x19
#define CSIDL_WINDOWS 0x24
#define CSIDL_SYSTEM 0x25

extern char **environ;

/* The folder of that kind: the desktop in the home folder, the system's libraries for the system
   folder, the root for the Windows folder, the home folder for the rest. */
int SHGetFolderPath(void *hwnd, int folder, void *token, int flags, char *path)
{
    const char *home = getenv("HOME");
    switch (folder & 0xff) {
    case CSIDL_DESKTOPDIRECTORY:
    case CSIDL_COMMON_DESKTOPDIRECTORY:
        strcpy(path, home ? home : "");
        strcat(path, "/Desktop");
        return S_OK;
    case CSIDL_SYSTEM:
        strcpy(path, "/usr/lib");
        return S_OK;
    case CSIDL_WINDOWS:
        strcpy(path, "/");
        return S_OK;
    }
    if (!home)
        return E_FAIL;
    strcpy(path, home);
    return S_OK;
}

/* An item list is the path it was made from, as UTF-8 with forward slashes. */
void *ILCreateFromPathW(const uint16_t *wpath)
{
    size_t n = 0, i, o = 0;
    char *path;
    while (wpath[n])
        n++;
    path = malloc(n * 3 + 1);
    for (i = 0; i < n; i++) {
        uint32_t c = wpath[i];
        if (c >= 0xd800 && c < 0xdc00 && i + 1 < n)
            c = 0x10000 + ((c - 0xd800) << 10) + (wpath[++i] - 0xdc00);
        if (c == '\\')
            c = '/';
        if (c < 0x80)
            path[o++] = (char)c;
        else if (c < 0x800) {
            path[o++] = (char)(0xc0 | c >> 6);
            path[o++] = (char)(0x80 | (c & 0x3f));
        } else if (c < 0x10000) {
            path[o++] = (char)(0xe0 | c >> 12);
            path[o++] = (char)(0x80 | (c >> 6 & 0x3f));
            path[o++] = (char)(0x80 | (c & 0x3f));
        } else {
            path[o++] = (char)(0xf0 | c >> 18);
            path[o++] = (char)(0x80 | (c >> 12 & 0x3f));
            path[o++] = (char)(0x80 | (c >> 6 & 0x3f));
            path[o++] = (char)(0x80 | (c & 0x3f));
        }
    }
    path[o] = 0;
    return path;
}

void ILFree(void *pidl)
{
    free(pidl);
}

/* Waits for xdg-open, so that it leaves no zombie behind. */
static void *reap(void *pid)
{
    waitpid((pid_t)(intptr_t)pid, NULL, 0);
    return NULL;
}

/* Hands path to xdg-open; 0 once it runs. */
static int xdg_open(const char *path)
{
    char *target = malloc(strlen(path) + 8);
    char *argv[3];
    pid_t pid;
    pthread_t waiter;
    int rc;
    if (strncmp(path, "//", 2) == 0) {
        strcpy(target, "smb:");
        strcat(target, path);
    } else
        strcpy(target, path);
    argv[0] = "xdg-open";
    argv[1] = target;
    argv[2] = NULL;
    rc = posix_spawnp(&pid, "xdg-open", NULL, NULL, argv, environ);
    free(target);
    if (rc == 0 && pthread_create(&waiter, NULL, reap, (void *)(intptr_t)pid) == 0)
        pthread_detach(waiter);
    return rc;
}

int SHOpenFolderAndSelectItems(const char *pidl, unsigned int count, void **items, int flags)
{
    return xdg_open(pidl) == 0 ? S_OK : E_FAIL;
}

/* Above 32 once xdg-open runs, as on Windows; else 2, the file-not-found error. */
intptr_t ShellExecuteW(void *hwnd, const uint16_t *verb, const uint16_t *file, const uint16_t *params,
                       const uint16_t *dir, int show)
{
    char *path = ILCreateFromPathW(file);
    int rc = xdg_open(path);
    free(path);
    return rc == 0 ? 33 : 2;
}
