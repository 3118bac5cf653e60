using System;
using System.Windows;
using System.Windows.Input;

namespace Zenvitor.ZenneVex
{
    /// <summary>
    /// The program's own message box. A button with an action runs it and the action decides
    /// what happens to the box; a button without one closes the box with its answer.
    /// </summary>
    public partial class MessageBoxWindow : BaseWindow
    {
        public enum MessageIcon
        {
            Question,
        }

        private Action<Window> okAction;
        private Action<Window> cancelAction;

        public MessageBoxWindow()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Returns true for OK, false for Cancel and null when the box was closed otherwise. A null
        /// cancelText hides the Cancel button.
        /// </summary>
        public static bool? Show(Window owner, string title, string content, string okText, string cancelText, Action<Window> okAction, Action<Window> cancelAction, MessageIcon icon)
        {
            MessageBoxWindow box = new MessageBoxWindow
            {
                Owner = owner,
                okAction = okAction,
                cancelAction = cancelAction,
            };
            box.Title = box.tbTitle.Text = title;
            box.tbContent.Text = content;
            box.btnOk.Content = okText;
            box.btnCancel.Content = cancelText;
            box.btnCancel.Visibility = cancelText == null ? Visibility.Collapsed : Visibility.Visible;
            return box.ShowDialog();
        }

        private void btnOk_Click(object sender, RoutedEventArgs e)
        {
            if (okAction != null)
            {
                okAction(this);
            }
            else
            {
                DialogResult = true;
            }
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            if (cancelAction != null)
            {
                cancelAction(this);
            }
            else
            {
                DialogResult = false;
            }
        }

        private void tbClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            Close();
        }
    }
}
