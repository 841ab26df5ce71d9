/*
 * Stand-in for winscard.dll and the KeyToken device behind it. Not the product's code and not the
 * real PC/SC layer: it exists so that KeyTokenInit.SCard and KeyToken run on Linux without a
 * token. Built as libwinscard.so, which Mono loads for DllImport("winscard.dll").
 *
 * The folder named by KEYTOKEN_DIR holds one file per plugged token, and each file is one reader
 * of the same name. An empty file is a new token (life cycle 0, serial number from its name);
 * every change is saved back into the file; removing the file unplugs the token.
 *
 * Only the functions that SCard declares and KeyToken reaches are here, with SCard's signatures:
 * 32-bit handles and lengths, ANSI strings. The token answers these APDUs (CLA 80):
 *   CA GET INFO      Le                   manufacturer 32, model 16, hardware and firmware version
 *                                         2 each, serial 16, life cycle 1, label 32, slot count 1,
 *                                         one state byte a slot (1 key, 2 certificate)
 *   B0 READ          P1 object, P2 block  a block of 128 bytes; a shorter one is the last
 *   D6 WRITE         P1 object, P2 block  the object ends after this block
 *   0E ERASE         P1 object
 *   20 VERIFY        PIN                  63Cx wrong with x tries left, 6983 locked
 *   24 CHANGE PIN    n, current PIN (n bytes), new PIN
 *   E0 INITIALISE    n, label (n bytes), PIN: wipes everything, five tries, life cycle 1
 * Objects 10-18 are read freely, 20-2F need the PIN, 30-3F are never read; writing and erasing
 * always need the PIN verified on the same connection.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <stdlib.h>
#include <string.h>
#include <sys/stat.h>

#define S_SUCCESS 0
#define E_INVALID_HANDLE ((int32_t)0x80100003)
#define E_INSUFFICIENT_BUFFER ((int32_t)0x80100008)
#define E_NO_READERS_AVAILABLE ((int32_t)0x8010002E)
#define W_REMOVED_CARD ((int32_t)0x80100069)

#define SLOTS 8
#define BLOCK 128
#define MAX_OBJECT (256 * BLOCK)
#define MAX_HANDLES 64

struct token {
    uint8_t life, tries, pin_len, label_len;
    uint8_t pin[16], label[32];
    uint32_t len[256];
    uint8_t *data[256];
};

static struct {
    int used, verified;
    char name[256];
} handles[MAX_HANDLES];

static uint32_t next_context = 1;

static const char *folder(void)
{
    const char *dir = getenv("KEYTOKEN_DIR");
    return dir ? dir : "";
}

static int token_path(char *path, size_t size, const char *name)
{
    struct stat st;
    if (strchr(name, '/') || name[0] == '.' || name[0] == '\0')
        return 0;
    snprintf(path, size, "%s/%s", folder(), name);
    return stat(path, &st) == 0 && S_ISREG(st.st_mode);
}

static void token_free(struct token *t)
{
    for (int i = 0; i < 256; i++)
        free(t->data[i]);
}

/* File: life, tries, PIN length, PIN[16], label length, label[32], then (id, length 2, data). */
static int token_load(struct token *t, const char *name)
{
    char path[4096];
    uint8_t head[52];
    memset(t, 0, sizeof *t);
    if (!token_path(path, sizeof path, name))
        return 0;
    FILE *f = fopen(path, "rb");
    if (!f)
        return 0;
    if (fread(head, 1, sizeof head, f) == sizeof head) {
        t->life = head[0];
        t->tries = head[1];
        t->pin_len = head[2] > 16 ? 16 : head[2];
        memcpy(t->pin, head + 3, 16);
        t->label_len = head[19] > 32 ? 32 : head[19];
        memcpy(t->label, head + 20, 32);
        int id;
        uint8_t l[2];
        while ((id = fgetc(f)) != EOF && fread(l, 1, 2, f) == 2) {
            uint32_t n = (uint32_t)l[0] << 8 | l[1];
            free(t->data[id]);
            t->data[id] = malloc(n ? n : 1);
            t->len[id] = (uint32_t)fread(t->data[id], 1, n, f);
        }
    }
    fclose(f);
    return 1;
}

