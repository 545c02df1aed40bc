using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Data;
using System.Windows.Input;
using System.Windows.Media;

namespace FactoryControl
{
    /// <summary>
    /// A movable, resizable text box on TargetElement. It shows ContentText in its Foreground,
    /// FontFamily and FontSize; the outline (BorderBrush) and the delete button show only while the
    /// pointer is over it, so a render of the canvas holds the text alone.
    /// </summary>
    public class CustomDragText : DragBox
    {
        private readonly TextBlock text = new TextBlock { TextWrapping = TextWrapping.Wrap, Visibility = Visibility.Collapsed };
        private readonly Image icon = new Image();

        public CustomDragText()
        {
            root.Children.Insert(0, text);
            // The transparent background keeps the button clickable when its image is blank.
            var delete = new Border
            {
                Child = icon,
                Background = Brushes.Transparent,
                Width = 16,
                Height = 16,
                Margin = new Thickness(8),
                HorizontalAlignment = HorizontalAlignment.Right,
                VerticalAlignment = VerticalAlignment.Top,
                Cursor = Cursors.Hand
            };
            delete.MouseLeftButtonUp += (s, e) =>
            {
                e.Handled = true;
                DeleteEvent?.Invoke(this);
            };
            root.Children.Add(delete);
            var hover = new Binding(nameof(IsMouseOver)) { Source = this, Converter = new BooleanToVisibilityConverter() };
            outline.SetBinding(VisibilityProperty, hover);
            delete.SetBinding(VisibilityProperty, hover);
        }

        /// <summary>
        /// Raised with the box when its delete button is clicked.
        /// </summary>
        public event Action<CustomDragText> DeleteEvent;

        /// <summary>
        /// The text shown in the box.
        /// </summary>
        public string ContentText
        {
            get { return text.Text; }
            set { text.Text = value; }
        }

        /// <summary>
        /// Whether the text is shown.
        /// </summary>
        public bool HasContent
        {
            get { return text.Visibility == Visibility.Visible; }
            set { text.Visibility = value ? Visibility.Visible : Visibility.Collapsed; }
        }

        /// <summary>
        /// Image of the delete button.
        /// </summary>
        public ImageSource DefaultUri
        {
            get { return icon.Source; }
            set { icon.Source = value; }
        }
    }
}
