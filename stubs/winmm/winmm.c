/*
 * Stand-in for the Windows MIDI API (winmm.dll) and, behind it, a plain Integra-7.
 * Built as libwinmm.so beside the program, where Mono's DllImport("winmm.dll") finds it.
 *
 * One MIDI Out and one MIDI In port, both named "INTEGRA-7". The module behind them keeps a
 * memory of its address map (every address reads 0 until written), answers RQ1 with DT1 on the
 * In port, stores DT1, selects Studio Sets and part tones from bank select + program change,
 * and takes the expansion load command. Its front panel is a line on standard input:
 * "write N" stores the temporary Studio Set as Studio Set N (STUDIO SET WRITE).
 * Every message it receives is logged as one line on standard error.
 */
#include <pthread.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/time.h>
#include <unistd.h>

typedef uint32_t MMRESULT;
typedef struct midihdr {
    unsigned char *lpData;
    uint32_t dwBufferLength;
    uint32_t dwBytesRecorded;
    uintptr_t dwUser;
    uint32_t dwFlags;
    struct midihdr *lpNext;
    uintptr_t reserved;
    uint32_t dwOffset;
    uintptr_t dwReserved[8];
} MIDIHDR;
typedef void (*MidiCallback)(void *handle, uint32_t msg, uintptr_t instance, uintptr_t p1, uintptr_t p2);

enum { NOERROR = 0, BADDEVICEID = 2, ALLOCATED = 4, INVALHANDLE = 5, UNPREPARED = 64, STILLPLAYING = 65 };
enum { MIM_OPEN = 0x3C1, MIM_CLOSE = 0x3C2, MIM_LONGDATA = 0x3C4 };
enum { CALLBACK_TYPEMASK = 0x70000, CALLBACK_FUNCTION = 0x30000 };
enum { MHDR_DONE = 1, MHDR_PREPARED = 2, MHDR_INQUEUE = 4 };
#define PORT_NAME "INTEGRA-7"
#define DEVICE 0x10            /* Device ID 17 */
#define STUDIO_PAGES 0x60      /* 18 00 00 00 .. 18 00 5F 7F: one Studio Set */

/* ---- the module's memory: 128-byte pages by the first three address bytes ---- */
static unsigned char *pages[1 << 21];
static unsigned char stored[64][STUDIO_PAGES][128];
static unsigned char bankMsb[16], bankLsb[16];
static int slots[4];
static pthread_mutex_t memLock = PTHREAD_MUTEX_INITIALIZER;

static uint32_t addr(const unsigned char *a) { return (uint32_t)a[0] << 21 | a[1] << 14 | a[2] << 7 | a[3]; }
static unsigned char *page(uint32_t a)
{
    uint32_t p = (a >> 7) & 0x1FFFFF;
    if (!pages[p]) pages[p] = calloc(128, 1);
    return pages[p];
}
static unsigned char peek(uint32_t a) { return page(a)[a & 0x7F]; }
static void poke(uint32_t a, unsigned char v) { page(a)[a & 0x7F] = v & 0x7F; }
static uint32_t studio(int page_, int offset) { return 0x18u << 21 | (uint32_t)page_ << 7 | offset; }

static void log_message(const char *note, const char *what, const unsigned char *m, int n)
{
    char line[2048];
    int k = snprintf(line, sizeof line, "[INTEGRA-7] %s:", what);
    for (int i = 0; i < n && k < (int)sizeof line - 64; i++) k += snprintf(line + k, sizeof line - k, " %02X", m[i]);
    fprintf(stderr, "%s%s\n", line, note);
    fflush(stderr);
}

