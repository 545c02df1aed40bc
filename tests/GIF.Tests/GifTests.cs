/*
 * Integration tests drive GIF export, GIF, image and video import, video cutting and thumbnails on
 * real files, using ffmpeg to make inputs and GDI+ to read outputs back. Each test's constructor
 * points GifHelper's private static work folder into a fresh temp folder, and Dispose deletes it.
 * The private helpers build solid bitmaps, encode GIFs with GifEncoder, read per-frame delays, and
 * call the private importer through reflection with its by-reference DPI and warn values.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Reflection;
using GIF.Client.Utility;
using GIF.Client.ViewModel;
using GIF.Core.GifUtility;
using GIF.Core.Model;
using Xunit;

namespace GIF.Tests
{
    /// <summary>
    /// Each test makes its inputs in its own temp folder, which also becomes GifHelper's work
    /// folder. Videos need ffmpeg, and ffmpeg.exe, on PATH.
    /// </summary>
    public class GifTests : IDisposable
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test gets its own folder name.
        /// </summary>
        private readonly string dir = Path.Combine(Path.GetTempPath(), "gif-tests-" + Guid.NewGuid().ToString("N"));

        public GifTests()
        {
            Directory.CreateDirectory(dir);
            // basePath is static, so each constructor overwrites it; tests of one class run one
            // after another in xUnit by default, so they do not share a work folder.
            typeof(GifHelper).GetField("basePath", BindingFlags.NonPublic | BindingFlags.Static).SetValue(null, Path.Combine(dir, "work"));
        }

        public void Dispose()
        {
            // Recursive, so the work folder inside dir and every generated file go too.
            Directory.Delete(dir, true);
        }

        [Fact]
        public void ExportPadsFramesToOneSizeAndKeepsEachDelayAndLoopsForever()
        {
            // The middle frame is 30x20 padded by WhiteUp to 60x40, so all three frames share one
            // size before encoding.
            var frames = new Image[] { Solid(60, 40, Color.Red), new BottomViewModel().WhiteUp(Solid(30, 20, Color.Lime), 60, 40), Solid(60, 40, Color.Blue) };
            var gif = Image.FromStream(new MemoryStream(Encode(frames, 100, 250, 70)));

            Assert.Equal(3, gif.GetFrameCount(FrameDimension.Time));
            // GIF stores delays in hundredths of a second: 100, 250 and 70 ms become 10, 25 and 7.
            Assert.Equal(new[] { 10, 25, 7 }, Enumerable.Range(0, 3).Select(i => Hundredths(gif, i)));
            Assert.Equal(new Size(60, 40), gif.Size);
            // A zero loop count is what makes the GIF repeat forever.
            Assert.Equal(new byte[] { 0, 0 }, gif.GetPropertyItem(0x5101).Value);
            // The small frame sits centred on black.
            gif.SelectActiveFrame(FrameDimension.Time, 1);
            Assert.True(((Bitmap)gif).GetPixel(30, 20).G > 200);
            Assert.Equal(Color.Black.ToArgb(), ((Bitmap)gif).GetPixel(5, 5).ToArgb());
        }

        [Fact]
        public void GifImportGivesEachFrameAsPngWithItsDelayAndSize()
        {
            var file = Path.Combine(dir, "in.gif");
            File.WriteAllBytes(file, Encode(new Image[] { Solid(50, 30, Color.Red), Solid(50, 30, Color.Blue) }, 120, 40));

            // Starting DPI 0 and no warning; only the frame list is checked here.
            var frames = Insert(file, 0, false).Item1;

            Assert.Equal(new[] { 120, 40 }, frames.Select(f => f.Delay));
            Assert.All(frames, f => Assert.Equal((50d, 30d), (f.OriginWidth, f.OriginHeight)));
            using (var last = new Bitmap(frames[1].Path))
            {
                Assert.Equal(ImageFormat.Png, last.RawFormat);
                Assert.True(last.GetPixel(25, 15).B > 200);
            }
        }

        [Fact]
        public void ImageImportWritesWorkPngLeavesUserFileAndWarnsOnDpiChange()
        {
            // The PNG states 72 DPI; the JPEG states none, which counts as 96.
            var png = Ffmpeg("-f lavfi -i color=red:s=30x20 -frames:v 1 -dpi 72", "a.png");
            var jpg = Ffmpeg("-f lavfi -i color=blue:s=40x10 -frames:v 1", "b.jpg");
            var fake = Path.Combine(dir, "fake.png");
            File.WriteAllText(fake, "not an image");
            double dpi = 0;
            var warns = new List<bool>();
            // Each import's DPI feeds the next: the PNG sets 72, then the JPEG's 96 differs, so
            // only the second import should warn.
            foreach (var (file, size) in new[] { (png, new Size(30, 20)), (jpg, new Size(40, 10)) })
            {
                var before = File.ReadAllBytes(file);
                var result = Insert(file, dpi, false);
                dpi = result.Item2;
                warns.Add(result.Item3);
                var frame = Assert.Single(result.Item1);
                // Byte-for-byte equal, so import works on a copy and never rewrites the user's
                // file.
                Assert.Equal(before, File.ReadAllBytes(file));
                using (var work = new Bitmap(frame.Path))
                {
                    Assert.Equal(ImageFormat.Png, work.RawFormat);
                    Assert.Equal(size, work.Size);
                }
            }

            Assert.Equal(new[] { false, true }, warns);
            // A file with an image extension but no image data yields an empty list, not an
            // exception.
            Assert.Empty(Insert(fake, dpi, false).Item1);
        }

        [Fact]
        public void VideoCutThenImportGivesTheCutsFramesInOrderAtItsSpeed()
        {
            // Four seconds growing brighter with time, every frame a keyframe so the cut can copy.
            var source = Ffmpeg("-f lavfi -i color=black:s=32x24:r=10:d=4 -vf geq=lum=T*60:cb=128:cr=128 -c:v mpeg4 -g 1 -q:v 2", "in.mp4");
            string cut = null;

            // cut is passed by reference and receives the path of the file the cut wrote.
            CmdVideoCutHelper.RunVideoCut(source, TimeSpan.FromSeconds(1), TimeSpan.FromSeconds(3), dir, ref cut);
            var frames = GifHelper.ImportFromVideo(cut, Path.Combine(dir, "frames"));

            // Two seconds at 5 frames a second, each shown 200 ms.
            Assert.InRange(frames.Count, 9, 11);
            Assert.All(frames, f => Assert.Equal(200, f.Delay));
            // The red channel at the centre tracks brightness, which grows with time in the
            // source.
            var light = frames.Select(f =>
            {
                using (var image = new Bitmap(f.Path))
                {
                    return (int)image.GetPixel(16, 12).R;
                }
            }).ToList();
            // The cut starts at one second, where lum is about 60, so the first frame must be near
            // that.
            Assert.InRange(light[0], 40, 80);
            // Ascending brightness proves frames come out in time order; the next check proves
            // none repeats.
            Assert.Equal(light.OrderBy(l => l), light);
            Assert.Equal(light.Count, light.Distinct().Count());

            // A cut or an import that ffmpeg cannot make throws, so no missing file or empty list passes as success.
            var missing = Path.Combine(dir, "missing.mp4");
            Assert.Throws<InvalidOperationException>(() => CmdVideoCutHelper.RunVideoCut(missing, TimeSpan.Zero, TimeSpan.FromSeconds(1), dir, ref cut));
            Assert.Throws<InvalidOperationException>(() => GifHelper.ImportFromVideo(missing, Path.Combine(dir, "none")));
        }

        [Fact]
        public void ThumbnailIsAn80x65JpegAndAMissingFileGivesFalse()
        {
            var target = Path.Combine(dir, "thumb.png");

            // A 300x100 source still comes out exactly 80x65, so the thumbnail does not keep the
            // aspect ratio.
            Assert.True(ImageHelper.GetReducedImage(Ffmpeg("-f lavfi -i color=red:s=300x100 -frames:v 1", "big.png"), target));
            using (var thumb = new Bitmap(target))
            {
                Assert.Equal(ImageFormat.Jpeg, thumb.RawFormat);
                Assert.Equal(new Size(80, 65), thumb.Size);
            }
            Assert.False(ImageHelper.GetReducedImage(Path.Combine(dir, "missing.png"), target));
        }

        private static Bitmap Solid(int width, int height, Color color)
        {
            var bitmap = new Bitmap(width, height);
            // GDI+ gives a new bitmap the screen's DPI; libgdiplus gives 0, which WhiteUp rejects.
            bitmap.SetResolution(96, 96);
            using (var g = Graphics.FromImage(bitmap))
            {
                g.Clear(color);
            }
            return bitmap;
        }

        /// <summary>
        /// Makes the file name in the test folder with ffmpeg and returns its path.
        /// </summary>
        private string Ffmpeg(string args, string name)
        {
            var path = Path.Combine(dir, name);
            // -v error keeps ffmpeg's output down to errors; the output path is quoted so names
            // with spaces work.
            using (var ffmpeg = Process.Start("ffmpeg", "-v error " + args + " \"" + path + "\""))
            {
                ffmpeg.WaitForExit();
            }
            return path;
        }

        private static byte[] Encode(Image[] frames, params int[] delays)
        {
            using (var stream = new MemoryStream())
            {
                // RepeatCount from default Parameters is the setting the first test expects to
                // loop forever.
                using (var encoder = new GifEncoder(stream, null, null, new Parameters().RepeatCount))
                {
                    for (int i = 0; i < frames.Length; i++)
                    {
                        // Each frame is placed at the top-left corner, and delays[i] must line up
                        // with frames[i].
                        encoder.AddFrame(frames[i], 0, 0, TimeSpan.FromMilliseconds(delays[i]));
                    }
                }
                return stream.ToArray();
            }
        }

        /// <summary>
        /// GDI+ lists every frame's delay; libgdiplus gives the active frame's only.
        /// </summary>
        private static int Hundredths(Image gif, int frame)
        {
            gif.SelectActiveFrame(FrameDimension.Time, frame);
            var value = gif.GetPropertyItem(0x5100).Value;
            // The value holds 4-byte integers: when it lists every frame, frame 2 reads bytes 8 to
            // 11; otherwise the single value at offset 0 belongs to the active frame.
            return BitConverter.ToInt32(value, value.Length > 4 ? frame * 4 : 0);
        }

        /// <summary>
        /// GifHelper.InsertInternal (private): picks the importer by extension and turns any
        /// failure into an empty list. Returns the frames and the updated DPI and warn flag.
        /// </summary>
        private static Tuple<List<FrameInfo>, double, bool> Insert(string file, double dpi, bool warn)
        {
            var args = new object[] { file, dpi, warn };
            // Invoke writes the method's updated by-reference values back into args, which is why
            // DPI and the warn flag are read from args afterwards.
            var frames = (List<FrameInfo>)typeof(GifHelper).GetMethod("InsertInternal", BindingFlags.NonPublic | BindingFlags.Static).Invoke(null, args);
            return Tuple.Create(frames, (double)args[1], (bool)args[2]);
        }
    }
}
