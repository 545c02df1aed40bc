/*
 * Backs the pen tool: the stroke width and colour used for drawing, and the commands that apply or
 * discard the drawn polylines. Apply runs GifHelper.ImageCombine on a worker thread with the
 * shared busy flag set, then removes the strokes from the main canvas on the UI thread. Cancel
 * removes the strokes and leaves pen mode, re-enabling the other tools.
 */
using Common.Core;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using GIF.Client.Utility;
using GIF.Client.View;
using System;
using System.Threading.Tasks;
using System.Windows;
using System.Windows.Media;
using System.Windows.Shapes;

namespace GIF.Client.ViewModel
{
    public class GifPenViewModel : ViewModelBase
    {
        /// <summary>
        /// Stroke width, starting at 2, which is also the lower bound that ReduceCommand keeps.
        /// </summary>
        private double fontSize = 2;
        public double FontSize
        {
            get { return fontSize; }
            set { Set(ref fontSize, value); }
        }
        private SolidColorBrush selectedBrush = new SolidColorBrush(Colors.Red);
        public SolidColorBrush SelectedBrush
        {
            get { return selectedBrush; }
            set { Set(ref selectedBrush, value); }
        }
        public RelayCommand IncreaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    FontSize+=1;
                });
            }
        }
        public RelayCommand ReduceCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // Reducing stops at the starting width of 2; it can be raised without bound.
                    if (FontSize>2)
                    {
                        FontSize -= 1;
                    }
                });
            }
        }

        /// <summary>
        /// Unlike cancel, applying does not leave pen mode or change the tool buttons.
        /// </summary>
        public RelayCommand PenApplyCommand
        {
            get
            {
                return new RelayCommand(() => {
                    App.Locator.Center.Waiting = true;
                    // If ImageCombine throws, the UI callback never runs, so the strokes stay on
                    // the canvas and only Waiting is reset by the fault continuation.
                    Task.Run(()=>
                    {
                        GifHelper.ImageCombine();
                        Application.Current.Dispatcher.Invoke(new Action(() =>
                        {
                            ClearPen();
                            App.Locator.Center.Waiting = false;
                            App.Locator.Center.CanEnabledSpeedRate();
                        }));
                    }).ContinueWith(task => Application.Current.Dispatcher.Invoke(() => App.Locator.Center.Waiting = false), TaskContinuationOptions.OnlyOnFaulted);
                });
            }
        }

        private void ClearPen()
        {
            // Requires the main window content to be a Main view; every Polyline that TreeHelper
            // finds under its Canvas is removed.
            var canvas = (App.Locator.Main.Content as Main).Canvas;
            foreach (var polyline in TreeHelper.GetChildObjects<Polyline>(canvas, typeof(Polyline)))
            {
                canvas.Children.Remove(polyline);
            }
        }

        public RelayCommand PenCancelCommand
        {
            get
            {
                return new RelayCommand(() => {
                    ClearPen();
                    ClosePen();
                });
            }
        }
        /// <summary>
        /// Turns pen mode off, unchecks the pen toggle, re-enables crop, speed and text, and checks
        /// again whether the rate may change.
        /// </summary>
        public void ClosePen()
        {
            App.Locator.Center.AddPen = false;
            App.Locator.Left.PenChecked = false;
            App.Locator.Left.CanSpeed = true;
            App.Locator.Left.CanCrop = true;
            App.Locator.Left.CanText = true;
            App.Locator.Center.CanEnabledSpeedRate();
        }

        private bool isClearPen;

        /// <summary>
        /// Setting true also unchecks the pen toggle; setting false changes nothing else.
        /// </summary>
        public bool IsClearPen
        {
            get { return isClearPen; }
            set { 
                Set(ref isClearPen, value);
                if (value)
                {
                    App.Locator.Left.PenChecked = false;
                }
            }
        }

    }
}
