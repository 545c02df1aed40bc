using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View.Controls
{
    /// <summary>
    /// ColorPicker.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPicker : HandyControl.Controls.ColorPicker
    {
        /// <summary>
        /// Adds nothing to HandyControl's ColorPicker beyond its own XAML root.
        /// </summary>
        public ColorPicker()
        {
            InitializeComponent();
        }
    }
}
