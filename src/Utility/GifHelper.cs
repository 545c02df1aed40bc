/*
 * Loads image, GIF and video files into the bottom panel's frame list, burns the main canvas
 * overlay into every frame, and writes the list out as one GIF. AddFile gathers FrameInfo entries
 * through GetFrameInfo, which either hands a video to the VideoCut view and blocks on an
 * AutoResetEvent, or imports the file through InsertInternal. UpdateFrameInfoModels then makes
 * thumbnails and appends numbered models on the UI thread. ImageCombine renders the canvas once,
 * draws it over copies of the frames and reloads the list through AddFile, and GifCombine encodes
 * that list in order. The working folders sit under the user's documents folder and are created by
 * the path properties when first read.
 */
using System;
using System.Collections.Generic;
using System.Threading;
using System.Windows;
using System.Windows.Media;
using System.Windows.Media.Imaging;
using GIF.Client;
using GIF.Client.View;
using System.IO;
using GIF.Core.Model;
using GIF.Core.GifUtility;
using Common.Core;
using Microsoft.Win32;
using System.Diagnostics;
using GIF.Core.Util;
using System.Linq;
using GIF.Client.Model;

namespace GIF.Client.Utility
{
    public class GifHelper
    {
        #region File Helper
        /// <summary>
        /// Lower-case extensions that GetFrameInfo sends to the video cut view instead of importing
        /// directly. It compares them after ToLower, so ".MP4" matches too.
        /// </summary>
        private static string[] VideoTypes = new string[] { ".avi", ".mkv", ".mp4", ".wmv", ".webm" };
        /// <summary>
        /// Dialog filter with one entry: the text before '|' is what the user sees, and the
        /// ';'-separated patterns after it choose the files.
        /// </summary>
        private static string GifFilter = "(*.jpg,*.png,*.jpeg,*.bmp,*.gif,*.apng" +
        ";*.avi,*.mkv,*.mp4,*.wmv,*.webm" +
        ")|" +
        "*.jpg;*.png;*.jpeg;*.bmp;*.gif;*.apng" +
        ";*.avi;*.mkv;*.mp4;*.wmv;*.webm";
        /// <summary>
        /// DPI passed by ref into ImportFromImage, which may change it. It starts at 0 and carries
        /// over between imports for the life of the process, as does warn.
        /// </summary>
        private static double currentDpi = 0;
        private static bool warn = false;
        /// <summary>
        /// "WmGif" folder in the user's documents folder. BasePath creates it on demand.
        /// </summary>
        private static string basePath = Path.Combine(Environment.GetFolderPath(Environment.SpecialFolder.Personal), "WmGif");
        /// <summary>
        /// Multi-select import. On cancel nothing changes and Waiting is never set. Frames from all
        /// chosen files are gathered in dialog order before one UpdateFrameInfoModels call, so the
        /// 300-frame cap and the delay rule apply to the whole batch. A video adds no frames here.
        /// </summary>
        public static void AddFile()
        {
            OpenFileDialog fileDialog = new OpenFileDialog();
            fileDialog.Multiselect = true;
            fileDialog.Filter = GifFilter;

            List<FrameInfo> frameInfos = new List<FrameInfo>();

            if (fileDialog.ShowDialog() == true)
            {
                Application.Current.Dispatcher.Invoke(() =>
                {
                    App.Locator.Center.Waiting = true;
                });

                foreach (var file in fileDialog.FileNames)
                {
                    frameInfos.AddRange(GetFrameInfo(file));
                }

                UpdateFrameInfoModels(frameInfos);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    App.Locator.Center.Waiting = false;
                });
            }
        }
        /// <summary>
        /// Single-file import. ImageCombine uses it to reload each rendered frame.
        /// </summary>
        public static void AddFile(string file)
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                App.Locator.Center.Waiting = true;
            });
            List<FrameInfo> frameInfos = GetFrameInfo(file);
            UpdateFrameInfoModels(frameInfos);
            Application.Current.Dispatcher.Invoke(() =>
            {
                App.Locator.Center.Waiting = false;
            });
        }

        /// <summary>
        /// A thumbnail is made first for each frame in ReduceImagePath. If it fails,
        /// ReduceImagePath stays unset but the frame is still added.
        /// </summary>
        private static void UpdateFrameInfoModels(List<FrameInfo> frameInfos)
        {
            foreach (FrameInfo frameInfo in frameInfos)
            {
                var reduceImageFilePath = Path.Combine(ReduceImagePath, Guid.NewGuid().ToString() + ".png");
                var result = ImageHelper.GetReducedImage(frameInfo.Path, reduceImageFilePath);
                if (result)
                {
                    frameInfo.ReduceImagePath = reduceImageFilePath;
                }
            }
            // The count before adding serves twice: it tests whether the list already has frames,
            // and it is the base for Ids, so new Ids go on from count + 1.
            int index = App.Locator.Bottom.FrameInfoModels.Count;

            Application.Current.Dispatcher.Invoke(() =>
            {
                if (index > 0)
                {
                    // If frames already exist, every new frame takes the largest existing Delay.
                    // For example, existing delays of 40, 100 and 60 give each new frame 100, and
                    // the delay read from its file is dropped.
                    int maxDelay = App.Locator.Bottom.FrameInfoModels.OrderByDescending(f => f.Delay).ToList()[0].Delay;
                    foreach (var frameInfo in frameInfos)
                    {
                        frameInfo.Delay = maxDelay;
                    }
                }

                foreach (FrameInfo frameInfo in frameInfos)
                {
                    index += 1;
                    // Ids stop at 300. For example, with 295 frames present and 10 new ones, Ids
                    // 296 to 300 are added. The sixth reaches 301, shows the TooManyFiles dialog,
                    // and break drops it and the rest.
                    if (index < 301)
                    {
                        FrameInfoModel model = new FrameInfoModel()
                        {
                            Id = index,
                            Delay = frameInfo.Delay,
                            CurrentDelay = frameInfo.Delay,
                            ReduceImagePath = frameInfo.ReduceImagePath,
                            Path = frameInfo.Path,
                            OriginPath = frameInfo.Path,
                            Image = frameInfo.Image,
                            Name = frameInfo.Name,
                            OriginWidth = frameInfo.OriginWidth,
                            OriginHeight = frameInfo.OriginHeight
                        };
                        App.Locator.Bottom.FrameInfoModels.Add(model);
                    }
                    else
                    {
                        CustomDialog dialog = new CustomDialog(LanguageHelper.GetValue("TooManyFiles"), LanguageHelper.GetValue("TooManyFilesRemind"), false);
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.ShowDialog();
                        break;
                    }

                }
            });
            // After adding, this leaves the video cut view if it is shown, clears IsVideo,
            // refreshes the enabled state, and selects the first frame when none is selected.
            Application.Current.Dispatcher.Invoke(() =>
            {
                if (App.Locator.Main.Content is VideoCut) App.Locator.Main.Content = App.Locator.Main.GetMain;
                App.Locator.Bottom.IsVideo = false;
                App.Locator.Bottom.UpdateEnabled();
                if (App.Locator.Bottom.CurrentFrameInfoModel == null && App.Locator.Bottom.FrameInfoModels.Count > 0) App.Locator.Bottom.CurrentFrameInfoModel = App.Locator.Bottom.FrameInfoModels[0];
            });
        }

        /// <summary>
        /// A video opens the VideoCut view and blocks this thread until that view signals the
        /// event, then returns an empty list. Any other file goes through InsertInternal, and an
        /// empty or null result shows the ValideFile dialog.
        /// </summary>
        private static List<FrameInfo> GetFrameInfo(string file)
        {
            List<FrameInfo> frameInfos = new List<FrameInfo>();
            // GetExtension keeps the dot. A name without an extension gives "" and so takes the
            // image branch.
            var fileExtension = Path.GetExtension(file).ToLower();
            if (VideoTypes.Contains(fileExtension))
            {
                // The event starts unsignalled, so WaitOne below waits for the VideoCut view to
                // set it. There is no timeout.
                AutoResetEvent _event = new AutoResetEvent(false);
                Application.Current.Dispatcher.Invoke(() =>
                {
                    VideoCut view = new VideoCut(file, _event);
                    App.Locator.Main.Content = view;
                    App.Locator.Bottom.IsVideo = true;
                    // Waiting is cleared so the cut view can be used while the import thread
                    // waits.
                    App.Locator.Center.Waiting = false;
                    App.Locator.Left.CanCrop = false;
                    App.Locator.Left.CanText = false;
                    App.Locator.Left.CanSpeed = false;
                });

                _event.WaitOne();
            }
            else
            {
                var insertInternal = InsertInternal(file, ref currentDpi, ref warn);
                if (insertInternal != null && insertInternal.Count > 0)
                {
                    frameInfos.AddRange(insertInternal);
                }
                else
                {
                    Application.Current.Dispatcher.Invoke(() =>
                    {
                        CustomDialog dialog = new CustomDialog(LanguageHelper.GetValue("ValideFile"), LanguageHelper.GetValue("ValideFileRemind"), false);
                        dialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                        dialog.Owner = Application.Current.MainWindow;
                        dialog.ShowDialog();
                    });
                }
            }

            return frameInfos;
        }
        #endregion

        #region Path Helper
        /// <summary>
        /// Picks the importer from the text after the last '.', lower-cased. "clip.GIF" gives "gif"
        /// and goes to ImportFromGif, which writes into EncoderImagePath. Anything else, including
        /// a name with no '.', goes to ImportFromImage with a fresh png path and the dpi and warn
        /// refs. Any exception gives an empty list, which callers treat as an unusable file.
        /// </summary>
        private static List<FrameInfo> InsertInternal(string fileName, ref double previousDpi, ref bool warn)
        {
            List<FrameInfo> list;

            try
            {
                //获取扩展名
                switch (fileName.Split(new char[] { '.' }).Last().ToLowerInvariant())
                {
                    case "gif":
                        list = ImportFileExtension.ImportFromGif(fileName, EncoderImagePath);
                        break;
                    default:
                        var reduceImageFilePath = Path.Combine(ReduceImagePath, Guid.NewGuid().ToString() + ".png");

                        list = ImportFileExtension.ImportFromImage(fileName, reduceImageFilePath, ref previousDpi, ref warn);
                        break;
                }
            }
            catch (Exception)
            {
                return new List<FrameInfo>();
            }
            return list;
        }

        /// <summary>
        /// 从视频导入
        /// </summary>
        /// <param name="source">视频位置</param>
        /// <param name="folder">保存图片虚拟目录</param>
        public static List<FrameInfo> ImportFromVideo(string source, string folder)
        {
            // Creates the folder if it is missing and lets ImportFileExtension.ImportFromVideo
            // fill it. Then it turns every file in the folder, oldest creation time first, into
            // frames through InsertInternal. Files already in the folder are included. Unreadable
            // files add nothing, because InsertInternal swallows their errors. Other failures are
            // rethrown with the source path.
            List<FrameInfo> list = new List<FrameInfo>();
            try
            {
                var dir = new DirectoryInfo(folder);
                if (!dir.Exists) dir.Create();

                ImportFileExtension.ImportFromVideo(source, folder);

                //排序
                foreach (var file in dir.GetFiles().OrderBy(f => f.CreationTime))
                {
                    list.AddRange(InsertInternal(file.FullName, ref currentDpi, ref warn));
                }
            }
            catch (Exception ex)
            {
                throw new InvalidOperationException("No frames could be taken from " + source, ex);
            }

            return list;
        }

        /// <summary>
        /// Checks the disk on every read and recreates the folder if it was deleted. Each
        /// sub-folder property goes through it, so the whole chain exists once read.
        /// </summary>
        public static string BasePath
        {
            get
            {
                if (!Directory.Exists(basePath))
                {
                    Directory.CreateDirectory(basePath);
                }
                return basePath;
            }
        }

        /// <summary>
        /// Cut video output folder under BasePath.
        /// </summary>
        public static string VideoPath
        {
            get
            {
                var videoPath = Path.Combine(BasePath, "VideoCut");
                if (!Directory.Exists(videoPath))
                {
                    Directory.CreateDirectory(videoPath);
                }
                return videoPath;
            }
        }

        /// <summary>
        /// Folder for frames imported from GIFs and for the copies ImageCombine draws on.
        /// </summary>
        public static string EncoderImagePath
        {
            get
            {
                var encoderPath = Path.Combine(BasePath, "EncoderImagePath");
                if (!Directory.Exists(encoderPath))
                {
                    Directory.CreateDirectory(encoderPath);
                }
                return encoderPath;
            }
        }

        /// <summary>
        /// Folder for finished GIFs.
        /// </summary>
        public static string GifPath
        {
            get
            {
                var gifPath = Path.Combine(BasePath, "Gif");
                if (!Directory.Exists(gifPath))
                {
                    Directory.CreateDirectory(gifPath);
                }
                return gifPath;
            }
        }

        /// <summary>
        /// Folder for thumbnails and image import output.
        /// </summary>
        public static string ReduceImagePath
        {
            get
            {
                var reduceImagePath = Path.Combine(BasePath, "ReduceImage");
                if (!Directory.Exists(reduceImagePath))
                {
                    Directory.CreateDirectory(reduceImagePath);
                }
                return reduceImagePath;
            }
        }

        /// <summary>
        /// Starts Explorer with "/select," so the folder opens with the file highlighted. It does
        /// not wait for Explorer.
        /// </summary>
        public static void OpenFile(string path)
        {
            Process process = new Process();
            process.StartInfo.FileName = "explorer";
            process.StartInfo.Arguments = "/select," + path;
            process.Start();
        }
        #endregion

        #region Cut Helper
        /// <summary>
        /// Works on the Canvas of the Main view currently shown. The canvas is rendered once at 96
        /// DPI at its laid-out size. Each frame file is then copied into EncoderImagePath before
        /// drawing, so the overlay lands on the copy.
        /// </summary>
        public static void ImageCombine()
        {
            var LayoutRoot = (App.Locator.Main.Content as Main).Canvas;
            RenderTargetBitmap render = null;

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The canvas is a UI element, so it must be rendered on the UI thread.
                render = GetScaledRender(LayoutRoot, 1, 96, GetImageSize(LayoutRoot));
            });

            List<FrameInfo> frameInfos = new List<FrameInfo>();
            foreach (var model in App.Locator.Bottom.FrameInfoModels)
            {
                var oldPath = model.Path;
                var fileInfo = new FileInfo(oldPath);
                var newPath = System.IO.Path.Combine(EncoderImagePath, Guid.NewGuid().ToString() + fileInfo.Extension);
                // The copy keeps the source extension, and overwrite is allowed.
                File.Copy(oldPath, newPath, true);
                // The list holds the model itself, so model.Path now points at the copy. The source
                // file is never written, only the copy below.
                model.Path = newPath;
                frameInfos.Add(model);
            }

            foreach (var frame in frameInfos)
            {
                //图片
                var bitmap = ImageMethods.SourceFrom(frame.Path);

                DrawingVisual drawingVisual = new DrawingVisual();
                double rateWidth = 0;
                double rateHeight = 0;
                // The ratios of frame size to canvas size scale the overlay to the frame. For
                // example, an 800x600 frame with a 400x300 canvas gives ratios of 2, so the
                // 400x300 render is drawn at 800x600 and covers the whole frame.
                System.Windows.Application.Current.Dispatcher.Invoke(() =>
                {
                    rateWidth = frame.OriginWidth / LayoutRoot.Width;
                    rateHeight = frame.OriginHeight / LayoutRoot.Height;
                });

                //遍历，然后加入每张图片
                using (DrawingContext dc = drawingVisual.RenderOpen())
                {
                    dc.DrawImage(bitmap, new Rect(0, 0, bitmap.Width, bitmap.Height));
                    dc.DrawImage(render, new Rect(0, 0, render.Width * rateWidth, render.Height * rateHeight));
                }

                // The target uses the frame's own pixel size and DPI, so output keeps the frame's
                // resolution. Overlay drawn beyond it is clipped.
                RenderTargetBitmap newRtb = new RenderTargetBitmap(
                                bitmap.PixelWidth, bitmap.PixelHeight,
                                bitmap.DpiX, bitmap.DpiY,
                                PixelFormats.Pbgra32);

                newRtb.Render(drawingVisual);

                //为每一个图片创建编码
                var PngEncoder = new PngBitmapEncoder();
                //导入图片到编码中
                PngEncoder.Frames.Add(BitmapFrame.Create(newRtb));

                // Overwrites the copy with PNG data. The file keeps its earlier extension.
                using (var fs = System.IO.File.Create(frame.Path))
                {
                    //完成
                    PngEncoder.Save(fs);
                }
                // Forces a collection after each frame so that frame's bitmaps can be released
                // before the next is loaded.
                GC.Collect();
            }

            Application.Current.Dispatcher.Invoke(() =>
            {
                // The list is rebuilt from the rendered files. Ids restart at 1, and each rebuilt
                // frame keeps its own Delay and edited CurrentDelay; a file that fails adds none.
                App.Locator.Bottom.FrameInfoModels.Clear();
                foreach (var frameInfo in frameInfos)
                {
                    // The count before AddFile locates the one model it appends. AddFile gives
                    // that model the largest existing delay, so the frame's own Delay and
                    // CurrentDelay are written back over it.
                    int count = App.Locator.Bottom.FrameInfoModels.Count;
                    AddFile(frameInfo.Path);
                    if (App.Locator.Bottom.FrameInfoModels.Count > count)
                    {
                        App.Locator.Bottom.FrameInfoModels[count].Delay = frameInfo.Delay;
                        App.Locator.Bottom.FrameInfoModels[count].CurrentDelay = ((FrameInfoModel)frameInfo).CurrentDelay;
                    }
                }
            });
        }

        /// <summary>
        /// Multiplying by 1 leaves the laid-out size in device-independent units unchanged.
        /// </summary>
        public static Size GetImageSize(FrameworkElement source)
        {
            //-----获取图片大小-----
            //由于需要所有层都一起获取，所以用整个界面大小去截图（获取布局位置大小）
            double sourcewidth = source.ActualWidth * (1);  //设定倍数，不然截图大小就会出错
            double sourceheight = source.ActualHeight * (1);
            return new Size(sourcewidth, sourceheight);
        }

        /// <summary>
        /// 对任意UI元素进行截图（元素一定要在显示状态）
        /// </summary>
        /// <param name="source">要截图的FrameworkElement</param>
        /// <param name="scale">倍数</param>
        /// <param name="dpi">图像的 DPI 值</param>
        /// <param name="size">设置截图的大小，如果想要截完整，可以获取控件大小给该参数赋值</param>
        public static RenderTargetBitmap GetScaledRender(UIElement source, double scale, double dpi, Size size)
        {
            // Uses the bounds of everything drawn inside the element. When those are empty, it
            // falls back to its laid-out size times scale.
            var finalRect = VisualTreeHelper.GetDescendantBounds(source);
            if (finalRect.IsEmpty)
            {
                var sourceFe = source as System.Windows.FrameworkElement;
                if (sourceFe != null)
                    finalRect = new System.Windows.Rect(new System.Windows.Point(0, 0), new Point(sourceFe.ActualWidth * scale,
                        sourceFe.ActualHeight * scale));
            }
            //-----截图-----
            //通过 RenderTargetBitmap 将 RenderTarget 生成bitmap，并分析原始图像及截图区域大小
            var renderBitmap = new RenderTargetBitmap(
                (int)Math.Round(size.Width),
                (int)Math.Round(size.Height),
                dpi,
                dpi,
                System.Windows.Media.PixelFormats.Pbgra32);

            //DrawingVisual：可视对象，表示呈现矢量图、图像或文本的可视对象。显示为矢量绘图(本质是给绘图绘制内容，并且此类也负责呈现)
            var drawingvisual = new DrawingVisual();
            // The VisualBrush is stretched into the rectangle, so the element fills the drawn
            // area.
            using (var context = drawingvisual.RenderOpen())
            {
                //使用VisualBrush可完整截图 原因：元素可能在ScrollViewer中系统默认只截取ScrollViewer的可视区大小，需设置VisualBrush的值为false才可以获得完整
                var fill = new VisualBrush(source) { AutoLayoutContent = false, Stretch = Stretch.Fill };

                // Clamps the area so it fits size divided by sc and starts at no negative offset.
                // For example, a width of 400 with sc 2 caps the width at 200.
                var sc = TreeVisualHelper.Scale(source);
                if (finalRect.Width > size.Width / sc)
                    finalRect.Width = size.Width / sc;
                if (finalRect.Height > size.Height / sc)
                    finalRect.Height = size.Height / sc;
                if (finalRect.X < 0)
                    finalRect.X = 0;
                if (finalRect.Y < 0)
                    finalRect.Y = 0;
                // ImageCombine passes a scale of 1, so the rectangle is the clamped bounds
                // unchanged.
                Point point = new Point(finalRect.X * scale, finalRect.Y * scale);
                Size s = new Size(finalRect.Width * scale, finalRect.Height * scale);

                context.DrawRectangle(fill, null, new Rect(point, s));
            }

            //将DrawingVisual作为参数，构造位图，并且呈现出来
            renderBitmap.Render(drawingvisual);
            //GetAsFrozen()函数用于取消依赖属性，同时制作出不会改变的副本
            return (RenderTargetBitmap)renderBitmap.GetAsFrozen();
        }

        /// <summary>
        /// 合并GIF
        /// </summary>
        /// <returns></returns>
        public static string GifCombine()
        {
            // The name comes from local time with '-' in place of ':'. Two calls in the same
            // second give the same name, and FileMode.Create overwrites the first GIF.
            var path = Path.Combine(GifPath, DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss") + ".gif");
            var para = new Parameters();
            para.Filename = path;
            using (var stream = new MemoryStream())
            {
                // Encodes into memory first. Frames follow list order, each lasting its
                // CurrentDelay in milliseconds. Each Bitmap is disposed right after use, so its
                // file is not left open. Errors while encoding are not caught here.
                using (var e = new GifEncoder(stream, null, null, para.RepeatCount))
                {
                    for (int i = 0; i < App.Locator.Bottom.FrameInfoModels.Count; i++)
                    {
                        var image = new System.Drawing.Bitmap(App.Locator.Bottom.FrameInfoModels[i].Path);

                        e.AddFrame(image, 0, 0, TimeSpan.FromMilliseconds(App.Locator.Bottom.FrameInfoModels[i].CurrentDelay));
                        image.Dispose();
                    }
                }
                stream.Position = 0;

                // If writing or opening Explorer fails, it returns "" instead of the path.
                try
                {
                    using (var fileStream = new FileStream(
                    para.Filename, FileMode.Create,
                    FileAccess.Write,
                    FileShare.None, 8192,
                    false))
                    {
                        stream.WriteTo(fileStream);
                    }
                    OpenFile(para.Filename);
                    return path;
                }
                catch (Exception)
                {
                    return "";
                }

            }
        }

        #endregion
    }

}
