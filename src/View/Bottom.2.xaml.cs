using GIF.Client.Model;
using GIF.Client.Utility;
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
        /// The frame strip's WrapPanel is given this transform in Loaded, and RenderAnimation
        /// slides it horizontally.
        /// </summary>
        private TranslateTransform translateFrameInfo = new TranslateTransform();
        /// <summary>
        /// This is the number of 92-pixel frame cells that fit in the list. It stays 5 until the
        /// list's first SizeChanged.
        /// </summary>
        private int frameInfoCount = 5;
        private ScrollViewer scrollViewer;

        public static readonly DependencyProperty DefaultBrushProperty
            = DependencyProperty.Register("DefaultBrush", typeof(Brush), typeof(Bottom), new FrameworkPropertyMetadata(Brushes.Red, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        public Brush DefaultBrush
        {
            get
            {
                return (Brush)GetValue(DefaultBrushProperty);
            }
            set
            {
                SetValue(DefaultBrushProperty, value);
            }
        }

        public Bottom()
        {
            InitializeComponent();
            Loaded += Bottom_Loaded;
        }

        private void Bottom_Loaded(object sender, RoutedEventArgs e)
        {
            // The WrapPanel and ScrollViewer exist only once the ListBox template is applied, so
            // they are looked up here. If the panel is missing, SizeChanged is never hooked and
            // scrollViewer stays null.
            WrapPanel panel = this.FindVisualChild<WrapPanel>(listFrameInfo);
            if (panel == null)
            {
                return;
            }

            panel.RenderTransform = translateFrameInfo;
            scrollViewer = this.FindVisualChild<ScrollViewer>(listFrameInfo);
            listFrameInfo.SizeChanged += ListFrameInfo_SizeChanged;

        }

        private void ListFrameInfo_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            double width = listFrameInfo.ActualWidth;
            // The cast truncates the width before the integer division. For example, a width of
            // 470.8 becomes 470 / 92 = 5 visible frames.
            frameInfoCount = (int)width / 92;
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // GifHelper.AddFile runs on a thread-pool thread, so the click handler returns at
            // once.
            Task.Run(() =>
             {
                 GifHelper.AddFile();
             });
        }

        private void ListBox_SelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // An event that only removes a selection leaves the canvas untouched.
            if (e.AddedItems.Count == 0)
            {
                return;
            }

            App.Locator.Center.RateValue = 5;
            Grid target = (App.Locator.Main.Content as Main).grid;

            // The previous size is kept because InitCanvasSize is given the old dimensions after
            // the grid takes the frame's original size.
            double oldWidth = target.Width;
            double oldHeight = target.Height;

            target.Height = App.Locator.Bottom.CurrentFrameInfoModel.OriginHeight;
            target.Width = App.Locator.Bottom.CurrentFrameInfoModel.OriginWidth;
            // This forces a layout pass so the new size is applied before InitCanvasSize runs.
            target.UpdateLayout();

            CanvasHelper.InitCanvasSize(oldWidth, oldHeight);

            if (App.Locator.Center.AddScrop)
            {
                App.Locator.GifScrop.Load();
            }
            // During playback the strip scrolls so the selected frame stays visible.
            // FrameInfoIndex is the first visible cell, and the offset is 92 pixels per cell.
            if (App.Locator.Center.IsPlaying)
            {
                // The first selection has no removed item to compare against.
                if (e.RemovedItems.Count == 0)
                {
                    return;
                }
                FrameInfoModel removedModel = e.RemovedItems[0] as FrameInfoModel;
                FrameInfoModel selectModel = listFrameInfo.SelectedItem as FrameInfoModel;

                if (removedModel.Id < selectModel.Id)
                {
                    if (selectModel.Id == App.Locator.Bottom.FrameInfoModels.Count)
                    {
                        // When the selection reaches the frame count, the window jumps so the last
                        // cells show. For example, with 20 frames and 5 visible, the index becomes
                        // 15.
                        App.Locator.FrameInfoIndex = selectModel.Id - frameInfoCount;
                    }

                    if (selectModel.Id - frameInfoCount >= App.Locator.FrameInfoIndex)
                    {
                        scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                        App.Locator.FrameInfoIndex++;
                    }
                }
                else
                {
                    // When the removed frame's Id equals the frame count, playback has wrapped, so
                    // the strip returns to the start.
                    if (removedModel.Id == App.Locator.Bottom.FrameInfoModels.Count)
                    {
                        App.Locator.FrameInfoIndex = 0;
                        scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                    }
                    if (removedModel.Id - frameInfoCount <= 0)
                    {
                        App.Locator.FrameInfoIndex--;
                        scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                    }
                    else
                    {
                        if (selectModel.Id <= App.Locator.FrameInfoIndex)
                        {
                            App.Locator.FrameInfoIndex--;
                            scrollViewer.ScrollToHorizontalOffset(92 * App.Locator.FrameInfoIndex);
                        }
                    }
                }
                GC.Collect();
            }
            
        }

        /// <summary>
        /// 水平平移动画
        /// </summary>
        /// <param name="value"></param>
        private void RenderAnimation(double value, TranslateTransform translate, int span = 10)
        {
            TimeSpan timeSpan = TimeSpan.FromMilliseconds(span);
            var doubleAnimation = new DoubleAnimation(value, timeSpan);
            // WPF requires the acceleration and deceleration ratios together to be at most 1; here
            // 0.2 + 0.2 = 0.4.
            doubleAnimation.DecelerationRatio = 0.2;
            doubleAnimation.AccelerationRatio = 0.2;
            translate.BeginAnimation(TranslateTransform.XProperty, doubleAnimation);
        }

        /// <summary>
        /// 寻找Visual Child
        /// </summary>
        /// <typeparam name="childItem">指定该泛型类型必须派生自DependencyObject</typeparam>
        /// <param name="obj">初始遍历对象</param>
        /// <returns></returns>
        private childItem FindVisualChild<childItem>(DependencyObject obj) where childItem : DependencyObject
        {
            //递归遍历子级控件
            for (int i = 0; i < VisualTreeHelper.GetChildrenCount(obj); i++)
            {
                DependencyObject child = VisualTreeHelper.GetChild(obj, i);
                // The search is depth-first in child order. It returns the first match, or null
                // when none exists.
                if (child != null && child is childItem)
                    return (childItem)child;
                else
                {
                    //深度优先递归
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
                Point point = e.GetPosition(listFrameInfo);
                Point pointC = e.GetPosition(listFrameInfo.SelectedItem as ListBoxItem);
                HitTestResult res = VisualTreeHelper.HitTest(listFrameInfo, point);
                if (res == null) return;
                ListBoxItem item = TreeVisualHelper.FindVisualParent<ListBoxItem>(res.VisualHit);
                // A drag starts only from the item that is already selected, so pressing on
                // another item still selects it normally.
                if (item == null || item.Content != listFrameInfo.SelectedItem) return;
                DataObject data = new DataObject(item.Content);
                DragDrop.DoDragDrop(listFrameInfo, data, DragDropEffects.Move);
            }
        }

        private void listFrameInfo_Drop(object sender, DragEventArgs e)
        {
            ListBox lvCurrentItemList = sender as ListBox;
            Point point = e.GetPosition(lvCurrentItemList);
            HitTestResult res = VisualTreeHelper.HitTest(lvCurrentItemList, point);
            if (res == null) return;

            // The payload is the FrameInfoModel placed in the DataObject when the drag started.
            FrameInfoModel itemData = (e.Data.GetData(typeof(FrameInfoModel)) as FrameInfoModel);
            if (itemData == null) return;

            ListBoxItem item = TreeVisualHelper.FindVisualParent<ListBoxItem>(res.VisualHit);
            if (item == null) return;

            FrameInfoModel dropData = (item.Content as FrameInfoModel);
            if (dropData == itemData || dropData == null)
                return;

            int itemIndex = lvCurrentItemList.Items.IndexOf(itemData);
            int dropIndex = lvCurrentItemList.Items.IndexOf(dropData);
            // Moving forward: inserting after the target first leaves the original index
            // unchanged. For example, moving index 2 onto 5 inserts at 6, removes 2, and the item
            // ends at 5.
            if (itemIndex < dropIndex)
            {
                App.Locator.Bottom.FrameInfoModels.Insert(dropIndex + 1, itemData);
                App.Locator.Bottom.FrameInfoModels.RemoveAt(itemIndex);
            }
            else
            {
                // Moving backward: inserting at the target shifts the original down one place, so
                // it is removed at itemIndex + 1. For example, 5 onto 2 inserts at 2 and removes
                // 6.
                int tmp = itemIndex + 1;
                if (lvCurrentItemList.Items.Count + 1 > tmp)
                {
                    App.Locator.Bottom.FrameInfoModels.Insert(dropIndex, itemData);
                    App.Locator.Bottom.FrameInfoModels.RemoveAt(tmp);
                }
            }

            // Ids are renumbered after the reorder because playback scrolling compares them.
            App.Locator.Bottom.UpdateId();
        }
    }
}
