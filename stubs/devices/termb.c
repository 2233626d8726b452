/*
 * Stand-in for the CVR second-generation ID card reader (\LIB\CVR\termb.dll), on USB1 (port
 * 1001). Only the functions that CVRRepository calls. Text fields come GB2312-encoded, as the
 * reader gives them.
 */
#include <iconv.h>
#include "idcard.h"

#define PHOTO_SIZE 38862

int CVR_InitComm(int Port) { return Port == 1001; }

int CVR_Authenticate(void) { return load_card(); }

int CVR_Read_Content(int Active) { return has_card; }

int CVR_CloseComm(void) { return 1; }

static int gb2312(int i, char *strTmp, int *strLen)
{
    iconv_t cd = iconv_open("GB2312", "UTF-8");
    char *in = field[i], *out = strTmp;
    size_t inleft = strlen(in), outleft = 255;
    if (cd == (iconv_t)-1) return 0;
    iconv(cd, &in, &inleft, &out, &outleft);
    iconv_close(cd);
    *out = 0;
    *strLen = (int)(out - strTmp);
    return 1;
}

int GetPeopleName(char *strTmp, int *strLen) { return gb2312(NAME, strTmp, strLen); }
int GetPeopleSex(char *strTmp, int *strLen) { return gb2312(SEX, strTmp, strLen); }
int GetPeopleNation(char *strTmp, int *strLen) { return gb2312(NATION, strTmp, strLen); }
int GetPeopleBirthday(char *strTmp, int *strLen) { return gb2312(BIRTHDAY, strTmp, strLen); }
int GetPeopleAddress(char *strTmp, int *strLen) { return gb2312(ADDRESS, strTmp, strLen); }
int GetPeopleIDCode(char *strTmp, int *strLen) { return gb2312(IDCODE, strTmp, strLen); }
int GetDepartment(char *strTmp, int *strLen) { return gb2312(DEPARTMENT, strTmp, strLen); }
int GetStartDate(char *strTmp, int *strLen) { return gb2312(START, strTmp, strLen); }
int GetEndDate(char *strTmp, int *strLen) { return gb2312(END, strTmp, strLen); }

int GetBMPData(unsigned char *bmpbuffer, int *strLen)
{
    long n = read_photo(bmpbuffer, PHOTO_SIZE);
    if (n < 0) return 0;
    *strLen = (int)n;
    return 1;
}
