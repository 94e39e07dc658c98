/* Stand-in for Windows CE coredll.dll: the clock runs on the host clock plus an offset; a reboot ends the program; the other calls do nothing and report success. */
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <sys/time.h>
#include <time.h>
#include <unistd.h>

typedef struct {
	uint16_t wYear, wMonth, wDayOfWeek, wDay, wHour, wMinute, wSecond, wMilliseconds;
} SYSTEMTIME;

/* Milliseconds the device clock is ahead of the host clock, kept in ~/.selvetix_clock_offset across restarts. */
static const char *offset_file(void)
{
	static char path[4096];
	const char *home = getenv("HOME");
	snprintf(path, sizeof path, "%s/.selvetix_clock_offset", home ? home : "/tmp");
	return path;
}

static long long host_ms(void)
{
	struct timeval tv;
	gettimeofday(&tv, NULL);
	return tv.tv_sec * 1000LL + tv.tv_usec / 1000;
}

void GetLocalTime(SYSTEMTIME *st)
{
	long long offset = 0, ms;
	time_t s;
	struct tm tm;
	FILE *f = fopen(offset_file(), "r");
	if (f) {
		if (fscanf(f, "%lld", &offset) != 1) offset = 0;
		fclose(f);
	}
	ms = host_ms() + offset;
	s = (time_t)(ms / 1000);
	localtime_r(&s, &tm);
	st->wYear = tm.tm_year + 1900;
	st->wMonth = tm.tm_mon + 1;
	st->wDayOfWeek = tm.tm_wday;
	st->wDay = tm.tm_mday;
	st->wHour = tm.tm_hour;
	st->wMinute = tm.tm_min;
	st->wSecond = tm.tm_sec;
	st->wMilliseconds = ms % 1000;
}

int SetLocalTime(const SYSTEMTIME *st)
{
	struct tm tm = {0};
	time_t s;
	FILE *f;
	tm.tm_year = st->wYear - 1900;
	tm.tm_mon = st->wMonth - 1;
	tm.tm_mday = st->wDay;
	tm.tm_hour = st->wHour;
	tm.tm_min = st->wMinute;
	tm.tm_sec = st->wSecond;
	tm.tm_isdst = -1;
	s = mktime(&tm);
	if (s == (time_t)-1 || !(f = fopen(offset_file(), "w")))
		return 0;
	fprintf(f, "%lld\n", s * 1000LL + st->wMilliseconds - host_ms());
	fclose(f);
	return 1;
}

void SetDaylightTime(uint32_t dst) { }

void *FindWindow(const char *className, const char *windowName) { return (void *)1; }

void *ShowWindow(void *hwnd, int32_t cmdShow) { return (void *)1; }

int SystemParametersInfo(int32_t action, int32_t uiParam, void *pvParam, int32_t winIni) { return 1; }

/* SYSMEM_CHANGED */
uint32_t SetSystemMemoryDivision(uint32_t storePages) { return 0; }

/* Only "coldreboot" is asked for: the program ends as at power-off; starting it again is the power-on. */
uint32_t SetSystemPowerState(const uint16_t *state, uint32_t stateFlags, uint32_t options) { _exit(0); }

void *CreateFile(const char *name, uint32_t access, uint32_t share, uint32_t security, uint32_t disposition, uint32_t flags, int32_t templ) { return (void *)1; }

int DeviceIoControl(void *h, uint32_t code, void *in, int32_t inSize, void *out, int32_t outSize, void *returned, void *overlapped) { return 1; }

int CloseHandle(void *h) { return 1; }

uint32_t GetLastError(void) { return 0; }
