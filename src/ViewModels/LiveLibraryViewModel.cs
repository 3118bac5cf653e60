/*
 * Builds the image library list from the .png and .jpg files in the application's Library folder,
 * leaving out the default background. An item counts as downloaded when a file of the same name
 * already exists in the account's temp folder. The download and add-to-library commands share one
 * handler that copies the file there, hides the item's download button and passes the item to
 * MainViewModel's RefreshLibraryData. The preview commands set PreviewIndex and toggle
 * PreviewVisibility, whose setter raises PreviewVisibilityChanged.
 */
using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Models;
using Zenvitor.CommUtilities;
using Zenvitor.ZenneVex.Properties;
using System;
using System.Windows;
using System.Windows.Input;
using Zenvitor.Utils.Record;
using log4net;
using Zenvitor.CommUtilities.Native;
using System.Windows.Controls;
using System.IO;
using System.Linq;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveLibraryViewModel : ViewModelBase
    {


        #region 
        private System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> _ImageLibrarySource;
        /// <summary>
        /// 图片库数据源
        /// </summary>
        public System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> ImageLibrarySource
        {
            get { return _ImageLibrarySource; }
            set
            {
                SetProperty(ref _ImageLibrarySource, value);
            }
        }
        #endregion

        #region 预览通知字段
        /// <summary>
        /// 预览index通知事件
        /// </summary>
        public event Action<Visibility> PreviewVisibilityChanged;

        /// <summary>
        /// Position of the previewed item in ImageLibrarySource; -1 when the item given to the
        /// preview command is not in the list.
        /// </summary>
        private int previewIndex = 0;

        public int PreviewIndex
        {
            get { return previewIndex; }
            set
            {
                SetProperty(ref previewIndex, value);

            }
        }

        private Visibility previewVisibility = Visibility.Collapsed;
        public Visibility PreviewVisibility
        {
            get { return previewVisibility; }


            set
            {
                // The event fires only on a real change and before the field is stored, so a
                // handler reading PreviewVisibility still sees the old value.
                if (value != previewVisibility)
                {
                    PreviewVisibilityChanged?.Invoke(value);
                }

                SetProperty(ref previewVisibility, value);
            }
        }
        #endregion

        #region 命令字段
        /// <summary>
        /// 资料库下载命令字段
        /// </summary>
        public ICommand DownLoadCommad { get; set; }

        /// <summary>
        /// 资料库预览命令字段
        /// </summary>
        public ICommand ItemPreviewCommand { get; set; }

        /// <summary>
        /// 资料库关闭预览命令字段
        /// </summary>
        public ICommand ItemClosePreviewCommand { get; set; }

        /// <summary>
        /// 添加到我的库命令字段
        /// </summary>
        public ICommand AddToMyLibraryCommand { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
        /// 构造函数
        /// </summary>
        public LiveLibraryViewModel()
        {
            InitlizeView();
        }

        /// <summary>
        /// 初始化视图
        /// </summary>
        private void InitlizeView()
        {
            // The list is filled only here, once per instance; files added to either folder
            // afterwards are not listed.
            ImageLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
            DownLoadCommad = new DelegateCommand(ExeDownLoadCommad);
            ItemPreviewCommand = new DelegateCommand(ExeItemPreviewCommand);
            ItemClosePreviewCommand = new DelegateCommand((args) =>
            {
                PreviewVisibility = Visibility.Collapsed;
            });
            // Add-to-library runs the same handler as download, so both copy the file into the
            // user's temp folder.
            AddToMyLibraryCommand = new DelegateCommand(ExeDownLoadCommad);
        
            // Only a file with exactly this name, case included, is left out of the list.
            string ignoreName = "defaultBackground.png";
            //直播库文件源
            var library = new DirectoryInfo(App.StartupPath + "Library\\");
            // The extension test ignores case, so ".PNG" and ".JPG" files are listed too.
            var librarySource = library.GetFiles().Where(a => a.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase) || a.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)).ToList();
            //用户临时文件源
            var tempLibrary = new DirectoryInfo(Account.UserTempPath);
            var tempLibrarySource = tempLibrary.GetFiles().Where(a => a.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase) || a.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)).ToList();
            foreach (var file in librarySource)
            {
                if (file.Name != ignoreName)
                {
                    //判断是否存在于临时背景
                    var downLoadVisibility = !tempLibrarySource.Exists(a => a.Name == file.Name) ? Visibility.Visible : Visibility.Collapsed;
                    // The download button is hidden when the temp folder holds a file of the same
                    // name; names are compared case-sensitively, so a differently cased copy still
                    // counts as missing.
                    ImageLibrarySource.Add(new ImageListboxModel()
                    {
                        ID = file.Name,
                        ImagePath = file.FullName,
                        BackGroundSource = ImageListboxModel.GetImage(file.FullName, 100, 160),
                        LibraryDownLoadVisibiliy = downLoadVisibility
                    });
                }
            }
        }
        #endregion

        /// <summary>
        /// Loads the picked item's image again into BackGroundLocalSource with sizes 0, 0 before
        /// showing it; an item not in the list sets PreviewIndex to -1 and keeps the preview
        /// hidden.
        /// </summary>
        private void ExeItemPreviewCommand(object parameter)
        {
            if (parameter != null && parameter is ImageListboxModel)
            {
                var targetListboxModel = parameter as ImageListboxModel;
                targetListboxModel.BackGroundLocalSource = ImageListboxModel.GetImage(targetListboxModel.ImagePath, 0, 0);
                PreviewIndex = ImageLibrarySource.IndexOf(targetListboxModel);
                if (PreviewIndex != -1) PreviewVisibility = Visibility.Visible;
               
            }
        }

        private void ExeDownLoadCommad(object parameter)
        {
            if (parameter != null && parameter is ImageListboxModel)
            {
                var targetListboxModel = parameter as ImageListboxModel;
                // The path joins UserTempPath and the file name with no separator, so UserTempPath
                // must end with one; the copy keeps its library name, which is what the name check
                // in InitlizeView compares against.
                string destinationFile  =Account.UserTempPath + targetListboxModel.ID;
                // Overwrites any existing copy. A copy that fails, such as over a file in use,
                // leaves the button shown so that it can be tried again.
                try
                {
                    File.Copy(targetListboxModel.ImagePath, destinationFile, true);
                }
                catch (IOException)
                {
                    return;
                }
                targetListboxModel.LibraryDownLoadVisibiliy = Visibility.Collapsed;
                // Reached only after a successful copy; the item goes to RefreshLibraryData only
                // if that callback is set.
                MainViewModel.MainInstance.RefreshLibraryData?.Invoke(targetListboxModel);
            }
        }
    }
}
