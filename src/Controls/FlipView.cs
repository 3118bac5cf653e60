/*
 * A templated control that shows a collection of image models one at a time and lets the user step
 * through them with the Left and Right keys or two arrow buttons. Every step sets
 * CurrentItemIndex, whose change callback sets which arrows are visible and passes the index on to
 * the animated scroll viewer. After each step, the current item's image is loaded if it has none
 * yet. OnApplyTemplate finds and wires the template parts, then syncs them with any index set
 * before they existed. Replacing ItemsSource sets the index back to 0.
 */
using System;
using System.Linq;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows;
using System.Windows.Media.Effects;
using System.Collections.ObjectModel;

namespace Zenvitor.ZenneVex.Controls
{
    [TemplatePart(Name = "PART_ItemsControl", Type = typeof(ItemsControl))]
    [TemplatePart(Name = "PART_ScrollViewer", Type = typeof(AnimatedItemsScrollViewer))]
    [TemplatePart(Name = "PART_RightBtn", Type = typeof(ImageButton))]
    [TemplatePart(Name = "PART_LeftBtn", Type = typeof(ImageButton))]
    public class FlipView : UserControl
    {
        /// <summary>
        /// The change callback resets CurrentItemIndex to 0 whenever a new collection is assigned.
        /// </summary>
        public static readonly DependencyProperty ItemsSourceProperty = DependencyProperty.Register(
            "ItemsSource", typeof(ObservableCollection<ImageListboxModel>), typeof(FlipView), new PropertyMetadata(OnItemsSourcePropertyChanged));

        public static readonly DependencyProperty ItemTemplateProperty = DependencyProperty.Register(
           "ItemTemplate", typeof(DataTemplate), typeof(FlipView));

        /// <summary>
        /// Starts at 0, the first item; bounds are checked only by the key and button handlers, not
        /// here.
        /// </summary>
        public static readonly DependencyProperty CurrentItemIndexProperty = DependencyProperty.Register(
           "CurrentItemIndex", typeof(int), typeof(FlipView), new PropertyMetadata(0, OnCurrentItemIndexPropertyChanged));

        public static readonly DependencyProperty ItemTemplateSelectorProperty = DependencyProperty.Register(
           "ItemTemplateSelector", typeof(DataTemplateSelector), typeof(FlipView));

        public ObservableCollection<ImageListboxModel> ItemsSource
        {
            get { return (ObservableCollection<ImageListboxModel>)GetValue(ItemsSourceProperty); }
            set { SetValue(ItemsSourceProperty, value); }
        }

        public DataTemplate ItemTemplate
        {
            get { return (DataTemplate)GetValue(ItemTemplateProperty); }
            set { SetValue(ItemTemplateProperty, value); }
        }

        public int CurrentItemIndex
        {
            get { return (int)GetValue(CurrentItemIndexProperty); }
            set { SetValue(CurrentItemIndexProperty, value); }
        }

        public DataTemplateSelector ItemTemplateSelector
        {
            get { return (DataTemplateSelector)GetValue(ItemTemplateSelectorProperty); }
            set { SetValue(ItemTemplateSelectorProperty, value); }
        }

        private ItemsControl itemsControl;
        private AnimatedItemsScrollViewer scrollViewer;
        private ImageButton rightBtn;
        private ImageButton leftBtn;

        /// <summary>
        /// Points the default style key at this type, so the theme style for FlipView supplies the
        /// template holding the PART_ elements.
        /// </summary>
        static FlipView()
        {
            DefaultStyleKeyProperty.OverrideMetadata(typeof(FlipView),
                    new FrameworkPropertyMetadata(typeof(FlipView)));
        }

