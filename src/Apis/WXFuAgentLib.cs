/*
 * Declares the entry points of the native WXFUAgent.dll for C# callers: setup and teardown,
 * handing one frame buffer and a callback to native code, and setting beauty and filter
 * parameters. Every entry point uses the cdecl calling convention and Unicode marshaling.
 */
using System;
using System.Runtime.InteropServices;

namespace Zenvitor.ZenneVex.Apis
{
    public class WXFuAgentLib
    {
        #region Method
        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern Int32 WXFUAgentInit(ref WXFUAgentConfig config);

        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void WXFUAgentUninit();

        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void WXFUAgentProcess(IntPtr buf, BufferFormat fmt, int width, int height, OnProcessCallback cb);

        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void WXFUAgentSetBeauty(FUBeautyType type, Int32 value);

        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void WXFUAgentSetFilterType(FUFilterType type);

        [DllImport("WXFUAgent.dll", CallingConvention = CallingConvention.Cdecl, CharSet = CharSet.Unicode)]
        public static extern void WXFUAgentSetFilterValue(int value);
        #endregion
    }
}
