using System.Windows;
using System.Windows.Controls;

namespace GIF.Client.View
{
    /// <summary>
    /// ReportRemind.xaml 的交互逻辑
    /// </summary>
    public partial class ReportRemind : UserControl
    {
        /// <summary>
        /// This control has markup only; the constructor just loads its XAML.
        /// </summary>
        public ReportRemind()
        {
            InitializeComponent();
        }
    }
}
