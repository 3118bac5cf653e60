/*
 * Main window that a second copy of the program can bring forward. Once its native handle exists,
 * it hooks the window procedure and records the handle in the settings. A WM_COPYDATA message
 * whose data is the text SHOW_MAIN_WINDOW then shows, restores and activates it. The title bar
 * handlers minimise, toggle maximise and close the window.
 */
using System;
using System.Runtime.InteropServices;
using System.Windows;
using System.Windows.Interop;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// The main window: the menu, the account area, the title bar and the current page.
    /// </summary>
    public partial class MainWindow : BaseWindow
    {
        private const int WM_COPYDATA = 0x004A;

        /// <summary>
        /// Mirrors the native struct that WM_COPYDATA's lParam points to, so the field order and
        /// sizes have to match it.
        /// </summary>
        [StructLayout(LayoutKind.Sequential)]
        private struct COPYDATASTRUCT
        {
            public IntPtr dwData;
            public int cbData;
            public IntPtr lpData;
        }

        public static MainWindow MainInstance { get; private set; }

        public MainWindow()
        {
            InitializeComponent();
            MainInstance = this;
        }

        /// <summary>
        /// Shows the first menu entry's page.
        /// </summary>
        public void LoadViewModel()
        {
            MainViewModel viewModel = new MainViewModel();
            DataContext = viewModel;
            viewModel.Menus[0].Command.Execute(null);
        }

        /// <summary>
        /// Records the handle at once for a second copy, which asks this window to show itself.
        /// </summary>
        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            // OnSourceInitialized is the first point at which the HwndSource and its handle exist,
            // so neither the hook nor the recorded handle can come earlier.
            HwndSource source = (HwndSource)PresentationSource.FromVisual(this);
            source.AddHook(WndProc);
            AppSettings.SetMainWindowHandle(source.Handle.ToInt32());
        }

        private IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == WM_COPYDATA)
            {
                COPYDATASTRUCT data = Marshal.PtrToStructure<COPYDATASTRUCT>(lParam);
                // lpData is read as null-terminated UTF-16 text, and cbData is not consulted.
                if (Marshal.PtrToStringUni(data.lpData) == "SHOW_MAIN_WINDOW")
                {
                    Show();
                    // Show alone does not restore a minimised window, so the state is set back to
                    // Normal before Activate.
                    if (WindowState == WindowState.Minimized)
                    {
                        WindowState = WindowState.Normal;
                    }
                    Activate();
                    handled = true;
                    // Returning 1 with handled set tells the sender the message was taken. Every
                    // other message falls through with handled unchanged.
                    return new IntPtr(1);
                }
            }
            return IntPtr.Zero;
        }

        private void resizeCtrl_MinEventHandle(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState.Minimized;
        }

        private void resizeCtrl_MaxEventHandle(object sender, RoutedEventArgs e)
        {
            WindowState = WindowState == WindowState.Maximized ? WindowState.Normal : WindowState.Maximized;
        }

        private void resizeCtrl_CloseEventHandle(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
