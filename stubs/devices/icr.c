/*
 * Stand-in for the ICR second-generation ID card reader (\LIB\ICR\ICRReader.dll). Only the
 * functions that ICRRepository calls. Text fields come as UTF-8, Mono's ANSI.
 */
#include <openssl/evp.h>
#include "idcard.h"

#define PHOTO_SIZE (1024 * 256)

int InitCommExt(void) { return 1; }

int CloseComm(void) { return 1; }

int Authenticate(void) { return load_card(); }

int Read_Content(int Active) { return has_card; }

int GetBmpPhotoExt(void) { return 1; }

static int text(int i, char *data, int cbData)
{
    if (cbData <= 0) return 0;
    snprintf(data, cbData, "%s", field[i]);
    return 1;
}

int getName(char *data, int cbData) { return text(NAME, data, cbData); }
int getSex(char *data, int cbData) { return text(SEX, data, cbData); }
int getNation(char *data, int cbData) { return text(NATION, data, cbData); }
int getBirthdate(char *data, int cbData) { return text(BIRTHDAY, data, cbData); }
int getAddress(char *data, int cbData) { return text(ADDRESS, data, cbData); }
int getIDNum(char *data, int cbData) { return text(IDCODE, data, cbData); }
int getIssue(char *data, int cbData) { return text(DEPARTMENT, data, cbData); }
int getEffectedDate(char *data, int cbData) { return text(START, data, cbData); }
int getExpiredDate(char *data, int cbData) { return text(END, data, cbData); }

int getBMPPhotoBase64(char *data, int cbData)
{
    static unsigned char photo[PHOTO_SIZE], base64[PHOTO_SIZE / 3 * 4 + 8];
    long n = read_photo(photo, sizeof photo);
    if (n < 0 || cbData <= 0) return 0;
    EVP_EncodeBlock(base64, photo, (int)n);
    snprintf(data, cbData, "%s", (char *)base64);
    return 1;
}
