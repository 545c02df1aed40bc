/*
 * Code-behind for a view that loads its XAML and adds no logic of its own.
 */
using GIF.Client.Utility;
using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View
{
    /// <summary>
    /// VipInfoView.xaml 的交互逻辑
    /// </summary>
    public partial class VipInfoView : UserControl
    {
        public VipInfoView()
        {
            InitializeComponent();
        }
    }
}
