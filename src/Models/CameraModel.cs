/*
 * Keeps the state of one camera source: the device list and chosen device, live preview, mirror
 * flag, beauty and filter switches, and green-screen keying settings. Starting a preview hooks
 * Instance_SelectedDeviceNewFrame to WebCamModel. Each native frame is cropped to a centered
 * strip, copied into a WriteableBitmap on the UI thread for ImageFrame, and passed as a raw
 * pointer to CameraImageCallBack. The constructors subscribe CameraModel_PropertyChanged to the
 * model's own changes, so assigning CameraDeviceValue switches the preview and keying changes are
 * forwarded through GreenInfoChanged.
 */
#region

using System;
using System.Collections.Generic;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Media.Imaging;
using Zenvitor.ZenneVex.ViewModels;
using Zenvitor.Utils.Record;
using Newtonsoft.Json;
using Zenvitor.ZenneVex.Models.WXDXFilterLib;
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Media;
using System.Linq;
using System.Xml.Serialization;
using Zenvitor.ZenneVex.Helpers;

#endregion

namespace Zenvitor.ZenneVex.Models
{
    public class CameraModel : BindableBase
    {
        #region common method

        public CameraModel()
        {
            this.BeautyModelList = new List<BeautyModel>();
            this.WebCamModel = new WebCamModel();
            this.PropertyChanged += new PropertyChangedEventHandler(CameraModel_PropertyChanged);
        }

        /// <summary>
        /// WebcamDevices, SelectedWebCamDevice and CameraDeviceValue are set before the
        /// PropertyChanged handler is attached, so building the model with a device does not start
        /// a preview; StartSourcePriview has to be called afterwards.
        /// </summary>
        public CameraModel(ObservableCollection<WebCamDevice> webCamDevices, WebCamDevice webCamDevice)
        {
            WebcamDevices = webCamDevices;
            if (webCamDevice != null)
            {
                SelectedWebCamDevice = webCamDevice;
                CameraDeviceValue = SelectedWebCamDevice.GUID;
            }
            this.BeautyModelList = new List<BeautyModel>();
            this.WebCamModel = new WebCamModel();
            this.PropertyChanged += new PropertyChangedEventHandler(CameraModel_PropertyChanged);
        }

        public void Init()
        {
        }

        /// <summary>
        /// Does nothing when the list or the selected device is missing or the list is empty. Each
        /// call adds Instance_SelectedDeviceNewFrame once more, so calls must alternate with
        /// StopSourcePriview, or every frame is handled twice.
        /// </summary>
        public void StartSourcePriview()
        {
            if (WebcamDevices == null || SelectedWebCamDevice == null)
            {
                return;
            }
            if (WebcamDevices.Count > 0)
            {
                WebCamModel.StartWebcamDevicePreview(SelectedWebCamDevice, IntPtr.Zero, this,HorizontalFlip);
                WebCamModel.SelectedDeviceNewFrame += Instance_SelectedDeviceNewFrame;
                WebCamModel.BeginDevicePreview(SelectedWebCamDevice);
            }
        }

        /// <summary>
        /// Reverses StartSourcePriview under the same checks: the device preview is released and
        /// stopped, then the frame handler is detached.
        /// </summary>
        public void StopSourcePriview()
        {
            if (WebcamDevices == null || SelectedWebCamDevice == null)
            {
                return;
            }
            if (WebcamDevices.Count > 0)
            {
                WebCamModel.DisposeDivicePreview(SelectedWebCamDevice);
                WebCamModel.StopWebcamDevicePreview(this, SelectedWebCamDevice);
                WebCamModel.SelectedDeviceNewFrame -= Instance_SelectedDeviceNewFrame;
            }
        }

        /// <summary>
        /// Same steps for a given device but without the null checks, so WebcamDevices must already
        /// be set.
        /// </summary>
        void StopSourcePriview(WebCamDevice device)
        {
            if (WebcamDevices.Count > 0)
            {
                WebCamModel.DisposeDivicePreview(device);
                WebCamModel.StopWebcamDevicePreview(this, device);
                WebCamModel.SelectedDeviceNewFrame -= Instance_SelectedDeviceNewFrame;
            }
        }

