/* Stand-in for ComDLL.dll, the device's serial and SPI links (libComDLL.so):
 * - the sound board: command frames '}' '>' len payload LF CR, the replies to G0 G4-G9 GA,
 *   the SPI block handshake (cts_ready/write_single_spi/write_spi_buffer), the blocks kept by type,
 *   and a play clock: MIDI ticks from tempo and TPQN, MP3 milliseconds and block requests, and the
 *   channels whose notes sound at that clock (the note bytes of G0);
 * - programming: a CPU image (the song buffer opening with the programming signature) keeps the SPI
 *   line busy for a while after the loader reset; a DSP image (a song buffer that is neither a song
 *   nor the CPU image) and each sound-bank block raise the programming flag for a while at the
 *   reset or the block's command;
 * - the front panel: date and device-code replies, and after each LED frame the 24-byte frame of
 *   keys, pots and encoder, fed from a control file (env RENNORO_PANEL, default /tmp/rennoro/panel.txt);
 *   the LEDs the frames light are written to a file (env RENNORO_LEDS, default /tmp/rennoro/leds.txt);
 * - the Wi-Fi module: answers the AT commands as a module that finds no network. */
#define _GNU_SOURCE
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <time.h>
#include <pthread.h>

#define RELEASE 130            /* firmware release x100 answered to GA (>= 120: footer check on) */
#define MP3_AHEAD (2 * 65536)  /* an MP3 channel asks for blocks while less than this is buffered */
#define CPU_SIGN "0123456789ABCDEF"  /* SoundBoard.FlashNewFujitsu opens the CPU image with it */

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
#define LOCK pthread_mutex_lock(&mx)
#define UNLOCK pthread_mutex_unlock(&mx)

static double now(void)
{
	struct timespec t;
	clock_gettime(CLOCK_MONOTONIC, &t);
	return t.tv_sec * 1e3 + t.tv_nsec / 1e6;
}

typedef struct { unsigned char b[1024]; int n; } Q;   /* bytes waiting to be read by the host */

static void qput(Q *q, const void *p, int n)
{
	if (q->n + n > (int)sizeof q->b) q->n = 0;
	memcpy(q->b + q->n, p, n);
	q->n += n;
}

static int qget(Q *q, unsigned char *p, int n)
{
	if (n > q->n) n = q->n;
	if (n < 0) n = 0;
	memcpy(p, q->b, n);
	memmove(q->b, q->b + n, q->n - n);
	q->n -= n;
	return n;
}

static unsigned u16(const unsigned char *p) { return p[0] | p[1] << 8; }
static unsigned u32(const unsigned char *p) { return u16(p) | u16(p + 2) << 16; }
static unsigned be(const unsigned char *p, int n) { unsigned v = 0; while (n--) v = v << 8 | *p++; return v; }
static int num(const unsigned char *p, int n) { int v = 0; while (n--) v = v * 10 + (*p++ - '0'); return v; }

/* ------------------------------------------------------------------ sound board */

static Q sbq;
static unsigned char *blk[32];      /* last payload of each block type; 1 and 2 are the song buffers */
static int blen[32], lastsmf = 1;
static int spi_st, spi_len, spi_type, setup_ok;
static int mode, paused, next, nextsmf, smf = 1, grant, cur, ych, loop, target, tsnum, tsden;
static double tick, bpm, tpqn, total, last, fade_at, ntick, cts_busy, progr, switch_at, fastfade = 800;
static int dbpm, key, smftotal;
static struct { int on, recv, kbps, steps, key; double cons, ms, starve; } ch[2];

static unsigned varlen(unsigned char **t, unsigned char *e)
{
	unsigned v = 0;
	while (*t < e) { unsigned char c = *(*t)++; v = v << 7 | (c & 0x7F); if (!(c & 0x80)) break; }
	return v;
}

/* Reads the standard MIDI file at the start of a song buffer: division, first tempo, first time
 * signature and the last tick of any track. Values it cannot find are left as they are. Returns the
 * channels (bit n = channel n) with a note sounding at tick hi or started after tick lo. */
