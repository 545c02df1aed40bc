/*
 * Shows a notification tied to one file path. Double-clicking anywhere on the control opens that
 * file through GifHelper.OpenFile. The button closes whichever window contains the control.
 */
using GIF.Client.Utility;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GIF.Client.View.Controls
{
    /// <summary>
    /// AppNotification.xaml 的交互逻辑
    /// </summary>
    public partial class AppNotification : UserControl
    {
        #region Init
        /// <summary>
        /// Set once by the constructor and read on each double-click; the control never changes it.
        /// </summary>
        private string filePath = string.Empty;

        public AppNotification(string path)
        {
            InitializeComponent();
            filePath = path;
            this.MouseDoubleClick += AppNotification_MouseDoubleClick;
        }

        private void AppNotification_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            GifHelper.OpenFile(filePath);
        }

        #endregion

        #region Method

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            // Walks up the visual tree to the first enclosing Window. If the control is not hosted
            // in a window, nothing is closed.
            Window parentWindow = TreeVisualHelper.FindVisualParent<Window>(this);
            if (parentWindow != null)
            {
                parentWindow.Close();
            }

        }

        #endregion

    }

}
