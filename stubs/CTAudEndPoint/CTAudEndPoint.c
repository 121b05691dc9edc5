/*
 * Stand-in for the native audio endpoint library CTAudEndPoint, not the device's own: one default
 * recording endpoint held in memory, with two channels, a master volume from 0 to 100, mute, and
 * mic boost with a range and a step. Registrations give handles; every write calls the callbacks
 * registered for the endpoint. Strings are UTF-16 and BOOL has four bytes, as on Windows.
 */
#include <stdint.h>
#include <string.h>

#ifdef _WIN32
#define CTAPI __declspec(dllexport)
#else
#define CTAPI
#endif

typedef uint16_t WCHAR16;
typedef int32_t BOOL32;

typedef enum { CTAUDENDPOINTRESULT_Success, CTAUDENDPOINTRESULT_InvalidParameter, CTAUDENDPOINTRESULT_NotFound } CTAUDENDPOINTRESULT;
typedef enum { CTPARTSUBTYPE_VolumeOfAudioEndpoint = 1 } CTPARTSUBTYPE;

typedef struct
{
	const WCHAR16 *lpcwszAudEndpointID;
	BOOL32 fMuted;
	float flMasterVolume;
	uint32_t uiChannels;
	float *pflChannelVolumesArray;
} CTREGISTERVOLUMEPROC_DATA;

typedef struct
{
	const WCHAR16 *lpcwszAudEndpointID;
	int32_t subtypePart;
} CTREGISTERCONTROLCHANGEPROC_DATA;

typedef CTAUDENDPOINTRESULT (*PFNCTREGISTERVOLUMEPROC)(CTREGISTERVOLUMEPROC_DATA *pData, int32_t lparamUserData);
typedef CTAUDENDPOINTRESULT (*PFNCTREGISTERCONTROLCHANGEPROC)(CTREGISTERCONTROLCHANGEPROC_DATA *pData, void *lparamUserData);

#define CHANNELS 2
#define BOOST_MIN 0.0f
#define BOOST_MAX 30.0f
#define BOOST_STEP 10.0f
#define MAX_REGISTRATIONS 16

enum { SLOT_FREE, SLOT_VOLUME, SLOT_CONTROL };

static const WCHAR16 EndpointID[] = {
	'{','0','.','0','.','1','.','0','0','0','0','0','0','0','0','}','.',
	'{','7','c','2','e','9','a','4','1','-','3','b','5','d','-','4','f','0','8','-',
	'9','e','6','a','-','0','d','1','c','8','b','2','f','5','a','7','3','}', 0 };

static float MasterVolume = 75.0f;
static BOOL32 Muted = 0;
static float Boost = BOOST_STEP;

static struct
{
	int kind;
	void (*proc)(void);
	intptr_t userData;
} Slots[MAX_REGISTRATIONS];

static size_t IDLength(const WCHAR16 *pwsz)
{
	size_t n = 0;
	while (pwsz[n]) n++;
	return n;
}

static int IsEndpoint(const WCHAR16 *pwszID)
{
	return pwszID && IDLength(pwszID) == IDLength(EndpointID) && memcmp(pwszID, EndpointID, sizeof(EndpointID)) == 0;
}

/* A handle is its slot's index plus one, so no valid handle is null. */
static int SlotOf(void *hRegister, int kind)
{
	intptr_t i = (intptr_t)hRegister - 1;
	return (i >= 0 && i < MAX_REGISTRATIONS && Slots[i].kind == kind) ? (int)i : -1;
}

static CTAUDENDPOINTRESULT Register(const WCHAR16 *pwszID, int kind, void (*proc)(void), intptr_t userData, void **phRegister)
{
	*phRegister = 0;
	if (!IsEndpoint(pwszID)) return CTAUDENDPOINTRESULT_NotFound;
	if (!proc) return CTAUDENDPOINTRESULT_InvalidParameter;
	for (int i = 0; i < MAX_REGISTRATIONS; i++)
	{
		if (Slots[i].kind != SLOT_FREE) continue;
		Slots[i].kind = kind;
		Slots[i].proc = proc;
		Slots[i].userData = userData;
		*phRegister = (void *)(intptr_t)(i + 1);
		return CTAUDENDPOINTRESULT_Success;
	}
	return CTAUDENDPOINTRESULT_InvalidParameter;
}

static CTAUDENDPOINTRESULT Unregister(void *hRegister, int kind)
{
	int i = SlotOf(hRegister, kind);
	if (i < 0) return CTAUDENDPOINTRESULT_InvalidParameter;
	Slots[i].kind = SLOT_FREE;
	return CTAUDENDPOINTRESULT_Success;
}

