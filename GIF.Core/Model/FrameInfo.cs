namespace GIF.Core.Model
{
    /// <summary>
    /// One imported frame: its working image, thumbnail, delay and pixel size.
    /// </summary>
    public class FrameInfo
    {
        /// <summary>
        /// The frame's working image file.
        /// </summary>
        public string Path { get; set; }

        /// <summary>
        /// How long the frame shows, in milliseconds.
        /// </summary>
        public int Delay { get; set; }

        /// <summary>
        /// The thumbnail file.
        /// </summary>
        public string ReduceImagePath { get; set; }

        /// <summary>
        /// The frame's image in memory, if any.
        /// </summary>
        public System.Drawing.Image Image { get; set; }

        /// <summary>
        /// Name of the file the frame came from.
        /// </summary>
        public string Name { get; set; }

        /// <summary>
        /// Width in pixels.
        /// </summary>
        public double OriginWidth { get; set; }

        /// <summary>
        /// Height in pixels.
        /// </summary>
        public double OriginHeight { get; set; }
    }
}