        void StartSourcePriview(WebCamDevice webCamDevice)
        {
            if (WebcamDevices.Count > 0)
            {
                WebCamModel.StartWebcamDevicePreview(webCamDevice, IntPtr.Zero, this,HorizontalFlip);
                WebCamModel.SelectedDeviceNewFrame += Instance_SelectedDeviceNewFrame;
                WebCamModel.BeginDevicePreview(webCamDevice);
            }
        }

        /// <summary>
        /// Runs for every native frame; frames with no buffer or a zero size are dropped.
        /// </summary>
        void Instance_SelectedDeviceNewFrame(IntPtr buff, int width, int height, bool sizeChange)
        {
            if (buff == IntPtr.Zero || width == 0 || height == 0)
            {
                return;
            }


            // imageLock is static, so frames from all CameraModel instances are processed one at a
            // time, and buffCropArray is never refilled while the previous frame is still being
            // copied or handed out.
            lock (imageLock)
            {
                int cropWidth;
                int cropHeight;
                var y = 0;
                // The crop keeps the full height and, as width, at most a fixed fraction of that
                // height, centered horizontally. For 1920x1080: 0.8955…×1080 ≈ 967.16, truncated
                // to 967; tgtX = (1920 − 967) / 2 = 476; the buffer needs 967 × 1080 × 4 =
                // 4,177,440 bytes. A frame narrower than that keeps its own width and tgtX is 0.
                cropWidth = (int)(width < 0.8955223880597015* height ? width : 0.8955223880597015*height);
                var tgtX = (width - cropWidth) / 2;
                cropHeight = height;
                var dst_buffSize = cropWidth * cropHeight * 4;

                // The array is reallocated only when the crop size changes, so frames of a steady
                // size reuse one buffer.
                if (dst_buffSize != buffCropArray.Length)
                {
                    buffCropArray = new byte[dst_buffSize];
                }

                // Pinning stops the garbage collector from moving the array while native code
                // writes to it and while pDst is in use; the handle is freed only after the bitmap
                // copy and the callback are done.
                var dstHandle = GCHandle.Alloc(buffCropArray, GCHandleType.Pinned);
                var pDst = dstHandle.AddrOfPinnedObject();

                // Copies the crop rectangle from the camera frame into the pinned array at 4 bytes
                // per pixel, the size the buffer was allocated for.
                NativeMethods.WXRGB32Crop(buff, width, height, tgtX, y, pDst, cropWidth, cropHeight);

                // Invoke waits for the UI thread, so WritePixels has copied the pixels before the
                // array is unpinned. With no Application or Dispatcher the bitmap is skipped, but
                // the callback still runs.
                Application.Current?.Dispatcher?.Invoke(() =>
                {
                    UpdateWriteableBitmap(pDst, cropWidth, cropHeight, ref writeableBitmap);
                    ImageFrame = writeableBitmap;
                });

                // Buff points into buffCropArray, whose contents are replaced by the next frame and
                // which is unpinned right after. A receiver must use or copy the data before it
                // returns.
                CameraImageCallBack?.Invoke(new FrameEventArgs() { Buff = pDst, Height = cropHeight, Width = cropWidth });       
                dstHandle.Free();
            }
        }

        /// <summary>
        /// The field is passed by reference so that a new bitmap, created when none exists or the
        /// crop size changed, replaces it; ImageWidth and ImageHeight change only then. The Bgra32
        /// format matches the 4-byte pixels of the crop buffer.
        /// </summary>
        void UpdateWriteableBitmap(IntPtr buff, int width, int height, ref WriteableBitmap writeableBitmap)
        {
            try
            {
                if (writeableBitmap == null || writeableBitmap.Width != width || writeableBitmap.Height != height)
                {
                    ImageHeight = height;
                    ImageWidth = width;
                    writeableBitmap = new WriteableBitmap(width, height, 96, 96, PixelFormats.Bgra32, null);
                }
                writeableBitmap.Lock();
                writeableBitmap.WritePixels(new Int32Rect(0, 0, width, height), buff, width * height * 4,
                    writeableBitmap.BackBufferStride);
                writeableBitmap.AddDirtyRect(new Int32Rect(0, 0, width / 2, height / 2));
            }
            finally
            {
                // Unlocking in finally keeps the bitmap from staying locked when WritePixels
                // throws.
                writeableBitmap.Unlock();
            }
        }

