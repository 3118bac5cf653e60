/* Stand-in for the chroma-key filter and renderer library WXDXFilterLib.dll:
   WXRGB32Crop crops for real; the rest keeps what it is given (the renderer is
   not rebuilt, nothing is drawn). */
#include <stdint.h>
#include <stddef.h>
#include <string.h>

#ifdef _WIN32
#define WX_EXPORT __declspec(dllexport)
#else
#define WX_EXPORT __attribute__((visibility("default")))
#endif

typedef struct {
    int color;
    float _Threshhold;
    float _BlurSize;
    int darkColor;
} ChromaKeyContext;

static ChromaKeyContext g_chroma;
static void* g_hwnd;
static const void* g_texture;
static int g_textureStride, g_textureWidth, g_textureHeight;
static long g_renderedFrames;
static int g_renderWidth, g_renderHeight;
static char g_filePath[1024];

WX_EXPORT void WXRGB32Crop(const uint8_t* src, int srcWidth, int srcHeight, int x, int y,
                           uint8_t* dst, int dstWidth, int dstHeight)
{
    int row;
    if (src == NULL || dst == NULL)
        return;
    if (x < 0 || y < 0 || dstWidth <= 0 || dstHeight <= 0
        || dstWidth > srcWidth - x || dstHeight > srcHeight - y)
        return;
    for (row = 0; row < dstHeight; row++)
        memcpy(dst + (size_t)row * dstWidth * 4,
               src + ((size_t)(y + row) * srcWidth + x) * 4,
               (size_t)dstWidth * 4);
}

WX_EXPORT void SetChromaParamenter(ChromaKeyContext ctx)
{
    g_chroma = ctx;
}

WX_EXPORT void InitFilter(void* hwnd)
{
    g_hwnd = hwnd;
}

WX_EXPORT void UploadRGBATexture(const void* buff, const char* name, int stride, int width, int height)
{
    (void)name;
    g_texture = buff;
    g_textureStride = stride;
    g_textureWidth = width;
    g_textureHeight = height;
}

WX_EXPORT void RenderTexture(int width, int height)
{
    g_renderedFrames++;
    g_renderWidth = width;
    g_renderHeight = height;
}

WX_EXPORT void UploadFile2Texture(const char* path, const char* name)
{
    (void)name;
    if (path == NULL) {
        g_filePath[0] = '\0';
        return;
    }
    strncpy(g_filePath, path, sizeof g_filePath - 1);
    g_filePath[sizeof g_filePath - 1] = '\0';
}
