/*
 * Hosts the scrollable, zoomable surface that shows the current GIF frame. Left-button drags pan
 * the scroll viewer and, depending on shared state in App.Locator, draw freehand polylines on
 * LayoutRoot or erase points near the cursor. A zoom slider, step buttons and window resizing
 * rescale the grid and the slider panel. Files are imported by button, click or drag, and each
 * call to GifHelper.AddFile runs on a thread-pool task so the UI thread is not blocked.
 */
using GIF.Client.Utility;
using GIF.Client.View.Controls;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;
using Common.Core;
using System.Runtime.ExceptionServices;
using System.Security;
using System.Windows.Ink;
using System.Windows.Input;
using System.Drawing;
using Point = System.Windows.Point;
using System.IO;
using System.Threading.Tasks;

namespace GIF.Client.View
{
    /// <summary>
    /// Main.xaml 的交互逻辑
    /// </summary>
    public partial class Main : UserControl
    {
        #region Init

        public Main()
        {
            InitializeComponent();
            this.SizeChanged += Main_SizeChanged;
            this.Loaded += Main_Loaded;
        }

        /// <summary>
        /// Press position in grid coordinates. It is kept for the whole drag and is both the pan
        /// anchor and the first point of a new stroke.
        /// </summary>
        private Point _clickPoint = new Point(0, 0);
        /// <summary>
        /// Control width at which the slider panel reaches its largest size; see Main_SizeChanged.
        /// </summary>
        private double maxWidth = 1880;
        /// <summary>
        /// The stroke being drawn. It is non-null only between a pen press and the button release.
        /// </summary>
        private Polyline polyLine;
        private DrawingAttributes drawAttr;

        /// <summary>
        /// 初始化执行事件
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void Main_Loaded(object sender, RoutedEventArgs e)
        {
            //添加鼠标移动事件
            // Loaded fires again each time the view is shown, so the handlers are removed first.
            grid.MouseLeftButtonDown -= LayoutRoot_MouseLeftButtonDown;
            grid.MouseLeftButtonDown += LayoutRoot_MouseLeftButtonDown;
            grid.MouseMove -= LayoutRoot_MouseMove;
            grid.MouseMove += LayoutRoot_MouseMove;
            grid.MouseLeftButtonUp -= LayoutRoot_MouseUp;
            grid.MouseLeftButtonUp += LayoutRoot_MouseUp;
        }

        /// <summary>
        /// 鼠标按下事件记录下坐标
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            scrollviewer.Focus();
            // Taking focus first lets the scroll viewer handle keyboard input after the click.
            _clickPoint = e.GetPosition((Grid)sender);

            if (App.Locator.Left.PenChecked)
            {
                // Each pen press starts a new Polyline. The stroke uses the pen's selected brush,
                // and its thickness comes from the pen's FontSize value. The line is added to
                // LayoutRoot, which the eraser later searches.
                polyLine = new Polyline();
                polyLine.Stroke = App.Locator.GifPen.SelectedBrush;
                polyLine.StrokeThickness = App.Locator.GifPen.FontSize;
                LayoutRoot.Children.Add(polyLine);
            }

        }

