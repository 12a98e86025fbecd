/* Stands in for the BASS audio library (libbass) the radio plays through: this machine has no audio output, so the library is a silent output device, like BASS's "no sound" device. BASS_Init takes the default device (-1) or no sound (0); a stream from a URL, or from a playlist in memory that names one (once BASS_CONFIG_NET_PLAYLIST is 2), gets a handle that plays, stops, keeps its attributes and syncs until it is freed. Nothing is fetched and the sound goes nowhere: no tags, data or sync calls ever come. An unknown handle fails with BASS_ERROR_HANDLE, any channel before BASS_Init with BASS_ERROR_INIT; each thread has its own error code. */
#define _GNU_SOURCE
#include <pthread.h>
#include <stddef.h>
#include <string.h>

#define BASS_ERROR_MEM 1
#define BASS_ERROR_HANDLE 5
#define BASS_ERROR_INIT 8
#define BASS_ERROR_ALREADY 14
#define BASS_ERROR_ILLTYPE 19
#define BASS_ERROR_NO3D 21
#define BASS_ERROR_DEVICE 23
#define BASS_ERROR_NOTAVAIL 37
#define BASS_ERROR_FILEFORM 41
#define BASS_CONFIG_NET_PLAYLIST 21
#define BASS_ATTRIB_PAN 3
#define CHANNELS 64
#define CONFIGS 64

typedef int BOOL;
typedef void SYNCPROC(int handle, int channel, int data, void *user);
/* A channel's handle carries its slot in the low bits; attrib holds freq, volume and pan (BASS_ATTRIB_FREQ..PAN); each bit of syncs is a sync set on it. */
typedef struct { int handle, playing; unsigned syncs; float attrib[BASS_ATTRIB_PAN + 1]; } CHANNEL;

static _Thread_local int error_code;
static int inited, freq, serial, configs[CONFIGS];
static CHANNEL channels[CHANNELS];
static pthread_mutex_t lock = PTHREAD_MUTEX_INITIALIZER;

static BOOL fail(int code) { error_code = code; return 0; }
static BOOL ok(void) { error_code = 0; return 1; }
static CHANNEL *channel(int handle) { CHANNEL *c = &channels[handle & (CHANNELS - 1)]; if (!inited) fail(BASS_ERROR_INIT); else if (handle && c->handle == handle) return c; else fail(BASS_ERROR_HANDLE); return NULL; }
static int stream(const void *url, size_t length)
{
	int handle = 0;
	if (!inited) return fail(BASS_ERROR_INIT);
	if (!url || !memmem(url, length, "://", 3)) return fail(BASS_ERROR_FILEFORM);
	pthread_mutex_lock(&lock);
	for (int i = 0; i < CHANNELS && !handle; i++)
		if (!channels[i].handle) { handle = ++serial * CHANNELS + i; channels[i] = (CHANNEL){ handle, 0, 0, { 0, freq, 1, 0 } }; }
	pthread_mutex_unlock(&lock);
	return handle ? (ok(), handle) : fail(BASS_ERROR_MEM);
}

BOOL BASS_Init(int device, int frequency, int flags) { if (inited) return fail(BASS_ERROR_ALREADY); if (device < -1 || device > 0) return fail(BASS_ERROR_DEVICE); freq = frequency; inited = 1; return ok(); }
BOOL BASS_Free(void) { if (!inited) return fail(BASS_ERROR_INIT); memset(channels, 0, sizeof channels); inited = 0; return ok(); }
int BASS_ErrorGetCode(void) { return error_code; }
BOOL BASS_SetConfig(int option, int value) { if (option < 0 || option >= CONFIGS) return fail(BASS_ERROR_ILLTYPE); configs[option] = value; return ok(); }
int BASS_GetConfig(int option) { if (option < 0 || option >= CONFIGS) { fail(BASS_ERROR_ILLTYPE); return -1; } ok(); return configs[option]; }
int BASS_StreamCreateFile(BOOL mem, const void *file, long long offset, long long length, int flags) { return mem && configs[BASS_CONFIG_NET_PLAYLIST] == 2 ? stream((const char *)file + offset, length) : fail(inited ? BASS_ERROR_FILEFORM : BASS_ERROR_INIT); }
int BASS_StreamCreateURL(const char *url, int offset, int flags, void *proc, void *user) { return stream(url, url ? strlen(url) : 0); }
BOOL BASS_StreamFree(int handle) { CHANNEL *c = channel(handle); if (!c) return 0; c->handle = 0; return ok(); }
BOOL BASS_ChannelPlay(int handle, BOOL restart) { CHANNEL *c = channel(handle); if (!c) return 0; c->playing = 1; return ok(); }
BOOL BASS_ChannelStop(int handle) { CHANNEL *c = channel(handle); if (!c) return 0; c->playing = 0; return ok(); }
BOOL BASS_ChannelSetAttribute(int handle, int attrib, float value) { CHANNEL *c = channel(handle); if (!c) return 0; if (attrib < 1 || attrib > BASS_ATTRIB_PAN) return fail(BASS_ERROR_ILLTYPE); c->attrib[attrib] = value; return ok(); }
BOOL BASS_ChannelGetAttribute(int handle, int attrib, float *value) { CHANNEL *c = channel(handle); if (!c) return 0; if (attrib < 1 || attrib > BASS_ATTRIB_PAN) return fail(BASS_ERROR_ILLTYPE); *value = c->attrib[attrib]; return ok(); }
const char *BASS_ChannelGetTags(int handle, int tags) { if (channel(handle)) fail(BASS_ERROR_NOTAVAIL); return NULL; }
BOOL BASS_ChannelGetInfo(int handle, void *info) { return channel(handle) ? fail(BASS_ERROR_NOTAVAIL) : 0; }
int BASS_ChannelGetData(int handle, void *buffer, int length) { return channel(handle) ? (ok(), 0) : -1; }
int BASS_ChannelSetSync(int handle, int type, long long param, SYNCPROC *proc, void *user) { CHANNEL *c = channel(handle); int i = 0; if (!c) return 0; while (i < 32 && c->syncs >> i & 1) i++; if (i == 32) return fail(BASS_ERROR_MEM); c->syncs |= 1u << i; ok(); return i + 1; }
BOOL BASS_ChannelRemoveSync(int handle, int sync) { CHANNEL *c = channel(handle); if (!c) return 0; if (sync < 1 || sync > 32 || !(c->syncs >> (sync - 1) & 1)) return fail(BASS_ERROR_HANDLE); c->syncs &= ~(1u << (sync - 1)); return ok(); }
BOOL BASS_ChannelSet3DPosition(int handle, const void *pos, const void *orient, const void *vel) { return channel(handle) ? fail(BASS_ERROR_NO3D) : 0; }
BOOL BASS_ChannelSet3DAttributes(int handle, int mode, float min, float max, int iangle, int oangle, float outvol) { return channel(handle) ? fail(BASS_ERROR_NO3D) : 0; }
BOOL BASS_ChannelGet3DAttributes(int handle, int *mode, float *min, float *max, int *iangle, int *oangle, float *outvol) { return channel(handle) ? fail(BASS_ERROR_NO3D) : 0; }
void BASS_Apply3D(void) { }