        #endregion

        #region c#推过来的数据

        private static readonly object imageLock = new object();//图片传输锁
        private static readonly object objectLock = new object();//摄像头更换锁
        public delegate void FrameCallBack(FrameEventArgs args);
        public delegate void CameraChangedEvent();
        public delegate void GreenInfoChangedEvent(GreenInfoArgs args);

        /// <summary>
        /// 回调函数
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public FrameCallBack CameraImageCallBack { get; set; }

        /// <summary>
        /// Raised from CameraModel_PropertyChanged with the name and new value of SmoothnessValue,
        /// IsGreenDrawing or GreenColor.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public GreenInfoChangedEvent GreenInfoChanged { get; set; }
        [JsonIgnore]
        [XmlIgnore]
        public CameraChangedEvent CameraChanged { get; set; }
        [JsonIgnore]
        [XmlIgnore]
        public WebCamModel WebCamModel { get; set; }

        private ObservableCollection<WebCamDevice> _WebcamDevices;
        /// <summary>
        /// 获取摄像头列表
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public ObservableCollection<WebCamDevice> WebcamDevices
        {
            get { return _WebcamDevices; }
            set { SetProperty(ref _WebcamDevices, value, true); }
        }

        private WebCamDevice _SelectedWebCamDevice;
        /// <summary>
        /// 获取选定的摄像头
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public WebCamDevice SelectedWebCamDevice
        {
            get { return _SelectedWebCamDevice; }
            set { SetProperty(ref _SelectedWebCamDevice, value, true); }
        }

        private int _ImageWidth;
        /// <summary>
        /// 画面宽度
        /// </summary>
        public int ImageWidth
        {
            get { return _ImageWidth; }
            set { SetProperty(ref _ImageWidth, value, true); }
        }

        private int _ImageHeight;
        /// <summary>
        /// 画面的高度
        /// </summary>
        public int ImageHeight
        {
            get { return _ImageHeight; }
            set { SetProperty(ref _ImageHeight, value, true); }
        }

        private WriteableBitmap _ImageFrame;
        [JsonIgnore]
        [XmlIgnore]
        public WriteableBitmap ImageFrame
        {
            get { return _ImageFrame; }
            set
            {
                SetProperty(ref _ImageFrame, value, true);
            }
        }

        private WriteableBitmap writeableBitmap;

        private bool _HorizontalFlip = true;
        /// <summary>
        /// 镜像翻转
        /// </summary>
        public bool HorizontalFlip
        {
            get { return _HorizontalFlip; }
            set { SetProperty(ref _HorizontalFlip, value, true); }
        }

        /// <summary>
        /// Holds the GUID of the wanted device; assigning it is what switches the camera (see
        /// CameraModel_PropertyChanged).
        /// </summary>
        private string _CameraDeviceValue;
        public string CameraDeviceValue
        {
            get { return _CameraDeviceValue; }
            set { SetProperty(ref _CameraDeviceValue, value, true); }
        }

        private byte[] buffArray = new byte[0];
        /// <summary>
        /// Starts empty, so the first frame always allocates the crop buffer.
        /// </summary>
        private byte[] buffCropArray = new byte[0];

        private List<BeautyModel> _BeautyModelList;
        public List<BeautyModel> BeautyModelList
        {
            get { return _BeautyModelList; }
            set { SetProperty(ref _BeautyModelList, value); }
        }

        /// <summary>
        /// Changing this or IsOpenFilter marks the main view model's setup as edited.
        /// </summary>
        private bool _IsOpenFair = true;
        public bool IsOpenFair
        {
            get { return _IsOpenFair; }
            set { SetProperty(ref _IsOpenFair, value); }
        }
        private bool _IsOpenFilter = true;
        public bool IsOpenFilter
        {
            get { return _IsOpenFilter; }
            set { SetProperty(ref _IsOpenFilter, value); }
        }

        #endregion

        #region 绿幕抠图

