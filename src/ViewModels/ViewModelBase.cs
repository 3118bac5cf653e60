namespace Zenvitor.ZenneVex.ViewModels
{
    /// <summary>
    /// Base of the page view models: MainViewModel hands each page its parameter through
    /// InitlizeData, and a language change reaches OnLanguageChanged.
    /// </summary>
    public class ViewModelBase : BindableBase
    {
        public ViewModelBase()
        {
            Localization.LanguageChanged += OnLanguageChanged;
        }

        public virtual void InitlizeData(object parameter)
        {
            RefreshView();
        }

        protected virtual void RefreshView()
        {
        }

        protected virtual void OnLanguageChanged()
        {
        }
    }
}