static unsigned smfscan(int s, double *tp, double *bp, double *end, double lo, double hi)
{
	unsigned char *p = blk[s], *e = p + blen[s], *h, *q, on[16][128] = { { 0 } };
	double tempo_at = 1e18;
	int ts = 0, c, k;
	unsigned bits = 0;
	if (!p || !(h = memmem(p, blen[s] < 256 ? blen[s] : 256, "MThd", 4)) || h + 14 > e) return 0;
	if (be(h + 12, 2) && !(h[12] & 0x80)) *tp = be(h + 12, 2);
	for (q = h + 8 + be(h + 4, 4); q + 8 <= e && !memcmp(q, "MTrk", 4); q += 8 + be(q + 4, 4)) {
		unsigned char *t = q + 8, *te = t + be(q + 4, 4), st = 0;
		unsigned tk = 0, l;
		if (te > e) te = e;
		while (t < te) {
			tk += varlen(&t, te);
			if (t >= te) break;
			if (*t & 0x80) st = *t++;
			if (st == 0xFF) {
				unsigned char ty = t < te ? *t++ : 0;
				l = varlen(&t, te);
				if (t + l > te) break;
				if (ty == 0x51 && l >= 3 && tk < tempo_at && be(t, 3)) { tempo_at = tk; *bp = 60e6 / be(t, 3); }
				if (ty == 0x58 && l >= 2 && t[0] && !ts++) { tsnum = t[0]; tsden = 1 << (t[1] & 7); }
				t += l;
				st = 0;
			} else if (st == 0xF0 || st == 0xF7) {
				l = varlen(&t, te);
				t += l;
				st = 0;
			} else if (st >= 0x80) {
				if ((st & 0xE0) == 0x80 && tk <= hi && t + 1 < te) {   /* note on/off up to the clock */
					on[st & 15][t[0] & 127] = (st & 0xF0) == 0x90 && t[1];
					if (on[st & 15][t[0] & 127] && tk > lo) bits |= 1u << (st & 15);
				}
				t += ((st & 0xE0) == 0xC0) ? 1 : 2;
			} else break;
			if (tk > *end) *end = tk;
		}
	}
	for (c = 0; c < 16; c++)
		for (k = 0; k < 128; k++)
			if (on[c][k]) bits |= 1u << c;
	return bits;
}

/* Song values are latched when a MIDI song starts: TPQN from the MFI block (@10), bpm, delta bpm
 * and key from the stream block (@4, @6, @10), total ticks from the info block (@28); what is zero
 * there comes from the SMF in the song buffer, else 120 bpm, 480 TPQN, 4/4. */
static void songparams(void)
{
	double tp = 0, bp = 0, end = 0;
	tsnum = tsden = 4;
	smfscan(smf, &tp, &bp, &end, -1, -1);
	if (blen[3] >= 12 && u16(blk[3] + 10)) tp = u16(blk[3] + 10);
	dbpm = key = 0;
	if (blen[4] >= 12) {
		if ((short)u16(blk[4] + 4) > 0) bp = (short)u16(blk[4] + 4);
		dbpm = (short)u16(blk[4] + 6);
		key = (short)u16(blk[4] + 10);
	}
	smftotal = !(blen[5] >= 32 && u32(blk[5] + 28));
	if (!smftotal) end = u32(blk[5] + 28);
	tpqn = tp > 0 ? tp : 480;
	bpm = bp > 0 ? bp : 120;
	total = end;
}

static double barlen(void) { return tpqn * 4 / tsden * tsnum; }

static void stop(void)
{
	mode = paused = next = 0;
	fade_at = switch_at = 0;
	ch[0].on = ch[1].on = 0;
}

static void chreset(int c)                 /* the time counter is set by T0 only */
{
	double ms = ch[c].ms;
	memset(&ch[c], 0, sizeof ch[c]);
	ch[c].ms = ms;
}

static void start(int m, int pause)
{
	stop();
	mode = m;
	paused = pause;
	tick = 0;
	if (m == 1) { smf = lastsmf; songparams(); }
	else { cur = grant; chreset(cur); ch[cur].on = 1; }
}

