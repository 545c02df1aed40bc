/*
 * Lets the user pick a start and end time on a video with two sliders and draws the chosen span as
 * a rectangle over a grid. LoadData attaches an FFME MediaElement. When its media opens, the
 * duration in seconds becomes the sliders' scale, and every slider change or resize lays out the
 * grid columns again through ApplyValuesChanges. A move that ApplyValuesChanges rejects is undone
 * and its thumb drag cancelled. Each time playback stops it restarts from the start slider.
 */
using GIF.Client.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using Unosquare.FFME;
using Unosquare.FFME.Common;
using static GIF.Client.Utility.TreeVisualHelper;

namespace GIF.Client.View
{
    /// <summary>
    /// CustomCut.xaml 的交互逻辑
    /// </summary>
    public partial class CustomCut : UserControl
    {
        /// <summary>
        /// 视频总长度
        /// </summary>
        private double Maximum=0;

        private Thumb thumbLeft;

        private Thumb thumbRight;

        private Unosquare.FFME.MediaElement mediaElement;

        /// <summary>
        /// Set while a handler puts a slider back, so that change is not checked again.
        /// </summary>
        private bool restoring;

        public CustomCut()
        {
            InitializeComponent();

            this.Loaded += CustomCut_Loaded;
            this.SizeChanged += CustomCut_SizeChanged;
        }

        private void CustomCut_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            ApplyValuesChanges();
        }

        private void CustomCut_Loaded(object sender, RoutedEventArgs e)
        {
            // The thumbs sit in each slider's template track, so they can only be read after
            // loading; they are needed to cancel a rejected drag.
            var leftTrack = SliderLeft.Template.FindName("PART_Track", SliderLeft) as Track;
            var rightTrack = SliderRight.Template.FindName("PART_Track", SliderRight) as Track;
            thumbLeft = leftTrack.Thumb;
            thumbRight = rightTrack.Thumb;
        }

        public void LoadData(Unosquare.FFME.MediaElement media)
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
            Maximum = mediaElement.NaturalDuration.Value.TotalSeconds;
            ApplyValuesChanges();
        }

        /// <summary>
        /// Maps slider seconds to pixels across the grid's width: with width 500, duration 100 s,
        /// left 20 and right 60, the columns are 100 and 200 pixels. It returns false and changes
        /// nothing before media is open, before the sliders exist, when right maps to 0, or when
        /// the span is under 10 pixels (right 21 gives 5).
        /// </summary>
        private bool ApplyValuesChanges()
        {
            if (Maximum == 0)
                return false;
            if (SliderLeft == null ||
                 SliderRight == null)
                return false;

            double left = SliderLeft.Value;
            double right = SliderRight.Value;

            double leftColumnWidth = grid.ActualWidth * (left / Maximum);
            double rightColumnWidth = grid.ActualWidth * (right / Maximum);

            double rightMarginLeft = rightColumnWidth - leftColumnWidth;

            if (rightColumnWidth == 0 || rightMarginLeft < 10)
            {
                return false;
            }
            Rectangle.Width = rightMarginLeft;

            GridLayout.ColumnDefinitions[0].Width = new GridLength(leftColumnWidth);
            GridLayout.ColumnDefinitions[1].Width = new GridLength(rightMarginLeft);
            return true;
        }

        private async void Media_MediaStateChanged(object sender, MediaStateChangedEventArgs e)
        {
            // Seeking to the start slider and playing again on stop makes playback loop over the
            // selected range.
            if (mediaElement != null && mediaElement.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Stop)
            {
                mediaElement.Position = TimeSpan.FromSeconds(SliderLeft.Value);
                await mediaElement.Play();
            }
        }

        private void SliderLeft_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            // Setting Value raises ValueChanged again, so restoring skips the check for the
            // reverted value. Until media opens, every move is reverted because ApplyValuesChanges
            // returns false.
            if (!restoring && !ApplyValuesChanges())
            {
                if (thumbLeft != null)
                {
                    thumbLeft.CancelDrag();
                }
                restoring = true;
                SliderLeft.Value = e.OldValue;
                restoring = false;
            }

            startText.Text=TimeSpan.FromSeconds(SliderLeft.Value).ToString(@"hh\:mm\:ss");
        }

        private void SliderRight_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (!restoring && !ApplyValuesChanges())
            {
                if (thumbRight != null)
                {
                    thumbRight.CancelDrag();
                }
                restoring = true;
                SliderRight.Value = e.OldValue;
                restoring = false;
            }

            endText.Text = TimeSpan.FromSeconds(SliderRight.Value).ToString(@"hh\:mm\:ss");
        }
    }
}
