/* Stand-in for Extract.dll, the maker's native song library bound by ExtractInterface.cs (built as
 * libExtract.so, which Mono finds for DllImport("Extract.dll")). A small replacement doing the real
 * work on standard files:
 * - the fast song db: 1000-byte song records in memory, internal songs first and external ones
 *   (setExtSongs/insertSongInfo(ext)) at the end, with the searches by field (SEARCH_FAST_DB_MODE);
 * - song info from the file: MIDI/KAR (the program's FF 4B tags, KAR @T lines, else the first track's
 *   name; tempo, key, length, markers) and MP3 (ID3v2/ID3v1 tags, length from the bit rate);
 * - Standard MIDI and KAR files: TPQN, tempo, bars and beats, lyrics lines and syllables (FF05 lyrics,
 *   or KAR FF01 text with / and \ breaks), FF06 markers, chords from XF chord events or chord-shaped
 *   text events outside the lyrics, the track table of the MIDI editor (per channel), GS effects,
 *   and the settings the program saves in the song as its own system-exclusive messages (MidiRW:
 *   track settings, delta key and bpm, delay and reverb), read back into the editor's table;
 * - MP3: frame header bit rate, data offset, silent lead-in frames, lyrics from ID3 SYLT/USLT and the
 *   plain Lyrics3 block that EditTextForm2.saveMp3Std writes (MP3 ticks are 1/100 s), the ID3v1
 *   genre;
 * - chord formatting with transposition, standard (C D E) or Italian (Do Re Mi) names.
 * What only goes to the sound board is filled plainly: the normalized buffer is the MIDI file itself,
 * the MFI record holds TPQN at 10, the stream record the tempo in us at 0 and the bpm at 4, the
 * MIDI info the bars at 20 and the last tick at 28; the two position tables hold each bar's first
 * tick and its time in ms. The proprietary MF3/MF4/MF5 files are refused (loadingError 3).
 * getNormalizedSongBuffer and getLengthNormalizedSongBuffer are declared but never called: left out. */
#define _GNU_SOURCE
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include <dirent.h>
#include <pthread.h>
#include <sys/stat.h>

typedef unsigned char u8;

/* Records read by ExtractInterface with Marshal.Copy */
typedef struct { char text[44]; uint32_t tick; } TextRec;
typedef struct { u8 off, pad; int16_t row; uint32_t tick; } SylRec;
typedef struct { char name[12]; int32_t tick, pad; } ChordRec;
typedef struct { char name[16]; int16_t bar, pad; int32_t tick; char pad2[8]; } MarkRec;
typedef struct { uint16_t bar, beat; uint32_t tick; } PosRec;
_Static_assert(sizeof(TextRec) == 48 && sizeof(SylRec) == 8 && sizeof(ChordRec) == 20 &&
	sizeof(MarkRec) == 32 && sizeof(PosRec) == 8, "record sizes");

typedef struct { void *p; int n, cap; } Vec;
#define AT(v, T, i) (((T *)(v).p)[i])

static void *vadd(Vec *v, size_t sz)
{
	if (v->n == v->cap) {
		v->cap = v->cap ? v->cap * 2 : 64;
		v->p = realloc(v->p, v->cap * sz);
	}
	void *e = (char *)v->p + (size_t)v->n++ * sz;
	memset(e, 0, sz);
	return e;
}

static void vfree(Vec *v) { free(v->p); memset(v, 0, sizeof *v); }

/* One MIDI event; d points into the caller's buffer, so events never outlive a call. */
typedef struct { uint32_t tick, seq, len; uint16_t trk; u8 st, type; const u8 *d; } Ev;
typedef struct { uint32_t tick, us; } Tempo;
typedef struct { uint32_t tick; int nn, dd; } TSig;

typedef struct {
	Vec ev, tempo, tsig, text, syl, chord, mark, pos, bars, barms;
	int tpqn, fmt, ntrk, row, brk, bpm, hasMark;
	uint32_t total, us0, ms;
	char title[130], artist[130], author[130], genre[130], key[24];
} Song;

static void song_free(Song *s)
{
	Vec *v[] = {&s->ev, &s->tempo, &s->tsig, &s->text, &s->syl, &s->chord, &s->mark, &s->pos, &s->bars, &s->barms};
	for (int i = 0; i < 10; i++) vfree(v[i]);
	memset(s, 0, sizeof *s);
	s->row = -1;
}

static pthread_mutex_t mx = PTHREAD_MUTEX_INITIALIZER;
#define LOCK pthread_mutex_lock(&mx)
#define UNLOCK pthread_mutex_unlock(&mx)

static Song cur = {.row = -1};          /* the last normalized song, read by the getters */
static u8 mfi[84], minfo[19366], mstream[44], dbs[576], initv[352], insv[16], notes[17600];
static uint32_t efx;
static int normLen, loadErr, destSize = 524288;

static uint32_t be32(const u8 *p) { return (uint32_t)p[0] << 24 | p[1] << 16 | p[2] << 8 | p[3]; }
static int be16(const u8 *p) { return p[0] << 8 | p[1]; }
static uint32_t syncsafe(const u8 *p) { return (p[0] & 127) << 21 | (p[1] & 127) << 14 | (p[2] & 127) << 7 | (p[3] & 127); }
static void le16(u8 *p, int v) { p[0] = v; p[1] = v >> 8; }
static void le32(u8 *p, uint32_t v) { p[0] = v; p[1] = v >> 8; p[2] = v >> 16; p[3] = v >> 24; }
static int up(int c) { c &= 255; return (c >= 'a' && c <= 'z') || (c >= 0xE0 && c != 0xF7 && c != 0xFF) ? c - 32 : c; }

static void scopy(char *dst, const void *src, int n, int max)
{
	if (n > max - 1) n = max - 1;
	memcpy(dst, src, n);
	dst[n] = 0;
}

/* ---------------------------------------------------------------- chords */

static const char STDL[] = "CDEFGAB";
static const char *ITA7[7] = {"Do", "Re", "Mi", "Fa", "Sol", "La", "Si"};
static const int SEMI7[7] = {0, 2, 4, 5, 7, 9, 11};
static const char *STD12[12] = {"C", "C#", "D", "Eb", "E", "F", "F#", "G", "Ab", "A", "Bb", "B"};
static const char *ITA12[12] = {"Do", "Do#", "Re", "Mib", "Mi", "Fa", "Fa#", "Sol", "Lab", "La", "Sib", "Si"};

/* A note name at s (C..B, or Do..Si in any case), with # or b: its length, 0 if none. */
static int noteparse(const char *s, int *l, int *a)
{
	int i, n = 0;
	for (i = 0; i < 7; i++) {
		n = strlen(ITA7[i]);
		/* "Fadd9" and "Faug" are F chords, not Fa */
		if (!strncasecmp(s, ITA7[i], n) && !(i == 3 && (!strncmp(s + 2, "dd", 2) || !strncmp(s + 2, "ug", 2))))
			break;
	}
	if (i == 7) {
		const char *p = s[0] ? strchr(STDL, s[0]) : NULL;
		if (!p) return 0;
		i = p - STDL;
		n = 1;
	}
	*l = i;
	*a = 0;
	if (s[n] == '#') { *a = 1; n++; }
	else if (s[n] == 'b') { *a = -1; n++; }
	return n;
}

static void notename(int l, int a, int tr, int std, char *o)
{
	if (!tr) {
		if (std) { o[0] = STDL[l]; o[1] = 0; }
		else strcpy(o, ITA7[l]);
		if (a) strcat(o, a > 0 ? "#" : "b");
		return;
	}
	int pc = ((SEMI7[l] + a + tr) % 12 + 12) % 12;
	strcpy(o, std ? STD12[pc] : ITA12[pc]);
}

