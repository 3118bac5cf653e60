using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvitor.ZenneVex.ViewModels;
using Zenvitor.ZenneVex.Helpers;

namespace Zenvitor.ZenneVex.Controls
{
    /// <summary>
    /// LivePanelCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class LivePanelCtrl : UserControl
    {
        /// <summary>
        /// Logger for this panel; load failures are recorded at Info level.
        /// </summary>
        private static log4net.ILog log = log4net.LogManager.GetLogger(typeof(LivePanelCtrl));

        /// <summary>
        /// True while a live session runs. It flips on every button click and is reset when the
        /// live window reports closing.
        /// </summary>
        private bool isStartLive = false;

        //设置响应命令事件
        public static DependencyProperty StartLiveCommandProperty = DependencyProperty.Register("StartLiveCommand", typeof(ICommand), typeof(LivePanelCtrl), new PropertyMetadata(null));
        public ICommand StartLiveCommand
        {
            get { return (ICommand)GetValue(StartLiveCommandProperty); }
            set { SetValue(StartLiveCommandProperty, value); }
        }

        public LivePanelCtrl()
        {
            InitializeComponent();

            this.Loaded += OnLoaded;
            this.LayoutUpdated += OnLayoutUpdated;
        }

        /// <summary>
        /// Runs on every layout pass and keeps the button 20 units narrower than the panel, and no
        /// narrower than 0. It does nothing until the control is loaded.
        /// </summary>
        private void OnLayoutUpdated(object sender, EventArgs e)
        {
            if (this.IsLoaded)
            {
                btnStart.Width = Math.Max(0, this.ActualWidth - 20);
            }
        }
        private void OnLoaded(object sender, EventArgs e)
        {
            try
            {
                // Each scheme opens in the not-live state: leaving a scheme hides the live window.
                isStartLive = false;
                btnStart.Content = LangEx.Get("StartLive");
                gridLive.Visibility = Visibility.Visible;
                brLive.Visibility = Visibility.Collapsed;
                // Loaded runs on every visit to a scheme, so the handler is taken off before it is
                // added and stays there once.
                LiveWindow.WinInstance.CloseWindowHandle -= OnCloseWindowHandle;
                LiveWindow.WinInstance.CloseWindowHandle += OnCloseWindowHandle;
                stackRich.Children.Clear();
                // The hint is split at its first and last double quote so the quoted part shows at
                // full opacity. For example, Click "Capture" to start gives Click , then "Capture"
                // with its quotes kept, then to start. With no quote, IndexOf returns -1 and
                // Substring throws; the catch then leaves the hint empty, since stackRich was
                // already cleared.
                string lableStr = LangEx.Get("CatchWinLable");
                string startStr = lableStr.Substring(0, lableStr.IndexOf('"'));
                string centerStr = lableStr.Substring(lableStr.IndexOf('"'), lableStr.LastIndexOf('"') - lableStr.IndexOf('"') + 1);
                string endStr = lableStr.Substring(lableStr.LastIndexOf('"')+1);

                TextBlock startTB = new TextBlock() { Text = startStr, FontSize = 16, LineHeight = 30, Opacity = 0.6, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White) };
                TextBlock centerTB = new TextBlock() { Text = centerStr, FontSize = 16, LineHeight = 30, Opacity = 1, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White) };
                TextBlock endTB = new TextBlock() { Text = endStr, FontSize = 16, LineHeight = 30, Opacity = 0.6, Foreground = new System.Windows.Media.SolidColorBrush(System.Windows.Media.Colors.White) };

                stackRich.Children.Add(startTB);
                stackRich.Children.Add(centerTB);
                stackRich.Children.Add(endTB);
            }
            catch (Exception ce)
            {
                log.InfoFormat("LivePanelCtrl Loaded Exception ,Message={0}", ce.Message);
            }
        }

        /// <summary>
        /// The host is added here only when gridLive becomes visible and removed when it hides, so
        /// each show adds it once.
        /// </summary>
        private void gridLive_IsVisibleChanged(object sender, DependencyPropertyChangedEventArgs e)
        {
            if (gridLive.IsVisible)
            {
                gridLive.Children.Add(WindowFrameHost.HostInstance.GetFormsHostDecorator());
            }
            else
            {
                gridLive.Children.Clear();
            }
        }
        /// <summary>
        /// Raised when the live window closes itself. While live, it returns the panel to the same
        /// not-live state as the stop branch of btnStart_Click, but does not hide that window again.
        /// </summary>
        private void OnCloseWindowHandle()
        {
            if (!isStartLive)
            {
                return;
            }
            isStartLive = false;
            btnStart.Content = LangEx.Get("StartLive");
            gridLive.Visibility = Visibility.Visible;
            brLive.Visibility = Visibility.Collapsed;
            StartLiveCommand.Execute(Visibility.Hidden);
        }

        private void btnStart_Click(object sender, RoutedEventArgs e)
        {
            isStartLive = !isStartLive;

            if (isStartLive)
            {
                btnStart.Content = LangEx.Get("EndLive");
                gridLive.Visibility = Visibility.Collapsed;
                brLive.Visibility = Visibility.Visible;
                gridLive.Children.Clear();
                // The command receives the live-window visibility: Visible to start, Hidden to
                // stop.
                StartLiveCommand.Execute(Visibility.Visible);
            }
            else
            {
                // Empty the live window's frame grid before hiding it, so whatever it hosts is
                // detached.
                if (LiveWindow.WinInstance.ShowActivated)
                {
                    LiveWindow.WinInstance.gridFrame.Children.Clear();
                    LiveWindow.WinInstance.Hide();                    
                }
                btnStart.Content = LangEx.Get("StartLive");
                gridLive.Visibility = Visibility.Visible;
                brLive.Visibility = Visibility.Collapsed;
                StartLiveCommand.Execute(Visibility.Hidden);
            }
        }

    }
}
