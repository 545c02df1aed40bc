/*
 * Drives the frame strip under the preview: it holds the ordered frame list, the selected frame,
 * and the flags that enable navigation, deletion and export. Frame Ids are 1-based and kept equal
 * to list position plus one by UpdateId. The selection setter, the Next and Last commands and the
 * playback timer all index the list by that rule. Playback is a DispatcherTimer whose Tick handler
 * advances the selection and sets the next interval from each frame's delay until Stop cancels the
 * token. Export pads frames to a common size before GifHelper builds the GIF, then restores the
 * paths and tool states on the UI thread.
 */
using Common.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GalaSoft.MvvmLight.Messaging;
using GIF.Client.Model;
using GIF.Client.Utility;
using GIF.Client.View;
using HandyControl.Controls;
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Drawing.Imaging;
using System.IO;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;

namespace GIF.Client.ViewModel
{
    public class BottomViewModel : ViewModelBase
    {
        public BottomViewModel()
        {
            // The timer is created once and reused by every Play; only its handler, interval and
            // start state change after this.
            dispatcherTimer = new System.Windows.Threading.DispatcherTimer();
        }
        /// <summary>
        /// 是否可以导出
        /// </summary>
        private bool canExport;

        public bool CanExport
        {
            get { return canExport; }
            set { Set(ref canExport, value); }
        }

        /// <summary>
        /// 是否有帧数据
        /// </summary>
        private bool hasFrame;

        public bool HasFrame
        {
            get { return hasFrame; }
            set { Set(ref hasFrame, value); }
        }

        /// <summary>
        /// 是否可以切换到上一个
        /// </summary>
        private bool canLast;

        public bool CanLast
        {
            get { return canLast; }
            set { Set(ref canLast, value); }
        }

        /// <summary>
        /// 是否可以切换到下一个
        /// </summary>
        private bool canNext;

        public bool CanNext
        {
            get { return canNext; }
            set { Set(ref canNext, value); }
        }

        /// <summary>
        /// 是否是视频
        /// </summary>
        private bool isVideo;

        public bool IsVideo
        {
            get { return isVideo; }
            set { Set(ref isVideo, value); }
        }

        /// <summary>
        /// 是否可以删除所有
        /// </summary>
        private bool canDeleteAll;

        public bool CanDeleteAll
        {
            get { return canDeleteAll; }
            set { Set(ref canDeleteAll, value); }
        }


        /// <summary>
        /// 帧集合
        /// </summary>
        private ObservableCollection<FrameInfoModel> frameInfoModels;

        /// <summary>
        /// Created on first read, so the getter never returns null; assigning a new collection
        /// replaces it and raises change notification.
        /// </summary>
        public ObservableCollection<FrameInfoModel> FrameInfoModels
        {
            get
            {
                if (frameInfoModels == null)
                {
                    frameInfoModels = new ObservableCollection<FrameInfoModel>();
                }
                return frameInfoModels;
            }
            set { Set(ref frameInfoModels, value); }
        }

        /// <summary>
        /// 当前选中的帧模型
        /// </summary>
        private FrameInfoModel currentFrameInfoModel;

        public FrameInfoModel CurrentFrameInfoModel
        {
            get { return currentFrameInfoModel; }
            set
            {
                Set(ref currentFrameInfoModel, value);
                HasFrame = value != null;
                if (value != null)
                {
                    // Speed rate editing stays locked while crop or text editing is open or
                    // playback runs; otherwise selecting any frame unlocks it.
                    if (App.Locator.Center.AddScrop ||
                        App.Locator.Center.AddText ||
                        App.Locator.Center.IsPlaying)
                    {
                        App.Locator.Center.CanChangeRate = false;
                    }
                    else
                    {
                        App.Locator.Center.CanChangeRate = true;

                    }
                    // Id 1 is the first frame and an Id equal to Count is the last, which holds
                    // only while UpdateId has numbered the list; e.g. with 4 frames, selecting Id
                    // 4 gives CanLast true and CanNext false.
                    CanLast = !CurrentFrameInfoModel.Id.Equals(1);
                    CanNext = !CurrentFrameInfoModel.Id.Equals(FrameInfoModels.Count);
                }
            }
        }

