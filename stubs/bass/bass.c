/* Stands in for the BASS audio library (libbass) the radio plays through: this machine has no audio output device, so BASS_Init fails with BASS_ERROR_DEVICE and every other call fails with BASS_ERROR_INIT. */
#include <stddef.h>

#define BASS_ERROR_INIT 8
#define BASS_ERROR_DEVICE 23

typedef int BOOL;
typedef void SYNCPROC(int handle, int channel, int data, void *user);

static int error_code = BASS_ERROR_INIT;

static BOOL fail(int code) { error_code = code; return 0; }

BOOL BASS_Init(int device, int freq, int flags) { return fail(BASS_ERROR_DEVICE); }
BOOL BASS_Free(void) { return fail(BASS_ERROR_INIT); }
int BASS_ErrorGetCode(void) { return error_code; }
BOOL BASS_SetConfig(int option, int value) { return fail(BASS_ERROR_INIT); }
int BASS_GetConfig(int option) { fail(BASS_ERROR_INIT); return -1; }
int BASS_StreamCreateFile(BOOL mem, const void *file, long long offset, long long length, int flags) { return fail(BASS_ERROR_INIT); }
int BASS_StreamCreateURL(const char *url, int offset, int flags, void *proc, void *user) { return fail(BASS_ERROR_INIT); }
BOOL BASS_StreamFree(int handle) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelPlay(int handle, BOOL restart) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelStop(int handle) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelSetAttribute(int handle, int attrib, float value) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelGetAttribute(int handle, int attrib, float *value) { return fail(BASS_ERROR_INIT); }
const char *BASS_ChannelGetTags(int handle, int tags) { fail(BASS_ERROR_INIT); return NULL; }
BOOL BASS_ChannelGetInfo(int handle, void *info) { return fail(BASS_ERROR_INIT); }
int BASS_ChannelGetData(int handle, void *buffer, int length) { fail(BASS_ERROR_INIT); return -1; }
int BASS_ChannelSetSync(int handle, int type, long long param, SYNCPROC *proc, void *user) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelRemoveSync(int handle, int sync) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelSet3DPosition(int handle, const void *pos, const void *orient, const void *vel) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelSet3DAttributes(int handle, int mode, float min, float max, int iangle, int oangle, float outvol) { return fail(BASS_ERROR_INIT); }
BOOL BASS_ChannelGet3DAttributes(int handle, int *mode, float *min, float *max, int *iangle, int *oangle, float *outvol) { return fail(BASS_ERROR_INIT); }
void BASS_Apply3D(void) { }
