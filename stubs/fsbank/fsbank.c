/*
 * Stand-in for FMOD's FSBank native library (libfsbank), which can't be had here. Build writes
 * an FSB5 from 16-bit PCM wav files, one sound per FSBANK_SUBSOUND named after its first file,
 * and stores every sound as 16-bit PCM whatever format is asked. It encodes nothing.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "../fsb5.h"
#include "fsbank.h"

#define BLOCK_HEADER 16     /* before each block: its size, for the statistics */

static int initialized, ignoreerrors;
static volatile int cancelled;
static FSBANK_MEMORY_ALLOC_CALLBACK useralloc;
static FSBANK_MEMORY_FREE_CALLBACK userfree;
static unsigned current, maximum;

static unsigned char *fsbmemory;   /* the last FSB built with no output file */
static size_t fsbsize, fsbfetched;

static FSBANK_PROGRESSITEM *items; /* one for each sound of the last Build */
static FSBANK_STATEDATA_FAILED *failures;
static unsigned numitems, nextitem;

typedef struct {
    unsigned char *file;           /* the whole wav */
    char *name;
    const unsigned char *data;
    unsigned rate, channels, frames;
} Sound;

static void *allocate(size_t size)
{
    size_t *block = useralloc ? useralloc(size + BLOCK_HEADER, 0, __FILE__) : malloc(size + BLOCK_HEADER);
    if (!block)
        return NULL;
    *block = size;
    current += size;
    if (current > maximum)
        maximum = current;
    return (char *)block + BLOCK_HEADER;
}

static void release(void *p)
{
    if (!p)
        return;
    size_t *block = (size_t *)((char *)p - BLOCK_HEADER);
    current -= *block;
    if (userfree)
        userfree(block, 0, __FILE__);
    else
        free(block);
}

static char *copy_path(const char *path)
{
    char *copy = allocate(strlen(path) + 1);
    if (copy) {
        strcpy(copy, path);
        fsb5_unix_path(copy);
    }
    return copy;
}

static void clear_items(void)
{
    for (unsigned i = 0; i < numitems; i++)
        release((void *)failures[i].errorString);
    release(items);
    release(failures);
    items = NULL;
    failures = NULL;
    numitems = nextitem = 0;
}

/* Reads a 16-bit PCM wav into sound. */
static FSBANK_RESULT read_wav(const char *name, Sound *sound)
{
    char *path = copy_path(name);
    if (!path)
        return FSBANK_ERR_INVALID_BUFFER;
    FILE *f = fopen(path, "rb");
    const char *base = strrchr(path, '/') ? strrchr(path, '/') + 1 : path;
    sound->name = allocate(strlen(base) + 1);
    if (sound->name) {
        strcpy(sound->name, base);
        if (strrchr(sound->name, '.'))
            *strrchr(sound->name, '.') = 0;
    }
    release(path);
    if (!f)
        return FSBANK_ERR_FILE_NOTFOUND;

    long size = -1;
    if (fseek(f, 0, SEEK_END) == 0 && (size = ftell(f)) >= 0 && fseek(f, 0, SEEK_SET) == 0)
        sound->file = allocate(size);
    size_t got = sound->file ? fread(sound->file, 1, size, f) : 0;
    fclose(f);
    const unsigned char *w = sound->file, *fmt = NULL;
    if (!sound->name || !w)
        return FSBANK_ERR_INVALID_BUFFER;
    if (got != (size_t)size || size < 12 || memcmp(w, "RIFF", 4) || memcmp(w + 8, "WAVE", 4))
        return FSBANK_ERR_INVALID_FORMAT;

    uint32_t datasize = 0;
    for (long at = 12; at + 8 <= size;) {
        uint32_t chunksize = fsb5_u32(w + at + 4);
        if (chunksize > size - at - 8)
            break;
        if (!memcmp(w + at, "fmt ", 4) && chunksize >= 16)
            fmt = w + at + 8;
        if (!memcmp(w + at, "data", 4)) {
            sound->data = w + at + 8;
            datasize = chunksize;
        }
        at += 8 + chunksize + (chunksize & 1);
    }
    /* format tag 1 (PCM) at 0, channels at 2, rate at 4, bits at 14 */
    if (!fmt || !sound->data || (fmt[0] | fmt[1] << 8) != 1 || (fmt[14] | fmt[15] << 8) != 16 || !fmt[2])
        return FSBANK_ERR_INVALID_FORMAT;
    sound->channels = fmt[2] | fmt[3] << 8;
    sound->rate = fsb5_u32(fmt + 4);
    sound->frames = datasize / (2 * sound->channels);
    return FSBANK_OK;
}

