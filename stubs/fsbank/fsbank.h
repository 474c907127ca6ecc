/* The FSBank stand-in's entry points and types, as src/FsBank declares them. */
#ifndef FSBANK_H
#define FSBANK_H

typedef enum {
    FSBANK_OK, FSBANK_ERR_CANCELLED, FSBANK_ERR_FILE_NOTFOUND, FSBANK_ERR_IGNORED,
    FSBANK_ERR_INVALID_BUFFER, FSBANK_ERR_INVALID_FORMAT, FSBANK_ERR_INVALID_LENGTH,
    FSBANK_ERR_NOTINITIALIZED
} FSBANK_RESULT;

enum { FSBANK_INIT_NORMAL = 0, FSBANK_INIT_IGNOREERRORS = 1 };
enum { FSBANK_FORMAT_PCM, FSBANK_FORMAT_VORBIS, FSBANK_FORMAT_FADPCM };
enum { FSBANK_STATE_FINISHED = 5, FSBANK_STATE_FAILED = 6 };

typedef struct {
    const char **fileNames;
    unsigned numFileNames;
    unsigned overrideFlags;
    unsigned overrideQuality;
    float desiredSampleRate;
    float percentOptimizedRate;
} FSBANK_SUBSOUND;

typedef struct {
    int subSoundIndex;
    int threadIndex;
    int state;
    const void *stateData;
} FSBANK_PROGRESSITEM;

typedef struct {
    int errorCode;
    const char *errorString;
} FSBANK_STATEDATA_FAILED;

typedef void *(*FSBANK_MEMORY_ALLOC_CALLBACK)(unsigned size, unsigned type, const char *sourceStr);
typedef void *(*FSBANK_MEMORY_REALLOC_CALLBACK)(void *ptr, unsigned size, unsigned type, const char *sourceStr);
typedef void (*FSBANK_MEMORY_FREE_CALLBACK)(void *ptr, unsigned type, const char *sourceStr);

FSBANK_RESULT FSBank_MemoryInit(void *poolmem, int poollen, FSBANK_MEMORY_ALLOC_CALLBACK useralloc,
    FSBANK_MEMORY_REALLOC_CALLBACK userrealloc, FSBANK_MEMORY_FREE_CALLBACK userfree, int memtypeflags);
FSBANK_RESULT FSBank_MemoryGetStats(unsigned *currentAllocated, unsigned *maximumAllocated);
FSBANK_RESULT FSBank_FetchFSBMemory(void *data, unsigned length);
FSBANK_RESULT FSBank_Init(int version, unsigned flags, unsigned numSimultaneousJobs, const char *cacheDirectory);
FSBANK_RESULT FSBank_Release(void);
FSBANK_RESULT FSBank_Build(const FSBANK_SUBSOUND *subSounds, unsigned numSubSounds, int encodeFormat,
    unsigned buildFlags, unsigned quality, const char *encryptKey, const char *outputFileName);
FSBANK_RESULT FSBank_BuildCancel(void);
FSBANK_RESULT FSBank_FetchNextProgressItem(FSBANK_PROGRESSITEM *progressItem);
FSBANK_RESULT FSBank_ReleaseProgressItem(FSBANK_PROGRESSITEM *progressItem);

#endif
