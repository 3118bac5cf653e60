/*
 * Manages the user's local image library. The .png and .jpg files in Account.UserTempPath are
 * listed as thumbnail items, and the user can copy in local images or videos, open LibraryWindow,
 * or enter a selection mode to check and delete items. InitlizeData runs on each visit and refills
 * ImageLibrarySource only when the files on disk differ from the list. That refill is queued onto
 * the dispatcher. Checked items are tracked in SelectedSource through each item's CheckedChanged
 * callback. After each fill or addition the collection is handed to MainViewModel.MainInstance;
 * single items can also arrive through its RefreshLibraryData callback. OperaterState switches the
 * two add buttons between their normal roles and select-all and delete.
 */
using Zenvitor.ZenneVex.Controls;
using Zenvitor.ZenneVex.Models;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Runtime.InteropServices;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media.Imaging;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class MyLiveLibraryViewModel : ViewModelBase
    {
        public MyLiveLibraryViewModel()
        {
            InitlizeView();
        }

        #region Property

        /// <summary>
        /// Checked items, maintained by OnCheckedChanged. It is null until the first check change
        /// and is replaced by an empty list after a delete.
        /// </summary>
        private List<ImageListboxModel> SelectedSource;

        private bool _OperaterState = false;
        public bool OperaterState
        {
            get { return _OperaterState; }
            // OnOperaterStateChanged runs on every assignment, even an unchanged one, so setting
            // the flag always rewrites the three button texts.
            set { SetProperty(ref _OperaterState, value); OnOperaterStateChanged(); }
        }

        /// <summary>
        /// Texts are read in the language active at construction; OnLanguageChanged rewrites them
        /// later.
        /// </summary>
        private string _OperateText = LangEx.Get("Choose");
        public string OperateText
        {
            get { return _OperateText; }
            set { SetProperty(ref _OperateText, value); }
        }

        private string _AddCloudLibraryText = LangEx.Get("AddCloudLibrary");
        public string AddCloudLibraryText
        {
            get { return _AddCloudLibraryText; }
            set { SetProperty(ref _AddCloudLibraryText, value); }
        }

        private string _AddLocalLibraryText = LangEx.Get("AddLocalLibrary");
        public string AddLocalLibraryText
        {
            get { return _AddLocalLibraryText; }
            set { SetProperty(ref _AddLocalLibraryText, value); }
        }

        private Visibility _EditTextVisiblity = Visibility.Collapsed;
        public Visibility EditTextVisiblity
        {
            get { return _EditTextVisiblity; }
            set { SetProperty(ref _EditTextVisiblity, value); }
        }

        /// <summary>
        /// In ExeAddLocalLibraryCommand, 0 opens the image picker and any other value opens the
        /// video picker.
        /// </summary>
        private int _LibrarySelectIndex;

        public int LibrarySelectIndex
        {
            get { return _LibrarySelectIndex; }
            set { SetProperty(ref _LibrarySelectIndex, value); }
        }

        private System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> _ImageLibrarySource;

        public System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> ImageLibrarySource
        {
            get { return _ImageLibrarySource; }
            set { SetProperty(ref _ImageLibrarySource, value); }
        }

        private System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> _VideoLibrarySource;

        public System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> VideoLibrarySource
        {
            get { return _VideoLibrarySource; }
            set { SetProperty(ref _VideoLibrarySource, value); }
        }

        #endregion

        #region Command

        public System.Windows.Input.ICommand AddCloudLibraryCommand { set; get; }

        public System.Windows.Input.ICommand AddLocalLibraryCommand { set; get; }

        public System.Windows.Input.ICommand LiveLibraryEditCommand { set; get; }

        #endregion

        #region Method

        public void InitlizeView()
        {
            AddCloudLibraryCommand = new DelegateCommand(ExeAddCloudLibraryCommand);
            AddLocalLibraryCommand = new DelegateCommand(ExeAddLocalLibraryCommand);
            LiveLibraryEditCommand = new DelegateCommand(ExeLiveLibraryEditCommand);
            // Requires MainViewModel to be constructed first, since this subscribes through
            // MainViewModel.MainInstance.
            MainViewModel.MainInstance.RefreshLibraryData += OnRefreshLibraryData;
            // Created here so that InitlizeData can enumerate ImageLibrarySource without a null
            // check.
            ImageLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
            VideoLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
        }

        public override void InitlizeData(object parameter)
        {
            // Checks left from an earlier visit go, also when the list is kept below.
            foreach (var item in ImageLibrarySource)
            {
                item.LibraryChecked = false;
                item.LibraryCheckedVisbiliy = Visibility.Collapsed;
            }
            // Every visit leaves selection mode, which also resets the button texts.
            OperaterState = false;
            if (!Account.IsLogged)
            {
                // Logged-out users get fresh empty collections, and no file reading happens.
                ImageLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
                VideoLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
                return;
            }

            DirectoryInfo userTempInfo = new DirectoryInfo(Account.UserTempPath);
            // The extension match ignores case, so .png and .jpg files are listed in any case.
            List<FileInfo> imagefiles = userTempInfo.GetFiles().Where(a=>a.Extension.Equals(".png", StringComparison.OrdinalIgnoreCase)||a.Extension.Equals(".jpg", StringComparison.OrdinalIgnoreCase)).ToList();

            // The same files, by count and name, keep the current list without rereading
            // thumbnails.
            if (imagefiles.Count == ImageLibrarySource.Count && imagefiles.All(a => ImageLibrarySource.Any(b => b.ID == a.Name)))
            {
                return;
            }

            // Clears the list at once; the refill waits for the dispatcher. Example: two files on
            // disk against three listed items fail the count check and reach this line.
            ImageLibrarySource.Clear();

            // The task only queues ReadLibrarySource with BeginInvoke. File reading and thumbnail
            // loading still run on the UI thread, after InitlizeData has returned.
            Task.Factory.StartNew(()=> 
            {
                Application.Current.Dispatcher.BeginInvoke(new Action(()=> this.ReadLibrarySource(imagefiles))); 
            });
        }

        protected override void OnLanguageChanged()
        {
            // In selection mode this sets the delete text back to plain Delete, dropping the count
            // until the next check change.
            OnOperaterStateChanged();
        }

        private void ReadLibrarySource(List<FileInfo> imagefiles)
        {
            // A refill queued twice, by two quick visits, still lists each file once.
            ImageLibrarySource.Clear();
            // Each file becomes an unchecked item with a 180 by 240 thumbnail, and
            // OnCheckedChanged as its callback.
            foreach (FileInfo item in imagefiles)
            {
                ImageLibrarySource.Add( new ImageListboxModel
                {
                    ID = item.Name,
                    ImagePath = item.FullName,
                    LibraryChecked = false,
                    LibraryCheckedVisbiliy = Visibility.Collapsed,
                    BackGroundSource = ImageListboxModel.GetImage(item.FullName, 180, 240),
                    CheckedChanged= this.OnCheckedChanged
                });
            }

            // The edit button shows only when at least one item is listed.
            EditTextVisiblity = ImageLibrarySource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
            // The same collection instance is passed on, so the main view model's preview indexes
            // match this list.
            MainViewModel.MainInstance.ImageLibrarySource = ImageLibrarySource;
        }

        private void ExeLiveLibraryEditCommand(object parameter)
        {
            // Leaving the mode hides the check marks but leaves LibraryChecked and SelectedSource
            // unchanged; InitlizeData clears the flags on the next visit.
            OperaterState = !OperaterState;
            foreach (var item in ImageLibrarySource)
            {
                item.LibraryCheckedVisbiliy = OperaterState ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        private void ExeAddCloudLibraryCommand(object parameter)
        {
            // In selection mode this button acts as select-all by setting LibraryChecked on every
            // listed item.
            if (OperaterState)
            {
                foreach (var item in ImageLibrarySource)
                {
                    item.LibraryChecked = true;
                }
            }
            else
            {
                // Only a new window gets the Closed handler, so a reused one has it once.
                bool isNewWindow = LibraryWindow.WinInstance == null;
                LibraryWindow win = LibraryWindow.WinInstance ?? new LibraryWindow();
                if (isNewWindow)
                    win.Closed += delegate {
                        // Restores the main menu selection to the panel chosen before the window
                        // opened.
                        MainViewModel.MainInstance.SelectedIndex = MainViewModel.MainInstance.LastSelectIndex;
                    };
                win.Owner = MainWindow.MainInstance;
                win.Show();
            }
        }

        private void ExeAddLocalLibraryCommand(object parameter)
        {
            // In selection mode this button deletes. Each checked item is removed from the list
            // and its file deleted. The selection is then reset and the text loses its count.
            if (OperaterState)
            {
                // Before any check SelectedSource is null, and nothing is deleted.
                foreach (var item in SelectedSource ?? new List<ImageListboxModel>())
                {
                    ImageLibrarySource.Remove(item);
                    if (File.Exists(item.ImagePath))
                    {
                        File.Delete(item.ImagePath);
                    }
                }
                SelectedSource = new List<ImageListboxModel>();
                AddLocalLibraryText = LangEx.Get("Delete");
                return;
            }
            if (LibrarySelectIndex == 0)
            {
                System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                fileDialog.Multiselect = true;
                fileDialog.Filter = "图片文件(*.jpg,*.png)|*.jpg;*.png"; ;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    foreach (string item in fileDialog.FileNames)
                    {
                        // Each copy gets a new GUID name, so picking the same file twice makes two
                        // library files. The extension is taken from the last dot, so "a.b.png"
                        // keeps ".png".
                        Guid guid = Guid.NewGuid();
                        string fileName = guid.ToString() + item.Substring(item.LastIndexOf('.'));
                        // UserTempPath is joined by plain concatenation, so it must end with a
                        // path separator for the copy to land inside the folder.
                        string source = Account.UserTempPath+fileName;
                        File.Copy(item, source, true);
                        ImageLibrarySource.Add(
                        new ImageListboxModel
                        {
                            ID = fileName,
                            ImagePath = source,
                            BackGroundSource = ImageListboxModel.GetImage(source, 180, 240),
                            CheckedChanged = this.OnCheckedChanged
                        });
                    }
                }
                // Runs even when the dialog was cancelled, refreshing the edit button and the
                // shared collection.
                EditTextVisiblity = ImageLibrarySource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
                MainViewModel.MainInstance.ImageLibrarySource = ImageLibrarySource;
            }
            else
            {
                System.Windows.Forms.OpenFileDialog fileDialog = new System.Windows.Forms.OpenFileDialog();
                fileDialog.Multiselect = true;
                fileDialog.Filter = "视频文件(*.mp4,*.wmv)|*.mp4;*.wmv"; ;
                if (fileDialog.ShowDialog() == System.Windows.Forms.DialogResult.OK)
                {
                    // Videos are only copied into UserTempPath. No list item is added, and
                    // InitlizeData lists only .png and .jpg files.
                    foreach (string item in fileDialog.FileNames)
                    {
                        Guid guid = Guid.NewGuid();
                        string fileName = guid.ToString() + item.Substring(item.LastIndexOf('.'));
                        string source = Account.UserTempPath + fileName;
                        File.Copy(item, source, true);
                    }
                }
            }
        }

        private void OnRefreshLibraryData(ImageListboxModel model)
        {
            // Called through MainViewModel.RefreshLibraryData. It builds a new item from the file
            // named model.ID in UserTempPath instead of reusing the passed model.
            if (model == null)
            {
                return;
            }
            if (this.ImageLibrarySource == null)
            {
                this.ImageLibrarySource = new System.Collections.ObjectModel.ObservableCollection<ImageListboxModel>();
            }
            string source = Account.UserTempPath + model.ID;
            // No item is added when the file is missing. There is no duplicate check, so the same
            // ID passed twice is listed twice.
            if (!File.Exists(source))
            {
                return;
            }
            ImageListboxModel item = new ImageListboxModel
            {
                ID = model.ID,
                ImagePath = source,
                BackGroundSource = ImageListboxModel.GetImage(source, 180, 240),
                CheckedChanged = this.OnCheckedChanged
            };
            ImageLibrarySource.Add(item);
            MainViewModel.MainInstance.ImageLibrarySource = ImageLibrarySource;
        }

        private void OnCheckedChanged(ImageListboxModel model)
        {
            if (SelectedSource == null)
            {
                SelectedSource = new List<ImageListboxModel>();
            }

            // Membership is tested by ID. The Remove below uses the list's default equality on the
            // model object.
            if (!SelectedSource.Exists(a=>a.ID == model.ID) && model.LibraryChecked)
            {
                SelectedSource.Add(model);
            }

            if (SelectedSource.Exists(a => a.ID == model.ID) && !model.LibraryChecked)
            {
                SelectedSource.Remove(model);
            }
            // Example: checking two items gives "Delete(2)"; unchecking both gives plain "Delete".
            AddLocalLibraryText = SelectedSource.Count > 0 ? LangEx.Get("Delete")+ "("+ SelectedSource.Count+")" : LangEx.Get("Delete");
        }

        private BitmapImage GetVideoImage(string videoPath)
        {
            BitmapImage image = new BitmapImage();
            return image;
        }


        private void OnOperaterStateChanged()
        {
            // Selection mode relabels the buttons as select-all, delete and done; the normal mode
            // restores the add labels.
            if (OperaterState)
            {
                AddCloudLibraryText = LangEx.Get("AllChecked");
                AddLocalLibraryText = LangEx.Get("Delete");
                OperateText = LangEx.Get("Complated");
            }
            else
            {
                AddCloudLibraryText = LangEx.Get("AddCloudLibrary");
                AddLocalLibraryText = LangEx.Get("AddLocalLibrary");
                OperateText = LangEx.Get("Choose");
            }
        }

        #endregion

    }
}