static void put_u32(unsigned char *p, uint32_t value)
{
    for (int i = 0; i < 4; i++)
        p[i] = value >> 8 * i;
}

static unsigned rate_index(unsigned rate)
{
    for (unsigned i = 1; i < FSB5_RATE_COUNT; i++)
        if (fsb5_rates[i] == rate)
            return i;
    return 0;
}

static size_t align16(size_t n)
{
    return (n + 15) & ~(size_t)15;
}

/* Lays the sounds out as an FSB5 of PCM16; a rate outside the table and more than two channels
 * go in extra chunks. */
static unsigned char *write_fsb(const Sound *sounds, unsigned n, size_t *size)
{
    size_t headers = 0, names = 4 * n, data = 0;
    for (unsigned i = 0; i < n; i++) {
        headers += 8 + (rate_index(sounds[i].rate) ? 0 : 8) + (sounds[i].channels > 2 ? 5 : 0);
        names += strlen(sounds[i].name) + 1;
        data = align16(data + (size_t)sounds[i].frames * sounds[i].channels * 2);
    }
    *size = FSB5_HEADER_SIZE + headers + names + data;
    unsigned char *fsb = allocate(*size);
    if (!fsb)
        return NULL;
    memset(fsb, 0, *size);
    memcpy(fsb, "FSB5", 4);
    put_u32(fsb + 4, 1);
    put_u32(fsb + 8, n);
    put_u32(fsb + 12, headers);
    put_u32(fsb + 16, names);
    put_u32(fsb + 20, data);
    put_u32(fsb + 24, FSB5_CODEC_PCM16);

    unsigned char *h = fsb + FSB5_HEADER_SIZE, *nametable = h + headers;
    size_t nameoffset = 4 * n, offset = 0;
    for (unsigned i = 0; i < n; i++) {
        const Sound *s = &sounds[i];
        int ratechunk = !rate_index(s->rate), channelchunk = s->channels > 2;
        uint64_t mode = (ratechunk || channelchunk) | rate_index(s->rate) << 1 | (s->channels == 2) << 5
            | (uint64_t)(offset / 16) << 6 | (uint64_t)s->frames << 34;
        put_u32(h, mode);
        put_u32(h + 4, mode >> 32);
        h += 8;
        if (ratechunk) {    /* more follow | body size 4 | type */
            put_u32(h, channelchunk | 4 << 1 | FSB5_CHUNK_RATE << 25);
            put_u32(h + 4, s->rate);
            h += 8;
        }
        if (channelchunk) {
            put_u32(h, 1 << 1 | FSB5_CHUNK_CHANNELS << 25);
            h[4] = s->channels;
            h += 5;
        }
        put_u32(nametable + 4 * i, nameoffset);
        strcpy((char *)nametable + nameoffset, s->name);
        nameoffset += strlen(s->name) + 1;
        size_t length = (size_t)s->frames * s->channels * 2;
        memcpy(fsb + FSB5_HEADER_SIZE + headers + names + offset, s->data, length);
        offset = align16(offset + length);
    }
    return fsb;
}

FSBANK_RESULT FSBank_MemoryInit(void *poolmem, int poollen, FSBANK_MEMORY_ALLOC_CALLBACK alloc,
    FSBANK_MEMORY_REALLOC_CALLBACK userrealloc, FSBANK_MEMORY_FREE_CALLBACK free, int memtypeflags)
{
    if (initialized)
        return FSBANK_ERR_IGNORED;
    useralloc = alloc;
    userfree = free;
    return FSBANK_OK;
}

FSBANK_RESULT FSBank_MemoryGetStats(unsigned *currentAllocated, unsigned *maximumAllocated)
{
    if (currentAllocated)
        *currentAllocated = current;
    if (maximumAllocated)
        *maximumAllocated = maximum;
    return FSBANK_OK;
}

FSBANK_RESULT FSBank_FetchFSBMemory(void *data, unsigned length)
{
    if (!initialized)
        return FSBANK_ERR_NOTINITIALIZED;
    if (!data)
        return FSBANK_ERR_INVALID_BUFFER;
    if (!length)
        return FSBANK_ERR_INVALID_LENGTH;
    size_t n = fsbsize - fsbfetched < length ? fsbsize - fsbfetched : length;
    memcpy(data, fsbmemory + fsbfetched, n);
    fsbfetched += n;
    return FSBANK_OK;
}

