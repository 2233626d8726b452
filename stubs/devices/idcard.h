/*
 * Shared by the ID card reader stand-ins: the card lying on the reader is a UTF-8 text file named
 * by the environment variable IDCARD_FILE, one field a line: name, sex, nation, birthday, address,
 * ID number, issuing department, valid from, valid to, and a photo file's path (may be empty).
 * No variable or no file means no card. The file is read anew at every authentication.
 */
#include <stdio.h>
#include <stdlib.h>
#include <string.h>

enum { NAME, SEX, NATION, BIRTHDAY, ADDRESS, IDCODE, DEPARTMENT, START, END, PHOTO, FIELDS };

static char field[FIELDS][512];
static int has_card;

static int load_card(void)
{
    const char *path = getenv("IDCARD_FILE");
    FILE *f = path ? fopen(path, "r") : NULL;
    int i;
    memset(field, 0, sizeof field);
    has_card = f != NULL;
    for (i = 0; f && i < FIELDS && fgets(field[i], sizeof field[i], f); i++)
        field[i][strcspn(field[i], "\r\n")] = 0;
    if (f) fclose(f);
    return has_card;
}

/* Reads at most size bytes of the photo file; answers the count, -1 without a photo. */
static long read_photo(unsigned char *buffer, long size)
{
    FILE *f = field[PHOTO][0] ? fopen(field[PHOTO], "rb") : NULL;
    long n;
    if (!f) return -1;
    n = (long)fread(buffer, 1, size, f);
    fclose(f);
    return n;
}
