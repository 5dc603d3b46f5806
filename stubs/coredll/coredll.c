/*
 * Stand-in for the Windows CE system libraries coredll.dll and aygshell.dll (dllmapped in
 * visCrypt.exe.config). It holds only the entry points that visCrypt's jobs reach, each doing the
 * plain Linux equivalent; where Linux has none (window handles, system icons, sound) it answers
 * "nothing here". Strings arrive as UTF-16 (the module's DefaultCharSet is Unicode); backslashes
 * in paths are read as slashes.
 */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <fcntl.h>
#include <spawn.h>
#include <sys/stat.h>
#include <sys/statvfs.h>
#include <sys/types.h>

extern char **environ;

#define CSIDL_PERSONAL 5
#define CSIDL_WINDOWS 36
#define LMEM_ZEROINIT 0x0040

/* UTF-16 (BMP) to UTF-8, with backslashes turned into slashes. */
static void utf16_to_path(const uint16_t *src, char *dst, size_t size)
{
	size_t n = 0;
	for (; src && *src && n + 4 < size; src++) {
		uint16_t c = *src == '\\' ? '/' : *src;
		if (c < 0x80) {
			dst[n++] = (char)c;
		} else if (c < 0x800) {
			dst[n++] = (char)(0xC0 | (c >> 6));
			dst[n++] = (char)(0x80 | (c & 0x3F));
		} else {
			dst[n++] = (char)(0xE0 | (c >> 12));
			dst[n++] = (char)(0x80 | ((c >> 6) & 0x3F));
			dst[n++] = (char)(0x80 | (c & 0x3F));
		}
	}
	dst[n] = 0;
}

/* UTF-8 to UTF-16 (BMP), at most size-1 characters and a terminating zero. */
static void utf8_to_utf16(const char *src, uint16_t *dst, size_t size)
{
	size_t n = 0;
	const unsigned char *s = (const unsigned char *)src;
	while (*s && n + 1 < size) {
		if (*s < 0x80) {
			dst[n++] = *s++;
		} else if ((*s & 0xE0) == 0xC0 && s[1]) {
			dst[n++] = (uint16_t)(((s[0] & 0x1F) << 6) | (s[1] & 0x3F));
			s += 2;
		} else if ((*s & 0xF0) == 0xE0 && s[1] && s[2]) {
			dst[n++] = (uint16_t)(((s[0] & 0x0F) << 12) | ((s[1] & 0x3F) << 6) | (s[2] & 0x3F));
			s += 3;
		} else {
			s++;
		}
	}
	dst[n] = 0;
}

/* My Documents is $HOME, the Windows folder is "\Windows"; the buffer holds MAX_PATH characters. */
int SHGetSpecialFolderPath(int hwndOwner, uint16_t *path, int folder, int create)
{
	const char *dir = NULL;
	if (folder == CSIDL_PERSONAL)
		dir = getenv("HOME");
	else if (folder == CSIDL_WINDOWS)
		dir = "\\Windows";
	if (dir == NULL || path == NULL)
		return 0;
	utf8_to_utf16(dir, path, 260);
	return 1;
}

int GetDiskFreeSpaceEx(const uint16_t *dir, uint64_t *freeAvailable, uint64_t *totalBytes, uint64_t *totalFree)
{
	char p[4096];
	struct statvfs st;
	utf16_to_path(dir, p, sizeof p);
	if (statvfs(p[0] ? p : "/", &st) != 0)
		return 0;
	*freeAvailable = (uint64_t)st.f_bavail * st.f_frsize;
	*totalBytes = (uint64_t)st.f_blocks * st.f_frsize;
	*totalFree = (uint64_t)st.f_bfree * st.f_frsize;
	return 1;
}

/* A FILETIME counts 100 ns steps since 1601-01-01. */
static struct timespec filetime_to_timespec(const uint8_t *ft)
{
	struct timespec ts;
	uint64_t v = 0;
	int i;
	if (ft == NULL) {
		ts.tv_sec = 0;
		ts.tv_nsec = UTIME_OMIT;
		return ts;
	}
	for (i = 7; i >= 0; i--)
		v = (v << 8) | ft[i];
	v -= 116444736000000000ULL;
	ts.tv_sec = (time_t)(v / 10000000ULL);
	ts.tv_nsec = (long)(v % 10000000ULL) * 100;
	return ts;
}

/* Linux keeps no creation time: the access and write times are set on the open handle. */
int SetFileTime(intptr_t hFile, const uint8_t *creation, const uint8_t *lastAccess, const uint8_t *lastWrite)
{
	struct timespec times[2];
	times[0] = filetime_to_timespec(lastAccess);
	times[1] = filetime_to_timespec(lastWrite);
	return futimens((int)hFile, times) == 0;
}

/* Memory for native strings. */
void *LocalAlloc(int flags, int bytes)
{
	return calloc(1, bytes > 0 ? (size_t)bytes : 1);
}

void *LocalFree(void *p)
{
	free(p);
	return NULL;
}

/* Same field order as SHELLEXECUTEEX in dorlatoUtil. */
typedef struct {
	uint32_t cbSize;
	uint32_t fMask;
	void *hwnd;
	const uint16_t *lpVerb;
	const uint16_t *lpFile;
	const uint16_t *lpParameters;
	const uint16_t *lpDirectory;
	int32_t nShow;
	void *hInstApp;
	void *lpIDList;
	void *lpClass;
	void *hkeyClass;
	uint32_t dwHotKey;
	void *hIcon;
	void *hProcess;
} SHELLEXECUTEEX;

/* Opens the document with the desktop's default program (xdg-open) and reports success. */
int ShellExecuteEx(SHELLEXECUTEEX *ex)
{
	char file[4096];
	char *argv[3];
	pid_t pid;
	if (ex == NULL || ex->lpFile == NULL)
		return 0;
	utf16_to_path(ex->lpFile, file, sizeof file);
	argv[0] = "xdg-open";
	argv[1] = file;
	argv[2] = NULL;
	return posix_spawnp(&pid, "xdg-open", NULL, NULL, argv, environ) == 0;
}

/* The device id: the 16 bytes of /etc/machine-id. */
int GetDeviceUniqueID(const uint8_t *appData, int cbAppData, int version, uint8_t *output, uint32_t *cbOutput)
{
	char hex[33];
	unsigned int byte;
	int i;
	FILE *f = fopen("/etc/machine-id", "r");
	if (f == NULL || output == NULL || cbOutput == NULL || *cbOutput < 16) {
		if (f) fclose(f);
		return -1;
	}
	memset(hex, 0, sizeof hex);
	if (fread(hex, 1, 32, f) != 32) {
		fclose(f);
		return -1;
	}
	fclose(f);
	for (i = 0; i < 16; i++) {
		if (sscanf(hex + 2 * i, "%2x", &byte) != 1)
			return -1;
		output[i] = (uint8_t)byte;
	}
	*cbOutput = 16;
	return 0;
}

/* No system icon on this host: SystemIcon falls back to the bundled pictures. */
intptr_t SHGetFileInfo(const uint16_t *path, uint32_t attributes, void *info, uint32_t cbInfo, uint32_t flags)
{
	return 0;
}

int DestroyIcon(intptr_t hIcon)
{
	return 0;
}

/* No sound device. */
int PlaySound(const uint16_t *sound, intptr_t hMod, int flags)
{
	return 0;
}
