using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Shapes;
using System.IO;
using System.Threading.Tasks;
using GIF.Client.Utility;
using System.Windows.Ink;
using System.Linq;
using System.Windows.Media;
using Common.Core;
using GIF.Core.Extension;
using System.Management;

namespace GIF.Client.View
{
    /// <summary>
    /// Main.xaml 的交互逻辑
    /// </summary>
    public partial class Main : UserControl
    {
        /// <summary>
        /// Width at which the rate panel reaches 60; wider windows keep widening it, since
        /// Main_SizeChanged does not clamp.
        /// </summary>
        const double maxWidth = 1880;

        Point _clickPoint = new(0d, 0d);
        private Polyline? polyLine;
        readonly DrawingAttributes drawAttr;
        public Main()
        {
            InitializeComponent();

            SizeChanged += Main_SizeChanged;
            Loaded += Main_Loaded;
        }
        private void Main_Loaded(object sender, RoutedEventArgs e)
        {
            grid.MouseLeftButtonDown += LayoutRoot_MouseLeftButtonDown;
            grid.MouseMove += LayoutRoot_MouseMove;
            grid.MouseLeftButtonUp += LayoutRoot_MouseUp;
        }
        /// <summary>
        /// Records the press point for panning and, in pen mode, starts a new Polyline, so each
        /// press is a separate stroke.
        /// </summary>
        private void LayoutRoot_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            scrollviewer.Focus();
            _clickPoint = e.GetPosition((Grid)sender);

            if (App.Locator.Left.PenChecked)
            {
                polyLine = new Polyline();
                polyLine.Stroke = (Brush)App.Locator.GifPen.SelectedBrush;
                polyLine.StrokeThickness = App.Locator.GifPen.FontSize;
                LayoutRoot.Children.Add(polyLine);
            }
        }

        private void LayoutRoot_MouseUp(object sender, MouseButtonEventArgs e)
        {
            polyLine = null;
        }
        /// <summary>
        /// While the left button is held this pans the view from the press point, even when the pen
        /// or eraser is on.
        /// </summary>
        private void LayoutRoot_MouseMove(object sender, MouseEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                var position = e.MouseDevice.GetPosition((Grid)sender);

                var xOffset = _clickPoint.X - position.X;
                var yOffset = _clickPoint.Y - position.Y;

                scrollviewer.ScrollToHorizontalOffset(scrollviewer.HorizontalOffset + xOffset);
                scrollviewer.ScrollToVerticalOffset(scrollviewer.VerticalOffset + yOffset);

                if (polyLine != null)
                {
                    // The first move adds only the press point, so the stroke starts where the
                    // button went down.
                    if (polyLine.Points.Count == 0)
                    {
                        polyLine.Points.Add(new Point(_clickPoint.X, _clickPoint.Y));
                    }
                    else
                    {
                        polyLine.Points.Add(position);
                    }
                }

                // Eraser: removes points inside a 20 by 20 box around the cursor from every
                // stroke, so the remaining neighbours get joined.
                if (App.Locator.GifPen.IsClearPen)
                {
                    (App.Locator.Main.Content as Main)!.Canvas.GetChildObjects<Polyline>(typeof(Polyline)).ForEach(l =>
                    {
                        // Iterates a copy, since removing from Points while enumerating it would
                        // throw.
                        l.Points.ToList().ForEach(point =>
                        {
                            var x = position.X;
                            var y = position.Y;
                            if (point.X >= x - 10 && point.X < x + 10 && point.Y >= y - 10 && point.Y < y + 10)
                            {
                                l.Points.Remove(point);
                            }
                        });
                    });
                }
            }
        }

        /// <summary>
        /// Linear from 40 at 728 to 60 at maxWidth; 1304 gives 576 / 1152 * 20 + 40 = 50.
        /// </summary>
        private void Main_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = ActualWidth > 728 ? (ActualWidth - 728) / (maxWidth - 728) * 20 + 40 : 40;
            gridSlider.Width = width;
        }

        /// <summary>
        /// Files are added as soon as a drag enters. Any failure, including data with no file list,
        /// is swallowed.
        /// </summary>
        private void btnExport_DragEnter(object sender, DragEventArgs e)
        {
            try
            {
                Array fileNames = ((Array)e.Data.GetData(DataFormats.FileDrop)!);
                for (var i = 0; i < fileNames.Length; i++)
                {
                    string fileName = fileNames.GetValue(i)!.ToString()!;
                    FileInfo fInfor = new(fileName);
                    // Folders are skipped, not expanded.
                    if ((fInfor.Attributes & FileAttributes.Directory) == 0)
                    {
                        Task.Run(() => GifHelper.AddFile(fInfor.FullName));
                    }
                }
            }
            catch (Exception)
            {
            }
        }

        private void btnExport_Click(object sender, RoutedEventArgs e)
        {
            Task.Run(() => GifHelper.AddFile());
        }

        public Canvas Canvas => LayoutRoot;

        /// <summary>
        /// Zooms relative to the last value: 4 to 5 multiplies the size by 1.25, so 800 wide
        /// becomes 1000.
        /// </summary>
        private void Slider_ValueChanged(object sender, RoutedPropertyChangedEventArgs<double> e)
        {
            if (grid == null) return;

            if (grid.Background != null)
            {
                var scale = e.NewValue / e.OldValue;
                grid.SetValue(WidthProperty, grid.ActualWidth * scale);
                grid.SetValue(HeightProperty, grid.ActualHeight * scale);
                LayoutRoot.UpdateLayout();
            }
        }

        /// <summary>
        /// Never below 2; at 3 or less it snaps to 2. This also rescales the grid through
        /// Slider_ValueChanged.
        /// </summary>
        private void btnReduceRate_Click(object sender, RoutedEventArgs e)
        {
            if (sliderRate.Value > 3)
            {
                sliderRate.Value -= 1;
            }
            else
            {
                sliderRate.Value = 2;
            }
        }

        private void btnIncreaseRate_Click(object sender, RoutedEventArgs e)
        {
            if (sliderRate.Value < 9)
            {
                sliderRate.Value += 1;
            }
            else
            {
                sliderRate.Value = 10;
            }
        }

        /// <summary>
        /// grid.Width and Height are NaN until set explicitly, and that is what CanvasHelper gets
        /// as the previous size.
        /// </summary>
        private void Border_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (e.PreviousSize.Width == 0) return;
            if (App.Locator.Bottom.CurrentFrameInfoModel == null) return;

            var lastWidth = grid.Width;
            var lastHeight = grid.Height;

            grid.Height = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;
            grid.Width = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;

            grid.UpdateLayout();
            
            CanvasHelper.InitCanvasSize(lastWidth, lastHeight);
        }
    }
}
