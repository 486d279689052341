/* Stand-in for the two kernel32 calls of the console tool (WindowsHelper), which Mono on Linux
 * does not have: _lopen opens the file read-write and returns its descriptor, or -1 (HFILE_ERROR);
 * CloseHandle closes it. Mapped to kernel32.dll by the dllmap in src/PdfConverter/App.config. */
#include <fcntl.h>
#include <stdint.h>
#include <unistd.h>

intptr_t _lopen(const char *path, int mode)
{
    (void)mode;
    return open(path, O_RDWR);
}

int CloseHandle(intptr_t handle)
{
    return close((int)handle) == 0;
}