/* Root (and /bass) transposed by tr semitones and named in standard or Italian notation, the rest kept. */
static int chordfmt(const char *in, int tr, int std, char *out, int max)
{
	char buf[96], nm[8];
	int l, a, bl, ba, bn = 0, n = noteparse(in, &l, &a);
	if (!n) return 0;
	const char *rest = in + n, *sl = strrchr(rest, '/');
	if (!(sl && (bn = noteparse(sl + 1, &bl, &ba)) && !sl[1 + bn])) sl = NULL;
	notename(l, a, tr, std, buf);
	int k = strlen(buf), sfx = sl ? (int)(sl - rest) : (int)strlen(rest);
	if (sfx > 60) sfx = 60;
	memcpy(buf + k, rest, sfx);
	buf[k + sfx] = 0;
	if (sl) {
		notename(bl, ba, tr, std, nm);
		strcat(buf, "/");
		strcat(buf, nm);
	}
	snprintf(out, max, "%s", buf);
	return 1;
}

/* A text that reads as a chord name: a note, then chord tokens, maybe a /bass note. */
static int chordlike(const char *s)
{
	static const char *tok[] = {"maj", "min", "dim", "aug", "sus", "add", "no", "M", "m", "b", "#", "+", "-", "(", ")", "/", "o", 0};
	int l, a, t, k, n = noteparse(s, &l, &a);
	if (!n || strlen(s) > 10) return 0;
	for (const char *p = s + n; *p; ) {
		if (*p >= '0' && *p <= '9') { p++; continue; }
		if (*p == '/' && (k = noteparse(p + 1, &l, &a)) && !p[1 + k]) return 1;
		for (t = 0; tok[t] && strncmp(p, tok[t], strlen(tok[t])); t++) ;
		if (!tok[t]) return 0;
		p += strlen(tok[t]);
	}
	return 1;
}

/* A text event taken as a chord; strict (inside KAR lyrics, where "A" or "Do" are words): only a
 * standard note name with a digit, #, b, / or ( after it. */
static int textchord(const u8 *d, int len, int strict)
{
	char c[11];
	int l, a, n;
	if (len > 10 || !len) return 0;
	scopy(c, d, len, sizeof c);
	n = noteparse(c, &l, &a);
	return chordlike(c) && (!strict || ((n == 1 || c[1] == '#' || c[1] == 'b') && strpbrk(c + 1, "0123456789#b/(")));
}

/* A KAR FF01 text that counts towards choosing the lyrics track: no @ header, no chord name. */
static int kartext(const Ev *e)
{
	return e->st == 0xFF && e->type == 1 && e->len && e->d[0] != '@' && !textchord(e->d, e->len, 0);
}

int FormatChords(u8 *e, int transpose, int standard)
{
	char in[26], out[25];
	scopy(in, e, strnlen((char *)e, 25), sizeof in);
	if (!chordfmt(in, transpose, standard, out, sizeof out)) return 0;
	memcpy(e, out, strlen(out) + 1);
	return 1;
}

void translateChordITA(u8 *s)
{
	char in[21], out[20];
	scopy(in, s, strnlen((char *)s, 20), sizeof in);
	if (chordfmt(in, 0, 0, out, sizeof out)) memcpy(s, out, strlen(out) + 1);
}

/* ---------------------------------------------------------------- lyrics lines and syllables */

/* Appends a piece of text sung from tick to the current row (a new one after a break or when
 * full), and a syllable record counting the row's non-space characters coloured so far. */
static void lyr_flush(Song *s, const char *seg, int n, uint32_t tick)
{
	TextRec *L;
	if (s->row >= 0 && !s->brk && strlen(AT(s->text, TextRec, s->row).text) + n > 42) s->brk = 1;
	if (s->row < 0 || s->brk) {
		while (n && seg[0] == ' ') { seg++; n--; }
		if (!n) return;
		L = vadd(&s->text, sizeof *L);
		L->tick = tick;
		s->row = s->text.n - 1;
		s->brk = 0;
	}
	L = &AT(s->text, TextRec, s->row);
	int l = strlen(L->text), k = 0, before = 0;
	if (l + n > 42) n = 42 - l;
	for (int i = 0; i < l; i++) before += L->text[i] != ' ';
	memcpy(L->text + l, seg, n);
	for (int i = 0; L->text[i]; i++) k += L->text[i] != ' ';
	if (k == before) return;
	SylRec *y = vadd(&s->syl, sizeof *y);
	y->off = k > 126 ? 126 : k;
	y->row = s->row;
	y->tick = tick;
}

/* One lyric event: \r and \n break the row, and so do / and \ in MIDI (KAR) text. */
static void lyr_add(Song *s, const u8 *t, int n, uint32_t tick, int slash)
{
	char seg[64];
	int m = 0;
	for (int i = 0; i < n; i++) {
		u8 c = t[i];
		if (c == '\r' || c == '\n' || (slash && (c == '/' || c == '\\'))) {
			if (m) lyr_flush(s, seg, m, tick);
			m = 0;
			s->brk = 1;
		} else if (c >= 32 && m < 63)
			seg[m++] = c;
	}
	if (m) lyr_flush(s, seg, m, tick);
}

/* A whole row with its own tick (MP3 line lyrics, unsynced ones at 0xFFFFFFFF). */
static void line_add(Song *s, const char *t, int n, uint32_t tick)
{
	while (n && (t[n - 1] == '\r' || t[n - 1] == ' ')) n--;
	if (n <= 0) return;
	TextRec *L = vadd(&s->text, sizeof *L);
	scopy(L->text, t, n, 43);
	L->tick = tick;
}

/* ---------------------------------------------------------------- Standard MIDI files */

static int vlq(const u8 *b, uint32_t *q, uint32_t end, uint32_t *v)
{
	*v = 0;
	for (int i = 0; i < 4; i++) {
		if (*q >= end) return 0;
		u8 c = b[(*q)++];
		*v = *v << 7 | (c & 127);
		if (!(c & 128)) return 1;
	}
	return 0;
}

static int smf_start(const u8 *b, int len)
{
	if (len >= 12 && !memcmp(b, "RIFF", 4))   /* RMID wrapper */
		for (int i = 12; i + 4 <= len && i < 64; i++)
			if (!memcmp(b + i, "MThd", 4)) return i;
	return 0;
}

static int evcmp(const void *x, const void *y)
{
	const Ev *a = x, *b = y;
	return a->tick != b->tick ? (a->tick < b->tick ? -1 : 1) : (a->seq < b->seq ? -1 : a->seq > b->seq);
}

/* Reads all tracks into s->ev sorted by tick. 0 = ok, else the loading error:
 * 1 not a MIDI file, 2 broken MIDI file, 3 proprietary MF3/MF4/MF5 file. */
static int parse_smf(Song *s, const u8 *b, int len)
{
	if (len >= 4 && !memcmp(b, "_MF", 3) && b[3] >= '3' && b[3] <= '5') return 3;
	int o = smf_start(b, len);
	b += o;
	len -= o;
	if (len < 14 || memcmp(b, "MThd", 4)) return 1;
	uint32_t hl = be32(b + 4), p = 8 + hl, seq = 0;
	s->fmt = be16(b + 8);
	s->ntrk = be16(b + 10);
	s->tpqn = be16(b + 12);
	if (hl < 6 || hl > (uint32_t)len || s->fmt > 2 || !s->tpqn || (s->tpqn & 0x8000)) return 2;
	int t = 0;
	while (t < s->ntrk && p + 8 <= (uint32_t)len) {
		uint32_t cl = be32(b + p + 4), end = p + 8 + cl, q = p + 8, tick = 0, v;
		if (cl > (uint32_t)len || end > (uint32_t)len) end = len;
		if (memcmp(b + p, "MTrk", 4)) { p = end; continue; }
		u8 rs = 0;
		while (q < end) {
			if (!vlq(b, &q, end, &v) || q >= end) break;
			tick += v;
			u8 c = b[q];
			if (c & 0x80) q++;
			else if (rs) c = rs;
			else return 2;
			Ev e = {tick, seq++, 0, t, c, 0, 0};
			if (c == 0xFF) {
				if (q >= end) break;
				e.type = b[q++];
				if (!vlq(b, &q, end, &v) || v > end - q) break;
			} else if (c == 0xF0 || c == 0xF7) {
				rs = 0;
				if (!vlq(b, &q, end, &v) || v > end - q) break;
			} else if (c < 0xF0) {
				rs = c;
				v = (c & 0xE0) == 0xC0 ? 1 : 2;
				if (v > end - q) break;
			} else
				return 2;
			e.d = b + q;
			e.len = v;
			q += v;
			*(Ev *)vadd(&s->ev, sizeof e) = e;
			if (c == 0xFF && e.type == 0x2F) break;
		}
		p = end;
		t++;
	}
	if (!t) return 2;
	qsort(s->ev.p, s->ev.n, sizeof(Ev), evcmp);
	return 0;
}

