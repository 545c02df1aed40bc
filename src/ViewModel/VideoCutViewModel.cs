/*
 * Lets the user trim a loaded video to a time range and then imports that range's frames into the
 * shared frame list. When the FFME player opens media, Media_MediaOpened resets the range to the
 * whole clip and hooks the position and state handlers. Those handlers keep playback inside the
 * range and track the resume point that PlayCommand uses. CutVideoCommond trims the clip and
 * extracts its frames on a worker thread, then adds them on the UI thread. On success or failure
 * it signals AutoReset and clears the Center waiting flag.
 */
using Common.Core;
using GIF.Client.Utility;
using GIF.Core.Model;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Unosquare.FFME;

namespace GIF.Client.ViewModel
{
    public class VideoCutViewModel : ViewModelBase
    {
        private bool showCutPanel;
        public bool ShowCutPanel
        {
            get { return showCutPanel; }
            set { Set(ref showCutPanel, value); }
        }
        /// <summary>
        /// Starts true, so the player is treated as playing until Media_MediaStateChanged first
        /// reports a Stop or Pause.
        /// </summary>
        private bool isPlaying = true;

        public bool IsPlaying
        {
            get { return isPlaying; }
            set { Set(ref isPlaying, value); }
        }

        private double endValue;
        public double EndValue
        {
            get { return endValue; }
            // Each change re-runs Check, so CanCutVideo always reflects the current range.
            set { Set(ref endValue, value); Check(); }

        }
        private double beginValue;
        public double BeginValue
        {
            get { return beginValue; }
            set { Set(ref beginValue, value); Check(); }
        }


        private TimeSpan naturalDuration;
        public TimeSpan NaturalDuration
        {
            get { return naturalDuration; }
            set { Set(ref naturalDuration, value); }
        }


        /// <summary>
        /// Backing field for CurrentPosition. Media_PositionChanged refreshes it and PlayCommand
        /// resumes from it.
        /// </summary>
        TimeSpan currentPosition = new TimeSpan(0);
        /// <summary>
        /// Allows a cut only when the range spans at most 60 seconds. For example, begin 10 and end
        /// 75 gives 65, so CanCutVideo becomes false.
        /// </summary>
        private void Check()
        {
            CanCutVideo = EndValue - BeginValue <= 60;
        }
        private bool canCutVideo;
        public bool CanCutVideo
        {
            get { return canCutVideo; }
            set { Set(ref canCutVideo, value); }
        }

        /// <summary>
        /// Applies the same range clamping as Media_PositionChanged but does not update
        /// CurrentPosition.
        /// </summary>
        internal async void PositionChangeAction(object sender, Unosquare.FFME.Common.PositionChangedEventArgs e)
        {
            if (MediaElement.Position > TimeSpan.FromSeconds(EndValue))
            {
                await MediaElement.Seek(TimeSpan.FromSeconds(BeginValue));
                await MediaElement.Stop();
            }
            else if (MediaElement.Position < TimeSpan.FromSeconds(BeginValue))
            {
                await MediaElement.Seek(TimeSpan.FromSeconds(BeginValue));
            }
        }

        private Unosquare.FFME.MediaElement m_MediaElement;
        public Unosquare.FFME.MediaElement MediaElement
        {
            get { return m_MediaElement; }
            set
            {
                Set(ref m_MediaElement, value);
            }
        }

        /// <summary>
        /// Supplied from outside this class and signalled once an import ends, whether it succeeds
        /// or fails.
        /// </summary>
        private AutoResetEvent autoReset;

        public AutoResetEvent AutoReset
        {
            get { return autoReset; }
            set { Set(ref autoReset, value); }
        }


        public void Media_MediaOpened(object sender, RoutedEventArgs e)
        {
            
            // Assumes the opened media reports a duration, because .Value is read without a check.
            NaturalDuration = MediaElement.NaturalDuration.Value;
            BeginValue = 0;
            // The long cast truncates the duration to whole seconds. A 12.7 s clip gets EndValue
            // 12, which differs from TotalSeconds, so a later cut runs even if the range is
            // untouched.
            EndValue = (long)(MediaElement.NaturalDuration.Value.TotalSeconds);
            // Handlers are removed before being added, so reopening media never registers them
            // twice.
            ShowCutPanel = true;
            (sender as MediaElement).MediaStateChanged -= Media_MediaStateChanged;
            (sender as MediaElement).MediaStateChanged += Media_MediaStateChanged;
            (sender as MediaElement).PositionChanged -= Media_PositionChanged;
            (sender as MediaElement).PositionChanged += Media_PositionChanged;
        }
        /// <summary>
        /// Keeps playback inside the selected range. Passing EndValue rewinds to BeginValue and
        /// stops, and a position before BeginValue jumps forward to it.
        /// </summary>
        internal async void Media_PositionChanged(object sender, Unosquare.FFME.Common.PositionChangedEventArgs e)
        {
            if (MediaElement.Position > TimeSpan.FromSeconds(EndValue))
            {
                await MediaElement.Seek(TimeSpan.FromSeconds(BeginValue));
                await MediaElement.Stop();
            }
            else if (MediaElement.Position < TimeSpan.FromSeconds(BeginValue))
            {
                await MediaElement.Seek(TimeSpan.FromSeconds(BeginValue));
            }
            // Records the clamped position so that PlayCommand can resume from it.
            CurrentPosition = MediaElement.Position;
        }
        
        public void Media_MediaStateChanged(object sender, Unosquare.FFME.Common.MediaStateChangedEventArgs e)
        {
            // Stop and Pause count as not playing, and every other state counts as playing.
            if (e.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Stop || e.MediaState == Unosquare.FFME.Common.MediaPlaybackState.Pause)
            {
                IsPlaying = false;
            }
            else
            {
                IsPlaying = true;
            }
        }

