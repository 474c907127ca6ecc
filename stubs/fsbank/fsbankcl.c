/*
 * Stand-in for FMOD's command-line encoder fsbankcl.exe, which can't be had here. It builds an
 * FSB5 from a list of wav files through the FSBank stand-in (libfsbank), which stores every sound
 * as 16-bit PCM whatever format is asked. The list names one wav a line, relative to its folder.
 *   fsbankcl.exe -format F [-ignore_errors] [-quality Q] [-verbosity V] -o OUT.fsb LIST.txt
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <strings.h>
#include "../fsb5.h"
#include "fsbank.h"

static const char *formats[] = { "PCM", "Vorbis", "FADPCM" };   /* as FSBANK_FORMAT numbers them */

static int usage(const char *why)
{
    fprintf(stderr, "fsbankcl: %s\nusage: fsbankcl.exe -format PCM|Vorbis|FADPCM [-ignore_errors] [-quality 1-100] [-verbosity 0-5] -o OUT.fsb LIST.txt\n", why);
    return 1;
}

int main(int argc, char **argv)
{
    const char *output = NULL;
    char *list = NULL;
    int format = -1, ignore = 0, quality = 0, verbosity = 0;
    for (int i = 1; i < argc; i++) {
        const char *value = i + 1 < argc ? argv[i + 1] : NULL;
        if (!strcmp(argv[i], "-ignore_errors"))
            ignore = 1;
        else if (argv[i][0] != '-')
            list = argv[i];
        else if (!value)
            return usage("an option lacks its value");
        else if (!strcmp(argv[i], "-o"))
            output = argv[++i];
        else if (!strcmp(argv[i], "-quality"))
            quality = atoi(argv[++i]);
        else if (!strcmp(argv[i], "-verbosity"))
            verbosity = atoi(argv[++i]);
        else if (!strcmp(argv[i], "-format")) {
            for (int f = 0; f < 3; f++)
                if (!strcasecmp(value, formats[f]))
                    format = f;
            if (format < 0)
                return usage("unknown format");
            i++;
        } else
            return usage("unknown option");
    }
    if (format < 0 || !output || !list)
        return usage("-format, -o and a list file are needed");

    fsb5_unix_path(list);
    FILE *f = fopen(list, "r");
    if (!f) {
        fprintf(stderr, "fsbankcl: cannot open %s\n", list);
        return 1;
    }
    int folder = strrchr(list, '/') ? strrchr(list, '/') - list + 1 : 0;
    char line[4096];
    char **paths = NULL;
    FSBANK_SUBSOUND *subsounds = NULL;
    unsigned n = 0;
    while (fgets(line, sizeof line, f)) {
        line[strcspn(line, "\r\n")] = 0;
        if (!line[0])
            continue;
        fsb5_unix_path(line);
        paths = realloc(paths, (n + 1) * sizeof *paths);
        subsounds = realloc(subsounds, (n + 1) * sizeof *subsounds);
        paths[n] = malloc(folder + strlen(line) + 1);
        if (!paths || !subsounds || !paths[n]) {
            fprintf(stderr, "fsbankcl: out of memory\n");
            return 1;
        }
        sprintf(paths[n], "%.*s%s", line[0] == '/' ? 0 : folder, list, line);
        subsounds[n] = (FSBANK_SUBSOUND){ NULL, 1 };
        n++;
    }
    fclose(f);
    for (unsigned i = 0; i < n; i++)    /* paths has stopped moving */
        subsounds[i].fileNames = (const char **)&paths[i];

    if (verbosity >= 5)
        printf("Format: %s\nQuality: %d\nIgnore errors: %s\nList: %s (%u sounds)\nOutput: %s\n",
            formats[format], quality, ignore ? "yes" : "no", list, n, output);
    FSBank_Init(0, ignore ? FSBANK_INIT_IGNOREERRORS : FSBANK_INIT_NORMAL, 1, NULL);
    FSBANK_RESULT result = FSBank_Build(subsounds, n, format, 0, quality, NULL, output);
    FSBANK_PROGRESSITEM item;
    while (FSBank_FetchNextProgressItem(&item) == FSBANK_OK && item.subSoundIndex >= 0) {
        if (item.state == FSBANK_STATE_FAILED)
            fprintf(stderr, "Sound %d failed: %s\n", item.subSoundIndex, ((const FSBANK_STATEDATA_FAILED *)item.stateData)->errorString);
        else if (verbosity >= 5)
            printf("Sound %d: %s\n", item.subSoundIndex, paths[item.subSoundIndex]);
        FSBank_ReleaseProgressItem(&item);
    }
    if (result != FSBANK_OK)
        fprintf(stderr, "fsbankcl: build failed, error %d\n", result);
    FSBank_Release();
    return result != FSBANK_OK;
}
