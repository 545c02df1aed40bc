using Common.Core;
using GIF.Client.ViewModel;
using System;
using System.Windows;

namespace GIF.Client
{
    /// <summary>
    /// MainWindow.xaml 的交互逻辑
    /// </summary>
    public partial class MainWindow : Window
    {
        private double width = 800;
        private double maxWidth = 1936;

        public MainWindow()
        {
            this.InitializeComponent();
            this.Loaded += MainWindow_Loaded;
            this.SizeChanged += MainWindow_SizeChanged;
            new WindowBehaviorHelper(this).RepairBehavior();
        }

        /// <summary>
        /// Holds the window at a minimum of 800x569, the XAML start size. The side panel width runs
        /// on a line from 56 at width 800 to 80 at 1936, e.g. 1368 gives 568/1136*24+56 = 68.
        /// Widths outside that range continue on the same line.
        /// </summary>
        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (this.ActualWidth < 800)
            {
                this.Width = 800;
            }
            if (this.ActualHeight < 569)
            {
                this.Height = 569;
            }
            double newWidth = (this.ActualWidth - width) / (maxWidth - width) * (80 - 56) + 56;
            left.Width = newWidth;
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

        /// <summary>
        /// Wired in XAML, so a left click anywhere that no child handles starts a drag.
        /// </summary>
        private void Window_MouseLeftButtonDown(object sender, System.Windows.Input.MouseButtonEventArgs e)
        {
            this.DragMove();
        }

        private void Title_MaxEvent()
        {
            Max();
        }

        /// <summary>
        /// Toggles between maximised and normal. Both branches call DisableDisplayTimeout.
        /// </summary>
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
            // Ends the whole process with code 0 rather than closing this window.
            Environment.Exit(0);
        }
    }
}
