/* Stand-in for Windows' kernel32 on Linux: the two calls of ProcessHelper.IsAccessible, nothing else.
   OpenProcess gives a non-zero handle when this user may signal the process, CloseHandle always succeeds. */
#include <signal.h>
#include <stdint.h>
#include <sys/types.h>

void *OpenProcess(int dwDesiredAccess, int bInheritHandle, int dwProcessId)
{
    return kill((pid_t)dwProcessId, 0) == 0 ? (void *)(intptr_t)dwProcessId : 0;
}

int CloseHandle(void *hObject)
{
    return 1;
}