/* Runs the clock from the last call to now. */
static void advance(void)
{
	double t = now(), dt = t - last;
	int c;
	last = t;
	if (switch_at && t >= switch_at) next = switch_at = 0;   /* the jump to the next MP3 is done */
	if (!mode || paused) return;
	if (fade_at && t >= fade_at) { stop(); return; }
	if (mode == 1) {
		tick += dt * (bpm + dbpm) * tpqn / 60000;
		if (total > 0 && tick >= total) {
			double tp = 0, bp = 0, end = 0;
			if (smftotal) { smfscan(smf, &tp, &bp, &end, -1, -1); total = end; }   /* the song buffer may have grown */
			if (tick >= total) { if (loop) tick = 0; else stop(); }
		}
		return;
	}
	for (c = 0; c < 2; c++) {
		double rate = (ch[c].kbps ? ch[c].kbps : 128) / 8.0 * (1 + ch[c].steps / 128.0), use = dt * rate;
		if (!ch[c].on) continue;
		if (use > ch[c].recv - ch[c].cons) use = ch[c].recv - ch[c].cons;
		ch[c].cons += use;
		ch[c].ms += use / rate;
		if (!ch[c].recv || ch[c].cons < ch[c].recv) ch[c].starve = 0;
		else if (!ch[c].starve) ch[c].starve = t;
		else if (t - ch[c].starve > 1500) {       /* no more data came: end of song */
			ch[c].on = 0;
			if (c == cur) stop();
		}
	}
}

static int mp3kbps(const unsigned char *p, int n)
{
	static const short b1[16] = { 0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0 };
	static const short b2[16] = { 0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0 };
	int i;
	for (i = 0; i + 3 < n; i++) {
		int v = p[i + 1] >> 3 & 3, bi = p[i + 2] >> 4;
		if (p[i] == 0xFF && (p[i + 1] & 0xE6) == 0xE2 && v != 1 && bi && bi != 15 && (p[i + 2] & 0x0C) != 0x0C)
			return v == 3 ? b1[bi] : b2[bi];
	}
	return 0;
}

static void spiblock(const unsigned char *p, int n)
{
	int t = spi_type;
	if (t >= 8 && t <= 10) {                   /* MP3 half buffers of channels 0-2 */
		if ((t -= 8) > 1) return;
		while (n && !p[n - 1]) n--;            /* the last block is padded with zeros */
		ch[t].recv += n;
		if (!ch[t].kbps) ch[t].kbps = mp3kbps(p, n);
		return;
	}
	if (t == 7) t = lastsmf;
	if (t <= 0 || t >= 32) return;
	if (spi_type != 7) blen[t] = 0;
	blk[t] = realloc(blk[t], blen[t] + n + 1);
	memcpy(blk[t] + blen[t], p, n);
	blen[t] += n;
	if (t == 1 || t == 2) lastsmf = t;
	if (t == 12) setup_ok = 1;
}

static void kcmd(int k)
{
	switch (k) {
	case 151: case 160: case 172:             /* play: continue if paused */
		if (mode && paused) paused = 0;
		else start(k == 172 ? 2 : 1, 0);
		break;
	case 159: start(1, 1); break;              /* load = start paused */
	case 158: start(2, 1); break;
	case 161: stop(); break;
	case 162: if (mode) paused = 1; break;
	case 195: if (mode) fade_at = now() + 1500; break;
	case 166: key--; break;
	case 167: key++; break;
	case 168: key = 0; break;
	case 169: dbpm--; break;
	case 170: dbpm++; break;
	case 171: dbpm = 0; break;
	case 152: ch[ych].key--; break;
	case 153: ch[ych].key++; break;
	case 154: ch[ych].key = 0; break;
	case 155: ch[ych].steps--; break;
	case 156: ch[ych].steps++; break;
	case 157: ch[ych].steps = 0; break;
	case 174:                                  /* next MIDI song is in the last song buffer */
		next = 1;
		nextsmf = lastsmf;
		break;
	case 177:                                  /* next MP3 goes on the other channel */
		next = 2;
		switch_at = 0;
		grant = mode == 2 ? !cur : 0;
		chreset(grant);
		break;
	case 173:                                  /* jump: to the next song, or to the target bar */
		if (next == 1 || (!next && mode == 1)) {
			if (next) { mode = 1; smf = nextsmf; songparams(); ch[0].on = ch[1].on = 0; }
			tick = (target > 1 ? target - 1 : 0) * barlen();
		} else if (next == 2) {
			ch[cur].on = 0;
			mode = 2;
			cur = grant;
			ch[cur].on = 1;
			switch_at = now() + fastfade;   /* next stays loaded until the old song has faded */
			break;
		}
		next = 0;
		break;
	case 204:
		/* an image in the song buffer that is neither a song nor the CPU image programs the DSPs */
		if (blen[lastsmf] >= 16 && memcmp(blk[lastsmf], CPU_SIGN, 16) &&
		    !memmem(blk[lastsmf], blen[lastsmf] < 256 ? blen[lastsmf] : 256, "MThd", 4)) {
			progr = now() + 2000;
			blen[lastsmf] = 0;
		}
		stop(); setup_ok = 0; spi_st = 0; break;
	case 221: spi_st = 0; break;
	}
}

