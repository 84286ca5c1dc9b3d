/*
 * Stand-in for NoiseCleanAssistant.dll, the native noise-clean library behind 003's CTNCLibrary.
 * A session pairs one capture and one render endpoint; no audio passes through it here. Open
 * hands out a handle that Close accepts once. Built as libNoiseCleanAssistant.so.
 */
#include <stdint.h>
#include <stdlib.h>

#define STATUS_SUCCESS 0x00000000u
#define ERROR_INVALID_PARAMETER 0x00000057u

typedef struct CTNC {
    struct CTNC *next;
} CTNC;

static CTNC *sessions;

uint32_t fnCTNCOpen(const uint16_t *capture, const uint16_t *render, void **phCTNC, uint32_t dwFlag)
{
    CTNC *nc;
    (void)dwFlag;
    if (capture == NULL || render == NULL || phCTNC == NULL)
        return ERROR_INVALID_PARAMETER;
    nc = calloc(1, sizeof(CTNC));
    nc->next = sessions;
    sessions = nc;
    *phCTNC = nc;
    return STATUS_SUCCESS;
}

uint32_t fnCTNCClose(void *hCTNC, uint32_t dwFlag)
{
    CTNC **p;
    (void)dwFlag;
    for (p = &sessions; *p != NULL; p = &(*p)->next) {
        if (*p == hCTNC) {
            *p = (*p)->next;
            free(hCTNC);
            return STATUS_SUCCESS;
        }
    }
    return ERROR_INVALID_PARAMETER;
}
