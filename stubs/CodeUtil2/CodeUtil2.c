/*
 * Stand-in for CodeUtil2.dll, the barcode reader vendor's library, and for the readers behind it;
 * neither is available as a package. It exports only the Code_* functions the program calls, with the
 * signatures of its DllImport lines, and simulates plainly:
 *   - two readers: an HID reader (handle 1A01) and a reader in keyboard mode (handle 1A02);
 *   - the device list as <CodeDevices><device><type/><path/><devHandle/></device>...</CodeDevices>;
 *   - reader information as <RD><RR SN= MD= HR= DV=/><FW VS= running=/></RD>;
 *   - a reply to each command through the receive-data callback: <Response Val="0" Description="none" />,
 *     with Val="1" Description="INVAL" for an empty command; the lock commands (CFLKXLK/CFLKXUK with a
 *     PIN part) lock and unlock, an unlock only with the PIN part of the lock, and the bare CFLKXLK
 *     query answers Val="0" when locked, Val="1" not; a lock command too long for a PIN is INVAL;
 *   - a clock per reader (an assumption, see the README): CKDTPDT"yyyy-MM-dd HH:mm:ss" sets it,
 *     CKDTGDT answers <Response Val="0" Description="yyyy-MM-dd HH:mm:ss" /> with the time it holds now;
 *   - file downloads that read the file and report progress up to 100;
 *   - an image on the command RDIMXUP<mode>,<compression>,<format> (an assumption, see the README):
 *     a grey gradient of 64x48, 32x24 or 96x24 pixels for the modes 0, 1, 2, made here as a JPG, BMP or PGM,
 *     sent through the image callback at 25, 50, 75 and 100 percent; its properties, <property> XML,
 *     stand in the JPEG or PGM comment and in the callback's header;
 *   - a keyboard-mode reader switching to HID, and an HID reader switching to keyboard mode on the
 *     command RDCMXKB1 (an assumption, see the README), each announced through the hardware-change
 *     callback;
 *   - one reader waiting in recovery mode (COM9) and a recovery that reports its progress;
 *   - the files on the HID reader: a file list as <FileList><File Name= Size= Time= Revision=/>...</FileList>
 *     (its system files too with the option "all"), a file copied from the reader (a call without a
 *     buffer, or one too small, gives ERR_NOMEM and the size), and erasing; a file the reader does not
 *     hold gives ERR_NODATA.
 * Callbacks run on the caller's thread, before the call returns.
 */
#include <dirent.h>
#include <stdint.h>
#include <stdio.h>
#include <string.h>
#include <time.h>

typedef void (*HWChange)(int status, char *deviceList, unsigned int deviceListLength);
typedef int (*ReceiveDataNotification)(intptr_t devHandle, int type, const char *buffer, unsigned int bufSize);
typedef int (*ImageUploadProgessNotification)(intptr_t devHandle, intptr_t xmlHeader, uint16_t xmlHeaderLength,
                                              intptr_t imageData, int imageDataLength, int progress);
typedef int (*DownloadProgressNotification)(intptr_t devHandle, int status, int progress);

/* Code_Errors */
enum { ERR_NOERR = 0, ERR_INVALID = 1, ERR_NODEV = 2, ERR_NOMEM = 3, ERR_NODATA = 4, ERR_NOTCONNECTED = 7, ERR_NOSUPP = 8 };
/* CodeFileDownloadStatus */
enum { FileDownloadError = -1, FileDownloading = 0, FileInstalling = 1, DeviceRebooting = 2, FileComplete = 5,
       FLASH_INITIALIZED = 8, FLASH_IN_PROGRESS = 9, FLASH_SUCCESS = 10, FLASH_FAILURE = 11 };
/* retCode */
enum { CODE_FAILURE = 0, CODE_SUCCESS = 1 };
/* Code_DataType */
enum { CodeData_Packet = 2 };

typedef struct {
    intptr_t handle;
    char type[32];
    const char *path;
    const char *model;
    const char *serial;
    const char *firmware;
    int present;
    int open;
    int locked;
    char settings[64];
    ReceiveDataNotification receive;
    ImageUploadProgessNotification image;
    char pin[64];
    int pinLength;
    time_t clockOffset;
} Reader;