static void sbcmd(const unsigned char *c, int n)
{
	unsigned char r[24] = { 0 };
	advance();
	if (n >= 2 && c[0] == 'G') {
		int f = 0, c0;
		switch (c[1]) {
		case '0':
			if (mode) f = 1 | (paused ? 2 : 0) | (mode == 2 ? 0x204 : 0);
			for (c0 = 0; c0 < 2; c0++)
				if (mode && ch[c0].on && ch[c0].recv - ch[c0].cons < MP3_AHEAD) f |= 8 << c0;
			if (next) f |= 0x100;
			if (now() < progr) f |= 0x400;
			r[0] = f; r[1] = f >> 8;
			if (mode == 1) {
				unsigned tk = tick, bl = barlen(), bt = tpqn * 4 / tsden, b, bpmr = bpm + 0.5;
				if (!bl) bl = 1;
				if (!bt) bt = 1;
				b = tk / bl;
				r[2] = b; r[3] = b >> 8;
				r[4] = tk % bl / bt; r[5] = 0;
				r[6] = tk; r[7] = tk >> 8; r[8] = tk >> 16; r[9] = tk >> 24;
				if (!paused) {
					double tp = 0, bp = 0, end = 0;
					unsigned nb = smfscan(smf, &tp, &bp, &end, ntick <= tick ? ntick : tick, tick);
					r[10] = nb; r[11] = nb >> 8;
				}
				ntick = tick;
				r[14] = bpmr; r[15] = bpmr >> 8;
			}
			for (c0 = 0; c0 < 2; c0++) {
				unsigned ms = ch[c0].ms;
				r[16 + 4 * c0] = ms; r[17 + 4 * c0] = ms >> 8; r[18 + 4 * c0] = ms >> 16; r[19 + 4 * c0] = ms >> 24;
			}
			qput(&sbq, r, 24);
			break;
		case '4': r[0] = 0x31; r[1] = '0'; qput(&sbq, r, 2); break;   /* jump done, board idle */
		case '5': case '6': qput(&sbq, r, 1); break;
		case '7': r[0] = smf == 1; qput(&sbq, r, 1); break;
		case '8': r[0] = grant; qput(&sbq, r, 1); break;
		case '9': r[0] = setup_ok ? 0xAA : 0; qput(&sbq, r, 1); break;
		case 'A': r[0] = RELEASE & 0xFF; r[1] = RELEASE >> 8; qput(&sbq, r, 2); break;
		}
	} else if (n >= 4 && c[0] == 'K') kcmd(num(c + 1, 3));
	else if (n >= 8 && c[0] == 'T' && c[1] == '0' && (c[2] == '0' || c[2] == '1')) ch[c[2] - '0'].ms = num(c + 3, 5) * 100.0;
	else if (n >= 8 && c[0] == 'T' && c[1] == '1' && c[2] == '0') fastfade = num(c + 3, 5) * 100.0;
	else if (n >= 3 && c[0] == 'F' && c[1] == 'S' && memchr("S2N", c[2], 3)) progr = now() + 400;   /* a sound-bank block */
	else if (n >= 4 && c[0] == 'Y') ych = num(c + 1, 3) == 1;
	else if (n >= 3 && c[0] == 'J' && c[1] == 'L') loop = c[2] == '1';
	else if (n >= 5 && c[0] == 'J' && c[1] == 'T') target = num(c + 2, 3);
}

int open_spi_port(void) { return 1; }
int open_com(int baud) { (void)baud; return 1; }
void close_spi(void) {}
void close_com(void) {}

