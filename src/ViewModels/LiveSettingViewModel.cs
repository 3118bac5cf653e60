/*
 * Backs the settings page: it reads the auto-start state, the language list and the saved language
 * at construction, and applies changes when its commands run. Auto-start is written only when the
 * bound flag differs from the system state, and a chosen language is stored, applied and then
 * saved to config in that order.
 */
using System.Windows;
using System.Windows.Input;
using System.Windows.Controls;
using System.Collections.ObjectModel;
using System.Net.NetworkInformation;
using Microsoft.Win32;
using System.Linq;
using Zenvitor.ZenneVex.Apis;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class LiveSettingViewModel : ViewModelBase
    {
        public LiveSettingViewModel()
        {
            this.InitlizeView();
        }

        private ObservableCollection<LangInfoEx> _LanguageSource;
        public ObservableCollection<LangInfoEx> LanguageSource
        {
            get { return _LanguageSource; }
            set { SetProperty(ref _LanguageSource, value); }
        }

        private int _SelectedIndex;
        public int SelectedIndex
        {
            get { return _SelectedIndex; }
            set { SetProperty(ref _SelectedIndex, value); }
        }

        public ICommand AutoStartRunCommand { get; set; }
        public ICommand SelectionChangedCommand { get; set; }
        public ICommand CheckUpdateCommand { get; set; }

        private void InitlizeView()
        {
            this.AutoStartRunCommand = new DelegateCommand(this.ExeAutoStartRunCommand);
            this.SelectionChangedCommand = new DelegateCommand(this.ExeSelectionChangedCommand);
            this.CheckUpdateCommand = new DelegateCommand(this.ExeCheckUpdateCommand);
            this.IsAutoStartRun = AutoRunHelper.IsAutoRun();
            this.LanguageSource = new ObservableCollection<LangInfoEx>(Localization.Instance.LangInfos.ToList<LangInfoEx>());
            // An unknown saved language falls back to index 0.
            this.SelectedIndex = this.GetLangIndex(AppSettings.Language);
        }

        private bool _IsAutoStartRun;

        public bool IsAutoStartRun
        {
            get { return _IsAutoStartRun; }
            set { SetProperty(ref _IsAutoStartRun, value); }
        }

        /// <summary>
        /// Compares the bound flag with the current system state and writes only when they differ.
        /// </summary>
        private void ExeAutoStartRunCommand(object parameter)
        {
            if (AutoRunHelper.IsAutoRun() != IsAutoStartRun)
            {
                AutoRunHelper.SetAutoRun(IsAutoStartRun); 
            }
        }

        /// <summary>
        /// A null or non-LangInfoEx parameter, such as when the selection is cleared, returns
        /// without changing anything.
        /// </summary>
        private void ExeSelectionChangedCommand(object parameter)
        {
            LangInfoEx lang = parameter as LangInfoEx;
            if (lang == null)
                return;
            AppSettings.Language = lang.LanguageName;
            Localization.Instance.ChangeLanguage(AppSettings.Language);
            AppSettings.SaveConfig();
        }

        private void ExeCheckUpdateCommand(object parameter)
        {
            Zenvitor.CommUtilities.Updater.Check();
        }

        /// <summary>
        /// Linear search for the first matching name: with LangInfos "en" and "zh", "zh" gives 1
        /// and "fr" gives 0, the same index as a match on the first entry.
        /// </summary>
        private int GetLangIndex(string param) 
        {
            var index = 0;
            for (int i = 0; i < Localization.Instance.LangInfos.Length; i++)
            {
                if (Localization.Instance.LangInfos[i].LanguageName == param) 
                {
                    index = i;
                    break;
                }
            }
            return index;
        }


    }

}
