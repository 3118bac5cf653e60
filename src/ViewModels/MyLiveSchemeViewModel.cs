/*
 * Lists the live setups in LiveSchemeHelper.UserLiveSchemeMap whose UserID equals Account.UserID
 * and lets the user open, create or delete them. OperaterState switches between browsing and a
 * select mode in which checkboxes appear, the create button checks every setup, and the delete
 * button removes the checked ones. Checked setups are gathered in SelectedSource through each
 * model's CheckedChanged event. Deletion updates both the visible list and the map, then saves the
 * map; once the user has none left, an empty message is published under the LiveHomeView name.
 */
using Zenvitor.ZenneVex.Helpers;
using Zenvitor.ZenneVex.Models;
using Zenvitor.ZenneVex.Views;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows;
using System.Windows.Input;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class MyLiveSchemeViewModel : ViewModelBase
    {
        #region 变量
        private bool _OperaterState;
        private string _OperateText = LangEx.Get("Choose");
        private string _CreateLiveText = LangEx.Get("CreateLive");
        private string _DeleteSchemeText = LangEx.Get("Delete");
        private Visibility _IsDeleteVisibility = Visibility.Collapsed;
        private Visibility _OperateVisibility = Visibility.Collapsed;
        private ObservableCollection<LiveSchemeModel> _SchemeSource;
        /// <summary>
        /// Setups checked in select mode; filled and emptied by OnCheckedChanged and read by
        /// ExeDeleteSchemeCommand.
        /// </summary>
        private List<LiveSchemeModel> SelectedSource;

        public MyLiveSchemeViewModel()
        {
            InitlizeView();
        }

        /// <summary>
        /// Raises no PropertyChanged itself; only when the value really changes does it refresh the
        /// localized texts and the delete-button visibility.
        /// </summary>
        public bool OperaterState { get { return _OperaterState; } set { if (_OperaterState != value) { _OperaterState = value; OnOperaterStateChanged(); } } }
        public ObservableCollection<LiveSchemeModel> SchemeSource { get { return _SchemeSource; } set { SetProperty(ref _SchemeSource, value); } }
        public string OperateText { get { return _OperateText; } set { SetProperty(ref _OperateText, value); } }
        public string CreateLiveText { get { return _CreateLiveText; } set { SetProperty(ref _CreateLiveText, value); } }
        public string DeleteSchemeText { get { return _DeleteSchemeText; } set { SetProperty(ref _DeleteSchemeText, value); } }
        public Visibility IsDeleteVisibility { get { return _IsDeleteVisibility; } set { SetProperty(ref _IsDeleteVisibility, value); } }
        public Visibility OperateVisibility { get { return _OperateVisibility; } set { SetProperty(ref _OperateVisibility, value); } }

        public ICommand CreateLiveCommand { get; set; }
        public ICommand SelectedSchemeCommad { get; set; }
        public ICommand LiveSchemeEditCommand { get; set; }
        public ICommand DeleteSchemeCommand { get; set; }

        /// <summary>
        /// Rebuilds the list from the map each time and leaves select mode, dropping any earlier
        /// selection.
        /// </summary>
        protected override void RefreshView()
        {
            OperaterState = false;
            SelectedSource = new List<LiveSchemeModel>();
            SchemeSource = new ObservableCollection<LiveSchemeModel>();
            var schemeSource = LiveSchemeHelper.UserLiveSchemeMap.Values.Where(a => a.UserID == Account.UserID);
            if (schemeSource != null && schemeSource.Count() > 0)
            {
                SchemeSource = new ObservableCollection<LiveSchemeModel>(schemeSource);
                foreach (var source in SchemeSource)
                {
                    // Names longer than 8 characters are cut for display, e.g. "ABCDEFGHIJ"
                    // becomes "ABCDEFGH...". SchemeName keeps the full name.
                    source.SchemeDisplayName = source.SchemeName.Length > 8 ? source.SchemeName.Substring(0, 8) + "..." : source.SchemeName;
                    // The map keeps the same models across refreshes, so the handler is taken off
                    // before it is added and stays there once.
                    source.CheckedChanged -= OnCheckedChanged;
                    source.CheckedChanged += OnCheckedChanged;
                    // Checkboxes are hidden and cleared, matching the emptied SelectedSource.
                    source.LibraryCheckedVisbiliy = Visibility.Collapsed;
                    source.LibraryChecked = false;
                }
            }
            else
            {
                EventAggregator.Publish(nameof(LiveHomeView), "");
            }
             // Hides the select/done button when the list is empty.
             OperateVisibility = SchemeSource.Count > 0 ? Visibility.Visible : Visibility.Collapsed;
        }

        /// <summary>
        /// Re-applies the localized button texts for the current mode.
        /// </summary>
        protected override void OnLanguageChanged()
        {
            OnOperaterStateChanged();
        }

        #endregion

        #region 方法

        #region 初始化按钮
        void InitlizeView()
        {
            CreateLiveCommand = new DelegateCommand(ExeCreateLiveCommand);
            SelectedSchemeCommad = new DelegateCommand(ExeSelectedSchemeCommad);
            LiveSchemeEditCommand = new DelegateCommand(ExeLiveSchemeEditCommand);
            DeleteSchemeCommand = new DelegateCommand(ExeDeleteSchemeCommand);
        }
        /// <summary>
        /// The same button serves two roles: in select mode it checks every listed setup, otherwise
        /// it starts a new one.
        /// </summary>
        void ExeCreateLiveCommand(object parameter)
        {
            if (OperaterState)
            {
                foreach (var model in SchemeSource)
                {
                    model.LibraryChecked = true;
                }
            }
            else
            {
                var num = SchemeSource.Count;
                // The new setup is not added to SchemeSource or the map here; it is only published
                // to LiveSchemeView, flagged as being edited and with an empty library list.
                var model = new LiveSchemeModel();
                // Default name is the localized prefix plus count + 1, e.g. three existing setups
                // give "…4", or the next number that no setup of this user has taken.
                while (SchemeSource.Any(a => a.SchemeName == string.Format("{0}{1}", LangEx.Get("Living"), num + 1)))
                {
                    num++;
                }
                // ++num yields the first number the loop found free.
                model.SchemeName = string.Format("{0}{1}", LangEx.Get("Living"), ++num);
                model.SchemeEditState = true;
                model.SchemeLibrarys = new List<string>();
                EventAggregator.Publish(nameof(LiveSchemeView), model);
            }
        }
        void ExeSelectedSchemeCommad(object parameter)
        {
            EventAggregator.Publish(nameof(LiveSchemeView), parameter);
        }
        /// <summary>
        /// Toggles select mode and shows or hides every checkbox to match; leaving the mode keeps
        /// both the checks and SelectedSource as they are.
        /// </summary>
        void ExeLiveSchemeEditCommand(object parameter)
        {
            OperaterState = !OperaterState;
            foreach (var model in SchemeSource)
            {
                model.LibraryCheckedVisbiliy = OperaterState ? Visibility.Visible : Visibility.Collapsed;
            }
        }

        /// <summary>
        /// Removes each checked setup from the visible list and, by ID, from the map, then saves
        /// the map once after the loop. The selection starts over while select mode stays on.
        /// </summary>
        void ExeDeleteSchemeCommand(object parameter)
        {
            foreach (var model in SelectedSource)
            {
                SchemeSource.Remove(model);
                if (LiveSchemeHelper.UserLiveSchemeMap.ContainsKey(model.ID))
                {
                    LiveSchemeHelper.UserLiveSchemeMap.Remove(model.ID);
                }
            }
            LiveSchemeHelper.SaveSchemeDataToFile(LiveSchemeHelper.UserLiveSchemeMap);
            SelectedSource = new List<LiveSchemeModel>();
            DeleteSchemeText = LangEx.Get("Delete");
            // If the map holds no setups for this user anymore, LiveHomeView is notified as in
            // RefreshView.
            var schemeSource = LiveSchemeHelper.UserLiveSchemeMap.Values.Where(a => a.UserID == Account.UserID);
            if (schemeSource == null || schemeSource.Count() <= 0)
            {
                EventAggregator.Publish(nameof(LiveHomeView), "");
            }
        }
        #endregion

        /// <summary>
        /// Keeps SelectedSource in step with a model's LibraryChecked flag, matching entries by ID
        /// so a setup is listed at most once. The delete label shows the count, e.g. two checked
        /// setups give the localized "Delete" followed by "(2)".
        /// </summary>
        private void OnCheckedChanged(LiveSchemeModel model)
        {
            if (SelectedSource == null)
            {
                SelectedSource = new List<LiveSchemeModel>();
            }
            if (!SelectedSource.Exists(a => a.ID == model.ID) && model.LibraryChecked)
            {
                SelectedSource.Add(model);
            }
            if (SelectedSource.Exists(a => a.ID == model.ID) && !model.LibraryChecked)
            {
                SelectedSource.Remove(model);
            }
            DeleteSchemeText = SelectedSource.Count > 0 ? $"{LangEx.Get("Delete")}({SelectedSource.Count})" : LangEx.Get("Delete");
        }

        /// <summary>
        /// Entering select mode also resets the delete label to the bare text without a count.
        /// </summary>
        private void OnOperaterStateChanged()
        {
            if (OperaterState)
            {
                OperateText = LangEx.Get("Complated");
                CreateLiveText = LangEx.Get("AllChecked");
                IsDeleteVisibility = Visibility.Visible;
                DeleteSchemeText = LangEx.Get("Delete");
            }
            else
            {
                OperateText = LangEx.Get("Choose");
                CreateLiveText = LangEx.Get("CreateLive");
                IsDeleteVisibility = Visibility.Collapsed;
            }
        }
        #endregion
    }
}
