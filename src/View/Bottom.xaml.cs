/*
 * Drives the frame strip at the bottom of the editor, where frame models are selected, dragged
 * into a new order and scrolled along during playback. On load it finds the list's WrapPanel and
 * ScrollViewer and tracks how many 92-pixel slots fit in the list's width. Selecting a frame
 * resizes the main grid to that frame's original size and reinitialises the canvas. During
 * playback it then moves the scroll position one slot at a time, with App.Locator.FrameInfoIndex
 * as the shared scroll cursor.
 */
using FactoryControl;
using GIF.Client.Model;
using GIF.Client.Utility;
using Microsoft.Win32;
using System;
using System.Linq;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;
using System.Windows.Media.Animation;

namespace GIF.Client.View
{
    /// <summary>
    /// Bottom.xaml 的交互逻辑
    /// </summary>
    public partial class Bottom : UserControl
    {
        /// <summary>
        /// Backs DefaultBrush, which defaults to red and binds two-way unless a binding says
        /// otherwise.
        /// </summary>
        public static readonly DependencyProperty DefaultBrushProperty =
         DependencyProperty.Register("DefaultBrush", typeof(Brush), typeof(Bottom),
             new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// 横向滚动条
        /// </summary>
        private System.Windows.Controls.ScrollViewer scrollViewer;

        //帧列表滚动动画
        private TranslateTransform translateFrameInfo = new TranslateTransform();

        /// <summary>
        /// Number of frame slots visible at once; starts at 5 and is recomputed whenever the list
        /// is resized.
        /// </summary>
        private int frameInfoCount = 5;

        public Bottom()
        {
            InitializeComponent();

            this.Loaded += Bottom_Loaded;
        }

        private void Bottom_Loaded(object sender, RoutedEventArgs e)
        {
            // The WrapPanel and ScrollViewer live inside the list's template, so they can only be
            // found once the control has loaded and its visual tree exists.
            if (this.FindVisualChild<System.Windows.Controls.WrapPanel>(listFrameInfo) is WrapPanel wrapPanel)
            {
                wrapPanel.RenderTransform = translateFrameInfo;
                scrollViewer = this.FindVisualChild<System.Windows.Controls.ScrollViewer>(listFrameInfo);
                listFrameInfo.SizeChanged += ListFrameInfo_SizeChanged;
            }
        }

        private void ListFrameInfo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            var width = listFrameInfo.ActualWidth;
            // The width is truncated to int before the integer division, so a 470.6-pixel list
            // gives 470 / 92 = 5 slots, matching the 92-pixel step used for scroll offsets.
            frameInfoCount = (int)width / 92;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Task.Run(() =>
            {
                GifHelper.AddFile();
            });
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            // The ScrollViewer may not have been found at load time, so the lookup is retried here
            // and the handler stops if it still fails.
            if (scrollViewer == null)
            {
                scrollViewer = this.FindVisualChild<System.Windows.Controls.ScrollViewer>(listFrameInfo);
            }
            if (scrollViewer == null)
            {
                return;
            }

            App.Locator.Center.RateValue = 5;
            //更改播放大小
            var mainGrid = (App.Locator.Main.Content as Main).grid;
            // The old size is kept before the grid takes the selected frame's original size, and
            // UpdateLayout lays out the new size before InitCanvasSize is called with the old
            // width and height.
            var ow = mainGrid.Width;
            var oh = mainGrid.Height;
            mainGrid.Height = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;
            mainGrid.Width = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;

            mainGrid.UpdateLayout();

            CanvasHelper.InitCanvasSize(ow, oh);

            if (App.Locator.Center.AddScrop)
            {
                App.Locator.GifScrop.Load();
            }

            // Scrolling follows playback only, and needs a previously selected item to know the
            // direction.
            if (!App.Locator.Center.IsPlaying)
            {
                return;
            }

            if (e.RemovedItems.Count == 0)
            {
                return;
            }
            var oldItem = e.RemovedItems[0] as FrameInfoModel;
            var newItem = listFrameInfo.SelectedItem as FrameInfoModel;

            //帧列表滚动
            if (oldItem.Id < newItem.Id)
            {
                // Moving forward to the frame whose Id equals the frame count puts the cursor so
                // that frame fills the last slot. Otherwise the strip advances once the new Id is
                // frameInfoCount past the cursor: with 5 slots and cursor 0, Id 5 scrolls to 0 and
                // sets cursor 1, then Id 6 scrolls to 92 and sets cursor 2.
                if (newItem.Id == App.Locator.Bottom.FrameInfoModels.Count)
                {
                    App.Locator.FrameInfoIndex = newItem.Id - frameInfoCount;
                }
                if (newItem.Id - frameInfoCount >= App.Locator.FrameInfoIndex)
                {
                    scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                    App.Locator.FrameInfoIndex += 1;
                }
            }
            else
            {
                // A backward step from the frame whose Id equals the frame count, such as going
                // from the last frame to the first, resets the cursor and scrolls to 0.
                if (oldItem.Id == App.Locator.Bottom.FrameInfoModels.Count)
                {
                    App.Locator.FrameInfoIndex = 0;
                    scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                }
                // The cursor steps back one slot when the old frame was within the first
                // frameInfoCount Ids or the new frame is at or before the cursor; the offset is
                // then reapplied in every backward case.
                if (oldItem.Id - frameInfoCount <= 0)
                {
                    App.Locator.FrameInfoIndex -= 1;
                    scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                }
                else if (newItem.Id <= App.Locator.FrameInfoIndex)
                {
                    App.Locator.FrameInfoIndex -= 1;
                    scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                }
                scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
            }
            GC.Collect();
        }

