using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using GIF.Client.Utility;

namespace GIF.Client.View
{
    public partial class Title : UserControl
    {
        /// <summary>
        /// The bar does no window work itself; each button only raises an event, and nothing
        /// happens when no handler is attached.
        /// </summary>
        public event Action? CloseEvent;

        public event Action? MaxEvent;

        public event Action? HideEvent;

        public event Action? DoubleClickEvent;

        public Title()
        {
            InitializeComponent();
            MouseDoubleClick += Title_MouseDoubleClick;
        }

        private void Title_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            DoubleClickEvent?.Invoke();
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private void btnClose_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            CloseEvent?.Invoke();
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private void btnMax_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            MaxEvent?.Invoke();
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private void btnHide_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            HideEvent?.Invoke();
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        private void btnEvalution_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            // 跳转到应用商店
            System.Diagnostics.Process.Start("ms-windows-store://review/?ProductId=YOUR_STORE_PRODUCT_ID");
        }

#pragma warning disable IDE0060 // 删除未使用的参数
        /// <summary>
        /// Shows the More panel; its back button sets ShowMore false again.
        /// </summary>
        private void btnMore_Click(object sender, RoutedEventArgs e)
#pragma warning restore IDE0060 // 删除未使用的参数
        {
            App.Locator.Main.ShowMore = true;
        }      
    }
}
