/*
 * Implements a WPF navigation side panel whose settings (three image paths, selected index,
 * account command, open state and menu items) are exposed as dependency properties for binding.
 * Clicking the image flips IsPanelOpen, and the change callback plays the PanelOpen or PanelClose
 * storyboard and shows or collapses txtTitle. Selecting a menu item first closes a visible
 * LibraryWindow unless the item's key is "Library", then runs the item's command.
 */
using System;
using System.Collections.Generic;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media.Animation;
using Zenvitor.ZenneVex.Models;

namespace Zenvitor.ZenneVex.Views
{
    /// <summary>
    /// NavigateView.xaml 的交互逻辑
    /// </summary>
    public partial class NavigateView : UserControl
    {
        public static readonly DependencyProperty HoverImageProperty = DependencyProperty.Register("HoverImage", typeof(string), typeof(NavigateView)
            , new PropertyMetadata("/Resources/Images/user_hover_2x.png"));

        public static readonly DependencyProperty NormalImageProperty = DependencyProperty.Register("NormalImage", typeof(string), typeof(NavigateView)
            , new PropertyMetadata("/Resources/Images/user_2x.png"));

        public static readonly DependencyProperty PressedImageProperty = DependencyProperty.Register("PressedImage", typeof(string), typeof(NavigateView)
            , new PropertyMetadata("/Resources/Images/user_down_2x.png"));

        /// <summary>
        /// Two-way binding is the default, so a binding on SelectedIndex writes selection changes
        /// back to its source without declaring Mode=TwoWay.
        /// </summary>
        public static readonly DependencyProperty SelectedIndexProperty = DependencyProperty.Register("SelectedIndex", typeof(int), typeof(NavigateView)
            , new FrameworkPropertyMetadata(0, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public static readonly DependencyProperty AccountClickCommandProperty = DependencyProperty.Register("AccountClickCommand", typeof(ICommand), typeof(NavigateView)
           , new PropertyMetadata(null));

        /// <summary>
        /// The default is false and WPF does not run IsOpenChanged for a default value, so the
        /// storyboards and title visibility change only after the first real toggle.
        /// </summary>
        public static readonly DependencyProperty IsPanelOpenProperty = DependencyProperty.Register("IsPanelOpen", typeof(bool), typeof(NavigateView)
            , new PropertyMetadata(false, IsOpenChanged));

        /// <summary>
        /// Starts as null until a collection of NavigationItem is assigned or bound.
        /// </summary>
        public static readonly DependencyProperty MenusProperty = DependencyProperty.Register("Menus", typeof(IEnumerable<NavigationItem>), typeof(NavigateView)
            , new PropertyMetadata(null));

        public NavigateView()
        {
            InitializeComponent();
        }

        public string HoverImage
        {
            get { return (string)GetValue(HoverImageProperty); }
            set { SetValue(HoverImageProperty, value); }
        }

        public string NormalImage
        {
            get { return (string)GetValue(NormalImageProperty); }
            set { SetValue(NormalImageProperty, value); }
        }

        public string PressedImage
        {
            get { return (string)GetValue(PressedImageProperty); }
            set { SetValue(PressedImageProperty, value); }
        }

        public int SelectedIndex
        {
            get { return (int)GetValue(SelectedIndexProperty); }
            set { SetValue(SelectedIndexProperty, value); }
        }

        public ICommand AccountClickCommand
        {
            get { return (ICommand)GetValue(AccountClickCommandProperty); }
            set { SetValue(AccountClickCommandProperty, value); }
        }

        public bool IsPanelOpen
        {
            get { return (bool)GetValue(IsPanelOpenProperty); }
            set { SetValue(IsPanelOpenProperty, value); }
        }

        /// <summary>
        /// WPF calls this only when the value actually changes, so setting true twice in a row does
        /// not restart the PanelOpen storyboard. FindResource throws if the storyboard key cannot
        /// be resolved from this control or its ancestors.
        /// </summary>
        private static void IsOpenChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = d as NavigateView;
            bool isOpen = Convert.ToBoolean(e.NewValue);
            if (isOpen)
            {
                (view.FindResource("PanelOpen") as Storyboard).Begin();
                view.ChangeTitleVisible(Visibility.Visible);
            }
            else
            {
                (view.FindResource("PanelClose") as Storyboard).Begin();
                view.ChangeTitleVisible(Visibility.Collapsed);
            }

        }

        private void ChangeTitleVisible(Visibility vis)
        {
            txtTitle.Visibility = vis;
        }

        public IEnumerable<NavigationItem> Menus
        {
            get { return (IEnumerable<NavigationItem>)GetValue(MenusProperty); }
            set { SetValue(MenusProperty, value); }
        }

        private void ListView_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // A cleared selection adds no item, and there is nothing to run.
            if (e.AddedItems.Count == 0)
            {
                return;
            }
            var item = e.AddedItems[0] as NavigationItem;
            // Moving to any item other than "Library" closes the shared library window, but only
            // when an instance exists and is visible; a hidden or absent window is left alone.
            if (item.key != "Library" && LibraryWindow.WinInstance!=null && LibraryWindow.WinInstance.Visibility==Visibility.Visible)
            {
                LibraryWindow.WinInstance.Close();
            }
            // The command runs with a null parameter, and an item with no command only changes the
            // selection.
            if (item.Command != null)
                item.Command.Execute(null);
        }

        private void Image_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Each left click inverts the state, for example false becomes true, which triggers
            // IsOpenChanged to run PanelOpen and show the title.
            IsPanelOpen = !IsPanelOpen;
        }

      

    }
}
