using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Threading;
using GIF.Client.Utility;

namespace GIF.Client.View.Controls
{
    /// <summary>
    /// AppNotification.xaml 的交互逻辑
    /// </summary>
    public partial class AppNotification : UserControl
    {
        string filePath = string.Empty;

        /// <summary>
        /// Double-clicking opens the file at path; the close button closes the enclosing window,
        /// and does nothing when none is found.
        /// </summary>
        public AppNotification(string path)
        {
            InitializeComponent();
            filePath = path;
            MouseDoubleClick += AppNotification_MouseDoubleClick;
        }

        private void AppNotification_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GifHelper.OpenFile(filePath);
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private void Button_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
             => this.FindVisualParent<Window>()?.Close();        
    }
}
