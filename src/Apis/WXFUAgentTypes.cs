using System;
using System.Runtime.InteropServices;

namespace Zenvitor.ZenneVex.Apis
{
    /// <summary>
    /// Settings handed to WXFUAgentInit. The log file path goes to native code as UTF-16.
    /// </summary>
    [StructLayout(LayoutKind.Sequential, CharSet = CharSet.Unicode)]
    public struct WXFUAgentConfig
    {
        public string logName;
    }

    public enum BufferFormat
    {
        FU_FORMAT_BGRA_BUFFER = 0,
    }

    /// <summary>
    /// Receives the processed frame from WXFUAgentProcess.
    /// </summary>
    [UnmanagedFunctionPointer(CallingConvention.Cdecl)]
    public delegate void OnProcessCallback(IntPtr buff, int width, int height);

    /// <summary>
    /// Beauty effects. Each name is also a language key and a BeautyModel.EName; the last member
    /// only counts the others and is never listed.
    /// </summary>
    public enum FUBeautyType
    {
        Whiten,
        Smooth,
        Ruddy,
        Sharpen,
        EyeBright,
        ToothWhiten,
        EyeEnlarge,
        FaceThin,
        BeautyCount,
    }

    /// <summary>
    /// Colour filters, named as FUBeautyType is; the last member only counts the others.
    /// </summary>
    public enum FUFilterType
    {
        Origin,
        Natural,
        Elegant,
        Tender,
        Fresh,
        Rosy,
        FilterCount,
    }
}
