/*
 * Stand-in for the five gdi32.dll functions that GdiRenderer.EndRender calls, for Mono on Linux,
 * where gdi32.dll maps to libgdiplus, which lacks four of them. Under Mono a Graphics.GetHdc()
 * handle is the libgdiplus graphics object and Bitmap.GetHbitmap() hands out a libgdiplus bitmap,
 * so libgdiplus itself does the copy. GameUtils.Renderers.Gdi.dll.config maps gdi32.dll here.
 */
#include <stdlib.h>

typedef int GpStatus;

extern GpStatus GdipDrawImageRectRectI(void *graphics, void *image, int dstx, int dsty, int dstwidth, int dstheight,
    int srcx, int srcy, int srcwidth, int srcheight, int srcUnit, void *imageAttributes, void *callback, void *callbackData);
extern GpStatus GdipDisposeImage(void *image);
extern GpStatus GdipGetCompositingMode(void *graphics, int *mode);
extern GpStatus GdipSetCompositingMode(void *graphics, int mode);
extern GpStatus GdipGetDC(void *graphics, void **hdc);
extern GpStatus GdipReleaseDC(void *graphics, void *hdc);

enum { Ok = 0, CompositingModeSourceCopy = 1, UnitPixel = 2 };

/* A memory device context holds the bitmap selected into it. */
typedef struct { void *bitmap; } MemoryDC;

void *CreateCompatibleDC(void *hdc)
{
    return calloc(1, sizeof(MemoryDC));
}

void *SelectObject(void *hdc, void *object)
{
    MemoryDC *dc = hdc;
    void *previous = dc->bitmap;
    dc->bitmap = object;
    return previous;
}

int DeleteObject(void *object)
{
    return GdipDisposeImage(object) == Ok;
}

int DeleteDC(void *hdc)
{
    free(hdc);
    return 1;
}

/*
 * Copies the source rectangle unblended (SRCCOPY, the only operation the renderer uses). libgdiplus
 * refuses to draw while the handle is out, so it is given back for the copy and taken again.
 */
int BitBlt(void *hdc, int x, int y, int width, int height, void *source, int x1, int y1, unsigned int rop)
{
    int mode;
    GpStatus status;
    void *again;

    GdipReleaseDC(hdc, hdc);
    GdipGetCompositingMode(hdc, &mode);
    GdipSetCompositingMode(hdc, CompositingModeSourceCopy);
    status = GdipDrawImageRectRectI(hdc, ((MemoryDC *)source)->bitmap, x, y, width, height, x1, y1, width, height,
        UnitPixel, NULL, NULL, NULL);
    GdipSetCompositingMode(hdc, mode);
    GdipGetDC(hdc, &again);
    return status == Ok;
}
