/*
 * Scrolls the content one whole viewport at a time, where the viewport is the width or the height
 * depending on Orientation. Setting CurrentItemIndex turns the index into an offset and animates
 * one of two private dependency properties toward it. Each property's change callback passes the
 * animated value to ScrollInfo, which scrolls the content. A size change jumps straight to the
 * offset for the new size. Mouse-wheel and key input are swallowed, so only CurrentItemIndex moves
 * the view.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

using System.Windows.Media.Animation;

namespace Zenvitor.ZenneVex.Controls
{
    class AnimatedItemsScrollViewer : ScrollViewer
    {
        /// <summary>
        /// Index of the item now in view; CalcCurrentOffset multiplies it by the viewport size.
        /// </summary>
        int currentItemIdx = 0;

        public AnimatedItemsScrollViewer()
        {
            SizeChanged += this.OnSizeChanged;
            PreviewMouseWheel += this.OnPreviewMouseWheel;
        }
        /// <summary>
        /// Picks the axis for both the offset (width or height) and the property that gets
        /// animated; defaults to Horizontal.
        /// </summary>
        public Orientation Orientation
        {
            get { return (Orientation)GetValue(OrientationProperty); }
            set { SetValue(OrientationProperty, value); }
        }
        public static readonly DependencyProperty OrientationProperty =
            DependencyProperty.Register("Orientation", typeof(Orientation), typeof(AnimatedItemsScrollViewer),
                new PropertyMetadata(Orientation.Horizontal));

        /// <summary>
        /// Only a step of exactly one item animates; any larger jump, or setting the same index
        /// again (delta 0), snaps to the offset with no transition.
        /// </summary>
        public int CurrentItemIndex
        {
            get { return currentItemIdx; }
            set
            {
                var delta = Math.Abs(value - currentItemIdx);
                currentItemIdx = value;
                this.AdjustCurrentItemIdx(delta == 1);
            }
        }


        /// <summary>
        /// Marking the wheel event handled keeps the base ScrollViewer from scrolling by wheel, so
        /// the view never stops between items.
        /// </summary>
        private void OnPreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
            e.Handled = true;
        }

        /// <summary>
        /// Without this, a resize would leave the old offset, which no longer lines up with item
        /// boundaries; the jump is not animated.
        /// </summary>
        private void OnSizeChanged(object sender, SizeChangedEventArgs e)
        {
            AdjustCurrentItemIdx(false);
        }

        /// <summary>
        /// For example, with a horizontal ActualWidth of 800 and CurrentItemIndex 3, the offset is
        /// 2400.
        /// </summary>
        private double CalcCurrentOffset()
        {
            return (Orientation == Orientation.Horizontal
                ? this.ActualWidth : this.ActualHeight) * this.CurrentItemIndex;
        }

        private void AdjustCurrentItemIdx(bool animate)
        {
            var offset = CalcCurrentOffset();
            {
                var animation = new DoubleAnimationUsingKeyFrames();
                // A zero duration makes the single key frame apply at once, so the same code path
                // serves both the jump and the animated case.
                int durationMS = animate ? 500 : 0;
                // KeySpline (0.5, 0, 0.5, 1) eases the 500 ms move in and out; the animation holds
                // its end value once it finishes.
                animation.Duration = TimeSpan.FromMilliseconds(durationMS); animation.KeyFrames.Add(
                     new SplineDoubleKeyFrame(offset, KeyTime.FromTimeSpan(TimeSpan.FromMilliseconds(durationMS)), new KeySpline(0.5, 0, 0.5, 1.0)));
                // Starting a new animation on the property replaces the one that is running, so
                // quick successive steps retarget from the current value.
                BeginAnimation((Orientation == Orientation.Horizontal
                    ? HorizontalScrollOffsetProperty : VerticalScrollOffsetProperty), animation);
            }
        }

        /// <summary>
        /// The empty override skips the base key handling, so arrow and page keys do not scroll.
        /// </summary>
        protected override void OnKeyDown(KeyEventArgs e)
        {
        }

        internal double VerticalScrollOffset
        {
            get { return (double)GetValue(VerticalScrollOffsetProperty); }
            set { SetValue(VerticalScrollOffsetProperty, value); }
        }

        // Using a DependencyProperty as the backing store for ScrollOffsetProperty.  This enables animation, styling, binding, etc...
        internal static readonly DependencyProperty VerticalScrollOffsetProperty =
            DependencyProperty.Register("VerticalScrollOffset", typeof(double), typeof(AnimatedItemsScrollViewer),
                new PropertyMetadata((double)0, OnVerticalScrollOffsetChanged));

        /// <summary>
        /// Lets an animation drive scrolling: each animated value is passed to ScrollInfo through
        /// the VerticalOffset setter.
        /// </summary>
        private static void OnVerticalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AnimatedItemsScrollViewer).VerticalOffset = (double)e.NewValue;
        }


        internal double HorizontalScrollOffset
        {
            get { return (double)GetValue(HorizontalScrollOffsetProperty); }
            set { SetValue(HorizontalScrollOffsetProperty, value); }
        }
        internal static readonly DependencyProperty HorizontalScrollOffsetProperty =
           DependencyProperty.Register("HorizontalScrollOffset", typeof(double), typeof(AnimatedItemsScrollViewer),
               new PropertyMetadata((double)0, OnHorizontalScrollOffsetChanged));
        /// <summary>
        /// Horizontal counterpart of OnVerticalScrollOffsetChanged.
        /// </summary>
        private static void OnHorizontalScrollOffsetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            (d as AnimatedItemsScrollViewer).HorizontalOffset = (double)e.NewValue;
        }

        /// <summary>
        /// Hides the read-only base property with a settable one that scrolls through ScrollInfo.
        /// </summary>
        public double HorizontalOffset
        {
            get { return ScrollInfo.HorizontalOffset; }
            set { ScrollInfo.SetHorizontalOffset(value); }
        }

        public double VerticalOffset
        {
            get { return ScrollInfo.VerticalOffset; }
            set { ScrollInfo.SetVerticalOffset(value); }
        }
    }
}
