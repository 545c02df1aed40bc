// Stand-in for the FFME video player library (Unosquare.FFME): it shows no picture; it reads the clip length
// from ffmpeg.exe and moves the position on a timer while playing.
using System;
using System.Diagnostics;
using System.Globalization;
using System.Text.RegularExpressions;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Threading;
using FFmpeg.AutoGen;
using Unosquare.FFME.Common;

namespace FFmpeg.AutoGen
{
    /// <summary>
    /// Which FFmpeg libraries to load.
    /// </summary>
    public enum FFmpegLoadMode
    {
        /// <summary>
        /// All libraries.
        /// </summary>
        FullFeatures
    }
}

namespace Unosquare.FFME.Common
{
    /// <summary>
    /// Playback state of a media element.
    /// </summary>
    public enum MediaPlaybackState
    {
        /// <summary>
        /// Stopped at position zero (also before a clip is open).
        /// </summary>
        Stop,
        /// <summary>
        /// Playing.
        /// </summary>
        Play,
        /// <summary>
        /// Paused at the current position.
        /// </summary>
        Pause
    }

    /// <summary>
    /// Raised when a clip has been opened.
    /// </summary>
    public class MediaOpenedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when a clip cannot be opened.
    /// </summary>
    public class MediaFailedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when the position changes.
    /// </summary>
    public class PositionChangedEventArgs : EventArgs
    {
    }

    /// <summary>
    /// Raised when the playback state changes.
    /// </summary>
    public class MediaStateChangedEventArgs : EventArgs
    {
        /// <summary>
        /// The new state.
        /// </summary>
        public MediaPlaybackState MediaState { get; }

        /// <summary>
        /// Carries the new state.
        /// </summary>
        public MediaStateChangedEventArgs(MediaPlaybackState mediaState)
        {
            MediaState = mediaState;
        }
    }
}

namespace Unosquare.FFME
{
    /// <summary>
    /// FFmpeg settings of the player.
    /// </summary>
    public static class Library
    {
        /// <summary>
        /// Folder of the FFmpeg binaries.
        /// </summary>
        public static string FFmpegDirectory { get; set; }

        /// <summary>
        /// Which libraries to load.
        /// </summary>
        public static FFmpegLoadMode FFmpegLoadModeFlags { get; set; }

        /// <summary>
        /// Whether video is rendered on its own thread.
        /// </summary>
        public static bool EnableWpfMultiThreadedVideo { get; set; }

        /// <summary>
        /// Loads FFmpeg; nothing to load here.
        /// </summary>
        public static void LoadFFmpeg()
        {
        }

        /// <summary>
        /// Loads FFmpeg asynchronously; nothing to load here.
        /// </summary>
        public static Task LoadFFmpegAsync()
        {
            return Task.FromResult(true);
        }
    }

    /// <summary>
    /// A video player without a picture: it knows the clip length and a playback position.
    /// </summary>
    public class MediaElement : FrameworkElement
    {
        private readonly DispatcherTimer timer = new DispatcherTimer { Interval = TimeSpan.FromMilliseconds(100) };
        private TimeSpan position;

        /// <summary>
        /// Starts the timer that advances the position while playing.
        /// </summary>
        public MediaElement()
        {
            timer.Tick += (s, e) =>
            {
                Position += timer.Interval;
                if (MediaState == MediaPlaybackState.Play && position >= NaturalDuration)
                {
                    Stop();
                }
            };
        }

        /// <summary>
        /// State entered once a clip is opened (Play starts playing).
        /// </summary>
        public MediaPlaybackState LoadedBehavior { get; set; }

        /// <summary>
        /// Current playback state.
        /// </summary>
        public MediaPlaybackState MediaState { get; private set; }

        /// <summary>
        /// The open clip, or null.
        /// </summary>
        public Uri Source { get; private set; }

        /// <summary>
        /// Length of the open clip, or null if none is open.
        /// </summary>
        public TimeSpan? NaturalDuration { get; private set; }

