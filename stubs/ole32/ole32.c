/*
 * Stand-in for the device's imaging library (the Windows CE imaging factory, activated through
 * ole32.dll's CoCreateInstance), built as libole32.so beside Weather.exe. Mono looks for it on
 * LD_LIBRARY_PATH only, since the import is its corlib's. It does what ImageUtil.LoadImage calls:
 * an image made from a PNG buffer keeps the PNG's width and height, a bitmap made from it has the
 * asked size (the image's own where that is 0), and its locked bits are blank: nothing is decoded.
 * Mono calls the methods, declared without PreserveSig, as HRESULT f(this, arguments..., result).
 * The vtables follow the order in which ImageUtil.cs declares the interfaces.
 */
#include <stdlib.h>
#include <string.h>

#define S_OK 0
#define E_NOTIMPL 0x80004001
#define E_INVALIDARG 0x80070057
#define REGDB_E_CLASSNOTREG 0x80040154

typedef int HRESULT;
typedef HRESULT (*Method)();

typedef struct { unsigned char bytes[16]; } GUID;

/* {327ABDA8-072B-11D3-9D7B-0000F81EF32E}, as a GUID lies in memory */
static const GUID CLSID_ImagingFactory = { { 0xa8, 0xbd, 0x7a, 0x32, 0x2b, 0x07, 0xd3, 0x11,
                                             0x9d, 0x7b, 0x00, 0x00, 0xf8, 0x1e, 0xf3, 0x2e } };

typedef struct {
    const Method *vtable;
    int references;
    unsigned int width, height;
} Object;

typedef struct { int x, y, width, height; } Rect;

typedef struct {
    unsigned int width, height;
    int stride;
    int pixelFormat;
    void *scan0;
    void *reserved;
} BitmapData;

static HRESULT Result(unsigned int *result)
{
    if (result)
        *result = 0;
    return S_OK;
}

static HRESULT NotImplemented(void)
{
    return E_NOTIMPL;
}

static HRESULT QueryInterface(Object *self, const GUID *iid, void **object)
{
    self->references++;
    *object = self;
    return S_OK;
}

static unsigned int AddRef(Object *self)
{
    return ++self->references;
}

static unsigned int Release(Object *self)
{
    unsigned int references = --self->references;
    if (references == 0)
        free(self);
    return references;
}

static Object *New(const Method *vtable, unsigned int width, unsigned int height)
{
    Object *object = malloc(sizeof(Object));
    object->vtable = vtable;
    object->references = 1;
    object->width = width;
    object->height = height;
    return object;
}

static HRESULT GetSize(Object *self, int size[2], unsigned int *result)
{
    size[0] = self->width;
    size[1] = self->height;
    return Result(result);
}

static HRESULT LockBits(Object *self, const Rect *rect, unsigned int flags, int pixelFormat,
                        BitmapData *data, unsigned int *result)
{
    data->width = rect->width;
    data->height = rect->height;
    data->stride = rect->width * 4;
    data->pixelFormat = pixelFormat;
    data->scan0 = calloc((size_t)rect->height * rect->width, 4);
    data->reserved = NULL;
    return Result(result);
}

static HRESULT UnlockBits(Object *self, BitmapData *data, unsigned int *result)
{
    free(data->scan0);
    data->scan0 = NULL;
    return Result(result);
}

/* IUnknown, then IBitmapImage: GetSize, GetPixelFormatID, LockBits, UnlockBits, GetPalette, SetPalette */
static const Method BitmapVtable[] = {
    (Method)QueryInterface, (Method)AddRef, (Method)Release,
    (Method)GetSize, NotImplemented, (Method)LockBits, (Method)UnlockBits, NotImplemented, NotImplemented
};

/* IUnknown, then IImage: GetPhysicalDimension, GetImageInfo, SetImageFlags, Draw, PushIntoSink, GetThumbnail */
static const Method ImageVtable[] = {
    (Method)QueryInterface, (Method)AddRef, (Method)Release,
    NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented, NotImplemented
};

static unsigned int BigEndian(const unsigned char *bytes)
{
    return (unsigned int)bytes[0] << 24 | bytes[1] << 16 | bytes[2] << 8 | bytes[3];
}

/* a PNG's width and height stand at bytes 16 and 20, in its header chunk */
static HRESULT CreateImageFromBuffer(Object *self, const unsigned char *buffer, unsigned int size,
                                     int disposalFlag, Object **image, unsigned int *result)
{
    if (buffer == NULL || size < 24)
        return E_INVALIDARG;
    *image = New(ImageVtable, BigEndian(buffer + 16), BigEndian(buffer + 20));
    return Result(result);
}

static HRESULT CreateBitmapFromImage(Object *self, Object *image, unsigned int width, unsigned int height,
                                     int pixelFormat, int hints, Object **bitmap, unsigned int *result)
{
    *bitmap = New(BitmapVtable, width ? width : image->width, height ? height : image->height);
    return Result(result);
}

/* IUnknown, then IImagingFactory: CreateImageFromStream, CreateImageFromFile, CreateImageFromBuffer,
   CreateNewBitmap, CreateBitmapFromImage, CreateBitmapFromBuffer, CreateImageDecoder,
   CreateImageEncoderToStream, CreateImageEncoderToFile, GetInstalledDecoders, GetInstalledEncoders,
   InstallImageCodec, UninstallImageCodec */
static const Method FactoryVtable[] = {
    (Method)QueryInterface, (Method)AddRef, (Method)Release,
    NotImplemented, NotImplemented, (Method)CreateImageFromBuffer, NotImplemented,
    (Method)CreateBitmapFromImage, NotImplemented, NotImplemented, NotImplemented, NotImplemented,
    NotImplemented, NotImplemented, NotImplemented, NotImplemented
};

HRESULT CoCreateInstance(const GUID *clsid, void *outer, unsigned int context, const GUID *iid, void **object)
{
    *object = NULL;
    if (memcmp(clsid, &CLSID_ImagingFactory, sizeof(GUID)) != 0)
        return REGDB_E_CLASSNOTREG;
    *object = New(FactoryVtable, 0, 0);
    return S_OK;
}