static uint32_t tick2ms(Song *s, uint32_t t)
{
	double ms = 0, us = 500000;
	uint32_t lt = 0;
	for (int i = 0; i < s->tempo.n && AT(s->tempo, Tempo, i).tick < t; i++) {
		ms += (AT(s->tempo, Tempo, i).tick - lt) * us / (1000.0 * s->tpqn);
		lt = AT(s->tempo, Tempo, i).tick;
		us = AT(s->tempo, Tempo, i).us;
	}
	return (uint32_t)(ms + (t - lt) * us / (1000.0 * s->tpqn));
}

static const char *KMAJ[15] = {"Cb", "Gb", "Db", "Ab", "Eb", "Bb", "F", "C", "G", "D", "A", "E", "B", "F#", "C#"};
static const char *KMIN[15] = {"Ab", "Eb", "Bb", "F", "C", "G", "D", "A", "E", "B", "F#", "C#", "G#", "D#", "A#"};
/* XF chord types 0..33 (34 = no chord) */
static const char *XFT[34] = {"", "6", "M7", "M7(#11)", "add9", "M9", "6/9", "aug", "m", "m6", "m7", "m7(b5)",
	"madd9", "m9", "m11", "mM7", "mM7(9)", "dim", "dim7", "7", "7sus4", "7(b5)", "9", "7(#11)", "13", "7(b9)",
	"7(b13)", "7(#9)", "M7aug", "7aug", "", "5", "sus4", "sus2"};

static int xfnote(int cr, char *o)
{
	int l = (cr & 15) - 1, a = (cr >> 4) - 3;
	if (l < 0 || l > 6 || a < -3 || a > 3) return 0;
	*o++ = STDL[l];
	for (; a > 0; a--) *o++ = '#';
	for (; a < 0; a++) *o++ = 'b';
	*o = 0;
	return 1;
}

static void add_chord(Song *s, const char *name, uint32_t tick)
{
	ChordRec *c = vadd(&s->chord, sizeof *c);
	scopy(c->name, name, strlen(name), 11);
	c->tick = tick;
}

