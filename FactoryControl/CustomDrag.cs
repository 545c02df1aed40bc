using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;

namespace FactoryControl
{
    /// <summary>
    /// The crop box: a movable, resizable box on TargetElement that shows its Background (the crop
    /// preview) inside a white outline.
    /// </summary>
    public class CustomDrag : DragBox
    {
        public CustomDrag()
        {
            BorderBrush = Brushes.White;
        }

        /// <summary>
        /// Position and size of the box in the canvas; the size is 0 until its first layout.
        /// </summary>
        public Rect GetRect => new Rect(Canvas.GetLeft(this), Canvas.GetTop(this), ActualWidth, ActualHeight);

        /// <summary>
        /// Centres the box (by its Width and Height) in TargetElement.
        /// </summary>
        public void SetPosition()
        {
            Canvas.SetLeft(this, Math.Max(0, (TargetElement.ActualWidth - Width) / 2));
            Canvas.SetTop(this, Math.Max(0, (TargetElement.ActualHeight - Height) / 2));
        }
    }
}
