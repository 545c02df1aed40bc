using System.Windows;
using System.Windows.Controls;

namespace FactoryControl
{
    /// <summary>
    /// A radio button whose icon (its Content) is sized by WidthValue and HeightValue, as in CustomButton.
    /// </summary>
    public class CustomRadioButton : RadioButton
    {
        /// <summary>
        /// Width of the icon (shared with CustomButton).
        /// </summary>
        public static readonly DependencyProperty WidthValueProperty =
            CustomButton.WidthValueProperty.AddOwner(typeof(CustomRadioButton), CustomButton.IconMetadata());

        /// <summary>
        /// Height of the icon (shared with CustomButton).
        /// </summary>
        public static readonly DependencyProperty HeightValueProperty =
            CustomButton.HeightValueProperty.AddOwner(typeof(CustomRadioButton), CustomButton.IconMetadata());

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
            CustomButton.SizeIcon(this);
        }
    }
}
