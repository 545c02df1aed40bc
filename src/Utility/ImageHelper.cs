/*
 * Makes thumbnails with System.Drawing's GetThumbnailImage. They come either from an instance's
 * ResourceImage, by a fixed size or a ratio, or from a file loaded and saved as a JPEG thumbnail.
 * Every method catches exceptions and returns null or false instead of throwing. The callback
 * returns false, so no thumbnail is ever aborted.
 */
using System;
using System.Drawing;

namespace GIF.Client.Utility
{
    public class ImageHelper
    {
        /// <summary>
        /// 待处理的图片
        /// </summary>
        public System.Drawing.Image ResourceImage;
        /// <summary>
        /// Size last computed by the ratio overloads.
        /// </summary>
        private int ImageWidth;
        private int ImageHeight;

        /// <summary>
        /// 获取缩略图时用来确定是否中止的回调函数
        /// </summary>
        public static bool ThumbnailCallback()
        {
            // The abort callback that GetThumbnailImage requires. False means keep going.
            return false;
        }

        /// <summary>
        /// 缩略图
        /// </summary>
        /// <param name="Width">宽</param>
        /// <param name="Height">高</param>
        /// <returns></returns>
        public Image GetReducedImage(int Width, int Height)
        {
            try
            {
                Image.GetThumbnailImageAbort imageCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                // new IntPtr() is zero, the value the callback data argument must have.
                return ResourceImage.GetThumbnailImage(Width, Height, imageCallBack, new IntPtr());
            }
            catch (System.Exception)
            {
                return null;
            }
        }
        /// <summary>
        /// The size is fixed and does not keep the aspect ratio: a 1920x1080 source becomes 80x65.
        /// It returns true only after the save succeeds.
        /// </summary>
        public static bool GetReducedImage(string path, string targetFilePath, int Width = 80, int Height = 65)
        {
            System.Drawing.Image sourceImage = null;
            Image thumbnail = null;
            try
            {
                sourceImage = System.Drawing.Image.FromFile(path);
                Image.GetThumbnailImageAbort imageCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                thumbnail = sourceImage.GetThumbnailImage(Width, Height, imageCallBack, new IntPtr());
                thumbnail.Save(targetFilePath, System.Drawing.Imaging.ImageFormat.Jpeg);

                thumbnail.Dispose();
                sourceImage.Dispose();
                return true;
            }
            catch (System.Exception)
            {
                // Disposing also frees the lock on the source file.
                thumbnail?.Dispose();
                sourceImage?.Dispose();
                return false;
            }
        }

        /// <summary>
        /// 根据比例获取缩略图
        /// </summary>
        /// <param name="Percent">比率</param>
        /// <returns></returns>
        public Image GetReducedImage(double Percent)
        {
            try
            {
                Image.GetThumbnailImageAbort imageCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                // Convert.ToInt32 rounds halves to even. A width of 333 at 0.5 gives 166.5, which
                // becomes 166, and 1000 at 0.25 gives 250.
                ImageWidth = Convert.ToInt32(ResourceImage.Width * Percent);
                ImageHeight = Convert.ToInt32(ResourceImage.Height * Percent);
                return ResourceImage.GetThumbnailImage(ImageWidth, ImageHeight, imageCallBack, new IntPtr());
            }
            catch (System.Exception)
            {
                return null;
            }
        }

        /// <summary>
        /// 根据比率 缩小图片保存到指定文件夹
        /// </summary>
        /// <param name="Percent">比率大小</param>
        /// <param name="targetFilePath">目标文件路径</param>
        /// <returns></returns>
        public bool GetReducedImage(double Percent, string targetFilePath)
        {
            // Same sizing as the ratio overload above, saved as a JPEG. Only the thumbnail is
            // disposed, and the caller keeps owning ResourceImage.
            Image thumbnail = null;
            try
            {
                Image.GetThumbnailImageAbort imageCallBack = new Image.GetThumbnailImageAbort(ThumbnailCallback);
                ImageWidth = Convert.ToInt32(ResourceImage.Width * Percent);
                ImageHeight = Convert.ToInt32(ResourceImage.Height * Percent);
                thumbnail = ResourceImage.GetThumbnailImage(ImageWidth, ImageHeight, imageCallBack, new IntPtr());
                thumbnail.Save(targetFilePath, System.Drawing.Imaging.ImageFormat.Jpeg);

                thumbnail.Dispose();
                return true;
            }
            catch (System.Exception)
            {
                thumbnail?.Dispose();
                return false;
            }
        }
    }
}
