// Stand-in for the HandyControl colour picker (XAML namespace https://handyorg.github.io/handycontrol):
// a row of colour swatches that sets SelectedBrush.
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;
using System.Windows.Media;

[assembly: XmlnsDefinition("https://handyorg.github.io/handycontrol", "HandyControl.Controls")]

namespace HandyControl.Controls
{
    /// <summary>
    /// Colour picker made of swatch buttons; clicking one sets SelectedBrush.
    /// </summary>
    public class ColorPicker : ContentControl
    {
        /// <summary>
        /// The picked colour; binds two-way by default.
        /// </summary>
        public static readonly DependencyProperty SelectedBrushProperty = DependencyProperty.Register(
            nameof(SelectedBrush), typeof(SolidColorBrush), typeof(ColorPicker),
            new FrameworkPropertyMetadata(Brushes.Black, FrameworkPropertyMetadataOptions.BindsTwoWayByDefault));

        /// <summary>
        /// The picked colour.
        /// </summary>
        public SolidColorBrush SelectedBrush
        {
            get { return (SolidColorBrush)GetValue(SelectedBrushProperty); }
            set { SetValue(SelectedBrushProperty, value); }
        }

        /// <summary>
        /// Builds the swatches as the control's content.
        /// </summary>
        public ColorPicker()
        {
            var panel = new WrapPanel();
            Color[] colors =
            {
                Colors.Black, Colors.White, Colors.Gray, Colors.Red, Colors.Orange, Colors.Yellow,
                Colors.Green, Colors.Cyan, Colors.Blue, Colors.Purple, Colors.Magenta, Colors.Brown
            };
            foreach (var color in colors)
            {
                var swatch = new Button
                {
                    Width = 24,
                    Height = 24,
                    Margin = new Thickness(2),
                    Background = new SolidColorBrush(color),
                    ToolTip = color.ToString()
                };
                swatch.Click += (s, e) => SelectedBrush = new SolidColorBrush(color);
                panel.Children.Add(swatch);
            }
            Content = panel;
        }
    }
}
