using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Resources;
using Unosquare.FFME;
using FactoryControl;
using GIF.Client.Utility;
using System.Threading;
using Unosquare.FFME.Common;
using System.Windows.Media.Animation;
using Common.Core;
using CommonServiceLocator;

namespace GIF.Client.View
{
    public partial class VideoCut : UserControl
    {
        Unosquare.FFME.MediaElement media;
        System.Diagnostics.Stopwatch watch = new();
        Unosquare.FFME.Common.MediaPlaybackState state;
        bool isCursorMove;

        /// <summary>
        /// Builds the FFME player in code and hands it, with resetEvent, to App.Locator.Video,
        /// whose handlers follow its state and position.
        /// </summary>
        public VideoCut(string sourcePath, AutoResetEvent resetEvent)
        {
            InitializeComponent();

            App.Locator.Video.AutoReset = resetEvent;

            media = new Unosquare.FFME.MediaElement();
            media.Name = "Media";
            media.LoadedBehavior = Unosquare.FFME.Common.MediaPlaybackState.Play;
            media.MediaFailed += Media_MediaFailed;
            media.MediaStateChanged += App.Locator.Video.Media_MediaStateChanged;
            media.PositionChanged += App.Locator.Video.Media_PositionChanged;
            media.MediaOpened += Media_MediaOpened;
            App.Locator.Video.MediaElement = media;

            grid.Children.Add(media);

            // The constructor does not wait for the media to open or play.
            Dispatcher.Invoke(async () =>
            {
                await media.Open(new Uri(sourcePath));
                await media.Play();
            });
        }
        private void Media_MediaOpened(object? sender, MediaOpenedEventArgs e)
        {
            // NaturalDuration must have a value once opened, or Value throws.
            App.Locator.Video.NaturalDuration = media.NaturalDuration!.Value;
            App.Locator.Video.BeginValue = 0;
            // The end is truncated to whole seconds: 12.8 s gives 12.
            App.Locator.Video.EndValue = (long)media.NaturalDuration!.Value.TotalSeconds;
            App.Locator.Video.ShowCutPanel = true;
        }
        /// <summary>
        /// Shows a modal message, then sets the reset event, so a waiting thread resumes only after
        /// the user closes the dialog.
        /// </summary>
        public void Media_MediaFailed(object? sender, MediaFailedEventArgs e)
        {
            new CustomDialog(LanguageHelper.GetValue("ValideFile"), LanguageHelper.GetValue("ValideFileRemind"), false)
            {
                WindowStartupLocation = WindowStartupLocation.CenterOwner,
                Owner = Application.Current.MainWindow,
            }.ShowDialog();
            App.Locator.Video.AutoReset?.Set();
        }

        /// <summary>
        /// Keeps Value within BeginValue to EndValue; the right slider handler does the same.
        /// </summary>
        private void FragMentPicker_CustomSliderLeft_ValueChanged(object sender, RoutedEventArgs e)
        {
            var fragMentPicker = sender as FragMentPicker;
            if (fragMentPicker!.Value < fragMentPicker.BeginValue)
            {
                fragMentPicker.Value = fragMentPicker.BeginValue;
            }
            else if (fragMentPicker.Value > fragMentPicker.EndValue)
            {
                fragMentPicker.Value = fragMentPicker.EndValue;
            }
        }

        private void FragMentPicker_CustomSliderRight_ValueChanged(object sender, RoutedEventArgs e)
        {
            var fragMentPicker = sender as FragMentPicker;
            if (fragMentPicker!.Value < fragMentPicker.BeginValue)
            {
                fragMentPicker.Value = fragMentPicker.BeginValue;
            }
            else if (fragMentPicker.Value > fragMentPicker.EndValue)
            {
                fragMentPicker.Value = fragMentPicker.EndValue;
            }
        }

        private void MediaFragmentPicker_PrevieswMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void MediaFragmentPicker_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {

        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private async void btnPlay_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private async void btnStop_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            await media.Pause();
        }

        /// <summary>
        /// Runs on every resize; removing each handler before adding it keeps exactly one
        /// subscription per thumb event.
        /// </summary>
        private void PlayCustomSlider_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            PlayCustomSlider.ClipSlider();
            if (PlayCustomSlider.ActualThumb != null)
            {
                PlayCustomSlider.ActualThumb.PreviewMouseDown -= ActualThum_PreviewMouseDown;
                PlayCustomSlider.ActualThumb.PreviewMouseDown += ActualThum_PreviewMouseDown;
                PlayCustomSlider.ActualThumb.PreviewMouseUp -= ActualThum_PreviewMouseUp;
                PlayCustomSlider.ActualThumb.PreviewMouseUp += ActualThum_PreviewMouseUp;

                PlayCustomSlider.ActualThumb.MouseMove -= ActualThumb_MouseMove;
                PlayCustomSlider.ActualThumb.MouseMove += ActualThumb_MouseMove;
            }
        }

        private async void ActualThumb_MouseMove(object sender, MouseEventArgs e)
        {
        }

        /// <summary>
        /// Resumes only if the media was playing when the thumb was pressed, seeking first to the
        /// slider position in seconds.
        /// </summary>
        private async void ActualThum_PreviewMouseUp(object sender, MouseButtonEventArgs e)
        {
            if (state == Unosquare.FFME.Common.MediaPlaybackState.Play)
            {
                Unosquare.FFME.MediaElement media = App.Locator.Video.MediaElement;
                await media.Seek(TimeSpan.FromSeconds(PlayCustomSlider.CurrentValue));
                await media.Play();
            }

            isCursorMove = false;
            watch?.Stop();
        }

        /// <summary>
        /// The state is read before pausing so the release handler knows whether to resume.
        /// </summary>
        private async void ActualThum_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {

            isCursorMove = true;
            watch?.Start();

            state = App.Locator.Video.MediaElement.MediaState;

            if (state == Unosquare.FFME.Common.MediaPlaybackState.Play)
            {
                await App.Locator.Video.MediaElement.Pause();
            }
        }
    }
}
