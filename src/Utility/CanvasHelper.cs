/*
 * Fits the main view's editing grid and canvas inside the surrounding scroll viewer and rescales
 * every overlay to match. The view parts are taken from the main window content, and the new size
 * is found by repeated shrinking. Text boxes, drag items and pen polylines are then scaled by the
 * resulting ratio.
 */
using Common.Core;
using FactoryControl;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace GIF.Client.Utility
{
    public class CanvasHelper
    {
        /// <summary>
        /// 初始化画布的大小
        /// </summary>
        public static void InitCanvasSize(double gridWidth, double gridHeight)
        {
            var grid = (App.Locator.Main.Content as View.Main).grid;
            var canvas = (App.Locator.Main.Content as View.Main).Canvas;
            var scrollviewer = (App.Locator.Main.Content as View.Main).scrollviewer;
            //FixMe:选中视频后，就无法获取到scrollviewer的高度，重新选较小的视频，有概率拖拽文字的时候崩溃，所以需要判断画布实际宽度为0，刷新一下界面
            if (grid.ActualWidth == 0)
            {
                (App.Locator.Main.Content as View.Main).mainBorder.Width += 1;
                (App.Locator.Main.Content as View.Main).mainBorder.Height += 1;
                (App.Locator.Main.Content as View.Main).mainBorder.UpdateLayout();
                // This returns without scaling anything: the border grows by one pixel and forces
                // a layout pass so the grid gets a measured size.
                return;
            }
            double width = grid.ActualWidth;
            double height = grid.ActualHeight;
            // Shrinks both sides by 10% per step until both fit. For example, a 1000x600 grid in
            // an 800x500 viewer goes to 900x540, then 810x486, then 729x437.4, which fits.
            while(height > scrollviewer.ActualHeight || width > scrollviewer.ActualWidth)
            {
                width = width * 0.90;
                height = height * 0.90;
            }
            grid.Width = width;
            grid.Height = height;
            canvas.Width = width;
            canvas.Height = height;
            scrollviewer.UpdateLayout();
            canvas.Width = grid.Width;
            canvas.Height  = grid.Height;
            // Overlays are multiplied by new width over gridWidth, so callers pass the size the
            // overlays currently match; 729 over 1000 gives 0.729.
            var rateWidth = width / gridWidth;
            var rateHeight = height / gridHeight;
            foreach (var child in canvas.Children)
            {
                if (child is CustomDragText)
                {
                    var item = child as CustomDragText;
                    // Font size scales with width and is rounded to a whole number, so 20 at ratio
                    // 0.729 gives 14.58, which rounds to 15.
                    item.FontSize = System.Math.Round(rateWidth * item.FontSize,0);
                    item.Width *= rateWidth;
                    item.Height *= rateHeight;
                    Canvas.SetLeft(item, (double)item.GetValue(Canvas.LeftProperty) * rateWidth);
                    Canvas.SetTop(item, (double)item.GetValue(Canvas.TopProperty) * rateWidth);
                }

                if (child is CustomDrag)
                {
                    var item = child as CustomDrag;
                    item.Width *= rateWidth;
                    item.Height *= rateHeight;
                    Canvas.SetLeft(item, (double)item.GetValue(Canvas.LeftProperty) * rateWidth);
                    Canvas.SetTop(item, (double)item.GetValue(Canvas.TopProperty) * rateWidth);
                    item.UpdateLayout();
                }
                
            }
            //画笔画的线段计算
            var polylines = TreeHelper.GetChildObjects<Polyline>(canvas, typeof(Polyline));
            polylines.ForEach(l=> {
                l.StrokeThickness *= rateWidth;
                l.Height = l.ActualHeight * rateWidth;
                l.Width = l.ActualWidth * rateWidth;
                Canvas.SetLeft(l, (double)l.GetValue(Canvas.LeftProperty) * rateWidth);
                Canvas.SetTop(l, (double)l.GetValue(Canvas.TopProperty) * rateWidth);
                // Point is a value type, so changing p alters only a copy, and each point is
                // therefore removed and re-added after scaling. Iterating a snapshot avoids
                // changing the collection being enumerated. Removing from the front while
                // appending to the end keeps the original order: [a,b,c] becomes [b,c,a'], then
                // [c,a',b'], then [a',b',c'].
                var pointlist = l.Points.ToList();
                pointlist.ForEach(p =>
                {
                    l.Points.Remove(p);
                    p.X *= rateWidth;
                    p.Y *= rateWidth;
                    l.Points.Add(p);
                });
            });
            scrollviewer.UpdateLayout();
        }

    }
}
