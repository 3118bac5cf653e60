using System.Windows.Input;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex.Models
{
    /// <summary>
    /// One entry of the left menu. The key names the entry and is also the language key of its
    /// title.
    /// </summary>
    public class NavigationItem : BindableBase
    {
        private string _Title;

        public NavigationItem(string key, string selectedImage, string normalImage, ICommand command)
        {
            this.key = key;
            SelectedImage = selectedImage;
            NormalImage = normalImage;
            Command = command;
            RefreshTitle();
        }

        public string key { get; }
        public string SelectedImage { get; }
        public string NormalImage { get; }
        public ICommand Command { get; }
        public string Title { get { return _Title; } private set { SetProperty(ref _Title, value); } }

        public void RefreshTitle()
        {
            Title = LangEx.Get(key);
        }
    }
}