static void token_save(const struct token *t, const char *name)
{
    char path[4096];
    uint8_t head[52] = {t->life, t->tries, t->pin_len};
    if (!token_path(path, sizeof path, name))
        return;
    memcpy(head + 3, t->pin, 16);
    head[19] = t->label_len;
    memcpy(head + 20, t->label, 32);
    FILE *f = fopen(path, "wb");
    if (!f)
        return;
    fwrite(head, 1, sizeof head, f);
    for (int id = 0; id < 256; id++) {
        if (!t->data[id])
            continue;
        fputc(id, f);
        fputc((int)(t->len[id] >> 8), f);
        fputc((int)(t->len[id] & 0xFF), f);
        fwrite(t->data[id], 1, t->len[id], f);
    }
    fclose(f);
}

static int valid_object(int id)
{
    return (id >= 0x10 && id <= 0x18) || (id >= 0x20 && id < 0x20 + SLOTS) ||
           (id >= 0x28 && id <= 0x2A) || (id >= 0x30 && id < 0x30 + SLOTS);
}

/* A PIN presented with VERIFY or CHANGE PIN: 0x9000, or the status word of a refusal. */
static int check_pin(struct token *t, const uint8_t *pin, int n, int *changed)
{
    if (t->life == 3)
        return 0x6983;
    if (t->life != 1)
        return 0x6985;
    *changed = 1;
    if (n == t->pin_len && memcmp(pin, t->pin, (size_t)n) == 0) {
        t->tries = 5;
        return 0x9000;
    }
    if (t->tries > 0)
        t->tries--;
    if (t->tries == 0)
        t->life = 3;
    return 0x63C0 | t->tries;
}

static int apdu(int h, struct token *t, const uint8_t *in, uint32_t in_len, uint8_t *out, uint32_t *out_len, int *changed)
{
    uint8_t ins = in[1], p1 = in[2], p2 = in[3];
    int lc = in_len > 5 ? in[4] : 0;
    const uint8_t *d = in + 5;
    *out_len = 0;
    if (in_len < 4 || in[0] != 0x80 || (in_len > 5 && in_len != (uint32_t)lc + 5))
        return 0x6700;

    switch (ins) {
    case 0xCA: {
        static const char manufacturer[] = "KeyToken stand-in", model[] = "KeyToken HSM";
        const char *name = handles[h].name;
        memset(out, ' ', 102);
        memcpy(out, manufacturer, strlen(manufacturer));
        memcpy(out + 32, model, strlen(model));
        out[48] = 1, out[49] = 0, out[50] = 1, out[51] = 0;
        memcpy(out + 52, name, strlen(name) > 16 ? 16 : strlen(name));
        out[68] = t->life;
        memcpy(out + 69, t->label, t->label_len);
        out[101] = SLOTS;
        for (int i = 0; i < SLOTS; i++)
            out[102 + i] = (t->data[0x30 + i] ? 1 : 0) | (t->data[0x10 + i] ? 2 : 0);
        *out_len = 102 + SLOTS;
        return 0x9000;
    }
    case 0xB0: {
        if (!valid_object(p1))
            return 0x6A86;
        if (p1 >= 0x30 || (p1 >= 0x20 && !handles[h].verified))
            return 0x6982;
        if (!t->data[p1])
            return 0x6A82;
        uint32_t offset = (uint32_t)p2 * BLOCK;
        if (offset > t->len[p1])
            return 0x6B00;
        *out_len = t->len[p1] - offset < BLOCK ? t->len[p1] - offset : BLOCK;
        memcpy(out, t->data[p1] + offset, *out_len);
        return 0x9000;
    }
    case 0xD6:
    case 0x0E: {
        if (!valid_object(p1))
            return 0x6A86;
        if (!handles[h].verified || t->life != 1)
            return 0x6982;
        if (ins == 0x0E) {
            free(t->data[p1]);
            t->data[p1] = NULL;
            t->len[p1] = 0;
            *changed = 1;
            return 0x9000;
        }
        uint32_t offset = (uint32_t)p2 * BLOCK;
        if (lc == 0 || (p2 > 0 && (!t->data[p1] || offset > t->len[p1])) || offset + lc > MAX_OBJECT)
            return 0x6B00;
        /* Block 0 starts the object anew: its old bytes are all overwritten or cut off. */
        t->data[p1] = realloc(t->data[p1], offset + lc);
        memcpy(t->data[p1] + offset, d, (size_t)lc);
        t->len[p1] = offset + lc;
        *changed = 1;
        return 0x9000;
    }
    case 0x20: {
        int sw = check_pin(t, d, lc, changed);
        handles[h].verified = sw == 0x9000;
        return sw;
    }
    case 0x24: {
        if (lc < 1 || d[0] >= lc)
            return 0x6A80;
        int new_len = lc - 1 - d[0];
        if (new_len < 1 || new_len > 16)
            return 0x6A80;
        int sw = check_pin(t, d + 1, d[0], changed);
        handles[h].verified = sw == 0x9000;
        if (sw == 0x9000) {
            t->pin_len = (uint8_t)new_len;
            memcpy(t->pin, d + 1 + d[0], (size_t)new_len);
        }
        return sw;
    }
    case 0xE0: {
        if (lc < 1 || d[0] > 32 || lc - 1 - d[0] < 1 || lc - 1 - d[0] > 16)
            return 0x6A80;
        token_free(t);
        memset(t, 0, sizeof *t);
        t->label_len = d[0];
        memcpy(t->label, d + 1, d[0]);
        t->pin_len = (uint8_t)(lc - 1 - d[0]);
        memcpy(t->pin, d + 1 + d[0], t->pin_len);
        t->tries = 5;
        t->life = 1;
        handles[h].verified = 0;
        *changed = 1;
        return 0x9000;
    }
    }
    return 0x6D00;
}

