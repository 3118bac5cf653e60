/*
 * Drives the camera-settings panel where the user picks beauty and filter effects for a front and
 * a back camera and tunes each one with a slider. OnLoaded builds two item lists, BeautyItemSource
 * and FilterItemSource, from BeautyHelper.BeautyList and then copies the values saved in
 * FrontCameraModel and BackCameraModel onto them; assigning either model property rebuilds the
 * lists the same way. isFrontCameraSetting, set by the two settings images, decides which model
 * the slider writes to and which model the panel is bound to. A slider change is stored in that
 * model's BeautyModelList and passed to the agent service by EName, and closing the panel saves
 * both lists through BeautyHelper.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.ViewModels;
using Zenvitor.Utils.Record;
using System.Windows.Controls.Primitives;

namespace Zenvitor.ZenneVex.Controls
{
    /// <summary>
    /// FrontCameraCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class FrontCameraCtrl : UserControl
    {
        /// <summary>
        /// Items shown in listBeauty, one for each BeautyHelper.BeautyList entry whose BeautyType
        /// is "Beauty". It stays null until OnLoaded, and the property callback checks for that
        /// before touching the lists.
        /// </summary>
        ObservableCollection<BeautyRelationModel> BeautyItemSource;
        /// <summary>
        /// Items shown in listFilter, one for each entry whose BeautyType is "Filter". OnLoaded
        /// creates it together with BeautyItemSource, so the callback's null test on
        /// BeautyItemSource covers this list as well.
        /// </summary>
        ObservableCollection<BeautyRelationModel> FilterItemSource;

        /// <summary>
        /// True while the panel edits FrontCameraModel and false while it edits BackCameraModel;
        /// the slider and the tbFair and tbFilter handlers pick their target model from it. It
        /// starts true to match OnLoaded, which binds the panel to FrontCameraModel.
        /// </summary>
        private bool isFrontCameraSetting = true;

        public FrontCameraCtrl()
        {
            InitializeComponent();
            // Sizing and list setup wait for Loaded because they read ActualHeight and
            // ActualWidth, which are zero before the first layout pass.
            this.Loaded += OnLoaded;
            // Keeps the image sizes in step with later resizes; the handler itself tests IsLoaded
            // and IsVisible first.
            this.LayoutUpdated += OnLayoutUpdated;
        }

        /// <summary>
        /// 摄像头
        /// </summary>
        public ObservableCollection<WebCamDevice> CameraDevices
        {
            get { return (ObservableCollection<WebCamDevice>)GetValue(CameraDevicesProperty); }
            set { SetValue(CameraDevicesProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback, so setting the camera list leaves the beauty lists
        /// alone.
        /// </summary>
        public static readonly DependencyProperty CameraDevicesProperty =
            DependencyProperty.Register("CameraDevices", typeof(ObservableCollection<WebCamDevice>), typeof(FrontCameraCtrl), new PropertyMetadata(null));
        /// <summary>
        /// 前景摄像头视图模型
        /// </summary>
        public static readonly DependencyProperty FrontCameraModelProperty =
            DependencyProperty.Register("FrontCameraModel", typeof(CameraModel), typeof(FrontCameraCtrl), new PropertyMetadata(null, new PropertyChangedCallback(OnCameraPropertyChangedCallback)));
        /// <summary>
        /// Shares OnCameraPropertyChangedCallback with BackCameraModel, so assigning either model
        /// rebuilds both item lists.
        /// </summary>
        public CameraModel FrontCameraModel
        {
            get { return (CameraModel)GetValue(FrontCameraModelProperty); }
            set { SetValue(FrontCameraModelProperty, value); }
        }
        /// <summary>
        /// 后景摄像头视图模型
        /// </summary>
        public static readonly DependencyProperty BackCameraModelProperty =
            DependencyProperty.Register("BackCameraModel", typeof(CameraModel), typeof(FrontCameraCtrl), new PropertyMetadata(null, new PropertyChangedCallback(OnCameraPropertyChangedCallback)));
        public CameraModel BackCameraModel
        {
            get { return (CameraModel)GetValue(BackCameraModelProperty); }
            set { SetValue(BackCameraModelProperty, value); }
        }

        /// <summary>
        /// Registered without a change callback; setting it has no effect on the item lists.
        /// </summary>
        public static DependencyProperty CameraSetCommandProperty =
             DependencyProperty.Register("CameraSetCommand", typeof(ICommand), typeof(FrontCameraCtrl), new PropertyMetadata(null));
        public ICommand CameraSetCommand
        {
            get { return (ICommand)GetValue(CameraSetCommandProperty); }
            set { SetValue(CameraSetCommandProperty, value); }
        }

        /// <summary>
        /// Handles a new FrontCameraModel or BackCameraModel. OnRefreshUI first rebuilds both lists
        /// and applies the saved values of both current models, and then the new model's entries
        /// are written once more by EName within their own type. For example, a new model holding a
        /// "Filter" entry with Value 0.4 leaves the FilterItemSource item of the same EName at 0.4.
        /// Exceptions are swallowed, so a failure partway through leaves the lists as far as they
        /// got.
        /// </summary>
        private static void OnCameraPropertyChangedCallback(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            CameraModel cameraModel = e.NewValue as CameraModel;
            var currentInstance = (FrontCameraCtrl)d;
            // Runs on every change of FrontCameraModel or BackCameraModel. Before OnLoaded the
            // item sources are null, and OnLoaded applies the saved values itself. A saved EName
            // with no matching item is skipped.
            if (cameraModel == null || cameraModel.BeautyModelList == null || currentInstance.BeautyItemSource == null) return;

            try
            {
                //刷新前刷新UI
                currentInstance.OnRefreshUI();
                //刷新值
                foreach (BeautyModel beautyModel in cameraModel.BeautyModelList)
                {
                    // Each saved entry is matched only within the list of its own type; an entry
                    // whose BeautyType is neither of the two is skipped.
                    if (beautyModel.BeautyType == "Beauty")
                    {
                        var result = currentInstance.BeautyItemSource.FirstOrDefault(a => a.EName == beautyModel.EName);
                        if (result != null)
                            result.Value = beautyModel.Value;
                    }
                    if (beautyModel.BeautyType == "Filter")
                    {
                        var result = currentInstance.FilterItemSource.FirstOrDefault(a => a.EName == beautyModel.EName);
                        if (result != null)
                            result.Value = beautyModel.Value;
                    }
                }
            }
            catch (Exception)
            { }
        }

        /// <summary>
        /// Opens the settings panel for the back camera. Because isFrontCameraSetting is now false,
        /// later slider changes go into BackCameraModel, and the panel's bindings read
        /// BackCameraModel.
        /// </summary>
        private void imgBackSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridBack.Visibility = Visibility.Hidden;
            gridCameraSet.Visibility = Visibility.Visible;
            isFrontCameraSetting = false;
            gridCameraSet.DataContext = BackCameraModel;
        }
        /// <summary>
        /// Same as the back-camera handler, but it points the panel and later slider changes at
        /// FrontCameraModel.
        /// </summary>
        private void imgFrontSetting_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridBack.Visibility = Visibility.Hidden;
            gridCameraSet.Visibility = Visibility.Visible;
            isFrontCameraSetting = true;
            gridCameraSet.DataContext = FrontCameraModel;
        }
        /// <summary>
        /// Closes the panel and shows the camera view again. Union merges both item lists into one
        /// list, which is handed to BeautyHelper to save the current value of each effect.
        /// </summary>
        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridCameraSet.Visibility = myFilterThumb.Visibility = myFairCanvas.Visibility = Visibility.Hidden;
            gridBack.Visibility = Visibility.Visible;
            BeautyHelper.SaveBeautyDataToFile(BeautyItemSource.Union(FilterItemSource).ToList());
        }

        /// <summary>
        /// Sizes the image and its border from the layout, builds the item lists, binds the panel
        /// to FrontCameraModel and applies saved values. Example: with row0 300 high and the
        /// control 400 wide by 800 high, the height becomes 280, the max width 380 and the max
        /// height 340.
        /// </summary>
        private void OnLoaded(object sender, EventArgs e)
        {
            //调整控件大小
            sourceImage.Height = brCamera.Height = row0.ActualHeight - 20;
            sourceImage.MaxWidth = brCamera.MaxWidth = this.ActualWidth - 20;
            sourceImage.MaxHeight = brCamera.MaxHeight = this.ActualHeight / 2 - 60;
            //初始化数据源
            BeautyItemSource = new ObservableCollection<BeautyRelationModel>();
            FilterItemSource = new ObservableCollection<BeautyRelationModel>();
            // Called before InitFairSource, which reads BeautyHelper.BeautyList.
            BeautyHelper.Initialize();
            InitFairSource();
            listBeauty.DataContext = BeautyItemSource;
            listFilter.DataContext = FilterItemSource;
            // The panel starts on the front camera, which matches the initial true of
            // isFrontCameraSetting.
            gridCameraSet.DataContext = FrontCameraModel;
            // Runs after InitFairSource so there are items for the saved values to land on.
            LoadSchemeBeautyValue();
        }
        /// <summary>
        /// 初始化美颜数据源
        /// </summary>
        private void InitFairSource()
        {
            foreach (var item in BeautyHelper.BeautyList)
            {
                BeautyRelationModel beautyRelationModel = new BeautyRelationModel()
                {
                    Index = item.Index,
                    EName = item.EName,
                    CName = item.CName,
                    Value = item.Value,
                    BeautyType = item.BeautyType,
                    NomalSource = item.NomalSource,
                    IsChecked = false,
                    NomalImgSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + item.NomalSource)),
                    SelectedFairCommad = new DelegateCommand(ExeSelectedFairCommad),
                    UnSelectedFairCommad = new DelegateCommand(ExeUnSelectedFairCommad)
                };
                // The selected image is optional; when SelectSource is empty, the item gets no
                // selected image.
                if (!string.IsNullOrEmpty(item.SelectSource))
                {
                    beautyRelationModel.SelectSource = item.SelectSource;
                    beautyRelationModel.SelectImgSource = new System.Windows.Media.Imaging.BitmapImage(new Uri("pack://application:,,," + item.SelectSource));
                }
                if (item.BeautyType == "Beauty")
                {
                    BeautyItemSource.Add(beautyRelationModel);
                }
                if (item.BeautyType == "Filter")
                {
                    FilterItemSource.Add(beautyRelationModel);
                }
            }
        }
        /// <summary>
        /// 预先刷新界面
        /// </summary>
        private void OnRefreshUI()
        {
            btnGeneral.IsChecked = radFairOpen.IsChecked = true;
            myFairCanvas.Visibility = Visibility.Hidden;
            // The items are built again from the list, so the old ones go first.
            BeautyItemSource.Clear();
            FilterItemSource.Clear();
            InitFairSource();
            // Rebuilding resets every item to its BeautyHelper value, so the saved values of both
            // camera models have to be applied again.
            LoadSchemeBeautyValue();
        }

        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            // Repeats OnLoaded's sizing only while the control is loaded and visible.
            if (this.IsLoaded && this.IsVisible)
            {
                //调整控件大小
                sourceImage.Height = brCamera.Height = row0.ActualHeight - 20;
                sourceImage.MaxWidth = brCamera.MaxWidth = this.ActualWidth - 20;
                sourceImage.MaxHeight = brCamera.MaxHeight = this.ActualHeight / 2 - 60;
            }
        }
        /// <summary>
        /// 选中美颜效果
        /// </summary>
        /// <param name="parameter"></param>
        private void ExeSelectedFairCommad(object parameter)
        {
            if (parameter != null)
            {
                //设置其它选项为不选中状态
                var beautyRelationModel = parameter as BeautyRelationModel;
                if (Account.IsLogged && Account.IsActived)
                {
                    //单选
                    foreach (var item in BeautyItemSource)
                    {
                        // Items are compared by EName, so the item just selected keeps its checked
                        // state.
                        if (item.EName != beautyRelationModel.EName)
                            item.IsChecked = false;
                    }
                    foreach (var item in FilterItemSource)
                    {
                        if (item.EName != beautyRelationModel.EName)
                            item.IsChecked = false;
                    }
                    // Any type other than "Beauty" goes to the filter canvas.
                    if (beautyRelationModel.BeautyType == "Beauty")
                    {
                        myFairCanvas.Visibility = Visibility.Visible;
                        myFairCanvas.Height = 40;
                        myFairCanvas.DataContext = beautyRelationModel;
                    }
                    else
                    {
                        myFilterCanvas.Visibility = Visibility.Visible;
                        myFilterCanvas.Height = 40;
                        myFilterCanvas.DataContext = beautyRelationModel;
                    }
                }
                else
                {
                    // OnChangAccount and OnOpenVip are the callbacks for the message box's two
                    // buttons.
                    MessageBoxWindow.Show(MainWindow.MainInstance, LangEx.Get("FairFailed"), LangEx.Get("AccountNotVIP"), LangEx.Get("ChangAccount"), LangEx.Get("OpenNow"), OnChangAccount, OnOpenVip, MessageBoxWindow.MessageIcon.Question);
                }
            }
        }
        /// <summary>
        /// 取消美颜效果
        /// </summary>
        /// <param name="parameter"></param>
        private void ExeUnSelectedFairCommad(object parameter)
        {
            if (parameter != null)
            {
                //判断是否有选中状态
                if (Account.IsLogged && Account.IsActived)
                {
                    bool isChecked = false;
                    foreach (var item in BeautyItemSource)
                    {
                        if (item.IsChecked)
                        {
                            isChecked = true;
                        }
                    }
                    foreach (var item in FilterItemSource)
                    {
                        if (item.IsChecked)
                        {
                            isChecked = true;
                        }
                    }
                    if (!isChecked)
                    {
                        myFairCanvas.Visibility = myFilterCanvas.Visibility = Visibility.Hidden;
                        myFairCanvas.Height = myFilterCanvas.Height = 0;
                    }
                }
                else
                {
                    MessageBoxWindow.Show(MainWindow.MainInstance, LangEx.Get("FairFailed"), LangEx.Get("AccountNotVIP"), LangEx.Get("ChangAccount"), LangEx.Get("OpenNow"), OnChangAccount, OnOpenVip, MessageBoxWindow.MessageIcon.Question);
                }

            }
        }
        /// <summary>
        /// 切换账号
        /// </summary>
        private void OnChangAccount(Window win)
        {
            win.Close();
            Task.Delay(5);
            Account.DisplayAccount(AccountState.ChangeAccount);
        }
        /// <summary>
        /// 开通会员
        /// </summary>
        /// <param name="win"></param>
        private void OnOpenVip(Window win)
        {
            win.Close();
            Task.Delay(5);
            Account.CallDisplayPassportPurchase();
        }

        /// <summary>
        /// Replaces the saved list of the camera being edited with an empty one. It then sets each
        /// beauty or filter item back to the value of the BeautyHelper.BeautyList entry with the
        /// same CName. Entries saved before are dropped from that model until a slider change adds
        /// them again.
        /// </summary>
        private void tbFair_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            if (isFrontCameraSetting)
            {
                FrontCameraModel.BeautyModelList = new List<BeautyModel>();
                foreach (var item in BeautyHelper.BeautyList)
                {
                    var fair = BeautyItemSource.FirstOrDefault(a => a.CName == item.CName);
                    var filter = FilterItemSource.FirstOrDefault(a => a.CName == item.CName);
                    if (fair != null)
                    {
                        //保存最后一次修改的数据值到界面
                        fair.Value = item.Value;
                    }
                    if (filter != null)
                    {
                        //保存最后一次修改的数据值到界面
                        filter.Value = item.Value;
                    }
                }
            }
            else
            {
                BackCameraModel.BeautyModelList = new List<BeautyModel>();
                foreach (var item in BeautyHelper.BeautyList)
                {
                    var fair = BeautyItemSource.FirstOrDefault(a => a.CName == item.CName);
                    var filter = FilterItemSource.FirstOrDefault(a => a.CName == item.CName);
                    if (fair != null)
                    {
                        //保存最后一次修改的数据值到界面
                        fair.Value = item.Value;
                    }
                    if (filter != null)
                    {
                        //保存最后一次修改的数据值到界面
                        filter.Value = item.Value;
                    }
                }
            }
        }

        /// <summary>
        /// Hides both sliders and gives the edited camera an empty saved list; the item values
        /// shown in the lists are left unchanged.
        /// </summary>
        private void tbFilter_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //隐藏已选择的界面
            myFairCanvas.Visibility = myFilterCanvas.Visibility = Visibility.Hidden;
            myFairCanvas.Height = myFilterCanvas.Height = 0;
            if (isFrontCameraSetting)
            {
                FrontCameraModel.BeautyModelList = new List<BeautyModel>();
            }
            else
            {
                BackCameraModel.BeautyModelList = new List<BeautyModel>();
            }
        }
        /// <summary>
        /// 设置美颜效果值
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void sldFair_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // The slider's DataContext is the item that ExeSelectedFairCommad set on myFairCanvas
            // or myFilterCanvas, and the value is read from that item rather than from the event
            // args.
            var beautyModel = (sender as Slider).DataContext as BeautyRelationModel;
            //保存数据
            if (isFrontCameraSetting)
            {
                if (FrontCameraModel.BeautyModelList == null)
                {
                    FrontCameraModel.BeautyModelList = new List<BeautyModel>();
                }
                if (!FrontCameraModel.BeautyModelList.Exists(a => a.EName == beautyModel.EName))
                    FrontCameraModel.BeautyModelList.Add(new BeautyModel()
                    {
                        Index = beautyModel.Index,
                        EName = beautyModel.EName,
                        BeautyType = beautyModel.BeautyType,
                        Value = beautyModel.Value
                    });
                else
                    FrontCameraModel.BeautyModelList.First(a => a.EName == beautyModel.EName).Value = beautyModel.Value;
            }
            else
            {
                if (BackCameraModel.BeautyModelList == null)
                {
                    BackCameraModel.BeautyModelList = new List<BeautyModel>();
                }
                if (!BackCameraModel.BeautyModelList.Exists(a => a.EName == beautyModel.EName))
                    BackCameraModel.BeautyModelList.Add(new BeautyModel()
                    {
                        Index = beautyModel.Index,
                        EName = beautyModel.EName,
                        BeautyType = beautyModel.BeautyType,
                        Value = beautyModel.Value
                    });
                else
                    BackCameraModel.BeautyModelList.First(a => a.EName == beautyModel.EName).Value = beautyModel.Value;
            }
            // Enum.Parse turns EName into a member of FUBeautyType here, or of FUFilterType below,
            // so EName must be a member name of that enum or the call throws.
            if (beautyModel.BeautyType == "Beauty")
            {
                Apis.WXFuAgentServiceMgr.WXFUAgentSetBeautyValue((Apis.FUBeautyType)Enum.Parse(typeof(Apis.FUBeautyType), beautyModel.EName),
                    beautyModel.Value);
                // Marks the current scheme as edited.
                MainViewModel.MainInstance.SchemeEditState = true;
            }
            else
            {
                Apis.WXFuAgentServiceMgr.WXFUAgentSetFilterValue((Apis.FUFilterType)Enum.Parse(typeof(Apis.FUFilterType), beautyModel.EName),
                    beautyModel.Value);
                MainViewModel.MainInstance.SchemeEditState = true;
            }
        }

        private void onDragDelta(object sender, DragDeltaEventArgs e)
        {

        }

        /// <summary>
        /// The null test is needed because Checked can fire while InitializeComponent is still
        /// building the XAML, before the canvases are assigned.
        /// </summary>
        private void btnGeneral_Checked(object sender, RoutedEventArgs e)
        {
            if (myFairCanvas != null && myFilterCanvas != null)
            {
                myFairCanvas.Visibility = myFilterCanvas.Visibility = Visibility.Hidden;
                myFairCanvas.Height = myFilterCanvas.Height = 0;
            }
        }

        /// <summary>
        /// Turning the filter switch off unchecks every filter item and hides only the filter
        /// slider; beauty items keep their state.
        /// </summary>
        private void radFilterOpen_Unchecked(object sender, RoutedEventArgs e)
        {
            //取消选中状态
            foreach (var item in FilterItemSource)
            {
                item.IsChecked = false;
            }
            //取消选中状态时，不重置为开关，而是隐藏滑动条
            myFilterCanvas.Visibility = Visibility.Hidden;
            myFilterCanvas.Height = 0;
        }

        /// <summary>
        /// Turning the beauty switch off unchecks every beauty item and hides only the beauty
        /// slider; filter items keep their state.
        /// </summary>
        private void radFairOpen_Unchecked(object sender, RoutedEventArgs e)
        {
            //取消选中状态
            foreach (var item in BeautyItemSource)
            {
                item.IsChecked = false;
            }
            //取消选中状态时，不重置为开关，而是隐藏滑动条
            myFairCanvas.Visibility = Visibility.Hidden;
            myFairCanvas.Height = 0;
        }

        /// <summary>
        /// Only checks radGreen; the beauty and filter values are left as they are.
        /// </summary>
        private void tbReset_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            //恢复绿色
            radGreen.IsChecked = true;
        }
        /// <summary>
        /// 加载方案中已保存的美颜值
        /// </summary>
        private void LoadSchemeBeautyValue()
        {
            //加载前摄像头值
            if (FrontCameraModel != null && FrontCameraModel.BeautyModelList != null)
            {
                foreach (var item in FrontCameraModel.BeautyModelList)
                {
                    if (item.BeautyType == "Beauty")
                    {
                        var result = BeautyItemSource.FirstOrDefault(a => a.EName == item.EName);
                        if (result != null)
                            result.Value = item.Value;
                    }
                    if (item.BeautyType == "Filter")
                    {
                        var result = FilterItemSource.FirstOrDefault(a => a.EName == item.EName);
                        if (result != null)
                            result.Value = item.Value;
                    }
                }
            }
            //加载后摄像头值
            if (BackCameraModel != null && BackCameraModel.BeautyModelList != null)
            {
                // Runs after the front-camera loop, so for an EName saved in both models the back
                // camera's value is the one that remains.
                foreach (var item in BackCameraModel.BeautyModelList)
                {
                    if (item.BeautyType == "Beauty")
                    {
                        var result = BeautyItemSource.FirstOrDefault(a => a.EName == item.EName);
                        if (result != null)
                            result.Value = item.Value;
                    }
                    if (item.BeautyType == "Filter")
                    {
                        var result = FilterItemSource.FirstOrDefault(a => a.EName == item.EName);
                        if (result != null)
                            result.Value = item.Value;
                    }
                }
            }
        }
    }
}
