/*
 * Manages the text overlays placed on the main canvas. AddTextCommand creates a draggable text
 * element from the current font, size and brush, puts it on the canvas and in CustomDragModels,
 * and makes it the current element. The Text, FontFamily, SelectedBrush and FontSize setters push
 * each change onto the current element, and clicking an element pulls its values back into these
 * properties. Apply runs GifHelper.ImageCombine on a worker thread, then clears the overlays and
 * leaves text mode on the UI thread. Cancel does the same cleanup without combining, and CanApply
 * tracks whether any overlay exists.
 */
using System;
using System.Windows.Media;
using GalaSoft.MvvmLight;
using GalaSoft.MvvmLight.Command;
using FactoryControl;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using GIF.Client.Utility;
using GIF.Client.View;
using System.Windows;
using System.Windows.Input;
using System.Threading.Tasks;
using Common.Core;

namespace GIF.Client.ViewModel
{
    /// <summary>
    /// 文本视图
    /// </summary>
    public class GifTextViewModel : ViewModelBase
    {
        #region 字段及属性


        private string text;
        public string Text
        {
            get { return text; }
            // Besides raising change notification, writes the new text into the current element;
            // with no current element only the property changes.
            set 
            { 
                Set(ref text, value);
                if(CurrentCustomDragModel != null)
                {
                    this.CurrentCustomDragModel.ContentText = value;
                }
            }
        }

        /// <summary>
        /// These defaults (Arial, red, 32) seed each newly added element; changing them later
        /// reaches only the current element, never the others already on the canvas.
        /// </summary>
        FontFamily fontFamily = new FontFamily("Arial");
        public FontFamily FontFamily
        {
            get { return fontFamily; }
            set
            {
                Set(ref fontFamily, value);
                if (CurrentCustomDragModel != null)
                {
                    CurrentCustomDragModel.FontFamily = value;
                }
            }
        }

        SolidColorBrush selectedBrush = new SolidColorBrush(Colors.Red);
        public SolidColorBrush SelectedBrush
        {
            get { return selectedBrush; }
            set
            {
                Set(ref selectedBrush, value);
                if (CurrentCustomDragModel != null)
                {
                    CurrentCustomDragModel.Foreground = value;
                }
            }
        }

        double fontSize = 32;
        public double FontSize
        {
            get { return fontSize; }
            set
            {
                Set(ref fontSize, value);
                if (CurrentCustomDragModel != null)
                {
                    CurrentCustomDragModel.FontSize = value;
                }
            }
        }

        /// <summary>
        /// 添加文本
        /// </summary>
        public RelayCommand AddTextCommand
        {
            get
            {
                // A new command object is built on every read of the property; the action holds no
                // state, so each instance behaves the same.
                return new RelayCommand(() =>
                    {
                        string value = LanguageHelper.GetValue("Text");
                        // The element is hosted on the Canvas of the Main view held by the main
                        // view model, the same canvas that ClearCustomDrag and the delete handler
                        // remove from.
                        Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
                        CustomDragText customDrag = new CustomDragText();
                        customDrag.DefaultUri = new Common.Core.SVGExtension("Resources/SVG/deleteText.svg").ProvideValue();
                        customDrag.Width = 150;
                        customDrag.Height = 100;
                        customDrag.ContentText = value;
                        customDrag.BorderBrush = new SolidColorBrush(Colors.Yellow);
                        customDrag.Foreground = SelectedBrush;
                        customDrag.Background = new SolidColorBrush(Colors.Transparent);
                        customDrag.TargetElement = canvas;
                        customDrag.FontFamily = FontFamily;
                        customDrag.FontSize = FontSize;
                        customDrag.HasContent = true;
                        // The delete event removes the element from both canvas and collection,
                        // and the mouse-press handler below makes a clicked element current.
                        customDrag.CropChanged += CustomDrag_CropChanged;
                        customDrag.DeleteEvent += CustomDrag_Delete_Event;
                        canvas.Children.Add(customDrag);
                        CustomDragModels.Add(customDrag);
                        // The new element becomes current before Text is set, so the Text setter
                        // writes the same localized default into it rather than into the
                        // previously selected element.
                        CurrentCustomDragModel = customDrag;
                        Text = value;
                        customDrag.PreviewMouseDown += CustomDrag_PreviewMouseDown;
                        CanApply = CustomDragModels.Count > 0;
                    });
            }
        }

        /// <summary>
        /// Clears the selection even when another element was deleted; the current element is
        /// nulled before Text, so the null text is not written into any element.
        /// </summary>
        private void CustomDrag_Delete_Event(CustomDragText customDrag)
        {
            (App.Locator.Main.Content as Main).Canvas.Children.Remove(customDrag);
            CustomDragModels.Remove(customDrag);
            CurrentCustomDragModel = null;
            Text = null;
            CanApply = CustomDragModels.Count > 0;
        }

