/*
 * Title-bar control that does not act on the window itself. Its close, maximize, hide and
 * double-click gestures are re-raised as plain Action events for the host to handle. Each event is
 * raised with ?.Invoke, so without a subscriber nothing happens. Two buttons act directly: one
 * opens the Windows Store review page and the other sets App.Locator.Main.ShowMore to show the
 * More view.
 */
using GIF.Client.Utility;
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace GIF.Client.View
{
    /// <summary>
    /// Title.xaml 的交互逻辑
    /// </summary>
    public partial class Title : UserControl
    {

        #region Init
        public Title()
        {
            InitializeComponent();
            this.MouseDoubleClick += Title_MouseDoubleClick;
        }

        #endregion


        #region Event

        /// <summary>
        /// The host subscribes to these events to close, maximize or hide its window.
        /// </summary>
        public event Action CloseEvent;
        public event Action MaxEvent;
        public event Action HideEvent;

       

        private void Title_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            this.DoubleClickEvent?.Invoke();
        }


        public event Action DoubleClickEvent;


        #endregion

        #region Method

        private void btnClose_Click(object sender, RoutedEventArgs e)
        {
            this.CloseEvent?.Invoke();
        }

        private void btnMax_Click(object sender, RoutedEventArgs e)
        {
            this.MaxEvent?.Invoke();
            
        }

        private void btnHide_Click(object sender, RoutedEventArgs e)
        {
           this.HideEvent?.Invoke();
        }

        private void btnEvalution_Click(object sender, RoutedEventArgs e)
        {
            // Hands an ms-windows-store protocol URI to the shell, which opens the Store review
            // page.
            System.Diagnostics.Process.Start("ms-windows-store://review/?ProductId=9NPXMQ6GPT18");
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            App.Locator.Main.ShowMore = true;
        }

        #endregion

    }
}