/* Maps, info and lists of a parsed file. full: also lyrics, chords and the board/editor tables. */
static void analyze(Song *s, int full)
{
	Ev *E = s->ev.p;
	int n = s->ev.n, i, nT = 0, lt = -1, ltype = 0, tags = 0, ubpm = 0;
	char tname[130] = "", kt[2][130] = {"", ""};
	int prg[16] = {0}, used[16] = {0}, seen[16] = {0}, rev[4] = {64, 4, 64, 2};   /* GS reverb level/macro, chorus level/macro */
	int dkey = 0, dbpm = 0, own = 0;     /* own: the rev[] values the program's messages set */
	const u8 *sx[16] = {0};              /* the program's track settings message of each channel */
	/* first values kept per channel: volume, pan, bank, chorus, reverb, release, cutoff, resonance, decay */
	static const u8 ccs[9] = {7, 10, 0, 93, 91, 72, 74, 71, 75}, ccoff[9] = {2, 3, 4, 6, 7, 14, 15, 16, 17};
	static const u8 gsa[4] = {0x33, 0x30, 0x3A, 0x38};   /* GS 40 01 xx: reverb level, macro, chorus level, macro */
	for (i = 0; i < n; i++) {
		Ev *e = &E[i];
		const u8 *d = e->d;
		if (e->tick > s->total) s->total = e->tick;
		if (e->st != 0xFF) continue;
		if (e->type == 0x51 && e->len >= 3) {
			Tempo *t = vadd(&s->tempo, sizeof *t);
			t->tick = e->tick;
			t->us = d[0] << 16 | d[1] << 8 | d[2];
			if (!t->us) t->us = 500000;
		} else if (e->type == 0x58 && e->len >= 2) {
			TSig *t = vadd(&s->tsig, sizeof *t);
			t->tick = e->tick;
			t->nn = d[0] ? d[0] : 4;
			t->dd = d[1] > 6 ? 2 : d[1];
		} else if (e->type == 0x59 && e->len >= 2 && !s->key[0] && (int8_t)d[0] >= -7 && (int8_t)d[0] <= 7)
			snprintf(s->key, sizeof s->key, "%s%s", (d[1] ? KMIN : KMAJ)[(int8_t)d[0] + 7], d[1] ? "m" : "");
		else if (e->type == 3 && e->trk == 0 && !tname[0])
			scopy(tname, d, e->len, sizeof tname);
		else if (e->type == 1 && e->len > 2 && d[0] == '@' && d[1] == 'T' && nT < 2)
			scopy(kt[nT++], d + 2, e->len - 2, 130);
		else if (e->type == 0x4B && e->trk == 0 && e->len && d[0] < 6 && (0x2E >> d[0] & 1) && !(tags & 1 << d[0])) {
			/* MidiRW's tags, FF 4B len subtype text (trimmed): 1 genre, 2 artist, 3 author, 5 user bpm */
			char t[130], *dst[] = {0, s->genre, s->artist, s->author, 0, t};
			const u8 *p = d + 1;
			int l = e->len - 1;
			while (l && *p <= ' ') p++, l--;
			while (l && p[l - 1] <= ' ') l--;
			scopy(dst[d[0]], p, l, 130);
			if (d[0] == 5) ubpm = atoi(t);
			tags |= 1 << d[0];
		}
	}
	/* a file saved by the program (tags present) has its edited title as the first track's name */
	strcpy(s->title, (tags && tname[0]) || !kt[0][0] ? tname : kt[0]);
	if (!(tags & 4)) strcpy(s->artist, kt[1]);
	s->us0 = s->tempo.n ? AT(s->tempo, Tempo, 0).us : 500000;
	s->bpm = (60000000 + s->us0 / 2) / s->us0;
	s->ms = tick2ms(s, s->total);

	/* bars and beats from the time signatures (a change takes effect at the next bar) */
	uint32_t t = 0;
	int nn = 4, bl = s->tpqn, ti = 0;
	do {
		while (ti < s->tsig.n && AT(s->tsig, TSig, ti).tick <= t) {
			nn = AT(s->tsig, TSig, ti).nn;
			bl = (s->tpqn * 4) >> AT(s->tsig, TSig, ti).dd;
			if (bl < 1) bl = 1;
			ti++;
		}
		*(uint32_t *)vadd(&s->bars, 4) = t;
		for (int b = 0; b < nn; b++) {
			PosRec *p = vadd(&s->pos, sizeof *p);
			p->bar = s->bars.n - 1;
			p->beat = b;
			p->tick = t + b * bl;
		}
		t += nn * bl;
	} while (t < s->total && s->bars.n < 30000);

	if (full) {
		/* lyrics: the track with the most FF05 lyrics, else the one with most KAR FF01 text (chord
		 * names aside) */
		int *cnt = calloc(2 * (s->ntrk + 1), sizeof(int)), best = 0;
		for (i = 0; i < n; i++)
			if (E[i].trk < s->ntrk && ((E[i].st == 0xFF && E[i].type == 5 && E[i].len) || kartext(&E[i])))
				cnt[E[i].trk * 2 + (E[i].type == 5)]++;
		for (int k = 0; k < s->ntrk; k++) {
			if (cnt[k * 2 + 1] > best) { best = cnt[k * 2 + 1]; lt = k; ltype = 5; }
		}
		for (int k = 0; !best && k < s->ntrk; k++)
			if (cnt[k * 2] >= 8 && cnt[k * 2] > (lt < 0 ? 0 : cnt[lt * 2])) { lt = k; ltype = 1; }
		free(cnt);
		for (i = 0; i < 16; i++) prg[i] = -1;
		memset(initv, 0, sizeof initv);
		memset(notes, 0, sizeof notes);
		memset(dbs, 0, sizeof dbs);
		memset(insv, 0, sizeof insv);
		for (i = 0; i < 16 * 9; i++)
			if (ccs[i % 9]) initv[(i / 9) * 22 + ccoff[i % 9]] = 0xFF;
	}
	int bi = 0;
	for (i = 0; i < n; i++) {
		Ev *e = &E[i];
		const u8 *d = e->d;
		while (bi + 1 < s->bars.n && AT(s->bars, uint32_t, bi + 1) <= e->tick) bi++;
		if (e->st == 0xFF && e->type == 6) {
			MarkRec *m = vadd(&s->mark, sizeof *m);
			memcpy(m->name, d, e->len > 16 ? 16 : e->len);
			m->bar = bi;
			m->tick = e->tick;
			s->hasMark = 1;
		}
		if (!full) continue;
		if (e->st == 0xFF && (e->type == 1 || e->type == 5) && e->len) {
			int lyr = e->trk == lt && e->type == ltype;
			if (e->type == 1 && textchord(d, e->len, lyr)) {
				char c[11];
				scopy(c, d, e->len, sizeof c);
				add_chord(s, c, e->tick);
			} else if (lyr && !(ltype == 1 && d[0] == '@'))
				lyr_add(s, d, e->len, e->tick, 1);
		} else if (e->st == 0xFF && e->type == 0x7F && e->len >= 7 && d[0] == 0x43 && d[1] == 0x7B && d[2] == 1) {
			char c[24], b[8];
			if (d[4] < 34 && xfnote(d[3], c)) {
				strcat(c, XFT[d[4]]);
				if (d[5] != 0x7F && xfnote(d[5], b)) { strcat(c, "/"); strcat(c, b); }
				add_chord(s, c, e->tick);
			}
		} else if (e->st == 0xF0 && e->len >= 8 && !memcmp(d, "\0\x20\x24\0", 4)) {
			/* MidiRW: 1F track settings, 2F delta bpm, 3F delta key, 4F delay, 5F reverb (type, level);
			 * a signed value is written as its positive and its negative part */
			if (d[4] == 0x1F && e->len >= 27) sx[d[5] & 15] = d;
			else if (d[4] == 0x2F) dbpm = d[5] - d[6];
			else if (d[4] == 0x3F) dkey = d[5] - d[6];
			else if (d[4] == 0x4F || d[4] == 0x5F) {
				int k = d[4] == 0x5F ? 0 : 2;
				rev[k] = d[6];
				rev[k + 1] = d[5];
				own |= 3 << k;
			}
		} else if (e->st == 0xF0 && e->len >= 8 && d[0] == 0x41 && d[2] == 0x42 && d[3] == 0x12 && d[4] == 0x40 && d[5] == 1) {
			const u8 *p = memchr(gsa, d[6], 4);
			if (p && !(own >> (p - gsa) & 1)) rev[p - gsa] = d[7] & 127;
		} else if (e->st >= 0x80 && e->st < 0xF0) {
			int ch = e->st & 15, ty = e->st & 0xF0;
			if (ty == 0x90 && d[1]) {
				used[ch] = 1;
				if (bi < 550) notes[ch * 550 + bi] = 1;
			} else if (ty == 0xC0 && prg[ch] < 0)
				prg[ch] = d[0] & 127;
			else if (ty == 0xB0) {
				const u8 *p = memchr(ccs, d[0], 9);
				if (p && !(seen[ch] & 1 << (p - ccs))) {
					seen[ch] |= 1 << (p - ccs);
					initv[ch * 22 + ccoff[p - ccs]] = d[1] & 127;
				}
			}
		}
	}
	if (!full) {
		if (ubpm > 0) s->bpm = ubpm;   /* the info record's bpm; the board keeps the file's tempo */
		return;
	}
	for (i = 0; i < s->bars.n; i++) *(uint32_t *)vadd(&s->barms, 4) = tick2ms(s, AT(s->bars, uint32_t, i));
	efx = rev[2] | rev[3] << 8 | rev[0] << 16 | (uint32_t)rev[1] << 24;
	/* editor track table: one entry per channel */
	scopy((char *)dbs + 122, s->title, strlen(s->title), 32);
	scopy((char *)dbs + 154, s->author, strlen(s->author), 32);
	scopy((char *)dbs + 218, s->artist, strlen(s->artist), 32);
	scopy((char *)dbs + 250, s->genre, strlen(s->genre), 32);
	for (i = 0; i < 16; i++) {
		u8 *r = dbs + 286 + 18 * i, *v = initv + 22 * i;
		if (prg[i] < 0) prg[i] = 0;
		v[5] = prg[i];
		r[1] = used[i] ? prg[i] : 0xFF;
		r[2] = v[4];
		r[17] = i == 9;
		const u8 *x = sx[i];
		if (!x || r[1] == 0xFF) continue;
		r[0] = x[6];
		if (x[22] & 0x80) {                /* an instrument the user chose */
			r[1] = x[7] | 0x80;
			r[2] = x[8];
		}
		for (int k = 0; k < 4; k++) le16(r + 4 + 2 * k, x[9 + 2 * k] - x[10 + 2 * k]);   /* volume, pan, reverb, chorus */
		r[12] = x[17];
		le16(r + 14, x[18] - x[19]);
		r[16] = x[20];
	}
	le16(dbs + 282, dkey);
	le16(dbs + 284, dbpm);
	memset(mfi, 0, sizeof mfi);
	le16(mfi + 8, s->fmt);
	le16(mfi + 10, s->tpqn);
	le16(mfi + 12, s->ntrk);
	memset(minfo, 0, sizeof minfo);
	le16(minfo + 20, s->bars.n);
	le16(minfo + 24, s->tpqn);
	le32(minfo + 28, s->total);
	le32(minfo + 32, s->ms);
	memset(mstream, 0, sizeof mstream);
	le32(mstream, s->us0);
	le16(mstream + 4, s->bpm);
	le16(mstream + 6, dbpm);
	le16(mstream + 10, dkey);
	le16(mstream + 12, s->tpqn);
}

int checkDLLOk(int chk) { return chk; }
void SetDestBufferSize(int val) { destSize = val; }
int loadingError(void) { return loadErr; }

int checkMidiSequence(const u8 *b, int size)
{
	Song s;
	song_free(memset(&s, 0, sizeof s));
	int r = parse_smf(&s, b, size);
	song_free(&s);
	if (r) loadErr = r;
	return r ? -r : 1;
}

int normalizeSequence(const u8 *src, u8 *dst, int len)
{
	LOCK;
	song_free(&cur);
	int r = parse_smf(&cur, src, len), o = smf_start(src, len);
	if (!r && len - o > destSize) r = 2;
	if (r) {
		song_free(&cur);
		loadErr = r;
		normLen = 0;
		UNLOCK;
		return 0;
	}
	analyze(&cur, 1);
	vfree(&cur.ev);
	memcpy(dst, src + o, len - o);
	normLen = len - o;
	UNLOCK;
	return normLen;
}

static int putv(u8 *o, uint32_t v)
{
	int n = 0;
	u8 t[5];
	do { t[n++] = v & 127; v >>= 7; } while (v);
	for (int i = 0; i < n; i++) o[i] = t[n - 1 - i] | (i < n - 1 ? 128 : 0);
	return n;
}

/* The song with its tracks as they were, without lyrics (mode bit 1 clear) and/or markers (bit 2
 * clear). The header says format 0: the callers make it format 1 as they count in the track they
 * append. */