static Reader readers[] = {
    {0x1A01, "Hid_Vendor", "HID#1A01", "CR1500", "1500000123", "2.4.0", 1, 0, 0, "115200,8,N,1", 0, 0},
    {0x1A02, "Hid_Keyboard", "HID#1A02", "CR2700", "2700000456", "3.1.2", 1, 0, 0, "115200,8,N,1", 0, 0},
};
#define READER_COUNT ((int)(sizeof(readers) / sizeof(readers[0])))

static HWChange hardwareChanged;

static Reader *find(intptr_t handle)
{
    for (int i = 0; i < READER_COUNT; i++)
        if (readers[i].present && readers[i].handle == handle)
            return &readers[i];
    return 0;
}

static int copy_out(char *buffer, unsigned int size, const char *text)
{
    if (!buffer || strlen(text) + 1 > size)
        return ERR_NOMEM;
    strcpy(buffer, text);
    return ERR_NOERR;
}

static int device_list(char *out, size_t size)
{
    int count = 0;
    size_t used = (size_t)snprintf(out, size, "<CodeDevices>");
    for (int i = 0; i < READER_COUNT; i++) {
        if (!readers[i].present)
            continue;
        used += (size_t)snprintf(out + used, used < size ? size - used : 0,
                                 "<device><type>%s</type><path>%s</path><devHandle>%lX</devHandle></device>",
                                 readers[i].type, readers[i].path, (long)readers[i].handle);
        count++;
    }
    snprintf(out + used, used < size ? size - used : 0, "</CodeDevices>");
    return count;
}

int Code_Init2(HWChange handler)
{
    hardwareChanged = handler;
    return ERR_NOERR;
}

int Code_UnInit(void)
{
    hardwareChanged = 0;
    return ERR_NOERR;
}

int Code_GetDeviceList(char *buffer, unsigned int bufferSize)
{
    char list[4096];
    device_list(list, sizeof list);
    return copy_out(buffer, bufferSize, list);
}

/* Returns the number of readers found, and hands the list to the callback. */
int Code_DetectDevices(char *xmlString, unsigned int xmlStringLength, HWChange deviceNotificationCallback)
{
    char list[4096];
    int count = device_list(list, sizeof list);
    if (xmlStringLength > 0)
        copy_out(xmlString, xmlStringLength, list);
    if (deviceNotificationCallback)
        deviceNotificationCallback(0, list, (unsigned int)strlen(list));
    return count;
}

int Code_OpenDevice(intptr_t handle, ReceiveDataNotification receiveDataCallback,
                    ImageUploadProgessNotification imageProgressCallback)
{
    Reader *reader = find(handle);
    if (!reader)
        return ERR_NODEV;
    if (strcmp(reader->type, "Hid_Keyboard") == 0)
        return ERR_NOSUPP;
    reader->receive = receiveDataCallback;
    reader->image = imageProgressCallback;
    reader->open = 1;
    return ERR_NOERR;
}

int Code_CloseDevice(intptr_t handle)
{
    Reader *reader = find(handle);
    if (!reader)
        return ERR_NODEV;
    reader->open = 0;
    reader->receive = 0;
    reader->image = 0;
    return ERR_NOERR;
}

/* The readers are the stand-in's own, so destroying one only closes it. */
int Code_DestroyDevice(intptr_t handle)
{
    return Code_CloseDevice(handle);
}

static void reply(Reader *reader, const char *text)
{
    if (reader->receive)
        reader->receive(reader->handle, CodeData_Packet, text, (unsigned int)strlen(text));
}

static void announce_devices(void)
{
    char list[4096];
    device_list(list, sizeof list);
    if (hardwareChanged)
        hardwareChanged(0, list, (unsigned int)strlen(list));
}

/* The PIN part of a lock command, its first half before the 40 hex digits of the hash and the rest after,
   whose bytes may hold a 0; its length, or -1 when it does not fit. */
