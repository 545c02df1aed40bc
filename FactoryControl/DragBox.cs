using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FactoryControl
{
    /// <summary>
    /// A box on a Canvas that the user moves by dragging and resizes by its edges and corners, kept
    /// inside TargetElement. The common part of CustomDrag and CustomDragText.
    /// </summary>
    public abstract class DragBox : Control
    {
        private const double MinSize = 20;
        private const double Grip = 8;
        // HorizontalAlignment and VerticalAlignment share these numbers: Left/Top, Right/Bottom, Stretch.
        private const int Start = 0, End = 2, Stretch = 3;

        /// <summary>
        /// The box's parts, bottom to top: the subclass's content, the move thumb, the edge and corner
        /// thumbs, the outline, then the subclass's top parts.
        /// </summary>
        private protected readonly Grid root = new Grid();

        /// <summary>
        /// Outline of the box in its BorderBrush.
        /// </summary>
        private protected readonly Border outline = new Border { BorderThickness = new Thickness(1), IsHitTestVisible = false };

        private protected DragBox()
        {
            root.SetBinding(Panel.BackgroundProperty, new Binding(nameof(Background)) { Source = this });
            outline.SetBinding(Border.BorderBrushProperty, new Binding(nameof(BorderBrush)) { Source = this });
            // Thumbs are blank but take the mouse. The first, stretched both ways, fills the box and
            // moves it; the others lie on its edges and corners.
            var blank = new ControlTemplate(typeof(Thumb)) { VisualTree = new FrameworkElementFactory(typeof(Border)) };
            blank.VisualTree.SetValue(Border.BackgroundProperty, Brushes.Transparent);
            var aligns = new[] { Stretch, Start, End };
            foreach (var h in aligns)
            {
                foreach (var v in aligns)
                {
                    root.Children.Add(new Thumb
                    {
                        Template = blank,
                        HorizontalAlignment = (HorizontalAlignment)h,
                        VerticalAlignment = (VerticalAlignment)v,
                        Width = h == Stretch ? double.NaN : Grip,
                        Height = v == Stretch ? double.NaN : Grip,
                        Cursor = h == Stretch ? (v == Stretch ? Cursors.SizeAll : Cursors.SizeNS)
                            : v == Stretch ? Cursors.SizeWE : h == v ? Cursors.SizeNWSE : Cursors.SizeNESW
                    });
                }
            }
            root.Children.Add(outline);
            AddVisualChild(root);
            Canvas.SetLeft(this, 0);
            Canvas.SetTop(this, 0);
            AddHandler(Thumb.DragDeltaEvent, new DragDeltaEventHandler(OnDragDelta));
        }

        /// <summary>
        /// The element (the canvas) the box stays inside.
        /// </summary>
        public FrameworkElement TargetElement { get; set; }

        /// <summary>
        /// Raised after each move or resize, once the box has its new layout.
        /// </summary>
        public event RoutedEventHandler CropChanged;

        protected override int VisualChildrenCount => 1;

        protected override Visual GetVisualChild(int index) => root;

        private void OnDragDelta(object sender, DragDeltaEventArgs e)
        {
            var thumb = (Thumb)e.OriginalSource;
            int h = (int)thumb.HorizontalAlignment, v = (int)thumb.VerticalAlignment;
            bool move = h == Stretch && v == Stretch;
            double x = Canvas.GetLeft(this), y = Canvas.GetTop(this), width = ActualWidth, height = ActualHeight;
            Drag(h, move, e.HorizontalChange, TargetElement.ActualWidth, ref x, ref width);
            Drag(v, move, e.VerticalChange, TargetElement.ActualHeight, ref y, ref height);
            Canvas.SetLeft(this, x);
            Canvas.SetTop(this, y);
            Width = width;
            Height = height;
            UpdateLayout();
            CropChanged?.Invoke(this, new RoutedEventArgs());
        }

        /// <summary>
        /// Moves the box, or the edge the thumb sits on, along one axis, within 0..max.
        /// </summary>
        private static void Drag(int edge, bool move, double change, double max, ref double pos, ref double size)
        {
            if (move)
            {
                pos = Clamp(pos + change, 0, max - size);
            }
            else if (edge == Start)
            {
                double end = pos + size;
                pos = Clamp(pos + change, 0, end - MinSize);
                size = end - pos;
            }
            else if (edge == End)
            {
                size = Clamp(size + change, MinSize, max - pos);
            }
        }

        private static double Clamp(double value, double min, double max) => Math.Max(min, Math.Min(max, value));
    }
}
