using System.Windows.Controls;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex.Views
{
    public partial class LiveSettingView : UserControl
    {
        public LiveSettingView()
        {
            InitializeComponent();
        }

        /// <summary>
        /// The first selection only shows the saved language; a later one switches to the chosen
        /// language.
        /// </summary>
        private void cboLanguage_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.RemovedItems.Count > 0)
            {
                ((LiveSettingViewModel)DataContext).SelectionChangedCommand.Execute(((ComboBox)sender).SelectedItem);
            }
        }
    }
}
