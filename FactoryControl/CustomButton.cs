using System.Windows;
using System.Windows.Controls;

namespace FactoryControl
{
    /// <summary>
    /// A button whose icon (its Content, e.g. an Image) is sized by WidthValue and HeightValue.
    /// </summary>
    public class CustomButton : Button
    {
        /// <summary>
        /// Width of the icon; NaN (the default) leaves the icon's own width.
        /// </summary>
        public static readonly DependencyProperty WidthValueProperty =
            DependencyProperty.Register(nameof(WidthValue), typeof(double), typeof(CustomButton), IconMetadata());

        /// <summary>
        /// Height of the icon; NaN (the default) leaves the icon's own height.
        /// </summary>
        public static readonly DependencyProperty HeightValueProperty =
            DependencyProperty.Register(nameof(HeightValue), typeof(double), typeof(CustomButton), IconMetadata());

        /// <summary>
        /// Width of the icon.
        /// </summary>
        public double WidthValue
        {
            get { return (double)GetValue(WidthValueProperty); }
            set { SetValue(WidthValueProperty, value); }
        }

        /// <summary>
        /// Height of the icon.
        /// </summary>
        public double HeightValue
        {
            get { return (double)GetValue(HeightValueProperty); }
            set { SetValue(HeightValueProperty, value); }
        }

        protected override void OnContentChanged(object oldContent, object newContent)
        {
            base.OnContentChanged(oldContent, newContent);
            SizeIcon(this);
        }

        /// <summary>
        /// Metadata for the icon sizes (a new instance per owner, as WPF requires).
        /// </summary>
        internal static PropertyMetadata IconMetadata()
        {
            return new PropertyMetadata(double.NaN, (d, e) => SizeIcon((ContentControl)d));
        }

        /// <summary>
        /// Applies the set icon sizes to the button's content.
        /// </summary>
        internal static void SizeIcon(ContentControl button)
        {
            if (button.Content is FrameworkElement icon)
            {
                var width = (double)button.GetValue(WidthValueProperty);
                var height = (double)button.GetValue(HeightValueProperty);
                if (!double.IsNaN(width))
                    icon.Width = width;
                if (!double.IsNaN(height))
                    icon.Height = height;
            }
        }
    }
}