int write_buffer(unsigned char *b, int n, int off)
{
	int i;
	b += off;
	LOCK;
	for (i = 0; i + 5 <= n; i++) {
		int l = b[i + 2] - '0';
		if (b[i] == 0x7D && b[i + 1] == 0x3E && l >= 0 && i + 3 + l <= n) {
			sbcmd(b + i + 3, l);
			i += 2 + l;
		}
	}
	UNLOCK;
	return n;
}

int read_buffer(unsigned char *b, int n) { int r; LOCK; r = qget(&sbq, b, n); UNLOCK; return r; }
int purge_com(void) { LOCK; sbq.n = 0; UNLOCK; return 1; }

/* SPI handshake, cts_ready 0 = ready: START -> busy, 2 header words -> ready, payload, NUL,
 * then either NUL (done) or END -> busy, NUL -> ready. */
int cts_ready(void) { int r; LOCK; r = spi_st == 1 || spi_st == 2 || spi_st == 6 || now() < cts_busy; UNLOCK; return r; }

int write_single_spi(unsigned w)
{
	LOCK;
	if (w == 0x55555555) spi_st = 1;
	else if (w == 0xBBCCDDEE && blen[lastsmf] >= 16 && !memcmp(blk[lastsmf], CPU_SIGN, 16)) {
		cts_busy = now() + 3000;               /* the loader programs the CPU image */
		blen[lastsmf] = 0;
	}
	else if (spi_st == 1) { spi_len = w >> 8; spi_st = 2; }
	else if (spi_st == 2) { spi_type = w >> 16 & 0xFF; spi_st = 3; }
	else if (spi_st == 4 && !w) spi_st = 5;
	else if (spi_st == 5) spi_st = w == 0x21842401 ? 6 : 0;
	else if (spi_st == 6 && !w) spi_st = 0;
	UNLOCK;
	return 1;
}

int write_spi_buffer(unsigned char *b, int n, int off)
{
	LOCK;
	if (spi_st == 3) {
		advance();
		spiblock(b + off, n);
		spi_st = 4;
	}
	UNLOCK;
	return n;
}

/* ------------------------------------------------------------------ front panel */

static Q pq;
static unsigned char pin[16], pots[24], kb[3], code[7];
static int pn, hold, rel, enc;
static long poff;
static double waitto;
static time_t rtcoff;
static char ppath[512], lpath[512], ltext[256];
static struct { const char *name; int on, run, span[2]; } leds[] = {   /* bits 0x01 to 0x20 of the LED byte */
	{ "REC" }, { "ENTER" }, { "GOTO" }, { "HARMONIZER" }, { "SMOOTH" }, { "MMUTE" },
};

static const struct { const char *name; int row, bits; } keys[] = {
	{ "BPM_DEC", 0, 0x01 }, { "UP", 0, 0x02 }, { "SEARCH", 0, 0x04 }, { "BAR_SEARCH", 0, 0x04 }, { "ESC", 0, 0x08 },
	{ "BPM_INC", 0, 0x10 }, { "BPM_RES", 0, 0x11 }, { "MMUTE", 0, 0x20 }, { "HARMONIZER", 0, 0x40 }, { "ENTER", 0, 0x80 },
	{ "KEY_INC", 1, 0x01 }, { "GOTO", 1, 0x02 }, { "REC", 1, 0x04 }, { "PLAY", 1, 0x08 }, { "KEY_DEC", 1, 0x10 },
	{ "KEY_RES", 1, 0x11 }, { "DN", 1, 0x20 }, { "DOWN", 1, 0x20 }, { "DJ", 1, 0x40 }, { "SMOOTH", 1, 0x80 }, { "STOP", 2, 0x01 },
};

/* Next complete line appended to the control file, 0 if none yet. */
static int nextline(char *s, int n)
{
	FILE *f = fopen(ppath, "r");
	int ok = 0;
	if (!f) return 0;
	fseek(f, 0, SEEK_END);
	if (ftell(f) < poff) poff = 0;             /* the file was truncated */
	fseek(f, poff, SEEK_SET);
	if (fgets(s, n, f) && strchr(s, '\n')) { ok = 1; poff = ftell(f); }
	fclose(f);
	return ok;
}

