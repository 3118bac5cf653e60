using System;
using System.Runtime.InteropServices;

namespace Zenvitor.ZenneVex.Models.WXDXFilterLib
{
    /// <summary>
    /// Green or blue screen settings of the chroma-key filter. The layout matches the native
    /// struct, which is passed by value.
    /// </summary>
    [StructLayout(LayoutKind.Sequential)]
    public struct ChromaKeyContext
    {
        public int color;
        public float _Threshhold;
        public float _BlurSize;
        public int darkColor;
    }

    /// <summary>
    /// P/Invoke entry points of the native chroma-key filter and renderer.
    /// </summary>
    public static class NativeMethods
    {
        private const string FilterLib = "WXDXFilterLib.dll";

        /// <summary>
        /// Copies the dstWidth x dstHeight rectangle at (x, y) of a 32-bit frame into dst.
        /// </summary>
        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void WXRGB32Crop(IntPtr src, int width, int height, int x, int y, IntPtr dst, int dstWidth, int dstHeight);

        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void SetChromaParamenter(ChromaKeyContext context);

        /// <summary>
        /// Starts the renderer on the given window.
        /// </summary>
        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void InitFilter(IntPtr hwnd);

        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UploadRGBATexture(IntPtr buff, IntPtr name, int stride, int width, int height);

        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void RenderTexture(int width, int height);

        [DllImport(FilterLib, CallingConvention = CallingConvention.Cdecl)]
        public static extern void UploadFile2Texture(IntPtr path, IntPtr name);
    }
}
