using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FactoryControl;
using GIF.Core.Util;
using System.Collections.Concurrent;
using System.Threading;
using System.Collections.Generic;
using GIF.Client.Utility;
using System.Windows;
using System.IO;
using System.Windows.Media.Imaging;
using System.Threading.Tasks;
using System.Runtime;
using System.Windows.Input;
using System.Windows.Controls;
using GIF.Client.View;
using System.Runtime.InteropServices;
using Common.Core;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// View model for crop mode: shows a draggable crop box over the canvas, previews the cropped
    /// current frame in it, and on apply crops every frame and reloads the frame list from the
    /// cropped files.
    /// </summary>
    public class GifScropViewModel : ViewModelBase
    {
        #region 字段及属性
        private ConcurrentQueue<CustomDrag> queue = new ConcurrentQueue<CustomDrag>();
        private CancellationTokenSource cancellationToken = new CancellationTokenSource();
        private double ScaleDiff = 1.0; // 缩放的比例


        public GifScropViewModel()
        {
        }



       

        CustomDrag customDrag = null;

        /// <summary>
        /// Entering crop mode. Any earlier crop box is removed first so at most one box is ever on
        /// the canvas; while an apply is still running, nothing else is done.
        /// </summary>
        public void Load()
        {
            Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
            if(customDrag != null)
            {
                canvas.Children.Remove(customDrag);
                customDrag = null;
            }

            if(isScropApply)
            {
                return;
            }

            // Loading the full frame here sets ActualWidth/ActualHeight to the source size before
            // the setter later overwrites Width/Height with the cropped size.
            ImageSource = new System.Windows.Media.Imaging.BitmapImage(new Uri(App.Locator.Bottom.CurrentFrameInfoModel.Path));
            ActualWidth = ImageSource.Width.ToString("f0");
            ActualHeight = ImageSource.Height.ToString("f0");

            SolidColorBrush brush = new SolidColorBrush(Colors.Black);
            brush.Opacity = 0.5;
            canvas.Background = brush;
            
            if (customDrag == null)
            {
                customDrag = new CustomDrag();
                // The box starts 50 units smaller than the canvas in each direction, unless the
                // canvas is 50 or less, so it is visibly inside the image.
                customDrag.Width = canvas.Width > 50 ? canvas.Width - 50 : canvas.Width;
                customDrag.Height = canvas.Height > 50 ? canvas.Height - 50 : canvas.Height;
                customDrag.TargetElement = canvas;
                customDrag.CropChanged += CustomDrag_CropChanged;
                customDrag.PreviewMouseDown += CustomDrag_PreviewMouseDown;
                customDrag.SetPosition();
            }

            if(!canvas.Children.Contains(customDrag))
            {
                canvas.Children.Add(customDrag);
            }
            // Ratios from canvas units to source pixels; for example an 800-wide frame on a
            // 400-wide canvas gives 2.0, so a box 100 units in covers pixel 200.
            double rateWidth = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
            double rateHeight = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;
            var pos = customDrag.GetRect;
            Int32Rect int32Rect = new Int32Rect();
            // A box not yet laid out reports a zero size, so the rectangle is derived from a box
            // centred on the canvas instead of its reported position.
            if (pos.Size != new Size(0, 0))
            {
                int32Rect = new Int32Rect((int)pos.X, (int)pos.Y, (int)pos.Width, (int)pos.Height);
            }
            else
            {
                int32Rect = new Int32Rect((int)((canvas.ActualWidth - customDrag.Width) / 2 * rateWidth), (int)((canvas.ActualHeight - customDrag.Height) / 2 * rateHeight), (int)(customDrag.Width * rateWidth), (int)(customDrag.Height * rateHeight));
            }

            ImageSource = ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, int32Rect);
            customDrag.Background = new ImageBrush(ImageSource);

            // Written after ImageSource, whose setter would otherwise replace these with the
            // preview bitmap's size.
            Width = (customDrag.Width * rateWidth).ToString("f0");
            Height = (customDrag.Height * rateHeight).ToString("f0");

            UpdateCrop(customDrag);
        }

        internal void ClearCustomDrag()
        {
            customDrag = null;
        }

        private void CustomDrag_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
        }

        private void AddQueue(CustomDrag drag)
        {
            // A new queue replaces the old one on each call, so it never holds more than the
            // latest box.
            queue = new ConcurrentQueue<CustomDrag>();
            queue.Enqueue(drag);
        }
        private void CustomDrag_CropChanged(object sender, RoutedEventArgs e)
        {
            var drag = sender as CustomDrag;
            UpdateCrop(drag);
        }

        /// <summary>
        /// Crops using the box position as pixels directly, with no canvas-to-source scaling; any
        /// failure leaves the previous preview.
        /// </summary>
        public void UpdateCrop()
        {
            try
            {
                var pos = customDrag.GetRect;
                Int32Rect int32Rect = new Int32Rect((int)pos.X, (int)pos.Y, (int)pos.Width, (int)pos.Height);

                ImageSource = ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, int32Rect);
                customDrag.Background = new ImageBrush(ImageSource);
            }
            catch
            {

            }
        }

        /// <summary>
        /// Recomputes the preview for the box's new position in source pixels; a rectangle with no
        /// area is skipped so the preview keeps its last image.
        /// </summary>
        public void UpdateCrop(CustomDrag drag)
        {
            Rect rc = drag.GetRect;
            try
            {
                
                Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
                double rateWidth = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
                double rateHeight = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;
                Int32Rect int32Rect = new Int32Rect((int)(rc.X * ScaleDiff * rateWidth), (int)(rc.Y * ScaleDiff * rateHeight), (int)(rc.Width * ScaleDiff * rateWidth), (int)(rc.Height * ScaleDiff * rateHeight));
                if (int32Rect.HasArea)
                {
                    ImageSource = ImageMethods.CropFrom(App.Locator.Bottom.CurrentFrameInfoModel.Path, int32Rect);
                    drag.Background = new ImageBrush(ImageSource);
                }
            }
            catch (Exception ex)
            {
                
            }

            // Each preview allocates a new cropped bitmap, so a collection is forced after every
            // move to release the previous ones.
            GC.Collect();
        }

        ImageSource imageSource;
        public ImageSource ImageSource
        {
            get { return imageSource; }
            // Any non-null image also overwrites Width/Height with its own size, so assigning a
            // bitmap changes the displayed dimensions.
            set 
            { 
                Set(ref imageSource, value);
                if(value != null)
                {
                    Width = value.Width.ToString("f0");
                    Height = value.Height.ToString("f0");
                } 
            }
        }

        string actualWidth;
        public string ActualWidth
        {
            get { return actualWidth; }
            set { Set(ref actualWidth, value); }
        }

        string actualHeight;
        public string ActualHeight
        {
            get { return actualHeight; }
            set { Set(ref actualHeight, value); }
        }

        string width;
        public string Width
        {
            get { return width; }
            set { Set(ref width, value); }
        }

        string height;
        public string Height
        {
            get { return height; }
            set { Set(ref height, value); }
        }

        bool isScropApply = false;

        #endregion

        #region 应用命令
        public RelayCommand ScropApplyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Apply crop: the rectangle is computed on the UI thread from the box, then
                    // every frame is cropped on a worker thread.
                    cancellationToken.Cancel();
                    App.Locator.Center.Waiting = true;
                    Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
                    Int32Rect int32Rect = new Int32Rect();
                    var pos = customDrag.GetRect;
                    double rateWidth = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth / canvas.Width;
                    double rateHeight = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight / canvas.Height;
                    // Position is rounded before scaling to source pixels, as in Load, which falls
                    // back to a centred box when the size is still zero.
                    if (pos.Size != new Size(0, 0))
                    {
                        int32Rect = new Int32Rect((int)(Math.Round(customDrag.GetRect.X, MidpointRounding.AwayFromZero) * rateWidth), (int)(Math.Round(customDrag.GetRect.Y, MidpointRounding.AwayFromZero) * rateHeight), (int)Math.Round(customDrag.Width * rateWidth), (int)(Math.Round(customDrag.Height) * rateHeight));
                    }
                    else
                    {
                        int32Rect = new Int32Rect((int)((canvas.ActualWidth - customDrag.Width) / 2 * rateWidth), (int)((canvas.ActualHeight - customDrag.Height) / 2 * rateHeight), (int)(customDrag.Width * rateWidth), (int)(customDrag.Height * rateHeight));
                    }

                    canvas.Background = new SolidColorBrush(Colors.Transparent);
                    customDrag.Background = new SolidColorBrush(Colors.Transparent);

                    // Blocks Load from rebuilding the box while the worker runs; it is cleared on
                    // the UI thread only after all frames are written.
                    isScropApply = true;
                    Task.Run(new Action(() =>
                    {
                        Crop(int32Rect);
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            customDrag = null;
                            App.Locator.Left.CanSpeed = true;
                            App.Locator.Left.CanText = true;
                            App.Locator.Center.AddScrop = false;
                            App.Locator.Center.Waiting = false;
                            isScropApply = false;
                        });
                        // Called from the worker thread, after the dispatcher block has finished.
                        App.Locator.Center.CanEnabledSpeedRate();
                    }));

                });
            }
        }

        /// <summary>
        /// 裁剪
        /// </summary>
        private void Crop(Int32Rect rect)
        {
            List<string> fileNames = new List<string>();

            Canvas canvas = (App.Locator.Main.Content as Main).Canvas;

            foreach (var item in App.Locator.Bottom.FrameInfoModels)
            {
                // A frame twice the current frame's width gets twice the x and width; for example
                // rect.X 10 becomes 20.
                double rateWidth = item.OriginWidth / App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;
                double rateHeight = item.OriginHeight / App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;
                // Formatting with "0" rounds to the nearest whole number before parsing back to
                // int.
                int x = int.Parse((rect.X * rateWidth).ToString("0"));
                int y = int.Parse((rect.Y * rateHeight).ToString("0"));
                int width = int.Parse((rect.Width * rateWidth).ToString("0"));
                int height = int.Parse((rect.Height * rateHeight).ToString("0"));
                Int32Rect int32Rect = new Int32Rect(x, y, width, height);
                PngBitmapEncoder encoder = new PngBitmapEncoder();
                var bitamp = ImageMethods.CropFrom(item.Path, int32Rect);
                encoder.Frames.Add(BitmapFrame.Create(bitamp));
                FileInfo fileInfo = new FileInfo(item.Path);
                // The file takes the source extension although the contents are always PNG; a GUID
                // name keeps files from colliding.
                string fileName = Path.Combine(GifHelper.EncoderImagePath, Guid.NewGuid().ToString() + fileInfo.Extension);
                fileNames.Add(fileName);
                using (Stream stream = File.Create(fileName))
                {
                    encoder.Save(stream);
                }
            }

            // The frame collection is bound to the UI, so it is cleared on the dispatcher before
            // the new files are added.
            Application.Current.Dispatcher.Invoke(() =>
            {
                App.Locator.Bottom.FrameInfoModels.Clear();
            });

            CloseScrop();

            foreach (var item in fileNames)
            {
                GifHelper.AddFile(item);
            }
        }


        #endregion

        #region 取消

        /// <summary>
        /// 取消命令
        /// </summary>
        public RelayCommand ScropCancelCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Cancel leaves the frames untouched and re-enables the speed and text modes
                    // that crop mode disabled.
                    cancellationToken.Cancel();
                    App.Locator.Center.AddScrop = false;
                    CloseScrop();
                    App.Locator.Center.CanEnabledSpeedRate();
                    App.Locator.Left.CanSpeed = true;
                    App.Locator.Left.CanText = true;
                });
            }
        }

        /// <summary>
        /// Safe to call from any thread because all canvas changes run through the dispatcher;
        /// removes the box and the dimming background.
        /// </summary>
        public void CloseScrop()
        {
            Application.Current.Dispatcher.Invoke(() =>
            {
                Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
                if(customDrag != null)
                {
                    canvas.Children.Remove(customDrag);
                }
                canvas.Background = new SolidColorBrush(Colors.Transparent);
                canvas.UpdateLayout();
            });
        }
        #endregion

    }
}
