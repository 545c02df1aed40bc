using System;
using System.IO;
using System.Windows;
using System.Windows.Media.Imaging;

namespace GIF.Core.Util
{
    /// <summary>
    /// Loads frame files for display without keeping them locked.
    /// </summary>
    public static class ImageMethods
    {
        /// <summary>
        /// The whole image, read fully and frozen; the file is closed on return.
        /// </summary>
        public static BitmapSource SourceFrom(string path)
        {
            using (var stream = new FileStream(path, FileMode.Open, FileAccess.Read, FileShare.ReadWrite | FileShare.Delete))
            {
                var image = new BitmapImage();
                image.BeginInit();
                image.CacheOption = BitmapCacheOption.OnLoad;
                image.StreamSource = stream;
                image.EndInit();
                image.Freeze();
                return image;
            }
        }

        /// <summary>
        /// The part of the image inside rect (in pixels), frozen. The rect is kept inside the image,
        /// so a box that rounding pushed a pixel past the edge still crops.
        /// </summary>
        public static BitmapSource CropFrom(string path, Int32Rect rect)
        {
            var source = SourceFrom(path);
            int x = Math.Max(0, Math.Min(rect.X, source.PixelWidth - 1));
            int y = Math.Max(0, Math.Min(rect.Y, source.PixelHeight - 1));
            var inside = new Int32Rect(x, y,
                Math.Max(1, Math.Min(rect.Width, source.PixelWidth - x)),
                Math.Max(1, Math.Min(rect.Height, source.PixelHeight - y)));
            var crop = new CroppedBitmap(source, inside);
            crop.Freeze();
            return crop;
        }
    }
}
