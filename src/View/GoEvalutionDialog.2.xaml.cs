using System.Diagnostics;
using System.Windows;

namespace GIF.Client.View
{
    /// <summary>
    /// GoEvalutionDialog.xaml 的交互逻辑
    /// </summary>
    public partial class GoEvalutionDialog : Window
    {
        public GoEvalutionDialog()
        {
            InitializeComponent();
        }

        private void toevalution(object sender, RoutedEventArgs e)
        {
            // Process.Start hands the ms-windows-store URI to its registered protocol handler. The
            // dialog closes only after the call returns.
            Process.Start("ms-windows-store://review/?ProductId=YOUR_PRODUCT_ID");
            this.Close();
        }


        private void close(object sender,RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