static void fresh_module(void)
{
    const char *name = "INIT STUDIO     ";
    for (int i = 0; i < 16; i++) poke(studio(0, i), name[i]);
    poke(studio(0, 0x40), 1); poke(studio(0, 0x41), 1); poke(studio(0, 0x42), 1);
    poke(studio(4, 0), 1); poke(studio(4, 1), 64);     /* chorus */
    poke(studio(6, 0), 3); poke(studio(6, 1), 64);     /* reverb HALL 1 */
    const unsigned char eq[7] = { 0, 15, 7, 15, 0, 1, 15 };
    for (int i = 0; i < 7; i++) poke(studio(9, i), eq[i]);
    for (int p = 0; p < 16; p++) {
        const unsigned char part[][2] = { {0, p}, {1, 1}, {6, 89}, {7, 64}, {8, 0}, {9, 100}, {10, 64}, {11, 64}, {12, 64},
            {13, 2}, {14, 2}, {15, 25}, {16, 2}, {17, 8}, {27, 64}, {30, 127}, {33, 1}, {34, 127} };
        for (unsigned i = 0; i < sizeof part / sizeof part[0]; i++) poke(studio(0x20 + p, part[i][0]), part[i][1]);
        for (int i = 0; i < 7; i++) poke(studio(0x50 + p, i + 1), eq[i]);
        poke(studio(0x10 + p, 0), p);
        /* the part's temporary SN Acoustic tone, its name at + 02 00 00 */
        const char *tone = "Full Grand 1";
        for (int i = 0; i < 12; i++) poke((0x19u + p / 4) << 21 | (uint32_t)((p % 4) * 0x20 + 2) << 14 | i, tone[i]);
    }
    for (int s = 0; s < 64; s++)
        for (int pg = 0; pg < STUDIO_PAGES; pg++) memcpy(stored[s][pg], page(studio(pg, 0)), 128);
    poke(0x01u << 21 | 4, 85); poke(0x01u << 21 | 5, 0); poke(0x01u << 21 | 6, 0);
    poke(0x02u << 21 | 4, 64); poke(0x02u << 21 | 5, 127);
}

/* ---- ports ---- */
typedef struct { int isIn; } Port;
static Port outPort = { 0 }, inPort = { 1 };
static MidiCallback inCallback;
static uintptr_t inInstance;
static int inOpen, inStarted;
static MIDIHDR *inQueue;
static struct timeval inOpened;
typedef struct Reply { struct Reply *next; int length; unsigned char data[]; } Reply;
static Reply *replies, **repliesEnd = &replies;
static pthread_mutex_t inLock = PTHREAD_MUTEX_INITIALIZER;
static pthread_cond_t inWake = PTHREAD_COND_INITIALIZER;
static pthread_t deliverer;    /* runs while the In port is open */

static uintptr_t millis(void)
{
    struct timeval now;
    gettimeofday(&now, NULL);
    return (uintptr_t)((now.tv_sec - inOpened.tv_sec) * 1000 + (now.tv_usec - inOpened.tv_usec) / 1000);
}

/* Queues a SysEx message for the In port; the delivery thread hands it to the program. */
static void send_to_in(const unsigned char *m, int n)
{
    Reply *r = malloc(sizeof(Reply) + n);
    r->next = NULL;
    r->length = n;
    memcpy(r->data, m, n);
    pthread_mutex_lock(&inLock);
    *repliesEnd = r;
    repliesEnd = &r->next;
    pthread_cond_signal(&inWake);
    pthread_mutex_unlock(&inLock);
}

static void *deliver(void *unused)
{
    (void)unused;
    for (;;) {
        pthread_mutex_lock(&inLock);
        while (inOpen && !(replies && inStarted && inQueue)) {
            /* a message with no started port to take it is lost, as on the wire */
            if (replies && !inStarted) {
                Reply *r = replies;
                replies = r->next;
                if (!replies) repliesEnd = &replies;
                free(r);
                continue;
            }
            pthread_cond_wait(&inWake, &inLock);
        }
        if (!inOpen) {
            pthread_mutex_unlock(&inLock);
            return NULL;
        }
        Reply *r = replies;
        replies = r->next;
        if (!replies) repliesEnd = &replies;
        MIDIHDR *h = inQueue;
        inQueue = h->lpNext;
        MidiCallback cb = inCallback;
        uintptr_t inst = inInstance;
        pthread_mutex_unlock(&inLock);
        int n = r->length < (int)h->dwBufferLength ? r->length : (int)h->dwBufferLength;
        memcpy(h->lpData, r->data, n);
        h->dwBytesRecorded = n;
        h->dwFlags = (h->dwFlags & ~MHDR_INQUEUE) | MHDR_DONE;
        free(r);
        if (cb) cb(&inPort, MIM_LONGDATA, inst, (uintptr_t)h, millis());
    }
}

