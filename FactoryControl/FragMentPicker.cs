using System.Windows;
using System.Windows.Controls;

namespace FactoryControl
{
    /// <summary>
    /// A range picker: a Value meant to stay between BeginValue and EndValue.
    /// </summary>
    public class FragMentPicker : Control
    {
        /// <summary>
        /// The picked value.
        /// </summary>
        public static readonly DependencyProperty ValueProperty =
            DependencyProperty.Register(nameof(Value), typeof(double), typeof(FragMentPicker));

        /// <summary>
        /// Start of the range.
        /// </summary>
        public static readonly DependencyProperty BeginValueProperty =
            DependencyProperty.Register(nameof(BeginValue), typeof(double), typeof(FragMentPicker));

        /// <summary>
        /// End of the range.
        /// </summary>
        public static readonly DependencyProperty EndValueProperty =
            DependencyProperty.Register(nameof(EndValue), typeof(double), typeof(FragMentPicker));

        /// <summary>
        /// The picked value.
        /// </summary>
        public double Value
        {
            get { return (double)GetValue(ValueProperty); }
            set { SetValue(ValueProperty, value); }
        }

        /// <summary>
        /// Start of the range.
        /// </summary>
        public double BeginValue
        {
            get { return (double)GetValue(BeginValueProperty); }
            set { SetValue(BeginValueProperty, value); }
        }

        /// <summary>
        /// End of the range.
        /// </summary>
        public double EndValue
        {
            get { return (double)GetValue(EndValueProperty); }
            set { SetValue(EndValueProperty, value); }
        }
    }
}