static int pin_part(const char *cmd, size_t length, char *pin, size_t size)
{
    size_t pinLength = length > 47 ? length - 47 : 0;
    size_t first = pinLength / 2;
    if (pinLength > size)
        return -1;
    memcpy(pin, cmd + 7, first);
    memcpy(pin + first, cmd + 7 + first + 40, pinLength - first);
    return (int)pinLength;
}

/* Answers CKDTGDT with the reader's time, or sets it from CKDTPDT"yyyy-MM-dd HH:mm:ss". */
static void reader_clock(Reader *reader, const char *cmd, size_t length)
{
    char text[96];
    struct tm date = {0};
    time_t now = time(0);
    if (length == 7 && strncmp(cmd, "CKDTGDT", 7) == 0) {
        time_t held = now + reader->clockOffset;
        strftime(text, sizeof text, "<Response Val=\"0\" Description=\"%Y-%m-%d %H:%M:%S\" />", localtime(&held));
        reply(reader, text);
        return;
    }
    if (length == 28 && sscanf(cmd, "CKDTPDT\"%4d-%2d-%2d %2d:%2d:%2d\"", &date.tm_year, &date.tm_mon, &date.tm_mday,
                               &date.tm_hour, &date.tm_min, &date.tm_sec) == 6) {
        date.tm_year -= 1900;
        date.tm_mon -= 1;
        date.tm_isdst = -1;
        reader->clockOffset = mktime(&date) - now;
        reply(reader, "<Response Val=\"0\" Description=\"none\" />");
        return;
    }
    reply(reader, "<Response Val=\"1\" Description=\"INVAL\" />");
}

/* Bytes written to a buffer; what does not fit is counted but dropped. */
typedef struct {
    unsigned char *data;
    size_t length, capacity;
    unsigned bits;
    int count;
} Out;

static void put(Out *o, unsigned value)
{
    if (o->length < o->capacity)
        o->data[o->length] = (unsigned char)value;
    o->length++;
}

static void put16(Out *o, unsigned value)
{
    put(o, value >> 8);
    put(o, value & 0xFF);
}

/* Entropy-coded bits, most significant first, with a 0 stuffed after each 0xFF byte. */
static void put_bits(Out *o, unsigned value, int n)
{
    for (int i = n - 1; i >= 0; i--) {
        o->bits = ((o->bits << 1) | ((value >> i) & 1)) & 0xFF;
        if (++o->count == 8) {
            put(o, o->bits);
            if (o->bits == 0xFF)
                put(o, 0);
            o->bits = 0;
            o->count = 0;
        }
    }
}

static unsigned grey(int x, int y, int w, int h)
{
    return 32 + 191 * (unsigned)(x + y) / (unsigned)(w + h - 2);
}

/* A baseline grey JPEG whose 8x8 blocks are flat: each block holds only its DC value, coded with
   a DC table of 4-bit codes (the code is the size category) and an AC table holding only the end
   of block (code 0). The DC quantizer is 16. */
