/*
 * Stand-in for the prepaid IC card reader/writer (\LIB\RF\EllalixCardReader.dll): one card lies
 * on the reader and is kept in memory for as long as the process runs. Only the functions that
 * EllalixCardReader calls, with ReaderHelper's signatures. Sectors and wait times are accepted
 * and not used.
 */
#include <stdint.h>
#include <string.h>
#include <time.h>

#define CARD_SERIAL 2712847316u
#define KEY_ERROR (-11006)
#define SERIAL_ERROR (-2)

static struct {
    int written;
    unsigned char key[6];
    int card_type, user_serial, max_use, max_times, balance, count;
    unsigned char card_no[10], pwd[3];
    unsigned last_date, expire;
} card;

static int hex(unsigned char c)
{
    if (c >= '0' && c <= '9') return c - '0';
    if (c >= 'a' && c <= 'f') return c - 'a' + 10;
    if (c >= 'A' && c <= 'F') return c - 'A' + 10;
    return 0;
}

/* The key is the sector key, six bytes. */
static int key_matches(const unsigned char *key)
{
    return card.written && memcmp(card.key, key, sizeof card.key) == 0;
}

/* Card number up to 10 characters, password up to 6 characters kept as three hex pairs. */
static void write_user(int card_type, const unsigned char *card_no, const unsigned char *pwd,
                       int max_use, int max_times, int expire)
{
    int i;
    card.card_type = card_type;
    memset(card.card_no, 0, sizeof card.card_no);
    for (i = 0; i < (int)sizeof card.card_no && card_no[i]; i++) card.card_no[i] = card_no[i];
    memset(card.pwd, 0, sizeof card.pwd);
    for (i = 0; i < 6 && pwd[i]; i++) card.pwd[i / 2] |= hex(pwd[i]) << (i % 2 ? 0 : 4);
    card.max_use = max_use;
    card.max_times = max_times;
    card.expire = (unsigned)expire;
}

void *OpenComm(int CommPort, int Baud)
{
    return CommPort >= 1 && CommPort <= 16 ? (void *)(intptr_t)CommPort : NULL;
}

int CloseComm(void *icDevice)
{
    return 0;
}

unsigned OpenCard(void *icdev, int WaitTime)
{
    return CARD_SERIAL;
}

int QueryUserCard(void *icDevice, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                  int *CardType, int *UserSerno, unsigned char *CardNo, unsigned char *UserPassword,
                  int *MaxUse, int *MaxTimes, int *UserType, unsigned *CardSerno, int *Balance,
                  unsigned *LastDate, unsigned *ExpireTime, int *Count, int *DerateCount, int WaitTime)
{
    if (!key_matches(SystemKey)) return KEY_ERROR;
    *CardType = card.card_type;
    *UserSerno = card.user_serial;
    memcpy(CardNo, card.card_no, sizeof card.card_no);
    memcpy(UserPassword, card.pwd, sizeof card.pwd);
    *MaxUse = card.max_use;
    *MaxTimes = card.max_times;
    *UserType = 0; /* never written by this card's commands */
    *CardSerno = CARD_SERIAL;
    *Balance = card.balance;
    *LastDate = card.last_date;
    *ExpireTime = card.expire;
    *Count = card.count;
    *DerateCount = 0;
    return 0;
}

int InitPosUserCard(void *icdev, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                    int LockExtend, int CardType, int UserSerno, const unsigned char *CardNo,
                    const unsigned char *UserPassword, int MaxUse, int MaxTimes, int ExpireTime,
                    unsigned *CardSerno, int WaitTime)
{
    if (card.written && !key_matches(SystemKey)) return KEY_ERROR;
    memset(&card, 0, sizeof card);
    card.written = 1;
    memcpy(card.key, SystemKey, sizeof card.key);
    card.user_serial = UserSerno;
    write_user(CardType, CardNo, UserPassword, MaxUse, MaxTimes, ExpireTime);
    *CardSerno = CARD_SERIAL;
    return 0;
}

int SavePosUserCard(void *icdev, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                    unsigned CardSerno, int Value, int *Count, int *Balance, int WaitTime)
{
    time_t now = time(NULL);
    struct tm *today = localtime(&now);
    if (!key_matches(SystemKey)) return KEY_ERROR;
    if (CardSerno != CARD_SERIAL) return SERIAL_ERROR;
    card.balance += Value;
    if (Value < 0) card.count++;
    card.last_date = (today->tm_year + 1900) * 10000 + (today->tm_mon + 1) * 100 + today->tm_mday;
    *Count = card.count;
    *Balance = card.balance;
    return 0;
}

int ResetPosUserCard(void *icdev, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                     int LockExtend, unsigned CardSern, int WaitTime)
{
    if (!key_matches(SystemKey)) return KEY_ERROR;
    if (CardSern != CARD_SERIAL) return SERIAL_ERROR;
    memset(&card, 0, sizeof card);
    return 0;
}

int ChangPosUserCard(void *icdev, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                     unsigned CardSerno, int CardType, const unsigned char *CardNo,
                     const unsigned char *UserPassword, int MaxUse, int MaxTimes, int ExpireTime,
                     int WaitTime)
{
    if (!key_matches(SystemKey)) return KEY_ERROR;
    if (CardSerno != CARD_SERIAL) return SERIAL_ERROR;
    write_user(CardType, CardNo, UserPassword, MaxUse, MaxTimes, ExpireTime);
    return 0;
}

int RepairUserCardBCC(void *icdev, const unsigned char *SystemKey, int MainSector, int ExtendSector,
                      int WaitTime)
{
    return key_matches(SystemKey) ? 0 : KEY_ERROR;
}