        private void LayoutRoot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            // Clearing the stroke stops later moves from extending it, even if the pen stays
            // selected.
            polyLine = null;
        }

        /// <summary>
        /// 窗体内容区域移动事件 移动滚动条
        /// </summary>
        /// <param name="sender"></param>
        /// <param name="e"></param>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {

            if (e.LeftButton == MouseButtonState.Pressed)
            {
                //获取当前鼠标按下的位置
                Point position = e.MouseDevice.GetPosition((Grid)sender);
                // The offset is the press point minus the current point, so dragging right by 30
                // units scrolls left by 30.
                double h = _clickPoint.X - position.X;
                double v = _clickPoint.Y - position.Y;
                scrollviewer.ScrollToHorizontalOffset(scrollviewer.HorizontalOffset + h);
                scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset + v);

                if (polyLine != null)
                {
                    // On the first move the stroke only receives the press point, so the line
                    // starts where the button went down. Later moves append the cursor position.
                    if (polyLine.Points.Count == 0)
                    {
                        polyLine.Points.Add(new Point(_clickPoint.X, _clickPoint.Y));
                    }
                    else
                        polyLine.Points.Add(position);
                }


                // In eraser mode, every Polyline on the Main view's canvas loses the points that
                // fall inside a square around the cursor. The square reaches 10 units each way,
                // with the lower edges included and the upper edges excluded.
                if (App.Locator.GifPen.IsClearPen)
                {
                    Main mainView = App.Locator.Main.Content as Main;
                    Canvas canvas = mainView.Canvas;
                    List<Polyline> polyLines = TreeHelper.GetChildObjects<Polyline>(canvas, typeof(Polyline));
                    polyLines.ForEach(l =>
                    {
                        // The removal loop walks a copy of the points, so removing from l.Points
                        // does not disturb the enumeration.
                        List<Point> points = l.Points.ToList();
                        points.ForEach(point =>
                        {
                            double posX = position.X;
                            double posY = position.Y;
                            if (point.X >= posX - 10 && point.X < posX + 10 && point.Y >= posY - 10 && point.Y < posY + 10)
                                l.Points.Remove(point);
                        });

                    });

                }


            }

        }

        private void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Scales the slider panel from 40 to 60 as the width grows from 728 to maxWidth. For
            // example, a width of 1304 gives (1304 - 728) / (1880 - 728) * 20 + 40 = 50, and any
            // width of 728 or less gives 40.
            double width = this.ActualWidth > 728 ? (this.ActualWidth - 728) / (maxWidth - 728) * 20 + 40 : 40;
            gridSlider.Width = width;

        }

        private void btnExport_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                // Reads the dropped paths. Any exception raised while reading them, or while
                // building FileInfo objects, is caught below and the drag is ignored.
                Array fileNames = (Array)e.Data.GetData(System.Windows.DataFormats.FileDrop);

                for (int i = 0; i < fileNames.Length; i++)
                {
                    string filePath = fileNames.GetValue(i).ToString();
                    FileInfo fileInfo = new FileInfo(filePath);
                    //是文件夹
                    if ((fileInfo.Attributes & FileAttributes.Directory) == FileAttributes.Directory)
                    {
                    }
                    else
                    {
                        // Folders are skipped. Each file is passed to GifHelper.AddFile on its own
                        // thread-pool task, so several files may be added concurrently.
                        Task.Run(() =>
                        {
                            GifHelper.AddFile(fileInfo.FullName);
                        });
                    }

                }
            }
            catch (Exception)
            { }
        }
        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                GifHelper.AddFile();
            });
        }

        #endregion

        #region Method
        public Canvas Canvas
        {
            // Exposes LayoutRoot so that code holding the Main view can reach the drawing canvas;
            // the eraser above uses it.
            get { return this.LayoutRoot; }
        }

        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (grid == null) return;
            if (grid.Background != null)
            {
                // Only runs once grid has a background. It scales the grid's current size by the
                // change in slider value, so going from 2 to 3 multiplies the width and height by
                // 1.5.
                double ratio = e.NewValue / e.OldValue;
                grid.SetValue(WidthProperty, grid.ActualWidth * ratio);
                grid.SetValue(HeightProperty, grid.ActualHeight * ratio);
                LayoutRoot.UpdateLayout();
            }
        }

        private void btnReduceRate_Click(object sender, RoutedEventArgs e)
        {
            // Steps the zoom down by one, with a floor of 2: from 3 or less it jumps straight to
            // 2.
            if (sliderRate.Value > 3)
                sliderRate.Value -= 1;
            else
                sliderRate.Value = 2;
        }

        private void btnIncreaseRate_Click(object sender, RoutedEventArgs e)
        {
            // Steps the zoom up by one, with a ceiling of 10: from 9 or more it jumps straight to
            // 10.
            if (sliderRate.Value < 9)
                sliderRate.Value += 1;
            else
                sliderRate.Value = 10;
        }

        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // The first layout pass (previous width 0) and the case with no current frame are
            // skipped.
            if (e.PreviousSize.Width == 0) return;
            if (App.Locator.Bottom.CurrentFrameInfoModel == null) return;
            // The old size is captured before the grid is reset, because InitCanvasSize needs it
            // to rescale canvas content to the frame's original size.
            double preWidth = grid.Width;
            double preHeight = grid.Height;
            grid.Height = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;
            grid.Width = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;
            grid.UpdateLayout();
            //处理圆圈
            CanvasHelper.InitCanvasSize(preWidth, preHeight);
        }

        private void StackPanel_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // Clicking the panel uses the same path as the import button.
            Task.Run(() =>
            {
                GifHelper.AddFile();
            });
        }

        #endregion



    }
}
