/*
 * Plays a source video for trimming. The constructor builds an FFME MediaElement in code and gives
 * it to both customCut and App.Locator.Video. It routes the element's state and position events to
 * that view model, then opens and plays the file. When the media opens, the view model receives
 * the duration and a full-length range; when it fails, a dialog is shown and the AutoResetEvent is
 * signalled. Dragging the play slider's thumb pauses playback on press and remembers the prior
 * state. On release it seeks to the slider value and resumes only if the video had been playing.
 */
using GIF.Client.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using Point = System.Windows.Point;
using Common.Core;
using Unosquare.FFME.Common;
using System.Diagnostics;
using System.Threading;
using GIF.Client.View.Controls;

namespace GIF.Client.View
{
    /// <summary>
    /// VideoCut.xaml 的交互逻辑
    /// </summary>
    public partial class VideoCut : UserControl
    {
        #region Init

        Unosquare.FFME.MediaElement media;
        /// <summary>
        /// Playback state captured when a thumb drag starts, read again when the thumb is released.
        /// </summary>
        Unosquare.FFME.Common.MediaPlaybackState state;

        public VideoCut(string sourcePath, AutoResetEvent resetEvent)
        {
         

            InitializeComponent();

            // Stored on the view model so that the failure handler, and any other holder of the
            // view model, can signal it.
            App.Locator.Video.AutoReset = resetEvent;

            media = new Unosquare.FFME.MediaElement();
            customCut.LoadData(media);
            media.Name = "Media";

            // LoadedBehavior is set to Play, and media.Play() is also called explicitly after
            // Open.
            media.LoadedBehavior = Unosquare.FFME.Common.MediaPlaybackState.Play;
            media.MediaFailed += Media_MediaFailed;
            media.MediaStateChanged += App.Locator.Video.Media_MediaStateChanged;
            media.PositionChanged += App.Locator.Video.Media_PositionChanged;
            media.MediaOpened += Media_MediaOpened;
            App.Locator.Video.MediaElement = media;

            grid.Children.Add(media);

            // The async delegate returns at its first await, so the constructor finishes without
            // waiting for the open and play to complete.
            this.Dispatcher.Invoke(async () =>
            {
                await media.Open(new Uri(sourcePath));
                await media.Play();


            });

        }

     
        private void Media_MediaOpened(object sender, MediaOpenedEventArgs e)
        {
            // The range starts as the whole clip. EndValue drops the fractional seconds, so a
            // 12.7-second video ends at 12.
            App.Locator.Video.NaturalDuration = media.NaturalDuration.Value;
            App.Locator.Video.BeginValue = 0;
            App.Locator.Video.EndValue = (long)media.NaturalDuration.Value.TotalSeconds;
            // The cut panel is only shown once the duration is known.
            App.Locator.Video.ShowCutPanel = true;
          
        }


        public void Media_MediaFailed(object sender, MediaFailedEventArgs e)
        {
            // ShowDialog blocks until the user closes the localized warning. The AutoResetEvent is
            // signalled only after that, so the waiting code resumes after the user has seen the
            // warning.
            CustomDialog warningDialog = new CustomDialog(LanguageHelper.GetValue("ValideFile"), LanguageHelper.GetValue("ValideFileRemind"), false);
            warningDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
            warningDialog.Owner = Application.Current.MainWindow;
            warningDialog.ShowDialog();
            App.Locator.Video.AutoReset?.Set();
        }



        #endregion
        #region Method


        private void FragMentPicker_CustomSliderLeft_ValueChanged(object sender, RoutedEventArgs e)
        {
            FactoryControl.FragMentPicker picker = sender as FactoryControl.FragMentPicker;
            // Clamps the value into the picker's range. With BeginValue 5 and EndValue 20, a value
            // of 25 becomes 20 and a value of 2 becomes 5.
            if (picker.Value < picker.BeginValue)
                picker.Value = picker.BeginValue;
            else if (picker.Value > picker.EndValue)
                picker.Value = picker.EndValue;
        }

        private void FragMentPicker_CustomSliderRight_ValueChanged(object sender, RoutedEventArgs e)
        {
            FactoryControl.FragMentPicker picker = sender as FactoryControl.FragMentPicker;
            // Same clamp as the left handler.
            if (picker.Value < picker.BeginValue)
                picker.Value = picker.BeginValue;
            else if (picker.Value > picker.EndValue)
                picker.Value = picker.EndValue;
        }


        private void MediaFragmentPicker_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MediaFragmentPicker_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
        }

        private async void btnPlay_Click(object sender, RoutedEventArgs e)
        {
          
        }

        private async void btnStop_Click(object sender, RoutedEventArgs e)
        {
            await media.Pause();
        }

   

        #endregion

        bool isCursorMove = false;
        private void PlayCustomSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {

            // ActualThumb may be null until the slider's template is applied, so hooking is
            // retried on each size change. Removing before adding keeps each handler attached only
            // once.
            PlayCustomSlider.ClipSlider();
            if (PlayCustomSlider.ActualThumb != null)
            {
                PlayCustomSlider.ActualThumb.PreviewMouseDown -= ActualThumb_PreviewMouseDown;
                PlayCustomSlider.ActualThumb.PreviewMouseDown += ActualThumb_PreviewMouseDown;
                PlayCustomSlider.ActualThumb.PreviewMouseUp -= ActualThumb_PreviewMouseUp;
                PlayCustomSlider.ActualThumb.PreviewMouseUp += ActualThumb_PreviewMouseUp;
                PlayCustomSlider.ActualThumb.MouseMove -= ActualThumb_MouseMove;
                PlayCustomSlider.ActualThumb.MouseMove += ActualThumb_MouseMove;

            }
        }

        private async void ActualThumb_MouseMove(object sender, MouseEventArgs e)
        {
        }

        private async void ActualThumb_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            // Uses the state captured at press time, because the press handler paused the media
            // and its current state would no longer show playing.
            if (state == MediaPlaybackState.Play)
            {
                var media = App.Locator.Video.MediaElement;
               // CurrentValue is taken as seconds. The element comes from the view model, where
               // the constructor stored it.
               await media.Seek(TimeSpan.FromSeconds(PlayCustomSlider.CurrentValue));
                await media.Play();
            }
            isCursorMove = false;
            watch?.Stop();
        }
        Stopwatch watch = new Stopwatch();
        private async void ActualThumb_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            isCursorMove = true;
            watch?.Start();
            // The state must be captured before pausing so that the release handler knows whether
            // to resume.
            state =App.Locator.Video.MediaElement.MediaState  ;
            if (state == MediaPlaybackState.Play)
            {
                await App.Locator.Video.MediaElement.Pause();
            }
        }
    }
}