/* Lines: KEY [long|N] (held 3 frames, long = 25, ESC long = 110, or N frames, then 3 frames
 * released), pot N V (frame byte 3-21), enc +N/-N, wait MS. */
static void pcmd(char *s)
{
	char w[32] = "", a[32] = "";
	int i, v = 0;
	if (sscanf(s, "%31s %31s %d", w, a, &v) < 1 || w[0] == '#') return;
	if (!strcasecmp(w, "pot")) { i = atoi(a); if (i >= 3 && i <= 21) pots[i] = v; return; }
	if (!strcasecmp(w, "enc")) { enc += atoi(a); return; }
	if (!strcasecmp(w, "wait")) { waitto = now() + atoi(a); return; }
	for (i = 0; i < (int)(sizeof keys / sizeof keys[0]); i++)
		if (!strcasecmp(w, keys[i].name) || ((w[0] | 32) == 'k' && !strcasecmp(w + 1, keys[i].name))) {
			memset(kb, 0, 3);
			kb[keys[i].row] = keys[i].bits;
			hold = !strcasecmp(a, "long") ? (keys[i].bits == 0x08 && !keys[i].row ? 110 : 25) : atoi(a) > 0 ? atoi(a) : 3;
			rel = 3;
			return;
		}
}

static void panelframe(unsigned char *r)
{
	char s[256];
	int e;
	while (!hold && !rel && now() >= waitto && nextline(s, sizeof s)) pcmd(s);
	memcpy(r, pots, 24);
	if (hold) { hold--; memcpy(r, kb, 3); }
	else if (rel) rel--;
	e = enc > 127 ? 127 : enc < -127 ? -127 : enc;
	r[22] = (unsigned char)e;
	enc -= e;
}

/* Per LED: frames in its state and its last dark and lit spans. Writes the file when a line changes:
 * "NAME on", "NAME off", or "NAME blink LIT/DARK" (its last spans in frames) while the two spans and
 * the frames since its last change are all under 50. */
static void ledframe(unsigned char v)
{
	char s[256], n[520], *t = s;
	FILE *f;
	int i;
	for (i = 0; i < 6; i++) {
		if ((v >> i & 1) != leds[i].on) { leds[i].span[leds[i].on] = leds[i].run; leds[i].on ^= 1; leds[i].run = 0; }
		leds[i].run++;
		if (leds[i].run < 50 && leds[i].span[0] && leds[i].span[0] < 50 && leds[i].span[1] && leds[i].span[1] < 50)
			t += sprintf(t, "%s blink %d/%d\n", leds[i].name, leds[i].span[1], leds[i].span[0]);
		else t += sprintf(t, "%s %s\n", leds[i].name, leds[i].on ? "on" : "off");
	}
	if (!strcmp(s, ltext)) return;
	strcpy(ltext, s);
	snprintf(n, sizeof n, "%s.new", lpath);
	if ((f = fopen(n, "w"))) { fputs(ltext, f); fclose(f); rename(n, lpath); }
}

static void pbyte(unsigned char b)
{
	unsigned char r[24];
	int need, i, sum = 0;
	pin[pn++] = b;
	need = pin[0] == 0x5A ? 3 : pin[0] == 0xDD ? 2 : pin[0] == 0xCC ? 4 : pin[0] == 0xEE ? 7 : pin[0] == 0xAA ? 11 : 1;
	if (pn < need) return;
	pn = 0;
	if (pin[0] == 0x5A) { ledframe(pin[1]); panelframe(r); qput(&pq, r, 24); }
	else if (pin[0] == 0xDD) {
		time_t t = time(0) + rtcoff;
		struct tm tm;
		gmtime_r(&t, &tm);
		r[0] = tm.tm_year % 100; r[1] = tm.tm_mon + 1; r[2] = tm.tm_mday;
		r[3] = tm.tm_hour; r[4] = tm.tm_min; r[5] = tm.tm_sec;
		for (i = 0; i < 6; i++) sum += r[i];
		r[6] = 0xFF - sum;
		qput(&pq, r, 7);
	} else if (pin[0] == 0xCC) {
		r[0] = 0xCC; r[1] = 7;
		for (i = 0; i < 7; i++) sum += r[2 + i] = code[i];
		r[9] = 0xFF - sum;
		qput(&pq, r, 10);
	} else if (pin[0] == 0xEE) {             /* set RTC: yy mm dd hh mi */
		struct tm tm = { 0 };
		tm.tm_year = pin[1] + 100; tm.tm_mon = pin[2] - 1; tm.tm_mday = pin[3]; tm.tm_hour = pin[4]; tm.tm_min = pin[5];
		rtcoff = timegm(&tm) - time(0);
		qput(&pq, pin, 1);
	} else if (pin[0] == 0xAA) {             /* set device code */
		memcpy(code, pin + 3, 7);
		qput(&pq, pin, 1);
	}
}