        private bool _IsGreenDrawing = true;
        public bool IsGreenDrawing
        {
            get { return _IsGreenDrawing; }
            set { SetProperty(ref _IsGreenDrawing, value, true); }
        }

        private bool _GreenColor = true;
        public bool GreenColor
        {
            get { return _GreenColor; }
            set { SetProperty(ref _GreenColor, value, true); }
        }

        /// <summary>
        /// None whenever keying is off, otherwise Green or Blue according to the GreenColor flag.
        /// </summary>
        public GreenColorEnum GreenColorE
        {
            get
            {
                return !IsGreenDrawing ? GreenColorEnum.None : (GreenColor ? GreenColorEnum.Green : GreenColorEnum.Blue);
            }
        }

        private int _SmoothnessValue = 81;
        public int SmoothnessValue
        {
            get { return _SmoothnessValue; }
            set { SetProperty(ref _SmoothnessValue, value, true); }
        }

        /// <summary>
        /// Maps the 0–100 slider value to 0–1, e.g. the default 81 gives 0.81.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public float Threshhold
        {
            get { return SmoothnessValue / 100f; }
        }
        /// <summary>
        /// The GreenColorE value as an int, so -1 when keying is off.
        /// </summary>
        [JsonIgnore]
        [XmlIgnore]
        public int Color
        {
            get { return (int)GreenColorE; }
        }
        [JsonIgnore]
        [XmlIgnore]
        public int DarkColor
        {
            get { return 0x488D04;}
        }
        
        public enum GreenColorEnum
        {
            Green = 0x00FF00,
            Blue = 0xFF0000,
            None = -1,
        }

        #endregion

        #region common method

        void CameraModel_PropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            if (e.PropertyName == "SmoothnessValue")
            {
                GreenInfoChanged?.Invoke(new GreenInfoArgs() { Property = "SmoothnessValue", Value = SmoothnessValue });
            }
            if (e.PropertyName == "IsGreenDrawing")
            {
                GreenInfoChanged?.Invoke(new GreenInfoArgs() { Property = "IsGreenDrawing", Value = IsGreenDrawing });
            }
            if (e.PropertyName == "GreenColor")
            {
                GreenInfoChanged?.Invoke(new GreenInfoArgs() { Property = "GreenColor", Value = GreenColor });
            }
            if (e.PropertyName == "IsOpenFilter" || e.PropertyName == "IsOpenFair")
            {
                if(MainViewModel.MainInstance != null)
                {
                    MainViewModel.MainInstance.SchemeEditState = true;
                }
            }
            // Switching is skipped until WebcamDevices is set. With no current device, the
            // matching one is picked and started. With a different GUID, the old preview stops
            // first; if no device has the new GUID, SelectedWebCamDevice becomes null and no
            // preview runs. A GUID equal to the current one changes nothing.
            if (e.PropertyName == "CameraDeviceValue")
            {
                if (WebcamDevices == null)
                {
                    return;
                }
                if (SelectedWebCamDevice == null)
                {
                    SelectedWebCamDevice =
                            WebcamDevices.FirstOrDefault(webcam => webcam.GUID == CameraDeviceValue);
                    if (SelectedWebCamDevice != null)
                    {
                        StartSourcePriview();
                        MainViewModel.MainInstance.SchemeEditState = true;
                    }
                }
                else if (SelectedWebCamDevice.GUID != CameraDeviceValue)
                {
                    StopSourcePriview();
                    SelectedWebCamDevice =
                            WebcamDevices.FirstOrDefault(webcam => webcam.GUID == CameraDeviceValue);
                    if (SelectedWebCamDevice != null)
                    {
                        StartSourcePriview();
                        MainViewModel.MainInstance.SchemeEditState = true;
                    }
                }
            }
        }

        #endregion
    }

    public class FrameEventArgs : EventArgs
    {
        public IntPtr Buff { get; set; }
        public int Width { get; set; }
        public int Height { get; set; }
    }

    /// <summary>
    /// Value is boxed: an int for SmoothnessValue, a bool for IsGreenDrawing and GreenColor.
    /// </summary>
    public class GreenInfoArgs : EventArgs
    {
        public string Property { get; set; }
        public object Value { get; set; }
    }
}