        /// <summary>
        /// The element is made current first, so each setter below writes the element's own value
        /// back into it while updating the bound editor controls.
        /// </summary>
        private void CustomDrag_PreviewMouseDown(object sender, MouseButtonEventArgs e)
        {
            CustomDragText customDrag = sender as CustomDragText;
            CurrentCustomDragModel = customDrag;
            Text = customDrag.ContentText;
            FontFamily = customDrag.FontFamily;
            FontSize = customDrag.FontSize;
            SelectedBrush = customDrag.Foreground as SolidColorBrush;
        }

        private void CustomDrag_CropChanged(object sender, RoutedEventArgs e)
        {
        }

        /// <summary>
        /// 增大字号
        /// </summary>
        public RelayCommand IncreaseCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    FontSize += 1;
                });
            }
        }

        /// <summary>
        /// 减小字号
        /// </summary>
        public RelayCommand ReduceCommand
        {
            get
            {
                // Whole sizes stop at 6: from 7 one press gives 6, and the next press leaves 6
                // unchanged.
                return new RelayCommand(() =>
                {
                    if (FontSize <= 6)
                    {
                        return;
                    }
                    FontSize -= 1;
                });
            }
        }
        #endregion

        private ObservableCollection<CustomDragText> customDragModels;
        /// <summary>
        /// 拖动数据集合
        /// </summary>
        public ObservableCollection<CustomDragText> CustomDragModels
        {
            get
            {
                // Created on first read, so the collection is never null for callers that only
                // read it.
                if (customDragModels == null)
                {
                    customDragModels = new ObservableCollection<CustomDragText>();
                }
                return customDragModels;
            }
            set { Set(ref customDragModels, value); }
        }

        CustomDragText currentCustomDragModel;
        /// <summary>
        /// 当前文本
        /// </summary>
        public CustomDragText CurrentCustomDragModel
        {
            get { return currentCustomDragModel; }
            set { Set(ref currentCustomDragModel, value); }
        }

        bool canApply = false;
        /// <summary>
        /// 应用
        /// </summary>
        public bool CanApply
        {
            get { return canApply; }
            set { Set(ref canApply, value); }
        }

        #region 应用命令
        public RelayCommand TextApplyCommand
        {
            get
            {
                return new RelayCommand(() =>
                {
                    // The busy flag is raised on the UI thread before any work is queued.
                    App.Locator.Center.Waiting = true;
                    // ImageCombine runs off the UI thread; canvas and collection are touched only
                    // inside Dispatcher.Invoke because WPF elements belong to the UI thread. The
                    // OnlyOnFaulted continuation resets Waiting if ImageCombine or the dispatched
                    // block throws, leaving the overlays and text mode as they were.
                    Task.Run(new Action(() =>
                    {
                        GifHelper.ImageCombine();
                        Application.Current.Dispatcher.Invoke(() =>
                        {
                            ClearCustomDrag();
                            CloseAddText();
                            App.Locator.Center.Waiting = false;
                            App.Locator.Center.CanEnabledSpeedRate();
                        });
                    })).ContinueWith(task => Application.Current.Dispatcher.Invoke(() => App.Locator.Center.Waiting = false), TaskContinuationOptions.OnlyOnFaulted);
                });
            }
        }
        #endregion

        #region 取消
        /// <summary>
        /// 取消
        /// </summary>
        public RelayCommand TextCancelCommand
        {
            get
            {
                // Discards the overlays without combining them into the image, then leaves text
                // mode the same way Apply does.
                return new RelayCommand(() =>
                {
                    ClearCustomDrag();
                    CloseAddText();
                    App.Locator.Center.CanEnabledSpeedRate();
                });
            }
        }

        /// <summary>
        /// Leaves text mode and re-enables the speed and crop buttons on the left menu; CanText and
        /// CanPen are not touched here.
        /// </summary>
        public void CloseAddText()
        {
            App.Locator.Center.AddText = false;
            App.Locator.Left.CanSpeed = true;
            App.Locator.Left.CanCrop = true;
        }


        /// <summary>
        /// Removes each overlay from the canvas while enumerating the collection, which is safe
        /// because only the canvas changes in the loop, then empties the collection. The selection
        /// is reset before Text so the null text reaches no element.
        /// </summary>
        public void ClearCustomDrag()
        {
            Canvas canvas = (App.Locator.Main.Content as Main).Canvas;
            foreach (var item in CustomDragModels)
            {
                canvas.Children.Remove(item);
            }
            CustomDragModels.Clear();
            CurrentCustomDragModel = null;
            Text = null;
            CanApply = false;
        }

        #endregion
    }
}