int open_keyb_com(int baud)
{
	const char *p = getenv("RENNORO_PANEL"), *c = getenv("RENNORO_PANEL_CODE"), *l = getenv("RENNORO_LEDS");
	FILE *f;
	int i;
	(void)baud;
	LOCK;
	snprintf(ppath, sizeof ppath, "%s", p && *p ? p : "/tmp/rennoro/panel.txt");
	snprintf(lpath, sizeof lpath, "%s", l && *l ? l : "/tmp/rennoro/leds.txt");
	ltext[0] = 0;
	for (i = 0; i < 7; i++) code[i] = c && strlen(c) == 7 ? c[i] - '0' : 0;
	poff = 0;
	if ((f = fopen(ppath, "r"))) { fseek(f, 0, SEEK_END); poff = ftell(f); fclose(f); }   /* only new lines count */
	UNLOCK;
	return 1;
}

void close_keyb_com(void) {}
int write_byte_keyboard(unsigned char b) { LOCK; pbyte(b); UNLOCK; return 1; }
int read_buffer_keyboard(unsigned char *b, int n) { int r; LOCK; r = qget(&pq, b, n); UNLOCK; return r; }
int purge_keyb_com(void) { LOCK; pq.n = 0; UNLOCK; return 1; }

/* ------------------------------------------------------------------ Wi-Fi module */

static Q wq;
static char win[300];
static int wn;

static void wbyte(unsigned char c)
{
	char r[400], *s = win + 2, *e;
	if (c != '\r') { if (wn < (int)sizeof win - 1) win[wn++] = c; return; }
	win[wn] = 0;
	wn = 0;
	if (strncmp(win, "AT", 2)) return;
	if (!strncmp(s, "+S.HTTP", 7)) strcpy(r, "\r\nERROR: no network\r\n");
	else if ((!strncmp(s, "+S.STS=", 7) || !strncmp(s, "+S.GCFG=", 8) || !strncmp(s, "+S.PEERS=", 9)) && (e = strchr(s, '='))) {
		char *k;
		for (k = ++e; *k; k++) if (*k == ',') *k = '.';
		snprintf(r, sizeof r, "#  %s = %s\r\n\r\nOK\r\n", e, !strcmp(e, "wifi_state") ? "5" : strstr(e, "ipaddr") ? "0.0.0.0" : "0");
	} else strcpy(r, "\r\nOK\r\n");          /* AT, +S.SCAN (no BSS found), settings */
	qput(&wq, r, strlen(r));
}

int open_wifi_com(int baud) { (void)baud; LOCK; wq.n = wn = 0; UNLOCK; return 1; }
int close_wifi_com(void) { return 1; }
int set_wifi_timeout(int a, int b) { (void)a; (void)b; return 1; }
void enable_send_wifi(void) {}
void disable_send_wifi(void) {}
int purge_wifi_com(void) { LOCK; wq.n = 0; UNLOCK; return 1; }
int write_byte_wifi(unsigned char b) { LOCK; wbyte(b); UNLOCK; return 1; }

int write_wifi_buffer(unsigned char *b, int n, int off)
{
	int i;
	LOCK;
	for (i = 0; i < n; i++) wbyte(b[off + i]);
	UNLOCK;
	return n;
}

int read_buffer_wifi(unsigned char *b, int n) { int r; LOCK; r = qget(&wq, b, n); UNLOCK; return r; }

int read_wifi_byte(void)
{
	unsigned char c;
	int r;
	LOCK;
	r = qget(&wq, &c, 1) ? c : -1;
	UNLOCK;
	return r;
}