FSBANK_RESULT FSBank_Init(int version, unsigned flags, unsigned numSimultaneousJobs, const char *cacheDirectory)
{
    initialized = 1;
    ignoreerrors = flags & FSBANK_INIT_IGNOREERRORS;
    return FSBANK_OK;
}

FSBANK_RESULT FSBank_Release(void)
{
    clear_items();
    release(fsbmemory);
    fsbmemory = NULL;
    fsbsize = fsbfetched = 0;
    initialized = 0;
    return FSBANK_OK;
}

FSBANK_RESULT FSBank_BuildCancel(void)
{
    cancelled = 1;
    return FSBANK_OK;
}

/* Fills a FAILED item for sound i, whose stateData names the file. */
static void fail(unsigned i, FSBANK_RESULT result, const char *file)
{
    const char *why = result == FSBANK_ERR_FILE_NOTFOUND ? "cannot open" : "is not a 16-bit PCM wav:";
    char *message = allocate(strlen(why) + strlen(file) + 2);
    if (message)
        sprintf(message, "%s %s", why, file);
    failures[i].errorCode = result;
    failures[i].errorString = message;
    items[i].state = FSBANK_STATE_FAILED;
    items[i].stateData = &failures[i];
}

FSBANK_RESULT FSBank_Build(const FSBANK_SUBSOUND *subSounds, unsigned numSubSounds, int encodeFormat,
    unsigned buildFlags, unsigned quality, const char *encryptKey, const char *outputFileName)
{
    if (!initialized)
        return FSBANK_ERR_NOTINITIALIZED;
    if (!subSounds && numSubSounds)
        return FSBANK_ERR_INVALID_BUFFER;
    cancelled = 0;
    clear_items();
    items = allocate(numSubSounds * sizeof *items + 1);
    failures = allocate(numSubSounds * sizeof *failures + 1);
    Sound *sounds = allocate(numSubSounds * sizeof *sounds + 1);
    if (!items || !failures || !sounds) {
        release(sounds);
        clear_items();
        return FSBANK_ERR_INVALID_BUFFER;
    }
    memset(failures, 0, numSubSounds * sizeof *failures);
    memset(sounds, 0, numSubSounds * sizeof *sounds);

    FSBANK_RESULT result = FSBANK_OK;
    unsigned n = 0;
    for (unsigned i = 0; i < numSubSounds && result == FSBANK_OK; i++) {
        if (cancelled) {
            result = FSBANK_ERR_CANCELLED;
            break;
        }
        const char *file = subSounds[i].numFileNames ? subSounds[i].fileNames[0] : "";
        FSBANK_RESULT r = read_wav(file, &sounds[n]);
        items[numitems++] = (FSBANK_PROGRESSITEM){ i, 0, FSBANK_STATE_FINISHED, NULL };
        if (r == FSBANK_OK) {
            n++;
            continue;
        }
        fail(i, r, file);
        release(sounds[n].file);
        release(sounds[n].name);
        memset(&sounds[n], 0, sizeof *sounds);
        if (!ignoreerrors)
            result = r;
    }

    size_t size = 0;
    unsigned char *fsb = result == FSBANK_OK ? write_fsb(sounds, n, &size) : NULL;
    if (result == FSBANK_OK && !fsb)
        result = FSBANK_ERR_INVALID_BUFFER;
    if (fsb && outputFileName) {
        char *path = copy_path(outputFileName);
        FILE *f = path ? fopen(path, "wb") : NULL;
        if (!f || fwrite(fsb, 1, size, f) != size)
            result = FSBANK_ERR_FILE_NOTFOUND;
        if (f)
            fclose(f);
        release(path);
        release(fsb);
    } else if (fsb) {
        release(fsbmemory);
        fsbmemory = fsb;
        fsbsize = size;
        fsbfetched = 0;
    }
    for (unsigned i = 0; i < n; i++) {
        release(sounds[i].file);
        release(sounds[i].name);
    }
    release(sounds);
    return result;
}

FSBANK_RESULT FSBank_FetchNextProgressItem(FSBANK_PROGRESSITEM *progressItem)
{
    if (!progressItem)
        return FSBANK_ERR_INVALID_BUFFER;
    if (nextitem < numitems)
        *progressItem = items[nextitem++];
    else
        *progressItem = (FSBANK_PROGRESSITEM){ -1, 0, 0, NULL };
    return FSBANK_OK;
}

/* Items stay valid until the next Build or Release. */
FSBANK_RESULT FSBank_ReleaseProgressItem(FSBANK_PROGRESSITEM *progressItem)
{
    return FSBANK_OK;
}