int normalizeSequenceNoTxt(const u8 *src, u8 *dst, int len, int mode)
{
	Song s;
	song_free(memset(&s, 0, sizeof s));
	int r = parse_smf(&s, src, len), lt = -1, best = 0, f5 = 0;
	if (r) { loadErr = r; song_free(&s); return -1; }
	Ev *E = s.ev.p;
	uint32_t p = 14;
	int *cnt = calloc(s.ntrk + 1, sizeof(int));
	for (int i = 0; i < s.ev.n; i++) {
		f5 |= E[i].st == 0xFF && E[i].type == 5;
		if (kartext(&E[i]) && E[i].trk < s.ntrk && ++cnt[E[i].trk] > best) {
			best = cnt[E[i].trk];
			lt = E[i].trk;
		}
	}
	free(cnt);
	if (best < 8 || f5) lt = -1;           /* KAR text lyrics only where there are no FF05 lyrics */
	memcpy(dst, "MThd\0\0\0\6\0\0", 10);
	dst[10] = s.ntrk >> 8;
	dst[11] = s.ntrk;
	dst[12] = s.tpqn >> 8;
	dst[13] = s.tpqn;
	for (int t = 0; t < s.ntrk && r == 0; t++) {
		uint32_t h = p, last = 0, end = 0;
		memcpy(dst + p, "MTrk", 4);
		p += 8;
		for (int i = 0; i < s.ev.n && r == 0; i++) {
			Ev *e = &E[i];
			if (e->trk != t) continue;
			if (e->tick > end) end = e->tick;
			if (e->st == 0xFF && (e->type == 0x2F || (!(mode & 2) && e->type == 6) || (!(mode & 1) &&
				(e->type == 5 || (e->type == 1 && e->trk == lt && e->len && e->d[0] != '@' && !textchord(e->d, e->len, 1))))))
				continue;
			if (p + e->len + 24 > (uint32_t)destSize) { r = 2; break; }
			p += putv(dst + p, e->tick - last);
			last = e->tick;
			dst[p++] = e->st;
			if (e->st == 0xFF) dst[p++] = e->type;
			if (e->st >= 0xF0) p += putv(dst + p, e->len);
			memcpy(dst + p, e->d, e->len);
			p += e->len;
		}
		p += putv(dst + p, end - last);
		memcpy(dst + p, "\xFF\x2F\0", 3);
		p += 3;
		dst[h + 4] = (p - h - 8) >> 24;
		dst[h + 5] = (p - h - 8) >> 16;
		dst[h + 6] = (p - h - 8) >> 8;
		dst[h + 7] = p - h - 8;
	}
	song_free(&s);
	if (r) { loadErr = 2; return -1; }
	return p;
}

/* Getters of the last normalized song; an index out of range gives a zeroed record. */
static const void *item(Vec *v, int i, size_t sz)
{
	static const u8 zero[48];
	return i >= 0 && i < v->n ? (const u8 *)v->p + (size_t)i * sz : zero;
}

int getTextLines(void) { return cur.text.n; }
int getSylLines(void) { return cur.syl.n; }
int getChordLines(void) { return cur.chord.n; }
int getMarkerLines(void) { return cur.mark.n; }
int getNumPosBar(void) { return cur.pos.n; }
const void *getTextStruct(int i) { return item(&cur.text, i, sizeof(TextRec)); }
const void *getSylStruct(int i) { return item(&cur.syl, i, sizeof(SylRec)); }
const void *getChordsStruct(int i) { return item(&cur.chord, i, sizeof(ChordRec)); }
const void *getMarkersStruct(int i) { return item(&cur.mark, i, sizeof(MarkRec)); }
const void *getPosBarStructPtr(void) { return item(&cur.pos, 0, sizeof(PosRec)); }
const void *getTimeBarsPtr(void) { return item(&cur.bars, 0, 4); }
const void *getOffsetBarsPtr(void) { return item(&cur.barms, 0, 4); }
int getTimeBars(void) { return cur.bars.n * 4; }
int getOffsetBars(void) { return cur.barms.n * 4; }
const void *getMfiStruct(int i) { (void)i; return mfi; }
const void *getMidiInfoStruct(int i) { (void)i; return minfo; }
const void *getMidiStreamStruct(int i) { (void)i; return mstream; }
int getNormalizedSongLenBuffer(void) { return normLen; }
int getDbStructLen(void) { return sizeof dbs; }
const void *getDbStructPtr(void) { return dbs; }
int getDbStruct(u8 *p) { memcpy(p, dbs, sizeof dbs); return sizeof dbs; }
int getInitialTrackValuesLen(void) { return sizeof initv; }
const void *getInitialTrackValuesPtr(void) { return initv; }
int getInitialTrackValues(u8 *p) { memcpy(p, initv, sizeof initv); return sizeof initv; }
int getInitialInsertValuesLen(void) { return sizeof insv; }
const void *getInitialInsertValuesPtr(void) { return insv; }
int getInitialInsertValues(u8 *p) { memcpy(p, insv, sizeof insv); return sizeof insv; }
const void *getTrackNoteBuffer(void) { return notes; }
uint32_t seqReadInitialEfxs(void) { return efx; }

/* Mixer columns: 0 drums, 1 bass, 2 guitar, 3 keyboard, 4 orchestra, 5 wind (GM family = prg/8) */
int getInstrumentFamily(int prg, int bank)
{
	static const u8 fam[16] = {3, 3, 3, 2, 1, 4, 4, 5, 5, 5, 3, 4, 4, 2, 0, 4};
	(void)bank;
	return prg >= 0 && prg < 128 ? fam[prg / 8] : 0;
}

/* ---------------------------------------------------------------- MP3 */

typedef struct { int ver, layer, br, sr, len, spf, mono, prot; } Frame;
static Frame mp3f;
static int mp3len, mp3blank;

static int mp3hdr(const u8 *p, Frame *f)
{
	static const short br1[16] = {0, 32, 40, 48, 56, 64, 80, 96, 112, 128, 160, 192, 224, 256, 320, 0};
	static const short br2[16] = {0, 8, 16, 24, 32, 40, 48, 56, 64, 80, 96, 112, 128, 144, 160, 0};
	static const int sr[3] = {44100, 48000, 32000};
	int v = (p[1] >> 3) & 3, l = (p[1] >> 1) & 3, bi = p[2] >> 4, si = (p[2] >> 2) & 3;
	if (p[0] != 0xFF || (p[1] & 0xE0) != 0xE0 || v == 1 || !l || bi == 15 || si == 3) return 0;
	f->ver = v == 3 ? 1 : 2;
	f->layer = 4 - l;
	f->sr = sr[si] >> (v == 3 ? 0 : v == 2 ? 1 : 2);
	f->mono = (p[3] >> 6) == 3;
	f->prot = !(p[1] & 1);
	f->spf = v == 3 ? 1152 : 576;
	f->br = (v == 3 ? br1 : br2)[bi];
	f->len = f->layer == 3 && f->br ? f->spf / 8 * f->br * 1000 / f->sr + ((p[2] >> 1) & 1) : 0;
	return 1;
}

static int id3end(const u8 *b, int len)
{
	int o = 0;
	while (o + 10 <= len && !memcmp(b + o, "ID3", 3)) o += 10 + syncsafe(b + o + 6) + (b[o + 5] & 0x10 ? 10 : 0);
	return o;
}

/* The first Layer III frame followed by another (or by the buffer's end): its offset, or
 * -1 none found, -3 Layer I/II, -4 free format. *kb: kbit/s, the average one for a Xing VBR file. */
static int mp3find(const u8 *b, int len, Frame *f, int *kb)
{
	int o = id3end(b, len);
	for (int p = o; p + 4 <= len; p++) {
		Frame g;
		if (!mp3hdr(b + p, f)) continue;
		if (f->layer != 3 || !f->br) {
			if (p == o) return f->layer != 3 ? -3 : -4;
			continue;
		}
		if (p + f->len + 4 <= len && !(mp3hdr(b + p + f->len, &g) && g.layer == 3 && g.sr == f->sr)) continue;
		*kb = f->br;
		const u8 *x = b + p + 4 + (f->ver == 1 ? (f->mono ? 17 : 32) : (f->mono ? 9 : 17));
		if (x + 16 <= b + len && !memcmp(x, "Xing", 4) && (x[7] & 3) == 3) {
			double ms = (double)be32(x + 8) * f->spf * 1000 / f->sr;
			if (ms > 0 && be32(x + 12) * 8.0 / ms >= 8) *kb = be32(x + 12) * 8.0 / ms + 0.5;
		}
		return p;
	}
	return -1;
}

