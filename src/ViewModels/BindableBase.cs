using System.Collections.Generic;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace Zenvitor.ZenneVex.ViewModels
{
    public class BindableBase : INotifyPropertyChanged
    {
        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// Stores the value and raises PropertyChanged when it changed, or always when
        /// forceNotify is true (a bitmap that is redrawn in place stays the same object).
        /// </summary>
        protected bool SetProperty<T>(ref T storage, T value, bool forceNotify = false, [CallerMemberName] string propertyName = null)
        {
            if (!forceNotify && EqualityComparer<T>.Default.Equals(storage, value))
            {
                return false;
            }
            storage = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(propertyName));
            return true;
        }
    }
}
