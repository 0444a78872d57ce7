/* Stand-in for shell32.dll's SHFileOperation (Windows shell), used by Common.IO.Shell.DeleteToTrash.
   Only FO_DELETE with FOF_ALLOWUNDO is done: the path in pFrom is moved into the trash folder
   $XDG_DATA_HOME/Trash/files (or ~/.local/share/Trash/files), and 0 is returned. Any other
   operation, or a path that can't be moved, returns a nonzero error. Only the first path of the
   list is taken: Mono marshals pFrom to UTF-8 only up to its first NUL. */
#include <errno.h>
#include <limits.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define FO_DELETE 3
#define FOF_ALLOWUNDO 64

typedef struct {
    void *hwnd;
    unsigned int wFunc;
    const char *pFrom;
    const char *pTo;
    unsigned short fFlags;
    int fAnyOperationsAborted;
    void *hNameMappings;
    const char *lpszProgressTitle;
} SHFILEOPSTRUCT;

static int trash_folder(char *dir, size_t size)
{
    const char *data = getenv("XDG_DATA_HOME"), *home = getenv("HOME");
    if (data && *data) snprintf(dir, size, "%s/Trash", data);
    else if (home) snprintf(dir, size, "%s/.local/share/Trash", home);
    else return -1;
    for (char *p = dir + 1; *p; p++)
        if (*p == '/') { *p = 0; mkdir(dir, 0700); *p = '/'; }
    mkdir(dir, 0700);
    strncat(dir, "/files", size - strlen(dir) - 1);
    return mkdir(dir, 0700) == 0 || errno == EEXIST ? 0 : -1;
}

int SHFileOperation(SHFILEOPSTRUCT *op)
{
    char dir[PATH_MAX], target[PATH_MAX];
    if (op->wFunc != FO_DELETE || !(op->fFlags & FOF_ALLOWUNDO) || !op->pFrom || !*op->pFrom) return 1;
    if (trash_folder(dir, sizeof dir) != 0) return 2;
    const char *path = op->pFrom, *name = strrchr(path, '/');
    struct stat st;
    name = name ? name + 1 : path;
    snprintf(target, sizeof target, "%s/%s", dir, name);
    for (int n = 2; lstat(target, &st) == 0; n++)
        snprintf(target, sizeof target, "%s/%s.%d", dir, name, n);
    if (rename(path, target) != 0) {
        op->fAnyOperationsAborted = 1;
        return 2;
    }
    return 0;
}