static void NotifyVolume(void)
{
	float channels[CHANNELS];
	for (int c = 0; c < CHANNELS; c++) channels[c] = MasterVolume;
	CTREGISTERVOLUMEPROC_DATA data = { EndpointID, Muted, MasterVolume, CHANNELS, channels };
	for (int i = 0; i < MAX_REGISTRATIONS; i++)
		if (Slots[i].kind == SLOT_VOLUME) ((PFNCTREGISTERVOLUMEPROC)Slots[i].proc)(&data, (int32_t)Slots[i].userData);
}

static void NotifyControlChange(CTPARTSUBTYPE subtype)
{
	CTREGISTERCONTROLCHANGEPROC_DATA data = { EndpointID, subtype };
	for (int i = 0; i < MAX_REGISTRATIONS; i++)
		if (Slots[i].kind == SLOT_CONTROL) ((PFNCTREGISTERCONTROLCHANGEPROC)Slots[i].proc)(&data, (void *)Slots[i].userData);
}

CTAPI CTAUDENDPOINTRESULT CTGetDefaultRecordingEndpointID(WCHAR16 *pwszID, uint32_t cchID)
{
	if (!pwszID || cchID < IDLength(EndpointID) + 1) return CTAUDENDPOINTRESULT_InvalidParameter;
	memcpy(pwszID, EndpointID, sizeof(EndpointID));
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTRegisterVolumeProc(const WCHAR16 *pwszID, PFNCTREGISTERVOLUMEPROC pfnProc, int32_t lparamUserData, void **phRegister)
{
	return Register(pwszID, SLOT_VOLUME, (void (*)(void))pfnProc, lparamUserData, phRegister);
}

CTAPI CTAUDENDPOINTRESULT CTUnregisterVolumeProc(void *hRegister)
{
	return Unregister(hRegister, SLOT_VOLUME);
}

CTAPI CTAUDENDPOINTRESULT CTGetMasterVolumeLevel(const WCHAR16 *pwszID, float *pflLevel)
{
	if (!IsEndpoint(pwszID)) return CTAUDENDPOINTRESULT_NotFound;
	*pflLevel = MasterVolume;
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTSetMasterVolumeLevel(const WCHAR16 *pwszID, float flLevel)
{
	if (!IsEndpoint(pwszID)) return CTAUDENDPOINTRESULT_NotFound;
	if (flLevel < 0.0f || flLevel > 100.0f) return CTAUDENDPOINTRESULT_InvalidParameter;
	MasterVolume = flLevel;
	NotifyVolume();
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTGetMasterVolumeMute(const WCHAR16 *pwszID, BOOL32 *pfMuted)
{
	if (!IsEndpoint(pwszID)) return CTAUDENDPOINTRESULT_NotFound;
	*pfMuted = Muted;
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTSetMasterVolumeMute(const WCHAR16 *pwszID, BOOL32 fMuted)
{
	if (!IsEndpoint(pwszID)) return CTAUDENDPOINTRESULT_NotFound;
	Muted = fMuted ? 1 : 0;
	NotifyVolume();
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTRegisterControlChangeProc(const WCHAR16 *pwszID, PFNCTREGISTERCONTROLCHANGEPROC pfnProc, void *lparamUserData, void **phRegister)
{
	return Register(pwszID, SLOT_CONTROL, (void (*)(void))pfnProc, (intptr_t)lparamUserData, phRegister);
}

CTAPI CTAUDENDPOINTRESULT CTUnregisterControlChangeProc(void *hRegister)
{
	return Unregister(hRegister, SLOT_CONTROL);
}

CTAPI CTAUDENDPOINTRESULT CTGetMicBoostRange(void *hRegister, float *pflMin, float *pflMax, float *pflStep)
{
	if (SlotOf(hRegister, SLOT_CONTROL) < 0) return CTAUDENDPOINTRESULT_InvalidParameter;
	*pflMin = BOOST_MIN;
	*pflMax = BOOST_MAX;
	*pflStep = BOOST_STEP;
	return CTAUDENDPOINTRESULT_Success;
}

CTAPI CTAUDENDPOINTRESULT CTGetMicBoostLevel(void *hRegister, float *pflLevel)
{
	if (SlotOf(hRegister, SLOT_CONTROL) < 0) return CTAUDENDPOINTRESULT_InvalidParameter;
	*pflLevel = Boost;
	return CTAUDENDPOINTRESULT_Success;
}

/* Boost moves in whole steps: a level between two is taken to the nearer one. */
CTAPI CTAUDENDPOINTRESULT CTSetMicBoostLevel(void *hRegister, float flLevel)
{
	if (SlotOf(hRegister, SLOT_CONTROL) < 0 || flLevel < BOOST_MIN || flLevel > BOOST_MAX) return CTAUDENDPOINTRESULT_InvalidParameter;
	Boost = BOOST_MIN + BOOST_STEP * (float)(int)((flLevel - BOOST_MIN) / BOOST_STEP + 0.5f);
	NotifyControlChange(CTPARTSUBTYPE_VolumeOfAudioEndpoint);
	return CTAUDENDPOINTRESULT_Success;
}