/* ---- the module's MIDI input ---- */
static unsigned char checksum(const unsigned char *b, int n)
{
    int sum = 0;
    for (int i = 0; i < n; i++) sum += b[i];
    return (128 - sum % 128) % 128;
}

static void load_studio_set(int number)
{
    for (int pg = 0; pg < STUDIO_PAGES; pg++) memcpy(page(studio(pg, 0)), stored[number][pg], 128);
    poke(0x01u << 21 | 4, 85); poke(0x01u << 21 | 5, 0); poke(0x01u << 21 | 6, number);
}

static void short_message(uint32_t msg)
{
    unsigned char m[3] = { msg & 0xFF, (msg >> 8) & 0x7F, (msg >> 16) & 0x7F };
    int ch = m[0] & 0x0F;
    char note[96] = "";
    pthread_mutex_lock(&memLock);
    if ((m[0] & 0xF0) == 0xB0 && m[1] == 0) bankMsb[ch] = m[2];
    else if ((m[0] & 0xF0) == 0xB0 && m[1] == 32) bankLsb[ch] = m[2];
    else if ((m[0] & 0xF0) == 0xC0) {
        if (ch == 15 && bankMsb[ch] == 85 && bankLsb[ch] == 0 && m[1] < 64) {
            load_studio_set(m[1]);
            snprintf(note, sizeof note, "  (Studio Set %d selected)", m[1] + 1);
        } else {
            for (int p = 0; p < 16; p++)
                if (peek(studio(0x20 + p, 0)) == ch && peek(studio(0x20 + p, 1))) {
                    poke(studio(0x20 + p, 6), bankMsb[ch]); poke(studio(0x20 + p, 7), bankLsb[ch]); poke(studio(0x20 + p, 8), m[1]);
                    snprintf(note + strlen(note), sizeof note - strlen(note), "  (part %d: %d:%d:%d)", p + 1, bankMsb[ch], bankLsb[ch], m[1] + 1);
                }
        }
    }
    pthread_mutex_unlock(&memLock);
    log_message(note, "short", m, (m[0] & 0xF0) == 0xC0 || (m[0] & 0xF0) == 0xD0 ? 2 : 3);
}

static void sysex_message(const unsigned char *m, int n)
{
    char note[128] = "  (not for this unit)";
    if (n >= 14 && m[0] == 0xF0 && m[1] == 0x41 && (m[2] == DEVICE || m[2] == 0x7F) && m[3] == 0 && m[4] == 0 && m[5] == 0x64 && m[n - 1] == 0xF7) {
        pthread_mutex_lock(&memLock);
        if (m[6] == 0x11 && n >= 16 && addr(m + 7) == (0x0Fu << 21 | 0x30 << 7)) {
            for (int i = 0; i < 4; i++) slots[i] = m[11 + i];
            snprintf(note, sizeof note, "  (expansion load: slots %d %d %d %d)", slots[0], slots[1], slots[2], slots[3]);
        } else if (checksum(m + 7, n - 9) != m[n - 2]) {
            snprintf(note, sizeof note, "  (checksum error, ignored)");
        } else if (m[6] == 0x12) {
            for (int i = 11; i < n - 2; i++) poke(addr(m + 7) + (i - 11), m[i]);
            snprintf(note, sizeof note, "  (DT1: %d bytes stored)", n - 13);
        } else if (m[6] == 0x11 && n == 17) {
            uint32_t size = addr(m + 11);
            if (size > 1024) size = 1024;
            unsigned char *r = malloc(size + 13);
            memcpy(r, (const unsigned char[]){ 0xF0, 0x41, DEVICE, 0, 0, 0x64, 0x12 }, 7);
            memcpy(r + 7, m + 7, 4);
            for (uint32_t i = 0; i < size; i++) r[11 + i] = peek(addr(m + 7) + i);
            r[11 + size] = checksum(r + 7, size + 4);
            r[12 + size] = 0xF7;
            send_to_in(r, size + 13);
            free(r);
            snprintf(note, sizeof note, "  (RQ1: %u bytes answered)", size);
        }
        pthread_mutex_unlock(&memLock);
    }
    log_message(note, "sysex", m, n);
}

