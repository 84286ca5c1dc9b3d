/*
 * Stand-in for CTVADMon.dll, the native voice-activity monitor library of the audio driver.
 * Each handle keeps its endpoints, master flag and registered callback. No audio reaches it
 * here, so the effect reports not running and no voice (Mute). Built as libCTVADMon.so.
 */
#include <stdint.h>
#include <stdlib.h>

#define STATUS_SUCCESS 0x00000000u
#define ERROR_INVALID_PARAMETER 0x00000057u
#define VADMON_MUTE 0x00000000u

typedef int (*PFNCTVADMONNOTIFYPROC)(int fEffectIsRunning, uint32_t dwStatus, float flAveSample, int lparamUserData);

typedef struct {
    int master;
    PFNCTVADMONNOTIFYPROC proc;
    int userData;
} VADMON;

uint32_t fnCTVADMonOpen(const uint16_t *capture, const uint16_t *render, int fMaster, void **phCTVADMon, uint32_t dwFlag)
{
    VADMON *mon;
    (void)render; (void)dwFlag;
    if (capture == NULL || phCTVADMon == NULL)
        return ERROR_INVALID_PARAMETER;
    mon = calloc(1, sizeof(VADMON));
    mon->master = fMaster;
    *phCTVADMon = mon;
    return STATUS_SUCCESS;
}

uint32_t fnCTVADMonGetStatus(void *hCTVADMon, int *pfEffectIsRunning, uint32_t *pdwStatus, float *pflAveSample, uint32_t dwFlag)
{
    (void)dwFlag;
    if (hCTVADMon == NULL)
        return ERROR_INVALID_PARAMETER;
    *pfEffectIsRunning = 0;
    *pdwStatus = VADMON_MUTE;
    *pflAveSample = 0.0f;
    return STATUS_SUCCESS;
}

uint32_t fnCTVADMonRegisterNotificationCallback(void *hCTVADMon, PFNCTVADMONNOTIFYPROC proc, int lparamUserData, uint32_t dwFlag)
{
    VADMON *mon = hCTVADMon;
    (void)dwFlag;
    if (mon == NULL || proc == NULL)
        return ERROR_INVALID_PARAMETER;
    mon->proc = proc;
    mon->userData = lparamUserData;
    return STATUS_SUCCESS;
}

uint32_t fnCTVADMonUnregisterNotificationCallback(void *hCTVADMon, uint32_t dwFlag)
{
    VADMON *mon = hCTVADMon;
    (void)dwFlag;
    if (mon == NULL || mon->proc == NULL)
        return ERROR_INVALID_PARAMETER;
    mon->proc = NULL;
    return STATUS_SUCCESS;
}

uint32_t fnCTVADMonClose(void *hCTVADMon, uint32_t dwFlag)
{
    (void)dwFlag;
    if (hCTVADMon == NULL)
        return ERROR_INVALID_PARAMETER;
    free(hCTVADMon);
    return STATUS_SUCCESS;
}
