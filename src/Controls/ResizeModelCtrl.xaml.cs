/*
 * Implements a title bar with minimize, maximize and close areas and an editable title box,
 * tbTitle. Clicks on the three areas raise bubbling routed events for ancestors to handle; this
 * code never resizes or closes a window itself. LiveSchemeTitle and tbTitle are kept in step both
 * ways. The property callback writes into the box, and edits typed while IsReadOnlyTitle is false
 * write back into the property and set SchemeEditState on MainViewModel.MainInstance.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zenvitor.ZenneVex.ViewModels;

namespace Zenvitor.ZenneVex.Controls
{
    /// <summary>
    /// ResizeModelCtrl.xaml 的交互逻辑
    /// </summary>
    public partial class ResizeModelCtrl : UserControl
    {
        public ResizeModelCtrl()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Both default to Visible. The code here only stores them, so any effect comes from
        /// whatever binds to them.
        /// </summary>
        public static readonly DependencyProperty AllowMaximizedProperty = DependencyProperty.Register("AllowMaximized", typeof(Visibility), typeof(ResizeModelCtrl), new PropertyMetadata(Visibility.Visible));
        public static readonly DependencyProperty AllowMinimizedProperty = DependencyProperty.Register("AllowMinimized", typeof(Visibility), typeof(ResizeModelCtrl), new PropertyMetadata(Visibility.Visible));
        /// <summary>
        /// Two-way binding by default lets edits typed into tbTitle flow back to the bound source.
        /// The default is an empty string.
        /// </summary>
        public static readonly DependencyProperty LiveSchemeTitleProperty = DependencyProperty.Register("LiveSchemeTitle", typeof(string), typeof(ResizeModelCtrl), new FrameworkPropertyMetadata("", FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnPropertyChangedCallBack));
        /// <summary>
        /// Defaults to true, so typing cannot mark the scheme edited until a binding or caller sets
        /// it to false.
        /// </summary>
        public static readonly DependencyProperty IsReadOnlyTitleProperty = DependencyProperty.Register("IsReadOnlyTitle", typeof(bool), typeof(ResizeModelCtrl), new FrameworkPropertyMetadata(true, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault, OnReadOnlyPropertyChangedCallBack));

        public Visibility AllowMaximized
        {
            get { return (Visibility)GetValue(AllowMaximizedProperty); }
            set { SetValue(AllowMaximizedProperty, value); }
        }

        public Visibility AllowMinimized
        {
            get { return (Visibility)GetValue(AllowMinimizedProperty); }
            set { SetValue(AllowMinimizedProperty, value); }
        }

        public string LiveSchemeTitle
        {
            get { return (string)GetValue(LiveSchemeTitleProperty); }
            set { SetValue(LiveSchemeTitleProperty, value); }
        }

        public bool IsReadOnlyTitle
        {
            get { return (bool)GetValue(IsReadOnlyTitleProperty); }
            set { SetValue(IsReadOnlyTitleProperty, value); }
        }


        //路由事件
        public static readonly RoutedEvent MaxEventHandleEvent = EventManager.RegisterRoutedEvent("MaxEventHandleEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(ResizeModelCtrl));
        public static readonly RoutedEvent MinEventHandleEvent = EventManager.RegisterRoutedEvent("MinEventHandleEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(ResizeModelCtrl));
        public static readonly RoutedEvent CloseEventHandleEvent = EventManager.RegisterRoutedEvent("CloseEventHandleEvent", RoutingStrategy.Bubble, typeof(RoutedPropertyChangedEventArgs<object>), typeof(ResizeModelCtrl));
        /// <summary>
        /// These CLR events only add and remove handlers on the routed events, so a handler
        /// attached on any ancestor also fires as the event bubbles up.
        /// </summary>
        public event RoutedEventHandler MaxEventHandle
        {
            add { AddHandler(MaxEventHandleEvent, value); }
            remove { RemoveHandler(MaxEventHandleEvent, value); }
        }

        public event RoutedEventHandler MinEventHandle
        {
            add { AddHandler(MinEventHandleEvent, value); }
            remove { RemoveHandler(MinEventHandleEvent, value); }
        }

        public event RoutedEventHandler CloseEventHandle
        {
            add { AddHandler(CloseEventHandleEvent, value); }
            remove { RemoveHandler(CloseEventHandleEvent, value); }
        }

        private void gridMin_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            var args = new RoutedEventArgs(MinEventHandleEvent, this);
            this.RaiseEvent(args);
            // Marking the mouse event handled stops the press from bubbling further to ancestors.
            e.Handled = true;
        }

        private void gridMax_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            RoutedEventArgs args = new RoutedEventArgs(MaxEventHandleEvent, this);
            this.RaiseEvent(args);
            e.Handled = true;
        }

        private void gridClose_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {         
            RoutedEventArgs args = new RoutedEventArgs(CloseEventHandleEvent, this);
            // Unlike the minimize and maximize handlers, this one does not mark the mouse event
            // handled, so the press keeps bubbling after CloseEventHandle is raised.
            this.RaiseEvent(args);
        }

        /// <summary>
        /// Non-empty title: focus the box, copy the text and put the caret after the last
        /// character. A null or empty title clears the box without moving focus. A title that came
        /// from the box itself is left alone, so typing keeps its caret.
        /// </summary>
        private static void OnPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentInstance = (ResizeModelCtrl)d;
            // tbTitle_TextChanged writes the box's text into LiveSchemeTitle, which brings control
            // back here. The matching text ends that round trip.
            if (currentInstance.tbTitle.Text == (e.NewValue as string))
            {
                return;
            }
            if(e.NewValue != null && e.NewValue.ToString() != string.Empty)
            {
                Keyboard.Focus(currentInstance.tbTitle);
                // Setting Text raises tbTitle_TextChanged. While the title is editable, that also
                // sets SchemeEditState. Writing the same text back into LiveSchemeTitle leaves the
                // value unchanged, so no second callback runs.
                currentInstance.tbTitle.Text = e.NewValue.ToString();               
                // Example: a title of "Scheme 1" has length 8, so the caret lands after the final
                // character.
                currentInstance.tbTitle.SelectionStart = currentInstance.tbTitle.Text.Length;               
            }
            else
            {
                currentInstance.tbTitle.Text = "";
            }            
        }

        private static void OnReadOnlyPropertyChangedCallBack(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var currentInstance = (ResizeModelCtrl)d;
            // Only the switch to editable acts here; becoming read-only leaves focus and caret as
            // they are.
            if (e.NewValue != null && !(bool)e.NewValue)
            {
                Keyboard.Focus(currentInstance.tbTitle);
                currentInstance.tbTitle.SelectionStart = currentInstance.tbTitle.Text.Length;   
                currentInstance.tbTitle.Focus();
            }
        }

        /// <summary>
        /// Text changes while read-only, such as the callback copying a bound title, do not mark
        /// the scheme as edited. Only changes made while editable set SchemeEditState and become
        /// the title.
        /// </summary>
        private void tbTitle_TextChanged(object sender, TextChangedEventArgs e)
        {
            if (!IsReadOnlyTitle)
            {
                // Example: typing "2" after "Scheme" gives "Scheme2". LiveSchemeTitle becomes
                // "Scheme2", its callback finds tbTitle already equal and returns, and the edit
                // flag is then set.
                LiveSchemeTitle = tbTitle.Text;
                MainViewModel.MainInstance.SchemeEditState = true;
            }
        }
    }
}