/* The front panel: "write N" is STUDIO SET WRITE to Studio Set N. */
void integra7_panel(const char *line)
{
    int n;
    if (sscanf(line, "write %d", &n) == 1 && n >= 1 && n <= 64) {
        pthread_mutex_lock(&memLock);
        for (int pg = 0; pg < STUDIO_PAGES; pg++) memcpy(stored[n - 1][pg], page(studio(pg, 0)), 128);
        poke(0x01u << 21 | 6, n - 1);
        pthread_mutex_unlock(&memLock);
        fprintf(stderr, "[INTEGRA-7] front panel: STUDIO SET WRITE to %d\n", n);
    } else
        fprintf(stderr, "[INTEGRA-7] front panel: unknown command (try: write N)\n");
    fflush(stderr);
}

static void *front_panel(void *unused)
{
    (void)unused;
    char line[256];
    /* a background job that reads its terminal is stopped (SIGTTIN): no panel then */
    if (isatty(0) && tcgetpgrp(0) != getpgrp()) return NULL;
    while (fgets(line, sizeof line, stdin)) integra7_panel(line);
    return NULL;
}

__attribute__((constructor)) static void start(void)
{
    pthread_t t;
    fresh_module();
    pthread_create(&t, NULL, front_panel, NULL);
    pthread_detach(t);
}

/* ---- the winmm API ---- */
typedef struct { uint16_t wMid, wPid; uint32_t vDriverVersion; char szPname[32]; } CapsHead;

static MMRESULT caps(uintptr_t id, void *out, uint32_t size)
{
    if (id != 0) return BADDEVICEID;
    memset(out, 0, size);
    if (size >= sizeof(CapsHead))
        strcpy(((CapsHead *)out)->szPname, PORT_NAME);
    return NOERROR;
}

uint32_t midiInGetNumDevs(void) { return 1; }
uint32_t midiOutGetNumDevs(void) { return 1; }
MMRESULT midiInGetDevCaps(uintptr_t id, void *c, uint32_t size) { return caps(id, c, size); }
MMRESULT midiOutGetDevCaps(uintptr_t id, void *c, uint32_t size) { return caps(id, c, size); }

MMRESULT midiOutOpen(void **handle, uintptr_t id, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    (void)callback; (void)instance; (void)flags;
    if (id != 0) return BADDEVICEID;
    *handle = &outPort;
    return NOERROR;
}
MMRESULT midiOutClose(void *h) { return h == &outPort ? NOERROR : INVALHANDLE; }
MMRESULT midiOutShortMsg(void *h, uint32_t msg)
{
    if (h != &outPort) return INVALHANDLE;
    short_message(msg);
    return NOERROR;
}
MMRESULT midiOutPrepareHeader(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &outPort) return INVALHANDLE;
    hdr->dwFlags = (hdr->dwFlags & ~MHDR_DONE) | MHDR_PREPARED;
    return NOERROR;
}
MMRESULT midiOutUnprepareHeader(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &outPort) return INVALHANDLE;
    hdr->dwFlags &= ~MHDR_PREPARED;
    return NOERROR;
}
MMRESULT midiOutLongMsg(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &outPort) return INVALHANDLE;
    if (!(hdr->dwFlags & MHDR_PREPARED)) return UNPREPARED;
    sysex_message(hdr->lpData, (int)hdr->dwBufferLength);
    hdr->dwFlags |= MHDR_DONE;
    return NOERROR;
}