static size_t write_jpeg(unsigned char *buffer, size_t capacity, int w, int h, const char *comment)
{
    static const unsigned char jfif[] = {'J', 'F', 'I', 'F', 0, 1, 1, 0, 0, 1, 0, 1, 0, 0};
    Out o = {buffer, 0, capacity, 0, 0};
    size_t commentLength = strlen(comment);
    int previous = 0;

    put16(&o, 0xFFD8);
    put16(&o, 0xFFE0);
    put16(&o, 16);
    for (size_t i = 0; i < sizeof jfif; i++)
        put(&o, jfif[i]);
    put16(&o, 0xFFFE);
    put16(&o, (unsigned)commentLength + 2);
    for (size_t i = 0; i < commentLength; i++)
        put(&o, (unsigned char)comment[i]);
    put16(&o, 0xFFDB);
    put16(&o, 67);
    put(&o, 0);
    put(&o, 16);
    for (int i = 1; i < 64; i++)
        put(&o, 1);
    put16(&o, 0xFFC0);
    put16(&o, 11);
    put(&o, 8);
    put16(&o, (unsigned)h);
    put16(&o, (unsigned)w);
    put(&o, 1);
    put(&o, 1);
    put(&o, 0x11);
    put(&o, 0);
    put16(&o, 0xFFC4);
    put16(&o, 3 + 16 + 12);
    put(&o, 0x00);
    for (int i = 1; i <= 16; i++)
        put(&o, i == 4 ? 12 : 0);
    for (int i = 0; i < 12; i++)
        put(&o, (unsigned)i);
    put16(&o, 0xFFC4);
    put16(&o, 3 + 16 + 1);
    put(&o, 0x10);
    for (int i = 1; i <= 16; i++)
        put(&o, i == 1 ? 1 : 0);
    put(&o, 0x00);
    put16(&o, 0xFFDA);
    put16(&o, 8);
    put(&o, 1);
    put(&o, 1);
    put(&o, 0x00);
    put(&o, 0);
    put(&o, 63);
    put(&o, 0);
    for (int by = 0; by < h / 8; by++) {
        for (int bx = 0; bx < w / 8; bx++) {
            int dc = ((int)grey(bx, by, w / 8, h / 8) - 128) / 2;
            int diff = dc - previous;
            int magnitude = diff < 0 ? -diff : diff;
            int size = 0;
            previous = dc;
            while (magnitude >> size)
                size++;
            put_bits(&o, (unsigned)size, 4);
            if (size)
                put_bits(&o, (unsigned)(diff < 0 ? diff + (1 << size) - 1 : diff), size);
            put_bits(&o, 0, 1);
        }
    }
    if (o.count)
        put_bits(&o, 0xFF, 8 - o.count);
    put16(&o, 0xFFD9);
    return o.length <= capacity ? o.length : 0;
}

static void put_le(unsigned char *at, unsigned value, int bytes)
{
    for (int i = 0; i < bytes; i++)
        at[i] = (unsigned char)(value >> (8 * i));
}

/* A 24-bit bottom-up BMP. */
static size_t write_bmp(unsigned char *buffer, size_t capacity, int w, int h)
{
    unsigned stride = ((unsigned)w * 3 + 3) & ~3u;
    size_t size = 54 + (size_t)stride * (unsigned)h;
    if (size > capacity)
        return 0;
    memset(buffer, 0, size);
    buffer[0] = 'B';
    buffer[1] = 'M';
    put_le(buffer + 2, (unsigned)size, 4);
    put_le(buffer + 10, 54, 4);
    put_le(buffer + 14, 40, 4);
    put_le(buffer + 18, (unsigned)w, 4);
    put_le(buffer + 22, (unsigned)h, 4);
    put_le(buffer + 26, 1, 2);
    put_le(buffer + 28, 24, 2);
    put_le(buffer + 34, stride * (unsigned)h, 4);
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
            memset(buffer + 54 + (size_t)(h - 1 - y) * stride + 3 * (size_t)x, (int)grey(x, y, w, h), 3);
    return size;
}

/* A binary PGM with the properties as its comment line. */
static size_t write_pgm(unsigned char *buffer, size_t capacity, int w, int h, const char *comment)
{
    int header = snprintf((char *)buffer, capacity, "P5\n# %s\n%d %d\n255\n", comment, w, h);
    size_t size = (size_t)header + (size_t)w * (size_t)h;
    if (header < 0 || size > capacity)
        return 0;
    for (int y = 0; y < h; y++)
        for (int x = 0; x < w; x++)
            buffer[(size_t)header + (size_t)y * (size_t)w + (size_t)x] = (unsigned char)grey(x, y, w, h);
    return size;
}

