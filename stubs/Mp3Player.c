/* Stand-in for Mp3Player.dll (libMp3Player.so), the host player of sound effects and bridges:
 * init/run/play/stop/pause/isPlaying/release. It plays nothing aloud: a file "plays" for its
 * duration, timed from its MP3 frame headers (Xing/Info frame count, else size and bit rate). */
#define _GNU_SOURCE
#include <stdio.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <dirent.h>
#include <pthread.h>
#include <sys/stat.h>

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
static double t0, dur, pausedat;
static int loaded, playing, paused;

static double now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1e3 + t.tv_nsec / 1e6;
}

#include "cepath.h"

/* Duration in ms, -1 if the file cannot be read. WAV by its byte rate, other files at 128 kbit/s. */
static double duration(const char *path)
{
	static const short b1[16] = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
	static const short b2[16] = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
	static const int sr1[3] = { 44100, 48000, 32000 };
	unsigned char b[8192];
	FILE *f = fopen(path, "rb");
	long size, off = 0;
	int n, i;
	if (!f) return -1;
	fseek(f, 0, SEEK_END);
	size = ftell(f);
	fseek(f, 0, SEEK_SET);
	n = fread(b, 1, 32, f);
	if (n == 32 && !memcmp(b, "RIFF", 4)) {
		unsigned rate = b[28] | b[29] << 8 | b[30] << 16 | (unsigned)b[31] << 24;
		fclose(f);
		return rate ? (size - 44) * 1000.0 / rate : -1;
	}
	if (n >= 10 && !memcmp(b, "ID3", 3)) off = 10 + (b[6] << 21 | b[7] << 14 | b[8] << 7 | b[9]);
	fseek(f, off, SEEK_SET);
	n = fread(b, 1, sizeof b, f);
	fclose(f);
	for (i = 0; i + 4 <= n; i++) {
		int v = b[i + 1] >> 3 & 3, bi = b[i + 2] >> 4, si = b[i + 2] >> 2 & 3, mono = (b[i + 3] >> 6) == 3, x;
		if (b[i] != 0xFF || (b[i + 1] & 0xE6) != 0xE2 || v == 1 || !bi || bi == 15 || si == 3) continue;
		x = i + 4 + (v == 3 ? (mono ? 17 : 32) : (mono ? 9 : 17));
		if (x + 12 <= n && (!memcmp(b + x, "Xing", 4) || !memcmp(b + x, "Info", 4)) && (b[x + 7] & 1))
			return ((unsigned)b[x + 8] << 24 | b[x + 9] << 16 | b[x + 10] << 8 | b[x + 11]) * (v == 3 ? 1152.0 : 576.0) * 1000
				/ (sr1[si] >> (v == 3 ? 0 : v == 2 ? 1 : 2));
		return (size - off - i) * 8.0 / (v == 3 ? b1[bi] : b2[bi]);
	}
	return size * 8.0 / 128;
}

static int playing_now(void)
{
	if (playing && !paused && now() - t0 >= dur) playing = 0;
	return playing;
}

int init(void) { return 1; }

/* The path comes as one byte per char (Mono's char[] marshalling): Latin-1 -> UTF-8, then mapped. */
int play(const unsigned char *p)
{
	char u[4096], path[4096];
	int o = 0, r;
	for (; p && *p && o < (int)sizeof u - 2; p++)
		if (*p < 0x80) u[o++] = *p;
		else { u[o++] = 0xC0 | *p >> 6; u[o++] = 0x80 | (*p & 63); }
	u[o] = 0;
	mappath(u, path, sizeof path);
	pthread_mutex_lock(&mx);
	dur = duration(path);
	loaded = playing = dur >= 0;
	paused = 0;
	t0 = now();
	r = loaded;
	pthread_mutex_unlock(&mx);
	return r;
}

/* Starts the loaded file again if it is not playing. */
int run(void)
{
	int r;
	pthread_mutex_lock(&mx);
	if (loaded && !playing_now()) { playing = 1; paused = 0; t0 = now(); }
	r = loaded;
	pthread_mutex_unlock(&mx);
	return r;
}

int isPlaying(void) { int r; pthread_mutex_lock(&mx); r = playing_now(); pthread_mutex_unlock(&mx); return r; }
int stop(void) { pthread_mutex_lock(&mx); playing = paused = 0; pthread_mutex_unlock(&mx); return 1; }
void release(void) { pthread_mutex_lock(&mx); loaded = playing = paused = 0; pthread_mutex_unlock(&mx); }

/* Pauses, or resumes when paused. */
int pause(void)
{
	pthread_mutex_lock(&mx);
	if (paused) { t0 += now() - pausedat; paused = 0; }
	else if (playing_now()) { pausedat = now(); paused = 1; }
	pthread_mutex_unlock(&mx);
	return 1;
}
