/*
 * User control whose code-behind only loads its XAML-defined content.
 */
using GIF.Client.Utility;
using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View
{
    /// <summary>
    /// ReportRemind.xaml 的交互逻辑
    /// </summary>
    public partial class ReportRemind : UserControl
    {
        public ReportRemind()
        {
            InitializeComponent();
        }
    }
}
