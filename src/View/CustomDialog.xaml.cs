/*
 * Shows a message dialog whose title and text come from a CustomDialogViewModel.
 */
using GalaSoft.MvvmLight.Ioc;
using System.Windows;
using static CommonServiceLocator.ServiceLocator;

namespace GIF.Client.View
{
    /// <summary>
    /// CustomDialog.xaml 的交互逻辑
    /// </summary>
    public partial class CustomDialog : Window
    {
        private bool isCancel = false;
        public CustomDialog(string _title, string _content, bool _isCancel = false)
        {
            InitializeComponent();
            isCancel = _isCancel;
            this.DataContext = new CustomDialogViewModel(_title, _content, _isCancel);
        }

        /// <summary>
        /// Only a dialog built with _isCancel sets DialogResult to true. Any other close leaves it
        /// unset, which ShowDialog reports as false.
        /// </summary>
        private void btnConfirm_Click(object sender, RoutedEventArgs e)
        {
            if (isCancel)
                DialogResult = true;
            Close();
        }

        private void btnCancel_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }

        private void CustomButton_Click(object sender, RoutedEventArgs e)
        {
            Close();
        }
    }
}
