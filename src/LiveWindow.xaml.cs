using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// LiveWindow.xaml 的交互逻辑
    /// </summary>
    public partial class LiveWindow : BaseWindow
    {
        private static LiveWindow _WinInstance;
        /// <summary>
        /// The close handlers of a window that was closed for real, handed on to the next one.
        /// </summary>
        private static Action closedWindowHandle;
        /// <summary>
        /// Created on first read and never returned as null; one window is reused across shows
        /// until it is closed for real, and the next read then makes a new one.
        /// </summary>
        public static LiveWindow WinInstance
        {
            get
            {
                if (_WinInstance == null)
                {
                    _WinInstance = new LiveWindow() { CloseWindowHandle = closedWindowHandle };
                }
                return _WinInstance;
            }
            private set
            {
                _WinInstance = value;
            }
        }
        /// <summary>
        /// 关闭窗口事件
        /// </summary>
        public Action CloseWindowHandle;
        public LiveWindow()
        {
            this.InitializeComponent();
        }
        /// <summary>
        /// A real close (Alt+F4, the taskbar): empty the frame and notify. A closed window can't be
        /// shown again, so it is dropped before the handlers run and nothing calls it afterwards.
        /// </summary>
        protected override void OnClosed(EventArgs e)
        {
            // Cleared before the callback runs, so the handler already sees an empty frame.
            gridFrame.Children.Clear();
            closedWindowHandle = CloseWindowHandle;
            WinInstance = null;
            if (CloseWindowHandle != null)
            {
                CloseWindowHandle();
            }
            base.OnClosed(e);
        }
        /// <summary>
        /// Hides rather than closes, so WinInstance can show the same window again with an empty
        /// frame.
        /// </summary>
        private void resizeCtrl_CloseEventHandle(object sender, RoutedEventArgs e)
        {
            gridFrame.Children.Clear();
            if (CloseWindowHandle != null)
            {
                CloseWindowHandle();
            }
            // Hidden, not closed
            LiveWindow.WinInstance.Hide();
        }

        private void resizeCtrl_MaxEventHandle(object sender, RoutedEventArgs e)
        {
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

        private void imgClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            gridFrame.Children.Clear();
            if (CloseWindowHandle != null)
            {
                CloseWindowHandle();
            }
            // Hidden, not closed
            LiveWindow.WinInstance.Hide();

        }

        /// <summary>
        /// Leaving collapses the overlay that holds the close image, and moving shows it again;
        /// each handler acts only on a state change, so repeated moves don't reset Visibility.
        /// </summary>
        private void root_MouseLeave(object sender, MouseEventArgs e)
        {
            if (gridLayout.Visibility == Visibility.Visible)
            {
                gridLayout.Visibility = System.Windows.Visibility.Collapsed;
                System.Console.WriteLine(@"MouseLeave");
                e.Handled = true;
            }

        }

        private void root_MouseMove(object sender, MouseEventArgs e)
        {
            if (gridLayout.Visibility == Visibility.Collapsed)
            {
                gridLayout.Visibility = System.Windows.Visibility.Visible;
                System.Console.WriteLine(@"MouseMove");
                e.Handled = true;
            }
        }
    }
}
