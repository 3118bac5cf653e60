// Stand-in for the maker's webcam device library (Zenvitor.Utils.Record): lists one camera
// that makes BGRA frames on a timer while its preview runs, mirrored when asked.
using System;
using System.Runtime.InteropServices;
using System.Threading;

namespace Zenvitor.Utils.Record
{
    public static class Rec
    {
        public static void Init(bool audio, bool screen, bool webcam)
        {
            RecWebcam.WebCamDevices = webcam
                ? new[] { new WebCamDevice("stand-in-webcam-0", "Stand-in camera") }
                : new WebCamDevice[0];
        }
    }

    public static class RecWebcam
    {
        public static WebCamDevice[] WebCamDevices { get; internal set; }
    }

    public class WebCamDevice
    {
        public WebCamDevice(string guid, string name)
        {
            GUID = guid;
            Name = name;
        }

        public string GUID { get; }
        public string Name { get; }

        public override string ToString()
        {
            return Name;
        }
    }

    public delegate void WebCamFrameHandler(IntPtr buff, int width, int height, bool sizeChange);

    public class WebCamModel
    {
        private const int Width = 640;
        private const int Height = 480;
        private const int Square = 80;

        private readonly byte[] frame = new byte[Width * Height * 4];
        private readonly object frameLock = new object();
        private WebCamDevice device;
        private Timer timer;
        private volatile bool running;
        private bool flip;
        private bool first;
        private int tick;

        public event WebCamFrameHandler SelectedDeviceNewFrame;

        public void StartWebcamDevicePreview(WebCamDevice device, IntPtr hwnd, object owner, bool flip)
        {
            this.device = device;
            this.flip = flip;
        }

        public void BeginDevicePreview(WebCamDevice device)
        {
            DisposeDivicePreview(device);
            first = true;
            running = true;
            timer = new Timer(OnTick, null, 0, 1000 / 15);
        }

        public void DisposeDivicePreview(WebCamDevice device)
        {
            running = false;
            // Dispose without waiting: the event handler may be blocked on the UI thread.
            timer?.Dispose();
            timer = null;
        }

        public void StopWebcamDevicePreview(object owner, WebCamDevice device)
        {
            this.device = null;
        }

        private void OnTick(object state)
        {
            // Skip the tick while the previous frame is still being handled.
            if (!running || !Monitor.TryEnter(frameLock))
            {
                return;
            }
            Draw();
            GCHandle handle = GCHandle.Alloc(frame, GCHandleType.Pinned);
            try
            {
                if (running)
                {
                    SelectedDeviceNewFrame?.Invoke(handle.AddrOfPinnedObject(), Width, Height, first);
                    first = false;
                }
            }
            finally
            {
                handle.Free();
                Monitor.Exit(frameLock);
            }
        }

        /// <summary>
        /// Green background with a grey square that moves a little each frame.
        /// </summary>
        private void Draw()
        {
            int left = 40 + (++tick * 4) % (Width - Square - 80);
            int top = (Height - Square) / 2;
            for (int y = 0; y < Height; y++)
            {
                for (int x = 0; x < Width; x++)
                {
                    bool grey = x >= left && x < left + Square && y >= top && y < top + Square;
                    int i = (y * Width + (flip ? Width - 1 - x : x)) * 4;
                    frame[i] = frame[i + 2] = (byte)(grey ? 128 : 0);
                    frame[i + 1] = (byte)(grey ? 128 : 160);
                    frame[i + 3] = 255;
                }
            }
        }
    }
}
