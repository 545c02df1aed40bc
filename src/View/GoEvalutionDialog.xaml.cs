/*
 * Small window that either sends the user to the Windows Store review page for a fixed product or
 * just closes.
 */
using GIF.Client.Utility;
using GIF.Client.ViewModel;
using Newtonsoft.Json;
using System.Diagnostics;
using System.Windows;
using System.Windows.Controls;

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
            // Process.Start hands the Store URI to the shell, and the dialog closes right away
            // without waiting for the Store app.
            Process.Start("ms-windows-store://review/?ProductId=9NPXMQ6GPT18");
            this.Close();
        }
        private void close(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
