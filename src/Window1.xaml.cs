/*
 * Lets the user choose a file and shows it as the gridBackImage brush's image.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Media;
using System.Windows.Media.Imaging;

namespace GIF.Client
{
    /// <summary>
    /// Window1.xaml 的交互逻辑
    /// </summary>
    public partial class Window1 : Window
    {
        public Window1()
        {
            InitializeComponent();
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
            var openDialog = new Microsoft.Win32.OpenFileDialog();
            // ShowDialog returns a nullable bool; only true means a file was picked, so cancelling
            // leaves the current image in place.
            if (openDialog.ShowDialog() == true)
            {
                gridBackImage.ImageSource = new BitmapImage(new Uri(openDialog.FileName));
            }
        }
    }
}