/* Answers RDIMXUP<mode>,<compression>,<format>; 0 when the request is not one. */
static int send_image(Reader *reader, const char *request)
{
    static const int widths[] = {64, 32, 96}, heights[] = {48, 24, 24};
    static unsigned char image[16384];
    char header[256], format[8];
    int mode, compression;
    size_t size;

    if (sscanf(request, "%d,%d,%7s", &mode, &compression, format) != 3 || mode < 0 || mode > 2)
        return 0;
    int w = widths[mode], h = heights[mode];
    snprintf(header, sizeof header,
             "<property><ImageWidth>%d</ImageWidth><ImageHeight>%d</ImageHeight>"
             "<capture><exposure>120</exposure><gain>2</gain></capture></property>", w, h);
    if (strcmp(format, "JPG") == 0)
        size = write_jpeg(image, sizeof image, w, h, header);
    else if (strcmp(format, "BMP") == 0)
        size = write_bmp(image, sizeof image, w, h);
    else if (strcmp(format, "PGM") == 0)
        size = write_pgm(image, sizeof image, w, h, header);
    else
        return 0;

    reply(reader, "<Response Val=\"0\" Description=\"none\" />");
    if (reader->image) {
        for (int progress = 25; progress < 100; progress += 25)
            reader->image(reader->handle, (intptr_t)header, (uint16_t)strlen(header), 0, 0, progress);
        reader->image(reader->handle, (intptr_t)header, (uint16_t)strlen(header), (intptr_t)image, (int)size, 100);
    }
    return 1;
}

int Code_SendCommand(intptr_t handle, const char *cmd, uint32_t cmdsize)
{
    Reader *reader = find(handle);
    char pin[64];
    if (!reader)
        return ERR_NODEV;
    if (!reader->open)
        return ERR_NOTCONNECTED;

    size_t length = cmd ? cmdsize : 0;
    if (length == 0) {
        reply(reader, "<Response Val=\"1\" Description=\"INVAL\" />");
        return ERR_NOERR;
    }
    if (length == 7 && strncmp(cmd, "CFLKXLK", 7) == 0) {
        reply(reader, reader->locked ? "<Response Val=\"0\" Description=\"none\" />"
                                     : "<Response Val=\"1\" Description=\"unlocked\" />");
        return ERR_NOERR;
    }
    if (length == 8 && strncmp(cmd, "RDCMXKB1", 8) == 0) {
        reply(reader, "<Response Val=\"0\" Description=\"none\" />");
        strcpy(reader->type, "Hid_Keyboard");
        Code_CloseDevice(handle);
        announce_devices();
        return ERR_NOERR;
    }
    if (length > 7 && length < 64 && strncmp(cmd, "RDIMXUP", 7) == 0) {
        char request[64];
        memcpy(request, cmd + 7, length - 7);
        request[length - 7] = 0;
        if (!send_image(reader, request))
            reply(reader, "<Response Val=\"1\" Description=\"INVAL\" />");
        return ERR_NOERR;
    }
    if (length >= 7 && strncmp(cmd, "CKDT", 4) == 0) {
        reader_clock(reader, cmd, length);
        return ERR_NOERR;
    }
    int lock = length > 7 && strncmp(cmd, "CFLKXLK", 7) == 0;
    int unlock = length > 7 && strncmp(cmd, "CFLKXUK", 7) == 0;
    int pinLength = lock || unlock ? pin_part(cmd, length, pin, sizeof pin) : 0;
    if (pinLength < 0 || (unlock && reader->locked && (pinLength != reader->pinLength
                                                       || memcmp(pin, reader->pin, (size_t)pinLength) != 0))) {
        reply(reader, "<Response Val=\"1\" Description=\"INVAL\" />");
        return ERR_NOERR;
    }
    if (lock) {
        memcpy(reader->pin, pin, (size_t)pinLength);
        reader->pinLength = pinLength;
        reader->locked = 1;
    } else if (unlock) {
        reader->locked = 0;
    }
    reply(reader, "<Response Val=\"0\" Description=\"none\" />");
    return ERR_NOERR;
}

int Code_GetReaderInfo(intptr_t handle, char *xmlString, uint32_t xmlStringLength)
{
    Reader *reader = find(handle);
    char info[512];
    if (!reader)
        return ERR_NODEV;
    if (!reader->open)
        return ERR_NOTCONNECTED;
    snprintf(info, sizeof info,
             "<RD><RR SN=\"%s\" MD=\"%s\" HR=\"5\" DV=\"CD(6.1.2-7)\"/><FW VS=\"%s\" running=\"app\"/></RD>",
             reader->serial, reader->model, reader->firmware);
    return copy_out(xmlString, xmlStringLength, info);
}