int normalizeMp3(const u8 *b, int len, u8 *ctrl)
{
	Frame f;
	int kb = 0, o = mp3find(b, len, &f, &kb);
	if (o < 0) return o == -1 ? 0 : o;
	LOCK;
	mp3f = f;
	mp3len = len;
	UNLOCK;
	memset(ctrl, 0, 100);
	le32(ctrl, kb);
	le32(ctrl + 4, f.sr);
	le32(ctrl + 8, o);
	ctrl[12] = f.mono ? 1 : 2;
	return kb;
}

static unsigned bits(const u8 *s, int pos, int n)
{
	unsigned v = 0;
	for (int i = 0; i < n; i++, pos++) v = v << 1 | ((s[pos >> 3] >> (7 - (pos & 7))) & 1);
	return v;
}

/* A frame with no Huffman data in any granule/channel (part2_3_length 0) is silence. */
static int silent(const u8 *p, const Frame *f)
{
	const u8 *s = p + 4 + (f->prot ? 2 : 0);
	int nch = f->mono ? 1 : 2;
	if (f->ver == 1) {
		for (int pos = 9 + (f->mono ? 5 : 3) + 4 * nch, i = 0; i < 2 * nch; i++, pos += 59)
			if (bits(s, pos, 12)) return 0;
	} else
		for (int pos = 8 + (f->mono ? 1 : 2), i = 0; i < nch; i++, pos += 63)
			if (bits(s, pos, 12)) return 0;
	return 1;
}

/* Bytes of silent frames from offset (the buffer last given to normalizeMp3). */
int Mp3BlankSize(const u8 *b, int offset)
{
	Frame g;
	int p = offset;
	LOCK;
	mp3blank = 0;
	while (p >= 0 && p + 40 <= mp3len && mp3hdr(b + p, &g) && g.layer == 3 && g.sr == mp3f.sr && g.len &&
		p + g.len <= mp3len && silent(b + p, &g)) {
		p += g.len;
		mp3blank++;
	}
	UNLOCK;
	return p - offset;
}

int Mp3BlankTime(void) { return mp3f.sr ? (int)((int64_t)mp3blank * mp3f.spf * 1000 / mp3f.sr) : 0; }

/* An ID3 string of encoding enc (0 Latin-1, 1 UTF-16 with BOM, 2 UTF-16BE, 3 UTF-8) as Latin-1
 * in out; returns the bytes used, terminator included. */
static int id3str(const u8 *s, int n, int enc, char *out, int max)
{
	int i = 0, o = 0, be = enc == 2;
	if (enc == 1 && n >= 2 && ((s[0] == 0xFE && s[1] == 0xFF) || (s[0] == 0xFF && s[1] == 0xFE))) {
		be = s[0] == 0xFE;
		i = 2;
	}
	while (i < n) {
		unsigned c;
		if (enc == 1 || enc == 2) {
			if (i + 1 >= n) { i = n; break; }
			c = be ? s[i] << 8 | s[i + 1] : s[i] | s[i + 1] << 8;
			i += 2;
		} else {
			c = s[i++];
			if (enc == 3 && c >= 0xC0) {
				int k = c >= 0xE0 ? (c >= 0xF0 ? 3 : 2) : 1;
				for (c &= 0x3F >> k; k-- && i < n; ) c = c << 6 | (s[i++] & 0x3F);
			}
		}
		if (!c) break;
		if (o < max - 1) out[o++] = c < 256 ? c : '?';
	}
	out[o] = 0;
	return i;
}

/* Tags of an ID3v2 block at b into s; the first SYLT and USLT frames into fr[0..1]/frn. */
static void id3(const u8 *b, int len, Song *s, const u8 **fr, int *frn)
{
	static const char *ids[] = {"TIT2TT2", "TPE1TP1", "TCONTCO", "TCOMTCM", "TKEYTKE", "TBPMTBP", "SYLTSLT", "USLTULT"};
	if (len < 10 || memcmp(b, "ID3", 3)) return;
	int v = b[3], hl = v == 2 ? 6 : 10, end = 10 + syncsafe(b + 6), p = 10;
	if (end > len) end = len;
	if ((b[5] & 0x40) && v > 2) p += v == 4 ? (int)syncsafe(b + 10) : 4 + (int)be32(b + 10);
	while (p + hl <= end && b[p]) {
		uint32_t sz = v == 2 ? (uint32_t)(b[p + 3] << 16 | b[p + 4] << 8 | b[p + 5]) : v == 4 ? syncsafe(b + p + 4) : be32(b + p + 4);
		const u8 *d = b + p + hl;
		if (sz > (uint32_t)(end - p - hl)) break;
		for (int k = 0; k < 8 && sz; k++) {
			if (memcmp(b + p, ids[k] + (v == 2 ? 4 : 0), v == 2 ? 3 : 4)) continue;
			char t[130], *dst[] = {s->title, s->artist, s->genre, s->author, s->key};
			if (k >= 6) {
				if (fr && !fr[k - 6]) { fr[k - 6] = d; frn[k - 6] = sz; }
				break;
			}
			id3str(d + 1, sz - 1, d[0], t, sizeof t);
			if (k == 5) s->bpm = atoi(t);
			else if (k == 2 && t[0] == '(' && strchr(t, ')')) scopy(s->genre, strchr(t, ')') + 1, strlen(strchr(t, ')') + 1), 130);
			else scopy(dst[k], t, strlen(t), k == 4 ? 24 : 130);
			break;
		}
		p += hl + sz;
	}
}

/* Lyrics of an MP3 (its first and last bytes) into the current text and syllable lists:
 * ID3 SYLT, else a timed Lyrics3 block, else ID3 USLT (unsynced rows). */
int getMp3Text(const u8 *b, int size)
{
	const u8 *fr[2] = {0, 0};
	int frn[2] = {0, 0};
	char seg[64];
	Song tags;
	song_free(memset(&tags, 0, sizeof tags));
	id3(b, size, &tags, fr, frn);
	LOCK;
	vfree(&cur.text);
	vfree(&cur.syl);
	cur.row = -1;
	cur.brk = 0;
	if (fr[0] && frn[0] > 6) {               /* SYLT: enc, lang, time format, type, descriptor, entries */
		const u8 *d = fr[0], *e = d + frn[0], *p = d + 6;
		int enc = d[0];
		double unit = d[4] == 1 && mp3f.sr ? mp3f.spf * 100.0 / mp3f.sr : 0.1;
		p += id3str(p, e - p, enc, seg, sizeof seg);
		while (p < e) {
			p += id3str(p, e - p, enc, seg, sizeof seg);
			if (p + 4 > e) break;
			lyr_add(&cur, (const u8 *)seg, strlen(seg), (uint32_t)(be32(p) * unit), 0);
			p += 4;
		}
	}
	const u8 *l3 = memmem(b, size, "LYRICSBEGIN", 11), *l3e = l3 ? memmem(l3, b + size - l3, "LYRICS200", 9) : NULL;
	for (const u8 *p = l3 ? l3 + 11 : NULL; !cur.text.n && p && p + 8 <= l3e; ) {
		int sz = atoi((char[6]){p[3], p[4], p[5], p[6], p[7], 0});
		if (sz < 0 || p + 8 + sz > l3e) break;
		if (!memcmp(p, "LYR", 3) && sz && p[8] == '[') {
			for (const u8 *q = p + 8, *e = p + 8 + sz; q < e; ) {
				const u8 *nl = memchr(q, '\n', e - q);
				if (!nl) nl = e;
				unsigned mm, ss, cc = 0, t = 0xFFFFFFFF;
				int k = 0;
				while (q < nl && *q == '[') {
					char st[16];
					const u8 *z = memchr(q, ']', nl - q);
					if (!z || z - q > 14) break;
					scopy(st, q + 1, z - q - 1, sizeof st);
					if (sscanf(st, "%u:%u%n", &mm, &ss, &k) == 2 && t == 0xFFFFFFFF) {
						if (st[k] == '.' || st[k] == ':') cc = atoi(st + k + 1);
						t = (mm * 60 + ss) * 100 + cc;
					}
					q = z + 1;
				}
				int row = cur.text.n;
				line_add(&cur, (const char *)q, nl - q, t);
				if (cur.text.n > row && t != 0xFFFFFFFF) {
					/* the row sung whole; saveMp3Std writes a row 200 ms before its first syllable */
					SylRec *y = vadd(&cur.syl, sizeof *y);
					y->off = 0x7F;
					y->row = row;
					y->tick = t + 20;
				}
				q = nl + 1;
			}
		}
		p += 8 + sz;
	}
	if (!cur.text.n && fr[1] && frn[1] > 4) {   /* USLT: enc, lang, descriptor, text */
		const u8 *d = fr[1], *e = d + frn[1], *p = d + 4;
		int enc = d[0];
		p += id3str(p, e - p, enc, seg, sizeof seg);
		char *t = malloc(e - p + 1);
		id3str(p, e - p, enc, t, e - p + 1);
		for (char *q = t, *nl; *q; q = nl + 1) {
			if (!(nl = strchr(q, '\n'))) nl = q + strlen(q) - 1;
			line_add(&cur, q, nl - q + (*nl != '\n'), 0xFFFFFFFF);
		}
		free(t);
	}
	int n = cur.text.n;
	UNLOCK;
	song_free(&tags);
	return n;
}

