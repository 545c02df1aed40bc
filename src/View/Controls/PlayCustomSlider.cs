using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace GIF.Client.View.Controls
{
    /// <summary>
    /// Playback position slider of the video cut view, in seconds.
    /// </summary>
    public class PlayCustomSlider : Slider
    {
        /// <summary>
        /// The thumb of the slider's track; null until ClipSlider finds it.
        /// </summary>
        public Thumb ActualThumb { get; private set; }

        /// <summary>
        /// The position in seconds under the thumb.
        /// </summary>
        public double CurrentValue
        {
            get { return Value; }
        }

        /// <summary>
        /// Applies the template and looks up the thumb of its track.
        /// </summary>
        public void ClipSlider()
        {
            ApplyTemplate();
            ActualThumb = (GetTemplateChild("PART_Track") as Track)?.Thumb;
        }
    }
}
