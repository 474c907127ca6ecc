/*
 * Stand-in for FMOD's low-level native library (libfmod), which can't be had here. It does what
 * Fmod Bank Tools asks of it: it opens FSB5 files of PCM sounds and gives each subsound's rate,
 * format, length, name and samples. It plays nothing.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include "../fsb5.h"

enum { OK = 0, ERR_FILE_BAD = 13, ERR_FILE_EOF = 16, ERR_FILE_NOTFOUND = 18, ERR_FORMAT = 19,
       ERR_INVALID_HANDLE = 30, ERR_INVALID_PARAM = 31, ERR_MEMORY = 38 };
enum { SOUND_TYPE_FSB = 5, TIMEUNIT_PCMBYTES = 4, DEFAULT_PRIORITY = 128 };
enum { KIND_SYSTEM = 1, KIND_SOUND };

typedef struct Object {
    int kind;
    unsigned char *file;        /* the whole FSB, held by the sound that opened it */
    void *parent;               /* a subsound's sound */
    void **subsounds;           /* a sound's subsounds; a released one is NULL */
    int numsubsounds;
    char *name;
    const unsigned char *data;  /* a subsound's PCM bytes */
    uint64_t length, position;
    int format, channels, bits;
    unsigned rate;
} Object;

/* A handle is an index into this table, plus one, and is never reused: a released or unknown
 * handle finds nothing. */
static Object **objects;
static uintptr_t count;

static void *add(int kind)
{
    Object **grown = realloc(objects, (count + 1) * sizeof *objects);
    if (!grown)
        return NULL;
    objects = grown;
    objects[count] = calloc(1, sizeof **objects);
    if (!objects[count])
        return NULL;
    objects[count]->kind = kind;
    return (void *)++count;
}

static Object *find(void *handle, int kind)
{
    uintptr_t index = (uintptr_t)handle;
    if (index == 0 || index > count || !objects[index - 1] || objects[index - 1]->kind != kind)
        return NULL;
    return objects[index - 1];
}

/* Frees the object and empties its place in the table. */
static void drop(void *handle)
{
    free(objects[(uintptr_t)handle - 1]);
    objects[(uintptr_t)handle - 1] = NULL;
}

/* Frees a sound with its subsounds, or a subsound, which leaves its sound. */
static void release_sound(void *handle)
{
    Object *o = find(handle, KIND_SOUND);
    Object *parent = find(o->parent, KIND_SOUND);
    for (int i = 0; i < o->numsubsounds; i++)
        if (o->subsounds[i])
            release_sound(o->subsounds[i]);
    for (int i = 0; parent && i < parent->numsubsounds; i++)
        if (parent->subsounds[i] == handle)
            parent->subsounds[i] = NULL;
    free(o->subsounds);
    free(o->file);
    free(o->name);
    drop(handle);
}

int FMOD_System_Create(void **system)
{
    if (!system)
        return ERR_INVALID_PARAM;
    *system = add(KIND_SYSTEM);
    return *system ? OK : ERR_MEMORY;
}

int FMOD_System_Init(void *system, int maxchannels, unsigned flags, void *extradriverdata)
{
    return find(system, KIND_SYSTEM) ? OK : ERR_INVALID_HANDLE;
}

int FMOD_System_Close(void *system)
{
    return find(system, KIND_SYSTEM) ? OK : ERR_INVALID_HANDLE;
}

int FMOD_System_Release(void *system)
{
    if (!find(system, KIND_SYSTEM))
        return ERR_INVALID_HANDLE;
    drop(system);
    return OK;
}

/* Reads the FSB5 in s->file (size bytes) into its subsounds. */
static int open_fsb(void *sound, size_t size)
{
    Object *s = find(sound, KIND_SOUND);
    const unsigned char *f = s->file;
    if (size < FSB5_HEADER_SIZE || memcmp(f, "FSB5", 4) != 0)
        return ERR_FORMAT;
    uint64_t header = fsb5_u32(f + 4) == 0 ? FSB5_HEADER_SIZE + 4 : FSB5_HEADER_SIZE;
    uint32_t numsounds = fsb5_u32(f + 8), headers = fsb5_u32(f + 12), names = fsb5_u32(f + 16);
    uint32_t datasize = fsb5_u32(f + 20), codec = fsb5_u32(f + 24);
    if (codec < 1 || codec > 5)     /* PCM8, PCM16, PCM24, PCM32 and PCMFLOAT only */
        return ERR_FORMAT;
    if (header + headers + names + datasize > size)
        return ERR_FILE_BAD;
    s->subsounds = calloc(numsounds, sizeof *s->subsounds);
    if (numsounds && !s->subsounds)
        return ERR_MEMORY;
    s->numsubsounds = numsounds;

    const unsigned char *p = f + header, *end = p + headers, *nametable = end, *data = end + names;
    for (uint32_t i = 0; i < numsounds; i++) {
        if (end - p < 8)
            return ERR_FILE_BAD;
        uint64_t mode = fsb5_u32(p) | (uint64_t)fsb5_u32(p + 4) << 32;
        p += 8;
        unsigned rateindex = mode >> 1 & 15;
        unsigned channels = (mode >> 5 & 1) + 1, rate = rateindex < FSB5_RATE_COUNT ? fsb5_rates[rateindex] : 0;
        for (int more = mode & 1; more;) {
            if (end - p < 4)
                return ERR_FILE_BAD;
            uint32_t chunk = fsb5_u32(p), chunksize = chunk >> 1 & 0xFFFFFF;
            p += 4;
            if ((uint64_t)(end - p) < chunksize)
                return ERR_FILE_BAD;
            if (chunk >> 25 == FSB5_CHUNK_CHANNELS && chunksize >= 1)
                channels = p[0];
            if (chunk >> 25 == FSB5_CHUNK_RATE && chunksize >= 4)
                rate = fsb5_u32(p);
            more = chunk & 1;
            p += chunksize;
        }
        uint64_t offset = (mode >> 6 & 0xFFFFFFF) * 16, bits = codec == 1 ? 8 : codec == 2 ? 16 : codec == 3 ? 24 : 32;
        uint64_t length = (mode >> 34) * channels * bits / 8;
        if (offset + length > datasize)
            return ERR_FILE_BAD;

        void *handle = add(KIND_SOUND);
        if (!handle)
            return ERR_MEMORY;
        s->subsounds[i] = handle;
        Object *sub = find(handle, KIND_SOUND);
        uint32_t nameoffset = names >= 4 * (i + 1) ? fsb5_u32(nametable + 4 * i) : names;
        sub->name = nameoffset < names ? strndup((const char *)nametable + nameoffset, names - nameoffset) : strdup("");
        if (!sub->name)
            return ERR_MEMORY;
        sub->parent = sound;
        sub->data = data + offset;
        sub->length = length;
        sub->format = codec;            /* the PCM codecs number as FMOD's SOUND_FORMAT */
        sub->bits = bits;
        sub->channels = channels;
        sub->rate = rate;
    }
    return OK;
}

