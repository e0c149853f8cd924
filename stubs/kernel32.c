/* Stand-in for Windows' kernel32.dll, for running the project on Linux: only SetDllDirectory,
   which here adds nothing to any search path and only answers whether the folder exists. A
   Windows path such as C:\libreriasbanorte is, on Linux, a folder of that name in the working
   directory. */
#include <sys/stat.h>

int SetDllDirectory(const char *path)
{
	struct stat info;
	return path != 0 && stat(path, &info) == 0 && S_ISDIR(info.st_mode);
}
