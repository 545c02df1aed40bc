using System.Windows;

namespace GIF.Client.View
{
    /// <summary>
    /// CustomDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialog : Window
    {
        private bool isCancel;

        /// <summary>
        /// isCancel decides whether Confirm reports true to the caller.
        /// </summary>
        public CustomDialog(string _title, string _content,bool _isCancel = false)
        {
            InitializeComponent();
            isCancel = _isCancel;
            DataContext = new CustomDialogViewModel(_title, _content,_isCancel);
        }

        private void btnConfirm_Click(object sender,RoutedEventArgs e)
        {
            // DialogResult is set only for dialogs created with isCancel. Otherwise closing leaves
            // ShowDialog returning false.
            if (this.isCancel)
            {
                DialogResult = true;
            }
            this.Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }

        private void CustomButton_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
