/*
 * Hosts the library view. It makes a LiveLibraryViewModel its data context and plays the
 * openPreview or closePreview storyboard whenever the view model reports a change in preview
 * visibility. A static field holds the most recently built window and is cleared on close only
 * while it still refers to that window. The title-bar handlers maximize, restore, minimize and
 * close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media.Animation;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// LibraryWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LibraryWindow : BaseWindow
    {
        /// <summary>
        /// Set at the end of each constructor, so it refers to the newest window even while older
        /// ones stay open.
        /// </summary>
        public static LibraryWindow WinInstance;
        public LibraryWindow()
        {
            this.InitializeComponent();
            LiveLibraryViewModel viewModel = new LiveLibraryViewModel();
            viewModel.PreviewVisibilityChanged += (visibility) =>
            {
                string storyboardName = "openPreview";
                // Any value other than Collapsed, Hidden included, plays openPreview.
                if (visibility.Equals(Visibility.Collapsed))
                {
                    storyboardName = "closePreview";
                }
                // FindResource throws if neither storyboard key resolves.
                var storyboard = (Storyboard)this.FindResource(storyboardName);
                storyboard.Begin();
            };
            this.DataContext = viewModel;
            WinInstance = this;
        }

        protected override void OnClosed(EventArgs e)
        {
            // Cleared before base so callers stop reaching a closed window; a newer open window
            // stays.
            if (WinInstance == this)
            {
                WinInstance = null;
            }
            base.OnClosed(e);
        }

        private void resizeCtrl_MaxEventHandle(object sender, RoutedEventArgs e)
        {
            // A minimized window counts as not maximized, so it is maximized.
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = System.Windows.WindowState.Normal;
            }
            else
            {
                this.WindowState = System.Windows.WindowState.Maximized;
            }
        }

        private void resizeCtrl_MinEventHandle(object sender, RoutedEventArgs e)
        {
            this.WindowState = System.Windows.WindowState.Minimized;
        }

        private void resizeCtrl_CloseEventHandle(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
