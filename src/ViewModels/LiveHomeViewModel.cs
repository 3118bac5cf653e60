/*
 * Drives the live home screen, switching its prompt text, button text and background image between
 * a logged-out and a logged-in form based on Account.IsLogged. The same assignments run at
 * construction and again whenever Account raises either status event, while a language change
 * refreshes only the texts. The create command either opens the login view or publishes a new,
 * uniquely named scheme under the "LiveSchemeView" key.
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
using System.Linq;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveHomeViewModel : ViewModelBase
    {
        #region 字段属性
        private string _LiveSchemeText;
        public string LiveSchemeText
        {
            get { return _LiveSchemeText; }
            set
            {
                SetProperty(ref _LiveSchemeText, value);
            }
        }

        private string _CreateLiveText;
        public string CreateLiveText
        {
            get { return _CreateLiveText; }
            set
            {
                SetProperty(ref _CreateLiveText, value);
            }
        }
        private System.Windows.Media.ImageSource _HomeImageSource;
        public System.Windows.Media.ImageSource HomeImageSource
        {
            get { return _HomeImageSource; }
            set
            {
                SetProperty(ref _HomeImageSource, value);
            }
        }
        #endregion

        #region 命令字段
        /// <summary>
        /// 创建直播命令
        /// </summary>
        public ICommand CreateLiveCommand { get; set; }
        #endregion

        #region 构造函数
        /// <summary>
		/// 构造函数
		/// </summary>
		public LiveHomeViewModel()
        {
            InitlizeView();
        }

        #endregion
        /// <summary>
        /// 初始化视图
        /// </summary>
        private void InitlizeView()
        {
            CreateLiveCommand = new DelegateCommand(ExeCreateLiveCommand);

            // Both account events share one handler, so a registration change and a passport login
            // change refresh the view the same way.
            Account.RegisterStatusMightChanged += OnRegisterStatusMightChanged;
            Account.PassportLoginedStatusChanged += OnRegisterStatusMightChanged;
            // These assignments are repeated in OnRegisterStatusMightChanged, and the two texts in
            // OnLanguageChanged; a change to one copy must be made in all of them.
            LiveSchemeText =Account.IsLogged? LangEx.Get("CreateLiveSoluation"):LangEx.Get("LoginLiveCasttingo");
            CreateLiveText =Account.IsLogged? LangEx.Get("CreateLive"): LangEx.Get("LoginLive");
            HomeImageSource =Account.IsLogged?
                new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/Images/liveHomebg.png", UriKind.Relative))
                : new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/Images/loginHomebg.png", UriKind.Relative));
        }

        /// <summary>
        /// Each refresh of this view hides MainViewModel's border; the status handler shows it
        /// again only when the logged-in user owns schemes.
        /// </summary>
        protected override void RefreshView()
        {
            MainViewModel.MainInstance.BorderVisibility = Visibility.Collapsed;
        }


        /// <summary>
        /// The background image depends on login state alone, so a language change leaves it as it
        /// is.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            LiveSchemeText =Account.IsLogged? LangEx.Get("CreateLiveSoluation"): LangEx.Get("LoginLiveCasttingo");
            CreateLiveText =Account.IsLogged? LangEx.Get("CreateLive"): LangEx.Get("LoginLive");
        }

        public  void ExeCreateLiveCommand(object parameter)
        {
            if (Account.IsLogged)
            {
                // Counts only the current user's schemes. The new name takes the next number: with
                // 2 schemes it is "Living" text plus 3, or the next number that no scheme of this
                // user has taken.
                int schemeNumber = LiveSchemeHelper.UserLiveSchemeMap.Values.ToList().Where(a => a.UserID == Account.UserID).Count();
                while (LiveSchemeHelper.UserLiveSchemeMap.Values.Any(a => a.UserID == Account.UserID && a.SchemeName == LangEx.Get("Living") + (schemeNumber + 1)))
                {
                    schemeNumber++;
                }
                // The prefix increment yields the free number the loop stopped at: with schemes
                // Living1 and Living3, the count 2 fails on Living3, rises to 3, and Living4 is
                // published. SchemeEditState is set to true on the new scheme.
                EventAggregator.Publish("LiveSchemeView", new LiveSchemeModel()
                {
                    SchemeName = LangEx.Get("Living") + (++schemeNumber),
                    SchemeEditState = true,                    
                });
            }
            else
            {
                // Logged-out users get no scheme; they are sent to the account login view instead.
                Account.DisplayAccount(AccountState.AccountLogin);
            }

        }

        /// <summary>
        /// Refreshes the texts and image, then picks the view to show: the user's scheme list when
        /// the logged-in user owns at least one scheme, otherwise the home view.
        /// </summary>
        private void OnRegisterStatusMightChanged(object sender, EventArgs e)
        {
            LiveSchemeText =Account.IsLogged? LangEx.Get("CreateLiveSoluation"): LangEx.Get("LoginLiveCasttingo");
            CreateLiveText =Account.IsLogged? LangEx.Get("CreateLive") : LangEx.Get("LoginLive");
            HomeImageSource =Account.IsLogged?
                new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/Images/liveHomebg.png", UriKind.Relative))
                : new System.Windows.Media.Imaging.BitmapImage(new Uri("../Resources/Images/loginHomebg.png", UriKind.Relative));
            if (Account.IsLogged)
            {
                // Schemes are matched to the current user by UserID; other users' entries in the
                // shared map are ignored.
                var collection = LiveSchemeHelper.UserLiveSchemeMap.Values.Where(a => a.UserID ==Account.UserID);
                if (collection != null && collection.Count() > 0)
                {
                    // The scheme list is published with its localized "MyLiveScheme" title, and
                    // only this case shows the border.
                    EventAggregator.Publish("MyLiveSchemeView", LangEx.Get("MyLiveScheme"));
                    MainViewModel.MainInstance.BorderVisibility = Visibility.Visible;
                }
                else
                {
                    // Going home resets MainViewModel's SelectedIndex to 0 and hides the border,
                    // the same as in the logged-out branch.
                    EventAggregator.Publish("LiveHomeView", "");
                    MainViewModel.MainInstance.SelectedIndex = 0;
                    MainViewModel.MainInstance.BorderVisibility = Visibility.Collapsed;
                }
            }
            else
            {
                EventAggregator.Publish("LiveHomeView", "");
                MainViewModel.MainInstance.SelectedIndex = 0;
                MainViewModel.MainInstance.BorderVisibility = Visibility.Collapsed;
            }

        }
    }
}
