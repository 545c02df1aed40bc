using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Shapes;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using MediaElement = Unosquare.FFME.MediaElement;

namespace GIF.Client.View
{
    /// <summary>
    /// CustomCut.xaml 的交互逻辑
    /// </summary>
    public partial class CustomCut : UserControl
    {
        private Thumb thumbLeft;
        private Thumb thumbRight;
        private MediaElement mediaElement;
        private double Maximum = 0;

        public CustomCut()
        {
            InitializeComponent();
            Loaded += CustomCut_Loaded;
            SizeChanged += CustomCut_SizeChanged;
        }

        private void CustomCut_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            AppleValuesChanges();
        }

        private void CustomCut_Loaded(object sender, RoutedEventArgs e)
        {
            // get the slider thumb
            Track trackLeft = SliderLeft.Template.FindName("PART_Track", SliderLeft) as Track;
            Track trackRight = SliderRight.Template.FindName("PART_Track", SliderRight) as Track;
            thumbLeft = trackLeft.Thumb;
            thumbRight = trackRight.Thumb;
        }

        /// <summary>
        /// 加载数据
        /// </summary>
        /// <param name="media"></param>
        public void LoadData(MediaElement media)
        {
            mediaElement = media;
            media.MediaStateChanged += Media_MediaStateChanged;
            media.MediaOpened += Media_MediaOpened;
            media.PositionChanged += Media_PositionChanged;
        }

        private async void Media_PositionChanged(object sender, PositionChangedEventArgs e)
        {
        }

        private void Media_MediaOpened(object sender, MediaOpenedEventArgs e)
        {
            AppleValuesChanges();
        }

        private bool AppleValuesChanges()
        {
            // A zero Maximum would divide by zero, so the layout is left as it is.
            if(Maximum == 0)
            {
                return false;
            }

            if (SliderLeft == null || SliderRight == null)
                return false;

            double left = SliderLeft.Value;
            double right = SliderRight.Value;

            //  计算宽度
            double width = grid.ActualWidth * (left / Maximum);
            double realWdith = grid.ActualWidth * (right / Maximum);

            double sub = realWdith - width;
            // A right value of zero, or a range narrower than 10 px, is rejected. This also stops
            // the right end from crossing the left.
            if (realWdith == 0 || sub < 10)
                return false;

            Rectangle.Width = sub;

            //  left
            GridLayout.ColumnDefinitions[0].Width = new GridLength(width);
            //  right
            GridLayout.ColumnDefinitions[1].Width = new GridLength(sub);

            return true;
        }

        private async void Media_MediaStateChanged(object sender, Unosquare.FFME.Common.MediaStateChangedEventArgs e)
        {
            // When playback stops, it restarts from the start slider, in seconds, so the clip
            // loops over the trimmed range.
            if (mediaElement != null && mediaElement.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Stop)
            {
                mediaElement.Position = TimeSpan.FromSeconds(SliderLeft.Value);
                await mediaElement.Play();
            }
        }

        private void SliderLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (AppleValuesChanges() == false)
            {
                // The drag ends before the old value is restored, so the thumb stops pushing the
                // rejected value. Restoring the value re-enters this handler.
                if (thumbLeft != null)
                    thumbLeft.CancelDrag();

                SliderLeft.Value = e.OldValue;
            }

            // The slider value is in seconds and is shown as hh:mm:ss.
            startText.Text = TimeSpan.FromSeconds(SliderLeft.Value).ToString(@"hh\:mm\:ss");
        }

        private void SliderRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (AppleValuesChanges() == false)
            {
                if (thumbRight != null)
                    thumbRight.CancelDrag();

                SliderRight.Value = e.OldValue;
            }

            endText.Text = TimeSpan.FromSeconds(SliderRight.Value).ToString(@"hh\:mm\:ss");
        }
    }
}
