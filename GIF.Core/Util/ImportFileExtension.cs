using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using GIF.Core.Model;

namespace GIF.Core.Util
{
    /// <summary>
    /// Turns GIFs, still images and videos into frame files. A file that cannot be read throws.
    /// </summary>
    public static class ImportFileExtension
    {
        /// <summary>
        /// Video frames per second; with DefaultDelay a video plays back at its own speed.
        /// </summary>
        private const int VideoFps = 5;

        /// <summary>
        /// Delay of a still image, in milliseconds: 1000 / VideoFps.
        /// </summary>
        private const int DefaultDelay = 1000 / VideoFps;

        /// <summary>
        /// GDI+ property holding each GIF frame's delay in hundredths of a second.
        /// </summary>
        private const int FrameDelayTag = 0x5100;

        /// <summary>
        /// Saves each frame of the GIF as a PNG in folder, with its own delay in ms and its size.
        /// </summary>
        public static List<FrameInfo> ImportFromGif(string file, string folder)
        {
            var list = new List<FrameInfo>();
            using (var gif = LoadImage(file))
            {
                var dimension = new FrameDimension(gif.FrameDimensionsList[0]);
                int count = gif.GetFrameCount(dimension);
                for (int i = 0; i < count; i++)
                {
                    gif.SelectActiveFrame(dimension, i);
                    // GDI+ lists every frame's delay; libgdiplus gives the active frame's only.
                    byte[] delays = Array.IndexOf(gif.PropertyIdList, FrameDelayTag) >= 0 ? gif.GetPropertyItem(FrameDelayTag).Value : null;
                    var path = Path.Combine(folder, Guid.NewGuid().ToString() + ".png");
                    using (var frame = new Bitmap(gif))
                    {
                        frame.SetResolution(96, 96);
                        frame.Save(path, ImageFormat.Png);
                    }
                    list.Add(new FrameInfo
                    {
                        Path = path,
                        Delay = delays == null ? DefaultDelay : BitConverter.ToInt32(delays, delays.Length >= 4 * count ? 4 * i : 0) * 10,
                        Name = Path.GetFileName(file),
                        OriginWidth = gif.Width,
                        OriginHeight = gif.Height
                    });
                }
            }
            return list;
        }

        /// <summary>
        /// Converts the still image to a PNG at workPath and returns its one frame. previousDpi
        /// takes the image's DPI; warn is set when that differs from a previous non-zero DPI.
        /// </summary>
        public static List<FrameInfo> ImportFromImage(string file, string workPath, ref double previousDpi, ref bool warn)
        {
            using (var image = LoadImage(file))
            using (var work = new Bitmap(image))
            {
                // An image that states no resolution counts as 96 DPI, as GDI+ reports it.
                double dpi = image.HorizontalResolution > 0 ? image.HorizontalResolution : 96;
                if (previousDpi > 0 && Math.Abs(dpi - previousDpi) > 0.01)
                {
                    warn = true;
                }
                previousDpi = dpi;
                // Work files are 96 DPI, so a frame's size in WPF units equals its pixel size.
                work.SetResolution(96, 96);
                work.Save(workPath, ImageFormat.Png);
                return new List<FrameInfo>
                {
                    new FrameInfo
                    {
                        Path = workPath,
                        Delay = DefaultDelay,
                        Name = Path.GetFileName(file),
                        OriginWidth = image.Width,
                        OriginHeight = image.Height
                    }
                };
            }
        }

        /// <summary>
        /// Has ffmpeg write the video's frames, VideoFps a second, as numbered PNGs in folder.
        /// </summary>
        public static void ImportFromVideo(string video, string folder)
        {
            var start = new ProcessStartInfo("ffmpeg.exe",
                "-nostdin -i \"" + video + "\" -vf fps=" + VideoFps + " \"" + Path.Combine(folder, "%05d.png") + "\"")
            {
                UseShellExecute = false,
                CreateNoWindow = true,
                RedirectStandardError = true
            };
            using (var process = Process.Start(start))
            {
                string error = process.StandardError.ReadToEnd();
                process.WaitForExit();
                if (process.ExitCode != 0)
                {
                    throw new InvalidOperationException("ffmpeg failed: " + error);
                }
            }
        }

        /// <summary>
        /// Reads the file into memory, so it is not locked and is never written.
        /// </summary>
        private static Image LoadImage(string file)
        {
            return Image.FromStream(new MemoryStream(File.ReadAllBytes(file)));
        }
    }
}
