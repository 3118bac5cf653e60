/*
 * Code-behind for a user control that only loads its XAML markup.
 */
using System.Windows.Controls;

namespace Zenvitor.ZenneVex.Views
{
    public partial class MyLiveSchemeView : UserControl
    {
        public MyLiveSchemeView()
        {
            InitializeComponent();
        }
    }
}