        public Brush DefaultBrush
        {
            get { return (Brush)GetValue(DefaultBrushProperty); }
            set { SetValue(DefaultBrushProperty, value); }
        }

        private void RenderAnimation(double value, TranslateTransform translate, int span = 10)
        {
            TimeSpan duration = TimeSpan.FromMilliseconds(span);
            DoubleAnimation animation = new DoubleAnimation(value, duration);
            animation.DecelerationRatio = 0.2;
            animation.AccelerationRatio = 0.2;
            // Starts the animation.
            translate.BeginAnimation(TranslateTransform.XProperty, animation);
        }

        /// <summary>
        /// Depth-first search of obj's visual descendants that returns the first of type childItem,
        /// testing each child before its own subtree, or null when none matches.
        /// </summary>
        private childItem FindVisualChild<childItem>(DependencyObject obj)
            where childItem : DependencyObject
        {
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);

                if (child != null && child is childItem)
                {
                    return (childItem)child;
                }
                else
                {
                    childItem childOfChild = FindVisualChild<childItem>(child);
                    if (childOfChild != null)
                        return childOfChild;
                }
            }
            return null;
        }

        private void listFrameInfo_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (e.LeftButton == MouseButtonState.Pressed)
            {
                Point pos = e.GetPosition(listFrameInfo);
                HitTestResult result = VisualTreeHelper.HitTest(listFrameInfo, pos);
                if (result == null)
                {
                    return;
                }

                // 查找鼠标按下时所在位置的节点 (返回 null 则说明节点树中没有对应的数据)
                ListBoxItem node = TreeVisualHelper.FindVisualParent<ListBoxItem>(result.VisualHit);
                // Only the selected item can start a drag, so a press on any other item goes on to
                // normal selection.
                if (node == null || node.Content != listFrameInfo.SelectedItem)
                {
                    return;
                }
                // DataObject stores the model under its own type, which the Drop handler reads
                // back with typeof(FrameInfoModel).
                DataObject data = new DataObject(node.Content);
                DragDrop.DoDragDrop(listFrameInfo, data, DragDropEffects.Move);
            }
        }

        private void listFrameInfo_Drop(object sender, DragEventArgs e)
        {
            ListBox current = sender as ListBox;
            Point pos = e.GetPosition(current);
            HitTestResult result = VisualTreeHelper.HitTest(current, pos);
            if (result == null)
            {

            }
            else
            {
                FrameInfoModel dragData = e.Data.GetData(typeof(FrameInfoModel)) as FrameInfoModel;
                if (dragData == null)
                {
                    return;
                }

                ListBoxItem targetNode = TreeVisualHelper.FindVisualParent<ListBoxItem>(result.VisualHit);
                if (targetNode == null)
                {
                    return;
                }

                FrameInfoModel target = targetNode.Content as FrameInfoModel;

                if (target == dragData || target == null)
                {
                    return;
                }

                // Indices come from the ListBox items but are applied to FrameInfoModels, so both
                // must hold the same order.
                int source = current.Items.IndexOf(dragData);
                int sourceTo = current.Items.IndexOf(target);

                // Moving forward inserts after the target before removing, which keeps the source
                // index valid: B onto D in A,B,C,D,E gives A,B,C,D,B,E, then A,C,D,B,E.
                if (source < sourceTo)
                {
                    App.Locator.Bottom.FrameInfoModels.Insert(sourceTo + 1, dragData);
                    App.Locator.Bottom.FrameInfoModels.RemoveAt(source);
                }
                else
                {
                    // Moving backward inserts at the target first, which shifts the original one
                    // place right, so it is removed at source + 1: D onto B gives A,D,B,C,D,E,
                    // then A,D,B,C,E.
                    int removeIndex = source + 1;
                    if ((current.Items.Count + 1) > removeIndex)
                    {
                        App.Locator.Bottom.FrameInfoModels.Insert(sourceTo, dragData);
                        App.Locator.Bottom.FrameInfoModels.RemoveAt(removeIndex);
                    }
                }

                // Runs after every completed move, since the scrolling above compares Ids.
                App.Locator.Bottom.UpdateId();
            }
        }
    }
}
