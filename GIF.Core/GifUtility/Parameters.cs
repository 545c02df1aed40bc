namespace GIF.Core.GifUtility
{
    /// <summary>
    /// Settings of one GIF export.
    /// </summary>
    public class Parameters
    {
        /// <summary>
        /// Where the GIF is written.
        /// </summary>
        public string Filename { get; set; }

        /// <summary>
        /// How many times the animation repeats; 0 loops forever.
        /// </summary>
        public int RepeatCount { get; set; } = 0;
    }
}