MMRESULT midiInOpen(void **handle, uintptr_t id, uintptr_t callback, uintptr_t instance, uint32_t flags)
{
    if (id != 0) return BADDEVICEID;
    pthread_mutex_lock(&inLock);
    if (inOpen) { pthread_mutex_unlock(&inLock); return ALLOCATED; }
    inOpen = 1;
    inStarted = 0;
    inCallback = (flags & CALLBACK_TYPEMASK) == CALLBACK_FUNCTION ? (MidiCallback)callback : NULL;
    inInstance = instance;
    gettimeofday(&inOpened, NULL);
    pthread_create(&deliverer, NULL, deliver, NULL);
    pthread_mutex_unlock(&inLock);
    *handle = &inPort;
    if (inCallback) inCallback(&inPort, MIM_OPEN, instance, 0, 0);
    return NOERROR;
}
MMRESULT midiInPrepareHeader(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &inPort) return INVALHANDLE;
    hdr->dwFlags = MHDR_PREPARED;
    return NOERROR;
}
MMRESULT midiInUnprepareHeader(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &inPort) return INVALHANDLE;
    if (hdr->dwFlags & MHDR_INQUEUE) return STILLPLAYING;
    hdr->dwFlags &= ~MHDR_PREPARED;
    return NOERROR;
}
MMRESULT midiInAddBuffer(void *h, MIDIHDR *hdr, uint32_t size)
{
    (void)size;
    if (h != &inPort) return INVALHANDLE;
    if (!(hdr->dwFlags & MHDR_PREPARED)) return UNPREPARED;
    pthread_mutex_lock(&inLock);
    hdr->dwFlags = (hdr->dwFlags & ~MHDR_DONE) | MHDR_INQUEUE;
    hdr->dwBytesRecorded = 0;
    hdr->lpNext = NULL;
    MIDIHDR **end = &inQueue;
    while (*end) end = &(*end)->lpNext;
    *end = hdr;
    pthread_cond_signal(&inWake);
    pthread_mutex_unlock(&inLock);
    return NOERROR;
}
static MMRESULT set_started(void *h, int started)
{
    if (h != &inPort) return INVALHANDLE;
    pthread_mutex_lock(&inLock);
    inStarted = started;
    pthread_cond_signal(&inWake);
    pthread_mutex_unlock(&inLock);
    return NOERROR;
}
MMRESULT midiInStart(void *h) { return set_started(h, 1); }
MMRESULT midiInStop(void *h) { return set_started(h, 0); }
/* Stops input and hands every queued buffer back, marked done and empty. */
MMRESULT midiInReset(void *h)
{
    if (set_started(h, 0) != NOERROR) return INVALHANDLE;
    for (;;) {
        pthread_mutex_lock(&inLock);
        MIDIHDR *hdr = inQueue;
        if (hdr) inQueue = hdr->lpNext;
        MidiCallback cb = inCallback;
        pthread_mutex_unlock(&inLock);
        if (!hdr) return NOERROR;
        hdr->dwBytesRecorded = 0;
        hdr->dwFlags = (hdr->dwFlags & ~MHDR_INQUEUE) | MHDR_DONE;
        if (cb) cb(&inPort, MIM_LONGDATA, inInstance, (uintptr_t)hdr, millis());
    }
}
MMRESULT midiInClose(void *h)
{
    if (h != &inPort) return INVALHANDLE;
    pthread_mutex_lock(&inLock);
    if (inQueue || !inOpen) { pthread_mutex_unlock(&inLock); return inOpen ? STILLPLAYING : INVALHANDLE; }
    MidiCallback cb = inCallback;
    inOpen = 0;
    inStarted = 0;
    inCallback = NULL;
    pthread_cond_signal(&inWake);
    pthread_mutex_unlock(&inLock);
    pthread_join(deliverer, NULL);
    if (cb) cb(&inPort, MIM_CLOSE, inInstance, 0, 0);
    return NOERROR;
}
