/* The FSB5 layout shared by the FMOD and FSBank stand-ins. All values are little-endian. */
#ifndef FSB5_H
#define FSB5_H

#include <stdint.h>

#define FSB5_HEADER_SIZE 60     /* version 1; version 0 has one more u32 */
#define FSB5_CODEC_PCM16 2

/* Sample rates by the index in bits 1-4 of a sound header; 0 means a rate chunk holds it. */
static const unsigned fsb5_rates[] = { 0, 8000, 11000, 11025, 16000, 22050, 24000, 32000, 44100, 48000 };
#define FSB5_RATE_COUNT (sizeof fsb5_rates / sizeof fsb5_rates[0])

/* Extra chunk types after a sound header. */
#define FSB5_CHUNK_CHANNELS 1
#define FSB5_CHUNK_RATE 2

static inline uint32_t fsb5_u32(const unsigned char *p)
{
    return p[0] | p[1] << 8 | p[2] << 16 | (uint32_t)p[3] << 24;
}

/* FMOD and FSBank take '\' in a path as '/'. */
static inline void fsb5_unix_path(char *path)
{
    for (; *path; path++)
        if (*path == '\\')
            *path = '/';
}

#endif