int32_t SCardEstablishContext(uint32_t scope, void *reserved1, void *reserved2, uint32_t *context)
{
    (void)scope, (void)reserved1, (void)reserved2;
    *context = next_context++;
    return S_SUCCESS;
}

int32_t SCardReleaseContext(uint32_t context)
{
    (void)context;
    return S_SUCCESS;
}

/* One reader per token file, as a list of names each ended by a NUL, and a NUL after the last. */
int32_t SCardListReaders(uint32_t context, const char *groups, char *readers, uint32_t *length)
{
    char list[8192], path[4096];
    uint32_t n = 0;
    (void)context, (void)groups;
    DIR *dir = opendir(folder());
    struct dirent *e;
    while (dir && (e = readdir(dir)) != NULL) {
        size_t l = strlen(e->d_name) + 1;
        if (token_path(path, sizeof path, e->d_name) && n + l < sizeof list - 1) {
            memcpy(list + n, e->d_name, l);
            n += (uint32_t)l;
        }
    }
    if (dir)
        closedir(dir);
    if (n == 0)
        return E_NO_READERS_AVAILABLE;
    list[n++] = '\0';
    if (readers) {
        if (*length < n)
            return E_INSUFFICIENT_BUFFER;
        memcpy(readers, list, n);
    }
    *length = n;
    return S_SUCCESS;
}

int32_t SCardConnect(uint32_t context, const char *reader, uint32_t share, uint32_t protocols, uint32_t *card, uint32_t *protocol)
{
    char path[4096];
    (void)context, (void)share;
    if (!token_path(path, sizeof path, reader))
        return W_REMOVED_CARD;
    for (int h = 1; h < MAX_HANDLES; h++) {
        if (!handles[h].used) {
            handles[h].used = 1;
            handles[h].verified = 0;
            snprintf(handles[h].name, sizeof handles[h].name, "%s", reader);
            *card = (uint32_t)h;
            *protocol = protocols;
            return S_SUCCESS;
        }
    }
    return E_INVALID_HANDLE;
}

static int known(uint32_t card)
{
    return card > 0 && card < MAX_HANDLES && handles[card].used;
}

int32_t SCardDisconnect(uint32_t card, uint32_t disposition)
{
    (void)disposition;
    if (!known(card))
        return E_INVALID_HANDLE;
    handles[card].used = 0;
    return S_SUCCESS;
}

int32_t SCardBeginTransaction(uint32_t card)
{
    return known(card) ? S_SUCCESS : E_INVALID_HANDLE;
}

int32_t SCardEndTransaction(uint32_t card, uint32_t disposition)
{
    (void)disposition;
    return known(card) ? S_SUCCESS : E_INVALID_HANDLE;
}

int32_t SCardTransmit(uint32_t card, const void *send_pci, const uint8_t *send, uint32_t send_length,
                      void *recv_pci, uint8_t *recv, uint32_t *recv_length)
{
    struct token t;
    uint8_t out[258];
    uint32_t out_len = 0;
    int changed = 0;
    (void)send_pci, (void)recv_pci;
    if (!known(card))
        return E_INVALID_HANDLE;
    if (!token_load(&t, handles[card].name))
        return W_REMOVED_CARD;
    int sw = send_length < 4 ? 0x6700 : apdu((int)card, &t, send, send_length, out, &out_len, &changed);
    if (changed)
        token_save(&t, handles[card].name);
    token_free(&t);
    out[out_len] = (uint8_t)(sw >> 8);
    out[out_len + 1] = (uint8_t)sw;
    memcpy(recv, out, out_len + 2);
    *recv_length = out_len + 2;
    return S_SUCCESS;
}
