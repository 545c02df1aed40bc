/*
 * A HandyControl ColorPicker subclass that only loads its own XAML and adds no behaviour.
 */
using GIF.Client.Utility;
using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View.Controls
{
    /// <summary>
    /// ColorPicker.xaml 的交互逻辑
    /// </summary>
    public partial class ColorPicker : HandyControl.Controls.ColorPicker
    {
        public ColorPicker()
        {
            InitializeComponent();
        }
    }
}
