using Common.Core;
using FactoryControl;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Shapes;

namespace GIF.Client.Utility
{
    /// <summary>
    /// Fits the canvas to the visible scroll area and rescales text, shape and stroke children by
    /// the change in size.
    /// </summary>
    public class CanvasHelper
    {
        /// <summary>
        /// gridWidth and gridHeight are the size before the resize; they must be non-zero, or the
        /// scale ratios become infinite.
        /// </summary>
        public static void InitCanvasSize(double gridWidth, double gridHeight)
        {
            Grid grid = (App.Locator.Main.Content as View.Main).grid;

            Canvas canvas = (App.Locator.Main.Content as View.Main).Canvas;
            ScrollViewer scrollViewer = (App.Locator.Main.Content as View.Main).scrollviewer;
            // Before the first layout the grid has no size. Nudging the border by one pixel forces
            // a layout pass, and the method returns without resizing anything.
            if (grid.ActualWidth==0)
            {
                (App.Locator.Main.Content as View.Main).mainBorder.Width += 1;
                (App.Locator.Main.Content as View.Main).mainBorder.Height += 1;
                (App.Locator.Main.Content as View.Main).mainBorder.UpdateLayout();
                return;
            }
            double width = grid.ActualWidth;
            double height = grid.ActualHeight;
            // Shrinks the size by 10% at a time, keeping the aspect ratio, until it fits the
            // viewport. For example, 1000x800 in a 700-wide view becomes 900, 810, then 729, then
            // 656.1.
            while (scrollViewer.ActualHeight < height || scrollViewer.ActualWidth < width)
            {
                width = width * 0.9;
                height = height * 0.9;
            }
            grid.Width = width;
            grid.Height = height;
            canvas.Width = width;
            canvas.Height = height;
            // Runs layout so the new size takes effect before the children are scaled.
            scrollViewer.UpdateLayout();
            canvas.Width = grid.Width;
            canvas.Height = grid.Height;
            double rateWidth = width / gridWidth;
            double rateHeight = height / gridHeight;
            foreach (UIElement item in canvas.Children)
            {
                if (item is CustomDragText)
                {
                    CustomDragText text = item as CustomDragText;
                    text.FontSize = Math.Round(rateWidth * text.FontSize, 0);
                    text.Width = text.Width * rateWidth;
                    text.Height = text.Height * rateHeight;
                    Canvas.SetLeft(text, (double)text.GetValue(Canvas.LeftProperty) * rateWidth);
                    // Top is scaled by the width ratio, as are font size and position, so
                    // positions follow the horizontal scale.
                    Canvas.SetTop(text, (double)text.GetValue(Canvas.TopProperty) * rateWidth);
                }
                if (item is CustomDrag)
                {
                    CustomDrag c = item as CustomDrag;
                    c.Width = c.Width * rateWidth;
                    c.Height = c.Height * rateHeight;
                    Canvas.SetLeft(c, (double)c.GetValue(Canvas.LeftProperty) * rateWidth);
                    Canvas.SetTop(c, (double)c.GetValue(Canvas.TopProperty) * rateWidth);
                    c.UpdateLayout();
                }
            }
            TreeHelper.GetChildObjects<Polyline>(canvas, typeof(Polyline)).ForEach((l) => {
                l.StrokeThickness = l.StrokeThickness * rateWidth;
                l.Height = l.ActualHeight * rateWidth;
                l.Width = l.ActualWidth * rateWidth;
                Canvas.SetLeft(l, (double)l.GetValue(Canvas.LeftProperty) * rateWidth);
                Canvas.SetTop(l, (double)l.GetValue(Canvas.TopProperty) * rateWidth);
                // Points are structs, so each one is removed, scaled and added back. Iterating a
                // ToList copy lets the collection change during the loop.
                l.Points.ToList().ForEach(p => { l.Points.Remove(p); p.X = p.X * rateWidth; p.Y = p.Y * rateWidth; l.Points.Add(p); });
            });
            scrollViewer.UpdateLayout();

        }
    }
}
