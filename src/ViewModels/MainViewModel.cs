/*
 * Acts as the shell view model. It builds each panel view once, exposes the navigation menu items,
 * and swaps ContentSource when a view name is published through EventAggregator. Most commands
 * publish a view name with a title or model as parameter. ChangedLivePanelView receives it,
 * handles the scheme save prompt and title state, then calls the target view model's InitlizeData.
 * Other view models reach this instance through the static MainInstance, and the callbacks
 * RefreshLibraryData, SchemeChangHandle and SchemeClosedHandle are set by outside code. Account
 * display fields are filled on the dispatcher at construction and again whenever the avatar
 * changes.
 */
using Zenvitor.ZenneVex.Controls;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Views;
using Zenvitor.CommUtilities;
using Zenvitor.CommUtilities.Native;
using log4net;
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class MainViewModel : ViewModelBase
    {
        private static ILog log = LogManager.GetLogger(typeof(MainViewModel));

        public MainViewModel()
        {
            // MainInstance is assigned before InitlizeView builds the panel views, so code run
            // while they are created can already reach this instance; MyLiveLibraryViewModel
            // subscribes to RefreshLibraryData through it.
            MainInstance = this;
            InitlizeView();
        }

        #region Property

        /// <summary>
        /// Holds the most recently constructed instance; constructing a second one replaces it.
        /// </summary>
        public static MainViewModel MainInstance { get; private set; }

        public event Action<Visibility> PreviewVisibilityChanged;
        public Action SchemeChangHandle;
        public Action SchemeClosedHandle;
        public Action<ImageListboxModel> RefreshLibraryData;

        /// <summary>
        /// Set from a LiveSchemeModel parameter in ChangedLivePanelView. While true, switching to a
        /// view with a string parameter first asks whether to save.
        /// </summary>
        public bool SchemeEditState ;
        /// <summary>
        /// Last menu index other than 2. Index 2 is the Library item, which opens a separate window
        /// instead of a panel. The window's Closed handler puts SelectedIndex back to this value.
        /// </summary>
        public int LastSelectIndex;

        /// <summary>
        /// Keyed by view type name through nameof, matching the view names published to
        /// ChangedLivePanelView.
        /// </summary>
        private Dictionary<string, UserControl> dicViews = new Dictionary<string, UserControl>();
        private bool _IsPanelOpen = true;
        public bool IsPanelOpen
        {
            get { return _IsPanelOpen; }
            set { SetProperty(ref _IsPanelOpen, value); }
        }

        private List<NavigationItem> menus;
        public List<NavigationItem> Menus
        {
            get { return menus; }
            set { SetProperty(ref menus, value, true); }
        }

        /// <summary>
        /// Position of the previewed item in ImageLibrarySource; -1 when the item was not found.
        /// </summary>
        private int previewIndex = 0;
        public int PreviewIndex
        {
            get { return previewIndex; }
            set { SetProperty(ref previewIndex, value); }
        }

        private Visibility previewVisibility = Visibility.Collapsed;
        public Visibility PreviewVisibility
        {
            get { return previewVisibility; }
            set
            {
                // Subscribers get the new value before it is stored and before PropertyChanged is
                // raised. Assigning the current value again does not raise the event.
                if (value != previewVisibility)
                {
                    PreviewVisibilityChanged?.Invoke(value);
                }
                SetProperty(ref previewVisibility, value);
            }
        }

        private string _LiveSchemeTitle;

        public string LiveSchemeTitle
        {
            get { return _LiveSchemeTitle; }
            set { SetProperty(ref _LiveSchemeTitle, value); }
        }

        private bool _IsReadOnlyTitle;
        public bool IsReadOnlyTitle
        {
            get { return _IsReadOnlyTitle; }
            set { SetProperty(ref _IsReadOnlyTitle, value); }
        }

        private UserControl _ContentSource;
        public UserControl ContentSource
        {
            get { return _ContentSource; }
            set { SetProperty(ref _ContentSource, value); }
        }

        private ImageSource _AccountImage;

        public ImageSource AccountImage
        {
            get { return _AccountImage; }
            set { SetProperty(ref _AccountImage, value); }
        }


        private string _AccountName;

        public string AccountName
        {
            get { return _AccountName; }
            set { SetProperty(ref _AccountName, value); }
        }

        private int _SelectedIndex;

        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            // Example: selecting 4 (About) stores 4 in LastSelectIndex. Selecting 2 (Library)
            // leaves it at 4, so closing the library window returns the menu to About.
            set { if (value != 2) { LastSelectIndex = value; }; SetProperty(ref _SelectedIndex,value); }
        }

        private Visibility _BorderVisibility = Visibility.Collapsed;

        public Visibility BorderVisibility
        {
            get { return _BorderVisibility; }
            set { SetProperty(ref _BorderVisibility, value); }
        }

        /// <summary>
        /// MyLiveLibraryViewModel assigns its own collection here after each fill or addition, so
        /// preview indexes match its list.
        /// </summary>
        private System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> _ImageLibrarySource;

        public System.Collections.ObjectModel.ObservableCollection<ImageListboxModel> ImageLibrarySource
        {
            get { return _ImageLibrarySource; }
            set { SetProperty(ref _ImageLibrarySource, value); }
        }

        #endregion

        #region Command

        public System.Windows.Input.ICommand AccountCommand { set; get; }

        public System.Windows.Input.ICommand MyLiveSchemeCommand { set; get; }

        public System.Windows.Input.ICommand MyLiveLibraryCommand { set; get; }

        public System.Windows.Input.ICommand LiveLibraryCommand { set; get; }

        public System.Windows.Input.ICommand SettingCommand { set; get; }

        public System.Windows.Input.ICommand AboutCommand { set; get; }

        public System.Windows.Input.ICommand HelperCommand { set; get; }

        public System.Windows.Input.ICommand ItemPreviewCommand { set; get; }

        public System.Windows.Input.ICommand ItemClosePreviewCommand { set; get; }

        #endregion

        #region Action

        private void ExeAccountCommand(object paramter)
        {
            Account.DisplayAccount(AccountState.AccountInfo);
        }

        /// <summary>
        /// Logged-out users are sent to LiveHomeView with an empty string. That is still a non-null
        /// string, so ChangedLivePanelView treats it as a title.
        /// </summary>
        private void ExeMyLiveSchemeCommand(object paramter)
        {
            if (Account.IsLogged)
            {
                EventAggregator.Publish("MyLiveSchemeView", LangEx.Get("MyLiveScheme"));
            }
            else
            {
                EventAggregator.Publish("LiveHomeView","");
            }
        }

        /// <summary>
        /// The empty string takes the string branch of ChangedLivePanelView, giving an empty title
        /// and an open panel.
        /// </summary>
        private void ExeMyLiveLibraryCommand(object paramter)
        {
            EventAggregator.Publish("MyLiveLibraryView", "");
        }

        private void ExeLiveLibraryCommand(object paramter)
        {
            // Reuses the open library window if there is one, instead of creating a second. Only a
            // new window gets the Closed handler, so a reused one has it once.
            bool isNewWindow = LibraryWindow.WinInstance == null;
            LibraryWindow win = LibraryWindow.WinInstance??new LibraryWindow();
            win.Owner = MainWindow.MainInstance;
            if (isNewWindow)
                win.Closed += delegate {
                    // Returns the menu selection to the panel chosen before Library, as kept by
                    // the SelectedIndex setter.
                    this.SelectedIndex = this.LastSelectIndex;
                };
            win.Show();
        }

        private void ExeSettingCommand(object paramter)
        {
            EventAggregator.Publish("LiveSettingView", LangEx.Get("Setting"));
        }

        private void ExeAboutCommand(object paramter)
        {
            EventAggregator.Publish("LiveAboutView", LangEx.Get("About"));
        }

        private void ExeHelperCommand(object paramter)
        {
            FileManager.OpenUrl(Urls.FAQ);
        }

        private void ExeItemPreviewCommand(object parameter)
        {
            if (parameter != null && parameter is ImageListboxModel)
            {
                var model = parameter as ImageListboxModel;
                // Loads the preview image with size arguments 0, 0, unlike the 180 by 240
                // thumbnails built in MyLiveLibraryViewModel.
                model.BackGroundLocalSource = ImageListboxModel.GetImage(model.ImagePath, 0, 0);
                // An item missing from ImageLibrarySource gives -1. That value is stored, but the
                // preview stays hidden.
                PreviewIndex = ImageLibrarySource.IndexOf(model);
                if (PreviewIndex != -1)
                {
                    PreviewVisibility = Visibility.Visible;
                }
            }
        }


        #endregion

        #region Methods

        private void InitlizeView()
        {
            // Each panel is built once and reused. Switching only swaps ContentSource and calls
            // InitlizeData again, so a view keeps its state between visits.
            dicViews.Add(nameof(LiveHomeView),new LiveHomeView());
            dicViews.Add(nameof(MyLiveSchemeView), new MyLiveSchemeView());
            dicViews.Add(nameof(LiveSchemeView), new LiveSchemeView());
            dicViews.Add(nameof(MyLiveLibraryView), new MyLiveLibraryView());
            dicViews.Add(nameof(LiveAboutView), new LiveAboutView());
            dicViews.Add(nameof(LiveSettingView), new LiveSettingView());

            AccountCommand = new DelegateCommand(ExeAccountCommand);
            MyLiveSchemeCommand = new DelegateCommand(ExeMyLiveSchemeCommand);
            MyLiveLibraryCommand = new DelegateCommand(ExeMyLiveLibraryCommand);
            LiveLibraryCommand = new DelegateCommand(ExeLiveLibraryCommand);
            SettingCommand = new DelegateCommand(ExeSettingCommand);
            AboutCommand = new DelegateCommand(ExeAboutCommand);
            HelperCommand = new DelegateCommand(ExeHelperCommand);
            ItemPreviewCommand = new DelegateCommand(ExeItemPreviewCommand);
            ItemClosePreviewCommand = new DelegateCommand((args) => { PreviewVisibility = Visibility.Collapsed; });

            // Dispatcher.Invoke runs these assignments on the UI thread and blocks until they
            // finish; OnUserAvatarChanged repeats the same three.
            Application.Current.Dispatcher.Invoke(new Action(()=> 
            {
                AccountImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Account.UserAvatar));
                // Names over 10 characters keep their first 10 plus "...", so a 14-character name
                // is shown as 13 characters.
                AccountName = Account.AccountName.Length > 10 ? Account.AccountName.Substring(0, 10) + "..." : Account.AccountName;
                BorderVisibility = Account.IsLogged ? Visibility.Visible : Visibility.Collapsed;
            }));

            // The list order fixes the SelectedIndex values: 0 MyLive, 1 MyLibrary, 2 Library, 3
            // Setting, 4 About, 5 Helper.
            Menus = new List<NavigationItem>
            {
                new NavigationItem("MyLive", "/Resources/Images/myliveDown.png", "/Resources/Images/myliveNomal.png", MyLiveSchemeCommand),
                new NavigationItem("MyLibrary", "/Resources/Images/myLibraryDown.png", "/Resources/Images/myLibraryNomal.png", MyLiveLibraryCommand),
                new NavigationItem("Library", "/Resources/Images/libraryDown.png", "/Resources/Images/libraryNomal.png", LiveLibraryCommand),
                new NavigationItem("Setting", "/Resources/Images/settingDown.png", "/Resources/Images/settingNomal.png",SettingCommand),
                new NavigationItem("About", "/Resources/Images/aboutDown.png", "/Resources/Images/aboutNomal.png",AboutCommand),
                new NavigationItem("Helper", "/Resources/Images/helperDown.png", "/Resources/Images/helperNomal.png",HelperCommand)
            };



            // Every string-keyed publication arrives in ChangedLivePanelView as a view name plus
            // the published parameter.
            EventAggregator.Subscribe<string>(ChangedLivePanelView);
            Localization.LanguageChanged += Localization_LanguageChanged;
            Account.UserAvatarChanged += OnUserAvatarChanged;
            
        }

        private void ChangedLivePanelView(string viewName, object parameter)
        {
            // A null parameter is ignored entirely, so publishers that only want a view pass an
            // empty string.
            if (parameter == null)
            {
                return;
            }
            // Republishing the view already shown does nothing: no save prompt appears and
            // InitlizeData is not rerun.
            if (dicViews[viewName] == ContentSource)
            {
                return;
            }

            // A LiveSchemeModel opens a scheme. Its name becomes an editable title, and the side
            // panel closes.
            if (parameter is LiveSchemeModel )
            {
                this.SchemeEditState = (parameter as LiveSchemeModel).SchemeEditState;
                LiveSchemeTitle = (parameter as LiveSchemeModel).SchemeName;
                IsPanelOpen = IsReadOnlyTitle = false;
            }
            if (parameter is String )
            {
                // Only a true result from the dialog calls SchemeChangHandle; false or null (the
                // dialog was dismissed) skips saving.
                if (this.SchemeEditState)
                {
                    bool? isSave = MessageBoxWindow.Show(MainWindow.MainInstance,
                        LangEx.Get("SchemeSaveTitle"), LangEx.Get("SchemeSaveContent"), LangEx.Get("Save"), null, null, null, MessageBoxWindow.MessageIcon.Question);

                    if (isSave == true)
                    {
                        this.SchemeChangHandle?.Invoke();
                    }
                }
                LiveSchemeTitle = parameter.ToString();

                // The edit state is cleared whatever the answer, so leaving one scheme prompts
                // once.
                SchemeEditState = false;
                IsPanelOpen = IsReadOnlyTitle = true;
            }
            if (dicViews.ContainsKey(viewName))
            {
                ViewModelBase viewmodel = dicViews[viewName].DataContext as ViewModelBase;
                // When the outgoing view is the scheme editor, SchemeClosedHandle runs before
                // ContentSource changes.
                if (ContentSource is LiveSchemeView)
                {
                    this.SchemeClosedHandle?.Invoke();
                }
                ContentSource = dicViews[viewName];
                // The target view model receives the same parameter, after it has become the
                // visible content.
                viewmodel.InitlizeData(parameter);
            }
        }

        private void Localization_LanguageChanged()
        {
            // Each menu item re-reads its own title; the panel views refresh their texts
            // separately.
            foreach (NavigationItem item in Menus)
            {
                item.RefreshTitle();
            }
        }

        private void OnUserAvatarChanged(object sender, EventArgs e)
        {
            // Marshals the updates to the UI thread, whichever thread raised UserAvatarChanged.
            Application.Current.Dispatcher.Invoke(new Action(() =>
            {
                AccountImage = new System.Windows.Media.Imaging.BitmapImage(new Uri(Account.UserAvatar));
                AccountName = Account.AccountName.Length > 10 ? Account.AccountName.Substring(0, 10) + "..." : Account.AccountName;
                BorderVisibility = Account.IsLogged ? Visibility.Visible : Visibility.Collapsed;
            }));
        }

        #endregion

    }
}