        /// <summary>
        /// Each read builds a new command. The source path is captured on the UI thread before the
        /// worker task starts.
        /// </summary>
        public RelayCommand CutVideoCommond
        {

            get
            {
                return new RelayCommand(() =>
                {
                    MediaElement.Stop();
                    ShowCutPanel = false;
                    App.Locator.Center.Waiting = true;
                    string sourcepath = MediaElement.Source.OriginalString;
                    Task.Run(() =>
                    {
                        // The clip is cut only when the range differs from the full clip.
                        // sourcepath is passed by ref, so the helper can point the later import at
                        // another file.
                        if (BeginValue != 0 || EndValue != MediaElement.NaturalDuration.Value.TotalSeconds)
                        {
                            CmdVideoCutHelper.RunVideoCut(sourcepath, TimeSpan.FromSeconds(BeginValue), TimeSpan.FromSeconds(EndValue), GifHelper.VideoPath, ref sourcepath);
                        }
                        // Frames are extracted into a new folder with a GUID name, so repeated
                        // imports do not collide.
                        List<FrameInfo> frames = GifHelper.ImportFromVideo(sourcepath, Path.Combine(GifHelper.EncoderImagePath,Guid.NewGuid().ToString()));
                        foreach (var item in frames)
                        {
                            string reduceImagePath = Path.Combine(GifHelper.ReduceImagePath, Guid.NewGuid().ToString() + ".png");
                            // A frame gets a thumbnail path only when the 80x65 reduction reports
                            // success.
                            if (ImageHelper.GetReducedImage(item.Path,reduceImagePath,80,65))
                            {
                                item.ReduceImagePath = reduceImagePath;
                            }
                        }
                        // The existing frame count is read here and becomes the starting Id for
                        // the new frames.
                        int index = App.Locator.Bottom.FrameInfoModels.Count;
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            
                            // When frames already exist, every new frame takes the largest
                            // existing Delay.
                            if (index > 0)
                            {
                                int delay = App.Locator.Bottom.FrameInfoModels.OrderByDescending(f=>f.Delay).ToList()[0].Delay;
                                foreach (var item in frames)
                                {
                                    item.Delay = delay;
                                }
                            }
                            foreach (var item in frames)
                            {
                                // Caps the list at 300 frames. With 295 existing frames and 10 new
                                // ones, Ids 296 to 300 are added, the sixth frame gives 301, and
                                // the reminder dialog ends the loop.
                                if (++index <= 300)
                                {
                                    var val = new Model.FrameInfoModel() { Id = index, Delay = item.Delay, CurrentDelay = item.Delay, Path = item.Path, ReduceImagePath = item.ReduceImagePath, Name = item.Name, OriginHeight = item.OriginHeight, OriginWidth = item.OriginWidth };
                                    App.Locator.Bottom.FrameInfoModels.Add(val);
                                }
                                else
                                {
                                    View.CustomDialog remindDialog = new View.CustomDialog(LanguageHelper.GetValue("TooManyFiles"), LanguageHelper.GetValue("TooManyFilesRemind"), false)
                                    {
                                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                                        Owner = Application.Current.MainWindow
                                    };
                                    remindDialog.ShowDialog();
                                    break;
                                }
                            }

                            App.Locator.Bottom.UpdateEnabled();
                            // Releases whichever thread waits on AutoReset, after the frames have
                            // been added.
                            AutoReset?.Set();
                            App.Locator.Center.Waiting = false;
                        });
                    }).ContinueWith(task => Application.Current.Dispatcher.Invoke(() =>
                    {
                        // A failed cut or import warns as a video that cannot be opened does, then
                        // lets the waiting import go on.
                        new View.CustomDialog(LanguageHelper.GetValue("ValideFile"), LanguageHelper.GetValue("ValideFileRemind"), false)
                        {
                            // Runs only when the worker task faults. That includes exceptions
                            // thrown inside the dispatcher block, which Invoke passes back to the
                            // task.
                            WindowStartupLocation = WindowStartupLocation.CenterOwner,
                            Owner = Application.Current.MainWindow
                        }.ShowDialog();
                        AutoReset?.Set();
                        App.Locator.Center.Waiting = false;
                    }), TaskContinuationOptions.OnlyOnFaulted);
                });
            }
        }

        /// <summary>
        /// Holds the resume point that PlayCommand seeks to before playing.
        /// </summary>
        public TimeSpan CurrentPosition
        {
            get { return currentPosition; }
            set { Set(ref currentPosition, value); }
        }

        public RelayCommand PlayCommand
        {
            get { return new RelayCommand(async() => {
                // After a stop, playback restarts from BeginValue when the saved position is
                // within 0.2 s of EndValue. With begin 5, end 20 and a saved position of 19.9 s,
                // 19.9 ≥ 19.8, so playback restarts at 5.
                if (MediaElement.MediaState==Unosquare.FFME.Common.MediaPlaybackState.Stop)
                {
                    if (CurrentPosition.TotalSeconds >= EndValue - 0.2)
                    {
                        CurrentPosition = TimeSpan.FromSeconds(BeginValue);
                    }
                    await MediaElement.Seek(CurrentPosition);
                }
                else if(MediaElement.Position!=CurrentPosition)
                {
                    // In any other state, a seek happens only when the player has drifted from the
                    // saved position.
                    await MediaElement.Seek(CurrentPosition);
                }
                await MediaElement.Play();
            }); }
        }
    }
}
