using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GIF.Client.Utility;

namespace GIF.Client.View
{
    /// <summary>
    /// More.xaml 的交互逻辑
    /// </summary>
    public partial class More : UserControl
    {
        public More()
        {
            InitializeComponent();
        }

        private void ListDaily_PreviewMouseWheel(object sender, MouseWheelEventArgs e)
        {
        }

        private void btnBack_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.ShowMore = false;
        }

        /// <summary>
        /// Opens Tag followed by Content through the shell.
        /// </summary>
        private void Button_Click(object sender, RoutedEventArgs e)
        {
            Button button = (sender as Button)!;
            System.Diagnostics.Process.Start($"{button.Tag}{button.Content}");
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        /// <summary>
        /// For any language but zh-cn, compared case-insensitively, every "_cn" in the address
        /// becomes "_en".
        /// </summary>
        private void Button_Click1(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            Button button = (sender as Button)!;
            var url = $"{button.Tag}{button.Content}";
            if (Common.Core.LanguageHelper.Getlanguage.ToLower() != "zh-cn")
            {
                url = url.Replace("_cn", "_en");
            }

            System.Diagnostics.Process.Start(url);
        }
    }
}
