using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Forms.Integration;

namespace Zenvitor.ZenneVex.Helpers
{
    /// <summary>
    /// The one WinForms panel the native renderer draws into, hosted for WPF inside a decorator
    /// that moves between the live panel and the live window.
    /// </summary>
    public class WindowFrameHost
    {
        private static WindowFrameHost hostInstance;
        private readonly System.Windows.Forms.Panel framePanel;
        private readonly Border decorator;

        private WindowFrameHost()
        {
            framePanel = new System.Windows.Forms.Panel { BackColor = System.Drawing.Color.Black };
            decorator = new Border { Child = new WindowsFormsHost { Child = framePanel } };
        }

        public static WindowFrameHost HostInstance
        {
            get { return hostInstance ?? (hostInstance = new WindowFrameHost()); }
        }

        public IntPtr GetFramePtr()
        {
            return framePanel.Handle;
        }

        /// <summary>
        /// Detached from its last parent first, since an element has one parent at a time.
        /// </summary>
        public UIElement GetFormsHostDecorator()
        {
            (decorator.Parent as Panel)?.Children.Remove(decorator);
            return decorator;
        }
    }
}