/* ---------------------------------------------------------------- song info */

/* Song record (1000 B): title@0 artist@130 genre@260 author@390 bpm@520 key@524 length@548
 * marker@552 format@556 (0 MIDI, 1 MP3) path@560 filename@800. */
static void put_info(u8 *r, Song *s, int format, uint32_t length)
{
	memset(r, 0, 560);
	scopy((char *)r, s->title, strlen(s->title), 130);
	scopy((char *)r + 130, s->artist, strlen(s->artist), 130);
	scopy((char *)r + 260, s->genre, strlen(s->genre), 130);
	scopy((char *)r + 390, s->author, strlen(s->author), 130);
	le32(r + 520, s->bpm);
	scopy((char *)r + 524, s->key, strlen(s->key), 24);
	le32(r + 548, length);
	r[552] = s->hasMark;
	le32(r + 556, format);
}

/* ID3v1 genres by number (the standard list and its common extension) */
static const char *GENRES[] = {"Blues", "Classic Rock", "Country", "Dance", "Disco", "Funk", "Grunge",
	"Hip-Hop", "Jazz", "Metal", "New Age", "Oldies", "Other", "Pop", "R&B", "Rap", "Reggae", "Rock", "Techno",
	"Industrial", "Alternative", "Ska", "Death Metal", "Pranks", "Soundtrack", "Euro-Techno", "Ambient",
	"Trip-Hop", "Vocal", "Jazz+Funk", "Fusion", "Trance", "Classical", "Instrumental", "Acid", "House", "Game",
	"Sound Clip", "Gospel", "Noise", "AlternRock", "Bass", "Soul", "Punk", "Space", "Meditative",
	"Instrumental Pop", "Instrumental Rock", "Ethnic", "Gothic", "Darkwave", "Techno-Industrial", "Electronic",
	"Pop-Folk", "Eurodance", "Dream", "Southern Rock", "Comedy", "Cult", "Gangsta", "Top 40", "Christian Rap",
	"Pop/Funk", "Jungle", "Native American", "Cabaret", "New Wave", "Psychadelic", "Rave", "Showtunes",
	"Trailer", "Lo-Fi", "Tribal", "Acid Punk", "Acid Jazz", "Polka", "Retro", "Musical", "Rock & Roll",
	"Hard Rock", "Folk", "Folk-Rock", "National Folk", "Swing", "Fast Fusion", "Bebob", "Latin", "Revival",
	"Celtic", "Bluegrass", "Avantgarde", "Gothic Rock", "Progressive Rock", "Psychedelic Rock",
	"Symphonic Rock", "Slow Rock", "Big Band", "Chorus", "Easy Listening", "Acoustic", "Humour", "Speech",
	"Chanson", "Opera", "Chamber Music", "Sonata", "Symphony", "Booty Bass", "Primus", "Porn Groove",
	"Satire", "Slow Jam", "Club", "Tango", "Samba", "Folklore", "Ballad", "Power Ballad", "Rhythmic Soul",
	"Freestyle", "Duet", "Punk Rock", "Drum Solo", "A capella", "Euro-House", "Dance Hall"};

/* tail: the file's last 128 bytes (ID3v1) or NULL; fsize: the file's size. */
static int info(const u8 *b, int len, const u8 *tail, long fsize, u8 *rec)
{
	Song s;
	Frame f;
	int r = 1, kb = 0, o;
	song_free(memset(&s, 0, sizeof s));
	if (len >= 4 && (!memcmp(b, "MThd", 4) || !memcmp(b, "RIFF", 4) || !memcmp(b, "_MF", 3))) {
		int e = parse_smf(&s, b, len);
		if (e) { loadErr = e; r = -1; }
		else {
			analyze(&s, 0);
			put_info(rec, &s, 0, s.ms / 1000);
		}
	} else if ((o = mp3find(b, len, &f, &kb)) >= 0 || len < 4 || !memcmp(b, "ID3", 3)) {
		id3(b, len, &s, NULL, NULL);
		if (!s.title[0] && tail && !memcmp(tail, "TAG", 3)) {
			for (int k = 0; k < 2; k++) {
				char *d = k ? s.artist : s.title;
				scopy(d, tail + 3 + 30 * k, 30, 31);
				for (int n = strlen(d); n && d[n - 1] == ' '; ) d[--n] = 0;
			}
		}
		if (!s.genre[0] && tail && !memcmp(tail, "TAG", 3) && tail[127] < sizeof GENRES / sizeof *GENRES)
			strcpy(s.genre, GENRES[tail[127]]);
		put_info(rec, &s, 1, kb > 0 && o >= 0 ? (uint32_t)((fsize - o) * 8 / kb) : 0);
	} else {
		loadErr = 1;
		r = -1;
	}
	song_free(&s);
	return r;
}

int GetSongInfo(const u8 *entry, int entryLength, u8 *sInfo, const char *nomeFile)
{
	(void)nomeFile;
	return info(entry, entryLength, entryLength >= 128 ? entry + entryLength - 128 : NULL, entryLength, sInfo);
}

#include "cepath.h"

/* Opens a device path ("\\/sdmemory/songs\\x.MID", "\\Hard Disk\\x.KAR") mapped by mappath. */
static FILE *openpath(const char *in)
{
	char p[4096];
	mappath(in, p, sizeof p);
	return fopen(p, "rb");
}

int GetSongInfoOpenFile(int entryLength, u8 *sInfo, const char *nomeFile)
{
	(void)entryLength;
	FILE *f = openpath(nomeFile);
	if (!f) return 0;
	fseek(f, 0, SEEK_END);
	long size = ftell(f), n = size < 0 ? 0 : size > 8 << 20 ? 8 << 20 : size;
	u8 *b = malloc(n + 1), tail[128];
	int tl = 0;
	fseek(f, 0, SEEK_SET);
	n = fread(b, 1, n, f);
	if (size >= 128 && !fseek(f, size - 128, SEEK_SET)) tl = fread(tail, 1, 128, f) == 128;
	fclose(f);
	int r = n > 0 ? info(b, n > 512 << 10 && memcmp(b, "MThd", 4) ? 512 << 10 : n, tl ? tail : NULL, size, sInfo) : 0;
	free(b);
	return r;
}

/* ---------------------------------------------------------------- fast song db */

