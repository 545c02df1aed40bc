/*
 * Drives an interactive crop of an animated image's frames. A draggable box on the main canvas
 * selects a region of the current frame, and a preview of that region is painted as the box's
 * background. Applying the crop cuts every frame to the matching region on a background task. Load
 * must run first to create the box and wire its CropChanged event to UpdateCrop; the commands and
 * CloseScrop then act on that same box through the shared customDrag field. Canvas coordinates
 * become frame pixels through the OriginWidth/canvas.Width and OriginHeight/canvas.Height ratios,
 * and Crop scales once more for frames of another size.
 */
using FactoryControl;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GIF.Client.Utility;
using GIF.Client.View;
using GIF.Core.Util;
using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.IO;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GIF.Client.ViewModel {
    public class GifScropViewModel : ViewModelBase {
        private ConcurrentQueue<CustomDrag> queue = new ConcurrentQueue<CustomDrag>();
        private CustomDrag customDrag;
        private ImageSource imageSource;
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();
        private string actualWidth;
        private string actualHeight;
        private string width;
        private string height;
        /// <summary>
        /// Multiplies every coordinate in UpdateCrop(CustomDrag); with its initial value of 1 it
        /// leaves the canvas-to-pixel mapping unchanged.
        /// </summary>
        private double ScaleDiff = 1;
        /// <summary>
        /// Set by the apply command for the whole background crop and cleared on the UI thread when
        /// it ends; while it is set, Load only removes any box and returns, so no preview is built
        /// over frames being rewritten.
        /// </summary>
        private bool isScropApply = false;

        public GifScropViewModel() {
        }


        public void Load() {
            // The cast yields null if the main window content is not Main, and the Canvas access
            // then throws.
            var canvas = (App.Locator.Main.Content as Main).Canvas;
            // 清除上一张的裁剪器
            if (customDrag != null) {
                canvas.Children.Remove(customDrag);
                customDrag = null;
            }

            if (isScropApply)
                return;

            // The full current frame is loaded here only to record its size in ActualWidth and
            // ActualHeight; ImageSource is replaced by the cropped image further down.
            ImageSource = new BitmapImage(new Uri(App.Locator.Bottom.CurrentFrameInfoModel.Path));
            ActualWidth = ImageSource.Width.ToString("f0");
            ActualHeight = ImageSource.Height.ToString("f0");
            canvas.Background = new SolidColorBrush(Colors.Black) { Opacity = 0.5 };

            // customDrag is always null here after the removal above, so every Load builds a fresh
            // box and wires its handlers.
            if (customDrag == null) {
                customDrag = new CustomDrag();
                // The box starts 50 units smaller than the canvas on each axis, e.g. 350 by 250 on
                // a 400 by 300 canvas; a canvas of 50 or less gets a box of its own size.
                customDrag.Width = canvas.Width > 50 ? canvas.Width - 50 : canvas.Width;
                customDrag.Height = canvas.Height > 50 ? canvas.Height - 50 : canvas.Height;
                customDrag.TargetElement = canvas;

                customDrag.CropChanged += CustomDrag_CropChanged;
                customDrag.PreviewMouseDown += CustomDrag_PreviewMouseDown;

                customDrag.SetPosition();
            }
            if (!canvas.Children.Contains(customDrag))
                canvas.Children.Add(customDrag);

            // 横纵的倍数
            var ratioW = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
            // The ratio maps canvas units to source pixels: an 800-pixel-wide frame on a 400-wide
            // canvas gives 2, so a box edge at canvas x 25 lands on pixel 50.
            var ratioH = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;
            var rect = customDrag.GetRect;

            // 裁剪范围
            var rc = new System.Windows.Int32Rect();
            // 表示调整过
            if (rect.Size != new Size(0, 0)) {
                // A rectangle that already has a size is cast to whole numbers as it is, with no
                // ratio applied.
                rc = new Int32Rect(
                    (int)rect.X,
                    (int)rect.Y,
                    (int)rect.Width,
                    (int)rect.Height);
            }
            else {
                // With no size from GetRect, the region is the box centred in the canvas:
                // ActualWidth 400 and box width 350 give an offset of 25, times ratio 2, so x is
                // 50 and the width is 700 pixels.
                rc = new Int32Rect((int)((canvas.ActualWidth - customDrag.Width) / 2d * ratioW),
                    (int)((canvas.ActualHeight - customDrag.Height) / 2d * ratioH),
                    (int)(customDrag.Width * ratioW),
                    (int)(customDrag.Height * ratioH));
            }
            ImageSource = GIF.Core.Util.ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, rc);
            customDrag.Background = new ImageBrush(ImageSource);

            // 设置实际范围  
            Width = (customDrag.Width * ratioW).ToString("f0");
            // Assigned after the ImageSource setter, so the scaled box size, not the preview's own
            // size, is what Width and Height show.
            Height = (customDrag.Height * ratioH).ToString("f0");

            // 首次更新预览图
            UpdateCrop(customDrag);
        }

        /// <summary>
        /// Drops the reference without touching the canvas, so Load's removal step has nothing to
        /// remove and only builds a new box.
        /// </summary>
        internal void ClearCustomDrag() {
            customDrag = null;
        }

        private void CustomDrag_PreviewMouseDown(object sender, MouseButtonEventArgs e) {
        }

        private void AddQueue(CustomDrag drag) {
            queue = new ConcurrentQueue<CustomDrag>();
            queue.Enqueue(drag);
        }

        private void CustomDrag_CropChanged(object sender, RoutedEventArgs e) {
            var drag = sender as CustomDrag;
            UpdateCrop(drag);
        }

        /// <summary>
        /// Treats GetRect as frame pixels directly, without the canvas ratios or ScaleDiff; any
        /// exception is swallowed and the previous preview stays.
        /// </summary>
        public void UpdateCrop() {
            try {
                var rect = customDrag.GetRect;
                var rc = new Int32Rect(
                        (int)rect.X,
                        (int)rect.Y,
                        (int)rect.Width,
                        (int)rect.Height);
                ImageSource = GIF.Core.Util.ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, rc);
                customDrag.Background = new ImageBrush(ImageSource);
            }
            catch {
            }
        }

        /// <summary>
        /// Scales the box rectangle by ScaleDiff and the canvas ratios, then crops the current
        /// frame file again. GetRect is read outside the try, so a null drag throws to the caller.
        /// </summary>
        public void UpdateCrop(CustomDrag drag) {
            var rect = drag.GetRect;
            try {
                var canvas = (App.Locator.Main.Content as Main).Canvas;
                var ratioW = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
                var ratioH = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;

                var rc = new Int32Rect(
                    (int)(rect.X * ScaleDiff * ratioW),
                    (int)(rect.Y * ScaleDiff * ratioH),
                    (int)(rect.Width * ScaleDiff * ratioW),
                    (int)(rect.Height * ScaleDiff * ratioH));
                // A rectangle that truncates to zero width or height is skipped, e.g. a box 0.4
                // canvas units wide at ratio 2 gives 0 pixels, leaving the previous preview in
                // place.
                if (rc.HasArea) {
                    ImageSource = GIF.Core.Util.ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, rc);
                    drag.Background = new ImageBrush(ImageSource);
                }
            }
            catch (Exception) {
            }
            // Runs after every refresh, including skipped or failed ones, forcing a full
            // collection each time the box changes.
            GC.Collect();
        }
        #region 绑定属性
        public ImageSource ImageSource {
            get { return imageSource; }
            set {
                Set(ref imageSource, value);
                // Each new image also overwrites Width and Height with its own size as
                // whole-number strings; a null image leaves them as they were.
                if (value != null) {
                    Width = value.Width.ToString("f0");
                    Height = value.Height.ToString("f0");
                }
            }
        }

        public string ActualWidth {
            get { return actualWidth; }
            set { Set(ref actualWidth, value); }
        }

        public string ActualHeight {
            get { return actualHeight; }
            set { Set(ref actualHeight, value); }
        }

        public string Width {
            get { return width; }
            set { Set(ref width, value); }
        }

        public string Height {
            get { return height; }
            set { Set(ref height, value); }
        }
        #endregion
        #region 应用返回
        /// <summary>
        /// Expression-bodied, so each read of the property builds a new command around this lambda.
        /// </summary>
        public RelayCommand ScropApplyCommand => new RelayCommand(() => {
            cancellationToken.Cancel();

            App.Locator.Center.Waiting = true;
            var canvas = (App.Locator.Main.Content as Main).Canvas;

            var rect = new System.Windows.Int32Rect();

            // The region is fixed on the UI thread before the task starts, so moving the box later
            // does not change which region the frames are cut to.
            var dragRect = customDrag.GetRect;
            var ratioW = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
            var ratioH = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;

            // 表示调整过
            if (dragRect.Size != new Size(0, 0)) {
                // X and Y are rounded before scaling and then truncated, e.g. X 10.5 becomes 11
                // and then 22 at ratio 2; width is rounded after scaling, height before.
                rect = new Int32Rect(
                    (int)(Math.Round(customDrag.GetRect.X, MidpointRounding.AwayFromZero) * ratioW),
                    (int)(Math.Round(customDrag.GetRect.Y, MidpointRounding.AwayFromZero) * ratioH),
                    (int)Math.Round(customDrag.Width * ratioW),
                    (int)(Math.Round(customDrag.Height) * ratioH));
            }
            else {
                rect = new Int32Rect((int)((canvas.ActualWidth - customDrag.Width) / 2d * ratioW),
                    (int)((canvas.ActualHeight - customDrag.Height) / 2d * ratioH),
                    (int)(customDrag.Width * ratioW),
                    (int)(customDrag.Height * ratioH));
            }

            // The canvas and box turn transparent at once, so the dimmed preview disappears while
            // the crop runs.
            canvas.Background = new SolidColorBrush(Colors.Transparent);
            customDrag.Background = new SolidColorBrush(Colors.Transparent);

            isScropApply = true;
            // Crop runs on a thread-pool thread; every UI change after this point goes through the
            // dispatcher.
            Task.Run(() => {

                try {
                    Crop(rect);
                }
                catch (Exception) {
                    // A frame that cannot be read or written ends the crop with the box removed.
                    CloseScrop();
                }

                // Runs whether Crop succeeded or threw, restoring the speed, text and crop states
                // and clearing the busy flag.
                Application.Current.Dispatcher.Invoke(() => {
                    // 将裁剪器置空
                    customDrag = null;
                    App.Locator.Left.CanSpeed = true;
                    App.Locator.Left.CanText = true;

                    App.Locator.Center.AddScrop = false;
                    App.Locator.Center.Waiting = false;

                    isScropApply = false;
                });

                App.Locator.Center.CanEnabledSpeedRate();
            });
        });

        /// <summary>
        /// Applies the rectangle chosen on the current frame to every frame, scaled by each frame's
        /// size relative to the current one; a frame of the same size uses it unchanged. Each
        /// result is PNG-encoded into a new GUID-named file under GifHelper.EncoderImagePath that
        /// keeps the source file's extension.
        /// </summary>
        private void Crop(Int32Rect rect) {
            var paths = new List<string>();
            var canvas = (App.Locator.Main.Content as Main).Canvas;
            foreach (var model in App.Locator.Bottom.FrameInfoModels) {
                // 横纵的倍数
                var ratioW = model.OriginWidth / App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;
                var ratioH = model.OriginHeight / App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;

                // ToString("0") rounds the scaled value to a whole number, which int.Parse reads
                // back.
                int x = int.Parse((rect.X * ratioW).ToString("0"));
                int y = int.Parse((rect.Y * ratioH).ToString("0"));
                int w = int.Parse((rect.Width * ratioW).ToString("0"));
                int h = int.Parse((rect.Height * ratioH).ToString("0"));
                var rc = new System.Windows.Int32Rect(x, y, w, h);
                var crop = new PngBitmapEncoder();
                crop.Frames.Add(BitmapFrame.Create(
                        GIF.Core.Util.ImageMethods.CropFrom(model.Path, rc)));

                var file = new FileInfo(model.Path);
                var cropPath = Path.Combine(GifHelper.EncoderImagePath, Guid.NewGuid().ToString() + file.Extension);
                paths.Add(cropPath);
                using (var stream = File.Create(cropPath)) {
                    crop.Save(stream);
                }
            }
            // The old frame list is cleared only after every file is written, so an exception
            // inside the loop leaves it intact.
            Application.Current.Dispatcher.Invoke(() => {
                // 将之前的帧集合置空
                App.Locator.Bottom.FrameInfoModels.Clear();
            });
            CloseScrop();
            foreach (var path in paths) {
                // The new files go to GifHelper.AddFile in the same order as the original frames.
                GifHelper.AddFile(path);
            }
        }

        /// <summary>
        /// Cancels without resetting isScropApply or customDrag; CloseScrop takes the box off the
        /// canvas while the field still refers to it, and the next Load removes it again.
        /// </summary>
        public RelayCommand ScropCancelCommand => new RelayCommand(() => {
            cancellationToken.Cancel();
            App.Locator.Center.AddScrop = false;
            CloseScrop();
            App.Locator.Center.CanEnabledSpeedRate();
            App.Locator.Left.CanSpeed = true;
            App.Locator.Left.CanText = true;
        });

        /// <summary>
        /// 取消裁剪
        /// </summary>
        public void CloseScrop() {
            // Marshalled through the dispatcher so both the UI thread and the crop task can call
            // it.
            Application.Current.Dispatcher.Invoke(() => {
                var canvas = (App.Locator.Main.Content as Main).Canvas;

                if (customDrag != null) {
                    canvas.Children.Remove(customDrag);
                }
                canvas.Background = new SolidColorBrush(Colors.Transparent);
                canvas.UpdateLayout();
            });
        }
        #endregion
    }
}
