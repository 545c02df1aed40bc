using System.Windows;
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
            Microsoft.Win32.OpenFileDialog dialog= new Microsoft.Win32.OpenFileDialog();
            bool? dialogResult = dialog.ShowDialog();
            if(dialogResult == true)
            {
                // Runs only when the dialog is confirmed. The chosen absolute path becomes the
                // image URI for the Uniform-stretched background brush.
                gridBackImage.ImageSource = new BitmapImage(new System.Uri(dialog.FileName));
            }
        }
    }
}