int FMOD_System_CreateSound(void *system, const char *name, unsigned mode, void *exinfo, void **sound)
{
    if (!find(system, KIND_SYSTEM))
        return ERR_INVALID_HANDLE;
    if (!name || !sound)
        return ERR_INVALID_PARAM;
    char *path = strdup(name);
    if (!path)
        return ERR_MEMORY;
    fsb5_unix_path(path);
    FILE *file = fopen(path, "rb");
    free(path);
    if (!file)
        return ERR_FILE_NOTFOUND;

    int result = ERR_MEMORY;
    void *handle = add(KIND_SOUND);
    Object *s = find(handle, KIND_SOUND);
    long size = -1;
    if (s && fseek(file, 0, SEEK_END) == 0 && (size = ftell(file)) >= 0 && fseek(file, 0, SEEK_SET) == 0)
        s->file = malloc(size + 1);
    if (s && s->file)
        result = fread(s->file, 1, size, file) == (size_t)size ? open_fsb(handle, size) : ERR_FILE_BAD;
    fclose(file);
    if (result != OK && s)
        release_sound(handle);
    *sound = result == OK ? handle : NULL;
    return result;
}

int FMOD_Sound_Release(void *sound)
{
    if (!find(sound, KIND_SOUND))
        return ERR_INVALID_HANDLE;
    release_sound(sound);
    return OK;
}

int FMOD_Sound_GetNumSubSounds(void *sound, int *numsubsounds)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (!numsubsounds)
        return ERR_INVALID_PARAM;
    *numsubsounds = s->numsubsounds;
    return OK;
}

int FMOD_Sound_GetSubSound(void *sound, int index, void **subsound)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (!subsound || index < 0 || index >= s->numsubsounds)
        return ERR_INVALID_PARAM;
    *subsound = s->subsounds[index];
    return *subsound ? OK : ERR_INVALID_HANDLE;
}

static int frame_bytes(const Object *s)
{
    return s->channels * s->bits / 8;
}

int FMOD_Sound_SeekData(void *sound, unsigned pcm)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if ((uint64_t)pcm * frame_bytes(s) > s->length)
        return ERR_INVALID_PARAM;
    s->position = (uint64_t)pcm * frame_bytes(s);
    return OK;
}

int FMOD_Sound_GetDefaults(void *sound, float *frequency, int *priority)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (frequency)
        *frequency = s->rate;
    if (priority)
        *priority = DEFAULT_PRIORITY;
    return OK;
}

int FMOD_Sound_GetFormat(void *sound, int *type, int *format, int *channels, int *bits)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (type)
        *type = SOUND_TYPE_FSB;
    if (format)
        *format = s->format;
    if (channels)
        *channels = s->channels;
    if (bits)
        *bits = s->bits;
    return OK;
}

int FMOD_Sound_GetLength(void *sound, unsigned *length, unsigned timeunit)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (!length || timeunit != TIMEUNIT_PCMBYTES)
        return ERR_INVALID_PARAM;
    *length = s->length;
    return OK;
}

int FMOD_Sound_GetName(void *sound, char *name, int namelen)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (!name || namelen <= 0)
        return ERR_INVALID_PARAM;
    snprintf(name, namelen, "%s", s->name ? s->name : "");
    return OK;
}

/* Reads PCM bytes from the current position; at the end there are none left to read. */
int FMOD_Sound_ReadData(void *sound, void *buffer, unsigned length, unsigned *read)
{
    Object *s = find(sound, KIND_SOUND);
    if (!s)
        return ERR_INVALID_HANDLE;
    if (!buffer && length)
        return ERR_INVALID_PARAM;
    uint64_t left = s->length - s->position, n = length < left ? length : left;
    if (read)
        *read = n;
    if (length && !left)
        return ERR_FILE_EOF;
    if (n)
        memcpy(buffer, s->data + s->position, n);
    s->position += n;
    return OK;
}