/* The reader comes back as an HID reader; the hardware-change callback gets the new list. */
int Code_SwitchHidKeyboardToHidVendor(intptr_t devHandle)
{
    Reader *reader = find(devHandle);
    if (!reader)
        return ERR_NODEV;
    if (strcmp(reader->type, "Hid_Keyboard") != 0)
        return ERR_INVALID;
    strcpy(reader->type, "Hid_Vendor");
    announce_devices();
    return ERR_NOERR;
}

/* Reads the file in four parts, reporting each, then installs and reboots. */
int Code_DownloadFile(intptr_t devHandle, const char *fileName, uint32_t fileNameLength, int fileType,
                      DownloadProgressNotification progressCallback)
{
    Reader *reader = find(devHandle);
    char name[1024];
    char chunk[4096];
    (void)fileType;
    if (!reader || !fileName || fileNameLength >= sizeof name) {
        if (progressCallback)
            progressCallback(devHandle, FileDownloadError, 0);
        return CODE_FAILURE;
    }
    memcpy(name, fileName, fileNameLength);
    name[fileNameLength] = 0;

    FILE *file = fopen(name, "rb");
    if (!file) {
        if (progressCallback)
            progressCallback(devHandle, FileDownloadError, 0);
        return CODE_FAILURE;
    }
    fseek(file, 0, SEEK_END);
    long size = ftell(file);
    fseek(file, 0, SEEK_SET);
    long done = 0;
    size_t read;
    if (progressCallback)
        progressCallback(devHandle, FileDownloading, 0);
    while ((read = fread(chunk, 1, sizeof chunk, file)) > 0) {
        done += (long)read;
        if (progressCallback)
            progressCallback(devHandle, FileDownloading, size > 0 ? (int)(done * 100 / size) : 100);
    }
    fclose(file);
    if (progressCallback) {
        progressCallback(devHandle, FileInstalling, 100);
        progressCallback(devHandle, DeviceRebooting, 100);
        progressCallback(devHandle, FileComplete, 100);
    }
    return CODE_SUCCESS;
}

/* The files of the HID reader; a system file is listed only with the option "all". */
typedef struct {
    const char *name;
    int size;
    const char *time;
    int revision;
    int system;
    int erased;
} ReaderFile;

static ReaderFile files[] = {
    {"logo.jpg", 1536, "2026-11-02T09:30:00Z", 3, 0, 0},
    {"startup.js", 412, "2026-10-15T14:05:00Z", 1, 0, 0},
    {"readme.txt", 128, "2026-09-01T08:00:00Z", 2, 0, 0},
    {"app.bin", 4096, "2026-08-20T12:00:00Z", 7, 1, 0},
};
#define FILE_COUNT ((int)(sizeof(files) / sizeof(files[0])))

static ReaderFile *find_file(Reader *reader, const char *name, size_t length)
{
    if (!reader || reader->handle != 0x1A01)
        return 0;
    for (int i = 0; i < FILE_COUNT; i++)
        if (!files[i].erased && strlen(files[i].name) == length && strncmp(files[i].name, name, length) == 0)
            return &files[i];
    return 0;
}

int Code_GetFileList(intptr_t handle, const char *options, uint32_t optionsLength, char *fileList, uint32_t fileListLength)
{
    Reader *reader = find(handle);
    char list[2048];
    size_t used;
    int all = options && optionsLength == 3 && strncmp(options, "all", 3) == 0;
    if (!reader)
        return ERR_NODEV;
    if (!reader->open)
        return ERR_NOTCONNECTED;
    used = (size_t)snprintf(list, sizeof list, "<FileList>");
    for (int i = 0; reader->handle == 0x1A01 && i < FILE_COUNT; i++)
        if (!files[i].erased && (all || !files[i].system))
            used += (size_t)snprintf(list + used, sizeof list - used,
                                     "<File Name=\"%s\" Size=\"%d\" Time=\"%s\" Revision=\"%d\"/>",
                                     files[i].name, files[i].size, files[i].time, files[i].revision);
    snprintf(list + used, sizeof list - used, "</FileList>");
    return copy_out(fileList, fileListLength, list);
}

