/*
 * Code-behind for a window whose content comes entirely from its XAML; it only loads that markup.
 */
using System.Windows;

namespace GIF.Client.View
{
    /// <summary>
    /// ApplicationExitView.xaml 的交互逻辑
    /// </summary>
    public partial class ApplicationExitView : Window
    {
        public ApplicationExitView()
        {
            InitializeComponent();
        }
    }
}
