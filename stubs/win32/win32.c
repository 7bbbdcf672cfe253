/* Stand-in for the Windows DLLs (user32, gdi32, kernel32, uxtheme, comctl32, shell32, advapi32,
   winmm ...) on Linux under Mono. Each export answers as Windows with visual styles off would:
   no theme, zero, no handle. Mapped by dllmap.config; built by win32.targets with gcc. */
#include <stdint.h>

typedef void *HANDLE;
typedef int BOOL;

/* ---- 002_App (App.Controls) ------------------------------------------------------------- */
/* user32: messages to a window that is not Windows' answer 0; geometry queries fail (FALSE). */
intptr_t SendMessageW(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
intptr_t SendMessageA(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
BOOL PostMessageW(HANDLE hwnd, unsigned int msg, intptr_t wparam, intptr_t lparam) { return 0; }
BOOL GetClientRect(HANDLE hwnd, void *rect) { return 0; }
BOOL GetWindowRect(HANDLE hwnd, void *rect) { return 0; }
BOOL RedrawWindow(HANDLE hwnd, const void *rect, HANDLE rgn, unsigned int flags) { return 0; }
/* gdi32 */
BOOL DeleteObject(HANDLE obj) { return 0; }
/* uxtheme: visual styles off, no theme. */
BOOL IsThemeActive(void) { return 0; }
BOOL IsAppThemed(void) { return 0; }
HANDLE OpenThemeData(HANDLE hwnd, const uint16_t *classes) { return 0; }
intptr_t CloseThemeData(HANDLE theme) { return 0; }
intptr_t DrawThemeBackground(HANDLE theme, HANDLE hdc, int part, int state, const void *rect, const void *clip) { return 0; }

/* ---- 005_SkinnedControls (Captures.NativeMethods, Codes.NativeMethods) -------------------- */
/* kernel32/advapi32 process and thread tokens. The last error is handed back in errno, which is
   what Mono reads after a SetLastError=true call. Processes are this machine's (/proc/<pid>);
   their tokens answer with Samba's Unix SIDs: user S-1-22-1-<uid>, groups S-1-22-2-<gid>,
   owner = user, default DACL = user and SYSTEM (S-1-5-18) GENERIC_ALL, source "User32",
   primary token, session = the Unix session id. A token holds no privileges (enabling one gives
   ERROR_NOT_ALL_ASSIGNED) and is not restricted; a thread has no token of its own
   (ERROR_NO_TOKEN), as a thread that does not impersonate. */
#include <errno.h>
#include <stdio.h>
#include <string.h>
#include <unistd.h>
#include <sys/stat.h>

enum { S005_PROCESS = 1, S005_THREAD = 2, S005_TOKEN = 3 };
static HANDLE s005_handle(int kind, unsigned id) { return (HANDLE)(((uintptr_t)id << 4) | (uintptr_t)kind); }
static int s005_kind(HANDLE h) { return (int)((uintptr_t)h & 15); }
static unsigned s005_id(HANDLE h) { return (unsigned)((uintptr_t)h >> 4); }

struct s005_ids { unsigned uid, gid; int ngroups; unsigned groups[64]; };

static int s005_read_ids(unsigned pid, struct s005_ids *ids)
{
	char path[64], line[1024];
	unsigned a, b;
	FILE *f;
	snprintf(path, sizeof path, "/proc/%u/status", pid);
	if ((f = fopen(path, "r")) == NULL)
		return 0;
	memset(ids, 0, sizeof *ids);
	while (fgets(line, sizeof line, f)) {
		if (sscanf(line, "Uid: %u %u", &a, &b) == 2)
			ids->uid = b;
		else if (sscanf(line, "Gid: %u %u", &a, &b) == 2)
			ids->gid = b;
		else if (strncmp(line, "Groups:", 7) == 0) {
			char *p = line + 7;
			int n;
			while (ids->ngroups < 64 && sscanf(p, "%u%n", &a, &n) == 1) {
				ids->groups[ids->ngroups++] = a;
				p += n;
			}
		}
	}
	fclose(f);
	return 1;
}

/* Writes S-1-22-<kind>-<id> (16 bytes) or S-1-5-18 (kind 0, 12 bytes) when p is not NULL. */
static uint32_t s005_sid(unsigned char *p, uint32_t kind, uint32_t id)
{
	uint32_t size = kind ? 16 : 12;
	if (p) {
		memset(p, 0, size);
		p[0] = 1;
		p[1] = kind ? 2 : 1;
		p[7] = kind ? 22 : 5;
		if (kind) {
			memcpy(p + 8, &kind, 4);
			memcpy(p + 12, &id, 4);
		} else {
			uint32_t system = 18;
			memcpy(p + 8, &system, 4);
		}
	}
	return size;
}

/* Lays out one token information class at dst (nothing is written when dst is NULL) and returns
   its size, or 0 for a class the stand-in does not answer. */
static uint32_t s005_token_info(unsigned pid, const struct s005_ids *ids, uint32_t cls, unsigned char *dst)
{
	const uint32_t P = sizeof(void *);
	uint32_t size = 0, i, n, attributes = 7, zero = 0, one = 1;
	switch (cls) {
	case 1: /* TokenUser: SID_AND_ATTRIBUTES, then the SID */
		if (dst) {
			*(void **)dst = dst + 2 * P;
			memcpy(dst + P, &zero, 4);
		}
		return 2 * P + s005_sid(dst ? dst + 2 * P : NULL, 1, ids->uid);
	case 2: /* TokenGroups: count, SID_AND_ATTRIBUTES[count], then the SIDs */
		n = 1;
		for (i = 0; i < (uint32_t)ids->ngroups; i++)
			if (ids->groups[i] != ids->gid)
				n++;
		size = P + n * 2 * P;
		if (dst)
			memcpy(dst, &n, 4);
		for (i = 0, n = 0; i <= (uint32_t)ids->ngroups; i++) {
			uint32_t gid = i == 0 ? ids->gid : ids->groups[i - 1];
			if (i > 0 && gid == ids->gid)
				continue;
			if (dst) {
				*(void **)(dst + P + n * 2 * P) = dst + size;
				memcpy(dst + P + n * 2 * P + P, &attributes, 4);
			}
			size += s005_sid(dst ? dst + size : NULL, 2, gid);
			n++;
		}
		return size;
	case 3: /* TokenPrivileges: none */
		if (dst)
			memcpy(dst, &zero, 4);
		return 4;
	case 4: /* TokenOwner */
	case 5: /* TokenPrimaryGroup */
		if (dst)
			*(void **)dst = dst + P;
		return P + s005_sid(dst ? dst + P : NULL, cls == 4 ? 1 : 2, cls == 4 ? ids->uid : ids->gid);
	case 6: /* TokenDefaultDacl: pointer, ACL header, two ACCESS_ALLOWED_ACEs */
		if (dst) {
			unsigned char *acl = dst + P;
			uint16_t aclSize = 8 + 8 + 16 + 8 + 12, count = 2, ace1 = 24, ace2 = 20;
			uint32_t all = 0x10000000;
			*(void **)dst = acl;
			memset(acl, 0, aclSize);
			acl[0] = 2;
			memcpy(acl + 2, &aclSize, 2);
			memcpy(acl + 4, &count, 2);
			memcpy(acl + 10, &ace1, 2);
			memcpy(acl + 12, &all, 4);
			s005_sid(acl + 16, 1, ids->uid);
			memcpy(acl + 34, &ace2, 2);
			memcpy(acl + 36, &all, 4);
			s005_sid(acl + 40, 0, 0);
		}
		return P + 52;
	case 7: /* TokenSource */
		if (dst) {
			memset(dst, 0, 16);
			memcpy(dst, "User32  ", 8);
		}
		return 16;
	case 8: /* TokenType: TokenPrimary */
		if (dst)
			memcpy(dst, &one, 4);
		return 4;
	case 10: /* TokenStatistics */
		if (dst) {
			int64_t never = INT64_MAX;
			uint32_t session = (uint32_t)getsid((pid_t)pid), groups = 1;
			for (i = 0; i < (uint32_t)ids->ngroups; i++)
				if (ids->groups[i] != ids->gid)
					groups++;
			memset(dst, 0, 56);
			memcpy(dst, &pid, 4);           /* TokenId */
			memcpy(dst + 8, &session, 4);   /* AuthenticationId */
			memcpy(dst + 16, &never, 8);    /* ExpirationTime */
			memcpy(dst + 24, &one, 4);      /* TokenType */
			memcpy(dst + 40, &groups, 4);   /* GroupCount */
			memcpy(dst + 48, &pid, 4);      /* ModifiedId */
		}
		return 56;
	case 12: /* TokenSessionId */
		if (dst) {
			uint32_t session = (uint32_t)getsid((pid_t)pid);
			memcpy(dst, &session, 4);
		}
		return 4;
	default: /* TokenImpersonationLevel (9) of a primary token, and the rest */
		return 0;
	}
}

void SetLastError(uint32_t code) { errno = (int)code; }

HANDLE OpenProcess(uint32_t access, BOOL inherit, uint32_t pid)
{
	char path[64];
	struct stat st;
	snprintf(path, sizeof path, "/proc/%u", pid);
	if (pid == 0 || stat(path, &st) != 0) {
		errno = 87; /* ERROR_INVALID_PARAMETER */
		return 0;
	}
	errno = 0;
	return s005_handle(S005_PROCESS, pid);
}

HANDLE OpenThread(uint32_t access, BOOL inherit, uint32_t tid)
{
	char path[64];
	struct stat st;
	snprintf(path, sizeof path, "/proc/self/task/%u", tid);
	if (tid == 0 || stat(path, &st) != 0) {
		errno = 87;
		return 0;
	}
	errno = 0;
	return s005_handle(S005_THREAD, tid);
}

BOOL CloseHandle(HANDLE h)
{
	if (h == 0) {
		errno = 6; /* ERROR_INVALID_HANDLE */
		return 0;
	}
	errno = 0;
	return 1;
}

BOOL OpenProcessToken(HANDLE process, uint32_t access, HANDLE *token)
{
	*token = 0;
	if (s005_kind(process) != S005_PROCESS) {
		errno = 6;
		return 0;
	}
	*token = s005_handle(S005_TOKEN, s005_id(process));
	errno = 0;
	return 1;
}

BOOL OpenThreadToken(HANDLE thread, uint32_t access, BOOL openAsSelf, HANDLE *token)
{
	*token = 0;
	errno = s005_kind(thread) == S005_THREAD ? 1008 /* ERROR_NO_TOKEN */ : 6;
	return 0;
}

BOOL GetTokenInformation(HANDLE token, uint32_t cls, void *buffer, uint32_t length, uint32_t *returned)
{
	struct s005_ids ids;
	uint32_t size;
	if (s005_kind(token) != S005_TOKEN || !s005_read_ids(s005_id(token), &ids)) {
		errno = 6;
		return 0;
	}
	if ((size = s005_token_info(s005_id(token), &ids, cls, NULL)) == 0) {
		errno = 87;
		return 0;
	}
	*returned = size;
	if (buffer == NULL || length < size) {
		errno = 122; /* ERROR_INSUFFICIENT_BUFFER */
		return 0;
	}
	s005_token_info(s005_id(token), &ids, cls, (unsigned char *)buffer);
	errno = 0;
	return 1;
}

BOOL AdjustTokenPrivileges(HANDLE token, BOOL disableAll, const void *newState, uint32_t length, void *previous, uint32_t *returned)
{
	uint32_t count = 0;
	if (s005_kind(token) != S005_TOKEN) {
		errno = 6;
		return 0;
	}
	if (returned)
		*returned = 0;
	if (newState)
		memcpy(&count, newState, 4);
	errno = (!disableAll && count > 0) ? 1300 /* ERROR_NOT_ALL_ASSIGNED */ : 0;
	return 1;
}

BOOL IsTokenRestricted(HANDLE token)
{
	errno = s005_kind(token) == S005_TOKEN ? 0 : 6;
	return 0;
}

/* Codes.NativeMethods: window queries find no window; the working set is left to the system;
   the caret blinks at Windows' default 530 ms; no sound device plays. */
BOOL SetProcessWorkingSetSize(HANDLE process, intptr_t minimum, intptr_t maximum) { return 1; }
BOOL IsWindowVisible(HANDLE hwnd) { return 0; }
HANDLE GetWindow(HANDLE hwnd, unsigned int cmd) { return 0; }
BOOL AdjustWindowRectEx(void *rect, uint32_t style, BOOL menu, uint32_t exStyle) { return 0; }
unsigned int GetCaretBlinkTime(void) { return 530; }
HANDLE GetForegroundWindow(void) { return 0; }
HANDLE GetActiveWindow(void) { return 0; }
int MapWindowPoints(HANDLE from, HANDLE to, void *points, unsigned int count) { return 0; }
BOOL PlaySound(const void *sound, HANDLE module, uint32_t flags) { return 0; }