/* Copies a file from the reader: its bytes count up from its first letter. */
int Code_UploadFile(intptr_t handle, const char *fileName, int fileNameLength, unsigned char *buffer, int *bufferLength,
                    DownloadProgressNotification progressCallback)
{
    Reader *reader = find(handle);
    ReaderFile *file;
    if (!reader)
        return ERR_NODEV;
    if (!reader->open)
        return ERR_NOTCONNECTED;
    if (!fileName || fileNameLength < 0 || !(file = find_file(reader, fileName, (size_t)fileNameLength)))
        return ERR_NODATA;
    if (!buffer || *bufferLength < file->size) {
        *bufferLength = file->size;
        return ERR_NOMEM;
    }
    for (int i = 0; i < file->size; i++) {
        buffer[i] = (unsigned char)(file->name[0] + i);
        if (progressCallback && (i + 1) % 512 == 0)
            progressCallback(handle, FileDownloading, (i + 1) * 100 / file->size);
    }
    if (progressCallback)
        progressCallback(handle, FileComplete, 100);
    *bufferLength = file->size;
    return ERR_NOERR;
}

int Code_EraseFile(intptr_t handle, const char *fileName, uint32_t fileNameLength)
{
    Reader *reader = find(handle);
    ReaderFile *file;
    if (!reader)
        return ERR_NODEV;
    if (!reader->open)
        return ERR_NOTCONNECTED;
    if (!fileName || !(file = find_file(reader, fileName, fileNameLength)))
        return ERR_NODATA;
    file->erased = 1;
    return ERR_NOERR;
}

int Code_GetVersionString(char *version, uint32_t length)
{
    return copy_out(version, length, "CodeUtil2 stand-in 1.0");
}

int Code_SetCommSettings(intptr_t handle, const char *settings, uint32_t length)
{
    Reader *reader = find(handle);
    if (!reader)
        return ERR_NODEV;
    if (!settings || length >= sizeof reader->settings)
        return ERR_INVALID;
    memcpy(reader->settings, settings, length);
    reader->settings[length] = 0;
    return ERR_NOERR;
}

int Code_GetCommSettings(intptr_t devHandle, char *xmlString, int xmlStringLength)
{
    Reader *reader = find(devHandle);
    if (!reader)
        return ERR_NODEV;
    return copy_out(xmlString, (unsigned int)xmlStringLength, reader->settings);
}

int Code_GetDFUDevices(char *portNames, uint32_t length)
{
    return copy_out(portNames, length, "COM9");
}

/* Flashes every file of the folder into the reader waiting on the port. */
int Code_PerformDFURecovery(char *comPort, char *fileDir, DownloadProgressNotification progressCallback)
{
    int files = 0, flashed = 0;
    DIR *folder;
    struct dirent *entry;
    if (!comPort || strcmp(comPort, "COM9") != 0 || !fileDir || !(folder = opendir(fileDir))) {
        if (progressCallback)
            progressCallback(0, FLASH_FAILURE, 0);
        return ERR_NODEV;
    }
    while ((entry = readdir(folder)) != 0)
        if (entry->d_name[0] != '.')
            files++;
    rewinddir(folder);
    if (progressCallback)
        progressCallback(0, FLASH_INITIALIZED, 0);
    while ((entry = readdir(folder)) != 0) {
        if (entry->d_name[0] == '.')
            continue;
        flashed++;
        if (progressCallback)
            progressCallback(0, FLASH_IN_PROGRESS, flashed * 100 / files);
    }
    closedir(folder);
    if (progressCallback)
        progressCallback(0, files > 0 ? FLASH_SUCCESS : FLASH_FAILURE, 100);
    return files > 0 ? ERR_NOERR : ERR_INVALID;
}
