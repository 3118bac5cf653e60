// Stand-in for the maker's Windows helpers (Zenvitor.WinAPI): real Windows calls.
using System;
using System.Reflection;
using System.Runtime.InteropServices;
using System.Threading;
using System.Windows.Interop;

namespace Zenvitor.WinAPI
{
    public static class SingleInstance
    {
        private static Mutex mutex;

        /// <summary>
        /// True when this process is the first copy (it created the mutex).
        /// </summary>
        public static bool CreateMutex()
        {
            string name = "Local\\" + Assembly.GetEntryAssembly().GetName().Name;
            bool createdNew;
            mutex = new Mutex(false, name, out createdNew);
            return createdNew;
        }
    }

    public static class Win32
    {
        private const int WM_COPYDATA = 0x004A;

        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr SendMessage(IntPtr hWnd, int msg, IntPtr wParam, ref COPYDATASTRUCT lParam);

        public static bool SendArgs(IntPtr hwnd, string args)
        {
            COPYDATASTRUCT data = new COPYDATASTRUCT();
            data.dwData = IntPtr.Zero;
            data.cbData = (args.Length + 1) * 2;
            data.lpData = Marshal.StringToHGlobalUni(args);
            try
            {
                return SendMessage(hwnd, WM_COPYDATA, IntPtr.Zero, ref data) != IntPtr.Zero;
            }
            finally
            {
                Marshal.FreeHGlobal(data.lpData);
            }
        }
    }

    public static class WindowExt
    {
        public static IntPtr GetHandle(System.Windows.Window window)
        {
            return new WindowInteropHelper(window).EnsureHandle();
        }
    }
}