        private CancellationTokenSource tokenSource;
        private System.Windows.Threading.DispatcherTimer dispatcherTimer;
        /// <summary>
        /// Needs at least one frame, since it selects FrameInfoModels[0]. Each call makes a fresh
        /// token source, so a Stop issued before this call does not cancel the new run.
        /// </summary>
        public void Play()
        {
            CurrentFrameInfoModel = FrameInfoModels[0];
            tokenSource = new CancellationTokenSource();
            dispatcherTimer.Tick -= DispatcherTimer_Tick;
            dispatcherTimer.Tick += DispatcherTimer_Tick;
            // The first tick fires after the first frame's own delay, so each frame stays up for
            // its CurrentDelay in milliseconds.
            dispatcherTimer.Interval = TimeSpan.FromMilliseconds(CurrentFrameInfoModel.CurrentDelay);
            dispatcherTimer.Start();

        }



        /// <summary>
        /// Advances one frame per tick. The handler unsubscribes itself first and subscribes again
        /// only when playback goes on, and Play removes it before adding it, so repeated Play calls
        /// do not stack handlers.
        /// </summary>
        private void DispatcherTimer_Tick(object sender, EventArgs e)
        {
            // Any exception ends the tick without rethrowing; since the handler was already
            // removed, playback then halts.
            try
            {
                dispatcherTimer.Tick -= DispatcherTimer_Tick;
                // With no selection the handler returns already detached, so playback halts.
                if (CurrentFrameInfoModel is null)
                {
                    return;
                }
                // Because Id is 1-based, index Id is the next frame; e.g. with 3 frames, Id 2
                // queues index 2 (Id 3), and Id 3 wraps to index 0. BeginInvoke only queues the
                // change, which is why the interval below still sees the old selection.
                if (CurrentFrameInfoModel.Id < FrameInfoModels.Count)
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CurrentFrameInfoModel = FrameInfoModels[CurrentFrameInfoModel.Id];
                    }));
                }
                else
                {
                    Application.Current.Dispatcher.BeginInvoke(new Action(() =>
                    {
                        CurrentFrameInfoModel = FrameInfoModels[0];
                    }));
                }
                // The frame change is queued before this check, so the first tick after Stop still
                // moves one frame; the handler then stays detached.
                if (tokenSource.IsCancellationRequested)
                {
                    return;
                }

                dispatcherTimer.Tick += DispatcherTimer_Tick;
                // The queued selection change has not run yet, so the delay is read from the frame
                // about to show: the next by Id, or the first after the last.
                dispatcherTimer.Interval = TimeSpan.FromMilliseconds(FrameInfoModels[CurrentFrameInfoModel.Id % FrameInfoModels.Count].CurrentDelay);
                dispatcherTimer.Start();
            }
            catch (Exception )
            {
            }
        }


        /// <summary>
        /// Only requests cancellation; the timer keeps running, and its next tick sees the token
        /// and does not reattach the handler. Does nothing if Play was never called.
        /// </summary>
        internal void Stop()
        {
            tokenSource?.Cancel();
        }


        /// <summary>
        /// Wraps from the last frame to the first; otherwise index Id is the next frame. Expects a
        /// selected frame.
        /// </summary>
        public RelayCommand NextCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (CurrentFrameInfoModel.Id == FrameInfoModels.Count)
                    {
                        CurrentFrameInfoModel = FrameInfoModels[0];
                    }
                    else
                    {
                        CurrentFrameInfoModel = FrameInfoModels[CurrentFrameInfoModel.Id];
                    }
                });
            }
        }

        /// <summary>
        /// Wraps from the first frame to the last; otherwise index Id - 2 is the previous frame,
        /// e.g. Id 3 selects index 1, which has Id 2. Expects a selected frame.
        /// </summary>
        public RelayCommand LastCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (CurrentFrameInfoModel.Id == 1)
                    {
                        CurrentFrameInfoModel = FrameInfoModels[FrameInfoModels.Count - 1];
                    }
                    else
                    {
                        CurrentFrameInfoModel = FrameInfoModels[CurrentFrameInfoModel.Id - 2];
                    }
                });
            }
        }

        /// <summary>
        /// Removing a frame shifts the later ones down, so UpdateId renumbers them to keep each Id
        /// equal to position plus one.
        /// </summary>
        public RelayCommand<FrameInfoModel> DeleteCommand
        {
            get
            {
                return new RelayCommand<FrameInfoModel>((model) =>
                {
                    FrameInfoModels.Remove(model);
                    UpdateId();
                });
            }
        }

        /// <summary>
        /// An empty list returns before asking. On confirmation every frame and the selection are
        /// dropped, the text and crop overlays are cleared, and all editing modes and tool buttons
        /// are turned off.
        /// </summary>
        public RelayCommand DeleteCommandAll
        {
            get
            {
                return new RelayCommand(() =>
                {
                    if (FrameInfoModels.Count <= 0)
                    {
                        return;
                    }
                    CustomDialog customDialog = new CustomDialog(LanguageHelper.GetValue("DeleteRemind"), LanguageHelper.GetValue("DeleteConfirmInfo"), true)
                    {
                        WindowStartupLocation = WindowStartupLocation.CenterOwner,
                        Owner = Application.Current.MainWindow
                    };
                    customDialog.ShowDialog();
                    // DialogResult is a nullable bool, so closing the dialog without choosing
                    // counts as no.
                    if (customDialog.DialogResult == true)
                    {
                        FrameInfoModels.Clear();
                        CurrentFrameInfoModel = null;
                        UpdateEnabled();
                        App.Locator.GifText.ClearCustomDrag();
                        App.Locator.GifScrop.CloseScrop();
                        App.Locator.GifScrop.ClearCustomDrag();
                        App.Locator.Center.AddText = false;
                        App.Locator.Center.AddScrop = false;
                        App.Locator.Center.AddSpeed = false;

                        App.Locator.Left.CanCrop = false;
                        App.Locator.Left.CanSpeed = false;
                        App.Locator.Left.CanText = false;
                    }
                   
                });
            }
        }
        /// <summary>
        /// 更新Id
        /// </summary>
        public void UpdateId()
        {
            // Numbers frames 1 to Count in list order, the rule that navigation and playback rely
            // on. If nothing is selected and frames remain, the first frame becomes selected.
            int id = 1;
            foreach (var item in FrameInfoModels)
            {
                item.Id = id;
                id++;
            }
            if (CurrentFrameInfoModel is null && FrameInfoModels.Count > 0)
            {
                CurrentFrameInfoModel = FrameInfoModels[0];
            }
            UpdateEnabled();
        }

        public void UpdateEnabled()
        {
            // Crop, text, speed and pen tools, and delete-all, are enabled exactly when at least
            // one frame exists.
            CanDeleteAll = FrameInfoModels.Count > 0;
            App.Locator.Left.CanCrop = CanDeleteAll;
            App.Locator.Left.CanText = CanDeleteAll;
            App.Locator.Left.CanSpeed = CanDeleteAll;
            App.Locator.Left.CanPen = CanDeleteAll;
        }


        /// <summary>
        /// 
        /// 图片黑色底色
        /// </summary>
        /// <param name="Img">原图</param>
        /// <param name="newWidth">折射后的宽度</param>
        /// <param name="newHeight">折射后的高度</param>
        public Bitmap WhiteUp(System.Drawing.Image Img, double newWidth, double newHeight)
        {
            // The target size is rounded to whole pixels, e.g. 399.6 becomes 400.
            int width = int.Parse(Math.Round(newWidth, 0).ToString());
            int height = int.Parse(Math.Round(newHeight, 0).ToString());
            int smallWidth = Img.Width;
            int smallHeight = Img.Height;
            // The offsets center the image; e.g. a 300x200 image in a 400x200 target gets X 50 and
            // Y 0.
            int X = (width - smallWidth) / 2;
            int Y = (height - smallHeight) / 2;
            float dpiX = Img.HorizontalResolution;
            float dpiY = Img.VerticalResolution;
            // The 24bpp format has no alpha channel, so transparent source pixels end up showing
            // the black fill.
            Bitmap bitmap = new Bitmap(width, height, System.Drawing.Imaging.PixelFormat.Format24bppRgb);
            bitmap.SetResolution(dpiX, dpiY);
            Graphics g = Graphics.FromImage(bitmap);
            Rectangle rectangle = new Rectangle(0, 0, width, height);
            SolidBrush brush = new SolidBrush(System.Drawing.Color.Black);
            g.FillRectangle(brush, rectangle);
            // Draws the source at its pixel size at the offset; the rectangle is the source region
            // and covers the whole image when it is no larger than the target.
            g.DrawImage(Img, X, Y, rectangle, GraphicsUnit.Pixel);
            // The input image is disposed here, so callers must not use it afterwards; the
            // returned bitmap belongs to the caller.
            Img.Dispose();  
            g.Dispose();  
            brush.Dispose();
            GC.Collect();
            return bitmap;
        }
        public RelayCommand ExportCommand
        {
            get
            {
                return new RelayCommand(() =>
                {   
                    // Playback is stopped and the busy flag raised before the frames are processed
                    // off the UI thread.
                    App.Locator.Center.Waiting = true;
                    App.Locator.Center.Stop();
                    Task.Run(() => {
                        Thread.Sleep(500);
                        if (App.Locator.GifText.CustomDragModels.Count > 0)
                        {
                            GifHelper.ImageCombine();
                        }
                        // OriginPath keeps each frame's current Path, so the padded copies made
                        // below are used only for GifCombine and are then swapped back.
                        foreach (var frameInfoModel in FrameInfoModels)
                        {
                            frameInfoModel.OriginPath = frameInfoModel.Path;
                        }
                        // Widest and tallest are found separately, so the target can mix two
                        // frames; e.g. 300x200 and 400x150 give 400x200, and both get padded. An
                        // empty list throws here, and the fault continuation then clears Waiting.
                        var maxWidth = FrameInfoModels.OrderByDescending(f => f.OriginWidth).ToArray()[0];
                        var maxHeight = FrameInfoModels.OrderByDescending(f => f.OriginHeight).ToArray()[0];
                        double widthResult = maxWidth.OriginWidth;
                        double heightResult = maxHeight.OriginHeight;
                        foreach (var frameInfoModel in FrameInfoModels)
                        {
                            // Only frames that differ from the target in either dimension are
                            // rewritten, as black-padded PNGs under GifHelper.ReduceImagePath with
                            // a new Guid name.
                            if (frameInfoModel.OriginWidth != widthResult || frameInfoModel.OriginHeight != heightResult)
                            {
                                var bmp = System.Drawing.Image.FromFile(frameInfoModel.Path);
                                var bitmap = WhiteUp(bmp, widthResult, heightResult);
                                string directory = GifHelper.ReduceImagePath;
                                string pngPath = Path.Combine(directory, Guid.NewGuid().ToString() + ".png");
                                bitmap.Save(pngPath, ImageFormat.Png);
                                bitmap.Dispose();
                                frameInfoModel.Path = pngPath;
                            }
                        }
                        GifHelper.GifCombine();
                        foreach (var frameInfoModel in FrameInfoModels)
                        {
                            frameInfoModel.Path = frameInfoModel.OriginPath;
                        }
                        // Invoke waits for the UI thread to reset the editing state, enable the
                        // tools and show the reminder before the reminder task starts.
                        Application.Current.Dispatcher.Invoke(new Action(() => 
                        {
                            App.Locator.Center.Waiting = false;
                            App.Locator.GifText.ClearCustomDrag();
                            App.Locator.GifScrop.CloseScrop();
                            App.Locator.Center.AddText = false;
                            App.Locator.Center.AddScrop = false;
                            App.Locator.Center.AddSpeed = false;
                            
                            App.Locator.Left.CanCrop = true;
                            App.Locator.Left.CanText = true;
                            App.Locator.Left.CanSpeed = true;
                            App.Locator.Left.CanPen = true;
                            App.Locator.Main.ShowRemind = true;
                        }));
                        // A separate task hides the reminder after two seconds without holding up
                        // the export task.
                        Task.Run(()=> {
                            Thread.Sleep(2000);
                            Application.Current.Dispatcher.Invoke(new Action(async ()=> 
                            {
                                App.Locator.Main.ShowRemind = false;
                                // On the first export only, an evaluation dialog follows three
                                // seconds later; the flag is cleared and saved after the dialog
                                // closes, so it shows once.
                                if (Properties.Settings.Default.IsFristTime)
                                {
                                    // Waits without blocking the window.
                                    await Task.Delay(3000);
                                    var evaluationDialog = new GoEvalutionDialog();
                                    // The main window is made topmost only while the modal dialog
                                    // is open.
                                    Application.Current.MainWindow.Topmost = true;
                                    evaluationDialog.WindowStartupLocation = WindowStartupLocation.CenterOwner;
                                    evaluationDialog.Owner = Application.Current.MainWindow;
                                    evaluationDialog.ShowDialog();
                                    Application.Current.MainWindow.Topmost = false;
                                    Properties.Settings.Default.IsFristTime = false;
                                    Properties.Settings.Default.Save();
                                }
                            }));
                           
                        });
                        
                    }).ContinueWith(task => Application.Current.Dispatcher.Invoke(() => App.Locator.Center.Waiting = false), TaskContinuationOptions.OnlyOnFaulted);
                    
                });
            }
        }



    }
}
