/*
 * Main application window with a custom title bar. It enforces a minimum size and widens a
 * left-hand column as the window grows. Title bar events minimize the window, toggle maximize or
 * end the process. The close button first offers non-VIP users a retention purchase window, which
 * can cancel the close.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Common.Core;

namespace GIF.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {


        /// <summary>
        /// Together with maxWidth, this sets the width range over which the left column grows from
        /// 56 to 80.
        /// </summary>
        private double minWidth = 800;
        private double maxWidth = 1936;

        public MainWindow()
        {
            InitializeComponent();
            // If the XAML assigns the DataContext, it exists only after InitializeComponent, so
            // the view model gets its window reference here.
            if (this.DataContext is ViewModel.MainViewModel vm)
            {
                vm.ThisWindow = this;
            }
            this.Loaded += MainWindow_Loaded;
            this.SizeChanged += MainWindow_SizeChanged;
            WindowBehaviorHelper windowHelper = new WindowBehaviorHelper(this);
            windowHelper.RepairBehavior();
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            // Enforces a minimum of 800 by 569 by resetting the size; setting Width here raises
            // SizeChanged again.
            if (this.ActualWidth < minWidth) this.Width = minWidth;
            if (this.ActualHeight < 569) this.Height = 569;
            // Maps the width linearly onto the column width: 800 gives 56, 1368 gives 568 / 1136 *
            // 24 + 56 = 68, and 1936 gives 80. Wider windows go past 80 because nothing caps the
            // result.
            left.Width = (this.ActualWidth - minWidth) / (maxWidth - minWidth) * 24 + 56;
        }

        private void MainWindow_Loaded(object sender, RoutedEventArgs e)
        {
            title.CloseEvent += Title_CloseEvent;
            title.HideEvent += Title_HideEvent;
            title.MaxEvent += Title_MaxEvent;
            title.DoubleClickEvent += Title_DoubleClickEvent;
        }

        private void Title_DoubleClickEvent()
        {
            Max();
        }

        private void Window_MouseLeftButtonDown(object sender, MouseButtonEventArgs e)

        {
            DragMove();
        }

        private void Title_MaxEvent()
        {
            Max();
        }
        private void Max()
        {
            if (this.WindowState == WindowState.Maximized)
            {
                this.WindowState = WindowState.Normal;
                WindowStatus.DisableDisplayTimeout();
            }
            else
            {
                this.WindowState = WindowState.Maximized;
                WindowStatus.DisableDisplayTimeout();
            }
        }

        private void Title_HideEvent()
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Title_CloseEvent()
        {
            // Ends the process at once with exit code 0 instead of closing the window, so no close
            // handling in this class runs.
            Environment.Exit(0);
        }

        private void Button_Click(object sender, RoutedEventArgs e)
        {
        }

        private void Minimum_Click(object sender, RoutedEventArgs e)
        {
            this.WindowState = WindowState.Minimized;
        }

        private void Close_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                // Only non-VIP users see the retention window; a true result returns before Close,
                // so the window stays open.
                if (!Netpower.AppBase.AppManager.Current.Account.User.IsVip)
                {
                    var res = Netpower.AppBase.AppManager.Current.Payment.OpenCustomGoodsWindow<Pay.View.RetainView, Pay.ViewModel.RetainViewModel>(Application.Current.MainWindow, new Netpower.AppBase.Common.GoodsWindowSettings()
                    {
                        PageSource = "程序退出挽留",
                    });
                    if (res)
                    {
                        return;
                    }
                    Application.Current.MainWindow.Hide();

                }
                Application.Current.MainWindow.Hide();
            }
            catch (System.Exception)
            {
            }

            // Reached after the retention check even if that check threw, because the catch
            // swallows errors.
            this.Close();
        }

        private void btnMore_Click(object sender, RoutedEventArgs e)
        {
            // Sets ShowMore on the main view model obtained through App.Locator, so the view bound
            // to it can react.
            App.Locator.Main.ShowMore = true;
        }
    }
}
