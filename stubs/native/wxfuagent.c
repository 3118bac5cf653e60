/* Stand-in for the face-beauty agent WXFUAgent.dll: hands every frame straight
   back through the callback and keeps the beauty and filter values it is given
   (the beauty engine is not rebuilt). */
#include <stdint.h>
#include <stddef.h>

#ifdef _WIN32
#define WX_EXPORT __declspec(dllexport)
#else
#define WX_EXPORT __attribute__((visibility("default")))
#endif

typedef struct {
    const uint16_t* logName;
} WXFUAgentConfig;

typedef void (*OnProcessCallback)(void* buff, int width, int height);

static int g_initialised;
static int g_beauty[32];
static int g_filterType;
static int g_filterValue;

WX_EXPORT int WXFUAgentInit(const WXFUAgentConfig* config)
{
    (void)config;
    g_initialised = 1;
    return 0;
}

WX_EXPORT void WXFUAgentUninit(void)
{
    g_initialised = 0;
}

WX_EXPORT void WXFUAgentProcess(void* buf, int fmt, int width, int height, OnProcessCallback cb)
{
    (void)fmt; /* always BGRA; the frame is handed back unchanged */
    if (cb != NULL)
        cb(buf, width, height);
}

WX_EXPORT void WXFUAgentSetBeauty(int type, int value)
{
    if (type >= 0 && type < 32)
        g_beauty[type] = value;
}

WX_EXPORT void WXFUAgentSetFilterType(int type)
{
    g_filterType = type;
}

WX_EXPORT void WXFUAgentSetFilterValue(int value)
{
    g_filterValue = value;
}
