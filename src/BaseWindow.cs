using System.Windows;
using System.Windows.Input;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// Borderless window: the windows draw their own title controls, and dragging anywhere that
    /// takes no click moves the window.
    /// </summary>
    public class BaseWindow : Window
    {
        public BaseWindow()
        {
            WindowStyle = WindowStyle.None;
            ResizeMode = ResizeMode.CanResizeWithGrip;
        }

        protected override void OnMouseLeftButtonDown(MouseButtonEventArgs e)
        {
            base.OnMouseLeftButtonDown(e);
            // A click that closed or hid the window leaves nothing to drag.
            if (e.ButtonState == MouseButtonState.Pressed && IsVisible)
            {
                DragMove();
            }
        }
    }
}