static u8 **db;
static int dbN, dbCap, dbExt;

static int fld(int bit, int *sz)
{
	switch (bit) {
	case 1: *sz = 240; return 560;
	case 2: *sz = 130; return 0;
	case 4: *sz = 130; return 130;
	case 8: *sz = 200; return 800;
	default: *sz = 130; return 260;
	}
}

/* Upper case (Latin-1); for paths also \ as / with repeats and a trailing one dropped. */
static void norm(char *d, const void *src, int max, int path)
{
	const u8 *s = src;
	int n = 0;
	for (int i = 0; i < max && s[i] && n < 255; i++) {
		int c = up(s[i]);
		if (path && c == '\\') c = '/';
		if (!(path && c == '/' && n && d[n - 1] == '/')) d[n++] = c;
	}
	if (path && n && d[n - 1] == '/') n--;
	d[n] = 0;
}

static void db_ins(int at, const u8 *rec)
{
	if (dbN == dbCap) {
		dbCap = dbCap ? dbCap * 2 : 1024;
		db = realloc(db, dbCap * sizeof *db);
	}
	memmove(db + at + 1, db + at, (dbN - at) * sizeof *db);
	db[at] = malloc(1000);
	memcpy(db[at], rec, 1000);
	dbN++;
}

static void db_del(int i)
{
	if (i >= dbN - dbExt) dbExt--;
	free(db[i]);
	memmove(db + i, db + i + 1, (dbN - i - 1) * sizeof *db);
	dbN--;
}

static void db_clear(void)
{
	while (dbN) free(db[--dbN]);
	dbExt = 0;
}

/* Title-ordered place in the internal or the external part. */
static int db_place(const u8 *rec, int ext)
{
	int lo = ext ? dbN - dbExt : 0, hi = ext ? dbN : dbN - dbExt;
	char a[256], b[256];
	norm(a, rec, 130, 0);
	while (lo < hi) {
		int m = (lo + hi) / 2;
		norm(b, db[m], 130, 0);
		if (strcmp(b, a) <= 0) lo = m + 1;
		else hi = m;
	}
	return lo;
}

/* kind 0 contains, 1 starts with, 2 equals, in any field of mode; dir: only songs in that folder
 * (sub: or below it); pat NULL: every song of dir. Writes up to max int32 indexes. */
static int db_find(const char *pat, int mode, int kind, const char *dir, int sub, int32_t *out, int max)
{
	char p[256] = "", pp[256] = "", d[256], f[256];
	int n = 0, dl = 0, sz;
	if (pat) { norm(p, pat, 255, 0); norm(pp, pat, 255, 1); }
	if (dir) { norm(d, dir, 255, 1); dl = strlen(d); }
	for (int i = 0; i < dbN && n < max; i++) {
		u8 *r = db[i];
		if (dir) {
			norm(f, r + 560, 240, 1);
			if (strncmp(f, d, dl) || f[dl] != '/' || (!sub && strchr(f + dl + 1, '/'))) continue;
			if (!pat) { out[n++] = i; continue; }
		}
		for (int b = 1; b <= 16; b <<= 1) {
			if (!(mode & b)) continue;
			int o = fld(b, &sz);
			const char *q = b == 1 ? pp : p;
			norm(f, r + o, sz, b == 1);
			if (kind == 0 ? strstr(f, q) != NULL : kind == 1 ? !strncmp(f, q, strlen(q)) : !strcmp(f, q)) {
				out[n++] = i;
				break;
			}
		}
	}
	return n;
}

void CreateSongInfo(int n)
{
	LOCK;
	db_clear();
	if (n > dbCap) db = realloc(db, (dbCap = n) * sizeof *db);
	UNLOCK;
}

void ClearSongInfo(void)
{
	LOCK;
	db_clear();
	free(db);
	db = NULL;
	dbCap = 0;
	UNLOCK;
}

int addSongInfo(const u8 *rec) { LOCK; db_ins(dbN, rec); UNLOCK; return 1; }

int insertSongInfo(const u8 *rec, int ext)
{
	LOCK;
	db_ins(db_place(rec, ext), rec);
	if (ext) dbExt++;
	UNLOCK;
	return 1;
}

int getInfosItem(u8 *out, int n)
{
	LOCK;
	int ok = n >= 0 && n < dbN;
	if (ok) memcpy(out, db[n], 1000);
	else memset(out, 0, 1000);
	UNLOCK;
	return ok;
}

int getNumSongs(void) { return dbN; }
int getExtSongs(void) { return dbExt; }
void setExtSongs(int n) { LOCK; dbExt = n < 0 ? 0 : n > dbN ? dbN : n; UNLOCK; }

#define FIND(...) do { LOCK; int r_ = db_find(__VA_ARGS__, (int32_t *)result, 1000); UNLOCK; return r_; } while (0)
int findStringInFastSongDb(const char *pat, int mode, u8 *result) { FIND(pat, mode, 0, NULL, 0); }
int findExactStringFastSongDb(const char *pat, int mode, u8 *result) { FIND(pat, mode, 2, NULL, 0); }
int findPathFastSongDb(const char *dir, u8 *result) { FIND(NULL, 0, 0, dir, 0); }
int findStringInPathFastSongDb(const char *dir, const char *pat, int mode, u8 *result) { FIND(pat, mode, 0, dir, 1); }
int findStringInPathInitFastSongDb(const char *dir, const char *pat, int mode, u8 *result) { FIND(pat, mode, 1, dir, 1); }
int findInitInFastSongDb(u8 c, int mode, u8 *result)
{
	char s[2] = {c, 0};
	FIND(s, mode, 1, NULL, 0);
}

static void setf(u8 *r, int bit, const char *v)
{
	int sz, o = fld(bit, &sz);
	memset(r + o, 0, sz);
	scopy((char *)r + o, v, strlen(v), sz);
	if (bit == 1) {
		const char *b = v;
		for (const char *t = v; *t; t++)
			if (*t == '/' || *t == '\\') b = t + 1;
		setf(r, 8, b);
	}
}

int findAndChangeStringFastSongDb(const char *pat, int modeFind, const char *newVal, int modeChange)
{
	LOCK;
	int32_t *ix = malloc((dbN + 1) * sizeof *ix), n = db_find(pat, modeFind, 2, NULL, 0, ix, dbN);
	for (int i = 0; i < n; i++)
		for (int b = 1; b <= 16; b <<= 1)
			if (modeChange & b) setf(db[ix[i]], b, newVal);
	free(ix);
	UNLOCK;
	return n;
}

int deleteSongInFastSongDb(const char *path)
{
	LOCK;
	int32_t *ix = malloc((dbN + 1) * sizeof *ix), n = db_find(path, 1, 2, NULL, 0, ix, dbN);
	for (int i = n - 1; i >= 0; i--) db_del(ix[i]);
	free(ix);
	UNLOCK;
	return n;
}

int deleteSongExtFastSongDb(void)
{
	LOCK;
	int n = dbExt;
	while (dbExt) db_del(dbN - 1);
	UNLOCK;
	return n;
}

/* Gives the songs at path the new path, moving them to the external part when it is on the
 * USB drive (\Hard Disk), else to the internal part. */
int saveMoveFastSongDb(const char *path, const char *newPath)
{
	char np[256];
	LOCK;
	int32_t *ix = malloc((dbN + 1) * sizeof *ix), n = db_find(path, 1, 2, NULL, 0, ix, dbN);
	u8 *tmp = malloc(1000 * (n + 1));
	for (int i = n - 1; i >= 0; i--) {
		memcpy(tmp + 1000 * i, db[ix[i]], 1000);
		db_del(ix[i]);
	}
	norm(np, newPath, 255, 1);
	int ext = strstr(np, "/HARD DISK") != NULL;
	for (int i = 0; i < n; i++) {
		setf(tmp + 1000 * i, 1, newPath);
		db_ins(db_place(tmp + 1000 * i, ext), tmp + 1000 * i);
		dbExt += ext;
	}
	free(tmp);
	free(ix);
	UNLOCK;
	return n;
}