        /// <summary>
        /// Playback position, kept within the clip; a change raises PositionChanged.
        /// </summary>
        public TimeSpan Position
        {
            get { return position; }
            set
            {
                var max = NaturalDuration ?? TimeSpan.Zero;
                value = value < TimeSpan.Zero ? TimeSpan.Zero : value > max ? max : value;
                if (value != position)
                {
                    position = value;
                    PositionChanged?.Invoke(this, new PositionChangedEventArgs());
                }
            }
        }

        /// <summary>
        /// Raised after Open succeeds.
        /// </summary>
        public event EventHandler<MediaOpenedEventArgs> MediaOpened;

        /// <summary>
        /// Raised when Open finds no clip length.
        /// </summary>
        public event EventHandler<MediaFailedEventArgs> MediaFailed;

        /// <summary>
        /// Raised when MediaState changes.
        /// </summary>
        public event EventHandler<MediaStateChangedEventArgs> MediaStateChanged;

        /// <summary>
        /// Raised when Position changes.
        /// </summary>
        public event EventHandler<PositionChangedEventArgs> PositionChanged;

        /// <summary>
        /// Opens a clip: reads its length, then raises MediaOpened (and plays if LoadedBehavior is Play),
        /// or raises MediaFailed and returns false.
        /// </summary>
        public async Task<bool> Open(Uri source)
        {
            await Stop();
            Source = source;
            NaturalDuration = await Task.Run(() => ReadDuration(source));
            if (NaturalDuration == null)
            {
                MediaFailed?.Invoke(this, new MediaFailedEventArgs());
                return false;
            }
            MediaOpened?.Invoke(this, new MediaOpenedEventArgs());
            if (LoadedBehavior == MediaPlaybackState.Play)
            {
                await Play();
            }
            return true;
        }

        /// <summary>
        /// Plays from the current position; false if no clip is open.
        /// </summary>
        public Task<bool> Play()
        {
            if (NaturalDuration == null)
                return Task.FromResult(false);
            timer.Start();
            SetState(MediaPlaybackState.Play);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Pauses at the current position; false if no clip is open.
        /// </summary>
        public Task<bool> Pause()
        {
            if (NaturalDuration == null)
                return Task.FromResult(false);
            timer.Stop();
            SetState(MediaPlaybackState.Pause);
            return Task.FromResult(true);
        }

        /// <summary>
        /// Stops and moves the position to zero.
        /// </summary>
        public Task<bool> Stop()
        {
            timer.Stop();
            Position = TimeSpan.Zero;
            SetState(MediaPlaybackState.Stop);
            return Task.FromResult(NaturalDuration != null);
        }

        /// <summary>
        /// Moves the position; false if no clip is open.
        /// </summary>
        public Task<bool> Seek(TimeSpan target)
        {
            Position = target;
            return Task.FromResult(NaturalDuration != null);
        }

        private void SetState(MediaPlaybackState state)
        {
            if (MediaState == state)
                return;
            MediaState = state;
            MediaStateChanged?.Invoke(this, new MediaStateChangedEventArgs(state));
        }

        /// <summary>
        /// Reads the "Duration: hh:mm:ss.ff" line that ffmpeg prints on stderr; null if there is none.
        /// </summary>
        private static TimeSpan? ReadDuration(Uri file)
        {
            try
            {
                var info = new ProcessStartInfo("ffmpeg.exe", "-i \"" + file.LocalPath + "\"")
                {
                    UseShellExecute = false,
                    CreateNoWindow = true,
                    RedirectStandardError = true
                };
                using (var p = Process.Start(info))
                {
                    string text = p.StandardError.ReadToEnd();
                    p.WaitForExit();
                    var match = Regex.Match(text, @"Duration: (\d+:\d\d:\d\d(\.\d+)?)");
                    if (!match.Success)
                        return null;
                    var duration = TimeSpan.Parse(match.Groups[1].Value, CultureInfo.InvariantCulture);
                    return duration > TimeSpan.Zero ? duration : (TimeSpan?)null;
                }
            }
            catch (Exception)
            {
                return null;
            }
        }
    }
}