        protected override void OnKeyDown(KeyEventArgs e)
        {
            if (e.Key == Key.Left)
            {
                // At index 0 this gives -1, so Left does nothing at the first item.
                int preIndex = CurrentItemIndex - 1;
                if (preIndex >= 0)
                {
                    CurrentItemIndex = preIndex;

                    // Runs after the index changes, so it loads the image of the newly shown item,
                    // not the previous one.
                    InitLocalSource();
                }
            }

            if (e.Key == Key.Right)
            {
                // With 5 items at index 4, nextIndex is 5, which is not below 5, so Right stops at
                // the last item.
                int nextIndex = CurrentItemIndex + 1;
                if (ItemsSource != null && nextIndex < ItemsSource.Count())
                {
                    CurrentItemIndex = nextIndex;

                    InitLocalSource();
                }
            }

            // Only Left and Right are marked handled; Tab and the other keys go on as usual.
            e.Handled = e.Key == Key.Left || e.Key == Key.Right;
            base.OnKeyDown(e);
        }

        public override void OnApplyTemplate()
        {
            itemsControl = GetTemplateChild("PART_ItemsControl") as ItemsControl;
            // Bindings inside the items control then resolve against this FlipView's own
            // properties.
            itemsControl.DataContext = this;

            scrollViewer = GetTemplateChild("PART_ScrollViewer") as AnimatedItemsScrollViewer;            
            scrollViewer.CanContentScroll = false;

            rightBtn = GetTemplateChild("PART_RightBtn") as ImageButton;
            rightBtn.Click += RightBtn_Click;

            leftBtn = GetTemplateChild("PART_LeftBtn") as ImageButton;
            leftBtn.Click += LeftBtn_Click;

            base.OnApplyTemplate();

            // The index may be set before the template exists, and the change callback skips the
            // template parts while they are null. This brings the scroll viewer and the arrows in
            // line with that index.
            scrollViewer.CurrentItemIndex = CurrentItemIndex;
            UpdateArrows();
        }

        private void InitLocalSource()
        {
            // Loads only when the index is inside the collection, and only once per item, since a
            // set BackGroundLocalSource is kept.
            if (ItemsSource.Count() > CurrentItemIndex)
            {
                var item = ItemsSource[CurrentItemIndex];
                if (item.BackGroundLocalSource == null)
                {
                    item.BackGroundLocalSource = ImageListboxModel.GetImage(item.ImagePath, 0, 0);
                }
            }
        }

        private void LeftBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same step and bound as the Left key in OnKeyDown.
            int preIndex = CurrentItemIndex - 1;
            if (preIndex >= 0)
            {
                CurrentItemIndex = preIndex;

                InitLocalSource();
            }
        }

        private void RightBtn_Click(object sender, RoutedEventArgs e)
        {
            // Same step and bound as the Right key in OnKeyDown.
            int nextIndex = CurrentItemIndex + 1;
            if (ItemsSource != null && nextIndex < ItemsSource.Count())
            {
                CurrentItemIndex = nextIndex;

                InitLocalSource();
            }
        }

        private static void OnCurrentItemIndexPropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (FlipView)d;

            // Arrows are updated before the scroll viewer gets the index; both read the new
            // CurrentItemIndex.
            view.UpdateArrows();

            // Null until OnApplyTemplate runs, which then pushes the index itself.
            if (view.scrollViewer != null)
            {
                view.scrollViewer.CurrentItemIndex = view.CurrentItemIndex;
            }
        }

        /// <summary>
        /// Does nothing before the template exists; OnApplyTemplate calls it again.
        /// </summary>
        private void UpdateArrows()
        {
            if (leftBtn == null)
            {
                return;
            }

            // Both arrows are shown first, so an arrow collapsed at an earlier index comes back.
            leftBtn.Visibility = Visibility.Visible;
            rightBtn.Visibility = Visibility.Visible;
            // With 5 items, index 0 hides the left arrow, index 4 hides the right one, and indexes
            // 1 to 3 show both.
            if (CurrentItemIndex == 0)
            {
                leftBtn.Visibility = Visibility.Collapsed;
            }
            else if (CurrentItemIndex == ItemsSource.Count() - 1)
            {
                rightBtn.Visibility = Visibility.Collapsed;
            }
        }

        private static void OnItemsSourcePropertyChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var view = (FlipView)d;
            // If the index is already 0, the value does not change and its change callback does
            // not run.
            view.CurrentItemIndex = 0;
        }
    }
}
