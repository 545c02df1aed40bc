using GIF.Core.Model;
using System.ComponentModel;
using System.Runtime.CompilerServices;

namespace GIF.Client.Model
{
    /// <summary>
    /// A frame in the frame strip: the imported frame plus its position and the delay that
    /// playback and export use.
    /// </summary>
    public class FrameInfoModel : FrameInfo, INotifyPropertyChanged
    {
        private int id;
        private int currentDelay;

        public event PropertyChangedEventHandler PropertyChanged;

        /// <summary>
        /// 1-based position in the strip, kept by BottomViewModel.UpdateId.
        /// </summary>
        public int Id
        {
            get { return id; }
            set { Set(ref id, value); }
        }

        /// <summary>
        /// Delay in milliseconds, edited in speed mode.
        /// </summary>
        public int CurrentDelay
        {
            get { return currentDelay; }
            set { Set(ref currentDelay, value); }
        }

        /// <summary>
        /// The frame's path before export swaps in a padded copy.
        /// </summary>
        public string OriginPath { get; set; }

        private void Set(ref int field, int value, [CallerMemberName] string name = null)
        {
            if (field == value)
            {
                return;
            }
            field = value;
            PropertyChanged?.Invoke(this, new PropertyChangedEventArgs(name));
        }
    }
}
