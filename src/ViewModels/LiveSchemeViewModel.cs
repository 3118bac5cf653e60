/*
 * Drives the live-scheme editor: it restores a saved scheme's library images and camera settings,
 * starts the front camera preview, and passes each camera frame through a native chroma-key filter
 * that composites it over the chosen background. The constructor wires the commands, subscribes to
 * the main view model's scheme-changed and scheme-closed events and to the agent service's
 * processed-frame event, and initializes the native filter with the hosted window's frame handle.
 * InitlizeData must then be called to fill the device list and the two camera models. Frames
 * travel from the camera callback to OnCameraImageChanged, then through the agent service, then to
 * OnProcessDelegateHandle, which uploads and renders them and refreshes the background texture
 * when the selection has changed. ExeStartLiveCommand stores the scheme in the shared map, writes
 * it to file when required, and shows or hides the live window.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Runtime.InteropServices;
using System.Collections.ObjectModel;
using System.Windows.Input;
using System.Windows.Controls;
using System.IO;
using System.Windows.Media;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Models.WXDXFilterLib;
using Zenvitor.Utils.Record;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveSchemeViewModel : ViewModelBase
    {
        /// <summary>
        /// Also used as the ID of the fallback background selection in InitlizeData.
        /// </summary>
        private static String defaultImageName = "defaultBackground.png";
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(LiveSchemeViewModel));
        /// <summary>
        /// Plain concatenation, so this path is only well formed when App.StartupPath already ends
        /// with a backslash.
        /// </summary>
        String defaultImagePath = App.StartupPath + "Library\\" + defaultImageName;

        /// <summary>
        /// Chroma parameters last sent to native code; OnGreenInfoChanged changes single fields and
        /// then sends the whole context again.
        /// </summary>
        private ChromaKeyContext chromaKeyContext;
        private IntPtr framePtr;
        /// <summary>
        /// Scheme being edited; it stays null until InitlizeData receives one or
        /// ExeStartLiveCommand creates one.
        /// </summary>
        private LiveSchemeModel schemeModel;
        /// <summary>
        /// Path of the image last uploaded as the "back" texture; comparing against it stops
        /// UpdateSelectedImage from reloading the file on every frame.
        /// </summary>
        private string lastBackgroundImagePath;
        public LiveSchemeViewModel()
        {
            this.InitlizeView();
        }

        private ObservableCollection<ImageListboxModel> _LibrarySource;

        public ObservableCollection<ImageListboxModel> LibrarySource
        {
            get { return _LibrarySource; }
            set { SetProperty(ref _LibrarySource, value); }
        }

        private ObservableCollection<WebCamDevice> _WebcamDevices;

        /// <summary>
        /// Available webcam devices.
        /// </summary>
        public ObservableCollection<WebCamDevice> WebcamDevices
        {
            get { return _WebcamDevices; }
            set { SetProperty(ref _WebcamDevices, value); }
        }

        CameraModel _FrontCameraModel;
        public CameraModel FrontCameraModel
        {
            get { return _FrontCameraModel; }
            set { SetProperty(ref _FrontCameraModel, value); }
        }

        CameraModel _BackCameraModel;
        public CameraModel BackCameraModel
        {
            get { return _BackCameraModel; }
            set { SetProperty(ref _BackCameraModel, value); }
        }

        ImageListboxModel _SelectedImageModel;
        public ImageListboxModel SelectedImageModel
        {
            get { return _SelectedImageModel; }
            set { SetProperty(ref _SelectedImageModel, value); }
        }

        public ICommand StartLiveCommand { get; set; }

        public ICommand SelectedLibraryCommad { get; set; }

        /// <summary>
        /// Rebuilds the device list on each call and treats a null RecWebcam.WebCamDevices as an
        /// empty list. Given a LiveSchemeModel, it restores that scheme. Otherwise, with at least
        /// one webcam, it starts a new front camera on the first device, and with two or more it
        /// points the back camera at the second. With neither, the camera models created in
        /// InitlizeView are left as they were.
        /// </summary>
        public override void InitlizeData(object parameter)
        {
            WebCamDevice[] devices = RecWebcam.WebCamDevices ?? new WebCamDevice[] { };
            WebcamDevices = new ObservableCollection<WebCamDevice>(devices.ToList<WebCamDevice>());

            if (parameter != null && parameter is LiveSchemeModel)
            {
                LibrarySource = new ObservableCollection<ImageListboxModel>();
                // The selection starts at the default background and is replaced below only when a
                // library item matches the scheme's saved LiveBackgroundSource.
                SelectedImageModel = new ImageListboxModel { ID = defaultImageName, ImagePath = defaultImagePath, BackGroundSource = ImageListboxModel.GetImage(defaultImagePath, 0, 0) };
                this.schemeModel = parameter as LiveSchemeModel;
                var imageListboxList = new List<ImageListboxModel>();
                // Index counts only files that exist, starting at 1: for items "a", "b" and "c"
                // with "b" missing, "a" gets 1 and "c" gets 2.
                int index = 0;

                if (this.schemeModel.SchemeLibrarys.Count > 0)
                {
                    foreach (var item in this.schemeModel.SchemeLibrarys)
                    {
                        // Library entries are names relative to the user's temp folder; an entry
                        // whose file is absent is skipped, and because saving rebuilds
                        // SchemeLibrarys from LibrarySource, it is dropped at the next save.
                        string localItemPath = Account.UserTempPath + item;
                        if (File.Exists(localItemPath))
                        {
                            var tempImageModel = new ImageListboxModel
                            {
                                ID = item,
                                ImagePath = localItemPath,
                                BackGroundSource = ImageListboxModel.GetImage(localItemPath, 0, 0),
                                Index = ++index,
                                IsSelected = false,
                            };

                            // If several entries carry the saved name, the last one becomes
                            // SelectedImageModel.
                            if (!string.IsNullOrEmpty(this.schemeModel.LiveBackgroundSource) && this.schemeModel.LiveBackgroundSource == item)
                            {
                                this.SelectedImageModel = tempImageModel;
                                tempImageModel.IsSelected = true;
                            }

                            imageListboxList.Add(tempImageModel);
                        }
                    }

                    // When SchemeLibrarys is empty, LibrarySource stays the empty collection
                    // created above.
                    LibrarySource = new ObservableCollection<ImageListboxModel>(imageListboxList);
                }

                if (this.schemeModel.FrontCameraModel != null)
                {
                    this.FrontCameraModel = this.schemeModel.FrontCameraModel;
                    this.FrontCameraModel.WebcamDevices = WebcamDevices;
                    // The saved device is matched by GUID; if that webcam is not connected now,
                    // SelectedWebCamDevice is null.
                    this.FrontCameraModel.SelectedWebCamDevice = WebcamDevices.FirstOrDefault(webcam => webcam.GUID == FrontCameraModel.CameraDeviceValue);

                    InitFrontCameraModel(FrontCameraModel);
                }
                else
                {
                   // With no webcam connected the model has no device, and no preview starts.
                   this.FrontCameraModel = new CameraModel(WebcamDevices, WebcamDevices.FirstOrDefault());
                   InitFrontCameraModel(FrontCameraModel);
                }

                if (this.schemeModel.BackCameraModel != null)
                {
                    this.BackCameraModel = this.schemeModel.BackCameraModel;
                }
                // When the scheme has no back camera, the previous BackCameraModel is kept; either
                // way it receives the current device list.
                this.BackCameraModel.WebcamDevices = WebcamDevices;
            }
            else if (WebcamDevices.Count > 0)
            {
                FrontCameraModel = new CameraModel(WebcamDevices, WebcamDevices[0]);
                InitFrontCameraModel(FrontCameraModel);
                BackCameraModel.WebcamDevices = WebcamDevices;

                if (WebcamDevices.Count > 1)
                {
                    // Only the device GUID is set for the back camera; no preview is started for
                    // it here.
                    BackCameraModel.CameraDeviceValue = WebcamDevices[1].GUID;//为右边摄像设置摄像头
                }
            }
        }

        /// <summary>
        /// Sends the camera's colour, threshold and dark colour to the native filter with blur
        /// fixed at 0, starts the preview, then routes frames and green-screen edits back into this
        /// view model. Any exception is logged at Info level and swallowed, so the model is
        /// returned even if setup stopped partway, for example with the preview running but no
        /// callbacks set.
        /// </summary>
        private CameraModel InitFrontCameraModel(CameraModel frontCameraModel)
        {
            try
            {
                #region initChromaKeyContext

                this.chromaKeyContext = new ChromaKeyContext
                {
                    color = frontCameraModel.Color,
                    _Threshhold = frontCameraModel.Threshhold,
                    _BlurSize = 0,
                    darkColor = frontCameraModel.DarkColor
                };

                // Replaces the parameters set for any earlier front camera, so the native filter
                // follows whichever camera was initialized last.
                NativeMethods.SetChromaParamenter(chromaKeyContext);

                #endregion

                frontCameraModel.StartSourcePriview();

                // Assigned, not added: a scheme opened again keeps the same camera model, and each
                // frame is still handed on once.
                frontCameraModel.CameraImageCallBack = ((FrameEventArgs args) =>
                {
                    this.OnCameraImageChanged(args.Buff, args.Width, args.Height);
                });

                // Also assigned rather than added, so only this view model reacts to green-screen
                // edits from this camera.
                frontCameraModel.GreenInfoChanged = ((GreenInfoArgs args) =>
                {
                    this.OnGreenInfoChanged(args);
                });

                log.InfoFormat("InitFrontCameraModel Complated");
            }
            catch (Exception ex)
            {
                log.InfoFormat("InitFrontCameraModel Exception Message={0}", ex.Message);
            }

            return frontCameraModel;
        }

        private void InitlizeView()
        {

            this.StartLiveCommand = new DelegateCommand(this.ExeStartLiveCommand);
            this.SelectedLibraryCommad = new DelegateCommand(this.ExeSelectedLibraryCommad);
            this.FrontCameraModel = new CameraModel();
            this.BackCameraModel = new CameraModel();
            this.LibrarySource = new ObservableCollection<ImageListboxModel>();
            MainViewModel.MainInstance.SchemeChangHandle += OnSchemeChangHandle;
            MainViewModel.MainInstance.SchemeClosedHandle += OnSchemeClosedHandle;
            Apis.WXFuAgentServiceMgr.ProcessDelegateHandle += OnProcessDelegateHandle;

            // InitFilter runs once per view model instance, at construction, with the host's frame
            // handle.
            this.framePtr = Helpers.WindowFrameHost.HostInstance.GetFramePtr();
            NativeMethods.InitFilter(this.framePtr);
        }

        /// <summary>
        /// Called for each frame the agent service returns. The RGBA buffer uses 4 bytes per pixel,
        /// so the stride is width * 4 (a 1280-wide frame gives 5120). It is rendered at the frame
        /// size before the background is checked.
        /// </summary>
        private void OnProcessDelegateHandle(IntPtr buff, int width, int height)
        {
            // Native code takes ANSI strings; each allocation is freed right after the call that
            // uses it.
            IntPtr textureName = Marshal.StringToHGlobalAnsi("inputtexture");
            NativeMethods.UploadRGBATexture(buff, textureName, width * 4, width, height);
            Marshal.FreeHGlobal(textureName);

            NativeMethods.RenderTexture(width, height);

            // Background changes are applied on the frame path, so a new selection takes effect
            // with the next processed frame and waits while no frames arrive.
            this.UpdateSelectedImage();
        }

        private void OnCameraImageChanged(IntPtr buff, int width, int height)
        {
            // Hands the raw frame to the agent service; the processed result returns through
            // OnProcessDelegateHandle.
            Apis.WXFuAgentServiceMgr.WXFUAgentProcess(buff, width, height);
        }

        /// <summary>
        /// Only the threshold or the colour is refreshed; the dark colour and blur keep their
        /// initial values. Any property change, including names not listed, marks the scheme as
        /// edited.
        /// </summary>
        private void OnGreenInfoChanged(GreenInfoArgs greenInfoArgs)
        {
            switch (greenInfoArgs.Property)
            {
                case ("SmoothnessValue"):
                    chromaKeyContext._Threshhold = FrontCameraModel.Threshhold;
                    NativeMethods.SetChromaParamenter(chromaKeyContext);
                    break;
                case ("IsGreenDrawing"):
                case ("GreenColor"):
                    chromaKeyContext.color = FrontCameraModel.Color;
                    NativeMethods.SetChromaParamenter(chromaKeyContext);
                    break;
            }

            MainViewModel.MainInstance.SchemeEditState = true;
        }

        /// <summary>
        /// Uploads the selected file as the "back" texture only when its path is non-empty and
        /// differs from the last upload.
        /// </summary>
        private void UpdateSelectedImage()
        {
            if (SelectedImageModel != null && this.lastBackgroundImagePath != this.SelectedImageModel.ImagePath && !string.IsNullOrEmpty(this.SelectedImageModel.ImagePath))
            {
                this.lastBackgroundImagePath = this.SelectedImageModel.ImagePath;
                // Only the file name is kept, for example "C:\Temp\bg1.png" becomes "bg1.png", the
                // same form as the library names InitlizeData compares it with.
                this.schemeModel.LiveBackgroundSource = this.lastBackgroundImagePath.Substring(this.lastBackgroundImagePath.LastIndexOf('\\') + 1);
                IntPtr imagePath = Marshal.StringToHGlobalAnsi(this.lastBackgroundImagePath);
                IntPtr textureName = Marshal.StringToHGlobalAnsi("back");
                NativeMethods.UploadFile2Texture(imagePath, textureName);
                Marshal.FreeHGlobal(imagePath);
                Marshal.FreeHGlobal(textureName);
            }
        }

        /// <summary>
        /// parameter must be a boxed Visibility, or the cast throws. A scheme with an ID is
        /// refreshed, stored in the shared map, saved only when edited, and then shown for Visible
        /// or emptied and hidden for Hidden; Collapsed only stores it. Without an ID, a new scheme
        /// gets a fresh GUID and colours, is always saved, and is shown for Visible.
        /// </summary>
        private void ExeStartLiveCommand(object parameter)
        {
            var visibility = (Visibility)parameter;

            if (schemeModel != null && !string.IsNullOrEmpty(schemeModel.ID))
            {
                this.schemeModel.CreateSchemeTime = DateTime.Now;
                this.schemeModel.UserID = Account.UserID;
                this.schemeModel.SchemeName = MainViewModel.MainInstance.LiveSchemeTitle;
                this.schemeModel.SchemeLibrarys = this.LibrarySource.Select(a=>a.ID).ToList();
                this.schemeModel.FrontCameraModel = this.FrontCameraModel;
                this.schemeModel.BackCameraModel = this.BackCameraModel;
                this.schemeModel.LiveBackgroundSource = this.schemeModel.LiveBackgroundSource??"";

                // Replacing under the same ID keeps one map entry per scheme.
                if (LiveSchemeHelper.UserLiveSchemeMap.Keys.Contains(this.schemeModel.ID))
                {
                    LiveSchemeHelper.UserLiveSchemeMap[schemeModel.ID] = this.schemeModel;
                }
                else
                {
                    LiveSchemeHelper.UserLiveSchemeMap.Add(this.schemeModel.ID, this.schemeModel);
                }

                if (MainViewModel.MainInstance.SchemeEditState)
                {
                    // Clears the edit flag on both the scheme and the main view model before
                    // writing, so the file records the scheme as unedited.
                    this.schemeModel.SchemeEditState = MainViewModel.MainInstance.SchemeEditState = false; 
                    LiveSchemeHelper.SaveSchemeDataToFile(LiveSchemeHelper.UserLiveSchemeMap);
                }
                
                if (visibility == Visibility.Visible)
                {
                    LiveWindow.WinInstance.Owner = MainWindow.MainInstance;
                    // The host decorator is added on every show; the Hidden branch and
                    // OnSchemeClosedHandle clear the grid before hiding.
                    LiveWindow.WinInstance.gridFrame.Children.Add(Helpers.WindowFrameHost.HostInstance.GetFormsHostDecorator());
                    LiveWindow.WinInstance.Show();
                }
                else if (visibility == Visibility.Hidden)
                {
                    LiveWindow.WinInstance.gridFrame.Children.Clear();
                    LiveWindow.WinInstance.Hide();
                }
            }
            else
            {
                // Read before schemeModel is replaced by the new model.
                var sc= LiveSchemeHelper.GetSchemeColor();
                // The background picked before the first save goes with the scheme.
                string liveBackgroundSource = this.schemeModel?.LiveBackgroundSource;

                schemeModel = new LiveSchemeModel();
                this.schemeModel.CreateSchemeTime = DateTime.Now;
                this.schemeModel.UserID = Account.UserID;
                this.schemeModel.ID = Guid.NewGuid().ToString();
                this.schemeModel.SchemeName = MainViewModel.MainInstance.LiveSchemeTitle;
                this.schemeModel.SchemeEditState = MainViewModel.MainInstance.SchemeEditState = false;
                this.schemeModel.SchemeLibrarys = this.LibrarySource.Select(a => a.ID).ToList();
                this.schemeModel.FrontCameraModel = this.FrontCameraModel;
                this.schemeModel.BackCameraModel = this.BackCameraModel;
                this.schemeModel.BackColor = sc.BackColor;
                this.schemeModel.EllipseColor = sc.EllipseColor;
                this.schemeModel.LiveBackgroundSource = liveBackgroundSource ?? "";
                // Add is enough here because the ID is a freshly generated GUID.
                LiveSchemeHelper.UserLiveSchemeMap.Add(this.schemeModel.ID, this.schemeModel);
                LiveSchemeHelper.SaveSchemeDataToFile(LiveSchemeHelper.UserLiveSchemeMap);

                if (visibility == Visibility.Visible)
                {
                    LiveWindow.WinInstance.Owner = MainWindow.MainInstance;
                    LiveWindow.WinInstance.gridFrame.Children.Add(Helpers.WindowFrameHost.HostInstance.GetFormsHostDecorator());
                    LiveWindow.WinInstance.Show();
                }
            }
        }

        /// <summary>
        /// A parameter that is not an ImageListboxModel sets the selection to null, which
        /// UpdateSelectedImage ignores, so the last uploaded background stays.
        /// </summary>
        private void ExeSelectedLibraryCommad(object parameter)
        {
            ImageListboxModel selectedImage = parameter as ImageListboxModel;
            this.SelectedImageModel = selectedImage;
        }

        private void OnSchemeChangHandle()
        {
            // Collapsed matches neither the show nor the hide branch, so switching schemes stores,
            // and if edited saves, the current one without touching the window.
            this.ExeStartLiveCommand(Visibility.Collapsed);
        }

        /// <summary>
        /// Only the front camera preview is stopped. A live window that is shown is emptied and
        /// hidden; the scheme is not saved again here, since the title already names the next page.
        /// </summary>
        private void OnSchemeClosedHandle()
        {
            if (FrontCameraModel != null)
            {
                FrontCameraModel.StopSourcePriview();
            }         
            if (LiveWindow.WinInstance.IsVisible)
            {
                LiveWindow.WinInstance.gridFrame.Children.Clear();
                LiveWindow.WinInstance.Hide();
            }
        }
    }
}
